/*
 * Base for pausable trail effects: the activation hooks do nothing by default, and isActive
 * reports gameObject.active.
 */
using UnityEngine;

public abstract class TrailEffect : MonoBehaviour
{
    protected bool m_Paused = false;

    public virtual void OnPause(bool pStatus)
    {
        m_Paused = pStatus;
    }

    public virtual void activate() { }
    public virtual void deactivate() {}
    public virtual bool isActive() { return gameObject.active; }
}
