/*
 * Drives a multi-part boss tank. Start finds the torso, head, arm joints, muzzles and shoulder
 * cannons under an assigned or runtime-loaded model, measures arm segment and barrel lengths, and
 * sets up a capsule collider, a damage effect and shared recolorable materials. Each frame, while
 * unpaused and while the chest renderer is visible, Update plays movement clips from the parent's
 * MotionNavi and turns the head and torso toward the player. While HP is above 1, it also runs two
 * arm state machines: each waits three seconds, picks a predicted player position, slews its
 * joints toward it and fires when timing and aim agree. Damage lowers HP, launches the player, and
 * as HP falls removes the left-arm muzzles and makes the shoulder cannons dormant; the materials
 * flash on each hit and pulse at 1 HP.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Start sets this capsule's radius, height and centre, so the attribute only makes sure the
/// component exists.
/// </summary>
[RequireComponent(typeof(CapsuleCollider))]
public class UltimateTank : MonoBehaviour
{
	
	#region CONSTANTS
	
	/// <summary>
	/// Launch speed scale for both arms: flight time is estimated as distance divided by this
	/// value, so 250 units takes 2.5 seconds, and shots launch with direction times this value.
	/// </summary>
	private const float TANK_FIRING_FORCE = 100.0f;
	/// <summary>
	/// Passed as the knockback argument to every left-arm MortarShooter.FireFor call.
	/// </summary>
	private const float MORTAR_KNOCKBACK_FORCE = 25.0f;

	private const string TANK_DAMAGE_PATH = "Tanks/Effects/MegaTankPhase1 Damage";
	private const string MATERIAL_PATH = "Tanks/Materials/";
	private const string GM_MEGATANK_1SIDED = "lo_object_megatank";
	private const string GM_MEGATANK_2SIDED = "lo_object_megatank_2sided";
	private const string GM_CASTLE_1SIDED = "lo_env_castle_colored";
	private const string GM_CASTLE_2SIDED = "lo_env_castle_colored_2sided";
	private const string GM_TANK_1SIDED = "lo_object_tank";
	private const string GM_TANK_2SIDED = "lo_object_tank_2sided";
	
	/// <summary>
	/// Shader color that UpdateMaterialColors and Introduce animate; each material has it set to
	/// black as soon as it is loaded.
	/// </summary>
	private const string SHADER_COLOR_PROP = "_AdditionalColor";
	private const string INSTANCED_TAG = " (Instance)";
	
	#endregion
	
	#region MEMBERS
	
	/// <summary>
	/// Model root; if left unassigned, Start loads it at runtime under this transform, and every
	/// joint lookup is relative to it.
	/// </summary>
	public GameObject m_meshObject;
	/// <summary>
	/// Starts at 4 to match the four launchVectors entries. Damage reads entry Length - 1 - m_HP,
	/// so HP 3 after the first hit selects entry 0 and HP 0 selects entry 3.
	/// </summary>
	private int m_HP = 4;
    /// <summary>
    /// Hysteresis flag for RotateTorso: while true the torso holds still until the bearing error
    /// exceeds 10 degrees, and once turning it keeps going until the error is within 1 degree.
    /// </summary>
    private bool TorsoStaying = true;
	private Damage m_pDamageEffect;
	
	const float TURRETROTATIONDURATION = 1.0f;
	
	
	private Material m_MatMegaTank1Sided;
	private Material m_MatTank1Sided;
	private Material m_MatCastle1Sided;
	private Material m_MatMegaTank2Sided;
	private Material m_MatTank2Sided;
	private Material m_MatCastle2Sided;
	
	public MeshRenderer[] m_AllTank1Sided;
	public MeshRenderer[] m_AllTank2Sided;
	public MeshRenderer[] m_AllMegaTank1Sided;
	public MeshRenderer[] m_AllMegaTank2Sided;
	public MeshRenderer[] m_AllCastle1Sided;
	public MeshRenderer[] m_AllCastle2Sided;
	public MeshRenderer m_HeadDoubleMat;
	
	/// <summary>
	/// Seconds of hit flash left; UpdateMaterialColors counts it down and scales the tint by it,
	/// capped at 1.
	/// </summary>
	private float m_DamagedEffectTime = 0;
	
	private Transform m_Torso;

	private enum LeftArmState { Wait, Aiming };
	private float dBodyBearing;
	
	/// <summary>
	/// The left arm alternates between Wait, a three second pause, and Aiming, in which it slews
	/// its joints until it fires.
	/// </summary>
	private LeftArmState m_LeftArmState;
	private float LeftArmWaitDuration;
	/// <summary>
	/// World-space target chosen by SetLeftArmAim; m_TimeToLeftArmAimingPoint counts down the
	/// seconds until the player is predicted to be there.
	/// </summary>
	private Vector3 m_LeftArmAimingPos;
	private float m_TimeToLeftArmAimingPoint;
	
	/// <summary>
	/// Left arm chain from L_arm down to the rotating turret, found in Start; each later link is
	/// only set if every earlier one was found.
	/// </summary>
	private Transform baseTransform;
	private Transform shoulderTransform;
	private Transform elbowTransform;
	private Transform wristTransform;
	private Transform turretTransform;
	
	/// <summary>
	/// Rest-pose offsets along the base's local x axis, computed once in Start and used by
	/// AdjustLeftArmAim as a flat arm model.
	/// </summary>
	private float lBaseToTurret;
	
	/// <summary>
	/// Remaining rotation in degrees for each left-arm joint, recomputed every frame by
	/// AdjustLeftArmAim and consumed by ProcessLeftArm.
	/// </summary>
	private float dLeftArmBearing;
	
	private float dShoulderAngle;
	private float dElbowAngle;
	private float dWristAngle;
	
	private float lBaseToShoulder;
	private float lShoulderToElbow;
	private float lElbowToWrist;
	private float lWristToTurret;
	
	private enum TurretState { Stopped, Rotating, Recoiling };
	/// <summary>
	/// Turret cycle after a left-arm shot: Recoiling waits, Rotating then turns the turret a
	/// quarter turn to the next barrel face, and Stopped holds it there.
	/// </summary>
	private TurretState m_TurretState = TurretState.Stopped;
	private float m_TurretRotationDuration = 0;
	private float m_TurretRecoiling = 0;
	
	/// <summary>
	/// Barrel face in use, 0 to 3; selects the pMuzzles row, the barrelLength entry and the turret
	/// axis that must point at the target.
	/// </summary>
	private int m_CurrentRotationIndex;
    /// <summary>
    /// Muzzles indexed by [face, pair]; both muzzles of a face fire together.
    /// </summary>
    MortarShooter[,] pMuzzles = new MortarShooter[4, 2];
	/// <summary>
	/// Distance from the turret pivot to the first muzzle of each face, measured along that face's
	/// firing axis.
	/// </summary>
	private float[] barrelLength = new float[4];
	
	private enum RightArmState { Wait, Aiming };
	
	private RightArmState m_RightArmState;
	private float RightArmWaitDuration;
	private Vector3 m_RightArmAimingPos;
	private float m_TimeToRightArmAimingPoint;
	/// <summary>
	/// Copy of the right arm's rest pose under the torso. It does not move when the arm rotates, so
	/// AdjustRightArimAim measures the target in a frame that stays fixed relative to the torso.
	/// </summary>
	private GameObject m_RightarmAimingSupport;
	
	private Transform m_RightArm;
	private Transform m_RightArmElbow;
	
	private MortarShooter m_RightArmMortarShooter;
	
	/// <summary>
	/// Distance from the R_Arm pivot to the elbow, the first segment of the two-segment aim
	/// solution.
	/// </summary>
	private float m_RightArmUpperArmLength;
	private float dRightArmElbowBearing;
	private float targetRightArmElevation;
	private float targetRightArmBearing;
	/// <summary>
	/// Bearing and elevation currently applied to the right arm; each frame the arm is rebuilt from
	/// identity using these two values.
	/// </summary>
	private float RightArmBearing;
	private float RightArmElevation;
	
	private Transform m_Head;
	/// <summary>
	/// Head angles written as local Euler angles; they approach the clamped targets at a limited
	/// speed.
	/// </summary>
	private float HeadBearing;
	private float HeadElevation;
	
	private float targetHeadBearing;
	private float targetHeadElevation;
	
	private bool m_Paused = false;
	/// <summary>
	/// Start overwrites this with every Animation found in the children, so an inspector value does
	/// not survive.
	/// </summary>
	public Animation[] m_Animations;
	/// <summary>
	/// Emitters toggled by OnPause; null entries are skipped.
	/// </summary>
	public ParticleEmitter[] m_Emitters;
	
	private UltimateTankShoulderCannon m_LeftShoulderCannon;
	private UltimateTankShoulderCannon m_RightShoulderCannon;
	
	/// <summary>
	/// Chest renderer whose isVisible result gates all per-frame work in Update.
	/// </summary>
	private MeshRenderer m_VisibilityRef = null;
	private bool m_Visible = false;
	private bool m_Finished = false;
	
	private MotionNavi m_Navi = null;
	private Transform m_Transform;

	/// <summary>
	/// One upward launch for each possible HP value after a hit, chosen in Damage by the remaining
	/// HP; the last entry is also used when the player touches the tank at 1 HP or less.
	/// </summary>
	public Vector3[] launchVectors = { new Vector3(0,100,0),
		new Vector3(0,100,0), new Vector3(0,100,0), new Vector3(0,100,0)};
	
	/// <summary>
	/// Last movement mode seen, so each transition clip plays only once when the mode changes.
	/// </summary>
	public enum Movement { None, Translating, Rotating };
	private Movement m_Movement = Movement.None;
	
	#endregion
	#region PROPERTIES
	
	public int HP { get { return m_HP; } }
	
	public bool Paused { get { return m_Paused; } }
	/// <summary>
	/// Acts only on a change of state. Resuming sets every animation state's speed to 1 rather than
	/// restoring an earlier speed, and emitters stay disabled while paused.
	/// </summary>
	public void OnPause(bool pStatus)
	{
		if(m_Paused != pStatus)
		{
			if(m_Animations != null)
			{
				foreach(Animation anim in m_Animations)
				{
					foreach(AnimationState state in anim)
					{
						state.speed = (pStatus) ? 0 : 1;
					}
				}
			}
			if(m_Emitters != null)
			{
				foreach(ParticleEmitter emitter in m_Emitters)
				{
					if(emitter != null)
					{
						emitter.enabled = (pStatus) ? false : true;
					}
				}
			}
			m_Paused = pStatus;
		}
	}
	
	public bool Visible { get { return m_Visible; } }
	
	public bool Finished { get { return m_Finished; } }
	
	void DoCheckVisibility()
	{
		// If we're doing this now, don't do it again
		StopCoroutine("CheckVisibility");
		StartCoroutine("CheckVisibility");
	}
	
	/// <summary>
	/// Samples the chest renderer's visibility every frame and ends once m_Transform is null. On
	/// first enable OnEnable runs before Start has set m_Transform, so that run ends at once, and
	/// the call in Start restarts it.
	/// </summary>
	IEnumerator CheckVisibility()
	{
		while(m_Transform != null)
		{
			if(m_VisibilityRef != null)
			{
				m_Visible = m_VisibilityRef.isVisible;
			}
			yield return null;
		}
	}
	
	void OnEnable()
	{
		DoCheckVisibility();
	}
	
	#endregion
	#region RESYNC STUFF
	
	// This is the only safe way to change the navi.
	public MotionNavi Navi { 
		get { return m_Navi; } 
		set { m_Navi = value; } 
	}
	
	void Awake()
        {
        }

        // Use this for initialization
	void Start()
        {
		// The cached transform must be set first: CheckVisibility keeps looping only while it is
		// non-null, and the navi lookups read its parent.
		m_Transform = transform;
		// Loads the model under this transform if none was assigned; every Find below assumes that
		// model's hierarchy.
		if(m_meshObject == null)
		{
			RuntimeLoad.AsGameObject("Grand Marshal/UltimaTankModel", out m_meshObject, true, m_Transform);
		}
        	// Recursively get references to the tank stuff
		Transform gmRoot = m_meshObject.transform.Find("Waist/TorsoGrp");
                m_Torso = gmRoot.Find("Torso");

		Transform chest = m_Torso.Find("Chest");
		if(chest != null)
		{
			// Without a Chest child this reference stays null, m_Visible never becomes true, and
			// Update never does any work.
			m_VisibilityRef = chest.GetComponent<MeshRenderer>();
		}

		Transform leftShoulderCannon = m_Torso.Find("LeftCannon");
		if(leftShoulderCannon != null)
		{
			// An existing cannon component is reused, otherwise one is added; isLeft is only set
			// on added components, while ParentTank is set either way.
			m_LeftShoulderCannon = leftShoulderCannon.GetComponent<UltimateTankShoulderCannon>();
			if(m_LeftShoulderCannon == null)
			{
				m_LeftShoulderCannon = leftShoulderCannon.gameObject.AddComponent<UltimateTankShoulderCannon>();
				m_LeftShoulderCannon.isLeft = true;
				m_LeftShoulderCannon.ParentTank = this;
			}
			else
			{
				m_LeftShoulderCannon.ParentTank = this;
			}
		}
		Transform rightShoulderCannon = m_Torso.Find("RightCannon");
		if(rightShoulderCannon != null)
		{
			m_RightShoulderCannon = rightShoulderCannon.GetComponent<UltimateTankShoulderCannon>();
			if(m_RightShoulderCannon == null)
			{
				m_RightShoulderCannon = rightShoulderCannon.gameObject.AddComponent<UltimateTankShoulderCannon>();
				m_RightShoulderCannon.isLeft = false;
				m_RightShoulderCannon.ParentTank = this;
			}
			else
			{
				m_RightShoulderCannon.ParentTank = this;
			}
		}
				
		m_Head = m_Torso.Find("Head_all/GRP_head");
		
		baseTransform = m_Torso.Find("L_arm");
		// Each deeper joint is searched only under the previous one, so a missing link leaves the
		// rest of the left arm unset.
		if(baseTransform != null)
		{
                	shoulderTransform = baseTransform.Find("lo_Object_GMComplete05_edit:LeftArm_Bicep");
			if(shoulderTransform != null)
			{
                		elbowTransform = shoulderTransform.Find("lo_Object_GMComplete05_edit:left_forearm");
				if(elbowTransform != null)
				{
                			wristTransform = elbowTransform.Find(
						"lo_Object_GMComplete05_edit:LeftArm_Joint"
						+"/lo_Object_GMComplete05_edit:LeftArm_Tricep"
						+"/lo_Object_GMComplete05_edit:left_wrist");
					if(wristTransform != null)
					{
						turretTransform = wristTransform.Find(
							"lo_Object_GMComplete05_edit:LeftArm_Wrist"
							+"/lo_Object_GMComplete05_edit:left_turret");
						
						// Gun barrels, front, back, bottom and sides
						string[,] barrelNames = new string[4,2]{
							{"lo_Object_GMComplete05_edit:TurretGun_07/" +
								"lo_Object_GMComplete05_edit:node_gunFrontTop", 
							"lo_Object_GMComplete05_edit:TurretGun_08/" +
								"lo_Object_GMComplete05_edit:node_gunFrontBottom"
							},
							{"lo_Object_GMComplete05_edit:TurretGun_01/" +
								"lo_Object_GMComplete05_edit:node_gunBottomFront", 
							"lo_Object_GMComplete05_edit:TurretGun_02/" +
								"lo_Object_GMComplete05_edit:node_gunBottomBack"
							},
							{"lo_Object_GMComplete05_edit:GrandMarshall_02:TurretGun_03/" +
								"lo_Object_GMComplete05_edit:node_gunBackBottom", 
							"lo_Object_GMComplete05_edit:GrandMarshall_02:TurretGun_04/" +
								"lo_Object_GMComplete05_edit:node_gunBackTop"
							},
							{"lo_Object_GMComplete05_edit:TurretGun_05/" +
								"lo_Object_GMComplete05_edit:node_gunTopBack", 
							"lo_Object_GMComplete05_edit:TurretGun_06/" +
								"lo_Object_GMComplete05_edit:node_gunTopFront"
							}
						};

						// For each face, both muzzles get their existing MortarShooter or a newly
						// added one.
						for(int i = 0; i < barrelNames.GetLength(0); ++i)
						{
							for(int j = 0; j < barrelNames.GetLength(1); ++j)
							{
								Transform t = turretTransform.Find(barrelNames[i,j]);
								if(t != null)
								{
									pMuzzles[i,j] = (MortarShooter)t.GetComponent(typeof(MortarShooter));
									if(pMuzzles[i,j] == null)
                                    {
										pMuzzles[i,j] = (MortarShooter)t.gameObject.AddComponent(typeof(MortarShooter));
                                    }
								}
							}
							
							// calculate length 
							Vector3 relativePos = pMuzzles[i,0].transform.position - turretTransform.position;
							// Projects the first muzzle's offset onto the axis that face fires
							// along (forward, down, back or up), the same axes ProcessLeftArm
							// tests before firing; this needs pMuzzles[i,0] to have been found.
							switch(i)
                            {
								case 0: barrelLength[0] = Vector3.Dot(relativePos, turretTransform.forward); break;
								case 1: barrelLength[1] = Vector3.Dot(relativePos, -turretTransform.up); break;
								case 2: barrelLength[2] = Vector3.Dot(relativePos, -turretTransform.forward); break;
								case 3: barrelLength[3] = Vector3.Dot(relativePos, turretTransform.up); break;
							}

                        }
						
						// Only the x components of these base-frame positions are used. With the
						// shoulder at x 1, the elbow at 3, the wrist at 4 and the turret at 5, the
						// segment lengths are 1, 2, 1 and 1, and the base-to-turret length is 5.
						Vector3 basePos = baseTransform.InverseTransformPoint(shoulderTransform.position);
						Vector3 shoulderPos = baseTransform.InverseTransformPoint(elbowTransform.position);
						Vector3 elbowPos = baseTransform.InverseTransformPoint(wristTransform.position);
						Vector3 wristPos = baseTransform.InverseTransformPoint(turretTransform.position);

						lBaseToShoulder = Mathf.Abs(basePos.x);
						lShoulderToElbow = Mathf.Abs(shoulderPos.x - basePos.x);
						lElbowToWrist = Mathf.Abs(elbowPos.x - shoulderPos.x);
						lWristToTurret = Mathf.Abs(wristPos.x - elbowPos.x);
						
						lBaseToTurret = Mathf.Abs(wristPos.x);
					}
				}
			}
		}
		
		m_RightArm = m_Torso.Find("R_Arm");
		if(m_RightArm != null)
		{
			// The support is a new object parented to the torso with the arm's local pose, so it
			// sits where the arm rests.
			m_RightarmAimingSupport = new GameObject("RightArmAimingSupport");
            m_RightarmAimingSupport.gameObject.transform.parent = m_Torso;
    		m_RightarmAimingSupport.transform.localPosition = m_RightArm.localPosition;
    		m_RightarmAimingSupport.transform.localRotation = m_RightArm.localRotation;
            m_RightarmAimingSupport.transform.localScale = m_RightArm.localScale;

                	m_RightArmElbow = m_RightArm.Find("lo_Object_GMComplete05_edit:Shoulder_Right"
				+"/lo_Object_GMComplete05_edit:UpArm_Right"
				+"/lo_Object_GMComplete05_edit:right_forearm"
				+"/lo_Object_GMComplete05_edit:Elbow_Right"
				);
			if(m_RightArmElbow != null)
			{
                		// Upper arm length is the straight-line distance to the elbow in the arm's
                		// own frame.
                		Vector3 relativePos = m_RightArm.transform.InverseTransformPoint(m_RightArmElbow.position);
				m_RightArmUpperArmLength = relativePos.magnitude;

				Transform turret = m_RightArmElbow.Find("lo_Object_GMComplete05_edit:LowArm_Right"
					+"/lo_Object_GMComplete05_edit:right_turret"
					+"/lo_Object_GMComplete05_edit:right_turretChamber"
					+"/lo_Object_GMComplete05_edit:CannonSphere_Turret"
					+"/lo_Object_GMComplete05_edit:node_Rcannon"
				);
				
				if(turret != null)
				{
					
					m_RightArmMortarShooter = turret.gameObject.GetComponent<MortarShooter>();
                    if (m_RightArmMortarShooter == null)
						m_RightArmMortarShooter = turret.gameObject.AddComponent<MortarShooter>();
				}
			}
		}
		
		// Set up collision for the Tank.
        var cc = GetComponent<CapsuleCollider>();
        if (cc==null)
            cc = gameObject.AddComponent<CapsuleCollider>();

        if (cc)
        {
		    // With a centre 65 up and a height of 140, the capsule spans from -5 to 135 on the
		    // collider's local y axis.
		    cc.radius = 20;
		    cc.height = 140;
            cc.center = new Vector3(0, 65, 0);
        }

		Transform tChest = m_Torso.Find("Chest");
		if(tChest)
		{
			// The damage effect is cloned under the chest; Damage changes its emission rate as HP
			// falls.
			GameObject pDamageEffect = Cloner.Load(TANK_DAMAGE_PATH, tChest);
			m_pDamageEffect = pDamageEffect.GetComponent<Damage>();
		}

		// Each group gets one loaded material shared by all its listed renderers, so
		// UpdateMaterialColors and Introduce recolor a whole group with one SetColor.
		InstantiateAndReplace(MATERIAL_PATH + GM_MEGATANK_1SIDED, out m_MatMegaTank1Sided, m_AllMegaTank1Sided);
		InstantiateAndReplace(MATERIAL_PATH + GM_MEGATANK_2SIDED, out m_MatMegaTank2Sided, m_AllMegaTank2Sided);

		InstantiateAndReplace(MATERIAL_PATH + GM_TANK_1SIDED, out m_MatTank1Sided, m_AllTank1Sided);
		InstantiateAndReplace(MATERIAL_PATH + GM_TANK_2SIDED, out m_MatTank2Sided, m_AllTank2Sided);
		
		InstantiateAndReplace(MATERIAL_PATH + GM_CASTLE_1SIDED, out m_MatCastle1Sided, m_AllCastle1Sided);
		InstantiateAndReplace(MATERIAL_PATH + GM_CASTLE_2SIDED, out m_MatCastle2Sided, m_AllCastle2Sided);

		// The head renderer takes the 1-sided megatank and tank materials as its two submaterials,
		// so it flashes along with them.
		if(m_HeadDoubleMat != null)
			m_HeadDoubleMat.materials = new Material[] { m_MatMegaTank1Sided, m_MatTank1Sided };
		// The navi is taken from the parent when the parent has one; ResyncNavi can fill it in
		// later.
		if(m_Transform.parent != null)
		{
			m_Navi = m_Transform.parent.GetComponent<MotionNavi>();
		}
                
		// Get all animations
		m_Torso = gmRoot;
		// By this point m_Torso refers to the TorsoGrp group rather than the Torso child. Head,
		// torso and arm code in Update therefore measure from and rotate the group, while the
		// aiming support stays under the Torso child.
		m_Animations = GetComponentsInChildren<Animation>();
		
		// Start visibility checks
		DoCheckVisibility();
		
	} // Start()
	
	/// <summary>
	/// The tint is reset to black and the material assigned only when the load succeeds; otherwise
	/// no renderer changes. Null renderers in the list are skipped.
	/// </summary>
	void InstantiateAndReplace(string resPath, out Material mat, MeshRenderer[] applicableRenderers)
	{
		if(RuntimeLoad.AsMaterial(resPath, out mat, true))
        {
			mat.SetColor(SHADER_COLOR_PROP, Color.black);
			if(applicableRenderers != null)
			{
				foreach(MeshRenderer renderer in applicableRenderers)
				{
					if(renderer != null)
					{
						renderer.material = mat;
					}
				}
			}
        }
	}
	
	/// <summary>
	/// Fills m_Navi only when it is still null and the parent carries a MotionNavi; this method
	/// never replaces an existing navi.
	/// </summary>
	public void ResyncNavi()
	{
		if(m_Transform.parent != null)
		{
			MotionNavi tmpNavi = m_Transform.parent.GetComponent<MotionNavi>();
			if(tmpNavi != null && m_Navi == null)
			{
				m_Navi = tmpNavi;
			}
		}
	}
	
	public void DoIntroduce()
	{
		StartCoroutine(Introduce());
	}
	
	/// <summary>
	/// Runs only if the 1-sided castle material loaded. Step gains half of each frame's deltaTime,
	/// so the loop lasts about two seconds, writing the gray from MathS.SmoothStep(0.31, 0, step)
	/// to both castle materials.
	/// </summary>
	IEnumerator Introduce()
	{
		if(m_MatCastle1Sided != null)
		{
			float rgb = 0;
			float step = 0;
			float rate = 0.5f;
			Color newColor = Color.black;
			while(step < 1f)
			{
				step += Time.deltaTime * rate;
				rgb = MathS.SmoothStep(0.31f, 0f, step);
				newColor.r = newColor.g = newColor.b = rgb;
				m_MatCastle1Sided.SetColor(SHADER_COLOR_PROP, newColor);
				m_MatCastle2Sided.SetColor(SHADER_COLOR_PROP, newColor);
				yield return null;
			}
			m_MatCastle1Sided.SetColor(SHADER_COLOR_PROP, Color.black);
		}
		yield return null; // always need at least one, else collapses inline
	}
	
	#endregion
	#region METHODS
	public void GameOver()
	{
		Destroy(gameObject);
	}

	/// <summary>
	/// Picks the earliest of five predicted player positions the shot can reach in time: position i
	/// is due at i + 1 seconds and needs 1 + distance / 100 seconds. At 250 units it needs 3.5
	/// seconds, so index 3 at 4 seconds is chosen; if none qualifies, index 4 at 5 seconds is kept.
	/// The array must hold at least five entries.
	/// </summary>
	void SetRightArmAim()
	{
		
		
		Vector3[] predictedPositions = GameManager.instance.current_stage.pc.GetPredictedPositions(5);
		for(int i = 0; i < 5; ++i)
		{
			m_TimeToRightArmAimingPoint = i + 1;
			m_RightArmAimingPos = predictedPositions[i];
			
			Vector3 relativePos = m_RightArmAimingPos - m_Torso.position;
			float timeNeeded = 1 + relativePos.magnitude / TANK_FIRING_FORCE;
			if(timeNeeded <= m_TimeToRightArmAimingPoint)
			{
				break;
			}
		}
	}
	
	/// <summary>
	/// Elevation is -atan2(y, z) of the target in the support frame. Bearing is half the angle
	/// between local x and (x, distance off the x axis). That second component is a square root, so
	/// cross is never negative, and the bearing is negated whenever the target lies off the x axis.
	/// For a target at (0, 0, 10) the aim vector is (0, 10), giving bearing -45 and elevation 0.
	/// </summary>
	void AdjustRightArimAim()
	{
		Vector3 localPositionForRightArm = m_RightarmAimingSupport.transform.InverseTransformPoint(m_RightArmAimingPos);
		targetRightArmElevation = -Mathf.Rad2Deg * Mathf.Atan2(localPositionForRightArm.y, localPositionForRightArm.z);
		
		Vector2 baseVctr = new Vector2(1, 0);
		Vector2 aimVctr = new Vector2(localPositionForRightArm.x,
			Mathf.Sqrt(localPositionForRightArm.sqrMagnitude - localPositionForRightArm.x * localPositionForRightArm.x));
		targetRightArmBearing = Vector2.Angle(baseVctr, aimVctr)/2;
			
		float cross = baseVctr.x*aimVctr.y - baseVctr.y*aimVctr.x;
		if(cross > 0)
		{
			targetRightArmBearing = -targetRightArmBearing;
		}
		
		// The upper arm is placed at that bearing and the rest of the aim vector becomes the lower
		// arm; their angle, signed like the bearing, is the elbow target. Subtracting the elbow's
		// current local yaw, folded into -180..180, leaves the rotation still needed this frame.
		float theta = -Mathf.Deg2Rad * targetRightArmBearing;
		Vector2 remappedUpperArm = new Vector2(m_RightArmUpperArmLength * Mathf.Cos(theta), 
			m_RightArmUpperArmLength * Mathf.Sin(theta));
		Vector2 remappedLowerArm = aimVctr - remappedUpperArm;
		dRightArmElbowBearing = Vector2.Angle(remappedUpperArm, remappedLowerArm);	
		if(cross > 0)
		{
			dRightArmElbowBearing = -dRightArmElbowBearing;
		}
		float currAngle = (m_RightArmElbow.localEulerAngles.y > 180) ? 
			m_RightArmElbow.localEulerAngles.y - 360 : m_RightArmElbow.localEulerAngles.y;
		dRightArmElbowBearing -= currAngle;
		
	}
	
	/// <summary>
	/// Wait counts to three seconds and then picks a target. Aiming re-solves every frame and moves
	/// bearing and elevation by up to 180 degrees per second without overshooting: at 60 fps the
	/// cap is 3 degrees, so a remaining 2 degrees is covered in one step. Results are wrapped into
	/// -180..180.
	/// </summary>
	void ProcessRightArm()
	{
		switch(m_RightArmState)
		{
		case RightArmState.Wait:
			{
				RightArmWaitDuration += Time.deltaTime;
				if(RightArmWaitDuration > 3)
				{
					SetRightArmAim();
					m_RightArmState = RightArmState.Aiming;
				}
			}
			break;
		case RightArmState.Aiming:
			{
				m_TimeToRightArmAimingPoint -= Time.deltaTime;
				AdjustRightArimAim();
				float tmp = 0;
				float dBearingToTarget = targetRightArmBearing - RightArmBearing;
				if(dBearingToTarget < 0)
				{	
					tmp = -180 * Time.deltaTime;
					if(tmp < dBearingToTarget)
					{
						tmp = dBearingToTarget;
					}
				}
				else if(dBearingToTarget > 0)
				{
					tmp = 180 * Time.deltaTime;
					if(tmp > dBearingToTarget)
					{
						tmp = dBearingToTarget;
					}
				}
				if(tmp != 0)
				{
					RightArmBearing += tmp;
					RightArmBearing = ((RightArmBearing > 180) ? RightArmBearing - 360 : (RightArmBearing < -180) ? 
							RightArmBearing+360 : RightArmBearing);
				}
				
				tmp = 0;
				float dElevationToTarget = targetRightArmElevation - RightArmElevation;
				if(dElevationToTarget < 0)
				{	
					tmp = -180 * Time.deltaTime;
					if(tmp < dElevationToTarget)
					{
						tmp = dElevationToTarget;
					}
				}
				else if(dElevationToTarget > 0)
				{
					tmp = 180 * Time.deltaTime;
					if(tmp > dElevationToTarget)
					{
						tmp = dElevationToTarget;
					}
				}
				if(tmp != 0)
				{
					RightArmElevation += tmp;
					RightArmElevation = ((RightArmElevation > 180) ? RightArmElevation - 360 : (RightArmElevation < -180) ? RightArmElevation+360 : RightArmElevation);
				}
				
				// The following transformations are on globally transformed object so should be done in world space
				m_RightArm.localRotation = Quaternion.identity;
				// The axis is read after the reset and before the bearing turn, so elevation
				// always tilts about the arm's rest right axis.
				Vector3 elevationAxis = m_RightArm.transform.right;
				m_RightArm.Rotate(m_RightArm.up, RightArmBearing);
				m_RightArm.Rotate(elevationAxis, RightArmElevation, Space.World);
				
				// The elbow delta is recomputed from the elbow's current angle each frame, so it
				// shrinks as the elbow turns.
				tmp = 0;
 				if(dRightArmElbowBearing < 0)
				{	
					tmp = -180 * Time.deltaTime;
					if(tmp < dRightArmElbowBearing)
					{
						tmp = dRightArmElbowBearing;
					}
				}
				else if(dRightArmElbowBearing > 0)
				{
					tmp = 180 * Time.deltaTime;
					if(tmp > dRightArmElbowBearing)
					{
						tmp = dRightArmElbowBearing;
					}
				}
				if(tmp != 0)
				{
					m_RightArmElbow.Rotate(Vector3.up, tmp, Space.Self);
				}
				
				// timeError compares the seconds left before the player reaches the point with the
				// flight time. Below -0.05 the point can no longer be reached in time and a new
				// one is picked. Within 0.05 the arm fires once the shooter's right axis is within
				// 5 degrees of the target; above that it keeps aiming.
				Vector3 relativePos = m_RightArmAimingPos - m_RightArmMortarShooter.transform.position;
				float timeNeeded = relativePos.magnitude / TANK_FIRING_FORCE;
				float timeError = m_TimeToRightArmAimingPoint - timeNeeded;
				if(timeError <= -0.05f)
				{
					SetRightArmAim();
				}
				else if(timeError <= 0.05f)
				{
					float angle = Vector3.Angle(relativePos, m_RightArmMortarShooter.transform.right);
					bool isAimed = angle < 5;
					if(isAimed)
					{
						// The shot is a new object with a TornadoBooster and a Projectile,
						// launched without gravity at 100 times the unit direction; firing returns
						// the arm to Wait with its timer cleared.
						GameObject thePrefab = new GameObject("projectile");
                        thePrefab.transform.position = m_RightArmMortarShooter.transform.position;  
                        TornadoBooster boosterComponent = thePrefab.AddComponent<TornadoBooster>();
                        boosterComponent.launch_range_x = Vector2.zero;
                          boosterComponent.launch_range_y = new Vector2(50, 50);
                        boosterComponent.launch_range_z = Vector2.zero;
                        boosterComponent.liftingPower = 1;
                        boosterComponent.angularSpeed = 360;
                        boosterComponent.finishingRotationOffset = 90;
						Projectile rocket = thePrefab.AddComponent<Projectile>();
						relativePos.Normalize();
						rocket.Rotated = false;
						rocket.useGravity = false;
						rocket.Launch(TANK_FIRING_FORCE * relativePos);
						m_RightArmState = RightArmState.Wait;
						RightArmWaitDuration = 0;
					}
				}

			}
			break;
		}
		
	}
	
	/// <summary>
	/// Same selection as SetRightArmAim, except flight time is distance / 100 with no extra second:
	/// at 250 units it needs 2.5 seconds, so index 2 at 3 seconds is chosen.
	/// </summary>
	void SetLeftArmAim()
	{
		Vector3[] predictedPositions = GameManager.instance.current_stage.pc.GetPredictedPositions(5);
		for(int i = 0; i < 5; ++i)
		{
			m_TimeToLeftArmAimingPoint = 1 + i;
			m_LeftArmAimingPos = predictedPositions[i];
			
			Vector3 relativePos = m_LeftArmAimingPos - m_Torso.position;
			float timeNeeded = relativePos.magnitude / TANK_FIRING_FORCE;
			if(timeNeeded <= m_TimeToLeftArmAimingPoint)
			{
				break;
			}
		}

	}
	
	/// <summary>
	/// Works in the base frame. The bearing is the angle from local forward to the target's (z, y)
	/// projection, positive when y is zero or below, and is applied about the base's x axis. The
	/// base turns every frame, so the value is a remaining delta.
	/// </summary>
	void AdjustLeftArmAim()
	{
		Vector3 localPositionForLeftArm = baseTransform.InverseTransformPoint(m_LeftArmAimingPos);
		Vector2 baseVctr = new Vector2(Vector3.forward.z, Vector3.forward.y);
		Vector2 aimVctr = new Vector2(localPositionForLeftArm.z, localPositionForLeftArm.y);
		float bearingToTargetFromFront = Vector2.Angle(baseVctr, aimVctr);
		float cross = baseVctr.y*aimVctr.x - baseVctr.x*aimVctr.y;
		if(cross >= 0)
		{
			dLeftArmBearing = bearingToTargetFromFront;
		}
		else
		{
			dLeftArmBearing = -bearingToTargetFromFront;
		}

		Vector2 frontArmForwardVctr = new Vector2(localPositionForLeftArm.y, localPositionForLeftArm.z);
		Vector2 shoulderToElbowVctr = new Vector2(localPositionForLeftArm.x, frontArmForwardVctr.magnitude);
		
		// The lateral offset beyond the turret's rest reach is set against the in-plane distance,
		// and the resulting shoulder and elbow targets have opposite signs. When the offset equals
		// the distance, halfTheta is π/4, so the shoulder target is -20 and the elbow target 40.
		float halfTheta = Mathf.Atan2(shoulderToElbowVctr.x - lBaseToTurret, shoulderToElbowVctr.y); // always within half PI
		float shoulderAngle /* 0-90 */ = -(halfTheta/(0.5f*Mathf.PI)) * 40; // maximum rotation 40 degrees
		float elbowAngle /* 0-90 */ = (halfTheta/(0.5f*Mathf.PI)) * 80; // maximum rotation 80 degrees

		// Current yaws are folded from 0..360 into -180..180 so the subtraction gives a signed
		// delta.
		float currShoulderAngle = (shoulderTransform.localEulerAngles.y > 180) ? 
			shoulderTransform.localEulerAngles.y - 360 : shoulderTransform.localEulerAngles.y;
		float currElbowAngle = (elbowTransform.localEulerAngles.y > 180) ? 
			elbowTransform.localEulerAngles.y - 360 : elbowTransform.localEulerAngles.y;
		
		dShoulderAngle = (shoulderAngle - currShoulderAngle);
		// elbow affects rotation of wrist angle
		dElbowAngle = (elbowAngle - currElbowAngle);

		// Rebuilds the arm in the same 2D (lateral, in-plane distance) frame. It starts from the
		// wrist-to-turret segment turned by the wrist's current yaw. Each step appends the next
		// segment toward the base and rotates by the target elbow angle, then the target shoulder
		// angle. posRightArm ends at the wrist joint and wristToTurretVctr at the turret.
		Vector2 wristToTurretVctr = new Vector2(-lWristToTurret, 0);
		float wristAngle = (Mathf.Deg2Rad * wristTransform.localEulerAngles.y);
		wristToTurretVctr = new Vector2(
			Mathf.Cos(wristAngle) * wristToTurretVctr.x + Mathf.Sin(wristAngle) * wristToTurretVctr.y,
			-Mathf.Sin(wristAngle) * wristToTurretVctr.x + Mathf.Cos(wristAngle) * wristToTurretVctr.y);
		Vector2 posRightArm = new Vector2(-lElbowToWrist, 0);
		wristToTurretVctr += posRightArm;

		float elbowAngleInRad = (Mathf.Deg2Rad * elbowAngle);
		
		posRightArm = new Vector2(
			Mathf.Cos(elbowAngleInRad) * posRightArm.x + Mathf.Sin(elbowAngleInRad) * posRightArm.y,
			-Mathf.Sin(elbowAngleInRad) * posRightArm.x + Mathf.Cos(elbowAngleInRad) * posRightArm.y);
		
		wristToTurretVctr = new Vector2(
			Mathf.Cos(elbowAngleInRad) * wristToTurretVctr.x + Mathf.Sin(elbowAngleInRad) * wristToTurretVctr.y,
			-Mathf.Sin(elbowAngleInRad) * wristToTurretVctr.x + Mathf.Cos(elbowAngleInRad) * wristToTurretVctr.y);
		
		Vector2 posUpperArmAfterRotation = new Vector2(-lShoulderToElbow, 0);
		
		posRightArm += posUpperArmAfterRotation;
		wristToTurretVctr += posUpperArmAfterRotation;

		float leftArmAngleInRad = (Mathf.Deg2Rad * shoulderAngle);
		
		posUpperArmAfterRotation = new Vector2(
			Mathf.Cos(leftArmAngleInRad) * posUpperArmAfterRotation.x + 
			Mathf.Sin(leftArmAngleInRad) * posUpperArmAfterRotation.y,
			-Mathf.Sin(leftArmAngleInRad) * posUpperArmAfterRotation.x + 
			Mathf.Cos(leftArmAngleInRad) * posUpperArmAfterRotation.y);
		
		posRightArm = new Vector2(
			Mathf.Cos(leftArmAngleInRad) * posRightArm.x + Mathf.Sin(leftArmAngleInRad) * posRightArm.y,
			-Mathf.Sin(leftArmAngleInRad) * posRightArm.x + Mathf.Cos(leftArmAngleInRad) * posRightArm.y);
		
		wristToTurretVctr = new Vector2(
			Mathf.Cos(leftArmAngleInRad) * wristToTurretVctr.x + 
			Mathf.Sin(leftArmAngleInRad) * wristToTurretVctr.y,
			-Mathf.Sin(leftArmAngleInRad) * wristToTurretVctr.x + 
			Mathf.Cos(leftArmAngleInRad) * wristToTurretVctr.y);

		Vector2 posBaseArm = new Vector2(lBaseToShoulder, 0);
		posRightArm += posBaseArm;
		wristToTurretVctr += posBaseArm;
		
		// The wrist delta is the angle between wrist-to-turret and wrist-to-target, minus the
		// angle whose cosine is lWristToTurret over the wrist-to-target distance, converted to
		// degrees.
		Vector2 wristAimVctr = wristToTurretVctr - posRightArm;
		Vector2 wristTarVctr = shoulderToElbowVctr - posRightArm;
		
		float wristBearingToTarget = Vector2.Angle(wristTarVctr, wristAimVctr);	
		float currWristAngle = 57.29578f * Mathf.Acos(lWristToTurret/wristTarVctr.magnitude);
		dWristAngle = wristBearingToTarget - currWristAngle;
	}
	
	/// <summary>
	/// Runs the turret cycle first, then the arm. Rotating interpolates the turret's x rotation
	/// from rotations[index] to rotations[index + 1] as the remaining time falls: with index 1 and
	/// 0.25 seconds left, the angle is -180×0.75 + -90×0.25 = -157.5. When time runs out the turret
	/// snaps to the end angle and the index advances modulo 4, so index + 1 never exceeds 4.
	/// </summary>
	void ProcessLeftArm()
	{
		switch(m_TurretState)
		{
		case TurretState.Stopped:
			break;
		case TurretState.Rotating:
			{
				float[] rotations = {0,-90,-180,-270,-360};
				float from = rotations[m_CurrentRotationIndex];
				float to = rotations[m_CurrentRotationIndex + 1];
				m_TurretRotationDuration -= Time.deltaTime;
				if(m_TurretRotationDuration <= 0)
				{
					turretTransform.localRotation = Quaternion.Euler(to,0,0);
					m_CurrentRotationIndex = (m_CurrentRotationIndex + 1)%4;
					m_TurretState = TurretState.Stopped;
				}
				else
				{
					float t = m_TurretRotationDuration/TURRETROTATIONDURATION;
					turretTransform.localRotation = Quaternion.Euler(to*(1-t)+from*t,0,0);
				}
			}
			break;
		case TurretState.Recoiling:
			{
				m_TurretRecoiling += Time.deltaTime;
				if(m_TurretRecoiling > TURRETROTATIONDURATION)
				{
					m_TurretState = TurretState.Rotating;
				}
			}
			break;
		default:
			break;
		}

		// The arm runs independently of the turret state, so after its three second wait it can
		// aim again while the turret is still turning.
		switch(m_LeftArmState)
		{

		case LeftArmState.Wait:
			{
				LeftArmWaitDuration += Time.deltaTime;
				if(LeftArmWaitDuration > 3)
				{
					SetLeftArmAim();
					m_LeftArmState = LeftArmState.Aiming;
					LeftArmWaitDuration = 0;
				}
			}
			break;
		case LeftArmState.Aiming:
			{
					
				m_TimeToLeftArmAimingPoint -= Time.deltaTime;
				AdjustLeftArmAim();
				
				// Joint deltas are applied at capped rates per second without overshooting:
				// bearing at 90 about the base's x axis, shoulder at 40, elbow and wrist at 80
				// about their local y axes.
				float tmp = 0;
				if(dLeftArmBearing < 0)
				{
					tmp = -90 * Time.deltaTime;
					if(tmp < dLeftArmBearing)
					{
						tmp = dLeftArmBearing;
					}
				}
				else if(dLeftArmBearing > 0)
				{
					tmp = 90 * Time.deltaTime;
					if(tmp > dLeftArmBearing)
					{
						tmp = dLeftArmBearing;
					}
				}
				if(tmp != 0)
				{
					baseTransform.Rotate(Vector3.right, tmp);
				}
				
				tmp = 0;
				if(dShoulderAngle < 0)
				{
					tmp = -40 * Time.deltaTime;
					if(tmp < dShoulderAngle)
					{
						tmp = dShoulderAngle;
					}
				}
				else if(dShoulderAngle > 0)
				{
					tmp = 40 * Time.deltaTime;
					if(tmp > dShoulderAngle)
					{
						tmp = dShoulderAngle;
					}
				}
				if(tmp != 0)
				{
					shoulderTransform.Rotate(Vector3.up, tmp);
				}
				
				
				tmp = 0;
				if(dElbowAngle < 0)
				{
					tmp = -80 * Time.deltaTime;
					if(tmp < dElbowAngle)
					{
						tmp = dElbowAngle;
					}
				}
				else if(dElbowAngle > 0)
				{
					tmp = 80 * Time.deltaTime;
					if(tmp > dElbowAngle)
					{
						tmp = dElbowAngle;
					}
				}
				if(tmp != 0)
				{
					elbowTransform.Rotate(Vector3.up, tmp);
				}
				
				tmp = 0;
				if(dWristAngle < 0)
				{
					tmp = -80 * Time.deltaTime;
					if(tmp < dWristAngle)
					{
						tmp = dWristAngle;
					}
				}
				else if(dWristAngle > 0)
				{
					tmp = 80 * Time.deltaTime;
					if(tmp > dWristAngle)
					{
						tmp = dWristAngle;
					}
				}
				if(tmp != 0)
				{
					wristTransform.Rotate(Vector3.up, tmp);
				}
				
				// Flight time subtracts the current face's barrel length, since the shot leaves
				// from the muzzle; the timing tolerance is the same as the right arm's.
				Vector3 relativePos = m_LeftArmAimingPos - turretTransform.position;
				float timeNeeded = (relativePos.magnitude - barrelLength[m_CurrentRotationIndex])/ TANK_FIRING_FORCE;
				float timeError = m_TimeToLeftArmAimingPoint - timeNeeded;
				if(timeError <= -0.05f)
				{
					SetLeftArmAim();
				}
				else if(timeError <= 0.05f)
				{
					bool isAimed = false;
						// The axis that must face the target within 5 degrees depends on the face
						// (forward, down, back or up), the same axes used for barrelLength in
						// Start.
						switch(m_CurrentRotationIndex)
						{
							case 0:
								{
									float angle = Vector3.Angle(relativePos, turretTransform.forward);
									isAimed = angle < 5;
									if(isAimed)
									{
										relativePos.Normalize();
										pMuzzles[0,0].FireFor(relativePos, MORTAR_KNOCKBACK_FORCE, TANK_FIRING_FORCE);
										pMuzzles[0,1].FireFor(relativePos, MORTAR_KNOCKBACK_FORCE, TANK_FIRING_FORCE);
									}
								}
								break;
							case 1:
								{
									float angle = Vector3.Angle(relativePos, -turretTransform.up);
									isAimed = angle < 5;
									if(isAimed)
									{
										relativePos.Normalize();
										pMuzzles[1,0].FireFor(relativePos, MORTAR_KNOCKBACK_FORCE, TANK_FIRING_FORCE);
										pMuzzles[1,1].FireFor(relativePos, MORTAR_KNOCKBACK_FORCE, TANK_FIRING_FORCE);
									}
								}
								break;
							case 2:
								{
									float angle = Vector3.Angle(relativePos, -turretTransform.forward);
									isAimed = angle < 5;
									if(isAimed)
									{
										relativePos.Normalize();
										pMuzzles[2,0].FireFor(relativePos, MORTAR_KNOCKBACK_FORCE, TANK_FIRING_FORCE);
										pMuzzles[2,1].FireFor(relativePos, MORTAR_KNOCKBACK_FORCE, TANK_FIRING_FORCE);
									}
								}
								break;
							case 3:
								{
									float angle = Vector3.Angle(relativePos, turretTransform.up);
									isAimed = angle < 5;
									if(isAimed)
									{
										relativePos.Normalize();
										pMuzzles[3,0].FireFor(relativePos, MORTAR_KNOCKBACK_FORCE, TANK_FIRING_FORCE);
										pMuzzles[3,1].FireFor(relativePos, MORTAR_KNOCKBACK_FORCE, TANK_FIRING_FORCE);
									}
								}
								break;
						}
					// A shot starts the recoil-then-rotate cycle with a full one-second turn and
					// sends the arm back to Wait.
					if(isAimed)
					{
						m_TurretState = TurretState.Recoiling;
						m_TurretRotationDuration = TURRETROTATIONDURATION;
						m_LeftArmState = LeftArmState.Wait;
						
					}
				}
			}
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Turns m_Torso toward the player in the horizontal plane at 10 degrees per second. The angle
	/// between the torso's forward and the player direction is capped at 45, signed by the cross
	/// product, then reduced by the torso's current local yaw. With the player 30 degrees off and a
	/// yaw of 0, the delta is 30, above the 10 degree start threshold, so turning begins and
	/// continues until the delta is within 1 degree.
	/// </summary>
	void RotateTorso()
	{
		if(GameManager.instance.current_stage.pc != null)
		{
			Vector3 relativePos = GameManager.instance.current_stage.pc.transform.position 
					- m_Torso.position;
			Vector2 headForwardVctr = new Vector2(m_Torso.forward.z, m_Torso.forward.x);
			Vector2 charDirVctr = new Vector2(relativePos.z, relativePos.x);
			float DbodyBearing =  Vector2.Angle(headForwardVctr, charDirVctr);
            
			if (DbodyBearing>45.0f)
			{
				DbodyBearing = 45.0f;
			}

			float cross = headForwardVctr.y*charDirVctr.x - headForwardVctr.x*charDirVctr.y;
			if(cross > 0)
			{
				dBodyBearing = -DbodyBearing;
			}
			else
			{
				dBodyBearing = DbodyBearing;
			}
            
			dBodyBearing -= (m_Torso.localEulerAngles.y > 180) ? 
				m_Torso.localEulerAngles.y - 360 : m_Torso.localEulerAngles.y;
				
            if (TorsoStaying)
            {
                // Only start turning if is going to turn something signifcantly
                if (dBodyBearing > 10.0f || dBodyBearing < -10.0f)
                {
                    TorsoStaying = false;
                }
                else
                {
                    dBodyBearing = 0.0f;
                }
            }
            else
            {
                // Only stop turning once head facing forward at dead centre
                if (dBodyBearing > -1.0f && dBodyBearing < 1.0f)
                {
                    TorsoStaying = true;
                }
            }

			float tmp = 0;
			if(dBodyBearing < 0)
			{
				tmp = -10 * Time.deltaTime;
				if(tmp < dBodyBearing)
				{
					tmp = dBodyBearing;
				}
			}
			else if(dBodyBearing > 0)
			{
				tmp = 10 * Time.deltaTime;
				if(tmp > dBodyBearing)
				{
					tmp = dBodyBearing;
				}
			}
			if(tmp != 0)
			{
				m_Torso.Rotate(Vector3.up, tmp, Space.Self);
			}
		}
	}
	
	/// <summary>
	/// Unlike the torso, the head uses absolute targets. Bearing is measured from the torso's
	/// forward and capped at 80. Elevation is -atan2(height difference, horizontal distance),
	/// clamped to -60..30, so a player 20 below and 20 away gives 45, which is clamped to 30.
	/// Elevation moves at 45 and bearing at 90 degrees per second.
	/// </summary>
	void RotateHead()
	{	
		if(GameManager.instance.current_stage.pc != null)
		{
			Vector3 relativePos = GameManager.instance.current_stage.pc.transform.position - m_Head.position;
			Vector2 headForwardVctr = new Vector2(m_Torso.forward.z, m_Torso.forward.x);
			Vector2 charDirVctr = new Vector2(relativePos.z, relativePos.x);
			float DtargetHeadBearing =  Vector2.Angle(headForwardVctr, charDirVctr);
			if (DtargetHeadBearing>80.0f)
			{
				DtargetHeadBearing = 80.0f;
			}			
			float cross = headForwardVctr.y*charDirVctr.x - 
					headForwardVctr.x*charDirVctr.y;
			if(cross > 0)
			{
				targetHeadBearing = -DtargetHeadBearing;
			}
			else
			{
				targetHeadBearing = DtargetHeadBearing;
			}
			targetHeadElevation = -Mathf.Rad2Deg * Mathf.Atan2(relativePos.y, charDirVctr.magnitude);

			if (targetHeadElevation>30.0f)
			{
				targetHeadElevation = 30.0f;
			}
			else if (targetHeadElevation<-60.0f)
			{
				targetHeadElevation = -60.0f;
			}
			float tmp = 0;
			float dHeadAngle = targetHeadElevation - HeadElevation;
			if(dHeadAngle < 0)
			{
				tmp = -45 * Time.deltaTime;
				if(tmp < dHeadAngle)
				{
					tmp = dHeadAngle;
				}
			}
			else if(dHeadAngle > 0)
			{
				tmp = 45 * Time.deltaTime;
				if(tmp > dHeadAngle)
				{
					tmp = dHeadAngle;
				}
			}
			if(tmp != 0)
			{
				HeadElevation += tmp;
			}
			
			tmp = 0;
			float dHeadBearing = targetHeadBearing - HeadBearing;
			if(dHeadBearing < 0)
			{	
				tmp = -90 * Time.deltaTime;
				if(tmp < dHeadBearing)
				{
					tmp = dHeadBearing;
				}
			}
			else if(dHeadBearing > 0)
			{
				tmp = 90 * Time.deltaTime;
				if(tmp > dHeadBearing)
				{
					tmp = dHeadBearing;
				}
			}
			if(tmp != 0)
			{
				HeadBearing += tmp;
			}

			m_Head.localEulerAngles = new Vector3(HeadElevation, HeadBearing, 0);
		}
		
	}
	
	// Update is called once per frame
	void Update()
	{
		
		
		// Nothing runs while paused or while the chest renderer is offscreen, including the hit
		// flash.
		if(!m_Paused && m_Visible)
		{
			if(m_HP > 0)
			{
				// A transition clip plays once on entering a mode, then the looping clip starts
				// once nothing is playing; when the navi is neither translating nor rotating, the
				// mode is left unchanged.
				if(m_Navi != null)
				{
					if(m_Navi.translating)
					{
						if(m_Movement != Movement.Translating)
						{
							m_Movement = Movement.Translating;
							m_meshObject.animation.Play("Idling To Moving");
						}
						else if(!m_meshObject.animation.isPlaying)
						{
							m_meshObject.animation.Play("Moving");
						}
					}
					else if(m_Navi.rotating)
					{
						if(m_Movement != Movement.Rotating)
						{
							m_Movement = Movement.Rotating;
							m_meshObject.animation.Play("Moving To Idling");
						}
						else if(!m_meshObject.animation.isPlaying)
						{
							m_meshObject.animation.Play("Idling");;
						}
					}
				} 
				
				RotateHead();
				RotateTorso();
                if (m_HP>1)
                {
				    ProcessLeftArm();
				    ProcessRightArm();
                }
			}
			// Runs even at 0 HP, so the flash from the final hit still fades.
			UpdateMaterialColors();
		}
	} // Update()
	
	/// <summary>
	/// Counts the flash down and writes a gray of 144/255 times the remaining time, capped at 1, to
	/// every loaded material; 0.5 seconds left gives about 0.28. At HP 1 the timer restarts at 1
	/// once it reaches zero, so the tint pulses about every second.
	/// </summary>
	void UpdateMaterialColors()
	{
		if(m_DamagedEffectTime > 0)
		{
			m_DamagedEffectTime -= Time.deltaTime;
			if(m_DamagedEffectTime < 0)
			{
				m_DamagedEffectTime = 0;
			}
			float rgb = 144.0f/255.0f * ((m_DamagedEffectTime > 1) ? 1 : m_DamagedEffectTime);
			Color newColor = new Color(rgb, rgb, rgb);
			if(m_MatMegaTank1Sided != null)
			{
				m_MatMegaTank1Sided.SetColor(SHADER_COLOR_PROP, newColor);
			}
			if(m_MatMegaTank2Sided != null)
			{
				m_MatMegaTank2Sided.SetColor(SHADER_COLOR_PROP, newColor);
			}
			if(m_MatTank1Sided != null)
			{
				m_MatTank1Sided.SetColor(SHADER_COLOR_PROP, newColor);
			}
			if(m_MatTank2Sided != null)
			{
				m_MatTank2Sided.SetColor(SHADER_COLOR_PROP, newColor);
			}
			if(m_MatCastle1Sided != null)
			{
				m_MatCastle1Sided.SetColor(SHADER_COLOR_PROP, newColor);
			}
			if(m_MatCastle2Sided != null)
			{
				m_MatCastle2Sided.SetColor(SHADER_COLOR_PROP, newColor);
			}
		}
		else
		{
			if(m_HP == 1)
			{
				m_DamagedEffectTime = 1.0f;
			}
		}
	}

	/// <summary>
	/// Above 1 HP, any contact by the player character costs a hit. At 1 HP or less, only the
	/// player's own rocket causes a hit, or a player carrying a rocket, which is detonated. A
	/// touching player is launched with the last launchVectors entry whether or not a hit occurred.
	/// </summary>
	void OnCollisionEnter(Collision collision)
    {
		if(m_HP > 1)
		{
			PlayerCharacter pc = collision.gameObject.GetComponent<PlayerCharacter>();
			if(pc != null)
			{
				this.Damage();
			}
		}
		else
		{
			BasicRocket rocket = collision.gameObject.GetComponent<BasicRocket>();
			if(rocket != null)
			{
				if(rocket == GameManager.instance.current_stage.pc.players_rocket)
				{
					// kill the tank
					this.Damage();
				}
			}
			
			PlayerCharacter pc = collision.gameObject.GetComponent<PlayerCharacter>();
			if(pc != null)
			{
				if(pc.players_rocket != null)
				{
					pc.players_rocket.detonate();
					this.Damage();
				}
				// kill the player
				GameManager.instance.current_stage.pc.ApplyUpwardForce(
					launchVectors[launchVectors.Length - 1], true);
			}
		}
    }

	/// <summary>
	/// Public entry point to Damage for other components.
	/// </summary>
	public void DoDamage()
	{
		this.Damage();
	}
	
	/// <summary>
	/// Each hit restarts the flash, lowers HP without going below 0, launches the player with the
	/// entry for the new HP, and reports the new HP to the boss fight if one exists.
	/// </summary>
	private void Damage()
	{
		m_DamagedEffectTime = 1.0f;
		--m_HP;
		m_HP = Mathf.Max(m_HP, 0);
		GameManager.instance.current_stage.pc.ApplyUpwardForce(
			launchVectors[launchVectors.Length - 1 - m_HP], true);
		
		if(GameManager.instance.current_stage.BossFight != null)
		{
			GameManager.instance.current_stage.BossFight.UltimaHPChange(m_HP);	
		}
		
		// At 3, the damage effect's emission rate is set. At 2 and 1, the rate changes again,
		// every left-arm muzzle component is destroyed and both shoulder cannons go dormant. At 0,
		// an achievement unlock is attempted.
		switch(m_HP)
		{
		case 3:
			{
				if(m_pDamageEffect != null)
				{
					m_pDamageEffect.SetEmissionRate(2.0f,3.0f);
				}
			}
		break;
		case 1:
		case 2:
			{
				if(m_pDamageEffect != null)
				{
					m_pDamageEffect.SetEmissionRate(1.0f,2.0f);
				}
				
				for(int i = 0; i < 4; ++i)
				{
					for(int j = 0; j < 2; ++j)
					{
						if(pMuzzles[i,j] != null)
						{
							Destroy(pMuzzles[i,j]);
						}
					}
				}
				
				
				if(m_LeftShoulderCannon != null)
				{
					m_LeftShoulderCannon.Dormant = true;
				}
				if(m_RightShoulderCannon != null)
				{
					m_RightShoulderCannon.Dormant = true;
				}
				
			}
		break;
		case 0:
			{
				AchievementsManager.instance.TryUnlockAchievement(LiftOff.Achievements.ACID.A024_GrandFinale);
			}
		break;
		}
	}
	#endregion

}
