using UnityEngine;

/// <summary>
/// The ad bars that NativeExtern stops.
/// </summary>
public enum AdBarType
{
	SMALL = 1,
}
