using UnityEngine;

public class LiftoffRocket : MonoBehaviour
{
	public GameObject rocket_effect;			// fire particle system
	public GameObject burst_effect;				// explosion particle system
	public AudioSource ignition_sound;
	public AudioSource explosion_sound;
	
	// destroy all other components if already detonated.
	bool detonated = false;
	bool ready_for_destruction = false;

    public float launch_force;				// how strong the ejection force is
	public Vector3 launch_vector;			// what direction is the force applied
	bool auto_detonate;
	private bool ascending;

	public BoxCollider box_collider;
	public Rigidbody rigid_body;
	Transform _transform;

	void Start ()
	{
    }
	
	/// <summary>
	/// Any collision detonates, including one right after launch.
	/// </summary>
	void OnCollisionEnter(Collision collision) {
        detonate();
	}

	public void ignite()			// turn on all particle and sound emitters on specified game objects.
	{
        if (ignition_sound != null)
        {
            ignition_sound.Play();
        }

        gameObject.active = true;

		if(rocket_effect != null)
		{
			rocket_effect.SetActiveRecursively(true);
			if(rocket_effect.particleEmitter != null && GameManager.useParticles) rocket_effect.particleEmitter.emit = true;
		}
	}

	public void launch(bool detonate_automatically)
	{
		auto_detonate = detonate_automatically;

		ignite();

		// The body must be non-kinematic for the impulse to move it. The impulse is applied once
		// per launch.
		rigid_body.isKinematic = false;
        gameObject.rigidbody.AddForce(launch_vector * launch_force, ForceMode.Impulse);
	}

	public void detonate()
	{
		// Detonation can come from a collision, the floor check and the apex check. This guard
		// makes every call after the first do nothing.
		if(detonated) return;

        if( rocket_effect != null )
        {
            Destroy(rocket_effect);
            rocket_effect = null;
        }

		if(burst_effect != null)
		{
            if (explosion_sound != null)
            {
                explosion_sound.Play();
            }

			burst_effect.SetActiveRecursively(true);
			if( burst_effect.particleEmitter != null && GameManager.useParticles ) {
				burst_effect.particleEmitter.emit = true;
			}
		}

		if(burst_effect != null && burst_effect.particleEmitter != null && GameManager.useParticles) burst_effect.particleEmitter.emit = true;

		//if the burst effect is parented to this launcher object, detach it so that it can play out till completion.
		if(burst_effect != null && burst_effect.transform.IsChildOf(transform)) _transform.DetachChildren();
		
        // Removing the body also ends the apex check in Update, since that requires rigid_body.
        if (rigid_body)
        {
            Destroy(rigid_body);
            rigid_body = null;
        }
        if (box_collider)
        {
            Destroy(box_collider);
            box_collider = null;
        }
        

        // just to make sure that this won't be run anymore
		detonated = true;
		// Destruction is left to Update so the explosion sound can finish first.
		ready_for_destruction = true;
	}

	public void Awake()
	{
		_transform = transform;
	}

	// detect when going upwards. when going downwards, detonate.
	void Update()
	{
        // Falling below the floor detonates only while the stage is incomplete. A current stage
        // must exist.
        if (!GameManager.instance.current_stage.stage_complete)
        {
            if (_transform.position.y < GameManager.instance.current_stage.floor_pos) {
                detonate();
				return;
            }
        }
		
		if(ready_for_destruction)
          {
            if( explosion_sound != null ) {
                if( !explosion_sound.isPlaying ) {
                    Destroy(gameObject);
                }
            } else {
                Destroy(gameObject);
            }
		}
		

        if(rigid_body != null)
        {
		    // Detonates at the apex: on the first frame vertical velocity stops being positive
		    // after rising, when auto detonation is on.
		    if(rigid_body.velocity.y <= 0)
		    {
			    if(ascending && auto_detonate) 
			    {
				    detonate();
			    }
			    ascending = false;
		    }else{
			    ascending = true;
		    }
        }
	}
}
