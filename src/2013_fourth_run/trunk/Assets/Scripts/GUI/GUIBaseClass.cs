/*
 * Abstract input contract that clickable GUI components implement.
 */
using UnityEngine;

public abstract class GUIBaseClass : MonoBehaviour
{
	public abstract void Click();

	public abstract void Release();

	public abstract void PressAndHold();

	public abstract bool IsPressed();

	public abstract bool IsHidden();
}
