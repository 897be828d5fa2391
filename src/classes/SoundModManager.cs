using UnityEngine;

public class SoundModManager : MonoBehaviour {

	/// <summary>
	/// SoundManager must exist before initSFXInfo reads this component. The object is destroyed
	/// once the data is handed over.
	/// </summary>
	void Awake(){
		SoundManager.instance.Create();

		this.gameObject.tag = Tag.SoundModManager;

		SoundModManager smm = (SoundModManager)this.gameObject.GetComponent(typeof(SoundModManager));
		SoundManager.initSFXInfo(smm);//destroy mod clip manager and start sound manager

		Object.Destroy(smm.gameObject);
		
	}

	// Use this for initialization
	void Start () {
		//parent to BaseSceneData
		GameObject base_scene_data_object = GameObject.FindGameObjectWithTag(Tag.BaseSceneData);

		if(base_scene_data_object != null){
			transform.parent = base_scene_data_object.transform;
		}
	}
}
