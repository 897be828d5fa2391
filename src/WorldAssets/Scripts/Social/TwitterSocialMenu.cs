/*
 * Builds and runs the Twitter tab of the social menu: two tabs, owned achievements and owned high
 * scores, each shown as a paged grid of buttons, plus a tweet button that posts the selected
 * entry. Start picks textures and the source list, runs the base setup and adds the tweet button;
 * SetupShopItemButtonLayout creates or reuses one button per owned entry and registers visible
 * ones with the controller menu. Pressing an entry stores it in m_LastButtonClicked and shows the
 * tweet button, and ProcessBuyBtnClick hands it to PostTwitter for the native dialog. A result
 * string given to NonStaticFinishPost reaches the static FinishPost, which removes the posted
 * entry, saves, and sets needsReInit so the next Update rebuilds the buttons and page markers.
 */
using UnityEngine;
using System.Collections.Generic;

public class TwitterSocialMenu : GenericSocialTemplate
{
	/// <summary>
	/// Static guard shared by every instance: set when a post goes to the native dialog and cleared
	/// in FinishPost, so a second tweet cannot start while one is pending.
	/// </summary>
	public static bool twModuleBusy = false;
	
	/// <summary>
	/// Set at the end of Start so the first Update afterwards chooses the opening tab and
	/// controller selection exactly once.
	/// </summary>
	private bool justStarted = false;

	/// <summary>
	/// Controller navigation menu taken from SocialMenu in Start; while it is null, all controller
	/// registration here is skipped.
	/// </summary>
	private ControllerMenu mogaMenu;

	/// <summary>
	/// Set when Update switches to the high score tab at start; the next layout pass resets the
	/// controller selection and clears it.
	/// </summary>
	private bool forceResetInitialItem;
	
	public TwitterSocialMenu()
	{
	}
	
	protected override void DoUpdatePlacement(Vector3 offset)
	{
		base.DoUpdatePlacement(offset);

	}

	public override void DeInit()
	{
		base.DeInit();
	}
	
	public override void DeInitButtons()
	{
		base.DeInitButtons();
	}
	
	/// <summary>
	/// Sets the social type before base.Awake, then defines the two tabs; index 0 is achievements
	/// and 1 is high scores, and the rest of the class relies on that order through CurrentCategory
	/// == 0 and == 1.
	/// </summary>
	protected override void Awake()
	{
		twModuleBusy = false;
		m_iCurrentSocialType = LiftOff.Social.SOCIAL_TAB.TWITTER;
		base.Awake();
		
		numCategories = 2;
		categoryTabNames = new string[numCategories];
		categoryTypes = new LiftOff.Social.SocialCategory[numCategories];
		
		categoryTabNames[0] = StringDB.instance.GetString("ID_SOCIAL1A");
		categoryTypes[0] = LiftOff.Social.SocialCategory.ACHIEVEMENT;

		categoryTabNames[1] = StringDB.instance.GetString("ID_SOCIAL1B");
		categoryTypes[1] = LiftOff.Social.SocialCategory.HIGHSCORE;
		
		m_HasBuyBtn = true;
		
		m_CameraFactor = 55.0f;
	}
	
	/// <summary>
	/// Walks CurrentList and skips entries whose UID is not in the owned id list for the tab, so
	/// realIndex counts owned entries only. With update true, buttons already in
	/// consumableAchievementButtons are rebound to new data; past that count, new buttons are
	/// created and appended.
	/// </summary>
	protected override void SetupShopItemButtonLayout(bool update, int maxRowsPerPage, int maxColsPerPage, Vector2 centerOffset, Vector2 drawableSpace)
	{
		Vector2 verticalPaddingSpace = new Vector2(0.0f, 0.0f);
		
		nData = UIData.instance.ShellTexData("black_foxfire_95");
		gData = UIData.instance.ShellTexData("level_selector_sm");
		tData = UIData.instance.ShellTexData("black_foxfire_down_foxfireshop");

		Vector2 adjSpace = Vector2.zero;

		// On iPad the cell step adds the caption size (cData) to the glow size; elsewhere only the
		// glow size is used. adjSpace is read only in the iPhone-aspect branch.
		if (GameManager.instance.iPad)
		{
			adjSpace = gData[1] + cData[1] + new Vector2(0.0f, -verticalPaddingSpace.y);
		}
		else
		{
			adjSpace = gData[1];
		}

		// The high score tab swaps in blue textures after adjSpace is computed, so that spacing
		// still comes from the black tab's glow size.
		if (CurrentCategory == 1)
		{
			nData = UIData.instance.ShellTexData("blue_foxfire");
			gData = UIData.instance.ShellTexData("blue_foxfire_down");
			tData = UIData.instance.ShellTexData("blue_foxfire_down");
		}	
				
		if (consumableAchievementButtons == null)
		{
			consumableAchievementButtons = new List<ConsumableSocialButton>();
		}
		
		int n = NumConsumablesOnPage(m_CurrentPage);
		int numRows = 0;
		if (numRows > (maxRowsPerPage * maxColsPerPage))
		{
			numRows = n - (n % (maxRowsPerPage * maxColsPerPage));
		}
		else
		{
			numRows = n;
		}
		
		// Each separation is half the leftover space per cell: drawable width 600 with 3 columns
		// of 150-wide buttons leaves 150, so colSep = 150 / 6 = 25 and each cell is 2 * 25 + 150 =
		// 200 wide.
		float colSep = (float)(drawableSpace.x - (float)maxColsPerPage * nData[1].x) / (2.0f * maxColsPerPage);
		float rowSep = (float)(drawableSpace.y - (float)maxRowsPerPage * nData[1].y) / (2.0f * maxRowsPerPage);
		
		Vector2 shopItemSpace;
		Vector2 firstOffset;
		
		if (!GameManager.instance.iPhoneAspect)
		{
			shopItemSpace = new Vector2(2.0f * colSep + nData[1].x, 2.0f * rowSep + nData[1].y);
			// The first cell sits from the top-left corner of the drawable area, shifted right by
			// a button width plus colSep and down by half a button height.
			firstOffset = centerOffset + new Vector2(-drawableSpace.x, drawableSpace.y) / 2.0f + new Vector2(nData[1].x + colSep, -nData[1].y / 2.0f);
		}
		else
		{
			Vector2 phDrawableSpace = new Vector2(Mathf.CeilToInt(drawableSpace.x - adjSpace.x * maxColsPerPage), Mathf.CeilToInt(drawableSpace.y - adjSpace.y * maxRowsPerPage));
			
			shopItemSpace = new Vector2(Mathf.CeilToInt(phDrawableSpace.x / maxColsPerPage + adjSpace.x), Mathf.CeilToInt(adjSpace.y) + 2.0f);
			firstOffset = centerOffset + new Vector2(-drawableSpace.x, drawableSpace.y) / 2.0f + new Vector2(gData[1].x, -gData[1].y) / 2.0f + new Vector2(10.0f, 13.0f);
		}
		
		int realIndex = 0;
		
		for (int i = 0; i < CurrentList.Count; i++)
		{
			if (CurrentCategory == 0 && !GameManager.instance.owned_tw_achievements_ids.Contains(CurrentList[i].UID))
			{
				continue;
			}
			if (CurrentCategory == 1 && !GameManager.instance.owned_tw_highscores_ids.Contains(CurrentList[i].UID))
			{
				continue;
			}
			
			// Row and column within a page: with MaxItemsPerPage 6 and 3 columns, realIndex 7
			// gives 7 % 6 = 1, so row 0, column 1, the same cell as index 1 on page 0.
			int r = realIndex % MaxItemsPerPage / maxColsPerPage;
			int c = realIndex % MaxItemsPerPage % maxColsPerPage;
			
			Vector2 currOffset = new Vector2(shopItemSpace.x * c, -shopItemSpace.y * r);
			
			Vector2 finalOffset = firstOffset + currOffset;
			
			Vector2 adjustedFinalOffset = NNAIGUI.CenterOffsetToViewport(finalOffset);
			
			float capFontSize = 24.0f;
			
			if (update == true && realIndex < consumableAchievementButtons.Count)
			{
				consumableAchievementButtons[realIndex].m_ConsumableData = CurrentList[i];
				consumableAchievementButtons[realIndex].m_Button.HideCaption = false;
				consumableAchievementButtons[realIndex].m_Button.m_PersistentGlow = false;
				
				// A button is shown only if realIndex is in [page * MaxItemsPerPage, page *
				// MaxItemsPerPage + numRows); on page 1 with 6 per page and numRows 2, only
				// indices 6 and 7 show. The rest stay in the list, hidden.
				if (realIndex - (m_CurrentPage * MaxItemsPerPage) >= numRows || realIndex < (m_CurrentPage * MaxItemsPerPage))
				{
					consumableAchievementButtons[realIndex].m_Button.SetHidden(true);
				}
				else
				{
					consumableAchievementButtons[realIndex].m_Button.SetHidden(false);
					Debug.LogError("Setting at row:" + (r + 2) + " col: " + c);
					if (mogaMenu != null){
						// Item buttons go into controller group 2, with their grid rows offset by
						// 2.
						mogaMenu.SetObject(r+2, c, consumableAchievementButtons[realIndex], 2);
					}
				}
				
				consumableAchievementButtons[realIndex].m_Button.Highlighted = false;
				consumableAchievementButtons[realIndex].m_Button.CurrentStepState = GUIButton.StepState.NONE;
			}
			else
			{
				GUIButton sc = NNAIGUI.AddTextLessButton("Button: Shop Item Index #" + realIndex, gameObject, sm_main, GUIButton.LabelStyle.TEXT_AND_SPRITE_WITH_CAPTIONS, 
					GUIButton.PressedStyle.TOUCHED_WITH_GLOW, Vector2.one,
					adjustedFinalOffset, kDepth_Button, nData,
					tData, CurrentList[i].TexData, 
					gData, GUIButtonSoundType.Purchase);
				
				sc.RefCam = guiCam;
				sc.TwoStep = true;
				sc.m_LabelSpriteManager = sm_shop;
				
				// AssetData, when present, may carry an "r, g, b" label color.
				if (string.IsNullOrEmpty(CurrentList[i].AssetData) == false)
				{
					Debug.Log("gb.name : "+CurrentList[i].Name);
					
					sc.m_Label = CurrentList[i].Name;
					sc.m_LabelWrapWidth = 70.0f;
					sc.m_LabelOverrideLineHeight = true;
					sc.m_LabelLineHeight = capFontSize;
						
					// The string is split into at most three trimmed parts, so "0.2, 0.6, 1" gives
					// r 0.2, g 0.6, b 1. The color is set only if all three parse; otherwise
					// m_LabelColor is left as it was.
					string[] splitLabel = CurrentList[i].AssetData.Split(new string[] {","}, 3, System.StringSplitOptions.None);
					for (int si = 0; si < splitLabel.Length; si++)
					{
						splitLabel[si] = splitLabel[si].Trim();
					}
					Color _newColor = Color.white;
					if (splitLabel.Length == 3)
					{
						if (float.TryParse(splitLabel[0], out _newColor.r) && float.TryParse(splitLabel[1], out _newColor.g) && float.TryParse(splitLabel[2], out _newColor.b))
						{
							sc.m_LabelColor = _newColor;
						}
					}
				}
				else
				{
					sc.m_Label = string.Empty;
					sc.m_LabelWrapWidth = 0.0f;
					sc.m_LabelOverrideLineHeight = false;
					sc.m_LabelLineHeight = 0.0f;
				}
				sc.m_Label = CurrentList[i].Name;
				sc.m_CaptionFontIndex = 0;
				sc.m_CaptionLabelSize = 0.25f;
				sc.m_LabelStatus = GUIButton.LabelStatus.SPRITE;
				sc.m_CaptionSpriteExists = true;
				sc.m_CaptionLabelColor = Color.white;
				sc.m_CaptionSpriteOffset = new Vector3(-cData[1].x + verticalPaddingSpace.x, -nData[1].y + cData[1].y - verticalPaddingSpace.y, 0.0f);
				sc.m_CaptionLabelOffset = new Vector3(-cData[1].x + verticalPaddingSpace.x, -nData[1].y + cData[1].y - verticalPaddingSpace.y, 0.0f);
				sc.m_CaptionLabelExists = true;
				
				// Same page-visibility rule as the reuse path above.
				bool buttonShouldBeHidden = (realIndex - (m_CurrentPage * MaxItemsPerPage) >= numRows || realIndex < (m_CurrentPage * MaxItemsPerPage));
				sc.SetHidden(buttonShouldBeHidden);
				// High score buttons show the score Value in the caption and achievements show
				// none; PostTwitter reads this caption when it builds a score message.
				if (CurrentCategory == 1)
				{
					sc.CaptionLabel = string.Empty + CurrentList[i].Value;
				}
				else
				{
					sc.CaptionLabel = string.Empty;
				}
				sc.CaptionLabelAnchor = TextAnchor.MiddleLeft;
				sc.SetAlpha(1.0f);
				sc.m_PersistentGlow = false;
				sc.Highlighted = false;
				sc.CurrentStepState = GUIButton.StepState.NONE;
				ConsumableSocialButton csb = new ConsumableSocialButton(sc, CurrentList[i]);
				consumableAchievementButtons.Add(csb);

				// New buttons are registered with the controller grid only when controller menus
				// are on and the button is visible.
				if (GameManager.UseMogaMenus() && mogaMenu != null && buttonShouldBeHidden == false)
				{
					SocialMenu.instance.mogaMenu.SetObject(r+2, c, csb, 2);
				}
			}
			realIndex++;
		}
		// Deferred from Update's first-frame tab switch, so the initial selection is set once the
		// new buttons exist.
		if (forceResetInitialItem)
		{
			SocialMenu.instance.ControllerSetInitialSelectedButton(Direction.UP);
			forceResetInitialItem = false;
		}
	}
	
	public override void ClearLast()
	{
		base.ClearLast();
	}
	
	/// <summary>
	/// Chooses textures and the source list for the current tab before base.Start runs, then
	/// creates the tweet button.
	/// </summary>
	protected override void Start()
	{
		mogaMenu = SocialMenu.instance.mogaMenu;
		if (mogaMenu!=null)
		{
			mogaMenu.ResetAction();
		}
		if (CurrentCategory == 0){
			nData = UIData.instance.ShellTexData("black_foxfire_95");
		}else{
			nData = UIData.instance.ShellTexData("blue_foxfire");
		}
		gData = UIData.instance.ShellTexData("level_selector_sm");
		tData = UIData.instance.ShellTexData("black_foxfire_down_foxfireshop");
		cData = UIData.instance.ShellTexData("foxfire_no_outline_fail");

		if (CurrentCategory == 0){
			CurrentList = SocialData.instance.TW_Achievements;
		}else{
			CurrentList = SocialData.instance.TW_Highscores;
		}
		
		Transform currentTransform = gameObject.transform;
		currentTransform.position = Vector3.zero;				
		
		base.Start();
		
		if (m_HasBuyBtn)
		{
			m_BuyBtn = NNAIGUI.AddSimpleTextButton("Button: Buy Button", gameObject, sm_main, "TWEET", 
				Color.white, 0, 0.5f,
				Vector2.zero, Vector2.one, 
				NNAIGUI.CenterOffsetToViewport(m_BuyPanelOffset), GenericSocialTemplate.kDepth_Button, 
				UIData.instance.ShellTexData("button_share_tweet"), UIData.instance.ShellTexData("button_share_tweet_selected"));
			m_BuyBtn.SoundType = GUIButtonSoundType.Purchase;
			
			// For EFIGS languages the button draws its own "TWEET" text; otherwise its label is
			// cleared and SetBuyButtonHidden shows a native label in its place.
			if (StringDB.instance.IsEFIGS() == true)
			{
				m_BuyBtn.UseSTM = true;
				m_BuyBtn.STMAnchor = TextAnchor.MiddleLeft;
				m_BuyBtn.STMOffset = new Vector3(-25.0f, 0.0f, 0.0f);
				m_BuyBtn.TouchedLabelSTMColor = new Color(0.75f, 0.75f, 0.75f);
			}
			else
			{
				m_BuyBtn.m_Label = string.Empty;
			}
			
			if(SocialMenu.instance != null && SocialMenu.instance.GuiCam != null)
			{
				m_BuyBtn.RefCam = SocialMenu.instance.GuiCam;
			}
			
			debugTextPos = new Vector3(m_BuyPanelOffset.x, m_BuyPanelOffset.y - m_BuyBtnSize.y + 3.0f, kDepth_Text);
		}

		justStarted = true;
	}
	
	/// <summary>
	/// In order: sync controller tabs and hide the tweet button when focus leaves the social group,
	/// rebuild after a finished post, draw item labels, run the base update, then handle the
	/// one-time start logic.
	/// </summary>
	protected override void Update()
	{
		if (mogaMenu != null)
		{
			mogaMenu.SetTabbedPanel(m_TabbedPanel);
			mogaMenu.UpdateTabs(ref m_CurrentCategory);	
			if (mogaMenu != null && mogaMenu.GroupChanged())
			{
				if (mogaMenu.CurrentElementsGroup()!=ShopMenu.SocialGrIndex)
				{
					m_LastButtonClicked = null;
					SetBuyButtonHidden(true);
					Debug.Log("Should Hide Button");
				}
			}	
		}
		
		if (needsReInit == true)
		{
			HidePreviewText();
			SetBuyButtonHidden(true);
		
			// When the owned count is a multiple of MaxItemsPerPage the page count may just have
			// dropped: with 6 per page, going from 7 owned to 6 leaves one page, so from the last
			// page it returns to page 0 and the page markers are rebuilt.
			if((CurrentCategory == 0 ? GameManager.instance.owned_tw_achievements_ids.Count : GameManager.instance.owned_tw_highscores_ids.Count) % MaxItemsPerPage == 0)
			{
				if ( CurrentPage ==  m_MaxPagesInCategory - 1)
				{
					CurrentPage = 0;
					UpdateFromPageButtonPress();
				}
							
				if (m_PageButtonSet != null && m_PageButtonSet[CurrentCategory] != null)
				{
					m_PageButtonSet[CurrentCategory].DeInit();
				}
				if (m_PageSpriteSet != null && m_PageSpriteSet[CurrentCategory] != null)
				{
					m_PageSpriteSet[CurrentCategory].DeInit();
				}
				m_PageSpriteSet = null;
				m_PageButtonSet = null;
				SetupPageSet();
			}
			
			// The page is saved around DeInitButtons and restored so the rebuild stays on the same
			// page.
			int oldPage = m_CurrentPage;
			//We have to deinit the buttons, to force any animations from moga to deinit (moga keeps a pointer and craches when it tries to animate the button for selection again)
			DeInitButtons();
			m_CurrentPage = oldPage;
			
			UpdateShopItemButtonLayout();
			UpdateShopItemButtons();
			UpdatePageSet();
			needsReInit = false;
		}
		
		if (m_PreviewCamera != null)
		{
			if (m_PreviewCamera.enabled == false || m_FinishedSliding == true)
			{
				m_FinishedSliding = false;
				m_PreviewCamera.enabled = true;
			}
		}		
		
		if (SocialMenu.instance!=null)
		{
			if (SocialMenu.instance.ShouldSlidePanel)
			{
				m_LastButtonClicked = null;
			}
			else if (!SocialMenu.instance.IsSlidingPanel)
			{//don't draw the achievement label stuff while it's sliding
				if (consumableAchievementButtons!=null)
				{
					// Each visible button's m_Label, the entry name, is drawn every frame at its
					// world position with a shadow.
					for (int i = 0; i < consumableAchievementButtons.Count; i++)
					{
						Vector3 capPosition = consumableAchievementButtons[i].m_Button.WorldPosition;
						if (consumableAchievementButtons[i].m_Button.Hidden == false)
						{
							NNAIGUI.DrawStringWithShadow(0, consumableAchievementButtons[i].m_Button.m_Label, capPosition, 0.25f, BitmapFontHorizontalAlignment.CENTER, BitmapFontVerticalAlignment.TOP, Color.white);
						}
					}		
				}
			}	
		}
		
		base.Update();

		// On the first Update after Start: if no achievements are owned, switch to the high score
		// tab and leave the controller selection to the next layout pass; otherwise select the
		// initial button now.
		if (justStarted)
		{
			justStarted = false;
			if (CurrentCategory == 0 && GameManager.instance.owned_tw_achievements_ids.Count == 0)
			{
				SetCurrentCategory(1);
				m_TabbedPanel.SetTab(1);
				ProcessShopCategoryClick();
				forceResetInitialItem = true;
			}
			else
			{
				SocialMenu.instance.ControllerSetInitialSelectedButton(Direction.UP);
			}
		}
		if (GameManager.UseMogaMenus())
		{
			if (mogaMenu != null)
			{
				if (mogaMenu.CurrentElementsGroup()!=SocialMenu.SocialGrIndex)
				{
					if (mogaMenu.GroupChanged())
					{
						SetBuyButtonHidden(true);
						HidePreviewText();
					}		
				}			
			}		
		}
	}
	
	/// <summary>
	/// Static so the static FinishPost knows which entry and category the pending post belongs to;
	/// twModuleBusy keeps it to one pending post.
	/// </summary>
	static ConsumableSocialButton lastCSB;
	static LiftOff.Social.SocialCategory lastSubmittedCategory;
	
	/// <summary>
	/// Reads the new tab from the tabbed panel, clears the old buttons, swaps CurrentList and goes
	/// to page 0 before recomputing page bounds, layout and page markers.
	/// </summary>
	protected override void ProcessShopCategoryClick()
	{
		int newCategory = m_TabbedPanel.Tabs.CurrentTab;
		DeInitButtons();
		SetCurrentCategory(newCategory);
		if (CurrentCategory == 0){
			CurrentList = SocialData.instance.TW_Achievements;
		}else{
			CurrentList = SocialData.instance.TW_Highscores;
		}
		CurrentPage = 0;
		UpdateShopItemButtons();

		UpdateShopItemButtonLayout();
		UpdatePageSet();	
		base.ProcessShopCategoryClick();
	}
	
	protected override void ProcessInitialShopItemPress(ConsumableSocialButton csb)
	{
		m_LastButtonClicked = csb;
		csb.m_Button.Highlighted = true;
		SetBuyButtonHidden(false);
		base.ProcessInitialShopItemPress(csb);
	}
	
	/// <summary>
	/// Returns without posting if csb is null or a post is pending. The message text is taken from
	/// m_LastButtonClicked and the link from csb; ProcessBuyBtnClick passes the same button as
	/// both.
	/// </summary>
	public void PostTwitter(ConsumableSocialButton csb)
	{
		if (csb==null) return;
		if (twModuleBusy == true) return;

		twModuleBusy = true;
		lastCSB = csb;
		
		string message = "";
		
		if (categoryTypes[CurrentCategory] == LiftOff.Social.SocialCategory.ACHIEVEMENT)
		{
			// Achievement messages insert the localized achievement name; score messages insert
			// the caption (the score) and then the entry name.
			string _stringName = GetPreviewText(m_LastButtonClicked.m_ConsumableData.UID);	

			message = string.Format(StringDB.instance.GetStringLocalized("ID_ACH_POST"),_stringName);
		}
		else
		{			
			message = string.Format(StringDB.instance.GetStringLocalized("ID_SOCRE_POST"),m_LastButtonClicked.m_Button.CaptionLabel,m_LastButtonClicked.m_Button.m_Label);
		}
		string link = GetLinkToPost((LiftOff.Social.SocialCategory)m_CurrentCategory, csb.m_ConsumableData.UID);
		NativeExtern.OF_DoShowTwitter(message, GameManager.StoreLink, link);
		// Saved for FinishPost, which runs only after the native dialog reports back.
		lastSubmittedCategory = (LiftOff.Social.SocialCategory)m_CurrentCategory;
	}

	
	/// <summary>
	/// Only the exact string "true" counts as success; any other value, null included, is a
	/// failure.
	/// </summary>
	public void NonStaticFinishPost(string message)
	{
		if (message == "true")
		{
			FinishPost(true);
		}
		else
		{
			FinishPost(false);
		}
	}

	/// <summary>
	/// Always clears twModuleBusy; only on success does it remove the entry from the social data
	/// selection and from the owned ids, which drops it out of the grid, then save, move controller
	/// focus and flag needsReInit for the next Update.
	/// </summary>
	public static void FinishPost(bool succeded)
	{
		twModuleBusy = false;
		if (succeded == false)
		{
			return;
		}
		
		switch(lastSubmittedCategory)
		{
		case LiftOff.Social.SocialCategory.ACHIEVEMENT:
			SocialData.instance.RemoveTWAchievementsSelected(lastCSB.m_ConsumableData.UID);
			GameManager.instance.owned_tw_achievements_ids.Remove(lastCSB.m_ConsumableData.UID);
			break;
		case LiftOff.Social.SocialCategory.HIGHSCORE:
			SocialData.instance.RemoveTWHighscoresSelected(lastCSB.m_ConsumableData.UID);
			GameManager.instance.owned_tw_highscores_ids.Remove(lastCSB.m_ConsumableData.UID);
			break;
		default:
			Debug.Log("Unknown category");
			break;
		}
		SocialData.instance.SaveData();
		if (GameManager.UseMogaMenus()) SocialMenu.instance.mogaMenu.SetCurrentControllAt(3, 0);
		needsReInit = true;
	}

	public override void ProcessBuyBtnClick()
	{
		if (m_LastButtonClicked != null)
		{
			PostTwitter(m_LastButtonClicked);
		}
		else
		{
			Debug.Log("Last button was null");
		}
	}
	
	/// <summary>
	/// Builds the key from the zero-based id plus one, padded to two digits: id 4 gives "ID_ACH05".
	/// </summary>
	private string GetPreviewText(int id)
	{
		string stirngToReturn = "ID_ACH" + (id + 1).ToString("D2");
		return StringDB.instance.GetStringLocalized(stirngToReturn);
	}
	
	protected override void SetCurrentCategory(int category)
	{
		base.SetCurrentCategory(category);	
	}	
	
	/// <summary>
	/// For non-EFIGS languages the native label (4, 3) is shown and hidden along with the button.
	/// </summary>
	public override void SetBuyButtonHidden(bool hidden)
	{
		if (m_BuyBtn != null){
			if (hidden){
				m_BuyBtn.SetHidden (true);
				if(StringDB.instance.IsEFIGS() == false){
					NativeExtern.UI_SetLabelHidden(4, 3, 1);
				}
			}else{
				m_BuyBtn.SetHidden (false);
				if(StringDB.instance.IsEFIGS() == false){
					NativeExtern.UI_SetLabelText(4, 3, "TWEET");
					NativeExtern.UI_SetLabelHidden(4, 3, 0);
				}
			}
		}
	}

	/// <summary>
	/// List_SI and List_EI are inclusive bounds of the current page in CurrentList, clamped to its
	/// last index: page 1, 6 per page and 8 entries gives 6 to 7. The page count comes from owned
	/// counts, not from CurrentList.Count; any other category leaves it unchanged.
	/// </summary>
	protected override void UpdateShopItemButtons()
	{		
		List_SI = CurrentPage * MaxItemsPerPage;
		List_EI = List_SI + (MaxItemsPerPage - 1);
		
		if (List_EI >= CurrentList.Count)
		{
			List_EI = CurrentList.Count - 1;
		}

		switch (m_CurrentCategory)
		{
		case 0:
			m_MaxPagesInCategory = Mathf.CeilToInt((float)(GameManager.instance.owned_tw_achievements_ids.Count) / (float)(MaxItemsPerPage));
			break;
		case 1:
			m_MaxPagesInCategory = Mathf.CeilToInt((float)(GameManager.instance.owned_tw_highscores_ids.Count) / (float)(MaxItemsPerPage));
			break;
		default:
			break;
		}		
	}	
	/// <summary>
	/// Builds one page-marker set per tab, sized by that tab's owned count; 13 owned at 6 per page
	/// gives CeilToInt(2.17) = 3 markers, and a tab with at most one page gets null.
	/// m_PageButtonSet stays null.
	/// </summary>
	protected override void SetupPageSet()
	{							
		m_PageButtonSet = null;
		m_PageSpriteSet = null;

		m_PageSpriteSet = new GUIPageSpriteSet[2];
		
		Vector2 groupOffset;
		
		groupOffset = UIData.instance.LayoutViewportOffset("lo_ui_level select_coordinates_adbar", "PAGE SELECT STAR");
		groupOffset.y -= 5.0f / GameManager.instance.ScreenSize.y;
		groupOffset.x = 0.5f + m_TabbedPanel.m_PanelOffset.x / GameManager.instance.ScreenSize.x;
		groupOffset.y = 0.5f + (m_TabbedPanel.m_PanelOffset.y - m_TabbedPanel.m_BGSize.y / 2.0f) / GameManager.instance.ScreenSize.y;
		
		groupOffset = NNAIGUI.CenterOffsetToViewport(NNAIGUI.TabbedPanelToolbarWorldOffset);
		
		for(int i = 0; i < numCategories; i++)
		{
			int achList = 1;
			int pageCount = 1;
			switch (categoryTypes[i])
			{
			case LiftOff.Social.SocialCategory.ACHIEVEMENT:
				achList = GameManager.instance.owned_tw_achievements_ids.Count;
				break;
			case LiftOff.Social.SocialCategory.HIGHSCORE:
				achList = GameManager.instance.owned_tw_highscores_ids.Count;
				break;
			default:
				break;
			}
			
			pageCount = Mathf.CeilToInt(achList / (float)MaxItemsPerPage);
			
			if (pageCount <= 1)
			{
				m_PageSpriteSet[i] = null;
				continue;
			}
			
			m_PageSpriteSet[i] = new GUIPageSpriteSet(this.gameObject.transform, sm_main, pageCount, 
				NNAIGUI.ViewportToCenterOffset(groupOffset),
				Vector2.one, Vector2.one * 5.0f, kDepth_Button, UIData.instance.ShellTexData("levelselect_flower"), UIData.instance.ShellTexData("levelselect_smallflower"));
		}
	}

	/// <summary>
	/// Counts the entries in the inclusive range set by UpdateShopItemButtons; with no list it
	/// returns 12.
	/// </summary>
	protected override int NumConsumablesOnPage(int page)
	{
		if (CurrentList != null)
		{
			return List_EI - List_SI + 1;
		}
		return 12;
	}

	public void FireworksShopDialogDidFinish(bool purchased, ConsumableSocialButton c)
	{
		Debug.Log("FireworksShopDialogDidFinish");
	}
}
