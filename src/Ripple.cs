/*
 * Animates one pooled ripple sprite. Deploy places it at a fixed depth at zero size, and Update
 * grows and fades it. Once its time is up, it deactivates and hands itself back to the owning
 * RippleEmitter.
 */
using UnityEngine;

public class Ripple
{
	private const float MAX_ALIVE_TIME = 1.5f;
	
	private const float FADE_OUT_TIME = 0.8f;
	
	private const int SCALE_FACTOR = 300;
	
	private const int ALPHA_FACTOR = 2;

	public Ripple(RippleEmitter emitter)
	{
		refEmitter = emitter;
		color = new Color(1f, 1f, 1f, 1f);
		scale = new Vector2 ();
		gameObject = (GameObject)Object.Instantiate(Resources.Load("RipplePrefab"));
		transform = gameObject.transform;
		gameObject.SetActiveRecursively(false);
		sprite = gameObject.GetComponent<tk2dSprite>();
		timeAlive = 0f;
	}
	
	public void Deploy(Vector3 position)
	{
		// Depth is forced to 3 whatever z is passed in.
		position.z = 3f;
		transform.position = position;
		color.a = 1;
		sprite.color = color;
		gameObject.SetActiveRecursively(true);
		scale.Set(0, 0);
		transform.localScale = scale;
		timeAlive = 0f;
	}

	public void Update(float delta)
	{
		timeAlive += delta;
		
		// Scale grows by 300 per second. After 0.8 seconds, alpha drops by 2 per second and
		// reaches zero at 1.3 seconds. At 1.5 seconds, with scale near 450, the ripple is removed.
		if (timeAlive < MAX_ALIVE_TIME)
		{
			if (timeAlive > FADE_OUT_TIME)
			{
				color.a -= delta * ALPHA_FACTOR;
				sprite.color = color;
			}
			scale.x += delta * SCALE_FACTOR;
			scale.y += delta * SCALE_FACTOR;
			transform.localScale = scale;
		}
		else
		{
			Remove();
		}
	}
	
	private void Remove()
	{
		gameObject.SetActiveRecursively(false);
		refEmitter.Remove(this);
	}
	
	//
	// References
	//
	private Color color;
	private Vector2 scale;
	private GameObject gameObject;
	private Transform transform;
	private tk2dSprite sprite;
	
	//
	// Values
	//
	private float timeAlive;

	private bool gold;

	//
	// Links
	//
	private RippleEmitter refEmitter;
}
