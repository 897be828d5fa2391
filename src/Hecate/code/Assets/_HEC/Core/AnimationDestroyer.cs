/*
 * Destroys its game object once its own Animation stops playing. While OnPause has paused it,
 * child animations run at speed 0 and child particle emitters are off.
 */
using UnityEngine;

public class PostAnimationDestroyer : MonoBehaviour
{
	protected bool m_Paused = false;

	public bool Paused { get{ return m_Paused; }}

	public virtual void OnPause(bool pStatus)
	{
		// Acts only on a change of state, so repeated calls with the same value do nothing.
		if( m_Paused != pStatus )
		{
			// Turn off particles:
			ParticleEmitter[] particleEmitters = GetComponentsInChildren<ParticleEmitter>();
			foreach( ParticleEmitter pe in particleEmitters )
			{
				pe.enabled = (pStatus == true) ? false : true;
			}
			// Freeze Anim:
			Animation[] animationComponents = GetComponentsInChildren<Animation>();
			foreach( Animation anim in animationComponents )
			{
				foreach( AnimationState state in anim )
				{
					state.speed = (pStatus == true) ? 0 : 1;
				}
			}
			
			m_Paused = pStatus;
		}
	}

	protected virtual void Update()
	{	
		if( m_Paused == true )
			return;

		if (GetComponent<Animation>() == null)
		{
			Debug.Log("PostAnimationDestroyer Upate() ERROR! - PostAnimationDestroyer objects require an Animation component!");
			return;
		}
		
		// This is also true if no clip ever started, so the object is destroyed on its first
		// unpaused Update.
		if (!GetComponent<Animation>().isPlaying )
		{
			Destroy(this.gameObject);
		}
	}
}
