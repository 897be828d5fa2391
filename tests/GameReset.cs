using System;
using System.IO;
using System.Reflection;
using UnityEngine;

// A fresh start of the game for a test, as a new run of the program has it: a new player (engine), no input,
// no device calls yet, the game's singletons not yet made, no sound described and its static flags as they
// start, the save in a folder of the test's own.
public static class GameReset
{
	static readonly Type[] Singletons = { typeof(GameManager), typeof(PlayerData), typeof(OptionSettings), typeof(ShopData),
		typeof(SocialData), typeof(StringDB), typeof(UIData), typeof(AchievementsManager), typeof(TheGame) };
	static readonly string Saves = Path.Combine(Path.GetTempPath(), "liftoff-test-" + Environment.ProcessId);

	// A new save, on the shipped resources; the saves made before it (and their resources) are deleted.
	public static string NewSave()
	{
		string folder = Path.Combine(Saves, Guid.NewGuid().ToString("N"));
		// Resources.Root is cleared before the run, so this save starts on the shipped resources.
		Resources.Root = null;
		NewRun(folder);
		if (Directory.Exists(Saves)) Directory.Delete(Saves, true);
		return folder;
	}

	// The next run of the program on the save in that folder.
	public static void NewRun(string folder)
	{
		Engine.Reset();
		Engine.LevelLoader = null;
		Input.Reset();
		RocketFoxDevice.Calls.Clear();
		RocketFoxDevice.Freemium = true;
		RocketFoxDevice.Moga = false;
		PlayerPrefs.Folder = folder;
		// Every type listed must have a private static field named shared_instance. Otherwise
		// GetField returns null and this line throws.
		foreach (Type t in Singletons)
			t.GetField("shared_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		((System.Collections.IDictionary)typeof(SoundManager).GetField("sfx_infos_", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		GameManager.Purchasing = false;
		GameManager.mogaConnected = false;
		GUIState.Accessing = false;
		FoxfireShopMenu.purchasing = false;
		ShopMenu.pcInstance = null;
		GameStage.pcInstance = null;
	}

	// A stage made the current one, whose own set-up (cameras, HUD, level) is not run: only its bookkeeping is used.
	public static GameStage BareStage()
	{
		GameObject stageObject = new GameObject("Stage");
		// The object is made inactive before GameStage is added. This order is what keeps the
		// stage's own set-up from running.
		stageObject.SetActive(false);
		GameStage stage = stageObject.AddComponent<GameStage>();
		GameManager.instance.current_stage = stage;
		return stage;
	}

	// Resources of the test's own, beside its save: the shipped ones, and the files given (path under the resources, text).
	public static void OwnResources(params (string path, string text)[] files)
	{
		// Resources.Root is read as the shipped folder. So this must come after NewSave and at
		// most once per save.
		string shipped = Resources.Root, root = Path.Combine(PlayerPrefs.Folder, "Resources");
		foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
		{
			string to = Path.Combine(root, Path.GetRelativePath(shipped, file));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			// File.Copy without overwrite throws if the target already exists. Calling this twice
			// on one save fails here.
			File.Copy(file, to);
		}
		foreach ((string path, string text) in files)
		{
			string to = Path.Combine(root, path);
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			// WriteAllText overwrites, so a given file replaces a shipped file with the same path.
			File.WriteAllText(to, text);
		}
		Resources.Root = root;
	}
}
