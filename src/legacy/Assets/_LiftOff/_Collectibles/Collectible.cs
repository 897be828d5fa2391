/*
 * Base class for pickups. At Start it runs the subclass setup, then ensures a trigger sphere and
 * the Collectible layer. A trigger entry collects the item once: it plays an optional sound,
 * credits score_ to the current stage for foxfire and flower-ring subclasses, and flags the item.
 * Update then destroys the object once that sound has finished. Pausing stops both collection and
 * destruction.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Collectible : MonoBehaviour
{
    private const float DEFAULT_SPHERE_COLLIDER_RADIUS = 2f;

    public enum Type
    {
        NOTHING = 0,
        FLOWEROCKETS = 1,
        FOXFIRE = 2,
        TANKS = 3
    }

    protected Type m_Classification;

    public Type Classification
    {
        get { return m_Classification; }
    }

    protected bool m_Paused = false;

    public virtual void OnPause(bool pStatus)
    {
        m_Paused = pStatus;
    }

    protected int score_ = 0;

    protected string collection_sound_path = string.Empty;
    protected SFX collection_sound;
    protected Transform collection_transform;
    protected GameObject collection_effect;
    private bool ready_for_destruction_ = false;

    public bool ready_for_destruction
    {
        get { return ready_for_destruction_; }
    }

    protected virtual void autoBuild()
    {
        if (collider == null)
        {
            // Added only when no collider exists, so a collider from the prefab is kept as is,
            // including its trigger setting.
            gameObject.AddComponent(typeof(SphereCollider));
            SphereCollider collider = (SphereCollider)gameObject.collider;
            collider.center = Vector3.zero;
            collider.radius = DEFAULT_SPHERE_COLLIDER_RADIUS;
            collider.isTrigger = true;
        }

        gameObject.layer = Layer.Collectible;
    }

    protected virtual void doStart()
    {
    }

    // Runs when object is instantiated:
    protected void Start()
    {
        // doStart runs before autoBuild, so a subclass that adds its own collider there prevents
        // the default sphere.
        doStart();

        autoBuild();
    }

    protected virtual void doHandleCollection()
    {
    }

    public void handleCollection()
    {
        // Guards against double collection: a second trigger entry before destruction does
        // nothing.
        if (ready_for_destruction_)
            return;

        // Subclass does its work.
        doHandleCollection();

        // Sound it
        if (collection_sound_path != string.Empty)
            collection_sound = SoundManager.instance.createNewSFX(collection_transform, collection_sound_path, true);

        // Score goes to the stage only for these two subclasses; other types just get the sound
        // and the flag.
        if (this is FoxfireCollectible)
            GameManager.instance.current_stage.ModFoxfire(score_);
        else if (this is FlowerRingCollectible)
            GameManager.instance.current_stage.ModFlowerings(score_);

        // Mark for destruction
        ready_for_destruction_ = true;
    }

    protected virtual void doOnTriggerEnter()
    {
    }

    // called when something enters the trigger:
    private void OnTriggerEnter()
    {
        if (m_Paused)
            return;

        doOnTriggerEnter();

        handleCollection();
    }

    protected virtual void doUpdate()
    {
    }

    // Runs once per frame:
    private void Update()
    {
        if (m_Paused)
            return;

        doUpdate();

        // if destroy, then destroy
        if (ready_for_destruction_)
        {
            // With no sound, or a null result from createNewSFX, the object is destroyed at once;
            // otherwise it waits until finished becomes true.
            if (collection_sound != null)
            {
                if (collection_sound.finished)
                    Destroy(gameObject);
            }
            else
                Destroy(gameObject);
        }
    }
}
