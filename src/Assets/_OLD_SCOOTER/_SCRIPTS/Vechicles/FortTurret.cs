/*
 * Drives a fixed turret that periodically aims a mortar at where the player is predicted to be and
 * fires. Start builds child references and restarts a coroutine that keeps m_Visible in step with
 * one mesh's renderer. Update runs the state machine only while the turret is unpaused, not
 * dormant and visible, and the stage is active. Moving counts down a random wait. Aiming picks a
 * target with SetAim and turns turret and cannon at up to 90 degrees per second until the firing
 * delay ends. Recoiling waits half a second before the cycle repeats.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode()]
public class FortTurret : MonoBehaviour
{
	private const string TANK_MESH_RES_FOLDER = "Meshes and Textures/Enemies/";
	private const string TANK_MATERIAL_FOLDER = "Materials/";
	/// <summary>
	/// Bounds of the Moving wait; aiming starts when one second remains, so the idle time is 2 to 5
	/// seconds.
	/// </summary>
	private const float MIN_SMALL_FIRING_DELAY = 3f;
	private const float MAX_SMALL_FIRING_DELAY = 6f;
	/// <summary>
	/// SetAim treats this as shell speed: the distance beyond the barrel divided by it gives the
	/// flight time.
	/// </summary>
	private const float TANK_FIRING_FORCE = 100f;
	private const float LAUNCH_FORCE_X = 0f;
	private const float LAUNCH_FORCE_Y = 40f;
	private const float LAUNCH_FORCE_Z = 0f;

	private enum TankBehaviorState
	{
		Moving,
		Aiming,
		Recoiling
	}

	private bool m_Dormant;
	private Transform m_Transform;
	private TankBehaviorState m_TankBehaviorState = TankBehaviorState.Moving;
	
	private float moving_duration;
	private float firing_delay;
	private bool hasValidAim;
	private float dBaseAngle, dElevationAngle;
	private Vector3 m_AimingPos;
	
	private float recoling_elapsed_time;

	protected Transform turretTransform;
	protected Transform cannonTransform;
	
	private float barrelLength;
	
	private MortarShooter m_MortarShooter;
	
	protected bool m_Paused;
  
	public bool Dormant
	{
		get
		{
			return m_Dormant;
		}

		set
		{
			m_Dormant = value;
		}
	}

	public void OnPause( bool pStatus )
	{
		if( m_Paused != pStatus )
		{
			foreach( Animation anim in this.GetComponentsInChildren<Animation>())
			{
				foreach (AnimationState state in anim)
				{
					state.speed = (pStatus)?0:1;
				}
			}
			m_Paused = pStatus;
		}
	}

	private void OnEnable()
	{
		// This also runs before Start, while m_Transform is still unset, so the coroutine ends at
		// once and Start has to restart it after autoBuild.
		DoCheckVisibility();	//restart if Coroutine ended
	}

	private MeshRenderer m_VisibilityRef;
	private bool m_Visible;

	public bool isVisible
	{
		get { return m_Visible; }
	}

	private void DoCheckVisibility()
	{
		// Stopping first keeps a single polling loop; the string form matches the coroutine
		// started by name.
		StopCoroutine("CheckVisibility");
		StartCoroutine("CheckVisibility");
	}
	
	private System.Collections.IEnumerator CheckVisibility()
	{
		while( m_Transform != null )
		{
			if (m_VisibilityRef != null && !m_Paused) { m_Visible = m_VisibilityRef.isVisible; }
			yield return null;
		}
	}

	private void Awake()
	{
		gameObject.layer = 0;
		m_TankBehaviorState = TankBehaviorState.Moving;
		setMovingDuration();
	}

	protected void autoBuild()
	{
		m_Transform = transform;

		// Visibility follows this one sphere mesh rather than the whole turret.
		Transform cubeTransform = transform.Find("grp_turretMain/Tower_02_Gun_Sphere");
		if (cubeTransform != null)
		{
			m_VisibilityRef = cubeTransform.GetComponent<MeshRenderer>();
		}

		turretTransform = m_Transform.Find("grp_turretMain");
		cannonTransform = m_Transform.Find("grp_turretMain/grp_cannon");

		Transform cannonEnd = m_Transform.Find("grp_turretMain/grp_cannon/grp_cannon_END");
		
		barrelLength = Vector3.Distance(cannonEnd.position, cannonTransform.position);
		
		m_MortarShooter = (MortarShooter)cannonEnd.GetComponent(typeof(MortarShooter));
		if (m_MortarShooter == null)
			m_MortarShooter = (MortarShooter)cannonEnd.gameObject.AddComponent(typeof(MortarShooter));
	}
	
	private void Start()
	{
		autoBuild();
        DoCheckVisibility();
	}
	
	private void setMovingDuration()
	{
		moving_duration = UnityEngine.Random.Range(MIN_SMALL_FIRING_DELAY, MAX_SMALL_FIRING_DELAY);
	}
	
	private void fire()
	{
		m_MortarShooter.Fire(m_AimingPos, 10, TANK_FIRING_FORCE );
	}
	
	private bool SetAim(){
		Vector3[] targetpositions;
		// When the firing delay is computed, each candidate i is treated as reached i + 1 seconds
		// from now.
		targetpositions = GameManager.instance.current_stage.pc.GetPredictedPositions(5);
		for (int i = 0; i < 5; i++)
		{
			Vector2 forXZ = new Vector2(turretTransform.forward.x, turretTransform.forward.z);
			Vector2 targetXZ = new Vector2(targetpositions[i].x - turretTransform.position.x, targetpositions[i].z - turretTransform.position.z);
			
			float angle = Vector2.Angle(forXZ, targetXZ);
			// The 2D cross product is positive when the target lies clockwise from forward seen
			// from above, which matches a positive Rotate about up.
			float cross = forXZ.y * targetXZ.x - forXZ.x * targetXZ.y;
			if (cross > 0) { 
				dBaseAngle = angle;
			} else {
				dBaseAngle = -angle;
			}
			
			Vector3 cannonLocation = cannonTransform.position - turretTransform.position;
			// Rotates the cannon's offset about the turret by that yaw, which estimates where the
			// cannon will sit once it has turned.
			cannonLocation = new Vector3(Mathf.Cos(dBaseAngle * Mathf.Deg2Rad) * cannonLocation.x + Mathf.Sin(dBaseAngle * Mathf.Deg2Rad) * cannonLocation.z, cannonLocation.y, -Mathf.Sin(dBaseAngle * Mathf.Deg2Rad) * cannonLocation.x + Mathf.Cos(dBaseAngle * Mathf.Deg2Rad) * cannonLocation.z);
			Vector3 cannonPosition = turretTransform.position + cannonLocation;
			
			
			Vector3 diff = targetpositions[i] - cannonPosition;
			Vector2 diffxz = new Vector2(diff.x, diff.z);
			
			// 57.29578 is degrees per radian. The minus sign makes a target above give a negative
			// x pitch, since a positive x rotation tips the barrel down.
			float vAngle = -57.29578f * Mathf.Atan2(diff.y, diffxz.magnitude);
			if (vAngle > 180f)
				vAngle -= 360;
			
			bool vAngleValid = true;
			
			// A target more than 15 degrees below the cannon is out of reach: the pitch is clamped
			// and the candidate rejected.
			if (vAngle> 15){
				vAngle = 15;
				vAngleValid = false;
			}
			
			float curVAngle = cannonTransform.transform.localEulerAngles.x;
			
			if (curVAngle > 180)
				curVAngle -= 360;
			
			dElevationAngle = vAngle - curVAngle;
			
			float hitTime = (diff.magnitude - barrelLength) / TANK_FIRING_FORCE;
			firing_delay = i + 1 - hitTime;
			
			// A candidate is accepted only if both turns finish at 90 degrees per second before
			// the delay runs out. Example: i = 1, a target 110 units away and a 10-unit barrel
			// give hitTime 1 and firing_delay 1, so each turn must be under 90 degrees.
			if (vAngleValid && Mathf.Abs(dBaseAngle) / 90 < firing_delay && Mathf.Abs(dElevationAngle) / 90 < firing_delay)
			{
				m_AimingPos = targetpositions[i];
				return true;
			}
		}
		// On failure, the angle fields keep the last candidate's values, which Aiming still turns
		// toward while it retries each frame.
		return false;
	}
	
	private void Update()
	{
		if (m_Paused || m_Dormant || !m_Visible) { return; }

		if (GameManager.instance.current_stage.GameActive() && !m_Paused)
		{
			switch (m_TankBehaviorState)
			{
			case TankBehaviorState.Moving:
				moving_duration -= Time.deltaTime;
				
				if (moving_duration <= 1.0f)
				{
					m_TankBehaviorState = TankBehaviorState.Aiming;
					hasValidAim = SetAim();
				}
				break;
				
			case TankBehaviorState.Aiming:
					float dBaseNew = 0;
					if (dBaseAngle < 0){
						dBaseNew = -90 * Time.deltaTime;
						// The step is capped at the remaining angle, so the turret stops exactly
						// on target.
						if (dBaseNew < dBaseAngle)
							dBaseNew = dBaseAngle;
					} else if (dBaseAngle > 0){
						dBaseNew = 90 * Time.deltaTime;
						if (dBaseNew > dBaseAngle)
							dBaseNew = dBaseAngle;
					}
					
					if (dBaseNew != 0)
					{
						turretTransform.Rotate(Vector3.up, dBaseNew);
						dBaseAngle -= dBaseNew;
					}
					
					
					float dElevationNew = 0;
					if (dElevationAngle < 0){
						dElevationNew = -90 * Time.deltaTime;
						if (dElevationNew < dElevationAngle)
							dElevationNew = dElevationAngle;
					} else if (dElevationAngle > 0){
						dElevationNew = 90 * Time.deltaTime;
						if (dElevationNew > dElevationAngle)
							dElevationNew = dElevationAngle;
					}
					
					if (dElevationNew != 0)
					{
						cannonTransform.Rotate(Vector3.right, dElevationNew);
						dElevationAngle -= dElevationNew;
					}
					
					if(hasValidAim) {
						firing_delay -= Time.deltaTime;
						
						if (firing_delay <= 0.0f)
						{
							fire();
							m_TankBehaviorState = TankBehaviorState.Recoiling;
							recoling_elapsed_time = 0.0f;
						}
					} else {
						hasValidAim = SetAim();
					}
				break;
				
			case TankBehaviorState.Recoiling:
				recoling_elapsed_time += Time.deltaTime;
				
				// Half a second of recoil, then a fresh random wait.
				if (recoling_elapsed_time > 0.5f)
				{
					m_TankBehaviorState = TankBehaviorState.Moving;
					setMovingDuration();
				}
				break;
			}
		}
	}
}
