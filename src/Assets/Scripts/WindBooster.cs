using UnityEngine;
using System.Collections;

/// <summary>
/// Performs a combination of stylized visual FX and a physics force on an attached RigidBody object
/// </summary>
public class WindBooster : Booster
{
	public GameObject m_Particles;
	public bool m_Initialized = false;
	private ParticleEmitter[] m_Emitters;
	
	public float m_WindSpeed = 15f;
	public bool m_AutoFill = true;
	
	public float m_MinSpawnRate = 1f;
	public float m_MaxSpawnRate = 1f;
	public float m_MinSize = 1f;
	public float m_MaxSize = 1f;
	
	/// <summary>
	/// Provides synchronized pause/unpause capabilities for the WindBooster.
	/// </summary>
	/// <param name='pStatus'>
	/// Boolean reference, true = pause, false = unpause.
	/// </param>
	public override void OnPause (bool pStatus) {
		if (m_Emitters != null) {
			foreach (ParticleEmitter emitter in m_Emitters) {
				if (emitter != null) {
					emitter.enabled = pStatus ? false : true;
				}
			}
		}
		base.OnPause(pStatus);
	}
	
	/// <summary>
	/// Awake
	/// </summary>
	private void Awake () {
	}
	
	/// <summary>
	/// Initiate the automatic building functionality from the Base class.
	/// </summary>
	protected override void autoBuild () {
		// Emitters are gathered once and reused on later builds.
		if (m_Emitters == null) {
			m_Emitters = GetComponentsInChildren<ParticleEmitter> ();
		}
		boost_force = m_WindSpeed;
		activation_sound_path = "snd_wind";
		//Do auto builder from the base class
		base.autoBuild();
		
		if (m_Particles != null) {
			//Pre-Simulate the Particle System
			m_Particles.transform.parent = null;
			m_Particles.transform.localScale = Vector3.one;
		
			// Lifetime equals the time to cross the booster's z length. A z scale of 30 at speed
			// 15 gives 2 s.
			float emitterEnergy = m_Transform.localScale.z / m_WindSpeed;
		
			// Emitter setup and prefill run only once. Because the flag is public, setting it
			// beforehand skips them.
			if (!m_Initialized) {
				float particleSimulateStep = 0.1f;
				m_Initialized = true;
				foreach (ParticleEmitter emitter in m_Emitters) {
					emitter.ClearParticles();
					emitter.gameObject.transform.parent = null;
					// Scale is applied while unparented, then the emitter is reattached under the
					// particle root, which has unit scale.
					emitter.gameObject.transform.localScale = m_Transform.localScale;
					emitter.gameObject.transform.parent = m_Particles.transform;
					emitter.minEmission = m_MinSpawnRate;
					emitter.maxEmission = m_MaxSpawnRate;
					emitter.maxEnergy = emitterEnergy;
					emitter.minEnergy = emitterEnergy;
					emitter.minSize = m_MinSize;
					emitter.maxSize = m_MaxSize;
				
					emitter.localVelocity = new Vector3(0, 0, m_WindSpeed);
					//If AutoFill, then pre-simulate the particle system, yielding between steps
					if(m_AutoFill) {
						StartCoroutine (DoAutoFill(emitter, emitterEnergy, particleSimulateStep));
					}
				}
			}
			
			m_Particles.transform.parent = m_Transform;
		}
	}
	
	/// <summary>
	/// Simulate the Particle System to fill it up to have full particle lifetime :: yields during Running
	/// </summary>
	/// <param name='emitter'>
	/// ParticleEmitter object reference
	/// </param>
	/// <param name='maxParticleEnergy'>
	/// Full Particle energy.
	/// </param>
	/// <param name='particleSimulateStep'>
	/// Simulation step rate, easily fixed at 0.1f
	/// </param>
	IEnumerator DoAutoFill(ParticleEmitter emitter, float maxParticleEnergy, float particleSimulateStep)
	{
		// Simulates 30 steps of 0.1 s per second of lifetime, three lifetimes in all. With energy
		// 2 that is 60 steps, yielding every 15. Max(1, …) avoids a zero modulus when there are
		// fewer than 4 steps. Below 1/30 s, nothing is simulated.
		int iterations = (int)(30.0f * maxParticleEnergy);
		int yieldStep = Mathf.Max(1, iterations / 4);
		for(int i = 0; i < iterations; i++) {
			emitter.Simulate(particleSimulateStep);
			if (i % yieldStep == 0) {
				yield return null;
			}
		}
	}
}
