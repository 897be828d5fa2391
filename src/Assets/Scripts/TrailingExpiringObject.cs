/*
 * An ExpiringObject that carries SeekingObject along with TargetObject. Start resets its own
 * transform to the world origin, parents the seeking object under it, copies the target's
 * position, rotation and scale onto it, and marks it Attached. On each unpaused frame the seeking
 * object follows the target's position but not its rotation. The object destroys itself once
 * either the target or the seeking object is gone.
 */
using UnityEngine;

public class TrailingExpiringObject : ExpiringObject
{
    public GameObject TargetObject;
    private GameObject m_SeekingObject;

    public bool Attached = false;

    public GameObject SeekingObject
    {
        get { return m_SeekingObject; }
        set { m_SeekingObject = value; }
    }

    public bool Valid
    {
        get { return m_SeekingObject != null && TargetObject != null; }
    }

    protected override void Start()
    {
        base.Start();

        transform.position = Vector3.zero;
        transform.localScale = Vector3.one;
        transform.rotation = Quaternion.identity;

        if (m_SeekingObject != null)
        {
            m_SeekingObject.transform.parent = transform;
        }

        if (TargetObject != null)
        {
            m_SeekingObject.transform.position = TargetObject.transform.position;
            m_SeekingObject.transform.rotation = TargetObject.transform.rotation;
            m_SeekingObject.transform.localScale = TargetObject.transform.localScale;

            Attached = true;
        }

        if (Valid)
        {
        }
    }

    protected override void Update()
    {
        if (TargetObject == null)
        {
            //we've been deleted
            Destroy(gameObject);
            return;
        }

        if (m_SeekingObject == null)
        {
            //we've been deleted
            Destroy(gameObject);
            return;
        }

        if (!m_Paused)
        {
            if (Attached)
            {
                m_SeekingObject.transform.position = TargetObject.transform.position;
            }

            // base.Update runs only while unpaused, as decided by the inherited m_Paused flag.
            base.Update();
        }
    }

    public void RenderOSD()
    {
    }
}
