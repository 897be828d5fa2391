/*
 * Drives a tank turret through a Moving, Aiming and Recoiling cycle on each Update while the stage
 * is active. In Aiming it picks one of five predicted positions that a shell can reach in time. It
 * then turns the turret about its up axis and the cannon about its forward axis toward that point,
 * at up to 90 degrees per second each. It fires through the MortarShooter on the cannon end once
 * the time left matches the shell's flight time and the muzzle points within 5 degrees. autoBuild,
 * run from Start, finds the transforms and shooter that Update needs.
 */
using UnityEngine;

public class MegaTankTurret : MonoBehaviour {
	/// <summary>
	/// Serves both as the shell speed passed to Fire and as the divisor for flight-time estimates,
	/// so the two agree: a point 300 units away means 3 seconds of flight.
	/// </summary>
	private const float TANK_FIRING_FORCE = 100;
	private const float LAUNCH_FORCE_X = 0.0f;
	private const float LAUNCH_FORCE_Y = 150.0f;
	private const float LAUNCH_FORCE_Z = 0.0f;
	
	private TankBehaviorState m_TankBehaviorState;
	
	private float moving_duration;
	private float recoling_elapsed_time;
	
	protected Transform turretTransform;
	protected Transform cannonTransform;
	protected Transform cannonEndTransform;
	
	private MortarShooter m_MortarShooter = null;
	
	private float dBearing;
	private float dElevationAngle;
	private Vector3 m_AimingPos;
	/// <summary>
	/// Seconds until the target is expected at m_AimingPos; set by SetAim and counted down while
	/// aiming.
	/// </summary>
	private float m_TimeToAimingPoint;
	
	protected bool m_Paused = false;
	
	// Interface
	public void OnPause (bool pStatus) {
		// Acts only on a real change of state. While paused, child emitters are disabled and
		// animation states run at speed 0; on resume they are enabled again and set to speed 1.
		if (m_Paused != pStatus) {
			ParticleEmitter[] emitters = GetComponentsInChildren<ParticleEmitter>();
			if (emitters != null) {
				foreach (ParticleEmitter pe in emitters) {
					pe.enabled = (pStatus)?false:true;
				}
			}
			
			Animation[] animations = GetComponentsInChildren<Animation>();
			if (animations != null) {
				foreach (Animation an in animations) {
					foreach (AnimationState aState in an) {
						aState.speed = (pStatus)?0:1;
					}
				}
			}
			
			m_Paused = pStatus;
		}
	}
	
	private void Awake() {
		gameObject.layer = 0;
		
		m_TankBehaviorState = TankBehaviorState.Moving;
		// Starting in Moving with a zero duration means the first active Update already drops
		// below 3 and switches to Aiming.
		setMovingDuration();
	}
	
	protected void autoBuild() {
		turretTransform = this.gameObject.transform;
		cannonTransform = this.gameObject.transform.Find("TopCannon_Gun");
		cannonEndTransform = this.gameObject.transform.Find("TopCannon_Gun/node_cannonBigM");
		m_MortarShooter = (MortarShooter)cannonEndTransform.GetComponent(typeof(MortarShooter));
		if (!m_MortarShooter) {
			m_MortarShooter = (MortarShooter)cannonEndTransform.gameObject.AddComponent(typeof(MortarShooter));
		}
	}
	
	private void Start () {
		autoBuild();
	}
	
	private void setMovingDuration() {
		moving_duration = 0;
	}
	
	private void fire() {
		if (m_MortarShooter != null) {
			// 15 becomes the shell's rigidbody mass through MortarRocket.launch, and
			// TANK_FIRING_FORCE is its launch speed.
			m_MortarShooter.Fire(m_AimingPos, 15, TANK_FIRING_FORCE);
		}
	}
	
	private void SetAim()
	{
		// Index i is taken as i + 1 seconds ahead, and the first point whose flight time fits is
		// kept. Example: 150 units at index 0 needs 1.5 s and is skipped; 180 units at index 1
		// needs 1.8 s, within 2, and is chosen. If none fits, the fifth point and 5 seconds stay
		// set.
		Vector3[] arrPredictedPositions = GameManager.instance.current_stage.pc.GetPredictedPositions(5);
		
		for (int i = 0; i < 5; i++) {
			m_TimeToAimingPoint = i + 1;
			
			m_AimingPos = arrPredictedPositions[i];
			
			Vector3 distanceToAimingPoint = m_AimingPos - transform.position;
			float timeToReachAimingPoint = distanceToAimingPoint.magnitude / TANK_FIRING_FORCE;
			
			if (timeToReachAimingPoint <= m_TimeToAimingPoint) {
				return;
			}
		}
	}
	
	private void AdjustAim()
	{
		// Bearing is measured in the XZ plane, between the turret's negative right axis and the
		// direction to the aim point. The sign comes from the 2D cross product.
		Vector3 dPos = m_AimingPos - turretTransform.position;
		Vector2 dV2 = new Vector2(-turretTransform.right.x, -turretTransform.right.z);
		Vector2 dPos2 = new Vector2(dPos.x, dPos.z);
		float angle = Vector2.Angle(dV2, dPos2);
		float sign = dV2.y * dPos2.x - dV2.x * dPos2.y;
		if (sign > 0f) {
			dBearing = angle;
		}
		else {
			dBearing = -angle;
		}
		
		Vector3 vCP = m_AimingPos - cannonTransform.position;
		// A target below the cannon is treated as level, so the cannon aims horizontally rather
		// than downward.
		if (vCP.y <= 0.0f) {
			vCP.y = 0.0f;
		}
		Vector2 vCP2 = new Vector2(vCP.x, vCP.z);
		Vector2 vC0 = new Vector2(vCP.y, vCP2.magnitude);
		Vector2 vC = new Vector2(cannonTransform.right.x, cannonTransform.right.z);
		Vector2 vC1 = new Vector2(-cannonTransform.right.y, vC.magnitude);
		float angle2 = Vector2.Angle(vC1, vC0);
		float sign2 = vC1.x * vC0.y - vC1.y * vC0.x;
		if (sign2 > 0f) {
			dElevationAngle = angle2;
		}
		else {
			dElevationAngle = -angle2;
		}
	}
	
	private void Update () {
		if (m_Paused) {
			return;
		}
		
		if (GameManager.instance.current_stage.GameActive() && !m_Paused) {
			switch (m_TankBehaviorState) {
			case TankBehaviorState.Moving:
				moving_duration -= Time.deltaTime;
				if (moving_duration <= 3.0f) {
					m_TankBehaviorState = TankBehaviorState.Aiming;
					SetAim();
				}
				break;
			case TankBehaviorState.Aiming:
				m_TimeToAimingPoint -= Time.deltaTime;
				// Adjust Aim
				AdjustAim();
				// Adjust left right angle.
				float bearingAngleToRotate = 0;
				if (dBearing < 0) {
					// Turn Right
					bearingAngleToRotate = -90 * Time.deltaTime;
					// Clamped so the 90 degrees-per-second step never overshoots. At 60 fps the
					// step is 1.5 degrees, but with 0.4 left only 0.4 is turned.
					if (bearingAngleToRotate < dBearing) {
						bearingAngleToRotate = dBearing;
					}
				}
				else if (dBearing > 0) {
					// Turn Left
					bearingAngleToRotate = 90 * Time.deltaTime;
					if (bearingAngleToRotate > dBearing) {
						bearingAngleToRotate = dBearing;
					}
				}
				if (bearingAngleToRotate != 0) {
					turretTransform.Rotate(Vector3.up, bearingAngleToRotate);
				}
				// Adjust up down angle.
				float elevationAngleToRotate = 0;
				if (dElevationAngle < 0) {
					// Rotate Ccw.
					elevationAngleToRotate = -90 * Time.deltaTime;
					if (elevationAngleToRotate < dElevationAngle) {
						elevationAngleToRotate = dElevationAngle;
					}
				}
				else if (dElevationAngle > 0) {
					// Rotate Cw.
					elevationAngleToRotate = 90 * Time.deltaTime;
					if (elevationAngleToRotate > dElevationAngle) {
						elevationAngleToRotate = dElevationAngle;
					}
				}
				if (elevationAngleToRotate != 0) {
					cannonTransform.Rotate(Vector3.forward, elevationAngleToRotate);
				}
				// ensure timing is okay
				Vector3 distanceToAimingPoint = m_AimingPos - m_MortarShooter.transform.position;
				float timeToReachAimingPoint = distanceToAimingPoint.magnitude / TANK_FIRING_FORCE;
				
				float timeOffset = m_TimeToAimingPoint - timeToReachAimingPoint;
				
				if (timeOffset <= -0.05f) {
					SetAim();
				}
				else if (timeOffset <= 0.05f) {
					bool bOnAim = Vector3.Angle(distanceToAimingPoint, m_MortarShooter.transform.forward) < 5.0f;
					
					if (bOnAim) {
						fire();
						m_TankBehaviorState = TankBehaviorState.Recoiling;
						recoling_elapsed_time = 0;
					}
				}
				break;
			case TankBehaviorState.Recoiling:
				recoling_elapsed_time += Time.deltaTime;
				// After half a second it returns to Moving, whose zero duration sends it back to
				// Aiming on the next active frame.
				if (recoling_elapsed_time > 0.5f) {
					m_TankBehaviorState = TankBehaviorState.Moving;
					setMovingDuration();
				}
				break;
			}
		}
	}
	
	private enum TankBehaviorState {
		Moving,
		Thinking,
		Aiming,
		Recoiling
	}
}
