using UnityEngine;

/// <summary>
/// Carries no behaviour; Start is empty.
/// </summary>
public class TerrainObject : MonoBehaviour {
    // Use this for initialization
    void Start () {
	
	}
}
