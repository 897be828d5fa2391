/*
 * Base component for destroyable targets. It ranks a launch vector's magnitude into a color rank,
 * maps ranks to material paths and color values, and offers a coroutine that flashes renderers
 * toward a color and back. On Start it runs the subclass hook doStart, then autoBuild strips any
 * Rigidbody and makes sure there is a collider. Collisions are forwarded to doOnCollisionEnter
 * only while unpaused and not yet detonated. detonate runs doDetonate, credits score_ to the
 * current stage by subclass type, removes the physics components and mesh, optionally detaches
 * children and destroys the object, then marks it detonated.
 */
using UnityEngine;
using System.Collections;
using Defs = LiftOff.Defs;

[ExecuteInEditMode]
public class Target : MonoBehaviour
{
    /// <summary>
    /// The default magnitude is 50, which GetColorRanking places in the CHARCOAL rank.
    /// </summary>
    public Vector3 launch_vector = new Vector3(0, 50, 0);

    private const float DEFAULT_SPHERE_COLLIDER_RADIUS = 4f;
    /// <summary>
    /// Cached in Start and stays null until Start has run.
    /// </summary>
    protected Transform m_Transform;

    public enum Type {
        NOTHING, FLOWEROCKETS, TANKS
    }
    protected GameObject target_mesh;
    protected Vector3 launch_position_offset;

    protected Type m_Classification;
    public Type Classification
    {
        get { return m_Classification; }
    }

    protected GameStage CGameStage
    {
        get { return GameManager.instance.current_stage; }
    }

    protected int score_;
    public int Score
    {
        get { return score_; }
    }

    protected bool m_Paused = false;
    public virtual void OnPause(bool pStatus)
    {
        m_Paused = pStatus;
    }

    protected bool m_DetachOnDetonation = true;
    public bool DetachOnDetonation
    {
        get { return m_DetachOnDetonation; }
        set { m_DetachOnDetonation = value; }
    }

    protected bool m_DestroyOnDetonation = true;
    public bool DestroyOnDetonation
    {
        get { return m_DestroyOnDetonation; }
        set { m_DestroyOnDetonation = value; }
    }

    /// <summary>
    /// Thresholds are checked from the highest down, so each rank covers a half-open band: 130
    /// gives YELLOW, exactly 100 gives BLUE, and 74.9 gives CHARCOAL.
    /// </summary>
    public static Defs.ColorRank GetColorRanking(Vector3 launch_vector)
    {
        float mag = launch_vector.magnitude;

        if (mag >= 150f) return Defs.ColorRank.WHITE;
        if (mag >= 125f) return Defs.ColorRank.YELLOW;
        if (mag >= 100f) return Defs.ColorRank.BLUE;
        if (mag >= 75f) return Defs.ColorRank.RED;
        return Defs.ColorRank.CHARCOAL;
    }

    /// <summary>
    /// Any rank not listed falls through to the WHITE material, the same fallback
    /// GetColorValueByRank uses.
    /// </summary>
    public static string GetColorMaterialPathByRank(Defs.ColorRank cRank)
    {
        switch (cRank)
        {
            case Defs.ColorRank.CHARCOAL:
                return GlobalDefines.CHARCOAL_TARGET_MAT_FILE_NAME;
            case Defs.ColorRank.RED:
                return GlobalDefines.RED_TARGET_MAT_FILE_NAME;
            case Defs.ColorRank.BLUE:
                return GlobalDefines.BLUE_TARGET_MAT_FILE_NAME;
            case Defs.ColorRank.YELLOW:
                return GlobalDefines.YELLOW_TARGET_MAT_FILE_NAME;
            case Defs.ColorRank.WHITE:
            default:
                return GlobalDefines.WHITE_TARGET_MAT_FILE_NAME;
        }
    }

    public static Color GetColorValueByRank(Defs.ColorRank cRank)
    {
        switch (cRank)
        {
            case Defs.ColorRank.CHARCOAL:
                return new Color(40f / 255f, 40f / 255f, 40f / 255f, 1f);
            case Defs.ColorRank.RED:
                return new Color(1f, 0f, 0f, 1f);
            case Defs.ColorRank.BLUE:
                return new Color(0f, 0f, 254f / 255f, 1f);
            case Defs.ColorRank.YELLOW:
                return new Color(1f, 251f / 255f, 0f, 1f);
            case Defs.ColorRank.WHITE:
            default:
                return new Color(215f / 255f, 215f / 255f, 215f / 255f, 1f);
        }
    }

    public static IEnumerator FlashColor(float time, Renderer[] renderers, Color toColor)
    {
        return FlashColor(time, renderers, toColor, 1);
    }

    public static IEnumerator FlashColor(float time, Renderer[] renderers, Color toColor, int numTimes)
    {
        return FlashColor(time, renderers, toColor, numTimes, 1f);
    }

    /// <summary>
    /// Each flash lerps every renderer's "_Color" from its starting value to toColor over the first
    /// half of the duration and back over the second half, advancing once per frame. time is
    /// multiplied by timeRate after that flash's rate is taken, so time 1, timeRate 0.5 and
    /// numTimes 3 give flashes of 1, 0.5 and 0.25 seconds.
    /// </summary>
    public static IEnumerator FlashColor(float time, Renderer[] renderers, Color toColor, int numTimes, float timeRate)
    {
        int i = 0;
        float rate = 1.0f / time;

        // Colors are captured once before any flash, so every flash returns to the same starting
        // color rather than to a color from partway through a flash.
        Color[] originalColors = new Color[renderers.Length];

        for (i = 0; i < renderers.Length; i++)
        {
            originalColors[i] = renderers[i].material.GetColor("_Color");
        }

        while (numTimes-- > 0)
        {
            float step = 0;
            rate = (1.0f / time);

            time *= timeRate;

            while (step < 1)
            {
                // step can overshoot 1 on the last frame of a flash; Color.Lerp clamps its factor,
                // so the final color is exactly the original.
                step += Time.deltaTime * rate;

                if (step < 0.5f)
                {
                    for (i = 0; i < renderers.Length; i++)
                    {
                        if (i >= originalColors.Length)
                        {
                            break;
                        }

                        renderers[i].material.SetColor("_Color", Color.Lerp(originalColors[i], toColor, (step / 0.5f)));
                    }
                }
                else
                {
                    for (i = 0; i < renderers.Length; i++)
                    {
                        if (i >= originalColors.Length)
                        {
                            break;
                        }

                        renderers[i].material.SetColor("_Color", Color.Lerp(toColor, originalColors[i], ((step - 0.5f) / 0.5f)));
                    }
                }

                // Yielding null resumes the loop on the next frame, so this must be run through
                // StartCoroutine to animate.
                yield return null;
            }
        }
    }

    void Awake()
    {
        // Set in Awake, so the object is on the Target layer before Start and before any
        // collision.
        this.gameObject.layer = Layer.Target;
    }

    /// <summary>
    /// Runs after doStart. It removes any Rigidbody immediately, and if the object has no collider
    /// it adds a SphereCollider of radius 4 so the target can still be hit.
    /// </summary>
    protected virtual void autoBuild()
    {
        Component rbcomponent = this.gameObject.GetComponent<Rigidbody>();
        if (rbcomponent != null)
        {
            DestroyImmediate(rbcomponent);
        }
        if (this.collider == null)
        {
            destroyCollider();
            this.gameObject.AddComponent(typeof(SphereCollider));
            SphereCollider collider_as_SphereColider = (SphereCollider)this.collider;
            collider_as_SphereColider.radius = DEFAULT_SPHERE_COLLIDER_RADIUS;
        }
    }

    protected virtual void doStart()
    {
    }

    protected void Start()
    {
        m_Transform = transform;

        // doStart runs before autoBuild, so a subclass can add its own collider in doStart and
        // autoBuild will keep it instead of adding a sphere.
        doStart();
        autoBuild();
    }

    protected void destroyCollider()
    {
        if (this.collider != null)
        {
            DestroyImmediate(this.collider);
        }
    }

    public void destroyMesh()
    {
        if (target_mesh != null)
        {
            DestroyImmediate(target_mesh.gameObject);
            target_mesh = null;
        }
    }

    protected virtual void doOnCollisionEnter(Collision collision)
    {
    }

    void OnCollisionEnter(Collision collision)
    {
        if (m_Paused)
        {
            return;
        }

        // Once detonated, further hits are ignored, even though the object itself lingers until
        // Destroy takes effect at the end of the frame.
        if (!m_detonated)
        {
            doOnCollisionEnter(collision);
        }
    }

    protected virtual void doDetonate()
    {
    }

    protected bool m_detonated = false;
    public void detonate()
    {
        detonate(false);
    }

    public void detonate(bool wait)
    {
        doDetonate();

        // Only a positive score is credited: BasicTarget adds to flowerockets, TankTarget and
        // UFOTarget add to enemies, and any other subclass credits nothing.
        if (score_ > 0)
        {
            if (this is BasicTarget)
            {
                GameManager.instance.current_stage.ModFlowerockets(score_);
            }
            else if (this is TankTarget)
            {
                GameManager.instance.current_stage.ModEnemies(score_);
            }
            else if (this is UFOTarget)
            {
                GameManager.instance.current_stage.ModEnemies(score_);
            }
        }

        // Destroy is deferred to the end of the frame, so the collider, rigidbody and mesh still
        // exist for the rest of this call.
        if (this.collider != null)
        {
            Destroy(this.collider);
        }

        if (this.rigidbody != null)
        {
            Destroy(this.rigidbody);
        }

        if (target_mesh != null)
        {
            Destroy(target_mesh);
        }

        // Detaching lets the children outlive the target when its own object is destroyed below.
        if (m_DetachOnDetonation)
        {
            gameObject.transform.DetachChildren();

        }

        if (m_DestroyOnDetonation)
        {
            Destroy(gameObject);
        }

        // Set last, so doDetonate and the scoring above still see the target as not detonated;
        // OnCollisionEnter checks this flag.
        m_detonated = true;
    }


}
