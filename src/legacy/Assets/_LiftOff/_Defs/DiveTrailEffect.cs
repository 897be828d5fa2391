using UnityEngine;

public class DiveTrailEffect : MonoBehaviour
{
    private bool m_Paused = false;

    public DiveTrailEffect()
        : base()
    {
    }

    public void OnPause(bool pStatus)
    {
        // Acts only on a change: pausing disables the particle emitter and unpausing re-enables
        // it.
        if (m_Paused != pStatus)
        {
            particleEmitter.enabled = (pStatus ? false : true);
            m_Paused = pStatus;
        }
    }
}
