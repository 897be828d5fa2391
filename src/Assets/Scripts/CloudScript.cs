/*
 * Turns to face its target every frame, defaulting to the main camera.
 */
using UnityEngine;

public class CloudScript : MonoBehaviour {
	
	public Transform target;

	void Update(){
		if(target == null)
			target = Camera.main.transform;
		
		transform.LookAt(target,Vector3.up);
	}
}
