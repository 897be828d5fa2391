/*
 * Destroys a tank target in two phases. Detonate can first play a death animation on the target
 * mesh, and then starts the explosion sound and TankExplosion effect and removes the mesh. Start
 * calls Detonate unless WaitForDetonation is set, in which case the owner must call it. Update
 * replaces the base version and has no lifespan countdown or rotation. It destroys the object on
 * the first unpaused frame after detonation, once neither the chosen expiry check nor any
 * shockwave child holds.
 */
using UnityEngine;
using System.Collections;
using LiftOff.Defs;

public class ExpiringTankObject : ExpiringObject {
	
	protected GameObject m_TargetMesh;
	protected SFX m_ExplosionSFX;
	protected TankExplosion m_TankExplosionEffect;
	protected float m_ViewHeight;
	protected bool m_WaitForDetonation;
	protected bool m_AnimateBeforeDetonation;
	protected GameObject m_DeathAnimationObject;
	protected string m_DeathAnimationName;
	protected Shockwave[] m_Shockwaves;
	
	public GameObject TargetMesh {
		get {
			return m_TargetMesh;
		}
		set {
			m_TargetMesh = value;
		}
	}
	
	public SFX ExplosionSFX {
		get {
			return m_ExplosionSFX;
		}
		set {
			m_ExplosionSFX = value;
		}
	}
	
	public TankExplosion TankExplosionEffect {
		get {
			return m_TankExplosionEffect;
		}
		set {
			m_TankExplosionEffect = value;
		}
	}
	
	public float ViewHeight {
		get {
			return m_ViewHeight;
		}
		set {
			m_ViewHeight = value;
		}
	}
	
	public bool WaitForDetonation {
		get {
			return m_WaitForDetonation;
		}
		set {
			m_WaitForDetonation = value;
		}
	}
	
	public bool AnimateBeforeDetonation {
		get {
			return m_AnimateBeforeDetonation;
		}
		set {
			m_AnimateBeforeDetonation = value;
		}
	}
	
	public GameObject DeathAnimationObject {
		get {
			return m_DeathAnimationObject;
		}
		set {
			m_DeathAnimationObject = value;
		}
	}
	
	public string DeathAnimationName {
		get {
			return m_DeathAnimationName;
		}
		set {
			m_DeathAnimationName = value;
		}
	}
	
	protected bool CheckForShockwaves() {
		if (m_Shockwaves != null) {
			foreach (Shockwave sw in m_Shockwaves) {
				if (sw != null) {
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Returns true only when the sound has both started and finished. A missing sound counts as
	/// not finished.
	/// </summary>
	public bool SFXFinished() {
		if (m_ExplosionSFX != null) {
			if (m_ExplosionSFX.has_started && m_ExplosionSFX.finished) {
				return true;
			}
			return false;
		}
		return false;
	}
	
	public void Detonate() {
		// The animated path tells the effect to hold off. RunDeathAnimation later clears the flag
		// and calls back in here, which reaches the branch below.
		if (m_AnimateBeforeDetonation) {
			m_TankExplosionEffect.waitForDetonation = true;
			StartCoroutine(RunDeathAnimation());
		}
		else {
			m_WaitForDetonation = false;
			
			if (m_ExplosionSFX != null) {
				// The sound plays only once and only while in game. A sound that has already
				// finished has its component removed instead.
				if (!m_ExplosionSFX.has_started && GameManager.instance.InGame) {
					m_ExplosionSFX.playSFX();
				}
				else if (m_ExplosionSFX.finished) {
					Destroy(m_ExplosionSFX);
					m_ExplosionSFX = null;
				}
			}
			 
			if (m_TankExplosionEffect != null) {
				m_TankExplosionEffect.Detonate();
			}
			
			if (m_TargetMesh != null) {
				Destroy(m_TargetMesh);
				m_TargetMesh = null;
			}
			
			OnPause(false);
		}
	}
	
	private IEnumerator RunDeathAnimation() {
		if (m_TargetMesh != null && m_TargetMesh.animation != null) {
			if (!m_TargetMesh.animation.isPlaying) {
				m_TargetMesh.animation.Play(m_DeathAnimationName);
			}
		}
		
		// Update is skipped throughout this wait because m_AnimateBeforeDetonation is still true.
		// Expiry is restored before that flag is cleared.
		LiftOff.Defs.ExpiryMode oldExpiry = Expiry;
		Expiry = ExpiryMode.ANIMATION;
		while (m_TargetMesh != null && m_TargetMesh.animation != null && m_TargetMesh.animation.isPlaying) {
			yield return null;
		}
		Expiry = oldExpiry;
		
		m_AnimateBeforeDetonation = false;
		Detonate();
	}
	
	// Use this for initialization
	protected override void Start () {
		base.Start();
		
		// Shockwaves are gathered after base.Start, so Update can keep the object alive while any
		// of them exists.
		m_Shockwaves = GetComponentsInChildren<Shockwave>();
		
		if (!m_WaitForDetonation) {
			Detonate();
		}
	}
	
	// Update is called once per frame
	protected override void Update () {
		if (!m_Paused && Expiry != LiftOff.Defs.ExpiryMode.NONE && !m_WaitForDetonation && !m_AnimateBeforeDetonation) {
			bool expires = false;
			switch (Expiry) {
			case LiftOff.Defs.ExpiryMode.ANIMATION:
				expires = CheckForAnimations();
				break;
			case LiftOff.Defs.ExpiryMode.EMITTER:
				expires = CheckForEmitters();
				break;
			case LiftOff.Defs.ExpiryMode.SFX:
				expires = CheckForSFXs();
				break;
			default:
			case LiftOff.Defs.ExpiryMode.DEFAULT:
				expires = CheckForAnimations() || CheckForEmitters() || CheckForSFXs();
				break;
			}
			// Any remaining shockwave child keeps the object alive even after every other check
			// has run out.
			if (!expires) {
				expires = CheckForShockwaves();
			}
			if (!expires) {
				Destroy(gameObject);
			}
		}
	}
	
	protected override void OnDestroy() {
	}
}
