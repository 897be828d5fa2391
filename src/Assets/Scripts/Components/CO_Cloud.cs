/*
 * Base for trigger-volume objects. Start runs doStart and then autoBuild, which makes sure a
 * sphere collider exists and sets the layer. An entering collider that carries a PlayerCharacter
 * is passed to handlePlayerCollision before the general doOnTriggerEnter hook, and Update calls
 * doUpdate only while not paused.
 */
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
public class Cloud : MonoBehaviour
{
	private const float DEFAULT_SPHERECOLLIDER_RADIUS = 15.0f;
	protected bool					m_Paused			= false;
	public Color					defaultTintColor	= new Color(0.5f,0.5f,0.5f,0.19921875f);
	protected virtual void autoBuild()
	{
		// If the user has failed to define a sphere collider then we'll go with a sphere trigger.
		if ( collider )
		{
			if (!((collider as SphereCollider) is SphereCollider))
			{
				Destroy( collider );
				gameObject.AddComponent( typeof(SphereCollider) );
			}
			
			
		}
		else
		{
			// A collider added here is a trigger of radius 15 centred on the object, so
			// OnTriggerEnter fires without anything being physically blocked.
			SphereCollider sc = gameObject.AddComponent<SphereCollider>();
			sc.center = Vector3.zero;
			sc.radius = DEFAULT_SPHERECOLLIDER_RADIUS;
			sc.isTrigger = true;
		}
		gameObject.layer = Layer.Cloud;
	}
	
	protected virtual void OnPause(bool pStatus)
	{
		// Only a real change of state touches the emitters, disabling them on pause and enabling
		// them on resume.
		if ( m_Paused != pStatus )
		{
			if ( GameManager.useParticles )
			{
				ParticleEmitter[] emitters = GetComponentsInChildren<ParticleEmitter>() as ParticleEmitter[];
				foreach ( ParticleEmitter p in emitters )
				{
					p.enabled = pStatus ? false : true;
				}
			}
			m_Paused = pStatus;
		}
	}
	
	
	
	protected virtual void doStart()
	{
		// Intentionally blank.
	}
	
	// Process custom start.
	protected void Start()
	{
		doStart();
		autoBuild();
	}
	
	
	
	
	protected virtual void handlePlayerCollision( PlayerCharacter pc )
	{
		
	}
	
	
	// Process custom behavior.
	protected virtual void doOnTriggerEnter(Collider entering_object)
	{
		
	}
	
	// Process on collision.
	private void OnTriggerEnter(Collider entering_object)
	{
		// Both hooks run for the same entry: the player hook first, then doOnTriggerEnter for
		// every collider, the player's included.
		PlayerCharacter pc = (PlayerCharacter)entering_object.gameObject.GetComponent( typeof( PlayerCharacter ) );
		if( pc != null )
		{
			handlePlayerCollision( pc );
		}
		
		doOnTriggerEnter(entering_object);
	}
	
	
	// Do custom update.
	protected virtual void doUpdate()
	{
		// Intentionally blank.
	}
	
	// Process custom update.
	private void Update()
	{
		if ( m_Paused ) return;
		
		doUpdate();
	}
	
}
