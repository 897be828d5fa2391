/*
 * Pauses and resumes the particle emitters and animations found under this object. It keeps a flag
 * so that repeated calls with the same status do nothing. Start caches these components, so until
 * it runs OnPause only records the flag.
 */
using UnityEngine;

public class GenericPauseListener : MonoBehaviour
{	
	protected bool m_Paused = false;
    protected ParticleEmitter[] m_Emitters;
    protected Animation[] m_Animations;
	
	public bool Paused
	{
	    get
	    {
		    return this.m_Paused;
	    }
	}
	
	/// <summary>
	/// Pausing disables each cached emitter and sets every animation state's speed to 0. Resuming
	/// enables them and sets every speed to 1, not to any speed a state had before.
	/// </summary>
	public virtual void OnPause(bool pStatus)
	{
		if(this.m_Paused != pStatus)
		{
            if (this.m_Emitters != null)
            {
                foreach (ParticleEmitter emitter in this.m_Emitters)
                {
                    if (emitter != null)
                    {
                        emitter.enabled = pStatus ? false : true;
                    }
                }
            }

            if (this.m_Animations != null)
            {
                foreach (Animation anim in this.m_Animations)
                {
                    if (anim != null)
                    {
                        foreach (AnimationState animState in anim)
                        {
                            if (animState != null)
                            {
                                animState.speed = pStatus ? 0f : 1f;
                            }
                        }
                    }
                }
            }

			this.m_Paused = pStatus;
		}
	}
    protected virtual void Start()
    {
        this.m_Emitters = this.GetComponentsInChildren<ParticleEmitter>();
        this.m_Animations = this.GetComponentsInChildren<Animation>();
    }
}
