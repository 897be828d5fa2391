/*
 * Notes whether it sits in the scene named "Base" and, until the title loads, draws a splash
 * texture covering the screen. Starting in Base, it loads scene 1 additively and launches an
 * interstitial tagged by the full-version flag.
 */
using UnityEngine;

public class BaseSceneData : MonoBehaviour {
	
	public static BaseSceneData instance = null;
	private bool base_loaded = false;
	
	private const string SOUND_MOD_BASE_SCENE_NAME = "Sound Mod Base";
	
	public Texture faked_splash_texture = null;


	void Awake(){
		instance = this;
		
		if(Application.loadedLevelName == "Base"){
			base_loaded = true;
		}
	}

	void OnGUI(){
		GUI.enabled = false;
		if(!GameManager.instance.is_title_loaded){
			if(faked_splash_texture != null){
				float width = faked_splash_texture.width;
				float height = faked_splash_texture.height;
				
				// The larger ratio covers the screen and crops the excess: 1024x768 on 1920x1080
				// uses 1.875, giving a 1920x1440 rect centred 180 pixels above the top.
				float scale = Mathf.Max((Screen.width/width),(Screen.height/height));
				Rect imageRect = new Rect(Screen.width/2-width*scale/2,Screen.height/2-height*scale/2,width*scale,height*scale);
				GUI.DrawTexture(imageRect,faked_splash_texture,ScaleMode.ScaleAndCrop);
			}
		}
		GUI.enabled = true;
		
	}
	
	void Start(){


		if(GameManager.instance.InGame){
			Debug.Log("InGame");
		}
		
		if(base_loaded){
			Application.LoadLevelAdditive(1);

			if(PlayerData.instance.FullVersion)
				NativeExtern.AdManager_LaunchInterstitial("app_start_user_en");
			else
				NativeExtern.AdManager_LaunchInterstitial("app_start_nonuser_en");
		}
	}

}
