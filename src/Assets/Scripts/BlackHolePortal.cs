/*
 * Marks one end of a black-hole pair: forwards trigger entries and exits of players and rockets to
 * its controller and spins two visual layers, with a pause flag that halts both.
 */
using UnityEngine;

public class BlackHolePortal : MonoBehaviour
{
	public BlackHoleController m_Parent;
	public SphereCollider m_Collider;
	public Transform m_TopLayer;
	public Transform m_BottomLayer;
	public float m_TopSpinSpeed = 10;
	public float m_BottomSpinSpeed = -10;
	public float m_MinimumForce = 20;
	public float m_MaximumForce = 100;
	private bool m_Paused;
	
	public void OnPause (bool pStatus)
	{
		if (m_Paused != pStatus)
			m_Paused = pStatus;
	}
	
	void OnTriggerEnter (Collider other)
	{
		// While paused, neither entry nor exit is forwarded, so an object that leaves during a
		// pause keeps its record in the controller.
		if (m_Paused)
			return;
			
		PlayerCharacter player = other.gameObject.GetComponent <PlayerCharacter> ();
		if (player != null)
			m_Parent.DoOnTriggerEnter (transform, other, true);

		Rocket rocket = other.gameObject.GetComponent <Rocket> ();
		if (rocket != null)
			m_Parent.DoOnTriggerEnter (transform, other, false);
	}

	void OnTriggerExit (Collider other)
	{
		if (m_Paused)
			return;
			
		PlayerCharacter player = other.gameObject.GetComponent <PlayerCharacter> ();
		if (player != null)
			m_Parent.DoOnTriggerExit (transform, other, true);

		Rocket rocket = other.gameObject.GetComponent <Rocket> ();
		if (rocket != null)
			m_Parent.DoOnTriggerExit (transform, other, false);
	}

	void LateUpdate ()
	{
		if (!m_Paused && m_TopLayer != null && m_BottomLayer != null) {
			// Spin speeds are degrees per second about local Y; the opposite default signs turn
			// the two layers in opposite directions.
			m_TopLayer.Rotate (0, Time.deltaTime * m_TopSpinSpeed, 0);
			m_BottomLayer.Rotate (0, Time.deltaTime * m_BottomSpinSpeed, 0);
		}
	}
}
