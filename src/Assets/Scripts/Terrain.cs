using UnityEngine;

[ExecuteInEditMode]
public class Terrain : MonoBehaviour {
    // Use this for initialization
    void Start () {
	
	}

    /// <summary>
    /// Empty, so contact with terrain triggers no behaviour here.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
    }
}
