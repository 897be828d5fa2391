using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using InGameState = LiftOff.Defs.InGameState;

// In a stage: stage "1a" loaded from the level select as the game does it, then the countdown, the lift-off,
// the flowers that the fox rides (win and the results menu), a fall (fail and the fail menu), and the pause menu.
[Collection("Saved game")]
public class StageTests : IDisposable
{
	readonly Action<int> m_HostLoader;

	// The host's scene table, with a stage as it would build one: GameStage with its placeholders, and the level
	// content that a stage scene carries: FLOWEROCKETS holding the lift-off flower at the origin and a second
	// flower above it. The loading scene's rocket renderers sit on the rocket and its trail, as in the scene.
	public StageTests()
	{
		GameReset.NewSave();
		GameStage.pcInstance = null;
		Scenes.Install();
		m_HostLoader = Engine.LevelLoader;
		Engine.LevelLoader = level =>
		{
			if (level < 8)
			{
				m_HostLoader(level);
				if (level == 6)
				{
					Loading l = (Loading)UnityEngine.Object.FindObjectOfType(typeof(Loading));
					l.m_RocketRenderer = l.m_RocketModel.AddComponent<MeshRenderer>();
					l.m_RocketSmoke.transform.parent = l.m_RocketSparkle.transform.parent = l.m_RocketModel.transform;
					l.m_RocketSmokeRenderer = l.m_RocketSmoke.AddComponent<MeshRenderer>();
					l.m_RocketSparkleRenderer = l.m_RocketSparkle.AddComponent<MeshRenderer>();
				}
				return;
			}
			GameObject stage = new GameObject("GameStage");
			stage.SetActive(false);
			GameStage script = stage.AddComponent<GameStage>();
			typeof(Scenes).GetMethod("Place", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { script });
			GameObject flowers = new GameObject("FLOWEROCKETS");
			flowers.transform.parent = stage.transform;
			Flower(flowers, "Liftoff Flower", 0f);
			Flower(flowers, "Flower", 60f);
			stage.SetActive(true);
		};
	}

	public void Dispose()
	{
		Engine.Reset();
		GameStage.pcInstance = null;
	}

	static void Flower(GameObject parent, string name, float height)
	{
		GameObject flower = new GameObject(name);
		flower.transform.parent = parent.transform;
		flower.transform.position = new Vector3(0f, height, 0f);
		flower.AddComponent<BasicTarget>();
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
		Assert.Equal(8, GameManager.instance.StageToSceneIndex("1a"));
		for (int i = 0; i < 600 && stage.CurrentState != InGameState.INGAME; i++)
			Engine.Step();
		Assert.Equal(InGameState.INGAME, stage.CurrentState);
		return stage;
	}

	// Errors thrown by the stage's own scripts (the menus draw with bitmap fonts, which are data of their own).
	static void AssertNoStageErrors()
	{
		Assert.DoesNotContain(Engine.Errors, e => e.StackTrace != null && (e.StackTrace.Contains("GameStage.") || e.StackTrace.Contains("PlayerCharacter.") || e.StackTrace.Contains("StatsTracker.")));
	}

	// The countdown ends in the lift-off; landing on the lift-off flower sends the fox up on its rocket, the second
	// flower is the last objective: the stage is complete, scores, and the results menu comes up.
	[Fact]
	public void FoxRidesBothFlowersAndTheStageIsWon()
	{
		GameStage stage = PlayStage1a();
		PlayerCharacter fox = stage.pc;
		Assert.False(fox.TheRigidbody.isKinematic);
		BasicTarget[] flowers = UnityEngine.Object.FindObjectsOfType(typeof(BasicTarget)).Cast<BasicTarget>().OrderBy(f => f.transform.position.y).ToArray();
		Assert.Equal(2, stage.CountObjectives());

		flowers[0].SendMessage("OnCollisionEnter", new Collision(fox.collider));
		Engine.Run(15);
		Assert.Equal(1, stage.CountObjectives());
		Assert.NotNull(fox.players_rocket);
		Assert.True(fox.TheRigidbody.velocity.y > 0f);
		Assert.True(fox.transform.position.y > 10f);

		flowers[1].SendMessage("OnCollisionEnter", new Collision(fox.collider));
		Engine.Step();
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

	// Missing the lift-off flower: the fox falls below the floor, dies, and the fail menu comes up.
	[Fact]
	public void FoxFallsAndTheStageIsFailed()
	{
		GameStage stage = PlayStage1a();
		for (int i = 0; i < 600 && stage.failMenu == null; i++)
			Engine.Step();
		Assert.False(stage.pc.alive);
		Assert.False(stage.stage_complete);
		Assert.NotNull(stage.failMenu);
		Assert.Null(stage.winMenu);
		Engine.Run(10);
		Assert.Equal(InGameState.RESULTS_LOOP, stage.CurrentState);
		AssertNoStageErrors();
	}

	// The app goes to the background while the fox rides up: the pause menu comes up and the stage stops; the back key resumes.
	[Fact]
	public void AppPauseOpensThePauseMenuAndBackResumes()
	{
		GameStage stage = PlayStage1a();
		UnityEngine.Object.FindObjectsOfType(typeof(BasicTarget)).Cast<BasicTarget>().OrderBy(f => f.transform.position.y).First()
			.SendMessage("OnCollisionEnter", new Collision(stage.pc.collider));
		Engine.Run(20);
		Engine.ApplicationPause(true);
		Engine.Run(10);
		Assert.True(stage.PauseMenuActive);
		Assert.True(stage.Paused);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(PauseMenu)));
		Vector3 at = stage.pc.transform.position;
		Engine.Run(10);
		Assert.Equal(at, stage.pc.transform.position);

		Input.SetKey(KeyCode.Backspace, true);
		Engine.Step();
		Input.SetKey(KeyCode.Backspace, false);
		Engine.Run(5);
		Assert.False(stage.PauseMenuActive);
		Assert.False(stage.Paused);
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(PauseMenu)));
		AssertNoStageErrors();
	}
}
