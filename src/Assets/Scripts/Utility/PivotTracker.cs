/*
 * Turns collected transforms together around a pivot. Setting CurrentPivot parents them to that
 * pivot. Clearing it to null corrects the old pivot against EndingPivotRotation and parents them
 * back here.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(GameStage))]
public class PivotTracker : MonoBehaviour  {
	
	Transform m_Transform;
	public GameStage CGameStage { get { return GameManager.instance.current_stage; } }
	
	public Transform[] m_Pivots;
	private Transform m_CurrentPivot;
	private Quaternion m_EndingPivotRotation;
	
	private List<Transform> m_AllTransforms = new List<Transform>();
	
	public Transform CurrentPivot { 
		get { return m_CurrentPivot; }
		set { 
			// Reassigning the same pivot does nothing; switching directly between two pivots
			// reparents without the correction below.
			if (m_CurrentPivot != value) {
				if (value != null) {
					// parent
					m_AllTransforms.FindAll(t => t != null).ForEach(tr => { tr.parent = value; });
				} else {
					Quaternion endRot = Quaternion.identity; 
					// This rotation takes the up vector of EndingPivotRotation onto the pivot's
					// current up, and Rotate applies it to the pivot in local space.
					endRot.SetFromToRotation(m_EndingPivotRotation * Vector3.up, m_CurrentPivot.up);
					
					string nlog = string.Format("__________ LAST TARGET: {0} | CURRENT ROTATION: {1} | ", m_EndingPivotRotation.eulerAngles, m_CurrentPivot.eulerAngles);
					m_CurrentPivot.Rotate(endRot.eulerAngles);
					
					nlog += string.Format("ROTATE BY: {0} | AFTER ROTATE: {1}", endRot.eulerAngles, m_CurrentPivot.eulerAngles);
					
					m_EndingPivotRotation = Quaternion.identity;
					
					// reparent
					m_AllTransforms.FindAll(t => t != null).ForEach(tr => { tr.parent = m_Transform; });
				}
				m_CurrentPivot = value;
			}
		} 
	}
	
	public Quaternion EndingPivotRotation {
		get { return m_EndingPivotRotation; }
		set { m_EndingPivotRotation = value; }
	}
	
	void Start() {
		m_Transform = transform;
	}
	
	public void CollectTransforms(Transform top) {
		// Only direct children are collected, and the player's transform is skipped. Each call
		// appends, so repeated calls add duplicates.
		foreach (Transform t in top) {
			if (t != CGameStage.pc.TheTransform) {
				m_AllTransforms.Add(t);
			}
		}
	}
}
