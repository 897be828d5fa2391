/*
 * Phase sequence: Prelude 0, then P1 to P4 with intermissions between them, then Defeated 8.
 */
using UnityEngine;

namespace LiftOff.Defs
{
	public enum Phase
	{
		Prelude = 0,
		P1,
		Intermission1,
		P2,
		Intermission2,
		P3,
		Intermission3,
		P4,
		Defeated
	}
}
