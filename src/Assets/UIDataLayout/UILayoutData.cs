/*
 * Holds a rectangle in top-left pixel coordinates, with y counting downward. Its properties
 * convert the rectangle into offsets from the screen centre, with y counting upward, and into
 * viewport fractions, all based on GameManager.instance.ScreenSize.
 */
using UnityEngine;

public class UILayoutData 
{
	public int left;
	public int top;
	public int width;
	public int height;
	
	/// <summary>Used for GUIManager to centerfy the gui layout offsets for Unity</summary>
	public Vector2 CenterOffset = Vector2.zero;
		
	/// <summary>
	/// Leaves CenterOffset at zero, since only the four-argument constructor computes it.
	/// </summary>
	public UILayoutData() {}	
	public UILayoutData( int left, int top, int width, int height ) 
	{ 
		this.left = left;
		this.top = top;
		this.width = width;
		this.height = height;
		
		// Setup the center offset ASAP
		//----------
		CenterOffset = NNAIGUI.TopLeftToCenterOffsetV2( 	this.left, 
														this.top, 
														this.width,
														this.height,
														GameManager.instance.ScreenSize.x, 
														GameManager.instance.ScreenSize.y );
	}
	
	public Vector2 TopLeftOffset
	{
		get
		{
			// Starts from CenterOffset and moves left by half the width and up by half the height.
			return new Vector2( CenterOffset.x - (width/2f), CenterOffset.y + (height/2f) );
		}
	}
	
	public float LeftOffset
	{
		get
		{
			// For example, on a 1024x768 screen, left 100 gives -412 here and top 100 gives 768/2
			// - 100 = 284 in TopOffset.
			return left - GameManager.instance.ScreenSize.x / 2f;
		}
	}
	
	public float TopOffset
	{
		get
		{
			return GameManager.instance.ScreenSize.y / 2f - top;
		}
	}
	
	/// <summary>Useful when dealing with element.render_camera.WorldToViewportPoint( worldPos )</summary>
	public Vector2 ViewportOffset
	{
		get
		{
			// For example, on a 1000x800 screen, left 100 and width 200 give x = 200/1000 = 0.2,
			// and top 100 and height 200 give y = (800-200)/800 = 0.75.
			return new Vector2( (left + (width/2f)) / GameManager.instance.ScreenSize.x,
                                (GameManager.instance.ScreenSize.y - (top + (height/2f))) / GameManager.instance.ScreenSize.y );
		}
	}
	
	public Vector2 Size
	{
		get
		{
			return new Vector2( width, height );
		}
	}
}
