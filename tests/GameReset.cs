using System;
using System.IO;
using System.Reflection;
using UnityEngine;

// A fresh start of the game for a test, as a new run of the program has it: a new player (engine), no input,
// the game's singletons not yet made, the save in a folder of the test's own.
public static class GameReset
{
	static readonly Type[] Singletons = { typeof(GameManager), typeof(PlayerData), typeof(OptionSettings), typeof(ShopData),
		typeof(SocialData), typeof(StringDB), typeof(UIData), typeof(AchievementsManager), typeof(TheGame) };

	public static string NewSave()
	{
		string folder = Path.Combine(Path.GetTempPath(), "liftoff-test-" + Guid.NewGuid().ToString("N"));
		NewRun(folder);
		return folder;
	}

	public static void NewRun(string folder)
	{
		Engine.Reset();
		Input.Reset();
		PlayerPrefs.Folder = folder;
		foreach (Type t in Singletons)
			t.GetField("shared_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}
}
