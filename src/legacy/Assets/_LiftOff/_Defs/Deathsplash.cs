/*
 * On Start, emits one burst from this object's particle emitter and sets autodestruct, so Unity
 * removes the object once the particles are gone. Nothing happens when particles are turned off
 * globally.
 */
using UnityEngine;

public class DeathSplash : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        if (!GameManager.useParticles)
            return;

        ParticleEmitter pe;
        ParticleAnimator pa;

        pe = (ParticleEmitter)GetComponent(typeof(ParticleEmitter));

        if (pe != null)
        {
            pe.Emit();
            pa = (ParticleAnimator)GetComponent(typeof(ParticleAnimator));
            if (pa)
            {
                pa.autodestruct = true;
            }
        }
    }
}
