/*
 * Drives the falling scenery from the stage state. A coroutine waits until the state passes
 * PLAYING, activates every listed FallingEnvironment and starts the camera shake. It then removes
 * the ShakeyCam component once the state passes FINALE_COMPLETE_WIN.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LiftOff;
using LiftOff.Defs;

public class FallingEnvironmentController : MonoBehaviour {
	
	public List<FallingEnvironment> m_FallingEnvironments = new List<FallingEnvironment>();
	public ShakeyCam m_ShakeyCam;
	
	private bool m_Paused;
	
	private GameStage CGameStage {
		get {
			return GameManager.instance.current_stage;
		}
	}
	
	public void OnPause(bool pStatus) {
		if (m_Paused != pStatus) {
			m_Paused = pStatus;
		}
	}

	// Use this for initialization
	void Start () {
		StartCoroutine(TriggerFall());
	}
	
	IEnumerator TriggerFall() {
		// A missing stage ends the wait at once, so the fall starts immediately.
		while (CGameStage != null && CGameStage.CurrentState <= InGameState.PLAYING) {
			yield return null;
		}
		
		if (m_FallingEnvironments != null) {
			m_FallingEnvironments
				.FindAll(fe => fe != null)
				.ForEach(fe => fe.Activate());
		}
		if (m_ShakeyCam != null) {
			m_ShakeyCam.GoNuts ();
		}
		
		while (CGameStage != null && CGameStage.CurrentState <= InGameState.FINALE_COMPLETE_WIN) {
			yield return null;
		}
		
		if (m_ShakeyCam != null) {
			Destroy(m_ShakeyCam);
			m_ShakeyCam = null;
		}
	}
	
	public bool ObjectsFalling {
		get {
			if (m_FallingEnvironments != null) {
				// Environments that have not been activated also count as falling, because
				// DoneFalling is set only when they finish.
				return m_FallingEnvironments.FindAll(
					fe => fe != null && fe.DoneFalling == false).Count > 0;
			}
			return false;
		}
	}
}
