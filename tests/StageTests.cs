using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using InGameState = LiftOff.Defs.InGameState;

// In a stage: stage "1a" loaded from the level select as the game does it, then the countdown, the lift-off,
// the flowers that the fox rides (win and the results menu), a fall (fail and the fail menu), and the pause menu.
[Collection("Saved game")]
public class StageTests
{
	// The host's scene table: a stage is GameStage with its placeholders and its plainest level content,
	// the lift-off flower at the origin and a second flower off to one side, within reach of a steered ride.
	public StageTests()
	{
		// A new save per test, so medals, foxfire, boosts and the control scheme never carry over
		// from another test; the collection keeps these tests from running alongside each other on
		// that one save.
		GameReset.NewSave();
		Scenes.Install();
	}

	// Boots, goes to the level select, starts "1a" from there and runs until the countdown is over.
	static GameStage PlayStage1a()
	{
		Application.LoadLevel(0);
		Engine.Run(60);
		GameManager.instance.Load(1, 2);
		Engine.Run(120);
		GameManager.instance.Load(2, "1a");
		Engine.Run(5);
		GameStage stage = GameManager.instance.current_stage;
		Assert.NotNull(stage);
		// Later tests expect the load sequence to end in scene 8, so a change to where "1a" lives
		// shows up here first.
		Assert.Equal(8, GameManager.instance.StageToSceneIndex("1a"));
		// Bounded, so a countdown that never ends fails on the assert below rather than hanging
		// the run.
		for (int i = 0; i < 600 && stage.CurrentState != InGameState.INGAME; i++)
			Engine.Step();
		Assert.Equal(InGameState.INGAME, stage.CurrentState);
		return stage;
	}

	// Errors thrown by the stage's own scripts (the menus draw with bitmap fonts, which are data of their own).
	static void AssertNoStageErrors()
	{
		// Only traces through the stage's scripts count; errors from the bitmap font data are left
		// out.
		Assert.DoesNotContain(Engine.Errors, e => e.StackTrace != null && (e.StackTrace.Contains("GameStage.") || e.StackTrace.Contains("PlayerCharacter.") || e.StackTrace.Contains("StatsTracker.")));
	}

	static void Tap(string button)
	{
		Taps.On(GameObject.Find(button).GetComponent<GUIButton>());
	}

	static ShadowedTextMesh WinText(GameStage stage, string name)
	{
		return stage.winMenu ? stage.winMenu.GetComponentsInChildren<ShadowedTextMesh>(true).FirstOrDefault(t => t.name == "STM: " + name) : null;
	}

	// The fox falls onto the lift-off flower by itself (the engine's contacts) and rides its rocket up.
	static void RideTheLiftOffFlower(GameStage stage)
	{
		for (int i = 0; i < 300 && stage.pc.players_rocket == null; i++)
			Engine.Step();
		Assert.NotNull(stage.pc.players_rocket);
	}

	// Tilts the device toward the second flower (to the right) while the fox rides up, until the fox reaches it.
	static void SteerToTheSecondFlower(GameStage stage)
	{
		// Held only while steering and reset below, so later steps don't keep drifting the fox.
		Input.acceleration = new Vector3(0f, -0.5f, -1f);
		for (int i = 0; i < 60 && !stage.stage_complete; i++)
			Engine.Step();
		Input.acceleration = Vector3.zero;
	}

	// Plays "1a" with the given gold mark, rides both flowers and waits while the results menu counts the total up.
	static GameStage WinStage1a(int goldScore)
	{
		GameStage stage = PlayStage1a();
		// Set after the load and before any scoring, since the medal is judged against it when the
		// stage ends.
		stage.MinimumScoreForGold = goldScore;
		RideTheLiftOffFlower(stage);
		Engine.Run(15);
		SteerToTheSecondFlower(stage);
		// The text may not exist until the win menu does, so it is null-checked before reading
		// Hidden.
		for (int i = 0; i < 900 && (WinText(stage, "Total Score Text") == null || WinText(stage, "Total Score Text").Hidden); i++)
			Engine.Step();
		// The first visible total is below the final score, which shows the menu counts up rather
		// than jumping to it.
		Assert.True(int.Parse(WinText(stage, "Total Score Text").Text) < stage.Totals.Score);
		for (int i = 0; i < 900 && WinText(stage, "Results Text").Hidden; i++)
			Engine.Step();
		// Once the results line shows, the count has reached the stage's score.
		Assert.Equal(stage.Totals.Score.ToString(), WinText(stage, "Total Score Text").Text);
		return stage;
	}

	static string Results(GameStage stage)
	{
		// The results text can span lines; joining them lets a test compare one sentence.
		return WinText(stage, "Results Text").Text.Replace("\n", " ");
	}

	// Plays "1a" until the fox falls and the fail menu is up, past the first fail's cut-scene.
	static GameStage FailStage1a()
	{
		GameStage stage = PlayStage1a();
		for (int i = 0; i < 600 && stage.failMenu == null; i++)
			Engine.Step();
		// GameObject.Find gives null, and so false, once the first fail's cut-scene is gone.
		for (int i = 0; i < 600 && GameObject.Find("Cutscene: Fail (First Time)"); i++)
			Engine.Step();
		Engine.Step();
		return stage;
	}

	// Rides the lift-off flower, and the app goes to the background while the fox rides up: the pause menu comes up.
	static void RideAndPause(GameStage stage)
	{
		RideTheLiftOffFlower(stage);
		Engine.Run(20);
		// Stands in for the app going to the background, which is what opens the pause menu.
		Engine.ApplicationPause(true);
		Engine.Run(10);
	}

	// Job 14, with the engine's contacts only: the countdown ends in the lift-off; the fox falls onto the lift-off
	// flower, which sends it up on its rocket; tilted toward the second flower, the last objective, the fox reaches
	// it: the stage is complete, scores, and the results menu comes up.
	[Fact]
	public void FoxRidesTheLiftOffFlowerSteersIntoTheSecondAndTheStageIsWon()
	{
		GameStage stage = PlayStage1a();
		PlayerCharacter fox = stage.pc;
		Assert.False(fox.TheRigidbody.isKinematic);
		Assert.Equal(2, stage.CountObjectives());

		RideTheLiftOffFlower(stage);
		Engine.Run(15);
		Assert.Equal(1, stage.CountObjectives());
		Assert.True(fox.TheRigidbody.velocity.y > 0f);
		Assert.True(fox.transform.position.y > 10f);

		SteerToTheSecondFlower(stage);
		Assert.True(stage.stage_complete);
		Assert.Equal(0, stage.CountObjectives());
		Assert.Equal(200, stage.Totals.FlowerocketsScore);
		for (int i = 0; i < 300 && stage.winMenu == null; i++)
			Engine.Step();
		Assert.NotNull(stage.winMenu);
		Assert.Null(stage.failMenu);
		Engine.Run(10);
		Assert.Equal(InGameState.RESULTS_LOOP, stage.CurrentState);
		AssertNoStageErrors();
	}

	// Job 14: the ride gives off foxfire pickups; a tap where the host shows one collects it (the camera's ray meets it).
	[Fact]
	public void TappedFoxfirePickupIsCounted()
	{
		GameStage stage = PlayStage1a();
		RideTheLiftOffFlower(stage);
		Engine.Run(10);
		Vector2 at = Program.Pickups().First(p => p.pickup is FoxfireCollectible).at;
		Assert.Equal(0, stage.Totals.FoxfireCollected);
		Program.Tap(at.x, at.y);
		Assert.Equal(1, stage.Totals.FoxfireCollected);
		Assert.Equal(10, stage.Totals.FoxfireScore);
	}

	// Without steering the fox rides up past the second flower, off to one side: it falls below the floor, dies, and
	// the fail menu comes up.
	[Fact]
	public void FoxFallsAndTheStageIsFailed()
	{
		GameStage stage = FailStage1a();
		Assert.Equal(1, stage.CountObjectives());
		Assert.False(stage.pc.alive);
		Assert.False(stage.stage_complete);
		Assert.NotNull(stage.failMenu);
		Assert.Null(stage.winMenu);
		Engine.Run(10);
		Assert.Equal(InGameState.RESULTS_LOOP, stage.CurrentState);
		AssertNoStageErrors();
	}

	// The app goes to the background while the fox rides up: the pause menu comes up and the stage and its music stop;
	// the back key resumes both, and the sky.
	[Fact]
	public void AppPauseOpensThePauseMenuAndBackResumes()
	{
		GameStage stage = PlayStage1a();
		RideAndPause(stage);
		Assert.True(stage.PauseMenuActive);
		Assert.True(stage.Paused);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(PauseMenu)));
		AudioSource music = UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)).Cast<AudioSource>().Single(s => s.clip.name.StartsWith("bgm"));
		Assert.False(music.isPlaying);
		// The fox staying put over ten frames shows the stage itself is stopped, not just covered
		// by the menu.
		Vector3 at = stage.pc.transform.position;
		Engine.Run(10);
		Assert.Equal(at, stage.pc.transform.position);

		// The key is held for a single step, so the press is seen once.
		Input.SetKey(KeyCode.Backspace, true);
		Engine.Step();
		Input.SetKey(KeyCode.Backspace, false);
		Engine.Run(5);
		Assert.False(stage.PauseMenuActive);
		Assert.False(stage.Paused);
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(PauseMenu)));
		Assert.True(music.isPlaying);
		Assert.False(((LandSkyController)UnityEngine.Object.FindObjectOfType(typeof(LandSkyController))).Paused);
		AssertNoStageErrors();
	}

	// Job 16: the results menu tallies the score, awards gold at the stage's gold mark with a new high score, saves the
	// medal, unlocks 1b and pays the foxfire collected (once on the freemium build); Next starts 1b.
	[Fact]
	public void WinMenuTalliesAwardsGoldPaysTheFoxfireAndNextStartsTheNextStage()
	{
		// 200 is the score of the two flowers alone, so any foxfire on top clears the gold mark.
		GameStage stage = WinStage1a(200);
		Assert.True(stage.Totals.Score >= 200 && stage.Totals.FoxfireCollected > 0);
		Assert.Equal("Gold and a new high score!", Results(stage));
		Assert.Equal(LiftOff.Defs.StageStatus.GOLD, GameManager.instance.LastPlayedStage.Status);
		Assert.Equal(stage.Totals.Score, GameManager.instance.LastPlayedStage.HighScore);
		Assert.True(GameManager.instance.GlobalGameData.GetStage("1b").Unlocked);
		// The fresh save holds no foxfire, so the balance equals what this run collected.
		Assert.Equal(stage.Totals.FoxfireCollected, PlayerData.instance.Foxfire);
		Tap("Button: Next Level");
		Engine.Run(120);
		Assert.Equal(new[] { 6, 9 }, Engine.LoadedLevels);
		Assert.Equal("1b", GameManager.instance.LastPlayedStage.Id);
		AssertNoStageErrors();
	}

	// Below the gold mark the medal is silver and the menu says how far gold is; Retry plays the stage again.
	[Fact]
	public void WinBelowTheGoldMarkIsSilverAndRetryReplaysTheStage()
	{
		// 1000 is above what this run scores, so the medal is silver and the message gives the
		// gap.
		GameStage stage = WinStage1a(1000);
		Assert.Equal(LiftOff.Defs.StageStatus.SILVER, GameManager.instance.LastPlayedStage.Status);
		Assert.Equal(string.Format("Silver! {0} more points for gold.", 1000 - stage.Totals.Score), Results(stage));
		Tap("Button: Retry");
		Engine.Run(120);
		Assert.Equal(new[] { 6, 8 }, Engine.LoadedLevels);
		Assert.NotSame(stage, GameManager.instance.current_stage);
		Assert.Equal("1a", GameManager.instance.LastPlayedStage.Id);
	}

	// Job 17: the fail menu sells retry boosts for foxfire: one too dear doesn't open, a bought one is owed until Retry
	// pays it, and the replayed stage applies it (the lighter fox: less gravity).
	[Fact]
	public void FailMenuBoostBoughtWithFoxfireIsPaidAndAppliedOnRetry()
	{
		GameStage stage = FailStage1a();
		// modifyFoxfire takes a change, not a value: this sets the balance to exactly 60 whatever
		// the run collected.
		PlayerData.instance.modifyFoxfire(60 - PlayerData.instance.Foxfire);
		Tap("Button: Pity Item #2");
		Engine.Step();
		Assert.Null(GameObject.Find("Button: Yes"));
		Tap("Button: Pity Item #1");
		Tap("Button: Yes");
		// Buying takes nothing yet. A pending balance of 10 means 50 is owed, and Retry pays it:
		// 60 - 50 = 10 below.
		Assert.Equal(60, PlayerData.instance.Foxfire);
		Assert.Equal(10, PlayerData.instance.PendingBalance);
		Tap("Button: Retry");
		// Waits for a new stage object, then for its countdown to end, so the boost is checked in
		// play.
		for (int i = 0; i < 600 && (GameManager.instance.current_stage == stage || GameManager.instance.current_stage.CurrentState != InGameState.INGAME); i++)
			Engine.Step();
		Assert.Equal(new[] { 6, 8 }, Engine.LoadedLevels);
		Assert.Equal(10, PlayerData.instance.Foxfire);
		// The lighter fox's boost shows as this gravity in the replayed stage.
		Assert.Equal(-25f, Physics.gravity.y);
		Assert.Equal(1, GameManager.instance.current_stage.Totals.TotalConsumables);
	}

	// Level select from the fail menu drops the boost bought and its debt.
	[Fact]
	public void FailMenuLevelSelectDropsTheBoughtBoost()
	{
		FailStage1a();
		PlayerData.instance.modifyFoxfire(60 - PlayerData.instance.Foxfire);
		Tap("Button: Pity Item #0");
		Tap("Button: Yes");
		// Item #0 leaves 35 pending, a cost of 25. Level Select restores the pending balance to 60
		// and takes no foxfire.
		Assert.Equal(35, PlayerData.instance.PendingBalance);
		Tap("Button: Level Select");
		Engine.Run(200);
		Assert.Equal(new[] { 6, 2 }, Engine.LoadedLevels);
		Assert.True(LevelSelectMenu.instance);
		Assert.Equal(60, PlayerData.instance.PendingBalance);
		Assert.Equal(60, PlayerData.instance.Foxfire);
		// No bought boost is left switched on for the next stage.
		Assert.DoesNotContain(true, GameManager.instance.difficulty_reduction_effects);
	}

	// Job 15: Options opens the options menu over the pause menu (Controls takes the next scheme) and Back returns to it;
	// Retry plays the stage again; Level Select goes to the level select while the fox's rocket flies on and bursts:
	// the fox lets go of it, as the fox outlives the stage.
	[Fact]
	public void PauseMenuOptionsRetryAndLevelSelect()
	{
		GameStage stage = PlayStage1a();
		RideAndPause(stage);
		Tap("Button: Options");
		Engine.Run(5);
		Assert.True(GameObject.Find("Options Menu"));
		Assert.True(GameObject.Find("Button: Retry").GetComponent<GUIButton>().Hidden);
		Tap("Button: Controls");
		// One tap of Controls moves to the scheme with X flipped.
		Assert.Equal(new Vector2(-1f, 1f), GameManager.instance.ControlSet);
		Tap("Button: Back");
		Engine.Run(5);
		Assert.False(GameObject.Find("Options Menu"));
		Assert.False(GameObject.Find("Button: Retry").GetComponent<GUIButton>().Hidden);
		Assert.True(stage.Paused);

		Tap("Button: Retry");
		for (int i = 0; i < 600 && (GameManager.instance.current_stage == stage || GameManager.instance.current_stage.CurrentState != InGameState.INGAME); i++)
			Engine.Step();
		Assert.Equal(new[] { 6, 8 }, Engine.LoadedLevels);
		stage = GameManager.instance.current_stage;
		RideAndPause(stage);
		Tap("Button: Level Select");
		Engine.Run(250);
		Assert.Equal(new[] { 6, 2 }, Engine.LoadedLevels);
		Assert.True(LevelSelectMenu.instance);
		// The rocket burst after the stage was left; the fox has let go of it rather than holding
		// a destroyed rocket.
		Assert.Null(stage.pc.players_rocket);
		AssertNoStageErrors();
	}

	// Job 14: tilting the device steers the fox as it rides up (tilted towards the player: left, to the right: away),
	// and the next control scheme (X flipped) turns the left-right steering round.
	[Fact]
	public void TiltSteersTheFoxAndTheControlSchemeFlipsIt()
	{
		GameStage stage = PlayStage1a();
		PlayerCharacter fox = stage.pc;
		RideTheLiftOffFlower(stage);
		Engine.Run(5);
		Input.acceleration = new Vector3(0.2f, 0.3f, -1f);
		Vector3 at = fox.transform.position;
		Engine.Run(10);
		// Tilt with x 0.2, y 0.3 moves the fox over a unit left and a unit away within ten frames.
		Assert.True(fox.transform.position.x < at.x - 1f && fox.transform.position.z > at.z + 1f);
		OptionSettings.instance.NextControls();
		at = fox.transform.position;
		Engine.Run(10);
		Assert.True(fox.transform.position.x > at.x + 1f && fox.transform.position.z > at.z + 1f);
		AssertNoStageErrors();
	}

	// The control scheme chosen is saved and steers on the next run of the game.
	[Fact]
	public void SavedControlSchemeSteersOnTheNextRun()
	{
		// The folder is kept so the next run reads the same save back.
		string save = PlayerPrefs.Folder;
		OptionSettings.instance.NextControls();
		OptionSettings.instance.Save();
		GameReset.NewRun(save);
		Assert.Equal(new Vector2(-1f, 1f), GameManager.instance.ControlSet);
	}
}
