/*
 * On Start, hides the renderer, pre-simulates the particle emitter so it starts already populated,
 * then shows the renderer again. Without an emitter, the renderer is simply shown.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ParticleWarmup : MonoBehaviour {
	bool m_Simulated = false;

	public void Awake() {
	}
	
	// Use this for initialization
	void Start () {
		if (!m_Simulated) {
			if (renderer != null) {
				renderer.enabled = false;
			}
			DoSimulate();
		}
	}
	
	public void DoSimulate () {
		ParticleEmitter emitter =  (ParticleEmitter)GetComponent(typeof(ParticleEmitter));
		if (emitter != null){
			emitter.ClearParticles();
			SimulateParticlesWait(emitter);
		}else{
			renderer.enabled = true;
		}
	}
	
	void OnEnable() {
		renderer.enabled = true;
	}

	IEnumerator SimulateParticles(ParticleEmitter emitter) {
		int iterations = Mathf.Max((int) (5f * emitter.maxEnergy), 60);
		for (int i = 0; i < iterations; ++i) {
			emitter.Simulate(0.1f);
			yield return null;
		}
		
		renderer.enabled = true;
		yield return null;
		m_Simulated = true;
	}
	
	void SimulateParticlesWait(ParticleEmitter emitter) {
		// Runs at least 60 steps of 0.1 s, or more for long-lived particles: maxEnergy 20 gives
		// 100 steps, while maxEnergy 3 gives 15, raised to 60. All steps run within this one
		// frame.
		int iterations = Mathf.Max((int) (5f * emitter.maxEnergy), 60);
		for (int i = 0; i < iterations; ++i) {
			emitter.Simulate(0.1f);
		}
		
		renderer.enabled = true;
		m_Simulated = true;
	}
}
