/*
 * Drives a boss tank through six damage states split across two phase behaviours, changing its
 * movement animation and navigation speeds with each hit. Awake finds or adds the two phase
 * components, disables both, and takes a MotionNavi from the parent if there is one. Start loads
 * the model, adds exhaust smoke, scales the structural parts, assigns two materials, enables phase
 * one and starts a per-frame visibility loop. That loop enables the current phase when a reference
 * renderer comes on screen and disables it when it goes off. Damaged advances the state and starts
 * a one-second flash that Update fades out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ExecuteInEditMode makes Awake, OnEnable, Start and Update run in the editor as well, so the
/// model load and material setup in Start also happen outside play mode.
/// </summary>
[RequireComponent(typeof(SphereCollider))]
[ExecuteInEditMode]
public class MegaTank : MonoBehaviour
{
    // PATH CONSTANTS

    private const string TANK_EXPLOSION_PATH = "Tanks/Tank Explosion";

    public float ShockWaveRadius = 5f;
    public float ShockWaveSpeed = 5f;

    /// <summary>
    /// applyTankNavSpeeds maps each value to a Move animation and a nav speed: Speed1 is 100,
    /// Speed2 is 80 and Speed3 is 50, so Speed1 is the fastest.
    /// </summary>
    public enum MegaTankMoveSpeed
    {
        Speed1,
        Speed2,
        Speed3
    }

    /// <summary>
    /// The order matters: Damaged walks these states from top to bottom, and CheckVisibility treats
    /// anything below Phase2_HP3 as phase one. The default value, Phase1_HP3, is the starting
    /// state.
    /// </summary>
    private enum MegaTankState
    {
        Phase1_HP3,
        Phase1_HP2,
        Phase1_HP1,
        Phase2_HP3,
        Phase2_HP2,
        Phase2_HP1
    }

    private Transform m_Transform;

    /// <summary>
    /// This can stay null when the parent has no MotionNavi; every use of it here checks for null
    /// first.
    /// </summary>
    private MotionNavi tank_nav;
    public MotionNavi Navi
    {
        get { return tank_nav; }
        set { tank_nav = value; }
    }

    private MegaTankState m_MegaTankState;

    private MegaTankPhase1 pPhase1;
    public MegaTankPhase1 Phase1
    {
        get { return pPhase1; }
    }

    private MegaTankPhase2 pPhase2;
    public MegaTankPhase2 Phase2
    {
        get { return pPhase2; }
    }

    private GameObject m_meshObject;
    public GameObject meshObject
    {
        get
        {
            return m_meshObject;
        }
    }

    private Material MegaTankMaterial1, MegaTankMaterial2;

    /// <summary>
    /// Seconds of hit flash left. Damaged sets it to 1 and Update counts it down to 0.
    /// </summary>
    private float m_DamagedEffectTime;

    private bool m_Paused = false;
    public bool Paused
    {
        get { return m_Paused; }
    }
    /// <summary>
    /// Acts only when the status changes. Resuming sets every animation state's speed to 1,
    /// whatever speed it had before the pause. m_Paused also stops the visibility loop and Update
    /// from doing any work.
    /// </summary>
    public void OnPause(bool pStatus)
    {
        if( m_Paused !=  pStatus ) {
            Animation[] anims = GetComponentsInChildren<Animation>();
            foreach( Animation anim in anims ) {
                foreach( AnimationState anim_state in anim ) {
                    anim_state.speed = pStatus ? 0 : 1;
                }
            }
            ParticleEmitter[] particles = GetComponentsInChildren<ParticleEmitter>();
            foreach( ParticleEmitter emitter in particles ) {
                emitter.enabled = pStatus ? false : true;
            }
            m_Paused = pStatus;
        }
    }

    [SerializeField]
    private GameObject m_MeshParent;

    void Awake()
    {
        // Both phases are disabled after being found or added, so neither runs until Start enables
        // phase one. Awake runs before Start.
        pPhase1 = ( MegaTankPhase1 ) this.GetComponent( typeof( MegaTankPhase1 ) );
        if( pPhase1 == null ) {
            pPhase1 = ( MegaTankPhase1 ) gameObject.AddComponent( typeof( MegaTankPhase1 ) );
        }

        pPhase2 = ( MegaTankPhase2 ) this.GetComponent( typeof( MegaTankPhase2 ) );
        if( pPhase2 == null ) {
            pPhase2 = ( MegaTankPhase2 ) gameObject.AddComponent( typeof( MegaTankPhase2 ) );
        }

        pPhase1.enabled = false;
        pPhase2.enabled = false;

        Transform parent = gameObject.transform.parent;

        if( parent != null ) {
            MotionNavi menav = parent.GetComponent<MotionNavi>();
            if( menav != null ) {
                tank_nav = menav;
            }
        }
    }

    /// <summary>
    /// Only fills tank_nav when it is still null and never replaces a set navigator. It reads
    /// m_Transform, which Start assigns, so Start must run first.
    /// </summary>
    public void ResyncNavi()
    {
        if( m_Transform.parent != null ) {
            MotionNavi menav = m_Transform.parent.GetComponent<MotionNavi>();
            if( menav != null && tank_nav == null ) {
                tank_nav = menav;
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        m_Transform = transform;
        // The model is loaded only once. It goes under m_MeshParent when that is set, otherwise
        // under this object.
        if( m_meshObject == null ) {
            if( m_MeshParent != null ) {
                m_meshObject = Cloner.Load( "Tanks/MegatankModel", m_MeshParent.transform );
            }
            else {
                m_meshObject = Cloner.Load( "Tanks/MegatankModel", m_Transform );
            }
        }
        
        string[] exhaust_refs = new string[]
        {
			"Tank_MainControls/BottomBase/Engine_back/EngineCube_Back/SmokeStack_01/node_exhaustR",
			"Tank_MainControls/BottomBase/Engine_back/EngineCube_Back/SmokeStack_02/node_exhaustL"
		};

        // Find returns null for a missing path, which is skipped. ExhaustSmoke is added only when
        // absent, so running Start again does not stack components.
        foreach( string exhaust_ref in exhaust_refs ) {
            Transform smoke_ref = m_meshObject.transform.Find( exhaust_ref );
            if(smoke_ref) {
                ExhaustSmoke comp = ( ExhaustSmoke ) smoke_ref.GetComponent( typeof( ExhaustSmoke ) );
                if( comp == null )
                    smoke_ref.gameObject.AddComponent( typeof( ExhaustSmoke ) );
            }
        }
        
        // Scale up the structural geometry
        GameObject _mesh = m_meshObject.transform.Find( "Tank_MainControls/BottomBase/WoodBase" ).gameObject;
        // These Finds have no null check, so the loaded model must contain every listed path. Each
        // part's current localScale is multiplied by the factor.
        _mesh.transform.localScale *= GameManager.scaleFixFactor;
        m_meshObject.transform.Find( "Tank_MainControls/BottomBase/BodyShield" ).gameObject.transform.localScale *= GameManager.scaleFixFactor;
        m_meshObject.transform.Find( "Tank_MainControls/BottomBase/CowCatcher" ).gameObject.transform.localScale *= GameManager.scaleFixFactor;
        m_meshObject.transform.Find( "Tank_MainControls/BottomBase/Engine_back" ).gameObject.transform.localScale *= GameManager.scaleFixFactor;
        m_meshObject.transform.Find( "Tank_MainControls/BottomBase/Engine_Front" ).gameObject.transform.localScale *= GameManager.scaleFixFactor;
        m_meshObject.transform.Find( "Tank_MainControls/BottomBase/Tread_Left" ).gameObject.transform.localScale *= GameManager.scaleFixFactor;
        m_meshObject.transform.Find( "Tank_MainControls/BottomBase/Tread_Right" ).gameObject.transform.localScale *= GameManager.scaleFixFactor;

        // The WoodBase renderer is the single object CheckVisibility tests for being on screen.
        m_VisibilityRef = ( MeshRenderer ) _mesh.GetComponent( typeof( MeshRenderer ) );


        RuntimeLoad.AsMaterial( "Tanks/Materials/Tank_CompleteUV", out MegaTankMaterial1, true );
        RuntimeLoad.AsMaterial( "Tanks/Materials/MegaTankTexture", out MegaTankMaterial2, true );

        Component[] renderer = m_meshObject.GetComponentsInChildren( typeof( MeshRenderer ), true );
        
        string[] materialTarget = new string[]
        {
            "EngineCube_Back",
            "EngineCube_Front",
            "Tread_Left",
            "Tread_Right",
            "Arm_Shoulder",
            "Arm_Bicep",
            "ArmJoint",
            "Arm_Tricep",
            "Arm_Wrist",
            "Inner_Turret_Block",
            "Inner_Turret_Dome",
            "GunBase_Round"
        };

        // The true argument includes inactive children. Each renderer first gets
        // MegaTankMaterial1, then MegaTankMaterial2 if its own object name is in the list. For
        // example, Tread_Left gets MegaTankMaterial2 and WoodBase keeps MegaTankMaterial1.
        foreach( MeshRenderer mr in renderer ) {
            mr.material = MegaTankMaterial1;
            foreach( string target in materialTarget ) {
                if( mr.transform.name == target ) {
                    mr.material = MegaTankMaterial2;
                    break;
                }
            }
        }
        
        // Phase one is enabled here, after the model and materials exist. The visibility loop can
        // then turn it off when the tank leaves the screen.
        pPhase1.enabled = true;

        DoCheckVisibility();
    }

    /// <summary>
    /// Cross-fades the legacy Animation on the model to its Fire clip. It does nothing if no model
    /// has been loaded.
    /// </summary>
    public void DoFireMortarCannon()
    {
        if( m_meshObject != null ) {
            m_meshObject.animation.CrossFade( "Fire" );
        }
    }

    protected bool m_Visible = false;

    public bool Visible
    {
        get { return m_Visible; }
    }

    private void DoCheckVisibility()
    {
        // Stopping by name before starting keeps OnEnable and Start from running two loops at
        // once. This only works because the coroutine is started by its string name.
        StopCoroutine( "CheckVisibility" );
        StartCoroutine( "CheckVisibility" );
    }

    private IEnumerator CheckVisibility()
    {
        bool objVisibility = true;
        bool inP1State = true;

        // m_Transform is null until Start runs. A loop started from OnEnable, which runs before
        // Start, therefore exits at once, and Start starts it again.
        while( m_Transform != null ) {
            if( !m_Paused ) {
                inP1State = m_MegaTankState < MegaTankState.Phase2_HP3 ? true : false;
                if( m_VisibilityRef != null ) {
                    objVisibility = m_VisibilityRef.isVisible;
                    // Phases are toggled only when visibility changes. m_Visible starts false, so
                    // a tank that is never seen keeps phase one enabled from Start.
                    if( objVisibility != m_Visible ) {
                        if( inP1State && pPhase1 != null ) {
                            pPhase1.enabled = objVisibility ? true : false;
                        }
                        else if( pPhase2 != null ) {
                            pPhase2.enabled = objVisibility ? true : false;
                        }
                    }
                    m_Visible = objVisibility;
                }
            }

            // Yielding null resumes the loop on the next frame.
            yield return null;
        }
    }

    private MeshRenderer m_VisibilityRef;

    void OnEnable()
    {
        DoCheckVisibility();
    }

    /// <summary>
    /// Trace from the start: hit one gives Phase1_HP2 at 80, hit two Phase1_HP1 at 100, hit three
    /// Phase2_HP3 at 50 and a swap to phase two, hits four and five give 80 and 100, and hit six
    /// destroys the tank.
    /// </summary>
    public void Damaged()
    {
        m_DamagedEffectTime = 1f;

        switch( m_MegaTankState ) {
            case MegaTankState.Phase1_HP3:
                m_MegaTankState = MegaTankState.Phase1_HP2;
                applyTankNavSpeeds( MegaTankMoveSpeed.Speed2 );
                break;
            case MegaTankState.Phase1_HP2:
                m_MegaTankState = MegaTankState.Phase1_HP1;
                applyTankNavSpeeds( MegaTankMoveSpeed.Speed1 );
                break;
            case MegaTankState.Phase1_HP1:
                m_MegaTankState = MegaTankState.Phase2_HP3;
                applyTankNavSpeeds( MegaTankMoveSpeed.Speed3 );

                // The phase swap happens whatever the visibility. The visibility loop then uses
                // the new state on later changes.
                pPhase1.enabled = false;
                pPhase2.enabled = true;
                break;
            case MegaTankState.Phase2_HP3:
                m_MegaTankState = MegaTankState.Phase2_HP2;
                applyTankNavSpeeds( MegaTankMoveSpeed.Speed2 );
                break;
            case MegaTankState.Phase2_HP2:
                m_MegaTankState = MegaTankState.Phase2_HP1;
                applyTankNavSpeeds( MegaTankMoveSpeed.Speed1 );
                break;
            case MegaTankState.Phase2_HP1:
                Destroy( gameObject );
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// The animation cross-fade happens even with no navigator. With no model, the method only
    /// logs, and the nav speeds are left unchanged.
    /// </summary>
    private void applyTankNavSpeeds( MegaTankMoveSpeed speed )
    {
        if( m_meshObject ) {
            switch( speed )
            {
                case MegaTankMoveSpeed.Speed1:
                    m_meshObject.animation.CrossFade( "Move1" );
                    if( tank_nav != null ) {
                        tank_nav.rotation_speed = 100;
                        tank_nav.translation_speed = 100;
                    }
                    break;
                case MegaTankMoveSpeed.Speed2:
                    m_meshObject.animation.CrossFade( "Move2" );
                    if( tank_nav != null ) {
                        tank_nav.rotation_speed = 80;
                        tank_nav.translation_speed = 80;
                    }
                    break;
                case MegaTankMoveSpeed.Speed3:
                    m_meshObject.animation.CrossFade( "Move3" );
                    if( tank_nav != null ) {
                        tank_nav.rotation_speed = 50;
                        tank_nav.translation_speed = 50;
                    }
                    break;
            }
        }
        else
        {
            Debug.Log( "No mega tank Mesh" );
        }
    }

    /// <summary>
    /// Sets both nav speeds to zero. A later call to Damaged sets them again through
    /// applyTankNavSpeeds.
    /// </summary>
    public void stopMoving()
    {
        if( tank_nav == null )
            return;
        tank_nav.rotation_speed = 0f;
        tank_nav.translation_speed = 0f;
    }

    /// <summary>
    /// While paused, the flash countdown also stops.
    /// </summary>
    void Update ()
    {
        if( m_Paused ) {
            return;
        }
            
        if( m_DamagedEffectTime > 0 ) {
            m_DamagedEffectTime -= Time.deltaTime;
            if( m_DamagedEffectTime < 0f ) {
                m_DamagedEffectTime = 0f;
            }
            
            if( m_Visible ) {
                // The value is the time left, capped at 1, times 0.5647059. At 1 second left it is
                // about 0.565, and at 0.5 seconds about 0.282, falling to 0. While hidden, the
                // timer keeps counting but the colour is not written.
                float colorValue = (m_DamagedEffectTime > 1f ? 1f : m_DamagedEffectTime) * 0.5647059f;
                if( MegaTankMaterial1 != null ) {
                    MegaTankMaterial1.SetColor( "_AdditionalColor", new Color( colorValue, colorValue, colorValue ) );
                }
                if( MegaTankMaterial2 != null ) {
                    MegaTankMaterial2.SetColor( "_AdditionalColor", new Color( colorValue, colorValue, colorValue ) );
                }
            }
        }

        if( !m_Visible )
            return;

        // Idle plays only when there is no navigator and the model's animation has stopped.
        if( tank_nav == null && !m_meshObject.animation.isPlaying ) {
            m_meshObject.animation.Play( "Idle" );
        }
    }
}
