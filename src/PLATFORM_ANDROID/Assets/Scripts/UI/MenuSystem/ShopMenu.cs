/*
 * Runs the in-game shop screen. Start builds the GUI camera, sprite managers, header panel, back
 * and page-arrow buttons and the foxfire counter, and may launch a one-time cutscene. Each frame,
 * Update draws the foxfire balance and any pending gain or loss animation, reads touch, keyboard
 * and controller input, and calls UpdateMenu, which lazily creates the panel for the current
 * ShopState. A shop change passes from ChangeShop through m_ShouldSlidePanel and UpdateMenu to the
 * SlideShopPanel coroutine, which swaps the panels and then deactivates every other panel. Header
 * text comes either from an in-scene ShadowedTextMesh or from NativeExtern label calls, depending
 * on StringDB.IsEFIGS.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using LiftOff.Defs;

using UnityEngine;
using LiftOff;

/*******************************************************************************
** This class constructs the shop menu portion of the game and manages all
** button logic as well as rendering.
*******************************************************************************/
public class ShopMenu : MonoBehaviour
{
    #region Constants
    /// <summary>
    /// Equals the number of ShopState values; ChangeShop wraps indices modulo this, and
    /// m_ShopSections holds one header key per shop.
    /// </summary>
    private const int MAX_SHOPS = 3;
    /// <summary>
    /// Seconds the floating foxfire change text takes to fade before the change is applied to
    /// PlayerData.
    /// </summary>
    private const float MAX_FOXFIRE_UPDATE_TIME = 0.8f;
    /// <summary>
    /// Seconds SlideShopPanel spends moving the old panel out and the new one in.
    /// </summary>
    private const float MAX_PANEL_SLIDE_TIME = 1.0f;
    #endregion

    #region Public Variables
    public bool DEBUG__SHOW_SHOP_CUTSCENE = false;
    public Camera IslandCam;
    public PlayerCharacter PC;
    public SpriteManager sm_main;
    public SpriteManager sm_shop;
    #endregion

    #region Private Variables
    private FlowerPanel m_fHeader;
    private Camera m_GuiCam;
    /// <summary>
    /// Touch margin for both page arrows, larger than the 15 by 15 used for the back button.
    /// </summary>
    private Vector2 m_ArrowTouchPadding = new Vector2(80.0f, 60.0f);
    /// <summary>
    /// Stays zero until Start reads the BACK_PANEL layout size, so the lookup happens once per
    /// instance.
    /// </summary>
    private Vector2 bgSize = Vector2.zero;
    private DimBlock m_DimBlock;

	/// <summary>
	/// Top depth for this menu; Awake derives every static depth layer from it.
	/// </summary>
	public float kStartingIndex;
    /// <summary>
    /// Static, so all ShopMenu instances share these layers. With kStartingIndex 100, Awake gives
    /// panel 100, button 90, text 80, and 30 for the shop panels that UpdateMenu creates.
    /// </summary>
    private static float kDepth_Panel,
                         kDepth_Button,
                         kDepth_Text,
                         kDepth_Next;

    private GUIButton m_BackButton;
    private GUIButton m_LeftArrowButton;
    private GUIButton m_RightArrowButton;

    /// <summary>
    /// Both fields start at FIREWORKS. ChangeShop copies the current state into the previous one
    /// before moving, and UpdateMenu uses the pair to pick the outgoing and incoming panels.
    /// </summary>
    private ShopState m_CurrentState;
    private ShopState m_PreviousState;
    /// <summary>
    /// Indexed by (int)m_CurrentState, so the order must follow the ShopState values.
    /// </summary>
    private readonly String[] m_ShopSections = new String[3]{"ID_SHOP1", "ID_SHOP2", "ID_SHOP3"}; 
    
    private FireworksShopMenu m_FireworksShop;
    private AccessoriesShopMenu m_AccessoriesShop;
    private FoxfireShopMenu m_FoxfireShop;
    /// <summary>
    /// Holds each shop panel UpdateMenu has created; after a slide, every entry except the current
    /// one is deactivated.
    /// </summary>
    private List<GenericShopTemplate> m_Shops = new List<GenericShopTemplate>();
    private Sprite foxfireCreditSprite;

    /// <summary>
    /// Amount shown and applied by UpdateModFoxfire while m_DoIncrementFoxfire is set; both are
    /// written from outside through their properties.
    /// </summary>
    private int m_ModAmount = -1;
    private bool m_DoIncrementFoxfire;
    /// <summary>
    /// Seconds since the change animation began; reset to zero when it completes.
    /// </summary>
    private float m_ElapsedFoxfireUpdateTime;
    /// <summary>
    /// Total vertical drift of the change text over one animation; Update computes it lazily while
    /// it is still below 1.
    /// </summary>
    private float m_FoxfireMaxOffset;
    /// <summary>
    /// True only while SlideShopPanel runs; m_ShouldSlidePanel marks a change that has been
    /// requested but not yet animated.
    /// </summary>
    private bool m_IsSlidingPanel;
    private bool m_ShouldSlidePanel;
    /// <summary>
    /// -1 for forward moves and 1 for backward ones; its sign is the x direction the old panel
    /// leaves toward.
    /// </summary>
    private int m_SlideDirection;

    private CutScenePlayer m_ShopCutscene;
    #endregion

    #region Cutscene Text Fields
    private ShadowedTextMesh m_ShopHeaderSTM;
    #endregion
    #region Strictly Islands
    private IslandDisplay m_iDisplay;
    #endregion

    #region Strictly GameStates
    private GUIPageButtonSet m_PageButtonSet;
    private GUIPageSpriteSet m_PageSpriteSet;
    #endregion

    #region Singleton Objects
    /// <summary>
    /// Assigned in Start, so it is null before the first Start runs.
    /// </summary>
    public static ShopMenu instance = null;
    /// <summary>
    /// Static so later visits reuse the persistent PlayerCharacter created in Start instead of
    /// creating another.
    /// </summary>
    public static PlayerCharacter pcInstance = null;
    #endregion

    #region Static Attributes
    public static Vector2 ffTextOffset = Vector2.zero;
    /// <summary>
    /// Read from NNAIGUI once, when the type initializes; used for both the balance text and the
    /// change-amount text.
    /// </summary>
    public static readonly float CreditsFontSize = NNAIGUI.FoxfireFontScale;
    /// <summary>
    /// Controller element group holding the purchasable items; CheckMogaControllerInput compares
    /// the current group against it.
    /// </summary>
    private static byte socialGrIndex = 2;
    #endregion

    #region Moga Extra
    public FlowerPanel fHeader
    {
        get { return m_fHeader; }
    }

	public Camera GuiCam
	{
		get { return m_GuiCam;	}
	}
    public ControllerMenu mogaMenu;
    #endregion

    #region Properties
    public ShopState CurrentState
    {
        get { return m_CurrentState; }
    }

    public int ModAmount
    {
        get { return m_ModAmount; }
        set { m_ModAmount = value; }
    }

    public bool DoIncrementFoxfire
    {
        get { return m_DoIncrementFoxfire; }
        set { m_DoIncrementFoxfire = value; }
    }

    public bool IsSlidingPanel
    {
        get { return m_IsSlidingPanel; }
        set { m_IsSlidingPanel = value; }
    }

    public bool IsShopReady
    {
        get
        {
            // False from the moment ChangeShop requests a slide until SlideShopPanel clears both
            // flags at the end.
            return !m_ShouldSlidePanel &&
                   !m_IsSlidingPanel;
        }
    }

    public bool ShouldSlidePanel
    {
        get{ return m_ShouldSlidePanel; }
        set{ m_ShouldSlidePanel = value; }
    }

    public CutScenePlayer ShopCutscene
    {
        get { return m_ShopCutscene; }
    }

    public static byte SocialGrIndex
    {
        get
        {
            return socialGrIndex;
        }
    }
    #endregion


    #region Unity Methods
    /// <summary>
    /// Closes any loading screen and sets the static depth layers before Start, which uses them to
    /// place the header text and buttons.
    /// </summary>
    void Awake()
    {
        if (Loading.instance != null)
        {
            Loading.instance.Finish();
        }

        kDepth_Panel = kStartingIndex;
        kDepth_Button = kStartingIndex - 10;
        kDepth_Text = kDepth_Button - 10;
        kDepth_Next = kDepth_Text - 50;
    }

    // Use this for initialization
    void Start()
    {
        // Update later reaches the persistent character through this singleton when leaving the
        // shop.
        instance = this;

        transform.position = Vector3.zero;

        SoundManager.instance.setMusic("bgm04");
        SoundManager.instance.playMusic();
        
        // create the PlayerCharacter that will convey the moods of the Fox
        if (pcInstance == null)
        {
            GameObject pcObject = new GameObject("PLAYER CHARACTER", typeof(PlayerCharacter));
            PC = (PlayerCharacter)pcObject.GetComponent(typeof(PlayerCharacter));
            DontDestroyOnLoad(pcObject);
            pcInstance = PC;
            // The offset is applied only when the character is first created, so visits that reuse
            // pcInstance do not raise the model again.
            PC.FoxModel.transform.position += new Vector3(0.0f, 0.65f, 0.0f);
        }
        else
        {
            PC = pcInstance;
        }
        
        if(PC != null)
        {
            PC.FoxModel.animation.cullingType = AnimationCullingType.BasedOnRenderers;
        }

        // setup GUI Camera
        if(Camera.mainCamera == null ||
           (!Camera.mainCamera.isOrthoGraphic && m_GuiCam == null))
        {
            // A separate GUI camera is made when there is no main camera, or when the main camera
            // is perspective and none exists yet; otherwise the orthographic main camera is
            // reused. Its depth is one above the current maximum, so it renders after the others.
            m_GuiCam = NNAIGUI.CreateGUICamera("Shop");
            m_GuiCam.depth = NNAIGUI.GetMaxCameraDepth() + 1;
        }
        else
        {
            m_GuiCam = Camera.mainCamera;
            m_GuiCam.name = "GUI Cam (Shop)";
        }

        // Added only when missing, because the listener is registered with GameManager below.
        if(m_GuiCam.gameObject.GetComponent<AudioListener>() == null)
        {
            m_GuiCam.gameObject.AddComponent<AudioListener>();
        }

        CameraSettings.SetGUIOrthographicSize(m_GuiCam);
        NNAIGUI.SetGUICameraPosition(m_GuiCam);
        // Renders only objects on the Gui layer.
        m_GuiCam.cullingMask = 1 << Layer.Gui;
        m_GuiCam.transform.parent = transform;
        GameManager.instance.RegisterAudioListener(m_GuiCam.GetComponent<AudioListener>());

        // When IsEFIGS is true, the header is an in-scene shadowed mesh showing the current shop's
        // string; otherwise SetInitialText fills native labels later.
        if(StringDB.instance.IsEFIGS())
        {
            m_ShopHeaderSTM = ShadowedTextMesh.Create("Shop Header", GlobalDefines.BIG_BIMBO_MESH, string.Empty, transform, NNAIGUI.HeaderCharacterSize, Color.white, Color.black, TextAnchor.MiddleCenter);
            m_ShopHeaderSTM.TheTransform.position = new Vector3(NNAIGUI.HeaderTextOffset.x, NNAIGUI.HeaderTextOffset.y, kDepth_Text);
            m_ShopHeaderSTM.Text = StringDB.instance.GetString(m_ShopSections[(int)m_CurrentState]);
        }

        // Scales fonts by screen height over 768; for example, a 1536-pixel-high screen gives 2.0.
        FontManager.GetInstance().globalScale = GameManager.instance.ScreenSize.y / 768.0f;

        // setup sprite managers
        if(sm_main == null)
        {
            // Both sprite managers are public fields and are created only when not already
            // assigned.
            sm_main = NNAIGUI.CreateSpriteManager("SM: Shell", "lo_ui_menus_sprite", gameObject, "LiftOff/Sprite/VertexColorBlend", 3002);
        }

        if (sm_shop == null)
        {
            sm_shop = NNAIGUI.CreateSpriteManager("SM: Shop", "lo_ui_menus_sprite_2", gameObject, "LiftOff/Sprite/VertexColorBlend", 3002);
        }

        if (bgSize == Vector2.zero)
        {
            bgSize = UIData.instance.LayoutSize("lo_ui_pre-shop_coordinates", "BACK_PANEL");
        }

        SetupFlowerPanel();

        m_BackButton = NNAIGUI.AddTextLessButton("Button: Back button", gameObject, sm_main,
                                                 GUIButton.LabelStyle.NONE,
                                                 GUIButton.PressedStyle.DEFAULT_PRESSED,
                                                 Vector2.one, NNAIGUI.BackBtnPos, kDepth_Button, NNAIGUI.BackUpData,
                                                 NNAIGUI.BackDownData, null, null, GUIButtonSoundType.Back);
        m_BackButton.TouchPadding = new Vector2(15.0f, 15.0f);

        Vector2[] leftUp = UIData.instance.ShellTexData("left_arrow");
        Vector2[] leftDown = UIData.instance.ShellTexData("left_arrow_sml");
        Vector2[] rightUp = UIData.instance.ShellTexData("right_arrow");
        Vector2[] rightDown = UIData.instance.ShellTexData("right_arrow_sml");
        Vector2 leftArrowPos = NNAIGUI.CenterOffsetToViewport(NNAIGUI.LeftArrowHeaderOffset);
        Vector2 rightArrowPos = NNAIGUI.CenterOffsetToViewport(NNAIGUI.RightArrowHeaderOffset);

        m_LeftArrowButton = NNAIGUI.AddTextLessButton("Button: Prev Page", gameObject, sm_main,
                                                     GUIButton.LabelStyle.NONE,
                                                     GUIButton.PressedStyle.DEFAULT_PRESSED,
                                                     Vector2.one, leftArrowPos, kDepth_Button, leftDown, leftUp, null,
                                                     null, GUIButtonSoundType.Back);
        m_LeftArrowButton.TouchPadding = m_ArrowTouchPadding;

        m_RightArrowButton = NNAIGUI.AddTextLessButton("Button: Next Page", gameObject, sm_main,
                                                      GUIButton.LabelStyle.NONE,
                                                      GUIButton.PressedStyle.DEFAULT_PRESSED,
                                                      Vector2.one, rightArrowPos, kDepth_Button, rightDown, rightUp, null,
                                                      null, GUIButtonSoundType.Confirm);
        m_RightArrowButton.TouchPadding = m_ArrowTouchPadding;

        Vector2[] fTex = UIData.instance.ShellTexData("foxfire_credits_rightcorner");
        // Removes any earlier credits sprite before adding a new one, so the manager holds a
        // single copy.
        if (foxfireCreditSprite != null)
        {
            sm_main.RemoveSprite(foxfireCreditSprite);
        }
        Vector3 ffPos = (Vector3)NNAIGUI.FoxfireOffset;
        ffPos.z = -50.0f;
        foxfireCreditSprite = NNAIGUI.AddSprite("Foxfire Credits", sm_main, gameObject, fTex[0], fTex[1], ffPos, false);
        
        SetupPageSet();
        #region Strictly Island
		// The island display starts on the world page GameManager last recorded as viewed.
		m_iDisplay = IslandDisplay.Create();
		m_iDisplay.CameraDepth = 1.0f;
		m_iDisplay.SingleWorldIndex = GameManager.instance.LastViewedPage;
		m_iDisplay.RotationSpeedFactor = 0.25f;
        // Logs an analytics event for the shop visit, with the state the game came from as the
        // entry point.
        NativeExtern.Flurry_LogEventWithParam("Shop", "Entry Point", GameManager.instance.PreviousState.ToString());
        #endregion

        if (!StringDB.instance.IsEFIGS())
        {
            // Native labels are filled only after the loading fade is mostly done; see
            // SetInitialText.
            StartCoroutine(SetInitialText());
        }
        #region Strictly Supersonic Acrobat
        #region First Cutscene
        if(!PlayerData.instance.ViewedShopCutscene)
        {
            // The flag is set before the load is attempted, so the cutscene is tried at most once,
            // even when loading fails.
            PlayerData.instance.ViewedShopCutscene = true;

            UnityEngine.Object shopCutsceneText = null;
            // Non-freemium builds load the variant without foxfire.
            bool successfulLoad = RuntimeLoad.AsObject(!NativeExtern.RF_IsFreemium()
                                                       ? "FirstShop_nofoxfire"
                                                       : "FirstShop",
                                                       typeof(TextAsset),
                                                       out shopCutsceneText);

            if(successfulLoad)
            {
                m_ShopCutscene = new GameObject("Cutscene: Shop (First Time)").AddComponent<CutScenePlayer>();
                m_DimBlock = NNAIGUI.CreateDimmedBlock("Shop Cutscene Dim Block",
                                                       100.0f,
                                                       Layer.Cutscene,
                                                       3000, new Color(0.0f, 0.0f, 0.0f, 0.4f),
                                                       m_ShopCutscene.transform);
                // Twice the screen dimensions; for example, 2560 by 1440 on a 1280 by 720 screen.
                m_DimBlock.size = GameManager.instance.ScreenSize * 2.0f;

                StartCoroutine(m_ShopCutscene.PlayScene((TextAsset)shopCutsceneText));

                if(m_BackButton != null)
                {
                    // Update unhides the back button once the cutscene stops playing.
                    m_BackButton.SetHidden(true);
                }
            }
        }

        if(m_ShopCutscene != null && m_ShopCutscene.isPlaying && m_PageButtonSet != null)
        {
            // Stays disabled until Update sees the cutscene finish.
            m_PageButtonSet.Disabled = true;
        }
        #endregion
        #endregion

		DontDestroyOnLoad(instance.PC);

        if(!PlayerData.instance.FullVersion)
        {
            NativeExtern.SuspendAdBar();
        }

        // Passing true also puts the initial selection on the tab-changer cell.
        MogaInit(true);
    }
	/// <summary>
	/// Builds the controller navigation grid only when controller support is enabled. The grid is
	/// created once, and its cells are reassigned on every call, so calling this again refreshes
	/// them. Row 0 holds back, left arrow, a placeholder GridItem and right arrow in columns 0 to
	/// 3.
	/// </summary>
	public void MogaInit(bool setFirstElement = false)
	{
		if(GameManager.mogaEnabled)
        {
            if(mogaMenu == null)
            {
                mogaMenu = new ControllerMenu(6,4);
            }

			//Back Button
			mogaMenu.SetObject(0, 0, m_BackButton);
			mogaMenu.SetObject(0, 1, m_LeftArrowButton);
			mogaMenu.SetObject(0, 3, m_RightArrowButton);
			mogaMenu.SetObject(0, 2, new GridItem(Direction.RIGHT,Direction.LEFT,Direction.RIGHT,Direction.RIGHT));
			
			//Tabs
			mogaMenu.SetTabChanger(1,0);
			
			//Comprar
			GridItem comprar = new GridItem(Direction.RIGHT,Direction.LEFT,Direction.LEFT,Direction.LEFT);
			// A single GridItem instance fills cells (1,1) through (1,3).
			mogaMenu.SetObject(1, 1,comprar);
			mogaMenu.SetObject(1, 2,comprar);
			mogaMenu.SetObject(1, 3,comprar);
			
			if(setFirstElement)
			{
				mogaMenu.SetInitialItem(1,0,false);
			}
		}
	}
	
	/// <summary>
	/// Called at the end of Update on each frame the cutscene branch doesn't return early.
	/// Navigation is ignored while a panel slides or a controller-connected confirmation is
	/// showing.
	/// </summary>
	private void CheckMogaControllerInput()
	{
		if(GameManager.UseMogaMenus() && mogaMenu != null 
		   && !IsSlidingPanel
		   && MessageReciever.m_ControlsConnectedConfirmation == null)
		{
			mogaMenu.CheckNavigation();
			
			// A or Select, with the same 0.25 timing argument used for every controller button in
			// this menu.
			if(AndroidNative.IsAButtonTimedPressed( true,0.25f )
			   || AndroidNative.IsSelectButtonTimedPressed( true,0.25f ))
			{
				// In the item group, the fireworks and accessories shops buy through their own buy
				// path, which requires the selected element to be a ConsumableShopButton; the
				// foxfire shop and all other groups use a plain click.
				if(mogaMenu.CurrentElementsGroup() == SocialGrIndex)
				{
					ConsumableShopButton cto = null;
				 	switch(m_CurrentState)
					{
					case (ShopState.FIREWORKS):
						if(m_FireworksShop != null)
						{
							cto = (ConsumableShopButton)mogaMenu.CurrentElement();
							m_FireworksShop.SetLastCSB(cto);
							m_FireworksShop.ClickBuyButton();
						}
						break;
					case (ShopState.ACCESSORIES):
						if(m_AccessoriesShop != null)
						{
							cto = (ConsumableShopButton)mogaMenu.CurrentElement();
							m_AccessoriesShop.SetLastCSB(cto);
							m_AccessoriesShop.ClickBuyButton();
						}
						break;
					case (ShopState.FOXFIRE):
						if(m_FoxfireShop != null)
						{
							mogaMenu.Click();
						}
						break;
					}
				}
				else
				{
					mogaMenu.Click();
				}
			}
		}
	}
    
    /// <summary>
    /// Expects mogaMenu to exist whenever UseMogaMenus is true, because it is used without a null
    /// check.
    /// </summary>
    public void ControllerSetInitialSelectedButton()
    {
        if(GameManager.UseMogaMenus())
        {
            mogaMenu.SetCurrentControllAt(2,0);
        }
    }

    /// <summary>
    /// Polls once per frame until the loading screen is gone or its fade-out passes 0.85, then
    /// fills the native labels; with no loading screen, it sets them straight away.
    /// </summary>
    private IEnumerator SetInitialText()
    {
        while(Loading.instance != null)
        {
            if(Loading.instance.FadeOutPct > 0.85f)
            {
                break;
            }
            yield return null;
        }

        SetOverlayText();
    }

    // Sets up the menu for different sized pages
    private void SetupPageSet()
    {
        // Freemium builds get a third page for the foxfire shop, matching how ChangeShop skips
        // FOXFIRE otherwise.
        int numPages = NativeExtern.RF_IsFreemium() ? 3 : 2;
        m_PageSpriteSet = new GUIPageSpriteSet(transform, sm_main, numPages, NNAIGUI.HeaderPageSpriteOffset,
                                               Vector2.one, 5.0f * Vector2.one, kDepth_Button,
                                               UIData.instance.ShellTexData("levelselect_flower"),
                                               UIData.instance.ShellTexData("levelselect_smallflower"));
    }

    /// <summary>
    /// Creates the header panel only once; later calls keep the existing one.
    /// </summary>
    private void SetupFlowerPanel()
    {
        if(m_fHeader == null)
        {
            m_fHeader = NNAIGUI.SetupFlowerPanel("Panel: Header", gameObject, NNAIGUI.HeaderPanelSize,
                                                 new Vector3(NNAIGUI.HeaderPanelOffset.x, NNAIGUI.HeaderPanelOffset.y, kDepth_Panel),
                                                 3004);
        }
    }

    /// <summary>
    /// Called from Update each frame while m_DoIncrementFoxfire is set. It animates the change text
    /// rising or falling and fading, then applies the change to PlayerData once
    /// MAX_FOXFIRE_UPDATE_TIME has passed.
    /// </summary>
    private void UpdateModFoxfire(int amount)
    {
        #region Display Updating
        m_ElapsedFoxfireUpdateTime += Time.deltaTime;
        // For example, 0.4 s in, displayTime is 0.5, so the text is half transparent and has
        // drifted half of m_FoxfireMaxOffset.
        float displayTime = m_ElapsedFoxfireUpdateTime / MAX_FOXFIRE_UPDATE_TIME;
        float offset = displayTime * m_FoxfireMaxOffset;
        // Zero counts as a gain: it is green, drifts up and is applied through modifyFoxfire.
        bool isPositive = amount >= 0;
        string strOut = Mathf.Abs(amount).ToString();
        Color displayColor = Color.white;
        if(isPositive)
        {
            displayColor = Color.green;
        }
        else
        {
            displayColor = Color.red;
            offset = -offset;
        }

        displayColor.a = 1.0f - displayTime;
        #endregion
        #region Handle Updates and Display
        // On the frame the limit is reached nothing is drawn; the timer resets and the flag
        // clears, so Update stops calling this method.
        if(m_ElapsedFoxfireUpdateTime >= MAX_FOXFIRE_UPDATE_TIME)
        {
            m_ElapsedFoxfireUpdateTime = 0.0f;
            m_DoIncrementFoxfire = false;

            if(isPositive)
            {
                PlayerData.instance.modifyFoxfire(amount);
            }
            else
            {
                // Losses call PayBalance without the amount; only gains pass amount to PlayerData.
                PlayerData.instance.PayBalance();
            }
        }
        else
        {
            // Positioned relative to the balance text that Update draws at FoxfireTextOffset.
            Vector3 foxOffset = NNAIGUI.FoxfireTextOffset + new Vector3(0.0f, offset, 0.0f);
            NNAIGUI.DrawString(0, strOut, foxOffset, CreditsFontSize,
                               BitmapFontHorizontalAlignment.Left,
                               BitmapFontVerticalAlignment.Center, displayColor);
        }
        #endregion
    }

    // Updates the state of the menu
    private void UpdateMenu()
    {
        #region Old Panel Grabbing
        // Runs on every Update outside foxfire purchases. It picks the outgoing panel from
        // m_PreviousState, and it creates or reactivates the incoming panel for m_CurrentState. It
        // then starts a slide when one is requested and none is running.
        GenericShopTemplate oldGST = null;
        switch (m_PreviousState)
        {
            case ShopState.FIREWORKS:
                oldGST = m_FireworksShop;
                break;
            case ShopState.ACCESSORIES:
                oldGST = m_AccessoriesShop;
                break;
            case ShopState.FOXFIRE:
                oldGST = m_FoxfireShop;
                break;
            default:
                break;
        }
        #endregion
        #region New Panel Grabbing
        GenericShopTemplate currGST = null;
        switch (m_CurrentState)
        {
            case ShopState.FIREWORKS:
                if(m_FireworksShop == null)
                {
                    // Panels are created lazily the first time their state becomes current, placed
                    // at the kDepth_Next layer and parented to this menu; a deactivated panel is
                    // reactivated instead.
                    GameObject fwShop = new GameObject("Fireworks Shop");
                    m_FireworksShop = fwShop.AddComponent<FireworksShopMenu>();
                    m_FireworksShop.transform.parent = this.transform;
                    m_FireworksShop.guiCam = m_GuiCam;
                    m_FireworksShop.kStartingIndex = kDepth_Next;
                    m_FireworksShop.HasTabs = true;
                    m_FireworksShop.HasCustomLayout = false;
                    m_Shops.Add(m_FireworksShop);
                }
                else if(!m_FireworksShop.gameObject.active)
                {
                    m_FireworksShop.gameObject.SetActiveRecursively(true);
                }
                currGST = m_FireworksShop;
                break;
            case ShopState.ACCESSORIES:
                if(m_AccessoriesShop == null)
                {
                    GameObject accShop = new GameObject("Accessories Shop");
                    m_AccessoriesShop = accShop.AddComponent<AccessoriesShopMenu>();
                    m_AccessoriesShop.transform.parent = this.transform;
                    m_AccessoriesShop.guiCam = m_GuiCam;
                    m_AccessoriesShop.kStartingIndex = kDepth_Next;
                    m_AccessoriesShop.HasTabs = true;
                    m_AccessoriesShop.HasCustomLayout = false;
                    m_Shops.Add(m_AccessoriesShop);
                }
                else if(!m_AccessoriesShop.gameObject.active)
                {
                    m_AccessoriesShop.gameObject.SetActiveRecursively(true);
                }
                currGST = m_AccessoriesShop;
             break;
            case ShopState.FOXFIRE:
                if(m_FoxfireShop == null)
                {
                    GameObject ffShop = new GameObject("Foxfire Shop");
                    m_FoxfireShop = ffShop.AddComponent<FoxfireShopMenu>();
                    m_FoxfireShop.transform.parent = this.transform;
                    m_FoxfireShop.guiCam = m_GuiCam;
                    m_FoxfireShop.kStartingIndex = kDepth_Next;
                    // Unlike the other two shops, the foxfire shop has no tabs and uses a custom
                    // layout.
                    m_FoxfireShop.HasTabs = false;
                    m_FoxfireShop.HasCustomLayout = true;
                    m_Shops.Add(m_FoxfireShop);
                }
                else if(!m_FoxfireShop.gameObject.active)
                {
                    m_FoxfireShop.gameObject.SetActiveRecursively(true);
                }
                currGST = m_FoxfireShop;
                break;
            default:
                break;
        }
        #endregion

        // SlideShopPanel sets m_IsSlidingPanel before its first yield, so each request starts only
        // one coroutine even though this check runs every frame.
        if(m_ShouldSlidePanel && !m_IsSlidingPanel)
        {
            if (!StringDB.instance.IsEFIGS())
            {
                // Hides native labels 0 through 12 during the slide; SetOverlayText sets them
                // again when it ends.
                for(int i = 0; i < 13; ++i)
                {
                    NativeExtern.UI_SetLabelHidden(2, i, 1);
                }
            }

            StartCoroutine(SlideShopPanel(oldGST, currGST, MAX_PANEL_SLIDE_TIME));
        }
    }

    /// <summary>
    /// Moves both panels across the screen over the given time, then leaves only the incoming panel
    /// active and refreshes header text and controller navigation.
    /// </summary>
    private IEnumerator SlideShopPanel(GenericShopTemplate oldGST, GenericShopTemplate currGST,
    								   float time)
    {
        // Both panels must be non-null; the outgoing one exists because UpdateMenu created it
        // while its state was current.
        currGST.ClearLast();
        oldGST.UpdateButtonsVisibility(false);

        m_IsSlidingPanel = true;
        oldGST.PanelMoved();
        
        float step = 0.0f;
        float rate = 1.0f / time;
        float smoothStep = 0.0f;
        while(step < 1.0f)
        {
            // For example, with time 1.0, a 1280-wide screen and a forward move (direction -1),
            // the old panel goes from 0 to -2560 and the new one from 2560 to 0, eased by
            // SmoothStep.
            step += Time.deltaTime * rate;
            smoothStep = Mathf.SmoothStep(0.0f, 1.0f, step);
            
            float swappedXPos = Mathf.Lerp(0.0f, 
                    					   m_SlideDirection * Screen.width * 2,
                    					   smoothStep);
            Vector3 swappedPos = new Vector3(swappedXPos, 0.0f, 0.0f);
            oldGST.UpdatePlacement(swappedPos);
            
            float currXPos = Mathf.Lerp(-m_SlideDirection * Screen.width * 2, 
                    					0.0f, 
                    					smoothStep);
            Vector3 currPos = new Vector3(currXPos, 0.0f, 0.0f);
            currGST.UpdatePlacement(currPos);
            
            yield return null;
        }
        
        // The last frame usually overshoots 1, so both placements are snapped to their exact end
        // positions.
        if(step > 1.0f)
        {
            oldGST.UpdatePlacement(new Vector3(m_SlideDirection * Screen.width * 2, 0.0f, 0.0f));
            currGST.UpdatePlacement(new Vector3(0.0f, 0.0f, 0.0f));
        }
        
        m_ShouldSlidePanel = false;
        m_IsSlidingPanel = false;


        oldGST.ClearLast();
        currGST.UpdateButtonsVisibility(true);
        // Only the current shop stays active with its preview camera enabled.
        m_Shops.FindAll(o => o != currGST)
               .ForEach(o =>
                        {
                            o.gameObject.SetActiveRecursively(false);
                            if(o.PreviewCamera != null)
                            {
                                o.PreviewCamera.enabled = false;
                            }
                        });

        if(currGST.PreviewCamera != null)
        {
            currGST.PreviewCamera.enabled = true;
        }

        // Overlay labels and the header switch to the new shop only after the slide completes.
        SetOverlayText();

        if(StringDB.instance.IsEFIGS() && m_ShopHeaderSTM != null)
        {
            m_ShopHeaderSTM.Text = StringDB.instance.GetString(m_ShopSections[(int)m_CurrentState]);
        }

        currGST.FinishedSliding = true;
        currGST.UpdateMogaMenu();
    }

    /// <summary>
    /// Does nothing when IsEFIGS is true. Otherwise it sets header label (0,0) to the current
    /// shop's key, plus that shop's own labels.
    /// </summary>
    public void SetOverlayText()
    {
        if(!StringDB.instance.IsEFIGS())
        {
            switch(m_CurrentState)
            {
                case(ShopState.FIREWORKS):
                    NativeExtern.UI_SetLabelText(2, 0, "ID_SHOP1A");
                    NativeExtern.UI_SetLabelText(2, 1, "ID_SHOP1B");
                    NativeExtern.UI_SetLabelText(2, 2, "ID_SHOP1C");
                    NativeExtern.UI_SetLabelText(0, 0, "ID_SHOP1");
                    break;
                case(ShopState.ACCESSORIES):
                    NativeExtern.UI_SetLabelText(2, 3, "ID_SHOP2A");
                    NativeExtern.UI_SetLabelText(2, 4, "ID_SHOP2B");
                    NativeExtern.UI_SetLabelText(2, 5, "ID_SHOP2C");
                    NativeExtern.UI_SetLabelText(2, 6, "ID_SHOP2D");
                    NativeExtern.UI_SetLabelText(2, 7, "ID_SHOP2E");
                    NativeExtern.UI_SetLabelText(0, 0, "ID_SHOP2");
                    break;
                case(ShopState.FOXFIRE):
                    NativeExtern.UI_SetLabelText(0, 0, "ID_SHOP3");
                    // Only the foxfire state unhides labels here, namely 8 to 11.
                    NativeExtern.UI_SetLabelHidden(2, 8, 0);
                    NativeExtern.UI_SetLabelHidden(2, 9, 0);
                    NativeExtern.UI_SetLabelHidden(2, 10, 0);
                    NativeExtern.UI_SetLabelHidden(2, 11, 0);
                    break;
                default:
                    break;
            }
        }
    }
    
    /// <summary>
    /// The forced mode is used while the cutscene object exists: indicators refresh, but no shop
    /// change is triggered.
    /// </summary>
    private void UpdatePageButtons(bool forced)
    {
        // Swapping button count will occur within the panel swap
        if(m_PageButtonSet != null)
        {
            int oldIdx = (int)m_CurrentState;
            // A negative result, or one equal to oldIdx, means no new page was chosen.
            int newIdx = m_PageButtonSet.DoUpdate(oldIdx, forced);
            if(newIdx >= 0 && newIdx != oldIdx)
            {
                m_CurrentState = (ShopState)oldIdx;

                if(!forced)
                {
                    // The page difference becomes the step; for example, page 0 to page 2 gives
                    // step 2, and (0+2+3)%3 = 2.
                    ChangeShop(newIdx - oldIdx);
                }
            }
        }

        if(m_PageSpriteSet != null)
        {
            int currIdx = (int)m_CurrentState;
            // Keeps the page indicator in step with m_CurrentState every frame.
            m_PageSpriteSet.DoUpdate(currIdx, forced);
        }
    }

    /// <summary>
    /// Forced, so pending shop changes are not applied before moving.
    /// </summary>
    private void NextShop()
    {
        ChangeShop(1, true);
    }

    private void ChangeShop(int step)
    {
        ChangeShop(step, false);
    }

    /// <summary>
    /// Ignored while a slide is running. Otherwise it records the previous state, picks the slide
    /// direction, wraps the index and requests a slide, which UpdateMenu picks up on the same
    /// frame.
    /// </summary>
    private void ChangeShop(int step, bool forced)
    {
        if(m_IsSlidingPanel)
        {
            return;
        }
        m_PreviousState = m_CurrentState;
        int currIdx = (int)m_CurrentState;
        if(step > 0)
        {
            m_SlideDirection = -1;
        }
        else
        {
            m_SlideDirection = 1;
        }
        // From FOXFIRE with step 1: (2+1+3)%3 = 0; from FIREWORKS with step -1: (0-1+3)%3 = 2. The
        // result stays non-negative only while step is at least -MAX_SHOPS.
        currIdx = (currIdx + step + MAX_SHOPS) % MAX_SHOPS;
        // Non-freemium builds skip FOXFIRE by applying the step again: from FIREWORKS with -1,
        // index 2 becomes 1, ACCESSORIES.
        if(!NativeExtern.RF_IsFreemium() && currIdx == (int)ShopState.FOXFIRE)
        {
            currIdx = (currIdx + step + MAX_SHOPS) % MAX_SHOPS;
        }

        m_CurrentState = (ShopState)currIdx;
        // Unforced moves commit pending changes in the fireworks and accessories shops before
        // leaving them.
        if(!forced)
        {
            if(m_FireworksShop != null)
            {
                m_FireworksShop.ApplyChanges();
            }

            if(m_AccessoriesShop != null)
            {
                m_AccessoriesShop.ApplyChanges();
            }
        }
        m_ShouldSlidePanel = true;
    }

    // Update is called once per frame
    void Update()
    {
        #region Check Current Audio
        if(!MessageReciever.audioStayPaused)
        {
            SoundManager.instance.checkMusicPlaying();
        }
        #endregion
        #region Foxfire Display Handling
        // The balance is drawn every frame, including during purchases and cutscenes.
        NNAIGUI.DrawStringWithShadow(0,
                                     PlayerData.instance.Foxfire.ToString(),
                                     NNAIGUI.FoxfireTextOffset,
                                     CreditsFontSize,
                                     BitmapFontHorizontalAlignment.Left,
                                     BitmapFontVerticalAlignment.Center,
                                     Color.white);

        if(m_DoIncrementFoxfire)
        {
            // Computed on the first animation frame from the height of the digit '1' in font 1,
            // times screen height and CreditsFontSize, halved.
            if(m_FoxfireMaxOffset < 1.0f)
            {
                m_FoxfireMaxOffset = FontManager.GetInstance().GetFont(1).GetCharHeight('1')
                                    * GameManager.instance.ScreenSize.y
                                    * CreditsFontSize / 2.0f;
            }
            UpdateModFoxfire(m_ModAmount);
        }
        #endregion

        // During a foxfire purchase, input handling, panel updates and cutscene handling are
        // skipped; only the controller check after this block still runs.
        if(!FoxfireShopMenu.purchasing)
        {
            #region Back tracking prevention
            if(!GameManager.mogaActiveDialog)
            {
                AndroidNative.IsBButtonTimedPressed(true, 0.25f);
                AndroidNative.IsL1ButtonTimedPressed(true, 0.25f);
                AndroidNative.IsR1ButtonTimedPressed(true, 0.25f);
                AndroidNative.IsL2ButtonTimedPressed(true, 0.25f);
                AndroidNative.IsR2ButtonTimedPressed(true, 0.25f);
                AndroidNative.IsStartButtonTimedPressed(true, 0.25f);
            }

            #endregion

            #region Cutscene Updating
            if(m_ShopCutscene != null)
            {
                // While the cutscene object exists, these buttons are only polled, so no back
                // action, start action or page change can happen.
                if(!MessageReciever.m_ControlsConnectedConfirmation)
                {
                    AndroidNative.IsBButtonTimedPressed(true, 0.25f);
                    AndroidNative.IsL1ButtonTimedPressed(true, 0.25f);
                    AndroidNative.IsR1ButtonTimedPressed(true, 0.25f);
                    AndroidNative.IsL2ButtonTimedPressed(true, 0.25f);
                    AndroidNative.IsR2ButtonTimedPressed(true, 0.25f);
                    AndroidNative.IsStartButtonTimedPressed(true, 0.25f);
                }
            }
            #endregion
            else
            {
                #region Controller Navigation
                // The Start button leaves for gameplay: pending changes are applied and saved,
                // native view 2 is detached when IsEFIGS is false, and a stage is loaded.
                if(GameManager.UseMogaMenus() && AndroidNative.IsStartButtonTimedPressed(true,0.25f))
                {
                    if(m_FireworksShop != null)
                    {
                        m_FireworksShop.ApplyChanges();
                        m_FireworksShop.ClearLast();
                    }
                                
                    if(m_AccessoriesShop != null)
                    {
                        m_AccessoriesShop.ApplyChanges();
                        m_AccessoriesShop.ClearLast();
                    }

                    ShopData.instance.SaveData();
                    PlayerPrefs.Save();

                    if (!StringDB.instance.IsEFIGS())
                    {
                        NativeExtern.UI_DetachView(2);
                    }

                    // The character survives scene loads, so it is moved to x -1000 before
                    // leaving.
                    ShopMenu.instance.PC.transform.position = new Vector3(-1000,0,-0.5f);
                    
                    string StageIdCache = string.Empty;
                    // Keeps the Id of the last unlocked stage in the highest unlocked world; for
                    // example, if stages 1 and 3 are unlocked, stage 3 is loaded.
                    for(int i = 0; i < GameManager.instance.Worlds[GameManager.instance.GlobalGameData.MaxWorldsUnlocked].NumStages; ++i)
                    {
                        if(GameManager.instance.Worlds[GameManager.instance.GlobalGameData.MaxWorldsUnlocked].Stages[i].Status == StageStatus.UNLOCKED)
                        {
                            StageIdCache = GameManager.instance.Worlds[GameManager.instance.GlobalGameData.MaxWorldsUnlocked].Stages[i].Id;	
                        }
                    }
                    
                    if(StageIdCache != string.Empty)
                    {
                        NativeExtern.SuspendAdBar();
                        MessageReciever.LoadedLevelID = StageIdCache;
                        GameManager.instance.Load(1,StageIdCache);
                    }
                    else
                    {
                        // With no unlocked stage found, the Start press becomes a click on the
                        // controller menu.
                        mogaMenu.Click();
                    }
                }
                #endregion
                #region Back Tracking
                // Back can come from the on-screen button, Backspace, controller B or the Android
                // back button, and is ignored while the connection confirmation shows. It saves
                // the same way as Start, then returns to the previous game state.
                if(((MessageReciever.m_ControlsConnectedConfirmation == null) &&
                    ((m_BackButton != null && GUIButton.Clicked(m_BackButton)) || 
                    Input.GetKeyUp(KeyCode.Backspace) ||
                    (GameManager.UseMogaMenus() && AndroidNative.IsBButtonTimedPressed(true, 0.25f))||
                    AndroidNative.IsBackButtonPressed())))             
                {
                    if(m_FireworksShop != null)
                    {
                        m_FireworksShop.ApplyChanges();
                        m_FireworksShop.ClearLast();
                    }
                                
                    if(m_AccessoriesShop != null)
                    {
                        m_AccessoriesShop.ApplyChanges();
                        m_AccessoriesShop.ClearLast();
                    }

                    ShopData.instance.SaveData();
                    PlayerPrefs.Save();

                    if (!StringDB.instance.IsEFIGS())
                    {
                        NativeExtern.UI_DetachView(2);
                    }

                    ShopMenu.instance.PC.transform.position = new Vector3(-1000,0,-0.5f);
                    
                    GameManager.instance.LoadPrevious();
                }
                #endregion
                #region Page Swapping Button Inputs
                else if(MessageReciever.m_ControlsConnectedConfirmation == null &&
                        m_LeftArrowButton != null &&
                        (GUIButton.Clicked(m_LeftArrowButton) || 
                         (GameManager.UseMogaMenus() && AndroidNative.IsL1ButtonTimedPressed(true, 0.25f))||
                         (GameManager.UseMogaMenus() && AndroidNative.IsL2ButtonTimedPressed(true, 0.25f))))
                {
                    // Because of the else-if chain, only one of back, left and right acts per
                    // frame; left or L1/L2 moves one shop back.
                    ChangeShop(-1);
                }
                else if(MessageReciever.m_ControlsConnectedConfirmation == null &&
                        m_RightArrowButton != null &&
                        (GUIButton.Clicked(m_RightArrowButton) ||
                         (GameManager.UseMogaMenus() && AndroidNative.IsR1ButtonTimedPressed(true, 0.25f))||
                         (GameManager.UseMogaMenus() && AndroidNative.IsR2ButtonTimedPressed(true, 0.25f))))
                {
                    ChangeShop(1);
                }
                #endregion
            }
            // Also runs while the cutscene plays, so the first panel is created behind it.
            UpdateMenu();

            #region Cutscene Update
            if(m_ShopCutscene != null)
            {
                // Forced, so page indicators track the state without changing shops.
                UpdatePageButtons(true);
                if(!m_ShopCutscene.isPlaying)
                {
                    // Once the cutscene stops, the dim block goes, each created shop is told, the
                    // player object is destroyed, and the back and page buttons return.
                    if(m_DimBlock != null)
                    {
                        Destroy(m_DimBlock);
                        m_DimBlock = null;
                    }

                    if(m_FireworksShop != null)
                    {
                        m_FireworksShop.ShopCutsceneFinished();
                    }

                    if(m_AccessoriesShop != null)
                    {
                        m_AccessoriesShop.ShopCutsceneFinished();
                    }

                    if(m_FoxfireShop != null)
                    {
                        m_FoxfireShop.ShopCutsceneFinished();
                    }

                    Destroy(m_ShopCutscene.gameObject);
                    m_ShopCutscene = null;

                    if(m_BackButton != null)
                    {
                        m_BackButton.SetHidden(false);
                    }

                    if(m_PageButtonSet != null)
                    {
                        m_PageButtonSet.Disabled = false;
                    }
                }
                // This return skips CheckMogaControllerInput on every frame the cutscene object
                // exists.
                return;
            }

            #endregion
            else
            {
                #region GUI Updates
                UpdatePageButtons(false);
                #endregion
            }
        }
        
        CheckMogaControllerInput();
    }
    #endregion

    /// <summary>
    /// The values double as indices into m_ShopSections, the page sets and ChangeShop's modulo
    /// arithmetic, so they must stay 0, 1 and 2 in this order.
    /// </summary>
    public enum ShopState
    {
        FIREWORKS = 0,
        ACCESSORIES = 1,
        FOXFIRE = 2,
    }
}
