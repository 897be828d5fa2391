using System;
using System.Linq;
using System.Reflection;
using LiftOff.Defs;
using UnityEngine;
using Xunit;

// The title screen and the menus it opens (options, credits, controller callouts, debug menu) and the game's popup,
// run as the host runs them: scene 0 loads the title, a tap at a button's place on the screen presses it.
[Collection("Engine")]
public class MenusTests
{
	public MenusTests()
	{
		GameReset.NewSave();
	}

	// Boots as the host does, until the title's buttons have come in.
	static Title3D Boot(Action beforeTitle = null)
	{
		Scenes.Install();
		GameManager gm = GameManager.instance;
		// The hook runs before scene 0 loads. Flags it sets are in place when the title builds its
		// buttons.
		if (beforeTitle != null) beforeTitle();
		Application.LoadLevel(0);
		Engine.Run(150);
		Assert.True(Title3D.instance);
		return Title3D.instance;
	}

	static T Child<T>(Component owner, string name) where T : Component
	{
		// Inactive children are searched too, so buttons that are not showing can still be found.
		return owner.GetComponentsInChildren<T>(true).First(c => c.name == name);
	}

	static void Tap(Component owner, string button)
	{
		Taps.On(Child<GUIButton>(owner, button));
	}

	static void TapTouch(GUITouchButton b)
	{
		Taps.At(b.ViewportPosition);
	}

	static T Field<T>(object o, string name)
	{
		// Reads a field by name, private or public. A name the type does not have makes GetField
		// return null and the read throw.
		return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
	}

	static bool Called(string method)
	{
		return RocketFoxDevice.Calls.Any(c => c.methodName == method);
	}

	static void Back()
	{
		// The key is held for one frame and let go on the next, so code waiting for it to go down
		// sees exactly one press.
		Input.SetKey(KeyCode.Escape, true);
		Engine.Step();
		Input.SetKey(KeyCode.Escape, false);
		Engine.Step();
	}

	static string Texts(Component owner)
	{
		// The "|" keeps one mesh's text from running into the next, so Contains cannot match
		// across two meshes.
		return string.Join("|", owner.GetComponentsInChildren<TextMesh>().Select(t => t.text));
	}

	// Job 3: the title's buttons. Options opens and closes the options menu; the full version popup asks the store,
	// which answers unpaid on the next frame (the title goes on, still not paid); restore, more games and comics go to the
	// device; the back key quits.
	[Fact]
	public void Title_OptionsUpgradeRestoreMoreGamesComicsAndBack()
	{
		// The more games button only exists if this flag is set before the title is built.
		Title3D title = Boot(() => GameManager.HasGetMoreGamesButton = true);
		Tap(title, "Button: Options");
		Engine.Run(5);
		Assert.True(OptionsMenu.instance);
		Assert.True(title.inOptionsMenu);
		Tap(OptionsMenu.instance, "Button: Back");
		Engine.Step();
		Assert.False(OptionsMenu.instance);
		Assert.False(title.inOptionsMenu);

		Tap(title, "Button: Localized Full Version");
		EnhancedPopup upgrade = title.m_FullVersionConfirmation;
		Assert.Contains("Full version", Texts(upgrade));
		Tap(upgrade, "Button: Yes");
		// A destroyed Unity object compares false, so this shows the popup closed on the tap
		// itself.
		Assert.False(upgrade);
		Assert.True(Called("IAP_RequestProduct"));
		Assert.True(GameManager.Purchasing);
		// The store answers on the next frame, which ends the purchase without the full version.
		Engine.Step();
		Assert.False(GameManager.Purchasing);
		Assert.False(PlayerData.instance.FullVersion);

		Tap(title, "Button: Localized Restore");
		Tap(title, "Button: Localized Get More Games");
		Tap(title, "Button: Localized Comics");
		Assert.True(Called("IAP_RestoreData") && Called("JF_AdManager_LaunchMoreGames") && Called("RF_Comics_DoShow"));
		Assert.False(Engine.QuitRequested);
		Back();
		Assert.True(Engine.QuitRequested);
		Assert.Empty(Engine.Errors);
	}

	// The popup holds the title (its background stops scrolling) until it is answered; no closes it unpaid.
	// The water plane's scroller stops and goes on the same way.
	[Fact]
	public void Title_PopupPausesTheScrollingBackground()
	{
		Title3D title = Boot();
		Material bg = Field<TitleBG>(title, "m_TitleBGScroll").renderer.material;
		Vector2 before = bg.mainTextureOffset;
		Engine.Run(5);
		Assert.NotEqual(before, bg.mainTextureOffset);
		Tap(title, "Button: Localized Full Version");
		before = bg.mainTextureOffset;
		Engine.Run(5);
		Assert.Equal(before, bg.mainTextureOffset);
		Tap(title.m_FullVersionConfirmation, "Button: No");
		Assert.Null(title.m_FullVersionConfirmation);
		Assert.False(GameManager.Purchasing || PlayerData.instance.FullVersion);
		Engine.Run(5);
		Assert.NotEqual(before, bg.mainTextureOffset);

		GameObject water = new GameObject("Water", typeof(MeshRenderer));
		water.AddComponent<TitleWaterPlaneScroller>().uvAnimationRate = new Vector2(0.5f, 0f);
		Engine.Run(30);
		Assert.Equal(0.5f, water.renderer.material.mainTextureOffset.x, 2);
		water.SendMessage("OnPause", true);
		Engine.Run(30);
		Assert.Equal(0.5f, water.renderer.material.mainTextureOffset.x, 2);
		Assert.Empty(Engine.Errors);
	}

	// A finger lifted off a button while it is hidden lets the buttons go: once the comics button shows again, Play works.
	[Fact]
	public void Title_FingerLiftedOffAHiddenButtonLeavesTheOthersWorking()
	{
		Title3D title = Boot();
		GUIButton comics = Child<GUIButton>(title, "Button: Localized Comics");
		// The touch starts while the button shows and ends while it is hidden. An empty touch list
		// then clears the finger for the next frame.
		Vector2 at = Taps.Pixel(comics.m_TouchBounds.center);
		Input.SetTouches(new Touch(0, at, TouchPhase.Began));
		Engine.Step();
		comics.SetHidden(true);
		Input.SetTouches(new Touch(0, at, TouchPhase.Ended));
		Engine.Step();
		Input.SetTouches();
		comics.SetHidden(false);
		Engine.Step();
		Tap(title, "Button: Localized Play");
		Engine.Run(200);
		Assert.True(LevelSelectMenu.instance);
	}

	// Job 4: the options menu. The sound slider sets the effects volume, the controls button steps the scheme on,
	// and back keeps both for the next run of the game.
	[Fact]
	public void Options_VolumeAndControlsAreKept()
	{
		// The save folder is kept so NewRun can start the game again on the same saved settings.
		string save = PlayerPrefs.Folder;
		Title3D title = Boot();
		Tap(title, "Button: Options");
		OptionsMenu options = OptionsMenu.instance;
		GUISlider sfx = Child<GUISlider>(options, "Slider: SFX");
		// Taps a quarter of the slider's touch width left of its position. The volume must come
		// out low (0.1 to 0.4) with music left at 1.
		Program.Tap((sfx.viewportPosition.x - sfx.touchSize.x * 0.25f) * Screen.width, sfx.viewportPosition.y * Screen.height);
		Engine.Run(10);
		Assert.InRange(OptionSettings.instance.SFXVolume, 0.1f, 0.4f);
		Assert.Equal(1f, OptionSettings.instance.MusicVolume);
		Tap(options, "Button: Controls");
		Assert.Equal("ID_OPT_CTRL2", OptionSettings.instance.GameControls);
		Assert.Contains("Flip X", Texts(options));
		Tap(options, "Button: Back");
		Assert.Empty(Engine.Errors);

		GameReset.NewRun(save);
		Assert.InRange(OptionSettings.instance.SFXVolume, 0.1f, 0.4f);
		Assert.Equal("ID_OPT_CTRL2", OptionSettings.instance.GameControls);
	}

	// Erase data asks first: no keeps everything; yes wipes the stages' progress and the settings and goes back
	// to the title.
	[Fact]
	public void Options_EraseDataOnlyOnYes()
	{
		Title3D title = Boot();
		// Raises the locked stages to unlocked, so the erase below has progress to wipe.
		GameManager.instance.GlobalGameData.CheatUnlock(StageStatus.LOCKED);
		OptionSettings.instance.SFXVolume = 0.3f;
		// Saved, so the erase must also reset stored settings to their default.
		OptionSettings.instance.Save();
		Tap(title, "Button: Options");
		OptionsMenu options = OptionsMenu.instance;
		Tap(options, "Button: Erase Data");
		EnhancedPopup confirm = Field<EnhancedPopup>(options, "eraseDataPopup");
		Assert.Contains("Are you sure?", Texts(confirm));
		Tap(confirm, "Button: No");
		Assert.True(options);
		Assert.False(options.inEraseDataPopup);
		Assert.Equal(StageStatus.UNLOCKED, GameManager.instance.Worlds[0].Stages[3].Status);

		Tap(options, "Button: Erase Data");
		Tap(Field<EnhancedPopup>(options, "eraseDataPopup"), "Button: Yes");
		// The options menu closes on the frame after yes.
		Engine.Step();
		Assert.False(options);
		Assert.False(title.inOptionsMenu);
		Assert.Equal(StageStatus.LOCKED, GameManager.instance.Worlds[0].Stages[3].Status);
		Assert.Equal(OptionSettings.DEFAULT_SFX_VOLUME, OptionSettings.instance.SFXVolume);
		Assert.Empty(Engine.Errors);
	}

	// Job 5: credits from the options. The arrows turn the pages (round from the first to the last), the privacy
	// button opens the device's privacy page, back returns to the options.
	[Fact]
	public void Credits_PagesPrivacyAndBack()
	{
		Title3D title = Boot();
		Tap(title, "Button: Options");
		Tap(OptionsMenu.instance, "Button: Credits");
		CreditsMenu credits = Field<CreditsMenu>(OptionsMenu.instance, "creditsMenu");
		Assert.Contains("Credits", Texts(OptionsMenu.instance));
		Tap(credits, "Button: Next Page");
		Engine.Run(30);
		Assert.Equal(1, Field<int>(credits, "m_CurrentPage"));
		Assert.Contains("Game design", Texts(credits));
		Tap(credits, "Button: Prev Page");
		Engine.Run(30);
		// Prev from page 1 goes to 0, then prev from 0 wraps to the last page, MAX_CREDITS_PAGES.
		Tap(credits, "Button: Prev Page");
		Engine.Run(30);
		Assert.Equal(credits.MAX_CREDITS_PAGES, Field<int>(credits, "m_CurrentPage"));
		Tap(credits, "Button: TRUSTe Privacy");
		Assert.True(Called("RF_Truste_DoShow"));
		Tap(credits, "Button: Back");
		Engine.Run(3);
		Assert.False(credits);
		Assert.True(OptionsMenu.instance);
		Assert.False(OptionsMenu.instance.inCredits);
		Assert.Contains("Options", Texts(OptionsMenu.instance));
		Assert.Empty(Engine.Errors);
	}

	// Job 6: with a controller connected, the options' controls button opens the callouts (scene 7); the arrows
	// switch between the menu and the game layouts; back returns to the title. Without one, scene 7 leaves at once.
	[Fact]
	public void ControllerCallouts_PagesAndBack()
	{
		Title3D title = Boot();
		// Set after boot but before the tap. The controls button checks it when pressed.
		GameManager.mogaConnected = true;
		Tap(title, "Button: Options");
		Tap(OptionsMenu.instance, "Button: Controls");
		Engine.Run(100);
		ControllerCalloutsMenu callouts = ControllerCalloutsMenu.instance;
		Assert.Contains(7, Engine.LoadedLevels);
		Assert.True(callouts.MOGA_Pocket_Menu.enabled && !callouts.MOGA_Pocket_Game.enabled);
		Tap(callouts, "Button: Next Page");
		Assert.True(!callouts.MOGA_Pocket_Menu.enabled && callouts.MOGA_Pocket_Game.enabled);
		Tap(callouts, "Button: Prev Page");
		Assert.True(callouts.MOGA_Pocket_Menu.enabled);
		Tap(callouts, "Button: Back button");
		Engine.Run(100);
		Assert.Contains(1, Engine.LoadedLevels);
		Assert.True(Title3D.instance);

		GameManager.mogaConnected = false;
		// Scene 7 opened directly with no controller leaves for the title at once.
		GameManager.instance.Load(1, 7);
		Engine.Run(100);
		Assert.Contains(1, Engine.LoadedLevels);
		Assert.DoesNotContain(7, Engine.LoadedLevels);
		Assert.Empty(Engine.Errors);
	}

	// On a device with the MOGA service a pad that connects (the Java side's ChangeMogaControllerState to the Message
	// Reciever) brings up "Controller connected" on the title; yes opens the controller callouts (scene 7).
	[Fact]
	public void ControllerConnected_YesOpensTheCallouts()
	{
		// The MOGA service must be there before boot, so the title's receiver answers the device's
		// message.
		RocketFoxDevice.Moga = true;
		Boot();
		// The device sends its state as the string "true".
		GameObject.Find("Message Reciever").SendMessage("ChangeMogaControllerState", "true");
		Engine.Run(2);
		EnhancedPopup popup = MessageReciever.m_ControlsConnectedConfirmation;
		Assert.Contains("Controller connected", Texts(popup));
		Tap(popup, "Button: Yes");
		Engine.Run(100);
		Assert.Contains(7, Engine.LoadedLevels);
		Assert.True(ControllerCalloutsMenu.instance);
		Assert.Empty(Engine.Errors);
	}

	// Job 11: on a debugging device the title has a debug button; its menu gives foxfire, unlocks stages,
	// switches pages, and the language picked is put in force when it closes.
	[Fact]
	public void DebugMenu_FoxfireUnlocksLanguage()
	{
		Title3D title = Boot(() => GameManager.hasDebugMenu = true);
		TapTouch(Field<GUITouchButton>(title, "m_DebugBtn"));
		DebugMenu debug = Field<DebugMenu>(title, "m_DebugMenu");
		Assert.True(debug);
		TapTouch(Field<GUITouchButton>(debug, "m_GiveFoxfireBtn"));
		Assert.Equal(100, PlayerData.instance.Foxfire);
		TapTouch(Field<GUITouchButton>(debug, "m_UnlocksPageButton"));
		// Turning to the unlocks page hides the buttons of the page before it.
		Assert.True(Field<GUITouchButton>(debug, "m_GiveFoxfireBtn").Hidden);
		Assert.Equal(StageStatus.LOCKED, GameManager.instance.Worlds[0].Stages[3].Status);
		TapTouch(Field<GUITouchButton>(debug, "m_UnlockAllLockedStagesBtn"));
		Assert.Equal(StageStatus.UNLOCKED, GameManager.instance.Worlds[0].Stages[3].Status);
		TapTouch(Field<GUITouchButton>(debug, "m_MiscPageButton"));
		TapTouch(Field<GUITouchButton>(debug, "m_LangIndexBtn"));
		// Picking a language does not change it yet; it changes when the menu closes.
		Assert.Equal((int)LANG.EN, StringDB.instance.LangIndex);
		TapTouch(Field<GUITouchButton>(debug, "m_ExitBtn"));
		Assert.False(debug);
		Assert.Equal((int)LANG.FR, StringDB.instance.LangIndex);
		Assert.Empty(Engine.Errors);
	}

	/// <summary>
	/// Collects the popups' answers in order, by the method names put in ReturnFunc, so each answer
	/// is checked after the ones before.
	/// </summary>
	class Caller : MonoBehaviour
	{
		public string answers = "";
		void Finished(bool yes) { answers += yes ? "yes " : "no "; }
		void Dismissed() { answers += "dismissed "; }
	}

	// Job 13: the popup as its callers make it: buying a boost answers yes to its caller; the back key answers no;
	// the rewards popup can only be dismissed once its rewards have come in.
	[Fact]
	public void Popup_ConsumableYes_BackNo_RewardsDismissedAfterFade()
	{
		GameManager gm = GameManager.instance;
		Caller caller = new GameObject("Caller").AddComponent<Caller>();
		EnhancedPopup buy = new GameObject("Consumable Popup").AddComponent<EnhancedPopup>();
		buy.Style = PopupLayout.CONSUMABLE;
		buy.Consumable = ConsumableRetry.DefaultConsumableList()[1];
		buy.Parent = caller;
		buy.ReturnFunc = "Finished";
		Engine.Run(3);
		Assert.Contains("Lighter Fox", Texts(buy));
		Assert.Contains("50", Texts(buy));
		Tap(buy, "Button: Yes");
		Assert.False(buy);
		Assert.Equal("yes ", caller.answers);

		EnhancedPopup wipe = new GameObject("Wipe Data Popup").AddComponent<EnhancedPopup>();
		wipe.Style = PopupLayout.DATA_WIPE;
		wipe.Parent = caller;
		wipe.ReturnFunc = "Finished";
		Engine.Run(3);
		Back();
		Assert.False(wipe);
		Assert.Equal("yes no ", caller.answers);

		EnhancedPopup rewards = new GameObject("Unlocks Popup").AddComponent<EnhancedPopup>();
		rewards.Style = PopupLayout.ITEM_UNLOCK;
		rewards.RewardSpriteData = new[] { "foxfire_lock" };
		rewards.Parent = caller;
		rewards.ReturnFunc = "Dismissed";
		Engine.Run(3);
		// A tap before the rewards have come in leaves the popup up. After 100 frames the same tap
		// dismisses it.
		Program.Tap(640f, 360f);
		Assert.True(rewards);
		Engine.Run(100);
		Assert.Contains("Find it in the shop.", Texts(rewards));
		Program.Tap(640f, 360f);
		Assert.False(rewards);
		Assert.Equal("yes no dismissed ", caller.answers);
		Assert.Empty(Engine.Errors);
	}
}
