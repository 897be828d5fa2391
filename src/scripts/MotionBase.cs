/*
 * A base behaviour that caches its transform and all child particle emitters and animations in
 * Start, then pauses or resumes them together in OnPause. Components added after Start are not in
 * the cached arrays.
 */
using UnityEngine;

public class MotionBase : MonoBehaviour {
	protected Transform			m_Transform;
	public Transform TheTransform {
		get { return m_Transform; }
		set { m_Transform = value; }	
	}
	
	protected bool				m_Paused = false;
	public bool Paused {
		get { return m_Paused; }
	}
	
	protected ParticleEmitter[]	m_Emitters = null;
	
	protected Animation[]		m_Animations = null;
	
	// Interface
	public virtual void OnPause (bool pStatus) {
		// Acts only on a change. Destroyed entries are skipped, and animation speed goes to 0 when
		// paused and back to 1 on resume.
		if (m_Paused != pStatus) {
			if (m_Emitters != null) {
				foreach (ParticleEmitter pe in m_Emitters) {
					if (pe != null) {
						pe.enabled = (pStatus)?false:true;
					}
				}
			}
			if (m_Animations != null) {
				foreach (Animation an in m_Animations) {
					if (an != null) {
						foreach (AnimationState aState in an) {
							if (aState != null) {
								aState.speed = (pStatus)?0:1;
							}
						}
					}
				}
			}
			m_Paused = pStatus;
		}
	}
	
	protected virtual void Start() {
		m_Transform = transform;
		
		m_Emitters = GetComponentsInChildren<ParticleEmitter>();
		m_Animations = GetComponentsInChildren<Animation>();
	}
}
