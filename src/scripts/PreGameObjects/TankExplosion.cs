/*
 * Runs a tank explosion: the flame emitters under this object plus a child Shockwave that expands
 * from StartingRadius to shockwaveRadius. Start joins the pause system, then either holds all
 * emitters off (waitForDetonation) or schedules DestroyNow after timeToKillEmission seconds. It
 * then creates the shockwave and starts it at once unless detonation is awaited. Detonate turns
 * the emitters on, starts the shockwave and runs Finish, which waits until the shockwave has
 * destroyed itself and then stops all emission.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Tank explosion effect
/// </summary>
public class TankExplosion : MonoBehaviour
{
    #region Members
    /// <summary>
    /// When true, emitters are held off and the shockwave's make call is left to Detonate.
    /// </summary>
    public bool waitForDetonation;          ///< system shouldn't destroy self 
    public bool GMExplosion = false;
 
    private Shockwave pShockwave = null;            ///< Area of tank effect from blast
    private ParticleEmitter[] m_Emitters = null;    ///< Emitter reference for flames
    private ParticleAnimator[] m_Animators = null;  ///< Animator reference for flames    

    public float timeToKillEmission = 6.0f;      ///< Timer until consider "I'm awesome, Destroy me"
    public float shockwaveRadius = 50.0f;       ///< Boom radius
    public float shockwaveSpeed = 25.0f;        ///< How fast to fade
    public int shockwaveDamage = 1;
    private float m_StartingRadius = 8f;
    #endregion

    #region Accessors/Mutators
    public float StartingRadius
    {
        get
        {
            return m_StartingRadius;
        }
        set
        {
            m_StartingRadius = value;
        }
    }
    #endregion

    #region Coroutines

    /// <summary>
    /// Get onto the list of pause components and set up the shockwave
    /// </summary>
    void Start()
    {
        gameObject.AddComponent(typeof(GenericPauseListener));
        if (waitForDetonation)
        {
            DelayDetonation();
        }
        else
        {
            // Invoke finds the method by name, so renaming DestroyNow silently breaks this timer.
            Invoke("DestroyNow", timeToKillEmission);
        }

        GameObject pShockObj = new GameObject("Shockwave");
        pShockObj.transform.parent = transform;
        pShockObj.transform.localPosition = Vector3.zero;
        // The shockwave's Start has not run yet, so the GMBoom value set below is in place when it
        // picks its ring.
        pShockwave = (Shockwave)pShockObj.AddComponent(typeof(Shockwave));
        if(GMExplosion)
        {
            pShockwave.GMBoom = true;
        }
        pShockwave.InitialRadius = m_StartingRadius;
        pShockwave.Damage = shockwaveDamage;
        if(!waitForDetonation)
        {
            pShockwave.make(shockwaveRadius, shockwaveSpeed);
        }
    }

    /// <summary>
    /// kill particle emitters
    /// </summary>
    /// <param name="parent"></param>
    private void killParticleEmitters(Transform parent)
    {    
         int numChildren = parent.childCount;

        // Recurses through every descendant but skips this object itself, whereas StopEmitting
        // also covers components on the root.
        for(int i=0; i<numChildren;i++)
        {
            Transform currentChild = parent.GetChild(i);
            
            ParticleEmitter tParticleEmitter = (ParticleEmitter) currentChild.GetComponent(typeof(ParticleEmitter)); 
            if(tParticleEmitter != null)
            {
                tParticleEmitter.emit = false;

            }
            
            ParticleAnimator tParticleAnimator = (ParticleAnimator) currentChild.GetComponent(typeof(ParticleAnimator)); 
            
            if(tParticleAnimator != null)
            {
                // With autodestruct on, the legacy animator destroys its GameObject once its
                // particles have all died.
                tParticleAnimator.autodestruct = true;
            }
            if(currentChild.childCount != 0)
            {
                killParticleEmitters(currentChild);
            }
        }
    }

    /// <summary>
    /// Kill emitters
    /// </summary>
    private void StopEmitting()
    {
        ParticleEmitter[] tParticleEmitters = GetComponentsInChildren<ParticleEmitter>();
        
        foreach(ParticleEmitter emitter in tParticleEmitters)
        {
            emitter.emit = false;
        }
        
        ParticleAnimator[] tParticleAnimators = GetComponentsInChildren<ParticleAnimator>();
        
        foreach(ParticleAnimator animator in tParticleAnimators)
        {
            animator.autodestruct = true;
        }
    }

    /// <summary>
    /// Force kill some particle emitters
    /// </summary>
    private void DestroyNow()
    {
        killParticleEmitters(transform);
    }

    private IEnumerator Finish()
    {
        // Unity's equality reports a destroyed component as null, so this loop ends after the
        // shockwave destroys its own object at full radius.
        while (pShockwave != null)
        {
            yield return null;
        }

        StopEmitting();
    }

    public void Detonate()
    {
        // StartCoroutine runs Finish up to its first yield at once; with the shockwave alive it
        // waits, so the emitters switched on below keep emitting until the wave ends.
        StartCoroutine(Finish());
        ParticleEmitter[] allEmitters = GetComponentsInChildren<ParticleEmitter>();

        // Activate all the minion emitters
        foreach (ParticleEmitter emitter in allEmitters)
        {
            emitter.emit = true;
        }

        // Covers Detonate being called before Start has created the shockwave.
        if(pShockwave != null)
        {
            pShockwave.make(shockwaveRadius, shockwaveSpeed);
        }
    }

    /// <summary>
    /// Hold particle emitters until detonation
    /// </summary>
    private void DelayDetonation()
    {
        ParticleEmitter[] allEmitters = GetComponentsInChildren<ParticleEmitter>();

        // Deactivate all the minion emitters
        foreach (ParticleEmitter emitter in allEmitters)
        {
            emitter.emit = false;
        }
    }

    #endregion
}
