using UnityEngine;

/// <summary>
/// Lazily created singleton. Reading instance builds a GameObject named "TheGame" if there is none.
/// </summary>
public sealed class TheGame : MonoBehaviour {

	private static TheGame shared_instance = null;
	
	public static TheGame instance{
		get{
			if (shared_instance == null)
				InitializeSingleton();
			
			return shared_instance;
		}
	}
	
	/// <summary>
	/// AddComponent runs Awake right away, and Awake also sets shared_instance.
	/// </summary>
	private static void InitializeSingleton()
	{
		GameObject obj = new GameObject("TheGame");
		shared_instance = obj.AddComponent<TheGame>();
	}

	//the static object of TheGame will be destroyed and recreated on each scene reset
	//to make sure the static object never outlives the scene this function is called 
	//when a new scene is loaded
	public static void CheckInitialization()
	{	
		//the Object named TheGame should be killed on each application reset
		//this means that when we rearrive at the loding scene, we should have a fresh instance of TheGame
		//if instance exists and "TheGame" exists as a GameObject
		//	then the instance must be the object
		//	no problem and status if valid
		//if instance exists and "TheGame" does not exist, we need to clean up
		//	destroy static instance, and recreate instance
		//if instance exists and "TheGame" exists but isn't the instance object
		//	we need to clear out instance and destroy "TheGame" then recreate
		
		GameObject obj = GameObject.Find("TheGame");
		if (obj != null)
		{
			if (shared_instance != null)
			{
				// Objects are matched by the name "TheGame", so any other object with that name
				// changes which branch runs.
				if (shared_instance.gameObject == obj)
				{
					//everything is fine
					return;
				}

				//AAAAH something went wrong, destroy and clear everything to keep things consitant
				GameObject.Destroy(obj);
				GameObject.Destroy(shared_instance);
				shared_instance = null;
			}
		}
		else //(obj == null)
		{
			if (shared_instance != null)
			{
				//clean up :D
				GameObject.Destroy(shared_instance);
				shared_instance = null;
			}
		}
		//reinitialize the static dude
		InitializeSingleton();
	}

	public void OnApplicationPause(bool pause) {
		Debug.Log(string.Format("OnApplicationPause:{0}", pause));

		if (pause) {
			PauseGame();
		}
	}
	public void Simulate_DeviceBackgroundThenForeground() {
	}
	private void PauseGame() {
		GUIState.Accessing = false;

		if (GameManager.instance != null) {
			GameStage stage = GameManager.instance.current_stage;
			// Pauses unless the stage is already paused with its pause menu up.
			if (stage != null && (!stage.PauseMenuActive || !stage.Paused)) {
				stage.TryPauseGame();
			}
		}
	}
	
	private void Awake() {
		shared_instance = this;
		// The object survives scene loads, so only CheckInitialization replaces it.
		Object.DontDestroyOnLoad(this);

		Screen.orientation = ScreenOrientation.LandscapeLeft;
		
		iPhoneKeyboard.autorotateToPortrait = false;
		iPhoneKeyboard.autorotateToPortraitUpsideDown = false;
		iPhoneKeyboard.autorotateToLandscapeRight = false;
		iPhoneKeyboard.autorotateToLandscapeLeft = false;

	}
}
