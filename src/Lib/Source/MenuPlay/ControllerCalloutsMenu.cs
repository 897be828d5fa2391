/*
 * Drives a two-page screen of controller callout images, switched by on-screen arrow buttons or
 * controller shoulder buttons. Awake derives draw depths from kStartingIndex, and Start then
 * builds the GUI camera, sprite manager, back/prev/next buttons and the controller navigation grid
 * before showing the menu page. Each frame, Update, NavButtonUpdate and CheckMogaControllerInput
 * all poll input. Each can call GameManager.instance.Load to leave the screen or start a stage,
 * and menu_Index tracks which page is shown. showMogaMenu and showMogaGame pick the texture set
 * from the reported controller type.
 */
using System.Collections.Generic;
using UnityEngine;
using LiftOff;
using LiftOff.Defs;

public class ControllerCalloutsMenu : MonoBehaviour
{ 
	public static ControllerCalloutsMenu instance;

	//0 - MENU
	//1 - GAME
	public GUITexture MOGA_Pocket_Menu;
	public GUITexture MOGA_Pocket_Game;
	public GUITexture MOGA_Pro_Menu;
	public GUITexture MOGA_Pro_Game;
    public SpriteManager sm_main;
    public Camera guiCam;

	/// <summary>
	/// Starts at MENU to match the showMogaMenu call at the end of Start. Every page flip updates
	/// it together with the texture switch.
	/// </summary>
	private MENU_INDEX menu_Index = MENU_INDEX.MENU;	
    
    /// <summary>
    /// Holds back, prev and next in that order. NavButtonUpdate scans it for clicks each frame.
    /// </summary>
    private List<GUIButton> navButtons;
	private GUIButton	m_prevButton;
    private GUIButton	m_nextButton;
    private GUIButton	m_backButton;

	public float 	kStartingIndex;
	/// <summary>
	/// Static depths shared by all instances, written in Awake from kStartingIndex so they are
	/// ready before Start builds the buttons.
	/// </summary>
	private static float	kDepth_Panel;
    private static float	kDepth_Button;
    private static float	kDepth_Text;     
    private static float	kDepth_Next;

    public ControllerMenu mogaMenu;
    /// <summary>
    /// Larger hit area for the arrow buttons than the 15x15 padding given to the back button.
    /// </summary>
    private Vector2 m_ArrowTouchPadding = new Vector2(80f, 60f);

	private enum MENU_INDEX
	{
		MENU,
		GAME	
	}

	void Awake()
	{
		if (Loading.instance != null) 
		{
			Loading.instance.Finish();
		}
		
		// Each layer sits below the previous one. For example, kStartingIndex 100 gives panel 100,
		// button 90, text 80 and next 30.
		kDepth_Panel    = kStartingIndex;
		kDepth_Button   = kDepth_Panel - 10;
		kDepth_Text     = kDepth_Button - 10;
		kDepth_Next     = kDepth_Text - 50;
	}
	
	public static bool first = true;
	void Start () 
	{        
		// Sets the static instance in Start rather than Awake, so it stays null until this
		// object's Start has run.
		instance = this;
		
		Destroy( GameObject.Find( "PLAYER_SHOP" ) );
		
        guiCam = NNAIGUI.CreateGUICamera("Controls");
		// Sets one bit per layer index, so this camera renders only the GUI layer and the three
		// player layers.
		guiCam.cullingMask = 1 << Layer.Gui 
							| 1 << Layer.PlayerModel 
							| 1 << Layer.PlayerAscending 
							| 1 << Layer.PlayerDescending;	
		NNAIGUI.SetGUICameraPosition(guiCam);
		
		first = false;
		
		guiCam.enabled = true;	
		guiCam.depth = 2.0f;

        SoundManager.instance.setMusic("bgm04");
        SoundManager.instance.playMusic();

        // Creates a sprite manager only when none was assigned. An assigned one is used as is.
        if (sm_main == null)
        {
            sm_main		= NNAIGUI.CreateSpriteManager("SM: Controls", "lo_ui_menus_sprite", this.gameObject, "LiftOff/Sprite/VertexColorBlend", 3000);
        }

        if (navButtons == null)
        {
            navButtons = new List<GUIButton>(6);
        }

		m_backButton = NNAIGUI.AddTextLessButton("Button: Back button",
												this.gameObject,
	                                            sm_main,
	                                            GUIButton.LabelStyle.NONE,
	                                            GUIButton.PressedStyle.DEFAULT_PRESSED,
	                                            Vector2.one,
	                                            NNAIGUI.BackBtnPos,
	                                            kDepth_Button,
	                                            NNAIGUI.BackUpData,
	                                            NNAIGUI.BackDownData,
	                                            null,
	                                            null,
	                                            GUIButtonSoundType.Back);

        m_backButton.TouchPadding = new Vector2(15.0f, 15.0f);		
		m_backButton.RefCam = guiCam;
		
		m_prevButton = NNAIGUI.AddTextLessButton("Button: Prev Page", this.gameObject, sm_main,
	                                            GUIButton.LabelStyle.NONE,
	                                            GUIButton.PressedStyle.DEFAULT_PRESSED,
	                                            Vector2.one,
	                                            NNAIGUI.CenterOffsetToViewport(NNAIGUI.LeftArrowHeaderOffset),
	                                            kDepth_Button,
	                                            UIData.instance.ShellTexData("left_arrow_sml"),
												UIData.instance.ShellTexData("left_arrow"),
	                                            null,
	                                            null,
	                                            GUIButtonSoundType.Confirm);


		m_prevButton.TouchPadding = 	m_ArrowTouchPadding;			
		m_prevButton.RefCam = 			guiCam;
		// Both arrows are shown from the start. With only two pages, either arrow just flips to
		// the other page.
		m_prevButton.SetHidden(false);
		
		m_nextButton = NNAIGUI.AddTextLessButton("Button: Next Page", this.gameObject, sm_main,
	                                            GUIButton.LabelStyle.NONE,
	                                            GUIButton.PressedStyle.DEFAULT_PRESSED,
	                                            Vector2.one,
	                                            NNAIGUI.CenterOffsetToViewport(NNAIGUI.RightArrowHeaderOffset),
	                                            kDepth_Button,
	                                            UIData.instance.ShellTexData("right_arrow_sml"),
												UIData.instance.ShellTexData("right_arrow"),
												null,
	                                            null,
	                                            GUIButtonSoundType.Confirm);

		m_nextButton.TouchPadding = 	m_ArrowTouchPadding;			
		m_nextButton.RefCam = 			guiCam;
		m_nextButton.SetHidden(false);
		         
        navButtons.Add(m_backButton);
        navButtons.Add(m_prevButton);
        navButtons.Add(m_nextButton);
		
		if (!PlayerData.instance.FullVersion) 
		{ 			
			NativeExtern.SuspendAdBar();
		}

        // MogaInit must follow the button creation because it stores these button references in
        // the navigation grid.
        MogaInit();
        showMogaMenu();
	}
	
	public void DeInit()
	{
	}
	
    void NavButtonUpdate()
    {
        // Because && binds tighter than ||, the UseMogaMenus check applies only to the B button.
        // The Android back key or Backspace exits whether or not controller menus are in use.
        if(GameManager.UseMogaMenus() && AndroidNative.IsBButtonTimedPressed(true, 0.25f) ||
           AndroidNative.IsBackButtonPressed() || Input.GetKeyUp(KeyCode.Backspace))
        {
            DeInit();
            GameManager.instance.Load(-1, 1);
        }

        if (navButtons != null)
        {
            // FindAll collects every button clicked this frame before any handler runs, so more
            // than one can act in the same frame.
            navButtons.FindAll(gb => GUIButton.Clicked(gb)).ForEach
            (
                gb =>
                {
                    if(gb == m_backButton)
                    {
                        DeInit();
                        GameManager.instance.Load(-1, 1);
                    }
					else
					if (gb == m_prevButton)
					{
						// Prev and next run identical toggles. With two pages, moving either way
						// lands on the other page.
						if (menu_Index == MENU_INDEX.MENU)
						{
							showMogaGame();
							menu_Index = MENU_INDEX.GAME;
						}
						else
						{
							showMogaMenu();
							menu_Index = MENU_INDEX.MENU;
						}
					}
					else
					if (gb == m_nextButton)
					{
						if (menu_Index == MENU_INDEX.MENU)
						{
							showMogaGame();
							menu_Index = MENU_INDEX.GAME;
						}
						else
						{
							showMogaMenu();
							menu_Index = MENU_INDEX.MENU;
						}
					}   
                }
            );
        }
    }
#region MOGA	
	private void showMogaMenu()
	{
		// Type 0 shows the Pocket textures and type 1 the Pro ones. Any other value leaves all
		// four textures as they were.
		if (AndroidNative.GetMogaControllerType() == 0)
		{
			MOGA_Pocket_Menu.enabled = true;
			MOGA_Pocket_Game.enabled = false;
			MOGA_Pro_Menu.enabled = false;
			MOGA_Pro_Game.enabled = false;
		}
		else if (AndroidNative.GetMogaControllerType() == 1)
		{
			MOGA_Pocket_Menu.enabled = false;
			MOGA_Pocket_Game.enabled = false;
			
			MOGA_Pro_Menu.enabled = true;			
			MOGA_Pro_Game.enabled = false;
		
		}
	}
	private void showMogaGame()
	{

		if (AndroidNative.GetMogaControllerType() == 0)
		{
			MOGA_Pocket_Menu.enabled = false;
			MOGA_Pocket_Game.enabled = true;
			MOGA_Pro_Menu.enabled = false;
			MOGA_Pro_Game.enabled = false;
		}
		else if (AndroidNative.GetMogaControllerType() == 1)
		{
			MOGA_Pocket_Menu.enabled = false;
			MOGA_Pocket_Game.enabled = false;			
			
			MOGA_Pro_Menu.enabled = false;			
			MOGA_Pro_Game.enabled = true;	
		}
	}

#endregion

    private void MogaInit()
    {
        // When mogaEnabled is false no grid is built here, and the later null checks on mogaMenu
        // skip navigation and Release.
        if(GameManager.mogaEnabled)
        {
            // Places back, prev and next at positions (0,0), (0,1) and (0,2). The initial item
            // (0,0) is then replaced by (0,2), the next button, if controller menus are in use.
            mogaMenu = new ControllerMenu(1, 3);

            mogaMenu.SetObject(0, 0, m_backButton);
            mogaMenu.SetInitialItem(0, 0);

            mogaMenu.SetObject(0, 1, m_prevButton);
            mogaMenu.SetObject(0, 2, m_nextButton);

            ControllerSetInitialSelectedButton();
        }
    }

    private void CheckMogaControllerInput()
    {
        if (GameManager.UseMogaMenus())
        {              
			// Navigation and selection are suppressed while a connection confirmation is pending.
			if(MessageReciever.m_ControlsConnectedConfirmation == null)
			{                
				if(mogaMenu != null)
				{
					mogaMenu.CheckNavigation();
				}

				// An A or Select press clicks whichever grid item is currently selected.
				if(AndroidNative.IsAButtonTimedPressed(true, 0.25f) || 
				   AndroidNative.IsSelectButtonTimedPressed(true, 0.25f) )
				{
					mogaMenu.Click();
				}            
			}
        }
    }

    private void ControllerSetInitialSelectedButton()
    {

        if (GameManager.UseMogaMenus())
        {
            mogaMenu.SetCurrentControllAt(0, 2);
        }
    }

    void Update() 
	{
        if (MessageReciever.m_ControlsConnectedConfirmation == null)
        {
            // Leaves the screen as soon as the controller is reported disconnected. As in
            // NavButtonUpdate, the UseMogaMenus check binds only to the B button, so a back-key
            // press always exits.
            if (!GameManager.mogaConnected ||
                ((m_backButton != null && GUIButton.Clicked(m_backButton)) ||
                Input.GetKeyUp(KeyCode.Backspace) || (GameManager.UseMogaMenus() &&
                AndroidNative.IsBButtonTimedPressed(true, 0.25f) || AndroidNative.IsBackButtonPressed() )))
            {
                DeInit();
                GameManager.instance.Load(-1, 1);
            }

			// The else-if lets at most one of prev or next flip the page in this block per frame.
			// L1/L2 and R1/R2 mirror the arrow buttons.
			if (GUIButton.Clicked(m_prevButton) || AndroidNative.IsL1ButtonTimedPressed(true, 0.25f) || AndroidNative.IsL2ButtonTimedPressed(true, 0.25f))
			{					
				if (menu_Index == MENU_INDEX.MENU)
				{
					showMogaGame();
					menu_Index = MENU_INDEX.GAME;
				}
				else
				{
					showMogaMenu();
					menu_Index = MENU_INDEX.MENU;
				}
			}
			else
			if (GUIButton.Clicked(m_nextButton) || AndroidNative.IsR1ButtonTimedPressed(true, 0.25f) || AndroidNative.IsR2ButtonTimedPressed(true, 0.25f))
			{
				if (menu_Index == MENU_INDEX.MENU)
				{
					showMogaGame();
					menu_Index = MENU_INDEX.GAME;
				}
				else
				{
					showMogaMenu();
					menu_Index = MENU_INDEX.MENU;
				}
			}

			if (AndroidNative.IsStartButtonTimedPressed(true, 0.25f))
			{
				string lastUnlockedStageId = string.Empty;

				// Scans the stages of the world at index MaxWorldsUnlocked and keeps the last one
				// whose status is UNLOCKED. For example, if stages 0 to 2 of 5 are UNLOCKED, stage
				// 2's Id wins.
				for (int j = 0; j < GameManager.instance.Worlds[GameManager.instance.GlobalGameData.MaxWorldsUnlocked].NumStages; j++)
				{										
					if (GameManager.instance.Worlds[GameManager.instance.GlobalGameData.MaxWorldsUnlocked].Stages[j].Status == StageStatus.UNLOCKED)
					{
						lastUnlockedStageId = GameManager.instance.Worlds[GameManager.instance.GlobalGameData.MaxWorldsUnlocked].Stages[j].Id;
					}
				}
									
				// When no stage in that world is UNLOCKED, Start acts as a click on the selected
				// grid item.
				if(lastUnlockedStageId != string.Empty)
				{
					DeInit();
					NativeExtern.SuspendAdBar();
					MessageReciever.LoadedLevelID = lastUnlockedStageId;
					GameManager.instance.Load(1, lastUnlockedStageId);		
				}
				else
				{
					mogaMenu.Click();
				}

			}
        }

		// Handles a connection change once and then clears the flag. A reconnect reselects the
		// next button, and a disconnect releases the grid.
		if (GameManager.mogaStatusChanged)
        {
            if (GameManager.mogaConnected)
            {
                ControllerSetInitialSelectedButton();
                
            }
            else
            {
                if(mogaMenu != null)
                {
                    mogaMenu.Release();
                }
            }
            GameManager.mogaStatusChanged = false;
        }

        if (!MessageReciever.audioStayPaused)
        {
            SoundManager.instance.checkMusicPlaying();
        }

		// These two calls run every frame, even while a connection confirmation is pending.
		// CheckMogaControllerInput does its own check for that.
		NavButtonUpdate();

        CheckMogaControllerInput();
    }
}
