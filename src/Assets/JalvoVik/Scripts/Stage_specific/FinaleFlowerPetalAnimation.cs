/*
 * Plays one of three named clips on this object's Animation component and reports through
 * readyToDetonate when a flap has finished. Flap marks a flap as in progress, and Update raises
 * readyToDetonate once that clip is no longer playing. FinalePetalTarget polls that flag to start
 * its detonation. Hit and DirectHit each play their clip and attach an ExpiringObject that expires
 * with the animation.
 */
using LiftOff;
using LiftOff.Defs;
using UnityEngine;

public class FinaleFlowerPetalAnimation : MonoBehaviour
{
	const string HIT_ANIMATION = "Hit";
	const string FLAP_ANIMATION = "Flap";
	const string DIRECT_ANIMATION = "Direct";
	
    private bool    playingFlap = false;
	public bool		readyToDetonate = false;

    private bool              m_Paused;
	
	public void OnPause(bool pStatus)
    {
        if(m_Paused != pStatus)
        {
            m_Paused = pStatus;
            foreach( AnimationState animationState in animation )
            {
                // A speed of 0 freezes every clip in place, and 1 resumes it at normal rate.
                animationState.speed = pStatus ? 0 : 1;
            }
        }
    }

    public void Flap()
    {
        animation.CrossFade( FLAP_ANIMATION );
        animation[ FLAP_ANIMATION ].speed = 1.0f;
        playingFlap = true;
    }

    public void Hit()
    {
        animation.CrossFade( HIT_ANIMATION );
        animation[ HIT_ANIMATION ].speed = 1.0f;
        playingFlap = false;
        gameObject.AddComponent< ExpiringObject >().Expiry = ExpiryMode.ANIMATION;
    }
	
	public void DirectHit()
	{
		animation.CrossFade( DIRECT_ANIMATION );
		animation[ DIRECT_ANIMATION ].speed = 1.0f;
		gameObject.AddComponent< ExpiringObject >().Expiry = ExpiryMode.ANIMATION;
	}

    void Update()
    {
        // A Hit call clears playingFlap, so a flap cut short by Hit never raises readyToDetonate.
        if( playingFlap && !animation.IsPlaying( FLAP_ANIMATION ) )
        {
            readyToDetonate = true;
        }
    }
}
