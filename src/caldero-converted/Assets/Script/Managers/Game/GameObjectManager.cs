using UnityEngine;

namespace LiftOff.Defs
{
	/// <summary>
	/// Chooses which playback must finish before the object is freed.
	/// </summary>
	public enum ExpiryMode
	{
		DEFAULT,	// All objects have to wait until the last object finished playing
		ANIMATION,	// Only the animation has to finish
		EMITTER,	// Only the emitter has to die
		SFX,		// Only the SFX has to finish
		NONE		// Does not do any checks. Free it immediately
	}
}
