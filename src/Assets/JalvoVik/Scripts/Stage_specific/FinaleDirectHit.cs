using LiftOff;
using LiftOff.Defs;
using UnityEngine;

/// <summary>
/// Direct-hit area of a finale bullseye. Player collisions go to the parent bullseye's double-bonus
/// handling. detonate() plays the detonation clip and lets the object expire with it.
/// </summary>
public class FinaleDirectHit : MonoBehaviour
{

	// string name of animation from .anim file.
	const string DETONATION_ANIMATION_NAME = "Take 001";
	
	// =========================================================
	// Exposed to Inspector
	// =========================================================
	public MeshRenderer m_MeshRenderer;

    private bool              m_Paused;

	// this is the FinaleBullseyeTarget that launches our upward flower
	public FinaleBullseyeTarget m_ParentFinaleBullseye;
	public Vector3 launch_vector = new Vector3( 0f, 50.0f, 0.0f );

    public void OnPause(bool pStatus)
    {
        if(m_Paused != pStatus)
        {
            m_Paused = pStatus;
        }
    }
	
	// getters and setters
	public FinaleBullseyeTarget ParentFinaleBullseye
	{
		get{ return m_ParentFinaleBullseye; }
		set{ m_ParentFinaleBullseye = value; }
	}
	
	void Awake()
	{
		// we want the collider on our Finale Target's Layer
		gameObject.layer = Layer.FinaleTarget;
	}

	void Start(){
		//build collider if necessary
		
		//basic rocket will launch upwards through this object if it's hit
		MeshCollider mc = (MeshCollider)gameObject.GetComponent( typeof(MeshCollider));
		// Reuses an existing MeshCollider if there is one. If "bulls/DirectHit" or its MeshFilter
		// is missing, the collider keeps whatever mesh it already had.
		if( mc == null )
		{
			mc = gameObject.AddComponent< MeshCollider >();		
		}
		
		// let's reuse the Bullseye geometry.
		Transform bullseyeTransform = transform.Find( "bulls/DirectHit" );
		
		if( bullseyeTransform )
		{
			MeshFilter meshFilter = (MeshFilter)bullseyeTransform.GetComponent( typeof( MeshFilter ) );
			
			if( meshFilter )
			{
				mc.sharedMesh = meshFilter.sharedMesh;
			}
		}
		
		// set up the animation, but don't play
		animation.Stop();
		animation.playAutomatically = false;
	}
	
	void OnCollisionEnter( Collision collision ){
		PlayerCharacter pChar = (PlayerCharacter)collision.gameObject.GetComponent( typeof( PlayerCharacter ) );
		
		if( pChar != null){
            // The landing sound plays on any player contact, even when no parent bullseye is set.
            SoundManager.instance.createNewSFX("snd_land", true);
			// hitting this guy means the player has hit the bullseye
			// light up the petal targets as available
			if( m_ParentFinaleBullseye != null )
			{
				m_ParentFinaleBullseye.HitDoubleBonusArea( collision );
			}
		}
	}
	
	public void detonate()
	{
		// The collider goes first so the player cannot trigger this area again while the
		// detonation clip plays.
		if( collider != null )
		{
			Destroy( collider );
		}
		
		animation.CrossFade( DETONATION_ANIMATION_NAME );
		animation[ DETONATION_ANIMATION_NAME ].speed = 1.0f;
		// Detached so that destroying the former parent does not take this object and its running
		// animation with it.
		transform.parent = null;
		gameObject.AddComponent< ExpiringObject >().Expiry = ExpiryMode.ANIMATION;
	}
}
