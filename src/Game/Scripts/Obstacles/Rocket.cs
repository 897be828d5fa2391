/*
 * Provides the base behaviour of a rocket that subclasses adjust through the doStart, doLaunch,
 * doUpdate, doDetonate and doOnCollisionEnter hooks. Start runs doStart, then autoBuild. autoBuild
 * ensures a kinematic, continuous-collision rigidbody and a collider, loads or hides the mesh, and
 * caches the particle emitters. launch marks the rocket as launched, plays its sound and runs
 * doLaunch, which makes the body dynamic and for rigid launching turns off gravity and sets the
 * lifetime. launch then applies the launch vector. After that, Update ages the rocket and
 * collisions or the end of its lifetime call detonate, which plays the explosion, strips the
 * components and destroys the object.
 */
using UnityEngine;

public abstract class Rocket : MonoBehaviour
{
	private const float RIGID_LAUNCH_AUTO_DETONATE_DIST = 550f;

	private bool auto_detonate_ = true;
	public bool auto_detonate
	{
		get 
		{ 
			return auto_detonate_; 
		}
	}

	public float m_DetonationDistance = 550F;
	public bool m_UseCustomDetonationDistance = false;

	protected Transform m_Transform; //cached transform for fast reference
	public Transform TheTransform
	{
		get { return m_Transform; }
	}

	protected TrailEffect pTrailEffect;

	public GameObject rocket_mesh = null;
	protected string rocket_mesh_path = string.Empty;

	public SFX launch_sound = null;

	public bool rigid_launching = false;
	protected float m_elapsedTime = 0;
	protected float m_ttl = 0;
	protected bool m_Launched = false;
	protected bool m_detonated = false;

	protected bool m_Paused = false;
	private ParticleEmitter[] m_Emitters;

	protected string explosion_sound_string = string.Empty;
	
	protected Vector3 tmp_rigidbody_velocity = Vector3.zero;

	protected int m_ParentInstanceId = -1;
	public int ParentInstanceId
	{
		set { m_ParentInstanceId = value; }
		get { return m_ParentInstanceId; }
	}
	
	public virtual void OnPause(bool pStatus)
	{
		if (m_Paused != pStatus)
		{
			if (m_Launched)
			{
				if (pStatus)
				{
					tmp_rigidbody_velocity = rigidbody.velocity;
					rigidbody.isKinematic = true;
					if (m_Emitters != null)
					{
						foreach (ParticleEmitter p in m_Emitters)
						{
							if (p != null)
								p.emit = false;
						}
					}
				}
				else
				{
					rigidbody.isKinematic = false;
					rigidbody.velocity = tmp_rigidbody_velocity;
					if (m_Emitters != null)
					{
						foreach (ParticleEmitter p in m_Emitters)
						{
							if (p != null && GameManager.useParticles)
								p.emit = true;
						}
					}
				}
			}
			m_Paused = pStatus;
		}
	}

	/// <summary>
	/// Keeps the mesh hidden whenever an unlaunched rocket is enabled.
	/// </summary>
	void OnEnable()
	{
		if (!this.m_Launched && this.rocket_mesh != null)
		{
			this.rocket_mesh.SetActiveRecursively(false);
		}
	}

	protected virtual void autoBuild()
	{
		if (m_Transform == null)
		{
			m_Transform = transform;
		}
		
		if (rigidbody == null)
		{
			this.gameObject.AddComponent(typeof(Rigidbody));
		}
		
		rigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
		
		// The body stays kinematic until doLaunch makes it dynamic.
		rigidbody.isKinematic = true;
		
		if (this.collider == null)
		{
			this.gameObject.AddComponent(typeof(SphereCollider));
		}
		
		// override base assignment of rocket mesh.
		if (this.rocket_mesh == null && !string.IsNullOrEmpty(rocket_mesh_path))
		{
			if (RuntimeLoad.AsGameObject(rocket_mesh_path, out rocket_mesh, true, m_Transform))
				rocket_mesh.SetActiveRecursively(false);
		}
		else if (rocket_mesh != null)
		{
			rocket_mesh.SetActiveRecursively(false);
		}

		if (GameManager.useParticles) {
			// Emitters are cached only when particles are on; otherwise m_Emitters stays null and
			// OnPause skips them.
			m_Emitters = GetComponentsInChildren<ParticleEmitter>();
		}
	}

	protected virtual void doStart()
	{
		
	}
	
	protected virtual void Awake()
	{
		if (m_Transform == null)
		{
			m_Transform = transform;
		}
	}
	
	private void Start()
	{
		if (m_Transform == null)
		{
			m_Transform = transform;
		}
		
		doStart();
		autoBuild();
	}

	protected virtual void doOnCollisionEnter(Collision collision)
	{
		// the players rocket ignores the terrain layer
		
		if (GameManager.instance.current_stage.pc.players_rocket == this)
		{
			// For the player's rocket, Target-layer objects and the current boss are passed
			// through without detonating.
			if (collision.gameObject.layer == Layer.Target)
			{
				return;
			}
			
			if (GameManager.instance.current_stage.BossFight != null
				&& collision.gameObject == GameManager.instance.current_stage.BossFight.TheBoss.gameObject)
			{
				return;
			}
		}

		// Rocket being Mortar Rocket and looking like we are hitting the player. Terminate rocket!
		if (this is MortarRocket)
		{			
			if (collision.gameObject == GameManager.instance.current_stage.pc.gameObject)
			{
				m_Transform.position = collision.transform.position;  // overkill but ensure we detonate and hit.  we dont want any duds!
			}
		}

		detonate();
	}
	
	private void OnCollisionEnter(Collision collision)
	{
		// Paused rockets and rockets that have already detonated ignore collisions.
		if (m_Paused)
		{
			return;
		}

		if (!m_detonated)
		{
			doOnCollisionEnter(collision);
		}
	}


	protected virtual void doLaunch(Vector3 lv)
	{
		if (rigidbody != null)
		{
			rigidbody.isKinematic = false;
		}
		else
		{
			Debug.Log("Rocket doLaunch() ERROR - Rigid body is NULL!");
			return;
		}

		gameObject.active = true;

		if (rigid_launching)
		{
			rigidbody.useGravity = false;
			// time to live when the rocket will autodetonate
			if (m_UseCustomDetonationDistance)
			{
				// The lifetime is distance over speed: 550 units at a launch speed of 110 gives 5
				// seconds, and a zero launch vector divides to infinity, so no timed detonation.
				m_ttl = m_DetonationDistance / lv.magnitude;
			}
			else
			{
				m_ttl = RIGID_LAUNCH_AUTO_DETONATE_DIST / lv.magnitude; 
			}
		}
	}
	
	public void launch(Vector3 lv)
	{
		m_elapsedTime = 0;
		m_Launched = true;
		
		// sfx
		if (launch_sound != null && GameManager.instance.InGame)
		{
			launch_sound.playSFX();
		}
		
		doLaunch(lv);

		// clear the velocity of the rigidbody
		rigidbody.velocity = Vector3.zero;

		// launch it
		if (rigid_launching)
		{
			// VelocityChange ignores mass, so lv becomes the velocity; Impulse divides by mass, so
			// lv of (0, 10, 0) on a mass of 2 gives 5 units per second upward.
			rigidbody.AddForce(lv, ForceMode.VelocityChange);
		}
		else
		{
			rigidbody.AddForce(lv, ForceMode.Impulse);
		}

	}
	
	protected virtual void doDetonate(SFX burstSFX)
	{
		
	}
	
	public void detonate() 
	{ 
		SFX burstSFX = null;

		burstSFX = SoundManager.instance.createNewSFX(explosion_sound_string, true);

		doDetonate(burstSFX);
		
		// clean away the old components
		if (this.collider != null)
		{
			Component.Destroy(this.collider);
		}
		
		if (this.rigidbody != null)
		{
			Component.Destroy(this.rigidbody);
		}
		
		if (this.rocket_mesh != null)
		{
			Component.Destroy(this.rocket_mesh);
		}
		
		if (pTrailEffect)
		{
			// The trail is unparented before the object is destroyed, so it outlives the rocket
			// and can deactivate on its own.
			pTrailEffect.transform.parent = null;
			pTrailEffect.deactivate();
		}

		
		Component.Destroy(this.gameObject);
		
		m_detonated = true;
	}
	
	protected virtual void doUpdate()
	{
		
	}

	private void Update()
	{
		// Nothing ages or updates before launch or while paused.
		if (!m_Launched) return;   // optimization
		if (m_Paused) return;   // optimization

		m_elapsedTime += Time.deltaTime;

		doUpdate();
			
		// Rigid-launched rockets detonate when their lifetime ends, and others do so while
		// auto_detonate_ is true, which nothing here changes. With m_ttl left at 0, a non-rigid
		// rocket reaches the limit on its first launched Update.
		if (m_elapsedTime >=  this.m_ttl)
		{
			if (rigid_launching)
			{
				detonate();
			}
			else if (auto_detonate_)
			{
				detonate();
			}
		}
	}
}
