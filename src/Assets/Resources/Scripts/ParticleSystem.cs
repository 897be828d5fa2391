/*
 * Replaces the ParticleAnimator and ParticleRenderer on a GameObject with fresh ones. If particles
 * are globally disabled or the object is null, it only logs.
 */
using UnityEngine;

public class ParticleSystem {
	static public void addSystem(GameObject game_object){
		if (!GameManager.useParticles) {
			Debug.Log ("Particles disabled.Won't add ParticleSystem");
			return;
		}

		if (game_object == null){
			Debug.Log ("ParticleSystem::addSystem() Error! - Invalid Game Object passed!");
			return;
		}
	
		if (game_object.GetComponent(typeof(ParticleAnimator)) != null){
			// The old component is removed at once, so it is gone before its replacement is added.
			Object.DestroyImmediate (game_object.GetComponent(typeof(ParticleAnimator)));
		}
		
		game_object.AddComponent(typeof(ParticleAnimator));
		
		if (game_object.GetComponent(typeof(ParticleRenderer)) != null){
			Object.DestroyImmediate (game_object.GetComponent(typeof(ParticleRenderer)));
		}
		
		game_object.AddComponent(typeof(ParticleRenderer));
	}
}
