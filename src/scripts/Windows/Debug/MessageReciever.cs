/*
 * Receives string messages from the native Android side and turns them into game changes:
 * controller connect and disconnect, focus loss, device pause and resume, low battery and reward
 * grants. Game pauses are deferred: PauseGame only sets m_bNeedsPause, and Update calls
 * CheckShouldPause each frame until the current stage accepts TryPauseGame. PauseMusic and
 * ResumeMusic share the static audioPaused flag, so repeated calls do not pause or resume the
 * sound manager twice. The controls popup is built either at once in ChangeMogaControllerState or
 * later in Update, driven by show_controls_popup and another_popup_showing, and it stays in the
 * static m_ControlsConnectedConfirmation until ControlsPopupDidFinish closes it.
 */
using UnityEngine;

public class MessageReciever : MonoBehaviour
{
	// Key states that the Java side answers (0: no key)
	public enum ButtonState { KEY_DOWN = 1, KEY_HOLD = 2 }
	public enum BackButtonState { BACK_KEY_DOWN = 1 }

	public bool								should_display_popup	= true;
	/// <summary>
	/// Set when the controller connects before the title has loaded; Update opens the popup once
	/// the title is loaded and then clears it.
	/// </summary>
	private bool 							show_controls_popup		= false;
	/// <summary>
	/// Static and null-checked before each creation, so this class builds at most one controls
	/// popup at a time.
	/// </summary>
	public static EnhancedPopup				m_ControlsConnectedConfirmation = null;	// The connect controls moga popup
	
	/// <summary>
	/// Set instead of opening the controls popup while an alert, erase-data or full-version popup
	/// is up; Update opens it once that popup is gone.
	/// </summary>
	public static bool another_popup_showing = false;	// Whether a popup shows up
	public static bool keepScreenOn = false;
	
	#region PROTECTED_INSPECTOR

	/// <summary>
	/// These read the singletons fresh on each access; InCutscene and InLoading return false when
	/// the stage or loading instance is null.
	/// </summary>
	protected static GameStage CGameStage		{ get { return GameManager.instance.current_stage; } }
	protected static bool InCutscene			{ get { return CGameStage != null && CGameStage.InCutscene; } }
	protected static bool InLoading				{ get { return Loading.instance != null && Loading.instance.IsInLoading; } }
	
	#endregion
	
	public static string LoadedLevelID = null;
	
    /// <summary>
    /// Static, so the texture is loaded once across instances; Awake loads it only when the
    /// controller feature is enabled.
    /// </summary>
    static Texture moga_indicator_texture;

    public static bool audioStayPaused = false;

	/// <summary>
	/// Pending pause request; CheckShouldPause retries TryPauseGame every frame until it returns
	/// true.
	/// </summary>
	private bool m_bNeedsPause = false;
	/// <summary>
	/// True between a pauseAllAudio call and its matching resumeAllAudio, so the sound manager gets
	/// one call each way.
	/// </summary>
	public static bool audioPaused = false;

    private void Awake()
    {
		// Keeps the receiver alive across scene loads so it goes on receiving messages.
		DontDestroyOnLoad(this);
		
		
        // retrieve the moga indicator texture from resources folder
		if( GameManager.mogaEnabled && (moga_indicator_texture == null) ) {
			moga_indicator_texture = (Texture)Resources.Load("lo_moga_sprite");
		}
    }

    void OnUpsightFoxFireRewardGiven(string amount)
    {
        int n;

        // TryParse rejects strings such as "10.5" or an empty string, leaving foxfire unchanged;
        // any parsed value, negative included, goes straight to modifyFoxfire.
        bool isNumeric = int.TryParse(amount, out n);
        if (isNumeric)
        {
            Debug.Log("Reward Title Given! " + n);
            PlayerData.instance.modifyFoxfire(n);
        }
        else
        {
            Debug.Log("Reward parse failed");
        }
    }

    void SetFirstLaunch()
    {
        if( PlayerData.instance.FirstLaunch ) {
            PlayerData.instance.FirstLaunch = false;
            PlayerData.instance.Save();
        }
    }

    /// <summary>
    /// Clears the first-launch flag and saves on every pause, so a launch counts as past once the
    /// app goes to the background.
    /// </summary>
    void OnApplicationPause()
    {
        if( PlayerData.instance.FirstLaunch ) {
            PlayerData.instance.FirstLaunch = false;
            PlayerData.instance.Save();
        }
    }

    void OnApplicationQuit()
    {
        if( PlayerData.instance.FirstLaunch ) {
            PlayerData.instance.FirstLaunch = false;
            PlayerData.instance.Save();
        }
    }

    /// <summary>
    /// hasFocus is compared exactly with "true" and "false"; any other string, "True" included,
    /// does nothing. In READY, SECONDCHANCE or COUNTDOWN, time scale is set to 0 or 1; in INGAME a
    /// pause is queued; in any other state only the music pauses or resumes.
    /// </summary>
    void PauseIfInGame( string hasFocus )
    {
		// Unity's implicit bool on the stage is false when it is null or destroyed, so the else
		// branch handles having no stage; there audioStayPaused follows focus together with the
		// music.
		if (CGameStage)
		{
			if (CGameStage.CurrentState == LiftOff.Defs.InGameState.READY || CGameStage.CurrentState == LiftOff.Defs.InGameState.SECONDCHANCE || CGameStage.CurrentState == LiftOff.Defs.InGameState.COUNTDOWN)
			{
				if (hasFocus == "false")
					Time.timeScale = 0;
				else if (hasFocus == "true")
					Time.timeScale = 1;
			}
			else if (CGameStage.CurrentState == LiftOff.Defs.InGameState.INGAME)
			{
				// Regaining focus before CheckShouldPause has succeeded cancels the pending pause.
				if (hasFocus == "false")
					PauseGame();
				else if (hasFocus == "true")
					m_bNeedsPause = false;
			}
			else if (hasFocus == "true")
			{
				ResumeMusic();
			}
			else if (hasFocus == "false")
			{
				PauseMusic();
			}		
		}
		else
		{
			if (hasFocus == "false")
			{
				audioStayPaused = true;
				PauseMusic();
			}
			else if (hasFocus == "true")
			{
				audioStayPaused = false;
				ResumeMusic();
			}
		}
    }

    void OnGUI()
    {
		// GUI.enabled is off only while the indicator is drawn and is turned back on at the end.
		GUI.enabled = false;
		if( GameManager.mogaEnabled && GameManager.mogaConnected && !InLoading && !InCutscene ) {
			
			// The indicator is a square 10% of the shorter screen side, 10% in from the left at
			// the top edge; on 1920x1080 that is 108x108 at x=192, y=0.
			int length = Mathf.Min(Screen.width, Screen.height);
			Rect box = new Rect(Screen.width * .1f, Screen.height * 0f, length * .1f, length * .1f);
			GUI.DrawTexture(box, moga_indicator_texture, ScaleMode.ScaleAndCrop, true, 0);

		}
		GUI.enabled = true;

    }


	/// <summary>
	/// Only the exact strings "true" and "false" change mogaActiveDialog; other strings leave it as
	/// it is.
	/// </summary>
	public void PauseMogaController(string enabled) {
	
		if( enabled == "true" ) {
			
			GameManager.mogaActiveDialog = true;
			
		}
		else if( enabled == "false" ) {
			
			GameManager.mogaActiveDialog = false;
			
		}
		
	}

    /// <summary>
    /// Any state message first tries to pause a running game. With the controller feature enabled,
    /// "true" or "false" in any case switches the control mode, keep-screen-on and the more-games
    /// button, and logs the change of controls as an event.
    /// </summary>
    public void ChangeMogaControllerState( string state )
    {
		Debug.Log("moga controller state recieved: " + state);
		if (GameManager.instance.InGame)
		{
			CGameStage.TryPauseGame();
		}
        if( GameManager.mogaEnabled )
        {
            GameManager.mogaStatusChanged = true;
			// prev_state lets the popup open only on a real change from disconnected to connected,
			// not on a repeated connect message.
			bool prev_state = GameManager.mogaConnected;
            if( state.ToLower() == "true" )
            {
				AndroidNative.KeepScreenOn(true);
				keepScreenOn = true;

				// The more-games button is hidden while connected and shown again on disconnect,
				// but only if it was there originally.
				if( GameManager.HasGetMoreGamesButton_Orig ) {
					
					GameManager.HasGetMoreGamesButton = false;
					
				}
				
				Debug.Log("Moga Connected");
                GameManager.mogaConnected = true;
				OptionSettings.instance.setGameControls(LiftOff.Defs.Controls.CONTROLLER);
				NativeExtern.Flurry_LogEventWithParam("Options - Changed Controls", OptionSettings.instance.GameControls, string.Format("From {0}", OptionSettings.instance.m_ControlString[((int)OptionSettings.instance.PreviousControls)]));
				if (GameManager.instance.is_title_loaded)
				{
					if (prev_state != GameManager.mogaConnected)
					{
						// If one of these popups is on screen, the controls popup is deferred to
						// Update instead of being stacked on top.
						if (LevelSelectMenu.instance && LevelSelectMenu.instance.InAlertPopup
							|| Title3D.instance && (Title3D.instance.inOptionsMenu && OptionsMenu.instance.inEraseDataPopup || Title3D.instance.m_FullVersionConfirmation != null))
						{
							another_popup_showing = true;
						}
						else
						{
							if(m_ControlsConnectedConfirmation == null)
                            {
								m_ControlsConnectedConfirmation = new GameObject("Popup: Controls").AddComponent<EnhancedPopup>();
								m_ControlsConnectedConfirmation.Style = LiftOff.Defs.PopupLayout.CONTROLS;
								m_ControlsConnectedConfirmation.BGSize = new Vector2(450,350);
								m_ControlsConnectedConfirmation.Parent = this;
								m_ControlsConnectedConfirmation.ReturnFunc = "ControlsPopupDidFinish";
								// For non-EFIGS languages the labels are native UI, so they are
								// hidden while the popup is open; the false branch of
								// ControlsPopupDidFinish shows the same groups again (last
								// argument 1 hides, 0 shows).
								if (!StringDB.instance.IsEFIGS())
								{
									NativeExtern.UI_SetLabelHidden(0, 0, 1);
									if (OptionsMenu.instance)
									{
										if (OptionsMenu.instance.inCredits)
										{
											NativeExtern.UI_SetLabelHidden(1, (int)SettingsMenuLabels.CREDITS, 1);
										}
										else
										{
											NativeExtern.UI_SetLabelHidden(0, 0, 1);
											// Label indexes differ when the options menu is opened
											// in game: 2, 3 and 5 instead of 0, 1 and 4.
											NativeExtern.UI_SetLabelHidden(1, OptionsMenu.instance.inGame ? 2 : 0, 1);
											NativeExtern.UI_SetLabelHidden(1, OptionsMenu.instance.inGame ? 3 : 1, 1);
											NativeExtern.UI_SetLabelHidden(1, OptionsMenu.instance.inGame ? 5 : 4, 1);
										}
									}
									else if (ShopMenu.instance)
									{
										for (int i = 0; i < (int)ShopMenuLabels.OVERLAY_TEXT; i++)
										{
											NativeExtern.UI_SetLabelHidden(2, i, 1);
										}

										if (ShopMenu.instance.ShopCutscene)
										{
											NativeExtern.UI_SetLabelHidden(0, (int)TitleLabels.NEW_ASSIGNMENT, 1);
										}
									}
									else if (ResultsMenu.instance)
									{
										NativeExtern.UI_SetLabelHidden(4, (int)ResultsMenuLabels.BONUS_STAR_OVERLAY, 1);
										NativeExtern.UI_SetLabelHidden(4, (int)ResultsMenuLabels.STAR_BONUS_TEXT, 1);
										NativeExtern.UI_SetLabelHidden(4, (int)ResultsMenuLabels.RESULTS_OVERLAY_TEXT, 1);
									}
									else if (SocialMenu.instance)
									{
										// Hides social labels 0 to 7 except the overlay text
										// label.
										for (int i = 0; i < 8; i++)
										{
											if (i == (int)SocialMenuLabels.OVERLAY_TEXT)
												continue;
											NativeExtern.UI_SetLabelHidden(4, i, 1);
										}
									}
								}
							}

                        }
					}
				}
				else
				{
					// Title not loaded yet: the connect is remembered and Update opens the popup
					// after loading, whatever prev_state was.
					show_controls_popup = true;
				}
				
				
            }
            else if( state.ToLower() == "false" )
            {
				keepScreenOn = false;
				// On disconnect the screen stays on while in game and is allowed to sleep
				// otherwise.
				if (GameManager.instance.InGame) {
					AndroidNative.KeepScreenOn(true);
				} else {
					AndroidNative.KeepScreenOn(false);
				}
				if( GameManager.HasGetMoreGamesButton_Orig ) {
					
					GameManager.HasGetMoreGamesButton = true;
					
				}
				
                Debug.Log("Moga Connection Lost");
                GameManager.mogaConnected = false;
				OptionSettings.instance.setGameControls(OptionSettings.instance.PreviousControls);
				// The From value is the controller's name here, since the mode being left is
				// CONTROLLER.
				NativeExtern.Flurry_LogEventWithParam("Options - Changed Controls", OptionSettings.instance.GameControls, string.Format("From {0}", OptionSettings.instance.m_ControlString[(int)LiftOff.Defs.Controls.CONTROLLER]));
				// Closing an open controls popup with false runs the path that shows the native
				// labels again.
				if( m_ControlsConnectedConfirmation )
				{
					ControlsPopupDidFinish(false);
				}
            }
        }
    }
	
	#region POPUP INTERFACE

    /// <summary>
    /// true means the player accepted: the title character is moved off screen, a PLAYER object is
    /// destroyed and the CONTROLS state is loaded from the current state. false shows again the
    /// native labels hidden when the popup opened.
    /// </summary>
    public void ControlsPopupDidFinish(bool result)
    {
		// The ad bar comes back only for non-full versions outside a game, on the title or level
		// select screen.
		if (!PlayerData.instance.FullVersion && !GameManager.instance.InGame)
		{
			if(GameManager.instance.current_game_state == LiftOff.Defs.GameState.TITLE ||
				GameManager.instance.current_game_state == LiftOff.Defs.GameState.LEVEL_SELECT)
			NativeExtern.ResumeAdBar();
		}
        if (m_ControlsConnectedConfirmation)
        {
            m_ControlsConnectedConfirmation.FinishPopup();
            // Cleared so that the next connect can build a new popup.
            m_ControlsConnectedConfirmation = null;
        }
		if (result)
		{
            if (Title3D.instance)
            {
                Title3D.instance.pc.TheTransform.localPosition = Title3D.instance.guyFoxOffScreenPosition;
                Title3D.instance.guiCam.enabled = false;
                Title3D.instance.pc = null;
            }
			if( GameObject.Find("PLAYER"))
				Destroy(GameObject.Find("PLAYER"));
			GameManager.instance.Load((int)GameManager.instance.current_game_state, (int)LiftOff.Defs.GameState.CONTROLS);
		}
        else
        {
			if (!StringDB.instance.IsEFIGS())
			{
				NativeExtern.UI_SetLabelHidden(0, (int)TitleLabels.TITLE_COMPONENT, 0);
				if (OptionsMenu.instance)
				{
					if (OptionsMenu.instance.inCredits)
					{
						NativeExtern.UI_SetLabelHidden(1, (int)SettingsMenuLabels.CREDITS, 0);
					}
					else
					{
						OptionsMenu.instance.RedrawExternalUI();
					}
				}
				else if (ShopMenu.instance)
				{
					ShopMenu.instance.SetOverlayText();

					if (ShopMenu.instance.ShopCutscene)
					{
						NativeExtern.UI_SetLabelHidden(0, (int)TitleLabels.NEW_ASSIGNMENT, 0);
					}
				}
				else if (ResultsMenu.instance)
				{
					NativeExtern.UI_SetLabelHidden(4, (int)ResultsMenuLabels.BONUS_STAR_OVERLAY, 0);
					NativeExtern.UI_SetLabelHidden(4, (int)ResultsMenuLabels.STAR_BONUS_TEXT, 0);
					NativeExtern.UI_SetLabelHidden(4, (int)ResultsMenuLabels.RESULTS_OVERLAY_TEXT, 0);
				}
				else if (SocialMenu.instance)
				{
					SocialMenu.instance.SetOverlayText();
				}
			}
        }
    }
	#endregion

	/// <summary>
	/// Low battery only queues a pause, just as losing focus during play does.
	/// </summary>
	void OnLowBattery()
	{
		PauseGame();
	}
	
    /// <summary>
    /// Unlike PauseGame, this pauses the stage at once and only when the stage reports itself
    /// Pausable.
    /// </summary>
    public void OnDevicePause()
    {
        Debug.LogError("Message reciever - OnPause");
        PauseMusic();
		if (GameManager.instance.current_stage != null && GameManager.instance.current_stage.Pausable) {
			GameManager.instance.current_stage.PauseGame();
		}
    }

    public void OnDeviceResume()
    {
        Debug.LogError("Message reciever - OnResume");
        ResumeMusic();
    }

    public void PauseMusic()
    {
        Debug.LogError("Message reciever - PauseMusic");
        if (SoundManager.instance == null) {
            Debug.LogError("Sound Manager is null");
            return;
        }
        if (audioPaused == false) {
            SoundManager.instance.pauseAllAudio();
            audioPaused = true;
        }
    }

    public void ResumeMusic()
    {
        Debug.LogError("Message reciever - ResumeMusic");
        if (SoundManager.instance == null) {
            Debug.LogError("Sound Manager is null");
            return;
        }
        if (audioPaused == true) {
            SoundManager.instance.resumeAllAudio();
            audioPaused = false;
        }
    }
	
	public void PauseGame()
	{
		if (GameManager.instance.current_stage != null)
			m_bNeedsPause = true;
	}

    private void Update()
    {
		CheckShouldPause();
		
		// Show the controls popup once a blocking popup has closed, or once the title has loaded with the controller connected
		if( another_popup_showing && ( LevelSelectMenu.instance && !LevelSelectMenu.instance.InAlertPopup || (Title3D.instance &&
			( (Title3D.instance.inOptionsMenu && !OptionsMenu.instance.inEraseDataPopup) || (!Title3D.instance.inOptionsMenu && Title3D.instance.m_FullVersionConfirmation == null) ) ) )
			|| (show_controls_popup && GameManager.instance.is_title_loaded && GameManager.mogaConnected))
        {
            // The null check stops a second popup when ChangeMogaControllerState has already
            // opened one.
            if (m_ControlsConnectedConfirmation == null)
            {
                m_ControlsConnectedConfirmation = new GameObject("Popup: Controls").AddComponent<EnhancedPopup>();
                m_ControlsConnectedConfirmation.Style = LiftOff.Defs.PopupLayout.CONTROLS;
                m_ControlsConnectedConfirmation.BGSize = new Vector2(450, 350);
                m_ControlsConnectedConfirmation.Parent = this;
                m_ControlsConnectedConfirmation.ReturnFunc = "ControlsPopupDidFinish";
            }

			// Both flags are cleared once the condition holds, so the popup is not rebuilt each
			// frame.
			if (show_controls_popup)
					show_controls_popup = false;
			if (another_popup_showing)
				another_popup_showing = false;
        }
		
    }
	
	private void CheckShouldPause()
	{
		// The pause stays pending for as many frames as TryPauseGame keeps returning false.
		if (m_bNeedsPause && GameManager.instance.current_stage.TryPauseGame())
			m_bNeedsPause = false;
	}
}

public static class GUIState
{
    public static bool Accessing = false;
}
