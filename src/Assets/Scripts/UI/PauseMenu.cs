/*
 * Builds and runs the in-game pause overlay: a dimming block, two flower panels, four textless
 * buttons, and a 3D player model drawn by its own camera above the GUI camera. Awake chooses the
 * panel size and the button anchors for iPad or other screens, and Start builds the widgets from
 * them. Start reuses a pause GUI camera and player camera found by name, or creates both. Update
 * handles controller connect and disconnect, returns early while the options submenu is open, and
 * otherwise checks for unpause, retry, options and level-select input before polling the
 * controller grid built in MogaInit.
 */
using LiftOff;
using LiftOff.Defs;
using UnityEngine;

public class PauseMenu : MonoBehaviour
{
	/// <summary>
	/// Each draw layer gets its own z depth, 5 units more negative per layer, from the dim block
	/// through panels and buttons to text.
	/// </summary>
	private static float kDepth_BGDim = -150f;
	
	private static float kDepth_Panel = -155f;
	
	private static float kDepth_Button = -160f;
	
	private static float kDepth_Text = -165f;
	
	/// <summary>
	/// Assigned in Awake, so it holds whichever pause menu woke last.
	/// </summary>
	public static PauseMenu instance;
	
	public Camera guiCam;
	
	private Camera playerCamera;
	
	/// <summary>
	/// Static and kept with DontDestroyOnLoad. When Start reuses an existing pause camera it does
	/// not create a new player, so it relies on the value left by an earlier pause menu.
	/// </summary>
	public static PlayerCharacter m_Player;
	
	public Sprite mainPanelSprite;
	
	public Sprite headerPanelSprite;
	
	private GUIButton unpauseButton;
	
	private GUIButton retryButton;
	
	private GUIButton optionsButton;
	
	private GUIButton levelSelectButton;
	
	private GameObject player_model;
	
	public SpriteManager sm_main;
	
	public DimBlock m_DimmedBlock;
	
	private OptionsMenu optionsMenu;
	
	private bool inOptionsMenu;
	
	/// <summary>
	/// Only Update reads this, and only while inOptionsMenu is true. This class only ever clears
	/// it, so it becomes true only through the public doneOptions property.
	/// </summary>
	private bool m_DoneOptions;
	
	private FlowerPanel fPanel;
	
	private FlowerPanel fHeader;
	
	/// <summary>
	/// The button positions are normalized screen fractions. The three buttons share one height and
	/// sit at x = 1/3, 1/2 and 2/3.
	/// </summary>
	private Vector2 m_PanelSize;
	
	private Vector2 m_PanelOffset;
	
	private Vector2 m_RetryButtonPos;
	
	private Vector2 m_OptionsButtonPos;
	
	private Vector2 m_LevelSelectButtonPos;
	
	private ShadowedTextMesh m_PausedHeaderSTM;
	
	private ControllerMenu mogaMenu;

	/// <summary>
	/// Makes the DelayUntilActive coroutine for the unpause button start once, on the first Update.
	/// </summary>
	private bool delayOnce;

	public GameStage CGameStage
	{
		get
		{
			return GameManager.instance.current_stage;
		}
	}
	
	public bool doneOptions
	{
		get
		{
			return m_DoneOptions;
		}
		set
		{
			m_DoneOptions = value;
		}
	}

	private void Awake()
	{
		instance = this;
		// On iPad the body panel is 40 units taller with no offset. Elsewhere it is shifted down
		// 20 and the button row sits at about 0.645 instead of 0.667.
		if (GameManager.instance.iPad)
		{
			m_PanelSize = new Vector2(524f, 468f);
			m_PanelOffset = Vector2.zero;
			m_RetryButtonPos = new Vector2(0.333333f, 0.6671875f);
			m_OptionsButtonPos = new Vector2(0.5f, 0.6671875f);
			m_LevelSelectButtonPos = new Vector2(0.666667f, 0.6671875f);
		}
		else
		{
			m_PanelSize = new Vector2(524f, 428f);
			m_PanelOffset = new Vector2(0f, -20f);
			m_RetryButtonPos = new Vector2(0.333333f, 0.6447611f);
			m_OptionsButtonPos = new Vector2(0.5f, 0.6447611f);
			m_LevelSelectButtonPos = new Vector2(0.666667f, 0.6447611f);
		}
	}

	private void Start()
	{
		// Turns off the HUD's GUI camera while paused. Unpausing turns it back on.
		if (CGameStage != null && CGameStage.Hud.guiCam != null)
		{
			CGameStage.Hud.guiCam.enabled = false;
		}
		bool foundPauseCamera = false;
		// A camera with this name survives from an earlier pause because of DontDestroyOnLoad.
		// Finding it sets foundPauseCamera, which later skips creating the player camera and
		// model.
		if (guiCam == null && GameObject.Find("GUI Camera (Pause Menu)") != null)
		{
			guiCam = GameObject.Find("GUI Camera (Pause Menu)").camera;
			guiCam.enabled = true;
			foundPauseCamera = true;
		}
		if (guiCam == null)
		{
			guiCam = NNAIGUI.CreateGUICamera("Pause Menu");
			// One above the highest existing camera depth, so the pause GUI draws over every other
			// camera.
			guiCam.depth = NNAIGUI.GetMaxCameraDepth() + 1f;
		}
		DontDestroyOnLoad(guiCam);
		NNAIGUI.SetGUICameraPosition(guiCam);
		if (sm_main == null)
		{
			sm_main = NNAIGUI.CreateSpriteManager("SM: Pause SM", "lo_ui_menus_sprite", base.gameObject, "LiftOff/Sprite/VertexColorBlend", 3003);
		}
		m_DimmedBlock = NNAIGUI.CreateDimmedBlock("GUI Dimmed Block", kDepth_BGDim, Layer.Gui, base.transform);
		SetupFlowerPanel();
		Vector2[] pauseUpData = UIData.instance.ShellTexData("pause_up_hud");
		Vector2[] pauseDownData = UIData.instance.ShellTexData("pause_down_hud");
		// Puts the pause button's centre one unit plus half of pauseUpData[1] in from the top-left
		// corner. For example, (64, 64) on a 1024x768 screen gives x = 33/1024 ≈ 0.032 and y = 1 -
		// 33/768 ≈ 0.957.
		Vector2 pos = new Vector2((1f + pauseUpData[1].x / 2f) / GameManager.instance.ScreenSize.x, 1f - (1f + pauseUpData[1].y / 2f) / GameManager.instance.ScreenSize.y);
		unpauseButton = NNAIGUI.AddTextLessButton("Button: Pause", base.gameObject, sm_main, GUIButton.LabelStyle.NONE, GUIButton.PressedStyle.DEFAULT_PRESSED, Vector2.one, pos, kDepth_Button, pauseUpData, pauseDownData, null, null, GUIButtonSoundType.Confirm);
		optionsButton = NNAIGUI.AddTextLessButton("Button: Options", base.gameObject, sm_main, GUIButton.LabelStyle.NONE, GUIButton.PressedStyle.DEFAULT_PRESSED, Vector2.one, m_OptionsButtonPos, kDepth_Button, UIData.instance.ShellTexData("options_paw_up"), UIData.instance.ShellTexData("options_paw_down"), null, null, GUIButtonSoundType.Confirm);
		retryButton = NNAIGUI.AddTextLessButton("Button: Retry", base.gameObject, sm_main, GUIButton.LabelStyle.NONE, GUIButton.PressedStyle.DEFAULT_PRESSED, Vector2.one, m_RetryButtonPos, kDepth_Button, UIData.instance.ShellTexData("retry_paw_up"), UIData.instance.ShellTexData("retry_paw_down"), null, null, GUIButtonSoundType.Confirm);
		levelSelectButton = NNAIGUI.AddTextLessButton("Button: Level Select", base.gameObject, sm_main, GUIButton.LabelStyle.NONE, GUIButton.PressedStyle.DEFAULT_PRESSED, Vector2.one, m_LevelSelectButtonPos, kDepth_Button, UIData.instance.ShellTexData("levelselect_paw_up"), UIData.instance.ShellTexData("levelselect_paw_down"), null, null, GUIButtonSoundType.Confirm);
		if (!foundPauseCamera)
		{
			// The player camera's depth is one above guiCam, so the 3D model renders over the
			// pause panels.
			playerCamera = NNAIGUI.CreatePlayerModelCamera("PAUSE: Player Camera", guiCam.depth + 1f, guiCam.gameObject);
			// player_model is the player camera's GameObject. Update switches it on and off.
			player_model = GameObject.Find("PAUSE: Player Camera");
			playerCamera.transform.position = guiCam.transform.position;
			playerCamera.orthographic = false;
			playerCamera.fov = 60f;
			GameObject playerObj = new GameObject("Player Character");
			m_Player = playerObj.AddComponent<PlayerCharacter>();
			m_Player.RenderSeparate = true;
			m_Player.transform.parent = playerCamera.transform;
			DontDestroyOnLoad(m_Player);
		}
		else
		{
			player_model = GameObject.Find("PAUSE: Player Camera");
			playerCamera = player_model.camera;
		}
		// These positions are local to the player camera. Update sets the same values again after
		// the options submenu closes.
		if (GameManager.instance.iPad)
		{
			m_Player.transform.localPosition = new Vector3(0f, -1.25f, 14f);
		}
		else
		{
			m_Player.transform.localPosition = new Vector3(0f, -2.5f, 15f);
		}
		m_Player.InitialAnimation = 15;
		m_Player.OnPause(false);
		m_Player.rigidbody.isKinematic = true;
		// When IsEFIGS is true the header is a Unity text mesh. Otherwise the text is sent to
		// native label (0, 0), and later native-label calls follow the same split.
		if (StringDB.instance.IsEFIGS())
		{
			m_PausedHeaderSTM = ShadowedTextMesh.Create("Pause Header", GlobalDefines.BIG_BIMBO_MESH, StringDB.instance.GetString("ID_PAUSED"), base.transform, NNAIGUI.HeaderCharacterSize, Color.white, Color.black, TextAnchor.MiddleCenter);
			m_PausedHeaderSTM.Position = new Vector3(NNAIGUI.HeaderTextOffset.x, NNAIGUI.HeaderTextOffset.y, kDepth_Text);
			m_PausedHeaderSTM.RenderQueue = 3004;
		}
		else
		{
			NativeExtern.UI_SetLabelText(0, 0, "ID_PAUSED");
		}
		NativeExtern.StopAdBar(1);
		// Native label (3, 0) has its hidden flag set to 0 here, in the NORMAL or FAILCUTSCENE
		// state only. The unpause path sets it to 1 under the same condition.
		if (CGameStage != null && (CGameStage.CurrentState == InGameState.NORMAL || CGameStage.CurrentState == InGameState.FAILCUTSCENE) && !StringDB.instance.IsEFIGS())
		{
			NativeExtern.UI_SetLabelHidden(3, 0, 0);
		}
		MogaInit();
	}

	private void MogaInit()
	{
		if (GameManager.mogaEnabled)
		{
			// A 2x3 grid. Row 0 holds the unpause button, and one shared filler item fills its
			// other two cells. Row 1 holds retry, options and level select, left to right.
			mogaMenu = new ControllerMenu(2, 3);
			mogaMenu.SetObject(0, 0, unpauseButton);
			GridItem fillerItem = new GridItem(Direction.DOWN, Direction.LEFT, Direction.LEFT, Direction.LEFT);
			mogaMenu.SetObject(0, 1, fillerItem);
			mogaMenu.SetObject(0, 2, fillerItem);
			mogaMenu.SetObject(1, 0, retryButton);
			mogaMenu.SetObject(1, 1, optionsButton);
			mogaMenu.SetObject(1, 2, levelSelectButton);
			ControllerSetInitialSelectedButton();
		}
	}
	
	private void ControllerSetInitialSelectedButton()
	{
		if (GameManager.UseMogaMenus())
		{
			mogaMenu.SetCurrentControllAt(0, 0);
		}
	}
	
	private void OnDestroy()
	{
		if (mogaMenu != null)
		{
			mogaMenu.Release();
		}
	}

	private void SetupFlowerPanel()
	{
		if (fPanel == null)
		{
			fPanel = NNAIGUI.SetupFlowerPanel("Panel: Pause Body", base.gameObject, m_PanelSize, new Vector3(m_PanelOffset.x, m_PanelOffset.y, kDepth_Panel), 3002);
		}
		if (fHeader == null)
		{
			fHeader = NNAIGUI.SetupFlowerPanel("Panel: Header", base.gameObject, NNAIGUI.HeaderPanelSize, new Vector3(NNAIGUI.HeaderPanelOffset.x, NNAIGUI.HeaderPanelOffset.y, kDepth_Panel), 3002);
		}
	}

	private void Update()
	{
		// A one-shot flag that is cleared once it has been handled below.
		if (GameManager.mogaStatusChanged)
		{
			if (GameManager.mogaConnected)
			{
				// When a controller connects while the in-game options menu is open, the controls
				// button and control-scheme text are hidden, and the options grid is released and
				// rebuilt.
				if (optionsMenu && optionsMenu.inGame)
				{
					optionsMenu.controlsButton.SetHidden(true);
					if (optionsMenu.m_ControlSchemeSTM)
					{
						optionsMenu.m_ControlSchemeSTM.Hide();
					}
					if (optionsMenu.mogaMenu != null)
					{
						optionsMenu.mogaMenu.Release();
					}
					optionsMenu.MogaInit();
				}
			}
			else
			{
				// On disconnect this menu's grid is released, and the options menu gets its
				// controls button and scheme text back.
				if (mogaMenu != null)
				{
					mogaMenu.Release();
				}
				if (optionsMenu && optionsMenu.inGame)
				{
					optionsMenu.controlsButton.SetHidden(false);
					if (optionsMenu.m_ControlSchemeSTM)
					{
						optionsMenu.m_ControlSchemeSTM.Show();
					}
				}
			}
			GameManager.mogaStatusChanged = false;
		}
		// The player model stays hidden for as long as a controller-connected confirmation exists.
		if (MessageReciever.m_ControlsConnectedConfirmation)
		{
			player_model.active = false;
		}
		else
		{
			player_model.active = true;
		}
		if (!delayOnce)
		{
			delayOnce = true;
			StartCoroutine(Util.DelayUntilActive(unpauseButton));
		}
		// While the options submenu is open and not yet done, Update returns here. That skips all
		// button checks and controller polling.
		if (inOptionsMenu)
		{
			if (doneOptions)
			{
				// Closing options destroys the submenu, restores the model position and header
				// text, and shows the main buttons, panels and player camera again.
				Object.Destroy(optionsMenu.gameObject);
				optionsMenu = null;
				if (GameManager.instance.iPad)
				{
					m_Player.transform.localPosition = new Vector3(0f, -1.25f, 14f);
				}
				else
				{
					m_Player.transform.localPosition = new Vector3(0f, -2.5f, 15f);
				}
				inOptionsMenu = false;
				doneOptions = false;
				if (m_PausedHeaderSTM != null)
				{
					m_PausedHeaderSTM.Text = StringDB.instance.GetString("ID_PAUSED");
				}
				if (!StringDB.instance.IsEFIGS())
				{
					NativeExtern.UI_SetLabelText(0, 0, "ID_PAUSED");
					NativeExtern.UI_SetLabelHidden(0, 0, 0);
				}
				retryButton.SetHidden(false);
				optionsButton.SetHidden(false);
				levelSelectButton.SetHidden(false);
				unpauseButton.SetHidden(false);
				fPanel.Hidden = false;
				fHeader.Hidden = false;
				playerCamera.enabled = true;
				m_Player.PlayAnimation(PlayerCharacter.Animations.PAUSE);
			}
			else
			{
				return;
			}
		}
		else
		{
			// Outside options, the four buttons and the player camera are re-shown every frame.
			retryButton.SetHidden(false);
			optionsButton.SetHidden(false);
			levelSelectButton.SetHidden(false);
			unpauseButton.SetHidden(false);
			playerCamera.enabled = true;
			// Unpausing requires that no controller confirmation is pending. It then triggers on
			// any of: an unpause-button click, Backspace released, B or Start held for the 0.25
			// timed press while controller menus are in use, or the Android back button.
			if (MessageReciever.m_ControlsConnectedConfirmation == null && ((unpauseButton != null && GUIButton.Clicked(unpauseButton)) || Input.GetKeyUp(KeyCode.Backspace) || (GameManager.UseMogaMenus() && (AndroidNative.IsBButtonTimedPressed(true, 0.25f) || AndroidNative.IsStartButtonTimedPressed(true, 0.25f)) || AndroidNative.IsBackButtonPressed())))
			{
				GameManager.instance.GodMode = false;
				if (CGameStage != null && (CGameStage.CurrentState == InGameState.NORMAL || CGameStage.CurrentState == InGameState.FAILCUTSCENE) && !StringDB.instance.IsEFIGS())
				{
					NativeExtern.UI_SetLabelHidden(3, 0, 1);
				}
				if (m_DimmedBlock != null)
				{
					Object.Destroy(m_DimmedBlock.gameObject);
					m_DimmedBlock= null;
				}
				// DonePause keeps UnpauseGame and the HUD camera switch to a single run. The
				// player model is parked far off-screen at -1000 on each axis.
				if (!CGameStage.Hud.DonePause)
				{
					CGameStage.Hud.DonePause = true;
					CGameStage.Hud.guiCam.enabled = true;
					CGameStage.UnpauseGame(true);
					m_Player.TheTransform.position = new Vector3(-1000f, -1000f, -1000f);
					if (!StringDB.instance.IsEFIGS())
					{
						NativeExtern.UI_SetLabelText(0, 0, string.Empty);
					}
				}
				// Both cameras are switched off even when DonePause was already set.
				playerCamera.enabled = false;
				guiCam.enabled = false;							
			}
		}
		if (!StringDB.instance.IsEFIGS())
		{
			NNAIGUI.DrawStringWithShadow(0, "Paused", new Vector3(NNAIGUI.HeaderTextOffset.x, NNAIGUI.HeaderTextOffset.y, kDepth_Text), 0.25f, BitmapFontHorizontalAlignment.Center, BitmapFontVerticalAlignment.Middle, Color.white);
		}
		// Retry sets GodMode, unpauses, stops all audio and reloads the recent level, then resets
		// guiCam's local transform before disabling it.
		if (retryButton != null && GUIButton.Clicked(retryButton))
		{
			if (!StringDB.instance.IsEFIGS())
			{
				NativeExtern.UI_FlushView(3);
			}
			GameManager.instance.GodMode = true;
			CGameStage.UnpauseGame(true);
			SoundManager.instance.stopAllAudio(true);
			GameManager.instance.ReloadRecent();
			playerCamera.enabled = false;
			guiCam.transform.localRotation = Quaternion.identity;
			guiCam.transform.localPosition = Vector3.zero;
			guiCam.enabled = false;
		}
		// Opens options only if none is open. The submenu shares guiCam and, when one exists, the
		// pause header text mesh, while this menu's buttons and panels are hidden.
		if (optionsButton != null && GUIButton.Clicked(optionsButton) && !inOptionsMenu && optionsMenu == null)
		{
			optionsMenu = new GameObject("Options Menu").AddComponent<OptionsMenu>();
			optionsMenu.transform.parent = base.transform;
			optionsMenu.guiCam = guiCam;
			optionsMenu.inGame = true;
			if (m_PausedHeaderSTM != null)
			{
				optionsMenu.HeaderSTM = m_PausedHeaderSTM;
			}
			inOptionsMenu = true;
			retryButton.SetHidden(true);
			optionsButton.SetHidden(true);
			levelSelectButton.SetHidden(true);
			unpauseButton.SetHidden(true);
			fPanel.Hidden = true;
			fHeader.Hidden = true;
		}
		
		// Level select unpauses with false, detaches native view 3, disables the scene's main
		// camera, destroys the LandSky clone, and loads with arguments -1 and 2.
		if (levelSelectButton != null && GUIButton.Clicked(levelSelectButton))
		{
			SoundManager.instance.stopAllAudio(true);
			CGameStage.UnpauseGame(false);
			m_Player.TheTransform.position = new Vector3(-1000f, -1000f, -1000f);
			if (!StringDB.instance.IsEFIGS())
			{
				NativeExtern.UI_DetachView(3);
			}
			GameObject mainCameraObj = GameObject.Find("Main Camera");
			if (mainCameraObj != null)
			{
				mainCameraObj.camera.enabled = false;
			}
			GameObject landSkyObj = GameObject.Find("LandSky(Clone)");
			if (landSkyObj != null)
			{
				Object.Destroy(landSkyObj);
			}
			playerCamera.enabled = false;
			guiCam.enabled = false;
			GameManager.instance.Load(-1, 2);
		}
		CheckMogaControllerInput();
	}
	
	/// <summary>
	/// Runs at the end of Update, only when controller menus are in use and no confirmation is
	/// pending. A or Select held for the 0.25 timed press clicks the grid's current cell.
	/// </summary>
	private void CheckMogaControllerInput()
	{
		if (GameManager.UseMogaMenus() && MessageReciever.m_ControlsConnectedConfirmation == null)
		{											
			mogaMenu.CheckNavigation();
			if (AndroidNative.IsAButtonTimedPressed(true, 0.25f) || AndroidNative.IsSelectButtonTimedPressed(true, 0.25f))
			{
				mogaMenu.Click();
			}
		}
	}
}
