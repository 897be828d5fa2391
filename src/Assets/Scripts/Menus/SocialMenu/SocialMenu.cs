/*
 * Runs the social sharing menu, which holds one Facebook page and, when the device reports
 * Twitter, one Twitter page, with a header, back and arrow buttons, a page indicator and a
 * rotating island backdrop. Awake picks the page count and the depth layers; Start builds the GUI
 * camera and widgets and picks the first page from the static socialTypeNeeded. Each Update reads
 * touch, keyboard and controller input and calls ChangeShop, which only records a pending page
 * change. UpdateMenu then creates or reactivates the target page and starts the SlideShopPanel
 * coroutine. While the slide runs, m_IsSlidingPanel blocks any further page change.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using LiftOff.Social;

public class SocialMenu : MonoBehaviour {

	
	#region Public Variables
	
	/// <summary>
	/// The enum values double as page indexes: they index m_ShopSections and are cycled with modulo
	/// MAX_SHOPS in ChangeShop, so FACEBOOK must stay 0 and TWITTER 1.
	/// </summary>
	public enum SocialState{
		FACEBOOK,
		TWITTER
	}
	
	public static new SocialMenu instance = null;
	/// <summary>
	/// Read in Start to choose the opening page, so it has to be set before this menu is created.
	/// </summary>
	public static LiftOff.Social.SocialType socialTypeNeeded;

	public LiftOff.Social.SocialType Social;
	public Camera IslandCam;
	
	public PlayerCharacter PC;
	
	public SpriteManager sm_main;
	public SpriteManager sm_shop;
	
	private FlowerPanel m_fHeader = null;
	private Camera m_GuiCam;
	private Vector2 bgSize;
	
	#endregion
	
	#region Private Variables
	
	private DimBlock m_DimBlock = null;

	public float kStartingIndex;
	/// <summary>
	/// The depth fields are static but derived from the instance's kStartingIndex in Awake. With
	/// kStartingIndex 0 they become panel 0, button -10, text -20 and child shop panels -70, so
	/// each later layer sits closer to the GUI camera.
	/// </summary>
	private static float kDepth_Panel;
	private static float kDepth_Button;
	private static float kDepth_Text;
	private static float kDepth_Next;
	private const float MAX_PANEL_SLIDE_TIME = 1f;
	/// <summary>
	/// String keys for the header, indexed by (int)m_CurrentState.
	/// </summary>
	private readonly string[] m_ShopSections = new string[]{"ID_SOCIAL1", "ID_SOCIAL2"};
	/// <summary>
	/// Overwritten in Awake with 2 or 1, and used as the modulus when cycling pages and as the page
	/// indicator count.
	/// </summary>
	private int MAX_SHOPS = 2;
	
	private GUIButton m_BackButton = null;
	private GUIButton m_LeftArrowButton = null;
	private GUIButton m_RightArrowButton = null;
	
	private SocialState m_CurrentState = SocialState.FACEBOOK;
	private SocialState m_PreviousState = SocialState.FACEBOOK;
	
	/// <summary>
	/// Every shop page created so far, kept so that SlideShopPanel can deactivate all pages except
	/// the current one.
	/// </summary>
	private System.Collections.Generic.List<GenericSocialTemplate> m_Shops = new System.Collections.Generic.List<GenericSocialTemplate>();
	private FacebookSocialMenu m_FacebookShop = null;
	private TwitterSocialMenu m_TwitterShop = null;
	
	private Sprite foxfireCreditSprite = null;
	
	private bool m_IsSlidingPanel = false;
	/// <summary>
	/// m_ShouldSlidePanel marks a requested page change that has not yet been animated, and
	/// m_IsSlidingPanel is true while the animation runs. m_SlideDirection is -1 for a forward
	/// change and 1 for a backward one.
	/// </summary>
	private bool m_ShouldSlidePanel = false;
	private int m_SlideDirection = 0;
	
	#endregion
	
	#region NNAIGUI Variables
	
	/// <summary>
	/// Extra hit area around the small arrow sprites, so a touch near an arrow still counts as a
	/// press.
	/// </summary>
	private Vector2 m_ArrowTouchPadding = new Vector2(80f, 60f);
	
	// This is a shop header stuff
	private ShadowedTextMesh m_ShopHeaderSTM = null;
	
	#endregion
	
	#region TALVOTRAIslandDisplay Variables

	private IslandDisplay m_iDisplay;
	
	#endregion
	
	#region Moga Controller Variables
	/// <summary>
	/// Menu for modern  controller navigation
	/// </summary>
	public ControllerMenu mogaMenu =null;
	static public UnityEngine.Vector2 ffTextOffset = UnityEngine.Vector2.zero;
	static public readonly float CreditsFontSize = NNAIGUI.FoxfireFontScale;
	
	/// <summary>
	/// Controller group index whose elements are cast to ConsumableSocialButton in
	/// CheckMogaControllerInput.
	/// </summary>
	private static byte socialGrIndex = 2;
	#endregion
	
	#region NNAIGUI Variables
	
	private GUIPageButtonSet m_PageButtonSet = null;
	private GUIPageSpriteSet m_PageSpriteSet = null;
	
	#endregion
	
	#region Getters/Setters
	
	public FlowerPanel fHeader
	{
		get { return m_fHeader; }
	}
	
	public Camera GuiCam
	{
		get { return m_GuiCam; }
	}
	
	public SocialState CurrentState
	{
		get { return m_CurrentState; }
	}
	
	public bool IsSlidingPanel
	{
		get { 
			return m_IsSlidingPanel; 
		}
		set {
			m_IsSlidingPanel = value; 
		}
	}
	
	public bool IsShopReady
	{
		// True only when no page change is pending and none is animating.
		get { return !m_ShouldSlidePanel && !m_IsSlidingPanel; }
	}
	
	public bool ShouldSlidePanel
	{
		get { return m_ShouldSlidePanel; }
		set { m_ShouldSlidePanel = value; }
	}
	
	#endregion
	
	
	public static byte SocialGrIndex {
		get {
			return socialGrIndex;
		}
	}
	
	#region MonoBehavior
	
	void Awake ()
	{
		//Find out the count of shops available
		bool n = NativeExtern.HaveTwitter();
		// With Twitter present both pages are available. Otherwise only Facebook is, and Start
		// hides the arrows.
		if(NativeExtern.HaveTwitter())
			MAX_SHOPS= 2;
		else
			MAX_SHOPS= 1;
		//Finish the loader the first time Shop is opened
		if( Loading.instance != null )
			Loading.instance.Finish();
		
		// The depths are set in Awake so they are ready before Start places any widget.
		kDepth_Panel = kStartingIndex;
		kDepth_Button = kStartingIndex - 10;
		kDepth_Text = kDepth_Button - 10;
		kDepth_Next = kDepth_Text - 50f;
	}
	
	// Use this for initialization
	void Start ()
	{
		// The default state is FACEBOOK, so any requested type other than Twitter opens the
		// Facebook page.
		if(socialTypeNeeded == SocialType.SOCIAL_TWITTER)
			m_CurrentState = SocialState.TWITTER;
		instance = this;
		this.transform.position = Vector3.zero;
		SoundManager.instance.setMusic("bgm04");
		SoundManager.instance.playMusic();
		
		if( null != PC)
			PC.FoxModel.animation.cullingType = AnimationCullingType.BasedOnRenderers;
		
		// A dedicated GUI camera is created when there is no main camera, or when the main camera
		// is a perspective camera and no GUI camera exists yet. Otherwise the main camera is
		// reused and renamed. In both cases it ends up rendering only the Gui layer.
		if( Camera.mainCamera==null || (!Camera.mainCamera.isOrthoGraphic && m_GuiCam==null) )
		{
			m_GuiCam = NNAIGUI.CreateGUICamera ("Shop");
			m_GuiCam.depth = NNAIGUI.GetMaxCameraDepth() + 1f;
		}
		else
		{
			m_GuiCam = Camera.mainCamera;
			m_GuiCam.name = "GUI Cam (Shop)";
		}
		// The GUI camera is given an AudioListener if it lacks one, so GameManager can register it
		// as the active listener.
		if( m_GuiCam.GetComponent< AudioListener >() == null )
			m_GuiCam.gameObject.AddComponent< AudioListener >();
		CameraSettings.SetGUIOrthographicSize (m_GuiCam);
		NNAIGUI.SetGUICameraPosition (m_GuiCam);
		m_GuiCam.cullingMask = 1 << Layer.Gui;
		m_GuiCam.transform.parent = this.transform;
		GameManager.instance.RegisterAudioListener( m_GuiCam.GetComponent<AudioListener>());
		
		// set up header text
		if(StringDB.instance.IsEFIGS()){
			m_ShopHeaderSTM = ShadowedTextMesh.Create("Shop Header", 
				GlobalDefines.BIG_BIMBO_MESH, 
				string.Empty, 
				this.transform,
				NNAIGUI.HeaderCharacterSize,
				Color.white, 
				Color.black, 
				TextAnchor.MiddleCenter);
			
			m_ShopHeaderSTM.TheTransform.position = new Vector3(NNAIGUI.HeaderTextOffset.x, NNAIGUI.HeaderTextOffset.y, kDepth_Text);
			m_ShopHeaderSTM.Text = StringDB.instance.GetString(m_ShopSections[(int)m_CurrentState]);
		}
		else{
			switch(CurrentState){
				case SocialState.FACEBOOK:
					NativeExtern.UI_SetLabelText(4 ,5, "ID_SOCIAL1");
					break;
				case SocialState.TWITTER:
					NativeExtern.UI_SetLabelText(4 ,5, "ID_SOCIAL2");
					break;
				default:
					break;
			}
		}
		
		// Scales fonts against a 768-pixel reference height. For example, a 1536-pixel-tall screen
		// gives a scale of 2.
		FontManager.GetInstance().globalScale = GameManager.instance.ScreenSize.y/768f;
		//Create Sprite Managers if they don't exist
		if( null == sm_main )
			sm_main = NNAIGUI.CreateSpriteManager("SM: Shell", "lo_ui_menus_sprite", this.gameObject, "LiftOff/Sprite/VertexColorBlend", 3002);
		if( null == sm_shop )
			sm_shop = NNAIGUI.CreateSpriteManager("SM: Shop", "ui_achievements", this.gameObject, "LiftOff/Sprite/VertexColorBlend", 3002);
		// setup head
		if (Vector2.zero == bgSize) {
			bgSize = UIData.instance.LayoutSize ("lo_ui_pre-shop_coordinates", "BACK_PANEL");
		}
		SetupFlowerPanel();
		
		//Setup Back button
		m_BackButton = NNAIGUI.AddTextLessButton("Button: Back button", this.gameObject, sm_main,
				GUIButton.LabelStyle.NONE, GUIButton.PressedStyle.DEFAULT_PRESSED,
													 Vector2.one, NNAIGUI.BackBtnPos, kDepth_Button,
													 NNAIGUI.BackUpData, NNAIGUI.BackDownData,
													 null, null, GUIButtonSoundType.Back);
		m_BackButton.TouchPadding = new Vector2(15f, 15f);
		Vector2[] tex_Left = UIData.instance.ShellTexData("left_arrow");
		Vector2[] tex_Left_sml = UIData.instance.ShellTexData("left_arrow_sml");
		Vector2[] tex_Right = UIData.instance.ShellTexData("right_arrow");
		Vector2[] tex_Right_sml = UIData.instance.ShellTexData("right_arrow_sml");
		Vector2 leftArrowPos = NNAIGUI.CenterOffsetToViewport(NNAIGUI.LeftArrowHeaderOffset);
		Vector2 rightArrowPos = NNAIGUI.CenterOffsetToViewport(NNAIGUI.RightArrowHeaderOffset);
		
		m_LeftArrowButton = NNAIGUI.AddTextLessButton("Button: Prev Page", this.gameObject, sm_main,
													  GUIButton.LabelStyle.NONE, GUIButton.PressedStyle.DEFAULT_PRESSED,
													  Vector2.one, leftArrowPos, kDepth_Button,
													  tex_Left_sml, tex_Left, 
													  null, null, GUIButtonSoundType.Back);
		m_LeftArrowButton.TouchPadding = m_ArrowTouchPadding;
		
		
		m_RightArrowButton = NNAIGUI.AddTextLessButton("Button: Next Page", this.gameObject, sm_main, 
													   GUIButton.LabelStyle.NONE, GUIButton.PressedStyle.DEFAULT_PRESSED,
													   Vector2.one, rightArrowPos, kDepth_Button,
													   tex_Right_sml, tex_Right, 
													   null, null, GUIButtonSoundType.Confirm);
		m_RightArrowButton.TouchPadding = m_ArrowTouchPadding;
		
		Vector2[] foxName_Tex = UIData.instance.ShellTexData("foxfire_credits_rightcorner");
		// Any existing credit sprite is removed before a new one is added, so the sprite manager
		// holds only one.
		if(foxfireCreditSprite != null)
			sm_main.RemoveSprite(foxfireCreditSprite);
		
		Vector3 foxName_Offset = NNAIGUI.FoxfireOffset;
		foxName_Offset.z = -50;
		
		foxfireCreditSprite = NNAIGUI.AddSprite("Foxfire Credits", sm_main, this.gameObject, foxName_Tex[0], foxName_Tex[1], foxName_Offset, false);
		
		SetupPageSet();
		//Instantiate the islands
		m_iDisplay = IslandDisplay.Create();
		//Island cam MUST HAVE depth LESS than IslandCam in overworld!! If they have the same value it will blink!
		m_iDisplay.CameraDepth = 1f;
		m_iDisplay.SingleWorldIndex = GameManager.instance.LastViewedPage;
		m_iDisplay.RotationSpeedFactor = 0.25f;
		
		NativeExtern.Flurry_LogEventWithParam( "Social Menu", "Entry Point", GameManager.instance.PreviousState.ToString() );

		// In the non-EFIGS branch the native labels are filled only after the loading screen has
		// nearly faded out; see SetInitialText.
		if(StringDB.instance.IsEFIGS() == false){
			
			StartCoroutine( SetInitialText() );
		}
		
		if( !PlayerData.instance.FullVersion )
			NativeExtern.SuspendAdBar();
		
		// With one page there is nothing to cycle to, so both arrows are hidden. ChangeShop can
		// still be reached through the shoulder buttons, but with a modulus of 1 the state stays
		// FACEBOOK.
		if(MAX_SHOPS < 2){
			m_LeftArrowButton.SetHidden(true);
			m_RightArrowButton.SetHidden(true);
		}
		MogaInit();
	}
	/// <summary>
	/// sets UI navigation for controller
	/// </summary>
	private void MogaInit()
	{
		if (GameManager.mogaEnabled == true) {
			//tabs column
			///back                                (0,0)     0
			///left arrow                          (0,1)     1
			///right arrow                         (0,4)     4
			//facebook tab                        (1,0)
			//twitter tab pass                    (2,0)       
			mogaMenu = new ControllerMenu(6, 5);
			mogaMenu.SetObject(0, 0, m_BackButton);
			mogaMenu.SetObject(0, 1, m_LeftArrowButton);
			mogaMenu.SetObject(0, 4, m_RightArrowButton);
			/////
			mogaMenu.SetTabChanger(1, 0);
			GridItem left = new GridItem(Direction.RIGHT, Direction.LEFT, Direction.LEFT, Direction.LEFT);
			GridItem right = new GridItem(Direction.RIGHT, Direction.LEFT, Direction.RIGHT, Direction.RIGHT);
			for(int i = 1; i < 5; i++)
				mogaMenu.SetObject(1,i,left);
			/////
			mogaMenu.SetObject(5, 1, left);
			mogaMenu.SetObject(5, 2, right);
			/////
			mogaMenu.SetObject(5, 0, new GridItem(Direction.DOWN, Direction.DOWN, Direction.UP, Direction.DOWN));
			mogaMenu.SetObject(5, 3, new GridItem(Direction.DOWN, Direction.DOWN, Direction.UP, Direction.DOWN));
			ControllerSetInitialSelectedButton();
		}
	}
	/// <summary>
	/// Checks the controller input and performs navigation inside UI
	/// </summary>
	private void CheckMogaControllerInput()
	{
		if( GameManager.UseMogaMenus() && mogaMenu != null)
		{
			// Input is ignored while the controller-connected confirmation is shown.
			if(MessageReciever.m_ControlsConnectedConfirmation == null)
			{
				mogaMenu.CheckNavigation();
				if(AndroidNative.IsAButtonTimedPressed(true) || AndroidNative.IsSelectButtonTimedPressed(true))
				{
					if( mogaMenu.CurrentElementsGroup() == SocialMenu.SocialGrIndex)
					{
						ConsumableSocialButton current_object = (ConsumableSocialButton)mogaMenu.CurrentElement();
						
						switch(m_CurrentState){
						
						case SocialMenu.SocialState.FACEBOOK:
							if(m_FacebookShop != null){
								m_FacebookShop.PostFacebook(current_object);
							}
							break;
						case SocialMenu.SocialState.TWITTER:
							if(m_TwitterShop != null){
								m_TwitterShop.PostTwitter(current_object);
							}
							break;
						}
					}
					else
						mogaMenu.Click();
				}
			}
		}
	}
	
	/// <summary>
	/// Maps the direction of the last move to a starting control. LEFT selects the left arrow
	/// (0,1), while RIGHT and UP select the right arrow (0,4). NONE is rejected, and DOWN leaves
	/// group and button at -1, so the selection is left unchanged.
	/// </summary>
	public void ControllerSetInitialSelectedButton(Direction lastDirection = Direction.UP)
	{
		if(GameManager.UseMogaMenus() && lastDirection != Direction.NONE)
		{
			int group = -1;
			int button = -1;
			if (lastDirection == Direction.LEFT) 
			{
				group = 0;
				button = 1;
			}
			if (lastDirection == Direction.RIGHT) 
			{
				group = 0;
				button = 4;
			}
			if (lastDirection == Direction.UP) 
			{
				group = 0;
				button = 4;
			}
			Debug.Log (string.Format ("ControllerSetInitialSelectedButton dir={0}", lastDirection));
			if( group != -1 && button != -1)
				mogaMenu.SetCurrentControllAt(group, button);
		}
	}
	
	/// <summary>
	/// Waits one frame at a time until the loading screen is gone or its fade has passed 85%, then
	/// writes the native overlay labels.
	/// </summary>
	private IEnumerator SetInitialText(){
		while(Loading.instance != null){
			
			if( Loading.instance.FadeOutPct > 0.85f){
				break;
			}
			yield return null;
		}
		SetOverlayText();
	}
	
	private void SetupPageSet ()
	{
		// One indicator sprite per available page: with MAX_SHOPS 1 a single flower is shown.
		m_PageSpriteSet = new GUIPageSpriteSet (this.transform, sm_main, MAX_SHOPS, 
												NNAIGUI.HeaderPageSpriteOffset, Vector2.one, 
												(Vector2.one * 5), kDepth_Button,
												UIData.instance.ShellTexData("levelselect_flower"), UIData.instance.ShellTexData("levelselect_smallflower"));
	}

	private void SetupFlowerPanel()
	{
		if( null == m_fHeader )
		{
			m_fHeader = NNAIGUI.SetupFlowerPanel("Panel: Header", this.gameObject, NNAIGUI.HeaderPanelSize,
                new Vector3(NNAIGUI.HeaderPanelOffset.x, NNAIGUI.HeaderPanelOffset.y, kDepth_Panel), 3004);
		}
	}

	/// <summary>
	/// Called every frame while no purchase is running. It resolves the previous and current page
	/// objects and lazily creates the current page, parented here, with the shared GUI camera and
	/// the depth kDepth_Next; an inactive page is reactivated. A slide starts only when a change is
	/// pending and none is running.
	/// </summary>
	private void UpdateMenu()
	{
		GenericSocialTemplate prev_gst=null, curr_gst=null;
		switch(m_PreviousState){
		case SocialState.FACEBOOK:
			prev_gst = m_FacebookShop;
			break;
		case SocialState.TWITTER:
			prev_gst = m_TwitterShop;
			break;
		
		}
		
		switch(m_CurrentState)
		{
		case SocialState.FACEBOOK:
			if( null == m_FacebookShop){
				GameObject go = new GameObject("Facebook Shop");
				m_FacebookShop = go.AddComponent<FacebookSocialMenu>();
				
				m_FacebookShop.transform.parent = transform;
				m_FacebookShop.guiCam = m_GuiCam;
				m_FacebookShop.kStartingIndex = kDepth_Next;
				m_FacebookShop.HasTabs = true;
				m_FacebookShop.HasCustomLayout = false;
				
				m_Shops.Add(m_FacebookShop);
			}
			else if(!m_FacebookShop.gameObject.active)
				m_FacebookShop.gameObject.SetActiveRecursively(true);
			
			curr_gst = m_FacebookShop;
			break;
			
		case SocialState.TWITTER:
			if( null	== m_TwitterShop){
				GameObject go = new GameObject("Twitter Shop");
				m_TwitterShop = go.AddComponent<TwitterSocialMenu>();
				
				m_TwitterShop.transform.parent = transform;
				m_TwitterShop.guiCam = m_GuiCam;
				m_TwitterShop.kStartingIndex = kDepth_Next;
				m_TwitterShop.HasTabs = true;
				m_TwitterShop.HasCustomLayout = false;
				
				m_Shops.Add(m_TwitterShop);
			}
			else if(!m_TwitterShop.gameObject.active)
				m_TwitterShop.gameObject.SetActiveRecursively(true);
			
			curr_gst = m_TwitterShop;
			break;
		}

		// StartCoroutine runs SlideShopPanel synchronously up to its first yield, and that part
		// sets m_IsSlidingPanel. The next frame therefore does not start a second slide.
		if( m_ShouldSlidePanel && !m_IsSlidingPanel)
		{
			//Hide text
			if(StringDB.instance.IsEFIGS() == false){
				// Native labels 0 to 7 of view 4 are hidden during the slide, except label 5, the
				// page header.
				for(int i = 0; i < 8; i++){
					if(i == 5)
						continue;
					NativeExtern.UI_SetLabelHidden(4, i, 1);
				}
			}
			// Releases the controller grid before the panels start moving.
			if(SocialMenu.instance.mogaMenu != null){
				SocialMenu.instance.mogaMenu.Release();
			}
			StartCoroutine(SlideShopPanel(prev_gst, curr_gst, MAX_PANEL_SLIDE_TIME));
		}
	}
	
	/// <summary>
	/// Moves the old page out and the new page in over the given time, with SmoothStep easing. With
	/// m_SlideDirection -1 (forward) and a screen 1024 wide, the old page goes from x 0 to -1024
	/// while the new page goes from 1024 to 0. At the halfway point, step 0.5 gives smoothStep 0.5,
	/// which puts the pages at -512 and 512.
	/// </summary>
	private IEnumerator SlideShopPanel(GenericSocialTemplate oldGST, GenericSocialTemplate currGST, float time)
	{
		oldGST.ClearLast();
		currGST.ClearLast();
		if(mogaMenu != null && mogaMenu.IsCategoryChangerSelected())
		{
			GenericSocialTemplate currentShop = null;
			if(m_FacebookShop != null){
				currentShop = m_FacebookShop;
			}
			if(m_TwitterShop != null){
				currentShop = m_TwitterShop;
			}
			if(currentShop != null)
			{
				mogaMenu.FadeOutTab(currentShop.CurrentCategory);
			}
			else
				Debug.LogError("current shop null");
			
		}
		// The flag is set before the first yield, so ChangeShop ignores requests from this frame
		// onward.
		m_IsSlidingPanel = true;
		
		oldGST.PanelMoved();
		
		float step = 0;
		// rate converts seconds into a 0-to-1 progress value. With time 1, step simply accumulates
		// Time.deltaTime.
		float rate = 1 / time;
		float smoothStep = 0;
		
		while (step < 1)
		{
			step += Time.deltaTime * rate;
			smoothStep = Mathf.SmoothStep( 0, 1, step);
			
			float oldX = Mathf.Lerp(0, ( m_SlideDirection * GameManager.instance.ScreenSize.x), smoothStep);
			oldGST.UpdatePlacement(new Vector3(oldX, 0, 0));
			float newX = Mathf.Lerp(-m_SlideDirection * GameManager.instance.ScreenSize.x, 0, smoothStep);
			currGST.UpdatePlacement(new Vector3(newX, 0, 0));

			yield return null;
		}
		// The loop exits once step reaches 1. When the last frame overshot, the final positions
		// are set exactly; when step is exactly 1, SmoothStep already placed them at the ends.
		if (step > 1) {
			oldGST.UpdatePlacement(new Vector3(m_SlideDirection * GameManager.instance.ScreenSize.x, 0, 0));
			currGST.UpdatePlacement(new Vector3(0, 0, 0));
		}
		
		m_ShouldSlidePanel = false;
		m_IsSlidingPanel = false;
		
		// Pages that are not shown are deactivated and their preview cameras switched off, so only
		// the visible page renders its preview.
		m_Shops.FindAll( o => o != currGST).ForEach( o => {
			o.gameObject.SetActiveRecursively(false);
			
			if( o.PreviewCamera != null)
				o.PreviewCamera.enabled = false;
		});
		
		if( currGST.PreviewCamera != null)
			currGST.PreviewCamera.enabled = true;

		SetOverlayText();
		
		if(StringDB.instance.IsEFIGS())
			if(m_ShopHeaderSTM != null){
				m_ShopHeaderSTM.Text = StringDB.instance.GetString(m_ShopSections[(int)m_CurrentState]);
			}
		// The arrow on the side the user moved toward is preselected: a backward change (direction
		// 1) selects the left arrow, and a forward change selects the right arrow.
		ControllerSetInitialSelectedButton((m_SlideDirection > 0)?Direction.RIGHT:Direction.LEFT);
		currGST.FinishedSliding = true;
	}
	 
	/// <summary>
	/// Only used in the non-EFIGS branch. It sets labels 0 and 1 of native view 4 and puts the
	/// header for the current page into label 5.
	/// </summary>
	public void SetOverlayText()
	{
		if(StringDB.instance.IsEFIGS() == false)
		{
			NativeExtern.UI_SetLabelText(4, 0, "ID_SOCIAL1A");
			NativeExtern.UI_SetLabelText(4, 1, "ID_SOCIAL1B");
			switch(CurrentState){
				case SocialState.FACEBOOK:
					NativeExtern.UI_SetLabelText(4, 5, "ID_SOCIAL1");
					break;
				case SocialState.TWITTER:
					NativeExtern.UI_SetLabelText(4, 5, "ID_SOCIAL2");
					break;
				default:
					break;
			}
		}
	}

	/// <summary>
	/// Syncs the page indicator with m_CurrentState. A button set, when present, can also request a
	/// change by the difference of indexes; a forced update only redraws.
	/// </summary>
	private void UpdatePageButtons(bool forced)
	{
		if( null != m_PageButtonSet )
		{
			int currentIndex = (int)m_CurrentState;
			int buttonIndex = m_PageButtonSet.DoUpdate(currentIndex, forced);
			if( buttonIndex > -1 && buttonIndex != currentIndex  )
			{
				m_CurrentState = (SocialState)currentIndex;
				if( !forced )
					ChangeShop( buttonIndex - currentIndex );
			}
		}
		
		if( null != m_PageSpriteSet )
		{
			int currentIndex = (int)m_CurrentState;
			m_PageSpriteSet.DoUpdate(currentIndex, forced); 
		}
	}
	
	private void NextShop()
	{
		ChangeShop(1, true);
	}

	private void ChangeShop(int step)
	{
		ChangeShop(step, false);
	}

	/// <summary>
	/// Records the previous page, turns step into a slide direction, and advances the state with
	/// wraparound. For example, with MAX_SHOPS 2 and the current page 0, a step of -1 gives (0 - 1
	/// + 2) % 2 = 1, which is TWITTER. Adding MAX_SHOPS keeps the sum non-negative for steps down
	/// to -MAX_SHOPS. The change is only flagged here; UpdateMenu animates it later.
	/// </summary>
	private void ChangeShop(int step, bool forced)
	{
		// Requests made during a slide are dropped, not queued.
		if( m_IsSlidingPanel)
			return;

		m_PreviousState = m_CurrentState;
		int iCurrentState = (int)m_CurrentState;
		
		if(step > 0)
		{
			m_SlideDirection = -1;
		}
		else
		{
			m_SlideDirection = 1;
		}
		
		iCurrentState = (iCurrentState + step + MAX_SHOPS) % MAX_SHOPS;

		// update our enum CurrentState
		m_CurrentState = (SocialState)iCurrentState;
		m_ShouldSlidePanel = true;
	}

	void Update()
	{
		//if music wasn't started try to start music
		if ( !MessageReciever.audioStayPaused )
			SoundManager.instance.checkMusicPlaying();
		
		// The foxfire balance is redrawn every frame, so it stays current after purchases.
		NNAIGUI.DrawStringWithShadow(0, PlayerData.instance.Foxfire.ToString(), NNAIGUI.FoxfireTextOffset, CreditsFontSize,
			                             BitmapFontHorizontalAlignment.Left, BitmapFontVerticalAlignment.Center, Color.white);
		// While a foxfire purchase is in progress, navigation, page changes and menu updates are
		// all skipped.
		if(FoxfireShopMenu.purchasing == false){
			
			if( AndroidNative.IsStartButtonTimedPressed(true, 0.25f)  )
			{
				string worldID = string.Empty;
				// Scans the stages of the highest unlocked world and keeps the Id of the last
				// stage marked UNLOCKED. When one is found, data is saved, the native view is
				// detached and level select is loaded for that stage.
				for(int i = 0; i < GameManager.instance.Worlds[GameManager.instance.GlobalGameData.MaxWorldsUnlocked].NumStages; i++){
					if(GameManager.instance.Worlds[GameManager.instance.GlobalGameData.MaxWorldsUnlocked].Stages[i].Status == LiftOff.Defs.StageStatus.UNLOCKED){
						worldID = GameManager.instance.Worlds[GameManager.instance.GlobalGameData.MaxWorldsUnlocked].Stages[i].Id;
					}
				}
				if(worldID != string.Empty){
					ShopData.instance.SaveData();
					PlayerPrefs.Save();
					
					if(StringDB.instance.IsEFIGS() == false){
						NativeExtern.UI_DetachView(4);
					}
					NativeExtern.SuspendAdBar();
					
					MessageReciever.LoadedLevelID = worldID;
					GameManager.instance.Load((int)LiftOff.Defs.GameState.LEVEL_SELECT, worldID);
				}
				else
					mogaMenu.Click();
			}
			// The L1 and L2 shoulder buttons step back one page, and R1 and R2 step forward; each
			// uses the same 0.25 timing as the Start button.
			if(AndroidNative.IsL1ButtonTimedPressed(true, 0.25f) || AndroidNative.IsL2ButtonTimedPressed(true, 0.25f))
			{
				ChangeShop(-1);
			}
			else if(AndroidNative.IsR1ButtonTimedPressed(true, 0.25f) || AndroidNative.IsR2ButtonTimedPressed(true, 0.25f))
			{
				ChangeShop(1);
			}
			
			//Don't check on clicked while waiting for controller disappearing
			if (MessageReciever.m_ControlsConnectedConfirmation == null)
			{
				// Back can come from the on-screen button, Backspace, the controller B button or
				// the device back button. It saves shop data and preferences before returning to
				// the previous state, and detaches native view 4 in the non-EFIGS branch.
				if(m_BackButton != null && GUIButton.Clicked(m_BackButton) 
				|| Input.GetKeyUp(KeyCode.Backspace) || AndroidNative.IsBButtonTimedPressed(true, 0.25f)  || AndroidNative.IsBackButtonPressed() )
				{
					ShopData.instance.SaveData();
					PlayerPrefs.Save();
					if(StringDB.instance.IsEFIGS() == false){
						NativeExtern.UI_DetachView(4);
					}
					GameManager.instance.LoadPrevious(-1);
				}
				else if( m_LeftArrowButton != null && GUIButton.Clicked( m_LeftArrowButton ) )
				{
					ChangeShop(-1);
				}
				else if( m_RightArrowButton != null && GUIButton.Clicked( m_RightArrowButton ) )
				{
					ChangeShop(1);
				}			
			}
			

			
			// Runs after input so that a change requested this frame starts its slide in the same
			// frame.
			UpdateMenu();
			UpdatePageButtons(false);
		}
		CheckMogaControllerInput();
	}

	#endregion
}
