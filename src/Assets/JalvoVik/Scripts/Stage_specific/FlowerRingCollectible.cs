/*
 * A collectible ring that, when collected, credits the player's stats and plays a Collect
 * animation on its child mesh. It then hands that mesh and its effect over to a new expiring
 * object before destroying itself. autoBuild sizes the sphere collider, loads the ring mesh with
 * its animation stopped and, unless display-only, loads a hidden collection effect. doStart picks
 * a random spin that doUpdate uses per frame and the expiring object uses at four times the rate.
 */
using UnityEngine;
using LiftOff;
using LiftOff.Defs;

public class FlowerRingCollectible : Collectible
{
    private const string DEFAULT_MESH_FILE_PATH = "lo_obj_flower_ring";
    private const string DEFAULT_COLLECTION_EFFECT_PATH = "Flowering_Collection_Effect";
    private const string COLLECTION_ANIMATION_NAME = "Collect";
    private const float DEFAULT_SPHERE_COLLIDER_RADIUS = 1.5f;

    private GameObject ring_mesh = null;
    private Transform ring_mesh_transform = null;
	
	public bool m_DisplayOnly = false;

    /// <summary>
    /// Stays -1 until doStart replaces it.
    /// </summary>
    private float rotation_rate = -1;
	
	public override void OnPause(bool pStatus)
    {
        if(m_Paused != pStatus)
        {
            // Covers every Animation under this object, including the ring mesh and the collection
            // effect.
            Animation[] anims = GetComponentsInChildren<Animation>();

            foreach(Animation animation in anims)
            {
                foreach( AnimationState animationState in animation )
                {
                    animationState.speed = pStatus ? 0 : 1;
                }
            }
            
            base.OnPause(pStatus);
        }
    }

    protected override void doStart()
    {
        m_Classification = Collectible.Type.FLOWEROCKETS;

        collection_sound_path = "snd_sparkle_ring";
        collection_transform = gameObject.transform;
        score_ = 100;
        // The float Range gives a magnitude from 0.5 to 1. The int Range(0, 2) returns 0 or 1, so
        // the spin direction flips about half the time.
        rotation_rate = UnityEngine.Random.Range(.5f, 1);
        if (UnityEngine.Random.Range(0, 2) == 1)
        {
            rotation_rate *= -1;
        }
    }

    protected override void autoBuild()
    {
        // auto-build the rest of the assets for this ring
        base.autoBuild();
        // collider
        SphereCollider sphere = (SphereCollider)gameObject.collider;
        sphere.radius = DEFAULT_SPHERE_COLLIDER_RADIUS;

        // mesh
        if (ring_mesh == null)
        {
            ring_mesh = Cloner.Load(DEFAULT_MESH_FILE_PATH, transform);
            if(ring_mesh == null)
            {
                Debug.Log( "FlowerRingCollectible::autoBuild ERROR - Failed to load Foxfire Mesh from file " + DEFAULT_MESH_FILE_PATH + "!" );
            }
            else
            {
                ring_mesh.animation.Stop();
                ring_mesh.animation.playAutomatically = false;
                ring_mesh.layer = Layer.Collectible;
                ring_mesh_transform = ring_mesh.transform;
            }
        }

        // effect
        if(!m_DisplayOnly)
		{
			if (collection_effect == null)
			{
				collection_effect = Cloner.Load(DEFAULT_COLLECTION_EFFECT_PATH, transform);
				if (collection_effect != null)
				{
					collection_effect.SetActiveRecursively(false);
				}
			}
		}
    }

    protected override void doOnTriggerEnter()
    {
		if(GameManager.instance.current_stage != null)
		{
			// The stat is only credited when a stage exists.
			GameManager.instance.current_stage.pc.PlayerStats.AddFloweringCollected();
		}
		
        base.doOnTriggerEnter();
    }

    protected override void doHandleCollection()
    {
        // we're going to remove the renderer, but keep the mesh around in a child gameobject for animation purposes
        MeshRenderer mr = (MeshRenderer)gameObject.GetComponent(typeof(MeshRenderer));
        if (mr != null)
        {
            Destroy(mr);
        }
        // remove collider
        if (gameObject.collider != null)
        {
            Destroy(gameObject.collider);
        }
        // ring_mesh must have loaded, because it is used here without a check.
        ring_mesh.animation.CrossFade(COLLECTION_ANIMATION_NAME);

        // Identify this stage as being empty after we've collected this to prevent it's spawning with a different iteration of the game.
        if (GameManager.instance.current_stage != null)
        {
            GameObject expiring = new GameObject("Expiring Flowering");
            ExpiringObject expo = expiring.AddComponent<ExpiringObject>();
            expo.Expiry = ExpiryMode.ANIMATION;
            // The expiring object spins four times faster than the ring did. A ring at 0.75 spins
            // at 3.
            expo.SetRotationUntilExpiration(Vector3.up, rotation_rate * 4);
            AnimationState an = ring_mesh.animation[COLLECTION_ANIMATION_NAME];
            if (an != null)
            {
                // The lifespan is extended by the clip length, so the expiring object outlasts the
                // Collect animation.
                expo.ExtendedLifespan = an.length;
            }


            expiring.transform.position = transform.position;
            expiring.transform.rotation = transform.rotation;
            expiring.transform.localScale = transform.localScale;
            if (transform.parent != null)
            {
                expiring.transform.parent = transform.parent.transform;
            }
            else
            {
                expiring.transform.parent = null;
            }
            collection_transform = expiring.transform;
            foreach (Transform child in transform)
            {
                child.transform.parent = collection_transform;
            }
            if (collection_effect != null)
            {
                collection_effect.SetActiveRecursively(true);
                collection_effect.transform.parent = collection_transform;

                if (collection_effect.particleEmitter != null)
                {
                    collection_effect.particleEmitter.emit = true;
                }
            }
            ring_mesh_transform.parent = collection_transform;

            GameManager.instance.current_stage.SetLastObj(expo);

            if (GameManager.instance.current_stage.win_condition == WinCondition.WIN_CONDITION_RINGS)
            {
                // Ring collection counts toward objectives only on stages won by collecting rings.
                GameManager.instance.current_stage.UpdateObjectives(gameObject);
            }
        }
		

        Destroy(gameObject);
    }

    protected override void doUpdate()
    {
        if (ring_mesh_transform != null)
        {
            // Rotate is given degrees per frame without the frame time. A rate of 0.75 at 60
            // frames per second spins the ring at 45 degrees per second.
            ring_mesh_transform.Rotate(Vector3.up, rotation_rate);
        }
    }
}
