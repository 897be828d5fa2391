using UnityEngine;

[ExecuteInEditMode]
public class Damage : MonoBehaviour
{
	private ParticleEmitter	m_pParticleEmitter;
	
	private ParticleAnimator m_pParticleAnimator;

    // Use this for initialization
    void Awake()
    {
        m_pParticleEmitter = (ParticleEmitter)gameObject.GetComponent(typeof(ParticleEmitter));
        // Emission stays off until SetEmissionRate is called.
        m_pParticleEmitter.emit = false;

        m_pParticleAnimator = (ParticleAnimator)gameObject.GetComponent(typeof(ParticleAnimator));
    }
	
	public void	SetEmissionRate(float max, float min)
	{
		m_pParticleEmitter.emit			= true;
	    
		if (m_pParticleEmitter)
		{
	        // Arguments are intervals in seconds. min 0.5 gives minEmission 2 per second.
	        m_pParticleEmitter.minEmission = 1.0f / min;
	        m_pParticleEmitter.maxEmission = 1.0f / max;
		}
	}
	
	public void Done()
	{
		// stop emitting particles:
		if (m_pParticleEmitter)
		{
            m_pParticleEmitter.emit = false;
		}
		
		// if we still have particles, we have to tell them to kill themselves:
        if (m_pParticleAnimator)
		{
			// Remaining particles finish, and the object then removes itself.
			m_pParticleAnimator.autodestruct	= true;
		}
	}
}
