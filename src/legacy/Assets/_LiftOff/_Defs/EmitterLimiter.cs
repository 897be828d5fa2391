/*
 * Trims particle effects on Start according to the GameManager particle settings.
 */
using UnityEngine;

public class EmitterLimiter : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        if (!GameManager.useParticles)
        {
            ParticleEmitter[] emitters = GetComponentsInChildren<ParticleEmitter>();

            foreach (ParticleEmitter emitter in emitters)
            {
                // Destroys each emitter's whole GameObject, which can be this object itself.
                if (emitter)
                    Destroy(emitter.gameObject);
            }

            return;
        }

        if (GameManager.lowerParticlesEmissionRate)
        {
            float percent = 0;

            string name = gameObject.name.ToLower();
            // The first matching substring wins, so "foxfire_cloud" takes the cloud percent. A
            // name that matches none keeps percent 0 and stops emission entirely.
            if (name.Contains("cloud"))
                percent = GameManager.cloudEmissionPercent / 100f;
            else if (name.Contains("foxfire"))
                percent = GameManager.foxfireEmissionPercent / 100f;
            else if (name.Contains("water"))
                percent = GameManager.waterBubblesEmissionPercent / 100f;
            else if (name.Contains("mortar"))
                percent = GameManager.mortarEmissionPercent / 100f;

            ParticleEmitter[] emitters = GetComponentsInChildren<ParticleEmitter>();

            foreach (ParticleEmitter emitter in emitters)
            {
                // Example: a maxEmission of 20 with cloudEmissionPercent 50 becomes 10.
                emitter.maxEmission *= percent;
                emitter.minEmission *= percent;
            }
        }
    }
}
