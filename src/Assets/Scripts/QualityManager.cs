/*
 * Declares a class with no state and an empty constructor.
 */
using UnityEngine;

public class QualityManager
{	
	
	
	public QualityManager ()
	{
		
	}
}
