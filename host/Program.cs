// The start: plays Unity's part for LiftOff on the engine stand-in. It loads scene 0, creates each scene's
// root classes (scenes are not written), runs the frame loop at a fixed step and feeds the device's input
// from standard input, one command a line: frames N | touch X Y | hold X Y N | back | tilt X Y | pause | resume | pad ... | quit.
// The start option `moga` gives the device the MOGA service and a pad (pad connect | disconnect | stick X Y | A | B | ...).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Scenes
{
	// The game's own root classes that each scene carries, by scene index; 8 and up are the stages.
	// A name stands for a camera object of that name: "Main Camera" is tagged so and has the AudioListener,
	// the others are the scene's orthographic GUI cameras.
	const string Main = "Main Camera";
	static readonly object[][] Roots = {
		new object[] { typeof(BaseSceneData), typeof(SoundModManager) },
		new object[] { Main, typeof(Title3D) },
		new object[] { Main, "LEVEL SELECT", typeof(LevelSelectMenu) },
		new object[] { typeof(ShopMenu) },
		new object[] { typeof(SocialMenu) },
		new object[] { typeof(ResultsMenu) },
		new object[] { typeof(Loading) },
		new object[] { typeof(ControllerCalloutsMenu) },
	};
	// Placeholders that must carry more than their own type (components, animation clips, the name the game
	// finds them by), and the game's own scripts that the scene holds in a field: "Class.field" -> placeholder.
	// Other fields of the game's types are set by the game.
	sealed class Placeholder { public string Name; public Type[] Types = Type.EmptyTypes; public string[] Clips = { }; }
	static readonly Dictionary<string, Placeholder> Extras = new Dictionary<string, Placeholder> {
		{ "Title3D.m_TitleModel", new Placeholder { Types = new[] { typeof(Animation) }, Clips = new[] { "Main Intro" } } },
		{ "Title3D.m_Rocket", new Placeholder { Name = "rocket" } },
		{ "Title3D.pc", new Placeholder() },
		{ "Loading.m_RocketModel", new Placeholder { Types = new[] { typeof(Rigidbody) } } },
		{ "Loading.m_LoadingBG", new Placeholder { Types = new[] { typeof(MeshRenderer) } } },
		{ "Loading.m_TextMesh", new Placeholder { Types = new[] { typeof(MeshRenderer) } } },
	};
	// Scene 0's Sound Mod Manager: one SoundModEntry a sound the game plays, by type (looping or not), one blank clip
	// each at Sounds/<name>.
	static readonly (SoundModEntry.sfx_type type, bool looping, string names)[] Sounds = {
		(SoundModEntry.sfx_type.LEVEL_MUSIC, true, "bgm01 bgm02 bgm03 bgm04"),
		(SoundModEntry.sfx_type.COUNTDOWN, true, "npsx01"),
		(SoundModEntry.sfx_type.UI_SOUND, false, "ui01 ui02 ui03 ui04 ui05 ui06 ui_1star ui_2star ui_3star"),
		(SoundModEntry.sfx_type.ONESHOT_SFX, true, "snd_tank_engine snd_wind"),
		(SoundModEntry.sfx_type.ONESHOT_SFX, false, "vox01 vox02 vox03 snd_black_flowers snd_blue_flowers snd_red_flowers snd_white_flowers " +
			"snd_yellow_flowers snd_land snd_land_black snd_land_blue snd_land_grey snd_land_red snd_land_yellow snd_rising snd_flower_bloom " +
			"snd_finale_flower snd_horizontal_rocket snd_explosion1 snd_mortar_explosion snd_mortar_flyby snd_tank_fire snd_tank_dies " +
			"snd_riccochet snd_ricocchet SFX_snd_dlc_ufo_attack snd_dive snd_splat snd_splash snd_cloud snd_frozen snd_thaw " +
			"snd_electrocuted snd_stage_complete snd_foxfire_1pt snd_foxfire_5pt snd_foxfire_10pt snd_sparkle_ring"),
	};
	static readonly string[] Names = { "Base", "Title", "LevelSelect", "Shop", "Social", "LocalResults", "Loading", "Controls" };

	/// <summary>Hooks the scene table into the engine stand-in: 8 scenes and the stages of six worlds.</summary>
	public static void Install()
	{
		Engine.LevelCount = 8 + 78;
		Engine.LevelName = i => i < Names.Length ? Names[i] : "Stage" + i;
		Engine.LevelLoader = Load;
	}

	static void Load(int level)
	{
		foreach (object entry in level < Roots.Length ? Roots[level] : new object[] { typeof(GameStage) })
		{
			if (entry is string name)
			{
				var cam = new GameObject(name, typeof(Camera));
				if (name == Main) { cam.tag = "MainCamera"; cam.AddComponent<AudioListener>(); }
				else cam.camera.orthographic = true;
				continue;
			}
			Type root = (Type)entry;
			var go = new GameObject(root.Name);
			if (root == typeof(BaseSceneData)) go.tag = Tag.BaseSceneData;
			go.SetActive(false);
			Component script = go.AddComponent(root);
			Place(script);
			if (root == typeof(SoundModManager))
				foreach (var sounds in Sounds)
					foreach (string sound in sounds.names.Split(' '))
					{
						var mod = new GameObject(sound).AddComponent<SoundModEntry>();
						mod.transform.parent = go.transform;
						mod.audio_sfx_name = sound;
						mod.type = sounds.type;
						mod.looping = sounds.looping;
						mod.clip_paths_layer1[0] = "Sounds/" + sound;
					}
			if (root == typeof(GameStage))
			{
				// a stage's level content, at its plainest: the lift-off flower, and one flower off to one side that its
				// rocket's ride reaches with steering; both on the Target layer, as a scene sets them
				var flowers = new GameObject("FLOWEROCKETS");
				flowers.transform.parent = go.transform;
				foreach (Vector3 at in new[] { Vector3.zero, new Vector3(10f, 25f, 0f) })
				{
					var flower = new GameObject("Flower") { layer = Layer.Target };
					flower.transform.parent = flowers.transform;
					flower.transform.position = at;
					flower.AddComponent<BasicTarget>();
				}
			}
			go.SetActive(true);
		}
	}

	// A public field that must hold a scene object gets a blank placeholder object of its type (art stays blank).
	static void Place(Component script)
	{
		foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (f.GetValue(script) != null) continue;
			Type t = f.FieldType;
			if (t.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(t.GetElementType())) f.SetValue(script, Array.CreateInstance(t.GetElementType(), 0));
			else if (t == typeof(GameObject)) f.SetValue(script, Child(script, f.Name).gameObject);
			else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && (t.Namespace == "UnityEngine" || Extras.ContainsKey(script.GetType().Name + "." + f.Name)))
				f.SetValue(script, Child(script, f.Name).gameObject.AddComponent(t));
		}
	}

	static Transform Child(Component script, string name)
	{
		Placeholder p;
		if (!Extras.TryGetValue(script.GetType().Name + "." + name, out p)) p = new Placeholder();
		var child = new GameObject(p.Name ?? name, p.Types);
		foreach (string clip in p.Clips) child.animation.AddClip(new AnimationClip(), clip);
		child.transform.parent = script.transform;
		return child.transform;
	}
}

public static class Program
{
	public static void Main(string[] args)
	{
		RocketFoxDevice.Moga = args.Contains("moga");
		Scenes.Install();
		Application.LoadLevel(0);
		Engine.Step();
		Show();
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
		{
			string[] p = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (p.Length == 0) continue;
			switch (p[0])
			{
				case "frames": Engine.Run(int.Parse(p[1])); break;
				case "touch": Tap(float.Parse(p[1], CultureInfo.InvariantCulture), float.Parse(p[2], CultureInfo.InvariantCulture)); break;
				case "hold": Hold(float.Parse(p[1], CultureInfo.InvariantCulture), float.Parse(p[2], CultureInfo.InvariantCulture), int.Parse(p[3])); break;
				case "back": Input.SetKey(KeyCode.Escape, true); Engine.Step(); Input.SetKey(KeyCode.Escape, false); Engine.Step(); break;
				case "tilt": Input.acceleration = new Vector3(float.Parse(p[1], CultureInfo.InvariantCulture), float.Parse(p[2], CultureInfo.InvariantCulture), -1f); Engine.Step(); break;
				case "pause": Engine.ApplicationPause(true); break;
				case "resume": Engine.ApplicationPause(false); Engine.Step(); break;
				case "pad": Pad(p); break;
				case "quit": return;
				default: Console.WriteLine("commands: frames N | touch X Y | hold X Y N | back | tilt X Y | pause | resume | pad connect|disconnect|stick X Y|A|B|X|Y|L1|R1|START|SELECT | quit"); continue;
			}
			Show();
		}
	}

	/// <summary>A tap at that screen pixel (from the bottom left, as Unity counts): a touch that begins, then ends a frame later.</summary>
	public static void Tap(float x, float y) { Hold(x, y, 1); }

	/// <summary>A touch at that screen pixel held for that many frames, then lifted.</summary>
	public static void Hold(float x, float y, int frames)
	{
		var at = new Vector2(x, y);
		Input.mousePosition = at;
		Input.SetTouches(new Touch(0, at, TouchPhase.Began));
		Input.SetMouseButton(0, true);
		Engine.Run(frames);
		Input.SetTouches(new Touch(0, at, TouchPhase.Ended));
		Input.SetMouseButton(0, false);
		Engine.Step();
	}

	/// <summary>The MOGA pad (with the `moga` option): connects or disconnects, holds the left stick there, or presses a button
	/// (down on one frame, up on the next); then a frame runs.</summary>
	static void Pad(string[] p)
	{
		if (p[1] == "connect" || p[1] == "disconnect") RocketFoxDevice.ConnectPad(p[1] == "connect");
		else if (p[1] == "stick") RocketFoxDevice.PadStick = new Vector2(float.Parse(p[2], CultureInfo.InvariantCulture), float.Parse(p[3], CultureInfo.InvariantCulture));
		else { RocketFoxDevice.PadButton = p[1]; Engine.Step(); RocketFoxDevice.PadButton = null; }
		Engine.Step();
	}

	/// <summary>The pickups on screen (foxfire among them), where the main camera shows them, each with a place to tap it:
	/// its centre, or the screen's edge where only a part of its sphere is on screen.</summary>
	public static IEnumerable<(Collectible pickup, Vector2 at)> Pickups()
	{
		Camera cam = Camera.main;
		if (cam == null) yield break;
		foreach (Collectible pickup in UnityEngine.Object.FindObjectsOfType(typeof(Collectible)).Cast<Collectible>())
		{
			var sphere = pickup.collider as SphereCollider;
			if (sphere == null) continue;
			Vector3 at = cam.WorldToScreenPoint(pickup.transform.position);
			float reach = 0.9f * (cam.WorldToScreenPoint(pickup.transform.position + cam.transform.up * sphere.radius) - at).magnitude;
			if (at.z > 0f && at.x > -reach && at.x < Screen.width + reach && at.y > -reach && at.y < Screen.height + reach)
				yield return (pickup, new Vector2(Mathf.Clamp(at.x, 0f, Screen.width - 1), Mathf.Clamp(at.y, 0f, Screen.height - 1)));
		}
	}

	/// <summary>The loaded level and the texts that the screen shows, with where they stand on the screen.</summary>
	public static void Show()
	{
		Console.WriteLine("== level " + string.Join(" + ", Engine.LoadedLevels.Select(i => i + " (" + Engine.LevelName(i) + ")")));
		foreach (TextMesh text in UnityEngine.Object.FindObjectsOfType(typeof(TextMesh)).Cast<TextMesh>())
		{
			if (string.IsNullOrEmpty(text.text) || (text.renderer != null && !text.renderer.enabled)) continue;
			Camera cam = Camera.allCameras.Where(c => (c.cullingMask & (1 << text.gameObject.layer)) != 0).LastOrDefault();
			Vector3 at = cam != null ? cam.WorldToScreenPoint(text.transform.position) : Vector3.zero;
			Console.WriteLine("  \"" + text.text.Replace("\n", " / ") + "\" at " + (int)at.x + " " + (int)at.y);
		}
		// the buttons, where a tap reaches them (their touch area is kept in viewport coordinates)
		foreach (GUIBaseClass button in UnityEngine.Object.FindObjectsOfType(typeof(GUIBaseClass)).Cast<GUIBaseClass>())
		{
			FieldInfo touch = button.GetType().GetField("m_TouchBounds", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (button.IsHidden() || touch == null) continue;
			Vector3 at = ((Bounds)touch.GetValue(button)).center;
			Console.WriteLine("  [" + button.name + "] at " + (int)(at.x * Screen.width) + " " + (int)(at.y * Screen.height));
		}
		foreach (var (pickup, at) in Pickups())
			Console.WriteLine("  (" + pickup.name + ") at " + (int)at.x + " " + (int)at.y);
		// the sounds playing, with their volume
		foreach (AudioSource source in UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)).Cast<AudioSource>().Where(s => s.isPlaying))
			Console.WriteLine("  sound " + source.clip.name + " volume " + source.volume.ToString("0.##") + (source.loop ? " looping" : ""));
	}
}
