/*
 * Runs the second phase of a boss tank: a folded arm stands up, then the arm aims a four-sided
 * turret at the player's predicted position and fires one pair of guns at a time. autoBuild finds
 * the arm joints and the eight guns and measures the arm and barrel lengths, then folds the arm
 * and pulls the guns inward. Update steps through StandingUp, Moving, Aiming and Recoiling; Aiming
 * re-solves joint angles each frame with AdjustAim and fires when timing and angle agree.
 * Separately, the turret turns a quarter after each recoil so the next gun pair faces forward.
 * Rocket hits call Damage, which counts hp down and, on the last hit, spawns an explosion and the
 * next boss object.
 */
using UnityEngine;

public class MegaTankPhase2 : Target
{
	/// <summary>
	/// Update moves through these in the order StandingUp, Moving, Aiming, Recoiling, then back to
	/// Moving for each later shot.
	/// </summary>
	private enum TankBehaviorState {
		StandingUp,
		Moving,
		Aiming,
		Recoiling
	}
	
	/// <summary>
	/// Rotating only while the turret animates a quarter turn after a recoil; Update handles it
	/// before and apart from the behavior state.
	/// </summary>
	private enum TurretState {
		Stopped,
		Rotating
	}
	
	/// <summary>
	/// Seconds per quarter turret turn, also reused as the Moving wait that follows each recoil.
	/// </summary>
	private const float TURRETROTATIONDURATION = 1f;
		
	private const float MIN_SMALL_FIRING_DELAY = 3f;
	private const float MAX_SMALL_FIRING_DELAY = 6f;
	
	/// <summary>
	/// Passed to MortarShooter.Fire and also used as a speed: SetAim and Aiming divide distance by
	/// it to estimate flight time.
	/// </summary>
	private const float TANK_FIRING_FORCE = 100f;
	private const float MORTAR_KNOCKBACK_FORCE = 20f;
	
	/// <summary>
	/// Divisor that turns extendTime into the fraction of the unfold still left.
	/// </summary>
	private const float EXTENDDURATION = 1f;
	
	private MegaTank m_pMegaTank;
	
	private MegaTankPhase2.TankBehaviorState m_TankBehaviorState;
	
	/// <summary>
	/// The first index is the turret side and matches m_CurrentRotationIndex; the second picks one
	/// of the two guns fired together.
	/// </summary>
	private MortarShooter[,] pMuzzles = new MortarShooter[4,2];
	private GameObject[,] pGuns = new GameObject[4,2];
	
	private MegaTankPhase2.TurretState m_TurretState;
	
	/// <summary>
	/// Time left in the current turret turn, counted down in Update; SetAim adds whatever remains
	/// to its time estimate.
	/// </summary>
	private float m_TurretRotationDuration;
	
	/// <summary>
	/// Side (0 to 3) whose guns fire next; it selects muzzles, barrelLength and the aim axis, and
	/// wraps back to 0 after 3.
	/// </summary>
	private int m_CurrentRotationIndex;
	/// <summary>
	/// Starts at 0, so the first Moving frame after standing up goes straight to Aiming.
	/// </summary>
	private float moving_duration;
	private float recoling_elapsed_time;
	
	protected Transform baseTransform;
	protected Transform turretTransform;
	private Transform shoulderTransform;
	private Transform elbowTransform;
	private Transform wristTransform;

	/// <summary>
	/// Signed degrees each joint still has to turn; AdjustAim sets them each Aiming frame and
	/// Update consumes them at capped speeds.
	/// </summary>
	private float dBaseAngle;
	private float dShoulderAngle;
	private float dElbowAngle;
	private float dWristAngle;
	
	/// <summary>
	/// Chosen by SetAim; m_TimeToAimingPoint counts down in Aiming and is compared with the shell's
	/// flight time.
	/// </summary>
	private Vector3 m_AimingPos;
	private float m_TimeToAimingPoint;
	
	/// <summary>
	/// Vertical offsets between arm joints, measured in autoBuild before the arm is folded.
	/// </summary>
	private float lShoulderToTurret;
	private float lShoulderToElbow;
	private float lElbowToWrist;
	private float lWristToTurret;
	/// <summary>
	/// Per side, how far the first muzzle sits from the turret centre along that side's firing
	/// axis.
	/// </summary>
	private float[] barrelLength = new float[4];
	
	/// <summary>
	/// Hits left; Damage reacts only at 2, 1 and 0.
	/// </summary>
	private int hp = 3;
	
	private const string TANK_DAMAGE_PATH = "Tanks/Effects/Tank Damage";
	
	private Damage m_pDamageEffect;
	public Damage pDamageEffect
	{
		get { return m_pDamageEffect; }
	}

	/// <summary>
	/// Returns early when the state is unchanged; otherwise emitters are switched off and every
	/// animation state is set to speed 0 while paused, with both restored on resume.
	/// </summary>
	public override void OnPause(bool pStatus)
	{
		if( m_Paused == pStatus )
			return;

		foreach( ParticleEmitter emitter in GetComponentsInChildren<ParticleEmitter>() )
			emitter.enabled = pStatus ? false : true;

		foreach( Animation animation in GetComponentsInChildren<Animation>() )
		{
			foreach (AnimationState state in animation)
			{
			    state.speed = pStatus ? 0 : 1;
			}
		}
		
		base.OnPause(pStatus);
	}
	
	void Awake()
	{
		gameObject.layer = 0; // Me falto esto por eso no rebotaba el misil
		// Starting in StandingUp makes the first active Update frames play the unfold.
		m_TankBehaviorState = TankBehaviorState.StandingUp;
	}

	/// <summary>
	/// Fold angle in degrees: shoulder -70, elbow +140, wrist -70, so the three z rotations sum to
	/// zero.
	/// </summary>
	private float extractAngle = 70f;
	/// <summary>
	/// Seconds of unfold still to play, counted down in StandingUp.
	/// </summary>
	private float extendTime = 1f;
		
	/*
	 * Funciones para automatizar la construccion del tanque
	 */
	protected override void autoBuild()
	{
		// The MegaTank component on this object supplies the mesh; its meshObject is dereferenced
		// without a check, so it must exist.
		m_pMegaTank = (MegaTank) transform.GetComponent(typeof(MegaTank));
		
		GameObject aParentModel = m_pMegaTank.meshObject;
		
		// Phase-one parts are hidden; names that are not found are skipped.
		string[] aCleanUpTransforms = new string[] {
			"Tank_MainControls/GRP_phase1_cannons",
			"Tank_MainControls/BottomBase/CowCatcher",
			"Tank_MainControls/BottomBase/BodyShield"
		};
		
		foreach(string aCleanUpTransformName in aCleanUpTransforms)
		{
			Transform aCleanUpTransform = aParentModel.transform.Find(aCleanUpTransformName);
			
			if (aCleanUpTransform != null)
			{
				aCleanUpTransform.gameObject.SetActiveRecursively(false);
			}
		}
		
		// The phase-two group is activated here, and every Find below dereferences it, so the arm
		// must be present in the model.
		baseTransform = aParentModel.transform.Find("Tank_MainControls/GRP_phase2");
		
		if (baseTransform != null)
		{
			baseTransform.gameObject.SetActiveRecursively(true);
		}
		
		// Each joint is looked up under the previous one: shoulder, elbow, wrist, then turret.
		shoulderTransform = baseTransform.Find("Arm_Shoulder/Arm_Bicep");
		elbowTransform = shoulderTransform.Find("GRP_phase2_arm/ArmJoint");
		wristTransform = elbowTransform.Find("Arm_Tricep/Arm_Wrist");
		turretTransform = wristTransform.Find("Inner_Turret_Block");
		
		shoulderTransform.gameObject.transform.localScale *= GameManager.scaleFixFactor;
		elbowTransform.gameObject.transform.localScale *= GameManager.scaleFixFactor;
		wristTransform.gameObject.transform.localScale *= GameManager.scaleFixFactor;
		turretTransform.gameObject.transform.localScale *= GameManager.scaleFixFactor;
		
		// Row i holds the gun pair on side i, in the same order as the turret rotation index and
		// the barrelLength switch.
		string[,] aTransformNames = new string[4,2]
			{
				{"TurretGun_03","TurretGun_04"},
				{"TurretGun_01","TurretGun_02"},
				{"TurretGun_07","TurretGun_08"},
				{"TurretGun_05","TurretGun_06"}
			};
		
		string[,] aMuzzleNames = new string[4,2]
			{
				{"node_gunFR","node_gunFL"},
				{"node_gunRB","node_gunRF"},
				{"node_gunBL","node_gunBR"},
				{"node_gunLF","node_gunLB"}
			};
		
		for (int i = 0; i < 4; i++)
		{
			for (int j = 0; j < 2; j++)
			{
				Transform aTransform = turretTransform.transform.Find(aTransformNames[i,j]);
				
				if (aTransform != null)
				{
					pGuns[i,j] = aTransform.gameObject;
					
					Transform aMuzzleTransform = aTransform.transform.Find(aMuzzleNames[i,j]);
					
					if (aMuzzleTransform != null)
					{
						pMuzzles[i,j] = (MortarShooter) aMuzzleTransform.GetComponent(typeof(MortarShooter));
						
						// A muzzle without a MortarShooter gets one added, so fire() can call
						// every found muzzle.
						if (pMuzzles[i,j] == null)
						pMuzzles[i,j] = (MortarShooter) aMuzzleTransform.gameObject.AddComponent(typeof(MortarShooter));
					}
				}
			}
			
			// Only the first muzzle of each row is measured, and it must have been found or this
			// line dereferences null.
			Vector3 aDirection = pMuzzles[i,0].transform.position - turretTransform.transform.position;
			
			// Each side projects onto its own firing axis (0: -right, 1: forward, 2: right, 3:
			// -forward), the same axes Update uses to test the aim.
			switch(i)
			{
				case 0:
					barrelLength[0] = Vector3.Dot(aDirection, -turretTransform.right);
					break;
				case 1:
					barrelLength[1] = Vector3.Dot(aDirection, turretTransform.forward);
					break;
				case 2:
					barrelLength[2] = Vector3.Dot(aDirection, turretTransform.right);
					break;
				case 3:
					barrelLength[3] = Vector3.Dot(aDirection, -turretTransform.forward);				
					break;
			}
		}
		
		// Lengths are plain y differences, taken while the arm is in its unrotated pose.
		lShoulderToElbow = elbowTransform.transform.position.y - shoulderTransform.transform.position.y;
		lElbowToWrist = wristTransform.transform.position.y - elbowTransform.transform.position.y;
		lWristToTurret = turretTransform.transform.position.y - wristTransform.transform.position.y;
		
		lShoulderToTurret = turretTransform.transform.position.y - shoulderTransform.transform.position.y;
		
		// Each pair moves 2 units against its firing axis: side 0 fires along -right and gets x +
		// 2, side 2 fires along right and gets x - 2, and sides 1 and 3 move the same way along z;
		// StandingUp moves them back out.
		float fractionOfTurretRight = -2f;
		
		pGuns[0,0].transform.localPosition = new Vector3(pGuns[0,0].transform.localPosition.x - fractionOfTurretRight, pGuns[0,0].transform.localPosition.y, pGuns[0,0].transform.localPosition.z);
		pGuns[0,1].transform.localPosition = new Vector3(pGuns[0,1].transform.localPosition.x - fractionOfTurretRight, pGuns[0,1].transform.localPosition.y, pGuns[0,1].transform.localPosition.z);
		
		pGuns[1,0].transform.localPosition = new Vector3(pGuns[1,0].transform.localPosition.x, pGuns[1,0].transform.localPosition.y, pGuns[1,0].transform.localPosition.z + fractionOfTurretRight);
		pGuns[1,1].transform.localPosition = new Vector3(pGuns[1,1].transform.localPosition.x, pGuns[1,1].transform.localPosition.y, pGuns[1,1].transform.localPosition.z + fractionOfTurretRight);
		
		pGuns[2,0].transform.localPosition = new Vector3(pGuns[2,0].transform.localPosition.x + fractionOfTurretRight, pGuns[2,0].transform.localPosition.y, pGuns[2,0].transform.localPosition.z);
		pGuns[2,1].transform.localPosition = new Vector3(pGuns[2,1].transform.localPosition.x + fractionOfTurretRight, pGuns[2,1].transform.localPosition.y, pGuns[2,1].transform.localPosition.z);
		
		pGuns[3,0].transform.localPosition = new Vector3(pGuns[3,0].transform.localPosition.x, pGuns[3,0].transform.localPosition.y, pGuns[3,0].transform.localPosition.z - fractionOfTurretRight);
		pGuns[3,1].transform.localPosition = new Vector3(pGuns[3,1].transform.localPosition.x, pGuns[3,1].transform.localPosition.y, pGuns[3,1].transform.localPosition.z - fractionOfTurretRight);
		
		// Folds the arm into the pose that StandingUp unwinds.
		shoulderTransform.localRotation = Quaternion.Euler(0,0,-this.extractAngle);
		elbowTransform.localRotation = Quaternion.Euler(0,0,2*this.extractAngle);
		wristTransform.localRotation = Quaternion.Euler(0,0,-this.extractAngle);
		
		// The damage effect is parented to the shoulder, so it follows the arm.
		GameObject aGameObject = Cloner.Load(TANK_DAMAGE_PATH, shoulderTransform);
        m_pDamageEffect = (Damage) aGameObject.GetComponent(typeof(Damage));
		
		if (collider != null)
		{
			// The cast assumes the collider is a SphereCollider; any other type throws here.
			SphereCollider aSphereCollider = (SphereCollider) collider;
			aSphereCollider.radius = 24f;
			aSphereCollider.center = new Vector3(0f, 8f, 0f);
		}
	}
	
	
	/// <summary>
	/// Two separate checks: a BasicRocket is sent back out along launch_vector, carrying the player
	/// along when it is the player's rocket, and any object with a Rocket component counts as a
	/// hit.
	/// </summary>
	protected override void doOnCollisionEnter (Collision collision)
	{
		Debug.Log("Collided to Mega Tank "+collision.gameObject);
		
		BasicRocket c = (BasicRocket) collision.gameObject.GetComponent(typeof(BasicRocket));
		
		if (c != null)
		{
			c.rigid_launching = false;
			c.launch(this.launch_vector);
			
			PlayerCharacter _pc = GameManager.instance.current_stage.pc;
			if(_pc != null && c == _pc.players_rocket )
			{
				_pc.FoxRideOn(null);
				
				// Keeps the player's x and z and sets height to the tank's plus
				// launch_position_offset.y before launching.
				_pc.transform.position = new Vector3(_pc.transform.position.x,gameObject.transform.position.y + launch_position_offset.y,_pc.transform.position.z );
				
				Debug.Log("Launching Player from Tank");
				GameManager.instance.current_stage.pc.IgnoreInput(false,false);
				_pc.Launch(launch_vector);
				
				SoundManager.instance.createNewSFX(gameObject.transform, "snd_ricocchet", true);
			}
		}
		
		Rocket r = (Rocket) collision.gameObject.GetComponent(typeof(Rocket));
		
		// A hit only counts once autoBuild has set m_pMegaTank.
		if (r != null && m_pMegaTank != null)
		{
			Debug.Log("Mega Tank: a rocket hit "+collision.gameObject+":"+collision.gameObject.layer);
			Damage();
		}
	}
	
	public void DoDamage()
	{
	    Damage();
	}
	
	/// <summary>
	/// Each call notifies MegaTank, then hp goes 3 to 2 to 1 to 0, with smoke rates lowered at 2
	/// and 1; below 0 only the MegaTank notification happens.
	/// </summary>
	void Damage()
	{
		if(m_pMegaTank)
		{
			m_pMegaTank.Damaged();
		}

		hp --;
		
		Debug.Log("MegaTank Phase2 "+hp);

		switch(hp)
		{
			case 2:
				if(m_pDamageEffect) m_pDamageEffect.SetEmissionRate(2.0f, 3.0f);
				break;
			case 1:
				if(m_pDamageEffect) m_pDamageEffect.SetEmissionRate(1.0f, 2.0f);
				break;
			case 0:
			    // A separate holder object outlives this tank and carries the damage effect and
			    // explosion.
			    ExpiringTankObject aTankObject = new GameObject("Expiring Tank").AddComponent<ExpiringTankObject>();
				
				// m_pMegaTank is dereferenced without a null check here; with a non-null Navi the
				// holder sits at the scene root, otherwise it shares this tank's parent.
				if (m_pMegaTank.Navi != null)
				{
					aTankObject.transform.parent = null;
				}
				else
				{
					aTankObject.transform.parent = gameObject.transform.parent;
				}
				
				aTankObject.transform.position = transform.position;
				
				if(m_pDamageEffect)
				{
					m_pDamageEffect.Done();
					m_pDamageEffect.transform.parent = aTankObject.transform;
				}
				
			    TankExplosion anExplosion = null;
			    GameObject anExplosionPrefab = null;
			    // The explosion is loaded as a child of the holder, then its shockwave settings
			    // are overwritten.
			    if (RuntimeLoad.AsGameObject("Tanks/Effects/GM Explosion", out anExplosionPrefab, true, aTankObject.transform))
			    {
			        anExplosion = (TankExplosion) anExplosionPrefab.GetComponent(typeof(TankExplosion));
			        anExplosion.GMExplosion = true;
			        anExplosion.shockwaveRadius = 500;
			        anExplosion.shockwaveSpeed = 300;
			        anExplosion.shockwaveDamage = 5;
			        aTankObject.TankExplosionEffect = anExplosion;
			    }
				
				GameObject ultimaTank = null;
				// The next boss object takes this tank's parent, position and rotation, with unit
				// scale.
				if (RuntimeLoad.AsGameObject("Grand Marshal/UltimaTank", out ultimaTank, true))
				{
					ultimaTank.transform.parent = m_Transform.parent;
					ultimaTank.transform.position = m_Transform.position;
					ultimaTank.transform.rotation = m_Transform.rotation;
					ultimaTank.transform.localScale = Vector3.one;
				}
				
				// The boss fight stores the new object even if loading failed and it is null, and
				// only advances when it is still in phase P2.
				if (GameManager.instance.current_stage != null && GameManager.instance.current_stage.BossFight != null)
				{
					GameManager.instance.current_stage.BossFight.TheBoss = ultimaTank;
					
					if (GameManager.instance.current_stage.BossFight.CurrentPhase == LiftOff.Defs.Phase.P2)
					{
						GameManager.instance.current_stage.BossFight.NextPhase();
					}
				}
				break;
		}
	}
		
	/// <summary>
	/// Both guns on the side that faces the target fire together.
	/// </summary>
	private void fire()
	{
		pMuzzles[m_CurrentRotationIndex,0].Fire(MORTAR_KNOCKBACK_FORCE, TANK_FIRING_FORCE);
		pMuzzles[m_CurrentRotationIndex,1].Fire(MORTAR_KNOCKBACK_FORCE, TANK_FIRING_FORCE);
	}
	
	/// <summary>
	/// Prediction i is treated as i + 1 seconds ahead; the first one the turret can reach in time
	/// is kept. Example: 250 units away with no turn left needs 2.5 s, which fails for 1 s and 2 s
	/// and passes at 3 s (i = 2). If none fits, the fifth prediction stays selected.
	/// </summary>
	private void SetAim()
	{
		Vector3[] want = GameManager.instance.current_stage.pc.GetPredictedPositions(5);
		
		for (int i = 0; i < 5; i++)
		{
			m_TimeToAimingPoint = i+1;
			
			m_AimingPos = want[i];
			
			Vector3 aTranslation = m_AimingPos - transform.position;
			
			// Distance here is from the tank's own position, while Aiming later measures from the
			// turret and subtracts the barrel length.
			float anHorizonTime = m_TurretRotationDuration + aTranslation.magnitude/TANK_FIRING_FORCE;
			
			if (anHorizonTime <= m_TimeToAimingPoint)
			{
				break;
			}
		}
	}
	
	/// <summary>
	/// Computes how far each joint must still turn, from the base yaw down to the wrist.
	/// </summary>
	private void AdjustAim()
	{
		Vector3 aTranslation = m_AimingPos - baseTransform.position;
		
		// The base's forward here is -right, the same axis side 0 fires along.
		Vector2 aForwardV = new Vector2(-baseTransform.right.x, -baseTransform.right.z);
		Vector2 aTargetV = new Vector2(aTranslation.x, aTranslation.z);
		
		float anAngle = Vector2.Angle(aForwardV, aTargetV);
		// Vector2.Angle is unsigned (0 to 180), so the sign of this 2D cross product decides which
		// way the base turns.
		float aDirectionality = (aForwardV.y*aTargetV.x - aForwardV.x*aTargetV.y);
		
		if (aDirectionality >= 0)
		{
			dBaseAngle = anAngle;
		}
		else
		{
			dBaseAngle = -anAngle;
		}
		
		Vector3 aShoulderTranslation = m_AimingPos - shoulderTransform.position;
		Vector2 aTargetV2 = new Vector2(aShoulderTranslation.x, aShoulderTranslation.z);
		Vector2 aTargetV3 = new Vector2(aTargetV2.magnitude, aShoulderTranslation.y);
		
		// Elevation of the target above turret height, seen from the shoulder in the (horizontal
		// distance, height) plane.
		float anElevation = Mathf.Atan2(aTargetV3.y - lShoulderToTurret, aTargetV3.x);
		
		// Elevation maps linearly to joint angles: at 45 degrees (PI/4) the shoulder target is 20
		// and the elbow target is -40; at 90 they are 40 and -80.
		float aShoulderRotation = (anElevation/(Mathf.PI/2))*40;
		
		float anElbowRotation = -(anElevation/(Mathf.PI/2))*80;
		
		// Euler z is 0 to 360, so values over 180 are shifted negative (350 becomes -10) to keep
		// the differences below signed and short.
		float aCurrentShoulderRotation = (shoulderTransform.localEulerAngles.z > 180) ? (shoulderTransform.localEulerAngles.z - 360) : shoulderTransform.localEulerAngles.z;
		float aCurrentElbowRotation = (elbowTransform.localEulerAngles.z > 180) ? (elbowTransform.localEulerAngles.z - 360) : elbowTransform.localEulerAngles.z;
		
		dShoulderAngle = aShoulderRotation - aCurrentShoulderRotation;
		dElbowAngle = anElbowRotation - aCurrentElbowRotation;
		
		// Forward kinematics in 2D: the turret offset is rotated by the current wrist angle, the
		// elbow segment is added and rotated by the target elbow angle, then the shoulder segment
		// is added and all is rotated by the target shoulder angle.
		Vector2 aCenterToWrist = new Vector2(0, lWristToTurret);
		float aWristAngle = (Mathf.PI/180)*wristTransform.localEulerAngles.z;
		
		aCenterToWrist = new Vector2(
				Mathf.Cos(aWristAngle)*aCenterToWrist.x + Mathf.Sin(aWristAngle)*aCenterToWrist.y, 
				-Mathf.Sin(aWristAngle)*aCenterToWrist.x + Mathf.Cos(aWristAngle)*aCenterToWrist.y
			);
		
		Vector2 aCenterToElbow = new Vector2(0, lElbowToWrist);
		
		aCenterToWrist += aCenterToElbow;
		
		float aCurrentAngle = (Mathf.PI/180)*anElbowRotation;
		
		aCenterToElbow = new Vector2(
				Mathf.Cos(aCurrentAngle)*aCenterToElbow.x + Mathf.Sin(aCurrentAngle)*aCenterToElbow.y, 
				-Mathf.Sin(aCurrentAngle)*aCenterToElbow.x + Mathf.Cos(aCurrentAngle)*aCenterToElbow.y
			);
		
		aCenterToWrist = new Vector2(
				Mathf.Cos(aCurrentAngle)*aCenterToWrist.x + Mathf.Sin(aCurrentAngle)*aCenterToWrist.y, 
				-Mathf.Sin(aCurrentAngle)*aCenterToWrist.x + Mathf.Cos(aCurrentAngle)*aCenterToWrist.y
			);
		
		Vector2 aCenterToShoulder = new Vector2(0, lShoulderToElbow);
		
		aCenterToElbow += aCenterToShoulder;
		aCenterToWrist += aCenterToShoulder;
		
		aCurrentAngle = (Mathf.PI/180)*aShoulderRotation;
		
		aCenterToShoulder = new Vector2(
				Mathf.Cos(aCurrentAngle)*aCenterToShoulder.x + Mathf.Sin(aCurrentAngle)*aCenterToShoulder.y, 
				-Mathf.Sin(aCurrentAngle)*aCenterToShoulder.x + Mathf.Cos(aCurrentAngle)*aCenterToShoulder.y
			);
		aCenterToElbow = new Vector2(
				Mathf.Cos(aCurrentAngle)*aCenterToElbow.x + Mathf.Sin(aCurrentAngle)*aCenterToElbow.y, 
				-Mathf.Sin(aCurrentAngle)*aCenterToElbow.x + Mathf.Cos(aCurrentAngle)*aCenterToElbow.y
			);
		
		aCenterToWrist = new Vector2(
				Mathf.Cos(aCurrentAngle)*aCenterToWrist.x + Mathf.Sin(aCurrentAngle)*aCenterToWrist.y, 
				-Mathf.Sin(aCurrentAngle)*aCenterToWrist.x + Mathf.Cos(aCurrentAngle)*aCenterToWrist.y
			);
		
		// After the rotations, aCenterToElbow and aCenterToWrist hold the elbow and the turret
		// relative to the shoulder, in the same plane as aTargetV3.
		Vector2 aWristToTurret = aCenterToWrist - aCenterToElbow;
		Vector2 anElbowToTurret = aTargetV3 - aCenterToElbow;
		
		float anAngle2 = Vector2.Angle(anElbowToTurret, aWristToTurret);
		
		// If the target is nearer the elbow than lWristToTurret, the Acos argument exceeds 1 and
		// gives NaN; then both sign tests in Update fail and the wrist stays still.
		float anOffset = (180/Mathf.PI)*Mathf.Acos(lWristToTurret/anElbowToTurret.magnitude);
		
		dWristAngle = anAngle2 - anOffset;
	}
	
	void Update()
	{
		if (m_Paused) 
		{
			return;	
		}
		
		// The turret animation runs even when the stage is not active, but not while paused.
		if (m_TurretState == TurretState.Rotating)
		{
			// Five entries, so index 3 can still read an end angle of -360, which equals 0 once
			// the index wraps.
			float[] aTurretRotations = new float[5] {0f,-90f,-180f,-270f,-360f};
			
			float aStartAngle = aTurretRotations[m_CurrentRotationIndex];
			float anEndAngle = aTurretRotations[m_CurrentRotationIndex+1];

			m_TurretRotationDuration -= Time.deltaTime;
			
			if (m_TurretRotationDuration <= 0)
			{
				turretTransform.localRotation = Quaternion.Euler(0,anEndAngle,0);
				m_CurrentRotationIndex = (m_CurrentRotationIndex + 1) % 4;
				m_TurretState = TurretState.Stopped;
			}
			else
			{
				// aFraction goes from 1 to 0; halfway through side 1 gives -90*0.5 + -180*0.5 =
				// -135 degrees.
				float aFraction = m_TurretRotationDuration/TURRETROTATIONDURATION;
				turretTransform.localRotation = Quaternion.Euler(0,anEndAngle*(1 - aFraction) + aStartAngle*aFraction,0);
			}
		}
		
		if (GameManager.instance.current_stage.GameActive() && !m_Paused)
		{
			switch (m_TankBehaviorState)
			{
				case TankBehaviorState.StandingUp:
					// On the last frame the arm snaps straight and the guns get the leftover
					// 2*extendTime, so over the whole unfold they move exactly the 2 units
					// autoBuild pulled them in.
					if (extendTime <= Time.deltaTime)
					{
						shoulderTransform.localRotation = Quaternion.identity;
						elbowTransform.localRotation = Quaternion.identity;
						wristTransform.localRotation = Quaternion.identity;
						
						float anExtractionCorrection = 2*extendTime/EXTENDDURATION;
						pGuns[0,0].transform.localPosition = new Vector3(pGuns[0,0].transform.localPosition.x - anExtractionCorrection, pGuns[0,0].transform.localPosition.y, pGuns[0,0].transform.localPosition.z);
						pGuns[0,1].transform.localPosition = new Vector3(pGuns[0,1].transform.localPosition.x - anExtractionCorrection, pGuns[0,1].transform.localPosition.y, pGuns[0,1].transform.localPosition.z);
						
						pGuns[1,0].transform.localPosition = new Vector3(pGuns[1,0].transform.localPosition.x, pGuns[1,0].transform.localPosition.y, pGuns[1,0].transform.localPosition.z + anExtractionCorrection);
						pGuns[1,1].transform.localPosition = new Vector3(pGuns[1,1].transform.localPosition.x, pGuns[1,1].transform.localPosition.y, pGuns[1,1].transform.localPosition.z + anExtractionCorrection);
						
						pGuns[2,0].transform.localPosition = new Vector3(pGuns[2,0].transform.localPosition.x + anExtractionCorrection, pGuns[2,0].transform.localPosition.y, pGuns[2,0].transform.localPosition.z);
						pGuns[2,1].transform.localPosition = new Vector3(pGuns[2,1].transform.localPosition.x + anExtractionCorrection, pGuns[2,1].transform.localPosition.y, pGuns[2,1].transform.localPosition.z);
						
						pGuns[3,0].transform.localPosition = new Vector3(pGuns[3,0].transform.localPosition.x, pGuns[3,0].transform.localPosition.y, pGuns[3,0].transform.localPosition.z - anExtractionCorrection);
						pGuns[3,1].transform.localPosition = new Vector3(pGuns[3,1].transform.localPosition.x, pGuns[3,1].transform.localPosition.y, pGuns[3,1].transform.localPosition.z - anExtractionCorrection);
						
						m_TankBehaviorState = TankBehaviorState.Moving;
					}
					else
					{
						extendTime -= Time.deltaTime;
					
						// The joint angles shrink linearly from the fold angle to 0 as extendTime
						// runs out.
						float anArmSegmentRotation = this.extractAngle*extendTime/EXTENDDURATION;
						shoulderTransform.localRotation = Quaternion.Euler(0,0,-anArmSegmentRotation);
						elbowTransform.localRotation = Quaternion.Euler(0,0,2*anArmSegmentRotation);
						wristTransform.localRotation = Quaternion.Euler(0,0,-anArmSegmentRotation);
					
						float anExtractionCorrection = (2*Time.deltaTime)/EXTENDDURATION;
						pGuns[0,0].transform.localPosition = new Vector3(pGuns[0,0].transform.localPosition.x - anExtractionCorrection, pGuns[0,0].transform.localPosition.y, pGuns[0,0].transform.localPosition.z);
						pGuns[0,1].transform.localPosition = new Vector3(pGuns[0,1].transform.localPosition.x - anExtractionCorrection, pGuns[0,1].transform.localPosition.y, pGuns[0,1].transform.localPosition.z);
						
						pGuns[1,0].transform.localPosition = new Vector3(pGuns[1,0].transform.localPosition.x, pGuns[1,0].transform.localPosition.y, pGuns[1,0].transform.localPosition.z + anExtractionCorrection);
						pGuns[1,1].transform.localPosition = new Vector3(pGuns[1,1].transform.localPosition.x, pGuns[1,1].transform.localPosition.y, pGuns[1,1].transform.localPosition.z + anExtractionCorrection);
						
						pGuns[2,0].transform.localPosition = new Vector3(pGuns[2,0].transform.localPosition.x + anExtractionCorrection, pGuns[2,0].transform.localPosition.y, pGuns[2,0].transform.localPosition.z);
						pGuns[2,1].transform.localPosition = new Vector3(pGuns[2,1].transform.localPosition.x + anExtractionCorrection, pGuns[2,1].transform.localPosition.y, pGuns[2,1].transform.localPosition.z);
						
						pGuns[3,0].transform.localPosition = new Vector3(pGuns[3,0].transform.localPosition.x, pGuns[3,0].transform.localPosition.y, pGuns[3,0].transform.localPosition.z - anExtractionCorrection);
						pGuns[3,1].transform.localPosition = new Vector3(pGuns[3,1].transform.localPosition.x, pGuns[3,1].transform.localPosition.y, pGuns[3,1].transform.localPosition.z - anExtractionCorrection);
					}
					break;
					
				case TankBehaviorState.Moving:
					// Moving is only a wait while the turret finishes its turn.
					moving_duration -= Time.deltaTime;
					if (moving_duration <= 0)
					{
						m_TankBehaviorState = TankBehaviorState.Aiming;
						SetAim();
					}
					break;
					
				case TankBehaviorState.Aiming:
					// Each frame re-solves the joint angles, because the base and joints moved
					// last frame.
					m_TimeToAimingPoint -= Time.deltaTime;
					AdjustAim();
					
					// Primero busco las rotaciones que necesita el tanque
					float dBase = 0;
					// Each turn is capped per second (base 90, shoulder 40, elbow 80, wrist 80)
					// and clamped so it never passes the remaining angle.
					if (this.dBaseAngle < 0)
					{
						dBase = -90*Time.deltaTime;
						
						if (dBase < this.dBaseAngle)
						{
							dBase = this.dBaseAngle;
						}
					}
					else if (this.dBaseAngle > 0)
					{
						dBase = 90*Time.deltaTime;
						
						if (dBase > this.dBaseAngle)
						{
							dBase = this.dBaseAngle;
						}
					}
					if (dBase != 0)
					{
						baseTransform.Rotate(Vector3.up, dBase);
					}
					
					float dShoulder = 0;
					if (dShoulderAngle < 0)
					{
						dShoulder = -40*Time.deltaTime;
						
						if (dShoulder < this.dShoulderAngle)
						{
							dShoulder = this.dShoulderAngle;
						}
					}
					else if (dShoulderAngle > 0)
					{
						dShoulder = 40*Time.deltaTime;
						
						if (dShoulder > this.dShoulderAngle)
						{
							dShoulder = this.dShoulderAngle;
						}
					}
					if (dShoulder != 0)
					{
						shoulderTransform.Rotate(Vector3.forward, dShoulder);
					}
					
					float dElbow = 0;
					if (dElbowAngle < 0)
					{
						dElbow = -80*Time.deltaTime;
						
						if (dElbow < this.dElbowAngle)
						{
							dElbow = this.dElbowAngle;
						}
					}
					else if (dElbowAngle > 0)
					{
						dElbow = 80*Time.deltaTime;
						
						if (dElbow > this.dElbowAngle)
						{
							dElbow = this.dElbowAngle;
						}
					}
					if (dElbow != 0)
					{
						elbowTransform.Rotate(Vector3.forward, dElbow);
					}
					
					float dWrist = 0;
					if (dWristAngle < 0)
					{
						dWrist = -80*Time.deltaTime;
						
						if (dWrist < this.dWristAngle)
						{
							dWrist = this.dWristAngle;
						}
					}
					else if (dWristAngle > 0)
					{
						dWrist = 80*Time.deltaTime;
						
						if (dWrist > this.dWristAngle)
						{
							dWrist = this.dWristAngle;
						}
					}
					if (dWrist != 0)
					{
						wristTransform.Rotate(Vector3.forward, dWrist);
					}
					
					Vector3 aTranslation = m_AimingPos - turretTransform.transform.position;
					// Flight time is counted from the muzzle: at 300 units with a barrel of 20 it
					// is 2.8 s.
					float anExpectedDuration = (aTranslation.magnitude - barrelLength[m_CurrentRotationIndex])/TANK_FIRING_FORCE;
					
					// A positive error means the player reaches the point later than the shell
					// would; within plus or minus 0.05 s the shot is timed right.
					float anError = m_TimeToAimingPoint - anExpectedDuration;
					
					// Si me pase apunto de nuevo
					if (anError <= -0.05f)
					{
						SetAim();
					}
					else if (anError <= 0.05f)
					{
						bool me_estoy_apuntando = false;
						
						// The target must lie within 5 degrees of the current side's firing axis,
						// the same axes used for barrelLength.
						switch(m_CurrentRotationIndex)
						{
							case 0:
								me_estoy_apuntando = (Vector3.Angle(aTranslation, -turretTransform.right) < 5f);
								break;
							case 1:
								me_estoy_apuntando = (Vector3.Angle(aTranslation, turretTransform.forward) < 5f);
								break;
							case 2:
								me_estoy_apuntando = (Vector3.Angle(aTranslation, turretTransform.right) < 5f);
								break;
							case 3:
								me_estoy_apuntando = (Vector3.Angle(aTranslation, -turretTransform.forward) < 5f);
								break;
						}
						
						if (me_estoy_apuntando)
						{
							fire();
							
							// Resetting the timer here starts the half-second recoil.
							m_TankBehaviorState = TankBehaviorState.Recoiling;
							recoling_elapsed_time = 0f;
						}
					}
					break;
					
				case TankBehaviorState.Recoiling:
					recoling_elapsed_time += Time.deltaTime;
					// After recoil, the turret turn and the Moving wait start together with the
					// same length, so Aiming begins as the new side comes round.
					if (recoling_elapsed_time > 0.5f)
					{
						m_TankBehaviorState = TankBehaviorState.Moving;
						moving_duration = TURRETROTATIONDURATION;
						m_TurretState = TurretState.Rotating;
						m_TurretRotationDuration = TURRETROTATIONDURATION;
					}
					break;
			}
		}
	}
}
