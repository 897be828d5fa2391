/// <summary>
/// Exposes two fixed scene object name strings as read-only static properties.
/// </summary>
public class Tag
{
	private static string 	base_scene_data_		= "Base Scene Data";
	private static string 	sound_mod_manager_		= "Sound Mod Manager";
	
	public static string BaseSceneData
	{
		get { return base_scene_data_; }
	}
	
	public static string SoundModManager
	{
		get { return sound_mod_manager_; }
	}
}
