/*
 * Draws a hanging rope as a LineRenderer that runs depth units down from root in evenly spaced
 * vertices, each swung sideways by a travelling sine wave. Net writes the wave values, root and
 * depth, and Update redraws each frame while the component is enabled.
 */
using UnityEngine;

public class NetRope : MonoBehaviour
{
	
	
	private LineRenderer rope;

	private int vertexCount;

	private Color ropeColor = Color.black;

	private float ropewidth = 5f;

	public float amp = 5f;

	public float period = 5f;

	public int density = 50;

	public float waveSpeed = 60f;

	public int direction = -1;

	public float wavePosition;

	public float depth = 600f;

	public float stepIncrement;

	public Vector3 root;

	private Vector3 lastPoint;

	private void Awake()
	{
		this.rope = base.gameObject.AddComponent<LineRenderer>();
		this.rope.SetWidth(3f, 3f);
		this.rope.material = null;
		this.rope.material = (Resources.Load("RopeDraw") as Material);
		this.rope.material.SetColor("Diffuse", this.ropeColor);
		this.rope.SetColors(this.ropeColor, this.ropeColor);
	}

	private void Start()
	{
	}

	private void DrawWave()
	{
		this.UpdateLineSegments();
		this.lastPoint = this.root;
		for (int i = 0; i < this.vertexCount; i++)
		{
			// progress runs from 0 to 2, so swayScale is a parabola that is 0 at the root, 1 at mid-rope and
			// near 0 at the end; the sway is widest in the middle.
			float progress = (float)i / (float)this.vertexCount * 2f;
			float swayScale = -Mathf.Pow(progress - 1f, 2f) + 1f;
			// Subtracting i from the time term shifts the phase along the rope, so the wave
			// travels down it over time.
			float swayX = this.root.x + swayScale * this.amp * Mathf.Sin((Time.time * this.waveSpeed - (float)i) / this.period);
			this.lastPoint.Set(swayX, this.lastPoint.y - this.stepIncrement, this.lastPoint.z);
			this.rope.SetPosition(i, this.lastPoint);
		}
	}

	private void DrawLine()
	{
	}

	/// <summary>
	/// Keeps density between 1 and depth and resizes the line only when the count changes. For
	/// example, DropRope's depth of -1 makes density -1 and then, through Abs, 1: one vertex with a
	/// step of -1.
	/// </summary>
	private void UpdateLineSegments()
	{
		if (this.density < 1)
		{
			this.density = 1;
		}
		if ((float)this.density > this.depth)
		{
			this.density = (int)this.depth;
		}
		this.density = Mathf.Abs(this.density);
		if (this.vertexCount != this.density)
		{
			this.vertexCount = this.density;
			this.rope.SetVertexCount(this.vertexCount);
		}
		this.stepIncrement = this.depth / (float)this.vertexCount;
	}

	/// <summary>
	/// Hides the line and keeps its vertices; ShowRope turns it back on and redraws it.
	/// </summary>
	public void ResetLine()
	{
		if (this.rope != null)
		{
			this.rope.enabled = false;
		}
	}

	public void ShowRope()
	{
		this.rope.enabled = true;
		this.DrawWave();
	}

	private void Update()
	{
		if (base.enabled)
		{
			this.DrawWave();
		}
	}
}
