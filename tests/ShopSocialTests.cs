using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The shop (scene 3), the social screen (scene 4) and the local results (scene 5), each opened from the level
// select as the game does it (GameManager.Load through the loading scene), and used by taps on their buttons.
[Collection("Saved game")]
public class ShopSocialTests
{
	/// <summary>
	/// The save folder, kept so NewRun can start again on the same save.
	/// </summary>
	readonly string m_Folder;

	// The host's scene table, with the menus' sprite managers and fox left empty as their scenes leave them
	// (the menus make their own).
	public ShopSocialTests()
	{
		m_Folder = GameReset.NewSave();
		Scenes.Install();
		// The host's loader is wrapped, not replaced: each level loads as before, then the menus'
		// placeholders are cleared.
		Action<int> host = Engine.LevelLoader;
		Engine.LevelLoader = level =>
		{
			host(level);
			foreach (Type menu in new[] { typeof(ShopMenu), typeof(SocialMenu), typeof(ResultsMenu) })
			{
				// Only the menus present in the loaded scene are touched.
				Component root = UnityEngine.Object.FindObjectOfType(menu) as Component;
				if (root == null) continue;
				foreach (string field in new[] { "sm_main", "sm_shop", "PC" })
				{
					// Without binding flags GetField finds public instance fields only; each of
					// these menus needs all three as public fields, or f is null here.
					FieldInfo f = menu.GetField(field);
					Component placeholder = (Component)f.GetValue(root);
					// The whole placeholder object goes, and the field is set to null so the menu
					// makes its own.
					if (placeholder != null) UnityEngine.Object.Destroy(placeholder.gameObject);
					f.SetValue(root, null);
				}
			}
		};
	}

	static T Get<T>(object o, string name)
	{
		// Private fields of a base class are not returned through the derived type, so the base
		// types are walked; an ArgumentException names a field found on none of them.
		for (Type t = o.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
			if (f != null) return (T)f.GetValue(o);
		}
		throw new ArgumentException(name);
	}

	static void Tap(GUIButton b)
	{
		Taps.On(b);
		Engine.Run(2);
	}

	static void TapTab(TabbedPanel panel, int tab)
	{
		// Tabs are tapped at their screen position, as a finger would.
		Taps.At(panel.TabButtons[tab].ViewportPosition);
		Engine.Run(2);
	}

	static void Back()
	{
		Taps.At(NNAIGUI.BackBtnPos);
		// 240 frames, 8 s at 30 a second, for the screen to leave and the next scene to load.
		Engine.Run(240);
	}

	// Boots and opens a screen from the level select; the shop's first-visit cut-scene plays to its end.
	static void Open(int scene)
	{
		Application.LoadLevel(0);
		Engine.Run(10);
		// Scene 2 is the loading scene, which then opens the asked one.
		GameManager.instance.Load(2, scene);
		Engine.Run(60);
		// At most 900 frames (30 s); on screens other than the shop, ShopMenu.instance is null and
		// the loop stops at once.
		for (int i = 0; i < 900 && ShopMenu.instance != null && ShopMenu.instance.ShopCutscene != null; i++)
			Engine.Step();
	}

	/// <summary>
	/// Read on each use, so it follows the current shop instance.
	/// </summary>
	static FireworksShopMenu Fireworks { get { return Get<FireworksShopMenu>(ShopMenu.instance, "m_FireworksShop"); } }

	// Job 8: on the first visit the tutorial plays with the back button hidden, then the fireworks shop sells a
	// particle for foxfire and equips it, a tap on an equipped one takes it off; back saves the selection, which a
	// new run of the game loads; the tutorial does not play again.
	[Fact]
	public void FireworksShop_TutorialOnce_BuyAndEquip_BackSavesTheSelection()
	{
		Application.LoadLevel(0);
		Engine.Run(10);
		GameManager.instance.Load(2, 3);
		Engine.Run(60);
		Assert.NotNull(ShopMenu.instance.ShopCutscene);
		Assert.True(Get<GUIButton>(ShopMenu.instance, "m_BackButton").Hidden);
		// The cut-scene counts as viewed as soon as it starts.
		Assert.True(PlayerData.instance.ViewedShopCutscene);
		for (int i = 0; i < 900 && ShopMenu.instance.ShopCutscene != null; i++)
			Engine.Step();
		Assert.Null(ShopMenu.instance.ShopCutscene);
		Assert.False(Get<GUIButton>(ShopMenu.instance, "m_BackButton").Hidden);

		// 500 foxfire; the heart leaves 430, so it costs 70.
		PlayerData.instance.modifyFoxfire(500);
		List<ConsumableShopButton> items = Fireworks.consumableShopButtons;
		Assert.Equal("Heart", items[2].m_ConsumableData.Name);
		Tap(items[2].m_Button);
		Assert.False(Fireworks.BuyBtn.Hidden);
		Tap(Fireworks.BuyBtn);
		Engine.Run(60);
		Assert.True(GameManager.instance.CheckOwned(items[2].m_ConsumableData.UID));
		Assert.Equal(430, PlayerData.instance.Foxfire);
		// Item 0 is equipped on a new save: this tap takes it off, leaving 1 and the bought heart
		// at 2.
		Tap(items[0].m_Button);
		// Ordered because only which indices are selected is checked, not their order.
		Assert.Equal(new[] { 1, 2 }, ShopData.instance.SelectedParticleIndices.OrderBy(i => i));

		Back();
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(ShopMenu)));
		Assert.Equal(new[] { "Particle Textures/particle_star", "Particle Textures/particle_heart" }, GameManager.instance.ActiveParticlePaths);
		// Only errors raised from shop code fail this.
		Assert.DoesNotContain(Engine.Errors, e => e.StackTrace.Contains("Shop"));

		GameReset.NewRun(m_Folder);
		Assert.Equal(new[] { 1, 2 }, ShopData.instance.SelectedParticleIndices.OrderBy(i => i));
		Assert.Equal(430, PlayerData.instance.Foxfire);
		Open(3);
		Assert.Null(ShopMenu.instance.ShopCutscene);
	}

	// An item that the wallet cannot pay shows a grey buy button that does not buy; the shapes tab lists the shapes.
	[Fact]
	public void FireworksShop_TooDearItemIsNotSold_TabsSwitchTheList()
	{
		Open(3);
		// No foxfire is added here, so with 0 in the wallet the heart is beyond it.
		ConsumableShopButton heart = Fireworks.consumableShopButtons[2];
		Tap(heart.m_Button);
		Tap(Fireworks.BuyBtn);
		Engine.Run(60);
		Assert.False(GameManager.instance.CheckOwned(heart.m_ConsumableData.UID));
		Assert.Equal(0, PlayerData.instance.Foxfire);

		TapTab(Fireworks.m_TabbedPanel, 1);
		Assert.Equal(1, Fireworks.CurrentCategory);
		Assert.Equal(ShopData.instance.BurstEffects[0].Name, Fireworks.consumableShopButtons[0].m_ConsumableData.Name);
	}

	// The accessories shop dresses the fox: a tap previews the hat on it, buy pays and wears it, back saves it.
	[Fact]
	public void AccessoriesShop_BuyAHat_TheFoxWearsIt()
	{
		Open(3);
		PlayerData.instance.modifyFoxfire(500);
		// The right arrow from the fireworks reaches the accessories; 90 frames (3 s) for the
		// move.
		Tap(Get<GUIButton>(ShopMenu.instance, "m_RightArrowButton"));
		Engine.Run(90);
		Assert.Equal(ShopMenu.ShopState.ACCESSORIES, ShopMenu.instance.CurrentState);
		AccessoriesShopMenu shop = Get<AccessoriesShopMenu>(ShopMenu.instance, "m_AccessoriesShop");
		// The accessories shop dresses the fox the shop menu holds, so the preview shows on it.
		Assert.Same(ShopMenu.instance.PC, shop.Player);
		ConsumableShopButton hat = shop.consumableShopButtons[1];

		Tap(hat.m_Button);
		Assert.False(shop.BuyBtn.Hidden);
		Tap(shop.BuyBtn);
		Engine.Run(60);
		Assert.True(GameManager.instance.CheckOwned(hat.m_ConsumableData.UID));
		Assert.Equal(500 - hat.m_ConsumableData.Cost, PlayerData.instance.Foxfire);
		Assert.Equal(1, ShopData.instance.SelectedHeadItemIndex);

		Back();
		// Each saved accessory is its asset path, an '@' and more; only the path part is checked.
		Assert.StartsWith(hat.m_ConsumableData.AssetPath + "@", PlayerPrefsX.GetStringArray("LFT_ACTIVE_ACCESSORIES")[0]);
	}

	// A drag on the fox that the device cancels ends as a lifted one does: the fox spins again and the shop goes on.
	[Fact]
	public void AccessoriesShop_CancelledDragOnTheFoxLetsItSpinAgain()
	{
		Open(3);
		Tap(Get<GUIButton>(ShopMenu.instance, "m_RightArrowButton"));
		Engine.Run(90);
		AccessoriesShopMenu shop = Get<AccessoriesShopMenu>(ShopMenu.instance, "m_AccessoriesShop");
		GUIButton fox = Get<GUIButton>(shop, "playerBtnArea");
		Vector2 at = Taps.Pixel(fox.m_TouchBounds.center);
		Input.SetTouches(new Touch(0, at, TouchPhase.Began));
		Engine.Step();
		// A 40-pixel move turns the touch into a drag.
		Input.SetTouches(new Touch(0, at + new Vector2(40f, 0f), TouchPhase.Moved));
		Engine.Run(5);
		// Canceled instead of Ended: the fox must spin again either way.
		Input.SetTouches(new Touch(0, at, TouchPhase.Canceled));
		Engine.Step();
		// No touches at all afterwards, so nothing starts the drag again.
		Input.SetTouches();
		Engine.Run(5);
		Assert.True(Get<bool>(shop, "m_ShouldSpin"));
		Assert.Empty(Engine.Errors);
	}

	// The foxfire shop sells real-money packs: the store lists the four packs with their prices; a tap asks the store,
	// the shop waits, and the store's unpaid answer on a later frame adds no foxfire.
	// The full version (not freemium) has no foxfire shop: the arrows skip it.
	[Fact]
	public void FoxfireShop_PacksAskTheStore_UnpaidAddsNothing()
	{
		Open(3);
		Tap(Get<GUIButton>(ShopMenu.instance, "m_LeftArrowButton"));
		Engine.Run(90);
		Assert.Equal(ShopMenu.ShopState.FOXFIRE, ShopMenu.instance.CurrentState);
		FoxfireShopMenu shop = Get<FoxfireShopMenu>(ShopMenu.instance, "m_FoxfireShop");
		Assert.Equal(FoxfireShopMenu.bundleValues, GameManager.instance.StoreData.Select(d => d.Quantity));
		Assert.All(shop.ffBundleButtons, b => Assert.True(b.IsEnabled));

		RocketFoxDevice.Calls.Clear();
		Taps.On(shop.ffBundleButtons[1]);
		// purchasing is already set during the tap, before any frame runs.
		Assert.True(FoxfireShopMenu.purchasing);
		// The pack's index is the first argument to the device.
		Assert.Contains(RocketFoxDevice.Calls, c => c.methodName == "IAP_RequestProduct" && (int)c.args[0] == 1);
		// The store's unpaid answer comes on a later frame; within 60 the shop has stopped
		// waiting.
		Engine.Run(60);
		Assert.False(FoxfireShopMenu.purchasing);
		Assert.Equal(0, PlayerData.instance.Foxfire);

		// With the foxfire shop skipped, three right taps from it are expected to end on the
		// fireworks.
		RocketFoxDevice.Freemium = false;
		for (int i = 0; i < 3; i++)
		{
			Tap(Get<GUIButton>(ShopMenu.instance, "m_RightArrowButton"));
			Engine.Run(90);
		}
		Assert.Equal(ShopMenu.ShopState.FIREWORKS, ShopMenu.instance.CurrentState);
	}

	// Job 9: an unlocked achievement and a new high score wait on the social screen; share posts through the native
	// layer; the item leaves the list when the native side reports it posted, and stays when it reports a failure.
	[Fact]
	public void Social_ShareAnAchievement_PostedItemLeavesTheList()
	{
		GameManager.instance.Worlds[0].Stages[0].SaveComplete(LiftOff.Defs.StageStatus.BRONZE, 1234);
		// With only this achievement unlocked, the share list holds one item.
		AchievementsManager.instance.TryUnlockAchievement(1f, LiftOff.Achievements.ACID.A002_GoldStandard);
		Open(4);
		FacebookSocialMenu fb = Get<FacebookSocialMenu>(SocialMenu.instance, "m_FacebookShop");
		ConsumableSocialButton item = Assert.Single(fb.consumableAchievementButtons);
		Assert.Equal((int)LiftOff.Achievements.ACID.A002_GoldStandard, item.m_ConsumableData.UID);

		Tap(item.m_Button);
		GUIButton share = Get<GUIButton>(fb, "m_BuyBtn");
		RocketFoxDevice.Calls.Clear();
		Tap(share);
		Assert.Contains(RocketFoxDevice.Calls, c => c.methodName == "JF_DoShowFacebook" && ((string)c.args[0]).Contains("Gold Standard"));
		// The native side answers through SendMessage with the string "true" or "false".
		fb.gameObject.SendMessage("NonStaticFinishPost", "false");
		Engine.Run(2);
		Assert.Single(fb.consumableAchievementButtons);

		RocketFoxDevice.Calls.Clear();
		Tap(share);
		// One post for each tap.
		Assert.Equal(1, RocketFoxDevice.Calls.Count(c => c.methodName == "JF_DoShowFacebook"));
		fb.gameObject.SendMessage("NonStaticFinishPost", "true");
		Engine.Run(2);
		Assert.Empty(fb.consumableAchievementButtons);
		// A posted achievement also leaves the saved list.
		Assert.Empty(PlayerPrefsX.GetIntArray("LFT_FB_ACHIEVEMENTS"));

		TapTab(fb.m_TabbedPanel, 1);
		Assert.Equal(1234, Assert.Single(fb.consumableAchievementButtons).m_ConsumableData.Value);
		Tap(Get<GUIButton>(SocialMenu.instance, "m_RightArrowButton"));
		Engine.Run(90);
		Assert.Equal(SocialMenu.SocialState.TWITTER, SocialMenu.instance.CurrentState);
		Assert.DoesNotContain(Engine.Errors, e => e.StackTrace.Contains("Social"));
	}

	// Job 10: the local results list every achievement, the unlocked ones with their picture and the others locked;
	// the high scores tab lists the stages of the unlocked worlds with their best score, shown on a tap.
	[Fact]
	public void LocalResults_AchievementsAndStageHighScores()
	{
		GameManager.instance.Worlds[0].Stages[1].SaveComplete(LiftOff.Defs.StageStatus.BRONZE, 4321);
		AchievementsManager.instance.TryUnlockAchievement(1f, LiftOff.Achievements.ACID.A002_GoldStandard);
		// initialTab is static, so it is set before each open to start on the achievements.
		LocalSocialDataMenu.initialTab = 0;
		Open(5);
		LocalSocialDataMenu menu = Get<LocalSocialDataMenu>(ResultsMenu.instance, "m_SocialDataMenu");
		// All 24 achievements are listed, unlocked or not.
		Assert.Equal(24, menu.consumableAchievementButtons.Count);
		// Entry 1 uses the unlocked sprites, entry 0 the locked ones.
		Assert.Same(menu.sm_shop, menu.consumableAchievementButtons[1].m_Button.m_LabelSpriteManager);
		Assert.Same(menu.sm_lockedAch, menu.consumableAchievementButtons[0].m_Button.m_LabelSpriteManager);

		TapTab(menu.m_TabbedPanel, 1);
		List<ConsumableSocialButton> scores = menu.consumableAchievementButtons;
		// One row for each non-secret stage of world 1, the only world open on a new save.
		Assert.Equal(GameManager.instance.Worlds[0].Stages.Count(s => !s.Secret), scores.Count);
		Assert.Equal(4321, scores[1].m_ConsumableData.Value);
		Assert.Equal("4321", scores[1].m_Button.CaptionLabel);
		Tap(scores[1].m_Button);
		Assert.Equal("4321", Get<ShadowedTextMesh>(menu, "m_ScoreSTM").Text.Trim());

		Back();
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(ResultsMenu)));
		Assert.DoesNotContain(Engine.Errors, e => e.StackTrace.Contains("Social") || e.StackTrace.Contains("Results"));
	}
}
