using UnityEngine;

public class Versioning 
{
	private const string versioningKey = "LFT_RECORD_STORE_KEY";
	private const string oldVersioningKey = "LFT_OLD_RECORD_STORE_KEY";

	/// <summary>
	/// Returns true only when a stored version exists and differs from the current one. On a first
	/// run the keys are written and false is returned.
	/// </summary>
	public static bool NeedsNewFormat()
	{
		string version = GameManager.instance.Version;

		string keyValue = version;
		if (PlayerPrefs.HasKey(versioningKey)) 
		{
			keyValue = PlayerPrefs.GetString(versioningKey);

			if (keyValue.CompareTo(version) != 0)
			{
				// There is a version mismatch, so check the format
				return true;
			}
		}
		else
		{
			// Set up the record store for conversion
			// The default value that we want to export with the previous save format
			PlayerPrefs.SetString(oldVersioningKey, "default");
			// Set the new format for the current one (to avoid exporting of
			// the old keys
			PlayerPrefs.SetString(versioningKey, version);
		}
		
		return false;
	}	
	
	/// <summary>
	/// The stored version moves to the old key ("default" if none) before the current version
	/// replaces it. Calling this twice loses the older value.
	/// </summary>
	public static void UpdateFormat()
	{
		if (PlayerPrefs.HasKey(versioningKey)) 
		{
			string keyValue = PlayerPrefs.GetString(versioningKey);
			
			// Set the the current format to be the old format (for update use)
			PlayerPrefs.SetString(oldVersioningKey, keyValue);
		}
		else
		{
			// The default value that we want to export with the previous save format
			PlayerPrefs.SetString(oldVersioningKey, "default");
		}
		
		// Store the current version for later formatChecks-
		PlayerPrefs.SetString(versioningKey, GameManager.instance.Version);
	}
}
