/*
 * Shuttles the object between two points: it waits at pos1, travels to pos2, waits there and
 * travels back, repeating, with each phase timed separately. It pauses while m_Paused is set.
 */
using UnityEngine;

public class PathFollower : MotionBase {
	
	public float timeAtPos1 = 1.0f;
	public float timeAtPos2 = 1.0f;
	public float timeInTransit = 1.0f;
	
	public Vector3 pos1;
	public Vector3 pos2;
	
	float timer;
	int state;
	
	// Use this for initialization
	
	protected override void Start () {
		base.Start ();
		// pos1 and pos2 are entered relative to the object and converted to world space once, so
		// later moves of the object do not shift them.
		pos1 = transform.TransformPoint(pos1);
		pos2 = transform.TransformPoint(pos2);
		state = 0;
		timer = 0;
		transform.position = pos1;
	}
	
	// Update is called once per frame
	void Update () {
		if (m_Paused) {
			return;
		}
		
		timer += Time.deltaTime;
		switch (state) {
			
		//waiting at pos1
		case 0:
			m_Transform.position = pos1;
			// Resetting timer to zero drops any overshoot, so a phase can run slightly longer than
			// set.
			if (timer >= timeAtPos1) {
				state = 1;
				timer = 0;
			}
			break;
		
		//going to pos2
		case 1:
			// Lerp clamps its fraction to 1, so an overshooting timer never carries the object
			// past pos2.
			m_Transform.position = Vector3.Lerp (pos1, pos2, timer / timeInTransit);
			if (timer >= timeInTransit) {
				state = 2;
				timer = 0;
			}
			break;
		
		//waiting at pos2
		case 2:
			m_Transform.position = pos2;
			if (timer >= timeAtPos2) {
				state = 3;
				timer = 0;
			}
			break;
		
		//going to pos1
		case 3:
			m_Transform.position = Vector3.Lerp (pos2, pos1, timer / timeInTransit);
			if (timer >= timeInTransit) {
				state = 0;
				timer = 0;
			}
			break;
		}
	}
}
