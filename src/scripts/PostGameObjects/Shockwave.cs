/*
 * Grows a trigger sphere and a visual ring, fades the ring out, then destroys the object. Start
 * makes sure a trigger sphere collider and a kinematic rigidbody exist. It also loads a burst
 * sphere when GMBoom is set, or a flat ring otherwise, and parents it here. make sets the target
 * radius, growth speed and starting size. Update grows the scale each unpaused frame, lowers the
 * ring's alpha, and destroys the object at the target radius. GMBoom must be set before Start
 * runs, because Start reads it to choose the ring.
 */
using UnityEngine;

/// <summary>
/// Expanding, fading shockwave
/// </summary>
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(SphereCollider))]
public class Shockwave : MonoBehaviour
{
    #region Members

    private bool m_GMBoom = false;
    private GameObject shockwaveRing;        ///< expanding ring for shockwave touch
    private Material shockwaveMat;
    /// <summary>
    /// Written straight into the local scale; with the collider radius fixed at 1 this is also the
    /// touching radius.
    /// </summary>
    private float m_CurrentScale;   ///< current radius of touching area
    private SphereCollider pSphereCollider;   ///< Collidor
    private float m_InitialRadius; ///< initial radius of touching area
    protected bool m_Paused = false;
    private Transform m_Transform = null;
    /// <summary>
    /// Growth rate in radius units per second, taken from the speed argument of make.
    /// </summary>
    private float m_ExplosionTime = 1f;
    private Color m_ShockwaveColor = Color.white;
    private float m_MaxExplosionRadius = 5.0f;
    private int m_Damage = 1;
    #endregion

    #region Accessors/Mutators

    /// <summary>
    /// if this is a grand marshal boom
    /// </summary>
    public bool GMBoom
    {
        get
        {
            return m_GMBoom;
        }
        set
        {
            m_GMBoom = value;
        }
    }

    /// <summary>
    /// Initial radius of expansion
    /// </summary>
    public float InitialRadius
    {
        get
        {
            return m_InitialRadius;
        }
        set
        {
            m_InitialRadius = value;
        }
    }

    /// <summary>
    /// Base damage amount for wave
    /// </summary>
    public int Damage
    {
        get
        {
            return m_Damage;
        }
        set
        {
            m_Damage = value;
        }
    }

    #endregion

    /// <summary>
    /// Pause
    /// </summary>
    /// <param name="pStatus"></param>
    public virtual void OnPause(bool pStatus)
    {
        if (m_Paused != pStatus)
        {
            m_Paused = pStatus;
        }
    }


    /// <summary>
    /// Get components and references
    /// </summary>
    void Start()
    {
        m_Transform = transform;

        if (collider == null)
        {
            gameObject.AddComponent<SphereCollider>();
        }
        if (rigidbody == null)
        {
            gameObject.AddComponent<Rigidbody>();
        }
        if (pSphereCollider == null)
        {
            pSphereCollider = (SphereCollider)collider;
            // Radius 1 keeps the collider's reach equal to the scale written in Update; trigger
            // mode reports contacts without pushing anything.
            pSphereCollider.radius = 1.0f;
            pSphereCollider.isTrigger = true;
        }

        if (rigidbody != null)
        {
            rigidbody.useGravity = false;
            rigidbody.isKinematic = true;
        }

        if(m_GMBoom)
        {
            if(RuntimeLoad.AsGameObject("Grand Marshal/GM Burst Sphere", out shockwaveRing, true))
            {
                shockwaveRing.transform.parent = transform;
                shockwaveRing.transform.localPosition = Vector3.zero;
                MeshRenderer gm_mr = (MeshRenderer)shockwaveRing.GetComponentInChildren<MeshRenderer>();
                // Renderer.material returns a per-renderer instance, so the alpha changes in
                // Update affect only this ring.
                shockwaveMat = gm_mr.material;
            }
        }
        else
        {

            if (RuntimeLoad.AsGameObject("Tanks/Effects/Shockwave", out shockwaveRing, true))
            {
                shockwaveRing.transform.parent = transform;
                // The flat ring sits one local height up and is widened to 2x2; non-GM waves keep
                // their own Y scale at 1 in Update.
                shockwaveRing.transform.localPosition = transform.up * transform.localScale.y;
                shockwaveRing.transform.localScale = new Vector3(2, 2, 1);
                MeshRenderer mr = (MeshRenderer)shockwaveRing.GetComponentInChildren<MeshRenderer>();
                shockwaveMat = mr.material;
            }
        }

        gameObject.layer = Layer.Explosion;
    }

    /// <summary>
    /// create
    /// </summary>
    /// <param name="radius">Final radius</param>
    /// <param name="speed">Blast speed</param>
    public void make(float radius, float speed)
    {
        m_MaxExplosionRadius = radius;
        m_ExplosionTime = speed;
        // A non-positive initial radius leaves the current scale as it was, zero on a fresh wave.
        if (m_InitialRadius > 0)
        {
            m_CurrentScale = m_InitialRadius;
        }
    }

    /// <summary>
    /// Do Update
    /// </summary>
    void Update()
    {
        if(m_Paused)
        {
            return;
        }
        if (m_CurrentScale < m_MaxExplosionRadius)
        {
            // Example: initial radius 8, radius 50 and speed 25 reach 50 after (50-8)/25 = 1.68
            // seconds; the last step can overshoot.
            m_CurrentScale += m_ExplosionTime * Time.deltaTime;
            // Alpha falls linearly with size: scale 8 of 50 gives 0.84, scale 25 of 50 gives 0.5.
            m_ShockwaveColor.a = 1.0f - m_CurrentScale / m_MaxExplosionRadius;
            if (shockwaveMat != null)
            {
                shockwaveMat.SetColor("_MainColor", m_ShockwaveColor);
            }
            if (m_GMBoom)
            {
                m_Transform.localScale = new Vector3(m_CurrentScale, m_CurrentScale, m_CurrentScale);
            }
            else
            {
                // Non-GM waves grow only in X and Z and stay a flat disc.
                m_Transform.localScale = new Vector3(m_CurrentScale, 1.0f, m_CurrentScale);
            }
        }
        else
        {
            // This also removes the parented ring; TankExplosion waits for this to stop its
            // emitters.
            Destroy(gameObject);
        }
    }

}
