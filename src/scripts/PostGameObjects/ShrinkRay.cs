using System.Collections;
using UnityEngine;

/// <summary>
/// Shinks object and destroys after X time
/// </summary>
public class ShrinkRay : MonoBehaviour
{
    #region Members

    private Transform m_Transform;                      ///< Cache
    public float m_TTL = 1.0f;                          ///< Duration until destroy
    private Vector3 m_InitialScale = Vector3.one;       ///< Cache

    #endregion

    #region Unity Functions

    /// <summary>
    /// Cache and start shrinking. 
    /// </summary>
    void Start()
    {
        m_Transform = transform;
        m_InitialScale = m_Transform.localScale;
        StartCoroutine(ShrinkIt(m_TTL));
    }

    #endregion

    #region Coroutines
    /// <summary>
    /// Animation followed by object destruction
    /// </summary>
    /// <param name="ttl">Time to destroy</param>
    /// <returns></returns>
    private IEnumerator ShrinkIt(float ttl)
    {
        // Detaching makes localScale the world scale, and the shrink then survives the parent's
        // destruction.
        m_Transform.parent = null;

        // ttl must be positive. Example: ttl 0.5 gives rate 2, so step reaches 1 after half a
        // second of unpaused time.
        float rate = 1.0f / ttl;
        float step = 0.0f;

        // With no current stage, the object is destroyed at once without shrinking.
        if(GameManager.instance.current_stage != null)
        {
            while (step < 1.0f)
            {
                // While paused, step is frozen and the loop keeps yielding, so pause time does not
                // count toward ttl.
                if (GameManager.instance.current_stage != null && !GameManager.instance.current_stage.Paused)
                {
                    step += Time.deltaTime * rate;
                    m_Transform.localScale = Vector3.Lerp(m_InitialScale, Vector3.zero, MathS.SmoothStep(0.0f, 1.0f, step));
                }
                yield return null;
            }
        }

        Destroy(gameObject);
        yield return null;
    }

    #endregion
}
