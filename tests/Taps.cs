using UnityEngine;

// A tap as the host feeds it, at a place given as the buttons keep their touch areas: in viewport coordinates.
public static class Taps
{
	public static void At(Vector2 viewport)
	{
		Vector2 pixel = Pixel(viewport);
		Program.Tap(pixel.x, pixel.y);
	}

	// The screen pixel of a viewport point, for a touch that a test holds and moves itself.
	public static Vector2 Pixel(Vector2 viewport)
	{
		// Viewport runs 0 to 1 on each axis: (0.5, 0.25) on an 800x600 screen is pixel (400, 150).
		return new Vector2(viewport.x * Screen.width, viewport.y * Screen.height);
	}

	public static void On(GUIButton button)
	{
		At(button.m_TouchBounds.center);
	}
}
