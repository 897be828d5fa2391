/*
 * Grows and spins a trigger sphere from the moment make is called until it reaches a maximum size.
 * Awake sets it up as a kinematic, gravity-free trigger, and FixedUpdate does nothing until make
 * has run. make detaches the object, takes its starting size, stores the growth and spin limits,
 * moves it to the Pulsewave layer and plays a sound. When it reaches full size it reports Finished
 * and then either returns to Parent and waits for the next make, or destroys itself.
 */
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
[RequireComponent(typeof(Rigidbody))]
public class Pulsewave : MonoBehaviour
{
	public static readonly float ShockDuration = 1f;
	
	private float m_Scale;
	protected bool m_Paused = false;
	private Transform m_Transform;
	private Transform m_Parent = null;
	private bool m_Created = false;
	private Vector3 m_SpinAxis;
	private bool m_Finished = false;
	
	private float m_MaxScale = 150f;
	private float m_ScaleSpeed = 20f;
	
	private float m_SpinSpeed = 10f;
	private float m_MinSpinSpeed = 20.0f;
	private float m_MaxSpinSpeed = 60.0f;
	
	public virtual void OnPause(bool pStatus)
	{
		if (m_Paused != pStatus)
		{
			m_Paused = pStatus;
		}
	}
	
	public Transform Parent { get { return m_Parent; } set { m_Parent = value; } }

	void Awake()
	{
		m_Transform = transform;
		rigidbody.useGravity = false;
		rigidbody.isKinematic = true;
		collider.isTrigger = true;

		// compensate the collider radius for the scale fix factor applied to the transform
		SphereCollider opulse_wave_mesh_collider = gameObject.GetComponent<SphereCollider>();
		// FixedUpdate multiplies the transform scale by the same factor, so dividing here cancels
		// it and the trigger grows with m_Scale alone.
		opulse_wave_mesh_collider.radius /= GameManager.scaleFixFactor;

	}

   

	public void make(Vector3 spinAxis, float maxScale, float scaleSpeed, float minSpinSpeed, float maxSpinSpeed)
	{
		m_Transform.parent = null;
		 m_SpinAxis = spinAxis;
		 // Growth starts from the largest world-scale axis: a scale of (1, 2, 1) starts at 2.
		 m_Scale = Mathf.Max(m_Transform.lossyScale.x, m_Transform.lossyScale.y, m_Transform.lossyScale.z);
		 m_MaxScale = maxScale;
		 m_ScaleSpeed = scaleSpeed;
		 m_MinSpinSpeed = minSpinSpeed;
		 m_MaxSpinSpeed = maxSpinSpeed;
		 m_Created = true;
		 m_Finished = false;

		gameObject.layer = Layer.Pulsewave;


		// play SFX
		SoundManager.instance.createNewSFX(m_Transform, "SFX_snd_dlc_ufo_attack", true);

	}




	
	public bool Finished { get { return m_Finished; } }
	
	void FixedUpdate()
	{
		if (m_Paused || !m_Created) return;
		
		if (m_Scale >= m_MaxScale)
		{
			m_Finished = true;
			if (m_Parent != null)
			{
				// Clearing m_Created makes FixedUpdate idle until make is called again.
				m_Created = false;
				m_Transform.parent = m_Parent;
			}
			else
			{
				Destroy(gameObject);
			}
		}
		else
		{
			m_Scale += m_ScaleSpeed * Time.deltaTime;
			m_Transform.localScale = new Vector3(m_Scale, m_Scale, m_Scale);
			m_Transform.localScale *= GameManager.scaleFixFactor;		// LAME FIX
			
			// The blend factor 1 - scale/max falls from 1 at scale 0 to 0 at full size; with a max
			// of 150 and a scale of 75 it is 0.5.
			m_SpinSpeed = MathS.Lerp(m_MinSpinSpeed, m_MaxSpinSpeed, 1f - (m_Scale / m_MaxScale));
			m_Transform.Rotate(m_SpinAxis, m_SpinSpeed * Time.deltaTime);
		}
	}
	
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(transform.position, m_Scale);
	}
}
