/*
 * Stores a target component kind and a trigger flag; it has no methods.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class ComponentDestroyer : MonoBehaviour {
    
    public ComponentType m_ComponentType;
    public bool m_KillThemNow;
    
    public enum ComponentType { NOTHING, COLLIDER, ANIMATION }
}
