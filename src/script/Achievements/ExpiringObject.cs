/*
 * Destroys its GameObject once the effects found under it at Start have run out. Each frame,
 * Update asks the check chosen by Expiry whether animations, emitters or sound effects are still
 * alive. Only when none are does it count down ExtendedLifespan. OnPause freezes or resumes every
 * child emitter and animation, and Update does nothing while paused. SetRotationUntilExpiration
 * adds a spin that turns into a shrink-out during the last second of the lifespan.
 */
using UnityEngine;
using LiftOff.Defs;

public class ExpiringObject : MonoBehaviour {
	
	protected bool m_Paused;
	protected Animation[] m_Animations;
	protected ParticleEmitter[] m_Emitters;
	protected SFX[] m_SFXs;
	protected bool m_RotatingUntilExpiration;
	protected bool m_RotatingPostAnimation;
	protected Vector3 m_RotationDirection = Vector3.zero;
	protected float m_RotationRate = 1.0f;
	protected float m_ExtendedLifespan;
	protected ExpiryMode m_Expiry;
	protected Transform m_Transform;
	
	public bool Paused {
		get {
			return m_Paused;
		}
	}
	
	public float ExtendedLifespan {
		get {
			return m_ExtendedLifespan;
		}
		set {
			m_ExtendedLifespan = value;
		}
	}
	
	/// <summary>
	/// Rotate treats rate as degrees per frame around rotDir, not degrees per second.
	/// </summary>
	public void SetRotationUntilExpiration(Vector3 rotDir, float rate) {
		m_RotatingUntilExpiration = true;
		m_RotationDirection = rotDir;
		m_RotationRate = rate;
	}
	
	public ExpiryMode Expiry {
		get {
			return m_Expiry;
		}
		set {
			m_Expiry = value;
		}
	}
	
	public Transform TheTransform {
		get {
			return m_Transform;
		}
		set {
			m_Transform = value;
		}
	}
	
	/// <summary>
	/// Children are looked up on every call, so components added after Start are paused too.
	/// Passing the current status does nothing.
	/// </summary>
	public virtual void OnPause(bool pStatus) {
		if (m_Paused != pStatus) {
			ParticleEmitter[] emitters = this.GetComponentsInChildren<ParticleEmitter>();
			foreach (ParticleEmitter emitter in emitters) {
				emitter.enabled = pStatus == true ? false : true;
			}
			
	        Animation[] anims = this.GetComponentsInChildren<Animation>();
	        foreach (Animation anim in anims) {
	            foreach (AnimationState state in anim) {
	                state.speed = pStatus == true ? 0.0f : 1.0f;
	            }
	        }
	        
	        m_Paused = pStatus;
		}
    }
	
	protected bool CheckForAnimations() {
		if (m_Animations != null) {
			foreach (Animation anim in m_Animations) {
				if (anim != null && anim.isPlaying) {
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// An emitter counts as alive while its component exists, not only while it emits. EMITTER mode
	/// therefore waits until every emitter captured in Start is destroyed.
	/// </summary>
	protected bool CheckForEmitters() {
		if (m_Emitters != null) {
			foreach (ParticleEmitter emit in m_Emitters) {
				if (emit != null) {
					return true;
				}
			}
		}
		return false;
	}
	
	protected bool CheckForSFXs() {
		if (m_SFXs != null) {
			foreach (SFX sfx in m_SFXs) {
				if (sfx != null && !sfx.finished) {
					return true;
				}
			}
		}
		return false;
	}
	
	protected virtual void Awake() {
		m_Transform = transform;
	}
	
	// Use this for initialization
	protected virtual void Start () {
		// These arrays are filled once here, so components added later are ignored by the checks.
		m_Emitters = this.GetComponentsInChildren<ParticleEmitter>();
		m_Animations = this.GetComponentsInChildren<Animation>();
		m_SFXs = this.GetComponentsInChildren<SFX>();
	}
	
	// Update is called once per frame
	protected virtual void Update () {
		if (!m_Paused) {
			
			if (m_RotatingUntilExpiration && m_Transform != null) {
				m_Transform.Rotate(m_RotationDirection, m_RotationRate);
			}
			if (Expiry != ExpiryMode.NONE) {
				bool expires = false;
				switch (Expiry) {
				case ExpiryMode.ANIMATION:
					expires = CheckForAnimations();
					break;
				case ExpiryMode.EMITTER:
		            expires = CheckForEmitters();
					break;
				case ExpiryMode.SFX:
					expires = CheckForSFXs();
					break;
				default:
				case ExpiryMode.DEFAULT:
					// Unknown modes fall through to DEFAULT, which stays alive while any of the
					// three checks holds.
					expires = CheckForAnimations() || CheckForEmitters() || CheckForSFXs();
					break;
				}
	            // Here expires means the effects are still running. The countdown starts only when
	            // nothing is running, so with the default lifespan of 0 the object is destroyed on
	            // the first idle frame.
	            if (!expires) {
					m_ExtendedLifespan -= Time.deltaTime;
					
					// In the last second the emitters are muted once and the scale follows the
					// remaining time. For example, 0.4 s left gives a scale of 0.4.
					if (m_RotatingUntilExpiration && m_ExtendedLifespan <= 1.0f) {
						if (!m_RotatingPostAnimation) {
							m_RotatingPostAnimation = true;
							ParticleEmitter[] emitters = this.GetComponentsInChildren<ParticleEmitter>();
							foreach (ParticleEmitter emitter in emitters) {
								emitter.minEmission = 0;
								emitter.maxEmission = 0;
							}
						}
						m_Transform.localScale = Vector3.one * m_ExtendedLifespan;
					}
					
					if (m_ExtendedLifespan <= 0.0f) {
						Destroy(gameObject);
					}
	            }
			}
		}
	}
	
	protected virtual void OnDestroy() {
		
	}
}
