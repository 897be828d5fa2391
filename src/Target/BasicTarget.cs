/*
 * Builds a launch target's flower model at runtime and tints it by the color rank taken from
 * launch_vector. When the player touches it, the player rides off on an attached rocket and any
 * side rockets fire too. autoBuild makes sure a rider rocket exists. loadTargetMesh then picks a
 * model from defense, the gravity flag, the horizontal flag and how many of the four side rockets
 * are set, recolors every renderer, and starts the petal flashing for directional layouts.
 * doOnCollisionEnter does one of three things: unseals a closed flower, reports a stray rocket
 * hit, or runs the launch, which moves the rocket to the player, launches player and rockets,
 * records the force and detonates. doDetonate hands the model to an expiring holder that plays the
 * destruct animation before the base teardown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BasicTarget : FlowerTarget
{
	private const string GRAVITY_FLOWER_FILE_NAME = "gravityFlower";
	
	private const string STANDARD_FLOWER_FILE_NAME = "flower_default";

	private const string CLOSED_FLOWER_FILE_NAME = "flower_Closed";

	private const string HORIZONTAL_FLOWER_FILE_NAME = "flower_horizontal";

	private const string UD_FLOWER_FILE_NAME = "flower_upDn";

	private const string UR_FLOWER_FILE_NAME = "flower_upRt";

	private const string P1_FLOWER_FILE_NAME = "flower_1";

	private const string P3_FLOWER_FILE_NAME = "flower_3";

	private const string P4_FLOWER_FILE_NAME = "flower_4";

	private const string HOVER_ANIMATION_NAME = "float";

	private const string DETONATION_ANIMATION_NAME = "destruct";

	private const string DETONATION_EFFECT_PATH = "Flower Impact";

	private const string DEFAULT_MATERIAL_PREFIX = "lo_obj_flower_";

	private const float LAUNCH_POS_OFFSET_X = 0.0f;

	/// <summary>
	/// Height the player is moved above the flower for a non-vertical launch; it is applied with
	/// Transform.Translate, so it is measured along the player's own axes.
	/// </summary>
	private const float LAUNCH_POS_OFFSET_Y = 5.4f;

	private const float LAUNCH_POS_OFFSET_Z = 0.0f;

	/// <summary>
	/// The rocket the player rides away on. autoBuild creates it if it is missing, and it is set to
	/// null once launched, so a later collision skips the launch block.
	/// </summary>
	public BasicRocket pc_rocket;

	/// <summary>
	/// Chooses the horizontal model, the horizontal rider offsets and the input mode at launch; the
	/// gravity type forces it off.
	/// </summary>
	public bool pc_rocket_is_horizontal;
	
	/// <summary>
	/// Any value above zero loads the closed model. Any rocket hit resets it to zero and reveals
	/// the open flower.
	/// </summary>
	public int defense;

	/// <summary>
	/// Optional side rockets. Which of them are non-null in doStart decides the directional model
	/// and its rotation, and each non-null one is fired on launch.
	/// </summary>
	public BasicRocket TopRocket;
	public BasicRocket RightRocket;
	public BasicRocket BottomRocket;
	public BasicRocket LeftRocket;

	/// <summary>
	/// Gravity flowers use their own model, drop all side rockets and horizontal launch, and aim
	/// the launch along the flower's up axis.
	/// </summary>
	public bool m_IsGravityType;
	public Transform m_GravityPivot;

	/// <summary>
	/// Returns a new vector on every read, built from the same constants doStart stores in
	/// launch_position_offset.
	/// </summary>
	public static Vector3 DefaultLaunchPosOffset
	{
		get
		{
			return new Vector3(LAUNCH_POS_OFFSET_X, LAUNCH_POS_OFFSET_Y, LAUNCH_POS_OFFSET_Z);
		}
	}

	public Material ColorMat
	{
		get
		{
			return color_mat;
		}
	}

	public Renderer[] Renderers
	{
		get
		{
			return m_Renderers;
		}
	}

	/// <summary>
	/// Order matches the petal_flags indices and goes clockwise in quarter turns: a single flag at
	/// index i rotates the one-petal model by 90*i degrees about up.
	/// </summary>
	private enum PetalFlagIndex
	{
		TOP,
		RIGHT,
		BOTTOM,
		LEFT
	}
	
	#region Private & Protected Vars
	
	/// <summary>
	/// Flat list of petal pairs: each even entry is the lit object and the next one is its _OFF
	/// counterpart. FlashShooters relies on the even length.
	/// </summary>
	private GameObject[] m_ShooterPetals;
	private Transform[] m_ShooterTransforms;
	/// <summary>
	/// Flips on each flash step, so each pair alternates between its lit and unlit object.
	/// </summary>
	private bool m_ShooterIsOn;
	/// <summary>
	/// Set only when the directional branch of loadTargetMesh runs, so OnEnable restarts flashing
	/// only for those flowers.
	/// </summary>
	private bool m_ShouldFlashShooter;

	/// <summary>
	/// Stays -1 until doStart; autoBuild copies it into every child rocket's ParentInstanceId.
	/// </summary>
	private int m_InstanceId = -1;
	/// <summary>
	/// Indexed by PetalFlagIndex; written only in doStart from whether each side rocket is null.
	/// </summary>
	private bool[] petal_flags = new bool[4];
	
	private LiftOff.Defs.ColorRank m_FlowerColor;
	private Material color_mat;
	private Renderer[] m_Renderers;
	
	#endregion
	
	/// <summary>
	/// When false, loadTargetMesh stops the model's animation and turns off playAutomatically, so
	/// the flower sits still.
	/// </summary>
	public bool hover = true;
	
	/// <summary>
	/// Acts only when the pause state changes, so repeated calls with the same value neither touch
	/// the animations nor re-enter the base.
	/// </summary>
	public override void OnPause(bool pStatus)
	{
		if (m_Paused != pStatus)
		{
			Animation[] anims = GetComponentsInChildren<Animation>();
			foreach (Animation a in anims)
			{
				foreach (AnimationState animState in a)
				{
					// Speed 0 freezes every animation state in place, and speed 1 resumes it,
					// instead of stopping and rewinding.
					animState.speed = (pStatus ? 0 : 1);
				}
			}

			if (GameManager.useParticles)
			{
				ParticleEmitter[] emitters = GetComponentsInChildren<ParticleEmitter>();
				foreach (ParticleEmitter emitter in emitters)
				{
					emitter.enabled = pStatus ? false : true;
				}
			}

			base.OnPause(pStatus);
		}
	}
	
	private void Awake()
	{
	}

	/// <summary>
	/// Records this object's instance id, marks the target as a rocket flower, snapshots which side
	/// rockets are present and sets the launch offset and a score of 100.
	/// </summary>
	protected override void doStart()
	{
		m_InstanceId = GetInstanceID();
		m_Classification = Target.Type.FLOWEROCKETS;
		// Index order TOP, RIGHT, BOTTOM, LEFT must match PetalFlagIndex, because loadTargetMesh
		// turns these indices into rotations.
		petal_flags[0] = TopRocket != null;
		petal_flags[1] = RightRocket != null;
		petal_flags[2] = BottomRocket != null;
		petal_flags[3] = LeftRocket != null;
		
		launch_position_offset = new Vector3(LAUNCH_POS_OFFSET_X, LAUNCH_POS_OFFSET_Y, LAUNCH_POS_OFFSET_Z);
		
		score_ = 100;
	}

	/// <summary>
	/// Maps the current color rank to a material path; any rank not listed falls back to the
	/// charcoal material.
	/// </summary>
	protected string getTargetColorResPath()
	{
		switch (m_FlowerColor)
		{
		case LiftOff.Defs.ColorRank.CHARCOAL:
			return GlobalDefines.CHARCOAL_TARGET_MAT_FILE_NAME;
		case LiftOff.Defs.ColorRank.RED:
			return GlobalDefines.RED_TARGET_MAT_FILE_NAME;
		case LiftOff.Defs.ColorRank.BLUE:
			return GlobalDefines.BLUE_TARGET_MAT_FILE_NAME;
		case LiftOff.Defs.ColorRank.YELLOW:
			return GlobalDefines.YELLOW_TARGET_MAT_FILE_NAME;
		case LiftOff.Defs.ColorRank.WHITE:
			return GlobalDefines.WHITE_TARGET_MAT_FILE_NAME;
		default:
			return GlobalDefines.CHARCOAL_TARGET_MAT_FILE_NAME;
		}
	}
	
	/// <summary>
	/// Static form of the same mapping for callers that have a color rank but no flower instance.
	/// </summary>
	public static string getTargetColorResPath(LiftOff.Defs.ColorRank flowerColor)
	{
		switch (flowerColor)
		{
		case LiftOff.Defs.ColorRank.CHARCOAL:
			return GlobalDefines.CHARCOAL_TARGET_MAT_FILE_NAME;
		case LiftOff.Defs.ColorRank.RED:
			return GlobalDefines.RED_TARGET_MAT_FILE_NAME;
		case LiftOff.Defs.ColorRank.BLUE:
			return GlobalDefines.BLUE_TARGET_MAT_FILE_NAME;
		case LiftOff.Defs.ColorRank.YELLOW:
			return GlobalDefines.YELLOW_TARGET_MAT_FILE_NAME;
		case LiftOff.Defs.ColorRank.WHITE:
			return GlobalDefines.WHITE_TARGET_MAT_FILE_NAME;
		default:
			return GlobalDefines.CHARCOAL_TARGET_MAT_FILE_NAME;
		}
	}

	/// <summary>
	/// Checks run in priority order: closed first, then gravity, then horizontal, then the petal
	/// count. A closed flower that is also a gravity type therefore shows the closed model until it
	/// is unsealed.
	/// </summary>
	private void loadTargetMesh()
	{
		if (defense > 0)
		{
			target_mesh = Cloner.Load(CLOSED_FLOWER_FILE_NAME, m_Transform);
		}
		else if (m_IsGravityType)
		{
			target_mesh = Cloner.Load(GRAVITY_FLOWER_FILE_NAME, m_Transform);
			target_mesh.transform.localPosition = new Vector3(0.0f, -0.725f, 0.0f);
			
			// Disable rocket horizontal launch.
			pc_rocket_is_horizontal = false;

			// Disable directional launch shooters.
			TopRocket = null;
			RightRocket = null;
			BottomRocket = null;
			LeftRocket = null;
		}
		else if (pc_rocket_is_horizontal)
		{
			target_mesh = Cloner.Load(HORIZONTAL_FLOWER_FILE_NAME, m_Transform);
		}
		else
		{
			// Counts present side rockets. For example, Top and Left set gives 2, which selects
			// one of the two-petal models.
			int flags_up = 0;
			for (int i = 0; i < petal_flags.Length; ++i)
			{
				if (petal_flags[i])
				{
					flags_up++;
				}
			}
			
			// Reset before the switch so a reload, such as after unsealing, does not keep petals
			// from a previous model; the zero-petal default leaves them null.
			m_ShooterPetals = null;
			m_ShooterIsOn = false;
			switch (flags_up)
			{
			case 1:
				target_mesh = Cloner.Load(P1_FLOWER_FILE_NAME, m_Transform);
				// With one flag, the loop finds its index. For example, only BottomRocket set
				// gives BOTTOM, so the model turns 180 degrees.
				PetalFlagIndex petal_flag = PetalFlagIndex.TOP;
				for (int i = 0; i < petal_flags.Length; ++i)
				{
					if (petal_flags[i])
					{
						petal_flag = (PetalFlagIndex)i;
						break;
					}
				}
				
				if (petal_flag == PetalFlagIndex.RIGHT)
				{
					target_mesh.transform.Rotate(Vector3.up, 90.0f);
				}
				else if (petal_flag == PetalFlagIndex.BOTTOM)
				{
					target_mesh.transform.Rotate(Vector3.up, 180.0f);
				}
				else if (petal_flag == PetalFlagIndex.LEFT)
				{
					target_mesh.transform.Rotate(Vector3.up, 270.0f);
				}
				
				// Pairs of lit and _OFF objects looked up by child path; Find returning null here
				// would throw on .gameObject.
				m_ShooterPetals = new GameObject[] {
						target_mesh.transform.Find("topPetals/flowerDirectional_petal_shooter12").gameObject,
						target_mesh.transform.Find("topPetals/flowerDirectional_petal_shooter13_OFF").gameObject
				};

				break;
				
			case 2:
				// Check to see if the flags up are next to each other.
				bool combo = false;
				// Detects adjacent flags, wrapping LEFT back to TOP. Top+Right and Left+Top count
				// as adjacent, while Top+Bottom and Right+Left do not.
				for (int i = 0; i < petal_flags.Length; ++i)
				{
					if (i == petal_flags.Length - 1)
					{
						if (petal_flags[i] && petal_flags[0])
						{
							combo = true;
						}
					}
					else
					{
						if (petal_flags[i] && petal_flags[i + 1])
						{
							combo = true;
						}
					}
				}
				
				// Rotation table for adjacent pairs: Top+Right 0, Right+Bottom 90, Bottom+Left
				// 180, Left+Top 270 degrees.
				if (combo)
				{
					target_mesh = Cloner.Load(UR_FLOWER_FILE_NAME, m_Transform);
					if (petal_flags[2])
					{
						if (petal_flags[3])
						{
							target_mesh.transform.Rotate(Vector3.up, 180.0f);
						}
						else
						{
							target_mesh.transform.Rotate(Vector3.up, 90.0f);
						}
					}
					else if (petal_flags[3])
					{
						target_mesh.transform.Rotate(Vector3.up, 270.0f);
					}
					
					m_ShooterPetals = new GameObject[] {
							target_mesh.transform.Find("top/flowerDirectional_petal_shooter12").gameObject,
							target_mesh.transform.Find("top/flowerDirectional_petal_shooter17_OFF").gameObject,
							target_mesh.transform.Find("top/flowerDirectional_petal_shooter15").gameObject,
							target_mesh.transform.Find("top/flowerDirectional_petal_shooter16_OFF").gameObject
					};
				}
				else
				{
					// Opposite pairs use the straight model: Top+Bottom keeps its orientation, and
					// Right+Left is turned 90 degrees.
					target_mesh = Cloner.Load(UD_FLOWER_FILE_NAME, m_Transform);
					if (petal_flags[1] || petal_flags[3])
					{
						target_mesh.transform.Rotate(Vector3.up, 90.0f);
					}
					
					m_ShooterPetals = new GameObject[] {
							target_mesh.transform.Find("topPetals/flowerDirectional_petal_shooter12").gameObject,
							target_mesh.transform.Find("topPetals/flowerDirectional_petal_shooter15_OFF").gameObject,
							target_mesh.transform.Find("topPetals/flowerDirectional_petal_shooter14").gameObject,
							target_mesh.transform.Find("topPetals/flowerDirectional_petal_shooter16_OFF").gameObject
					};
				}
				break;
				
			case 3:
				target_mesh = Cloner.Load(P3_FLOWER_FILE_NAME, m_Transform);
				
				// Rotation follows the one missing petal: Right missing 180, Bottom missing 270,
				// Top missing 90, Left missing no turn.
				if (!petal_flags[1])
				{
					target_mesh.transform.Rotate(Vector3.up, 180.0f);
				}
				else if (!petal_flags[2])
				{
					target_mesh.transform.Rotate(Vector3.up, 270.0f);
				}
				else if (!petal_flags[0])
				{
					target_mesh.transform.Rotate(Vector3.up, 90.0f);
				}
				
				m_ShooterPetals = new GameObject[] {
						target_mesh.transform.Find("topPetals/flowerDirectional_petal_shooter12").gameObject,
						target_mesh.transform.Find("topPetals/flowerDirectional_petal_shooter16_OFF").gameObject,
						target_mesh.transform.Find("topPetals/flowerDirectional_petal_shooter14").gameObject,
						target_mesh.transform.Find("topPetals/flowerDirectional_petal_shooter17_OFF").gameObject,
						target_mesh.transform.Find("topPetals/flowerDirectional_petal_shooter15").gameObject,
						target_mesh.transform.Find("topPetals/flowerDirectional_petal_shooter18_OFF").gameObject
				};

				break;
				
			case 4:
				target_mesh = Cloner.Load(P4_FLOWER_FILE_NAME, m_Transform);
				
				m_ShooterPetals = new GameObject[] {
						target_mesh.transform.Find("topPetals/flowerDirectional_petal_shooter12").gameObject,
						target_mesh.transform.Find("topPetals/flowerDirectional_petal_shooter16_OFF").gameObject,
						target_mesh.transform.Find("topPetals/flowerDirectional_petal_shooter13").gameObject,
						target_mesh.transform.Find("topPetals/flowerDirectional_petal_shooter17_OFF").gameObject,
						target_mesh.transform.Find("topPetals/flowerDirectional_petal_shooter14").gameObject,
						target_mesh.transform.Find("topPetals/flowerDirectional_petal_shooter18_OFF").gameObject,
						target_mesh.transform.Find("topPetals/flowerDirectional_petal_shooter15").gameObject,
						target_mesh.transform.Find("topPetals/flowerDirectional_petal_shooter19_OFF").gameObject
				};
				break;
				
			// Zero petals, the only count outside 1 to 4 given four flags, gets the plain model
			// and leaves m_ShooterPetals null.
			default:
				target_mesh = Cloner.Load(STANDARD_FLOWER_FILE_NAME, m_Transform);
				break;
			}
			
			// Every non-gravity, non-horizontal, open flower starts the coroutine, even the
			// zero-petal case, which just idles each frame.
			m_ShouldFlashShooter = true;
			
			StartCoroutine(FlashShooters());
		}
		
		// The rank must be set before getTargetColorResPath is called below, since that method
		// switches on m_FlowerColor.
		m_FlowerColor = Target.GetColorRanking(launch_vector);

		RuntimeLoad.AsMaterial(this.getTargetColorResPath(), out color_mat, true);
		if (color_mat == null)
		{
			Debug.Log("BasicTarget loadTargetMesh() ERROR! - Failed to load color material at path:  " + this.getTargetColorResPath());
		}

		// Includes inactive children, so _OFF petals hidden by the flashing are tinted too. A
		// failed load leaves color_mat null, and that null is still assigned.
		m_Renderers = target_mesh.GetComponentsInChildren<Renderer>(true); 
		foreach (var item in m_Renderers)
		{
			if (item == null)
			{
				continue;
			}
			item.material = color_mat;
		}

		if (!hover && target_mesh != null)
		{
			target_mesh.animation.Stop();
			target_mesh.animation.playAutomatically = false;
		}
	}
	
	/// <summary>
	/// The order matters: destroy the old collider, ensure a rider rocket exists, let the base
	/// rebuild, then enlarge the sphere collider and swap in a freshly chosen model.
	/// </summary>
	protected override void autoBuild()
	{
		destroyCollider();
		
		// Creates the rider rocket at the flower's origin so the launch path always has a rocket
		// to hand to the player.
		if (pc_rocket == null)
		{
			GameObject rocket = new GameObject("PC Rocket");
			rocket.transform.parent = transform;
			rocket.transform.localPosition = Vector3.zero;
			rocket.AddComponent(typeof(BasicRocket));
			pc_rocket = (BasicRocket)rocket.GetComponent(typeof(BasicRocket));
		}
		
		base.autoBuild();
		
		// The cast assumes the base built a SphereCollider; any other collider type would throw
		// here.
		if (collider != null)
		{
			((SphereCollider)collider).radius = 5.0f;
		}
		
		destroyMesh();
		loadTargetMesh();
		if (target_mesh == null)
		{
			Debug.Log("BasicTarget autoBuild() ERROR - Failed to load target_mesh!!!");
		}

		// Covers the rider rocket and every side rocket under this flower, so a stray hit can be
		// reported against this flower's id.
		foreach(BasicRocket rocket in GetComponentsInChildren<BasicRocket>())
		{
			rocket.ParentInstanceId = m_InstanceId;
			// Note:  Fixing a bug where if we change our position once we are in the
			// game world we run into problems with pivot rotations, etc.
			if (rocket.transform.lossyScale != Vector3.one)
			{
				// Unparenting first makes localScale equal world scale. When the parent is
				// reassigned, Unity keeps the world transform, so the rocket ends with a lossy
				// scale of one.
				Transform parent = rocket.transform.parent;
				rocket.transform.parent = null;
				rocket.transform.localScale = Vector3.one;
				rocket.transform.parent = parent;
			}
		}
	}
	
	/// <summary>
	/// Three outcomes after the base handler: a closed flower hit by a rocket opens, a rocket that
	/// is not the player's registers a hit with the stage, and a player touch launches.
	/// </summary>
	protected override void doOnCollisionEnter(Collision collision)
	{
		base.doOnCollisionEnter(collision);
		
		BasicRocket test = (BasicRocket)collision.gameObject.GetComponent(typeof(BasicRocket));
		// Clearing defense before the closed check means the player's own rocket goes straight to
		// the launch branch instead of only unsealing the flower.
		if (test != null && GameManager.instance.current_stage.pc.players_rocket == test)
		{
			// Player rocket cancels the locked status of a flower.
			defense = 0;
		}
		
		if (defense > 0)
		{
			if (test != null)
			{
				defense = 0;
				if (defense == 0)
				{
					SoundManager.instance.createNewSFX(m_Transform, "snd_flower_bloom", true);
				}
				//desealed.
				target_mesh.transform.parent = null;
				// The closed model is detached and left to play its destruct animation and expire.
				// loadTargetMesh then builds the open model, because defense is now zero.
				target_mesh.animation.CrossFade(DETONATION_ANIMATION_NAME);
				ExpiringObject expiry = target_mesh.gameObject.AddComponent<ExpiringObject>();
				expiry.Expiry = LiftOff.Defs.ExpiryMode.ANIMATION;
				loadTargetMesh();
			}
		}
		else
		{
			// pc is non-null only when the player character itself touched the flower; rockets are
			// handled through test.
			PlayerCharacter pc = (PlayerCharacter)collision.gameObject.GetComponent(typeof(PlayerCharacter));
			if (pc == null)
			{
				if (test != null)
				{
					if (GameManager.instance.current_stage.pc.players_rocket == test)
					{
						// Detonate!!!
						test.detonate();
						
						// Set the colliding object to the player.
						pc = GameManager.instance.current_stage.pc;
						
						// Riding the player's rocket into the flower: that rocket is destroyed and
						// pc is set to the player, so the launch code below still moves the player
						// onto this flower's rocket.
						pc.FoxRideOn(null, true); 
					}
					else
					{
						// Another rocket reports hitting this flower by its owner's id. pc stays
						// null, so if the player is alive, this flower's rocket and side rockets
						// still fire without a rider.
						GameManager.instance.current_stage.AddRocketTargetCollision(test.ParentInstanceId);
					}
				}
			}
			else
			{
				// We have a sucessful flower!!!
				pc.PlayerStats.ClearStats(LiftOff.Stats.Stat.FLOWERINGS);
				
				// Check for Quick Draw Achievement
				AchievementsManager.instance.TryUnlockAchievement(FoxfireCollectible.foxFireCollectd, LiftOff.Achievements.ACID.A005_QuickDraw);
				// Reset after the achievement check so the next flower starts counting collected
				// foxfire from zero.
				FoxfireCollectible.foxFireCollectd = 0;
				
				// Reset the hud dive cooldown
				if (GameManager.instance.current_stage != null && GameManager.instance.current_stage.Hud != null)
				{
					if (PlayerData.instance.DiveOnPressOnly == true)
					{
						GameManager.instance.current_stage.Hud.WaitForRelease = true;
					}
					
					GameManager.instance.current_stage.Hud.StartDiveCooldown();
				}
				
				switch (m_FlowerColor)
				{
				case LiftOff.Defs.ColorRank.CHARCOAL:
					SoundManager.instance.createNewSFX("snd_land_black", true);
					break;
				case LiftOff.Defs.ColorRank.RED:
					SoundManager.instance.createNewSFX("snd_land_red", true);
					break;
				case LiftOff.Defs.ColorRank.BLUE:
					SoundManager.instance.createNewSFX("snd_land_blue", true);
					break;
				case LiftOff.Defs.ColorRank.YELLOW:
					SoundManager.instance.createNewSFX("snd_land_yellow", true);
					break;
				case LiftOff.Defs.ColorRank.WHITE:
					SoundManager.instance.createNewSFX("snd_land_grey", true);
					break; 
				}
			}
			
			if (GameManager.instance.current_stage != null && GameManager.instance.current_stage.pc != null  && GameManager.instance.current_stage.pc.alive)
			{
				// Two foxfire are pushed on every open hit while the player is alive, but only a
				// direct player touch pops and spawns them.
				GameManager.instance.current_stage.push_foxfire(2);
				if (pc != null)
				{
					pc.SpawnFoxFire(GameManager.instance.current_stage.pop_foxfire());
				}
			}
			
			// Note:  We need this because Fox can still collide with the flower after death...
			bool pc_alive = GameManager.instance.current_stage.pc.alive;
			if (pc_alive)
			{
				// The null check makes the launch one-shot, because pc_rocket is cleared at the
				// end of this block.
				if (pc_rocket != null)
				{
					if (pc != null)
					{
						//-- parent rocket to pc so the reference when jumping travels with the player
						pc_rocket.transform.parent = null;
						// Same unparent-and-rescale step as autoBuild, so the rocket has a world
						// scale of one before it becomes a child of the player.
						pc_rocket.transform.localScale = Vector3.one;
						pc_rocket.transform.parent = pc.gameObject.transform;

						if (pc_rocket_is_horizontal)
						{
							pc_rocket.horizontal = true;
							pc_rocket.transform.localPosition = PlayerCharacter.HorizontalRocketOffset;
							// Note:  Need this to fix the camera.
							pc.HorizontalRocket = true;
						}
						else
						{
							pc_rocket.horizontal = false;
							pc.HorizontalRocket = false;
							pc_rocket.transform.localPosition = PlayerCharacter.VerticalRocketOffset;
						}
						
						GameObject foxrider = new GameObject("Foxrider");
						foxrider.transform.parent = pc_rocket.transform;
						if (pc_rocket_is_horizontal)
						{
							foxrider.transform.localRotation = PlayerCharacter.FoxriderHorizontalLocalRotation;
							foxrider.transform.localPosition = PlayerCharacter.FoxriderHorizontalLocalOffset;
							foxrider.transform.localScale = Vector3.one;
						}
						else
						{
							foxrider.transform.localRotation = PlayerCharacter.FoxriderVerticalLocalRotation;
							foxrider.transform.localPosition = PlayerCharacter.FoxriderVerticalLocalOffset;
							foxrider.transform.localScale = Vector3.one;
							
							// Play rising sound.
							SoundManager.instance.createNewSFX(foxrider.transform, "snd_rising", true);
						}
						
						pc.FoxRideOn(foxrider);
						
						// Only a vertical launch leaves the player where they are. For any other
						// direction, the player is snapped to the flower and lifted 5.4 units
						// along their own up axis.
						if (launch_vector.normalized != Vector3.up)
						{
							pc.transform.position = gameObject.transform.position;
							pc.transform.Translate(launch_position_offset);
						}

						// Hands the player this rocket. That is how a later flower recognises the
						// player's rocket in the collision checks above.
						pc.players_rocket = pc_rocket;
		
						if (!GameManager.instance.current_stage.stage_complete)
						{
							switch (m_FlowerColor)
							{
								case LiftOff.Defs.ColorRank.CHARCOAL:
									SoundManager.instance.createNewSFX("snd_black_flowers", true);
									break;
								case LiftOff.Defs.ColorRank.RED:
									SoundManager.instance.createNewSFX("snd_red_flowers", true);
									break;
								case LiftOff.Defs.ColorRank.BLUE:
									SoundManager.instance.createNewSFX("snd_blue_flowers", true);
									break;
								case LiftOff.Defs.ColorRank.YELLOW:
									SoundManager.instance.createNewSFX("snd_yellow_flowers", true);
									break;
								case LiftOff.Defs.ColorRank.WHITE:
									SoundManager.instance.createNewSFX("snd_white_flowers", true);
									break; 
							}
						}
						
						// Clear threshold flowrings.
						GameManager.instance.current_stage.clearPassedFlowring();
						
						// Input flags depend on whether the rocket launches rigidly and whether it
						// is horizontal; a rocket that does not launch rigidly passes false for
						// both.
						if (pc_rocket.rigid_launching)
						{
							if (pc_rocket_is_horizontal)
							{
								GameManager.instance.current_stage.pc.IgnoreInput(false, true);
							}
							else
							{
								GameManager.instance.current_stage.pc.IgnoreInput(true, true);
							}
						}
						else
						{
							GameManager.instance.current_stage.pc.IgnoreInput(false, false);
						}
						if(m_IsGravityType)
						{
							// Flowerocket Gravity
							if(m_GravityPivot != null && CGameStage.PivotTracker != null)
							{
								CGameStage.PivotTracker.CurrentPivot = m_GravityPivot;
								CGameStage.PivotTracker.EndingPivotRotation = m_Transform.rotation;	
							}
							// Keeps the strength but aims along the flower's up axis. For example,
							// (0,30,0) on a flower whose up is (1,0,0) becomes (30,0,0).
							launch_vector = m_Transform.up * launch_vector.magnitude;
							pc.Launch(launch_vector, true);
						}
						else
						{
							// If we're launching horizontally, we need to be on the special
							// horizontal rocket orientation, though, so we just set it to its
							// forward... :)
							if (pc_rocket_is_horizontal && CGameStage.pc.GravityLocked)
							{
								// Same re-aim along the flower's forward axis for horizontal
								// flowers while the player is gravity locked.
								launch_vector = m_Transform.forward * launch_vector.magnitude;
							}
							
							pc.Launch(launch_vector);
						}
	
						// Jumping in the new BasicRocket sets us equal to it or set huge mass to fix pushback.
						pc_rocket.rigidbody.mass = pc.rigidbody.mass;
					}
					
					// This is the expiry of the forced rocket.
					ExpiringObject expire = pc_rocket.gameObject.AddComponent<ExpiringObject>();
					// Expires by emitter, after the player is attached and its mass copied, so the
					// rocket is cleaned up once its emitter is done.
					expire.Expiry = LiftOff.Defs.ExpiryMode.EMITTER;

					pc_rocket.SetMaterial(color_mat);
					// Launch the rocket!!!
					pc_rocket.launch(launch_vector);
									
					// Top
					if (TopRocket != null)
					{
						// Side rockets fire in the order top, bottom, right, left, each tinted
						// with this flower's color.
						FireRocket(TopRocket);
					}

					// Bottom
					if (BottomRocket != null)
					{
						FireRocket(BottomRocket);
					}

					// Right
					if (RightRocket != null)
					{
						FireRocket(RightRocket);
					}

					// Left
					if (LeftRocket != null)
					{
						FireRocket(LeftRocket);
					}

					if (GameManager.instance.current_stage != null)
					{
						// Stores the final vector, after any gravity or horizontal re-aim, plus
						// the orientation for the stage to use later.
						GameManager.instance.current_stage.last_force_applied = launch_vector;
						GameManager.instance.current_stage.LastForceByHorizontalRocket = pc_rocket_is_horizontal;
					}

					// From this point on our rocket is detached.
					pc_rocket = null;
					
					// The rocket reference is already cleared, so the flower is torn down without
					// keeping hold of the launched rocket.
					detonate();
				}
			}
		}
	}

	#region Coroutines
	
	/// <summary>
	/// Unity stops a behaviour's coroutines when its object is deactivated, so the petal flashing
	/// is restarted on re-enable.
	/// </summary>
	private void OnEnable()
	{
		if (m_ShouldFlashShooter)
		{
			StartCoroutine(FlashShooters());
		}
	}

	private IEnumerator FlashShooters()
	{
		// Runs for the object's life. Each frame it checks again, so it pauses while m_Paused is
		// set and waits while there are no petals.
		while (this != null)
		{
			// The even-length check protects the i + 1 access below, since petals are stored as
			// lit/unlit pairs.
			if (m_ShooterPetals != null
				&& m_ShooterPetals.Length % 2 == 0
				&& !m_Paused)
			{
				int i = 0;
				while(i < m_ShooterPetals.Length)
				{
					m_ShooterPetals[i].active = m_ShooterIsOn;
					m_ShooterPetals[i + 1].active = !m_ShooterIsOn;
					i += 2;
				}
	
				m_ShooterIsOn = !m_ShooterIsOn;
				
				// One flip every quarter second, so each lit petal blinks on and off at 2 Hz.
				yield return new WaitForSeconds(0.25f);
			}

			yield return null;
		}
	}
	
	#endregion

	/// <summary>
	/// Normalizes scale, sets emitter expiry, attaches a launch sound that is left in the world
	/// root and followed by a trailing seeker, then tints and launches the rocket without a vector.
	/// </summary>
	private void FireRocket(BasicRocket current_rocket)
	{	
		if (current_rocket != null)
		{
			// Detach and add movement.
			Transform detached_parent = current_rocket.transform.parent;
			// Same unparent-and-rescale step used elsewhere; the rocket goes back under its
			// original parent with a world scale of one.
			if (detached_parent != null)
			{
				current_rocket.transform.parent = null;
				current_rocket.transform.localScale = Vector3.one;
				
				current_rocket.transform.parent = detached_parent;
			}
			detached_parent = null;

			// This is the expiry of the forced rocket.
			ExpiringObject expire = current_rocket.gameObject.AddComponent<ExpiringObject>();
			expire.Expiry = LiftOff.Defs.ExpiryMode.EMITTER;
			
			// Start rocket launch sound.
			current_rocket.launch_sound = SoundManager.instance.createNewSFX(current_rocket.gameObject.transform, "snd_horizontal_rocket", false);
			if(current_rocket.launch_sound != null)
			{
				// The sound is unparented so it survives the rocket, and the seeker object keeps
				// it moving with the rocket.
				current_rocket.launch_sound.gameObject.transform.parent = null;
				TrailingExpiringObject trailobj = new GameObject("Trailing (Horizontal) Rocket Seeker").AddComponent<TrailingExpiringObject>();
				trailobj.Expiry = LiftOff.Defs.ExpiryMode.NONE;
				trailobj.TargetObject = current_rocket.gameObject;
				trailobj.SeekingObject = current_rocket.launch_sound.gameObject;
			} 

			current_rocket.SetMaterial(color_mat);
			// Launch the rocket!!!
			current_rocket.launch();
		}
	}

	/// <summary>
	/// Builds an expiring holder, moves the model and impact effect into it so they outlive this
	/// target, updates stage bookkeeping, then runs the base detonation.
	/// </summary>
	protected override void doDetonate()
	{
		GameObject expiring = new GameObject("Expiring Target");
		ExpiringObject expiry = expiring.AddComponent<ExpiringObject>();
		expiry.Expiry = LiftOff.Defs.ExpiryMode.ANIMATION;
		// The holder goes under the parent's own parent when the parent has MotionBase, otherwise
		// under the direct parent, and at the root when there is no parent.
		if (m_Transform != null && m_Transform.parent != null)
		{
			MotionBase motionParent = m_Transform.parent.GetComponent<MotionBase>();
			if (motionParent != null && motionParent.TheTransform.parent != null)
			{
				expiry.TheTransform.parent = motionParent.TheTransform.parent;
			}
			else
			{
				expiry.TheTransform.parent = m_Transform.parent;
			}
		}
		else
		{
			expiry.TheTransform.parent = null;
		}
		expiring.transform.position = this.transform.position;
		GameObject detonation = null;
		// Impact effect is optional; a failed load skips only the effect, not the model's destruct
		// animation.
		RuntimeLoad.AsGameObject(DETONATION_EFFECT_PATH, out detonation, true);
		if(detonation != null)
		{
			detonation.transform.position = this.transform.position;
			detonation.transform.parent = expiring.transform;
		}
		target_mesh.transform.parent = expiring.transform;
		target_mesh.animation.CrossFade(DETONATION_ANIMATION_NAME);
		// Cleared so nothing here touches the model after it has been handed to the expiring
		// holder.
		target_mesh = null;
		
		if (CGameStage != null)
		{
			// Only the first detonation records the last object and the player's ascent.
			if (!m_detonated)
			{
				CGameStage.SetLastObj(expiry);
				CGameStage.pc.StoreLastAscent();
			}
				
			// Objectives update only for the normal and closed-targets win conditions.
			if (CGameStage.win_condition == LiftOff.Defs.WinCondition.WIN_CONDITION_NORMAL
					|| CGameStage.win_condition == LiftOff.Defs.WinCondition.WIN_CONDITION_CLOSED_TARGETS)
			{
				CGameStage.UpdateObjectives(this.gameObject);
			}
		}
		
		base.doDetonate();
	}
}
