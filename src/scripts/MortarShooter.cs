/*
 * Spawns mortar shells from this object's position. Awake caches the transform, and Start loads a
 * muzzle smoke effect as a child, which all three fire methods use. Each shot creates a new
 * MortarRocket object, builds it and places it at the muzzle. It then launches the shell with the
 * given force as its mass and a velocity of direction times speed.
 */
using UnityEngine;
using LiftOff;

public class MortarShooter : MonoBehaviour {
	private TankMuzzleSmokeEffect		pMuzzleSmoke = null;
	
	private Transform						m_Transform;
	
	private void Awake() {
		m_Transform = transform;
	}
	
	private void Start() {
		if (m_Transform == null) {
			m_Transform = transform;
		}
		
		if (pMuzzleSmoke == null) {
			GameObject pObj = null;
			if (RuntimeLoad.AsGameObject("Tanks/Effects/MuzzleSmokes", out pObj, true, m_Transform)) {
				pMuzzleSmoke = ((TankMuzzleSmokeEffect)pObj.GetComponent(typeof(TankMuzzleSmokeEffect)));
			}
		}
	}
	
	// interface
	public void Fire(float force, float speed) {
		GameObject go = new GameObject("Mortar");
		MortarRocket bshot = go.AddComponent<MortarRocket>();
		bshot.build();
		bshot.transform.position = m_Transform.position;
		bshot.transform.rotation = m_Transform.rotation;
		bshot.transform.localScale = m_Transform.localScale;
		// Launch
		bshot.launch(force, m_Transform.forward * speed);
		// Effect
		pMuzzleSmoke.Emit();
	}
	
	public void Fire(Vector3 targetPos, float force, float speed) {
		GameObject go = new GameObject("Mortar");
		MortarRocket bshot = go.AddComponent<MortarRocket>();
		
		bshot.build();
		
		Vector3 pos1 = targetPos;
		Vector3 pos2 = m_Transform.position;

		bshot.transform.position = pos2;
		// Aims straight at the target; the direction is normalized, so speed alone sets the launch
		// speed.
		bshot.transform.rotation = Quaternion.LookRotation(pos1 - pos2);
		Vector3 dir1 = (pos1 - pos2).normalized;
		bshot.launch(force, dir1 * speed);
		
		pMuzzleSmoke.Emit();

		SoundManager.instance.createNewSFX("snd_tank_fire", true);	
	}
	
	public void FireFor(Vector3 direction, float force, float speed) {
		GameObject go = new GameObject("Mortar");
		MortarRocket bshot = go.AddComponent<MortarRocket>();
		
		bshot.build();
		
		bshot.transform.position = m_Transform.position;
		bshot.transform.rotation = m_Transform.rotation;
		// The direction is used as given, so a non-unit vector scales the launch speed too.
		bshot.launch(force, direction * speed);
		
		pMuzzleSmoke.Emit();

		SoundManager.instance.createNewSFX("snd_tank_fire", true);	
	}
}
