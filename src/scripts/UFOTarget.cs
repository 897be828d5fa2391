/*
 * Drives an enemy UFO through a timed wait-then-attack cycle and a one-hit death. autoBuild sets
 * up each size: hit points, score, collider-based launch offset, shockwave strength, and, for the
 * fighter, the turret, cannon and mortar shooter. Update runs only while the UFO is visible
 * (tracked by the CheckVisibility coroutine), not dormant and the stage is not paused. It then
 * fades the damage tint and steps UpdateBehavior, a Waiting/Aiming state machine: the small UFO
 * grows an electro sphere and fires a Pulsewave ring, while the fighter picks a predicted player
 * position, turns its turret and fires a mortar. Rockets, descending players and shockwave
 * triggers all feed Damage; at zero hit points it hands the mesh to an ExpiringTankObject that
 * plays the explosion.
 */
using UnityEngine;
using System;
using System.Collections;
using LiftOff.Defs;
using LiftOff.Achievements;

/// <summary>
/// Enemy UFO target. The small UFO charges and releases an electric ring pulse,
/// the fighter UFO aims its turret at the player's predicted position and fires a mortar.
/// </summary>
public class UFOTarget : Target 
{
	
	// Animation names
	private const string TANK_MESH_RES_FOLDER					= "Tanks/";
	private const string TANK_MATERIAL_FOLDER					= "Materials/";
	private const string STANDARD_MAT_FILE_NAME					= "lo_obj_tank";
	private const string DAMAGE_MAT_FILE_NAME					= "lo_obj_tank_damage";
	private const string MOVE_ANIMATION_NAME 					= "Move";
	private const string FIRE_ANIMATION_NAME 					= "Fire";
	private const string DAMAGED_ANIMATION_NAME 				= "Damaged";
	private const string MOVE_DAMAGED_ANIMATION_NAME 			= "Move Damaged";
	
	// Behaviour constants
	private const float DEFAULT_SMALL_SPHERE_COLLIDER_RADIUS	= 8f;	
	private const float DEFAULT_SMALL_ROTATION_SPEED			= 100f;
	private const float DEFAULT_SMALL_TRANSLATION_SPEED			= 30f;
	private const float MIN_SMALL_FIRING_DELAY					= 3f;
	private const float MAX_SMALL_FIRING_DELAY					= 6f;
	private const float DEFAULT_MED_SPHERE_COLLIDER_RADIUS		= 17f;
	private const float DEFAULT_MED_ROTATION_SPEED				= 50f;
	private const float DEFAULT_MED_TRANSLATION_SPEED			= 15f;
	private const float MIN_MED_FIRING_DELAY					= 2f;
	private const float MAX_MED_FIRING_DELAY					= 5f;
	/// <summary>
	/// The warm-up is split in two halves of 0.375 s each: the tint brightens during the first half
	/// and fades back to black during the second.
	/// </summary>
	private const float MAX_PULSE_WARMUP_TIME					= 0.75f;
	private const float MAX_PULSE_FIRE_DELAY_TIME				= 0.5f;
	/// <summary>
	/// Passed to MortarShooter.Fire as its third argument; TankKnockbackForce is passed as the
	/// second.
	/// </summary>
	private const float TANK_FIRING_FORCE						= 100f;
	
	// Burst launch constants
	private const float LAUNCH_FORCE_X							= 0f;
	/// <summary>
	/// Used only when launch_vector is still zero at Awake, so a value set in the inspector takes
	/// precedence.
	/// </summary>
	private const float LAUNCH_FORCE_Y							= 40f;
	private const float LAUNCH_FORCE_Z							= 0f;
	
	// Death effects
	private const string EXPLOSION_PATH							= "Tanks/Effects/Tank Explosion";
	private const string DAMAGE_PATH							= "Tanks/Effects/Tank Damage";
	
	// Shockwave constants
	// UFO has two sizes, each tier has slightly larger scope and speed
	private const float	SHOCKWAVE_RADIUS_SMALL					= 25f;
	private const float	SHOCKWAVE_SPEED_SMALL					= 15f;
	private const float	SHOCKWAVE_RADIUS_MEDIUM					= 40f;
	private const float	SHOCKWAVE_SPEED_MEDIUM					= 25f;
	
	public GameObject target_model;
	private EnemyBehaviorState m_EnemyBehaviorState;
	public float waiting_duration;

	/// <summary>
	/// The resting orientation of the electro sphere, restored before each warm-up.
	/// </summary>
	private Quaternion m_ElectroSphereOrientation = Quaternion.Euler(90, 0, 0);
	public MeshRenderer[] m_TankRenderers;
	public MeshRenderer[] m_MegatankRenderers;
	public Material m_TankMaterial;
	public Material m_MegatankMaterial;
	public UFOType ufo_size = UFOType.SMALL;
	public Transform m_ElectroSphere;
	public Pulsewave m_Electrowave;
	
	private Material dmg_material;
	private float m_DamagedEffectTime;
	private GameObject lastCausedObject;
	private MotionNavi tank_nav;
	/// <summary>
	/// Signed degrees still to turn the turret, recomputed by AdjustAim each Aiming frame and
	/// consumed at no more than 90 degrees per second.
	/// </summary>
	private float dBearing;
	/// <summary>
	/// Signed degrees the cannon still has to pitch, computed and consumed in the same way as
	/// dBearing.
	/// </summary>
	private float dElevationAngle;
	/// <summary>
	/// Target point chosen by SetAim; the fighter counts m_TimeToAimingPoint down each frame to
	/// decide when a shot would arrive on time.
	/// </summary>
	private Vector3 m_AimingPos;
	private float m_TimeToAimingPoint;
	/// <summary>
	/// Small-UFO pulse timers: the warm-up is counted down first and the pre-pulse delay second.
	/// </summary>
	private float m_TimeToWarmupPulse;
	private float m_TimeDelayBeforePulse;
	
	/// <summary>
	/// autoBuild overwrites this with 1 for both sizes, so one point of damage destroys either UFO.
	/// </summary>
	private int hp = 2;
	
	/// <summary>
	/// Local collider centres for each size; together with the radius they set
	/// launch_position_offset.
	/// </summary>
	Vector3 ColliderCenter_Small = new Vector3(1f, 4f, 0f);
	Vector3 ColliderCenter_Medium = new Vector3(0f, 8f, 0f);
	
	float TankKnockbackForce = 5f;		// Default setting
	private float ShockWaveRadius = 5f;
	private float ShockWaveSpeed = 5f;
	protected bool m_Dormant;
	private Damage m_pDamageEffect;
	protected Transform turretTransform;
	protected Transform cannonTransform;
	private MortarShooter m_MortarShooter;
	private SFX sfx_engine;
	public MeshRenderer m_VisibilityRef;
	private bool m_Visible;
	private Vector3 m_MortarAimPos;
	private Vector3 m_MortarBarrelEnd;
	private Color m_AimColor;
	
	public bool Dormant
	{
		get { return m_Dormant; }
		set { m_Dormant = value; }
	}
	
	public bool Visible
	{
		get { return m_Visible; }
	}
	
	/// <summary>
	/// Stops any running loop before starting a new one, so only one visibility poll runs even
	/// though both autoBuild and OnEnable call this.
	/// </summary>
	private void DoCheckVisibility()
	{
		StopCoroutine("CheckVisibility");
		StartCoroutine("CheckVisibility");
	}
	
	private IEnumerator CheckVisibility()
	{
		// Polls every frame until the transform is gone; while paused, m_Visible keeps its last
		// value.
		while (m_Transform != null)
		{
			if (m_VisibilityRef != null && !m_Paused)
				m_Visible = m_VisibilityRef.isVisible;
			yield return null;
		}
	}
	
	/// <summary>
	/// Acts only on a real change of state. It sets every animation state under this object to
	/// speed 0 or 1, then lets the base class record the pause.
	/// </summary>
	public override void OnPause(bool pStatus)
	{
		if (m_Paused != pStatus)
		{
			foreach (Animation anim in GetComponentsInChildren<Animation>())
			{
				foreach (AnimationState state in anim)
				{
					state.speed = pStatus ? 0f : 1f;
				}
			}
			base.OnPause(pStatus);
		}
	}
	
	void Awake()
	{
		if (launch_vector == Vector3.zero) launch_vector = new Vector3(LAUNCH_FORCE_X, LAUNCH_FORCE_Y, LAUNCH_FORCE_Z);
		m_Classification = Type.TANKS;		//Sets the classification to tanks
		score_ = 100;						//Sets a base score value
		
		//Layers are set to Tanks currently.
		gameObject.layer = Layer.Tank;

		m_EnemyBehaviorState = EnemyBehaviorState.Waiting;
		// autoBuild draws the wait again for the small UFO; the value is a uniform 3 to 6 seconds.
		waiting_duration = GenerateWait();

		Transform par = transform.parent;
		// The parent's MotionNavi, if present, is kept in tank_nav; fire() only queues the small
		// UFO's Idle animation when it is set.
		if (par)
		{
			MotionNavi mn = par.GetComponent<MotionNavi>();
			if (mn != null) tank_nav = mn;
		}
	}
	
	protected override void doStart()
	{
	}

	protected override void autoBuild()
	{
		// From here on target_mesh is the model; for the small UFO, Damage later hands it off and
		// nulls it.
		this.target_mesh = target_model;
		float sphere_radius		= 0f;
		Vector3 sphere_center	= Vector3.zero;
		Transform cannonEnd = null;
		
		// SETUP PER UFO SIZE
		switch (ufo_size)
		{
			// The Pulsewave is parented to this UFO and kept disabled until the first pulse fires
			// in UpdateBehavior.
			case UFOType.SMALL:
				hp = 1;
				score_ = 250;
				m_Electrowave.Parent = m_Transform;
				m_ElectroSphere.localRotation = m_ElectroSphereOrientation;
				sphere_radius	= DEFAULT_SMALL_SPHERE_COLLIDER_RADIUS;
				sphere_center	= ColliderCenter_Small;
				ShockWaveRadius	= SHOCKWAVE_RADIUS_SMALL;
				ShockWaveSpeed	= SHOCKWAVE_SPEED_SMALL;
				TankKnockbackForce = 5f;
				waiting_duration = GenerateWait();
				m_Electrowave.enabled = false;
			break;
			
			// The model must contain grp_turret/cannon/gunEnd. Each Find result is dereferenced on
			// the next line, so a missing level throws there.
			case UFOType.FIGHTER:
				hp = 1;
				score_ = 500;
				sphere_radius	= DEFAULT_MED_SPHERE_COLLIDER_RADIUS;
				sphere_center	= ColliderCenter_Medium;
				ShockWaveRadius	= SHOCKWAVE_RADIUS_MEDIUM;
				ShockWaveSpeed	= SHOCKWAVE_SPEED_MEDIUM;
				TankKnockbackForce = 10f;
				turretTransform = target_mesh.transform.Find("grp_turret");
				cannonTransform = turretTransform.Find("cannon");
				cannonEnd = cannonTransform.Find("gunEnd");
				m_MortarShooter = cannonEnd.GetComponent(typeof(MortarShooter)) as MortarShooter;
				// Reuses a MortarShooter already on gunEnd, or adds one. Only the fighter ever
				// gets one, so fire() skips the mortar for the small UFO.
				if (m_MortarShooter == null) m_MortarShooter = cannonEnd.gameObject.AddComponent(typeof(MortarShooter)) as MortarShooter;
			break;
		}
		
		// Accessory parts are rescaled by the global scale fix factor when they exist; when a part
		// is missing, it is skipped.
		Transform acc_ufotop_trans = target_mesh.transform.Find("grp_all/acc__ufo_top");
		if(acc_ufotop_trans != null)
		  acc_ufotop_trans.localScale *= (float)GameManager.scaleFixFactor;
		Transform acc_basetop_tras = target_mesh.transform.Find("grp_all/acc__ufo_base");
		if(acc_basetop_tras != null)
		  acc_basetop_tras.localScale *= (float)GameManager.scaleFixFactor;
		
		if(target_mesh == null) {
		  Debug.Log("UFOTarget autoBuild() ERROR - Missing mesh!!");
		}
		else
		{
			// Material
			if (m_TankMaterial == null)	RuntimeLoad.AsMaterial(TANK_MESH_RES_FOLDER + TANK_MATERIAL_FOLDER + "lo_object_tank", out m_TankMaterial, true);
			else						m_TankMaterial = (Material) Instantiate(m_TankMaterial);
			m_TankMaterial.SetColor("_AdditionalColor", Color.black);
			
			if (m_MegatankMaterial == null)	RuntimeLoad.AsMaterial(TANK_MESH_RES_FOLDER + TANK_MATERIAL_FOLDER + "lo_object_megatank", out m_MegatankMaterial, true);
			else							m_MegatankMaterial = (Material) Instantiate(m_MegatankMaterial);
			m_MegatankMaterial.SetColor("_AdditionalColor", Color.black);
			
			foreach (MeshRenderer mr in m_TankRenderers)
			{
				if (mr != null) Util.SetMaterial(mr, m_TankMaterial);
			}
			
			foreach (MeshRenderer mr in m_MegatankRenderers)
			{
				if (mr != null) Util.SetMaterial(mr, m_MegatankMaterial);
			}
			
			// Looping engine sound, stopped in Damage when the explosion is set up.
			sfx_engine = SoundManager.instance.createNewSFX(target_mesh.transform, "snd_tank_engine", true);
			
			// No auto play animation
			if (target_mesh.animation != null)
			{
				target_mesh.animation.Stop();
				target_mesh.animation.playAutomatically = false;
			}
		}

		// The offset sits half a radius above the collider centre. For the small UFO, (1,4,0) with
		// radius 8 gives (1,8,0); for the fighter, (0,8,0) with radius 17 gives (0,16.5,0).
		launch_position_offset = new Vector3(sphere_center.x, sphere_center.y + sphere_radius / 2, sphere_center.z);
		DoCheckVisibility();
	}

	private void OnEnable()
	{
		DoCheckVisibility();
	}

	/// <summary>
	/// Any trigger that carries a Shockwave deals that shockwave's Damage value; other triggers are
	/// ignored.
	/// </summary>
	void OnTriggerEnter(Collider trigger)
	{
		var shockWaveRef = trigger.gameObject.GetComponent(typeof(Shockwave)) as Shockwave;
		
		if (shockWaveRef != null)
			Damage(shockWaveRef.gameObject, shockWaveRef.Damage);
	}

	/// <summary>
	/// A rocket ricochets: it is relaunched with launch_vector, damages the UFO and is then
	/// detonated. If the player was riding it, the player is dismounted, lifted to the UFO's height
	/// plus the launch offset, and launched with the same vector.
	/// </summary>
	protected override void doOnCollisionEnter(Collision collision)
	{
		BasicRocket rocket = collision.gameObject.GetComponent(typeof(BasicRocket)) as BasicRocket;
		
		if (rocket != null)
		{

			SoundManager.instance.createNewSFX(gameObject.transform, "snd_riccochet", true);
			rocket.rigid_launching = false;
			rocket.launch(launch_vector);

			PlayerCharacter player = GameManager.instance.current_stage.pc;
			if (player != null)	{
				if (rocket == player.players_rocket){
					player.FoxRideOn(null);
					player.players_rocket = null;
					
					//added as a fix for the problem where the player can fall thru the platform
					//it will still be on when shot, and the player can ride it 1/2 way but not off.
					player.transform.position = 
					    new Vector3(player.transform.position.x, //KEEP X AND Z THE SAME 
					    gameObject.transform.position.y + launch_position_offset.y, //CHANGE THIS
					    player.transform.position.z);						//KEEP X AND Z  THE SAME

					player.IgnoreInput(false);
					player.Launch(launch_vector);
				}
			}
			
			Damage(rocket.gameObject);
			rocket.detonate();
		}
		else if(ufo_size == UFOType.SMALL)
		{
				// A descending player bounces off the small UFO and damages it
				if(collision.gameObject.layer == Layer.PlayerDescending) {
					PlayerCharacter player = GameManager.instance.current_stage.pc;
					player.IgnoreInput(false);
					player.Launch(launch_vector);
					Damage(collision.gameObject);
				}
		}
		else
		{
			PlayerCharacter player = collision.gameObject.GetComponent<PlayerCharacter>();
			if ( player && player.players_rocket == null)
			{
				SoundManager.instance.createNewSFX(gameObject.transform, "snd_riccochet", true);
			}
		}
	}

	private void Damage(GameObject causedObject)
	{
		Damage(causedObject, 1);
	}

	/// <summary>
	/// A repeat hit from the same object as the previous hit is ignored, so a rocket or shockwave
	/// that touches the UFO on several frames counts once. Hit points are clamped at 0, and only
	/// reaching 0 triggers anything; for example, 1 hp minus 1 damage leads straight into the death
	/// sequence.
	/// </summary>
	private void Damage(GameObject causedObject, int damageAmount)
	{
		if (lastCausedObject == causedObject) return;
		lastCausedObject = causedObject;

		hp -= damageAmount;

		if (hp < 0) hp = 0;

		switch (hp)
		{
			case 0:
				// Disable collider
				collider.enabled 		= false;

				// Check to see if damage was dealt by shockwave
				Shockwave shockWaveRef = causedObject.GetComponent<Shockwave>();
				if (shockWaveRef != null)
				{
					AchievementsManager.instance.TryUnlockAchievement(LiftOff.Achievements.ACID.A022_FriendlyMisfire);					
				}

				// Check for rocket collision
				BasicRocket rocketRef 	= causedObject.GetComponent<BasicRocket>();

				if (rocketRef != null)
				{
					GameManager.instance.current_stage.AddRocketTankCollision(rocketRef.ParentInstanceId);
				}

				// Electrowave
				if (m_Electrowave != null)
				{
					m_Electrowave.gameObject.AddComponent<ShrinkRay>().m_TTL = 1f;
					m_Electrowave.Parent = null;
				}

				// Make mesh expiring object
				var expiringTankObject 					= new GameObject("Expiring UFO").AddComponent<ExpiringTankObject>();
				expiringTankObject.Expiry = ExpiryMode.EMITTER;

				// Find kill plane
				if (m_Transform != null && m_Transform.parent != null)
				{
					MotionBase mb = m_Transform.parent.GetComponent<MotionBase>();
					if (mb != null && mb.TheTransform.parent != null)
						expiringTankObject.TheTransform.parent = mb.TheTransform.parent;
					else
						expiringTankObject.TheTransform.parent = m_Transform.parent;
				}
				else expiringTankObject.TheTransform.parent = null;

				expiringTankObject.transform.position	= m_Transform.position;

				target_mesh.transform.parent 			= expiringTankObject.transform;
				expiringTankObject.TargetMesh 			= target_mesh;

				// Set up death animation if it's a small
				if (ufo_size == UFOType.SMALL)
				{
					expiringTankObject.AnimateBeforeDetonation	= true;
					expiringTankObject.DeathAnimationName		= "Death";
					expiringTankObject.DeathAnimationObject		= target_mesh;
					target_mesh									= null;
				}

				bool doWaitForDetonation = false;

				// Boss fight tweakage
				if (CGameStage != null && CGameStage.win_condition == WinCondition.WIN_CONDITION_ENEMIES)
				{
					CGameStage.SetLastEnemyObj(expiringTankObject);

					if (CGameStage.BossFight == null && CGameStage.CountObjectives() == 1)
					{
						doWaitForDetonation						     = true;
						expiringTankObject.WaitForDetonation		 = true;
						expiringTankObject.ViewHeight				 = DEFAULT_SMALL_SPHERE_COLLIDER_RADIUS * 6;
					}

					if( CGameStage.win_condition == WinCondition.WIN_CONDITION_ENEMIES )
					{
						CGameStage.UpdateObjectives( this.gameObject );
					}
				}
				
				// Explosion
				GameObject explosionGO = Cloner.Load(EXPLOSION_PATH, expiringTankObject.transform);
				if (explosionGO != null)
				{
					// Set Explosion field
					TankExplosion expsComp 		    = (TankExplosion) explosionGO.GetComponent(typeof(TankExplosion));
					
                    expsComp.shockwaveRadius        = ShockWaveRadius;
					expsComp.shockwaveSpeed 	    = ShockWaveSpeed;
					expsComp.StartingRadius		    = ufo_size == UFOType.SMALL ? DEFAULT_SMALL_SPHERE_COLLIDER_RADIUS : DEFAULT_MED_SPHERE_COLLIDER_RADIUS;
					
					if(sfx_engine)
					  sfx_engine.stopSFX();
					  
					expsComp.waitForDetonation	    = doWaitForDetonation;
					
					expsComp.transform.parent		= expiringTankObject.transform;
					expiringTankObject.TankExplosionEffect			= expsComp;
				}

				// When the parent is a MotionNavi path, the expiring object moves up to the
				// grandparent. This overrides the parent chosen earlier.
				if (m_Transform.parent != null && m_Transform.parent.gameObject.GetComponent(typeof(MotionNavi)) != null)
				{
					expiringTankObject.transform.parent			= m_Transform.parent.parent;
				}

				// Do sound
				var explosionSoundSource		= SoundManager.instance.createNewSFX(expiringTankObject.transform, "snd_tank_dies", false);
        
				expiringTankObject.ExplosionSFX = explosionSoundSource;

				// Attach damage effect
				if (m_pDamageEffect != null)
				{
					m_pDamageEffect.Done();
					m_pDamageEffect.transform.parent = expiringTankObject.transform;
				}
				
				// Without the wait, this target detonates normally; with it, the game object is
				// simply destroyed and the expiring object handles the explosion.
				if(!doWaitForDetonation)	
				   this.detonate(doWaitForDetonation);
				else Destroy(gameObject);
				break;
		}
	}

	/// <summary>
	/// Fires the mortar at m_AimingPos when a shooter exists, which only happens for the fighter.
	/// It then plays the animation for this size.
	/// </summary>
	private void fire()
	{
		if (m_MortarShooter != null) m_MortarShooter.Fire(m_AimingPos, TankKnockbackForce, TANK_FIRING_FORCE);
		
		switch (ufo_size)
		{
			case UFOType.SMALL:	
				if (tank_nav != null)
				{
					target_mesh.animation.CrossFadeQueued("Idle");
				}
			break;
			
			case UFOType.FIGHTER:
				target_mesh.animation.CrossFade(FIRE_ANIMATION_NAME);
			break;
		}
	}

    /// <summary>
    /// Tries the 5 predicted player positions in order, treating entry i as i+1 seconds ahead. It
    /// takes the first one a shot travelling 100 units per second could reach in that time. For
    /// example, a first point 150 away (1.5 s &gt; 1 s) is rejected and a second point 180 away
    /// (1.8 s ≤ 2 s) is chosen. If none qualifies, the fifth point and 5 seconds remain.
    /// </summary>
    void SetAim()
    {
        Vector3[]	pred_pos = GameManager.instance.current_stage.pc.GetPredictedPositions(5);
        
        Vector3			vec;
        float			time_to_pc;
        for (int i = 0; i < 5; i++)
        {
            m_TimeToAimingPoint = i + 1f;
            m_AimingPos = pred_pos[i];
            vec = m_AimingPos - m_Transform.position;
            time_to_pc = vec.magnitude / 100f;
            if (time_to_pc <= m_TimeToAimingPoint) break;
        }
    }
    
    /// <summary>
    /// v2D is the turret's forward direction turned 90 degrees in the XZ plane. Vector2.Angle gives
    /// the unsigned 0–180 degree gap to the target, and the 2D cross product supplies the sign.
    /// </summary>
    bool AdjustAim()
	{
		// Find AIMING aiming direction in XZ plane
		Vector3 vectorToTarget = m_AimingPos - turretTransform.position;
        Vector2 v2D = new Vector2(-turretTransform.forward.z, turretTransform.forward.x);
        Vector2 v2_2D = new Vector2(vectorToTarget.x, vectorToTarget.z);
        
        float angle = Vector2.Angle(v2D, v2_2D);
        float angleSign = v2D.y * v2_2D.x - v2D.x * v2_2D.y;
    
        if (angleSign > 0) dBearing = angle; else dBearing = -angle;
    
		// Predicts where the cannon pivot will be once the turret has turned by dBearing, by
		// rotating its offset about Y. 0.017453292 converts degrees to radians.
		Vector3 gunEndVector = cannonTransform.position - turretTransform.position;

		// Rotate turret about Y axis according to direction
		float dBearingRad = 0.017453292f*dBearing;
		gunEndVector = new Vector3(Mathf.Cos(dBearingRad) * gunEndVector.x + Mathf.Sin(dBearingRad) * gunEndVector.z,
			gunEndVector.y,
			-Mathf.Sin(dBearingRad) * gunEndVector.x + Mathf.Cos(dBearingRad) * gunEndVector.z);
		
		Vector3 newGunEndPosition = turretTransform.position + gunEndVector;

		// Now aim it near by matching Z rotation to the required elevation
		Vector3 toAimingPoint = m_AimingPos - newGunEndPosition;
		v2D = new Vector2(-toAimingPoint.z, toAimingPoint.x);
		
		// Elevation is the negated atan2 of height over horizontal distance, in degrees. A target
		// 10 up and 10 across gives -45, while targets below give a positive value that is clamped
		// to 0.
		float theta = -57.29578f * Mathf.Atan2(toAimingPoint.y, v2D.magnitude);
		if (theta > 180f)
			theta -= 360f; 
		if (theta > 0f) theta = 0f;		// Don't shoot up

		// Local Z is wrapped into -180..180, so 350 becomes -10. With theta -45 the remaining
		// pitch is then -35.
		float currentElevation = cannonTransform.gameObject.transform.localEulerAngles.z;
		if (currentElevation > 180f) currentElevation -= 360f;

		dElevationAngle = theta - currentElevation;
		
    return true;
	}
    
    /// <summary>
    /// Called once per active frame from Update. Waiting counts down a random delay; Aiming runs
    /// the pulse sequence for the small UFO or the turret tracking for the fighter, and both return
    /// to Waiting with a new delay.
    /// </summary>
    void UpdateBehavior()
    {
        switch (m_EnemyBehaviorState)
        {
            case EnemyBehaviorState.Waiting:
                waiting_duration		-= Time.deltaTime;
                if (waiting_duration <= 0f)
                {
                    m_EnemyBehaviorState = EnemyBehaviorState.Aiming;
                    if (ufo_size == UFOType.SMALL)
                    {
                        // The tiny positive delay makes the delay branch run for exactly one frame
                        // after warm-up, and the pulse fires on that frame.
                        m_TimeToWarmupPulse = MAX_PULSE_WARMUP_TIME;
                        m_TimeDelayBeforePulse = 0.000001f;
                    }else
                    {
                        SetAim();
                    }
                }
            break;
            
            case EnemyBehaviorState.Aiming:
                if (ufo_size == UFOType.SMALL)
                {
                    if (m_TimeToWarmupPulse > 0f)
                    {
                        // On the first warm-up frame the wave object is activated, and the sphere
                        // starts from zero scale as a trigger.
                        if (!m_Electrowave.gameObject.active)
                        {
                            m_Electrowave.gameObject.SetActiveRecursively(true);
                                m_ElectroSphere.localScale			= Vector3.zero;
                                m_ElectroSphere.localRotation		= m_ElectroSphereOrientation;
                            m_ElectroSphere.collider.isTrigger	= true;
                        }
                        m_TimeToWarmupPulse		-= Time.deltaTime;

                        Color dposed_tmation_clr;
                        // With 0.5 s left, the tint is 1/3 of the way through the first half, so
                        // it is two-thirds of the way to yellow. It is fully yellow at 0.375 s and
                        // halfway back to black at 0.1875 s.
                        if (m_TimeToWarmupPulse > MAX_PULSE_WARMUP_TIME / 2f)
                        {
                                dposed_tmation_clr	= Color.Lerp(Color.black, new Color(0.949f, 0.933f, 0.518f), 1f - (m_TimeToWarmupPulse - MAX_PULSE_WARMUP_TIME / 2f) / (MAX_PULSE_WARMUP_TIME / 2f));
                        }else
                        {
                                dposed_tmation_clr	= Color.Lerp(new Color(0.949f, 0.933f, 0.518f), Color.black, 1f - m_TimeToWarmupPulse / (MAX_PULSE_WARMUP_TIME / 2f));
                        }

                        if (m_TankMaterial != null) m_TankMaterial.SetColor("_AdditionalColor", dposed_tmation_clr);
                        if (m_MegatankMaterial != null) m_MegatankMaterial.SetColor("_AdditionalColor", dposed_tmation_clr);

                            // The sphere grows linearly from 0 to full size, reaching half scale
                            // with 0.375 s left, and spins at 60 degrees per second.
                            m_ElectroSphere.localScale			= Vector3.Lerp(Vector3.zero, Vector3.one, 1f - m_TimeToWarmupPulse / MAX_PULSE_WARMUP_TIME);
                            m_ElectroSphere.Rotate(new Vector3(1f, 0, 0), 60f * Time.deltaTime);
                    }
                    else if (m_TimeDelayBeforePulse > 0f)
                    {
                        m_TimeDelayBeforePulse		-= Time.deltaTime;
                        m_ElectroSphere.Rotate(new Vector3(1f, 0, 0), 120f * (1f - m_TimeDelayBeforePulse / MAX_PULSE_FIRE_DELAY_TIME) * Time.deltaTime);

                        if (m_TimeDelayBeforePulse <= 0f)
                        {
                            m_Electrowave.enabled		= true;
                            // The second argument evaluates to 8 / 2 + 3.5 = 7.5.
                            m_Electrowave.make(new Vector3(1f, 0f, 0f), DEFAULT_SMALL_SPHERE_COLLIDER_RADIUS / 2 + 3.5f, 10f, 120f, 360);
                        }
                    }
                    else if (m_Electrowave.Finished)
                    {
                        if (m_Electrowave.gameObject.active)
                        {
                            m_ElectroSphere.collider.isTrigger		= false;
                            m_Electrowave.gameObject.SetActiveRecursively(false);
                                m_ElectroSphere.localScale			= Vector3.zero;
                                m_ElectroSphere.localPosition		= Vector3.zero;
                                m_ElectroSphere.localRotation		= Quaternion.Euler(90, 0, 0);
                        }
                        m_EnemyBehaviorState		= EnemyBehaviorState.Waiting;
                        waiting_duration			= GenerateWait();
                    }
                }
                else
                {
                    m_TimeToAimingPoint -= Time.deltaTime;

                    AdjustAim();

                    // Each frame the turret turns by at most 90 degrees per second without
                    // overshooting. At a frame time of 0.02 the step is capped at 1.8 degrees, and
                    // a remaining bearing of -1 is taken in full.
                    float dBearingLeap = 0f;
                    if (dBearing < 0)
                    {
                        dBearingLeap = -90f * Time.deltaTime;
                        if (dBearingLeap < dBearing)
                            dBearingLeap = dBearing;
                    }
                    else if (dBearing > 0)
                    {
                        dBearingLeap = 90f * Time.deltaTime;
                        if (dBearingLeap > dBearing)
                            dBearingLeap = dBearing;
                    }

                    if (dBearingLeap != 0)
                    {
                        turretTransform.Rotate(Vector3.up, dBearingLeap);
                    }

                    float dElevationAngleLeap = 0f;
                    if (dElevationAngle < 0)
                    {
                        dElevationAngleLeap = -90f * Time.deltaTime;
                        if (dElevationAngleLeap < dElevationAngle)
                            dElevationAngleLeap = dElevationAngle;
                    }
                    else if (dElevationAngle > 0)
                    {
                        dElevationAngleLeap = 90f * Time.deltaTime;
                        if (dElevationAngleLeap > dElevationAngle)
                            dElevationAngleLeap = dElevationAngle;
                    }

                    if (dElevationAngleLeap != 0)
                    {
                        cannonTransform.Rotate(Vector3.forward, dElevationAngleLeap);
                    }

                    // Compares the shot's flight time at 100 units per second with the time left
                    // until the player reaches the aim point. More than 0.05 s late means the aim
                    // is chosen again; within ±0.05 s the shot fires if the barrel is within 5
                    // degrees of the target. For example, 1.2 s left and 110 units away gives 0.1
                    // s early, so it keeps tracking.
                    Vector3 delta = m_AimingPos - m_MortarShooter.transform.position;
                    float time_proj_to_AimingPt = delta.magnitude / 100f;
                    float time_from_proj_to_AimingPt = m_TimeToAimingPoint - time_proj_to_AimingPt;
                    if (time_from_proj_to_AimingPt <= -0.05f)
                    {
                        SetAim();
                    }
                    else if (time_from_proj_to_AimingPt <= 0.05f)
                    {
                        bool fire = Vector3.Angle(delta, -m_MortarShooter.transform.right) < 5;
                        if (fire)
                        {
                            this.fire();
                            m_EnemyBehaviorState = EnemyBehaviorState.Waiting;
                            waiting_duration = GenerateWait();
                        }
                    }
                }

            break;
        }
    }
    
    /// <summary>
	/// Generates a wait_time random variable reusable in several states.
	/// </summary>
	/// <returns></returns>
	public float GenerateWait()
	{
		return UnityEngine.Random.Range(MIN_SMALL_FIRING_DELAY, MAX_SMALL_FIRING_DELAY);
	}
	
	/// <summary>
	/// Does nothing while off screen, dormant, without a current stage, or while that stage is
	/// paused; this also freezes the timers.
	/// </summary>
	void Update()
	{
		if (!m_Visible || m_Dormant || GameManager.instance.current_stage == null || GameManager.instance.current_stage.Paused)
		{
			return;
		}
		
		if (m_DamagedEffectTime > 0)
		{
			m_DamagedEffectTime -= Time.deltaTime;
		
			if (m_DamagedEffectTime < 0) m_DamagedEffectTime = 0f;
			
			// The damage tint is grey at 0.5647 for the last second and reaches black at zero; for
			// example, 0.5 s left gives about 0.282.
			float c 	= 0.5647059f * ((m_DamagedEffectTime > 1f) ? 1f : m_DamagedEffectTime);
			if (dmg_material != null) dmg_material.SetColor("_AdditionalColor", new Color(c, c, c));
		}
		
		UpdateBehavior();
	}
	
	public enum UFOType
	{
		SMALL,
		FIGHTER
	}
}
