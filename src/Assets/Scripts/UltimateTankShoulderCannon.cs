/*
 * Drives one shoulder cannon of a tank through a timed cycle of aim, fire and recoil toward the
 * player's predicted path. Start finds the left or right cannon child and adds a MortarShooter to
 * its muzzle node. Each frame, Update skips all work while paused, dormant or while the parent
 * tank is not visible. Otherwise, once the moving timer reaches 3 or below, SetAim picks a target
 * and AdjustAim turns the turret and cannon toward it each frame. It fires when the shell's flight
 * time matches the target's arrival time and the muzzle points at it, then recoils for 0.5
 * seconds.
 */
using UnityEngine;
public class UltimateTankShoulderCannon : MonoBehaviour {
	private const float TANK_FIRING_FORCE = 100.0f;
	private UltimateTank m_ParentTank;
	private TankBehaviorState m_TankBehaviorState;
	private float moving_duration;
	private float recoling_elapsed_time;
	private float dBearing;
	private float dElevation;
	private Vector3 m_AimingPos;
	private float m_TimeToAimingPoint;
	private Transform turretTransform;
	private Transform cannonTransform;
	private MortarShooter m_MortarShooter;
	private bool m_isLeft;

	private enum TankBehaviorState {
		Moving,
		Thinking,
		Aiming,
		Recoiling
	}

	public UltimateTank ParentTank {
		get { return m_ParentTank; }
		set { m_ParentTank = value; }
	}

	/// <summary>
	/// Mirrors the sign of the bearing correction in AdjustAim, because the two shoulder cannons
	/// turn in opposite directions for the same offset.
	/// </summary>
	public bool isLeft {
		set { m_isLeft = value; }
	}

	protected bool m_Dormant;
	public bool Dormant {
		get { return m_Dormant; }
		set { m_Dormant = value; }
	}

	// Pausing properties
	protected bool m_Paused;
	
	/// <summary>
	/// Only acts when the status changes; it turns off child particle emitters and sets child
	/// animation speeds to 0 on pause, and restores them on unpause.
	/// </summary>
	public void OnPause (bool pStatus) {
		if (m_Paused != pStatus) {
			ParticleEmitter[] pSystems = this.GetComponentsInChildren<ParticleEmitter>();
			foreach (ParticleEmitter emitter in pSystems) {
				emitter.enabled = pStatus ? false : true;
			}
			
			Animation[] animations = this.GetComponentsInChildren<Animation>();
			foreach (Animation anim in animations) {
				foreach (AnimationState animState in anim) {
					animState.speed = pStatus ? 0 : 1;
				}
			}
			
			m_Paused = pStatus;
		}
	}

	private void Start() {
		turretTransform = this.gameObject.transform;

		// The left cannon is searched first; the right one is used only if no left child exists,
		// and m_MortarShooter stays null if neither muzzle node is found.
		cannonTransform = transform.Find("lo_Object_GMComplete05_edit:CannonCylinder_Left");
		if (cannonTransform != null) {
			Transform mortarTransform = cannonTransform.Find("lo_Object_GMComplete05_edit:node_cannonL");
			if (mortarTransform != null) {
				m_MortarShooter = mortarTransform.gameObject.AddComponent<MortarShooter>();
			}
		} else {
			cannonTransform = transform.Find("lo_Object_GMComplete05_edit:CannonCylinder_Right");
			if (cannonTransform != null) {
				Transform mortarTransform = cannonTransform.Find("lo_Object_GMComplete05_edit:node_cannonR");
				if (mortarTransform != null) {
					m_MortarShooter = mortarTransform.gameObject.AddComponent<MortarShooter>();
				}				
			}
		}
	}

	private void fire() {
		if (m_MortarShooter != null) {
			m_MortarShooter.Fire(m_AimingPos, 15.0f, TANK_FIRING_FORCE);
		}
	}

	/// <summary>
	/// Takes the first of five predicted positions (1 to 5 seconds ahead) whose flight time,
	/// distance / 100, fits within that lead. For example, at 150 units the 1-second point fails
	/// (1.5 s) and a 180-unit 2-second point passes (1.8 s). If none passes, the 5-second point is
	/// kept.
	/// </summary>
	private void SetAim() {
		Vector3[] predicted_positions = GameManager.instance.current_stage.pc.GetPredictedPositions(5);

		for (int i=0; i<5; i++) {
			m_TimeToAimingPoint = i + 1.0f;
			m_AimingPos = predicted_positions[i];
			Vector3 vDistance = m_AimingPos - transform.position;
			float time = vDistance.magnitude / TANK_FIRING_FORCE;
			if (time <= m_TimeToAimingPoint) {
				break;
			}
		}
	}

	/// <summary>
	/// Works in turret-local space: bearing is the signed angle in the local YZ plane from local
	/// up, and elevation is the signed angle of (YZ distance, local x) from up, clamped to between
	/// -10 and 5 degrees.
	/// </summary>
	private void AdjustAim() {
		Vector3 v = turretTransform.InverseTransformPoint(m_AimingPos);

		Vector2 vForward = new Vector2(Vector3.up.y, Vector3.up.z);
		Vector2 v_prime = new Vector2(v.y, v.z);

		float bearing = Vector2.Angle(vForward, v_prime);
		float val = vForward.y * v_prime.x - vForward.x * v_prime.y;
		if (val > 0) {
			dBearing = m_isLeft ? bearing : -bearing;
		} else {
			dBearing = m_isLeft ? -bearing : bearing;
		}

		Vector2 vForward1 = new Vector2(Vector3.up.y, Vector3.up.z);
		Vector2 v_prime1 = new Vector2(v_prime.magnitude, v.x);
		// Maps the Euler angle from 0..360 to signed degrees, so 350 becomes -10 and can be
		// compared with the clamped target elevation.
		float curr_elevation = cannonTransform.localEulerAngles.z > 180 ? cannonTransform.localEulerAngles.z - 360.0f : cannonTransform.localEulerAngles.z;
		
		float elevation1 = Vector2.Angle(vForward1, v_prime1);
		float elevation;
		float val1 = vForward1.y * v_prime1.x - vForward1.x * v_prime1.y;
		if (val1 > 0) {
			elevation = elevation1;
		} else {
			elevation = -elevation1;
		}

		if (elevation > 5.0f) {
			elevation = 5.0f;
		} else if (elevation < -10.0f) {
			elevation = -10.0f;
		}
		dElevation = elevation - curr_elevation;
	}

	private void Update() {
		if ((m_ParentTank != null) && (!m_ParentTank.Visible)) {
			return;
		}
		if ((m_Paused) || (m_Dormant)) {
			return;
		}
		switch (m_TankBehaviorState) {
			case TankBehaviorState.Moving:
			{
				moving_duration -= Time.deltaTime;
				if (moving_duration <= 3.0f) {
					m_TankBehaviorState = TankBehaviorState.Aiming;
					SetAim();
				}
				break;
			}
			case TankBehaviorState.Aiming:
			{
				m_TimeToAimingPoint -= Time.deltaTime;
				AdjustAim();
				// Each axis turns at most 90 degrees per second and never past the remaining
				// delta, so the turret stops exactly on target instead of overshooting.
				float bearing = 0.0f;
				if (dBearing < 0.0f) {
					bearing = -90.0f * Time.deltaTime;
					if (bearing < dBearing) {
						bearing = dBearing;
					}
				} else if (dBearing > 0.0f) {
					bearing = 90.0f * Time.deltaTime;
					if (bearing > dBearing) {
						bearing = dBearing;
					}
				}
				if (bearing != 0.0f) {
					turretTransform.Rotate(Vector3.right, bearing, Space.Self);
				}
				float elevation = 0.0f;
				if (dElevation < 0.0f) {
					elevation = -90.0f * Time.deltaTime;
					if (elevation < dElevation) {
						elevation = dElevation;
					}
				} else if (dElevation > 0.0f) {
					elevation = 90.0f * Time.deltaTime;
					if (elevation > dElevation) {
						elevation = dElevation;
					}
				}
				if (elevation != 0.0f) {
					cannonTransform.Rotate(Vector3.forward, elevation);
				}

				Vector3 vDistance = m_AimingPos - m_MortarShooter.transform.position;
				float time = vDistance.magnitude / TANK_FIRING_FORCE;
				// A difference of -0.05 or less means the shell would arrive too late, so a new
				// target is picked. Within (-0.05, 0.05] the cannon fires only if the muzzle's up
				// axis is within 5 degrees of the target.
				float ftimediff = m_TimeToAimingPoint - time;
			    if (ftimediff <= -0.05f) {
					SetAim();
				} else if (ftimediff <= 0.05f) {
					float angle = Vector3.Angle(vDistance, m_MortarShooter.transform.up);
					bool r = angle < 5.0f;
					if (r) {
						fire();
						m_TankBehaviorState = TankBehaviorState.Recoiling;
						recoling_elapsed_time = 0.0f;
					}
				}
				break;
			}
			case TankBehaviorState.Recoiling:
			{
				recoling_elapsed_time += Time.deltaTime;
				if (recoling_elapsed_time > 0.5f) {
					m_TankBehaviorState = TankBehaviorState.Moving;
				}
				break;
			}
		}
	}
}
