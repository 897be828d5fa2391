/*
 * Links two portals so that a player or rocket entering one reappears at the other and is launched
 * along the far portal's up axis. On entry the object's velocity is stored in the destination
 * portal's dictionary and the object is moved there. On leaving the entry portal, the stored speed
 * is replayed along the destination's up axis and the record is dropped. An object recorded in
 * either dictionary is ignored on entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class BlackHoleController : MonoBehaviour
{
	public BlackHolePortal m_PortalA;
	public BlackHolePortal m_PortalB;
	private Transform m_tPortalA;
	private Transform m_tPortalB;
	/// <summary>
	/// Objects heading to portal A, keyed by transform, with the velocity they had on entering
	/// portal B; m_ContainedObjectsB mirrors this for the other direction.
	/// </summary>
	private Dictionary <Transform, Vector3> m_ContainedObjectsA = new Dictionary <Transform, Vector3> ();
	private Dictionary <Transform, Vector3> m_ContainedObjectsB = new Dictionary <Transform, Vector3> ();

	void Awake ()
	{
		m_tPortalA = m_PortalA.transform;
		m_tPortalB = m_PortalB.transform;
	}

	public void DoOnTriggerEnter (Transform portal, Collider other, bool isPlayer)
	{
		Transform theObject = other.transform;
		// The containment check stops the arrival at the destination portal, whose trigger fires
		// right after the move, from sending the object straight back.
		if (theObject == null || m_ContainedObjectsA.ContainsKey (theObject) || m_ContainedObjectsB.ContainsKey (theObject))
			return;
			
		if (portal == m_tPortalA) {
			m_ContainedObjectsB.Add (theObject, other.rigidbody.velocity);
			
			// Send the Object to Portal B
			theObject.transform.position = m_tPortalB.position;
		} else if (portal == m_tPortalB) {
			m_ContainedObjectsA.Add (theObject, other.rigidbody.velocity);
			
			// Send the Object to Portal A
			theObject.position = m_tPortalA.position;
		}
	}

	public void DoOnTriggerExit (Transform portal, Collider other, bool isPlayer)
	{
		Transform theObject = other.transform;
		if (theObject == null || (!m_ContainedObjectsA.ContainsKey (theObject) && !m_ContainedObjectsB.ContainsKey (theObject)))
			return;
			
		Vector3 snapshotVelocity;
			
		if (portal == m_tPortalA) {
			if (m_ContainedObjectsB.TryGetValue (theObject, out snapshotVelocity)) {
				if (isPlayer) {
					// Only the entry speed is kept; the direction comes from B's up. Example: with
					// a minimum of 20, an entry speed of 10 gives sqrMagnitude 100 < 400, so the
					// force becomes 20; with a maximum of 100, a speed of 150 is cut to 100. A
					// limit of 0 or less turns that check off.
					Vector3 sendingForce = m_tPortalB.up * snapshotVelocity.magnitude;
					if (m_PortalB.m_MinimumForce > 0 && sendingForce.sqrMagnitude < m_PortalB.m_MinimumForce * m_PortalB.m_MinimumForce)
						sendingForce = m_tPortalB.up * m_PortalB.m_MinimumForce;
					else if (m_PortalB.m_MaximumForce > 0 && sendingForce.sqrMagnitude > m_PortalB.m_MaximumForce * m_PortalB.m_MaximumForce)
						sendingForce = m_tPortalB.up * m_PortalB.m_MaximumForce;

					// Attaching Force to Player			
					other.attachedRigidbody.velocity = Vector3.zero;
					other.attachedRigidbody.AddForce (sendingForce, ForceMode.Impulse);
					
					if (GameManager.instance.current_stage != null)
						GameManager.instance.current_stage.pc.DoRecoveryFromPortal (sendingForce);
				} else {
					// Rockets are not clamped: they are turned to face B's up and given their
					// entry speed along it directly.
					theObject.LookAt (theObject.position + m_tPortalB.up);
					other.attachedRigidbody.velocity = m_tPortalB.up * snapshotVelocity.magnitude;
				}
				
				m_ContainedObjectsB.Remove (theObject);
			}
		} else if (portal == m_tPortalB) {
			if (m_ContainedObjectsA.TryGetValue (theObject, out snapshotVelocity)) {
				if (isPlayer) {
					Vector3 sendingForce = m_tPortalA.up * snapshotVelocity.magnitude;
					if (m_PortalA.m_MinimumForce > 0 && sendingForce.sqrMagnitude < m_PortalA.m_MinimumForce * m_PortalA.m_MinimumForce)
						sendingForce = m_tPortalA.up * m_PortalA.m_MinimumForce;
					else if (m_PortalA.m_MaximumForce > 0 && sendingForce.sqrMagnitude > m_PortalA.m_MaximumForce * m_PortalA.m_MaximumForce)
						sendingForce = m_tPortalA.up * m_PortalA.m_MaximumForce;

					// Attaching Force to Player			
					other.attachedRigidbody.velocity = Vector3.zero;
					other.attachedRigidbody.AddForce (sendingForce, ForceMode.Impulse);
					
					if (GameManager.instance.current_stage != null)
						GameManager.instance.current_stage.pc.DoRecoveryFromPortal (sendingForce);
				} else {
					theObject.LookAt (theObject.position + m_tPortalA.up);
					other.attachedRigidbody.velocity = m_tPortalA.up * snapshotVelocity.magnitude;
				}
			
				m_ContainedObjectsA.Remove (theObject);
			}
		}
	}
}
