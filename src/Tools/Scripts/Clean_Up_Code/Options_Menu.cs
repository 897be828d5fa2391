/*
 * Runs the options screen, both on the title screen and in the in-game pause flow. Start picks
 * pixel and screen-fraction layouts for one of three cases (iPad, non-iPad in-game, non-iPad
 * title), then builds the header and control-scheme text, two flower panels, the SFX and music
 * sliders with their volume icons, and the buttons. It then parents or borrows the fox model under
 * the GUI camera and finally builds the controller navigation grid. Update either handles only the
 * Start button while the credits menu or the erase popup exists, or restores the normal view,
 * polls controller and touch input, and copies slider values into OptionSettings every 0.2
 * seconds. The inGame flag must be set before Start runs, because nearly every layout and button
 * choice reads it.
 */
using LiftOff.Defs;
using UnityEngine;

#pragma warning disable 169

/// <summary>
/// Most exits are signalled rather than performed: the back path only sets
/// Title3D.instance.FinishedOptions or the HUD pause menu's doneOptions for the owner to act on.
/// Only the confirmed erase path destroys this game object itself.
/// </summary>
public class OptionsMenu : MonoBehaviour
{
    public LiftOff.Defs.LANG SYSTEM_LANG = LiftOff.Defs.LANG.ENGLISH;
    public bool DBG_OVERRIDE_LANG = false;

    /***********************
     * Singleton Instances *
     ***********************/
    public static OptionsMenu instance = null;

    /*******************
     * General Fields  *
     *******************/
    public Camera guiCam;

    // List for storing GUI elements.
    private System.Collections.Generic.List<GUIButton> allButtons = new System
        .Collections.Generic.List<GUIButton>();
    private System.Collections.Generic.List<GUISlider> allSliders = new System
        .Collections.Generic.List<GUISlider>();

    // Delay before updating Options.
    private readonly float delayBeforeUpdateOptions = 0.2f;

    // Store UIs.
    private System.Collections.Generic.List<Sprite> uiSprites = new System
        .Collections.Generic.List<Sprite>(4);

    // Render depths for everything.
    public static float kDepth_Text = -90;
    /// <summary>
    /// Start passes these values as the z of every element it places, and EraseDataDialogDidFinish
    /// and Update rely on the same layering. Render queues form a second ordering: the dim block
    /// uses 3001, the panels 3003, the sprites and text 3004 and the erase popup 3006.
    /// </summary>
    public static float kDepth_GUI = -80;
    public static float kDepth_Panel = -70;
    public static float kDepth_BGDim = -50;

    /**************************
     * Player Model Material  *
     **************************/
    // Model and camera offsets.
    private Vector3 m_PcModelOffset = Vector3.zero;
    /// <summary>
    /// m_PcModelOffset above is the fox's local position under the camera, and Update reapplies it
    /// every normal frame. m_PcCameraOffset is applied only in the in-game branch, and only when
    /// IsCRFB is false.
    /// </summary>
    private Vector3 m_PcCameraOffset = Vector3.zero;

    /*****************************
     * Volume/Control Positions  *
     *****************************/
    // Positions for the buttons.
    private Vector2 m_ControlsButtonPos;
    /// <summary>
    /// These button and slider positions are fractions of the screen, not pixels:
    /// SetupVolumeSprites multiplies a slider position by ScreenSize. Start fills them with one of
    /// three layouts.
    /// </summary>
    private Vector2 m_CreditsButtonPos;
    private Vector2 m_EraseDataButtonPos;
    /// <summary>
    /// Used instead of m_ControlsButtonPos when inGame. In that case the controls button is the
    /// only button besides Back.
    /// </summary>
    private Vector2 m_ControlsButtonInGamePos;

    // Text offsets.
    private Vector3 m_ControlsTextOffset;
    /// <summary>
    /// Only x and y of these offsets are read. Start rebuilds the z from kDepth_Text when it places
    /// the control-scheme text.
    /// </summary>
    private Vector3 m_ControlsTextInGameOffset;

    /// <summary>
    /// The y values differ per layout (iPad, in-game, title), while x stays 0.6542969 in all three.
    /// </summary>
    private Vector2 m_SFXSliderPos;
    private Vector2 m_MusicSliderPos;

    /**********************
     *     Panel Sizing   *
     **********************/
    private Vector2 m_PanelSize;
    /// <summary>
    /// The panel centre offset is zero except in the non-iPad in-game layout, where the body panel
    /// moves down by 50.
    /// </summary>
    private Vector2 m_PanelOffset;

    /***************************
     *         Sprites         *
     ***************************/
    public Sprite headerPanelSprite;
    public Sprite mainPanelSprite;
    /// <summary>
    /// If the inspector leaves this unassigned, Start creates it. The panels, sliders, buttons,
    /// volume sprites and the credits menu all share this one sprite manager.
    /// </summary>
    public SpriteManager sm_main;

    /**********************
     *     Shell Data     *
     **********************/
    private float sliderEndPadding;
    /// <summary>
    /// Filled in Start from ShellTexData. Element [0] is passed first and element [1] second to
    /// NNAIGUI.AddSprite, and the layout math in SetupVolumeSprites halves [1].x as a width.
    /// sliderEndPadding above is 37% of the up pip's width truncated to an int; a 40-wide pip gives
    /// 14.8, which becomes 14.
    /// </summary>
    private Vector2[] barSliderData;
    private Vector2[] fillSliderData;
    private Vector2[][] pipData;
    private Vector2[] sliderBgData;

    /**********************
     *        Colors      *
     **********************/
    private Color m_UIColor = Color.white;

    /*****************************
     *        Properties         *
     *****************************/
    public ShadowedTextMesh HeaderSTM
    {
        // Lets a caller supply the header text before Start. Start then reuses it and only resets
        // its text, position and render queue.
        get
        {
            return m_HeaderSTM;
        }
        set
        {
            m_HeaderSTM = value;
        }
    }
    /// <summary>
    /// The setter only records the value. The erase popup sets it to NNAIGUI.FadedColor when it
    /// opens, and dismissing the popup sets it back to white.
    /// </summary>
    public Color UIColor
    {
        get
        {
            return m_UIColor;
        }
        set
        {
            if (m_UIColor != value)
            {
                m_UIColor = value;
            }
        }
    }

    /// <summary>
    /// Each Awake overwrites the static field, so only the most recently awakened menu is reachable
    /// through instance.
    /// </summary>
    private void Awake()
    {
        instance = this;
    }
    /// <summary>
    /// True when the current stage has a HUD with a GUI camera. That camera is then borrowed unless
    /// the inspector already assigned guiCam.
    /// </summary>
    bool useGameGUICam = false;
    // Use this for initialization
    void Start()
    {
        // Checks each link of the chain in turn, so a missing stage, HUD or camera falls back to
        // creating a dedicated camera.
        if (GameManager.instance.current_stage != null && GameManager.instance.current_stage.Hud != null && GameManager.instance.current_stage.Hud.guiCam != null)
            useGameGUICam = true;
        else useGameGUICam = false;
        // iPad gets its own layout for both contexts; the in-game and title variants differ only
        // in panel height and fox placement.
        if ( GameManager.instance.iPad )
        {
            m_PanelOffset = Vector2.zero;
            if ( inGame )
            {
                // Panel height is 440 in game and 468 on the title screen. The width stays 768.
                m_PanelSize = new Vector2( 768, 440 );
            }
            else
            {
                m_PanelSize = new Vector2( 768, 468 );
            }
            m_PcCameraOffset = new Vector3( 5, -0.5f, -1000 );

            if ( inGame )
            {
                // FullVersion only changes the fox's y offset, -1 against -0.75. The depth and x
                // are the same in both cases.
                if ( PlayerData.instance.FullVersion )
                {
                    m_PcModelOffset = new Vector3( -3.75f, -1f, 12.0f );
                }
                else
                {
                    m_PcModelOffset = new Vector3( -3.75f, -0.75f, 12.0f );
                }
            }
            else
            {
                if ( PlayerData.instance.FullVersion )
                {
                    m_PcModelOffset = new Vector3( -253.75f, -1f, 40.0f );
                }
                else
                {
                    m_PcModelOffset = new Vector3( -253.75f, -0.75f, 40.0f );
                }
            }

            m_ControlsButtonPos = new Vector2( 0.220000f, 0.3098958f );
            m_ControlsButtonInGamePos = new Vector2( 0.425000f, 0.3398958f );
            m_CreditsButtonPos = new Vector2( 0.660000f, 0.3098958f );
            m_EraseDataButtonPos = new Vector2( 0.8f, 0.3098958f );

            m_SFXSliderPos = new Vector2( 0.6542969f, 0.6653646f );
            m_MusicSliderPos = new Vector2( 0.6542969f, 0.5329688f );

            m_ControlsTextInGameOffset = new Vector3( 75.0f, -115.0f, kDepth_Text );
            m_ControlsTextOffset = new Vector3( -75.0f, -145.0f, kDepth_Text );
        }
        else if ( inGame )
        {
            // In the non-iPad in-game layout the panel moves down 50. The buttons and sliders sit
            // lower than in the title layout to match.
            m_PanelOffset = new Vector2( 0, -50 );
            m_PanelSize = new Vector2( 768, 438 );
            m_ControlsButtonPos = new Vector2( 0.220000f, 0.2198958f );
            m_ControlsButtonInGamePos = new Vector2( 0.4f, 0.2198958f );
            m_CreditsButtonPos = new Vector2( 0.66f, 0.2198958f );
            m_EraseDataButtonPos = new Vector2( 0.8f, 0.2198958f );

            m_SFXSliderPos = new Vector2( 0.6542969f, 0.6029688f );
            m_MusicSliderPos = new Vector2( 0.6542969f, 0.4529688f );

            m_PcCameraOffset = new Vector3( 5, -0.5f, -997.0f );

            m_ControlsTextInGameOffset = new Vector3( 68.0f, -173.0f, kDepth_Text );

            if ( inGame )
            {
                m_PcModelOffset = new Vector3( -5, -1.75f, 12.5f );
            }
            else
            {
                m_PcModelOffset = new Vector3( -253.75f, -60.0f, 40.0f );
            }

            m_ControlsTextOffset = new Vector3( -68.0f, -173.0f, kDepth_Text );
        }
        else
        {
            // Non-iPad title layout: the panel is centred and the fox is far to the left at x
            // -253.75.
            m_PanelOffset = Vector2.zero;
            m_PanelSize = new Vector2( 768, 438 );
            m_ControlsButtonPos = new Vector2( 0.220000f, 0.2908958f );
            m_ControlsButtonInGamePos = new Vector2( 0.4f, 0.2908958f );
            m_CreditsButtonPos = new Vector2( 0.660000f, 0.2908958f );
            m_EraseDataButtonPos = new Vector2( 0.8f, 0.2908958f );

            m_SFXSliderPos = new Vector2( 0.6542969f, 0.7038449f );
            m_MusicSliderPos = new Vector2( 0.6542969f, 0.5253953f );

            m_PcCameraOffset = new Vector3( 5.0f, -0.5f, -997.0f );

            m_ControlsTextInGameOffset = new Vector3( 68.0f, -173.0f, kDepth_Text );

            m_PcModelOffset = new Vector3( -253.75f, 0.0f, 40f );

            m_ControlsTextOffset = new Vector3( -68.0f, -143.0f, kDepth_Text );
        }

        // Create native overlay
        if ( !StringDB.instance.IsEFIGS() )
        {
            // Only the non-iPad title screen attaches native view 1 with a layout; every other
            // case attaches it plainly. The label text is set at the end of Start.
            if ( !GameManager.instance.iPad && !inGame )
            {
                NativeExtern.UI_AttachViewWithLayout( 1, 1 );
            }
            else
            {
                NativeExtern.UI_AttachView( 1 );
            }
        }

        // Save initial controls
        m_InitialControls = OptionSettings.instance.GameControls;

        // Setup shell data
        barSliderData = UIData.instance.ShellTexData( "whiteframebox_options" );
        fillSliderData = UIData.instance.ShellTexData( "greenbar_options" );
        // Index 0 is the up paw and index 1 the down paw. sliderEndPadding and the volume icon
        // layout read only pipData[0].
        pipData = new Vector2[][]
		{
			UIData.instance.ShellTexData( "slider_control paw_options" ),
			UIData.instance.ShellTexData( "slider_control_paw_down_options" )
		};
        sliderBgData = UIData.instance.ShellTexData( "blackbar_options" );

        // Setup GUI Camera
        if ( useGameGUICam )
        {
            // A camera assigned in the inspector takes priority over the borrowed HUD camera and
            // over a newly created one.
            if ( guiCam == null )
                guiCam = GameManager.instance.current_stage.Hud.guiCam;
        }
        else if ( guiCam == null )
            guiCam = NNAIGUI.CreateGUICamera( "Options" );

        // Positioning and CameraSettings.Init happen after the camera is chosen, so they apply to
        // whichever camera won.
        NNAIGUI.SetGUICameraPosition( guiCam );

        CameraSettings.Init();

        // Adjust FontManager scale
        FontManager.GetInstance().globalScale = GameManager.instance.ScreenSize.y / 768.0f;

        // When IsEFIGS is true, the header and control-scheme text are Unity text meshes.
        // Otherwise the same strings go to native labels at the end of Start, and
        // m_ControlSchemeSTM stays null unless assigned elsewhere, which is why later code
        // null-checks it.
        if ( StringDB.instance.IsEFIGS() )
        {
            // Header STM
            if ( m_HeaderSTM == null )
            {
                // Built only when no header was supplied through HeaderSTM. A supplied header just
                // gets its text replaced.
                m_HeaderSTM = ShadowedTextMesh.Create(
                    "Options/Credits Header", GlobalDefines.BIG_BIMBO_MESH,
                    StringDB.instance.GetString( "ID_OPT" ), transform,
                    NNAIGUI.HeaderCharacterSize, Color.white, Color.black,
                    TextAnchor.MiddleCenter );
            }
            else
            {
                m_HeaderSTM.Text = StringDB.instance.GetString( "ID_OPT" );
            }
            m_HeaderSTM.Position = new Vector3(
                                           NNAIGUI.HeaderTextOffset.x,
                                           NNAIGUI.HeaderTextOffset.y, kDepth_Text );
            // 3004 matches the sprite manager's queue. Opening the erase popup lowers this to
            // 3003, and Update restores it once the popup is gone.
            m_HeaderSTM.RenderQueue = 3004;

            // Control Scheme STM
            m_ControlSchemeSTM = ShadowedTextMesh.Create(
                                     "Current Control Scheme", GlobalDefines.SINGLE_SLEEVE_MESH,
                                     StringDB.instance.GetString( OptionSettings.instance.GameControls ).ToLower(), transform,
                                     5.0f, Color.white, Color.black, TextAnchor.MiddleCenter );
            // The in-game and title offsets are mirror images in x, for example +68 against -68 in
            // the non-iPad layouts.
            if ( inGame )
            {
                m_ControlSchemeSTM.Position = new Vector3( m_ControlsTextInGameOffset.x,
                                              m_ControlsTextInGameOffset.y, kDepth_Text );
            }
            else
            {
                m_ControlSchemeSTM.Position = new Vector3( m_ControlsTextOffset.x,
                                              m_ControlsTextOffset.y, kDepth_Text );
            }
            m_ControlSchemeSTM.RenderQueue = 3004;
        }

        // Create Sprite Managers
        if ( sm_main == null )
            sm_main = NNAIGUI.CreateSpriteManager( "SM: Shell",
                                                   "lo_ui_menus_sprite", gameObject, "LiftOff/Sprite/VertexColorBlend", 3004 );

        // Add dimmed block if not in-level
        if ( !inGame )
            NNAIGUI.CreateDimmedBlock( "Options Dim Block", kDepth_BGDim,
                                       Layer.Gui, 3001, new Color( 0, 0, 0, 0.4f ), transform );

        // Setup flower panels
        SetupFlowerPanels();

        // Grab slider padding
        sliderEndPadding = ( int )( pipData[0][1].x * 0.37f );

        // Shifts the slider labels for IsCRFB. The label x offset is (-41.44 - x) / screen width,
        // so on a 1024-wide screen it moves from about -0.0405 to +0.0084.
        int x = 0;

        /*************
         * Sliders 	 *
         *************/
        if ( StringDB.instance.IsCRFB() )
        {
            x = -50;
        }

        // SFX
        sfxSlider = NNAIGUI.AddSliderWithFill(
                        gameObject, // Game Object
                        sm_main, // SpriteManager
                        "Slider: SFX", // Name
                        StringDB.instance.GetString( "ID_OPT_SFX" ), // Label
                        0.5f, // Fill Percent
                        0, // Font Index
                        new Vector2( ( -( 41.44f ) - x ) / GameManager.instance.ScreenSize.x,
                                     ( 3.84f ) / GameManager.instance.ScreenSize.y ), // Text Offset
                        Vector2.one, // Text Scale
                        m_SFXSliderPos, // Offset
                        kDepth_GUI, // Render Depth
                        new Vector3( 10f / GameManager.instance.ScreenSize.x, 20f /
                                     GameManager.instance.ScreenSize.y, 0 ), // Footprint
                        sliderEndPadding, // Slider End Padding
                        barSliderData, // Bar Sprite Data
                        fillSliderData, // Fill Sprite Data
                        sliderBgData, // Background Bar Sprite Data
                        pipData // Paw Pip Sprite Data
                    );
        // The 0.5 fill passed above is only a placeholder. The saved volume replaces it at once.
        sfxSlider.fillPercent = OptionSettings.instance.SFXVolume;
        allSliders.Add( sfxSlider );

        // BGM
        musicSlider = NNAIGUI.AddSliderWithFill(
                          gameObject, // Game Object
                          sm_main, // SpriteManager
                          "Slider: Music", // Name
                          StringDB.instance.GetString( "ID_OPT_BGM" ), // Label
                          0.5f, // Fill Percent
                          0, // Font Index
                          new Vector2( ( -( 41.44f ) - x ) / GameManager.instance.ScreenSize.x,
                                       ( 3.84f ) / GameManager.instance.ScreenSize.y ), // Text Offset
                          Vector2.one, // Text Scale
                          m_MusicSliderPos, // Offset
                          kDepth_GUI, // Render Depth
                          new Vector3( 10f / GameManager.instance.ScreenSize.x, 20f /
                                       GameManager.instance.ScreenSize.y, 0 ), // Footprint
                          sliderEndPadding, // Slider End Padding
                          barSliderData, // Bar Sprite Data
                          fillSliderData, // Fill Sprite Data
                          sliderBgData, // Background Bar Sprite Data
                          pipData // Paw Pip Sprite Data
                      );
        // The music slider is set up the same way, starting from the saved music volume.
        musicSlider.fillPercent = OptionSettings.instance.MusicVolume;
        allSliders.Add( musicSlider );

        // Add volume textures
        Vector2[] sprDataMin = UIData.instance.ShellTexData( "volume_options" );
        // The first set of sprite data is for the quieter icon and this one is for the louder
        // icon, drawn at the slider's min and max ends.
        Vector2[] sprDataMax = UIData.instance.ShellTexData( "volume_louder_options" );

        // On iPhoneAspect the raw slider fraction goes in, and SetupVolumeSprites turns it into
        // pixels and draws plain sprites. Otherwise the position moves 0.135 left and becomes a
        // button, with the max icon 0.285 right of that. A slider at 0.654 puts the icons at 0.519
        // and 0.804.
        if ( GameManager.instance.iPhoneAspect )
        {
            SetupVolumeSprites( "SFX", sfxSlider.gameObject, m_SFXSliderPos, sprDataMin, sprDataMax, 0 );
            SetupVolumeSprites( "Music", musicSlider.gameObject, m_MusicSliderPos, sprDataMin, sprDataMax, 1 );
        }
        else
        {
            SetupVolumeSprites( "SFX", sfxSlider.gameObject, sfxSlider.viewportPosition - new Vector2( 0.135f, 0 ), sprDataMin, sprDataMax, 0 );
            SetupVolumeSprites( "Music", musicSlider.gameObject, musicSlider.viewportPosition - new Vector2( 0.135f, 0 ), sprDataMin, sprDataMax, 1 );
        }

        /*************
         * Buttons 	 *
         *************/
        // Back Button
        backButton = NNAIGUI.AddTextLessButton( "Button: Back", gameObject, sm_main,
                                                GUIButton.LabelStyle.NONE, GUIButton.PressedStyle.DEFAULT_PRESSED, Vector2.one, NNAIGUI.BackBtnPos, kDepth_GUI,
                                                NNAIGUI.BackUpData, NNAIGUI.BackDownData, null, null, GUIButtonSoundType.Back );
        // Widens the back button's touch area by 15 units on each axis.
        backButton.TouchPadding = new Vector2( 15, 15 );
        allButtons.Add( backButton );

        // Runs the DelayUntilActive coroutine on the back button only on the title screen.
        if ( !inGame )
        {
            StartCoroutine( Util.DelayUntilActive( backButton ) );
        }

        // The title screen creates controls, credits and erase buttons. In game only the controls
        // button exists, so creditsButton and eraseDataButton stay null there.
        if ( !inGame )
        {
            // Controls Button
            controlsButton = NNAIGUI.AddTextLessButton(
                                 "Button: Controls", gameObject, sm_main, GUIButton.LabelStyle.NONE,
                                 GUIButton.PressedStyle.DEFAULT_PRESSED, Vector2.one, m_ControlsButtonPos,
                                 kDepth_GUI,
                                 UIData.instance.ShellTexData( "controls_paw_up" ),
                                 UIData.instance.ShellTexData( "controls_paw_down" ), null, null, GUIButtonSoundType.Confirm
                             );
            allButtons.Add( controlsButton );

            // Credits Button
            creditsButton = NNAIGUI.AddTextLessButton(
                                "Button: Credits", gameObject, sm_main, GUIButton.LabelStyle.NONE,
                                GUIButton.PressedStyle.DEFAULT_PRESSED, Vector2.one, m_CreditsButtonPos,
                                kDepth_GUI, UIData.instance.ShellTexData( "credits_paw_up" ), UIData.instance.ShellTexData( "credits_paw_down" ), null, null, GUIButtonSoundType.Confirm
                            );
            allButtons.Add( creditsButton );

            // Erase Data Button
            eraseDataButton = NNAIGUI.AddTextLessButton(
                                  "Button: Erase Data", gameObject, sm_main, GUIButton.LabelStyle.NONE,
                                  GUIButton.PressedStyle.DEFAULT_PRESSED, Vector2.one, m_EraseDataButtonPos, kDepth_GUI,
                                  UIData.instance.ShellTexData( "erasedata_paw_up" ),
                                  UIData.instance.ShellTexData( "erasedata_paw_down" ), null, null, GUIButtonSoundType.Confirm
                              );
            allButtons.Add( eraseDataButton );
        }
        else
        {
            // Controls Button
            controlsButton = NNAIGUI.AddTextLessButton(
                                 "Button: Controls", gameObject, sm_main, GUIButton.LabelStyle.NONE,
                                 GUIButton.PressedStyle.DEFAULT_PRESSED, Vector2.one, m_ControlsButtonInGamePos,
                                 kDepth_GUI,
                                 UIData.instance.ShellTexData( "controls_paw_up" ),
                                 UIData.instance.ShellTexData( "controls_paw_down" ), null, null, GUIButtonSoundType.Confirm
                             );
            allButtons.Add( controlsButton );

            // With a controller connected in game, the controls button and its scheme text are
            // hidden at once.
            if ( GameManager.mogaConnected )
            {
                controlsButton.SetHidden( true );
                if (m_ControlSchemeSTM)
                    m_ControlSchemeSTM.Hide();
            }
        }

        // On the title screen, the fox from Title3D is reparented under the GUI camera at
        // m_PcModelOffset with no rotation, and the title rocket is switched off.
        if ( !inGame )
        {
            // Use our gui camera as the model cam.
            playerCamera = guiCam;
            playerCamera.transform.position = guiCam.transform.position;

            // Setup fox character
            m_Player = Title3D.instance.pc;
            m_Player.transform.parent = playerCamera.transform;
            m_Player.transform.localPosition = m_PcModelOffset;
            m_Player.transform.localRotation = Quaternion.identity;

            // Shift the character for CRFB languages
            if ( StringDB.instance.IsCRFB() )
                m_Player.transform.localPosition = m_PcModelOffset + new Vector3( -1.35f, 0f, 0f );

            // Deactivates the title rocket object together with all its children.
            Title3D.instance.rocketObj.SetActiveRecursively( false );
        }
        else
        {
            // Use our gui camera as the model cam.
            playerCamera = guiCam;
            playerCamera.transform.position = guiCam.transform.position;

            // Setup fox character
            m_Player = PauseMenu.m_Player;

            // The in-game path takes the fox from PauseMenu without reparenting it and switches
            // the camera to orthographic.
            playerCamera.fov = 60.0f;
            playerCamera.orthographic = true;

            // Shift the character for CRFB languages
            if ( StringDB.instance.IsCRFB() )
                m_Player.transform.localPosition = m_PcModelOffset + new Vector3( -0.9f, 0f, 0f );
            else
                playerCamera.transform.localPosition = m_PcCameraOffset;
        }

        // Both contexts end the same way: the fox plays OPTIONS, is unpaused and is made kinematic
        // so that physics does not move it while it is on show.
        m_Player.PlayAnimation( PlayerCharacter.Animations.OPTIONS );
        m_Player.OnPause( false );
        m_Player.rigidbody.isKinematic = true;

        // Native label addresses are (view, label). View 0 label 0 is the header, and view 1 uses
        // labels 0, 1 and 4 on the title but 2, 3 and 5 in game for SFX, music and controls.
        // RedrawExternalUI and Update use the same mapping.
        if ( !StringDB.instance.IsEFIGS() )
        {
            NativeExtern.UI_SetLabelText( 0, 0, "ID_OPT" );
            NativeExtern.UI_SetLabelText( 1, inGame ? 2 : 0, "ID_OPT_SFX" );
            NativeExtern.UI_SetLabelText( 1, inGame ? 3 : 1, "ID_OPT_BGM" );
            NativeExtern.UI_SetLabelText( 1, inGame ? 5 : 4, OptionSettings.instance.GameControls );
        }

        // Runs last because the grid references the sliders and buttons created above.
        MogaInit();
    }
    public void MogaInit()
    {
        // Builds a grid only when GameManager.mogaEnabled is set; otherwise mogaMenu keeps
        // whatever value it had.
        if ( GameManager.mogaEnabled )
        {
            if ( inGame && ( GameManager.mogaConnected ) )
            {
                // In game with a controller connected the grid is 3 by 3 and leaves out the hidden
                // controls button. In every other case it is 4 by 3, with controls at (3,0).
                mogaMenu = new ControllerMenu( 3, 3 );
            }
            else if ( !inGame || ( inGame && !GameManager.mogaConnected ) )
            {
                mogaMenu = new ControllerMenu( 4, 3 );
                mogaMenu.SetObject( 3, 0, controlsButton, 0 );
            }

            // The layout has Back at (0,1), SFX at (1,1) and music at (2,1), plus credits and
            // erase at (3,1) and (3,2) on the title. Cells without a widget get a GridItem built
            // from four Direction values.
            mogaMenu.SetObject( 0, 1, backButton, 0 );
            if ( inGame )
            {
                if ( GameManager.mogaConnected )
                {
                    mogaMenu.SetObject( 2, 0, new GridItem( Direction.RIGHT, Direction.LEFT, Direction.LEFT,
                                                            Direction.LEFT ), 0 );
                    mogaMenu.SetObject( 2, 1, new GridItem( Direction.RIGHT, Direction.LEFT, Direction.RIGHT,
                                                            Direction.DOWN ), 0 );
                }
                else
                {
                    // In game without a connected controller, row 3 has no credits or erase
                    // buttons, so those two cells get GridItems instead.
                    mogaMenu.SetObject( 3, 1, new GridItem( Direction.RIGHT, Direction.LEFT, Direction.LEFT,
                                                            Direction.LEFT ), 0 );
                    mogaMenu.SetObject( 3, 2, new GridItem( Direction.RIGHT, Direction.LEFT, Direction.RIGHT,
                                                            Direction.DOWN ), 0 );
                }
            }
            else
            {
                mogaMenu.SetObject( 3, 1, creditsButton, 0 );
                mogaMenu.SetObject( 3, 2, eraseDataButton, 0 );
            }
            mogaMenu.SetObject( 1, 1, sfxSlider, 0 );
            mogaMenu.SetObject( 2, 1, musicSlider, 0 );
            mogaMenu.SetObject( 2, 0, new GridItem( Direction.RIGHT, Direction.LEFT, Direction.RIGHT,
                                                    Direction.DOWN ), 0 );
            mogaMenu.SetObject( 2, 2, new GridItem( Direction.RIGHT, Direction.LEFT, Direction.LEFT,
                                                    Direction.DOWN ), 0 );
            mogaMenu.SetObject( 0, 2, new GridItem( Direction.RIGHT, Direction.LEFT, Direction.UP,
                                                    Direction.LEFT ), 0 );
            mogaMenu.SetObject( 0, 0, new GridItem( Direction.RIGHT, Direction.LEFT, Direction.UP,
                                                    Direction.RIGHT ), 0 );
            // Selects the initial cell once the grid is complete.
            ControllerSetInitialSelectedButton();
        }
    }
    /// <summary>
    /// Sums both sticks' motion, negated, so each axis can reach ±2 before it is clamped to [-1,
    /// 1]. A horizontal push of at least 0.6 adjusts a pressed slider; otherwise it moves the grid,
    /// at most once per 0.25 s. Vertical moves and clicks are read only when the horizontal push is
    /// below that threshold.
    /// </summary>
    private void CheckMogaControllerInput()
    {
        if ( GameManager.UseMogaMenus() )
        {
            // All controller input is ignored while the controls-connected confirmation exists.
            if ( MessageReciever.m_ControlsConnectedConfirmation == null )
            {
                float time = Time.time;
                float dirhori = -( AndroidNative.GetXMotion() + AndroidNative.GetX1Motion() );
                float dirvert = -( AndroidNative.GetYMotionTimed( 0.25f ) + AndroidNative.GetY1MotionTimed( 0.25f ) );

                if ( dirhori > 1.0f )
                {
                    dirhori = 1.0f;
                }
                else if ( dirhori < -1.0f )
                {
                    dirhori = -1.0f;
                }

                if ( dirvert > 1.0f )
                {
                    dirvert = 1.0f;
                }
                else if ( dirvert < -1.0f )
                {
                    dirvert = -1.0f;
                }

                // Check if we are pressing a direction
                if ( Mathf.Abs( dirhori ) >= 0.6f )
                {
                    if ( sfxSlider.IsPressed() )
                    {
                        // The fill changes by ±0.75 per second, scaled by frame time. At 60 fps
                        // that is 0.0125 per frame, so a full sweep takes about 1.33 s.
                        sfxSlider.fillPercent += Mathf.Sign( dirhori ) * sliderModifierAmount * Time.deltaTime;
                        sfxSlider.DoUpdate();
                    }
                    else if ( musicSlider.IsPressed() )
                    {
                        musicSlider.fillPercent += Mathf.Sign( dirhori ) * sliderModifierAmount * Time.deltaTime;
                        musicSlider.DoUpdate();
                    }
                    else
                    {
                        // timeLastMCheck starts at -1, so the first horizontal move always passes
                        // this 0.25 s gate.
                        if ( time - timeLastMCheck > 0.25f )
                        {
                            timeLastMCheck = time;
                            mogaMenu.GoH( dirhori );
                        }
                    }
                }
                else
                {
                    if ( Mathf.Abs( dirvert ) >= 0.6f )
                    {
                        // Vertical moves have no local time gate; they rely on GetYMotionTimed
                        // being called with 0.25.
                        mogaMenu.GoV( dirvert );
                    }

                    // Either the A button or the Select button confirms the current grid item.
                    if ( AndroidNative.IsAButtonTimedPressed( true, 0.25f ) || AndroidNative.IsSelectButtonTimedPressed( true, 0.25f ) )
                    {
                        mogaMenu.Click();
                    }
                }
            }
        }
    }
    private void ControllerSetInitialSelectedButton()
    {
        if ( GameManager.UseMogaMenus() )
        {
            // Cell (1,1) holds the SFX slider in every grid layout built by MogaInit.
            mogaMenu.SetCurrentControllAt( 1, 1 );
        }
    }

    /********************
     * Helper Functions *
     ********************/
    private void SetupFlowerPanels()
    {
        // Each panel is null-guarded, so repeated calls reuse the existing panels. Queue 3003 sits
        // between the dim block at 3001 and the sprites at 3004.
        if ( fPanel == null )
        {
            fPanel = NNAIGUI.SetupFlowerPanel( "Panel: Options Body", gameObject,
                                               m_PanelSize, new Vector3( m_PanelOffset.x, m_PanelOffset.y, kDepth_Panel ), 3003 );
            fPanel.SMMain = sm_main;
        }

        if ( fHeader == null )
        {
            // The header panel takes its size and offset from shared NNAIGUI values rather than
            // from the per-device layout.
            fHeader = NNAIGUI.SetupFlowerPanel( "Panel: Header", gameObject,
                                                NNAIGUI.HeaderPanelSize, new Vector3( NNAIGUI.HeaderPanelOffset.x, NNAIGUI.HeaderPanelOffset.y, kDepth_Panel ), 3003 );
            fHeader.SMMain = sm_main;
        }
    }
    /// <summary>
    /// Non-iPhoneAspect screens get two buttons whose up and down sprites are the same, and they
    /// join allButtons so that HideGUIElements covers them. iPhoneAspect screens get plain sprites
    /// placed in pixels from the screen centre, parented to the slider, and they join uiSprites.
    /// </summary>
    private void SetupVolumeSprites( string name, GameObject parent,
                                     Vector2 sliderPos, Vector2[] spriteData_min, Vector2[] spriteData_max, int index )
    {
        Vector2 screenSize = GameManager.instance.ScreenSize;

        if ( !GameManager.instance.iPhoneAspect )
        {
            Vector2 effectiveSliderPosition
                = new Vector2( sliderPos.x + 0.285f, sliderPos.y );

            GUIButton volMinBtn = NNAIGUI.AddTextLessButton( "SFX", gameObject, sm_main, GUIButton.LabelStyle.NONE,
                                  GUIButton.PressedStyle.DEFAULT_PRESSED, Vector2.one, sliderPos,kDepth_GUI,
                                  spriteData_min, spriteData_min,  null, null , GUIButtonSoundType.Confirm);

            GUIButton volMaxBtn = NNAIGUI.AddTextLessButton( "MUSIC", gameObject, sm_main, GUIButton.LabelStyle.NONE,
                                  GUIButton.PressedStyle.DEFAULT_PRESSED, Vector2.one, effectiveSliderPosition, kDepth_GUI,
                                  spriteData_max, spriteData_max, null, null, GUIButtonSoundType.Confirm );
            allButtons.Add( volMinBtn );
            allButtons.Add( volMaxBtn );
        }
        else
        {
            // For example, with a 1024x768 screen, a slider at (0.6542969, 0.6653646), a bar 300
            // wide, a pip 40, an icon 30 and padding 14, the min icon lands at x -16 and the max
            // icon at x 338. Both sit at y 127.
            sliderPos.x *= screenSize.x;
            sliderPos.y *= screenSize.y;

            Vector3 pos = new Vector3( sliderPos.x - ( barSliderData[1].x / 2 ) -
                                       ( pipData[0][1].x / 2 ) - ( spriteData_min[1].x / 2 ) -
                                       ( screenSize.x / 2 ) + sliderEndPadding - 3,
                                       sliderPos.y - ( screenSize.y / 2 ), kDepth_GUI );

            Vector3 pos2 = new Vector3( sliderPos.x + ( barSliderData[1].x / 2 ) +
                                        ( pipData[0][1].x / 2 ) + ( spriteData_max[1].x / 2 ) -
                                        ( screenSize.x / 2 ) - sliderEndPadding + 9,
                                        sliderPos.y - ( screenSize.y / 2 ), kDepth_GUI );

            Sprite vol_min = NNAIGUI.AddSprite( name + " min vol", sm_main,
                                                parent, spriteData_min[0], spriteData_min[1], pos, spriteData_min[1], false );
            Sprite vol_max = NNAIGUI.AddSprite( name + " max vol", sm_main,
                                                parent, spriteData_max[0], spriteData_max[1], pos2, spriteData_max[1], false );

            uiSprites.Add( vol_min );
            uiSprites.Add( vol_max );
        }
    }

    // Function that is called by the EnhancedPopup object
    public void EraseDataDialogDidFinish( bool result )
    {
        // Called by name through the popup's ReturnFunc. On yes it erases all data, reloads the
        // sliders from the reset settings, saves, signals Title3D and destroys this menu. On no it
        // resets the control scheme to CONTROLLER or NORMAL based on the connection and restores
        // the normal view.
        if ( result )
        {

            // Erase our game data
            GameManager.instance.EraseAll();

            // Reset the sliders
            sfxSlider.fillPercent = OptionSettings.instance.SFXVolume;
            musicSlider.fillPercent = OptionSettings.instance.MusicVolume;

            NativeExtern.Flurry_LogEventWithParam( "Options - Erase Save Data",
                                                   "Option Chosen", "Yes" );

            // Flush and Detach our native UI
            if ( !StringDB.instance.IsEFIGS() )
            {
                // Flushes the native header label and detaches view 1 before the menu is
                // destroyed.
                NativeExtern.UI_FlushLabel( 0, 0 );
                NativeExtern.UI_DetachView( 1 );
            }

            // Re-enable Camera
            playerCamera.enabled = true;

            // Save the settings
            OptionSettings.instance.Save();

            // Back to Title
            Title3D.instance.FinishedOptions = true;
            Destroy( gameObject );
        }
        else
        {
            NativeExtern.Flurry_LogEventWithParam( "Options - Erase Save Data",
                                                   "Option Chosen", "No" );

            // Restore controls
            if ( GameManager.mogaConnected )
            {
                OptionSettings.instance.setGameControls( LiftOff.Defs.Controls.CONTROLLER );
            }
            else
            {
                OptionSettings.instance.setGameControls( LiftOff.Defs.Controls.NORMAL );
            }
            // Needed because the reset control scheme above may differ from the text shown.
            if ( m_ControlSchemeSTM != null )
            {
                m_ControlSchemeSTM.Text = StringDB.instance.GetString( OptionSettings.instance.GameControls );
            }

            // The order reverses what opening the popup did: re-enable input, unhide, unfade,
            // re-enable the fox camera, then clear inEraseDataPopup.
            DisableGUIElements( false );
            HideGUIElements( false );
            UIColor = Color.white;

            // Re-enable Camera
            playerCamera.enabled = true;

            // Out-of Popup!
            inEraseDataPopup = false;

            // Rebuilds the controller selection so it starts again on the SFX slider.
            if ( GameManager.UseMogaMenus() )
            {
                if ( mogaMenu != null ) mogaMenu.Release();
                ControllerSetInitialSelectedButton();
            }
            // The native labels are redrawn only when no other popup is showing, since that
            // popup's labels would otherwise be overwritten.
            if ( !MessageReciever.another_popup_showing )
                RedrawExternalUI();
        }

        // Runs for both answers, but on yes it comes after Destroy has been requested.
        if ( !PlayerData.instance.FullVersion )
        {
            NativeExtern.ResumeAdBar();
        }
    }

    // Function that restores the native view to display the correct strings
    public void RedrawExternalUI()
    {
        // A third argument of 0 unhides a label, and Update passes 1 to hide labels when credits
        // or the popup open. The text is set again because the labels may have been flushed
        // meanwhile.
        if ( !StringDB.instance.IsEFIGS() )
        {
            NativeExtern.UI_SetLabelHidden( 0, 0, 0 );
            NativeExtern.UI_SetLabelHidden( 1, inGame ? 2 : 0, 0 );
            NativeExtern.UI_SetLabelHidden( 1, inGame ? 3 : 1, 0 );
            NativeExtern.UI_SetLabelHidden( 1, inGame ? 5 : 4, 0 );
            NativeExtern.UI_SetLabelText( 0, 0, "ID_OPT" );
            NativeExtern.UI_SetLabelText( 1, inGame ? 2 : 0, "ID_OPT_SFX" );
            NativeExtern.UI_SetLabelText( 1, inGame ? 3 : 1, "ID_OPT_BGM" );
            NativeExtern.UI_SetLabelText( 1, inGame ? 5 : 4, OptionSettings.instance.GameControls );
        }
    }

    /// <summary>
    /// The guard makes repeated calls with the same value do nothing, so Update can call this every
    /// frame cheaply. The iPhoneAspect volume icons are plain sprites, so they are hidden by making
    /// their colour clear; on other screens the icon buttons in allButtons are hidden instead.
    /// </summary>
    private void HideGUIElements( bool hidden )
    {
        if ( m_GUIElementsHidden != hidden )
        {
            fPanel.Hidden = hidden;

            if ( hidden )
            {
                if ( GameManager.instance.iPhoneAspect )
                {
                    uiSprites.ForEach( ( Sprite o ) =>
                    {
                        o.SetColor( Color.clear );
                        sm_main.UpdateColors( o );
                    } );
                }
                else
                {
                    allButtons.ForEach( ( GUIButton o ) =>
                    {
                        o.SetHidden( true );
                    } );
                }
            }
            else
            {
                if ( GameManager.instance.iPhoneAspect )
                {
                    uiSprites.ForEach( ( Sprite o ) =>
                    {
                        o.SetColor( Color.white );
                        sm_main.UpdateColors( o );
                    } );
                }
                else
                {
                    allButtons.ForEach( ( GUIButton o ) =>
                    {
                        o.SetHidden( false );
                    } );
                }
            }

            // The named sliders and buttons are toggled here whatever the aspect; back, controls,
            // credits and erase are also in allButtons and get set again.
            sfxSlider.Hidden = hidden;
            musicSlider.Hidden = hidden;

            backButton.SetHidden( hidden );
            creditsButton.SetHidden( hidden );
            eraseDataButton.SetHidden( hidden );
            controlsButton.SetHidden( hidden );

            m_GUIElementsHidden = hidden;

            if ( m_ControlSchemeSTM != null )
            {
                if ( hidden )
                {
                    m_ControlSchemeSTM.Hide();
                }
                else
                {
                    m_ControlSchemeSTM.Show();
                }
            }
        }
    }
    /// <summary>
    /// Only slider input is blocked here; buttons stay clickable unless they are hidden.
    /// </summary>
    private void DisableGUIElements( bool disable )
    {
        if ( m_GUIElementsDisabled != disable )
        {
            sfxSlider.disableInput = disable;
            musicSlider.disableInput = disable;

            m_GUIElementsDisabled = disable;
        }
    }

    public void setControllerText( string text )
    {
        // Maps "ID_OPT_CTRL5" or an empty string to the literal CONTROLLER. Any other text is
        // shown as given, without the StringDB lookup that the other paths use.
        if ( text == "ID_OPT_CTRL5" || text == string.Empty )
        {
            text = "CONTROLLER";
        }
        if ( m_ControlSchemeSTM != null )
        {
            m_ControlSchemeSTM.Text = text;
        }
    }

    void Update()
    {
        // While credits or the erase popup exist, only the Start button is handled and the frame
        // returns early, so sliders, animation and buttons are not updated. This path always tears
        // down the title state first, dismissing the popup as no if it is open, then loads a level
        // or clicks the grid.
        if ( creditsMenu != null || eraseDataPopup != null )
        {
            if ( AndroidNative.IsStartButtonTimedPressed( true, 0.25f ) )
            {
                if ( eraseDataPopup )
                {
                    EraseDataDialogDidFinish( false );
                }

                // Back to Title
                Title3D.instance.FinishedOptions = true;
                Title3D.instance.m_playPressed = true;
                Title3D.instance.pc.TheTransform.localPosition = Title3D.instance.guyFoxOffScreenPosition;
                Title3D.instance.guiCam.enabled = false;
                Title3D.instance.pc = null;

                NativeExtern.NUSDK_AlertWindowEligible( 0 );

                string levelID = string.Empty;
                // Scans the stages of the world at index MaxWorldsUnlocked and keeps the last
                // UNLOCKED one: if stages 1 and 4 are UNLOCKED, levelID ends as stage 4's Id.
                for ( int s = 0; s < GameManager.instance.Worlds[GameManager.instance.GlobalGameData.MaxWorldsUnlocked].NumStages; s ++ )
                {
                    if ( GameManager.instance.Worlds[GameManager.instance.GlobalGameData.MaxWorldsUnlocked].Stages[s].Status == LiftOff.Defs.StageStatus.UNLOCKED )
                    {
                        levelID = GameManager.instance.Worlds[GameManager.instance.GlobalGameData.MaxWorldsUnlocked].Stages[s].Id;
                    }
                }

                if ( levelID != string.Empty )
                {
                    NativeExtern.SuspendAdBar();
                    // Signal message receiver to load this level shortly after returning to Title
                    MessageReciever.LoadedLevelID = levelID;
                    GameManager.instance.Load( 1, levelID );
                }

                // Back to title if no levels are unlocked.
                else
                {
                    mogaMenu.Click();
                }
            }
            return;
        }

        // Reached only with no credits menu or popup present. It puts back the fox position, the
        // visibility, the panel background, the camera and the header queue that opening them
        // changed.
        if ( m_Player != null )
        {
            m_Player.transform.localPosition = m_PcModelOffset;
        }
        DisableGUIElements( false );
        HideGUIElements( false );
        fPanel.BG.hidden = false;
        if ( playerCamera )
            playerCamera.enabled = true;
        if ( m_HeaderSTM != null )
            m_HeaderSTM.RenderQueue = 3004;

        // Consumes the connection-change flag once: on connect the selection is reset to SFX, and
        // on disconnect the grid is released.
        if ( GameManager.mogaStatusChanged )
        {
            if ( GameManager.mogaConnected )
            {
                ControllerSetInitialSelectedButton();
            }
            else
            {
                if ( mogaMenu != null ) mogaMenu.Release();
            }
            GameManager.mogaStatusChanged = false;
        }

        // If we ran into the ControllerMenu
        if ( GameManager.UseMogaMenus() && inCredits )
        {
            if ( mogaMenu != null ) mogaMenu.Release();
            ControllerSetInitialSelectedButton();
        }

        CheckMogaControllerInput();

        inCredits = false;

        if ( !inEraseDataPopup )
        {
            // Slider input is re-enabled every normal frame, and DoUpdate then processes any drag.
            if ( sfxSlider != null )
            {
                sfxSlider.disableInput = false;
                sfxSlider.DoUpdate();
            }

            if ( musicSlider != null )
            {
                sfxSlider.disableInput = false;
                musicSlider.DoUpdate();
            }

            if ( m_Player != null )
            {
                // Restarts the OPTIONS animation if it has stopped or if something else replaced
                // it.
                if ( !m_Player.FoxModel.animation.isPlaying ||
                        m_Player.CurrentAnimation !=
                        PlayerCharacter.Animations.OPTIONS )
                {
                    m_Player.PlayAnimation( PlayerCharacter.Animations.OPTIONS );
                }
            }

            // The credits and erase buttons exist only on the title screen.
            if ( !inGame )
            {
                if ( GUIButton.Clicked( creditsButton ) )
                {
                    if ( !inCredits && creditsMenu == null )
                    {
                        // The credits menu gets this menu's sprite manager and a back reference.
                        // Its existence then keeps Update in the early branch until it is gone.
                        creditsMenu = new GameObject( "Credits" ).AddComponent < CreditsMenu > ();
                        creditsMenu.transform.parent = transform;
                        creditsMenu.sm_main = sm_main;
                        creditsMenu.OptionsParent = this;
                        inCredits = true;
                        fPanel.BG.hidden = true;

                        // Hide GUI elements
                        DisableGUIElements( true );
                        HideGUIElements( true );

                        // Moves the fox to a fixed spot while credits show. The normal Update path
                        // restores m_PcModelOffset afterwards.
                        m_Player.transform.localPosition = new Vector3( 0.25f, 0, -1000.5f );

                        if ( !StringDB.instance.IsEFIGS() )
                        {
                            // Hides the slider and controls labels but leaves the native header
                            // visible.
                            NativeExtern.UI_SetLabelHidden( 1, inGame ? 2 : 0, 1 );
                            NativeExtern.UI_SetLabelHidden( 1, inGame ? 3 : 1, 1 );
                            NativeExtern.UI_SetLabelHidden( 1, inGame ? 5 : 4, 1 );
                        }
                    }
                }
                else if ( GUIButton.Clicked( eraseDataButton ) &&
                          !inEraseDataPopup && eraseDataPopup == null )
                {
                    GameObject wipePopup = new GameObject( "Wipe Data Popup" );
                    eraseDataPopup = wipePopup.AddComponent < EnhancedPopup > ();
                    eraseDataPopup.Style = PopupLayout.DATA_WIPE;
                    eraseDataPopup.BGSize = new Vector2( 450, 350 );
                    eraseDataPopup.RenderQueue = 3006;
                    eraseDataPopup.Parent = this;
                    // The return is looked up by this string, so renaming EraseDataDialogDidFinish
                    // breaks the popup's callback.
                    eraseDataPopup.ReturnFunc = "EraseDataDialogDidFinish";

                    UIColor = NNAIGUI.FadedColor;

                    inEraseDataPopup = true;
                    fPanel.BG.hidden = true;

                    // Disable GUI elements
                    DisableGUIElements( true );
                    // Disabling the fox camera hides the model behind the popup. Both dismissal
                    // paths turn it back on.
                    playerCamera.enabled = false;

                    if ( !StringDB.instance.IsEFIGS() )
                    {
                        NativeExtern.UI_SetLabelHidden( 0, 0, 1 );
                        NativeExtern.UI_SetLabelHidden( 1, inGame ? 2 : 0, 1 );
                        NativeExtern.UI_SetLabelHidden( 1, inGame ? 3 : 1, 1 );
                        NativeExtern.UI_SetLabelHidden( 1, inGame ? 5 : 4, 1 );
                    }

                    // Drops the header one queue step below the sprites while the popup is up; the
                    // normal Update path sets it back to 3004.
                    if ( m_HeaderSTM != null )
                        m_HeaderSTM.RenderQueue = 3004 - 1;
                }
            }
            // Unlike the early branch, this one tears down the title state only when an unlocked
            // stage was found. With no stage it just clicks the current grid item.
            if ( AndroidNative.IsStartButtonTimedPressed( true, 0.25f ) )
            {
                string levelID = string.Empty;
                for ( int s = 0; s < GameManager.instance.Worlds[GameManager.instance.GlobalGameData.MaxWorldsUnlocked].NumStages; s ++ )
                {
                    if ( GameManager.instance.Worlds[GameManager.instance.GlobalGameData.MaxWorldsUnlocked].Stages[s].Status == LiftOff.Defs.StageStatus.UNLOCKED )
                    {
                        levelID = GameManager.instance.Worlds[GameManager.instance.GlobalGameData.MaxWorldsUnlocked].Stages[s].Id;
                    }
                }
                if ( levelID != string.Empty )
                {
                    // Back to Title
                    Title3D.instance.FinishedOptions = true;
                    Title3D.instance.m_playPressed = true;
                    Title3D.instance.pc.TheTransform.localPosition = Title3D.instance.guyFoxOffScreenPosition;
                    Title3D.instance.guiCam.enabled = false;
                    Title3D.instance.pc = null;

                    NativeExtern.NUSDK_AlertWindowEligible( 0 );
                    NativeExtern.SuspendAdBar();

                    // Signal message receiver to load this level shortly after returning to Title
                    MessageReciever.LoadedLevelID = levelID;
                    GameManager.instance.Load( 1, levelID );
                }

                // Back to title if no levels are unlocked.
                else
                {
                    mogaMenu.Click();
                }
            }

            // If we didn't just return from a controller popup, Handle Input
            if ( MessageReciever.m_ControlsConnectedConfirmation == null )
            {
                // Back can come from the back button, Backspace released, B on controller menus,
                // or the Android back key. It detaches both native views, saves the settings and
                // signals the owner, but leaves this object alive.
                if ( GUIButton.Clicked( backButton ) ||
                        Input.GetKeyUp( KeyCode.Backspace ) ||
                        ( GameManager.UseMogaMenus() && AndroidNative.IsBButtonTimedPressed( true, 0.25f ) ) ||
                        AndroidNative.IsBackButtonPressed() )
                {
                    // Detach and cleanup our native UI
                    if ( !StringDB.instance.IsEFIGS() )
                    {
                        NativeExtern.UI_FlushLabel( 0, 0 );
                        NativeExtern.UI_DetachView( 1 );
                        NativeExtern.UI_DetachView( 0 );
                    }

                    // Flurry logging for controls setting
                    if ( m_ControlsChanged && m_InitialControls !=
                            OptionSettings.instance.GameControls )
                    {
                        NativeExtern.Flurry_LogEventWithParam( "Options - Changed Controls",
                                                               OptionSettings.instance.GameControls,
                                                               string.Format( "From {0}",
                                                                       m_InitialControls ) );
                    }

                    OptionSettings.instance.Save();

                    if ( inGame )
                    {
                        if ( GameManager.instance.hud != null )
                            GameManager.instance.hud.pauseMenu.doneOptions = true;
                    }
                    else
                    {
                        Title3D.instance.FinishedOptions = true;
                    }
                }
                else if ( GUIButton.Clicked( controlsButton ) )
                {
                    // Without a controller, each click moves to the next scheme and updates
                    // whichever text exists. With a controller, the click leaves the options and
                    // calls Load(1, 7) instead.
                    if ( !GameManager.mogaConnected )
                    {
                        // Next Control Scheme!
                        OptionSettings.instance.NextControls();

                        // Update our controls text
                        if ( !StringDB.instance.IsEFIGS() )
                        {
                            NativeExtern.UI_SetLabelText( 1, inGame ? 5 : 4, OptionSettings.instance.GameControls );
                        }
                        if ( m_ControlSchemeSTM != null )
                        {
                            m_ControlSchemeSTM.Text = StringDB.instance.GetString(
                                                          OptionSettings.instance.GameControls );
                        }
                        if ( !m_ControlsChanged )
                        {
                            m_ControlsChanged = true;
                        }
                    }
                    else
                    {
                        Title3D.instance.FinishedOptions = true;
                        Title3D.instance.pc.TheTransform.localPosition = Title3D.instance.guyFoxOffScreenPosition;
                        Title3D.instance.guiCam.enabled = false;
                        Title3D.instance.pc = null;
                        if ( !StringDB.instance.IsEFIGS() )
                        {
                            NativeExtern.UI_FlushLabel( 0, 0 );
                            NativeExtern.UI_DetachView( 1 );
                        }
                        GameManager.instance.Load( 1, 7 );
                    }
                }
            }

            // Update Options' settings
            updateOptionsTimer -= Time.deltaTime;
            // The timer starts at 0, so the first normal frame writes immediately, and after that
            // it writes every 0.2 s. The ui05 sound plays only when the SFX value changed since
            // the last write, so a long drag gives at most one sound per interval.
            if ( updateOptionsTimer <= 0 )
            {
                if (OptionSettings.instance.SFXVolume != sfxSlider.fillPercent)
                    SoundManager.instance.createNewSFX("ui05", true);

                OptionSettings.instance.SFXVolume = sfxSlider.fillPercent;
                OptionSettings.instance.MusicVolume = musicSlider.fillPercent;
                updateOptionsTimer = delayBeforeUpdateOptions;
            }
        }
    }

    /************
     * Fields   *
     ************/
    private float updateOptionsTimer;
    /// <summary>
    /// Built by SetupFlowerPanels. Update toggles fPanel's background and HideGUIElements toggles
    /// fPanel.
    /// </summary>
    private FlowerPanel fPanel, fHeader;

    /// <summary>
    /// Must be set before Start, which picks the layout, buttons and fox source from it. Native
    /// label indices also depend on it.
    /// </summary>
    public bool inGame;

    // Player Model + Cameras
    private Camera playerCamera;
    /// <summary>
    /// Comes from Title3D on the title screen and from PauseMenu in game.
    /// </summary>
    public PlayerCharacter m_Player = null;

    // Text Meshes
    private ShadowedTextMesh m_HeaderSTM;

    /// <summary>
    /// Null when IsEFIGS is false unless assigned externally; every use checks it.
    /// </summary>
    public ShadowedTextMesh m_ControlSchemeSTM;

    // Mid-game Credits
    public bool inCredits;
    /// <summary>
    /// While non-null, Update only watches the Start button.
    /// </summary>
    private CreditsMenu creditsMenu;

    // Hide/Show GUI elements
    private bool m_GUIElementsHidden = false;
    /// <summary>
    /// These flags let HideGUIElements and DisableGUIElements skip calls that change nothing.
    /// </summary>
    private bool m_GUIElementsDisabled = false;

    // GUI Elements
    private GUISlider sfxSlider, musicSlider;
    private GUIButton backButton;
    public GUIButton controlsButton;
    /// <summary>
    /// Created only when inGame is false.
    /// </summary>
    private GUIButton creditsButton, eraseDataButton;

    // Controls
    private bool m_ControlsChanged;
    /// <summary>
    /// Snapshot of the scheme at Start, compared against the final scheme when Back is pressed.
    /// </summary>
    private string m_InitialControls;

    // Erase Data
    private EnhancedPopup eraseDataPopup;
    /// <summary>
    /// Set when the erase popup opens and cleared on a no answer. While it is true, the normal
    /// Update path skips sliders and buttons.
    /// </summary>
    public bool inEraseDataPopup;

    /// <summary>
    /// Built in MogaInit only when controller support is enabled.
    /// </summary>
    public ControllerMenu mogaMenu;

    /// <summary>
    /// Time of the last horizontal grid move, used to limit those moves to one per 0.25 s.
    /// </summary>
    private float timeLastMCheck = -1;

    // Slider change rate for controller input
    private static float sliderModifierAmount = 0.75f;
}
