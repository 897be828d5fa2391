/*
 * Fires every child ParticleEmitter after a delay and holds back the base expiry update until all
 * of them have fired.
 */
using UnityEngine;
using System.Collections;
using LiftOff.Defs;

public class ExpiringDetonation : ExpiringObject
{
    private bool m_Detonated = false;

    public bool Detonated { get { return m_Detonated; } }

    public ParticleEmitter[] emitters;
    public ParticleAnimator[] animators;

    // Use this for initialization
    protected override void Start()
    {
        base.Start();
        // Set after base.Start, so this is the expiry mode that is kept.
        m_Expiry = ExpiryMode.EMITTER;
        m_Detonated = false;

        emitters = GetComponentsInChildren<ParticleEmitter>();
    }

    public void DoDetonate(float time)
    {
        StartCoroutine(Detonate(time));
    }

    IEnumerator Detonate(float time)
    {
        yield return new WaitForSeconds(time);
        // One emitter fires per frame, and m_Detonated becomes true only after the last one.
        foreach (ParticleEmitter emitter in emitters)
        {
            emitter.Emit();
            yield return null;
        }

        m_Detonated = true;
    }

    // Update is called once per frame
    protected override void Update()
    {
        // Until detonation completes, and while paused, base.Update is skipped entirely.
        if (m_Paused || !m_Detonated)
            return;

        base.Update();
    }
}
