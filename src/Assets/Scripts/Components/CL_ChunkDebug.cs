/*
 * Debug helper that, on Awake, clones the prefab p twice as red and blue axis markers. The markers
 * are placed far along the object's right and forward directions, parented to it, and each gets
 * its own copy of material m. Rotate then accumulates Euler angles, wraps them, and turns the
 * object about those two stored directions, carrying the markers along.
 */
using UnityEngine;

public class ChunkDebug : MonoBehaviour
{
	private const float GIZMO_AXIS_LENGTH = 20.0f;
	private const float GIZMO_SPHERE_RADIUS = 4.0f;
	private const float GIZMO_START_AXIS_LENGTH = 120.0f;

	private Transform m_Transform = null;
	private Vector3 m_ForwardD = Vector3.zero;
	private Vector3 m_RightD = Vector3.zero;
	
	public Vector3 rotateAmounts = Vector3.zero;
	public GameObject p = null;
	private GameObject pX = null;
	private GameObject pY = null;
	private GameObject pZ = null;
	
	public Material m = null;

	public bool DoRotate = true;
	
	private void Awake()
	{
		m_Transform = transform;
		// Directions are captured once from the starting rotation, so later rotations are always
		// about the original right and forward axes, not the current ones.
		m_RightD = m_Transform.rotation * Vector3.right;
		m_ForwardD = m_Transform.rotation * Vector3.forward;

		pX = (GameObject)GameObject.Instantiate(p, m_Transform.position + (m_RightD * GIZMO_START_AXIS_LENGTH), Quaternion.Euler(0, 0, -90));
		pX.name = "pX";
		pX.transform.parent = m_Transform;
		pX.transform.localScale = new Vector3(GIZMO_AXIS_LENGTH, GIZMO_AXIS_LENGTH, GIZMO_AXIS_LENGTH);
		pX.renderer.material = (Material)GameObject.Instantiate(m);
		pX.renderer.material.SetColor("_Color", Color.red);

		pZ = (GameObject)GameObject.Instantiate(p, m_Transform.position + (m_ForwardD * GIZMO_START_AXIS_LENGTH), Quaternion.Euler(90.0f, 0.0f, 0.0f));
		pZ.name = "pZ";
		pZ.transform.parent = m_Transform;
		pZ.transform.localScale = new Vector3(GIZMO_AXIS_LENGTH, GIZMO_AXIS_LENGTH, GIZMO_AXIS_LENGTH);
		pZ.renderer.material = (Material)GameObject.Instantiate(m);
		pZ.renderer.material.SetColor("_Color", Color.blue);

		p.SetActiveRecursively(true);
	}
	
	public void Rotate(float x, float y, float z)
	{
		if (!DoRotate)	return;
		
		rotateAmounts.x += x;
		rotateAmounts.y += y;
		rotateAmounts.z += z;
		
		// Each wrap adds or subtracts 360 once, so values stay in [0, 360) only while a single
		// step is under 360: 350 plus 20 gives 370, which becomes 10.
		if (rotateAmounts.x < 0)
		{
			rotateAmounts.x += 360.0f;
		}
		else if (rotateAmounts.x >= 360.0f)
		{
			rotateAmounts.x -= 360.0f;
		}
		
		if (rotateAmounts.y < 0)
		{
			rotateAmounts.y += 360.0f;
		}
		else if (rotateAmounts.y >= 360.0f)
		{
			rotateAmounts.y -= 360.0f;
		}
		
		if (rotateAmounts.z < 0)
		{
			rotateAmounts.z += 360.0f;
		}
		else if (rotateAmounts.z >= 360.0f)
		{
			rotateAmounts.z -= 360.0f;
		}

		// Each factor is the Euler rotation of a direction scaled by an angle: with right equal to
		// (1,0,0) and x equal to 30, the first factor is Euler(30,0,0).
		m_Transform.rotation = Quaternion.Euler(m_RightD * rotateAmounts.x) * Quaternion.Euler(m_ForwardD * rotateAmounts.z);
	}

}
