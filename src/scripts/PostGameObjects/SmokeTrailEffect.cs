/*
 * Manages the particle emitters under a rocket's smoke trail. Start scales their emission down
 * when reduced particles are configured. activate and deactivate switch emission on or off, and
 * isActive reports whether any emitter still emits. OnPause disables emitters while paused, and
 * Update destroys the trail object once it has no children left.
 */
using System;
using UnityEngine;

/// <summary>
/// Smoke trail on rocket
/// </summary>
public class SmokeTrailEffect : TrailEffect
{
    #region Unity functions

    // Use this for initialization
    private void Awake()
    {

    }

    /// <summary>
    /// Lower emission rates if required
    /// </summary>
    public void Start()
    {
        if (!GameManager.useParticles)
        {
            return;
        }

        Transform[] transforms = GetComponentsInChildren<Transform>();

        foreach (Transform emitter in transforms)
        {
            // With rocketEmissionPercent at 50, an emitter with maxEmission 20 and minEmission 10
            // drops to 10 and 5.
            if (GameManager.lowerParticlesEmissionRate)
            {
                ParticleEmitter pe = emitter.gameObject.GetComponent<ParticleEmitter>();
                if (pe)
                {
                    pe.maxEmission *= GameManager.rocketEmissionPercent / 100f;
                    pe.minEmission *= GameManager.rocketEmissionPercent / 100f;
                }
            }
        }
    }

    /// <summary>
    /// Pause
    /// </summary>
    /// <param name="pStatus"></param>
    public override void OnPause(bool pStatus)
    {
        // Acts only on a real change, so repeated calls with the same value leave the emitters and
        // the base class untouched.
        if (m_Paused != pStatus)
        {
            ParticleEmitter[] emitters = GetComponentsInChildren<ParticleEmitter>();
            foreach (ParticleEmitter emitter in emitters)
            {
                // Disabling the component freezes the emitter while paused; unpausing enables it
                // again.
                emitter.enabled = pStatus ? false : true;
            }
            base.OnPause(pStatus);
        }
    }

    /// <summary>
    /// Destroy with none left
    /// </summary>
    void Update()
    {
        if (gameObject.transform.childCount == 0)
        {
            Destroy(gameObject);
        }
    }


    #endregion

    #region Action functions

    /// <summary>
    /// Enable all particle emitters
    /// </summary>
    public override void activate()
    {
        // Passing true includes emitters on inactive children, so their flags are set even while
        // those objects are switched off.
        Component[] components = GetComponentsInChildren(typeof(ParticleEmitter), true);

        if (components != null)
        {
            foreach (ParticleEmitter emitter in components)
            {
                // When particles are turned off globally, activate forces emission off instead of
                // on.
                if (GameManager.useParticles)
                {
                    if (emitter != null)
                    {
                        emitter.emit = true;
                    }
                }
                else
                {
                    emitter.emit = false;
                }
            }
        }
    }

    /// <summary>
    /// Disable particle emitters
    /// </summary>
    public override void deactivate()
    {
        Component[] components = GetComponentsInChildren(typeof(ParticleEmitter), true);

        if (components != null)
        {
            foreach (ParticleEmitter emitter in components)
            {
                if (emitter != null)
                {
                    emitter.emit = false;
                }
            }
        }
    }

    /// <summary>
    /// Detects if particle emitters are on
    /// </summary>
    /// <returns></returns>
    public override bool isActive()
    {
        Component[] components = GetComponentsInChildren(typeof(ParticleEmitter), true);

        if (components != null)
        {
            foreach (ParticleEmitter emitter in components)
            {
                if (emitter != null)
                {
                    // Returns at the first emitting emitter; a trail with no emitters, or none
                    // emitting, gives false.
                    if (emitter.emit == true)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }


    #endregion
}
