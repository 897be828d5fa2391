using UnityEngine;

[RequireComponent(typeof(ParticleEmitter))]
public class LeafEmitter : MonoBehaviour {
	private float m_elapsedime;
	// Use this for initialization
	void Start ()
    {
        gameObject.active = false;
	}

    // Update is called once per frame
    void Update()
    {
	    // Never reset, so after the first second any reactivation is hidden on the next frame.
	    m_elapsedime += Time.deltaTime;
	    
	    if(m_elapsedime > 1f)
	    {
		    gameObject.active = false;
	    }
    }
}
