/*
 * Scrolls this renderer's main texture by adding uvAnimationRate times the frame time each frame,
 * so the default (1, 0) moves one texture width per second; the offset stops growing while paused.
 */
using UnityEngine;

public class TitleWaterPlaneScroller : MonoBehaviour {
    private bool m_Paused = false;

    public Vector2 uvAnimationRate = new Vector2(1.0f, 0.0f);
    
    Vector2 uvOffset = Vector2.zero;
    
    public void OnPause(bool pStatus)
    {
        if (m_Paused != pStatus)
        {
            m_Paused = pStatus;
        }
    }
    
    void LateUpdate()
    {
        if (m_Paused)
        {
            return;
        }
        
        uvOffset += (uvAnimationRate * Time.deltaTime);
        
        if (renderer.enabled)
        {
            renderer.material.SetTextureOffset("_MainTex", uvOffset);
        }
    }
}
