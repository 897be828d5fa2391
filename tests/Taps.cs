using UnityEngine;

// A tap as the host feeds it, at a place given as the buttons keep their touch areas: in viewport coordinates.
public static class Taps
{
	public static void At(Vector2 viewport)
	{
		Program.Tap(viewport.x * Screen.width, viewport.y * Screen.height);
	}

	public static void On(GUIButton button)
	{
		At(button.m_TouchBounds.center);
	}
}
