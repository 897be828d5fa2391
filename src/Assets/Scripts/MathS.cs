using UnityEngine;

/// <summary>
/// Interpolation helpers (t is clamped to 0..1).
/// </summary>
public static class MathS
{
	public static float Lerp(float from, float to, float t)
	{
		return from + (to - from) * Mathf.Clamp01(t);
	}

	/// <summary>
	/// From <paramref name="from"/> to <paramref name="to"/>, easing in and out.
	/// </summary>
	public static float SmoothStep(float from, float to, float t)
	{
		t = Mathf.Clamp01(t);
		t = t * t * (3f - 2f * t);
		return from + (to - from) * t;
	}
}
