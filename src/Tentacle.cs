using UnityEngine;

/// <summary>
/// Draws a line renderer as a sine wave starting at root, stepping along x and damped at both ends.
/// </summary>
public class Tentacle : MonoBehaviour {

  //In the INSPECTOR

  public float amp = 5;
  public float period = 5;
  public int density = 25;
  public float waveSpeed = 60;
  public int direction = -1;
  public float length = 250;
  
  private LineRenderer rope;
  
  private Color ropeColor = Color.black ;
  private float ropewidth = 8;
  
  private int vertexCount;
  
  public float wavePosition;
  public float stepIncrement;
  
  public Vector3 root;
  
  private Vector3 lastPoint;
  

  void Awake()
  {
	// Root is an offset set in the inspector and becomes a world position here, so it must be set
	// before Awake runs.
	root += transform.position;
  	rope = gameObject.AddComponent<LineRenderer>();
  	rope.SetWidth(ropewidth, ropewidth);
	// The material is cleared before the resource is loaded, so any material set in the editor
	// never reaches the line.
	rope.material = null; //destroys any material on the line renderer that we may have set in the editor
	rope.material = (Material)Resources.Load("MAT-DrawSquidTentacle"); //loads the tentacle material
  }

  void Start()
  {
  }
  
  private void DrawWave()
  {
	 
	 UpdateLineSegments();

	 lastPoint = root;
	 float xd = 0;
	 float yd = 0;

	 for(int i=0; i<vertexCount; i++)
	 {
		 // xd runs from 0 toward 2 across the points, so the curve below peaks at the middle
		 // point.
		 xd = (float)i/(float)vertexCount*2;
		 // Parabola 1-(xd-1)^2: 0 at the root, 1 in the middle, near 0 at the tip; with 25 points,
		 // point 12 gets 0.9984 of amp.
		 float scaleFactorY = -Mathf.Pow(xd-1,2)+1; //creates a nice curve to our wave
		 float posY = root.y - scaleFactorY*amp*Mathf.Sin((Time.time * waveSpeed - i)/period); // calculates wave position for this point on curve
		 
		 // no need to update z since we lock it
		 lastPoint.Set(lastPoint.x - stepIncrement, posY, lastPoint.z); // increment forward one step
		 
		 // update rope position
		 rope.SetPosition(i,lastPoint);
	 }



  }

  private void DrawLine()
  {

  }

  //calculate length and intervals of our line segments
  private void UpdateLineSegments()
  {
	 //checks inspector values haven't gone outside range
	 if(density < 1) density = 1;
	 
	 // Caps point count at length so each step covers at least one unit; the cast truncates a
	 // fractional length.
	 if(density > length ) density = (int)length;
	 
     density = Mathf.Abs(density);
	 
	 //checks for a change in our vertexcount and updates if needed
	 if(vertexCount != density)
	 {
	 	vertexCount = density;
	 	rope.SetVertexCount(vertexCount);
	 }
	 
	 //calculates our step increment
	 stepIncrement = length/(float)vertexCount * (float)direction;

  }

  public  void ResetLine()
  {
  	// Can be called before Awake has created the rope, hence the null check.
  	if (rope!=null) {
	rope.enabled = false;
    }
  }

  public void ShowRope() {
  	// Draws straight away so the rope does not show stale positions for a frame.
  	rope.enabled = true;
  	DrawWave();
  }

  void Update()
  {
	  if(this.enabled)
	  {
	  	DrawWave();
	  }
  }
}
