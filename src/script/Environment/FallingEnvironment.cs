/*
 * Moves its object straight down at a fixed speed once Activate is called. It stops, and reports
 * DoneFalling, when it reaches m_MaxFallDepth or the stage moves beyond FINALE_COMPLETE_WIN.
 */
using UnityEngine;
using LiftOff;
using LiftOff.Defs;

public class FallingEnvironment : MonoBehaviour {

	public float m_MaxFallDepth;
	public float m_FallingSpeed;
	
	private bool m_DoneFalling;
	private bool m_Activated;
	private Transform m_Transform;
	private bool m_Paused;
	
	public bool DoneFalling {
		get {
			return m_DoneFalling;
		}
	}
	
	public bool Activated {
		get {
			return m_Activated;
		}
	}
	
	public void OnPause(bool pStatus) {
		if (m_Paused != pStatus) {
			m_Paused = pStatus;
		}
	}
	
	// Use this for initialization
	public void Start () {
		m_Transform = transform;
		// A zero or upward speed is replaced with -1, so the object always falls.
		if (m_FallingSpeed >= 0.0f) {
			m_FallingSpeed = -1.0f;
		}
	}
	
	public void Activate() {
		m_Activated = true;
	}
	
	// Update is called once per frame
	void LateUpdate () {
		if (m_Activated && !m_DoneFalling && !m_Paused) {
			m_Transform.position = new Vector3(m_Transform.position.x, 
				m_Transform.position.y + m_FallingSpeed * Time.deltaTime, m_Transform.position.z);
			
			// The last step is not clamped, so y can end slightly below the depth. The state test
			// depends on the declared order of InGameState.
			if (m_Transform.position.y <= m_MaxFallDepth || 
				GameManager.instance.current_stage.CurrentState > InGameState.FINALE_COMPLETE_WIN) {
				m_DoneFalling = true;
			}
		}
	}
}
