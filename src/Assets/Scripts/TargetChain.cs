using UnityEngine;

/// <summary>
/// Holds an inspector-assigned list of targets; Start and Update do nothing.
/// </summary>
public class TargetChain : MonoBehaviour {
    public Target[] targets;
   
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
