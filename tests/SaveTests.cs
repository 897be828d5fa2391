/*
 * Checks that stage progress, option settings and achievement counters written to PlayerPrefs
 * survive a restart. Each test saves, calls GameReset.NewRun with its own save folder, and then
 * reads values back, so what it checks comes from storage and not from the objects that set it.
 * The "Engine" collection keeps these tests from running in parallel with the other engine tests.
 */
using UnityEngine;
using Xunit;
using Defs = LiftOff.Defs;

// The saved game and the settings, kept in PlayerPrefs: what one run saves, the next run reads back.
[Collection("Engine")]
public class SaveTests
{
	/// <summary>
	/// xUnit builds a new instance for each test, so every test starts on a fresh save; NewRun
	/// reopens this folder.
	/// </summary>
	readonly string m_Save = GameReset.NewSave();

	[Fact]
	public void StageProgressOfAWorldOutlivesTheRun()
	{
		GameData data = new GameData();
		Assert.Equal(Defs.StageStatus.UNLOCKED, data.GetStage("1a").Status);
		Assert.True(data.GetStage("1b").Locked);

		Stage first = data.GetStage("1a"), second = data.GetStage("1b");
		first.Status = Defs.StageStatus.GOLD;
		first.HighScore = 900;
		second.Status = Defs.StageStatus.SILVER;
		second.HighScore = 1234;
		// Saved before NewRun so the new GameData below has to read these values from the save.
		data.FirstWorld.SaveAll();

		GameReset.NewRun(m_Save);
		GameData next = new GameData();
		Assert.Equal(Defs.StageStatus.GOLD, next.GetStage("1a").Status);
		Assert.Equal(900, next.GetStage("1a").HighScore);
		Assert.Equal(Defs.StageStatus.SILVER, next.GetStage("1b").Status);
		Assert.Equal(1234, next.GetStage("1b").HighScore);
		// Setting statuses directly unlocks nothing more: the stage after 1b and the next world's
		// first stage stay locked.
		Assert.True(next.GetStage("1c").Locked);
		Assert.True(next.Worlds[1].FirstStage.Locked);
	}

	[Fact]
	public void OptionsAreSavedReadBackAndErased()
	{
		Assert.Equal(1.0f, OptionSettings.instance.SFXVolume);
		Assert.Equal("ID_OPT_CTRL1", OptionSettings.instance.GameControls);

		OptionSettings.instance.SFXVolume = 0.25f;
		OptionSettings.instance.MusicVolume = 0.5f;
		OptionSettings.instance.NextControls();
		OptionSettings.instance.Save();
		// One step from the first scheme gives the second, whose control set (-1, 1) flips X.
		Assert.Equal(new Vector2(-1, 1), GameManager.instance.ControlSet);

		GameReset.NewRun(m_Save);
		Assert.Equal(0.25f, OptionSettings.instance.SFXVolume);
		Assert.Equal(0.5f, OptionSettings.instance.MusicVolume);
		Assert.Equal("ID_OPT_CTRL2", OptionSettings.instance.GameControls);

		Stage stage = GameManager.instance.GlobalGameData.GetStage("1b");
		stage.Status = Defs.StageStatus.BRONZE;
		stage.HighScore = 500;
		stage.WorldRef.SaveAll();

		// Erases the settings and the stage progress saved just above; the defaults are checked
		// now and again after another NewRun.
		OptionSettings.instance.EraseData();
		Assert.Equal(1.0f, OptionSettings.instance.SFXVolume);
		Assert.Equal(1.0f, OptionSettings.instance.MusicVolume);
		Assert.Equal("ID_OPT_CTRL1", OptionSettings.instance.GameControls);
		Assert.Equal(Vector2.one, GameManager.instance.ControlSet);

		GameReset.NewRun(m_Save);
		Assert.Equal(1.0f, OptionSettings.instance.SFXVolume);
		Assert.Equal("ID_OPT_CTRL1", OptionSettings.instance.GameControls);
		GameData erased = new GameData();
		Assert.Equal(Defs.StageStatus.UNLOCKED, erased.GetStage("1a").Status);
		Assert.True(erased.GetStage("1b").Locked);
		// Checked as not above zero rather than as an exact value.
		Assert.True(erased.GetStage("1b").HighScore <= 0);
		Assert.Empty(Engine.Errors);
	}

	// The touch schemes go round without the controller's; the controller's is not kept over its disconnection or the next run.
	[Fact]
	public void ControllerSchemeIsLeftOutOfTheRoundAndOfTheSave()
	{
		// Three steps from CTRL1 reach CTRL4, and a fourth wraps to CTRL1, so CTRL5 is skipped.
		// The last step leaves CTRL2, which then becomes PreviousControls.
		for (int i = 0; i < 3; i++) OptionSettings.instance.NextControls();
		Assert.Equal("ID_OPT_CTRL4", OptionSettings.instance.GameControls);
		OptionSettings.instance.NextControls();
		Assert.Equal("ID_OPT_CTRL1", OptionSettings.instance.GameControls);
		OptionSettings.instance.NextControls();

		OptionSettings.instance.setGameControls(Defs.Controls.CONTROLLER);
		Assert.Equal("ID_OPT_CTRL5", OptionSettings.instance.GameControls);
		Assert.Equal(Defs.Controls.X_FLIP, OptionSettings.instance.PreviousControls);
		OptionSettings.instance.Save();

		// Going back to PreviousControls, as on a disconnection, restores CTRL2 and its flipped
		// control set.
		OptionSettings.instance.setGameControls(OptionSettings.instance.PreviousControls);
		Assert.Equal("ID_OPT_CTRL2", OptionSettings.instance.GameControls);
		Assert.Equal(new Vector2(-1, 1), GameManager.instance.ControlSet);

		// The only save was made while the controller scheme was set, yet the next run reads
		// CTRL2.
		GameReset.NewRun(m_Save);
		Assert.Equal("ID_OPT_CTRL2", OptionSettings.instance.GameControls);
	}

	// Achievements: the time dived adds up over the runs; gold on every normal stage of the worlds open so far unlocks
	// Hardcore Hero, whatever the secret stages hold.
	[Fact]
	public void TimeDivedAddsUpOverRunsAndGoldOnTheNormalStagesUnlocksHardcoreHero()
	{
		PlayerPrefs.SetInt("LFT_MAX_UNLOCKED_WORLD", AchievementsManager.A005_MINIMUM_UNLOCKED_WORLD_INDEX_BEFORE_VALID);
		AchievementsManager.instance.AddTimeDived(120f);
		GameReset.NewRun(m_Save);
		AchievementsManager.instance.AddTimeDived(200f);
		// 120 + 200, added across a restart.
		Assert.Equal(320f, AchievementsManager.instance.TimeDived);

		GameData data = GameManager.instance.GlobalGameData;
		for (int w = 0; w < data.MaxWorldsUnlocked; w++)
			data.Worlds[w].Stages.FindAll(s => s.DefaultStatus != Defs.StageStatus.SECRET).ForEach(s => { s.Unlock(); s.SaveComplete(Defs.StageStatus.GOLD, 1000); });
		Assert.True(AchievementsManager.instance.IsAchievementUnlocked(LiftOff.Achievements.ACID.A004_HardcoreHero));
	}
}
