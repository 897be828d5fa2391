using UnityEngine;

/// <summary>
/// Interpolation helpers (t is clamped to 0..1), as Mathf has them.
/// </summary>
public static class MathS
{
	public static float Lerp(float from, float to, float t)
	{
		return Mathf.Lerp(from, to, t);
	}

	/// <summary>
	/// From <paramref name="from"/> to <paramref name="to"/>, easing in and out.
	/// </summary>
	public static float SmoothStep(float from, float to, float t)
	{
		return Mathf.SmoothStep(from, to, t);
	}
}
