/*
 * Runs the accessories tab of the shop, with five categories (head, face, upper, shirt, lower),
 * each backed by a ShopData item list, and a 3D preview of the player character drawn by its own
 * camera on top of the main camera. Start lays out the panel and a touch area, and
 * InitPreviewCamera builds or reuses a PLAYER_SHOP node that holds a PIVOT, the player and that
 * camera, and keeps it across scene loads. Update turns horizontal drags in the touch area into
 * pivot rotation, and LateUpdate spins the pivot slowly while m_ShouldSpin says no drag is active.
 * Item presses preview or toggle accessories, the buy button charges the cost and records
 * ownership, and category switches and ApplyChanges send the selected accessory strings to
 * GameManager.
 */
using UnityEngine;
using LiftOff.Shop;
using LiftOff.Achievements;

public class AccessoriesShopMenu : GenericShopTemplate
{
    private const float MAX_REPOS_TIME = 2.0f;
    private const float ROTATION_FACTOR = 30.0f;
    /// <summary>
    /// Character being previewed; InitPreviewCamera fills it from ShopMenu's PC when it is still
    /// null.
    /// </summary>
    private PlayerCharacter m_Player = null;
    private GameObject m_PlayerPivotNode = null;
    private GameObject m_PlayerCharacterNode = null;
    private GUIButton playerBtnArea;
    /// <summary>
    /// Drag state written only by Update; inputHeld keeps drag handling running after the touch
    /// area stops reporting a press.
    /// </summary>
    private bool inputTouched;
    private bool inputHeld;
    private bool inputReleased;
    private float xDiff;
    private bool characterCreated;
    /// <summary>
    /// World position given to the PLAYER_SHOP node on every preview setup, whether the node is new
    /// or reused.
    /// </summary>
    private readonly Vector3 m_DefaultPlayerLocalPosition = new Vector3( 0.0f, 0.0f, 300.0f );
    /// <summary>
    /// Shared between Update and LateUpdate: false while a finger is down in the touch area, true
    /// again once it lifts.
    /// </summary>
    private bool m_ShouldSpin = true;
    private Vector3 currentTouch = Vector3.zero;
    private Vector3 startTouch = Vector3.zero;
    private Vector3 prevTouch = Vector3.zero;

    public PlayerCharacter Player
    {
        get { return m_Player; }
        set { m_Player = value; }
    }

    protected override void DoUpdatePlacement( Vector3 offset )
    {
        base.DoUpdatePlacement( offset );
    }
    
    protected override void Awake()
    {
        base.Awake();

        m_ShopName = "ACCESSORIES";
        // Must match the five tab names below and the five cases in SetCurrentCategory,
        // ApplyChanges(int) and SetupPageSet.
        numCategories = 5;
        this.categoryTabNames = new string[] {
			StringDB.instance.GetString("ID_SHOP2A"),
			StringDB.instance.GetString("ID_SHOP2B"),
			StringDB.instance.GetString("ID_SHOP2C"),
			StringDB.instance.GetString("ID_SHOP2D"),
			StringDB.instance.GetString("ID_SHOP2E")
		};

        m_HasBuyBtn = true;
        m_CameraFactor = 7.0f;

        m_iCurrentShopType = SHOP_TAB.ACCESORIES;
    }

    protected override void SetupPreviewCamera()
    {
        InitPreviewCamera();
    }
    
    public override void ClearLast()
    {
        base.ClearLast();
    }

    void InitPreviewCamera()
    {
        if ( ShopMenu.instance.PC != null )
			ShopMenu.instance.PC.transform.localPosition = new Vector3( 0.25f, 0.0f, -1.0f );
		if ( m_Player != null )
			m_Player.transform.localPosition = new Vector3( 0.25f, 0.0f, -1.0f );

		if ( m_PreviewRoot == null )
		{
			m_PreviewRoot = new GameObject( "SHOP: Preview" );
			m_PreviewRoot.transform.parent = transform;
		}

        if (m_PlayerCharacterNode == null)
        {
            // Reuse an existing node first, since DontDestroyOnLoad below keeps it alive after an
            // earlier setup; when found, its PIVOT and camera are looked up by the names this
            // method gives them.
            m_PlayerCharacterNode = GameObject.Find( "PLAYER_SHOP" );
            if (m_PlayerCharacterNode == null)
                m_PlayerCharacterNode = new GameObject( "PLAYER_SHOP" );
			else
			{
				m_PlayerPivotNode = GameObject.Find("PIVOT");
				if( m_Player == null )
					m_Player = ShopMenu.instance.PC;

				m_PreviewCamera = GameObject.Find("SHOP: Player Camera").camera;
            }
        }
        m_PlayerCharacterNode.transform.position = m_DefaultPlayerLocalPosition;

        // Created only when no pivot was found, and parented so that rotating it turns the player
        // in place inside the character node.
        if (m_PlayerPivotNode == null)
		{
            m_PlayerPivotNode = new GameObject( "PIVOT" );
            m_PlayerPivotNode.transform.parent = m_PlayerCharacterNode.transform;
		}
        m_PlayerPivotNode.transform.localPosition = Vector3.zero;
        m_PlayerPivotNode.transform.localRotation = Quaternion.identity;
		// Only a newly adopted player is reparented under the pivot; a player kept from before
		// stays where it is and just has its local pose reset.
		if( m_Player == null )
		{
        	m_Player = ShopMenu.instance.PC;
	        m_Player.transform.parent = m_PlayerPivotNode.transform;
		}
        m_Player.transform.localPosition = new Vector3( 0.25f, 0.0f, -1.0f );
        m_Player.RenderSeparate = true;
        m_Player.transform.localRotation = Quaternion.identity;
        m_Player.PlayAnimation( PlayerCharacter.Animations.IDLE );
        
        if (m_PreviewCamera == null)
        {
            GameObject lo_Cam = new GameObject( "SHOP: Player Camera" );
            lo_Cam.AddComponent( typeof( Camera ) );
            m_PreviewCamera = lo_Cam.camera;
        }

		characterCreated = true;

        // XOR flips the Cutscene and Gui bits, clearing them if set and setting them if clear, so
        // the result depends on the mask the camera already had.
        m_PreviewCamera.cullingMask ^= ((1 << (int)Layer.Cutscene) | (1 << (int)Layer.Gui));
        m_PreviewCamera.orthographic = false;
        m_PreviewCamera.fov = 60.0f;
        m_PreviewCamera.far = 99.0f;
        // Drawing one depth after the main camera, and clearing only depth, lays the character
        // over the main view instead of replacing it.
        m_PreviewCamera.depth = Camera.mainCamera.depth + 1;
        m_PreviewCamera.clearFlags = CameraClearFlags.Depth;
        m_PreviewCamera.transform.parent = m_PlayerCharacterNode.transform;

        if ( ( ShopMenu.instance.ShopCutscene != null ) && ( ShopMenu.instance.ShopCutscene.isPlaying ) )
        {
            // A mask of 0 renders nothing while the cutscene plays; ShopCutsceneFinished later
            // sets the mask to the player layers.
            m_PreviewCamera.cullingMask = (int)( 0 );
        }
        if (GameManager.instance.iPad)
            m_PreviewCamera.transform.localPosition = new Vector3( -4.5f, 1.5f, -10.0f );
        else
            m_PreviewCamera.transform.localPosition = new Vector3( -5.5f, 1.75f, -11.0f );
        
        m_CurrentCameraOffset = m_PreviewCamera.transform.localPosition;

        // Camera is left disabled here; Update stops running coroutines while it stays disabled.
        m_PreviewCamera.enabled = false;

        GameObject.DontDestroyOnLoad( m_PlayerCharacterNode );
    }

    public override void ShopCutsceneFinished()
    {
        if ( m_PreviewCamera != null )
        {
            // Restricts the preview to the three player layers, dropping anything the XOR at setup
            // may have turned on.
            m_PreviewCamera.cullingMask = (int)( ( 1 << (int)Layer.PlayerModel ) | ( 1 << (int)Layer.PlayerAscending ) | ( 1 << (int)Layer.PlayerDescending ) );
        }
        base.ShopCutsceneFinished();
    }

    protected override void Start()
    {
        // Head is the default category, so the list is chosen before base.Start builds the item
        // buttons.
        CurrentList = ShopData.instance.HeadItems;


        m_BGSize = NNAIGUI.TabbedPanelShopSize;
        m_BGPanelTopLeft = UIData.instance.LayoutTopLeft( "lo_ui_accessories_shop_wguy_coordinates", "BACK_PANEL" );
        m_BGOffset = UIData.instance.LayoutCenterOffset( "lo_ui_accessories_shop_wguy_coordinates", "BACK_PANEL" );
        // Layout values are set before base.Start, which is where the panel is built from them.
        m_BGOffset.y += 10.0f;
		m_BGOffset.x -= 140.0f;

        categoryCenterOffset = UIData.instance.LayoutCenterOffset( "lo_ui_accessories_shop_wguy_coordinates", "PAW_BUTTON_AREA", kDepth_Button );
        categorySpriteLabelOffset = new Vector2[]
		{
			new Vector2( -3.0f, -7.0f ),
			new Vector2( -3.0f, -7.0f ),
			new Vector2( -3.0f, -7.0f ),
			new Vector2( -3.0f, -7.0f ),
			new Vector2( -3.0f, -7.0f )
		};
        categorySpriteLabelData = new Vector2[][]
		{
			UIData.instance.ShellTexData( "shop_accessory_main_head" ),
			UIData.instance.ShellTexData( "shop_accessory_main_face" ),
			UIData.instance.ShellTexData( "shop_accessory_main_upper" ),
			UIData.instance.ShellTexData( "shop_accessory_main_shirt" ),
			UIData.instance.ShellTexData( "shop_accessory_main_lower" )
		};

        float layoutTopOffset = UIData.instance.LayoutTopOffset("lo_ui_accessories_shop_wguy_coordinates", "PAW_BUTTON_AREA");
        layoutTopOffset += 18.0f;
        Vector2 lo_ShellTexSize = UIData.instance.ShellTexSize("shop_accessories_paw_normal");
        // Category buttons are centred at 18 units below the layout top offset, less a quarter of
        // the paw texture height.
        categoryCenterOffset.y = layoutTopOffset - (lo_ShellTexSize.y / 4.0f);

        base.Start();

        Vector3 touchAreaSize;
        Vector2 touchAreaCenter;
        if (GameManager.instance.iPad)
        {
            touchAreaSize = new Vector3( 0.3808594f, 0.533854f, 0.0f );
            touchAreaCenter = new Vector2( 0.8007813f, 0.5013021f );
        }
        else
        {
            touchAreaSize = new Vector3( 0.3808594f, 0.502604f, 0.0f );
            touchAreaCenter = new Vector2( 0.8007813f, 0.5247396f );
        }

        // On non-iPad devices this overrides the values just chosen, giving centre x 0.8087811 and
        // height 0.655854 with width unchanged.
        if (!GameManager.instance.iPad)
        {
            touchAreaCenter.x = 0.8087811f;
            touchAreaSize.y = 0.655854f;
        }

        playerBtnArea = NNAIGUI.AddTextLessButton( "Player Touch Area", gameObject, sm_main, GUIButton.LabelStyle.NONE, GUIButton.PressedStyle.DEFAULT_PRESSED,
            Vector2.one, touchAreaCenter, kDepth_Button, null, null, null, null );
        // The hit area comes from touchSize, set after the button is created with a unit size.
        playerBtnArea.touchSize = touchAreaSize;
        m_ShouldSpin = true;
    }

    void OnApplicationPause(bool pause)
    {
        // Only resume (pause false) shows an interstitial, with a placement key that depends on
        // whether the full version is owned.
        if (!pause)
        {
            if (PlayerData.instance.FullVersion)
                NativeExtern.AdManager_LaunchInterstitial("on_resume_user");
            else
                NativeExtern.AdManager_LaunchInterstitial("on_resume");
        }
    }
    
    protected override void Update()
    {
        // While any shop cutscene object exists, no drag handling and no base update run, even if
        // the cutscene is not playing.
        if ( ( ShopMenu.instance.ShopCutscene != null ) )
            return;

        if( m_PreviewCamera != null )
        {
            // Stop running coroutines and reset the slide flag once the preview camera is off or
            // sliding has finished.
            if( m_PreviewCamera.enabled == false || m_FinishedSliding == true )
            {
                m_FinishedSliding = false;
                StopAllCoroutines();
            }
        }

        if ( GUIButton.PressedOrHeld( playerBtnArea ) || inputHeld )
        {
            bool noTouch = ( Input.touchCount == 0 );
            Touch touch = noTouch ? new Touch() : Input.touches[ 0 ];
            // No touch, or a touch that ended or was cancelled, ends the drag: all positions reset
            // and auto-spin resumes.
            if ( noTouch || touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled )
            {
                currentTouch = Vector3.zero;
                prevTouch = Vector3.zero;
                startTouch = Vector3.zero;
                inputTouched = false;
                inputHeld = false;
                xDiff = 0.0f;
                m_ShouldSpin = true;
            }
            else
            {
                // The first frame only records where the drag began; rotation starts from the next
                // frame.
                if ( touch.phase == TouchPhase.Began )
                {
                    startTouch = Camera.mainCamera.ScreenToViewportPoint( Input.mousePosition );
                    currentTouch = startTouch;
                }
                else
                {
                    inputHeld = true;
                    prevTouch = currentTouch;
                    currentTouch = Camera.mainCamera.ScreenToViewportPoint( Input.mousePosition );
                    // Horizontal movement since the last frame, in viewport units (0 to 1 across
                    // the screen).
                    xDiff = currentTouch.x - prevTouch.x;
                    float screenWidth = GameManager.instance.ScreenSize.x;
                    // Screen width cancels out, so this is xDiff times 360: dragging across a
                    // tenth of the screen (0.1) turns the character 36 degrees.
                    float rotationAmount = xDiff * screenWidth / GameManager.instance.ScreenSize.x * 360.0f;
                    if ( m_PlayerPivotNode != null && m_Player != null )
                    {
                        // Quaternion.Euler of the scaled up vector turns the pivot about the
                        // player's up axis; the minus sign sets which way a drag spins it.
                        m_PlayerPivotNode.transform.rotation *= Quaternion.Euler( -m_Player.TheTransform.up * rotationAmount );
                    }
                }
                m_ShouldSpin = false;
            }
        }
        base.Update();
    }

    void LateUpdate()
    {
        // Auto-spin runs only when Update has not marked a drag in progress.
        if ( !m_ShouldSpin )
            return;

        if ( m_Player != null && m_PlayerPivotNode != null )
        {
            // 30 degrees per second about the player's up axis; at 60 frames per second that is
            // 0.5 degrees a frame.
            m_PlayerPivotNode.transform.rotation *= Quaternion.Euler( -m_Player.TheTransform.up * ( Time.deltaTime * ROTATION_FACTOR ) );
        }
    }
    
    public override void ApplyChanges()
    {
        // Order is head, face, upper, shirt, lower, the same as the category indices used
        // elsewhere in this class.
        ConsumableData[] ldata = new ConsumableData[] {
            ShopData.instance.LookupByListIndex( ShopData.instance.HeadItems, ShopData.instance.SelectedHeadItemIndex ),
            ShopData.instance.LookupByListIndex( ShopData.instance.FaceItems, ShopData.instance.SelectedFaceItemIndex ),
            ShopData.instance.LookupByListIndex( ShopData.instance.UpperItems, ShopData.instance.SelectedUpperItemIndex ),
            ShopData.instance.LookupByListIndex( ShopData.instance.ShirtItems, ShopData.instance.SelectedShirtItemIndex ),
            ShopData.instance.LookupByListIndex( ShopData.instance.LowerItems, ShopData.instance.SelectedLowerItemIndex )
        };

        System.Collections.Generic.List<string> activeSet = new System.Collections.Generic.List<string>();
        for (int i = 0; i < ldata.Length; i++)
        {
            ConsumableData item = ldata[i];
            if (item == null)
            {
                // An empty slot still gets both separators, keeping the asset@texture@flags shape.
                activeSet.Add("@@");
            }
            else
            {
                string activeItem = string.Empty;
                // Each entry is asset path, texture path and flags joined by '@'; for example
                // asset "a", no texture and flags 3 give "a@@3".
                activeItem += string.Format("{0}", (!string.IsNullOrEmpty(item.AssetPath) ? item.AssetPath : string.Empty));
                activeItem += string.Format("@{0}", (!string.IsNullOrEmpty(item.TexturePath) ? item.TexturePath : string.Empty));
                activeItem += string.Format("@{0}", item.AccFlags);
                activeSet.Add(activeItem);
            }
        }

        // Preview camera is switched off before the accessories are applied to the game.
        m_PreviewCamera.enabled = false;


        GameManager.instance.ApplyActiveAccessories( activeSet.ToArray() );
    }
    
    public void ApplyChanges(int category)
    {
        ConsumableData item= null;

        switch(category)
        {
            case 0:
                item = ShopData.instance.LookupByListIndex(ShopData.instance.HeadItems, ShopData.instance.SelectedHeadItemIndex);
                break;
            case 1:
                item = ShopData.instance.LookupByListIndex(ShopData.instance.FaceItems, ShopData.instance.SelectedFaceItemIndex);
                break;
            case 2:
                item = ShopData.instance.LookupByListIndex(ShopData.instance.UpperItems, ShopData.instance.SelectedUpperItemIndex);
                break;
            case 3:
                item = ShopData.instance.LookupByListIndex(ShopData.instance.ShirtItems, ShopData.instance.SelectedShirtItemIndex);
                break;
            case 4:
                item = ShopData.instance.LookupByListIndex(ShopData.instance.LowerItems, ShopData.instance.SelectedLowerItemIndex);
                break;
        }

        // A missing selection clears the accessory slot given by m_CurrentCategory, not by the
        // category argument.
        if (item == null)
        {
            if (m_Player != null)
                m_Player.ClearAccessory((SHOP_ACCESSORIES)m_CurrentCategory);
            return;
        }

        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.AppendFormat("{0}", (!string.IsNullOrEmpty(item.AssetPath) ? item.AssetPath : string.Empty));
        sb.AppendFormat("@{0}", (!string.IsNullOrEmpty(item.TexturePath) ? item.TexturePath : string.Empty));            
        sb.AppendFormat("@{0}", item.AccFlags);
        
        // The two '@' separators alone make two characters, so this branch is taken only when both
        // paths and the flags text are all empty.
        if (sb.Length <= 2)
        {
            if (m_Player != null)
                m_Player.ClearAccessory((SHOP_ACCESSORIES)m_CurrentCategory);
            return;
        }

        GameManager.instance.ApplyActiveAccessory((SHOP_ACCESSORIES)category, sb.ToString());
    }

    protected override void ProcessShopCategoryClick()
    {
        // Order matters: the category and list change first, then paging restarts at page 0 and
        // item buttons, layout, page set and arrows are rebuilt from the new list.
        int currentTab = m_TabbedPanel.Tabs.CurrentTab;
        SetCurrentCategory(currentTab);
        CurrentPage = 0;
        UpdateShopItemButtons();
        UpdateShopItemButtonLayout();
        UpdatePageSet();
        UpdatePageArrowButtons();
        DoAchievementsCheck();

        base.ProcessShopCategoryClick();
    }

    void AutoSetShopItemHighlight()
    {
        int csbIndex = 0;
        bool foundMatch = false;

        consumableShopButtons.ForEach( ( csb ) =>
        {
            // Buttons map onto the current page, so button n shows list entry List_SI + n; buttons
            // past the list end are left untouched.
            int consumableId = List_SI + csbIndex;
            if ( consumableId < CurrentList.Count )
            {
                // Highlighted only when the item is both owned and marked active; if several
                // match, the last one becomes m_LastButtonClicked.
                bool isActive = GameManager.instance.CheckOwned( CurrentList[ consumableId ].UID ) && CurrentList[ consumableId ].Active;
                if ( isActive == true )
                {
                    csb.m_Button.CurrentStepState = GUIButton.StepState.HIGHLIGHT_TO_PRESSED;
                    m_LastButtonClicked = csb;
                    m_CurrentPreviewID = csb.m_ConsumableData.UID;
                    foundMatch = true;
                }
                else
                    csb.m_Button.CurrentStepState = GUIButton.StepState.NONE;

                csb.m_Button.Highlighted = isActive;
                csb.m_Button.m_PersistentGlow = isActive;
            }
            ++csbIndex;
        }
        );

        // Here we avoid a null error that would occur if no headware is being worn and we switch to categories 2-5 or if we switch to a category where there are no worn items.
        if ( foundMatch == false )
        {
            m_LastButtonClicked = null;
            m_CurrentPreviewID = -1;
        }
    }

    protected override void ProcessInitialShopItemPress(ConsumableShopButton csb)
    {
        if (m_Player == null)
            return;

        // Record the pressed button first, so later branches and the buy button act on it.
        bool sameButton = (m_LastButtonClicked == csb);
        if (!sameButton)
        {
            m_LastButtonClicked = csb;
        }

        bool playAnimation = false;
        // Pressing the same button again, or the item already being previewed, works as a toggle:
        // it removes the accessory, drops the glow, clears the preview id and hides the buy
        // button.
        if ( ( sameButton ) || ( csb.m_ConsumableData.UID == m_CurrentPreviewID ) )
        {
            Debug.LogError("Same Button");
            m_Player.ClearAccessory( (SHOP_ACCESSORIES)m_CurrentCategory);            

            csb.m_Button.m_PersistentGlow = false;
			m_CurrentPreviewID = -1;

            SetBuyButtonHidden(true);
        }
        else
        {
            Debug.LogError("Not the Same Button");
            csb.m_Button.Highlighted = true;
            // m_LastButtonClicked was just set to csb, so the preview id becomes this item's UID.
            if (m_LastButtonClicked != null)
			    m_CurrentPreviewID = m_LastButtonClicked.m_ConsumableData.UID;
            else
                m_CurrentPreviewID = -1;
            if ((csb.m_ConsumableData.Active == true) && (sameButton == false))
            {
                playAnimation = true;
            }
            // Owned items preview in AM_PREVIEW mode and unowned ones in AM_PREVIEW_LOCKED.
            bool followTheBitch = m_Player.ApplyAccessory( csb.m_ConsumableData, m_CurrentCategory, (GameManager.instance.CheckOwned( csb.m_ConsumableData.UID ))?(AccMode.AM_PREVIEW):(AccMode.AM_PREVIEW_LOCKED) );
        }

        if ( ( GameManager.instance.CheckOwned( csb.m_ConsumableData.UID ) == false ) )
        {
            SetBuyButtonHidden(false);
        }

		else
        {
            // Hides the Buy Button if the item is already owned.
            SetBuyButtonHidden(true);
            // Index found by reference in the current list; -1 if the item is not in it.
            int dataId = CurrentList.FindIndex(( o ) => {return o == csb.m_ConsumableData;});

            System.Collections.Generic.List<ConsumableShopButton> tempSet = consumableShopButtons.FindAll((o) =>
            {
                return (o.m_ConsumableData.Active == true);
            });

            // When this item is the only active one on the page and it was already active (so no
            // animation was flagged), it is deselected; otherwise the other active buttons lose
            // their glow and ShopData records this item through PurchaseAccessory.
            if ((tempSet.Count == 1) && (tempSet[0].m_ConsumableData == csb.m_ConsumableData) && (playAnimation == false) )
            {				
                ShopData.instance.RemoveAccessorySelected(m_CurrentCategory, dataId);
                csb.m_Button.m_PersistentGlow = false;
            }
            else
            {
                // Hides the Highlight and Preview of currently selected item...it's equipt.
                tempSet.ForEach((o) =>
                {
                    o.m_Button.CaptionLabel = string.Empty;
                    o.m_Button.m_PersistentGlow = false;
                });

                ShopData.instance.PurchaseAccessory(m_CurrentCategory, dataId);

                csb.m_Button.CaptionLabel = string.Empty;
                csb.m_Button.m_PersistentGlow = true;
            }
        }
    }

    protected override void ProcessBuyBtnClick()
    {
        // Buying needs a chosen button and a character to apply the accessory to.
        if ((m_LastButtonClicked == null) || (m_Player == null))
            return;

        ConsumableShopButton csb = m_LastButtonClicked;

        NativeExtern.Flurry_LogEventWithParam( "Purchased Accessory Item", categoryTabNames[ m_CurrentCategory ], csb.m_ConsumableData.Name );
        // The cost goes on the debt, and ShopMenu gets the negative amount for its currency
        // display.
        PlayerData.instance.AddToDebt(csb.m_ConsumableData.Cost);
		ShopMenu.instance.ModAmount = -csb.m_ConsumableData.Cost;
		ShopMenu.instance.DoIncrementFoxfire = true;
        
        // Hide Highlights and Previews or all other buttons on this page.
        consumableShopButtons.FindAll((o) => { return (o.m_ConsumableData.Active == true && o.m_ConsumableData != csb.m_ConsumableData); }).ForEach((o) =>
        {
            o.m_Button.CaptionLabel = string.Empty;
            o.m_Button.m_PersistentGlow = false;
        });

        // The character converts the previewed accessory to permanent before ShopData and
        // GameManager record the purchase by list index and UID.
        m_Player.ConvertToPermanent((int)m_CurrentCategory);
        ShopData.instance.PurchaseAccessory(m_CurrentCategory, CurrentList.FindIndex((o) => { return o == csb.m_ConsumableData; }));
        GameManager.instance.SavePurchasedItemData((SHOP_ACCESSORIES)m_CurrentCategory, csb.m_ConsumableData.UID);

        csb.m_Button.HideCaption = true;
        csb.m_Button.CaptionLabel = string.Empty;
        csb.m_Button.m_PersistentGlow = true;
        DoAchievementsCheck();
    }

	public void ClickBuyButton()
	{
		// The cost is read from m_LastButtonClicked here, so a button must already be chosen; the
		// purchase goes ahead only if the buy button is showing and the transaction check passes.
		if (!m_BuyBtn.Hidden && PlayerData.instance.CheckTransaction(m_LastButtonClicked.m_ConsumableData.Cost))
        {
			ProcessBuyBtnClick();
        }
	}

	public void SetLastCSB(ConsumableShopButton csb)
	{
		if (csb != null)
			m_LastButtonClicked = csb;
	}

	protected override void SetCurrentCategory(int category)
	{
		// Before switching, the character's accessory in the old category is reverted, then that
		// category's stored selection is applied again; an index outside 0 to 4 still does both
		// but leaves the list and base category unchanged.
		if( m_CurrentCategory != category )
		{
			if( m_Player != null )
				m_Player.RevertAccessory( m_CurrentCategory );
			ApplyChanges( m_CurrentCategory );
    
			switch( category )
			{
			    case 0:
				    CurrentList = ShopData.instance.HeadItems;
				    base.SetCurrentCategory( category );
				    break;
			    case 1:
				    CurrentList = ShopData.instance.FaceItems;
				    base.SetCurrentCategory( category );
				    break;
			    case 2:
				    CurrentList = ShopData.instance.UpperItems;
				    base.SetCurrentCategory( category );
				    break;
			    case 3:
				    CurrentList = ShopData.instance.ShirtItems;
				    base.SetCurrentCategory( category );
				    break;
			    case 4:
				    CurrentList = ShopData.instance.LowerItems;
				    base.SetCurrentCategory( category );
				    break;
			    default:
				    break;
			}
		}
	}

    protected override void UpdateShopItemButtons()
    {
        List_SI = 0;
        List_EI = List_SI + (MaxItemsPerPage - 1);

        // Page window: for page 2 with 6 items per page, start is 12 and end is 17, clamped below
        // to Count - 1, so with 15 items the end is 14.
        List_SI = CurrentPage * MaxItemsPerPage;
        List_EI = List_SI + (MaxItemsPerPage - 1);

        if (List_EI >= CurrentList.Count)
            List_EI = CurrentList.Count - 1;

        // Pages round up, so 15 items at 6 per page give 3.
        m_MaxPagesInCategory = (int)(Mathf.CeilToInt((float)CurrentList.Count / (float)MaxItemsPerPage));
    }

    protected override void SetupPageSet()
    {
        if (GameManager.instance.iPad)
            m_PageButtonSet = new GUIPageButtonSet[5];
        else
           m_PageSpriteSet = new GUIPageSpriteSet[5];
        
        Vector2 pageBtnCO = Vector2.zero;

        pageBtnCO.x = (0.5f + (m_TabbedPanel.m_PanelOffset.x / GameManager.instance.ScreenSize.x));
        pageBtnCO.y = (0.5f + ((m_TabbedPanel.m_PanelOffset.y - (m_TabbedPanel.m_BGSize.y / 2.0f)) / GameManager.instance.ScreenSize.y));
        // Page indicators are placed from the tabbed panel toolbar offset, converted to viewport
        // units.
        pageBtnCO = NNAIGUI.CenterOffsetToViewport( NNAIGUI.TabbedPanelToolbarWorldOffset );
        for (int i = 0; i < 5; ++i)
        {
            int currentNumShopItems = 1;
            int numPages = 1;

            switch (i)
            {
                case 0:
                    currentNumShopItems = ShopData.instance.HeadItems.Count;
                    break;
                case 1:
                    currentNumShopItems = ShopData.instance.FaceItems.Count;
                    break;
                case 2:
                    currentNumShopItems = ShopData.instance.UpperItems.Count;
                    break;
                case 3:
                    currentNumShopItems = ShopData.instance.ShirtItems.Count;
                    break;
                case 4:
                    currentNumShopItems = ShopData.instance.LowerItems.Count;
                    break;
            }

            numPages = Mathf.CeilToInt((float)currentNumShopItems / (float)MaxItemsPerPage);

            // A category that fits on one page gets a null entry and no page indicator.
            if (numPages <= 1)
            {
                if (GameManager.instance.iPad)
                    m_PageButtonSet[i] = null;
                else
                    m_PageSpriteSet[i] = null;

                continue;
            }

            if (GameManager.instance.iPad)
            {
                m_PageButtonSet[i] = new GUIPageButtonSet(this.guiCam.transform, sm_main, numPages,
                    pageBtnCO, new Vector2(1.0f, 1.0f),
                    new Vector2(5.0f, 5.0f), kDepth_Button,
                    UIData.instance.ShellTexData("levelselect_flower"),
                    UIData.instance.ShellTexData("levelselect_flower"), UIData.instance.ShellTexData("levelselect_smallflower"));
                m_PageButtonSet[i].RefCam = ShopMenu.instance.GuiCam;
                // Page buttons built during a playing cutscene start disabled.
                if ( ( ShopMenu.instance.ShopCutscene != null ) && ( ShopMenu.instance.ShopCutscene.isPlaying ) )
                {
                    m_PageButtonSet[ i ].Disabled = true;
                }
            }
            else
                m_PageSpriteSet[i] = new GUIPageSpriteSet(this.guiCam.transform, sm_main, numPages,
                NNAIGUI.ViewportToCenterOffset(pageBtnCO), new Vector2(1.0f, 1.0f),
                new Vector2(10.0f, 10.0f), kDepth_Button,
                UIData.instance.ShellTexData("levelselect_flower"),
                UIData.instance.ShellTexData("levelselect_smallflower"));

        }
    }

    public override void PanelMoved()
    {
        if (m_Player != null)
        {
            m_Player.ReloadAccessoryData(m_CurrentCategory);
        }
    }


    protected override int NumConsumablesOnPage(int page)
    {
        if( CurrentList != null )
        {
            // Item count in the current window, e.g. 3 for indices 12 to 14; 12 when there is no
            // list.
            return List_EI - List_SI + 1;
        }
        return 12;
    }
    
    void DoAchievementsCheck()
    {
        // Once the achievement is unlocked the owned counts are not recomputed.
        if( AchievementsManager.instance.IsAchievementUnlocked(ACID.A011_FashionBug) == false )
        {
            // Total owned items over all five accessory types is the progress value passed to
            // TryUnlockAchievement.
            int total = GameManager.instance.GetOwnedIdSet(SHOP_TYPE.Head).Count;
            total += GameManager.instance.GetOwnedIdSet(SHOP_TYPE.Face).Count;
            total += GameManager.instance.GetOwnedIdSet(SHOP_TYPE.Upper).Count;
            total += GameManager.instance.GetOwnedIdSet(SHOP_TYPE.Shirt).Count;
            total += GameManager.instance.GetOwnedIdSet(SHOP_TYPE.Lower).Count;

            AchievementsManager.instance.TryUnlockAchievement( total, ACID.A011_FashionBug );
        }
    }
}
