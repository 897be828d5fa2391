/*
 * A shop screen for three firework categories (particles, burst shapes and colors), built on
 * GenericShopTemplate. Awake and Start set the tab names, layout, textures and the starting
 * particle list, and queue an initial controller selection. A tab click swaps CurrentList,
 * recomputes the paging range and repositions the preview camera. An item press rebuilds a
 * MeshBurstEffect preview under the preview root, then either shows the buy button or toggles the
 * item's equipped state in ShopData. Update keeps re-detonating that preview, and ApplyChanges
 * turns ShopData's selected indices into asset paths and colors for GameManager.
 */
using UnityEngine;
using System.Collections.Generic;
using LiftOff.Shop;

public class FireworksShopMenu : GenericShopTemplate
{
	/// <summary>
	/// The "Item Display" object that SetupPreviewAnimation destroys and recreates on every call;
	/// the burst effect lives on it.
	/// </summary>
	private GameObject m_PreviewObj;
	/// <summary>
	/// Replaced only when SetupPreviewAnimation runs with categoryChanged false. After a category
	/// change it still refers to a component on a destroyed object, which Unity's equality treats
	/// as null, so HandlePreviewBurst and the purchase path skip it.
	/// </summary>
	private MeshBurstEffect m_BurstEffect;
	
	/// <summary>
	/// Its x and y are cast to int and passed to mogaMenu as the starting entry, both in Start and
	/// in the deferred step in Update.
	/// </summary>
	Vector2 DEFAULT_MOGA_FIREWORKS_SHOP_ENTRY = new Vector2(2f,0f);	//	新SHOPタブ

	public FireworksShopMenu()
		:base()
	{
	}

	protected override void DoUpdatePlacement(
		Vector3 offset
		){
		base.DoUpdatePlacement(
			offset
		);
	}

	public override void DeInit(){
		base.DeInit();
	}
	
	protected override void Awake()
	{
		m_iCurrentShopType = SHOP_TAB.FIREWORKS;	// タブ追加対応
		base.Awake();		
		
		m_ShopName = "FIREWORKS";
	
		// Must match the three tab strings below and the cases 0 to 2 handled by
		// SetCurrentCategory, SetupPageSet and SetupPreviewAnimation.
		numCategories = 3;
		categoryTabNames = new string[] { StringDB.instance.GetString("ID_SHOP1A"), StringDB.instance.GetString("ID_SHOP1B"), StringDB.instance.GetString("ID_SHOP1C") };

		m_HasBuyBtn = true;
		
		m_CameraFactor = 55f;
	}
	
	/// <summary>
	/// Creates the root and camera only when they are missing, so repeated calls reuse the existing
	/// rig.
	/// </summary>
	protected override void SetupPreviewCamera()
	{
		//Setup the preview rig
		if (m_PreviewRoot == null)
		{
			m_PreviewRoot = new GameObject("SHOP: Preview");
			m_PreviewRoot.transform.parent = transform;
		}
		
		if (m_PreviewCamera == null)
		{
			GameObject go = new GameObject("Item Camera");
			go.AddComponent(typeof(Camera));			
			m_PreviewCamera = go.camera;
			// Renders after the main camera and clears only depth, so the preview draws on top of
			// the main camera's image.
			m_PreviewCamera.depth = Camera.mainCamera.depth + 1;
			m_PreviewCamera.clearFlags = CameraClearFlags.Depth;
			m_PreviewCamera.transform.parent = m_PreviewRoot.transform;
			
			// XOR flips the two layer bits; on a new camera, whose mask includes every layer, this
			// removes Cutscene and Gui from what the preview sees.
			m_PreviewCamera.cullingMask ^= (1 << Layer.Cutscene) | (1 << Layer.Gui);

			m_PreviewCamera.transform.position = new Vector3(50f, 0, 10f);
	
			m_PreviewCamera.orthographic = false;
			m_PreviewCamera.far = 200;
			// Starts disabled; Update turns it on. SetupPreviewAnimation later overwrites this
			// position with a per-category local position.
			m_PreviewCamera.enabled = false;
		}
	}
	
	public override void ClearLast()
	{
		base.ClearLast();
		// Rebuilds the preview in item mode, so a burst effect is created again for the current
		// category.
		SetupPreviewAnimation(false);
	}
	
	protected override void Start()
	{
		// Seven shell texture entries, in order A to E, then shadow and black.
		m_FireworkTexData = new Vector2[][] { 
										UIData.instance.ShellTexData("fireworks_color_A"),
										UIData.instance.ShellTexData("fireworks_color_B"),
										UIData.instance.ShellTexData("fireworks_color_C"),
										UIData.instance.ShellTexData("fireworks_color_D"),
										UIData.instance.ShellTexData("fireworks_color_E"),
										UIData.instance.ShellTexData("fireworks_color_shadow"),
										UIData.instance.ShellTexData("fireworks_color_blk") };		
	
		// Category 0 is particles, so the initial list matches the first tab.
		CurrentList =ShopData.instance.Particles;
				
		m_BGSize = NNAIGUI.TabbedPanelShopSize;
		m_BGPanelTopLeft =  UIData.instance.LayoutTopLeft("lo_ui_fireworks-shop_a_coordinates","BACK_PANEL");
		m_BGOffset = UIData.instance.LayoutCenterOffset("lo_ui_fireworks-shop_a_coordinates","BACK_PANEL");
		m_BGOffset.y -= 5f;
		m_BGOffset.x -= 140f;
		
		
		categorySpriteLabelOffset = new Vector2[] 
			{ new Vector2(-3,-10),
			  new Vector2(-5,-10),
			  new Vector2(-3,-10)
			};
		// One label sprite per tab; the shape and color tabs share the same sprite.
		categorySpriteLabelData = new Vector2[][] { 
							UIData.instance.ShellTexData("shop_firework_main_particle"),
							UIData.instance.ShellTexData("shop_firework_main_shape"),
							UIData.instance.ShellTexData("shop_firework_main_shape")
						
		};	

		// Called after the lists and layout fields are filled, so the base setup sees them.
		base.Start();
		
		if(mogaMenu != null)
		{
			//	初期選択Item
			mogaMenu.SetInitialItem(
				(int)DEFAULT_MOGA_FIREWORKS_SHOP_ENTRY.x,
				(int)DEFAULT_MOGA_FIREWORKS_SHOP_ENTRY.y
			);
					
	        // When no shop cutscene is playing, moving the controller cursor waits for the first
	        // Update. Update returns early while ShopCutscene is non-null, so the move also waits
	        // until that reference is cleared.
	        if(ShopMenu.instance.ShopCutscene == null || !ShopMenu.instance.ShopCutscene.isPlaying){
				delay_init = true;
				GameManager.mogaStatusChanged = true;
			}
		}
	}

	/// <summary>
	/// On resume only (pause false), requests an interstitial ad, with a different placement string
	/// for full-version players.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if (!pause)
		{
			if (PlayerData.instance.FullVersion)
				NativeExtern.AdManager_LaunchInterstitial("on_resume_user");
			else
				NativeExtern.AdManager_LaunchInterstitial("on_resume");
		}
	}
	
	/// <summary>
	/// Fires the preview burst whenever it is neither detonated nor mid-detonation. Because Update
	/// calls this each frame while an item is selected, a reusable effect replays once it goes idle
	/// again.
	/// </summary>
	void HandlePreviewBurst()
	{
		if (m_PreviewObj != null)
		{
			if (m_BurstEffect != null && !m_BurstEffect.detonated && !m_BurstEffect.isDetonating())
			{
				m_BurstEffect.detonate();
			}
		}		
	}
	
	/// <summary>
	/// Set in Start and consumed once by Update.
	/// </summary>
	bool delay_init = false;
	
	protected override void Update()
	{
		// Everything below, base.Update included, is skipped while a shop cutscene object exists.
		if(ShopMenu.instance.ShopCutscene != null){
			return;
		}

		if(delay_init){
			delay_init = false;
		
			//	初期選択Item
			mogaMenu.SetCurrentControllAt(
				(int)DEFAULT_MOGA_FIREWORKS_SHOP_ENTRY.x,
				(int)DEFAULT_MOGA_FIREWORKS_SHOP_ENTRY.y
			);
		}
		
		if (m_PreviewCamera != null)
		{
			// Enables the camera if it is off, and consumes the m_FinishedSliding flag by clearing
			// it.
			if (!m_PreviewCamera.enabled || m_FinishedSliding)
			{
				m_FinishedSliding = false;
				m_PreviewCamera.enabled = true;
			}	
		}
		if (m_LastButtonClicked != null)
		{
			HandlePreviewBurst();
		}
		
		base.Update();
	}
	
	/// <summary>
	/// With categoryChanged true, only the camera is repositioned and the new preview object has no
	/// burst effect until the next item press.
	/// </summary>
	private void SetupPreviewAnimation(bool categoryChanged)
	{
		if (m_PreviewObj != null)
		{
			DestroyImmediate(m_PreviewObj);
			m_PreviewObj = null;
		}
		
		// Always true here, because the block above has just cleared the reference.
		if (m_PreviewObj == null)
		{
			m_PreviewObj = new GameObject("Item Display");
			m_PreviewObj.transform.parent = m_PreviewRoot.transform;
			m_PreviewObj.transform.localPosition = new Vector3(0f, 0f, 100f);
			m_PreviewObj.transform.localRotation = Quaternion.Euler(new Vector3(90f, 0f, 180f));			
		}
		
		//Camera args
		if (CurrentCategory == 0 || CurrentCategory == 2)
		{
			if (GameManager.instance.iPad)
			{
				m_PreviewCamera.transform.localPosition = new Vector3(-35f, 0f, 40f);
				m_PreviewCamera.fov = 75;
				m_CameraFactor = 45f;
			}
			else
			{
				m_PreviewCamera.transform.localPosition = new Vector3(-50f, 0f, 40f);
				m_PreviewCamera.fov = 85;
				m_CameraFactor = 60f;
			}
		}
		else if (CurrentCategory == 1)
		{
			if (GameManager.instance.iPad)
			{
				m_PreviewCamera.transform.localPosition = new Vector3(-45f, 0f, 15f);
				m_PreviewCamera.fov = 70;
				m_CameraFactor = 55f;
			}
			else
			{
				m_PreviewCamera.transform.localPosition = new Vector3(-60f, 0f, 15f);
				m_PreviewCamera.fov = 75;
				m_CameraFactor = 65f;
			}
		}
		
		// Records the chosen local position, so the camera position and this field agree.
		m_CurrentCameraOffset = m_PreviewCamera.transform.localPosition;
		
		if (!categoryChanged)
		{
			if (CurrentCategory == 0)
			{
				// Particles use the item's AssetPath as the particle texture, shapes use it as the
				// burst mesh, and colors parse AssetData into a color animation. Each category
				// gets its own emission and energy pair.
				m_BurstEffect = m_PreviewObj.AddComponent<MeshBurstEffect>();
				m_BurstEffect.Reusable = true;
				if (m_LastButtonClicked != null)
				{
					m_BurstEffect.ParticleTextureAssetPath = m_LastButtonClicked.m_ConsumableData.AssetPath;
					
					m_BurstEffect.name += string.Format("[{0}]", m_LastButtonClicked.m_ConsumableData.Name);
				}

				m_BurstEffect.SetEmission(100, 200);
				m_BurstEffect.SetEnergy(1, 1.5f);
			}
			else if (CurrentCategory == 1)
			{
				m_BurstEffect = m_PreviewObj.AddComponent<MeshBurstEffect>();
				m_BurstEffect.Reusable = true;
				if (m_LastButtonClicked != null)
				{
					m_BurstEffect.BurstEffectMeshAssetPath = m_LastButtonClicked.m_ConsumableData.AssetPath;
					
					m_BurstEffect.name += string.Format("[{0}]", m_LastButtonClicked.m_ConsumableData.Name);
				}
				m_BurstEffect.SetEmission(400, 400);
				m_BurstEffect.SetEnergy(1.5f, 1.5f);
			}
			else if (CurrentCategory == 2)
			{	
				m_BurstEffect = m_PreviewObj.AddComponent<MeshBurstEffect>();
				m_BurstEffect.Reusable = true;
				if (m_LastButtonClicked != null)
				{
					var cols = ColorData.FixedArrayFromString(m_LastButtonClicked.m_ConsumableData.AssetData);
					m_BurstEffect.ColorAnimation = cols;
					m_BurstEffect.name += string.Format("[{0}]", m_LastButtonClicked.m_ConsumableData.Name);
				}
				m_BurstEffect.SetEmission(150, 150);
				m_BurstEffect.SetEnergy(1.25f, 1.5f);
			}	
			// Applied to whichever effect the branch above just created.
			m_BurstEffect.ParticleDropoff = true;
		}
	}
	
	/// <summary>
	/// Each category's selected indices are mapped through LookupByListIndex. Entries with an empty
	/// path or color string are skipped, and each color entry can expand into several colors; two
	/// selected entries of three colors each send six colors.
	/// </summary>
	public override void ApplyChanges()
	{
		//Save the items we have equipped, parse out the list in the GameManager
		List<string> assetsDirty = new List<string>();
		
		//Save the particles first
		foreach (int index in ShopData.instance.SelectedParticleIndices)
		{
			string path = ShopData.instance.LookupByListIndex(ShopData.instance.Particles, index).AssetPath;
			if (!string.IsNullOrEmpty(path))
				assetsDirty.Add(path);
		}
		GameManager.instance.ApplyActiveParticles(assetsDirty);
		List<string> burstDirty = new List<string>();
		
		//Save the burst effects
		foreach (int index in ShopData.instance.SelectedBurstEffectIndices)
		{
			string path = ShopData.instance.LookupByListIndex(ShopData.instance.BurstEffects, index).AssetPath;
			if (!string.IsNullOrEmpty(path))
				burstDirty.Add(path);
		}
		GameManager.instance.ApplyActiveBurstEffects(burstDirty);
		var colorDirty = new List<UnityEngine.Color>();
		
		//Save the colors
		foreach (int index in ShopData.instance.SelectedColorIndices)
		{
			string color = ShopData.instance.LookupByListIndex(ShopData.instance.Colors, index).AssetData;
			if (!string.IsNullOrEmpty(color))
			{
				foreach (var col in ColorData.FixedArrayFromString(color))
					colorDirty.Add(col);				
			}
		}
		GameManager.instance.ApplyActiveColors(colorDirty);
	}
	
	protected override void ProcessShopCategoryClick()
	{
		// SetCurrentCategory must run first, because the paging calls that follow read the new
		// CurrentList; the page resets to 0.
		int tabClicked = m_TabbedPanel.Tabs.CurrentTab;
		
		SetCurrentCategory(tabClicked);
		CurrentPage = 0;
		UpdateShopItemButtons();
		UpdateShopItemButtonLayout();
		UpdatePageSet();
		UpdatePageArrowButtons();
		DoAchievementsCheck();
		
		SetupPreviewAnimation(true);
		
		base.ProcessShopCategoryClick();
	}
	
	protected override void ProcessInitialShopItemPress(ConsumableShopButton csb)
	{
		// A different button becomes the remembered selection. The preview is then rebuilt again
		// below, so the final effect reflects csb either way.
		if (m_LastButtonClicked != csb)
		{
			m_LastButtonClicked = csb;
			SetupPreviewAnimation(false);
		}
		
		//Mount the preview
		m_CurrentPreviewID = csb.m_ConsumableData.UID;
		
		//Highlight the button to show it was clicked
		csb.m_Button.Highlighted = true;
		
		//Setup the preview
		SetupPreviewAnimation(false);
		
		//Do the computation, if we already own it, equip, if not, offer up the buy button
		if (!GameManager.instance.CheckOwned(csb.m_ConsumableData.UID))
		{
			SetBuyButtonHidden(false);
		}
		else //User already owns the item
		{
			SetBuyButtonHidden(true);
			
			// Matches by reference; the result is -1 if the data is not in CurrentList.
			int listIndex = CurrentList.FindIndex(delegate(ConsumableData o)
			{
				return o == csb.m_ConsumableData;
			});
			
			if (csb.m_ConsumableData.Active)
			{
				//Unequip the thing's buton they clicked
				csb.m_Button.CaptionLabel = string.Empty;
				csb.m_Button.m_PersistentGlow = false;
				
				if (m_CurrentCategory == 0)
					ShopData.instance.RemoveParticleSelected(listIndex);
				else if (m_CurrentCategory == 1)
					ShopData.instance.RemoveBurstEffectSelected(listIndex);
				else if (m_CurrentCategory == 2)
					ShopData.instance.RemoveColorSelected(listIndex);
			}
			else
			{
				csb.m_Button.CaptionLabel = string.Empty;
				csb.m_Button.m_PersistentGlow = true;
				
				ShopData.instance.PurchaseFirework(m_CurrentCategory, listIndex);
			}
		}
	}
	
	protected override void ProcessBuyBtnClick()
	{
		// No dialog is shown; the purchase completes at once with purchased set to true.
		if (m_LastButtonClicked == null)
			return;
			
		ConsumableShopButton csb = m_LastButtonClicked;		
			
		FireworksShopDialogDidFinish(true, csb);
	}
	
	public void ClickBuyButton()
	{
		// Requires the buy button to be visible and the player to pass CheckTransaction for the
		// item's cost.
		if (!m_BuyBtn.Hidden && PlayerData.instance.CheckTransaction(m_LastButtonClicked.m_ConsumableData.Cost)) 
		{
			ProcessBuyBtnClick();
		}
	}
	
	public void SetLastCSB(ConsumableShopButton csb){
		
		// A null argument leaves the previous selection in place.
		if(csb != null){
			m_LastButtonClicked = csb;
		}
	}
	
	protected override void SetCurrentCategory(int category)
	{
		switch (category)
		{
			case 0:
				CurrentList = ShopData.instance.Particles;
				base.SetCurrentCategory(category);
				break;
			case 1:
				CurrentList = ShopData.instance.BurstEffects;
				base.SetCurrentCategory(category);
				break;
			case 2:
				CurrentList = ShopData.instance.Colors;
				base.SetCurrentCategory(category);
				break;	
			// Unknown categories change nothing, and the base method is not called.
			default:
				break;
		}
	}

	protected override void UpdateShopItemButtons()
	{
		//Update list indices
		List_SI = CurrentPage * MaxItemsPerPage;
		// For example, with 12 items per page, 30 items and page 2, SI is 24 and EI is 35, capped
		// to 29, and the page count is ceil(30/12), which is 3. An empty list gives EI -1 and 0
		// pages.
		List_EI = List_SI + (MaxItemsPerPage - 1);
		//Cap the EI
		if (List_EI >= CurrentList.Count)
			List_EI = CurrentList.Count - 1;
		
		
		m_MaxPagesInCategory = Mathf.CeilToInt((float)CurrentList.Count / (float)MaxItemsPerPage);
	}
	
	/// <summary>
	/// iPad builds clickable page buttons and other devices build page sprites, one slot per
	/// category. A slot stays null when that category fits on one page.
	/// </summary>
	protected override void SetupPageSet(){
		if (GameManager.instance.iPad)
		{
			m_PageButtonSet = new GUIPageButtonSet[3];
		}
		else
		{
			m_PageSpriteSet = new GUIPageSpriteSet[3];
		}
		Vector2 vpPanelOffset = UIData.instance.LayoutViewportOffset("lo_ui_level select_coordinates_adbar" , "PAGE SELECT STAR");
		vpPanelOffset.y -= 5 / GameManager.instance.ScreenSize.y;		
		
		vpPanelOffset.x = 0.5f + m_TabbedPanel.m_PanelOffset.x / GameManager.instance.ScreenSize.x;	
		vpPanelOffset.y = 0.5f + (m_TabbedPanel.m_PanelOffset.y - m_TabbedPanel.m_BGSize.y / 2f) / GameManager.instance.ScreenSize.y;
		
		// The toolbar offset in viewport space; the sprite branch converts it back into a center
		// offset.
		vpPanelOffset = NNAIGUI.CenterOffsetToViewport(NNAIGUI.TabbedPanelToolbarWorldOffset);
		
		for (int i = 0; i < 3; i++){
			int currentCount = 1;
			int currentNumPages = 1;
			
			switch (i)
			{
				case 0:
					currentCount = ShopData.instance.Particles.Count;
					break;
				case 1:
					currentCount = ShopData.instance.BurstEffects.Count;
					break;
				case 2:
					currentCount = ShopData.instance.Colors.Count;
					break;
			}
				
			// With 12 items per page, 13 items give 2 pages, so a page set is built; 12 items give
			// 1 page and the slot is left null.
			currentNumPages = Mathf.CeilToInt((float)currentCount / (float)MaxItemsPerPage);
			
			if (currentNumPages <= 1)
			{
				if (GameManager.instance.iPad)
					m_PageButtonSet[i] = null;
				else
					m_PageSpriteSet[i] = null;
			}
			else
			{
				if (GameManager.instance.iPad)
				{
					m_PageButtonSet[i] = new GUIPageButtonSet(this.transform, sm_main, currentNumPages, vpPanelOffset, Vector2.one, Vector2.one * 10, kDepth_Button, 
																	UIData.instance.ShellTexData("levelselect_flower"),
																	UIData.instance.ShellTexData("levelselect_flower"),
																	UIData.instance.ShellTexData("levelselect_smallflower"));
					m_PageButtonSet[i].RefCam = ShopMenu.instance.GuiCam;
					
					// Page buttons are disabled while the shop cutscene is playing.
					if(ShopMenu.instance.ShopCutscene != null && ShopMenu.instance.ShopCutscene.isPlaying){
						m_PageButtonSet[i].Disabled = true;
					}
				}
				else
					m_PageSpriteSet[i] = new GUIPageSpriteSet(this.transform, sm_main, currentNumPages, NNAIGUI.ViewportToCenterOffset(vpPanelOffset), Vector2.one, Vector2.one * 5, kDepth_Button,
																	UIData.instance.ShellTexData("levelselect_flower"),
																	UIData.instance.ShellTexData("levelselect_smallflower"));
			}
		}
	}
	
	/// <summary>
	/// Counts the items in the current SI..EI range, so 24..29 gives 6. 12 is returned when no list
	/// is set.
	/// </summary>
	protected override int NumConsumablesOnPage(int page){
		if (CurrentList != null)
			return (List_EI - List_SI) + 1;
		else
			return 12;
	}
	
	public void FireworksShopDialogDidFinish(bool purchased, ConsumableShopButton c)
	{
		if (purchased)
		{
			// On purchase, the method logs an analytics event with the tab and item names, adds
			// the cost to debt, and queues a negative amount change for the shop display. It then
			// marks the item selected, saves it under the category cast to SHOP_FIREWORKS, and
			// makes the button glow.
			NativeExtern.Flurry_LogEventWithParam("Purchased Firework Item", categoryTabNames[m_CurrentCategory], c.m_ConsumableData.Name);
			//Let our account manager know this asset has been purchased
			PlayerData.instance.AddToDebt(c.m_ConsumableData.Cost);
			ShopMenu.instance.ModAmount = -1 * c.m_ConsumableData.Cost;
			ShopMenu.instance.DoIncrementFoxfire = true;
			
			//Let our shop systems know it was dirtied
			int listIndex = CurrentList.FindIndex(delegate(ConsumableData o){ return o == c.m_ConsumableData; });
			ShopData.instance.PurchaseFirework(m_CurrentCategory, listIndex);
			
			GameManager.instance.SavePurchasedItemData((SHOP_FIREWORKS)m_CurrentCategory, c.m_ConsumableData.UID);
			
			c.m_Button.HideCaption = true;
			c.m_Button.CaptionLabel = string.Empty;
			c.m_Button.m_PersistentGlow = true;
			
			DoAchievementsCheck();
		}

		// Runs whether or not a purchase happened, turning emission on for the current preview
		// effect.
		if (m_PreviewObj != null)
		{
			if (m_BurstEffect != null)
			{
				m_BurstEffect.SetEmit(true);	
			}	
		}		
	}
	
	/// <summary>
	/// Each achievement is tried only while it is locked, using the owned-item count of its
	/// matching shop type.
	/// </summary>
	private void DoAchievementsCheck()
	{
		//Check first to avoid polling req
		if (!AchievementsManager.instance.IsAchievementUnlocked(LiftOff.Achievements.ACID.A012_MrSparkly))
		{
			AchievementsManager.instance.TryUnlockAchievement(
				GameManager.instance.GetOwnedIdSet(SHOP_TYPE.Particles).Count, 
				LiftOff.Achievements.ACID.A012_MrSparkly
			);
		}
		
		if (!AchievementsManager.instance.IsAchievementUnlocked(LiftOff.Achievements.ACID.A013_SoShapely))
		{
			AchievementsManager.instance.TryUnlockAchievement(
				GameManager.instance.GetOwnedIdSet(SHOP_TYPE.BurstEffects).Count, 
				LiftOff.Achievements.ACID.A013_SoShapely
			);
		}
		
		if (!AchievementsManager.instance.IsAchievementUnlocked(LiftOff.Achievements.ACID.A014_PaintTheSky))
		{
			AchievementsManager.instance.TryUnlockAchievement(
				GameManager.instance.GetOwnedIdSet(SHOP_TYPE.Colors).Count, 
				LiftOff.Achievements.ACID.A014_PaintTheSky
			);
		}
		
	}
}
