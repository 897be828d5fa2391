/*
 * Drives the player's fox as a rigidbody sphere. Launches, rockets, boosters and gravity set its
 * vertical motion, while tilt or controller input slides it sideways each physics step.
 * FixedUpdate reads input, applies manual drag, detects the apex to switch ascending and
 * descending layers and animations, and checks the stage floor; LateUpdate then runs the static
 * and additive recovery passes that bleed off horizontal force left by launches and boosters.
 * Status effects are bit flags that coroutine timers or tornado code clear, and they gate control,
 * animation and spinning. Launch and FoxRideOn arm a camera easing state machine that Update
 * advances, and die either ends the run or replays the fall back to the last ascent as a second
 * chance.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LiftOff;
using Stats = LiftOff.Stats;

/// <summary>
/// Implements the tornado hooks of its base class; CanBeCaughtByTornado and
/// CanBeLaunchedFromTornado refuse while superman mode is on, and LaunchedByTornado returns early
/// then.
/// </summary>
public class PlayerCharacter : TornadoCanCatchThis {
	/// <summary>
	/// Cache filled lazily by the instance getter.
	/// </summary>
	private static PlayerCharacter shared_instance = null;
	/// <summary>
	/// When true, handleInput rotates the stage's current pivot instead of translating the player,
	/// and Launch may convert or store the launch vector instead of applying it normally.
	/// </summary>
	private bool m_GravityLocked = false;
	/// <summary>
	/// Launch vector kept by Launch when input is partly ignored and gravity is turned off;
	/// handleInput adds it, with z negated, to the pivot rotation while a rigid-launching rocket is
	/// ridden.
	/// </summary>
	private Vector3 m_GravRigidDirection = Vector3.zero;
	private const string SECOND_CHANCE_TRAMPOLINE = "trampoline_model";
	private const string DIVETRAIL_EFFECT_PATH = "Dive Trail Effect";
	private const string LEAF_EFFECT_PATH = "LeafEmitter";
	private const string ICECUBE_EFFECT_PATH = "Guy/ice/iceCube";
	private const string ICECUBE_SHATTER_EFFECT_PATH = "Guy/ice/iceCubeShatter";
    /// <summary>
    /// Quarter turn in degrees; LaunchedByTornado snaps exit yaw to multiples of it.
    /// </summary>
    private const int Q_ROT = 90;

	public const float DEFAULT_MOVE_RATE_X = 40.0f;
	public const float DEFAULT_MOVE_RATE_Z = 40.0f;
	/// <summary>
	/// Gates every change FoxRideOn, Launch and godModeBounce make to horizontal drag and
	/// m_InduceDrag.
	/// </summary>
	private bool m_DoManualDrag = false;
	private const float DEFAULT_DRAG_COEFFICIENT = 1.0f;
	/// <summary>
	/// Vertical drag set at freeze time; because FixedUpdate applies -velocity*coefficient, a
	/// negative value pushes along the vertical motion, e.g. vy -40 gives a force of -20, until
	/// FixedUpdate overwrites it with 0.5.
	/// </summary>
	private const float DEFAULT_DRAG_FROZEN_COEFFICIENT = -0.5f;
	private bool m_InduceDrag = false;
	/// <summary>
	/// Used by dive: any vertical speed above the threshold is replaced by this speed, faster falls
	/// are scaled by their ratio.
	/// </summary>
	private const float DEFAULT_DIVE_VELOCITY = -200.0f;
	private const float DEFAULT_DIVE_THRESHOLD = -80.0f;
	/// <summary>
	/// Also used by die to place each trampoline one radius below the player's centre.
	/// </summary>
	private const float DEFAULT_SPHERE_COLLIDER_RADIUS = 2.1f;
	private const float DEFAULT_CAM_OFFSET_X = 0.0f;
	/// <summary>
	/// Camera sits 15 units above the player; the same value is the camera distance used when
	/// easing into a horizontal view.
	/// </summary>
	private const float DEFAULT_CAM_OFFSET_Y = 15.0f;
	private const float DEFAULT_CAM_OFFSET_Z = 0.0f;
	
	/// <summary>
	/// Passed as the second argument of every timed button query in Update.
	/// </summary>
	private const float CAMERA_EASE_TRANSITION = 0.25f;
	
	private const float PC_MESH_LOCAL_POS_X = 0.0f;
	private const float PC_MESH_LOCAL_POS_Y = 0.0f;
	private const float PC_MESH_LOCAL_POS_Z = 0.0f;

	/// <summary>
	/// Bound of each input axis after clamping (±1), and a factor of 1 wherever it multiplies.
	/// </summary>
	private const float ONE_DIMENSIONAL_MOVEMENT_RATE = 1.0f;

	private const float DEFAULT_ANIMATION_SPEED = 1.0f;

	/// <summary>
	/// Status bits; each equals 1 &lt;&lt; (int)Status, e.g. FROZEN (ordinal 2) is 4, so
	/// applyStatusEffect and RunDebuffTimer convert between them by shifting. NORMAL is ordinal 0
	/// and applyStatusEffect ignores it, so bit 1 is not set there.
	/// </summary>
	private const int SF_NORMAL = 0;
	private const int SF_SHOCKED = 2;
	private const int SF_FROZEN = 4;
	private const int SF_SPINNING = 8;
	private const int SF_RELAUNCHING = 16;
	private const int SF_HITBYMORTAR = 32;
	private const int SF_CLOUDDEATH = 64;

	/// <summary>
	/// 8|16|32|64 = 120; HasControl is false while any of these is set, so shocked or frozen
	/// players keep control.
	/// </summary>
	private const int SF_UNCONTROLLABLE = SF_SPINNING | SF_RELAUNCHING | SF_HITBYMORTAR | SF_CLOUDDEATH;

	/// <summary>
	/// Durations passed to StartRecovery as the static recovery's time to recover; the mortar value
	/// is also the delay before the death trampoline appears in SecondChance.
	/// </summary>
	private const float MAX_RECOVERY_TIME_FROM_TERRAIN = 0.9f;
	private const float MAX_RECOVERY_TIME_FROM_MORTAR = 1.6f;
	private const float MAX_RECOVERY_TIME_FROM_FORCE = 1.25f;
	private const float RECOVERY_TIME_FROM_WIND_BOOSTER = 0.5f;

	/// <summary>
	/// Second-chance zoom: the camera rises 15 units over 1.5 seconds, and the zoom back takes the
	/// same time.
	/// </summary>
	private const float MAX_CAMERA_PAN_DIST = 15f;
	private const float MAX_CAMERA_PAN_TIME = 1.5f;

	/// <summary>
	/// Searches the scene only while no instance is cached; after the first hit every call returns
	/// the stored reference.
	/// </summary>
	public static PlayerCharacter instance {
		get {
			if(shared_instance == null) shared_instance = (PlayerCharacter)FindObjectOfType(typeof(PlayerCharacter));
			return shared_instance;
		}
	}

	public bool GravityLocked { get { return m_GravityLocked; } set { m_GravityLocked = value; } }

	/// <summary>
	/// Read fresh from GameManager on every access; it is null outside a stage, which many methods
	/// test to skip stage-only setup.
	/// </summary>
	private GameStage CGameStage { get { return GameManager.instance.current_stage; } }

	private StatsTracker m_PlayerStats = null;
	public StatsTracker PlayerStats { get { return m_PlayerStats; } }
	
	/// <summary>
	/// Built by die for the second chance, shown by SecondChance, animated and destroyed by
	/// UseTheTrampoline.
	/// </summary>
	private GameObject m_TrampolineDeath = null;
	private GameObject m_TrampolineRelaunch = null;
	private GameObject m_TrampolineDeathRoot = null;
	private GameObject m_TrampolineRelaunchRoot = null;

	public SFX dive_sound;
	public SFX electrified_sound;
	public SFX freeze_sound;
	public SFX thaw_sound;
	/// <summary>
	/// Parented to the camera in Start and switched on and off by the diving setter.
	/// </summary>
	private GameObject divetrail_effect = null;
	private ParticleEmitter pLeafEmitter;
	private bool frozen_status = false;
	/// <summary>
	/// Local offset of the shatter effect, applied in Start and again when Update resets it after a
	/// shatter plays.
	/// </summary>
	private readonly Vector3 ICECUBE_SHATTER_OFFSET = new Vector3(0.0f, 1.8f, -0.55f);
	private GameObject iceCube_effect = null;
	private GameObject iceCubeShatter_effect = null;
	/// <summary>
	/// True from thaw until the shatter animation stops; while true RunDebuffTimer also ends a
	/// FROZEN timer.
	/// </summary>
	bool m_Shattered = false;

	/// <summary>
	/// Two shock overlays that RunDebuffTimer swaps every frame while shocked, producing a flicker.
	/// </summary>
	private Transform m_shock1;
	private Transform m_shock2;

	private Rocket m_Players_Rocket = null;
	public Rocket players_rocket { get { return m_Players_Rocket; } set { m_Players_Rocket = value; } }
	/// <summary>
	/// Selects which of the two offsets Update writes into the rocket's local position each frame.
	/// </summary>
	private bool m_HorizontalRocket = false;
	public bool HorizontalRocket { get { return m_HorizontalRocket; } set { m_HorizontalRocket = value; } }
	/// <summary>
	/// The vertical rocket sits one unit along local -z, the horizontal one two units below; Launch
	/// also uses the horizontal offset as the collider centre.
	/// </summary>
	private static Vector3 m_VerticalRocketOffset = new Vector3(0.0f, 0.0f, -1.0f);
	private static Vector3 m_HorizontalRocketOffset = new Vector3(0.0f, -2.0f, 0.0f);
	public static Vector3 VerticalRocketOffset { get { return m_VerticalRocketOffset; } }
	public static Vector3 HorizontalRocketOffset { get { return m_HorizontalRocketOffset; } }
	/// <summary>
	/// Rotation the rocket had after Launch aimed it; handleTilt multiplies tilt onto it each frame
	/// and FoxRideOn restores it on dismount.
	/// </summary>
	private Quaternion m_InitialRocketLocalRotation = Quaternion.identity;
	public Quaternion InitialRocketRotation { get { return m_InitialRocketLocalRotation; } set { m_InitialRocketLocalRotation = value; } }

	/// <summary>
	/// With both flags set handleInput and handleTilt do nothing; with one set handleInput takes
	/// the camera-relative path and zeroes that axis.
	/// </summary>
	public bool IgnoreInputX { get { return m_IgnoreInputX; } }
	public bool IgnoreInputZ { get { return m_IgnoreInputZ; } }
	private bool m_IgnoreInputX = false;
	private bool m_IgnoreInputZ = false;
	/// <summary>
	/// z defaults to false, so IgnoreInput(true) locks only the x axis.
	/// </summary>
	public void IgnoreInput(bool x, bool z = false) {
		m_IgnoreInputX = x;
		m_IgnoreInputZ = z;
	}

	/// <summary>
	/// Tornado bookkeeping: yaw on capture, quantized exit yaw, rotation still to spin, the total
	/// used for easing, and the spin speed copied from the tornado.
	/// </summary>
	private float m_Entry_rotY;
	private int m_TornadoExitRotY;
	private float m_TornadoRelaunchRotationLeft;
	private float m_TornadoRelaunchTotalRotation;
	private float m_TornadoAngularSpeed;

	/// <summary>
	/// Set on touching a target layer; lets the next hazard hit pass without death, and is cleared
	/// then or at the apex.
	/// </summary>
	private bool m_CollidedWithTarget = false;
	public bool CollidedWithTarget { get { return m_CollidedWithTarget; } set { m_CollidedWithTarget = value; } }

	static readonly public string pc_mesh_res_path = "Guy/guyFox_animations_and_acc";

	public static readonly float FOXRIDER_LOCAL_POS_Y = -1.0f;
	public static readonly float PC_MESH_LOCAL_POS_Z_ON_ROCKET = 1.0f;

	/// <summary>
	/// handleTilt resets the model to this before rotating each frame, so tilt never accumulates.
	/// </summary>
	readonly public Quaternion PC_MESH_DEFAULT_ROTATION = Quaternion.identity;
	/// <summary>
	/// x_move/z_move are input scaled by move rate in units per second, x_move2/z_move2 are
	/// smoothed copies for tilt, and x_moved/z_moved are this step's displacement.
	/// </summary>
	private float x_move;
	private float z_move;
	private float x_move2;
	private float z_move2;
	private float x_moved;
	private float z_moved;

	public Vector2 pcObjMoved { get { return new Vector2(x_moved, z_moved); } }
	/// <summary>
	/// Debug text, e.g. "(H:12.00,V:-3.50&lt;Z-IGNORE&gt;) =&gt; (0.24,-0.07)".
	/// </summary>
	public string pcMovement {
		get {
			return string.Format("(H:{0:f2}{1},V:{2:f2}{3}) => ({4:f2},{5:f2})",
				x_move, m_IgnoreInputX ? "<X-IGNORE>" : string.Empty,
				z_move, m_IgnoreInputZ ? "<Z-IGNORE>" : string.Empty,
				x_moved, z_moved);
		}
	}
	public Vector2 pcObjMove { get { return new Vector2(x_move, z_move); } }

	/// <summary>
	/// Multiplied by the clamped ±1 input, so full tilt moves 40 units per second before ControlSet
	/// scaling.
	/// </summary>
	private float m_MoveRateX = DEFAULT_MOVE_RATE_X;
	private float m_MoveRateZ = DEFAULT_MOVE_RATE_Z;
	public float MoveRateX { get { return m_MoveRateX; } set { m_MoveRateX = value; } }
	public float MoveRateZ { get { return m_MoveRateZ; } set { m_MoveRateZ = value; } }

	private Transform m_Transform;
	public Transform TheTransform { get { return m_Transform; } }
	private Rigidbody m_Rigidbody;
	public Rigidbody TheRigidbody { get { return m_Rigidbody; } }
	/// <summary>
	/// Per-axis drag; FixedUpdate adds -velocity*coefficient on each axis whenever any component is
	/// nonzero.
	/// </summary>
	private Vector3 m_DragCoeff = Vector3.zero;
	public Vector3 DragCoeff { get { return m_DragCoeff; } }

	public GameObject FoxModel;
	public GameObject ElectrocutedModel = null;

	/// <summary>
	/// True from the first rising physics step until the apex; FixedUpdate uses its flip to run
	/// apex logic once per arc.
	/// </summary>
	private bool ascending;
	static readonly public string pc_guyFox_tex_path = "Guy/guyFox_tex";
	static readonly public string blank_shirt_tex_path = "Guy/shirt_blank";

	static readonly public string toony_lighting_cubemap_path = "Guy/toony lighting";
	public Material m_GuyFox_Mat = null;

	private float spin_angle_ = 3;
	static readonly public string pc_electrocuted_mesh_res_path = "Guy/shock/lo_Obj_foxShock";
	
	/// <summary>
	/// Number of boosters the player is inside, kept at zero or above by ExitedBooster.
	/// </summary>
	private int m_InWindCount = 0;
	
	public bool isAscending { get { return ascending; } }
	
	public bool IsInWind() { return m_InWindCount > 0; }
	
    private float m_LastBoostForce = 0.0f;
    public float LastBoostForce { get { return m_LastBoostForce; } set { m_LastBoostForce = value; } }
    private Vector3 m_CurrentBoostForce = Vector3.zero;
    public Vector3 CurrentBoostForce { get { return m_CurrentBoostForce; } set { m_CurrentBoostForce = value; } }
	
	/// <summary>
	/// Set by the first Launch and not reset in this class.
	/// </summary>
	private bool m_LiftedOff = false;
	public bool LiftedOff { get { return m_LiftedOff; } }
	private bool m_diving = false;

	/// <summary>
	/// When true Update and FixedUpdate return at once and Start leaves the camera unparented.
	/// </summary>
	public bool m_RenderSeparate = false;
	public bool RenderSeparate { get { return m_RenderSeparate; } set { m_RenderSeparate = value; } }
	
	private GameObject m_FoxRider = null;
	/// <summary>
	/// Falls back to the player's own object when nothing is being ridden.
	/// </summary>
	public GameObject FoxRider { get { return m_FoxRider != null ? m_FoxRider : this.gameObject; } }
	/// <summary>
	/// Fills the slot only when empty, unlike FoxRideOn, which replaces it.
	/// </summary>
	public void SetFoxRider(GameObject g) { if(m_FoxRider == null) m_FoxRider = g; }
	/// <summary>
	/// Created under the player in Awake, then moved under the camera in Start keeping the player's
	/// pose; SpawnFoxFire parents spawns to it.
	/// </summary>
	private Transform m_FoxfireNode = null;
	public Transform FoxfireNode { get { return m_FoxfireNode; } }
	
	private float dive_velocity = DEFAULT_DIVE_VELOCITY;
	private float dive_threshold = DEFAULT_DIVE_THRESHOLD;

	/// <summary>
	/// Seconds until the apex, computed on dismount; StartRecovery(timeLeft) consumes it once as
	/// the wait and resets it to zero.
	/// </summary>
	public float m_TimeUntilFalling = 0.0f;
	public bool diving {
		get { 
			return m_diving; 
		}
		set {
			m_diving = value;
			if(m_diving) {
				// The dive sound is created only if none exists and a game is running, so setting
				// true twice does not stack sounds.
				if(dive_sound == null && GameManager.instance.InGame) 
					dive_sound = SoundManager.instance.createNewSFX("snd_dive", true);
				if(divetrail_effect != null) divetrail_effect.active = true;
			} else {
				// Stopping and dropping the reference lets the next dive create a fresh sound.
				if(dive_sound != null)
				{
					dive_sound.stopSFX(true);
					dive_sound = null;
				}
				if(divetrail_effect != null) divetrail_effect.active = false;
			}
		}
	}
	/// <summary>
	/// Set by Launch through handleTargetHit and by godModeBounce; while true hazard contact
	/// schedules recovery instead of death and the floor check is skipped. Cleared at the apex and
	/// on dive.
	/// </summary>
	private bool lifting_off = false;
	/// <summary>
	/// Releases the rigidbody to physics; Awake leaves it kinematic until then.
	/// </summary>
	public void liftOff() { m_Rigidbody.isKinematic = false; m_Rigidbody.WakeUp(); }
	
	private bool alive_ = true;
	public bool alive { get { return alive_; } }
	public void kill() { alive_ = false; }

	private int m_StickyAccel = 0;
	public int StickyAccel {
		get { return m_StickyAccel; }
		set { m_StickyAccel = value; }
	}

	private SphereCollider m_SphereCollider = null;
	public SphereCollider TheSphereCollider { get { return m_SphereCollider; } }

    //Accelerometer Controls
    private float x_accel = 0;
    private float z_accel = 0;
	/// <summary>
	/// Camera local position while parented to the player, set in Start and used by
	/// updateObjectPositions.
	/// </summary>
	private Vector3 camera_offset = new Vector3(DEFAULT_CAM_OFFSET_X, DEFAULT_CAM_OFFSET_Y, DEFAULT_CAM_OFFSET_Z);
	public static Vector3 DefaultCameraOffset { get { return new Vector3(DEFAULT_CAM_OFFSET_X, DEFAULT_CAM_OFFSET_Y, DEFAULT_CAM_OFFSET_Z); } }
	
	public enum CamFace {
		VERTICAL,
		HORIZONTAL
	};
	/// <summary>
	/// State for handleCameraEasing: target facing, the facing last completed and the one before
	/// this change, a 0..2 phase, progress and rate, rotation axis and angle, launch direction, and
	/// start and end positions for the slerp phase.
	/// </summary>
	public struct CamEaser {
		public CamFace facing;
		public CamFace lastFacing;
		public CamFace tmpLastFacing;
		public bool changeFacing;
		public int state;
		public float step;
		public float lastStep;
		public float rate;
		public Vector3 aroundAxis;
		public float aroundAngle;
		public Quaternion direction;
		public Vector3 lV;
		public Vector3 lookAtStartPos;
		public Vector3 lookAtEndPos;
	};
	private CamEaser m_CamEaser = new CamEaser();
	/// <summary>
	/// Smoothstep of the current easing progress, shared between the easing branches.
	/// </summary>
	private float m_CamSmoothStep;
	
	/// <summary>
	/// Positions the second-chance replay runs between: where the last ascent started, in local and
	/// world space, and the local apex reached after it.
	/// </summary>
	private struct SecondChanceData {
		public Vector3 LastAscentLocal;
		public Vector3 LastAscent;
		public Vector3 LastApexLocal;
		public bool TrackNextApex;
		/// <summary>
		/// Zeroes the positions and rearms apex tracking.
		/// </summary>
		public void Clear() {
			LastAscent = LastAscentLocal = LastApexLocal = Vector3.zero;
			TrackNextApex = true;
		}
	};
	private SecondChanceData m_SecondChanceData = new SecondChanceData();
	/// <summary>
	/// The world position places the relaunch trampoline and rocket, the local one ends the replay
	/// curve; arming TrackNextApex lets FixedUpdate record the next apex.
	/// </summary>
	public void StoreLastAscent() {
		m_SecondChanceData.LastAscentLocal = m_Transform.localPosition;
		m_SecondChanceData.LastAscent = m_Transform.position;
		m_SecondChanceData.TrackNextApex = true;
	}
	
	private Vector3 m_PCLastForce = Vector3.zero;
	
	private bool m_Paused = false;
	public bool Paused { get { return m_Paused; } }
	private bool m_OldKinematicState = true;
	private Vector3 m_TmpVelocity = Vector3.zero;
	private Vector3 m_TmpAngularVelocity = Vector3.zero;
	/// <summary>
	/// Freezes or restores the current player's rigidbody; when second chance used a horizontal
	/// rocket it also rebuilds the ride on resume.
	/// </summary>
	public void OnPause(bool pStatus) {
		// Only the stage's active player pauses its animation and physics; other instances just
		// track the flag.
		bool isCurrentPC = CGameStage != null && CGameStage.pc == this;
		if(isCurrentPC) SetAnimationPaused(pStatus);

		// Runs only on an actual change, so repeated calls do nothing; OnPauseForced relies on
		// this.
		if(m_Paused != pStatus) {
			// During a second-chance replay the rigidbody is left alone and only m_Paused changes.
			if(isCurrentPC && (!m_PerformingSecondChance)) {
				if(pStatus) {
					// Stores velocities before going kinematic, because a kinematic body loses its
					// motion and resume must restore it.
					IgnoreInput(true, true);
					m_TmpVelocity = m_Rigidbody.velocity;
					m_TmpAngularVelocity = m_Rigidbody.angularVelocity;
					// The previous kinematic state is kept so resume returns to it rather than
					// forcing dynamic.
					m_OldKinematicState = m_Rigidbody.isKinematic;
					m_Rigidbody.isKinematic = pStatus;
					m_Rigidbody.Sleep();
				} else {
					m_Rigidbody.isKinematic = m_OldKinematicState;
					// Horizontal-rocket relaunch after second chance: the rocket is placed at the
					// last ascent plus the horizontal offset, made a dynamic gravity-free child
					// with the player's mass.
					if(CGameStage.LastForceByHorizontalRocket && m_SecondChanceRocket != null) {
						IgnoreInput(false, true);
						m_Rigidbody.WakeUp();
						m_SecondChanceRocket.horizontal = true;
						m_SecondChanceRocket.rigid_launching = true;
						m_SecondChanceRocket.TheTransform.position = m_SecondChanceData.LastAscent + HorizontalRocketOffset;
						m_SecondChanceRocket.TheTransform.parent = m_Transform;
						m_SecondChanceRocket.rigidbody.mass = m_Rigidbody.mass;
						m_SecondChanceRocket.rigidbody.useGravity = false;
						m_SecondChanceRocket.rigidbody.isKinematic = false;
						
						// A fresh rider object carries the model in the horizontal riding pose
						// under the rocket.
						GameObject riderObject = new GameObject("Foxrider");
						riderObject.transform.parent = m_SecondChanceRocket.TheTransform;
						riderObject.transform.localScale = Vector3.one;
						riderObject.transform.localRotation = FoxriderHorizontalLocalRotation;
						riderObject.transform.localPosition = FoxriderHorizontalLocalOffset;
						// Marking the camera vertical makes Launch choose its
						// rotate-into-horizontal easing branch.
						m_CamEaser.lastFacing = m_CamEaser.tmpLastFacing = CamFace.VERTICAL;
						FoxRideOn(riderObject);
						m_Players_Rocket = m_SecondChanceRocket;
						// Moves the player back to the last ascent before Launch applies the
						// stored velocity as an impulse with Z input ignored.
						m_Transform.position = m_SecondChanceData.LastAscent;
						Launch(m_TmpVelocity);
						// The rocket is handed to ExpiringObject in emitter mode, and its colour
						// follows the rank of the relaunch speed.
						m_SecondChanceRocket.gameObject.AddComponent<ExpiringObject>().Expiry = LiftOff.Defs.ExpiryMode.EMITTER;
						string colorPath = Target.GetColorMaterialPathByRank(
							Target.GetColorRanking(m_TmpVelocity));
						Material tmpMaterial;
						if(RuntimeLoad.AsMaterial(colorPath, out tmpMaterial, false)) {
							m_SecondChanceRocket.SetMaterial(tmpMaterial);
						}
						m_SecondChanceRocket.launch(m_TmpVelocity);
					} else {
						// Plain resume: both axes return and each stored velocity is written back
						// only if nonzero.
						IgnoreInput(false, false);
						if(m_TmpVelocity != Vector3.zero) m_Rigidbody.velocity = m_TmpVelocity;
						if(m_TmpAngularVelocity != Vector3.zero) m_Rigidbody.angularVelocity = m_TmpAngularVelocity;
						m_Rigidbody.WakeUp();
					}
				}
			}
			m_Paused = pStatus;
		}
	}

	/// <summary>
	/// True from die starting the replay until SecondChance finishes; it suppresses stat updates,
	/// pause physics handling and collision recovery.
	/// </summary>
	private bool m_PerformingSecondChance = false;
	private BasicRocket m_SecondChanceRocket = null;
	/// <summary>
	/// Inverts m_Paused first so OnPause always sees a change, e.g. OnPauseForced(false) sets it
	/// true and then runs the resume branch.
	/// </summary>
	public void OnPauseForced(bool pStatus) {
		m_Paused = !pStatus;
		OnPause(pStatus);
	}

	/// <summary>
	/// Rider poses under a rocket: vertical rides pitch 90 degrees, horizontal rides 81.8 degrees
	/// with a smaller downward offset.
	/// </summary>
	public static Vector3 FoxriderVerticalLocalOffset { get { 
			return new Vector3(0.0f, -1.11f, 2.65f);
	} }
	public static Quaternion FoxriderVerticalLocalRotation { get { return Quaternion.Euler(90.0f, 0.0f, 0.0f); } }
	public static Vector3 FoxriderHorizontalLocalOffset { get { 
			return new Vector3(0.0f, -0.372f, 2.658f);
	} }
	public static Quaternion FoxriderHorizontalLocalRotation { get { 
			return Quaternion.Euler(81.8f, 0.0f, 0.0f);
	} }
	public static Vector3 FoxriderFinaleRocketOffset { get { return new Vector3(0.0f, -2.75f, 4.0f); } }
	
	/// <summary>
	/// Category indices shared with the shop enum; they index categoryObjectNames,
	/// categoryShaderNames and the texture arrays.
	/// </summary>
	private const int HEAD_CATEGORY = 0;
	private const int FACE_CATEGORY = HEAD_CATEGORY + 1;
	private const int UPPER_CATEGORY = FACE_CATEGORY + 1;
	private const int SHIRT_CATEGORY = UPPER_CATEGORY + 1;
	private const int LOWER_CATEGORY = SHIRT_CATEGORY + 1;
	
	public readonly string[] categoryObjectNames = new string[] {
		"head",
		"face",
		"upper",
		"shirt",
		"lower"
	};
	
	/// <summary>
	/// Material texture property for each category, blanked in Awake and by ClearAccessories.
	/// </summary>
	public readonly string[] categoryShaderNames = new string[] {
		"_Head",
		"_Face",
		"_Upper",
		"_Shirt",
		"_Lower"
	};

	/// <summary>
	/// Prefix of every node name inside the fox model, prepended before Find or accessory lookups.
	/// </summary>
	public static string OBJECT_PREFIX
	{
		get { return "guyFox_master:"; }
	}
	
	public enum Animations {
		ASCEND,
		BURST,
		DESCEND,
		FAST_FALL,
		LIFTOFF,
		COUNTDOWN,
		ASCEND_WITH_ROCKET,
		FAIL,
		COMPLETE,
		COMPLETE_WITH_HIGHSCORE,
		MORTAR_HIT_LEFT,
		MORTAR_HIT_RIGHT,
		IDLE,
		OPTIONS,
		TORNADO,
		PAUSE,
		BURST2,
		BURST3,
		COUNTDOWN2,
		FAST_FALL_END,
		HORIZONTAL_RIDE,
		TITLE_POSE,
	};
	
	private int m_InitialAnimation = -1;
	public int InitialAnimation {
		// Out-of-range values are ignored, e.g. 22 or -1 leave the previous value.
		set { if (value >= 0 && value < ANIMATION_COUNT) m_InitialAnimation = value;}
		get { return m_InitialAnimation; }
	}
	
	/// <summary>
	/// Clip names in the model's Animation component; PlayAnimation and the time and pause helpers
	/// look up the current clip here.
	/// </summary>
	private Dictionary<Animations, string> m_AnimationLookup = new Dictionary<Animations, string> {
		{ Animations.ASCEND, "Ascend" },
		{ Animations.BURST, "Burst" },
		{ Animations.DESCEND, "Descend" },
		{ Animations.FAST_FALL, "Fast Fall" },
		{ Animations.LIFTOFF, "Liftoff" },
		{ Animations.COUNTDOWN, "Countdown" },
		{ Animations.ASCEND_WITH_ROCKET, "Ascend With Rocket" },
		{ Animations.FAIL, "Fail" },
		{ Animations.COMPLETE, "Complete" },
		{ Animations.COMPLETE_WITH_HIGHSCORE, "Complete + Highscore" },
		{ Animations.MORTAR_HIT_LEFT, "Mortar Hit Left" },
		{ Animations.MORTAR_HIT_RIGHT, "Mortar Hit Right" },
		{ Animations.IDLE, "Idle" },
		{ Animations.OPTIONS, "Options" },
		{ Animations.TORNADO, "Tornado" },
		{ Animations.PAUSE, "Pause" },
		{ Animations.BURST2, "Burst2" },
		{ Animations.BURST3, "Burst3" },
		{ Animations.COUNTDOWN2, "Countdown2" },
		{ Animations.FAST_FALL_END, "Fast Fall End" },
		{ Animations.HORIZONTAL_RIDE, "Horizontal Ride" },
		{ Animations.TITLE_POSE, "Title Pose" },
	};
	
	/// <summary>
	/// Matches the 22 values of Animations and bounds InitialAnimation.
	/// </summary>
	public static readonly int ANIMATION_COUNT = 22;
	
	private Animations m_CurrentAnimation = Animations.IDLE;

	public Animations CurrentAnimation { get { return m_CurrentAnimation; } }
	
	public static Animations PickCountdown() {
		// Range with int bounds excludes the top, so 0 or 1, each half the time.
		return UnityEngine.Random.Range(0, 2) == 0 ? Animations.COUNTDOWN : Animations.COUNTDOWN2;
	}
	
	public static Animations PickBurst() {
		// 0, 1 or 2, so each burst variant plays a third of the time.
		int result = UnityEngine.Random.Range(0, 3);
		return (result == 0 ? Animations.BURST : (result == 1 ? Animations.BURST2 : Animations.BURST3));
	}
	
	/// <summary>
	/// handleTilt reverses tilt over a burst, and FixedUpdate lets a burst finish before switching
	/// to DESCEND.
	/// </summary>
	public bool IsAnimBursting {
		get {
			return m_CurrentAnimation == Animations.BURST 
				|| m_CurrentAnimation == Animations.BURST2
				|| m_CurrentAnimation == Animations.BURST3; 
		}
	}
	
	/// <summary>
	/// Read from the clip of the current animation; AnimTimeN runs 0..1 over one play.
	/// </summary>
	public float AnimTime { get { return FoxModel.animation[m_AnimationLookup[m_CurrentAnimation]].time; } }
	public float AnimTimeN { get { return FoxModel.animation[m_AnimationLookup[m_CurrentAnimation]].normalizedTime; } }
	
	public bool IsAnimFalling {
		get {
			return m_CurrentAnimation == Animations.DESCEND
				|| m_CurrentAnimation == Animations.FAST_FALL
				|| m_CurrentAnimation == Animations.FAST_FALL_END;
		}
	}
	
	/// <summary>
	/// TITLE_POSE counts as ascending here but not in IsAnimAscendingWithoutRocket.
	/// </summary>
	public bool IsAnimAscending {
		get {
			return m_CurrentAnimation == Animations.ASCEND
				|| m_CurrentAnimation == Animations.ASCEND_WITH_ROCKET
				|| m_CurrentAnimation == Animations.TITLE_POSE;
		}
	}
	
	public bool IsAnimAscendingWithoutRocket {
		get {
			return m_CurrentAnimation == Animations.ASCEND;
		}
	}
	
	/// <summary>
	/// handleTilt tilts the rocket only while one of these plays and a rider exists.
	/// </summary>
	public bool IsAnimAscendingWithRocket {
		get {
			return m_CurrentAnimation == Animations.ASCEND_WITH_ROCKET
				|| m_CurrentAnimation == Animations.HORIZONTAL_RIDE;
		}
	}
	
	/// <summary>
	/// Shared by all pause helpers; PlayAnimation clears it because a new clip starts at its given
	/// speed.
	/// </summary>
	private bool m_AnimationFrozen = false;
	/// <summary>
	/// Sets speed on every clip at once, unlike PauseCurrentAnimation, which touches only the
	/// current clip.
	/// </summary>
	public void SetAnimationPaused(bool pState) {
		if(m_AnimationFrozen != pState && FoxModel != null && FoxModel.animation != null) {
			m_AnimationFrozen = pState;
			foreach (AnimationState state in FoxModel.animation) {
				state.speed = (pState ? 0.0f : DEFAULT_ANIMATION_SPEED);
			}
		}
	}

	public void StopAnimation() {
		if(FoxModel != null && FoxModel.animation != null && FoxModel.animation.isPlaying ) {
			FoxModel.animation.Stop();
		}
	}
	
	public void PlayAnimation(Animations anim) { PlayAnimation(anim, DEFAULT_ANIMATION_SPEED, false); }
	public void PlayAnimation(Animations anim, bool shouldCrossFade) { PlayAnimation(anim, DEFAULT_ANIMATION_SPEED, shouldCrossFade); }
	/// <summary>
	/// The current animation is recorded before the lookup, so a missing name still changes
	/// CurrentAnimation.
	/// </summary>
	public void PlayAnimation(Animations anim, float speed, bool shouldCrossFade) {
		if(FoxModel != null && FoxModel.animation != null) {
			m_CurrentAnimation = anim;
			string animationString = string.Empty;
			if(m_AnimationLookup.TryGetValue(anim, out animationString)) 
				PlayAnimation(animationString, speed, shouldCrossFade);
		}
	}
	
	/// <summary>
	/// Used by RunDebuffTimer for freezing; ResumeCurrentAnimation undoes it only when the frozen
	/// flag is set.
	/// </summary>
	private void PauseCurrentAnimation() {
		if(FoxModel != null && FoxModel.animation != null && !m_AnimationFrozen) {
			m_AnimationFrozen = true;
			FoxModel.animation[m_AnimationLookup[m_CurrentAnimation]].speed = 0.0f; 
		}		
	}
	private void ResumeCurrentAnimation() {
		if(FoxModel != null && FoxModel.animation != null && m_AnimationFrozen) {
			m_AnimationFrozen = false;
			FoxModel.animation[m_AnimationLookup[m_CurrentAnimation]].speed = DEFAULT_ANIMATION_SPEED; 
		}
	}
	
	//Code to actually call the animation
	private void PlayAnimation(string animationString, float speed, bool shouldCrossFade) {
		if(FoxModel != null && FoxModel.animation != null) {
			// CrossFade blends from the playing clip; Play cuts to it.
			if(shouldCrossFade) FoxModel.animation.CrossFade(animationString); else FoxModel.animation.Play(animationString);
			FoxModel.animation[animationString].speed = speed;
			m_AnimationFrozen = false;
		}
	}

	public void FoxRideOn(GameObject rocketObject) { FoxRideOn(rocketObject, false, false); }
	public void FoxRideOn(GameObject rocketObject, bool rocketHop) { FoxRideOn(rocketObject, rocketHop, false); }
	/// <summary>
	/// Null dismounts the model back onto the player; an object mounts the model under it as the
	/// rider.
	/// </summary>
	public void FoxRideOn(GameObject rocketObject, bool rocketHop, bool detachFromEffect) {
		if(m_DoManualDrag) {
			m_InduceDrag = rocketObject == null;
			m_DragCoeff.x = m_DragCoeff.z = m_InduceDrag ? DEFAULT_DRAG_COEFFICIENT : 0.0f;
		}
		// Launch moves the collider centre for horizontal rockets; every mount change resets it.
		if(m_SphereCollider != null) m_SphereCollider.center = Vector3.zero;
		// A rocket hop cancels pending recovery and zeroes velocity so the next rocket launches
		// from rest.
		if(rocketHop) {
			AbortRecovery();
			m_Rigidbody.velocity = Vector3.zero;
		}
		if(rocketObject == null) {
			m_IgnoreInputX = m_IgnoreInputZ = false;
			bool wasRiding = false;
			if(m_FoxRider != null) {
				wasRiding = true;
				m_FoxRider = null;
			}
			if(m_Players_Rocket != null) {
				// The rocket gets back the rotation Launch recorded and leaves the player's
				// hierarchy.
				m_Players_Rocket.transform.rotation = m_InitialRocketLocalRotation;
				m_Players_Rocket.transform.parent = null;
				m_Players_Rocket = null;
			}
			// Only when the model was under a rider: reparent, then choose camera and recovery
			// handling.
			if(FoxModel.transform.parent != m_Transform) {
				FoxModel.transform.parent = m_Transform;
				if(!rocketHop) {
					// Leaving a horizontal camera by detaching: inside a tornado it snaps straight
					// overhead, otherwise it eases back to vertical.
					if(detachFromEffect && wasRiding && m_CamEaser.lastFacing != CamFace.VERTICAL) {
						if(m_CurrentTornado != null) {
							CGameCamT.localPosition = DefaultCameraOffset;
							CGameCamT.localRotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);
							m_CamEaser.lastFacing = CamFace.VERTICAL;
							m_CamEaser.facing = CamFace.VERTICAL;
						} else {
							// The easing rotates about the camera's right axis by the signed angle
							// between its back vector and the player's up, at rate 4, about a
							// quarter second per phase.
							m_CamEaser.lV = Vector3.up;
							m_CamEaser.direction = Quaternion.Euler(m_CamEaser.lV);
							m_CamEaser.state = 0;
							m_CamEaser.lastStep = m_CamEaser.step = 0.0f;
							m_CamEaser.changeFacing = true;
							m_CamEaser.aroundAngle = Util.SignedAngle(-CGameCamT.forward, 
								m_Transform.up, Util.Axis.XZ);
							m_CamEaser.aroundAxis = CGameCamT.right;
							m_CamEaser.rate = 4.0f;
							m_CamEaser.tmpLastFacing = m_CamEaser.lastFacing;
							m_CamEaser.facing = CamFace.VERTICAL;
						}
					}
					// Time until the apex, e.g. upward speed 30 with gravity y -10 gives 3
					// seconds; StartRecovery uses it as the wait.
					m_TimeUntilFalling = -m_Rigidbody.velocity.y/Physics.gravity.y;
					StartRecovery(MAX_RECOVERY_TIME_FROM_FORCE);
				}
			}
			FoxModel.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		} else {
			m_FoxRider = rocketObject;
			FoxModel.transform.parent = m_FoxRider.transform;
			// Mounted models sit one unit forward along local z of the rider.
			FoxModel.transform.localPosition = new Vector3(0.0f, 0.0f, PC_MESH_LOCAL_POS_Z_ON_ROCKET);
		}
		FoxModel.transform.localRotation = PC_MESH_DEFAULT_ROTATION;
		FoxModel.transform.localScale = Vector3.one;
	}
		
	/// <summary>
	/// Runs once from Start; LoadAccessoryData and the apply and revert methods depend on the
	/// arrays and catalogue it builds.
	/// </summary>
	private void CollectAccessoryData() {
		RuntimeLoad.AsMaterial("Guy/Materials/guyFox_acc_mat", out m_GuyFox_Acc_Mat, true);
	
		// Four transform slots because AccIndex clamps categories to 0..3; five texture slots, one
		// per category.
		m_PermAccTransforms = new Transform[4];
		m_TempAccTransforms = new Transform[4];
		m_PermBodyTextures = new Texture[5];
		m_TempBodyTextures = new Texture[5];
		
		// Models name the body group either way; every renderer child gets the body material.
		Transform tmpCurrent = FoxModel.transform.Find(OBJECT_PREFIX + "group1");
		if(tmpCurrent == null) tmpCurrent = FoxModel.transform.Find(OBJECT_PREFIX + "body_geo");
		if(tmpCurrent != null) {
			foreach(Transform tf in tmpCurrent) {
				if(tf != null && tf.renderer != null) tf.renderer.material = m_GuyFox_Mat;
			}
		}
		
		// Every grandchild of the accessory root and all their descendants are catalogued, then
		// hidden until applied.
		m_AccessoriesRoot = FoxModel.transform.Find(OBJECT_PREFIX + "GRP_accessories");
		if(m_AccessoriesRoot != null) {
			foreach(Transform tf in m_AccessoriesRoot) {
				foreach(Transform itemTf in tf) {
					CatalogAccessories(itemTf);
				}
			}
			// Hide all catalogued accessory game objects
			if(m_Accessories != null) {
				foreach(KeyValuePair<string, Transform> entry in m_Accessories) {
					if(entry.Value != null) {
						entry.Value.gameObject.active = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// Depth-first: the node first, then each child's subtree.
	/// </summary>
	private void CatalogAccessories(Transform t) {
		HashAccessory(t);
		foreach(Transform child in t) {
			CatalogAccessories(child);
		}
	}

	private void HashAccessory(Transform t) {
		// On duplicate names the first node catalogued wins.
		if(!m_Accessories.ContainsKey(t.name)) m_Accessories.Add(t.name, t);
	}

	/// <summary>
	/// Blanks all body textures and hides every catalogued accessory but leaves the slot arrays
	/// unchanged.
	/// </summary>
	public void ClearAccessories() {
		if(m_GuyFox_Mat != null) {
			foreach(string shaderName in categoryShaderNames) {
				m_GuyFox_Mat.SetTexture(shaderName, m_Shirt_Blank);
			}
		}
		if(m_Accessories != null) {
			foreach(KeyValuePair<string, Transform> entry in m_Accessories) {
				if(entry.Value != null) entry.Value.gameObject.active = false;
			}
		}
	}

	/// <summary>
	/// Applies the saved accessory for each of the five categories as permanent; a category is
	/// applied only when GameManager returns exactly 1.
	/// </summary>
	private void LoadAccessoryData() {
		string assetPath = string.Empty;
		string texturePath = string.Empty;
		int accFlags = 0;
		
		for (int categoryOrd = 0; categoryOrd < 5; ++categoryOrd) {
			LiftOff.Shop.SHOP_ACCESSORIES cType = (LiftOff.Shop.SHOP_ACCESSORIES)categoryOrd;
			// Get all active consumable data from GameManager and apply it to the PC.
			int confirmResult = GameManager.instance.GetActiveAccessoryData(
				cType, ref assetPath, ref texturePath, ref accFlags);
			if(confirmResult == 1) {
				ConsumableData cData = ConsumableData.Create(
					(int)cType, assetPath, texturePath, accFlags);
				ApplyAccessory(cData, categoryOrd, LiftOff.Shop.AccMode.PERMANENT);
			}
		}
	}
	
	/// <summary>
	/// Same as the load loop for one category, but any positive result applies.
	/// </summary>
	public void ReloadAccessoryData(int category) {
		string assetPath = string.Empty;
		string texturePath = string.Empty;
		int accFlags = 0;
		
		LiftOff.Shop.SHOP_ACCESSORIES cType = (LiftOff.Shop.SHOP_ACCESSORIES)category;
		// Get all active consumable data from GameManager and apply it to the PC.
		int confirmResult = GameManager.instance.GetActiveAccessoryData(
			cType, ref assetPath, ref texturePath, ref accFlags);
		if(confirmResult > 0) {
			ConsumableData cData = ConsumableData.Create(
				(int)cType, assetPath, texturePath, accFlags);
			ApplyAccessory(cData, category, LiftOff.Shop.AccMode.PERMANENT);
		}
	}
	
	/// <summary>
	/// Clamps to slot range, e.g. LOWER (4) maps to slot 3, the slot SHIRT (3) would also map to;
	/// ConvertToPermanent, RevertAccessory and Cleanup skip the shirt category.
	/// </summary>
	private int AccIndex(int index) { return Mathf.Clamp(index, 0, 3); }
	private int AccTexIndex(int index) { return index; }
	
	/// <summary>
	/// Created in Start just before CollectAccessoryData, which fills it through HashAccessory.
	/// </summary>
	private Dictionary<string, Transform> m_Accessories = null;
	public Dictionary<string, Transform> Accessories { get { return m_Accessories; } }
	
	private Texture m_Shirt_Blank = null;
	public Texture Shirt_Blank { get { return m_Shirt_Blank; } }
	private Transform m_AccessoriesRoot = null;
	/// <summary>
	/// Temporary slots hold TEMPORARY applications until ConvertToPermanent moves them or
	/// RevertAccessory clears them; permanent slots hold what LoadAccessoryData and permanent
	/// applications set.
	/// </summary>
	public Transform[] m_PermAccTransforms = null;
	public Transform[] m_TempAccTransforms = null;
	public Texture[] m_PermBodyTextures = null;
	public Texture[] m_TempBodyTextures = null;
	private Material m_GuyFox_Acc_Mat = null;
	public Material GuyFox_Acc_Mat { get { return m_GuyFox_Acc_Mat; } }
	
	/// <summary>
	/// Builds the physics body, model, collider and material; stage-only parts run only while a
	/// stage exists.
	/// </summary>
	public void Awake() {
		x_move = z_move = 0.0f;
		x_move2 = z_move2 = 0.0f;
		alive_ = true;
		ascending = false;
		// Starts on the descending layer; Launch and FixedUpdate switch it as the arc changes.
		gameObject.layer = Layer.PlayerDescending;
		m_Transform = transform;
		// Reuses an existing rigidbody or adds one.
		if(rigidbody == null) m_Rigidbody = gameObject.AddComponent<Rigidbody>();
		else m_Rigidbody = rigidbody;

		if(CGameStage != null) {
			m_FoxfireNode = new GameObject("FOXFIRE").transform;
			m_FoxfireNode.transform.parent = m_Transform;
		}
		
		// FoxRideOn(null) parents the model to the player and zeroes its local pose.
		if(FoxModel != null) FoxRideOn(null);
		else {
			if(RuntimeLoad.AsGameObject(pc_mesh_res_path, out FoxModel, true)) {
				FoxRideOn(null);
				// Auto-play is turned off so no clip runs until PlayAnimation.
				FoxModel.animation.playAutomatically = false;
				FoxModel.animation.Stop();

			}
		}
		
		// The electrocuted model is turned 180 degrees about y and both shock overlays start
		// hidden.
		if(CGameStage != null && ElectrocutedModel == null && RuntimeLoad.AsGameObject
			(pc_electrocuted_mesh_res_path, out ElectrocutedModel, true)) {
			ElectrocutedModel.transform.parent = transform;
			ElectrocutedModel.transform.localRotation = Quaternion.Euler(0, 180.0f, 0);
			m_shock1 = ElectrocutedModel.transform.Find("shock1");
			m_shock2 = ElectrocutedModel.transform.Find("shock2");
			m_shock1.gameObject.active = false;
			m_shock2.gameObject.active = false;
	    }
		
		// A new collider gets a bounceless, frictionless material with Minimum combine, so
		// contacts use zero whatever the other surface says.
		m_SphereCollider = gameObject.GetComponent<SphereCollider>();
		if(m_SphereCollider == null)
		{
			m_SphereCollider = gameObject.AddComponent<SphereCollider>();
			PhysicMaterial slippery = new PhysicMaterial("SlipperyFoxPhysics");
			slippery.bounciness = 0.0f;
			slippery.bounceCombine = PhysicMaterialCombine.Minimum;
			
			slippery.dynamicFriction = 0.0f;
			slippery.staticFriction = 0.0f;
			slippery.frictionCombine = PhysicMaterialCombine.Minimum;
			m_SphereCollider.material = slippery;
		}
		// Radius and centre are reset even on an existing collider.
		m_SphereCollider.radius = DEFAULT_SPHERE_COLLIDER_RADIUS;
		m_SphereCollider.center = Vector3.zero;
		// Continuous dynamic detection for the fast rigidbody.
		m_Rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
		
		// Physics never rotates the body; yaw changes come from tornado code.
		m_Rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
		// Stays kinematic until liftOff, a pause resume or a tornado relaunch makes it dynamic.
		m_Rigidbody.isKinematic = true;
		
		RuntimeLoad.AsTexture(blank_shirt_tex_path, out m_Shirt_Blank, false);
		
		// A loaded body material gets blank textures per category; an assigned one is copied
		// first.
		if(m_GuyFox_Mat == null) {
			if(RuntimeLoad.AsMaterial("Guy/Materials/guyFox_body_mat", out m_GuyFox_Mat, true)) {
				foreach(string shaderName in categoryShaderNames) {
					m_GuyFox_Mat.SetTexture(shaderName, m_Shirt_Blank);
				}
			}
		} else {
			// Instantiate yields a copy, so later SetTexture and SetColor calls change this player
			// only, not the assigned asset.
			m_GuyFox_Mat = (Material)Instantiate(m_GuyFox_Mat);
		}
		
		// Tints reset to white before SetTimeOfDay reapplies the stored colour.
		m_GuyFox_Mat.SetColor("_TimeOfDay", Color.white);
		m_GuyFox_Mat.SetColor("_Color", Color.white);
		
		SetTimeOfDay(m_TimeOfDay);
	}

    Color m_TimeOfDay = Color.white;
    public Color TimeOfDay
    {
        get { return m_TimeOfDay; }
        set { m_TimeOfDay = value; }
    }

    /// <summary>
    /// The accessory material is loaded in Start, so a call from Awake tints only the body; calls
    /// after Start reach both.
    /// </summary>
    public void SetTimeOfDay(Color c)
    {
        m_TimeOfDay = c;
        if (m_GuyFox_Mat != null)
            m_GuyFox_Mat.SetColor("_TimeOfDay", m_TimeOfDay);

        if (m_GuyFox_Acc_Mat != null)
            m_GuyFox_Acc_Mat.SetColor("_TimeOfDay", m_TimeOfDay);
    }
	
	public void Start() {
		// The stats tracker is added only inside a stage.
		if(CGameStage != null && m_PlayerStats == null)	m_PlayerStats = gameObject.AddComponent<StatsTracker>();	

		// Must exist before CollectAccessoryData, whose HashAccessory writes into it.
		m_Accessories = new Dictionary<string, Transform>();
		FoxModel.animation.playAutomatically = false;

		if(m_InitialAnimation >= 0) {
			PlayAnimation((Animations)m_InitialAnimation);
		} 
		
		// Catalogue first: LoadAccessoryData looks accessories up by name and writes into the slot
		// arrays created here.
		CollectAccessoryData();
		LoadAccessoryData();

		NNAIGUI.SetGameObjectLayer(FoxModel, false, Layer.PlayerModel);
		
		// The camera becomes a child at camera_offset, so it follows the player without extra
		// code.
		if (m_RenderSeparate == false && CGameStage != null) {
			CGameStage.main_camera.transform.parent = m_Transform;
			CGameStage.main_camera.transform.localPosition = camera_offset;
		}
		
		if(CGameStage != null) {
			// The dive trail hangs 20 units along the camera's up axis and starts hidden.
			if(RuntimeLoad.AsGameObject(DIVETRAIL_EFFECT_PATH, out divetrail_effect, true)) {
				divetrail_effect.active = false;
				divetrail_effect.transform.parent = CGameStage.main_camera.transform;
				divetrail_effect.transform.localPosition = 20.0f*CGameStage.main_camera.transform.up;
			}
		}
		
		if(CGameStage != null) {
			// The foxfire node moves under the camera but keeps the player's current position and
			// rotation.
			if(CGameCamT != null && m_FoxfireNode.parent != CGameCamT) {
				m_FoxfireNode.parent = CGameCamT;
				m_FoxfireNode.position = m_Transform.position;
				m_FoxfireNode.rotation = m_Transform.rotation;
			}

		}

		//Attach wind leaf emitter program to main guy
		if(CGameStage != null) {
			GameObject tmpLeafEmitter = null;
			
			// The leaf emitter sits 10 units below the player; OnTriggerEnter drives it.
			if(RuntimeLoad.AsGameObject(LEAF_EFFECT_PATH, out tmpLeafEmitter, true)) {
				tmpLeafEmitter.transform.parent = m_Transform;
				tmpLeafEmitter.transform.localPosition = new Vector3(0.0f, -10.0f, 0.0f);
				tmpLeafEmitter.active = true; //turns on particle emitter
				pLeafEmitter = (ParticleEmitter)tmpLeafEmitter.GetComponent(typeof(ParticleEmitter));//sets object to return leafEmitter property of gameobject
				Material tmpParticleMaterial = null;
				// Range(1, 5) picks one of four wind material variants, 1 to 4.
				if(RuntimeLoad.AsMaterial("efx_wind_v" + 
					UnityEngine.Random.Range(1, 5).ToString(), out tmpParticleMaterial, false)) {
					pLeafEmitter.renderer.material = tmpParticleMaterial;
				}
			}
		}

		if(CGameStage != null) {
			// Both ice effects hang from a spine node; without it neither effect exists.
			Transform iceCubeHome = FoxModel.transform.Find("guyFox_master:root2/guyFox_master:spineLow/guyFox_master:spineMid/guyFox_master:fox_cubeNode");
			if(iceCubeHome != null) {				
				// The ice cube starts hidden; applyStatusEffect shows it on freeze.
				if(RuntimeLoad.AsGameObject(ICECUBE_EFFECT_PATH, out iceCube_effect, true, iceCubeHome)) {
					iceCube_effect.active = false;
				}
				if(RuntimeLoad.AsGameObject(ICECUBE_SHATTER_EFFECT_PATH, out iceCubeShatter_effect, true, iceCubeHome)) {
					iceCubeShatter_effect.transform.localPosition = ICECUBE_SHATTER_OFFSET;
					iceCubeShatter_effect.SetActiveRecursively(false);
				}
			}
		}

	}	

	/// <summary>
	/// Destroys the effects this player created in Start and nulls the references so later calls
	/// skip them.
	/// </summary>
	public void CleanUp() {
		if(iceCube_effect != null)
		{
			Destroy(iceCube_effect);
			iceCube_effect = null;
		}
		if(iceCubeShatter_effect != null)
		{
			Destroy(iceCubeShatter_effect);
			iceCubeShatter_effect = null;
		}
	    if(divetrail_effect != null)
		{
			Destroy(divetrail_effect);
			divetrail_effect = null;
		}
		if(pLeafEmitter != null) {
			Destroy(pLeafEmitter.gameObject);
			pLeafEmitter = null;
		}
	}
	
	/// <summary>
	/// Does nothing when foxfire spawning is off globally; spawns are children of the foxfire node.
	/// </summary>
	public void SpawnFoxFire(int n) {
		if(!GameManager.spawnFoxFire)	return;
		FoxfireSpawn GO = new GameObject("Foxfire Spawn").AddComponent<FoxfireSpawn>();
		GO.transform.parent = m_FoxfireNode;
		GO.transform.localPosition = Vector3.zero;
		GO.transform.localRotation = Quaternion.identity;
		GO.spawn(n);
	}
	
	/// <summary>
	/// Runs each physics step from FixedUpdate: reads input into x_move/z_move, then moves the
	/// player or rotates the gravity pivot.
	/// </summary>
	private void handleInput() {
		
		// && binds tighter than ||, so it returns when both axes are ignored or the player has no
		// control.
		if(m_IgnoreInputX && m_IgnoreInputZ || !HasControl) return;
		// In raw-controller mode the two stick readings per axis are summed, with x negated.
		bool m_ShouldUseRaw = GameManager.UseMogaMenus();
		
		if(m_ShouldUseRaw) {
			x_accel = -(AndroidNative.GetXMotion() + AndroidNative.GetX1Motion());
			z_accel = AndroidNative.GetYMotion() + AndroidNative.GetY1Motion();
			
			if(x_accel > ONE_DIMENSIONAL_MOVEMENT_RATE)
				x_accel = ONE_DIMENSIONAL_MOVEMENT_RATE;
			else if(x_accel < -ONE_DIMENSIONAL_MOVEMENT_RATE)
				x_accel = -ONE_DIMENSIONAL_MOVEMENT_RATE;
			
			
			if(z_accel > ONE_DIMENSIONAL_MOVEMENT_RATE) 
				z_accel = ONE_DIMENSIONAL_MOVEMENT_RATE;
			else if (z_accel < -ONE_DIMENSIONAL_MOVEMENT_RATE) 
				z_accel = -ONE_DIMENSIONAL_MOVEMENT_RATE;

		} else {
			// Accelerometer mode: the device's y tilt drives world x and its x tilt drives z,
			// after removing the calibration offset and scaling by sensitivity.
			x_accel = -((Input.acceleration.y - GameManager.instance.accelOffset.y) * GameManager.instance.accel_x_sensitivity);
			z_accel = ((Input.acceleration.x - GameManager.instance.accelOffset.x) * GameManager.instance.accel_z_sensitivity);
		}
		
		// Both paths end clamped to ±1.
		x_accel = Mathf.Clamp(x_accel, -ONE_DIMENSIONAL_MOVEMENT_RATE, ONE_DIMENSIONAL_MOVEMENT_RATE);
		z_accel = Mathf.Clamp(z_accel, -ONE_DIMENSIONAL_MOVEMENT_RATE, ONE_DIMENSIONAL_MOVEMENT_RATE);
		// E.g. accel 0.5 with rate 40 and a ControlSet factor of 1 gives 20 units per second.
		x_move = x_accel * m_MoveRateX * GameManager.instance.ControlSet.x;
		z_move = z_accel * m_MoveRateZ * GameManager.instance.ControlSet.y;

		// With one axis ignored, movement is camera-relative.
		if(m_IgnoreInputX || m_IgnoreInputZ) {
			float rigidVelocity = m_Rigidbody.velocity.sqrMagnitude;
			float modifier = 1.0f;
			// Boost on the free x axis when speed matches 50, 75, 100 or 125 (squared 2500, 5625,
			// 10000, 15625); any other speed above about 12.2 (squared 150) gets 2.0.
			if(Mathf.Approximately(rigidVelocity, 2500.0f)) {
				modifier = 1.2f;
			} else if(Mathf.Approximately(rigidVelocity, 5625.0f)) {
				modifier = 1.4f;
			} else if(Mathf.Approximately(rigidVelocity, 10000.0f)) {
				modifier = 1.6f;
			} else if(Mathf.Approximately(rigidVelocity, 15625.0f)) {
				modifier = 1.8f;
			} else if(rigidVelocity > 150.0f) {
				modifier = 2.0f;
			}
			// The ignored axis is zeroed; the boost then applies to x only.
			x_move *= m_IgnoreInputX ? 0.0f : ONE_DIMENSIONAL_MOVEMENT_RATE;
			z_move *= m_IgnoreInputZ ? 0.0f : ONE_DIMENSIONAL_MOVEMENT_RATE;
			x_move *= modifier;

			// Camera-space right and forward are turned into world space and their x and z parts
			// summed into this step's displacement.
			Vector3 dirX = CGameCamT.TransformDirection(Vector3.right * x_move);
			Vector3 dirZ = CGameCamT.TransformDirection(Vector3.forward * z_move);
			
			x_moved = (dirX.x + dirZ.x)*Time.deltaTime;
			z_moved = (dirX.z + dirZ.z)*Time.deltaTime;
		} else {
			// Free movement: ascending scales input to 75%, e.g. 20 becomes 15 units per second.
			if(ascending) {
				x_move *= 0.75f;
				z_move *= 0.75f;
			}
			x_moved = x_move * Time.deltaTime;
			z_moved = z_move * Time.deltaTime;
		}
		
		// With gravity locked the displacement drives the pivot instead of the player.
		if(m_GravityLocked) {
			if(CGameStage.PivotTracker.CurrentPivot != null) {
				// While a rigid-launching rocket is ridden, the stored launch direction is added
				// with z negated.
				if(m_Players_Rocket != null && m_Players_Rocket.rigid_launching)
				{
					Vector3 dirX = CGameCamT.TransformDirection(Vector3.right * x_move);
					Vector3 dirZ = CGameCamT.TransformDirection(Vector3.forward * z_move);
					Vector3 gravY = m_GravRigidDirection;
					gravY.z *= -1;
					x_moved = (dirX.x + dirZ.x + gravY.x)*Time.deltaTime;
					// Here the second value takes the world y parts of the camera-space vectors.
					z_moved = (dirX.y + dirZ.y + gravY.z)*Time.deltaTime;
				}
				else
				{
					Vector3 dirX = CGameCamT.TransformDirection(Vector3.right * x_move);
					Vector3 dirZ = CGameCamT.TransformDirection(Vector3.forward * z_move);					
					x_moved = (dirX.x + dirZ.x)*Time.deltaTime;
					z_moved = (dirX.y + dirZ.y)*Time.deltaTime;
				}
				// The pivot rotates by z_moved degrees about world x and x_moved degrees about
				// world z.
				CGameStage.PivotTracker.CurrentPivot.Rotate(z_moved, 0.0f, x_moved, Space.World);
				
			}
		} else {
			
			m_Transform.Translate(x_moved, 0, z_moved); //transform.Translate() moves along the object's forwars vector by default, use Space.World to go to profect world coordinates instead
		}
		
	}

	/// <summary>
	/// Runs each frame from Update, using the x_move/z_move handleInput left, to tilt the model or
	/// the ridden rocket.
	/// </summary>
	private void handleTilt() {

		if(m_IgnoreInputX && m_IgnoreInputZ || !HasControl) return;
		// Exponential smoothing toward input: from 0 toward 20 it goes 2, 3.8, 5.42, and so on.
		x_move2 = x_move * 0.1f + x_move2*0.9f;
		z_move2 = z_move * 0.1f + z_move2*0.9f;
		if(m_IgnoreInputX) x_move2 = 0.0f;
		if(m_IgnoreInputZ) z_move2 = 0.0f;
		
		float myAngle = 0.0f;
		float myAngle2 = 0.0f;
		// Falling or bursting: the model resets, then pitches and rolls by the smoothed input in
		// degrees (30*v/30 is v).
		if(IsAnimFalling || IsAnimBursting) {
			FoxModel.transform.localRotation = PC_MESH_DEFAULT_ROTATION;

			FoxModel.transform.localPosition = new Vector3(0.0f,0.0f,0.0f);
			myAngle = 30.0f * z_move2 / 30.0f;
			myAngle2 = 30.0f * x_move2 / 30.0f;
			if(IsAnimBursting && FoxModel.animation.isPlaying) {
				// Maps burst progress 0..1 to -1..1, so tilt starts reversed, passes zero halfway
				// and ends at full, e.g. 0.25 gives -0.5.
				float tMap = (2*AnimTimeN - 1);
				myAngle *= tMap;
				myAngle2 *= tMap;
			}
			// Falling and bursting use the negative right axis for pitch; ascending uses the
			// opposite signs on both axes.
			FoxModel.transform.Rotate(-FoxModel.transform.right, myAngle, Space.World);
			FoxModel.transform.Rotate(FoxModel.transform.forward, myAngle2, Space.World);
		} else if(IsAnimAscendingWithoutRocket) {
			FoxModel.transform.localRotation = PC_MESH_DEFAULT_ROTATION;

			FoxModel.transform.localPosition = new Vector3(0.0f,0.0f,0.0f);
			myAngle = 30.0f * z_move2 / 30.0f;
			myAngle2 = 30.0f * x_move2 / 30.0f;
			FoxModel.transform.Rotate(FoxModel.transform.right, myAngle, Space.World);
			FoxModel.transform.Rotate(-FoxModel.transform.forward, myAngle2, Space.World);
		} else if(IsAnimAscendingWithRocket && m_FoxRider != null) {
			// The vertical angle of rotation is independent of the horizontal force
			myAngle2 = 30.0f * x_move2 / 30.0f;
			myAngle = 30.0f * z_move2 / 30.0f;
			
			FoxModel.transform.localRotation = PC_MESH_DEFAULT_ROTATION;
			FoxModel.transform.localPosition = new Vector3(0.0f,0.0f,0.0f);



			// Rocket rides tilt the rocket instead of the model, on top of its launch rotation.
			if(m_Players_Rocket != null) {
				// With only Z ignored the rocket turns about the player's up axis; otherwise it
				// rolls by x and pitches by z.
				if(!m_IgnoreInputX && m_IgnoreInputZ) {
					m_Players_Rocket.transform.localRotation =
						Quaternion.Euler(m_Transform.up * myAngle2)
						* m_InitialRocketLocalRotation;
				} else {
					m_Players_Rocket.transform.localRotation =
						Quaternion.Euler(-Vector3.forward * myAngle2)
						* Quaternion.Euler(Vector3.right * myAngle)
						* m_InitialRocketLocalRotation;
				}
			}
		}
	}

	/// <summary>
	/// Advances the camera transition armed by Launch or FoxRideOn: phase 0 and phase 1 each run
	/// while progress climbs to 1, then phase 2 records the new facing and stops.
	/// </summary>
	private void handleCameraEasing() {

		if(m_CamEaser.changeFacing) {
			// Progress rises rate per second, e.g. rate 4 finishes a phase in 0.25 seconds.
			m_CamEaser.step += (Time.deltaTime*m_CamEaser.rate);
			m_CamSmoothStep = MathS.SmoothStep(0.0f, 1.0f, m_CamEaser.step);
			if(m_CamEaser.state == 0) {
				if(m_CamEaser.facing == CamFace.HORIZONTAL) {
					// Horizontal to horizontal: slerp the camera's local position between the
					// endpoints while looking at the player.
					if(m_CamEaser.tmpLastFacing == CamFace.HORIZONTAL) {
						if(m_CamEaser.step < 1.0f) {
							CGameCamT.localPosition = Vector3.Slerp(m_CamEaser.lookAtStartPos, m_CamEaser.lookAtEndPos, m_CamSmoothStep);
						} else { CGameCamT.localPosition = m_CamEaser.lookAtEndPos; m_CamEaser.step += 2.0f; }
						CGameCamT.LookAt(m_Transform);
					} else {
						// Angles under 0.001 degrees (squared below 1e-6) jump straight to the end
						// of the phase.
						if(m_CamEaser.aroundAngle*m_CamEaser.aroundAngle < 0.000001f) {
							m_CamEaser.step = m_CamEaser.lastStep = 1.0f;
						}
						if(m_CamEaser.step < 1.0f) {
							// Each frame rotates by the angle times the growth in smoothstep since
							// last frame, so the total follows the smoothed curve, e.g. 90 degrees
							// with smoothstep going 0.3 to 0.5 turns 18 degrees.
							CGameCamT.RotateAround(m_Transform.position, m_CamEaser.aroundAxis, m_CamEaser.aroundAngle*(m_CamSmoothStep - m_CamEaser.lastStep));
							m_CamEaser.lastStep = m_CamSmoothStep;
						} else {
							CGameCamT.RotateAround(m_Transform.position, m_CamEaser.aroundAxis, 1.0f-m_CamEaser.lastStep);
							// The next phase runs at half rate and slerps from the current
							// position to DEFAULT_CAM_OFFSET_Y units behind the launch direction.
							++m_CamEaser.state;
							m_CamEaser.step = m_CamEaser.lastStep = 0.0f;
							m_CamEaser.rate *= 0.5f;
							m_CamEaser.lookAtStartPos = CGameCamT.localPosition;
							m_CamEaser.lookAtEndPos = m_Transform.InverseTransformDirection(m_CamEaser.direction*-Vector3.forward*DEFAULT_CAM_OFFSET_Y);
						}
					}
				} else {
					// To vertical: phase 0 swings about the camera's right axis; phase 1 then
					// turns at double rate about the player's up until the camera's right matches
					// the player's right.
					if(m_CamEaser.step < 1.0f) {
						CGameCamT.RotateAround(m_Transform.position, m_CamEaser.aroundAxis, m_CamEaser.aroundAngle*(m_CamSmoothStep - m_CamEaser.lastStep));
						m_CamEaser.lastStep = m_CamSmoothStep;
					} else {
						CGameCamT.RotateAround(m_Transform.position, m_CamEaser.aroundAxis, 1.0f-m_CamEaser.lastStep);
						++m_CamEaser.state;
						m_CamEaser.step = m_CamEaser.lastStep = 0.0f;
						m_CamEaser.rate *= 2.0f;
						m_CamEaser.aroundAngle = Util.SignedAngle(CGameCamT.right, m_Transform.right, Util.Axis.XZ);
						m_CamEaser.aroundAxis = m_Transform.up;
					}
				}
			} else if(m_CamEaser.state == 1) {
				// Phase 1: the slerp half of the vertical-to-horizontal change, or the second
				// rotation of the return to vertical.
				if(m_CamEaser.facing == CamFace.HORIZONTAL && m_CamEaser.tmpLastFacing != CamFace.HORIZONTAL) {
					if(m_CamEaser.step < 1.0f) {
						CGameCamT.localPosition = Vector3.Slerp(m_CamEaser.lookAtStartPos, m_CamEaser.lookAtEndPos, m_CamSmoothStep);
					} else { CGameCamT.localPosition = m_CamEaser.lookAtEndPos; ++m_CamEaser.state; }
					CGameCamT.LookAt(m_Transform);
				} else {
					if(m_CamEaser.aroundAngle*m_CamEaser.aroundAngle < 0.000001f) {
						m_CamEaser.step = m_CamEaser.lastStep = 1.0f;
					}
					if(m_CamEaser.step < 1.0f) {
						CGameCamT.RotateAround(m_Transform.position, m_CamEaser.aroundAxis, m_CamEaser.aroundAngle*(m_CamSmoothStep - m_CamEaser.lastStep));
						m_CamEaser.lastStep = m_CamSmoothStep;
					} else {
						CGameCamT.RotateAround(m_Transform.position, m_CamEaser.aroundAxis, 1.0f - m_CamEaser.lastStep);
						++m_CamEaser.state;
					}
				}
			} else {
				// Phase 2: the transition is complete; the target facing becomes the last facing
				// and state resets.
				m_CamEaser.changeFacing = false;
				m_CamEaser.lastFacing = m_CamEaser.facing;
				m_CamEaser.step = m_CamEaser.lastStep = 0;
				m_CamEaser.state = 0;
			}
		}

	}
	
	public Vector3 m_SprayVelocity;
	
	/// <summary>
	/// Set on contact; OnCollisionExit starts terrain recovery when it is true.
	/// </summary>
	private bool m_RecoverFromCollision = false;
	
	/// <summary>
	/// Contact handling in order: cancel recovery, mortar hit, rocket detonation, target tracking,
	/// then death or recovery depending on lift-off and layer.
	/// </summary>
	void OnCollisionEnter( Collision collision ) {
		if(m_Paused) return;
		int collisionLayer = collision.gameObject.layer;
		
		// Any contact cancels running recovery before deciding whether a new one is needed.
		AbortRecovery();
		m_RecoverFromCollision = false;

		// Nothing reacts once the stage is complete.
		if(!CGameStage.stage_complete) {
			MortarRocket tmpRocket = (MortarRocket)collision.gameObject.GetComponent(typeof(MortarRocket));
			if(tmpRocket != null) {
				HitByMortar(tmpRocket);
			} 
			
			// Hazard or default-layer contact blows up the ridden rocket.
			if(collisionLayer == Layer.Hazard || collisionLayer == Layer.Default) {
				if(m_Players_Rocket != null) {
					m_Players_Rocket.detonate();
				}
			}
			// Touching a target sets the flag that forgives the next hazard hit.
			if(collisionLayer == Layer.Target || collisionLayer == Layer.FinaleTarget) {
				m_CollidedWithTarget = true;
			}
			if(!lifting_off) {
				if(alive_) {
					if(collisionLayer == Layer.Hazard) {
						// A hazard hit without target contact kills with a splash; with target
						// contact it only clears the flag.
						if(!m_CollidedWithTarget) {
							GameObject tmpDeathSplash = null;
							
							if(RuntimeLoad.AsGameObject("TerrainDeath", out tmpDeathSplash, true)) {
								//Force death splash on PC
								tmpDeathSplash.transform.position = m_Transform.position;
								tmpDeathSplash.AddComponent<DeathSplash>();
							}
							// Don't animate the camera if collided with a tunnel collider
							GameStage.m_ShouldNotAnimateCamera = collision.collider.tag == "TunnelCollider";
							die(Layer.Hazard);
							// die may have started a second chance, which sets
							// m_PerformingSecondChance, so the recovery flag is set only for a
							// plain death.
							if(!m_PerformingSecondChance) m_RecoverFromCollision = true;

							if(GameManager.instance.InGame) {
								SoundManager.instance.createNewSFX("snd_splat", true);
							}
						} else {
							m_CollidedWithTarget = false;
						}
					} else if(collisionLayer == Layer.Default) {
						// Plain terrain contact while alive and not lifting off schedules
						// recovery.
						m_RecoverFromCollision = true;
					}
				}
			} else {
				// While lifting off, hazards only schedule recovery.
				if(collisionLayer == Layer.Hazard) {
					m_RecoverFromCollision = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Leaving terrain or a hazard starts terrain recovery if entry flagged it; contact with the
	/// boss object is ignored.
	/// </summary>
	void OnCollisionExit(Collision collisionInfo) {	
		if(!CGameStage.stage_complete) { 
			if(alive_) {
				if(CGameStage.BossFight != null && CGameStage.BossFight.TheBoss == collisionInfo.gameObject) return;
				int collisionLayer = collisionInfo.gameObject.layer;
				if(collisionLayer == Layer.Default || collisionLayer == Layer.Hazard) {
					if(m_RecoverFromCollision) StartRecovery(MAX_RECOVERY_TIME_FROM_TERRAIN);
				}
			}
		}
	}
	
    void OnTriggerEnter(Collider entering_object) {
		if(entering_object.gameObject.layer == Layer.Leaf) {
			// Leaves emit at a quarter of the player's velocity with half of it as random spread,
			// under half gravity.
			pLeafEmitter.localVelocity = Vector3.Scale(m_Rigidbody.velocity,new Vector3(0.25f,0.25f,0.25f));
			pLeafEmitter.rndVelocity = Vector3.Scale(m_Rigidbody.velocity,new Vector3(0.5f,0.5f,0.5f));
			pLeafEmitter.GetComponent<ParticleAnimator>().force = Vector3.Scale(Physics.gravity,new Vector3(0.5f,0.5f,0.5f));
			pLeafEmitter.Emit();
		}
		// A pulse wave shocks for its fixed duration.
		if(entering_object.gameObject.layer == Layer.Pulsewave) {
			applyStatusEffect(Status.SHOCKED, Pulsewave.ShockDuration);
		}
	}
	
	// --- Just after the Powerup Portal go-come thing... Does a static recovery update on next frame...	
	public void DoRecoveryFromPortal(Vector3 output) {
		// The recovery is deferred through a coroutine rather than started at once.
		StartCoroutine(DoRecoveryAfterFrames(1, output, MAX_RECOVERY_TIME_FROM_FORCE));
	}
	/// <summary>
	/// The post-decrement loop yields waitFrames+1 times, e.g. 1 yields twice; then the horizontal
	/// part of output becomes the force to recover and the wait is the time to apex.
	/// </summary>
	IEnumerator DoRecoveryAfterFrames(int waitFrames, Vector3 output, float waitTime) {
		while(waitFrames-- >= 0) yield return null;
		m_StaticRecovery.totalForceApplied = new Vector3(output.x, 0.0f, output.z);
		m_StaticRecovery.direction = m_StaticRecovery.totalForceApplied.normalized;
		StartRecovery(-output.y/Physics.gravity.y, waitTime);
	}
	
	/// <summary>
	/// One static recovery runs at a time; additive ones queue per booster exit.
	/// </summary>
	private Recovery m_StaticRecovery = new Recovery();
	private List<Recovery> m_AdditiveRecovery = new List<Recovery>();
	public bool m_PerformStaticRecovery = false;
	
	// We track the booster component so that if our instantaneous force changes, we can compensate for it...
	private List<Booster> m_Boosters = new List<Booster>();
	/// <summary>
	/// Duplicates and null are ignored, so the wind count rises once per distinct booster.
	/// </summary>
	public void EnteredBooster(Booster b) {
		if(b != null && !m_Boosters.Contains(b)) {
			m_Boosters.Add(b);
			++m_InWindCount;
		}
	}
	/// <summary>
	/// On exit an additive recovery is queued against the booster's horizontal push, e.g. forward
	/// (0,0,1) with force 20 gives (0,0,20).
	/// </summary>
	public void ExitedBooster(Booster b) {
		if(b != null && m_Boosters.Contains(b)) {
			m_Boosters.Remove(b);
			m_InWindCount = Mathf.Max(m_InWindCount - 1, 0);
			Recovery newRecovery = new Recovery();
			newRecovery.direction = b.transform.forward;
			newRecovery.totalForceApplied = Vector3.Scale(b.transform.forward * b.appliedForce, new Vector3(1,0,1));
			m_AdditiveRecovery.Add(newRecovery);
		}
	}

	/// <summary>
	/// Snaps camera and model to the player's position plus camera_offset.
	/// </summary>
	private void updateObjectPositions() {
		Camera.main.transform.position = m_Transform.position + camera_offset;
		FoxModel.transform.position = m_Transform.position;
	}
	
	/// <summary>
	/// Uses the pending time to apex as the wait, clamped to zero or more, and consumes it.
	/// </summary>
	private void StartRecovery(float timeLeft) {
		float extraTime = m_TimeUntilFalling;
		m_TimeUntilFalling = 0.0f;
		StartRecovery(Mathf.Max(extraTime, 0.0f), timeLeft);
	}
	
	/// <summary>
	/// Only in an active game: any running recovery is reset, then the new wait and duration start.
	/// </summary>
	private void StartRecovery(float waitTime, float timeLeft) {
		if(CGameStage != null && CGameStage.GameActive()) {
			AbortRecovery();
			m_StaticRecovery.wait = waitTime;
			m_StaticRecovery.ttRecover = timeLeft;
			m_PerformStaticRecovery = true;
		}
	}
	
	/// <summary>
	/// Resets only a recovery that is running, and only in an active game.
	/// </summary>
	private void AbortRecovery() {
		if(CGameStage != null && CGameStage.GameActive()) {
			if(m_PerformStaticRecovery) {
				ResetRecovery();
			}
		}
	}
	
	private void ResetRecovery() {
		m_StaticRecovery.Clear();
		m_PerformStaticRecovery = false;
	}
	
	private Vector3 cV = Vector3.zero; private Vector3 oldVelocity = Vector3.zero;
	
	/// <summary>
	/// Pushes against the horizontal force left by a launch, once the wait ends.
	/// </summary>
	private void DoStaticRecover() {
		cV = m_Rigidbody.velocity;
		// Horizontal speed counts as moving when either component exceeds 0.001 (squared 1e-6);
		// otherwise the recovery aborts.
		if(cV.x*cV.x > 0.000001f || cV.z*cV.z > 0.000001f) {
			// The wait counts down only while the player is still drifting.
			if(!m_StaticRecovery.doneWaiting && m_StaticRecovery.wait > 0.0f) {
				m_StaticRecovery.wait -= Time.deltaTime;
			} else {
				// When waiting ends, the current velocity is kept as the base so later frames
				// don't resample it.
				if(!m_StaticRecovery.doneWaiting) {
					// Prevent re-randomization each frame and use these as base velocity
					m_StaticRecovery.doneWaiting = true;
					m_StaticRecovery.wait = 0.0f;
					m_StaticRecovery.cV = cV;
					m_StaticRecovery.elapsed = 0.0f;
				}
				if(cV.x*cV.x > 0.000001f || cV.z*cV.z > 0.000001f) {
					// No pushes while paused, kinematic or asleep.
					if(!m_Paused && !m_Rigidbody.isKinematic && !m_Rigidbody.IsSleeping()) {
						// A push of 30 units per second against the launch direction, e.g. 0.5 per
						// step at 60 steps per second.
						Vector3 impulseForce = -m_StaticRecovery.direction * (30.0f * Time.deltaTime);
						// Pushes continue while the accumulated total stays shorter than the
						// applied force.
						if((m_StaticRecovery.totalRecovered + impulseForce).sqrMagnitude < m_StaticRecovery.totalForceApplied.sqrMagnitude) {
							m_StaticRecovery.totalRecovered += impulseForce;
							// Boosters are told the opposite of the push so their own velocity
							// snapshots track it.
							m_Boosters.ForEach(b => b.AdjustSnapshotVelocity(gameObject, -impulseForce));
							m_Rigidbody.AddForce(impulseForce, ForceMode.Impulse);
						} else {
							// At the end, with no boosters, queued recoveries or rocket,
							// horizontal velocity is cancelled by an opposite impulse; otherwise
							// the applied force is added to the recovered total, e.g. (10,0,0) and
							// (-8,0,0) give (2,0,0).
							if(m_AdditiveRecovery.Count == 0 && m_Boosters.Count == 0 && m_Players_Rocket == null) {
								m_Rigidbody.AddForce(new Vector3(-cV.x, 0.0f, -cV.z), ForceMode.Impulse);
							} else {
								impulseForce = m_StaticRecovery.totalForceApplied - -m_StaticRecovery.totalRecovered;
								m_Rigidbody.AddForce(impulseForce, ForceMode.Impulse);
							}
							ResetRecovery();
						}
					}
				} else {
					ResetRecovery();
				}
			}
		} else {
			AbortRecovery();
		}
	}
	
	// Not using m_AdditiveRecovery.RemoveAt(..) in the following code because I can't push a val back in a range-based for loop...
	private void DoAdditiveRecover() {
		// Processes every queued booster recovery each frame; finished ones are collected and
		// removed after the loop.
		cV = m_Rigidbody.velocity;
		List<Recovery> finishedRecovery = new List<Recovery>();
		m_AdditiveRecovery.ForEach(recov => {
			// float.Epsilon is the smallest positive float, so any horizontal motion counts as
			// moving.
			if(cV.x*cV.x > float.Epsilon || cV.z*cV.z > float.Epsilon) {
				if(!recov.doneWaiting) {
					recov.doneWaiting = true;
					recov.wait = recov.elapsed = 0.0f;
					recov.cV = cV;
				}
				if(!m_Paused && !m_Rigidbody.isKinematic && !m_Rigidbody.IsSleeping()) {
					// Each step pushes 30 units per second against the booster direction until the
					// pushed total reaches the booster's force.
					if(recov.totalRecovered.sqrMagnitude < recov.totalForceApplied.sqrMagnitude) {
						Vector3 impulseForce = -recov.direction * (30.0f * Time.deltaTime);
						recov.totalRecovered += impulseForce;
						m_Rigidbody.AddForce(impulseForce, ForceMode.Impulse);
					} else {
						// Only the last queued recovery, with no static recovery or rocket,
						// cancels leftover horizontal velocity.
						if(!m_PerformStaticRecovery && m_AdditiveRecovery.Count <= 1 && m_Players_Rocket == null) {
							m_Rigidbody.AddForce(new Vector3(-cV.x, 0.0f, -cV.z), ForceMode.Impulse);
						}
						finishedRecovery.Add(recov);
					}
				}
			} else {
				// Once horizontal motion stops the recovery is dropped and horizontal velocity
				// zeroed.
				finishedRecovery.Add(recov);
				m_Rigidbody.velocity = new Vector3(0.0f, m_Rigidbody.velocity.y, 0.0f);
			}
		});
		
		if(finishedRecovery.Count > 0) {
			finishedRecovery.ForEach(fR => m_AdditiveRecovery.Remove(fR));
		}
	}
	
	/// <summary>
	/// Runs after the frame's other updates; the static pass comes first, then the queued ones.
	/// </summary>
	void LateUpdate() {
		if(CGameStage == null) return;
		// Static recover supercedes all...
		if(m_PerformStaticRecovery) DoStaticRecover();
		if(m_AdditiveRecovery.Count > 0) DoAdditiveRecover();
	}

	/// <summary>
	/// Skipped while paused, kinematic, rendered separately, dead or outside an active game.
	/// </summary>
	void FixedUpdate() {
		if(m_Paused) return;
		if(m_Rigidbody.isKinematic || m_RenderSeparate || !alive_ || (CGameStage != null && !CGameStage.GameActive())) return;
		// Drag force is -velocity*coefficient per axis, e.g. velocity (10,-20,0) with (1,0.5,1)
		// gives (-10,10,0).
		if(m_DragCoeff != Vector3.zero) {
			m_Rigidbody.AddForce(m_Rigidbody.velocity.x * m_DragCoeff.x * -1,
				m_Rigidbody.velocity.y * m_DragCoeff.y * -1,
				m_Rigidbody.velocity.z * m_DragCoeff.z *-1);
		}
		// Input is applied before apex detection, so the movement uses this step's velocity state.
		handleInput();
		// With gravity off every step counts as rising.
		if(m_Rigidbody.useGravity && m_Rigidbody.velocity.y <= 0.0f) { //downward movement detected - go to fall/burst animation based on last animation
			if(ascending)  //determine which fall animation to trigger 
			{
				// Frozen players get 0.5 vertical drag, replacing the value set at freeze time.
				if(CheckDebuffActive(Status.FROZEN)) m_DragCoeff.y = 0.5f; 
				m_CollidedWithTarget = false;
				// The first apex after StoreLastAscent is kept as the middle key of the
				// second-chance replay.
				if(m_SecondChanceData.TrackNextApex) {
					m_SecondChanceData.TrackNextApex = false;
					m_SecondChanceData.LastApexLocal = m_Transform.localPosition;
				}
				ascending = false; //falling now - sets ascending flag off
				gameObject.layer = Layer.PlayerDescending;
				if(GameManager.instance.InGame) {
					SoundManager.instance.createNewSFX("vox01", true);
				}
				lifting_off = false;

				// Bursts play only with control, so tornado and mortar animations are not
				// overridden.
				if(HasControl) PlayAnimation(PickBurst(), true);
			} else {
				// While falling, DESCEND replaces other clips once nothing plays, or immediately
				// when neither diving nor bursting.
				if(m_CurrentAnimation != Animations.DESCEND) {
					if(!FoxModel.animation.isPlaying || (!diving && !IsAnimBursting)) {
						if(HasControl) PlayAnimation(Animations.DESCEND, true);
					}
				}
			}
		} else {
			// On press-only diving, rising clears the velocity a dive saved.
			if(PlayerData.instance.DiveOnPressOnly) oldVelocity = Vector3.zero;
			if(CheckDebuffActive(Status.FROZEN)) m_DragCoeff.y = 0.5f;
            // The ascend clip follows the ride: horizontal ride for rigid-launching rockets,
            // rocket ascent otherwise, plain ascent with no rocket.
            if (IsMostlyNormal && HasControl) {
                if (players_rocket != null) {
                    if (players_rocket.rigid_launching) {
                        if(m_CurrentAnimation != Animations.HORIZONTAL_RIDE)
                            PlayAnimation(Animations.HORIZONTAL_RIDE, false);
                    } else if(m_CurrentAnimation != Animations.ASCEND_WITH_ROCKET) {
                        PlayAnimation(Animations.ASCEND_WITH_ROCKET, false);
					}
                } else if(m_CurrentAnimation != Animations.ASCEND)
				{
                    PlayAnimation(Animations.ASCEND, true);
                }
            }
			ascending = true;
			gameObject.layer = Layer.PlayerAscending;
			diving = false;
			
			// Rising ends any dive: its end height is recorded and per-launch stats cleared,
			// except during a second chance.
			if(!m_PerformingSecondChance) {
				if(m_PlayerStats.StartedDiving) {
					m_PlayerStats.DiveEndY = FoxModel.transform.position.y;
					m_PlayerStats.RecordStats(Stats.Stat.DIVE);
				}
				m_PlayerStats.ClearSingleLaunchStats();
			}

		}

		// Falling below the stage floor kills; it also reports the floor hit unless a second
		// chance is available or running.
		if(CGameStage.GameActive()) { //check to see if guyObj fell off screen
			if(!lifting_off && !CGameStage.stage_complete && alive_) {
				if(m_Transform.position.y < CGameStage.floor_pos) {
					if(!CGameStage.second_chance && !CGameStage.InSecondChance) {
						CGameStage.PlayerHitWorldFloor(this.transform.position);
					}
					die();
				}//end if
			}//end if
		}//end if
	}

	/// <summary>
	/// Marks lift-off; FixedUpdate clears it at the apex.
	/// </summary>
	public void handleTargetHit()  { lifting_off = true; }
		
	/// <summary>
	/// Starts a fast fall; refused while spinning, while already diving, or while kinematic unless
	/// a rigid-launching rocket is ridden.
	/// </summary>
	public void dive() {
		if(CheckDebuffActive(Status.SPINNING))	return;
		
		bool rocketForcing = (m_Players_Rocket != null && m_Players_Rocket.rigid_launching);
		if(!diving && (rocketForcing || !m_Rigidbody.isKinematic)) {
			IgnoreInput(false, false);
			// Dismounts, restoring gravity and input, and eases a horizontal camera back to
			// vertical.
			FoxRideOn(null, false, true);
			IgnoreInput(false, false);
			m_Rigidbody.useGravity = true;
			gameObject.layer = Layer.PlayerDescending;
			// Press-only diving stores the pre-dive velocity with upward speed cut to zero, for
			// undive to restore.
			if(PlayerData.instance.DiveOnPressOnly) {
				oldVelocity = m_Rigidbody.velocity;
				oldVelocity.y = Mathf.Min(oldVelocity.y, 0.0f);
			}
			// Slow down ascent before dive if ascending...
			float curVelocity = m_Rigidbody.velocity.y;
			// Faster than -80 downward is scaled, e.g. -100 becomes -100*(-200/-80) = -250;
			// anything slower, rising included, becomes -200, and horizontal speed is dropped.
			if(curVelocity > dive_threshold) {
				m_Rigidbody.velocity = new Vector3(0.0f, dive_velocity, 0.0f);
			} else {
				m_Rigidbody.velocity = new Vector3(0.0f, curVelocity * dive_velocity/dive_threshold, 0.0f);
			}
			
			lifting_off = false;
			PlayAnimation(Animations.FAST_FALL, true);
			diving = true;
			
			// Dive stats start from the model's height, except during a second chance.
			if(!m_PerformingSecondChance) {
				m_PlayerStats.StartedDiving = true;
				m_PlayerStats.CurrentDiveTime = 0.0f;
				m_PlayerStats.DiveStartY = FoxModel.transform.position.y;
			}
		}
	}
	
	/// <summary>
	/// Ends a dive only while in normal or relaunching status.
	/// </summary>
	public void undive() {
		if(diving && IsMostlyNormal) {
			PlayAnimation(Animations.DESCEND, true);
			diving = false;
			if(PlayerData.instance.DiveOnPressOnly) {
				if(!m_Rigidbody.isKinematic && !m_Rigidbody.IsSleeping()) m_Rigidbody.velocity = oldVelocity;
				oldVelocity = Vector3.zero;
			}
		}
	}
	
	/// <summary>
	/// Plays the braking clip once and lets FinishFastFallBraking return to DESCEND after it.
	/// </summary>
	public void undiveDepress() {
		if(m_CurrentAnimation != Animations.FAST_FALL_END) {
			PlayAnimation(Animations.FAST_FALL_END, true);
			StartCoroutine(FinishFastFallBraking());
		}
		if(PlayerData.instance.DiveOnPressOnly) {
			if(!m_Rigidbody.isKinematic && !m_Rigidbody.IsSleeping()) m_Rigidbody.velocity = oldVelocity;
			oldVelocity = Vector3.zero;
		}
	}
	
	const float DEFAULT_END_FF_TIME = 0.45f;
	/// <summary>
	/// After 0.45 seconds DESCEND replaces the braking clip only if still falling and nothing else
	/// took over; the dive flag is cleared either way.
	/// </summary>
	IEnumerator FinishFastFallBraking() {
		yield return new WaitForSeconds(DEFAULT_END_FF_TIME);
		if(m_Rigidbody.velocity.y <= 0.0f) {
			if(m_CurrentAnimation == Animations.FAST_FALL_END) 
				PlayAnimation(Animations.DESCEND, true);
		}
		if(diving) { diving = false; }
	}
	
	/// <summary>
	/// Ordinals map to status bits by 1 &lt;&lt; ordinal, e.g. SHOCKED (1) is bit 2.
	/// </summary>
	public enum Status {
		NORMAL,
		SHOCKED,
		FROZEN,
		SPINNING,
		RELAUNCHING,
		HITBYMORTAR,
		CLOUDDEATH
	}

	public bool HasControl { get { return (m_StatusFlags & SF_UNCONTROLLABLE) == 0; } }
	/// <summary>
	/// True only for no flags or relaunching alone, e.g. 16 is true but 18 (relaunching and
	/// shocked) is false.
	/// </summary>
	public bool IsMostlyNormal { get { return m_StatusFlags == SF_NORMAL || m_StatusFlags == SF_RELAUNCHING; } }
	
	private int m_StatusFlags = 0;
	/// <summary>
	/// Writes the raw bits with no side effects or timers.
	/// </summary>
	public int pcStatusFlags { get { return m_StatusFlags; } set { m_StatusFlags = value; } }
	/// <summary>
	/// Binary form plus tags, e.g. 6 gives "0x110,[SHCK][FRZN]" and 0 gives "0x0,[NRML]".
	/// </summary>
	public string StatusFlags {
		get {
			string result = "0x" + System.Convert.ToString(m_StatusFlags, 2);
			result += "," + ((m_StatusFlags == 0) ? "[NRML]" : string.Empty);
			result += ((m_StatusFlags & SF_SHOCKED) > 0) ? "[SHCK]" : string.Empty;
			result += ((m_StatusFlags & SF_FROZEN) > 0) ? "[FRZN]" : string.Empty;
			result += ((m_StatusFlags & SF_SPINNING) > 0) ? "[SPIN]" : string.Empty;
			result += ((m_StatusFlags & SF_RELAUNCHING) > 0) ? "[RLCH]" : string.Empty;
			result += ((m_StatusFlags & SF_HITBYMORTAR) > 0) ? "[MRTR]" : string.Empty;
			result += ((m_StatusFlags & SF_CLOUDDEATH) > 0) ? "[CDTH]" : string.Empty;
			return result;
		}
	}
	
	public bool CheckDebuffActive(Status debuffType) {
		switch(debuffType) {
			case Status.SHOCKED: return (m_StatusFlags & SF_SHOCKED) > 0;
			case Status.FROZEN: return (m_StatusFlags & SF_FROZEN) > 0;
			case Status.SPINNING: return (m_StatusFlags & SF_SPINNING) > 0;
			case Status.RELAUNCHING: return (m_StatusFlags & SF_RELAUNCHING) > 0;
			case Status.HITBYMORTAR: return (m_StatusFlags & SF_HITBYMORTAR) > 0;
			case Status.CLOUDDEATH: return (m_StatusFlags & SF_CLOUDDEATH) > 0;
			default: return false;
		}
	}
	
	public float spin_angle {
		get { return spin_angle_; }
		set { spin_angle_ = value; }
	}
	
	/// <summary>
	/// Counts down a status while not paused; negative duration lasts until the bit is cleared
	/// elsewhere. Afterwards it clears the bit and runs that status's cleanup.
	/// </summary>
	IEnumerator RunDebuffTimer(Status debuffType, float debuffDuration) {
		float timer = 0.0f;
		// Whatever status this timer runs, an active freeze pauses the current clip.
		if(CheckDebuffActive(Status.FROZEN)) {
			PauseCurrentAnimation();
		}
        while (timer < debuffDuration || debuffDuration < 0) {
            if (!m_Paused) {
                timer += Time.deltaTime;
				// Clearing the bit elsewhere, as a mortar does to FROZEN, ends the timer early.
				if(!CheckDebuffActive(debuffType)) break;
                // frozen_status is set only when the ice cube exists, so without it a freeze ends
                // on its first unpaused frame.
                if (debuffType == Status.FROZEN
                    && (!frozen_status || m_Shattered)) {
                    break;
                } else if (debuffType == Status.SHOCKED) {
					Debug.Log(string.Format("ElectrocutedModel={0}", ElectrocutedModel));
					if(ElectrocutedModel != null) {
						// Swaps the two shock overlays each frame.
						if(m_shock2.gameObject.active) {
							m_shock1.gameObject.active = true;
							m_shock2.gameObject.active = false;
						} else {
							m_shock1.gameObject.active = false;
							m_shock2.gameObject.active = true;
						}	
					}
				}
			}
			yield return null;
		}
		
		// Clears the status bit by ordinal, e.g. SHOCKED clears 2.
		m_StatusFlags &= ~(1 << (int)debuffType);
		
		// The clip resumes only once no freeze remains.
		if(!CheckDebuffActive(Status.FROZEN)) {
			ResumeCurrentAnimation();
		}

		// Do debuff cleanup here
		switch(debuffType) {
			// Thaw: hide the ice, drop vertical drag, and play the shatter once; Update resets it
			// when its animation ends.
			case Status.FROZEN:
				frozen_status = false;
				if(iceCube_effect != null)
					iceCube_effect.active = false;
				m_DragCoeff.y = 0.0f;
				if(GameManager.instance.InGame) {
					SoundManager.instance.createNewSFX("snd_thaw", true);
				}
				if(!m_Shattered)
				{
					m_Shattered = true;
					if(iceCubeShatter_effect != null)
					{
						iceCubeShatter_effect.SetActiveRecursively(true);
						iceCubeShatter_effect.animation.Play();
					}
				}
				break;
			// Shock cleanup stops the sound, hides both overlays and restores the model's scale.
			case Status.SHOCKED:
				if(electrified_sound != null)
					electrified_sound.stopSFX(true);
				electrified_sound = null;
				
				m_shock1.gameObject.active = m_shock2.gameObject.active = false;
				
				FoxModel.transform.localScale = Vector3.one;
				break;
			// After a mortar hit the matching ascent or descent clip returns only when no other
			// status is active.
			case Status.HITBYMORTAR:
				if(m_StatusFlags == 0)
				{
					if(isAscending)
					{
						PlayAnimation(Animations.ASCEND, true);
					} else {
						PlayAnimation(Animations.DESCEND, true);
					}
				}
				break;
			default: break;
		}
	}
	
	/// <summary>
	/// Per-frame work: camera easing and tilt, menu button handling, foxfire collection, rocket
	/// placement, shatter reset and tornado spin.
	/// </summary>
	void Update() {
		if(m_RenderSeparate || m_Paused) return;
		handleCameraEasing();
		handleTilt();
		// While this is the stage's player, a B press on the win or fail menu closes an open
		// confirmation or purchase popup, or else goes to the menu.
		if(CGameStage != null && CGameStage.pc == this) {
		if( CGameStage.winMenu )
		{
			if( CGameStage.winMenu.m_FullVersionConfirmation )
			{
				if( AndroidNative.IsBButtonTimedPressed( true, CAMERA_EASE_TRANSITION ) )
				{
					CGameStage.winMenu.m_FullVersionConfirmation.FinishPopup();
					CGameStage.winMenu.FullVersionPopupDidFinish( false );
				}
			}
			else 
			{
				if( AndroidNative.IsBButtonTimedPressed( true, CAMERA_EASE_TRANSITION ) )	
				{
					CGameStage.winMenu.PressingBFromPlayerCharacter( );	
				}
			}
		}
		else if( CGameStage.failMenu)
		{
			if( CGameStage.failMenu.m_FullVersionConfirmation )
			{
				if( AndroidNative.IsBButtonTimedPressed( true, CAMERA_EASE_TRANSITION ) )	
				{
					CGameStage.failMenu.m_FullVersionConfirmation.FinishPopup();
					CGameStage.failMenu.FullVersionPopupDidFinish( false );
				}
			}
			else if( CGameStage.failMenu.purchasePopup )
			{
				if( AndroidNative.IsBButtonTimedPressed( true, CAMERA_EASE_TRANSITION ) )	
				{
					CGameStage.failMenu.purchasePopup.FinishPopup();
					CGameStage.failMenu.PurchaseDialogDidFinish( false );
				}
			}
			else 
			{
				if( AndroidNative.IsBButtonTimedPressed( true, CAMERA_EASE_TRANSITION ) )	
				{
					CGameStage.failMenu.PressingBFromPlayerCharacter( );	
				}
			}
		}
		}

		//Foxfire collection
		if(CGameStage != null && CGameStage.pc == this && GameManager.instance.InGame) {
			// In raw-controller mode B, L1 or L2 collects one foxfire.
			if(GameManager.UseMogaMenus())	{
				if(AndroidNative.IsBButtonTimedPressed(true, CAMERA_EASE_TRANSITION) ||
					AndroidNative.IsL1ButtonTimedPressed(true, CAMERA_EASE_TRANSITION) ||
						AndroidNative.IsL2ButtonTimedPressed(true, CAMERA_EASE_TRANSITION))
					CollectOneFoxfire();
			}
		}
		
		//Rocket offset from Fox
		if(m_Players_Rocket != null) {
			// The rocket's local offset is rewritten every frame, keeping it fixed to the player.
			if(m_HorizontalRocket)
				m_Players_Rocket.transform.localPosition = m_HorizontalRocketOffset ;
			else
				m_Players_Rocket.transform.localPosition = m_VerticalRocketOffset;
		}
		
		// When the shatter finishes it is hidden and moved back under the ice cube at its offset,
		// ready for the next thaw.
		if(iceCubeShatter_effect != null) {
			if(m_Shattered && !iceCubeShatter_effect.animation.isPlaying) {
				m_Shattered = false;
				iceCubeShatter_effect.SetActiveRecursively(false);
				iceCubeShatter_effect.transform.parent = iceCube_effect.transform;
				iceCubeShatter_effect.transform.localPosition = ICECUBE_SHATTER_OFFSET;
				iceCubeShatter_effect.transform.localRotation = Quaternion.identity;
			}
		}
		
	    //Spinning  (result of tornado)
	    if (CheckDebuffActive(Status.SPINNING)) {
			// Spinning yaws the player at the tornado's angular speed and lifts it along the
			// tornado's up axis.
			if(m_CurrentTornado != null) {
	        	m_Transform.Rotate(m_Transform.up, -m_CurrentTornado.angularSpeed * Time.deltaTime);
	        	m_Transform.Translate(m_CurrentTornado.transform.up * m_CurrentTornado.liftingForce * Time.deltaTime);
			} else {
				// Tornado was destroyed
				m_StatusFlags ^= SF_SPINNING;
				// The tornado is gone: the spin bit is toggled off, physics returns and recovery
				// waits until the apex.
				m_Rigidbody.isKinematic = false;
				m_Rigidbody.useGravity = true;
				StartRecovery(-m_Rigidbody.velocity.y/Physics.gravity.y, RECOVERY_TIME_FROM_WIND_BOOSTER);		
			}
        } else if(CheckDebuffActive(Status.RELAUNCHING)) {
			// Player was kicked from tornado
			TornadoRelaunch(m_TornadoAngularSpeed);
		}
		
	}
	
	/// <summary>
	/// Finishes the turn owed after a tornado launch, then snaps to the exit yaw and clears the
	/// relaunch bit.
	/// </summary>
	private void TornadoRelaunch(float angularSpeed) {
        if (m_TornadoRelaunchRotationLeft > 0) {
            float rotThisFrame = Time.deltaTime * angularSpeed;
            // Stop kind of abruptly...decelerate when  < 50% remaining rotation...
            float relativeRotationLeft = m_TornadoRelaunchRotationLeft/m_TornadoRelaunchTotalRotation;
            // Once less than half the total remains the turn rate halves, since the larger of the
            // ratio and 0.5 is 0.5; e.g. 200 of 540 left turns at half speed.
            if(relativeRotationLeft < 0.5f) {
                rotThisFrame *= Mathf.Max(relativeRotationLeft, 0.5f);
            }
            // The last step turns exactly what is left, so the turn ends at zero.
            if(m_TornadoRelaunchRotationLeft - rotThisFrame < 0.0f) rotThisFrame = m_TornadoRelaunchRotationLeft;
            m_TornadoRelaunchRotationLeft -= rotThisFrame;
            m_Transform.Rotate(m_Transform.up, -rotThisFrame);
        } else {
			// Done Spinning
			m_TornadoRelaunchRotationLeft = 0.0f;
			// Recovery waits until the apex; the body and model are then squared to the quantized
			// exit yaw.
			StartRecovery(-m_Rigidbody.velocity.y/Physics.gravity.y, RECOVERY_TIME_FROM_WIND_BOOSTER);
			m_Transform.rotation = Quaternion.Euler(0.0f, m_TornadoExitRotY, 0.0f);
			FoxModel.transform.localRotation = Quaternion.identity;
			FoxModel.transform.localPosition = Vector3.zero;
			m_StatusFlags ^= SF_RELAUNCHING;
        }
	}
	
	/// <summary>
	/// Sets a status bit and starts its effects; statuses already active are ignored, except mortar
	/// hits, which restart each time.
	/// </summary>
	public void applyStatusEffect(Status new_status, float duration) {
		if(new_status == Status.NORMAL) return;
        if (new_status == Status.HITBYMORTAR || !CheckDebuffActive(new_status)) {
			m_StatusFlags |= 1 << (int)new_status;
            switch (new_status) {
                // Relaunching and spinning exclude each other: setting one toggles the other off.
                case Status.RELAUNCHING:
                    if(CheckDebuffActive(Status.SPINNING)) m_StatusFlags ^= SF_SPINNING;
                    break;
                // Spinning and relaunching start no timer; tornado code and TornadoRelaunch clear
                // them.
                case Status.SPINNING:
                    if(CheckDebuffActive(Status.RELAUNCHING)) m_StatusFlags ^= SF_RELAUNCHING;
					PlayAnimation(Animations.TORNADO, true);
                    break;
                case Status.FROZEN:
                    if (iceCube_effect != null) {
                        frozen_status = true;
                        iceCube_effect.active = true;
						if(GameManager.instance.InGame) {
							SoundManager.instance.createNewSFX("snd_frozen", true);
						}
                    }
                    // Vertical drag is set even without an ice cube.
                    m_DragCoeff.y = DEFAULT_DRAG_FROZEN_COEFFICIENT;
                    StartCoroutine(RunDebuffTimer(Status.FROZEN, duration));
                    break;
                // A mortar hit ends a freeze; the frozen timer sees the cleared bit and thaws.
                // Each hit starts its own timer, and the first to finish clears the shared bit.
                case Status.HITBYMORTAR:
                    if (CheckDebuffActive(Status.FROZEN)) m_StatusFlags ^= SF_FROZEN;
                    StartCoroutine(RunDebuffTimer(Status.HITBYMORTAR, duration));
                    break;
                // Shock hides the fox model by zero scale and shows the first overlay until the
                // timer restores them.
                case Status.SHOCKED:
					m_shock1.gameObject.active = true;
					m_shock2.gameObject.active = false;
					
					FoxModel.transform.localScale = Vector3.zero;
					if(GameManager.instance.InGame) {
						electrified_sound = SoundManager.instance.createNewSFX("snd_electrocuted", true);
					}
                    StartCoroutine(RunDebuffTimer(new_status, duration));
                    break;
                default: break;
            }
        }
	}
	
	/// <summary>
	/// After the delay the trampoline plays its clip, frozen while the pause menu is open, then
	/// both it and its root are destroyed.
	/// </summary>
	IEnumerator UseTheTrampoline(float wait, GameObject root, GameObject trampolineMesh) {
		if(root != null && trampolineMesh != null) {
			yield return new WaitForSeconds(wait);
			root.SetActiveRecursively(true);
			root.transform.localScale = Vector3.one;
			trampolineMesh.animation.CrossFade("Take 001");
			while(trampolineMesh.animation.isPlaying) {
				if(CGameStage.PauseMenuActive) {
					trampolineMesh.animation["Take 001"].speed = 0.0f;
				} else {
					trampolineMesh.animation["Take 001"].speed = 1.0f;
				}
				yield return null;
			}
			Destroy(trampolineMesh);
			trampolineMesh = null;
			Destroy(root);
			root = null;
		}
	}
	
	/// <summary>
	/// Plays ascend for the first half of the replay time, a full burst, then descend for the
	/// second half while the replay runs, with time held while the pause menu is open.
	/// </summary>
	IEnumerator AnimateGuyFoxDuringSecondChance(float time) {
		float time_ascending = time*0.5f;
		float time_descending = time*0.5f;
		bool startedAnimation = false;
		while(time_ascending > 0.0f) {
			if(!CGameStage.PauseMenuActive) {
				time_ascending -= Time.deltaTime;
				if(!startedAnimation) {
					startedAnimation = true;
					PlayAnimation(Animations.ASCEND, DEFAULT_ANIMATION_SPEED, true);
				}
			}
			yield return null;
		}
		
		PlayAnimation(Animations.BURST, DEFAULT_ANIMATION_SPEED, true);
		
		while(FoxModel.animation.isPlaying) {
			yield return null;
		}
		
		while(time_descending > 0.0f && m_PerformingSecondChance) {
			if(!CGameStage.PauseMenuActive) {
				time_descending -= Time.deltaTime;
				if(m_CurrentAnimation != Animations.DESCEND) {
					PlayAnimation(Animations.DESCEND, DEFAULT_ANIMATION_SPEED, true);
				}
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// Replays the player from the death position through the last apex back to the last ascent,
	/// with camera zoom and trampolines, then relaunches.
	/// </summary>
	IEnumerator SecondChance(Vector3 deathPos, float secondChanceTime) {
		// The collider is off for the whole replay, so nothing is hit on the way back.
		m_SphereCollider.enabled = false;
		StopAnimation();
		m_TrampolineDeathRoot.SetActiveRecursively(true);
		m_TrampolineRelaunchRoot.SetActiveRecursively(true);
		
		// A horizontal rocket relaunch gets its rocket placed at the last ascent now; OnPause
		// rebuilds the ride at the end.
		if(CGameStage.LastForceByHorizontalRocket) {
			IgnoreInput(false, true);
			m_Rigidbody.WakeUp();
			
			if(m_SecondChanceRocket == null) {
				m_SecondChanceRocket = new GameObject("Second Chance Rocket").AddComponent<BasicRocket>();
			}
			m_SecondChanceRocket.TheTransform.position = m_SecondChanceData.LastAscent;
		}
		
		yield return new WaitForSeconds(0.5f);
		// The death trampoline appears 1.6 seconds after this.
		StartCoroutine(
			UseTheTrampoline(MAX_RECOVERY_TIME_FROM_MORTAR, m_TrampolineDeathRoot, m_TrampolineDeath));

		GameObject cameraObj = CGameStage.main_camera.gameObject;
		
		Vector3 startPos = DefaultCameraOffset;
		CGameCamT.localRotation = Quaternion.Euler(90, 0, 0);
		// Zoom from the default 15 units above to 30 over 1.5 seconds; x and z stay constant.
		Vector3 targetPos = startPos + (new Vector3(0, ONE_DIMENSIONAL_MOVEMENT_RATE, 0) * MAX_CAMERA_PAN_DIST);
		AnimationCurve mc_curve_ZoomOut = new AnimationCurve(
			new Keyframe(0.0f, startPos.y), 
			new Keyframe(MAX_CAMERA_PAN_TIME, targetPos.y));
		
		AnimationCurve mc_curve_ZoomIn = new AnimationCurve(
			new Keyframe(0.0f, targetPos.y), 
			new Keyframe(MAX_CAMERA_PAN_TIME, startPos.y));
		
		AnimationCurve mc_curve_x = new AnimationCurve(
			new Keyframe(0.0f, startPos.x), 
			new Keyframe(MAX_CAMERA_PAN_TIME, startPos.x));
		
		AnimationCurve mc_curve_z = new AnimationCurve(
			new Keyframe(0.0f, startPos.z), 
			new Keyframe(MAX_CAMERA_PAN_TIME, startPos.z));
		
		AnimationClip mc_clip_ZoomOut = new AnimationClip();
		mc_clip_ZoomOut.name = "Zoom Out for Second Chance";
		mc_clip_ZoomOut.SetCurve("", typeof(Transform), "localPosition.x", mc_curve_x);
		mc_clip_ZoomOut.SetCurve("", typeof(Transform), "localPosition.y", mc_curve_ZoomOut);
		mc_clip_ZoomOut.SetCurve("", typeof(Transform), "localPosition.z", mc_curve_z);
		
		AnimationClip mc_clip_ZoomIn = new AnimationClip();mc_clip_ZoomIn.name = "Zoom In for Second Chance";
		mc_clip_ZoomIn.SetCurve("", typeof(Transform), "localPosition.x", mc_curve_x);
		mc_clip_ZoomIn.SetCurve("", typeof(Transform), "localPosition.y", mc_curve_ZoomIn);
		mc_clip_ZoomIn.SetCurve("", typeof(Transform), "localPosition.z", mc_curve_z);
		
		Animation mcAnimation = cameraObj.GetComponent<Animation>();
		if(mcAnimation == null) mcAnimation = cameraObj.AddComponent<Animation>();
		mcAnimation.AddClip(mc_clip_ZoomOut, mc_clip_ZoomOut.name);
		mcAnimation.AddClip(mc_clip_ZoomIn, mc_clip_ZoomIn.name);
		// Blend mode lets the position clips mix with any other curves on the camera.
		mcAnimation[mc_clip_ZoomOut.name].blendMode = AnimationBlendMode.Blend; // Important...
		mcAnimation[mc_clip_ZoomIn.name].blendMode = AnimationBlendMode.Blend; // Important...
		mcAnimation.CrossFade(mc_clip_ZoomOut.name);
		
		// Clip speed is zero while the pause menu is open, so the zoom waits.
		while(mcAnimation.isPlaying) {
			if(CGameStage.PauseMenuActive) {
				mcAnimation[mc_clip_ZoomOut.name].speed = 0.0f;
			} else {
				mcAnimation[mc_clip_ZoomOut.name].speed = 1.0f;
			}
			yield return null;
		}

		// One curve per axis through three keys in local space, matching deathPos, which is the
		// player's local position.
		AnimationCurve[] sc_curves = 
		{ 
			new AnimationCurve(
			new Keyframe(0.0f, deathPos.x), 
			new Keyframe(secondChanceTime*0.5f, m_SecondChanceData.LastApexLocal.x),
			new Keyframe(secondChanceTime, m_SecondChanceData.LastAscentLocal.x)), 

			new AnimationCurve(
			new Keyframe(0.0f, deathPos.y), 
			new Keyframe(secondChanceTime*0.5f, m_SecondChanceData.LastApexLocal.y),
			new Keyframe(secondChanceTime, m_SecondChanceData.LastAscentLocal.y)),
			
			new AnimationCurve(
			new Keyframe(0.0f, deathPos.z), 
			new Keyframe(secondChanceTime*0.5f, m_SecondChanceData.LastApexLocal.z),
			new Keyframe(secondChanceTime, m_SecondChanceData.LastAscentLocal.z)) 
		};
		
		// Smoothing the middle key gives the apex a flat tangent, so the path rounds over it.
		for (int i=0; i<sc_curves.Length; ++i) {
	        sc_curves[i].SmoothTangents(1, 0f);
	    }	
		
		AnimationClip sc_clip = new AnimationClip();
		sc_clip.name = "Second Chance";
		sc_clip.SetCurve("", typeof(Transform), "localPosition.x", sc_curves[0]);
		sc_clip.SetCurve("", typeof(Transform), "localPosition.y", sc_curves[1]);
		sc_clip.SetCurve("", typeof(Transform), "localPosition.z", sc_curves[2]);
		
		Animation scAnimation = GetComponent<Animation>();
		if(scAnimation == null) scAnimation = gameObject.AddComponent<Animation>();
		scAnimation.AddClip(sc_clip, sc_clip.name);
		scAnimation[sc_clip.name].blendMode = AnimationBlendMode.Blend;
		scAnimation.CrossFade(sc_clip.name);
		
		StartCoroutine(AnimateGuyFoxDuringSecondChance(secondChanceTime));
		bool startedZoomIn = false;
		while(scAnimation.isPlaying) {
			if(CGameStage.PauseMenuActive) {
				scAnimation[sc_clip.name].speed = 0.0f;
			} else {
				scAnimation[sc_clip.name].speed = 1.0f;
			}
			// The zoom back starts when the clip's remaining time equals the pan time, e.g. a 3
			// second replay starts it at normalized 0.5.
			if(scAnimation[sc_clip.name].normalizedTime > 
				((secondChanceTime - MAX_CAMERA_PAN_TIME)/secondChanceTime) ) {
				if(!startedZoomIn) {
					startedZoomIn = true;
					mcAnimation.CrossFade(mc_clip_ZoomIn.name);
				} else if(CGameStage.PauseMenuActive) {
					mcAnimation[mc_clip_ZoomIn.name].speed = 0.0f;
				} else {
					mcAnimation[mc_clip_ZoomIn.name].speed = 1.0f;
				}
			}
			yield return null;
		}

		// Waits for the zoom back to end before finishing.
		while(mcAnimation.isPlaying) {
			if(CGameStage.PauseMenuActive) {
				mcAnimation[mc_clip_ZoomIn.name].speed = 0.0f;
			} else {
				mcAnimation[mc_clip_ZoomIn.name].speed = 1.0f;
			}
			yield return null;
		}
		
		Destroy(mcAnimation);
		Destroy(scAnimation);
		
		// The flag must clear before OnPauseForced, or OnPause would skip restoring physics; the
		// last force becomes the velocity OnPause applies on resume.
		m_PerformingSecondChance = false;
		StartCoroutine(UseTheTrampoline(0.0f, m_TrampolineRelaunchRoot, m_TrampolineRelaunch));
		m_TmpVelocity = CGameStage.last_force_applied;
		OnPauseForced(false);
		PlayAnimation(Animations.ASCEND);
		if(!CGameStage.LastForceByHorizontalRocket) IgnoreInput(false, false);
		m_SphereCollider.enabled = true;
		CGameStage.FinishedSecondChance();
		CGameStage.second_chance = false;
	}
	
	public void die() 
	{
		die(-1);
	}
	/// <summary>
	/// Ends the run, unless god mode bounces, superman mode holds, or a second chance is available;
	/// the layer argument selects the hazard splat.
	/// </summary>
	public void die(int deathLayer) {
		// The dive trail is hidden even when death is avoided.
		if(divetrail_effect != null) divetrail_effect.active = false;
		//Super Jump gamemode
		if(godModeBounce()) {
			// Work around the fact that the PC is causing excessive recovery when it hits terrain directly.
			if (deathLayer == Layer.Hazard) {
				m_RecoverFromCollision = true;
			}
			return;
		}

		
		//Level ender which forces Fast Forward to target!
		if(supermanMode()) return;
		
		//Clear stats on death as all forms for score submission to server would fail here.
		m_PlayerStats.ClearStats();
		
		// With a second chance available and not yet running, the player is frozen in place and
		// SecondChance replays the fall over 3 seconds.
		if(CGameStage.second_chance)
		{
			if(!m_PerformingSecondChance)
			{
				PlayerData.instance.HasSecondChance = false;
				CGameStage.SetSecondChance();
				m_PerformingSecondChance = true;
				IgnoreInput(true, true);
				
				// Only load one trampoline!
				UnityEngine.Object trampolinePrefab = UnityEngine.Resources.Load(SECOND_CHANCE_TRAMPOLINE);
				// Both trampolines start hidden, one at the death spot and one at the last ascent,
				// each one collider radius below the player's centre.
				if(trampolinePrefab != null) {
					// Setup Death Trampoline
					m_TrampolineDeathRoot = new GameObject("Second Chance Trampoline: Death");
					m_TrampolineDeathRoot.transform.position = m_Transform.position - new Vector3(0, m_SphereCollider.radius, 0);
					m_TrampolineDeath = (GameObject)Instantiate(trampolinePrefab);
					m_TrampolineDeath.transform.parent = m_TrampolineDeathRoot.transform;
					m_TrampolineDeath.transform.localPosition = Vector3.zero;
					m_TrampolineDeath.animation.playAutomatically = false;
					m_TrampolineDeath.animation.Stop();
					// Setup Relaunch
					m_TrampolineRelaunchRoot = new GameObject("Second Chance Trampoline: Relaunch");
					m_TrampolineRelaunchRoot.transform.position = m_SecondChanceData.LastAscent - new Vector3(0, m_SphereCollider.radius, 0);
					m_TrampolineRelaunch = (GameObject)Instantiate(trampolinePrefab);
					m_TrampolineRelaunch.transform.parent = m_TrampolineRelaunchRoot.transform;
					m_TrampolineRelaunch.transform.localPosition = Vector3.zero;
					m_TrampolineRelaunch.animation.playAutomatically = false;
					m_TrampolineRelaunch.animation.Stop();
					// Hide Trampolines
					m_TrampolineDeathRoot.SetActiveRecursively(false);
					m_TrampolineRelaunchRoot.SetActiveRecursively(false);
				}
				StartCoroutine(
					SecondChance(transform.localPosition, 3.0f));
			}
		} else {
			// Hazard deaths remove the ice effects, leave a splat and hide the model on the hidden
			// layer.
			if(deathLayer == Layer.Hazard) {
				if(iceCube_effect != null) {
					Destroy(iceCube_effect.gameObject); iceCube_effect = null;
				}
				if(iceCubeShatter_effect != null) {
					Destroy(iceCubeShatter_effect.gameObject); iceCubeShatter_effect = null;
				}
				//Splatter
				GameObject deathSplatter;
				if(RuntimeLoad.AsGameObject("Splat", out deathSplatter, true)) {
					deathSplatter.transform.position = m_Transform.position;
					// Range(1,4) gives 1 to 3; 1 keeps the splat's own material, 2 and 3 load a
					// variant.
					int r_n = UnityEngine.Random.Range(1,4);
					if(r_n > 1) {
						Material mI = null;
						if(RuntimeLoad.AsMaterial("Materials/splat0" + r_n, out mI, false)) {
							MeshRenderer mR = (MeshRenderer)deathSplatter.GetComponent(typeof(MeshRenderer));
							mR.material = mI;
						}
					}
					//For custom device scale support (112:200)
					deathSplatter.transform.localScale *= (float)GameManager.scaleFixFactor;
				}
				
				SetLayerTo(Layer.Hidden);
			}
			
			// Any death removes the collider and foxfire and marks the player dead, stopping
			// FixedUpdate.
			Destroy(m_SphereCollider);
			m_SphereCollider = null;
			FoxfireSpawn[] tmp = gameObject.GetComponentsInChildren<FoxfireSpawn>();
			foreach( FoxfireSpawn FS in tmp) FS.destroyFoxfire();
			alive_ = false;
		}
	}
	
	/// <summary>
	/// Collects from the first foxfire spawn that reports success, at most one per call.
	/// </summary>
	public void CollectOneFoxfire() {
		FoxfireSpawn[] tmp = gameObject.GetComponentsInChildren<FoxfireSpawn>();
		foreach(FoxfireSpawn FS in tmp) {
			if(FS.CollectOneFoxfire()) break;
		}
	}
	
	public void SetLayerTo(int layer) {
		NNAIGUI.SetGameObjectLayer(FoxModel.gameObject, true, layer);
	}
	
	/// <summary>
	/// Camera transform from the stage; null stage means an exception here.
	/// </summary>
	public Transform CGameCamT { get { return CGameStage.main_cameras_transform; } }
	
	public void Launch(Vector3 launchVector) { Launch(launchVector, false); }
	/// <summary>
	/// Applies a launch impulse, then arms camera easing, the rocket's aim and recovery for the new
	/// arc.
	/// </summary>
	public void Launch(Vector3 launchVector, bool gravLockToggle) {
		if(!m_LiftedOff) {
			m_LiftedOff = true;
		}
		
		// Superman mode stops after marking lift-off.
		if(GameManager.instance.SupermanMode) return;
		
		//Start Physics
		if(m_Rigidbody == null) { Debug.Log("Target doDetonate() ERROR! - PC to be launched has no Rigidbody component!!!"); diving = false; return; }
		
		handleTargetHit();
		Vector3 udLaunchVector = launchVector.normalized;
		
		// Both axes free: gravity on and velocity reset before the impulse.
		if(!m_IgnoreInputX && !m_IgnoreInputZ) {
			m_Rigidbody.useGravity = true;
			m_Rigidbody.velocity = Vector3.zero;
			if(gravLockToggle && m_GravityLocked) { 
				// Toggling while locked launches straight up at the same magnitude, e.g. (3,4,0)
				// becomes (0,5,0).
				launchVector = new Vector3(0.0f, launchVector.magnitude, 0.0f);
				m_Rigidbody.AddForce(launchVector, ForceMode.Impulse);					
			} else {
				m_Rigidbody.AddForce(launchVector, ForceMode.Impulse);
			}
		} else {
			// With an axis ignored gravity is off; under gravity lock the vector is stored for
			// handleInput instead of applied.
			m_Rigidbody.useGravity = false;
			if(gravLockToggle) {
				m_GravRigidDirection = launchVector;
				m_Rigidbody.velocity = Vector3.zero;
			} else if(m_GravityLocked) {	//while gravity is locked
				m_GravRigidDirection = launchVector;
				m_Rigidbody.velocity = Vector3.zero;
			} else {
				m_Rigidbody.velocity = Vector3.zero;
				m_Rigidbody.AddForce(launchVector, ForceMode.Impulse);
			}
		}
		
		// Rocket launches drive the camera toward the launch direction and record rocket state.
		if(m_Players_Rocket != null) { //if we have a rocket
			if(m_DoManualDrag) m_DragCoeff.x = m_DragCoeff.z = 0.0f;
			//evaluate where camera should go
			
			m_CamEaser.state = 0;
			m_CamEaser.step = m_CamEaser.lastStep = 0;
			m_CamEaser.lV = udLaunchVector;
			m_CamEaser.direction = Quaternion.LookRotation(m_CamEaser.lV);
			// A toggle launch flips gravity lock; unlocking also clears the stage's pivot.
			if(gravLockToggle) {
				m_GravityLocked = !m_GravityLocked;
				if(!m_GravityLocked) CGameStage.PivotTracker.CurrentPivot = null;
			}
			
			// Horizontal rockets move the collider centre down to the rocket and turn the camera
			// horizontal, by slerp if it already was, else by rotation at rate 8.
			if(((BasicRocket)m_Players_Rocket).horizontal) {
				if(m_SphereCollider != null) m_SphereCollider.center = m_HorizontalRocketOffset;
				if(m_CamEaser.lastFacing == CamFace.HORIZONTAL) {
					m_CamEaser.changeFacing = true;
					m_CamEaser.lookAtStartPos = CGameCamT.localPosition;
					m_CamEaser.lookAtEndPos = m_Transform.InverseTransformDirection(m_CamEaser.direction * -Vector3.forward*DEFAULT_CAM_OFFSET_Y);
					m_CamEaser.rate = 4.0f;
					m_CamEaser.tmpLastFacing = m_CamEaser.lastFacing;
					m_CamEaser.lastFacing = CamFace.HORIZONTAL;
					m_CamEaser.facing = CamFace.HORIZONTAL;
				} else {
					m_CamEaser.changeFacing = true;
					m_CamEaser.aroundAngle = Util.SignedAngle(CGameCamT.right,
						m_CamEaser.direction * Vector3.right, Util.Axis.XZ);
					m_CamEaser.aroundAxis = m_Transform.up;
					m_CamEaser.rate = 8.0f;
					m_CamEaser.tmpLastFacing = m_CamEaser.lastFacing;
					m_CamEaser.lastFacing = CamFace.HORIZONTAL;
					m_CamEaser.facing = CamFace.HORIZONTAL;
				}
			} else {
				// Vertical rockets centre the collider and ease back to vertical only if the
				// camera was horizontal.
				if(m_SphereCollider != null) m_SphereCollider.center = Vector3.zero;
				if(m_CamEaser.lastFacing == CamFace.HORIZONTAL) {
					m_CamEaser.changeFacing = true;
					m_CamEaser.aroundAngle = Util.SignedAngle(-CGameCamT.forward, 
						m_Transform.up, Util.Axis.XZ);
					m_CamEaser.aroundAxis = CGameCamT.right;
					m_CamEaser.rate = 2.0f;
					m_CamEaser.tmpLastFacing = m_CamEaser.lastFacing;
					m_CamEaser.lastFacing = CamFace.VERTICAL;
					m_CamEaser.facing = CamFace.VERTICAL;
				} else {
					m_CamEaser.changeFacing = false;
					m_CamEaser.tmpLastFacing = m_CamEaser.lastFacing;
					m_CamEaser.lastFacing = CamFace.VERTICAL;
					m_CamEaser.facing = CamFace.VERTICAL;
				}
			}
			
			// The rocket aims along the launch vector.
			m_Players_Rocket.transform.LookAt(m_Transform.position + launchVector);
			// Only non-rigid launches set static recovery to the launch's horizontal part.
			if(!m_Players_Rocket.rigid_launching) { // No step-up with a horizontal force...
				m_StaticRecovery.totalForceApplied = new Vector3(launchVector.x, 0.0f, launchVector.z);
				m_StaticRecovery.direction = m_StaticRecovery.totalForceApplied.normalized;
			}
			// handleTilt tilts relative to this rotation.
			m_InitialRocketLocalRotation = m_Players_Rocket.transform.localRotation;
			// A new rocket launch drops queued booster recoveries.
			m_AdditiveRecovery.Clear();
		}
		
		// Without a rocket the camera returns to vertical and recovery waits for the apex,
		// treating the impulse as velocity, e.g. y 30 under gravity -10 waits 3 seconds.
		if(m_Players_Rocket == null) {
			if(m_DoManualDrag) m_DragCoeff.x = m_DragCoeff.z = 1.0f;
			if(m_SphereCollider != null) m_SphereCollider.center = Vector3.zero;
			if(m_CamEaser.lastFacing == CamFace.HORIZONTAL) {
				m_CamEaser.step = m_CamEaser.lastStep = 0;
				m_CamEaser.changeFacing = true;
				m_CamEaser.aroundAngle = Util.SignedAngle(-CGameCamT.forward, 
					m_Transform.up, Util.Axis.XZ);
				m_CamEaser.aroundAxis = CGameCamT.right;
				m_CamEaser.rate = 2.0f;
				m_CamEaser.tmpLastFacing = m_CamEaser.lastFacing;
				m_CamEaser.lastFacing = CamFace.VERTICAL;
				m_CamEaser.facing = CamFace.VERTICAL;
			} else {
				m_CamEaser.changeFacing = false;
				m_CamEaser.tmpLastFacing = m_CamEaser.lastFacing;
				m_CamEaser.lastFacing = CamFace.VERTICAL;
				m_CamEaser.facing = CamFace.VERTICAL;
			}
			StartRecovery(-launchVector.y/Physics.gravity.y, MAX_RECOVERY_TIME_FROM_FORCE);
		}
		// Launches always start on the ascending layer and end any dive.
		gameObject.layer = Layer.PlayerAscending;
		
		diving = false;
	}
	
	/// <summary>
	/// Dismounts, restores gravity and input, plays a side-specific hit clip, then applies the
	/// mortar status for one second and starts mortar recovery.
	/// </summary>
	void HitByMortar(MortarRocket mortar) {
		FoxRideOn(null, false, true);
		IgnoreInput(false, false);
		m_Rigidbody.useGravity = true;
		players_rocket = null;
		diving = false;
		// A dive still open gets its end height recorded at the hit.
		if(!m_PerformingSecondChance && m_PlayerStats.DiveStartY > 0.0f && m_PlayerStats.DiveEndY == 0.0f) {
			m_PlayerStats.DiveEndY = FoxModel.transform.position.y;
		}
		Vector2 diff = new Vector2(
			mortar.transform.position.x - m_Transform.position.x,
			mortar.transform.position.z - m_Transform.position.z);
		// Sign of the 2D cross product of player forward and the direction to the mortar: facing
		// +z with the mortar at +x gives positive, so the right-side clip plays.
		float cross = diff.x*m_Transform.forward.z - diff.y*m_Transform.forward.x;
		if(cross < 0) {
			PlayAnimation(Animations.MORTAR_HIT_LEFT, true);
		} else {
			PlayAnimation(Animations.MORTAR_HIT_RIGHT, true);
		}
		applyStatusEffect(Status.HITBYMORTAR, 1.0f);
		StartRecovery(MAX_RECOVERY_TIME_FROM_MORTAR);
	}
	
	public void ApplyUpwardForce(Vector3 force) { ApplyUpwardForce(force, false); }
	/// <summary>
	/// Only acts on a dynamic body with gravity; the force is stored as the stage's last force for
	/// the second-chance relaunch.
	/// </summary>
	public void ApplyUpwardForce(Vector3 force, bool resetVelocity) {
		if(!m_Rigidbody.isKinematic && m_Rigidbody.useGravity) {
			if(resetVelocity) {
				m_Rigidbody.velocity = force;
				StartRecovery(-force.y/Physics.gravity.y, MAX_RECOVERY_TIME_FROM_FORCE);
			} else {
				m_Rigidbody.AddForce(force, ForceMode.Impulse);
				StartRecovery(-m_Rigidbody.velocity.y/Physics.gravity.y, MAX_RECOVERY_TIME_FROM_FORCE);
			}
			// Marks the last force as not from a horizontal rocket, so the relaunch takes the
			// plain path.
			CGameStage.last_force_applied = force;
			CGameStage.LastForceByHorizontalRocket = false;
		}	
	}
	
	/// <summary>
	/// In god mode a dynamic player bounces instead of dying: upward speed becomes 85 if gravity is
	/// on, and open dive stats are recorded before the stats clear.
	/// </summary>
	public bool godModeBounce() { //BOUNCE POWERUP
		//Go normally if rocket is moving | no fixed force applied
		if(GameManager.instance.GodMode && !m_Rigidbody.isKinematic) {
			if(m_Rigidbody.useGravity) {
				Vector3 new_velocity = m_Rigidbody.velocity;
				new_velocity.y = 85.0f;
				m_Rigidbody.velocity = new_velocity;
			}

			if(m_DoManualDrag) m_InduceDrag = true;
			lifting_off = true;
			
			if(!m_PerformingSecondChance) {
				if(m_PlayerStats.StartedDiving) {
					m_PlayerStats.DiveEndY = FoxModel.transform.position.y;
					m_PlayerStats.RecordStats(Stats.Stat.DIVE);
				}
				m_PlayerStats.ClearStats();
			}

			return true;
		}
		return false;
	}
	
	//auto-win
	public bool supermanMode() {
		// Superman mode stops the body and tells die to return.
		if(GameManager.instance.SupermanMode) {
			if(m_Rigidbody.velocity != Vector3.zero) {
				m_Rigidbody.velocity = Vector3.zero;
			}
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Set while caught; Update spins around it and ends the spin if it disappears.
	/// </summary>
	private TornadoBooster m_CurrentTornado = null;
	/// <summary>
	/// Capture is ignored while already spinning; the body becomes kinematic so Update can move it
	/// directly.
	/// </summary>
	public override void CaughtByTornado(TornadoBooster tornado) {
		if(!CheckDebuffActive(Status.SPINNING)) {
			m_CurrentTornado = tornado;
			m_Rigidbody.isKinematic = true;
			m_Rigidbody.useGravity = false;
			
			applyStatusEffect(Status.SPINNING, 0.0f);
			// We don't want to fail if we powerup pulse while spinning...
			diving = false;
			// Entry yaw minus any relaunch turn still owed, used to pick the exit direction.
			m_Entry_rotY = m_Transform.eulerAngles.y;
			m_Entry_rotY -= m_TornadoRelaunchRotationLeft;
			if(!m_PerformingSecondChance && m_PlayerStats.DiveStartY > 0.0f && m_PlayerStats.DiveEndY == 0.0f) {
				m_PlayerStats.DiveEndY = FoxModel.transform.position.y;
			}
		}
	}
	
	/// <summary>
	/// Launches from a tornado: sets the launch velocity now, and Update spins the player to the
	/// quantized exit yaw while relaunching.
	/// </summary>
	public override void LaunchedByTornado(TornadoBooster tornado, Vector3 launchVector) {
		float m_CurrentRotY = m_Transform.eulerAngles.y;
		if(GameManager.instance.SupermanMode) return;
		
		// Toggles off the spin bit set on capture.
		m_StatusFlags ^= SF_SPINNING;
		// Tornado delays launching until the guy is 'facing' the right direction...
		// Using relaunch debuff to prevent failure conditions while guy is still facing the same direction as he was...
		if(!CheckDebuffActive(Status.RELAUNCHING)) {
			applyStatusEffect(Status.RELAUNCHING, 0.0f);
			// Quantize, offset, quantize: entry 140 becomes 180 (remainder 50 rounds up), plus an
			// offset of 30 gives 210, which rounds to 180. A negative entry like -40 keeps its
			// sign under %, so it becomes 0.
			m_TornadoExitRotY = (int)m_Entry_rotY;
			// Normalize & Quantize entry rotation to nearest quarter rotation
			m_TornadoExitRotY += (m_TornadoExitRotY % Q_ROT > (Q_ROT/2) ? Q_ROT : 0) - m_TornadoExitRotY % Q_ROT;
			// Offset the exit rotation to make tornados more interesting
			m_TornadoExitRotY = (m_TornadoExitRotY + 360 + (int)tornado.finishingRotationOffset) % 360;
			// Normalize & Quantize exit rotation to nearest quarter rotation
			m_TornadoExitRotY += (m_TornadoExitRotY % Q_ROT > (Q_ROT/2) ? Q_ROT : 0) - m_TornadoExitRotY % Q_ROT;
			m_Rigidbody.useGravity = false;
			m_Rigidbody.isKinematic = false;
			m_Rigidbody.velocity = launchVector;
			m_Rigidbody.useGravity = true;
			
			// Yaw still to turn, e.g. current 200 to exit 180 is 380, current 100 to exit 180 is
			// 280.
			if(m_CurrentRotY > m_TornadoExitRotY) {
				m_TornadoRelaunchRotationLeft = 360.0f + (m_CurrentRotY - m_TornadoExitRotY);
			} else {
				m_TornadoRelaunchRotationLeft = m_CurrentRotY + (360.0f - m_TornadoExitRotY);
			}
			m_TornadoRelaunchTotalRotation = m_TornadoRelaunchRotationLeft;
			// The total is taken before the extra full turn, so the slow-down ratio starts above 1
			// and halving starts later.
			if(m_TornadoRelaunchRotationLeft < tornado.minimumLaunchRotation)
				m_TornadoRelaunchRotationLeft += 360.0f;
			m_TornadoAngularSpeed = tornado.angularSpeed;
		} else {
			// Launched while already relaunching: only the foxfire node's rotation is reset.
			m_FoxfireNode.rotation = Quaternion.identity;
		}
	}
	
	public override bool CanBeLaunchedFromTornado() {
		if(GameManager.instance.SupermanMode) return false;
		return true;
	}
	
	public override bool CanBeCaughtByTornado() {
		if(GameManager.instance.SupermanMode) return false;
		return true;
	}
	
	/// <summary>
	/// Stops and releases the dive and shock sounds if they exist.
	/// </summary>
	public void StopSFX() {
		
		if(dive_sound != null)
		{
			dive_sound.stopSFX(true);
			dive_sound = null;
		}
		
		if(electrified_sound != null)
		{
			electrified_sound.stopSFX(true);
			electrified_sound = null;
		}

	}
	
	/// <summary>
	/// Positions at 1, 2, ... n seconds ahead: p + v*t + 0.5*g*t² with gravity on, p + v*t without;
	/// n of zero gives an empty array.
	/// </summary>
	public Vector3[] GetPredictedPositions(int n) {
		Vector3[] result = new Vector3[n];
		if(m_Rigidbody.useGravity) {
			for(int i = 0; i < n; ++i) {
				float dt = i+1;
				result[i] = m_Transform.position + (m_Rigidbody.velocity + .5f*Physics.gravity*dt)*dt;
			}
		} else {
			for(int i = 0; i < n; ++i) {
				float dt = i+1;
				result[i] = m_Transform.position + (m_Rigidbody.velocity)*dt;
			}
		}
		return result;
	}
	
	/// <summary>
	/// No-op when the body material is missing.
	/// </summary>
	private void SetShaderPropForAcc(string propName, Texture tex) {
		if(m_GuyFox_Mat != null) {
			m_GuyFox_Mat.SetTexture(propName, tex);
		}
	}
	
	/// <summary>
	/// Makes the temporary choice permanent: a temporary transform replaces and hides the old
	/// permanent one, whose material instance is destroyed; the temporary texture becomes
	/// permanent, or blank if none.
	/// </summary>
	public void ConvertToPermanent(int category) {
		// Remove acc from previous perm
		if(category  != SHIRT_CATEGORY) {
		int accIndex = AccIndex(category);
		if(m_TempAccTransforms[accIndex] != null) {
			if(m_PermAccTransforms[accIndex] != null) {
				if(m_PermAccTransforms[accIndex].renderer != null &&
					m_PermAccTransforms[accIndex].renderer.material != null) {
					Destroy(m_PermAccTransforms[accIndex].renderer.material);
					m_PermAccTransforms[accIndex].renderer.material = null;
				}
				m_PermAccTransforms[accIndex].gameObject.SetActiveRecursively(false);
				m_PermAccTransforms[accIndex] = null;
			}
			m_PermAccTransforms[accIndex] = m_TempAccTransforms[accIndex];
			m_TempAccTransforms[accIndex] = null;
		}
		}
		if(m_TempBodyTextures[category] != null)
			m_PermBodyTextures[category] = m_TempBodyTextures[category];
		else
			m_PermBodyTextures[category] = m_Shirt_Blank;
		m_TempBodyTextures[category] = null;
	}
	
	/// <summary>
	/// Blanks the category's texture and hides its permanent accessory; returns false for non-shirt
	/// categories with no permanent accessory, true otherwise.
	/// </summary>
	public bool ClearAccessory(LiftOff.Shop.SHOP_ACCESSORIES category) {
		int accIndex = (int)category;
		SetShaderPropForAcc(categoryShaderNames[accIndex], m_Shirt_Blank);

		string shaderName = categoryShaderNames[accIndex];
		
		if(!string.IsNullOrEmpty(shaderName)) {
			
			if(m_GuyFox_Mat != null) {
				m_GuyFox_Mat.SetTexture(shaderName, m_Shirt_Blank);
			}
			Transform accessoryTf = category != LiftOff.Shop.SHOP_ACCESSORIES.SHIRT ? m_PermAccTransforms[AccIndex((int)category)] : null;
			if(accessoryTf != null) {
				accessoryTf.gameObject.SetActiveRecursively(false);
				m_PermAccTransforms[AccIndex((int)category)] = null;
			} else if (category != LiftOff.Shop.SHOP_ACCESSORIES.SHIRT) {
				return false;
			}
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Drops the temporary choice and shows the permanent accessory and texture again, or blank if
	/// no permanent texture.
	/// </summary>
	public void RevertAccessory(int category) {
		if(category != SHIRT_CATEGORY) {
		int accIndex = AccIndex(category);
		Cleanup(category, LiftOff.Shop.AccMode.TEMPORARY);
		if(m_PermAccTransforms[accIndex] != null) {
			m_PermAccTransforms[accIndex].gameObject.SetActiveRecursively(true);
		}
		}
		m_TempBodyTextures[category] = null;
		
		if(m_PermBodyTextures[category] != null) {
			SetShaderPropForAcc(categoryShaderNames[category], m_PermBodyTextures[category]);
		} else {
			SetShaderPropForAcc(categoryShaderNames[category], m_Shirt_Blank);
		}		

		
	}
	
	/// <summary>
	/// Hides and forgets a slot's accessory, destroying its renderer's material instance; returns
	/// false for the shirt or an empty slot.
	/// </summary>
	bool Cleanup(int category, LiftOff.Shop.AccMode mode) {
		if(category == SHIRT_CATEGORY) {
			return false;
		}
		int accIndex = AccIndex(category);
		Transform[] transformArray;
		if(mode == LiftOff.Shop.AccMode.TEMPORARY)
			transformArray = m_TempAccTransforms;
		else
			transformArray = m_PermAccTransforms;
		
		if(transformArray[accIndex] != null) {
			if(transformArray[accIndex].renderer != null &&
				transformArray[accIndex].renderer.material != null) {
				Destroy(transformArray[accIndex].renderer.material);
				transformArray[accIndex].renderer.material = null;
			}
			transformArray[accIndex].gameObject.SetActiveRecursively(false);
			transformArray[accIndex] = null;
			if(mode == LiftOff.Shop.AccMode.TEMPORARY)
				m_TempAccTransforms = transformArray;
			else
				m_PermAccTransforms = transformArray;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Returns false when the texture fails to load, even for geometry-only items; flag bits decide
	/// whether the texture goes on the body and whether a catalogued mesh is shown.
	/// </summary>
	public bool ApplyAccessory(ConsumableData cData, int category, LiftOff.Shop.AccMode mode) {
		string fullTexPath = "Guy/Accessories/" + cData.TexturePath;
		Texture newTex = null;
		
		if(!RuntimeLoad.AsTexture(fullTexPath, out newTex, false)) {
			return false;
		}
		
		// TEXTURE_FLAGS is a bit position; when set the texture goes on the body, otherwise the
		// slot is blanked.
		bool isTexPath = (cData.AccFlags & (1 << ConsumableData.TEXTURE_FLAGS)) > 0;
		
		SetShaderPropForAcc(categoryShaderNames[AccTexIndex(category)],
			isTexPath ? newTex : m_Shirt_Blank);
		
		// Temporary textures wait in the temp array; permanent ones also clear any temp entry.
		if(isTexPath) {
			if(mode == LiftOff.Shop.AccMode.TEMPORARY)
				m_TempBodyTextures[category] = newTex;
			else {
				m_TempBodyTextures[category] = null;
				m_PermBodyTextures[category] = newTex;
			}
		} else {
			// We need no texture for this accessory, only material swap...
			m_TempBodyTextures[category] = null;
			if(mode == LiftOff.Shop.AccMode.PERMANENT) m_PermBodyTextures[category] = m_Shirt_Blank;
		}
		
		Transform tmpAccTransform = null;
		string nameOfAccObject = OBJECT_PREFIX + cData.AssetPath;
		// The mesh is shown only when the geometry bit is set and its name is catalogued.
		bool isObjectPath = (cData.AccFlags & (1 << ConsumableData.GEOMETRY_FLAGS)) > 0;
		bool doesAccActuallyExist = m_Accessories.TryGetValue(nameOfAccObject, out tmpAccTransform);
		// The previous temporary mesh is cleared first; temporary mode hides the permanent mesh,
		// permanent mode replaces it.
		if(isObjectPath && doesAccActuallyExist) {
			Cleanup(category, LiftOff.Shop.AccMode.TEMPORARY);
			if(mode == LiftOff.Shop.AccMode.TEMPORARY) {
				m_TempAccTransforms[AccIndex(category)] = tmpAccTransform;
				if(m_PermAccTransforms[AccIndex(category)] != null)
					m_PermAccTransforms[AccIndex(category)].gameObject.SetActiveRecursively(false);
			} else {
				Cleanup(category, mode);
				m_PermAccTransforms[AccIndex(category)] = tmpAccTransform;
			}
			tmpAccTransform.gameObject.SetActiveRecursively(true);
			// The parent group is activated too, since CollectAccessoryData left the catalogued
			// nodes hidden.
			tmpAccTransform.transform.parent.gameObject.active = true;
			
			if(tmpAccTransform.renderer != null) {
				// Each mesh gets the shared accessory material with this item's texture; a mesh
				// without a renderer returns false after being shown.
				tmpAccTransform.renderer.material = m_GuyFox_Acc_Mat;
				tmpAccTransform.renderer.material.mainTexture = newTex;
			} else {
				return false;
			}
		} else if (category != SHIRT_CATEGORY) {
			// Without a shown mesh, non-shirt categories still clear the temporary slot and store
			// the lookup result, null when the name is missing.
			Cleanup(category, LiftOff.Shop.AccMode.TEMPORARY);
			if(mode == LiftOff.Shop.AccMode.TEMPORARY) {
				m_TempAccTransforms[AccIndex(category)] = tmpAccTransform;
				if(m_PermAccTransforms[AccIndex(category)] != null)
					m_PermAccTransforms[AccIndex(category)].gameObject.SetActiveRecursively(false);
			} else {
				Cleanup(category, mode);
				m_PermAccTransforms[AccIndex(category)] = tmpAccTransform;
			}
		}
		return true;
	}
}
