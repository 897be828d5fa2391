/*
 * A petal of a finale flower that launches the player and scores the landing by its color rank.
 * Scoring also depends on whether the landing was direct or on the attached 2X area. doStart
 * paints the 2X renderers white and creates one hidden particle effect under each FX parent node.
 * autoBuild derives the color rank from launch_vector and applies the matching material. A player
 * collision moves the parent FinaleTarget out of NONE, records this petal and its score there, and
 * launches the player. Update detonates the petal either after a ProcessDirectHit countdown or
 * once the flap animation has finished.
 */
using LiftOff;
using LiftOff.Defs;
using UnityEngine;

public class FinalePetalTarget : Target {
    private const string THIN_PETAL_FILE_NAME = "finale_PointyPetals";
    private const string THIN_COLLIDER_MESH_FILE_NAME = "finale_PointyCollision";
	
    private const string WIDE_PETAL_FILE_NAME = "finale_RoundPetals";
    private const string WIDE_COLLIDER_MESH_FILE_NAME = "finale_RoundCollision";
	
	public FinaleTarget m_ParentFinaleTarget;
	/// <summary>
	/// Update multiplies this by 30 and by the frame time, so a value of 1 spins the petal at 30
	/// degrees per second about its own up axis.
	/// </summary>
	public float rotation_rate = 0;
    public GameObject m_PetalMesh = null;
    public MeshCollider m_ColliderMesh = null;

    public enum PetalType { THIN = 0, WIDE = 1 };
    private PetalType petal_type = PetalType.THIN;
	private ColorRank petal_color;
	
	public FinaleFlowerPetalAnimation m_FinaleFlowerPetalAnimation;
	public FinalePetalTarget2x m_FinalePetalTarget2x;
	
	public Renderer[] m_PetalRenderers;
	public Renderer[] m_2XRenderers;

    /// <summary>
    /// Set on the first player collision and never cleared here. Read through playerCollided.
    /// </summary>
    private bool m_playerCollided = false;
    /// <summary>
    /// Set only by ProcessDirectHit. Once it is true, collisions are ignored, Update counts
    /// m_timeToDetonate down, and detonation plays the Direct animation instead of Hit.
    /// </summary>
    private bool m_prepareDetonation = false;
	private float m_timeToDetonate = 0.0f;
	
	/// <summary>
	/// Parallel arrays: the effect at index j of m_ParticleFxNodes is parented under
	/// m_ParticleFxParentNodes[j].
	/// </summary>
	public Transform[] m_ParticleFxParentNodes;
	public Transform[] m_ParticleFxNodes;
    private bool m_ShouldFlap= false;

	
	#region Properties
	/// <summary>
	/// The FinaleTarget parent
	/// </summary>
	public FinaleTarget ParentFinaleTarget
	{
		get{ return m_ParentFinaleTarget; }
		set{ m_ParentFinaleTarget = value; }
	}
	
	/// <summary>
	/// The 2X component
	/// </summary>
	public FinalePetalTarget2x FinalePetalTarget2x
	{
		get{ return m_FinalePetalTarget2x; }
		set{ m_FinalePetalTarget2x = value; }
	}

    public bool playerCollided
    {
        get { return m_playerCollided; }
    }

    public Transform[] ParticleFXNodes
    {
        get { return m_ParticleFxNodes; }
    }
	
	#endregion
	
	/// <summary>
	/// Needs petal_color to be set first, which autoBuild does just before calling it. If the
	/// material fails to load, the error is logged and the renderers keep their current material.
	/// </summary>
	private void applyColor()
	{
		// get the right material for our color rank
		string materialPath = Target.GetColorMaterialPathByRank( petal_color );

		Material m;
        RuntimeLoad.AsMaterial( materialPath, out m, true );
		if( m!= null )
		{
			// apply the color to all renderers (green & white components)
			foreach( Renderer rend in m_PetalRenderers )
			{
				if( rend != null )
				{
					Util.SetMaterial( rend, m );
				}
			}
		}
		else
		{	
			Debug.Log( "FinalePetalTarget applyColor() ERROR! - Failed to load color material at path:  " + materialPath );
		}
	}

    protected override void doStart()
    {
        m_Classification = Target.Type.FLOWEROCKETS;

        launch_position_offset = new Vector3(0, 1, 0);
        // autoBuild copies these two flags onto the 2X child, so the petal and its bonus area
        // detach and destroy in the same way.
        m_DetachOnDetonation = false;
        m_DestroyOnDetonation = false;
        
		// set up 2x renderers
		Material m;
        RuntimeLoad.AsMaterial( GlobalDefines.WHITE_TARGET_MAT_FILE_NAME, out m, true );
		if( m != null )
		{
			foreach( Renderer rend in m_2XRenderers )
			{
				if( rend != null )
				{
					Util.SetMaterial( rend, m );
				}
			}
		}
		
		// load fx
		
		if( m_ParticleFxNodes == null  ||
			m_ParticleFxNodes.Length != m_ParticleFxParentNodes.Length )
		{
			// The array is reallocated only when it is missing or sized differently from the
			// parent nodes. If it already matches, its slots are overwritten below.
			m_ParticleFxNodes = new Transform[ m_ParticleFxParentNodes.Length ];
		}
		
		GameObject petalParticleEffect;
		
        // If the effect prefab does not load, no effects are created and the parent nodes are left
        // active.
        if (RuntimeLoad.AsGameObject("FinalePetal2XEffect", out petalParticleEffect, false))
		{

			for( int j = 0; j < m_ParticleFxParentNodes.Length; j++ )
			{
				m_ParticleFxNodes[ j ] = ( Instantiate( petalParticleEffect ) as GameObject).transform;
				
				m_ParticleFxNodes[ j ].parent = m_ParticleFxParentNodes[ j ];
				
				m_ParticleFxNodes[ j ].localPosition = Vector3.zero;
				m_ParticleFxNodes[ j ].localRotation = Quaternion.identity;
				
				// deactivate until collision
				m_ParticleFxParentNodes[ j ].gameObject.SetActiveRecursively( false );
			}
		}
    }

    protected override void autoBuild()
    {
        // doDetonate and RealDetonate set this back to null before detonating.
        target_mesh = m_PetalMesh;

        // color the Petal Target
        petal_color = GetColorRanking( launch_vector );
		
		// let 2X component know about detach and destroy mode
		if( m_FinalePetalTarget2x != null )
		{
			m_FinalePetalTarget2x.DetachOnDetonation = m_DetachOnDetonation;
			m_FinalePetalTarget2x.DestroyOnDetonation = m_DestroyOnDetonation;
		}
		
		applyColor();
    }
	
	public void CallFlap()
	{
		if( m_FinaleFlowerPetalAnimation != null )
		{
			m_FinaleFlowerPetalAnimation.Flap();
		}
	}

    protected override void doOnCollisionEnter(Collision collision)
    {
        // once those finale stop flap is complete, no worries
        if (m_prepareDetonation)
        {
            return;
        }

        PlayerCharacter pChar = (PlayerCharacter)collision.gameObject.GetComponent(typeof(PlayerCharacter));
        
        // check for player character here - player interaction must stop everything
        if (pChar != null)
        {
            // The state only moves out of NONE. If the bullseye or another petal already set a
            // state, it is kept. HitDoubleBonusArea sets HIT_PETAL_2X before calling here, so this
            // check does not downgrade it.
            if (m_ParentFinaleTarget != null && m_ParentFinaleTarget.State == FinaleState.NONE)
            {
                m_ParentFinaleTarget.State = FinaleState.HIT_PETAL;
            }
			
			// Added for dive fix 
			// this will make the player only able to dive from a touch input that begins after the collision
			if (GameManager.instance.current_stage != null && GameManager.instance.current_stage.Hud != null)
			{
                if (PlayerData.instance.DiveOnPressOnly)
                {
                    GameManager.instance.current_stage.Hud.WaitForRelease = true;
                }

				// set the 1 second "cooldown" before allowing dive input
				GameManager.instance.current_stage.Hud.StartDiveCooldown();
			}
			

            m_playerCollided = true;

            // Only the first petal the player touches is recorded. Later petals do not replace it.
            if (m_ParentFinaleTarget != null && m_ParentFinaleTarget.CollidedPetalTarget == null)
            {
                m_ParentFinaleTarget.CollidedPetalTarget = this;
            }

            // we want to determine the points for this direction
            switch (petal_color)
            {
                case ColorRank.WHITE:
                    score_ = 500;
                    break;
                case ColorRank.YELLOW:
                    score_ = 400;
                    break;
                case ColorRank.BLUE:
                    score_ = 300;
                    break;
                case ColorRank.RED:
                    score_ = 200;
                    break;
                case ColorRank.CHARCOAL:
                default:
                    score_ = 100;
                    break;
            }
			
			SoundManager.instance.createNewSFX( "snd_land", true );

			// move the collidee up (into the air)
			pChar.transform.Translate( launch_position_offset );
			
			// launch the character flying
			pChar.Launch( launch_vector );

            // stash this for later
            if (GameManager.instance.current_stage != null)
            {
                GameManager.instance.current_stage.last_force_applied = launch_vector;
                GameManager.instance.current_stage.LastForceByHorizontalRocket = false;
            }
			
			// store the value on the parent FinaleTarget
			if (m_ParentFinaleTarget != null)
				m_ParentFinaleTarget.Score = score_;
        }
    }

    /// <summary>
    /// Called by the 2X bonus area. The order matters: the state is set to HIT_PETAL_2X before the
    /// normal landing runs, and the doubling comes after that landing has assigned score_. A WHITE
    /// petal therefore ends at 1000.
    /// </summary>
    public void HitDoubleBonusArea(Collision collision)
    {
        if (m_ParentFinaleTarget != null && m_ParentFinaleTarget.State == FinaleState.NONE)
        {
            m_ParentFinaleTarget.State = FinaleState.HIT_PETAL_2X;
			// The parent receives this petal's effect nodes, so the bonus effect shown is the one
			// on the petal that was hit.
			m_ParentFinaleTarget.The2XNodes = m_ParticleFxNodes;
        }

        doOnCollisionEnter(collision);

        score_ *= 2;
        if (m_ParentFinaleTarget != null)
            m_ParentFinaleTarget.Score = score_;
    }
	
	protected override void doDetonate()
	{
		// The 2X child is detonated first, then the petal animation is chosen by whether a
		// direct-hit countdown was running.
		if( m_FinalePetalTarget2x )
		{
			m_FinalePetalTarget2x.detonate();
		}
		
		if( m_prepareDetonation )
		{
			// hit
			m_FinaleFlowerPetalAnimation.DirectHit();
		}
		else
		{
			// hit
			m_FinaleFlowerPetalAnimation.Hit();
		}

		// set mesh to null - this prevents the default doDetonate from waking the renderer
		target_mesh = null;
		
		base.doDetonate();
		
		gameObject.AddComponent< ExpiringObject >().Expiry = ExpiryMode.ANIMATION;
	}

    public bool ShouldFlap
    {
        get { return m_ShouldFlap; }
        set { m_ShouldFlap = value; }
    }

	/// <summary>
	/// Does the same as doDetonate but skips the base detonation and the ExpiringObject, destroying
	/// this GameObject instead.
	/// </summary>
	public void RealDetonate()
	{
        if (m_FinalePetalTarget2x)
        {
            m_FinalePetalTarget2x.detonate();
        }

        if (m_prepareDetonation)
        {
            // hit
            m_FinaleFlowerPetalAnimation.DirectHit();
        }
        else
        {
            // hit
            m_FinaleFlowerPetalAnimation.Hit();
        }

        // set mesh to null - this prevents the default doDetonate from waking the renderer
        target_mesh = null;

        Destroy(gameObject);
	}

    void Update()
    {
        // Rotation only runs while a stage exists and has not completed. The pause return exits
        // Update entirely, so a paused petal also stops its detonation countdown.
        if( GameManager.instance.current_stage != null &&
            GameManager.instance.current_stage.CurrentState != InGameState.COMPLETED )
        {
            if(m_Paused)
            {
                return;
            }
            m_Transform.Rotate(
                m_Transform.up,
                rotation_rate * 30 * Time.deltaTime);
        }
		
		// A petal has two detonation triggers: the direct-hit timer or a finished flap.
		if( !m_detonated )
		{
			if( m_prepareDetonation )
			{
				m_timeToDetonate -= Time.deltaTime;
				
				if( m_timeToDetonate <= 0.0f )
				{
					detonate();
				}
			}
			else if( m_FinaleFlowerPetalAnimation != null &&
				m_FinaleFlowerPetalAnimation.readyToDetonate )
			{
				detonate();
			}
		}
    }

    /// <summary>
    /// Only the first call starts the countdown, and later calls neither restart nor extend it.
    /// With duration 2, detonate runs on the first frame where at least 2 seconds of frame time
    /// have been subtracted.
    /// </summary>
    public void ProcessDirectHit(float duration)
    {
		if (!m_prepareDetonation)
		{
			// we'll wait a few seconds to pop fireworks in this manner
	        m_prepareDetonation = true;
			m_timeToDetonate = duration;
		}	
    }
}
