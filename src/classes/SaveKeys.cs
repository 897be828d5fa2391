namespace LiftOff.Defs
{
	// PlayerPrefs keys of the saved game, under the "LFT_" prefix of every other key.
	public static class SaveKeys
	{
		// One world's progress: status and high score of each stage, then the aggregate score (World.SaveAll).
		public static string kWorldData(int worldIndex)
		{
			return "LFT_WORLD_DATA_" + worldIndex;
		}
	}
}
