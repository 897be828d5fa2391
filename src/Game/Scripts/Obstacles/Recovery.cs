using UnityEngine;

/// <summary>
/// State holder with no logic. Clear returns every field to zero or false so an instance can be
/// reused.
/// </summary>
public class Recovery
{
	public Vector3 cV = Vector3.zero;
	public float wait = 0f;																// waiting on a recovery
	public float ttRecover = 0f;														// time to recover
	public float elapsed = 0f;															// elapsed time
	public bool doneWaiting = false;													// has it waited long enough?
	public Vector3 direction = Vector3.zero;
	public Vector3 totalForceApplied = Vector3.zero;
	public Vector3 totalRecovered = Vector3.zero;

	public void Clear()
	{
		wait = ttRecover = elapsed = 0f;
		doneWaiting = false;
		cV = Vector3.zero;
		direction = Vector3.zero;
		totalForceApplied = Vector3.zero;
		totalRecovered = Vector3.zero;
	}
}
