/*
 * Builds and runs a level-select screen in Unity: a header panel, two body panels that swap roles
 * on each page change, a grid of up to 18 level buttons for the current world, navigation buttons
 * and an optional unlock popup. Start must run first, because it sets the page count, the sprite
 * data, the camera and every button that Update and the coroutines read. Update drives a
 * page-change cycle (IDLE, FADE_OUT, SLIDE, FADE_IN, IDLE) through the ChangeToAlpha and SlidePage
 * coroutines, with switchToPage, rDir and m_AState shared between them. LevelButtonUpdate copies
 * each stage's status onto its button every frame and loads a stage when its button is clicked. A
 * parallel controller grid mirrors the buttons so a gamepad can move between them and click them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LiftOff.Defs;

/// <summary>
/// Each instance stores itself in the static instance field in Awake, so the most recently awakened
/// menu is the one other code reaches.
/// </summary>
public class LevelSelectMenu : MonoBehaviour
{
    //max for # of cols per page
    private const int MAX_COLS_PER_PAGE = 6;
    //max for # of rows per page
    private const int MAX_ROWS_PER_PAGE = 3;
    //max time in seconds allowed for sliding panel
    private const float MAX_SLIDE_TIME = 0.5f;
    //max time in seconds for panel to fade in and out
    private const float MAX_FADE_TIME = 0.125f;
    //true if we want to create justified level buttons,
    //false if we want them to have a fixed size
    private const bool V_JUSTIFIED_BUTTONS = false;

    /// <summary>
    /// Set in Awake, so it is null until this component has awakened.
    /// </summary>
    public static LevelSelectMenu instance = null;
    private Camera guiCam;
    /// <summary>
    /// Holds Time.time when the back button is created; Update ignores back input until more than
    /// 0.5 seconds after this.
    /// </summary>
    private float m_TimeBackAdded;

    /// <summary>
    /// Time since the menu started, summed in Update; while it is under one second, level buttons
    /// refresh without accepting clicks and most other input is skipped.
    /// </summary>
    private float m_elapsedTime;
    //toggle for the ScoreDebugSTM object
    private bool m_ShowScoreDebug = false;
    //shadowed text mesh that displays the score debugging output
    private ShadowedTextMesh m_ScoreDebugSTM = null;
	
	/// <summary>
	/// The order of a page change: the buttons fade out, the panels slide, the buttons fade back
	/// in, and the state returns to IDLE.
	/// </summary>
	public enum AnimState {
        IDLE,
        FADE_OUT,
        SLIDE,
        FADE_IN
    };
	
    /// <summary>
    /// These start values are overwritten in Awake, which places buttons 10 units and text 20 units
    /// in front of the panel depth.
    /// </summary>
    private static float kDepth_Panel = 0f;
    private static float kDepth_Button = -80f;
    private static float kDepth_Text = -90f;
    
    private FlowerPanel fHeader;
    private FlowerPanel[] fBody = new FlowerPanel[2];
    /// <summary>
    /// Always 0 or 1; SlidePage flips it after each slide, so the two body panels take turns being
    /// the visible one.
    /// </summary>
    private int m_ActivePanelBodyIndex = 0;
    /// <summary>
    /// The body panel shown now; the other one is the panel that slides in.
    /// </summary>
    private FlowerPanel CurrentPanel {
        get {
            return fBody[m_ActivePanelBodyIndex];
        }
    }
    /// <summary>
    /// The body panel that is not active, found by flipping the index.
    /// </summary>
    private FlowerPanel NextPanel {
        get {
            return fBody[(m_ActivePanelBodyIndex == 0) ? 1 : 0];
        }
    }

    private SpriteManager sm_main, sm_facebook;
    private bool suspendBar = false;
    private GUIButton shopBtn, leaderBtn, achievBtn, backBtn, nextBtn, prevBtn;
    /// <summary>
    /// Set in Start to the highest unlocked world index plus one, and used as the modulus for every
    /// page wrap; it stays 0 until Start has run.
    /// </summary>
    private int MAX_NUM_PAGES;
    private GUIPageButtonSet pageButtonSet;
    private GUIPageSpriteSet pageSpriteSet;
    //the zero-indexed current page
    private int m_CurrentPage;
    /// <summary>
    /// The getter is one-based. The setter wraps its value into 0..MAX_NUM_PAGES-1, e.g. with 3
    /// pages a value of -1 stores 2 and a value of 3 stores 0.
    /// </summary>
    public int CurrentPage {
        get { return m_CurrentPage + 1; }
        set { m_CurrentPage = (value + MAX_NUM_PAGES) % MAX_NUM_PAGES; }
    }
    /// <summary>
    /// Returns the zero-based page that is offset pages away, with wrapping. Example with 3 pages:
    /// current 0 and offset -1 give (0 - 1 + 3) % 3 = 2. Offsets below -MAX_NUM_PAGES would give a
    /// negative result.
    /// </summary>
    public int GetPageByOffset(int offset) {
        return (m_CurrentPage + offset + MAX_NUM_PAGES) % MAX_NUM_PAGES;
    }
    //we need to do deferred switching until the button is up...
	private int switchToPage = -1;
    /// <summary>
    /// The sign of the last page jump (negative goes back, positive goes forward); SlidePage uses
    /// it to choose which way the panels move.
    /// </summary>
    public int rDir;
    public AnimState m_AState = AnimState.IDLE;
    /// <summary>
    /// Set in Start when the game asked to move forward from one world to a later one; Update then
    /// starts AutoChangePage once.
    /// </summary>
    private bool m_WillAutoChangePage = false;
    /// <summary>
    /// Zero-based target page for the automatic change.
    /// </summary>
    private int m_AutoChangePageTo = 1;
    /// <summary>
    /// Keeps AutoChangePage from being started more than once.
    /// </summary>
    private bool m_AutoChangingPage = false;
    /// <summary>
    /// Read from NativeExtern in Start; when true, updateBar runs on a repeating timer and the shop
    /// and social buttons suspend the ad bar.
    /// </summary>
    private bool samsungBuild = false;
    /// <summary>
    /// Set when Update starts SlidePage and cleared at its end, so only one slide coroutine runs;
    /// while it is set, back, shop and social input is ignored.
    /// </summary>
    private bool m_SlideInProgress = false;

	/// <summary>
	/// True while the unlock popup is shown; level clicks are refused until AlertDismissed clears
	/// it.
	/// </summary>
	private bool m_InAlertPopup = false;
	private EnhancedPopup m_AlertPopup;
    public bool InAlertPopup {
        get { return m_InAlertPopup; }
    }

    /// <summary>
    /// Each array comes from UIData.ShellTexData; index 1 of ls_RegularLockedSpriteData is used as
    /// the level button size in the layout.
    /// </summary>
    private Vector2[] ls_GlowSpriteData, ls_LockedSpriteData;
    private Vector2[] ls_RegularUnlockedSpriteData, ls_RegularUnlockedPressedSpriteData, ls_RegularLockedSpriteData;
	
    /// <summary>
    /// Three body-panel sizes, one per row count: index 0 for one row, 1 for two rows, 2 for three
    /// rows.
    /// </summary>
    private Vector2[] m_PanelSizes;
    private Vector2 m_PanelOffset;

    //meant to properly offset and scale level meshes to fit in panel
    public Vector2 m_LevelButtonAreaSize;
    /// <summary>
    /// Centre offset of the level button grid, in the same units as m_LevelButtonAreaSize, before
    /// conversion to viewport space.
    /// </summary>
    public Vector2 m_LevelButtonAreaOffset;
    /// <summary>
    /// Recomputed on every layout pass as the button area minus one button's size.
    /// </summary>
    public Vector2 m_DrawableAreaSize;
    //2d vector to add to make touch area bigger than bounding box, making it easier to press
    private Vector2 m_ArrowTouchPadding = new Vector2(80,60);

    /// <summary>
    /// Buttons whose label colour follows UIColor; each navigation button is added here when it is
    /// created.
    /// </summary>
    private List<GUIButton>      m_AllButtons = new List<GUIButton>();
    /// <summary>
    /// Level buttons whose label colour follows UIColor; filled only in the create pass of
    /// UpdateLevelSelectButtons.
    /// </summary>
    private List<GUILevelButton> m_AllLevelButtons = new List<GUILevelButton>();

    /// <summary>
    /// One slot per grid cell (6 columns × 3 rows = 18). All slots are created in Start and reused
    /// for every page; slots past a world's stage count are hidden rather than destroyed.
    /// </summary>
    private GUILevelButton[] levelSelectButtons = new GUILevelButton[18];

    /// <summary>
    /// The island scene behind the menu; each page jump moves its camera to the target page.
    /// </summary>
    private IslandDisplay m_iDisplay;
    /// <summary>
    /// A controller grid with MAX_ROWS_PER_PAGE + 2 rows: row 0 holds the top buttons, rows 1 to 3
    /// the level buttons, row 4 the bottom buttons.
    /// </summary>
    private ControllerMenu mogaMenu;
    /// <summary>
    /// Keeps ControllerSetInitialSelectedButton from moving the selection again until a page change
    /// or a reconnect clears it.
    /// </summary>
    private bool firstMogaElementSet = false;

    /// <summary>
    /// Set when a fade coroutine starts and cleared when it ends, so Update starts one fade per
    /// state.
    /// </summary>
    private bool m_ChangingAlpha = false;

    private ShadowedTextMesh m_PanelHeaderSTM;
    private Transform m_tPanelHeaderSTM;
	
    /// <summary>
    /// Controller-grid row (grid row + 1) of the last unlocked, visible level button seen in slot
    /// order; -1 until one is found.
    /// </summary>
    private int lastUnlockedRowIndex = -1;
    private int lastUnlockedColIndex = -1;

    private Color m_UIColor = Color.white;
    /// <summary>
    /// The setter pushes the colour to every button only when it actually changes, so assigning the
    /// same colour each frame costs nothing.
    /// </summary>
    public Color UIColor {
        get { return m_UIColor; }
        set {
            if (m_UIColor != value) {
                m_AllButtons.ForEach(b => { b.m_LabelColor = value; });
                m_AllLevelButtons.ForEach(b => { b.m_LabelColor = value; });
                m_UIColor = value;
            }
        }
    }

    /// <summary>
    /// Runs only on resume (pause false) and launches an interstitial whose placement label depends
    /// on whether the full version is owned.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
		if(!pause)
		{
			if (PlayerData.instance.FullVersion)
				NativeExtern.AdManager_LaunchInterstitial("on_resume_user");
			else
				NativeExtern.AdManager_LaunchInterstitial("on_resume");
		}
    }

    // Use this for initialization
    void Awake()
    {
        // Runs before Start, so the static reference is ready for other scripts that start in the
        // same frame.
        instance = this;
        // Keeps the layer order fixed: panel at kDepth_Panel, buttons 10 units in front, text 20
        // units in front.
        kDepth_Button = kDepth_Panel - 10f;
        kDepth_Text = kDepth_Button - 10f;
    }

    #region Level Select Initialization
    /// <summary>
    /// Waits until the loading screen is gone or has faded more than 85% before setting native
    /// label (0, 0) to the world name; the page is read after the wait, so it shows the page
    /// current at that moment.
    /// </summary>
    IEnumerator SetHeaderText()
    {
        while (Loading.instance != null)
        {
            if (Loading.instance.FadeOutPct > 0.85f)
                break;

            yield return null;
        }
        
        NativeExtern.UI_SetLabelText(0, 0, GameManager.instance.Worlds[m_CurrentPage].DisplayName);
    }
	
	/// <summary>
	/// Called by the popup through the method name given in ReturnFunc. It re-enables level clicks,
	/// restores the white label colour and shows the native header label again for non-EFIGS
	/// languages.
	/// </summary>
	public void AlertDismissed(){
		this.m_InAlertPopup = false;
		this.UIColor = Color.white;
        if(!StringDB.instance.IsEFIGS())
			NativeExtern.UI_SetLabelHidden(0, 0, 0);
	}

    /// <summary>
    /// Creates the header once and both body panels once. The body size comes from the current
    /// page's row count; e.g. 10 stages give ceil(10 / 6) - 1 = 1, so m_PanelSizes[1]. The Min
    /// clamp keeps worlds with more than 18 stages at the last size. m_PanelSizes must already be
    /// set, so this runs after Start fills it.
    /// </summary>
    void SetupFlowerPanels()
    {
        if (fHeader == null) {
            fHeader = NNAIGUI.SetupFlowerPanel("Panel: Header", gameObject, NNAIGUI.HeaderPanelSize, new Vector3(NNAIGUI.HeaderPanelOffset.x, NNAIGUI.HeaderPanelOffset.y, LevelSelectMenu.kDepth_Panel), 3003);
            fHeader.customShader = "LiftOff/Sprite/VertexColorBlend";
        }
        if (fBody[0] == null || fBody[1] == null) {
            int nRows = Mathf.CeilToInt(GameManager.instance.Worlds[m_CurrentPage].NumStagesToDisplay/6.0f) - 1;
            nRows = Mathf.Min(nRows, m_PanelSizes.Length-1); // Fix rows crash
            fBody[0] = NNAIGUI.SetupFlowerPanel("Panel: Body [ACTIVE]", gameObject, m_PanelSizes[nRows], new Vector3(m_PanelOffset.x, m_PanelOffset.y, LevelSelectMenu.kDepth_Panel), 3003);
            fBody[0].customShader = "LiftOff/Sprite/VertexColorBlend";
            fBody[1] = NNAIGUI.SetupFlowerPanel("Panel: Body [INACTIVE]", gameObject, m_PanelSizes[nRows], new Vector3(m_PanelOffset.x, m_PanelOffset.y, LevelSelectMenu.kDepth_Panel), 3003);
            fBody[1].customShader = "LiftOff/Sprite/VertexColorBlend";
            // The inactive body panel is created visible as well; SlidePage moves it off screen
            // before it is seen.
            fBody[1].StartHidden = false;
        }
    }
	
    /// <summary>
    /// Repositions the existing buttons without creating any.
    /// </summary>
    void UpdateLevelSelectButtons(int forPage)
    {
        UpdateLevelSelectButtons(forPage, false);
    }
	
    /// <summary>
    /// Lays out all 18 slots for a world. On the create pass it builds the buttons; otherwise it
    /// renames and moves them. It also hides slots beyond the stage count and registers unlocked
    /// buttons in the controller grid. The create pass must run before any other call, because the
    /// non-create branch dereferences every slot.
    /// </summary>
    void UpdateLevelSelectButtons(int forPage, bool create)
    {
        // Clears the controller level rows first, so buttons from the previous page are no longer
        // registered.
        this.MogaSetupDefaultGridItems();
        Vector2 GUILevelButtonSize = ls_RegularLockedSpriteData[1];


        m_DrawableAreaSize = m_LevelButtonAreaSize - GUILevelButtonSize;
        
        int numStagesToDisplay = GameManager.instance.Worlds[forPage].NumStagesToDisplay;

        // Example: 10 stages give ceil(10 / 6) = 2 rows; any count above zero gives six columns.
        int numRows = Mathf.CeilToInt(numStagesToDisplay / (float)MAX_COLS_PER_PAGE);
        int numCols = numRows > 0 ? MAX_COLS_PER_PAGE : (numStagesToDisplay % MAX_COLS_PER_PAGE);

        Vector2 spacingCorrection = new Vector2(
            m_LevelButtonAreaSize.x - GUILevelButtonSize.x * numCols, 
            m_LevelButtonAreaSize.y - GUILevelButtonSize.y * numRows);

        // The free space per cell plus one button, which reduces to the area divided by columns
        // and by rows; e.g. an 805 × 430 area with 2 rows gives about 134.2 × 215.
        Vector2 buttonSize = new Vector2(
            spacingCorrection.x / numCols + GUILevelButtonSize.x,
            spacingCorrection.y / numRows + GUILevelButtonSize.y);

        // Forces square cells by using the smaller side, so in the example above each cell is
        // about 134.2 × 134.2.
        float min = Mathf.Min(buttonSize.x, buttonSize.y);
        buttonSize = new Vector2(min, min);

        for (int i = 0; i < MAX_COLS_PER_PAGE * MAX_ROWS_PER_PAGE; ++i)
        {
            int rowIndex = i / MAX_COLS_PER_PAGE;
            int colIndex = i % MAX_COLS_PER_PAGE;
            // The fallback label is "page-slot" (both one-based); it is replaced by the stage's
            // own label when the world has a stage in this slot.
            string button_suffix = string.Format("{0}-{1}", forPage+1, i + 1);
            if (i < GameManager.instance.Worlds[forPage].Stages.Count)
                button_suffix =  GameManager.instance.Worlds[forPage].Stages[i].Label;

            Vector2 scaleCorrection = Vector2.zero, buttonCenter = Vector2.zero;

            // A single row is centred on the actual stage count; e.g. 4 stages shift by -1.5
            // cells, which puts columns at -1.5, -0.5, 0.5 and 1.5. Otherwise the full six columns
            // are centred (-2.5 cells) and the rows are centred vertically.
            if (rowIndex == 0 && numRows == 1)
                scaleCorrection = new Vector2(-buttonSize.x * ((numStagesToDisplay - 1) / 2.0f), 0);
            else 
                scaleCorrection = new Vector2(-buttonSize.x * (MAX_COLS_PER_PAGE / 2.0f - 0.5f), buttonSize.y * (numRows - 1) / 2.0f);

            // Columns step right and rows step down from the corrected origin.
            buttonCenter = new Vector2(buttonSize.x * colIndex, -buttonSize.y * rowIndex);

            Vector2 finalPosition = m_LevelButtonAreaOffset + scaleCorrection + buttonCenter;
			finalPosition = NNAIGUI.CenterOffsetToViewport(finalPosition);
			
            if (create) {
                // Every slot starts with the locked sprite data; LevelButtonUpdate later sets its
                // status. The border width is five pixels expressed as a fraction of screen
                // height.
                levelSelectButtons[i] =
                    NNAIGUI.AddLevelButton("LB: Stage " + button_suffix + " button", gameObject, sm_main,
                        GUILevelButton.PressedStyle.DEFAULT_PRESSED,
                        button_suffix, Color.white, 0,
                        0.25f, /*borderWidth */ 5.0f / GameManager.instance.ScreenSize.y, Vector2.one, 
                        finalPosition, LevelSelectMenu.kDepth_Button, ls_RegularLockedSpriteData,
                        ls_RegularUnlockedSpriteData, ls_RegularUnlockedPressedSpriteData,
                        ls_LockedSpriteData, GUIButtonSoundType.Confirm);
                m_AllLevelButtons.Add(levelSelectButtons[i]);
            }
            else {
                // The reuse path only renames and moves the button; unhiding and relabelling
                // happen in SlidePage and LevelButtonUpdate.
                levelSelectButtons[i].name = "LB: Stage " + button_suffix + " button";
				levelSelectButtons[i].ViewportPosition = finalPosition;
                levelSelectButtons[i].LabelViewportPosition = finalPosition; 
            }
			
            // This only hides slots; a slot hidden for a smaller world is shown again by SlidePage
            // when a larger world is entered.
            if (i >= GameManager.instance.Worlds[forPage].NumStages)
                levelSelectButtons[i].SetHidden(true);

            // The Hidden check comes first, so Stages[i] is read only for slots within the stage
            // count. The last unlocked button in slot order becomes the default controller
            // selection.
            if (levelSelectButtons[i] != null && !levelSelectButtons[i].Hidden && GameManager.instance.Worlds[forPage].Stages[i].Unlocked) {
                if (!levelSelectButtons[i].gameObject.active)
                    levelSelectButtons[i].gameObject.SetActiveRecursively(true);
                if (mogaMenu != null)
                    mogaMenu.SetObject(rowIndex+1, colIndex, levelSelectButtons[i]);
                lastUnlockedRowIndex = rowIndex+1;
                lastUnlockedColIndex = colIndex;
            }
        }
        // The initial controller selection is made only when the buttons are first created.
        if (create) ControllerSetInitialSelectedButton();
    }

    #region Moga Controller
    /// <summary>
    /// Does nothing unless the controller is enabled. It fills the top and bottom controller rows;
    /// prev and next get placeholder items when they are absent or hidden, e.g. when only one page
    /// exists. It clears firstMogaElementSet so the next layout can pick a starting button.
    /// </summary>
    void MogaInit()
    {
        if(GameManager.mogaEnabled)
        {
            if(mogaMenu == null)
            {
                mogaMenu = new ControllerMenu(MAX_ROWS_PER_PAGE+2, MAX_COLS_PER_PAGE);
            }

            // Back button
            mogaMenu.SetObject(0, 0, backBtn);
            GridItem empty = new GridItem(Direction.RIGHT, Direction.LEFT, Direction.LEFT, Direction.LEFT);
            if(prevBtn != null && !prevBtn.Hidden)
            {
                mogaMenu.SetObject(0, 1, prevBtn);
            }
            else
            {
                mogaMenu.SetObject(0, 1, empty);
            }
            if (nextBtn != null && !nextBtn.Hidden)
            {
                mogaMenu.SetObject(0, 4, nextBtn);
            }
            else
            {
                mogaMenu.SetObject(0, 4, empty);
            }
            //Shop, Achievementes and leaderboard buttons
            mogaMenu.SetObject(0, 5, shopBtn);
            mogaMenu.SetObject(0, 2, empty);
            mogaMenu.SetObject(0, 3, empty);
            mogaMenu.SetObject(4, 0, achievBtn);
            mogaMenu.SetObject(4, 5, leaderBtn);
            mogaMenu.SetObject(4, 1, new GridItem(Direction.RIGHT, Direction.LEFT, Direction.LEFT, Direction.LEFT));
            mogaMenu.SetObject(4, 2, new GridItem(Direction.RIGHT, Direction.LEFT, Direction.LEFT, Direction.LEFT));
            mogaMenu.SetObject(4, 3, new GridItem(Direction.RIGHT, Direction.LEFT, Direction.LEFT, Direction.LEFT));
            mogaMenu.SetObject(4, 4, new GridItem(Direction.RIGHT, Direction.LEFT, Direction.LEFT, Direction.LEFT));

            this.firstMogaElementSet = false;
        }
    }

    /// <summary>
    /// Sets every cell in the three level rows to the neutral item; it relies on MogaInit having
    /// created mogaMenu under the same mogaEnabled flag.
    /// </summary>
    void MogaSetupDefaultGridItems()
    {
        if(GameManager.mogaEnabled)
        {
            for(int j=0; j<MAX_COLS_PER_PAGE; j++)
            {
                mogaMenu.SetObject(1, j, GridItem.neutralGridItem);
                mogaMenu.SetObject(2, j, GridItem.neutralGridItem);
                mogaMenu.SetObject(3, j, GridItem.neutralGridItem);
            }
        }
    }

    /// <summary>
    /// Reads navigation and A or Select only when controller menus are in use and no
    /// controller-connected confirmation is open; both buttons click the selected grid item.
    /// </summary>
    void CheckMogaControllerInput()
    {
        if(GameManager.UseMogaMenus() && MessageReciever.m_ControlsConnectedConfirmation == null) 
        {
            mogaMenu.CheckNavigation();
            if( (AndroidNative.IsAButtonTimedPressed(true, 0.25f)) || 
                AndroidNative.IsSelectButtonTimedPressed(true, 0.25f) )
            {
                mogaMenu.Click();
            }
        }
    }

    /// <summary>
    /// Selects the last unlocked level once per page or reconnect, and only after a layout pass has
    /// recorded one.
    /// </summary>
    void ControllerSetInitialSelectedButton()
    {
        if(GameManager.mogaEnabled && GameManager.mogaConnected 
            && !this.firstMogaElementSet 
            && lastUnlockedRowIndex >= 0 && lastUnlockedColIndex >= 0)
        {
            this.firstMogaElementSet = true;
            Debug.Log("Select initial level list item " + lastUnlockedRowIndex + "x" + lastUnlockedColIndex);
            mogaMenu.SetCurrentControllAt(lastUnlockedRowIndex, lastUnlockedColIndex);
        }
    }
    #endregion Moga Controller

    // Use this for initialization
    void Start()
    {
		// Closes the loading screen first; SetHeaderText still waits on its fade.
		if(Loading.instance != null)
		{
			Loading.instance.Finish();
		}
        AndroidNative.KeepScreenOn(false);
        samsungBuild = NativeExtern.RF_IsSamsungBuild();
        GameObject lskybkg = GameObject.Find("LandSky(Clone)");
        if (lskybkg != null)
            Destroy(lskybkg);
		if(!StringDB.instance.IsEFIGS())
		{
			NativeExtern.UI_FlushView(0);
		}
        
        if (Camera.mainCamera != null)
            GameManager.instance.RegisterAudioListener(Camera.mainCamera.GetComponent<AudioListener>());

        // iPad and other devices use different panel heights and button areas; the three sizes
        // match the one-, two- and three-row layouts.
        if (GameManager.instance.iPad) {
            //set panel offsets and sizes based on how many levels the page has
            m_PanelSizes = new Vector2[3];
            m_PanelSizes[0] = new Vector2(816, 156);
            m_PanelSizes[1] = new Vector2(816, 294);
			m_PanelSizes[2] = new Vector2(816, 428);
			
            m_PanelOffset = new Vector2(0, -42);
            //Calculated from panel size minus unlocked level widget 
            m_LevelButtonAreaSize = new Vector2(815,517);
            m_LevelButtonAreaOffset = new Vector2(0,-45);
        }
        else {
            //set panel offsets and sizes based on how many levels the page has
            m_PanelSizes = new Vector2[3];
            m_PanelSizes[0] = new Vector2(816, 156); // Cols  [6..6]
            m_PanelSizes[1] = new Vector2(816, 292); // Cols [10..12]
            m_PanelSizes[2] = new Vector2(816, 424); // Cols [16..18]
            
            m_PanelOffset = new Vector2(0, -10);
            //Calculated from panel size minus unlocked level widget 
            m_LevelButtonAreaSize = new Vector2(805,430);
            m_LevelButtonAreaOffset = new Vector2(0,-10);
        }

        // The page count is the highest unlocked world index plus one, so locked worlds never get
        // a page.
        MAX_NUM_PAGES = GameManager.instance.GlobalGameData.MaxWorldsUnlocked + 1;

        ls_LockedSpriteData = UIData.instance.ShellTexData("foxfire_lock");

        ls_RegularLockedSpriteData = UIData.instance.ShellTexData("grey_foxfire");
        ls_RegularUnlockedPressedSpriteData = UIData.instance.ShellTexData("blue_foxfire_down");
        ls_RegularUnlockedSpriteData = UIData.instance.ShellTexData("blue_foxfire");

        // A stored page of 0 is treated as "none", so the menu opens on the newest unlocked world;
        // a real visit to page 0 also reopens on the newest world.
        if (GameManager.instance.LastViewedPage == 0)
            m_CurrentPage = GameManager.instance.GlobalGameData.MaxWorldsUnlocked;
		else
			m_CurrentPage = GameManager.instance.LastViewedPage;
		
        // Only a forward change (y greater than x, x not negative) is honoured: the menu opens on
        // world x and then moves to world y on its own. The pair is reset right after, so the
        // request applies once.
        if (GameManager.instance.LevelSelectPageChange.x != GameManager.instance.LevelSelectPageChange.y) {
            if (GameManager.instance.LevelSelectPageChange.x >= 0) {
                if (GameManager.instance.LevelSelectPageChange.y > GameManager.instance.LevelSelectPageChange.x) {
                    m_CurrentPage = GameManager.instance.LevelSelectPageChange.x;
                    m_AutoChangePageTo = GameManager.instance.LevelSelectPageChange.y;
                    m_WillAutoChangePage = true;
                }
            }
        }

        GameManager.instance.LevelSelectPageChange = IntPair.None;

        GameManager.instance.clearDifficultyReductionEffects();

        // The GUI camera is created only when there is neither a main camera nor a cached one;
        // otherwise it is looked up under the "LEVEL SELECT" object.
        float depth = NNAIGUI.GetMaxCameraDepth();
        if (Camera.mainCamera == null && guiCam == null) {
            guiCam = NNAIGUI.CreateGUICamera("Level Select");
        }
        else {
            GameObject camTF = GameObject.Find("LEVEL SELECT");
            if (camTF != null) {
                guiCam = camTF.GetComponentInChildren<Camera>();
            }
        }
        // Placed above every other camera and clearing only depth, so the island display, one step
        // below, stays visible behind the menu.
        guiCam.depth = depth + 1f;
        guiCam.clearFlags = CameraClearFlags.Depth;
        // The menu is parented to the GUI camera so its panels and buttons follow that camera.
        transform.parent = guiCam.transform;
        //Needed for parallax normalization with a depth of -100
        CameraSettings.SetGUIOrthographicSize(guiCam);
        NNAIGUI.SetGUICameraPosition(guiCam);

        if (sm_main == null) {
			// Both sprite managers use render queue 3003, the same queue as the panels.
			sm_main = NNAIGUI.CreateSpriteManager("SM: Level Select", "lo_ui_menus_sprite", gameObject, "LiftOff/Sprite/VertexColorBlend", 3003);
        }
		
        if (sm_facebook == null) {
			sm_facebook = NNAIGUI.CreateSpriteManager("SM: Facebook Select", "lo_ui_menus_facebook", gameObject, "LiftOff/Sprite/VertexColorBlend", 3003);
        }

        /***************** Instantiate All Buttons ******************/
        SetupFlowerPanels();
        
        // One page sprite per page, updated each frame with the zero-based current page.
        pageSpriteSet = new GUIPageSpriteSet(transform, sm_main, MAX_NUM_PAGES, NNAIGUI.HeaderPageSpriteOffset, Vector2.one, Vector2.one * 5.0f, LevelSelectMenu.kDepth_Button, UIData.instance.ShellTexData("levelselect_flower"), UIData.instance.ShellTexData("levelselect_smallflower"));
        
        //Back button (bottom left)
        backBtn = NNAIGUI.AddTextLessButton("Button: Back", gameObject, sm_main,
            GUIButton.LabelStyle.NONE, GUIButton.PressedStyle.DEFAULT_PRESSED,
            Vector2.one, NNAIGUI.BackBtnPos, LevelSelectMenu.kDepth_Button,
            NNAIGUI.BackUpData, NNAIGUI.BackDownData, null, null, GUIButtonSoundType.Back);
        // Enlarges the touch area by 15 units on each axis beyond the sprite bounds.
        backBtn.TouchPadding = new Vector2(15.0f, 15.0f);
        m_AllButtons.Add(backBtn);
        
        //Time back button was added
        m_TimeBackAdded = Time.time;

        //Shop button (bottom right)
        shopBtn = NNAIGUI.AddTextLessButton("Button: Shop", gameObject, sm_main,
            GUIButton.LabelStyle.NONE, GUIButton.PressedStyle.DEFAULT_PRESSED,
            Vector2.one, NNAIGUI.ShopBtnPos, LevelSelectMenu.kDepth_Button,
            NNAIGUI.ShopUpData, NNAIGUI.ShopDownData, null, null, GUIButtonSoundType.Purchase);
        shopBtn.TouchPadding = new Vector2(15.0f, 15.0f);
        m_AllButtons.Add(shopBtn);
        
        //Leaderboard button (top right)
        achievBtn = NNAIGUI.AddTextLessButton("Button: Achievements", gameObject, sm_main,
            GUIButton.LabelStyle.NONE, GUIButton.PressedStyle.DEFAULT_PRESSED,
            Vector2.one, NNAIGUI.AchievBtnPos, LevelSelectMenu.kDepth_Button,
            NNAIGUI.TrophyUpData, NNAIGUI.TrophyDownData, null, null, GUIButtonSoundType.Confirm);
        achievBtn.TouchPadding = new Vector2(15.0f, 15.0f);
        m_AllButtons.Add(achievBtn);
        
        leaderBtn = NNAIGUI.AddTextLessButton("Button: Leaderboard", gameObject, sm_main,
            GUIButton.LabelStyle.NONE, GUIButton.PressedStyle.DEFAULT_PRESSED,
            Vector2.one, NNAIGUI.LeaderBtnPos, LevelSelectMenu.kDepth_Button,
            NNAIGUI.LeaderBUpData, NNAIGUI.LeaderBDownData, null, null, GUIButtonSoundType.Confirm);
        leaderBtn.TouchPadding = new Vector2(15.0f, 15.0f);
        m_AllButtons.Add(leaderBtn);
        
        // The arrows exist only with more than one page; otherwise they stay null, and Update
        // checks them only inside a MAX_NUM_PAGES > 1 branch.
        if (MAX_NUM_PAGES > 1) {
            //Previous page button (left)
            prevBtn = NNAIGUI.AddTextLessButton("Button: Prev Page", gameObject, sm_main,
                GUIButton.LabelStyle.NONE, GUIButton.PressedStyle.DEFAULT_PRESSED,
                Vector2.one, NNAIGUI.CenterOffsetToViewport(NNAIGUI.LeftArrowHeaderOffset), LevelSelectMenu.kDepth_Button,
                UIData.instance.ShellTexData("left_arrow_sml"), UIData.instance.ShellTexData("left_arrow"), null, null, GUIButtonSoundType.Back);
            prevBtn.TouchPadding = m_ArrowTouchPadding;
            m_AllButtons.Add(prevBtn);
			
			//Next page button (right)
            nextBtn = NNAIGUI.AddTextLessButton("Button: Next Page", gameObject, sm_main,
                GUIButton.LabelStyle.NONE, GUIButton.PressedStyle.DEFAULT_PRESSED,
                Vector2.one, NNAIGUI.CenterOffsetToViewport(NNAIGUI.RightArrowHeaderOffset), LevelSelectMenu.kDepth_Button,
                UIData.instance.ShellTexData("right_arrow_sml"), UIData.instance.ShellTexData("right_arrow"), null, null, GUIButtonSoundType.Confirm);
            nextBtn.TouchPadding = m_ArrowTouchPadding;
            m_AllButtons.Add(nextBtn);
        }

        #region Collectibles Popup
        // A non-null result opens the unlock popup, which blocks level clicks until it calls back
        // AlertDismissed; its render queue of 3006 draws it above the 3003 menu sprites.
        string[] unlockedStages = GameManager.instance.GetUnlocks();
        if (unlockedStages != null) {
            m_AlertPopup = new GameObject("Unlocks Popup").AddComponent<EnhancedPopup>();
            m_AlertPopup.Style = PopupLayout.ITEM_UNLOCK;
			m_AlertPopup.RewardSpriteData = unlockedStages;
			m_AlertPopup.RenderQueue = 3006;
			m_AlertPopup.ReturnFunc = "AlertDismissed";
            m_AlertPopup.Parent = this;
			m_InAlertPopup = true;
			if(!StringDB.instance.IsEFIGS())
			{
				// Hides the native header label while the popup covers the screen; AlertDismissed
				// shows it again.
				NativeExtern.UI_SetLabelHidden(0, 0, 1);
			}
        }
        #endregion

        //play music if it isn't playing
        if (!SoundManager.instance.isMusicPlaying()) {
            SoundManager.instance.setMusic("bgm04");
            SoundManager.instance.playMusic();
        }

        // The island view renders just below the GUI camera, and its transition lasts as long as
        // one fade plus one slide (0.125 + 0.5 = 0.625 s).
        m_iDisplay = IslandDisplay.Create();
        m_iDisplay.transform.parent = GameObject.Find("LEVEL SELECT").transform;
        m_iDisplay.CameraDepth = guiCam.depth - 1f;
        m_iDisplay.TransitionTime = MAX_SLIDE_TIME + MAX_FADE_TIME;
        m_iDisplay.StartingPage = m_CurrentPage;
        
        // Ads apply only to players without the full version, and the AdMob banner is skipped on
        // iPad.
        if (!PlayerData.instance.FullVersion) {
            if (!GameManager.instance.iPad) NativeExtern.NUSDK_SetAdMobAds(1);
            NativeExtern.ResumeAdBar();
        }

		if(!StringDB.instance.IsEFIGS())
		{
			StartCoroutine(SetHeaderText());
		}
		
        #region Controller code only
        // Must come before the layout pass below, since that pass clears and fills the controller
        // grid this creates.
        MogaInit();
       #endregion

        int actualCurrentPage = m_CurrentPage;
        // The create pass that builds all 18 level buttons.
        UpdateLevelSelectButtons(actualCurrentPage, true);
        //need to test default positioning
        GameObject playerObj = GameObject.Find("PLAYER");
        if (playerObj != null) {
            // Moves the player object 50000 units along every axis, out of the menu's view.
            playerObj.transform.localPosition -= new Vector3(50000.0f, 50000.0f, 50000.0f);
        }

        // On Samsung builds, updateBar runs immediately and then every 0.5 seconds.
        if (samsungBuild) { InvokeRepeating("updateBar", 0f, MAX_SLIDE_TIME); }
    }
    #endregion

    #region Switching Code
    /// <summary>
    /// Slides the active body panel off screen while the inactive one slides into its place, then
    /// commits switchToPage as the current page, refreshes the button labels and visibility, flips
    /// the active panel and sets FADE_IN. A positive direction moves the current panel left, and
    /// the next one enters from the right.
    /// </summary>
    IEnumerator SlidePage(int direction, float time)
    {
        int nRows_Current = Mathf.CeilToInt(GameManager.instance.Worlds[m_CurrentPage].NumStagesToDisplay / 6.0f) - 1;
        int nRows_Next = Mathf.CeilToInt(GameManager.instance.Worlds[switchToPage].NumStagesToDisplay / 6.0f) - 1;
        nRows_Current = Mathf.Min(nRows_Current, m_PanelSizes.Length-1);
        nRows_Next = Mathf.Min(nRows_Next, m_PanelSizes.Length-1);
        CurrentPanel.ShowAll();
        NextPanel.ShowAll();
        // The incoming panel is resized to the target world's row count before it becomes visible.
        NextPanel.SetSize(m_PanelSizes[nRows_Next]);
      
        float rate = 1.0f / time;
        float step = 0.0f;
        float smoothStep = 0.0f;

        Vector3 currPanelStart = new Vector3(0, 0, 0);
        // The distance is one screen width in world units: ScreenSize.x × aspect × ScreenSize.y /
        // ScreenSize.x reduces to aspect × ScreenSize.y; e.g. a height of 640 at 16:9 gives about
        // 1137.8.
        Vector3 currPanelEnd = new Vector3((direction) * -GameManager.instance.ScreenSize.x * (Screen.width / (float)Screen.height) * GameManager.instance.ScreenSize.y / GameManager.instance.ScreenSize.x, 0, 0);
        Vector3 nextPanelStart = -currPanelEnd;
        Vector3 nextPanelEnd = currPanelStart;

        CurrentPanel.TheTransform.position = currPanelStart;
        NextPanel.TheTransform.position = nextPanelStart;
      
        // step grows by frame time divided by the duration and is eased by SmoothStep, so each
        // panel starts and ends slowly.
        while (step < 1.0f)
        {
            step += Time.deltaTime * rate;
            smoothStep = MathS.SmoothStep(0.0f, 1.0f, step);
            CurrentPanel.SMPosition = Vector3.Lerp(currPanelStart, currPanelEnd, smoothStep);
            NextPanel.SMPosition = Vector3.Lerp(nextPanelStart, nextPanelEnd, smoothStep);
            yield return null;
        }

        // The last frame can overshoot past 1, so both panels are snapped to their exact end
        // positions.
        if (step > 1.0f)
        {
            CurrentPanel.SMPosition = currPanelEnd;
            NextPanel.SMPosition = nextPanelEnd;
        }
		
        // The page only counts as changed here, after the slide; until then m_CurrentPage still
        // refers to the old world.
        m_CurrentPage = switchToPage;
        GameManager.instance.LastViewedPage = m_CurrentPage;

        //update the alpha value of all level buttons before bringing them back
        for (int j = 0; j < levelSelectButtons.Length; ++j) {
            GUILevelButton glb = levelSelectButtons[j];
            // Labels and visibility are set before the fade-in, so the buttons reappear with the
            // new world's stages.
            if (j < GameManager.instance.Worlds[switchToPage].NumStages) {
                glb.m_Label = GameManager.instance.Worlds[switchToPage].Stages[j].Label;
                glb.SetHidden(false);
            } else {
                glb.SetHidden(true);
            }
        }
      
        m_AState = AnimState.FADE_IN;
        m_SlideInProgress = false;
        firstMogaElementSet = false;
        // The panel that just slid in becomes CurrentPanel for the next change.
        m_ActivePanelBodyIndex = (m_ActivePanelBodyIndex == 0) ? 1 : 0;
        
        CurrentPanel.name = "Panel: Body [ACTIVE]";
        NextPanel.name = "Panel: Body [INACTIVE]";
        
        if(!StringDB.instance.IsEFIGS())
		{
			StartCoroutine(SetHeaderText());
		}
    }

    /// <summary>
    /// Fades every level button's sprite alpha from alpha_src to alpha_dst over time seconds, then
    /// sets m_AState to nextStep. On the fade-in the layout is rebuilt before fading; on the
    /// fade-out it is rebuilt after the buttons reach zero alpha, so the jump is never seen.
    /// </summary>
    IEnumerator ChangeToAlpha(float alpha_src, float alpha_dst, float time, AnimState nextStep)
    {
        float step = 0.0f;
        float rate = 1.0f / time;
        float smoothStep = 0.0f;
      
        if (m_AState == AnimState.FADE_IN)
        {
            UpdateLevelSelectButtons(switchToPage);
            LevelButtonUpdate(switchToPage, false);
        }

        while (step < 1.0f)
        {
            step += Time.deltaTime * rate;
            smoothStep = Mathf.SmoothStep(0.0f, 1.0f, step);
            Color color = Color.white;
            color.a = Mathf.Lerp(alpha_src, alpha_dst, smoothStep);
            foreach (GUILevelButton glb in levelSelectButtons)
                glb.SetSpriteColor(color);
            yield return null;
        }
      
        // The loop usually ends with step above 1, so the exact target alpha is applied.
        if (step != 1.0f) {
            foreach (GUILevelButton glb in levelSelectButtons)
                glb.SetSpriteColor(new Color(1.0f, 1.0f, 1.0f, alpha_dst));
        }
      
        if (m_AState == AnimState.FADE_OUT)
        {
            UpdateLevelSelectButtons(switchToPage);
            LevelButtonUpdate(switchToPage, false);
        }
      
        // On the final fade-in the button chosen by AutoChangePage pulses for attention. The state
        // stays FADE_IN until the pulse ends, and Update blocks input while it lasts. The index is
        // reset so the pulse plays once.
        if (m_bIndexToFlash >= 0 && m_bIndexToFlash < levelSelectButtons.Length)
        {
            if (nextStep == AnimState.IDLE)
            {
                GUILevelButton glb = levelSelectButtons[m_bIndexToFlash];
                glb.CallToAttention(0.5f, 2);
                m_bIndexToFlash = -1;
                while (glb != null && glb.CallingToAttention)
                    yield return null;
            }
            else if (nextStep == AnimState.FADE_IN)
            {
                levelSelectButtons[m_bIndexToFlash].m_LabelStatus = GUILevelButton.LabelStatus.SPRITE;
            }  
        }
        // Clearing m_ChangingAlpha together with the new state lets Update start the next phase on
        // its next frame.
        m_AState = nextStep;
        m_ChangingAlpha = false;
    }

    /// <summary>
    /// Waits 0.75 seconds, then starts a normal page jump. DoPageJump does not change
    /// m_CurrentPage, so m_CurrentPage + pgDiff is the target world; its first UNLOCKED stage is
    /// marked to flash, or -1 if none.
    /// </summary>
    IEnumerator AutoChangePage(int pgDiff)
    {
        yield return new WaitForSeconds(0.75f);
        DoPageJump(pgDiff);
        List<Stage> StagesForCurrentWorld = GameManager.instance.GlobalGameData.Worlds[m_CurrentPage + pgDiff].Stages;
        m_bIndexToFlash = StagesForCurrentWorld.FindIndex(s => s.Status == StageStatus.UNLOCKED);
        m_WillAutoChangePage = false;
    }
    #endregion

    //      DRAWING/GUI FUNCTIONS
    #region Misc GUI
    //instead of room tracks use this to draw the panel header
    private void DrawPanelHeader()
    {
        // Only EFIGS languages draw the header as a text mesh; other languages use the native
        // label set by SetHeaderText.
        if (StringDB.instance.IsEFIGS())
        {
            // Creates the mesh once and afterwards assigns new text only when the compare finds a
            // difference.
            if ( m_PanelHeaderSTM == null ) {
                m_PanelHeaderSTM = ShadowedTextMesh.Create("World Name", GlobalDefines.BIG_BIMBO_MESH,
                        StringDB.instance.GetString(GameManager.instance.Worlds[m_CurrentPage].DisplayName),
                        transform, NNAIGUI.HeaderCharacterSize, 
                        Color.white, Color.black, TextAnchor.MiddleCenter);
                m_PanelHeaderSTM.TheTransform.localPosition = new Vector3(NNAIGUI.HeaderTextOffset.x, NNAIGUI.HeaderTextOffset.y, LevelSelectMenu.kDepth_Text);
            } else {
                if ( string.Compare(m_PanelHeaderSTM.Text, GameManager.instance.Worlds[m_CurrentPage].DisplayName)!= 0 ) {
                    m_PanelHeaderSTM.Text = StringDB.instance.GetString(GameManager.instance.Worlds[m_CurrentPage].DisplayName);
                }
            }
        }
    }
    #endregion

    //update function for the bar, should only be called on the galaxy s builds
    private void updateBar()
    {
        // Resumes the ad bar only for non-full-version players while nothing has suspended it; in
        // every other case it suspends the bar.
        if (!PlayerData.instance.FullVersion && !suspendBar) {
            NativeExtern.ResumeAdBar();
		}
        else
            NativeExtern.SuspendAdBar();
    }

    //      Button code
    #region Buttons
    // Update is called once per frame
    void Update()
    {
        // ---- Moga Status Hot Detection ----
        if (GameManager.mogaStatusChanged)
        {
            // When the controller connects, the menu picks a starting button again; when it
            // disconnects, it releases the grid. The change flag is cleared, so this runs once per
            // change.
            if (GameManager.mogaConnected)
            {
                Debug.Log("Update when reconnect");
                this.firstMogaElementSet = false;
                ControllerSetInitialSelectedButton();
            }
            else
            {
                if(this.mogaMenu != null) this.mogaMenu.Release();
            }
            GameManager.mogaStatusChanged = false;
        }
        RenderOSD();

	    if(!MessageReciever.audioStayPaused)
		    SoundManager.instance.checkMusicPlaying();

        DrawPanelHeader();
        m_elapsedTime += Time.deltaTime;

        // The page-change cycle only exists with more than one page. The fade states return early
        // and block all other input; SLIDE does not return, so the rest of Update runs during the
        // slide.
        if (MAX_NUM_PAGES > 1)
        {
            if ( m_AState == AnimState.FADE_OUT ) {                
                if (!m_ChangingAlpha){
                    m_ChangingAlpha = true;
                    StartCoroutine(ChangeToAlpha(1.0f, 0.0f, MAX_FADE_TIME, AnimState.SLIDE));
                }
                return;
            }
            else if ( m_AState == AnimState.SLIDE ) {
                if (!m_SlideInProgress) {
                    m_SlideInProgress = true;
                    StartCoroutine(SlidePage(rDir, MAX_SLIDE_TIME));
                }
            }
            else if ( m_AState == AnimState.FADE_IN ) {
                if (!m_ChangingAlpha){
                    m_ChangingAlpha = true;
                    StartCoroutine(ChangeToAlpha(0.0f, 1.0f, MAX_FADE_TIME, AnimState.IDLE));
                }
                return;  
            }

            // Arrow buttons and the L1/R1 and L2/R2 shoulder buttons each jump one page, but only
            // while idle.
            if (m_AState == AnimState.IDLE) {
 			    if ( GUIButton.Clicked(prevBtn) ) {
                    DoPageJump(-1);
                }
                else if ( GUIButton.Clicked(nextBtn) ) {
                    DoPageJump(1);
                }

                if (AndroidNative.IsL1ButtonTimedPressed(true, 0.25f))
                {
                    DoPageJump(-1);
                }
                else if (AndroidNative.IsR1ButtonTimedPressed(true, 0.25f))
                {
                    DoPageJump(+1);
                }

                if (AndroidNative.IsL2ButtonTimedPressed(true, 0.25f))
                {
                    DoPageJump(-1);
                }
                else if (AndroidNative.IsR2ButtonTimedPressed(true, 0.25f))
                {
                    DoPageJump(+1);
                }
            }
		}
        #region When popup is present (first-time)
        // While the popup is open or during the first second, button states are refreshed but
        // clicks are not read.
        if (m_InAlertPopup || m_elapsedTime < 1f) 
        {
			LevelButtonUpdate(m_CurrentPage, false); //+POPUP
            return;
        }
        #endregion

        // Refreshes button states and reads clicks; a click here loads that stage.
        LevelButtonUpdate(m_CurrentPage, true);

        // While an automatic change is pending, clicks are refused and the remaining input is
        // skipped.
        if (m_WillAutoChangePage)
        {
            LevelButtonUpdate(m_CurrentPage, false);
            if (!m_AutoChangingPage)
            {
                m_AutoChangingPage = true;
                int pageChangeDiff = m_AutoChangePageTo - m_CurrentPage;
                StartCoroutine(AutoChangePage(pageChangeDiff));
            }
            return;
        }

        if (pageSpriteSet != null) {
            pageSpriteSet.DoUpdate(CurrentPage - 1);
        }

        if (m_elapsedTime < 1f) {
            return;
        }
  
        // Back, Start, shop, social and controller input are refused during the fade-in and while
        // the slide runs.
        if (m_AState != AnimState.FADE_IN && !m_SlideInProgress)
        {
            if ( GUIButton.Clicked(backBtn) || Input.GetKeyUp(KeyCode.Backspace) || (GameManager.UseMogaMenus() && AndroidNative.IsBButtonTimedPressed(true, 0.25f)) || AndroidNative.IsBackButtonPressed() )
            {
                // Back presses within 0.5 seconds of the menu appearing are ignored; otherwise the
                // current page is stored before leaving.
                if (m_TimeBackAdded > 0 && Time.time - m_TimeBackAdded > 0.5)
                {
                    GameManager.instance.LastViewedPage = m_CurrentPage;
                    GameManager.instance.Load(2, 1);
                }
            }
            
            if(AndroidNative.IsStartButtonTimedPressed(true, 0.25f))
            {
                string ID = string.Empty;
                // Keeps overwriting ID, so it ends with the last UNLOCKED stage of the newest
                // world; if there is none, Start acts as a click on the selected controller item.
                for(int i = 0; i < GameManager.instance.Worlds[GameManager.instance.GlobalGameData.MaxWorldsUnlocked].NumStages; i++) {
                    if(GameManager.instance.Worlds[GameManager.instance.GlobalGameData.MaxWorldsUnlocked].Stages[i].Status == StageStatus.UNLOCKED) {
                        ID = GameManager.instance.Worlds[GameManager.instance.GlobalGameData.MaxWorldsUnlocked].Stages[i].Id;
                    }
                }

                if(ID != string.Empty) {
                    NativeExtern.SuspendAdBar();
                    this.suspendBar = true;
                    MessageReciever.LoadedLevelID = ID;
                    GameManager.instance.Load(2, ID);
                }
                else {
                    mogaMenu.Click();
                }
            }

            if ( GUIButton.Clicked(shopBtn) ) {
                if (!PlayerData.instance.FullVersion && samsungBuild) {
                    NativeExtern.SuspendAdBar();
                    suspendBar = true;
                }
                GameManager.instance.Load(2, 3);
            }

            if ( GUIButton.Clicked(leaderBtn) ) {
                if (!PlayerData.instance.FullVersion && samsungBuild) {
                    NativeExtern.SuspendAdBar();
                    suspendBar = true;
                }
                // 0 = achievments, 1 = Leaderboards
                LocalSocialDataMenu.initialTab = 1;
                GameManager.instance.Load(2, 5);
            }
            
            if ( GUIButton.Clicked(achievBtn) ) {
                if (!PlayerData.instance.FullVersion && samsungBuild) {
                    NativeExtern.SuspendAdBar();
                    suspendBar = true;
                }
                // 0 = achievments, 1 = Leaderboards
                LocalSocialDataMenu.initialTab = 0;
                GameManager.instance.Load(2, 5);
            }
            
            #region Controller code only
            CheckMogaControllerInput();
            #endregion
        }
    }

    /// <summary>
    /// Wraps the target page; e.g. with 3 pages, current 0 and jump -1 give (0 - 1 + 3) % 3 = 2.
    /// rDir keeps the raw jump, so a wrapped step still slides in the pressed direction.
    /// </summary>
    private void DoPageJump(int jump){
        switchToPage = (m_CurrentPage + jump + MAX_NUM_PAGES) % MAX_NUM_PAGES;
        m_AState = AnimState.FADE_OUT;
        rDir = jump;

        if (m_iDisplay != null)
            m_iDisplay.DoMoveIslandCamera(switchToPage, jump);
    }

    /// <summary>
    /// Starts the page-change cycle toward pageIndex unless the popup is open, the index is
    /// negative, or it is already the current page; the direction comes from comparing the indices.
    /// </summary>
    private void PageButtonUpdate(int pageIndex)
    {
        if(m_InAlertPopup) return;

        //if it was clicked and it's not the current page lets
        //initiate the page change
        if ( pageIndex >= 0 && pageIndex != m_CurrentPage ) {
            switchToPage = pageIndex;
            m_AState = AnimState.FADE_OUT;
            rDir = (pageIndex > m_CurrentPage) ? 1 : -1;
            if (m_iDisplay != null)
                m_iDisplay.DoMoveIslandCamera(switchToPage, rDir);
        }
    }

    /// <summary>
    /// For each slot within the world's stage count, it copies the stage label and status onto the
    /// button, hides secret stages and disables locked ones. When checkClick is true, a click
    /// suspends the ad bar, records the page and loads the stage by Id. Slots past the stage count
    /// are left unchanged.
    /// </summary>
    private void LevelButtonUpdate(int forPage, bool checkClick)
    {
        for (int i = 0; i < levelSelectButtons.Length; ++i)
        {
            GUILevelButton glb = levelSelectButtons[i];
            
            if (i < GameManager.instance.Worlds[forPage].NumStages) {
                Stage iStage = GameManager.instance.Worlds[forPage].Stages[i];

                if (glb != null) {
                    glb.m_Label = iStage.Label;

                    if (iStage.Secret) {
                        glb.SetHidden(true);
                    } else {
                        // The stage status enum is cast directly to the button's integer state, so
                        // the two must keep matching values.
                        glb.StatusState = (int)iStage.Status;
                    }
                    
                    if (iStage.Status == StageStatus.LOCKED) {
                        glb.SetEnabled(false);
                    } else {
                        glb.SetEnabled(true);
                    }

                    if (checkClick && GUILevelButton.Clicked(glb)) {
                        NativeExtern.SuspendAdBar();
                        suspendBar = true;
						
						GameManager.instance.LastViewedPage = m_CurrentPage;
                        MessageReciever.LoadedLevelID = iStage.Id;
                        GameManager.instance.Load(2, iStage.Id);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Slot of the level button to pulse after an automatic page change; -1 means none.
    /// </summary>
    private int m_bIndexToFlash = -1;
    #endregion

    //      Render information on screen
    private void RenderOSD(){
        // Shows the current animation state on screen when menu debug output is on.
        if ( PlayerData.instance.ShowingMenuDebug ) {
            NNAIGUI.DrawOSDString(120, string.Format("[{0}]", m_AState), new Vector2(175.0f, 15.0f), Color.red);
        }
    }
    
    private void GeneratePopup()
    {
    }
    

    private void ToggleScoreDebug(bool enable)
    {
    }

    private void UpdateScoreDebug()
    {
    }
}
