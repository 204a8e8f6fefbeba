/*
 * A value-type circle with a float centre and an integer radius. Both Contains overloads count
 * points on the edge as inside.
 */
using UnityEngine;

public struct Circle {
	public float x, y;
	public int radius;
	
	public Circle(float x, float y, int radius) {
		this.x = x;
		this.y = y;
		this.radius = radius;
	}
	
	public bool Contains(float x, float y) {
		x = this.x - x;
		y = this.y - y;
		
		return (Mathf.Sqrt(x * x + y * y) <= radius);
	}
	
	public bool Contains(Vector2 pos) {
		pos.x = x - pos.x;
		pos.y = y - pos.y;
		
		return (Mathf.Sqrt(pos.x * pos.x + pos.y * pos.y) <= radius);
	}
}
