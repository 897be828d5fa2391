/*
 * Orbits the object around focus every frame from a coroutine, using an axis given in local space.
 * With the WORLD lock, the rotation is reset after each step to the one captured in Start, so only
 * the position changes. m_Updating keeps Start and OnEnable from starting a second loop. The loop
 * ends when focus or the transform becomes null.
 */
using UnityEngine;
using System.Collections;


public class RotateAround : MotionBase
{
	
	public enum RotationLock
	{
		NONE = 0,
		WORLD,
	}
	
	public Transform focus;
	public Vector3 axis = Vector3.up;
	public float rotationSpeed = 5;
	private bool m_Updating = false;
	private Quaternion m_LocalRotation;
	private Quaternion m_WorldRotation;
	public RotationLock m_RotationLock = RotationLock.NONE;

	void Awake()
	{
		m_Transform = transform;
		m_WorldRotation = m_Transform.rotation;
	}

	protected override void Start()
	{
		base.Start();

		
		m_WorldRotation = m_Transform.rotation;
		
		if (!m_Updating)
		{
			m_Updating = true;
			StartCoroutine(DoUpdate());
		}
	}
	
	void OnEnable()
	{
		if (!m_Updating)
		{
			m_Updating = true;
			StartCoroutine("DoUpdate");
		}
	}
	
	void OnDisable()
	{
		m_Updating = false;
		StopCoroutine("DoUpdate");
	}
	
	private IEnumerator DoUpdate()
	{
		while (focus  != null && m_Transform != null)
		{
			if (!m_Paused)
			{
				// The step is speed times frame time in degrees: 5 at 0.02 seconds turns 0.1
				// degrees.
				m_Transform.RotateAround(focus.position, m_Transform.TransformDirection(axis), this.rotationSpeed * Time.deltaTime);
				if (m_RotationLock == RotationLock.WORLD)
				{
					m_Transform.rotation = m_WorldRotation;
				}
			}
			yield return null;
		}
	}

}
