using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Cut-scenes played by CutScenePlayer from the scripts the game ships, and the platform layer: the device's callbacks
// (UnitySendMessage to an object by name), the store's purchase answers and the app being paused.
[Collection("Engine")]
public class PlatformTests
{
	public PlatformTests()
	{
		GameReset.NewSave();
	}

	// A script of src/Assets/Resources played as the game plays it: a player of its own, run from another script.
	static CutScenePlayer Play(string script, string name)
	{
		TextAsset scene = (TextAsset)Resources.Load(script, typeof(TextAsset));
		CutScenePlayer player = new GameObject(name).AddComponent<CutScenePlayer>();
		Owner owner = new GameObject("Owner").AddComponent<Owner>();
		// The scene runs as a coroutine of another object, the way the game plays it.
		owner.StartCoroutine(player.PlayScene(scene));
		return player;
	}

	class Owner : MonoBehaviour { }

	static void PressBack()
	{
		Input.SetKey(KeyCode.Escape, true);
		Engine.Step();
		Input.SetKey(KeyCode.Escape, false);
		Engine.Step();
	}

	// The fail scene writes its line a letter at a time (the player's write animation moves the writer on over the
	// frames, its text mesh shows the letters so far, then the whole line), keeps it up for its 1.5 s wait, then ends.
	[Fact]
	public void CutScene_WritesItsLineALetterAtATime_ThenPlaysItsScriptToTheEnd()
	{
		const string line = "Oh no! Better luck next time.";
		CutScenePlayer player = Play("failure_scene", "Cutscene: Failure");
		Engine.Step();
		TextWriter writer = player.GetComponentInChildren<TextWriter>();
		Assert.NotNull(writer);
		Assert.Equal(line, writer.text);

		List<int> shown = new List<int>();
		int written = -1, frames = 0;
		// Capped at 300 frames, so a scene that never ends fails instead of hanging.
		for (; frames < 300 && player.isPlaying; frames++)
		{
			Engine.Step();
			if (writer.CutsceneSTM != null)
			{
				string text = writer.CutsceneSTM.Text;
				// The text shown so far must be the start of the line.
				Assert.StartsWith(text, line);
				shown.Add(text.Length);
				if (written < 0 && text == line)
				{
					written = frames;
				}
			}
		}
		Assert.False(player.isPlaying);
		Assert.True(written > 0);
		// Frames from the whole line to the end, times the frame time, must cover the 1.5 s wait.
		// The range allows for frame steps.
		Assert.InRange((frames - written) * Engine.FrameTime, 1.4f, 1.7f);
		Assert.Equal(line, writer.CutsceneSTM.Text);
		Assert.Equal(TextAnchor.MiddleCenter, writer.CutsceneSTM.Anchor);
		// At least one partial length shows the line was written a letter at a time, not at once.
		Assert.Contains(shown, n => n > 0 && n < line.Length);
		for (int i = 1; i < shown.Count; i++)
		{
			Assert.True(shown[i] >= shown[i - 1]);
		}
		Assert.Empty(Engine.Errors);
	}

	// A device whose locale writes a decimal comma reads the game's data, written with dots, the same: the font's glyph
	// sizes, and the fail scene's writing speed and wait (the scene is done within its few seconds).
	[Fact]
	public void DecimalCommaDevice_ReadsTheFontAndTheCutScenesDotDecimals()
	{
		CultureInfo locale = CultureInfo.CurrentCulture;
		// The German locale writes a decimal comma. The finally puts the old culture back for the
		// tests after this one.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			// 60/2048, about 0.0293: the glyph width as written in the font's data.
			Assert.Equal(60f / 2048f, FontManager.GetInstance().GetFont(0).GetCharWidth('A'));
			CutScenePlayer player = Play("failure_scene", "Cutscene: Failure");
			Engine.Run(150);
			Assert.False(player.isPlaying);
		}
		finally
		{
			CultureInfo.CurrentCulture = locale;
		}
	}

	// The device's back key skips the scene at once: its later lines are never written; while the game is paused the
	// scene's wait holds, and it goes on when the game resumes (the stage sends OnPause to every object).
	[Fact]
	public void CutScene_BackKeySkips_PauseHoldsIt()
	{
		CutScenePlayer shop = Play("FirstShop", "Cutscene: Shop (First Time)");
		Engine.Run(10);
		TextWriter writer = shop.GetComponentInChildren<TextWriter>();
		Assert.True(shop.isPlaying);
		PressBack();
		Assert.False(shop.isPlaying);
		// 600 more frames show a skipped scene stays ended.
		Engine.Run(600);
		Assert.False(shop.isPlaying);
		Assert.StartsWith("Welcome to the shop!", writer.text);

		CutScenePlayer fail = Play("FirstFail", "Cutscene: Fail (First Time)");
		Engine.Run(100);
		Assert.True(fail.isPlaying);
		fail.gameObject.SendMessage("OnPause", true);
		// 300 paused frames do not end the scene.
		Engine.Run(300);
		Assert.True(fail.isPlaying && fail.Paused);
		fail.gameObject.SendMessage("OnPause", false);
		Engine.Run(120);
		Assert.False(fail.isPlaying);
		Assert.Empty(Engine.Errors);
	}

	// The full version is bought from the store: the request goes to the device, and until the store answers nothing is
	// unlocked; the stand-in store answers on the next frame, not paid. Only the store's answer through the callback
	// (UnitySendMessage("Shop Rebound", "PurchaseFullVersionResponse", status)) unlocks it, for good; a refund takes it
	// back, a failure or a cancel changes nothing.
	[Fact]
	public void FullVersion_CountsOnlyWhenTheStoreReportsThePurchase()
	{
		string save = PlayerPrefs.Folder;
		new GameObject("Shop Rebound").AddComponent<ShopRebound>();
		Assert.False(PlayerData.instance.FullVersion);

		RocketFoxDevice.Calls.Clear();
		GameManager.instance.PurchaseUpgrade();
		// Exactly one product request goes to the device.
		Assert.Equal(5, RocketFoxDevice.Calls.Single(c => c.methodName == "IAP_RequestProduct").args[0]);
		Assert.True(GameManager.Purchasing);
		Engine.Step();
		Assert.False(GameManager.Purchasing);
		Assert.False(PlayerData.instance.FullVersion);

		GameObject rebound = GameObject.Find("Shop Rebound");
		// Statuses "1" and "0" leave the game locked and end the purchase.
		foreach (string notBought in new[] { "1", "0" })
		{
			GameManager.instance.PurchaseUpgrade();
			rebound.SendMessage("PurchaseFullVersionResponse", notBought);
			Assert.False(GameManager.Purchasing);
			Assert.False(PlayerData.instance.FullVersion);
		}

		GameManager.instance.PurchaseUpgrade();
		rebound.SendMessage("PurchaseFullVersionResponse", "2");
		Assert.False(GameManager.Purchasing);
		Assert.True(PlayerData.instance.FullVersion);
		// The unlock is saved: a new run on the same folder still has it.
		GameReset.NewRun(save);
		Assert.True(PlayerData.instance.FullVersion);

		// The new run left no receiver, so one is made. Status "3" takes the full version back,
		// and that is saved too.
		new GameObject("Shop Rebound").AddComponent<ShopRebound>().SendMessage("PurchaseFullVersionResponse", "3");
		Assert.False(PlayerData.instance.FullVersion);
		GameReset.NewRun(save);
		Assert.False(PlayerData.instance.FullVersion);
		Assert.Empty(Engine.Errors);
	}

	// A stage whose play has run for a while (its own timer), as GameStage keeps it.
	static GameStage StageInPlay(float playedFor)
	{
		GameStage stage = GameReset.BareStage();
		stage.FinishedSecondChance();
		// The stage's timer is private, so it is set by reflection.
		typeof(GameStage).GetField("timer", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(stage, playedFor);
		return stage;
	}

	// The app goes to the background: TheGame (made by the stage) asks the stage in play for its pause menu; coming back
	// does not resume; a stage that has only just started play is left as it is.
	[Fact]
	public void AppPause_PausesTheStageInPlay()
	{
		GameStage stage = StageInPlay(2f);
		TheGame.CheckInitialization();
		Engine.ApplicationPause(true);
		Assert.True(stage.PauseMenuActive);
		Engine.ApplicationPause(false);
		Assert.True(stage.PauseMenuActive);

		// A new save between the two halves, so only the fresh stage is in play.
		GameReset.NewSave();
		GameStage fresh = StageInPlay(0.2f);
		TheGame.CheckInitialization();
		Engine.ApplicationPause(true);
		// After 0.2 s of play the app pause leaves the stage alone, while 2 s was enough to pause
		// it.
		Assert.False(fresh.PauseMenuActive);
		Assert.Empty(Engine.Errors);
	}

	// The device's own callbacks to "Message Reciever": the device pausing pauses the music and the stage in play, and
	// resuming brings the music back; losing focus outside a stage keeps the music paused.
	[Fact]
	public void DeviceCallbacks_ReachTheMessageReciever()
	{
		GameStage stage = StageInPlay(2f);
		GameObject reciever = new GameObject("Message Reciever");
		reciever.AddComponent<MessageReciever>();

		GameObject.Find("Message Reciever").SendMessage("OnDevicePause", "");
		Assert.True(stage.Paused);
		Assert.True(MessageReciever.audioPaused);
		GameObject.Find("Message Reciever").SendMessage("OnDeviceResume", "");
		Assert.False(MessageReciever.audioPaused);

		GameManager.instance.current_stage = null;
		// With no stage in play, "false" keeps the music paused and "true" lets it go.
		GameObject.Find("Message Reciever").SendMessage("PauseIfInGame", "false");
		Assert.True(MessageReciever.audioStayPaused && MessageReciever.audioPaused);
		GameObject.Find("Message Reciever").SendMessage("PauseIfInGame", "true");
		Assert.False(MessageReciever.audioStayPaused || MessageReciever.audioPaused);
	}
}
