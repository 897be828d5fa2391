/*
 * Plain record of a rectangle given as integer x, y, w and h, plus a frame count and a frame rate.
 * Pos and Size pack the rectangle into Vector2 values, and the four-argument constructor sets
 * frames and fps to 0.
 */
using UnityEngine;

public class UITextureData
{
	public string name = string.Empty;
	public int x;
	public int y;
	public int w;
	public int h;
	public int frames;
	public int fps;
	
	public UITextureData() {}
	public UITextureData( int x, int y, int w, int h ) : this ( x, y, w, h, 0, 0 ) {}
	public UITextureData( int x, int y, int w, int h, int frames, int fps ) 
	{
		this.x = x;
		this.y = y;
		this.w = w;
		this.h = h;
		this.frames = frames;
		this.fps = fps;
	}
	
	public Vector2 Pos
	{
		get
		{
			return new Vector2( x, y );
		}
	}
	
	public Vector2 Size
	{
		get
		{
			return new Vector2( w, h );
		}
	}
}
