/*
 * Static point-in-shape tests for the collision code, delegating to Circle and Square or checking
 * an axis-aligned box.
 */
using UnityEngine;

public class CollisionUtils {

	public static bool isColliding(Vector2 point, Circle circle) {
		return circle.Contains(point.x, point.y);
	}

	public static bool isColliding(Vector2 point, Square square) {
		return square.Contains(point.x, point.y);
	}

	/// <summary>
	/// Edges are inclusive, and top is the smaller y bound.
	/// </summary>
	public static bool isColliding(Vector2 point, float top, float right, float bottom, float left) {
		if (point.x < left) {
			return false;
		}
		if (point.x > right) {
			return false;
		}
		if (point.y < top) {
			return false;
		}
		if (point.y > bottom) {
			return false;
		}
		return true;
	}
}
