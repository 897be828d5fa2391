using System;
using System.Linq;
using UnityEngine;
using Xunit;
using StageStatus = LiftOff.Defs.StageStatus;

// The level select (scene 2), opened from the title as Play does it, run as the host runs it: a tap at a button's place.
[Collection("Saved game")]
public class LevelSelectTests
{
	public LevelSelectTests()
	{
		GameReset.NewSave();
	}

	// Boots, goes to the level select and waits past its first second, when its buttons don't answer yet.
	static LevelSelectMenu Open()
	{
		Scenes.Install();
		Application.LoadLevel(0);
		Engine.Run(60);
		GameManager.instance.Load(1, 2);
		// The level select ignores taps during its first second. The 200 frames carry the test
		// past that.
		Engine.Run(200);
		Assert.True(LevelSelectMenu.instance);
		return LevelSelectMenu.instance;
	}

	static GUILevelButton Stage(string label)
	{
		return UnityEngine.Object.FindObjectsOfType(typeof(GUILevelButton)).Cast<GUILevelButton>().First(b => b.m_Label == label);
	}

	static void Tap(string button)
	{
		Taps.On(GameObject.Find(button).GetComponent<GUIButton>());
	}

	// Job 7: the saved medal shows on its stage's button; a locked stage refuses the tap; an unlocked one starts its
	// stage through the loading scene.
	[Fact]
	public void LockedStageRefusesAndAnUnlockedOneStarts()
	{
		// Stage "1a" is the one shown as "1-1". The medal is saved before the menu opens, so the
		// menu reads it as it builds its buttons.
		GameManager.instance.GlobalGameData.GetStage("1a").SetData((int)StageStatus.SILVER, 150);
		Open();
		Assert.Equal((int)StageStatus.SILVER, Stage("1-1").StatusState);
		Assert.True(Stage("1-2").Locked);
		Assert.False(Stage("1-2").Enabled);
		Taps.At(Stage("1-2").ViewportPosition);
		Engine.Run(5);
		// The refused tap loads nothing, so the list of loaded levels is still the one from
		// opening.
		Assert.Equal(new[] { 6, 2 }, Engine.LoadedLevels);
		Taps.At(Stage("1-1").ViewportPosition);
		Engine.Run(120);
		Assert.Equal(new[] { 6, 8 }, Engine.LoadedLevels);
		Assert.Equal("1a", GameManager.instance.LastPlayedStage.Id);
	}

	// With world 2 open the level select starts on its page; the arrow turns to world 1's page.
	[Fact]
	public void ArrowTurnsToTheOtherOpenWorldsPage()
	{
		// Set before the menu opens, which then starts on page 2.
		PlayerPrefs.SetInt("LFT_MAX_UNLOCKED_WORLD", 1);
		LevelSelectMenu menu = Open();
		Assert.Equal(2, menu.CurrentPage);
		Assert.NotNull(Stage("2-1"));
		Tap("Button: Next Page");
		Engine.Run(120);
		Assert.Equal(1, menu.CurrentPage);
		// CurrentPage counts from 1 while LastViewedPage counts from 0, so page 1 is kept as 0.
		Assert.Equal(0, GameManager.instance.LastViewedPage);
		Assert.True(Stage("1-1").Enabled);
	}

	// Shop opens the shop; the trophy and leaderboard buttons open the local social scene on their tab.
	[Theory]
	[InlineData("Button: Shop", 3, -1)]
	[InlineData("Button: Achievements", 5, 0)]
	[InlineData("Button: Leaderboard", 5, 1)]
	public void ShopAndSocialButtonsLoadTheirScenes(string button, int scene, int tab)
	{
		Open();
		// Reset first, so the shop case can show it leaves the tab at -1.
		LocalSocialDataMenu.initialTab = -1;
		Tap(button);
		Engine.Run(120);
		Assert.Equal(new[] { 6, scene }, Engine.LoadedLevels);
		Assert.Equal(tab, LocalSocialDataMenu.initialTab);
	}
}
