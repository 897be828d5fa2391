/*
 * Boots the game as the host does: a new save, the scene table installed, scene 0 loaded and 150
 * frames run. Each fact boots afresh before stepping through the screens.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The start: the game run as the host program runs it, from scene 0.
public class HostTests
{
	internal static void Boot()
	{
		GameReset.NewSave();
		Scenes.Install();
		Application.LoadLevel(0);
		Engine.Run(150);
	}

	[Fact]
	public void BootLoadsTheBaseSceneThenTheTitleScreen()
	{
		Boot();
		Assert.Equal(new[] { 0, 1 }, Engine.LoadedLevels);
		Assert.True(Title3D.instance);
		Assert.True(GameObject.Find("Button: Localized Play"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void PlayGoesThroughTheLoadingSceneToTheLevelSelect()
	{
		Boot();
		GUIButton play = GameObject.Find("Button: Localized Play").GetComponent<GUIButton>();
		Taps.On(play);
		// Right after the tap, only scene 6 has loaded; scene 2 follows once 200 more frames have
		// run.
		Assert.Equal(new[] { 6 }, Engine.LoadedLevels);
		Engine.Run(200);
		Assert.Equal(new[] { 6, 2 }, Engine.LoadedLevels);
		Assert.True(LevelSelectMenu.instance);
		Assert.Null(Loading.instance);
		Assert.Empty(Engine.Errors);
	}
}
