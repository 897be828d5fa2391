/*
 * Marks a MotionNavi path point and exposes its Transform, cached in Awake.
 */
using UnityEngine;

public class MotionWaypoint : MonoBehaviour {
	
	Transform m_Transform;
	public Transform TheTransform {
		get { return m_Transform; }
	}
	
	void Awake() {
		m_Transform = transform;
	}

	private const float SPHERE_RADIUS = 1.0f;
	public Color sphere_color = Color.red;
}
