/*
 * Builds and runs an in-game debug panel. Start creates four page tabs, an exit button and the
 * action buttons, and groups the action buttons into per-page lists whose visibility the
 * CurrentPage setter swaps. Each frame, Update polls the exit, tab and page buttons and applies
 * the chosen change to PlayerData, GameManager and related singletons. It then starts
 * RevertBtnText to restore or refresh a button's label after a delay. The inventory page is filled
 * lazily by two coroutines that share the m_UpdateInv flag: one draws a loading message, the other
 * builds the list text through PrintItemListByMode. UpdateStatusText redraws a block of progress
 * counters along the bottom edge every frame, and a chosen language takes effect only when the
 * panel is closed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using LiftOff.Defs;
using LiftOff.Shop;
using LiftOff;
using System.Text;

/// <summary>
/// Lives on its own GameObject; closing the panel destroys that object, which also ends the
/// coroutines this component started.
/// </summary>
public class DebugMenu : MonoBehaviour
{
   #region Fields
   public DebugMenu() { }

   private GUITouchButton m_ExitBtn;
   private GUITouchButton m_FullVersionToggleBtn;
   private GUITouchButton m_GiveFoxfireBtn;
   private GUITouchButton m_ResetFoxfireBtn;
   private GUITouchButton m_ClearAchievementsBtn;
   private GUITouchButton m_ClearShopPurchasesBtn;
   private GUITouchButton m_BypassIAPBtn;
   private GUITouchButton m_UnlockAllLockedStagesBtn;
   private GUITouchButton m_UnlockAllSecretStagesBtn;
   private GUITouchButton m_UnlockAllShopItemsBtn;
   private GUITouchButton m_DisableShaderSunLightingBtn;
   private GUITouchButton m_ShowMenuDebugBtn;

   private GUITouchButton m_UseGyroBtn;
   private GUITouchButton m_LangIndexBtn;
   private GUITouchButton m_ShowInGameDevInfo;
   private GUITouchButton m_AlwaysWinBtn;
   private GUITouchButton m_ShowAllFBTWBtn;

   private GUITouchButton m_ExperimentalBtn1;
   /// <summary>
   /// The label is read once in Start, so it shows the world index current when the panel opened;
   /// RevertBtnText only restores this button's color, never its text.
   /// </summary>
   private string DEFAULT_EXPERIMENTAL_BTN1_LABEL { get { return "UNLOCK UP TO THE LAST NORMAL STAGE IN WORLD INDEX " + GameManager.instance.GlobalGameData.MaxWorldsUnlocked; } }
   /// <summary>
   /// Reads MaxWorldsUnlocked again at click time, so the cheat targets the current world index
   /// even if the label is older.
   /// </summary>
   private void DoExperimentalBtn1Behavior() { GameManager.instance.GlobalGameData.CustomCheatCall(GameManager.instance.GlobalGameData.MaxWorldsUnlocked); }
   private GUITouchButton m_ExperimentalBtn2;
	private string DEFAULT_EXPERIMENTAL_BTN2_LABEL { get { return "GIVE 3-STARS TO ALL UNLOCKED STAGES IN WORLD INDEX " + GameManager.instance.GlobalGameData.MaxWorldsUnlocked; } }
	/// <summary>
	/// Same pattern as the first experimental action, using the medal cheat on the current
	/// MaxWorldsUnlocked index.
	/// </summary>
	private void DoExperimentalBtn2Behavior() { GameManager.instance.GlobalGameData.CustomCheatMedalCall(GameManager.instance.GlobalGameData.MaxWorldsUnlocked); }

   /// <summary>
   /// Tab buttons; their order in m_PageTouchBtns matches labels and the CurrentPage numbers 0 to
   /// 3.
   /// </summary>
   private GUITouchButton m_GeneralPageButton;
   private GUITouchButton m_UnlocksPageButton;
   private GUITouchButton m_MiscPageButton;
   private GUITouchButton m_InventoryPageButton;

   /// <summary>
   /// Text block for the inventory page; it is created in Start only after the first CurrentPage
   /// assignment, so code that can run before then must test it for null.
   /// </summary>
   private ShadowedTextMesh m_InventoryListSTM;
   /// <summary>
   /// Buttons owned by each page; the three pages reuse the same vertical slots, so only the
   /// current page's list may be visible at once.
   /// </summary>
   private readonly List<GUITouchButton> m_GeneralTouchBtns = new List<GUITouchButton>();
   private readonly List<GUITouchButton> m_UnlocksTouchBtns = new List<GUITouchButton>();
   private readonly List<GUITouchButton> m_MiscTouchBtns = new List<GUITouchButton>();

   /// <summary>
   /// With these values each tab step is 14 + 202 / 2 * 0.7 = 84.7 units, which Start uses to space
   /// the tab centers.
   /// </summary>
   private readonly Vector2 m_PgBtnSize = new Vector2(202, 56);
   private readonly float m_PgBtnPadding = 14;

	/// <summary>
	/// Language picked in the panel; it is written back to StringDB only when the exit button is
	/// pressed.
	/// </summary>
	private LANG m_TmpLang;
	private Vector2 m_PgBtnTopLeft;
   /// <summary>
   /// Tab centers in screen units with the origin at the screen center; Start fills them before
   /// creating the tabs.
   /// </summary>
   private Vector3 m_GeneralPageOffset;
   private Vector3 m_ShopPageOffset;
   private Vector3 m_MiscPageOffset;
   private Vector3 m_InventoryPageOffset;
   //The set of all this pages' buttons.
   private readonly List<GUITouchButton> m_PageTouchBtns = new List<GUITouchButton>();
   
	/// <summary>
	/// Starts at -1 so that the first assignment of 0 in Start differs and runs the setter's body.
	/// </summary>
	private int m_CurrentPage = -1;
	private int CurrentPage
	{
		// Ignores a repeat of the current page; otherwise hides every button list except the
		// chosen one, and page 3 shows the inventory text instead of any buttons. The new value is
		// stored even when it matches no case.
		set
		{
         if(m_CurrentPage != value)
         {
            switch(value)
            {
               case 0:

                  m_GeneralTouchBtns.ForEach(o => o.SetHidden(false));
                  m_UnlocksTouchBtns.ForEach(o => o.SetHidden(true));
                  m_MiscTouchBtns.ForEach(o => o.SetHidden(true));
                  if(m_InventoryListSTM != null)
                     m_InventoryListSTM.Hide(true);
                  break;

               case 1:

                  m_GeneralTouchBtns.ForEach(o => o.SetHidden(true));
                  m_UnlocksTouchBtns.ForEach(o => o.SetHidden(false));
                  m_MiscTouchBtns.ForEach(o => o.SetHidden(true));
                  if(m_InventoryListSTM != null)
                     m_InventoryListSTM.Hide(true);
                  break;

               case 2:

                  m_GeneralTouchBtns.ForEach(o => o.SetHidden(true));
                  m_UnlocksTouchBtns.ForEach(o => o.SetHidden(true));
                  m_MiscTouchBtns.ForEach(o => o.SetHidden(false));
                  if(m_InventoryListSTM != null)
                     m_InventoryListSTM.Hide(true);
                  break;

               case 3:

                  m_GeneralTouchBtns.ForEach(o => o.SetHidden(true));
                  m_UnlocksTouchBtns.ForEach(o => o.SetHidden(true));
                  m_MiscTouchBtns.ForEach(o => o.SetHidden(true));
                  if(m_InventoryListSTM != null)
                  {
                     m_InventoryListSTM.Show(true);
                     // Only an empty text triggers a build, so the inventory list is generated on
                     // the first visit to this page and reused on later visits.
                     if(string.IsNullOrEmpty(m_InventoryListSTM.Text))
                        DoLoadInventory();
                  }
                  break;

               default:
                  break;
            }
            m_CurrentPage = value;
         }
		}
	}

	/// <summary>
	/// Rows of UnlockablePerWorldCompletion: the last row serves the full version and the first row
	/// the lite one. Field initializers run when the component is constructed, so
	/// GameManager.instance and its data must already exist. UpdateStatusText indexes both rows by
	/// each UnlockedUIDs position, so they need at least that many entries.
	/// </summary>
	private readonly int[] HIGHEST_UID_FULL	= GameManager.instance.GlobalGameData.UnlockablePerWorldCompletion[GameManager.instance.GlobalGameData.UnlockablePerWorldCompletion.Length -1];
	private readonly int[] HIGHEST_UID_LITE	= GameManager.instance.GlobalGameData.UnlockablePerWorldCompletion[0];
   
   private readonly float m_ButtonGap = 70;
   /// <summary>
   /// Left edge of the status text, 10 units in from the left side with the origin at the center; a
   /// 1024-wide screen gives -502.
   /// </summary>
   private readonly float m_TextLeft = -GameManager.instance.ScreenSize.x / 2 + 10;
   /// <summary>
   /// Bottom line of the status text. Start and the full-version toggle set it 5 units above the
   /// bottom edge for the full version, or 75 units above for lite.
   /// </summary>
   private float m_TextBottom = - GameManager.instance.ScreenSize.y / 2 + 5;
   private readonly float m_LineHeight = 20;
   
   /// <summary>
   /// World limit passed to RestrictTo whenever the full-version toggle flips; captured at
   /// construction and refreshed after unlocking all locked stages while in the full version.
   /// </summary>
   private int m_oldUnlocked = GameManager.instance.GlobalGameData.MaxWorldsUnlocked;

   readonly string m_sAchievements = "Achievements";
   /// <summary>
   /// Character ranges matched to the formatted status line: "Achievements" occupies indices 0-11,
   /// the ": " separator 12-13, and the last range covers the value. Each array goes to DrawString
   /// with the three colors of m_cGenericValues, one color per range, so changing a label string
   /// means recomputing its first two ranges.
   /// </summary>
   readonly IntPair[] m_pAchievements = new IntPair[]{new IntPair(0, 11), new IntPair(12, 13), new IntPair(14, 44)};
   readonly string m_sCurrentFF = "Current Foxfire Total";
   /// <summary>
   /// "Current Foxfire Total" is 21 characters, hence 0-20 for the label and 21-22 for the
   /// separator; the other arrays follow the same rule.
   /// </summary>
   readonly IntPair[] m_pCurrentFF = new IntPair[]{new IntPair(0, 20), new IntPair(21, 22), new IntPair(23, 35)};
   readonly string m_sMaxUnlocked = "Max Unlocked World";
   readonly IntPair[] m_pMaxUnlocked = new IntPair[] { new IntPair(0, 17), new IntPair(18, 19), new IntPair(20, 35) };
   readonly string m_sSecretUnlocked = "Secret Stages Unlocked";
   readonly IntPair[] m_pSecretUnlocked = new IntPair[] { new IntPair(0, 21), new IntPair(22, 23), new IntPair(24, 80) };
   readonly string m_sUIDsUnlocked = "Max Visible Item UIDs";
   readonly IntPair[] m_pUIDsUnlocked = new IntPair[] { new IntPair(0, 20), new IntPair(21, 22), new IntPair(23, 120) };
   readonly Color[] m_cGenericValues = new Color[] { Color.white , Color.magenta, Color.green };

   /// <summary>
   /// Tab captions indexed by page number; Update wraps the current one in brackets.
   /// </summary>
   readonly string[] labels = { "GENERAL", "UNLOCKS", "MISC", "INVENTORY" };
   #endregion


   #region Standard Unity Methods
   /// <summary>
   /// Reads the flag live, so labels built from it must be rebuilt after the full-version toggle,
   /// as Update does.
   /// </summary>
   public string CurrentVersion { get { return PlayerData.instance.FullVersion ? "FULL" : "LITE"; } }
   void Start()
   {
	  // Top-left corner of the tab row, inset 15 units from the left and top edges in
	  // center-origin coordinates.
	  m_PgBtnTopLeft = new Vector2(-GameManager.instance.ScreenSize.x / 2 + 15,
								   GameManager.instance.ScreenSize.y / 2 - 15);

	  // Tabs sit at odd multiples i = 1, 3, 5, 7 of the 84.7-unit step, so neighbouring centers
	  // are 169.4 apart. On a 1024 by 768 screen, the first center is (int)(-497 + 84.7) = -412
	  // across and 384 - 15 - 28 = 341 up; the cast truncates toward zero.
	  int i = 1;
      m_GeneralPageOffset = new Vector3((int)(m_PgBtnTopLeft.x + (m_PgBtnPadding + (m_PgBtnSize.x / 2 * 0.7f))*i),
										(int)(m_PgBtnTopLeft.y - (m_PgBtnSize.y / 2)),
										-70);

	  i += 2;
      m_ShopPageOffset = new Vector3((int)(m_PgBtnTopLeft.x + (m_PgBtnPadding + (m_PgBtnSize.x / 2 * 0.7f)) * i),
									 (int)(m_PgBtnTopLeft.y - (m_PgBtnSize.y / 2)),
									 -70);

	  i += 2;
      m_MiscPageOffset = new Vector3((int)(m_PgBtnTopLeft.x + (m_PgBtnPadding + (m_PgBtnSize.x / 2 * 0.7f)) * i),
									 (int)(m_PgBtnTopLeft.y - (m_PgBtnSize.y / 2)),
									 -70);

	  i += 2;
      m_InventoryPageOffset = new Vector3((int)(m_PgBtnTopLeft.x + (m_PgBtnPadding + (m_PgBtnSize.x / 2 * 0.7f)) * i),
										  (int)(m_PgBtnTopLeft.y - (m_PgBtnSize.y / 2)),
										  -70);


      // A 30% black block parented to this object dims the scene behind the panel and is destroyed
      // together with it.
      NNAIGUI.CreateDimmedBlock("DebugMenu: Dim", -50, Layer.Gui, 3001, new Color(0, 0, 0, 0.3f), transform);
      // Tabs are centered on the offsets computed above, converted from center-origin units to
      // viewport coordinates.
      m_GeneralPageButton = NNAIGUI.AddTouchButton("Touch Button: GENERAL Page Button", gameObject, labels[0], Color.white, 1, 0.5f, Vector2.one, NNAIGUI.CenterOffsetToViewport(m_GeneralPageOffset), -75, pageBtnPaddingSize, GUITouchButton.Anchor.Center);
      m_UnlocksPageButton = NNAIGUI.AddTouchButton("Touch Button: UNLOCKS Page Button", gameObject, labels[1], Color.white, 1, 0.5f, Vector2.one, NNAIGUI.CenterOffsetToViewport(m_ShopPageOffset), -75, pageBtnPaddingSize, GUITouchButton.Anchor.Center);
      m_MiscPageButton = NNAIGUI.AddTouchButton("Touch Button: MISC Page Button", gameObject, labels[2], Color.white, 1, 0.5f, Vector2.one, NNAIGUI.CenterOffsetToViewport(m_MiscPageOffset), -75, pageBtnPaddingSize, GUITouchButton.Anchor.Center);
      m_InventoryPageButton = NNAIGUI.AddTouchButton("Touch Button: INVENTORY Page Button", gameObject, labels[3], Color.white, 1, 0.5f, Vector2.one, NNAIGUI.CenterOffsetToViewport(m_InventoryPageOffset), -75, pageBtnPaddingSize, GUITouchButton.Anchor.Center);
      // Insertion order defines which page number each tab selects in Update.
      m_PageTouchBtns.Add(m_GeneralPageButton);
      m_PageTouchBtns.Add(m_UnlocksPageButton);
      m_PageTouchBtns.Add(m_MiscPageButton);
      m_PageTouchBtns.Add(m_InventoryPageButton);


      // Anchored top-right at viewport (1, 1) with a fixed 40 by 40 size; its label turns yellow
      // while touched.
      m_ExitBtn = NNAIGUI.AddTouchButton("Touch Button: Exit", gameObject, "[ X ]", Color.red, 1, 0.5f, Vector2.one, Vector2.one , -75, new Vector2(40, 40), GUITouchButton.Anchor.TopRight);
      m_ExitBtn.m_TouchedLabelColor = Color.yellow;
      Util.DelayUntilActive(m_ExitBtn);

      // Action buttons are centered horizontally at viewport x 0.5.
      float viewBY = 0.5f;

      // Slot 0 sits 80 units below the top, and slot n lies n * m_ButtonGap units lower. On a
      // 768-high screen the base is 688 / 768 ≈ 0.896, slot 1 lands at 0.896 - 70 / 768 ≈ 0.805,
      // and slot 2 at ≈ 0.714.
      float viewBaseY = (GameManager.instance.ScreenSize.y - 80) / GameManager.instance.ScreenSize.y;

		// General Page
	  
      int btnI = 1;
		// btnI advances here even when the full-version toggle is not created, so on non-freemium
		// builds the first General slot stays empty and the other buttons keep their positions.
		Vector2 viewOffsetV3 = new Vector2(viewBY, viewBaseY - (btnI++ * m_ButtonGap) / GameManager.instance.ScreenSize.y);
		// full version
		if(NativeExtern.RF_IsFreemium())
		{
			// Created only on freemium builds; elsewhere the field stays null, which Update checks
			// before relabelling it.
			m_FullVersionToggleBtn = NNAIGUI.AddTouchButton("Touch Button: Full Version Toggler", gameObject,
															string.Format("FULL VERSION: {0}", 
                                          PlayerData.instance.FullVersion ? "YES": "NO"),
															Color.white, 1, 0.5f, Vector2.one, viewOffsetV3,
															-75, paddingSize);
		}
		// foxfire award
		viewOffsetV3 = new Vector2(viewBY, viewBaseY - (btnI++ * m_ButtonGap) / GameManager.instance.ScreenSize.y);
		m_GiveFoxfireBtn 		= NNAIGUI.AddTouchButton("Touch Button: Give Foxfire",
													  gameObject, "GIVE ME FOXFIRE",
													  Color.white, 1, 0.5f, Vector2.one, viewOffsetV3,
													  -75, paddingSize);

		// revoke foxfire
		viewOffsetV3 = new Vector2(viewBY, viewBaseY - (btnI++ * m_ButtonGap) / GameManager.instance.ScreenSize.y);
		m_ResetFoxfireBtn 			= NNAIGUI.AddTouchButton("Touch Button: Reset Foxfire",
													  gameObject, "TAKE MY FOXFIRE",
													  Color.white, 1, 0.5f, Vector2.one, viewOffsetV3,
													  -75, paddingSize);

		// clear achievements
		viewOffsetV3 = new Vector2(viewBY, viewBaseY - (btnI++ * m_ButtonGap) / GameManager.instance.ScreenSize.y);
		m_ClearAchievementsBtn 		= NNAIGUI.AddTouchButton("Touch Button: Clear Achievements",
													  gameObject, "CLEAR ACHIEVEMENTS",
													  Color.white, 1, 0.5f, Vector2.one, viewOffsetV3,
													  -75, paddingSize);
      // clear shop purchases
      viewOffsetV3 = new Vector2(viewBY, viewBaseY - (btnI++ * m_ButtonGap) / GameManager.instance.ScreenSize.y);
      m_ClearShopPurchasesBtn     = NNAIGUI.AddTouchButton("Touch Button: Clear Shop Purchases",
                                                     gameObject, "CLEAR SHOP PURCHASES",
                                                     Color.white, 1, 0.5f, Vector2.one, viewOffsetV3,
                                                     -75, paddingSize);
      // IAP bypass
      viewOffsetV3 = new Vector2(viewBY, viewBaseY - (btnI++ * m_ButtonGap) / GameManager.instance.ScreenSize.y);
      // The label shows the current mode. Clicking toggles the flag, and RevertBtnText rewrites
      // this label half a second later.
      m_BypassIAPBtn = NNAIGUI.AddTouchButton("Touch Button: Bypass In-App Purchases",
                                               gameObject, "PURCHASE MODE: "+ (PlayerData.instance.BypassAppStore ? "BYPASS APPSTORE" : "APPSTORE"),
                                               Color.white, 1, 0.5f, Vector2.one, viewOffsetV3,
                                               -75, paddingSize);

      // Unlocks Page
      btnI = 1;
      // unlock all locked stages
      viewOffsetV3 = new Vector2(viewBY, viewBaseY - (btnI++ * m_ButtonGap) / GameManager.instance.ScreenSize.y);
      // Each page restarts at slot 1, so these buttons share positions with the General page and
      // rely on CurrentPage to hide the other lists.
      m_UnlockAllLockedStagesBtn = NNAIGUI.AddTouchButton("Touch Button: Unlock All Locked",
																				gameObject, "UNLOCK ALL LOCKED STAGES FOR " + CurrentVersion,
																				Color.white, 1, 0.5f, Vector2.one, viewOffsetV3,
																				-75, paddingSize);

      // unlock all secret stages
      viewOffsetV3 = new Vector2(viewBY, viewBaseY - (btnI++ * m_ButtonGap) / GameManager.instance.ScreenSize.y);
      m_UnlockAllSecretStagesBtn = NNAIGUI.AddTouchButton("Touch Button: Unlock All Secret",
																				gameObject, "UNLOCK ALL SECRET STAGES FOR " + CurrentVersion,
																				Color.white, 1, 0.5f, Vector2.one, viewOffsetV3,
																				-75, paddingSize);

      // unlock all shop items
      viewOffsetV3 = new Vector2(viewBY, viewBaseY - (btnI++ * m_ButtonGap) / GameManager.instance.ScreenSize.y);
      m_UnlockAllShopItemsBtn = NNAIGUI.AddTouchButton("Touch Button: Unlock All Shops",
                                                gameObject, "UNLOCK ALL SHOP ITEMS FOR " + CurrentVersion,
                                                Color.white, 1, 0.5f, Vector2.one, viewOffsetV3,
                                                -75, paddingSize);

      // Misc page
      btnI = 1;
      // turn on/off graphics
      viewOffsetV3 = new Vector2(viewBY, viewBaseY - (btnI++ * m_ButtonGap) / GameManager.instance.ScreenSize.y);
      // A reddish label marks a setting that differs from its default; RevertBtnText reapplies the
      // same check after each toggle.
      m_DisableShaderSunLightingBtn 	= NNAIGUI.AddTouchButton("Touch Button: Disable/Enable ShaderSun lighting",
																							gameObject, "SHADERSUN LIGHTING: " + (PlayerData.instance.ShaderSunLighting ? "ON" : "OFF"),
																							PlayerData.instance.ShaderSunLighting == PlayerData.DEFAULT_SHADERSUN_LIGHTING ? Color.white : new Color(1f, 0.4f, 0.4f, 1f),
																							1, 0.5f, Vector2.one, viewOffsetV3,
																							-75, paddingSize);

      // show/hide in-game dev info
      viewOffsetV3 = new Vector2(viewBY, viewBaseY - (btnI++ * m_ButtonGap) / GameManager.instance.ScreenSize.y);
      m_ShowInGameDevInfo = NNAIGUI.AddTouchButton("Touch Button: Show In-Game Dev Info",
         gameObject, "IN-GAME DEV INFO: " + (PlayerData.instance.ShowInGameDevInfo ? "YES" : "NO"),
         PlayerData.instance.ShowInGameDevInfo == PlayerData.DEFAULT_SHOW_INGAME_DEV_INFO ? Color.white : new Color(1f, 0.4f, 0.4f, 1f),
         1, 0.5f, Vector2.one, viewOffsetV3,
         -75, paddingSize);

      // turn on/off menu debug data
      viewOffsetV3 = new Vector2(viewBY, viewBaseY - (btnI++ * m_ButtonGap) / GameManager.instance.ScreenSize.y);
      m_ShowMenuDebugBtn = NNAIGUI.AddTouchButton("Touch Button: Menu Debug",
																	gameObject, "MENU DEBUG INFO: " + (PlayerData.instance.ShowingMenuDebug ? "ON" : "OFF"),
																	Color.white, 1, 0.5f, Vector2.one, viewOffsetV3,
																	-75, paddingSize);

      // Unlock up to the last normal stage in last unlocked world
      viewOffsetV3 = new Vector2( viewBY, viewBaseY - (btnI++ * m_ButtonGap) / GameManager.instance.ScreenSize.y); 
      m_ExperimentalBtn1 = NNAIGUI.AddTouchButton("Touch Button: Experimental #1",
																gameObject, DEFAULT_EXPERIMENTAL_BTN1_LABEL,
																Color.white, 1, 0.5f, Vector2.one, viewOffsetV3,
																-75, paddingSize );

      // Give 3-stars to all unlocked stages in last unlocked world
      viewOffsetV3 = new Vector2(viewBY, viewBaseY - (btnI++ * m_ButtonGap) / GameManager.instance.ScreenSize.y);
      m_ExperimentalBtn2 = NNAIGUI.AddTouchButton("Touch Button: Experimental #2",
                                                gameObject, DEFAULT_EXPERIMENTAL_BTN2_LABEL,
                                                Color.white, 1, 0.5f, Vector2.one, viewOffsetV3,
         -75, paddingSize);

		// Seeds the pending language from the active one; cycling changes only m_TmpLang until
		// exit.
		m_TmpLang = (LANG)StringDB.instance.LangIndex;
      viewOffsetV3 = new Vector2(viewBY, viewBaseY - (btnI++ * m_ButtonGap) / GameManager.instance.ScreenSize.y);
      m_LangIndexBtn = NNAIGUI.AddTouchButton("Touch Button: Change Language",
                                                gameObject, "LANGUAGE: " + m_TmpLang.ToString(),
                                                Color.white, 1, 0.5f, Vector2.one, viewOffsetV3,
                                                -75, paddingSize);

		
		// Always win
		viewOffsetV3 = new Vector2(viewBY, viewBaseY - (btnI++ * m_ButtonGap) / GameManager.instance.ScreenSize.y);
		m_AlwaysWinBtn = NNAIGUI.AddTouchButton("Touch Button: Always Win",
                                                gameObject, "ALWAYS WIN: " + (PlayerData.instance.AlwaysWin ? "ON" : "OFF"),
                                                Color.white, 1, 0.5f, Vector2.one, viewOffsetV3,
                                                -75, paddingSize);

      // Show all FB/TW
      viewOffsetV3 = new Vector2( viewBY, viewBaseY - (btnI++ * m_ButtonGap) / GameManager.instance.ScreenSize.y);
      m_ShowAllFBTWBtn = NNAIGUI.AddTouchButton("Touch Button: Show all FB/TW",
                                                gameObject, "Show all FB/TW: " + (PlayerData.instance.ShowAllFBTW ? "ON" : "OFF"),
                                                Color.white, 1, 0.5f, Vector2.one, viewOffsetV3,
                                                -75, paddingSize);




		// Added only when it exists, which keeps null out of the list that the CurrentPage setter
		// and Update iterate.
		if(NativeExtern.RF_IsFreemium())
		{
			m_GeneralTouchBtns.Add(m_FullVersionToggleBtn);
		}
      m_GeneralTouchBtns.Add(m_GiveFoxfireBtn);
      m_GeneralTouchBtns.Add(m_ResetFoxfireBtn);
      m_GeneralTouchBtns.Add(m_ClearAchievementsBtn);
      m_GeneralTouchBtns.Add(m_ClearShopPurchasesBtn);
      m_GeneralTouchBtns.Add(m_BypassIAPBtn);

      m_UnlocksTouchBtns.Add(m_UnlockAllLockedStagesBtn);
      m_UnlocksTouchBtns.Add(m_UnlockAllSecretStagesBtn);
      m_UnlocksTouchBtns.Add(m_UnlockAllShopItemsBtn);

      m_MiscTouchBtns.Add(m_DisableShaderSunLightingBtn);
      m_MiscTouchBtns.Add(m_ShowInGameDevInfo);
      m_MiscTouchBtns.Add(m_ShowMenuDebugBtn);
      m_MiscTouchBtns.Add(m_ExperimentalBtn1);
      m_MiscTouchBtns.Add(m_ExperimentalBtn2);
      m_MiscTouchBtns.Add(m_LangIndexBtn);
      m_MiscTouchBtns.Add(m_AlwaysWinBtn);
      m_MiscTouchBtns.Add(m_ShowAllFBTWBtn);

		if(PlayerData.instance.FullVersion)
		{
			m_TextBottom= -GameManager.instance.ScreenSize.y / 2 + 5; 
		}
		else
		{
			m_TextBottom = -GameManager.instance.ScreenSize.y / 2 + 75; 			// allow 70 pixels for banner
		}

      // Runs before m_InventoryListSTM exists, which is why the setter null-checks it; page 0 is
      // shown first.
      CurrentPage = 0;
      
      // Starts with empty text so the first visit to page 3 triggers DoLoadInventory, and is
      // parked off-screen until filled.
      m_InventoryListSTM = ShadowedTextMesh.Create("Inventory", GlobalDefines.BIG_BIMBO_MESH, string.Empty, transform, 
      									GameManager.instance.iPad ? 3 : 2.6f, Color.yellow, Color.black, TextAnchor.UpperLeft);
      m_InventoryListSTM.Position = ShadowedTextMesh.FarFarAway;

      // The blinking notice runs for the whole life of the panel.
      StartCoroutine(showOSDString(1.0f));
   }
	

	/// <summary>
	/// Hides any previous text, then starts the loading banner and the builder side by side. The
	/// two coordinate only through m_UpdateInv, which the builder clears when done.
	/// </summary>
	private void DoLoadInventory()
	{
		m_InventoryListSTM.Position = ShadowedTextMesh.FarFarAway;
		StartCoroutine(LoadInventoryProgress());
		StartCoroutine(GenerateInventoryList());
	}

   /// <summary>
   /// True while the inventory text is out of date. It starts true so the first build runs, is
   /// cleared by GenerateInventoryList, and is set again after shop purchases are cleared.
   /// </summary>
   private bool m_UpdateInv=true;
	/// <summary>
	/// Draws the loading message every frame until m_UpdateInv turns false, then ends.
	/// </summary>
	private IEnumerator LoadInventoryProgress()
	{
		while (m_UpdateInv)
		{
			FontManager.GetInstance().GetFont((int)BitmapFontName.SCIENTIFICA).DrawString("LOADING INVENTORY...", new Vector3(0, 0, -70), 0.5f, BitmapFontHorizontalAlignment.MIDDLE, BitmapFontVerticalAlignment.MIDDLE, Color.green);
		  yield return null;
		}
	}
   /// <summary>
   /// The initial wait lets the loading message show for at least a quarter second before any work
   /// starts.
   /// </summary>
   private IEnumerator GenerateInventoryList()
   {
		// wait a quarter of a second, let em see it load
		yield return new WaitForSeconds(0.25f);

      // then start loading if still in loading mode
      if (m_UpdateInv)
      {
         // Index i doubles as the shop index passed to PrintItemListByMode and cast to SHOP_TYPE,
         // so this order must follow those indices.
         string[] names = new string[] { "PARTICLES", "BURST EFFECTS", "COLORS", "HEAD", "FACE", "UPPER", "SHIRT", "LOWER" };
         StringBuilder sb = new StringBuilder();
         for (int i = 0; i < names.Length; ++i)
         {
            // Each category gets a header padded with '~' to 20 characters: "HEAD " becomes "HEAD
            // " followed by 15 tildes. Its active, owned and other lines follow, and empty groups
            // add nothing.
            sb.AppendFormat("~~ {0} \n{1}{2}{3}",
               (names[i] + " ").PadRight(20, '~'),
               PrintItemListByMode(i, 0),
               PrintItemListByMode(i, 1),
               PrintItemListByMode(i, 2));
            // Yielding after each category spreads the eight sections over eight frames.
            yield return null;
         }

         // Wraps the text 8 units short of the screen width.
         float wrapWidth = GameManager.instance.ScreenSize.x - 8f;
         ShadowedTextMesh.SetWrappedText(m_InventoryListSTM, sb.ToString(), wrapWidth);
         // Clearing the flag also ends LoadInventoryProgress on its next frame.
         m_UpdateInv = false;
      }

		// Runs even when the list was already current. It places the text 4 units in from the left
		// edge and a quarter of the tab padding height (10 units) below the tab row's center, at
		// the tabs' depth.
		m_InventoryListSTM.Position = new Vector3(
			-GameManager.instance.HalfScreenSize.x + 4,
			m_GeneralPageOffset.y - (pageBtnPaddingSize.y * 0.25f),
			m_GeneralPageOffset.z
		);
		yield return null;
   }
	/// <summary>
	/// Lists one shop's items for one ownership group: mode 0 is owned and active, 1 owned but
	/// inactive, 2 not owned. Each item prints as "[UID:Name] " with spaces turned into
	/// underscores, so an owned, active UID 5 named "Red Cap" yields "### ACTIVE ### [5:Red_Cap] "
	/// plus a newline. An unknown mode, an empty group or a null list returns an empty string and
	/// no header.
	/// </summary>
	private string PrintItemListByMode(int shopIdx, int mode)
	{
		List<ConsumableData> lst = ShopData.instance.GetList(shopIdx);
      StringBuilder sb = new StringBuilder();
		var ownedSet = GameManager.instance.GetOwnedIdSet((SHOP_TYPE)shopIdx);
		if (lst != null)
		{
			switch(mode)
			{
				case 2:
               lst.FindAll(cData => !ownedSet.Contains(cData.UID)).ForEach(cData => sb.AppendFormat("[{0}:{1}] ", cData.UID, cData.Name.Replace(' ', '_')));
					break;
				case 1:
               lst.FindAll(cData => ownedSet.Contains(cData.UID) && !cData.Active).ForEach(cData => sb.AppendFormat("[{0}:{1}] ", cData.UID, cData.Name.Replace(' ', '_')));
					break;
				case 0:
               lst.FindAll(cData => ownedSet.Contains(cData.UID) && cData.Active).ForEach(cData => sb.AppendFormat("[{0}:{1}] ", cData.UID, cData.Name.Replace(' ', '_')));
					break;
			}
         // we found nothing - return an empty string
			if (sb.Length < 1)
				return string.Empty;
         // otherwise append a new line and return the full string
         sb.AppendLine();
			return (mode==2?"### OTHER ### ":mode==1?"### OWNED ### ":"### ACTIVE ### ") + sb.ToString();
		}

		return string.Empty;
	}

   /// <summary>
   /// Default delay of half a second; it returns the enumerator of the two-argument overload rather
   /// than yielding itself.
   /// </summary>
   private IEnumerator RevertBtnText(GUITouchButton gtb)
   {
      return RevertBtnText(gtb, 0.5f);
   }
   /// <summary>
   /// After the delay, restores the clicked button's idle label and color, usually rebuilding the
   /// label from current PlayerData so that toggles show their new state. Callers pass 0 for a
   /// refresh on the next frame.
   /// </summary>
   private IEnumerator RevertBtnText(GUITouchButton gtb, float time)
   {
      yield return new WaitForSeconds(time);
      // Unlike the other buttons, this setting is flipped here rather than in Update, so its click
      // handler only starts this coroutine.
      if(gtb == m_ShowInGameDevInfo)
      {
         PlayerData.instance.ShowInGameDevInfo = !PlayerData.instance.ShowInGameDevInfo;
         m_ShowInGameDevInfo.m_Label = "IN-GAME DEV INFO: " + (PlayerData.instance.ShowInGameDevInfo ? "YES" : "NO");
         if(PlayerData.instance.ShowInGameDevInfo != PlayerData.DEFAULT_SHOW_INGAME_DEV_INFO)
            m_ShowInGameDevInfo.m_LabelColor = new Color(1f, 0.4f, 0.4f, 1f);
         else
            m_ShowInGameDevInfo.m_LabelColor = Color.white;
      }
      else if(gtb == m_UnlockAllLockedStagesBtn)
      {
         // CurrentVersion is read at this point, so the label follows a full-version toggle made
         // during the delay.
         m_UnlockAllLockedStagesBtn.m_Label = "UNLOCK ALL LOCKED STAGES FOR " + CurrentVersion;
         m_UnlockAllLockedStagesBtn.m_LabelColor = Color.white;
      }
      else if(gtb == m_UnlockAllSecretStagesBtn)
      {
         m_UnlockAllSecretStagesBtn.m_Label = "UNLOCK ALL SECRET STAGES FOR " + CurrentVersion;
         m_UnlockAllSecretStagesBtn.m_LabelColor = Color.white;
      }
      else if(gtb == m_UnlockAllShopItemsBtn)
      {
         m_UnlockAllShopItemsBtn.m_Label = "UNLOCK ALL SHOP ITEMS FOR " + CurrentVersion;
         m_UnlockAllShopItemsBtn.m_LabelColor = Color.white;
      }
      else if(gtb == m_ExperimentalBtn1)
      {
         // Only the color is restored; the label keeps the text set in Start.
         m_ExperimentalBtn1.m_LabelColor = Color.white;
      }
      else if(gtb == m_ExperimentalBtn2)
      {
         m_ExperimentalBtn2.m_LabelColor = Color.white;
      }
      else if(gtb == m_DisableShaderSunLightingBtn)
      {
         m_DisableShaderSunLightingBtn.m_Label = "SHADERSUN LIGHTING: " + (PlayerData.instance.ShaderSunLighting ? "ON" : "OFF");
         // A non-default setting gets a red tint; the default is shown in white.
         if(PlayerData.instance.ShaderSunLighting != PlayerData.DEFAULT_SHADERSUN_LIGHTING)
            m_DisableShaderSunLightingBtn.m_LabelColor = new Color(0.75f, 0.4f, 0.4f, 1f);
         else
            m_DisableShaderSunLightingBtn.m_LabelColor = Color.white;
      }
      else if(gtb == m_BypassIAPBtn)
      {
         m_BypassIAPBtn.m_Label = "PURCHASE MODE: " + (PlayerData.instance.BypassAppStore ? "BYPASS APPSTORE" : "APPSTORE");
         m_BypassIAPBtn.m_LabelColor = Color.white;
      }
      else if(gtb == m_GiveFoxfireBtn)
      {
         m_GiveFoxfireBtn.m_Label = "GIVE ME FOXFIRE";
         m_GiveFoxfireBtn.m_LabelColor = Color.white;
      }
      else if(gtb == m_ResetFoxfireBtn)
      {
         m_ResetFoxfireBtn.m_Label = "TAKE MY FOXFIRE";
         m_ResetFoxfireBtn.m_LabelColor = Color.white;
      }
      else if(gtb == m_ClearAchievementsBtn)
      {
         m_ClearAchievementsBtn.m_Label = "CLEAR ACHIEVEMENTS";
         m_ClearAchievementsBtn.m_LabelColor = Color.white;
      }
      else if(gtb == m_ClearShopPurchasesBtn)
      {
         m_ClearShopPurchasesBtn.m_Label = "CLEAR SHOP PURCHASES";
         m_ClearShopPurchasesBtn.m_LabelColor = Color.white;
      }
		else if(gtb == m_AlwaysWinBtn)
		{
			m_AlwaysWinBtn.m_Label = "ALWAYS WIN: " + (PlayerData.instance.AlwaysWin ? "ON" : "OFF");
			m_AlwaysWinBtn.m_LabelColor = Color.white;
		}
		else if(gtb == m_ShowAllFBTWBtn)
		{
			m_ShowAllFBTWBtn.m_Label = "Show all FB/TW: " + (PlayerData.instance.ShowAllFBTW ? "ON" : "OFF");
			m_ShowAllFBTWBtn.m_LabelColor = Color.white;
		}
	}
   /// <summary>
   /// Draws a red string at the given position every frame, counting down by the frame time until
   /// the duration runs out; a time of 1 at 60 frames per second draws about 60 frames.
   /// </summary>
   private IEnumerator showTextForSeconds(string str, Vector3 offset, float time)
   {
      while (time > 0)
      {
         time -= Time.deltaTime;
         FontManager.GetInstance().GetFont((int)BitmapFontName.SCIENTIFICA).DrawString(str, offset, 0.5f, BitmapFontHorizontalAlignment.MIDDLE, BitmapFontVerticalAlignment.MIDDLE, Color.red);
         yield return null;
      }

   }
   /// <summary>
   /// Blinks the recalibration notice. The flag flips each time the accumulated frame time reaches
   /// the interval, so with 1.0 the text shows for one second and hides for the next. The loop runs
   /// while the object exists, and destroying the object stops the coroutine as well.
   /// </summary>
   private IEnumerator showOSDString(float interval)
   {
      bool on = true;
      float time = 0;
      while (gameObject != null)
      {
         time += Time.deltaTime;
         if (time >= interval) { on = !on; time = 0; };
         if (on)
         {
            NNAIGUI.DrawOSDString(GameManager.instance.ScreenSize.x * 0.5f,
               @"NOTE: Leaving this menu also re-calibrates the accelerometer!",
               offset: new Vector2(GameManager.instance.ScreenSize.x, 15),
               textColor: Color.magenta,
               hAlign: BitmapFontHorizontalAlignment.RIGHT,
               vAlign: BitmapFontVerticalAlignment.TOP);
        }
        yield return null;
      }
   }
   /// <summary>
   /// Passed to AddTouchButton for the action buttons. The tabs use pageBtnPaddingSize, whose
   /// height also sets the inventory text's offset below the tabs.
   /// </summary>
   private readonly Vector2 paddingSize = new Vector2(50, 20);
   private readonly Vector2 pageBtnPaddingSize = new Vector2(50, 40);
   /// <summary>
   /// Handles input in a fixed order each frame: exit first, then tab selection and tab
   /// highlighting, then the General, Unlocks and Misc lists, and finally the status text.
   /// </summary>
   void Update()
   {
      if (m_ExitBtn != null && GUITouchButton.Clicked(m_ExitBtn))
      {
         // On exit: recalibrates the accelerometer, refreshes the title screen for the current
         // version, applies the pending language, then destroys the panel. The return skips every
         // other handler on that frame.
         GameManager.instance.setAccelerometerDeadzone();
         Title3D.instance.UpdatePCTransformForFullVersion();
         Title3D.instance.UpdateBtnPositionForFullVersion();
			StringDB.instance.LangIndex = (int)m_TmpLang;	// set the new language back into effect
         Destroy(gameObject);
         return;
      }
		else
		{
			// These two labels are rebuilt from PlayerData every frame, so they match their flags
			// right after any toggle.
			if(m_FullVersionToggleBtn != null)
				m_FullVersionToggleBtn.m_Label = string.Format("FULL VERSION: {0}", PlayerData.instance.FullVersion ? "YES": "NO");
			if(m_ShowMenuDebugBtn)
				m_ShowMenuDebugBtn.m_Label = string.Format("MENU DEBUG INFO: {0}", PlayerData.instance.ShowingMenuDebug ? "ON" : "OFF");

			// The clamp is defensive, since FindIndex on a button taken from the same list yields
			// 0 to 3. If several tabs report a click in one frame, the last one processed wins.
			m_PageTouchBtns.FindAll(o => GUITouchButton.Clicked(o)).ForEach(o => 
			{
            var i= m_PageTouchBtns.FindIndex(gb => gb == o);
            if (i < 0) i = 0;
            else if (i > m_PageTouchBtns.Count - 1) i = m_PageTouchBtns.Count - 1;
            CurrentPage = i;
			});
         // Highlights the current tab in green brackets and resets the others to plain white
         // captions.
         for (int i = 0; i < m_PageTouchBtns.Count; i++)
         {
            if (i == m_CurrentPage)
            {
               m_PageTouchBtns[i].m_Label = "[ " + labels[i] + " ]";
               m_PageTouchBtns[i].m_LabelColor = Color.green; 
            }
            else
            {
               m_PageTouchBtns[i].m_Label = labels[i];
               m_PageTouchBtns[i].m_LabelColor = Color.white;
            }
         }
			m_GeneralTouchBtns.FindAll(o => GUITouchButton.Clicked(o)).ForEach(o => 
			{
				// Flipping the version re-applies the world restriction with m_oldUnlocked and
				// moves the status text for the banner. It also stops or resumes the ad bar,
				// refreshes the title screen and the three version-dependent unlock labels, then
				// saves.
				if(o == m_FullVersionToggleBtn)
				{
					PlayerData.instance.FullVersion = !PlayerData.instance.FullVersion;
					if(PlayerData.instance.FullVersion)
					{
						GameManager.instance.GlobalGameData.RestrictTo(false, m_oldUnlocked);
						m_TextBottom= -GameManager.instance.ScreenSize.y / 2 + 5; 
						NativeExtern.StopAdBar(0);
					}
					else
					{
						GameManager.instance.GlobalGameData.RestrictTo(true, m_oldUnlocked);
						m_TextBottom = -GameManager.instance.ScreenSize.y / 2 + 75; 
						NativeExtern.ResumeAdBar();
					}
               Title3D.instance.UpdateModelForFullVersion();
               Title3D.instance.UpdateBtnPositionForFullVersion();
					m_UnlockAllSecretStagesBtn.m_Label	= "UNLOCK ALL SECRET STAGES FOR " + CurrentVersion;
					m_UnlockAllLockedStagesBtn.m_Label	= "UNLOCK ALL LOCKED STAGES FOR " + CurrentVersion;
					m_UnlockAllShopItemsBtn.m_Label		= "UNLOCK ALL SHOP ITEMS FOR " + CurrentVersion;
					PlayerData.instance.Save();
				}
				else if(o == m_GiveFoxfireBtn)
				{
					// Each action shows a gray confirmation label and schedules RevertBtnText to
					// restore it; this one uses the half-second default, while most of the others
					// wait one second.
					PlayerData.instance.DebugGive30kFoxfire();
					m_GiveFoxfireBtn.m_Label			= "FOXFIRE AWARDED!";
					m_GiveFoxfireBtn.m_LabelColor	= Color.gray;
					PlayerData.instance.Save();
					StartCoroutine(RevertBtnText(m_GiveFoxfireBtn));
				}
				else if(o == m_ResetFoxfireBtn)
				{
					PlayerData.instance.DebugClearFoxfire();
					m_ResetFoxfireBtn.m_Label		= "FOXFIRE RESET!";
					m_ResetFoxfireBtn.m_LabelColor	= Color.gray;
					PlayerData.instance.Save();
					StartCoroutine(RevertBtnText(m_ResetFoxfireBtn, 1f));
				}
				else if(o == m_ClearAchievementsBtn)
				{
					// Clears achievements both through the native layer and through the in-game
					// manager; nothing is saved here.
					NativeExtern.Achievements_Reset();
					AchievementsManager.instance.Reset();
					m_ClearAchievementsBtn.m_Label		= "ACHIEVEMENTS CLEARED!";
					m_ClearAchievementsBtn.m_LabelColor	= Color.gray;
					StartCoroutine(RevertBtnText(m_ClearAchievementsBtn, 1f));
				}
            else if (o == m_ClearShopPurchasesBtn)
            {
               // Resets customization data and then reloads the defaults, and marks the inventory
               // text as out of date.
               GameManager.instance.ResetCustomizationData();
               GameManager.instance.LoadDefaultCustomizationData();
               m_ClearShopPurchasesBtn.m_Label = "SHOP PURCHASES CLEARED!";
               m_ClearShopPurchasesBtn.m_LabelColor = Color.gray;
               m_UpdateInv = true;
               StartCoroutine(RevertBtnText(m_ClearShopPurchasesBtn, 1f));
            }
            else if (o == m_BypassIAPBtn)
            {
               // Toggle only; RevertBtnText rewrites the label from the new flag.
               PlayerData.instance.BypassAppStore = !PlayerData.instance.BypassAppStore;
               StartCoroutine(RevertBtnText(m_BypassIAPBtn));
            }
			});
		}
		// Sits outside the else block, but the exit branch returns first, so this never runs on
		// the closing frame.
		m_UnlocksTouchBtns.FindAll(o => GUITouchButton.Clicked(o)).ForEach(o =>
		{
            if (o == m_UnlockAllSecretStagesBtn)
            {
                GameManager.instance.GlobalGameData.CheatUnlock(StageStatus.SECRET);
                m_UnlockAllSecretStagesBtn.m_Label = "UNLOCKED ALL SECRET STAGES FOR " + CurrentVersion + "!";
                m_UnlockAllSecretStagesBtn.m_LabelColor = Color.gray;
                StartCoroutine(RevertBtnText(m_UnlockAllSecretStagesBtn, 1f));
            }
            else if (o == m_UnlockAllLockedStagesBtn)
            {
                GameManager.instance.GlobalGameData.CheatUnlock(StageStatus.LOCKED);
                m_UnlockAllLockedStagesBtn.m_Label = "UNLOCKED ALL LOCKED STAGES FOR " + CurrentVersion + "!";
                m_UnlockAllLockedStagesBtn.m_LabelColor = Color.gray;
                StartCoroutine(RevertBtnText(m_UnlockAllLockedStagesBtn, 1f));
                // Refreshed only in the full version, so a later toggle back from lite restores
                // the newly reached world limit.
                if (PlayerData.instance.FullVersion)
                    m_oldUnlocked = GameManager.instance.GlobalGameData.MaxWorldsUnlocked;// 0 based index
            }
            else if (o == m_UnlockAllShopItemsBtn)
            {
					// The label shows "UNLOCKED ALL SHOP ITEMS FOR" plus the version and reverts
					// after the half-second default.
					GameManager.instance.SetDebugUnlockedUIDsForVersion();
					m_UnlockAllShopItemsBtn.m_Label = String.Format("UNLOCKED ALL SHOP ITEMS FOR {0}!", CurrentVersion);
                m_UnlockAllShopItemsBtn.m_LabelColor = Color.gray;
                StartCoroutine(RevertBtnText(m_UnlockAllShopItemsBtn));
            }
		});
		m_MiscTouchBtns.FindAll(o => GUITouchButton.Clicked(o)).ForEach(o =>
		{
         // Toggles started with a delay of 0 have their label rebuilt by RevertBtnText about a
         // frame later.
         if (o == m_DisableShaderSunLightingBtn)
         {
            PlayerData.instance.ShaderSunLighting = !PlayerData.instance.ShaderSunLighting;
            StartCoroutine(RevertBtnText(m_DisableShaderSunLightingBtn, 0));
         }
         else if(o == m_ShowInGameDevInfo)
         {
            // No flag changes here; RevertBtnText performs the toggle.
            StartCoroutine(RevertBtnText(m_ShowInGameDevInfo, 0));
         }
         else if (o == m_ShowMenuDebugBtn)
         {
            // Its label is rebuilt every frame near the top of Update, so no revert is started.
            PlayerData.instance.ShowingMenuDebug = !PlayerData.instance.ShowingMenuDebug;
         }
         else if(o == m_ExperimentalBtn1)
         {
            DoExperimentalBtn1Behavior();
            m_ExperimentalBtn1.m_LabelColor = Color.gray;
            StartCoroutine(RevertBtnText(m_ExperimentalBtn1, 1f));
         }
         else if(o == m_ExperimentalBtn2)
         {
            DoExperimentalBtn2Behavior();
            m_ExperimentalBtn2.m_LabelColor = Color.gray;
            StartCoroutine(RevertBtnText(m_ExperimentalBtn2, 1f));
         }
         else if (o == m_LangIndexBtn)
         {
				// cycle to the next lang
				m_TmpLang = StringDB.NextLang(m_TmpLang);
				// Only the pending choice and the label change here; StringDB is updated on exit.
				m_LangIndexBtn.m_Label = "LANGUAGE: " + m_TmpLang.ToString();
         }
			else if(o == m_AlwaysWinBtn)
			{
				PlayerData.instance.AlwaysWin = !PlayerData.instance.AlwaysWin;
				StartCoroutine(RevertBtnText(m_AlwaysWinBtn, 0));
			}
			else if(o == m_ShowAllFBTWBtn)
			{
				PlayerData.instance.ShowAllFBTW = !PlayerData.instance.ShowAllFBTW;
            // SetFullFBTW runs after the flag flips, so it sees the new value.
            GameManager.instance.SetFullFBTW();
				StartCoroutine(RevertBtnText(m_ShowAllFBTWBtn, 0));
			}
		});
		// Drawn after click handling, so the counters reflect changes made in this same frame.
		UpdateStatusText();
	}

   /// <summary>
   /// Draws status lines upward from m_TextBottom, 20 units apart: visible item UIDs first, then
   /// secret stages, max world, foxfire and achievements.
   /// </summary>
   private void UpdateStatusText()
   {
      int i = 0;
      // UIDs Unlocked
      var len = GameManager.instance.UnlockedUIDs.Length;
      var ss = String.Empty;
      for (var j = 0; j < len; j++)
      {
         // Builds one "unlocked/highest" entry per slot, joined by commas, with the limits taken
         // from the full or lite row; UnlockedUIDs {12, 30} with limits {20, 40} gives "12/20,
         // 30/40".
         ss += String.Format("{0}/{1}{2}", GameManager.instance.UnlockedUIDs[j],
            PlayerData.instance.FullVersion ? HIGHEST_UID_FULL[j] : HIGHEST_UID_LITE[j],
            j<len-1 ? ", " : String.Empty);
      }
      FontManager.GetInstance().GetFont((int)BitmapFontName.SCIENTIFICA)
         .DrawString(String.Format("{0}: {1}", m_sUIDsUnlocked, ss),
         new Vector3(m_TextLeft, m_TextBottom + m_LineHeight * (i++)),
         0.5f, BitmapFontHorizontalAlignment.LEFT, BitmapFontVerticalAlignment.BOTTOM,
         Color.white, m_pUIDsUnlocked, m_cGenericValues);
      if (m_CurrentPage != 4)
      {
         FontManager.GetInstance().GetFont((int)BitmapFontName.SCIENTIFICA)
            .DrawString(String.Format("{0}: {1}", m_sSecretUnlocked, GameManager.instance.GlobalGameData.SecretStagesUnlocked()),
            new Vector3(m_TextLeft, m_TextBottom + m_LineHeight * (i++)),
            0.5f, BitmapFontHorizontalAlignment.LEFT, BitmapFontVerticalAlignment.BOTTOM,
            Color.white, m_pSecretUnlocked, m_cGenericValues);
         // MaxWorldsUnlocked is zero-based, so 1 is added for display: index 2 shows as 3.
         FontManager.GetInstance().GetFont((int)BitmapFontName.SCIENTIFICA)
            .DrawString(String.Format("{0}: {1}", m_sMaxUnlocked, GameManager.instance.GlobalGameData.MaxWorldsUnlocked + 1),
            new Vector3(m_TextLeft, m_TextBottom + m_LineHeight * (i++)),
            0.5f, BitmapFontHorizontalAlignment.LEFT, BitmapFontVerticalAlignment.BOTTOM,
            Color.white, m_pMaxUnlocked, m_cGenericValues);
         FontManager.GetInstance().GetFont((int)BitmapFontName.SCIENTIFICA)
            .DrawString(String.Format("{0}: {1}", m_sCurrentFF, PlayerData.instance.Foxfire),
            new Vector3(m_TextLeft, m_TextBottom + m_LineHeight * (i++)),
            0.5f, BitmapFontHorizontalAlignment.LEFT, BitmapFontVerticalAlignment.BOTTOM,
            Color.white, m_pCurrentFF, m_cGenericValues);
         FontManager.GetInstance().GetFont((int)BitmapFontName.SCIENTIFICA)
            .DrawString(String.Format("{0}: {1}", m_sAchievements, AchievementsManager.instance.DebugAchievementString),
            new Vector3(m_TextLeft, m_TextBottom + m_LineHeight * (i++)),
            0.5f, BitmapFontHorizontalAlignment.LEFT, BitmapFontVerticalAlignment.BOTTOM,
            Color.white, m_pAchievements, m_cGenericValues);
      }
   }
   #endregion
}
