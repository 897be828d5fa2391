using UnityEngine;

public class ExhaustSmoke : MonoBehaviour {

    // Use this for initialization
    void Awake () {
        // Each instance loads its own smoke effect under its own transform.
        Cloner.Load("Tanks/Effects/ExhaustSmoke", transform);
    }
	
}
