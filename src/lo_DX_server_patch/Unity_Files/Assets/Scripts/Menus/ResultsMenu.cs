/*
 * Runs a results screen with the game's social data, plus a data holder and a button type for
 * social consumables. Awake closes the loading screen and turns the inspector's kStartingIndex
 * into shared static depths. Start then uses those depths to build the GUI camera, sprite
 * managers, header, back button, credits sprite, page indicator and island display. Each frame,
 * Update draws the foxfire count and handles start and back input. It also creates or reactivates
 * a child LocalSocialDataMenu, except while FoxfireShopMenu.purchasing is set.
 * SocialConsumableShopButton pairs a GUIButton with a SocialConsumableData and compares pairs
 * through the data reference.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LiftOff.Defs;
using LiftOff.Social;

/// <summary>
/// Class controls the state of the social menu gui.
/// </summary>
public class ResultsMenu : MonoBehaviour 
{
    #region Inspector Values
    public SocialType Social;
    public Camera       IslandCam   = null;
    /// <summary>
    /// Optional; when assigned, Start sets its fox model animation to cull based on renderers.
    /// </summary>
    public PlayerCharacter PC       = null;
    /// <summary>
    /// If the inspector leaves this null, Start builds it from the menus sprite sheet. It holds the
    /// back button, credits sprite and page sprites.
    /// </summary>
    public SpriteManager sm_main;
	public SpriteManager sm_shop;
	#endregion
    #region Instance Data
    /// <summary>
    /// Private and not serialized, so it is zero when Start runs and is then loaded from the
    /// pre-shop layout's BACK_PANEL entry.
    /// </summary>
    Vector2             bgSize      = Vector2.zero;
    FlowerPanel         m_fHeader   = null;
    Camera              m_GuiCam    = null;
    /// <summary>
    /// Page count handed to GUIPageSpriteSet. With 1, the indicator shows a single page.
    /// </summary>
    int                 MAX_SHOPS   = 1;
    /// <summary>
    /// Gets the LocalSocialDataMenu appended once, when UpdateMenu first creates it.
    /// </summary>
    List<GenericSocialTemplate> m_Shops = new List<GenericSocialTemplate>();
    ShadowedTextMesh    m_ShopHeaderSTM = null;
    GUIButton           m_BackButton;
    #endregion

    #region Properties
    public FlowerPanel fHeader
    { get { return m_fHeader; } }
    public Camera GuiCam
    { get { return m_GuiCam; } }
    DimBlock           m_DimBlock;
    #endregion
	private GUIPageButtonSet m_PageButtonSet;
	private GUIPageSpriteSet m_PageSpriteSet;
	/// <summary>
	/// Null until the first Update that is not purchasing. ControllerSetInitialSelectedButton logs
	/// an error if it is called before then.
	/// </summary>
	LocalSocialDataMenu m_SocialDataMenu;

    IslandDisplay  m_iDisplay;
    /// <summary>
    /// Assigned in Start, not Awake, so other objects reading it during their Awake see null or the
    /// previous screen's value.
    /// </summary>
    public static ResultsMenu instance = null;

	#region Constants/Statics
	/// <summary>
	/// Base depth from the inspector. Awake derives every static kDepth value from it.
	/// </summary>
	public float kStartingIndex;
    /// <summary>
    /// Static, so all instances share these depths and the most recent Awake decides them.
    /// </summary>
    static float kDepth_Panel   = 0;
	static float kDepth_Button  = 0;
    static float kDepth_Text    = 0;
    static float kDepth_Next    = 0;
	public static Vector2 ffTextOffset			          = Vector2.zero;
    public static readonly float CreditsFontSize          = NNAIGUI.FoxfireFontScale;
    #endregion                        
	
    Sprite foxfireCreditSprite;
    /// <summary>
    /// Private static, readable only through SocialGrIndex. No code in this class changes it.
    /// </summary>
    private static byte socialGrIndex = 2;

    public static byte SocialGrIndex
    { get { return socialGrIndex; } }

    /// <summary>
    /// Runs before Start, so the depths are set before Start places the header text and buttons.
    /// Example: kStartingIndex 0 gives Panel 0, Button -10, Text -20 and Next -70.
    /// </summary>
    void Awake()
	{		
        if (Loading.instance != null)
        {
            Loading.instance.Finish();
        }

        // Set depths
        kDepth_Panel       = kStartingIndex;
		kDepth_Button      = kStartingIndex - 10.0f;
		kDepth_Text        = kDepth_Button - 10.0f;
        // Handed to the child data menu as its own starting index in UpdateMenu, 50 below the text
        // depth.
        kDepth_Next        = kDepth_Text - 50;
    }

    void Start()
    {
        instance = this;
        transform.position = Vector3.zero;

        SoundManager.instance.setMusic("bgm04");
        SoundManager.instance.playMusic();

        if (PC != null)
        {
            PC.FoxModel.animation.cullingType = AnimationCullingType.BasedOnRenderers;
        }

        // If the camera is NULL create ones
        // Create the GUI Camera for the map - all nodes and paths 
        // If the main camera is not orthographic, then we cannot use it
        if (Camera.mainCamera == null || (!Camera.mainCamera.isOrthoGraphic && m_GuiCam == null))
        {
            // The new GUI camera's depth is one above the highest existing camera, so it renders
            // after all of them.
            m_GuiCam = NNAIGUI.CreateGUICamera("Shop");
            m_GuiCam.depth = NNAIGUI.GetMaxCameraDepth() + 1.0f;
        }
        else
        {
            // Otherwise, we use the main camera as the GUI camera
            m_GuiCam = Camera.mainCamera;
            // Rename the camera
            m_GuiCam.name = "GUI Cam (Shop)";
        }

        // Make sure to add an audio listener so the sounds are not all messed up
        if (m_GuiCam.GetComponent<AudioListener>() == null)
        {
            m_GuiCam.gameObject.AddComponent<AudioListener>();
        }

        // Do all the resizing and position setup
        CameraSettings.SetGUIOrthographicSize(m_GuiCam);
        NNAIGUI.SetGUICameraPosition(m_GuiCam);
		
		// Update the culling mask
		m_GuiCam.cullingMask = 1 << Layer.Gui;
        // Set the parent
        m_GuiCam.transform.parent = transform;

        GameManager.instance.RegisterAudioListener(m_GuiCam.GetComponent<AudioListener>());

        // Create the interface if we are in efigs
        if (StringDB.instance.IsEFIGS())
		{	
            // Header
            m_ShopHeaderSTM = ShadowedTextMesh.Create("Shop Header", GlobalDefines.BIG_BIMBO_MESH, string.Empty, transform,
                                                            NNAIGUI.HeaderCharacterSize,
                                                            Color.white, Color.black, TextAnchor.MiddleCenter);
            // Header text uses the text depth, so it sits 20 below the panel depth.
            m_ShopHeaderSTM.TheTransform.position = new Vector3(NNAIGUI.HeaderTextOffset.x, NNAIGUI.HeaderTextOffset.y, kDepth_Text);
            m_ShopHeaderSTM.Text = StringDB.instance.GetString( "ID_SOCIAL1A" );
		}

        // Update the font scale
        FontManager.GetInstance().globalScale = GameManager.instance.ScreenSize.y/768f;

		if(sm_main == null)
		{
			sm_main = NNAIGUI.CreateSpriteManager("SM: Shell", "lo_ui_menus_sprite", gameObject, "LiftOff/Sprite/VertexColorBlend", 3002);
		}
		if(sm_shop == null)
		{
			sm_shop = NNAIGUI.CreateSpriteManager("SM: Shop", "ui_achievements", gameObject, "LiftOff/Sprite/VertexColorBlend", 3002);
		}
        // Done in Script
        if (bgSize == Vector2.zero)
        {
            // Only queried while the size is still zero, so a value already set is kept.
            bgSize = UIData.instance.LayoutSize("lo_ui_pre-shop_coordinates", "BACK_PANEL");
        }

        // Set up the back button
        SetupFlowerPanel();

		// Back Sprite
		m_BackButton = NNAIGUI.AddTextLessButton( "Button: Back button", gameObject, sm_main,  GUIButton.LabelStyle.NONE, 
                                        GUIButton.PressedStyle.DEFAULT_PRESSED, Vector2.one, NNAIGUI.BackBtnPos, kDepth_Button,
		                                NNAIGUI.BackUpData, NNAIGUI.BackDownData, null, null,GUIButtonSoundType.Back);
		// Widens the back button's touch area by 15 on each axis.
		m_BackButton.TouchPadding = new Vector2(15.0f, 15.0f);

        // The first two entries of this array are passed to AddSprite as the credits sprite's
        // texture data.
        Vector2 [] creditSpriteData = UIData.instance.ShellTexData("foxfire_credits_rightcorner");
        
        // If a credits sprite is already held, it is removed from the manager first, so the new
        // one does not sit alongside it.
        if (foxfireCreditSprite != null)
		{
			sm_main.RemoveSprite(foxfireCreditSprite);
		}
        Vector3 creditsOff = NNAIGUI.FoxfireOffset;
        // Forces the credits sprite's z to -50, whatever depth FoxfireOffset carries.
        creditsOff.z = -50.0f;
        foxfireCreditSprite = NNAIGUI.AddSprite("Foxfire Credits", sm_main, gameObject, creditSpriteData[0], creditSpriteData[1], creditsOff, false);


        SetupPageSet();

        m_iDisplay = IslandDisplay.Create();
        m_iDisplay.CameraDepth = 1.0f;
        // The island display shows only the world of the page the player last viewed.
        m_iDisplay.SingleWorldIndex = GameManager.instance.LastViewedPage;
        m_iDisplay.RotationSpeedFactor = 0.25f;

        // Logs an analytics event with the name of the state this screen was entered from.
        NativeExtern.Flurry_LogEventWithParam("Local Achievements Menu", "Entry Point", GameManager.instance.PreviousState.ToString() );
        if (!StringDB.instance.IsEFIGS())
        {
            // Outside EFIGS, labels are native UI. They are set once the loading fade is nearly
            // done.
            StartCoroutine( SetInitialText() );
        }
		
		// Ad bar suspension applies only to players without the full version.
		if(!PlayerData.instance.FullVersion)
		{
			// Collapse the landscape ads so the app as a whole
			// will not recieve touch inputs in the ad area
			NativeExtern.SuspendAdBar();
		}
            
        // Must follow the back button's creation, because MogaInit places m_BackButton into the
        // controller grid.
        MogaInit();
    }
    
    public ControllerMenu mogaMenu;
        
        #region Moga
        
    /// <summary>
    /// Creates the moga menu.
    /// </summary>
    void MogaInit()
    {
        if(GameManager.mogaEnabled)
        {        
            // A 6 by 4 controller grid. The back button sits at cell (0,0), and selection starts
            // on the tab changer at (1,0).
            mogaMenu = new ControllerMenu(6, 4);
            mogaMenu.SetObject(0, 0, m_BackButton, 0);
			mogaMenu.SetTabChanger(1, 0);
			mogaMenu.SetCurrentControllAt(1, 0);
            mogaMenu.PressAndHold();
            GridItem itemCol = new GridItem( Direction.RIGHT, Direction.LEFT, Direction.LEFT, Direction.LEFT );
            // Rows 1 to 3 of column 1 share one GridItem instance, which gives them the same
            // navigation directions.
            for( int r = 1; r < 4; r++ )
			{
                mogaMenu.SetObject(1, r, itemCol, 0 );
			}
            
            mogaMenu.SetObject(5, 1, new GridItem(Direction.RIGHT, Direction.LEFT, Direction.LEFT, Direction.LEFT), 0);
            mogaMenu.SetObject(5, 1, new GridItem(Direction.RIGHT, Direction.LEFT, Direction.RIGHT, Direction.RIGHT), 0);
        }
    }
    
    /// <summary>
    /// Checks the moga controller input.
    /// </summary>
    void CheckMogaControllerInput()
    {
        // Controller navigation is skipped while the controls-connected confirmation is on screen.
        if(GameManager.UseMogaMenus() && MessageReciever.m_ControlsConnectedConfirmation == null )
        {     
			if(mogaMenu != null)
			{            
				mogaMenu.CheckNavigation();
			}
            
            // Either the A button or the select button, held for the 0.25 timing, activates the
            // current grid item.
            if( AndroidNative.IsAButtonTimedPressed( true, 0.25f ) ||
                (AndroidNative.IsSelectButtonTimedPressed( true, 0.25f )) )
            {
                mogaMenu.Click();
            }
        }
    }
	#endregion//Moga
    private IEnumerator SetInitialText()
    {
        // Polls once per frame until the loading screen is gone or its fade-out passes 0.85. If
        // Loading.instance is already null, the text is set at once.
        while (Loading.instance != null)
        {
            if (Loading.instance.FadeOutPct > 0.85f)
            {
                break;
            }
            yield return null;
        }

        SetOverlayText();
    }

    void SetupPageSet()
    {
       // Builds the page indicator with MAX_SHOPS pages from the two flower textures, at button
       // depth.
       m_PageSpriteSet = new GUIPageSpriteSet( transform, sm_main, MAX_SHOPS, NNAIGUI.HeaderPageSpriteOffset, Vector2.one, Vector2.one * 5.0f, kDepth_Button,
                                               UIData.instance.ShellTexData("levelselect_flower"), UIData.instance.ShellTexData("levelselect_smallflower") );
        // Starts with page 0 selected.
        m_PageSpriteSet.DoUpdate( 0, true );
    }
    
    void SetupFlowerPanel()
	{
        // The guard keeps repeated calls from creating a second header panel.
        if (m_fHeader == null)
        {
            m_fHeader = NNAIGUI.SetupFlowerPanel("Panel: Header", gameObject, NNAIGUI.HeaderPanelSize, new Vector3(NNAIGUI.HeaderPanelOffset.x, NNAIGUI.HeaderPanelOffset.y, kDepth_Panel),3004);
        }
    }
    
    /// <summary>
    /// Resets controller focus to the tab changer at (1,0) and fades in the tab for the data menu's
    /// current category.
    /// </summary>
    public void ControllerSetInitialSelectedButton()
    {
        if(GameManager.UseMogaMenus())
        {
            if(mogaMenu != null)
            {
                mogaMenu.SetCurrentControllAt( 1, 0 );
                if(m_SocialDataMenu != null)
                {
                    m_SocialDataMenu.mogaMenu.FadeInTab(m_SocialDataMenu.CurrentCategory);
                }
                else
                {
                    Debug.LogError("current shop null");
                }
            }
        }
    }
    
    /// <summary>
    /// Called every non-purchasing frame. It creates the child menu once, then only reactivates it
    /// if something has deactivated it.
    /// </summary>
    void UpdateMenu()
    {
        if (m_SocialDataMenu == null)
        {
            GameObject go = new GameObject("Local Social Data Shop");
			m_SocialDataMenu = go.AddComponent<LocalSocialDataMenu>();
            m_SocialDataMenu.transform.parent = transform;
            m_SocialDataMenu.guiCam = m_GuiCam;
            // The child menu lays itself out below this menu's text depth.
            m_SocialDataMenu.kStartingIndex = kDepth_Next;
			m_SocialDataMenu.HasTabs = true;
			m_SocialDataMenu.HasCustomLayout = false;
            m_Shops.Add( m_SocialDataMenu );
        }
        else if (!m_SocialDataMenu.gameObject.active)
        {
            // Activates the whole hierarchy, so the child menu's own objects come back too.
            m_SocialDataMenu.gameObject.SetActiveRecursively(true);
        }
    }
    
    void SetOverlayText()
    {
        // Set up the labels
        if(!StringDB.instance.IsEFIGS())
        {
            // Sets three labels on native view 4 from string IDs. Index 5 reuses the same ID as
            // index 0.
            NativeExtern.UI_SetLabelText(4, 0, "ID_SOCIAL1A");
			NativeExtern.UI_SetLabelText(4, 1, "ID_SOCIAL1B");
			NativeExtern.UI_SetLabelText(4, 5, "ID_SOCIAL1A");
        }
    }
    
    // Update is called once per frame
    void Update () 
    {
        // Music is checked each frame unless audio has been told to stay paused.
        if (!MessageReciever.audioStayPaused)
        {
            SoundManager.instance.checkMusicPlaying();
        }

		// Coin text
        NNAIGUI.DrawStringWithShadow(0, PlayerData.instance.Foxfire.ToString(), NNAIGUI.FoxfireTextOffset,
            CreditsFontSize, BitmapFontHorizontalAlignment.Left, BitmapFontVerticalAlignment.Middle, Color.white);

        // While a purchase is in progress, start and back input and UpdateMenu are skipped.
        // Controller navigation still runs below.
        if (!FoxfireShopMenu.purchasing)
        {
            if ( AndroidNative.IsStartButtonTimedPressed( true, 0.25f ) )
            {
                string omgLevelID = string.Empty;
                // Scans the stages of the highest unlocked world, and the last stage in order with
                // UNLOCKED status wins. Example: if stages 1 and 3 of five are unlocked, stage 3's
                // Id is kept.
                for (int i = 0; i < GameManager.instance.Worlds[GameManager.instance.GlobalGameData.MaxWorldsUnlocked].NumStages; i++)
                {
                    if (GameManager.instance.Worlds[GameManager.instance.GlobalGameData.MaxWorldsUnlocked].Stages[i].Status == StageStatus.UNLOCKED)
                    {
                        omgLevelID = GameManager.instance.Worlds[GameManager.instance.GlobalGameData.MaxWorldsUnlocked].Stages[i].Id;
                    }
                }
                // When an unlocked stage is found, the native view is detached (outside EFIGS),
                // ads are suspended and that level is loaded. Otherwise start acts as a controller
                // click.
                if (omgLevelID != string.Empty)
                {
                    if (!StringDB.instance.IsEFIGS())
                    {
                        NativeExtern.UI_DetachView(4);
                    }
                    NativeExtern.SuspendAdBar();
                    
                    MessageReciever.LoadedLevelID = omgLevelID;
                    GameManager.instance.Load( 1, omgLevelID);
                }
                else
                {
                    mogaMenu.Click();
                }
                
            }
			// Check for the back button press
			if (MessageReciever.m_ControlsConnectedConfirmation == null)
			{
				// && binds tighter than ||, so this fires on a back-button click, a Backspace
				// release, a timed B press when controller menus are used, or an Android back
				// press, whether or not controller menus are used.
				if (m_BackButton != null && GUIButton.Clicked(m_BackButton) ||
					Input.GetKeyUp(KeyCode.Backspace) || (GameManager.UseMogaMenus() && AndroidNative.IsBButtonTimedPressed( true, 0.25f ) || AndroidNative.IsBackButtonPressed() ) )
				{
                    if (!StringDB.instance.IsEFIGS())
                    {
                        NativeExtern.UI_DetachView(4);
                    }
					// Leaves for the previous state. Outside EFIGS, the native view is detached
					// first so its labels do not linger.
					GameManager.instance.LoadPrevious(-1);
				}
			}
			UpdateMenu();
        }

        // Always
        CheckMogaControllerInput();
	}
}


/// <summary>
/// Represents a consumable data.
/// </summary>
public class SocialConsumableData
{
	#region Data Members
	// Data
	private bool m_Active;
	/// <summary>
	/// Only the constructor assigns this, so Submited reads false for every instance here.
	/// </summary>
	private bool m_Submited;

	// Defs
	private int m_UID;
	private int m_Value;
	private string m_SpriteName;
	private string m_AssetPath;
	private string m_Name;
	private string m_AssetData;
	#endregion

	#region Constructors
	/// <summary>
	/// Defaults mark the item as having no id (UID -1), zero value, empty strings and inactive.
	/// </summary>
	public SocialConsumableData()
	{
		m_Active = false;
		m_Submited = false;
		m_UID = -1;
		m_Value = 0;
		m_SpriteName = string.Empty;
		m_AssetPath = string.Empty;
		m_Name = string.Empty;
		m_AssetData = string.Empty;

	}
	#endregion

	#region Properties
	public bool Active
	{ get { return m_Active; } }
	public bool Submited
	{ get { return m_Submited; } }
	/// <summary>
	/// Write-only. It sets the same flag that Active reads.
	/// </summary>
	public bool _Selected
	{ set { m_Active = value; } }
	
	public int UID
	{
		get { return m_UID; }
		set { m_UID = value; }
	}
	public int Value
	{
		get { return m_Value; }
		set { m_Value = value; }
	}
	public string SpriteName
	{
		get { return m_SpriteName; }
		set { m_SpriteName = value; }
	}
	public string AssetPath
	{
		get { return m_AssetPath; }
		set { m_AssetPath = value; }
	}
	public string Name
	{
		get { return m_Name; }
		set { m_Name = value; }
	}
	public string AssetData
	{
		get { return m_AssetData; }
		set { m_AssetData = value; }
	}
	/// <summary>
	/// Builds a new default instance on every read, so two Empty values are never the same
	/// reference.
	/// </summary>
	public static SocialConsumableData Empty
	{
		get
		{
			SocialConsumableData csd = new SocialConsumableData();
			return csd;
		}
	}
	#endregion

	#region Overrides
	/// <summary>
	/// Hashes by object identity, as the base object does.
	/// </summary>
	public override int GetHashCode()
	{
		return base.GetHashCode();
	}
	
	// New Methods
	public Vector2 TexSize
	{ get { return string.IsNullOrEmpty(m_SpriteName) ? Vector2.zero : UIData.instance.ShellTexSize(m_SpriteName); } }
	/// <summary>
	/// With no sprite name, returns NNAIGUI.ZeroData without asking UIData for texture data.
	/// </summary>
	public Vector2[] TexData
	{ get { return string.IsNullOrEmpty(m_SpriteName) ? NNAIGUI.ZeroData : UIData.instance.ShellTexData(m_SpriteName); } }
    #endregion
}


/// <summary>
/// Consumable item button.  
/// </summary>
public class SocialConsumableShopButton : ConsumableButtonBase
{
	#region Data Members

	/// <summary>
	/// Public, so callers can replace the data after construction.
	/// </summary>
	public SocialConsumableData m_ConsumableData;
	#endregion

	#region Constructors
	/// <summary>
	/// The parameterless constructor starts from a fresh empty data object.
	/// </summary>
	public SocialConsumableShopButton() : base()
	{
		m_ConsumableData = SocialConsumableData.Empty;
	}
	/// <summary>
	/// This constructor leaves m_ConsumableData null; the overloads below fill it.
	/// </summary>
	public SocialConsumableShopButton(GUIButton button) : base(button)
	{
	}
	public SocialConsumableShopButton(GUIButton button, SocialConsumableData consumableData) : this(button)
	{
		m_ConsumableData = consumableData;
	}
	public SocialConsumableShopButton(GUIButton button, SocialConsumableData consumableData, bool currentItem) : this(button, consumableData)
	{
	}
	#endregion

	#region Overrides
	/// <summary>
	/// Requires the base comparison to pass first. The data is then compared by reference, because
	/// SocialConsumableData does not override ==.
	/// </summary>
	public override bool Equals(object obj)
	{
		if (!base.Equals(obj))
			return false;
		SocialConsumableShopButton other = obj as SocialConsumableShopButton;
		return (m_ConsumableData == other.m_ConsumableData);
	}
	public override int GetHashCode()
	{
		return base.GetHashCode();
	}
	/// <summary>
	/// object.Equals returns true for two nulls and false when only one is null. Otherwise it calls
	/// Equals, which avoids calling this == operator again.
	/// </summary>
	public static bool operator ==(SocialConsumableShopButton csb1, SocialConsumableShopButton csb2)
	{
		return object.Equals(csb1, csb2);
	}
	public static bool operator !=(SocialConsumableShopButton csb1, SocialConsumableShopButton csb2)
	{
		return !object.Equals(csb1, csb2);
	}
	#endregion
}
