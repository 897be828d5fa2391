using UnityEngine;
using System.Collections;

public class shapeChargeWithTrails : MonoBehaviour
{
	private const float FIXED_PARTICLE_SIZE = 3.0f;
	private const float FIXED_PARTICLE_ENERGY = 1.0f;
	private const float DROP_OFF_RATE = 0.5f;
	
	private Particle[] m_Particles;
	private Transform m_Transform;
	private bool m_ParticleDropOff;
	private ParticleAnimator m_Animator;
	private ParticleEmitter m_Emitter;
	
	private Color m_InitialColor = Color.white;
	
	public bool ParticleDropOff {
		get { return m_ParticleDropOff; }
		set { m_ParticleDropOff = value; }
	}

	public void ResetRotation () {
		m_Transform.rotation = Quaternion.identity;
	}
	
	public void InitRotation () {
		// Random tilt of up to 30 degrees on x and z, applied once in Awake. ResetRotation undoes
		// it.
		m_Transform.Rotate(new Vector3 (Random.Range (-30.0f, 30.0f), 0.0f, Random.Range (-30.0f, 30.0f)));
	}
	
	/// <summary>
	/// Awake this instance, store components
	/// </summary>
	private void Awake ()
	{
		//Stores an instance of Self
		m_Transform = this.transform;
		
		//Grab the Particle Emitter Object
		m_Emitter = (ParticleEmitter)this.GetComponent(typeof(ParticleEmitter));
		
		//Grab the ParticleAnimator object
		m_Animator = (ParticleAnimator)this.GetComponent(typeof(ParticleAnimator));
		InitRotation ();
	}

	/// <summary>
	/// Raises the became visible event, it only kicks off when the object is on camera, 
	/// effectively self-managing performance.
	/// </summary>
	private void OnBecameVisible ()
	{
		// The particle snapshot is taken on first visibility only. Later visibility re-emits that
		// same snapshot.
		if (m_Particles == null) {
			m_Particles = m_Emitter.particles;
			if (m_Animator != null) {
				if(m_Animator.doesAnimateColor && (m_Animator.colorAnimation != null)) {
					m_InitialColor = m_Animator.colorAnimation[0];
				}
			}
		}
		// Cleared first so the re-emitted set does not stack on existing particles.
		m_Emitter.ClearParticles ();
		StartCoroutine (EmitParticles ());
	}

	/// <summary>
	/// Does the intermitent update.
	/// </summary>
	IEnumerator DoUpdate ()
	{
		Particle[] pArray = null;
		float pct = 0.0f;
		while (m_Emitter.particleCount > 0) {
			pArray = m_Emitter.particles;
			for(int i = 0; i < pArray.Length; i++) {
				// pct is the fraction of life left. Below 0.5, velocity blends toward 10 units/s
				// along -up, with full weight at 0. At pct 0.25 the weight is 0.5.
				pct = pArray[i].energy / pArray[i].startEnergy;
				if (pct <= DROP_OFF_RATE) {
					pArray[i].velocity = Vector3.Lerp(pArray[i].velocity, -1.0f * 10.0f * m_Transform.up, 1.0f - (pct / DROP_OFF_RATE));
				}
			}

			// Edits take effect only once the array is assigned back.
			m_Emitter.particles = pArray;
            yield return null;
        }
		yield break;
	}
	
	/// <summary>
	/// Re-emits the stored particles *only* when visible on camera
	/// </summary>
	IEnumerator EmitParticles ()
	{
		int i = 0;
		// All stored particles are emitted within one frame, with zero velocity and the first
		// animator color.
		while (this.gameObject != null && i < m_Particles.Length) {
			m_Emitter.Emit (
				Vector3.zero, 
				m_Particles[i].position, 
				m_Particles[i].size, 
				m_Particles[i].energy, 
				m_InitialColor,
				m_Particles[i].rotation,
				m_Particles[i].angularVelocity);
			
			i++;
		}
				
		//Start the ParticleDropOffHandler
		if (m_ParticleDropOff) {
			StartCoroutine ("DoUpdate");
		}
		
		yield return null;
		yield break;
	}
}
