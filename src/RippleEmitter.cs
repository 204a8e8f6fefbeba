/*
 * Pools 11 ripples and releases them in bursts. Emit records the latest position and starts a new
 * one-second burst only once the previous one has ended. Update deploys a pooled ripple at that
 * position every 0.2 seconds during the burst and advances all live ripples, which return
 * themselves through Remove.
 */
using UnityEngine;
using System.Collections.Generic;

public class RippleEmitter
{
	private const int MAX_RIPPLES = 11;
	private const float DEPLOY_INTERVAL = .2f;
	private const float EMIT_LENGTH = 1f;

	public RippleEmitter ()
	{
		enabledRipples = new List<Ripple>(MAX_RIPPLES);
		disabledRipples = new List<Ripple>(MAX_RIPPLES);
		
		for (int i = 0; i < MAX_RIPPLES; i++)		
		{
			disabledRipples.Add(new Ripple(this));
		}
		lastEmitPosition = new Vector2(-50f, -50f);
		timeSinceLastDeploy = 0f;
		timeSinceLastEmit = 0f;
	}
	
	public void Emit (Vector2 position)
	{	
		lastEmitPosition = position;
		// Calls made during a running burst only move the spawn point.
		if (timeSinceLastEmit > EMIT_LENGTH)
		{
			timeSinceLastEmit = 0f;
		}
	}
	
	private void DeployRipple()
	{
		// With 11 ripples split between the two lists, fewer than 11 enabled means at least one is
		// free to take.
		if (timeSinceLastDeploy > DEPLOY_INTERVAL && enabledRipples.Count < MAX_RIPPLES)
		{
			Ripple currentRipple;
			int lastIndex = disabledRipples.Count - 1;			
			currentRipple = disabledRipples[lastIndex];
			disabledRipples.RemoveAt(lastIndex);
			enabledRipples.Add(currentRipple);
			currentRipple.Deploy(lastEmitPosition);
			timeSinceLastDeploy = 0f;
		}
	}

	public void Remove(Ripple ripple)
	{
		enabledRipples.Remove(ripple);
		disabledRipples.Add(ripple);
	}
	
	public void Update(float delta)
	{
		timeSinceLastEmit += delta;
		timeSinceLastDeploy += delta;
		// A one-second burst at 0.2-second spacing yields about five ripples.
		if (timeSinceLastEmit < EMIT_LENGTH)
		{
			DeployRipple();
		}
		
		for (int i = 0; i < enabledRipples.Count; i++)
		{
			enabledRipples[i].Update(delta);
		}
	}

	//
	// Values	
	private List<Ripple> enabledRipples;
	
	private List<Ripple> disabledRipples;

	private Vector2 lastEmitPosition;

	private float timeSinceLastDeploy;

	private float timeSinceLastEmit;
}
