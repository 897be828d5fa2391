/*
 * Tracks one pointer for the whole game through static fields. Each Update checks whether the
 * first touch (on iPhone) or the left mouse button is down, stores the current position and
 * records where the press began. An instance must be in a scene for these fields to update.
 */
using UnityEngine;

public class TouchManager : MonoBehaviour
{
	public static Vector2 initialTouchPosition
	{
		get { return initial_touch_position; }
	}
	
	public static Vector2 touchPosition
	{
		get
		{
			// On iPhone and Android this returns the live first touch while it is active, and
			// otherwise the last position stored by Update. On other platforms it returns the
			// mouse.
			if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
				if( Input.touchCount > 0 && Input.touches[0].phase != TouchPhase.Ended && Input.touches[0].phase != TouchPhase.Canceled ) {
					return Input.touches[0].position;
				}
				return touch_position;
			}
			return Input.mousePosition;
		}
	}
	
	public static Vector2 touchPositionDelta
	{
		get
		{
			// Gives the absolute distance on each axis. For example, a press starting at (100,200)
			// and now at (130,150) gives (30,50).
			return new Vector2( Mathf.Abs( touch_position.x - initial_touch_position.x ),
			                    Mathf.Abs( touch_position.y - initial_touch_position.y ) );
		}
	}

	
	public static bool screenIsTouched
	{
		get
		{
			return isScreenTouched();
		}
	}
	
	static bool screen_is_touched;
	static Vector2 initial_touch_position;
	public static Vector2 touch_position;
	
	static bool runtime_platform_is_iphone		= false;
	
	
	void Start()
	{
		runtime_platform_is_iphone		= Application.platform == RuntimePlatform.IPhonePlayer;
	}
	
	static bool isScreenTouched()
	{
		bool screen_touched = false;
		// Only iPhone checks touches here; Android and every other platform check the left mouse
		// button.
		if(Application.platform == RuntimePlatform.IPhonePlayer) {
			if( Input.touchCount > 0 && Input.touches[0].phase != TouchPhase.Ended && Input.touches[0].phase != TouchPhase.Canceled ) {
				screen_touched = true;
			}
		}
		else {			
			if(Input.GetMouseButton(0)) {
				screen_touched = true;
			}
		}
		
		return screen_touched;
	}

	void Update()
	{
		if( isScreenTouched() ) {
			if( runtime_platform_is_iphone ) {
				touch_position = Input.touches[0].position;
			}
			else {
				touch_position = Input.mousePosition;
			}
			
			// The start position is captured only on the first frame of a press and is captured
			// again after the release clears the flag.
			if( !screen_is_touched ) {
				screen_is_touched = true;
				if( runtime_platform_is_iphone ) {
					initial_touch_position = Input.touches[0].position;
				}
				else {
					initial_touch_position = Input.mousePosition;
				}
			}
		}
		// /await release
		else {
			screen_is_touched = false;
		}
	}
}
