/*
 * Implements a tornado trigger zone. Start loads the tornado effect as a child, sets up a trigger
 * BoxCollider and clamps liftingPower. Objects carrying a TornadoCanCatchThis component are
 * reported on entry by a child TornadoCollision calling DoOnTriggerEnter, and on exit by this
 * object's own OnTriggerExit. Caught objects stay in contained_objects until they leave, are
 * dropped through removeMe, or the tornado is destroyed; leaving and destruction hand them a
 * launch vector. OnPause freezes the effect's animations and particle emitters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class TornadoBooster : MonoBehaviour
{
    private const float DIAMETER = 10f;
    private const float HEIGHT = 11f;
    private const string TORNADO_EFFECT_RES_PATH = "Tornado";

    private const float BOX_COLLIDER_SIZE_LW = 12.5f;
    private const float BOX_COLLIDER_SIZE_H = 13.5f;
    private const float BOX_COLLIDER_CENTER_XZ = 0f;
    private const float BOX_COLLIDER_CENTER_Y = 6.75f;

    private GameObject m_TornadoEffect = null;
    public GameObject tornado_launcher;
    protected SFX activation_sound;

	protected bool m_Paused = false;

    /// <summary>
    /// Half the 10-unit diameter, scaled by the larger of two lossy scale axes: tcInner's x and y
    /// when it is set, otherwise this object's x and z. A scale of 2 gives a radius of 10.
    /// </summary>
    public float ScaledRadius
    {
        get
        {
            if (tcInner != null)
            {
                return Mathf.Max(tcInner.transform.lossyScale.x, tcInner.transform.lossyScale.y) * DIAMETER * 0.5f;
            }

            return Mathf.Max(transform.lossyScale.x, transform.lossyScale.z) * DIAMETER * 0.5f;
        }
    }

    public float ScaledHeight
    {
        get
        {
            // Scales the collider height of 13.5, so a lossy y scale of 2 gives 27.
            return transform.lossyScale.y * BOX_COLLIDER_SIZE_H;
        }
    }

    //contained object data
    private List<GameObject> contained_objects = new List<GameObject>();

    //launch properties
    public Vector2 launch_range_x = new Vector2(50, 60);

    /// <summary>
    /// Rerolled on every read. x and z are drawn from their ranges and each given a random sign,
    /// and y comes from launch_range_y, so the defaults give about (±50..60, 80, ±50..60).
    /// </summary>
    public Vector3 launch_range
    {
        get { return new Vector3(UnityEngine.Random.Range(launch_range_x.x, launch_range_x.y) * (UnityEngine.Random.value < 0.5f ? -1 : 1), UnityEngine.Random.Range(launch_range_y.x, launch_range_y.y), UnityEngine.Random.Range(launch_range_z.x, launch_range_z.y) * (UnityEngine.Random.value < 0.5f ? -1 : 1)); }
    }


    public Vector2 launch_range_y = new Vector2(80, 80);
    public Vector2 launch_range_z = new Vector2(50, 60);
    public float finishingRotationOffset = 90.0f;

    public float angularSpeed = 180.0f;
    public float liftingPower = 0.1f;
    public float minimumLaunchRotation = 270;

    
    private float m_PullForceTime = 1.0f;

    public GameObject TornadoEffect
    {
        get { return m_TornadoEffect; }
    }

    

    public float liftingForce
    {
        // With scale 1 and the default power of 0.1, this is 13.5 × 0.1 = 1.35.
        get { return ScaledHeight * liftingPower; }
    }

    public float PullForceTime
    {
        get { return m_PullForceTime; }
    }

    protected string activation_sound_path = string.Empty;
    public void OnPause(bool pStatus)
    {
        // Acts only when the state changes: animation speed 0 and disabled emitters freeze the
        // effect, and speed 1 with enabled emitters restores it.
        if (m_Paused != pStatus)
        {
            if(m_TornadoEffect != null)
            {
                Animation[] anims = m_TornadoEffect.GetComponentsInChildren<Animation>();
                foreach(Animation a in anims)
                {
                    foreach(AnimationState state in a)
                    {
                        state.speed = pStatus ? 0 : 1;
                    }
                }

                ParticleEmitter[] emitters = m_TornadoEffect.GetComponentsInChildren<ParticleEmitter>();
                foreach(ParticleEmitter p in emitters)
                {
                    p.enabled = pStatus ? false : true;
                }
            }

            m_Paused = pStatus;
        }
    }

    void Start()
    {
        gameObject.layer = Layer.Tornado;

        if (m_TornadoEffect == null)
        {
            m_TornadoEffect = Cloner.Load(TORNADO_EFFECT_RES_PATH, transform);

            // If loading fails, Start returns here, so no collider is set up and liftingPower is
            // not clamped.
            if (m_TornadoEffect == null)
            {
                Debug.Log("TornadoBooster autoBuild() ERROR! - Failed to load tornado_effect!");
                return;
            }
        }

        // Any collider that is not a BoxCollider is replaced, so the trigger volume below always
        // gets the fixed size.
        if (collider == null)
        {
            m_BoxCollider = (BoxCollider)gameObject.AddComponent<BoxCollider>();
        }
        else if (collider as BoxCollider == null)
        {
            Destroy(collider);
            m_BoxCollider = gameObject.AddComponent<BoxCollider>();
        }
        else
        {
            m_BoxCollider = (BoxCollider)collider;
        }

        m_BoxCollider.size = new Vector3(BOX_COLLIDER_SIZE_LW, BOX_COLLIDER_SIZE_H, BOX_COLLIDER_SIZE_LW);
        // Center y 6.75 is half the 13.5 height, so the box stands on the object's origin instead
        // of being centered on it.
        m_BoxCollider.center = new Vector3(BOX_COLLIDER_CENTER_XZ, BOX_COLLIDER_CENTER_Y, BOX_COLLIDER_CENTER_XZ);
        m_BoxCollider.isTrigger = true;

        // Keeps liftingPower within (0, 1]: zero or a negative value becomes 0.001, and anything
        // above 1 becomes 1.
        if (liftingPower <= 0f)
        {
            liftingPower = 0.001f;
        }
        else if (liftingPower > 1f)
        {
            liftingPower = 1f;
        }
    }

    void FixedUpdate()
    {
		if (m_Paused)
		{
			return;
		}

        // if we don't have any contained objects, break out
        if (contained_objects.Count == 0)
        {
            return;
        }
    }

    private BoxCollider m_BoxCollider;

    public TornadoCollision tcInner;
    
    public void DoOnTriggerEnter(Collider entering_object)
    {
		if (m_Paused)
		{
			return;
		}

        // Colliders whose object has no TornadoCanCatchThis component are ignored.
        TornadoCanCatchThis tccto = (TornadoCanCatchThis)entering_object.gameObject.GetComponent(typeof(TornadoCanCatchThis));

        if (tccto != null)
        {
            // Objects that are already contained are skipped, so repeated trigger entries neither
            // re-catch nor relaunch them.
            bool exists = contained_objects.Contains(tccto.gameObject);
            if (!exists)
            {
                // Catching takes precedence. An object that cannot be caught but can be launched
                // is thrown at once with a fresh random vector and is never tracked.
                if (tccto.CanBeCaughtByTornado())
                {
                    contained_objects.Add(tccto.gameObject);
                    tccto.CaughtByTornado(this);

                    // When the caught object is the stage's pc, FoxRideOn is also called on it.
                    if (GameManager.instance.current_stage.pc == tccto)
                    {
                        GameManager.instance.current_stage.pc.FoxRideOn(null, false, true);
                    }
                }
                else if (tccto.CanBeLaunchedFromTornado())
                {
                    tccto.LaunchedByTornado(this, launch_range);
                }
                
                // The sound is created for every new catchable object, whether it was caught,
                // launched or neither.
                if (!string.IsNullOrEmpty(activation_sound_path))
                {
                    activation_sound = SoundManager.instance.createNewSFX(gameObject.transform, activation_sound_path, true);
                }
            }
        }
    }
    /// <summary>
    /// Exit comes from this object's own trigger box, while entry comes from the inner
    /// TornadoCollision child.
    /// </summary>
    void OnTriggerExit(Collider collision)
    {
        DoOnTriggerExit(collision);
    }
    
    public void DoOnTriggerExit(Collider exiting_object)
    {
        TornadoCanCatchThis tccto = (TornadoCanCatchThis)exiting_object.gameObject.GetComponent(typeof(TornadoCanCatchThis));

        if (tccto != null)
        {
            // Unlike entry, exit is handled even while paused. Only tracked objects are processed:
            // they are launched with a random vector if they can be launched, otherwise with zero.
            if (contained_objects.Contains(tccto.gameObject))
            {
                if (tccto.CanBeLaunchedFromTornado())
                {
                    tccto.LaunchedByTornado(this, launch_range);
                }
                else
                {
                    tccto.LaunchedByTornado(this, Vector3.zero);
                }

                if (activation_sound != null)
                {
                    activation_sound.stopSFX(false);
                }

                // Removed after the launch call, so the object is not launched again in OnDestroy.
                contained_objects.Remove(tccto.gameObject);
            }
        }
    }

    void OnDestroy()
    {
        // Every object still held is launched with its own random vector when the tornado goes
        // away.
        contained_objects.ForEach(delegate(GameObject obj)
        {
            obj.GetComponent<TornadoCanCatchThis>().LaunchedByTornado(this, launch_range);
        });
    }

    /// <summary>
    /// Drops an object from the list without launching it or stopping the sound.
    /// </summary>
    public void removeMe(GameObject pObject)
    {
        contained_objects.Remove(pObject);
    }
}
