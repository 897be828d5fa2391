/*
 * A burst effect that, at Start, attaches a dome particle prefab under this object, loaded from
 * m_AssetPath or a default path. It detonates by switching the prefab's emitter on and reports
 * detonating while emission is on. The Reusable flag maps, inverted, to the animator's
 * autodestruct, so a reusable effect is not destroyed when its particles die out.
 */
using UnityEngine;

public class DomeBurstEffect : BurstEffect
{
   
    public override bool Reusable
    {
        set
        {
            // m_Reusable is stored even before the particle system exists, and doStart applies it
            // once the prefab is loaded.
            m_Reusable = value;
            if (particle_system != null)
            {
                ParticleAnimator pa = (ParticleAnimator)particle_system.gameObject.GetComponent(typeof(ParticleAnimator));
                // Reusable means no autodestruct; this reads the ParticleAnimator on the loaded
                // prefab without a null check.
                pa.autodestruct = !value;
            }
        }

    }



	public GameObject particle_system;

    protected override void doStart()
    {
        // Load the dome prefab and instantiate it in the scene
        ResourceLoader rl = new ResourceLoader();
        if (string.IsNullOrEmpty(m_AssetPath))
        {
            m_AssetPath = "Resource Prefabs/Effects/Fireworks/Dome blue"; // this is the default asset path
        }

        particle_system = (GameObject)rl.load(m_AssetPath); // this loads the asset specified in the editor

        // Parenting and then zeroing localPosition puts the dome exactly at this object's origin.
        particle_system.gameObject.transform.parent = this.gameObject.transform;
        particle_system.transform.localPosition = Vector3.zero;

        rl.unloadAll();
        rl = null;

        if (m_Reusable)
        {
  
            ParticleAnimator pa = (ParticleAnimator)particle_system.gameObject.GetComponent(typeof(ParticleAnimator));
            pa.autodestruct = false;
        }
    }

    protected override void doUpdate()
    {
    }

    protected override void doDetonate()
    {
        if (particle_system != null)
        {
            // Emission stays on after this call, so isDetonating keeps reporting true until
            // something turns emit off.
            particle_system.particleEmitter.emit = true;
        }
    }

    public override bool isDetonating()
    {
        if ((particle_system != null) && particle_system.particleEmitter.emit)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Each guard logs and returns without making changes; otherwise the animator's colour cycle is
    /// replaced with the given array.
    /// </summary>
    public void setAnimationColors(Color[] animation_colors)
    {
        if (particle_system == null)
        {
            Debug.Log("DomeBurstEffect - setAnimationColors() Error! - Particle system is null!");
            return;
        }

        if (animation_colors == null)
        {
            Debug.Log("DomeBurstEffect - setAnimationColors() Error! - Null animation_colors value!");
            return;
        }

        ParticleAnimator pa = (ParticleAnimator)particle_system.gameObject.GetComponent(typeof(ParticleAnimator));
        if (pa == null)
        {
            Debug.Log("DomeBurstEffect - setAnimationColors() Error! - No particle animator available!");
            return;
        }

        pa.colorAnimation = animation_colors;
    }
}
