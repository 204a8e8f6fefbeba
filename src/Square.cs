/*
 * Axis-aligned rectangle stored by its centre and size; its edges are cached at construction, so
 * later field writes don't move them.
 */
using UnityEngine;

public struct Square
{
	public float x;
	public float y;
	public float width;
	public float height;

	// Shortcuts, since we will use these.
	private float left;
	private float right;
	private float top;
	private float bottom;

	public Square( float x, float y, float width, float height )
	{
		this.x = x;
		this.y = y;
		this.width = width;
		this.height = height;

		left = x - width/2;
		right = x + width/2;
		top = y + height/2;
		bottom = y - height/2;
	}

	/// <summary>
	/// Edges count as inside: centre (134, 279) with size 268×186 accepts x 0..268 and y 186..372.
	/// </summary>
	public bool Contains( float testX, float testY )
	{
		if( testX < left)
		{
			return false;
		}
		if( testX > right )
		{
			return false;
		}
		if( testY > top )
		{
			return false;
		}
		if( testY < bottom )
		{
			return false;
		}

		return true;
	}
}
