/*
 * Moves a launched rigidbody object and removes it after a five-second lifetime that Start sets.
 * When Rotated is true, its up axis is turned toward its direction of travel. Update and OnPause
 * share the paused flag. While paused, Update neither turns nor ages the object, and a launched
 * body is frozen by making it kinematic.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class Projectile : MonoBehaviour
{
	protected float m_elapsedTime = 0;
	protected float m_ttl = 0;
	protected bool m_Launched = false;
	protected bool m_Paused = false;
	private bool m_Rotated = true;
	public bool useGravity = true;

	private const float RIGID_LAUNCH_AUTO_DETONATE_DIST = 550f;

	// Debugging
	private Vector3 debugPosition;
	private Vector3 debugUp;
	private Vector3 debugVelocity;
	private Vector3 debugAxis;

	protected Vector3 tmp_rigidbody_velocity = Vector3.zero;

	public bool Rotated
	{
		get { return m_Rotated; }
		set { m_Rotated = value; }
	}

	public virtual void OnPause(bool pStatus)
	{
		if (m_Paused != pStatus)
		{
			// Only a launched body is frozen; before Launch only the flag changes.
			if (m_Launched)
			{
				if (pStatus)
				{
					// The velocity is saved before the body turns kinematic and written back once
					// it is dynamic again, so the object resumes at the speed it had.
					tmp_rigidbody_velocity = rigidbody.velocity;
					rigidbody.isKinematic = true;
				}
				else
				{
					rigidbody.isKinematic = false;
					rigidbody.velocity = tmp_rigidbody_velocity;
				}
			}
			m_Paused = pStatus;
		}
	}

	private void Start()
	{
		rigidbody.useGravity = useGravity;
		this.m_ttl = 5f;

	}

	private void Update()
	{
		if (m_Paused)
		{
			return;
		}
		if(m_Rotated)
		{
			// Turning by minus the angle around velocity × up swings up onto the velocity; if they
			// already point the same way, the angle is 0 and nothing turns.
			float theta = Vector3.Angle(rigidbody.velocity,transform.up);
			Vector3 cross = Vector3.Cross(rigidbody.velocity,transform.up);
			
			// Debugging
			debugPosition = transform.position;
			debugUp = transform.up;
			debugVelocity = rigidbody.velocity;
			debugAxis = cross;
			
			transform.RotateAround(transform.position,cross.normalized,-theta);
		}
		
		m_elapsedTime += Time.deltaTime;

		if (m_elapsedTime >= this.m_ttl)
		{
			// destroy the object after the time has elapsed
			Object.Destroy(this.gameObject);
		}
	}

	public void Launch(Vector3 lv)
	{
		m_elapsedTime = 0;

		// Zeroing first makes the launch vector replace any leftover motion instead of adding to
		// it.
		rigidbody.velocity = Vector3.zero;
		rigidbody.AddForce(lv, ForceMode.VelocityChange);
		
		
		m_Launched = true;
		
		if(m_Rotated)
		{
			float theta = Vector3.Angle(rigidbody.velocity,transform.up);
			Vector3 cross = Vector3.Cross(rigidbody.velocity,transform.up);
			
			transform.RotateAround(transform.position,cross.normalized,-theta);
		}
 
	}

	// For debugging I'll leave it here
	private void OnDrawGizmos() {
		// Up
		Gizmos.DrawLine(debugPosition, debugPosition + (debugUp * 5));

		// Velocity
		Gizmos.DrawLine(debugPosition, debugPosition + (debugVelocity * 5));

		// Rotation axis
		Gizmos.DrawLine(debugPosition, debugPosition + (debugAxis * 5));

		
	}
}
