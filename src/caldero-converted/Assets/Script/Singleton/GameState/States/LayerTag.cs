/*
 * Layer numbers by name; Default is 0, and the rest run from 8 to 31, the top of Unity's 32 layer
 * slots.
 */
using UnityEngine;

namespace LiftOff.Defs
{
	public enum LayerTag
	{
		Default = 0,
		PlayerAscending = 8,
		PlayerDescending = 9,
		Firework = 10,
		Target = 11,
		Hazard = 12,
		Collectible = 13,
		Booster = 14,
		Cloud = 15,
		FinaleTarget = 16,
		GUI = 17,
		Mortar = 18,
		FoxfireCollectible = 19,
		Player = 20,
		Tornado = 21,
		Cutscene = 22,
		TitleScreen = 23,
		Leaf = 24,
		Explosion = 25,
		Tank = 26,
		Hidden = 27,
		Skydome = 28,
		Pulsewave = 29,
		Loading = 30,
		Portal = 31,
	}
}
