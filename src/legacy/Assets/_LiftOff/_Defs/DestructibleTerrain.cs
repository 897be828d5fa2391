/*
 * A terrain piece that, when detonated, either tips away about the X axis and then drops with a
 * Rigidbody, or fades to a grey recolour and disappears. A coroutine runs the animation over
 * DestructTime seconds and then sets m_DoneDestructing. Update and LateUpdate watch that flag to
 * add physics or destroy the object.
 */
using UnityEngine;
using System.Collections;

public class DestructibleTerrain : MonoBehaviour
{
    public enum DestructType
    {
        BreakAndFall,
        Absorb
    };

    private DestructibleTerrain.DestructType m_Dkt;
    private Transform m_Transform;
    private MeshRenderer m_Renderer;

    private float m_DestructTime = 0.5f;
    private float m_AngleBreakAway;

    private Material[] m_Materials;

    private bool m_Detonating = false;
    private bool m_DoneDestructing = false;

    public DestructibleTerrain.DestructType Dkt { get { return m_Dkt; } set { m_Dkt = value; } }
    public float AngleBreakAway { get { return m_AngleBreakAway; } set { m_AngleBreakAway = value; } }

    public float DestructTime { get { return m_DestructTime; } set { m_DestructTime = value; } }

    void Awake()
    {
        m_Transform = transform;
    }

    // Use this for initialization
    void Start()
    {
        m_Renderer = GetComponent<MeshRenderer>();

        // With the collider destroyed at Start, this piece no longer blocks or detects contact.
        if (collider != null)
            Destroy(collider);
    }

    public void DoDetonate()
    {
        // m_Detonating is never cleared, so every call after the first does nothing.
        if (!m_Detonating)
        {
            m_Detonating = true;
            StartCoroutine(Detonate());
        }
    }

    IEnumerator Detonate()
    {
        float step = 0;
        // step reaches 1 after about DestructTime seconds. With 0.5 the rate is 2, so at 60 fps
        // step grows by about 0.033 a frame and the loop ends after roughly 30 frames. A
        // DestructTime of 0 gives an infinite rate, so the loops end after one frame.
        float rate = 1 / m_DestructTime;

        if (m_Dkt == DestructibleTerrain.DestructType.BreakAndFall)
        {
            // A near-zero angle skips the rotation and goes straight to marking the piece done.
            if (Mathf.Abs(m_AngleBreakAway) > 0.001f)
            {
                while (step < 1)
                {
                    step += (Time.deltaTime * rate);
                    // Sets the world rotation outright to a pure X rotation eased by SmoothStep,
                    // dropping any starting Y or Z rotation.
                    m_Transform.rotation = Quaternion.Euler(new Vector3(MathS.Lerp(0, m_AngleBreakAway, MathS.SmoothStep(0, 1, step)), 0, 0));

                    yield return null;
                }
            }
        }
        else if (m_Dkt == DestructibleTerrain.DestructType.Absorb)
        {
            Renderer[] renderers = GetComponentsInChildren<Renderer>();
            if (renderers != null)
            {
                string mats = string.Empty;
                for (int i = 0; i < renderers.Length; ++i)
                {
                    mats += "[" + i.ToString() + "] " + renderers[i].material.name + "| ";
                }

                m_Materials = new Material[renderers.Length];
                for (int i = 0; i < m_Materials.Length; ++i)
                {
                    // Renderer.material gives each renderer its own material instance, so the
                    // recolour affects only this piece.
                    m_Materials[i] = renderers[i].material;
                }

                float rgb = 0;
                while (step < 1)
                {
                    step += (Time.deltaTime * rate);

                    if (m_Materials != null)
                    {
                        // Brightness eases from 0 to 0.31 on each material's _Recolor colour.
                        rgb = MathS.SmoothStep(0.0f, 0.31f, step);

                        foreach (Material m in m_Materials)
                            m.SetColor("_Recolor", new Color(rgb, rgb, rgb, 1.0f));
                    }

                    yield return null;
                }
            }
        }

        m_DoneDestructing = true;
        yield return null;
    }

    // Update is called once per frame
    void Update()
    {
        // IF DETONATING AND CORUT IS FINISHED, ADD RIGID BODY
        if (m_Detonating && m_DoneDestructing && rigidbody == null)
        {
            // Added only after the coroutine is done, so gravity takes over once the rotation has
            // finished.
            gameObject.AddComponent(typeof(Rigidbody));
        }
    }

    void LateUpdate()
    {
        if (m_Detonating)
        {
            // Absorb pieces are removed as soon as the fade ends. Other detonating pieces are
            // removed once their renderer is off screen, which can happen in the middle of the
            // animation.
            if (m_Dkt == DestructibleTerrain.DestructType.Absorb && m_DoneDestructing)
                Destroy(gameObject);
            else if (m_Renderer != null && m_Renderer.renderer != null && !m_Renderer.renderer.isVisible)
                Destroy(gameObject);
        }
    }
}
