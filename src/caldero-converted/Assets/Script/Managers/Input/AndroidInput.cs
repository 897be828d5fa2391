/*
 * Key state values IDLE, DOWN and UP, numbered 0 to 2.
 */
using UnityEngine;

namespace AndroidInput
{
	public enum KeyState
	{
		IDLE,
		DOWN,
		UP
	}
}
