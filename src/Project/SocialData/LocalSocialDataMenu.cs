/*
 * Builds a two-tab grid menu that shows achievements and per-stage high scores, with controller
 * (moga) navigation. Start gathers the high-score list from the non-secret stages of the leading
 * run of unlocked worlds, picks the list for the current tab, and sets up the texture data and the
 * sprite manager for locked entries before base.Start runs. Each Update handles controller connect
 * and disconnect, rebuilds when the shared needsReInit flag is set, draws stage names over the
 * visible score buttons, applies initialTab once, and on a tab change destroys all item buttons
 * and creates them again. SetupShopItemButtonLayout places one button per list entry across pages,
 * either creating buttons or refreshing existing ones.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LiftOff.Social;

public class LocalSocialDataMenu : GenericSocialTemplate
{
	public SpriteManager sm_lockedAch;
	/// <summary>
	/// Holds the same list object as SocialData.instance.TW_Achievements, assigned in Start.
	/// </summary>
	List<SocialConsumableData> achievementsList;
	List<SocialConsumableData> scoresList;
	public ControllerMenu mogaMenu;
	private static ConsumableSocialButton lastCSB = null;
	private static SocialCategory lastSubmittedCategory;
	/// <summary>
	/// Stays false until the end of the first Update, so DoInitialTabChange and the extra
	/// controller selection run only on that frame.
	/// </summary>
	bool initialTabChangeDone = false;
	/// <summary>
	/// Tab index pushed into the tabbed panel on the first Update. Being static, it is shared by
	/// every instance and is never reset here.
	/// </summary>
	public static int initialTab = 0;
	
	/// <summary>
	/// Moves the locked-icon sprite manager to the same offset as the base placement, so locked
	/// icons move with the rest of the menu.
	/// </summary>
	protected override void DoUpdatePlacement(Vector3 offset)
	{
		base.DoUpdatePlacement(offset);
		
		if (sm_lockedAch != null)
			sm_lockedAch.transform.position = offset;
	}
	public override void DeInit()
	{
		base.DeInit();
	}
	public override void DeInitButtons()
	{
		base.DeInitButtons();
	}
	
	protected override void Awake()
	{
		// Set before base.Awake, so the value is already in place while the base Awake runs.
		m_iCurrentSocialType = SOCIAL_TAB.SOCIALMENU;
		
		base.Awake();
		m_ShopName				= "ACHIEVEMENTS";
		// Tab 0 is achievements and tab 1 is high scores. Every CurrentCategory == 0 or == 1 check
		// in this class relies on this order.
		numCategories = 2;
		categoryTabNames = new string[numCategories];
		categoryTypes = new SocialCategory[numCategories];
		categoryTabNames[0] = StringDB.instance.GetString("ID_SOCIAL1A");
		categoryTypes[0] = SocialCategory.ACHIEVEMENT;
		categoryTabNames[1] = StringDB.instance.GetString("ID_SOCIAL1B");
		categoryTypes[1] = SocialCategory.HIGHSCORE;
		m_HasBuyBtn = false;
		
		m_CameraFactor = 55f;
	}
	protected override void SetupShopItemButtonLayout(bool shouldUpdate, int maxRowsPerPage, int maxColsPerPage, Vector2 centerOffset, Vector2 drawableSpace)
	{
		// Existing buttons are refreshed only when a list of them exists. Otherwise the loop below
		// creates new ones.
		bool rebuild = shouldUpdate;
		if (consumableAchievementButtons == null)
			rebuild = false;
		
		
		// all buttons are contingent on all buy buttons being the same size
			nData = UIData.instance.ShellTexData("black_foxfire_95");
		
		
			gData = UIData.instance.ShellTexData("level_selector_sm");
		
			tData = UIData.instance.ShellTexData("black_foxfire_down_foxfireshop");
		
		
		Vector2 cSizePadding = Vector2.zero; // x is padding, so width = x + width of a gData
		if (GameManager.instance.iPad)
		{
			cSizePadding = gData[1] + cData[1];
		}
		else
		{
			cSizePadding = gData[1];
		}
		// The high-score tab swaps in the blue textures. These are also the textures that the
		// spacing below is based on.
		if (CurrentCategory == 1)
		{
			nData = UIData.instance.ShellTexData("blue_foxfire");
			
			
			gData = UIData.instance.ShellTexData("blue_foxfire_down");
			tData = UIData.instance.ShellTexData("blue_foxfire_down");
		}
		
		if (consumableAchievementButtons == null)
			consumableAchievementButtons = new List<ConsumableSocialButton>();
		
		// Spare room per cell side. For example, with 600 of width, 4 columns and 100-wide
		// buttons: (600 - 400) / 8 = 25, so the column step below becomes 25*2 + 100 = 150.
		float minHorOffset = (drawableSpace.x - (maxColsPerPage * nData[1].x))/(2 * maxColsPerPage);
		float minVertOffset = (drawableSpace.y - (maxRowsPerPage * nData[1].y))/(2 * maxRowsPerPage);
		
		Vector2 btnPaddingBase;
		Vector2 positionBase;
		if (!GameManager.instance.iPhoneAspect)
		{
			
			btnPaddingBase = new Vector2(minHorOffset*2f + nData[1].x, 2f*minVertOffset + nData[1].y);
			
			// Starts from the top-left corner of the drawable space, then shifts in by one button
			// width plus the margin, and down by half a button.
			positionBase = (centerOffset + new Vector2(-drawableSpace.x, drawableSpace.y)/2f) + new Vector2(nData[1].x + minHorOffset, -nData[1].y/2f);
		}
		else
		{
			
			// In this layout the step is taken from the glow texture size (plus the cData size on
			// iPad) instead of the normal texture, and the results are rounded up to whole units.
			Vector2 posSpace = new Vector2(Mathf.CeilToInt(drawableSpace.x - (cSizePadding.x*maxColsPerPage)), Mathf.CeilToInt(drawableSpace.y - (cSizePadding.y*maxRowsPerPage)));

			btnPaddingBase = new Vector2(Mathf.CeilToInt((posSpace.x/(float)maxColsPerPage) + cSizePadding.x), Mathf.CeilToInt(cSizePadding.y + 2));
			
			positionBase = (centerOffset + new Vector2(-drawableSpace.x, drawableSpace.y)/2f) + new Vector2((gData[1].x), -(gData[1].y))/2f + new Vector2(10, 2) ;
		}
		
		
		// Start and end indices of the visible page. For example, page 1 with 12 items per page
		// shows items 12 to 23. Every other button is created too, but hidden.
		int List_SIThisPage = m_CurrentPage * MaxItemsPerPage;
		int List_EIThisPage = List_SIThisPage + MaxItemsPerPage;
		for (int i = 0; i < (CurrentList.Count); i++)
		{

			
			// mod means unlocked. For achievements this comes from AchievementsManager by list
			// index. For scores it means a high score above zero.
			bool mod = false;
			if (CurrentCategory == 0)
			{
				mod = AchievementsManager.instance.IsAchievementUnlocked(i);
			}
			else
			{
				mod = CurrentList[i].Value > 0;
			}
			
			
			// Cell position repeats on each page. For example, with 12 per page and 4 columns,
			// item 17 gives 17 % 12 = 5, which is row 1, column 1.
			int iRow = (i % MaxItemsPerPage)/maxColsPerPage;
			int iCol = (i % MaxItemsPerPage)%maxColsPerPage;
			
			Vector2 btnPadding = new Vector2(btnPaddingBase.x*iCol, -btnPaddingBase.y*iRow);
			
			Vector2 position = positionBase + btnPadding;
			
			Vector2 v = NNAIGUI.CenterOffsetToViewport(position);
			
			
			
			// Refresh path indexes consumableAchievementButtons by i, so it needs at least
			// CurrentList.Count buttons, in the same order as the list.
			if (rebuild)
			{
				consumableAchievementButtons[i].m_ConsumableData = CurrentList[i];
				consumableAchievementButtons[i].m_Button.HideCaption = false;
				consumableAchievementButtons[i].m_Button.m_PersistentGlow = false;
				consumableAchievementButtons[i].m_Button.RefreshSpriteLabel();
				bool hidden = (i < List_SIThisPage || i >= List_EIThisPage);
				consumableAchievementButtons[i].m_Button.SetHidden(hidden);
				consumableAchievementButtons[i].m_Button.Highlighted = false;
				consumableAchievementButtons[i].m_Button.CurrentStepState = GUIButton.StepState.NONE;
				if (!hidden && mogaMenu != null)
				{
					// Controller rows are offset by 2 for item cells. MogaInit places the tab
					// arrows on row 5.
					mogaMenu.SetObject(iRow+2, iCol, consumableAchievementButtons[i], ResultsMenu.SocialGrIndex);
				}
			}
			else
			{
				
				
				Vector2[] iData = null;
				
				
				// do we have the consumable?
				Vector2[] background = tData;
				Vector2[] normal = nData;
				Vector2[] glowing = gData;
				
				// Unlocked entries show their own texture. Locked ones show the lock icon, and on
				// the score tab they also use the grey and blue-down textures.
				if (mod)
				{
					iData = CurrentList[i].TexData;
					
					
					
				}
				else
				{
					iData = UIData.instance.ShellTexData("foxfire_lock");
					
					
					
					
					if (CurrentCategory == 1)
					{
						normal = UIData.instance.ShellTexData("grey_foxfire");
						background = UIData.instance.ShellTexData("blue_foxfire_down");
					}
					
				}
				
				GUIButton btn = NNAIGUI.AddTextLessButton("Button: Results Item Index #" + i, this.gameObject,
					sm_main, GUIButton.LabelStyle.TEXT_AND_SPRITE_WITH_CAPTIONS, GUIButton.PressedStyle.TOUCHED_WITH_GLOW, Vector2.one, v,
					kDepth_Button, normal, background, iData, glowing, GUIButtonSoundType.Purchase);
				
				btn.RefCam = guiCam;
				btn.TwoStep = true;
				// Label sprites are drawn by the shop sprite manager when unlocked and by
				// sm_lockedAch when locked, so sm_lockedAch must exist before creating buttons.
				if (mod)
					btn.m_LabelSpriteManager = sm_shop;
				else
					btn.m_LabelSpriteManager = sm_lockedAch;
				btn.m_CaptionFontIndex = 0;
				btn.m_CaptionLabelSize = 0.25f;
				btn.m_LabelStatus = GUIButton.LabelStatus.SPRITE;
				btn.m_CaptionSpriteExists = true;
				btn.m_CaptionLabelColor = Color.white;
				btn.m_CaptionLabelOffset = new Vector3(-cData[1].x, -nData[1].y + cData[1].y, 0);
				btn.m_CaptionLabelExists = true;
				
				bool hidden = (i < List_SIThisPage || i >= List_EIThisPage);
				
				btn.SetHidden(hidden);
				
				// Only positive high scores get a caption. Zero scores and achievements get an
				// empty caption.
				if (CurrentCategory == 1 && CurrentList[i].Value > 0)
				{
					btn.CaptionLabel = string.Empty+CurrentList[i].Value;
				}
				else
				{
					btn.CaptionLabel = string.Empty;
				}
				
				btn.CaptionLabelAnchor =  TextAnchor.MiddleLeft;
				
				btn.SetAlpha(1.0f);
				btn.m_PersistentGlow = false;
				btn.Highlighted = false;
				btn.CurrentStepState = GUIButton.StepState.NONE;
				
				// Buttons are appended in index order, so button i always matches CurrentList[i].
				// Update and the refresh path depend on this.
				ConsumableSocialButton ci = new ConsumableSocialButton(btn, CurrentList[i]);
				consumableAchievementButtons.Add(ci);
				
				if (!hidden && mogaMenu != null)
				{
					mogaMenu.SetObject(iRow+2, iCol, ci, 2);
				}
			}
		}
	}
	
	public override void ClearLast()
	{
		base.ClearLast();
	}
	
	protected override void Start()
	{
		// The results screen's controller menu, when present, replaces the one assigned on this
		// component.
		if (ResultsMenu.instance && ResultsMenu.instance.mogaMenu != null)
		{
			mogaMenu = ResultsMenu.instance.mogaMenu;
		}
		
		if (CurrentCategory == 0)
		{
			nData = UIData.instance.ShellTexData("black_foxfire_95");
		}
		else
		{
			nData = UIData.instance.ShellTexData("blue_foxfire");
		}
		
		gData = UIData.instance.ShellTexData("level_selector_sm");
		
		tData = UIData.instance.ShellTexData("black_foxfire_down_foxfireshop");
		cData = UIData.instance.ShellTexData("foxfire_no_outline_fail");
		
		
		achievementsList = SocialData.instance.TW_Achievements;
		
		SocialConsumableData cd;
		scoresList = new List<SocialConsumableData>();
		
		List<World> W = GameManager.instance.GlobalGameData.Worlds;
		
		for (int i = 0; i < W.Count; ++i)
		{
			// Stops at the first locked world or at GameData.MaxWorlds. Worlds after a locked one
			// are left out even if they are unlocked.
			if (i >= GameData.MaxWorlds || !W[i].Unlocked)
				break;
			for (int j = 0; j < W[i].Stages.Count; ++j)
			{
				Stage curStage = W[i].Stages[j];
				
				// Secret stages are skipped, so positions in scoresList do not line up with stage
				// positions inside a world.
				if (curStage.Secret)
				{
					continue;
				}
				
				cd = new SocialConsumableData();
				cd.Name = curStage.Label.ToString();
				cd.Value = curStage.HighScore;
				scoresList.Add(cd);
			}
		}
		
		
		if (CurrentCategory == 0)
			CurrentList = achievementsList;
		else
			CurrentList = scoresList;
		
		
		Transform transform = this.gameObject.transform;
		
		transform.position = Vector3.zero;
		
		// Created before base.Start, so it is already assigned while the base setup runs.
		if (sm_lockedAch == null)
			sm_lockedAch = NNAIGUI.CreateSpriteManager("SM: Locked Items", "lo_ui_menus_sprite", this.gameObject, "LiftOff/Sprite/VertexColorBlend", 3004);
		
		base.Start();
		
		MogaInit();
		ResultsMenu.instance.ControllerSetInitialSelectedButton();
	}
	
	private void MogaInit()
	{
		if (GameManager.mogaEnabled && mogaMenu != null)
		{
			mogaMenu.SetObject(5, 0, m_TabbedLeftArrow, 0);
			mogaMenu.SetObject(5, 3, m_TabbedRightArrow, 0);	
		}	
	}
	
	private void ControllerSetInitialSelectedButton()
	{
		if (GameManager.UseMogaMenus())
		{
			mogaMenu.SetCurrentControllAt(2, 0);
		}
	}
	
	private void DoInitialTabChange()
	{
		if (m_TabbedPanel != null && m_TabbedPanel.m_Tabs != null)
		{
			m_TabbedPanel.m_Tabs.CurrentTab = initialTab;
		}
	}
	
	protected override void Update()
	{
		//This functionality is same on all Controller Menu systems
		if (GameManager.mogaStatusChanged)
		{
			if (GameManager.mogaConnected)
			{	
				ResultsMenu.instance.ControllerSetInitialSelectedButton();
			}
			else	//mogaStatus changed to False
			{
				if (mogaMenu != null)
					mogaMenu.Release();
			}
			GameManager.mogaStatusChanged = false;
		}
		
		if (mogaMenu != null)
		{
			mogaMenu.SetTabbedPanel(m_TabbedPanel);
			mogaMenu.UpdateTabs(ref m_CurrentCategory);
		}
		// needsReInit is static on GenericSocialTemplate, so setting it from anywhere makes this
		// menu tear down and rebuild its buttons on the next frame.
		if (GenericSocialTemplate.needsReInit)
		{
			HidePreviewText();
			DeInitButtons();
			UpdateShopItemButtonLayout();
			UpdateShopItemButtons();
			UpdatePageSet();
			GenericSocialTemplate.needsReInit = false;
		}
		
		
		// Score-tab names are drawn every frame for non-hidden buttons. The text position is the
		// button position with z reduced by 300.
		if (consumableAchievementButtons != null && CurrentCategory == 1)
		{
			for (int i = 0; i < consumableAchievementButtons.Count; i++)
			{
				Vector3 wp = consumableAchievementButtons[i].m_Button.WorldPosition;
				wp.z -= 300;
				if (!consumableAchievementButtons[i].m_Button.Hidden)
				NNAIGUI.DrawStringWithShadow(
					0, 
					CurrentList[i].Name,
					wp, 
					0.25f, BitmapFontHorizontalAlignment.Center, BitmapFontVerticalAlignment.Center, Color.white
				);
			}
		}
		
		
		// The tab is set before the Changed check below, so a non-zero initialTab causes the
		// rebuild in ProcessShopCategoryClick during this same frame.
		if (!initialTabChangeDone)
			DoInitialTabChange();
		
		if (m_TabbedPanel != null && TabGroup.Changed(m_TabbedPanel.Tabs))
		{
			ProcessShopCategoryClick();
		}
		
		if (!initialTabChangeDone)
		{
			initialTabChangeDone = true;
			//Set the controller selection again once the first tab change is done, so that controller control
			//is set properly when coming to this page from the results screen
			if (ResultsMenu.instance.mogaMenu != null)
				ResultsMenu.instance.ControllerSetInitialSelectedButton();
		}
		
		
		// Runs every frame to catch presses on the item buttons.
		UpdateShopItemsList(consumableAchievementButtons);
		
		
		PageButtonUpdate();
		
		//If controller was used on page change mode, and we switched to buttons on this page, then set control properly
		if (mogaMenu != null && mogaMenu.CurrentElementsGroup() != ResultsMenu.SocialGrIndex && mogaMenu.GroupChanged())
		{
			HidePreviewText();
		}
	}
	
	private void UpdateShopItemsList(List<ConsumableSocialButton> list)
	{
		// The first pressed button in list order wins. Every other button has its step state and
		// highlight cleared. When nothing is pressed, all sprites are reset to white each frame.
		if (list != null)
		{
			List<ConsumableSocialButton> csbs = list.FindAll(csb => (GUIButton.Pressed(csb.m_Button)));
			
			if (csbs.Count > 0)
			{
				list.FindAll(csb => (csb != csbs[0])).ForEach(csb => {
					csb.m_Button.CurrentStepState = GUIButton.StepState.NONE;
					csb.m_Button.Highlighted = false;
				});
				ProcessInitialShopItemPress(csbs[0]);
			}
			else
			{
				list.ForEach(csb => {
					Color c = Color.white;
					csb.m_Button.SetSpriteColor(c, 576);
				});
			}
		}
	}
	
	protected override void ProcessShopCategoryClick()
	{
		// Destroys and nulls the old buttons, so SetupShopItemButtonLayout creates fresh ones with
		// the new tab's textures instead of refreshing.
		if (consumableAchievementButtons != null)
		{
			consumableAchievementButtons.ForEach( s => s.m_Button.DeInit() );
			consumableAchievementButtons.Clear();
			consumableAchievementButtons = null;
		}
		
		
		int curID = m_TabbedPanel.Tabs.CurrentTab;
		
		DeInitButtons();
		
		SetCurrentCategory(curID);
		
		if (CurrentCategory == 0)
			CurrentList = achievementsList;
		else
			CurrentList = scoresList;
		
		// A tab switch always returns to the first page.
		CurrentPage = 0;
		
		
		
		// Page bounds are computed before the layout and the page set use them.
		UpdateShopItemButtons();
		UpdateShopItemButtonLayout();
		UpdatePageSet();
		
		
		
		base.ProcessShopCategoryClick();
	}

	protected override void ProcessInitialShopItemPress(ConsumableSocialButton csb)
	{
		m_LastButtonClicked = csb;
		csb.m_Button.Highlighted = true;
		
		bool hideBuy = false;
		SetBuyButtonHidden(hideBuy);
		
		base.ProcessInitialShopItemPress(csb);
	}

	public override void ProcessBuyBtnClick()
	{
	}
	
	protected override void SetCurrentCategory(int category)
	{
		base.SetCurrentCategory(category);
	}
	
	protected override void UpdateShopItemButtons()
	{
		// For example, with 30 items, 12 per page and page 2: List_SI is 24, List_EI is 35 clamped
		// to 29, and the page count is ceil(30/12) = 3. An empty list gives List_EI = -1 and 0
		// pages.
		List_SI = CurrentPage * MaxItemsPerPage;
		List_EI = List_SI + (MaxItemsPerPage - 1);
		if (List_EI >= CurrentList.Count)
			List_EI = CurrentList.Count - 1;
		m_MaxPagesInCategory = Mathf.CeilToInt((float)CurrentList.Count/(float)MaxItemsPerPage);
	}
	
	protected override void SetupPageSet()
	{
		m_PageButtonSet = null;
		m_PageSpriteSet = null;
		
		m_PageSpriteSet = new GUIPageSpriteSet[2];
		
		
		Vector2 PageCoordinatesViewport = UIData.instance.LayoutViewportOffset("lo_ui_level select_coordinates_adbar", "PAGE SELECT STAR");
		
		PageCoordinatesViewport.y -= 5f/GameManager.instance.ScreenSize.y;
		
		//Align with the location of the tabbed panel
		PageCoordinatesViewport.x = 0.5f + (m_TabbedPanel.m_PanelOffset.x/GameManager.instance.ScreenSize.x);
		PageCoordinatesViewport.y = 0.5f + ((m_TabbedPanel.m_PanelOffset.y-(m_TabbedPanel.m_BGSize.y/2.0f))/GameManager.instance.ScreenSize.y);
		
		// This final assignment is the value used for placing the page indicators.
		PageCoordinatesViewport = NNAIGUI.CenterOffsetToViewport(NNAIGUI.TabbedPanelToolbarWorldOffset);
		
		
		
		// A page indicator is built only for tabs with more than one page. For example, 12 entries
		// at 12 per page gives one page, so that slot stays null.
		for (int i = 0; i < numCategories; i++ )
		{
			int numConsumables = 1;
			int pageCount = 1;
			switch (categoryTypes[i]) 
			{
				case SocialCategory.ACHIEVEMENT:
					numConsumables = achievementsList.Count;
				break;
				case SocialCategory.HIGHSCORE:
					numConsumables = scoresList.Count;
				break;
			}
			pageCount = Mathf.CeilToInt((float)numConsumables/(float)MaxItemsPerPage);
			if (pageCount > 1)
			{
				m_PageSpriteSet[i] = new GUIPageSpriteSet(this.transform, sm_main, pageCount, NNAIGUI.ViewportToCenterOffset(PageCoordinatesViewport), Vector2.one, Vector2.one * 5, kDepth_Button, UIData.instance.ShellTexData("levelselect_flower"), UIData.instance.ShellTexData("levelselect_smallflower"));
			}
			else
				m_PageSpriteSet[i] = null;
		}
	}

	/// <summary>
	/// Counts entries on the current page from the bounds set in UpdateShopItemButtons, ignoring
	/// the page argument. For example, 24 to 29 gives 6, and an empty list gives 0. A null list
	/// returns a fixed 12.
	/// </summary>
	protected override int NumConsumablesOnPage(int page)
	{
		if (CurrentList != null)
			return List_EI - List_SI + 1;
		else
			return 12;
	}
	public void FireworksShopDialogDidFinish(bool purchased, ConsumableSocialButton c)
	{Debug.Log ("FireworksShopDialogDidFinish");
		
	}
	
}
