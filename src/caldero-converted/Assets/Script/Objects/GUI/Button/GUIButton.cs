/*
 * Button states, sound kinds and page-button substates; Disabled shares Inactive's value of 0.
 */
using UnityEngine;

public enum GUIButtonState
{
	Inactive = 0,
	Normal,
	Pressed,
	Hover,

	Disabled = Inactive
}

public enum GUIButtonSoundType
{
	NoSound,
	Confirm,
	Back,
	Purchase,
	ScoreTally,
}

// GUIPageButton
public enum GUIPageButtonSubState
{
	Active = 0,
	Idle
}
