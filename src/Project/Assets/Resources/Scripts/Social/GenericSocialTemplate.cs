/*
 * Provides the shared base for the social achievement and high-score panels. Start builds the
 * sprite managers, a tabbed panel, page arrows, per-category page indicators and preview text
 * meshes. Update then polls, in order, controller status, the buy button, item presses, tab
 * changes and paging. Derived classes supply layout, buy handling and item behaviour through
 * virtual hooks such as SetupShopItemButtonLayout, ProcessBuyBtnClick and
 * ProcessInitialShopItemPress. The selection is held in m_LastButtonClicked and cleared by
 * ClearLast whenever the page or panel moves, while the page is held in m_CurrentPage alongside
 * m_PageButtonSet or m_PageSpriteSet. Callers slide the whole panel through UpdatePlacement, which
 * moves the buttons, sprite managers and preview camera together.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using LiftOff.Social;

/// <summary>
/// Abstract MonoBehaviour, so Unity drives Awake, Start and Update on the concrete subclass, and
/// Start must run before Update because Update reads m_TabbedPanel.Tabs.
/// </summary>
public abstract class GenericSocialTemplate : MonoBehaviour 
{
	/// <summary>
	/// The depths are static and shared by every instance. Each Start overwrites them from its own
	/// kStartingIndex, so the static PaintTip uses whatever the most recent Start wrote, or -50 for
	/// buttons if no Start has run yet.
	/// </summary>
	protected static float kDepth_Panel = -20.0f;
	protected static float kDepth_Button = -50.0f;
	protected static float kDepth_Text = -40.0f;
	
	protected const float creditsFontSize = 0.4f;
	
	/// <summary>
	/// Selects the data source PageButtonUpdate counts pages from. HideButtonsOnPage only acts when
	/// this is SOCIALMENU.
	/// </summary>
	public SOCIAL_TAB m_iCurrentSocialType;
	
	/// <summary>
	/// Draws a yellow count badge beside a social button and optionally registers it with a camera
	/// and a button list. The count is the number of owned achievement ids plus owned high-score
	/// ids for that service. Any other SocialType leaves the count at 0 and the centre at zero, so
	/// the badge shows "0" at (0, 0.05).
	/// </summary>
	static public void PaintTip(SocialType type, SpriteManager sm_main, GameObject gObj, List<GUIButton> listB, Camera guiCam, bool inResultScreen)
	{
		int tipCount = 0;
		Vector2 center = Vector2.zero;
		float offsetBonus = 0.0f;
		switch(type)
		{
		case SocialType.SOCIAL_FACEBOOK:
			// Both collections are summed, so an id owned as both an achievement and a high score
			// counts twice.
			tipCount = GameManager.instance.owned_fb_achievements_ids.Count + GameManager.instance.owned_fb_highscores_ids.Count;
			center = NNAIGUI.FacebookBtnPos;
			offsetBonus = -0.04f;
			if( inResultScreen )
			{
				center = NNAIGUI.FacebookBtnResPos;
				// Abs turns the -0.04 offset into +0.04 on the result screen, so the badge shifts
				// right there and left elsewhere.
				offsetBonus = Mathf.Abs(offsetBonus);
			}
			break;
		case SocialType.SOCIAL_TWITTER:
			tipCount = GameManager.instance.owned_tw_achievements_ids.Count + GameManager.instance.owned_tw_highscores_ids.Count;
			center = NNAIGUI.TwitterBtnPos;
			offsetBonus = 0.04f;
			if( inResultScreen )
			{
				center = NNAIGUI.TwitterBtnResPos;
			}
			break;
		}
		
		float yBonus = 0.0f;
		// For example, Twitter outside the result screen gives TwitterBtnPos + (0.04, 0.05),
		// because yBonus is fixed at 0.
		center += new Vector2(offsetBonus, 0.05f - yBonus);
		string tipText = tipCount.ToString();
		// The badge uses the static kDepth_Button, so it takes its depth from the last template
		// whose Start ran.
		GUIButton badge = NNAIGUI.AddSimpleTextButton("Button: Tip", gObj, sm_main, tipText, Color.yellow, 0, 0.18f, Vector2.zero, Vector2.one, center, kDepth_Button, NNAIGUI.FacebookBadgeData, NNAIGUI.FacebookBadgeData);
		// Pads the touch area by 15 on each axis so the small badge is easier to hit.
		badge.TouchPadding = new Vector2(15.0f, 15.0f); 
		if(guiCam != null)
		{
			badge.RefCam = guiCam;
		}
		if(listB != null)
		{
			listB.Add(badge);
		}			
	}
	
	public	bool			FinishedSliding		{ get{ return m_FinishedSliding; }
	    										set{ m_FinishedSliding = value; }
												}
	
	public Vector3			Anchor				{ get{ return m_Anchor; }
	    										  set{ m_Anchor = value; }
												}
	
	public Camera			PreviewCamera		{ get{ return m_PreviewCamera; }
	    										  set{ m_PreviewCamera = value; }
												}
	
	public List<GUIButton>	Buttons				{ get{ return m_Buttons; } }
	
	public bool				HasTabs				{ get{ return m_HasTabs;   }
	    										  set{ m_HasTabs = value; }
												}

	public bool				HasCustomLayout		{ get{ return m_HasCustomLayout;   }
	    										  set{ m_HasCustomLayout = value; }
												}

	public GUIButton		BuyBtn				{ get{ return m_BuyBtn; }
													set{ m_BuyBtn = value; }
												}

	public	Vector2			BGOffset			{ get{ return m_BGOffset; } }
	public	int				MaxRowsPerPage		{ get{ return m_MaxRowsPerPage; } }
	public	int				MaxColsPerPage		{ get{ return m_MaxColsPerPage; } }
	/// <summary>
	/// Defaults to 3 rows × 4 columns = 12 items per page, which matches NumConsumablesOnPage's 12.
	/// </summary>
	public	int				MaxItemsPerPage		{ get{ return (m_MaxRowsPerPage * m_MaxColsPerPage); } }
	public	int				CurrentPage			{ get{ return m_CurrentPage; }
		      											// Wraps the page around m_MaxPagesInCategory. With 3
		      											// pages, setting -1 gives (−1+3)%3 = 2 and setting 3
		      											// gives 0. A count of 0 forces page 0 instead of
		      											// dividing by zero, and values below
		      											// −m_MaxPagesInCategory would stay negative.
		      											// PageButtonUpdate's arrow handling goes through
		      											// this setter, while JumpPage and the page-set jump
		      											// write m_CurrentPage directly.
		      											set{ if (m_MaxPagesInCategory == 0)
																m_CurrentPage = 0;
															else
															m_CurrentPage = (value+m_MaxPagesInCategory) % m_MaxPagesInCategory; }
												}
	public	int				CurrentCategory		{ get{ return m_CurrentCategory; } }

	public virtual void SetBuyButtonHidden(bool hidden)
	{
		if(m_BuyBtn != null)
			m_BuyBtn.SetHidden(hidden);
	}

	/// <summary>
	/// Resets the selection: it drops m_LastButtonClicked, un-highlights every item button, resets
	/// its step state, hides the preview text and hides the buy button. PanelMoved and both page
	/// arrows call it, so a page turn never leaves a stale selection.
	/// </summary>
	public virtual void ClearLast()
	{
		m_LastButtonClicked = null;
		if( consumableAchievementButtons != null )
		{
			consumableAchievementButtons.ForEach( delegate(ConsumableSocialButton csb)
			{
				if(csb != null && csb.m_Button != null)
				{
					csb.m_Button.Highlighted = false;
					csb.m_Button.CurrentStepState = GUIButton.StepState.NONE;
				}
			} );
		}
		HidePreviewText();
		SetBuyButtonHidden(true);
	}

	/// <summary>
	/// Clears only the selected item. It leaves button highlights and preview text untouched, which
	/// ClearLast would also reset.
	/// </summary>
	protected virtual void SetCurrentCategory(int category)
	{
		m_CurrentCategory = category;
		m_LastButtonClicked = null;
	}

	public virtual void PanelMoved()
	{
		ClearLast();
	}

	protected bool m_FinishedSliding = false;
	protected bool m_HasTabs = true;
	protected bool m_HasCustomLayout = false;
	
	protected bool m_ShowBuyBtn = false;
	protected bool m_HasBuyBtn = false;

	protected Vector3 m_CurrentCameraOffset = Vector3.zero;
	protected float m_CameraFactor = 1.0f;
	protected Vector3 m_Anchor = Vector3.zero;
	protected Vector3 debugTextPos = Vector3.zero;
	
	protected Vector2 m_BuyBtnPos = Vector2.zero;
	protected Vector2 m_BuyPanelOffset;
	protected Vector2 m_BuyBtnSize;
	protected string m_ShopName = string.Empty;
	
	protected Vector2 m_BGSize = Vector2.zero;
	protected Vector2 m_BGPanelTopLeft = Vector2.zero;
	protected Vector2 m_BGOffset = Vector2.zero;
	
	/// <summary>
	/// Base depth that Start derives the panel, button and text depths from.
	/// </summary>
	public float kStartingIndex = -20.0f;

	protected bool inPopup;
	public    Camera  guiCam;


	/// <summary>
	/// Per-page item count; NumConsumablesOnPage returns its own constant 12 and does not read this
	/// field.
	/// </summary>
	protected int nConsumablesOnPage = 12;
	protected Vector2 categoryCenterOffset = Vector2.zero;
	
	protected Vector2 headerTextOffset;
	public SpriteManager sm_main;
	public SpriteManager sm_shop;
	public SpriteManager sm_highscore;
	
	protected int modAmount = -1;

	protected GUIPageSpriteSet[] m_PageSpriteSet;
	protected GUIPageButtonSet[] m_PageButtonSet;
	public List<ConsumableSocialButton> consumableAchievementButtons;
	public GUITouchButton gbDescription;
	public List<GUIButton> shopCategoryTabs;
	
	protected string[] categoryTabNames;
	protected SocialCategory[] categoryTypes;
	protected Vector2[][] categorySpriteLabelData;
	protected Vector2[] categorySpriteLabelOffset;
	
	protected GUIButton clickedButton;
	
	protected int numCategories;
	
	protected Vector2 modTextStartingOffset;
	protected Vector2 modTextCurrentOffset;
	
	protected bool doIncrementFoxfire;
	protected int m_CurrentPage;
	/// <summary>
	/// The list that item buttons index into through List_SI; RenderOSD, HideButtonsOnPage and the
	/// SOCIALMENU page count all read it without a null check.
	/// </summary>
	protected List<SocialConsumableData> CurrentList;
	protected List<SocialConsumableData> AchievementsList;
	protected List<SocialConsumableData> HighScoreList;
	/// <summary>
	/// Start and end indices into CurrentList of the items shown on the current page, set by
	/// UpdateShopItemButtons.
	/// </summary>
	protected int List_SI;
	protected int List_EI;
	protected int m_MaxRowsPerPage = 3;
	protected int m_MaxColsPerPage = 4;
	/// <summary>
	/// The modulus used by the CurrentPage setter.
	/// </summary>
	protected int m_MaxPagesInCategory = 1;
	
	protected Vector2[][] m_FireworkTexData;
	
	public Vector2 m_TabbedPanelCenter;
	public Vector2 m_TabbedPanelSize;
	protected int m_CurrentCategory;
	protected ConsumableSocialButton m_LastButtonClicked;

	public ShadowedTextMesh m_TitleSTM;
	protected ShadowedTextMesh m_DescriptionSTM;
	protected ShadowedTextMesh m_ScoreSTM;
	
    protected Vector2[] nData;
    protected Vector2[] gData;
	protected Vector2[] tData;
    protected Vector2[] cData;
	
	public TabbedPanel m_TabbedPanel;

 	protected Camera m_PreviewCamera;
	protected GameObject m_PreviewRoot;
	protected List<GUIButton> m_Buttons;
	
	protected GUIButton m_TabbedLeftArrow;
	protected GUIButton m_TabbedRightArrow;

	protected GUIButton m_BuyBtn;
	private ShadowedTextMesh m_BuyText;
	
	/// <summary>
	/// Static, so one value is shared across all template instances.
	/// </summary>
	protected static bool needsReInit = false;
	
	protected virtual void Awake()
	{
	    
	}

	/// <summary>
	/// Returns the controller menu owned by SocialMenu, or null when no SocialMenu instance exists.
	/// Update, PageButtonUpdate and MogaPageButtonUpdate all guard on null.
	/// </summary>
	public	ControllerMenu	CurrentMogaMenu					{
																get
																{
																	
						
																	if( SocialMenu.instance != null )
																	{
																		   return SocialMenu.instance.mogaMenu;
						
						
																	} else if(SocialMenu.instance != null ) {

 																		   return SocialMenu.instance.mogaMenu;
																	}
																	return null;
																}
															}

	/// <summary>
	/// The base returns 12 for every page, so UpdateShopItemButtons always spans 12 slots unless a
	/// subclass overrides this.
	/// </summary>
	protected virtual int NumConsumablesOnPage(int page)
	{
		return 12;
	}
	
    /// <summary>
    /// Setup order matters. Depths are set before anything is created with them, sprite managers
    /// exist before the tabbed panel and buttons use them, and the drawable area is derived from
    /// the panel before SetupShopItemButtonLayout receives it.
    /// </summary>
    protected virtual void Start()
    {
		if(GameManager.instance.iPad)
		{
			m_BuyPanelOffset		= new Vector2(290,-250);
		}
		else
		{
			m_BuyPanelOffset		= new Vector2(290,-225.6f);
		}
		m_BuyBtnSize		= new Vector2(280,50);
		
		// Subclasses may set this before Start runs. Otherwise a single default label offset is
		// used.
		if(categorySpriteLabelOffset == null)
		{
			categorySpriteLabelOffset = new Vector2[]
			{
				new Vector2(-1,10),
			};
		}
		
		// For example, the default kStartingIndex of -20 gives panel -20, button -30 and text -40,
		// so buttons and text sit in front of the panel.
		kDepth_Panel = kStartingIndex;
		kDepth_Button = kStartingIndex - 10.0f;
		kDepth_Text = kStartingIndex - 20.0f;
		
		if(guiCam == null)
		{
			guiCam 	= NNAIGUI.CreateGUICamera("GenericSocialTemplate");
		}
		NNAIGUI.SetGUICameraPosition(guiCam);
		
       	transform.localPosition = Vector3.zero;
		// Scales fonts relative to a 768-pixel-high screen; a 1536-pixel-high screen gives 2.0.
		FontManager.GetInstance().globalScale = GameManager.instance.ScreenSize.y/768.0f;
		
		if( sm_main == null )
		{
			sm_main = NNAIGUI.CreateSpriteManager("SM: Shell", "lo_ui_menus_sprite", gameObject, "LiftOff/Sprite/VertexColorBlend", 3002);
		}

		if( sm_shop == null )
		{
			sm_shop = NNAIGUI.CreateSpriteManager("SM: Shop", "ui_achievements", gameObject, "LiftOff/Sprite/VertexColorBlend", 3003);
		}

		if( sm_highscore == null )
		{
			sm_highscore = NNAIGUI.CreateSpriteManager("SM: Highscore", "lo_ui_menus_sprite", gameObject, "LiftOff/Sprite/VertexColorBlend", 3002);
		}
		
		// The standard layout builds a tab per category from numCategories and categoryTabNames.
		// The custom layout builds a tabless panel sized from m_BGSize and m_BGOffset with HasTop
		// set.
		if( m_HasCustomLayout == false )
		{
			m_TabbedPanel = NNAIGUI.SetupTabbedPanel("Tabbed Panel", gameObject, numCategories, categoryTabNames, 0.2f, 68.0f, NNAIGUI.TabbedPanelSize, NNAIGUI.TabbedPanelOffset, kDepth_Panel-10.0f, 3000);
			Camera cam = null;
	 		// Prefers the social menu's GUI camera and falls back to the results menu's. If
	 		// neither exists, the panel keeps no reference camera and only a log line is written.
	 		if( SocialMenu.instance != null && SocialMenu.instance.GuiCam != null )
			{
				cam = SocialMenu.instance.GuiCam;
			} else if( ResultsMenu.instance != null && ResultsMenu.instance.GuiCam != null ) {
				cam = ResultsMenu.instance.GuiCam;
			}
			if( cam != null )
			{
				m_TabbedPanel.RefCam = cam;
				m_TabbedPanel.HasTop = false;
			} else {
				UnityEngine.Debug.Log("Can not find a cam for the Tabbed Pannel");
			}
		} else {
			m_TabbedPanel = NNAIGUI.SetupTabbedPanel("Tabbed Panel", gameObject, 0, null, 0, 0, m_BGSize, m_BGOffset, kDepth_Panel-10.0f, 3000);
			Camera cam = null;
	 		if( SocialMenu.instance != null && SocialMenu.instance.GuiCam != null )
			{
				cam = SocialMenu.instance.GuiCam;
			} else if( ResultsMenu.instance != null && ResultsMenu.instance.GuiCam != null ) {
				cam = ResultsMenu.instance.GuiCam;
			}
			if( cam != null )
			{
				m_TabbedPanel.RefCam = cam;
				m_TabbedPanel.HasTop = true;
			} else {
				UnityEngine.Debug.Log("Can not find a cam for the Tabbed Pannel");
			}
		}
		m_TabbedPanel.IntegrateSM = true;
		
		if( m_HasCustomLayout == false )
		{
			// Item buttons are built only when none exist yet. After DeInit or DeInitButtons null
			// the list, a later Start rebuilds them.
			if( consumableAchievementButtons == null )
			{
				// Sets List_SI and List_EI before the layout pass, which places buttons for that
				// index range.
				UpdateShopItemButtons();
				
				float tabHeight = NNAIGUI.TabbedPanelToolbarSize.y;
				
				m_TabbedPanelCenter = m_TabbedPanel.DrawableCenter;
				// Lowers the usable centre by 20, plus 10 more on iPad.
				m_TabbedPanelCenter.y -= 20.0f;
				if( GameManager.instance.iPad )
				{
					// Adjust the menu positioning on the iPad.
					m_TabbedPanelCenter.y -= 10.0f;
				}
				
				m_TabbedPanelSize = m_TabbedPanel.DrawableSize;
				// Moves the centre up by the toolbar edge offset plus half the tab height and
				// shrinks the height by the offset plus the full tab height, which excludes the
				// tab toolbar from the item grid.
				m_TabbedPanelCenter += new Vector2(0, NNAIGUI.TabbedPanelToolbarEdgeOffset + (tabHeight/2));
				m_TabbedPanelSize -= new Vector2(0, NNAIGUI.TabbedPanelToolbarEdgeOffset + tabHeight);

				SetupShopItemButtonLayout( false, m_MaxRowsPerPage, m_MaxColsPerPage, m_TabbedPanelCenter, m_TabbedPanelSize );
			}
			
			// Page sets are created before the arrows, and UpdatePageSet then hides every page set
			// except the current category's.
			SetupPageSet();
			SetupPageButtonArrows();
			UpdatePageSet();
		}
		
		modTextStartingOffset = SocialMenu.ffTextOffset;
		modTextCurrentOffset = modTextStartingOffset;

		// The three preview meshes start as a single space at viewport (0.75, 0.6).
		// ShowPreviewText repositions them and HidePreviewText blanks them.
		Vector3 ViewportPos = (Vector3)NNAIGUI.ViewportToCenterOffset( new Vector2( 0.75f, 0.6f ) );
		m_TitleSTM = ShadowedTextMesh.Create("Result Title", GlobalDefines.SINGLE_SLEEVE_MESH, " ", transform, 6.0f, Color.white, Color.black, TextAnchor.MiddleCenter);
		m_TitleSTM.Position = ViewportPos;
		m_TitleSTM.Alignment = TextAlignment.Center;
		m_DescriptionSTM = ShadowedTextMesh.Create("Achievement Description", GlobalDefines.SINGLE_SLEEVE_MESH, " ", transform, 4.0f, Color.white, Color.black, TextAnchor.UpperCenter);
		m_DescriptionSTM.Position = ViewportPos;
		m_ScoreSTM = ShadowedTextMesh.Create("Score", GlobalDefines.SINGLE_SLEEVE_MESH, " ", transform, 9.0f, Color.white, Color.black, TextAnchor.MiddleCenter);
		m_ScoreSTM.Position = ViewportPos;
    }

	/// <summary>
	/// Draws a debug overlay only when the menu debug flag is on and the panel uses standard tabs.
	/// It shows the selected particle, burst and colour indices, the clothing slot selections and,
	/// while the panel is not sliding, a per-button table.
	/// </summary>
	protected virtual void RenderOSD()
	{
		if( m_HasTabs == false || m_HasCustomLayout == true )
			return;

		if(PlayerData.instance.ShowingMenuDebug)
		{
			StringBuilder sbP = new StringBuilder(string.Format("P:(T:{0})[ ", GameManager.instance.ActiveParticlePaths.Count.ToString().PadLeft(2, '0')));
			foreach( int idx in ShopData.instance.SelectedParticleIndices )
			{
				sbP.AppendFormat("{0} ", idx);
			}
			sbP.Append("]");
			
			StringBuilder sbB = new StringBuilder(string.Format("B:(T:{0})[ ", GameManager.instance.ActiveBurstPaths.Count.ToString().PadLeft(2, '0')));
			foreach( int idx in ShopData.instance.SelectedBurstEffectIndices )
			{
				sbB.AppendFormat("{0} ", idx);
			}
			sbB.Append("]");
			
			StringBuilder sbC = new StringBuilder(string.Format("C:[T:{0}][ ", GameManager.instance.ActiveColors.Count.ToString().PadLeft(2, '0')));
			foreach( int idx in ShopData.instance.SelectedColorIndices )
			{
				sbC.AppendFormat("{0} ", idx);
			}
			sbC.Append("]");

			string slots_display = string.Format("H:[{0}]/{1} F:[{2}]/{3} U:[{4}]/{5} S:[{6}]/{7} L:[{8}]/{9}", 
			 									 ShopData.instance.SelectedHeadItemIndex, ShopData.instance.HeadItems.Count,
			 									 ShopData.instance.SelectedFaceItemIndex, ShopData.instance.FaceItems.Count,
			 								 	 ShopData.instance.SelectedUpperItemIndex, ShopData.instance.UpperItems.Count,
			 									 ShopData.instance.SelectedShirtItemIndex, ShopData.instance.ShirtItems.Count,
			 									 ShopData.instance.SelectedLowerItemIndex, ShopData.instance.LowerItems.Count);
			
			NNAIGUI.DrawOSDString(GameManager.instance.ScreenSize.x, sbP.ToString(), new Vector2(10, GameManager.instance.ScreenSize.y-35), Color.green);
			NNAIGUI.DrawOSDString(GameManager.instance.ScreenSize.x, sbB.ToString(), new Vector2(10, GameManager.instance.ScreenSize.y-20), Color.green);
			NNAIGUI.DrawOSDString(GameManager.instance.ScreenSize.x, sbC.ToString(), new Vector2(10, GameManager.instance.ScreenSize.y-5), Color.green);
			NNAIGUI.DrawOSDString(GameManager.instance.HalfScreenSize.x, slots_display, new Vector2(GameManager.instance.HalfScreenSize.x, GameManager.instance.ScreenSize.y-5), Color.green);
						
			string itemName = string.Empty;
			if( !SocialMenu.instance.IsSlidingPanel )
			{
				StringBuilder sbOSDShop = new StringBuilder();

				sbOSDShop.AppendFormat("[bIdx]<=[lIdx] :: Name | [OWNED?][ACTIVE?\"*\"][\"G\"LOW][\"H\"IGHLIGHT][CurrentStepState]\n", new object[]{});
				
				if( consumableAchievementButtons != null )
				{
					for( int uidx = 0; uidx < consumableAchievementButtons.Count; ++uidx )
					{
						// Maps on-screen button slot uidx to list index List_SI+uidx. The bounds
						// check skips slots past the end of CurrentList.
						int lidx = List_SI+uidx;
						if( consumableAchievementButtons[uidx] != null && lidx < CurrentList.Count )
						{
							// Newlines in names are shown as "/" so each button stays on one
							// overlay line.
							itemName = CurrentList[List_SI+uidx].Name.Replace("\n", "/");
							sbOSDShop.AppendFormat("[{0}]<=[{1}] :: {2} | {3}{4}{5} | {6} | {7}\n", 
							            uidx.ToString("d").PadLeft(2, '0'),
							            lidx.ToString("d").PadLeft(2, '0'),
							            itemName + " [" + CurrentList[List_SI+uidx].Name + "]",
							            GameManager.instance.GetOwnedIdSet(CurrentList[List_SI+uidx].UID).Contains(CurrentList[List_SI+uidx].UID) ? "T":"F",
										CurrentList[List_SI+uidx].Active ? " (*)" : string.Empty,
										consumableAchievementButtons[uidx].m_Button.m_PersistentGlow ? " G" : string.Empty,
										consumableAchievementButtons[uidx].m_Button.Highlighted ? "H":  "_",
							            consumableAchievementButtons[uidx].m_Button.CurrentStepState);
						}
					}
				}
				sbOSDShop.Append("\n==> LAST BUTTON CLICKED:");
				if(m_LastButtonClicked != null)
				{
					if(m_LastButtonClicked.m_ConsumableData != null)
					{
						sbOSDShop.AppendFormat("Item: [UID:{0}|Name:{1}]", m_LastButtonClicked.m_ConsumableData.UID, m_LastButtonClicked.m_ConsumableData.Name);
					}
					else
					{
						sbOSDShop.Append("Item: [N/A]");
					}
				}
				else
				{
					sbOSDShop.Append("[NOTHING]");
				}
				
				NNAIGUI.DrawOSDString( GameManager.instance.ScreenSize.x, sbOSDShop.ToString(), new Vector3( 10, 15, kDepth_Text ), Color.magenta);
			}
		}
	}

	/// <summary>
	/// Creates previous and next page arrows at the two ends of the tabbed toolbar, each inset by
	/// half of the arrow texture data's [1].x. Both start hidden, and PageButtonUpdate decides each
	/// frame whether to show them.
	/// </summary>
	protected virtual void SetupPageButtonArrows()
	{
		Vector2[] leftTexData = UIData.instance.ShellTexData("left_arrow");
		Vector2[] leftTexSmallData = UIData.instance.ShellTexData("left_arrow_sml");
		Vector2[] rightTexData = UIData.instance.ShellTexData("right_arrow");
		Vector2[] rightTexMoveData = UIData.instance.ShellTexData("right_arrow_sml");

		Vector2 leftButtonCenter = NNAIGUI.TabbedPanelToolbarWorldOffset + new Vector2(-NNAIGUI.TabbedPanelToolbarSize.x/2.0f, 0) + new Vector2(leftTexData[1].x / 2.0f, 0);
		Vector2 rightButtonCenter = NNAIGUI.TabbedPanelToolbarWorldOffset + new Vector2(NNAIGUI.TabbedPanelToolbarSize.x/2.0f, 0) + new Vector2(-rightTexData[1].x / 2.0f, 0);
		Vector2 leftViewportOffset = NNAIGUI.CenterOffsetToViewport( leftButtonCenter );
		Vector2 rightViewportOffset = NNAIGUI.CenterOffsetToViewport( rightButtonCenter );
		
		m_TabbedLeftArrow = NNAIGUI.AddTextLessButton("Tabbed Panel Button: Prev Page", gameObject, sm_main, GUIButton.LabelStyle.NONE, GUIButton.PressedStyle.DEFAULT_PRESSED, Vector2.one, leftViewportOffset, kDepth_Button, leftTexSmallData, leftTexData, null, null, GUIButtonSoundType.Back);
		// The 50-unit touch padding enlarges the hit area beyond the arrow sprite.
		m_TabbedLeftArrow.TouchPadding = new Vector2(50.0f, 50.0f);
		m_TabbedRightArrow = NNAIGUI.AddTextLessButton("Tabbed Panel Button: Next Page", gameObject, sm_main, GUIButton.LabelStyle.NONE, GUIButton.PressedStyle.DEFAULT_PRESSED, Vector2.one, rightViewportOffset, kDepth_Button, rightTexMoveData, rightTexData, null, null, GUIButtonSoundType.Confirm);
		m_TabbedRightArrow.TouchPadding = new Vector2(50.0f, 50.0f);
		m_TabbedLeftArrow.SetHidden(true);
		m_TabbedRightArrow.SetHidden(true);		
	}

	protected virtual void SetupPageSet()
	{
		// Five page-indicator sets are created, indexed by category. UpdatePageSet and
		// PageButtonUpdate index them with m_CurrentCategory, so a category of 5 or more would
		// fall outside the array.
		m_PageButtonSet = new GUIPageButtonSet[5];
		
		Vector2 pageSelectOffset = UIData.instance.LayoutViewportOffset("lo_ui_level select_coordinates_adbar", "PAGE SELECT STAR");
		// Lowers the indicators by 5 pixels converted to viewport units; on a 768-pixel screen
		// that is about 0.0065.
		pageSelectOffset.y -= 5.0f / GameManager.instance.ScreenSize.y;
		
		for( int i=0; i<m_PageButtonSet.Length; i++ )
		{
			m_PageButtonSet[i] = new GUIPageButtonSet(transform, sm_main, 5, new Vector2(0.5f, pageSelectOffset.y), Vector2.one, Vector2.one*10.0f, kDepth_Button,
														  UIData.instance.ShellTexData("levelselect_flower"),
														  UIData.instance.ShellTexData("levelselect_flower"),
														  UIData.instance.ShellTexData("levelselect_smallflower"));
			// Requires SocialMenu.instance to exist when this runs.
			m_PageButtonSet[i].RefCam = SocialMenu.instance.GuiCam;
		}
	}

	/// <summary>
	/// Shows only the page indicators of the current category and hides the rest.
	/// </summary>
	protected virtual void UpdatePageSet()
	{
		if( m_PageButtonSet != null )
		{
			for( int i=0; i<m_PageButtonSet.Length; i++ )
			{
				if( m_PageButtonSet[i] != null )
				{
					m_PageButtonSet[i].Hidden = (i != m_CurrentCategory);
				}
			}
		}

		if( m_PageSpriteSet != null )
		{
			for( int i=0; i<m_PageSpriteSet.Length; i++ )
			{
				if( m_PageSpriteSet[i] != null )
				{
					m_PageSpriteSet[i].Hidden = (i != m_CurrentCategory);
				}
			}
		}
	}

	/// <summary>
	/// Always restarts the range at index 0; with the default 12 per page it gives List_SI = 0 and
	/// List_EI = 11.
	/// </summary>
	protected virtual void UpdateShopItemButtons()
	{
		List_SI = 0;
		List_EI = List_SI + NumConsumablesOnPage(CurrentPage) - 1;
	}

	/// <summary>
	/// Re-runs the layout hook in update mode, reusing the drawable area Start computed.
	/// </summary>
	protected void UpdateShopItemButtonLayout()
	{
		SetupShopItemButtonLayout( true, m_MaxRowsPerPage, m_MaxColsPerPage, m_TabbedPanelCenter, m_TabbedPanelSize );
	}
	
	protected virtual void SetupShopItemButtonLayout( bool update, int maxRowsPerPage, int maxColsPerPage, Vector2 centerOffset, Vector2 drawableSpace )
	{
	}
	
	/// <summary>
	/// Releases every GUI object this class built and nulls both button lists, so later null checks
	/// skip them and Start can rebuild. Page sets are released but the arrays are kept.
	/// </summary>
	public virtual void DeInit()
	{
		if( consumableAchievementButtons != null )
		{
			consumableAchievementButtons.ForEach( delegate(ConsumableSocialButton s) {
				s.m_Button.DeInit();
			});
			consumableAchievementButtons.Clear();
			consumableAchievementButtons = null;
		}
		
		if( shopCategoryTabs != null )
		{
			shopCategoryTabs.ForEach( delegate(GUIButton s) {
				s.DeInit();
				});
			shopCategoryTabs.Clear();
			shopCategoryTabs = null;
		}
		
		if( m_TabbedPanel != null )
		{
			m_TabbedPanel.DeInit();
		}
		
		if( m_PageButtonSet != null )
		{
			foreach( GUIPageButtonSet set in m_PageButtonSet )
			{
				if( set != null )
				{
					set.DeInit();
				}
			}
		}
		
		if( m_PageSpriteSet != null )
		{
			foreach( GUIPageSpriteSet set in m_PageSpriteSet )
			{
				if( set != null )
				{
					set.DeInit();
				}
			}
		}
	}

	/// <summary>
	/// Releases only the item buttons and category tabs. Unlike DeInit, it keeps the tabbed panel
	/// and page sets alive.
	/// </summary>
	public virtual void DeInitButtons()
	{
		if( consumableAchievementButtons != null )
		{
			consumableAchievementButtons.ForEach( delegate(ConsumableSocialButton s) {
				s.m_Button.DeInit();
			});
			consumableAchievementButtons.Clear();
			consumableAchievementButtons = null;
		}
		
		if( shopCategoryTabs != null )
		{
			shopCategoryTabs.ForEach( delegate(GUIButton s) {
				s.DeInit();
				});
			shopCategoryTabs.Clear();
			shopCategoryTabs = null;
		}
	}

	public virtual void ProcessBuyBtnClick()
	{}


    /// <summary>
    /// Runs after Start each frame, in this order: controller status, debug text, buy button, item
    /// presses, tab changes, then paging.
    /// </summary>
    protected virtual void Update()
    {
		// The status-changed flag is static on GameManager and is cleared here, so the first
		// template to see a change consumes it.
		if( GameManager.mogaStatusChanged && (CurrentMogaMenu != null) )
		{
			if( GameManager.mogaConnected )
			{
				if(SocialMenu.instance)
				{
					SocialMenu.instance.ControllerSetInitialSelectedButton(Direction.UP);
				}
				MogaPageButtonUpdate();
			}
			else
			{
				CurrentMogaMenu.Release();
			}
			
 			GameManager.mogaStatusChanged = false;
		}

		// Reads m_LastButtonClicked.m_ConsumableData without a null check.
		if(m_LastButtonClicked != null && PlayerData.instance.ShowingMenuDebug)
		{
			NNAIGUI.DrawStringWithShadow( 1,
  										  string.Format("[ITEM|ID:{0}|NAME:{1}])",m_LastButtonClicked.m_ConsumableData.UID, m_LastButtonClicked.m_ConsumableData.Name),
			                              debugTextPos,
										  debugTextPos+new Vector3(0.5f,-0.5f,0.0f),
										  0.5f,
										  0.5f,
										  BitmapFontHorizontalAlignment.BITMAPFONT_HORIZONTAL_ALIGN_MIDDLE,
										  BitmapFontVerticalAlignment.BITMAPFONT_VERTICAL_ALIGN_CENTER,
										  Color.red,
										  Color.black );
		}
		
		// The buy button is tinted white and clickable only while an item is selected. With no
		// selection it is hidden every frame.
		if(m_HasBuyBtn && m_BuyBtn != null)
		{
			if(m_LastButtonClicked != null)
			{
				m_BuyBtn.SetSpriteColor(Color.white);
				if(GUIButton.Clicked(m_BuyBtn))
				{
					ProcessBuyBtnClick();
				}
			}
			else
			{
				SetBuyButtonHidden(true);
			}
		}
		
		
		if( consumableAchievementButtons != null )
		{
			// Only the first pressed button is used; all others lose their highlight and step
			// state, so at most one item looks selected.
			List<ConsumableSocialButton> pressed = consumableAchievementButtons.FindAll( delegate(ConsumableSocialButton csb){ return GUIButton.Pressed(csb.m_Button);});
			if( pressed.Count > 0 )
			{
				consumableAchievementButtons.FindAll( delegate(ConsumableSocialButton csb){ return csb != pressed[0]; } ).ForEach( 
				delegate(ConsumableSocialButton csb) { 
					csb.m_Button.CurrentStepState = GUIButton.StepState.NONE;
					csb.m_Button.Highlighted = false;
				} );
				
				ProcessInitialShopItemPress( pressed[0] );
			}
			else
			{
				// With nothing pressed, every item sprite is reset to white.
				consumableAchievementButtons.ForEach( delegate(ConsumableSocialButton csb)
					{ 
						Color newColor = Color.white;
					csb.m_Button.SetSpriteColor(newColor, 576);
					});
			}
		}
		
		// A tab switch goes to the category hook; the base version only hides the preview text.
		if( TabGroup.Changed(m_TabbedPanel.Tabs) )
		{
			ProcessShopCategoryClick();
		}
		
		PageButtonUpdate();
    }

	/// <summary>
	/// Hides up to MaxItemsPerPage buttons starting at page × MaxItemsPerPage, stopping at the end
	/// of CurrentList. For example, page 1 with 12 per page and 20 items hides buttons 12 to 19.
	/// consumableAchievementButtons must hold at least as many entries as CurrentList.
	/// </summary>
	private void HideButtonsOnPage( int page )
	{
		if( m_iCurrentSocialType != SOCIAL_TAB.SOCIALMENU ) return;
		for(int i = page * MaxItemsPerPage, cnt=0; (cnt < MaxItemsPerPage) && (i+cnt < CurrentList.Count); ++cnt)
		{
			consumableAchievementButtons[i+cnt].m_Button.SetHidden(true);
		}
	}
	
	/// <summary>
	/// Moves by jump pages, wrapping around the current category's page-set count. For example,
	/// page 0 with a jump of -1 and 3 pages gives (0−1+3)%3 = 2. It bypasses the CurrentPage setter
	/// and its m_MaxPagesInCategory.
	/// </summary>
	private void JumpPage( int jump )
	{
		if( m_iCurrentSocialType == SOCIAL_TAB.SOCIALMENU )
		{
			HideButtonsOnPage(m_CurrentPage);
		}
		m_CurrentPage = (m_CurrentPage + jump + m_PageButtonSet[m_CurrentCategory].NumPages) % m_PageButtonSet[m_CurrentCategory].NumPages;

		UpdateShopItemButtons();
		UpdateShopItemButtonLayout();
	}

	/// <summary>
	/// Shared follow-up after any page change: recompute the item range, re-lay the buttons, then
	/// hide stale preview text.
	/// </summary>
	protected virtual void UpdateFromPageButtonPress()
	{
		UpdateShopItemButtons();
		UpdateShopItemButtonLayout();
		HidePreviewText();
	}

	protected virtual void ProcessShopCategoryClick()
	{
		HidePreviewText();
	}
	
	protected virtual void ProcessInitialShopItemPress( ConsumableSocialButton csb )
	{
		ShowPreviewText();
	}

	protected virtual void ProcessShopItemClick( ConsumableSocialButton csb )
	{}
	
	/// <summary>
	/// Puts each arrow into the controller grid at row 5, columns 0 and 3, while it is visible. A
	/// hidden arrow is replaced with a plain GridItem, so controller navigation never lands on a
	/// hidden arrow.
	/// </summary>
	private void MogaPageButtonUpdate()
	{
		if( CurrentMogaMenu != null )
		{
			if( m_TabbedLeftArrow != null && !m_TabbedLeftArrow.Hidden )
			{
				CurrentMogaMenu.SetObject(5, 0, m_TabbedLeftArrow, 0);
				UnityEngine.Debug.Log("Left Arrow set on 5,0");
			}
			else
			{
				CurrentMogaMenu.SetObject(5, 0, new GridItem(Direction.DOWN, Direction.DOWN, Direction.UP, Direction.DOWN), 0);
			}
			if( m_TabbedRightArrow != null && !m_TabbedRightArrow.Hidden )
			{
				CurrentMogaMenu.SetObject(5, 3, m_TabbedRightArrow, 0);
			}
			else
			{
				CurrentMogaMenu.SetObject(5, 3, new GridItem(Direction.DOWN, Direction.DOWN, Direction.UP, Direction.DOWN), 0);
			}
		}
	}

	/// <summary>
	/// Runs the paging UI each frame. It shows or hides each arrow from the current page, turns a
	/// clicked arrow into a page step, lets the page indicators jump pages, and refreshes the item
	/// layout once if an arrow fired.
	/// </summary>
	protected virtual void PageButtonUpdate()
	{
		bool setPressed = false;
		bool leftSetPressed = false;
		bool  rightSetPressed = false;
		if( m_TabbedLeftArrow != null )
		{
			// Hide the left arrow on the first page.
			bool hideLeftArrow =  m_CurrentPage==0;
			// The click is read before the arrow is released and hidden, so a click on this frame
			// still counts.
			bool pl = GUIButton.Clicked(m_TabbedLeftArrow);

			if(hideLeftArrow)
				m_TabbedLeftArrow.Release();
				
			m_TabbedLeftArrow.SetHidden(hideLeftArrow);
			MogaPageButtonUpdate();
			if( pl  )
			{
				if( CurrentMogaMenu != null )
				{
					CurrentMogaMenu.Release();
				}

 				// The old page's buttons are hidden before the page number changes, while
 				// m_CurrentPage still names them.
 				HideButtonsOnPage(m_CurrentPage);
				setPressed = true;
				leftSetPressed = true;
				CurrentPage--;
				ClearLast();
			}
		}
		
		if( m_TabbedRightArrow != null )
		{
			// Hide the right arrow on the last page.

			int maxPages = 1;
			// The page count depends on the tab and category. For example, 13 selected Facebook
			// achievements with 12 per page gives CeilToInt(13/12) = 2 pages, so the right arrow
			// hides on page 1. An empty selection counts as one page.
			switch( m_iCurrentSocialType )
			{
			case SOCIAL_TAB.FACEBOOK:
				switch( m_CurrentCategory )
				{
				case 0: // Achievements
					if( SocialData.instance.m_SelectedFBAchievementsIndices.Count == 0 )
						maxPages = 1;
					else
						maxPages = Mathf.CeilToInt((float)SocialData.instance.m_SelectedFBAchievementsIndices.Count/(float)MaxItemsPerPage);
					break;
				case 1: // Highscores
					if( SocialData.instance.m_SelectedFBHighscoresIndices.Count == 0 )
						maxPages = 1;
					else
						maxPages = Mathf.CeilToInt((float)SocialData.instance.m_SelectedFBHighscoresIndices.Count/(float)MaxItemsPerPage);
					break;
				}
				break;
			case SOCIAL_TAB.TWITTER:
				switch( m_CurrentCategory )
				{
				case 0: // Achievements
					if( SocialData.instance.m_SelectedTWAchievementsIndices.Count == 0 )
						maxPages = 1;
					else
						maxPages = Mathf.CeilToInt((float)SocialData.instance.m_SelectedTWAchievementsIndices.Count/(float)MaxItemsPerPage);
					break;
				case 1: // Highscores
					if( SocialData.instance.m_SelectedTWHighscoresIndices.Count == 0 )
						maxPages = 1;
					else
						maxPages = Mathf.CeilToInt((float)SocialData.instance.m_SelectedTWHighscoresIndices.Count/(float)MaxItemsPerPage);
					break;
				}
				break;
			case SOCIAL_TAB.SOCIALMENU:
				maxPages = Mathf.CeilToInt((float)CurrentList.Count/(float)MaxItemsPerPage);
				break;
			}
			// The right arrow is hidden only when the current page equals exactly the last index
			// from maxPages.
			bool hideRightArrow = m_CurrentPage==maxPages-1;
			bool pr = GUIButton.Clicked(m_TabbedRightArrow);

			if(hideRightArrow)
				m_TabbedRightArrow.Release();

			m_TabbedRightArrow.SetHidden(hideRightArrow);
			MogaPageButtonUpdate();
			
			if( pr )
			{
				if( CurrentMogaMenu != null )
				{
					CurrentMogaMenu.Release();
				}
				
				HideButtonsOnPage(m_CurrentPage);
				setPressed = true;
				rightSetPressed = true;
				CurrentPage++;
				
				ClearLast();
				
			}
		}
		
		if( m_PageButtonSet != null && m_PageButtonSet[m_CurrentCategory] != null )
		{
			// DoUpdate returns a page index; a non-negative value different from the current page
			// triggers a direct jump to it.
			int prevPage = m_PageButtonSet[m_CurrentCategory].DoUpdate(m_CurrentPage);
			if(prevPage >= 0 && prevPage != m_CurrentPage)
			{
				// CurrentPage still holds the old page here, so the buttons of the page being left
				// are hidden.
				HideButtonsOnPage(CurrentPage);
				UnityEngine.Debug.Log("Going to page " + prevPage);
				m_CurrentPage = prevPage;
				UpdateFromPageButtonPress();
			}
		}
		else if (m_PageSpriteSet != null && m_PageSpriteSet[m_CurrentCategory] != null)
		{
			m_PageSpriteSet[m_CurrentCategory].DoUpdate(m_CurrentPage);
		}

		if(setPressed)
		{
			UpdateFromPageButtonPress();
		}

		if( GameManager.UseMogaMenus() && rightSetPressed )
		{
			// If we press the right arrow to the last page, move to the back button
			bool isLastPage = false;
			// The sprite set is checked first for the last-page test, then the button set; this is
			// the reverse of the order used above.
			if (m_PageSpriteSet != null && m_PageSpriteSet[m_CurrentCategory] != null)
			{
				isLastPage = (m_CurrentPage == m_PageSpriteSet[m_CurrentCategory].NumPages - 1);
			}  else if( m_PageButtonSet != null && m_PageButtonSet[m_CurrentCategory] != null) {
				isLastPage = (m_CurrentPage == m_PageButtonSet[m_CurrentCategory].NumPages - 1);
			}
			
			if(isLastPage)
			{
				if( CurrentMogaMenu != null )
				{
					CurrentMogaMenu.SetObject(5, 3, 
						              		 new GridItem(Direction.DOWN, Direction.DOWN, Direction.UP, Direction.DOWN), 0);
				}
				if( SocialMenu.instance != null )
				{
					SocialMenu.instance.ControllerSetInitialSelectedButton(Direction.UP);
				}
				if( ResultsMenu.instance != null )
				{
					ResultsMenu.instance.ControllerSetInitialSelectedButton();
				}
			}
		}

		if( GameManager.UseMogaMenus() && leftSetPressed )
		{
			// If we press the left arrow to the first page, move to the back button
			bool isFirstPage = (m_CurrentPage == 0);
			
			if(isFirstPage)
			{
				if( CurrentMogaMenu != null )
				{
					CurrentMogaMenu.SetObject(5, 0, 
						              		 new GridItem(Direction.DOWN, Direction.DOWN, Direction.UP, Direction.DOWN), 0);
				}
				if( SocialMenu.instance != null )
				{
					SocialMenu.instance.ControllerSetInitialSelectedButton(Direction.UP);
				}
				if( ResultsMenu.instance != null )
				{
					ResultsMenu.instance.ControllerSetInitialSelectedButton();
				}
			}
		}
		
	}
	
	/// <summary>
	/// Returns an image address: one fixed image for any high score, and one of 24 images chosen by
	/// uid 0 to 23 for achievements. Any other uid returns an empty string.
	/// </summary>
	public string GetLinkToPost(SocialCategory socialCat, int uid)
	{
		string imageUrl = string.Empty;
		if(socialCat == SocialCategory.HIGHSCORE)
		{
			imageUrl = "http://media.example/data/rocketfox/high_score_icon.png";
		}
		else
		{
			switch(uid)
			{
			case 0: imageUrl = "http://media.example/data/rocketfox/01_new_high_score.png"; break;
			case 1: imageUrl = "http://media.example/data/rocketfox/02_gold_medal.png"; break;
			case 2: imageUrl = "http://media.example/data/rocketfox/03_25_golds.png"; break;
			case 3: imageUrl = "http://media.example/data/rocketfox/04_hardcore_hero.png"; break;
			case 4: imageUrl = "http://media.example/data/rocketfox/05_quick_draw.png"; break;
			case 5: imageUrl = "http://media.example/data/rocketfox/06_big_payday.png"; break;
			case 6: imageUrl = "http://media.example/data/rocketfox/07_thousandaire.png"; break;
			case 7: imageUrl = "http://media.example/data/rocketfox/08_finish_world_1.png"; break;
			case 8: imageUrl = "http://media.example/data/rocketfox/09_5_firework_shapes.png"; break;
			case 9: imageUrl = "http://media.example/data/rocketfox/10_ultimate_bullseye.png"; break;
			case 10: imageUrl = "http://media.example/data/rocketfox/11_fashion_bug.png"; break;
			case 11: imageUrl = "http://media.example/data/rocketfox/12_mr_sparkly.png"; break;
			case 12: imageUrl = "http://media.example/data/rocketfox/13x_finish_world_3.png"; break;
			case 13: imageUrl = "http://media.example/data/rocketfox/14_10_firework_colors.png"; break;
			case 14: imageUrl = "http://media.example/data/rocketfox/15_high_dive.png"; break;
			case 15: imageUrl = "http://media.example/data/rocketfox/16_dive_expert.png"; break;
			case 16: imageUrl = "http://media.example/data/rocketfox/17_dive_champ.png"; break;
			case 17: imageUrl = "http://media.example/data/rocketfox/18_multi_shot.png"; break;
			case 18: imageUrl = "http://media.example/data/rocketfox/19_2_flowerings_1_jump.png"; break;
			case 19: imageUrl = "http://media.example/data/rocketfox/20_three_ring_circus.png"; break;
			case 20: imageUrl = "http://media.example/data/rocketfox/21_double_time.png"; break;
			case 21: imageUrl = "http://media.example/data/rocketfox/22_friendly_misfire.png"; break;
			case 22: imageUrl = "http://media.example/data/rocketfox/23_totally_consumed.png"; break;
			case 23: imageUrl = "http://media.example/data/rocketfox/24_finish_the_game.png"; break;
			}
		}
		return imageUrl;
	}
	//------------------------------
	// Preview Text
	//------------------------------
	public void ShowPreviewText()
	{
		// Returns when nothing is selected.
		if( m_LastButtonClicked == (ConsumableSocialButton)null ) return;
		
		// EFIGS languages use the in-engine text meshes; other languages use native labels through
		// NativeExtern.
		if( StringDB.instance.IsEFIGS() )
		{
			// The wrap width is the centre offset of viewport x 0.8.
			float fontWidth = NNAIGUI.ViewportToCenterOffset( new Vector2( 0.8f, 0 ) ).x;
			Vector3 textPos = (Vector3)NNAIGUI.ViewportToCenterOffset( new Vector2( 0.83f, 0.6f ) );
						
			if( CurrentCategory == 0 )
			{
				ShadowedTextMesh.SetWrappedText( m_TitleSTM, 
												 GetPreviewAchievementText( "ID_ACH", m_LastButtonClicked.m_ConsumableData.UID ),
												 fontWidth );
				ShadowedTextMesh.SetWrappedText( m_DescriptionSTM, 
											     GetPreviewAchievementText( "ID_ACH_DESC", m_LastButtonClicked.m_ConsumableData.UID ),
											     fontWidth );
			}
			else
			{
				// High-score entries with a value of 0 or less show no preview.
				if( m_LastButtonClicked.m_ConsumableData.Value > 0 )
				{
					ShadowedTextMesh.SetWrappedText( m_TitleSTM, 
												     GetPreviewAchievementText( "ID_ACH", 0 ),
												     fontWidth );
					ShadowedTextMesh.SetWrappedText( m_ScoreSTM, 
												     m_LastButtonClicked.m_ConsumableData.Value.ToString(),
												     fontWidth );
				}
				else
				{
					HidePreviewText();
				}
			}

			// Places the title at viewport (0.83, 0.6) and puts the description and score one
			// rendered title height below it. This runs even after HidePreviewText, so blanked
			// meshes are still repositioned.
			m_TitleSTM.Position = m_DescriptionSTM.Position = textPos;
			textPos.y -= m_TitleSTM.MainMesh.renderer.bounds.size.y;
			m_DescriptionSTM.Position = m_ScoreSTM.Position = textPos;
		}
		else
		{
			if( CurrentCategory == 0 )
			{
				// ACHIEVEMENTS
				string key = "ID_ACH" + (m_LastButtonClicked.m_ConsumableData.UID+1).ToString("D2");
				
				// The key is "ID_ACH" plus UID+1 in two digits, so UID 4 gives "ID_ACH05". The key
				// itself, not localized text, is passed to the native label, with visibility flag
				// 0 to show it.
				NativeExtern.UI_SetLabelText( 4, 4, key );
				NativeExtern.UI_SetLabelHidden( 4, 4, 0 );
				key = "ID_ACH_DESC" + (m_LastButtonClicked.m_ConsumableData.UID+1).ToString("D2");
				NativeExtern.UI_SetLabelText( 4, 6, key );
				NativeExtern.UI_SetLabelHidden( 4, 6, 0 );
			}
			else if( m_LastButtonClicked.m_ConsumableData.Value > 0 )
			{
				// HIGH SCORES
				string key = NativeExtern.UI_GetLocalizedText( "ID_ACH01" );
				
				// Here the text returned by UI_GetLocalizedText is passed, unlike the achievement
				// branch, which passes the raw key.
				NativeExtern.UI_SetLabelText( 4, 4, key );
				NativeExtern.UI_SetLabelHidden( 4, 4, 0 );
				NativeExtern.UI_SetLabelText( 4, 7, m_LastButtonClicked.m_ConsumableData.Value.ToString() );
				NativeExtern.UI_SetLabelHidden( 4, 7, 0 );
			}	
		}
	}
	
	/// <summary>
	/// Undoes ShowPreviewText on whichever path the language uses: the meshes are set to a single
	/// space, or the same three native labels get visibility flag 1.
	/// </summary>
	public void HidePreviewText()
	{
		if( StringDB.instance.IsEFIGS() )
		{
			ShadowedTextMesh.SetWrappedText( m_TitleSTM, " ", 0 );
			ShadowedTextMesh.SetWrappedText( m_DescriptionSTM, " ", 0 );
			ShadowedTextMesh.SetWrappedText( m_ScoreSTM, " ", 0 );
		}
		else
		{
		
			NativeExtern.UI_SetLabelHidden( 4, 4, 1 );
			NativeExtern.UI_SetLabelHidden( 4, 6, 1 );
			NativeExtern.UI_SetLabelHidden( 4, 7, 1 );
		}
	}

	/// <summary>
	/// The float overload negates its argument, so a slide amount of 100 moves everything 100 units
	/// left.
	/// </summary>
	public void UpdatePlacement( float offset )
	{
		DoUpdatePlacement( new Vector3( -offset, 0, 0 ) );
	}
		

	public void UpdatePlacement( Vector3 offset )
	{
		DoUpdatePlacement( offset );
	}

	/// <summary>
	/// Applies one offset in two units: buttons get it as a viewport fraction, while sprite
	/// managers, the tabbed panel and the preview camera get it in world or screen units. m_Anchor
	/// records the last offset applied.
	/// </summary>
	protected virtual void DoUpdatePlacement( Vector3 offset )
	{
		// For example, a 512-pixel x offset on a 1024-wide screen becomes 0.5 in viewport units.
		Vector3 vpOffset = new Vector3( offset.x/GameManager.instance.ScreenSize.x, offset.y/GameManager.instance.ScreenSize.y, 0 );
		if ( consumableAchievementButtons != null && consumableAchievementButtons.Count > 0 )
		{		
			// Positions are always rebuilt from each button's original viewport position, so
			// repeated calls set an absolute offset rather than adding up.
			consumableAchievementButtons.ForEach( delegate(ConsumableSocialButton o) { o.m_Button.LabelViewportPosition =  o.m_Button.m_OriginalViewportPosition + vpOffset; });
		}
		
		if ( shopCategoryTabs != null && shopCategoryTabs.Count > 0 )
		{
			shopCategoryTabs.ForEach( delegate(GUIButton o) { o.LabelViewportPosition = o.m_OriginalViewportPosition + vpOffset; });
		}
		
		if( sm_main != null )
		{
			sm_main.transform.position = offset;
		}

		if( sm_shop != null )
		{
			sm_shop.transform.position = offset;
		}
		
		if( m_TabbedPanel != null )
		{
			m_TabbedPanel.Tabs.SM.transform.position = offset;
			m_TabbedPanel.Panel.SMMain.transform.position = offset;
		}
		
		if( m_PreviewCamera != null )
		{
			// Converts the offset through guiCam and pans the preview camera horizontally by the
			// matching share of its view width. For example, an orthographic size of 5 with aspect
			// 1.5 gives a width of 15, so vp.x = 0.5 moves it 7.5 left of m_CurrentCameraOffset.x.
			// guiCam must be set whenever a preview camera is present.
			Vector3 vp = guiCam.ScreenToViewportPoint(offset);
			float fovSpan = m_PreviewCamera.isOrthoGraphic ? m_PreviewCamera.orthographicSize * 2 : (m_CameraFactor * 2);
			float fullWidthDist = fovSpan * m_PreviewCamera.aspect;
			Vector3 pos = new Vector3(m_CurrentCameraOffset.x + (-vp.x*fullWidthDist), m_PreviewCamera.transform.position.y, m_PreviewCamera.transform.position.z);
			m_PreviewCamera.transform.position = pos;
		}
		
		m_Anchor = offset;
	}	

	protected string GetPreviewAchievementText( string prefix, int id )
	{
		// Builds the key as prefix plus id+1 in two digits, so prefix "ID_ACH" with id 0 gives
		// "ID_ACH01", then looks up the localized string.
		string key = prefix + (id+1).ToString("D2");
		return StringDB.instance.GetStringLocalized(key);
	}
}
