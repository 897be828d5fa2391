/*
 * Sways the main texture offset as sin and cos of phases that grow with scrollSpeed times
 * deltaTime, scaled by scrollOffset. Pausing stops the phases and turns off child particle
 * emitters.
 */
using UnityEngine;

public class uvScroll : MonoBehaviour {
	private bool m_Paused = false;
	public Vector2 scrollSpeed = new Vector2(0.1f, 0.1f);
	public Vector2 scrollOffset = new Vector2(0.1f, 0.1f);
	private Vector2 rads = new Vector2(0.0f, 0.0f);

	public void OnPause (bool pStatus) {
		if (m_Paused != pStatus) {
			ParticleEmitter[] emitters = this.GetComponentsInChildren<ParticleEmitter>();
			foreach (ParticleEmitter emitter in emitters) {
				emitter.enabled = pStatus ? false : true;
			}
		
			m_Paused = pStatus;
		}
	}

	void Update (){
		if (m_Paused) {
			return;
		}
		
		float dt = Time.deltaTime;

		rads.x += dt * scrollSpeed.x;
		rads.y += dt * scrollSpeed.y;
		renderer.material.mainTextureOffset = new Vector2(scrollOffset.x * Mathf.Sin (rads.x), scrollOffset.y * Mathf.Cos (rads.y));
    }
}
