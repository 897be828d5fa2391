/*
 * Shows the Facebook tab of the social menu, where the player can share earned achievements and
 * high scores. Awake sets up two categories (0 is achievements, 1 is high scores). Start loads the
 * textures and the list for the current category and creates the SHARE button.
 * SetupShopItemButtonLayout makes or reuses one button for each item whose UID is in the owned id
 * list of that category. Choosing an item shows SHARE, and pressing it calls PostFacebook.
 * FinishPost then removes the posted item and sets needsReInit, so the next Update rebuilds the
 * buttons and page indicators.
 */
using System;
using LiftOff.Social;
using UnityEngine;

public class FacebookSocialMenu : GenericSocialTemplate
{
	/// <summary>
	/// Set true in PostFacebook and cleared in FinishPost and Awake. While it is true, further
	/// PostFacebook calls return at once, so only one share is pending at a time.
	/// </summary>
	public static bool fbModuleBusy;

	/// <summary>
	/// Cached from SocialMenu.instance in Start. When it is null, the controller tab syncing and
	/// the grid placement for reused buttons are skipped.
	/// </summary>
	private ControllerMenu mogaMenu;

	/// <summary>
	/// Set when the first Update switches to the high scores tab. The next layout pass then picks
	/// the initial controller selection after the new buttons exist.
	/// </summary>
	private bool forceResetInitialItem;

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
	/// The category arrays are filled after base.Awake. Their indices match the CurrentCategory
	/// values 0 and 1 used in the rest of this class.
	/// </summary>
	protected override void Awake()
	{
		fbModuleBusy = false;
		m_iCurrentSocialType = SOCIAL_TAB.FACEBOOK;
		base.Awake();
		numCategories = 2;
		categoryTabNames = new string[numCategories];
		categoryTypes = new SocialCategory[numCategories];
		categoryTabNames[0] = StringDB.instance.GetString("ID_SOCIAL1A");
		categoryTypes[0] = SocialCategory.ACHIEVEMENT;
		categoryTabNames[1] = StringDB.instance.GetString("ID_SOCIAL1B");
		categoryTypes[1] = SocialCategory.HIGHSCORE;
		m_HasBuyBtn = true;
		m_CameraFactor = 55f;
	}

	/// <summary>
	/// Items are placed in a grid page by page. realIndex counts only owned items, so unowned
	/// entries leave no gaps. When update is true, existing buttons are rebound to the new data;
	/// otherwise new buttons are created and added to consumableAchievementButtons.
	/// </summary>
	protected override void SetupShopItemButtonLayout(bool update, int maxRowsPerPage, int maxColsPerPage, Vector2 centerOffset, Vector2 drawableSpace)
	{
		Vector2 verticalPaddingSpace = default(Vector2);
		verticalPaddingSpace.x = 0f;
		verticalPaddingSpace.y = 0f;
		nData = UIData.instance.ShellTexData("black_foxfire_95");
		gData = UIData.instance.ShellTexData("level_selector_sm");
		tData = UIData.instance.ShellTexData("black_foxfire_down_foxfireshop");
		Vector2 slotSize = Vector2.zero;
		// On iPad the slot height also includes the caption strip (cData). cData is loaded in
		// Start, so Start must run before this method.
		if (GameManager.instance.iPad)
		{
			slotSize = gData[1] + cData[1] + new Vector2(0f, 0f - verticalPaddingSpace.y);
		}
		else
		{
			slotSize = gData[1];
		}
		if (CurrentCategory == 1)
		{
			nData = UIData.instance.ShellTexData("blue_foxfire");
			gData = UIData.instance.ShellTexData("blue_foxfire_down");
			tData = UIData.instance.ShellTexData("blue_foxfire_down");
		}
		if (consumableAchievementButtons == null)
		{
			consumableAchievementButtons = new System.Collections.Generic.List<ConsumableSocialButton>();
		}
		int n = NumConsumablesOnPage(m_CurrentPage);
		int numRows = 0;
		numRows = ((numRows > maxRowsPerPage * maxColsPerPage) ? (n - n % (maxRowsPerPage * maxColsPerPage)) : n);
		// colSep is half of the leftover width for each column. For example, with 600 width, 3
		// columns and 150-wide tiles: (600 - 450) / 6 = 25, so columns sit 2 * 25 + 150 = 200
		// apart.
		float colSep = (drawableSpace.x - maxColsPerPage * nData[1].x) / (2 * maxColsPerPage);
		float rowSep = (drawableSpace.y - maxRowsPerPage * nData[1].y) / (2 * maxRowsPerPage);
		Vector2 shopItemSpace;
		Vector2 firstOffset;
		if (!GameManager.instance.iPhoneAspect)
		{
			shopItemSpace = new Vector2(2f * colSep + nData[1].x, 2f * rowSep + nData[1].y);
			firstOffset = centerOffset + new Vector2((0f - drawableSpace.x) * 0.5f, drawableSpace.y * 0.5f) + new Vector2(nData[1].x + colSep, (0f - nData[1].y) * 0.5f);
		}
		else
		{
			// On iPhone aspect the spacing comes from the slot size instead of the tile size, and
			// each value is rounded up to whole units.
			Vector2 phDrawableSpace = new Vector2(Mathf.CeilToInt(drawableSpace.x - slotSize.x * maxColsPerPage), Mathf.CeilToInt(drawableSpace.y - slotSize.y * maxRowsPerPage));
			shopItemSpace = new Vector2(Mathf.CeilToInt(phDrawableSpace.x / maxColsPerPage + slotSize.x), Mathf.CeilToInt(slotSize.y + 2f));
			firstOffset = centerOffset + new Vector2((0f - drawableSpace.x) * 0.5f, drawableSpace.y * 0.5f) + new Vector2(gData[1].x, 0f - gData[1].y) * 0.5f + new Vector2(10f, 13f);
		}
		int realIndex = 0;
		for (int i = 0; i < CurrentList.Count; i++)
		{
			// Only UIDs found in the owned list for the active category get a button.
			if (CurrentCategory == 0 && !GameManager.instance.owned_fb_achievements_ids.Contains(CurrentList[i].UID))
			{
				continue;
			}
			if (CurrentCategory == 1 && !GameManager.instance.owned_fb_highscores_ids.Contains(CurrentList[i].UID))
			{
				continue;
			}
			// r and c are taken within a page. For example, with 6 items per page and 3 columns,
			// realIndex 7 gives 7 % 6 = 1, so r = 0 and c = 1.
			int r = realIndex % MaxItemsPerPage / maxColsPerPage;
			int c = realIndex % MaxItemsPerPage % maxColsPerPage;
			Vector2 cellOffset = new Vector2(shopItemSpace.x * c, (0f - shopItemSpace.y) * r);
			Vector2 cellPosition = firstOffset + cellOffset;
			Vector2 adjustedFinalOffset = NNAIGUI.CenterOffsetToViewport(cellPosition);
			float capFontSize = 24f;
			if (update && realIndex < consumableAchievementButtons.Count)
			{
				consumableAchievementButtons[realIndex].m_ConsumableData = CurrentList[i];
				consumableAchievementButtons[realIndex].m_Button.HideCaption = false;
				consumableAchievementButtons[realIndex].m_Button.m_PersistentGlow = false;
				// A button is shown only if realIndex lies in the current page's range. With 6 per
				// page on page 1, indices 6 up to 6 + numRows - 1 are visible and all others are
				// hidden.
				if (realIndex - m_CurrentPage * MaxItemsPerPage >= numRows || realIndex < m_CurrentPage * MaxItemsPerPage)
				{
					consumableAchievementButtons[realIndex].m_Button.SetHidden(true);
				}
				else
				{
					consumableAchievementButtons[realIndex].m_Button.SetHidden(false);
					if (mogaMenu != null)
                    {
						// The plus two is because it's defaulted as 0,0 and we want it to start at 2,0
						mogaMenu.SetObject(r + 2, c, consumableAchievementButtons[realIndex], 2);
					}
				}
				consumableAchievementButtons[realIndex].m_Button.Highlighted = false;
				consumableAchievementButtons[realIndex].m_Button.CurrentStepState = GUIButton.StepState.NONE;
			}
			else
			{
				GUIButton sc = NNAIGUI.AddTextLessButton("Button: Shop Item Index #" + realIndex, base.gameObject, sm_main, GUIButton.LabelStyle.TEXT_AND_SPRITE_WITH_CAPTIONS, GUIButton.PressedStyle.TOUCHED_WITH_GLOW, Vector2.one, adjustedFinalOffset, kDepth_Button, nData, tData, CurrentList[i].TexData, gData, GUIButtonSoundType.Purchase);
				sc.RefCam = guiCam;
				sc.TwoStep = true;
				sc.m_LabelSpriteManager = sm_shop;
				if (!string.IsNullOrEmpty(CurrentList[i].AssetData))
				{
					Debug.Log("gb.name : " + CurrentList[i].Name);
					sc.m_Label = CurrentList[i].Name;
					sc.m_LabelWrapWidth = 70f;
					sc.m_LabelOverrideLineHeight = true;
					sc.m_LabelLineHeight = capFontSize;
					// AssetData is read as up to three comma-separated parts. The label colour
					// changes only when there are exactly three parts and all three parse as
					// floats, for example "1, 0.5, 0". Otherwise the colour stays white.
					string[] splitLabel = CurrentList[i].AssetData.Split(new string[1] { "," }, 3, StringSplitOptions.None);
					for (int si = 0; si < splitLabel.Length; si++)
					{
						splitLabel[si] = splitLabel[si].Trim();
					}
					Color _newColor = Color.white;
					if (splitLabel.Length == 3 && float.TryParse(splitLabel[0], out _newColor.r) && float.TryParse(splitLabel[1], out _newColor.g) && float.TryParse(splitLabel[2], out _newColor.b))
					{
						sc.m_LabelColor = _newColor;
					}
				}
				else
				{
					sc.m_Label = string.Empty;
					sc.m_LabelWrapWidth = 0f;
					sc.m_LabelOverrideLineHeight = false;
					sc.m_LabelLineHeight = 0f;
				}
				sc.m_Label = CurrentList[i].Name;
				sc.m_CaptionFontIndex = 0;
				sc.m_CaptionLabelSize = 0.25f;
				sc.m_LabelStatus = GUIButton.LabelStatus.SPRITE;
				sc.m_CaptionSpriteExists = true;
				sc.m_CaptionLabelColor = Color.white;
				sc.m_CaptionSpriteOffset = new Vector3((0f - cData[1].x) + verticalPaddingSpace.x, 0f - nData[1].y + cData[1].y - verticalPaddingSpace.y, 0f);
				sc.m_CaptionLabelOffset = new Vector3((0f - cData[1].x) + verticalPaddingSpace.x, 0f - nData[1].y + cData[1].y - verticalPaddingSpace.y, 0f);
				sc.m_CaptionLabelExists = true;
				bool buttonShouldBeHidden = realIndex - m_CurrentPage * MaxItemsPerPage >= numRows || realIndex < m_CurrentPage * MaxItemsPerPage;
				sc.SetHidden(buttonShouldBeHidden);
				// High score buttons show the score Value in their caption. Achievement captions
				// are left empty.
				if (CurrentCategory == 1)
				{
					sc.CaptionLabel = string.Empty + CurrentList[i].Value;
				}
				else
				{
					sc.CaptionLabel = string.Empty;
				}
				sc.CaptionLabelAnchor = TextAnchor.MiddleLeft;
				sc.SetAlpha(1f);
				sc.m_PersistentGlow = false;
				sc.Highlighted = false;
				sc.CurrentStepState = GUIButton.StepState.NONE;
				ConsumableSocialButton consumableSocialButton = new ConsumableSocialButton(sc, CurrentList[i]);
				consumableAchievementButtons.Add(consumableSocialButton);
				// Hidden buttons are not placed in the controller grid, so the controller cannot
				// select items from other pages.
				if (GameManager.UseMogaMenus() && SocialMenu.instance.mogaMenu != null && !buttonShouldBeHidden)
				{
					// plus two because it starts at 0,0 and we need to start at 2,0
					SocialMenu.instance.mogaMenu.SetObject(r + 2, c, consumableSocialButton, 2);
				}
			}
			realIndex++;
		}
		// Runs after all buttons are built, so the initial selection can land on a button that
		// exists.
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
	/// The textures and CurrentList must be set before base.Start, because the layout code reads
	/// nData, gData, tData, cData and CurrentList.
	/// </summary>
	protected override void Start()
	{
		mogaMenu = SocialMenu.instance.mogaMenu;
		if (mogaMenu != null)
        {
			mogaMenu.ResetAction();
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
		if (CurrentCategory == 0)
		{
			CurrentList = SocialData.instance.FB_Achievements;
		}
		else
		{
			CurrentList = SocialData.instance.FB_Highscores;
		}
		base.transform.position = Vector3.zero;
		base.Start();
		if (m_HasBuyBtn)
		{
			// For EFIGS languages the SHARE text is drawn on the button itself. For other
			// languages m_Label is cleared, and SetBuyButtonHidden shows a native label in its
			// place.
			m_BuyBtn = NNAIGUI.AddSimpleTextButton("Button: Buy Button", base.gameObject, sm_main, "SHARE", Color.white, 0, 0.5f, Vector2.zero, Vector2.one, NNAIGUI.CenterOffsetToViewport(m_BuyPanelOffset), kDepth_Button, UIData.instance.ShellTexData("button_share_tweet"), UIData.instance.ShellTexData("button_share_tweet_selected"));
			m_BuyBtn.SoundType = GUIButtonSoundType.Purchase;
            if (StringDB.instance.IsEFIGS())
			{
				m_BuyBtn.UseSTM = true;
				m_BuyBtn.STMAnchor = TextAnchor.MiddleLeft;
				m_BuyBtn.STMOffset = new Vector3(-25f, 0f, 0f);
				m_BuyBtn.TouchedLabelSTMColor = new Color(0.75f, 0.75f, 0.75f);
			}
			else
			{
				m_BuyBtn.m_Label = string.Empty;
			}
			if (SocialMenu.instance != null && SocialMenu.instance.GuiCam != null)
			{
				m_BuyBtn.RefCam = SocialMenu.instance.GuiCam;
			}
			debugTextPos = new Vector3(m_BuyPanelOffset.x, m_BuyPanelOffset.y - m_BuyBtnSize.y + 3f, kDepth_Text);
		}
		justStarted = true;
	}

	/// <summary>
	/// Set at the end of Start and cleared on the first Update, so the tab choice and initial
	/// selection below run once.
	/// </summary>
	private bool justStarted;

	/// <summary>
	/// Each frame it syncs the controller tabs, rebuilds after a finished post, and draws the
	/// button labels. It then runs base.Update and handles the first frame after Start.
	/// </summary>
	protected override void Update()
	{
		// Update the tabs 
		if (mogaMenu != null)
		{
			mogaMenu.SetTabbedPanel(m_TabbedPanel);
			mogaMenu.UpdateTabs(ref m_CurrentCategory);
			// When controller focus leaves the social group, the chosen item is dropped and SHARE
			// is hidden, so a stale item cannot be posted.
			if (mogaMenu != null && mogaMenu.GroupChanged()
				&& mogaMenu.CurrentElementsGroup() != ShopMenu.SocialGrIndex)
			{
				m_LastButtonClicked = null;
				SetBuyButtonHidden(true);
				Debug.Log("Should Hide Button");
			}
		}
		if (needsReInit)
		{
			HidePreviewText();
			SetBuyButtonHidden(true);
			// An owned count that divides evenly by MaxItemsPerPage means the page count may have
			// shrunk. For example, going from 7 to 6 owned at 6 per page leaves 1 page. If the
			// view was on the last page, as counted before the post, it goes back to page 0, and
			// the page indicators are rebuilt.
			if (GameManager.instance.owned_fb_achievements_ids.Count % MaxItemsPerPage == 0 && CurrentCategory == 0 || GameManager.instance.owned_fb_highscores_ids.Count % MaxItemsPerPage == 0 && CurrentCategory == 1)
			{
				if (CurrentPage == m_MaxPagesInCategory - 1)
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
			// The page is saved before DeInitButtons and restored after it, so the rebuild stays
			// on the same page.
			int currentPage = m_CurrentPage;
			DeInitButtons();
			m_CurrentPage = currentPage;
			UpdateShopItemButtonLayout();
			UpdateShopItemButtons();
			UpdatePageSet();
			needsReInit = false;
		}
		if (m_PreviewCamera != null)
		{
			if (!m_PreviewCamera.enabled || m_FinishedSliding)
			{
				m_FinishedSliding = false;
				m_PreviewCamera.enabled = true;
			}
		}
		if (SocialMenu.instance != null)
		{
			if (SocialMenu.instance.ShouldSlidePanel)
			{
				m_LastButtonClicked = null;
			}
			else if (!SocialMenu.instance.IsSlidingPanel && consumableAchievementButtons != null)
			{
				// Each frame while the panel is not sliding, every visible button's m_Label is
				// drawn with a shadow at the button's world position.
				for (int i = 0; i < consumableAchievementButtons.Count; i++)
				{
					Vector3 worldPosition = consumableAchievementButtons[i].m_Button.WorldPosition;
					if (!consumableAchievementButtons[i].m_Button.Hidden)
					{
						
						NNAIGUI.DrawStringWithShadow(0, consumableAchievementButtons[i].m_Button.m_Label, worldPosition, 0.25f, BitmapFontHorizontalAlignment.CENTER, BitmapFontVerticalAlignment.MIDDLE, Color.white);
					}
				}
			}
		}
		base.Update();

		// On the first frame, if there are no owned achievements, the menu switches to the high
		// scores tab. The initial selection is then deferred through forceResetInitialItem.
		if (justStarted)
		{
			justStarted = false;
			if (CurrentCategory == 0 && GameManager.instance.owned_fb_achievements_ids.Count == 0)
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

		if (GameManager.UseMogaMenus() &&
			mogaMenu != null &&
			mogaMenu.CurrentElementsGroup() != SocialMenu.SocialGrIndex &&
			mogaMenu.GroupChanged())
		{
			SetBuyButtonHidden(true);
			HidePreviewText();
		}
	}

	/// <summary>
	/// Clears the old buttons before switching the list, then starts at page 0.
	/// UpdateShopItemButtons runs before the layout so that List_SI, List_EI and the page count
	/// match the new list.
	/// </summary>
	protected override void ProcessShopCategoryClick()
	{
		int tab = m_TabbedPanel.Tabs.CurrentTab;
		DeInitButtons();
		SetCurrentCategory(tab);
		if (CurrentCategory == 0)
		{
			CurrentList = SocialData.instance.FB_Achievements;
		}
		else
		{
			CurrentList = SocialData.instance.FB_Highscores;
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
	/// Kept static so that the static FinishPost can find which item was posted and in which
	/// category.
	/// </summary>
	private static ConsumableSocialButton lastCSB;
	private static SocialCategory lastSubmittedCategory;

	/// <summary>
	/// Builds the post text from the selected item. For achievements it uses the localized preview
	/// text; for high scores it uses the caption score and the label. It then passes the text, the
	/// store link and the item's link to the native Facebook share.
	/// </summary>
	public void PostFacebook(ConsumableSocialButton csb)
	{
		if (csb == null)
        {
			return;
        }
		if (fbModuleBusy)
		{
			return;
		}
		fbModuleBusy = true;
		lastCSB = csb;
		string message;
		if (categoryTypes[m_CurrentCategory] == SocialCategory.ACHIEVEMENT)
		{
			string previewText = GetPreviewText(m_LastButtonClicked.m_ConsumableData.UID);
			message = string.Format(StringDB.instance.GetStringLocalized("ID_ACH_POST"), previewText);
		}
		else
		{
			message = string.Format(StringDB.instance.GetStringLocalized("ID_SOCRE_POST"), m_LastButtonClicked.m_Button.CaptionLabel, m_LastButtonClicked.m_Button.m_Label);
		}
		string linkToPost = GetLinkToPost((SocialCategory)m_CurrentCategory, csb.m_ConsumableData.UID);
		NativeExtern.OF_DoShowFacebook(message, GameManager.StoreLink, linkToPost, message);
		lastSubmittedCategory = (SocialCategory)m_CurrentCategory;
	}


	// non-static function to act as delegate function with parameters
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
	/// Always clears the busy flag. On success it removes the posted UID from the selected social
	/// data and from the owned ids and saves. That item then drops out of the list when Update
	/// rebuilds.
	/// </summary>
	public static void FinishPost(bool succeded)
	{
		fbModuleBusy = false;
		if (!succeded)
		{
			return;
		}
		switch (lastSubmittedCategory)
		{
		case SocialCategory.ACHIEVEMENT:
			SocialData.instance.RemoveFBAchievementsSelected(lastCSB.m_ConsumableData.UID);
			GameManager.instance.owned_fb_achievements_ids.Remove(lastCSB.m_ConsumableData.UID);
			break;
		case SocialCategory.HIGHSCORE:
			SocialData.instance.RemoveFBHighscoresSelected(lastCSB.m_ConsumableData.UID);
			GameManager.instance.owned_fb_highscores_ids.Remove(lastCSB.m_ConsumableData.UID);
			break;
		default:
			Debug.Log("Unknown category");
			break;
		}
		SocialData.instance.SaveData();
		// Moves controller focus to position (3, 0) after a successful post.
		if (GameManager.UseMogaMenus()) SocialMenu.instance.mogaMenu.SetCurrentControllAt(3, 0);
		needsReInit = true;
	}

	public override void ProcessBuyBtnClick()
	{
		if (m_LastButtonClicked != null)
		{
			PostFacebook(m_LastButtonClicked);
		}
		else
		{
			Debug.Log("Last button was null");
		}
	}

	/// <summary>
	/// Turns a zero-based id into a two-digit one-based string key. For example, id 4 gives
	/// "ID_ACH05".
	/// </summary>
	private string GetPreviewText(int id)
	{
		string stringId = "ID_ACH" + (id + 1).ToString("D2");
		return StringDB.instance.GetStringLocalized(stringId);
	}

	protected override void SetCurrentCategory(int category)
	{
		base.SetCurrentCategory(category);
	}

	/// <summary>
	/// For languages other than EFIGS, a native label is shown or hidden together with the button,
	/// because the button's own label was cleared in Start.
	/// </summary>
	public override void SetBuyButtonHidden(bool hidden)
	{
		if (m_BuyBtn != null)
		{
			if (hidden)
			{
				m_BuyBtn.SetHidden(true);
				if (!StringDB.instance.IsEFIGS())
				{
					NativeExtern.UI_SetLabelHidden(4, 2, 1);
				}
			}
			else
			{
				m_BuyBtn.SetHidden(false);
				if (!StringDB.instance.IsEFIGS())
				{
					NativeExtern.UI_SetLabelText(4, 2, "SHARE");
					NativeExtern.UI_SetLabelHidden(4, 2, 0);
				}
			}
		}
	}

	/// <summary>
	/// Sets the visible index range for the current page and clamps it to the list. For example,
	/// page 1 at 6 per page gives 6 to 11, which becomes 6 to 8 if the list holds 9. The page count
	/// is based on owned items: 13 owned at 6 per page gives ceil(2.17) = 3.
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
			m_MaxPagesInCategory = Mathf.CeilToInt((float)GameManager.instance.owned_fb_achievements_ids.Count / MaxItemsPerPage);
			break;
		case 1:
			m_MaxPagesInCategory = Mathf.CeilToInt((float)GameManager.instance.owned_fb_highscores_ids.Count / MaxItemsPerPage);
			break;
		}
	}

	protected override void SetupPageSet()
	{
		m_PageButtonSet = null;
		m_PageSpriteSet = null;
		m_PageSpriteSet = new GUIPageSpriteSet[2];
		Vector2 groupOffset = UIData.instance.LayoutViewportOffset("lo_ui_level select_coordinates_adbar", "PAGE SELECT STAR") - new Vector2(0f, 5f / GameManager.instance.ScreenSize.y);
		groupOffset.x = 0.5f + m_TabbedPanel.m_PanelOffset.x / GameManager.instance.ScreenSize.x;
		groupOffset.y = 0.5f + (m_TabbedPanel.m_PanelOffset.y - m_TabbedPanel.m_BGSize.y / 2f) / GameManager.instance.ScreenSize.y;
		groupOffset = NNAIGUI.CenterOffsetToViewport(NNAIGUI.TabbedPanelToolbarWorldOffset);
		for (int i = 0; i < numCategories; i++)
		{
			int ownedCount = 1;
			int pageCount = 1;
			switch (categoryTypes[i])
			{
			case SocialCategory.ACHIEVEMENT:
				ownedCount = GameManager.instance.owned_fb_achievements_ids.Count;
				break;
			case SocialCategory.HIGHSCORE:
				ownedCount = GameManager.instance.owned_fb_highscores_ids.Count;
				break;
			}
			// A category that fits on one page, or has no owned items, gets no page indicator.
			pageCount = Mathf.CeilToInt((float)ownedCount / MaxItemsPerPage);
			if (pageCount <= 1)
			{
				m_PageSpriteSet[i] = null;
			}
			else
			{
				m_PageSpriteSet[i] = new GUIPageSpriteSet(base.transform, sm_main, pageCount, NNAIGUI.ViewportToCenterOffset(groupOffset), Vector2.one, Vector2.one * 5f, kDepth_Button, UIData.instance.ShellTexData("levelselect_flower"), UIData.instance.ShellTexData("levelselect_smallflower"));
			}
		}
	}

	/// <summary>
	/// Ignores page and returns the size of the range last set by UpdateShopItemButtons. It returns
	/// 12 when no list is loaded.
	/// </summary>
	protected override int NumConsumablesOnPage(int page)
	{
		if (CurrentList != null)
		{
			return List_EI - List_SI + 1;
		}
		return 12;
	}

	/// <summary>
	/// Only logs the call.
	/// </summary>
	public void FireworksShopDialogDidFinish(bool purchased, ConsumableSocialButton c)
	{
		Debug.Log("FireworksShopDialogDidFinish");
	}
}
