/*
 * Shows a paged credits screen on top of the options menu. Start builds the page strings, sprite
 * managers, text meshes, panels and buttons. Each Update then polls the on-screen buttons, the
 * back keys, the shoulder buttons and the page indicator. Page changes go through JumpPage or
 * SkipPage, which update m_CurrentPage and m_PreviousPage and start the SlidePage coroutine on
 * OptionsMenu.instance; m_SlideInProgress blocks new slides until it ends. When
 * StringDB.instance.IsEFIGS() is false, no text meshes are made and page text goes to NativeExtern
 * labels as raw string keys. DeInit tears the UI down and sets finished, and the next Update
 * restores the options header and destroys the GameObject.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class CreditsMenu : MonoBehaviour {
    /// <summary>
    /// Assigned by the owner and read only in DeInit, to call RedrawExternalUI; it may be left
    /// null.
    /// </summary>
    private OptionsMenu m_OptionsParent;

    public OptionsMenu OptionsParent {
        get {
            return m_OptionsParent;
        }
        set {
            m_OptionsParent = value;
        }
    }

    public SpriteManager sm_main;
    private SpriteManager sm_shared_panels;
    private SpriteManager sm_truste;

    /// <summary>
    /// Set only by DeInit. Update reads it to destroy the object, and SlidePage reads it so it does
    /// not restore a native label that DeInit has just cleared.
    /// </summary>
    public bool finished = false;

    /// <summary>
    /// The two panels sit one screen width apart and are both drawn by sm_shared_panels, so moving
    /// that manager's transform in SlidePage slides both together.
    /// </summary>
    public FlowerPanel fPanelCurr, fPanelNext;
    public Vector2 m_BGPanelTopLeft, m_BGSize;

    private GUIPageButtonSet pageButtonSet;
    private GUIPageSpriteSet pageSpriteSet;
    private Vector2 pageFlowerOffset;
    private List<GUIButton> navButtons;
    private GUIButton backButton, prevButton, nextButton, privacyButton;

    /// <summary>
    /// Index into m_Pages, kept in 0..m_NumPages-1 by JumpPage's wrap. m_PreviousPage holds the
    /// page being slid out.
    /// </summary>
    private int m_CurrentPage = 0;
    private int m_PreviousPage = 0;
    /// <summary>
    /// Both meshes stay null when IsEFIGS() is false, and every later use checks for null first.
    /// </summary>
    private ShadowedTextMesh m_CurrCreditsPageSTM = null;
    private ShadowedTextMesh m_NextCreditsPageSTM = null;
    private int m_NumPages = 0;
    private string[] m_Pages = null;
    /// <summary>
    /// Counts the normal credit pages only; Start adds one slot for the extra final page.
    /// </summary>
    public int MAX_CREDITS_PAGES {
        get {
            return 8;
        }
    }

    /// <summary>
    /// These defaults are replaced in Start by values offset from OptionsMenu.kDepth_Text. Because
    /// they are static, every instance shares the replaced values.
    /// </summary>
    private static float kDepth_BGDim = -50f;
    private static float kDepth_Panel = -60f;
    private static float kDepth_Button = -70f;
    private static float kDepth_Text = -80f;

    private Vector2 m_PanelSize;
    private Vector2 m_PanelOffset;

    public ControllerMenu mogaMenu;
    private bool m_SlideInProgress = false;

    void Start() {
        // With 8 normal pages m_NumPages is 9: indices 0..7 hold ID_CREDS_P1..P8 and index 8 holds
        // the extra page.
        m_NumPages = MAX_CREDITS_PAGES;
        m_NumPages += 1; // Truste/Flurry Special Page
        m_Pages = new string[m_NumPages];

        if (OptionsMenu.instance != null && OptionsMenu.instance.HeaderSTM != null) {
            OptionsMenu.instance.HeaderSTM.Text = StringDB.instance.GetString("ID_CREDITS");
        }

        // Each layer sits further along the negative axis than the one before. For example, if
        // OptionsMenu.kDepth_Text were -100, the results would be -150, -160, -170 and -220.
        kDepth_BGDim = OptionsMenu.kDepth_Text - 50.0f;
        kDepth_Panel = kDepth_BGDim - 10.0f;
        kDepth_Button = kDepth_Panel - 10.0f;
        kDepth_Text = kDepth_Button - 50.0f;

        if (GameManager.instance.iPad) {
            m_PanelSize = new Vector2(607, 550);
            m_PanelOffset = new Vector2(0, -16);
        } else {
            m_PanelSize = new Vector2(580, 430);
            m_PanelOffset = new Vector2(0, -20);
        }

        // Each manager is created only if it is not already set. sm_main is public, so it can be
        // supplied from outside.
        if (sm_main == null) {
            sm_main = NNAIGUI.CreateSpriteManager("SM: Credits", "lo_ui_menus_sprite", gameObject, "LiftOff/Sprite/Simple", 3004);
        }
        if (sm_truste == null) {
            sm_truste = NNAIGUI.CreateSpriteManager("SM: Truste", "lo_ui_truste_large", gameObject, "LiftOff/Sprite/Simple", 3004);
        }
        if (sm_shared_panels == null) {
            sm_shared_panels = NNAIGUI.CreateSpriteManager("SM: Credits", "lo_ui_menus_sprite", gameObject, "LiftOff/Sprite/VertexColorBlend", 3004);
        }

        // The order matters. m_Pages must already be allocated, and MogaInit further down needs
        // the buttons that SetupButtons creates.
        SetupCreditsText();
        if (StringDB.instance.IsEFIGS()) SetupTextMeshes();
        SetupPageSet();
        SetupFlowerPanels();
        SetupButtons();

        // On this path the header and body go through native labels, and the body is passed the
        // page key rather than localized text.
        if(!StringDB.instance.IsEFIGS()) {
            NativeExtern.UI_SetLabelText(0, 0, "ID_CREDITS");
            NativeExtern.UI_SetLabelText(1, 6, m_Pages[m_CurrentPage]);
        }

        MogaInit();
    }

    void MogaInit() {
        if (GameManager.mogaEnabled) {
            // Three slots are filled: back at column 0, prev at 1 and next at 2. The privacy
            // button is not reachable from the controller.
            mogaMenu = new ControllerMenu(1, 3);
            mogaMenu.SetObject(0, 0, backButton, 0);
            mogaMenu.SetInitialItem(0, 0, false);
            mogaMenu.SetObject(0, 1, prevButton, 0);
            mogaMenu.SetObject(0, 2, nextButton, 0);
            ControllerSetInitialSelectedButton();
        }
    }

    /// <summary>
    /// For game controllers
    /// </summary>
    void CheckMogaControllerInput() {
        // Input is ignored while the controls-connected confirmation is up. A or Select, with a
        // 0.25 s timed press, clicks the selected item.
        if (GameManager.UseMogaMenus() && MessageReciever.m_ControlsConnectedConfirmation == null) {
            mogaMenu.CheckNavigation();
            if (AndroidNative.IsAButtonTimedPressed(true, 0.25f) || AndroidNative.IsSelectButtonTimedPressed(true, 0.25f)) {
                mogaMenu.Click();
            }
        }
    }

    void ControllerSetInitialSelectedButton() {
        if (GameManager.UseMogaMenus()) {
            // Selects slot (0, 2), the next-page button, replacing the slot 0 set by
            // SetInitialItem.
            mogaMenu.SetCurrentControllAt(0, 2);
        }
    }

    /// <summary>
    /// On the IsEFIGS() path each page is the localized string. On page 0, every "ID_VERSION" token
    /// is replaced with NativeExtern.BuildVersion(); the pattern has no regex metacharacters, so it
    /// acts as plain text replacement. On the other path the keys are stored as they are, for
    /// example i = 0 gives "ID_CREDS_P1".
    /// </summary>
    private void SetupCreditsText() {
        for (int i = 0; i < MAX_CREDITS_PAGES; i++) {
            if (StringDB.instance.IsEFIGS()) {
                if (i == 0) {
                    m_Pages[i] = System.Text.RegularExpressions.Regex.Replace(StringDB.instance.GetString("ID_CREDS_P" + (i + 1)), "ID_VERSION", NativeExtern.BuildVersion());
                } else {
                    m_Pages[i] = StringDB.instance.GetString("ID_CREDS_P" + (i + 1));
                }
            } else {
                m_Pages[i] = "ID_CREDS_P" + (i + 1);
            }
        }
        // Special Flurry and Truste Page
        if (StringDB.instance.IsEFIGS()) {
            m_Pages[MAX_CREDITS_PAGES] = StringDB.instance.GetString("ID_CREDS_FLURRY_TRUSTE");
        } else {
            m_Pages[MAX_CREDITS_PAGES] = "ID_CREDS_FLURRY_TRUSTE";
        }
    }

    /// <summary>
    /// Returns minus half the panel height, which cancels the +half in every y formula, so the text
    /// y equals m_PanelOffset.y. On iPad: -16 + 275 - 275 = -16.
    /// </summary>
    float GetTextOffset() {
        return (-m_PanelSize.y * 0.5f);
    }

    private void SetupTextMeshes() {
        float fLabelSize;
        float lineSpacing;

        if (GameManager.instance.iPad) {
            fLabelSize = 7.2f;
            lineSpacing = 1.0f;
        } else {
            fLabelSize = 6.8f;
            lineSpacing = 0.9f;
        }
        // Both meshes start hidden with empty text. CreditsTextUpdate later fills and shows the
        // current one, and SlidePage uses the second only during a slide.
        m_CurrCreditsPageSTM = ShadowedTextMesh.Create("Current Credits Page", GlobalDefines.BIG_BIMBO_MESH, string.Empty, transform, fLabelSize, Color.white, Color.black, TextAnchor.UpperCenter);
        m_CurrCreditsPageSTM.Position = new Vector3(m_PanelOffset.x, m_PanelOffset.y + (m_PanelSize.y * 0.5f) + GetTextOffset(), kDepth_Text);
        m_CurrCreditsPageSTM.LineSpacing = lineSpacing;
        m_CurrCreditsPageSTM.Alignment = TextAlignment.Center;
        m_CurrCreditsPageSTM.Hide();
        // Created with UpperCenter, then switched to MiddleCenter, so the text is centred on the
        // position set above.
        m_CurrCreditsPageSTM.Anchor = TextAnchor.MiddleCenter;

        m_NextCreditsPageSTM = ShadowedTextMesh.Create("Next Credits Page", GlobalDefines.BIG_BIMBO_MESH, string.Empty, transform, fLabelSize, Color.white, Color.black, TextAnchor.UpperCenter);
        m_NextCreditsPageSTM.Position = new Vector3(m_PanelOffset.x, m_PanelOffset.y + (m_PanelSize.y * 0.5f) + GetTextOffset(), kDepth_Text);
        m_NextCreditsPageSTM.LineSpacing = lineSpacing;
        m_NextCreditsPageSTM.Alignment = TextAlignment.Center;
        m_NextCreditsPageSTM.Hide();
        m_NextCreditsPageSTM.Anchor = TextAnchor.MiddleCenter;
    }

    private void SetupPageSet() {
        // Builds one indicator sprite per page, nine in total, so the extra page also gets a
        // marker. PageSetUpdate drives it with m_CurrentPage.
        pageSpriteSet = new GUIPageSpriteSet(transform, sm_main, m_NumPages, NNAIGUI.HeaderPageSpriteOffset, Vector2.one, Vector2.one * 5f, kDepth_Button, UIData.instance.ShellTexData("levelselect_flower"), UIData.instance.ShellTexData("levelselect_smallflower"));
    }

    private void SetupFlowerPanels() {
        if (fPanelCurr == null) {
            fPanelCurr = NNAIGUI.SetupFlowerPanel("Panel: Credits Body", gameObject, m_PanelSize, new Vector3(m_PanelOffset.x, m_PanelOffset.y, kDepth_Panel), 3003);
            fPanelCurr.SMMain = sm_shared_panels;
        }
        if (fPanelNext == null) {
            // The x offset is ScreenSize.x * Screen.width / Screen.height * ScreenSize.y /
            // ScreenSize.x, which evaluates left to right. The float product comes first, so the
            // int width/height never hits integer division. The net value is ScreenSize.y times
            // the aspect ratio.
            Vector2 nextPanelOffset = m_PanelOffset + new Vector2(GameManager.instance.ScreenSize.x * Screen.width / Screen.height * GameManager.instance.ScreenSize.y / GameManager.instance.ScreenSize.x, 0.0f);
            fPanelNext = NNAIGUI.SetupFlowerPanel("Panel: Credits Body (Next)", gameObject, m_PanelSize, new Vector3(nextPanelOffset.x, nextPanelOffset.y, kDepth_Panel), 3003);
            fPanelNext.SMMain = sm_shared_panels;
        }
    }

    private void SetupButtons() {
        if (navButtons == null) {
            // The list is only created if missing, then filled with four buttons whose order sets
            // the order clicks are handled in.
            navButtons = new List<GUIButton>(6);
        }

        backButton = NNAIGUI.AddTextLessButton("Button: Back", gameObject, sm_main,
            GUIButton.LabelStyle.NONE,
            GUIButton.PressedStyle.DEFAULT_PRESSED,
            Vector2.one,
            NNAIGUI.BackBtnPos, kDepth_Button,
            NNAIGUI.BackUpData, NNAIGUI.BackDownData);
        backButton.SoundType = GUIButtonSoundType.Back;
        backButton.TouchPadding = new Vector2(15.0f, 15.0f);

        prevButton = NNAIGUI.AddTextLessButton("Button: Prev Page", gameObject, sm_main,
            GUIButton.LabelStyle.NONE,
            GUIButton.PressedStyle.DEFAULT_PRESSED,
            Vector2.one,
            NNAIGUI.CenterOffsetToViewport(NNAIGUI.LeftArrowHeaderOffset), kDepth_Button,
            UIData.instance.ShellTexData("left_arrow_sml"),
            UIData.instance.ShellTexData("left_arrow"));
        // Large touch padding widens the hit area around the small arrow sprites.
        prevButton.TouchPadding = new Vector2(80, 60);

        nextButton = NNAIGUI.AddTextLessButton("Button: Next Page", gameObject, sm_main,
            GUIButton.LabelStyle.NONE,
            GUIButton.PressedStyle.DEFAULT_PRESSED,
            Vector2.one,
            NNAIGUI.CenterOffsetToViewport(NNAIGUI.RightArrowHeaderOffset), kDepth_Button,
            UIData.instance.ShellTexData("right_arrow_sml"),
            UIData.instance.ShellTexData("right_arrow"));
        nextButton.TouchPadding = new Vector2(80, 60);

        // Uses the separate sm_truste sprite manager and a fixed position (0.5, 0.065) instead of
        // an NNAIGUI helper offset.
        privacyButton = NNAIGUI.AddTextLessButton("Button: TRUSTe Privacy", gameObject, sm_truste,
            GUIButton.LabelStyle.NONE,
            GUIButton.PressedStyle.DEFAULT_PRESSED,
            Vector2.one,
            new Vector2(0.5f, 0.065f), kDepth_Button,
            UIData.instance.ShellTexData("truste_up_large"),
            UIData.instance.ShellTexData("truste_down_large"));
        privacyButton.TouchPadding = new Vector2(80, 60);

        navButtons.Add(backButton);
        navButtons.Add(prevButton);
        navButtons.Add(nextButton);
        navButtons.Add(privacyButton);
    }

    /// <summary>
    /// Releases the buttons, page sets and current panel, then drops the sprite manager references.
    /// On the native path it clears the body label. The GameObject itself is destroyed in the next
    /// Update, once finished is seen.
    /// </summary>
    public void DeInit() {
        navButtons.ForEach((gb) => { gb.DeInit(); });
        navButtons.Clear();
        navButtons = null;
        backButton = null;
        prevButton = null;
        nextButton = null;
        privacyButton = null;

        if (pageButtonSet != null) {
            pageButtonSet.DeInit();
            pageButtonSet = null;
        }
        if (pageSpriteSet != null) {
            pageSpriteSet.DeInit();
            pageSpriteSet = null;
        }
        fPanelCurr.DeInit();
        fPanelCurr = null;

        sm_main = null;
        sm_truste = null;
        if (!StringDB.instance.IsEFIGS()) {
            NativeExtern.UI_SetLabelText(1, 6, string.Empty);
        }

        if (m_OptionsParent != null) {
            m_OptionsParent.RedrawExternalUI();
        }

        this.finished = true;
    }

    /// <summary>
    /// Nothing changes while a slide runs. pageButtonSet.DoUpdate returns a clicked index, or a
    /// negative value for none, and clicking the current page is ignored.
    /// </summary>
    private void PageSetUpdate() {
        if (m_SlideInProgress) {
            return;
        }
        if (pageButtonSet != null) {
            int clickedPageIndex = pageButtonSet.DoUpdate(m_CurrentPage);
            if (clickedPageIndex >= 0 && clickedPageIndex != m_CurrentPage) {
                SkipPage(clickedPageIndex);
            }
        }
        if (pageSpriteSet != null) {
            pageSpriteSet.DoUpdate(m_CurrentPage);
        }
    }

    /// <summary>
    /// Back input (the controller B button, the platform back button or Backspace) closes the
    /// screen. Clicked buttons are gathered with FindAll and handled in list order. Back and
    /// privacy act even during a slide, but prev and next only when no slide runs.
    /// </summary>
    private void NavButtonUpdate() {
        if (MessageReciever.m_ControlsConnectedConfirmation == null) {
            if ((GameManager.UseMogaMenus() && AndroidNative.IsBButtonTimedPressed(true, 0.25f)) || AndroidNative.IsBackButtonPressed() || Input.GetKeyUp(KeyCode.Backspace)) {
                this.DeInit();
            }

            if (navButtons != null) {
                navButtons.FindAll((gb) => { return GUIButton.Clicked(gb); }).ForEach((gb) => {
                    if (gb == backButton) {
                        this.DeInit();
                    }
                    else if (gb == privacyButton) {
                        // Stops all audio before handing control to the native privacy display.
                        SoundManager.instance.stopAllAudio();
                        NativeExtern.Truste_DoShow();
                    }
                    else if (!m_SlideInProgress) {
                        if (gb == prevButton) {
                            JumpPage(-1);
                        }
                        else if (gb == nextButton) {
                            JumpPage(1);
                        }
                    }
                });
            }
        }
    }

    /// <summary>
    /// The double modulo wraps negative values, since C# % keeps the sign of the left operand. From
    /// page 0 going back with 9 pages: -1 % 9 = -1, then +9 = 8, then 8 % 9 = 8. From page 8 going
    /// forward: 9 % 9 = 0. The coroutine runs on OptionsMenu.instance, not on this component.
    /// </summary>
    private void JumpPage(int direction) {
        m_PreviousPage = m_CurrentPage;
        m_CurrentPage = (((m_CurrentPage + direction) % m_NumPages) + m_NumPages) % m_NumPages;
        if (!m_SlideInProgress) {
            m_SlideInProgress = true;
            OptionsMenu.instance.StartCoroutine(SlidePage(direction, 0.75f));
        }
    }

    /// <summary>
    /// No wrapping is done, so targetPage must be a valid index; PageSetUpdate excludes the current
    /// page. Direction is +1 when moving to a higher index and -1 otherwise.
    /// </summary>
    private void SkipPage(int targetPage) {
        m_PreviousPage = m_CurrentPage;
        m_CurrentPage = targetPage;

        int direction = (m_CurrentPage > m_PreviousPage) ? 1 : -1;

        if (!m_SlideInProgress) {
            m_SlideInProgress = true;
            OptionsMenu.instance.StartCoroutine(SlidePage(direction, 0.75f));
        }
    }

    /// <summary>
    /// Takes rotateTime seconds to move the panels and both text meshes by one screen width with
    /// smoothstep easing, then hides the outgoing text and clears m_SlideInProgress.
    /// </summary>
    private IEnumerator SlidePage(int direction, float rotateTime) {
        float step = 0f;
        float rate = 1f / rotateTime;
        float smoothStep = 0f;

        if (!StringDB.instance.IsEFIGS()) {
            NativeExtern.UI_SetLabelText(1,6,string.Empty);
        }

        // Get our direction flipped
        direction *= (-1);

        float sm_startX = 0.0f;
        float sm_endX = 0.0f;

        // Going back, the panels travel from one screen left to 0, bringing fPanelCurr in from the
        // left. Going forward, they travel from 0 to one screen left, bringing fPanelNext from the
        // right into the centre.
        if (direction > 0) {
            sm_shared_panels.transform.position = new Vector3(-(GameManager.instance.ScreenSize.x * 2.0f), 0.0f, 0.0f);
            sm_startX = -GameManager.instance.ScreenSize.x;
            sm_startX = sm_startX* Screen.width / Screen.height * GameManager.instance.ScreenSize.y / GameManager.instance.ScreenSize.x;
            sm_endX = 0.0f;
        } else {
            sm_shared_panels.transform.position = Vector3.zero;
            sm_startX = 0.0f;
            sm_endX = -GameManager.instance.ScreenSize.x;
            sm_endX = sm_endX * Screen.width / Screen.height * GameManager.instance.ScreenSize.y / GameManager.instance.ScreenSize.x;

        }

        // Hide any other pages that were shown
        // and show the two STM that we need
        if (m_CurrCreditsPageSTM != null && m_NextCreditsPageSTM != null) {
            // Each mesh is parked far away before Show, so it does not appear at a stale spot
            // before the first frame positions it. The current mesh gets the new page and the next
            // mesh gets the old one.
            m_CurrCreditsPageSTM.Position = ShadowedTextMesh.FarFarAway;
            m_CurrCreditsPageSTM.Show();
            ShadowedTextMesh.SetTextToWidth(m_CurrCreditsPageSTM, m_Pages[m_CurrentPage], m_PanelSize.x);

            m_NextCreditsPageSTM.Position = ShadowedTextMesh.FarFarAway;
            m_NextCreditsPageSTM.Show();
            ShadowedTextMesh.SetTextToWidth(m_NextCreditsPageSTM, m_Pages[m_PreviousPage], m_PanelSize.x);    
        }

        // Initialize our STM's starting points
        float stm_curr_startX = 0.0f;
        // The old text moves from 0 to direction * width and the new text from -direction * width
        // to 0. Going forward, for example, the new text runs from +width to 0 and the old from 0
        // to -width.
        float stm_curr_endX = direction * GameManager.instance.ScreenSize.x;
        float stm_next_startX = direction * -GameManager.instance.ScreenSize.x;
        stm_curr_endX = stm_curr_endX * Screen.width / Screen.height * GameManager.instance.ScreenSize.y / GameManager.instance.ScreenSize.x;
        stm_next_startX = stm_next_startX * Screen.width / Screen.height * GameManager.instance.ScreenSize.y / GameManager.instance.ScreenSize.x;
        float stm_next_endX = 0.0f;
        // Loop and do our lovely animation
        while (step < 1f && this != null) {
            step += Time.deltaTime * rate;
            smoothStep = MathS.SmoothStep(0f, 1f, step);

            if (sm_shared_panels != null) {
                sm_shared_panels.transform.position = new Vector3(MathS.Lerp(sm_startX, sm_endX, smoothStep), 0f, 0f);
            }

            if (m_CurrCreditsPageSTM != null && m_NextCreditsPageSTM != null) {
                m_CurrCreditsPageSTM.Position = new Vector3(MathS.Lerp(stm_next_startX, stm_next_endX, smoothStep), m_PanelOffset.y + (m_PanelSize.y * 0.5f) + GetTextOffset(), kDepth_Text);
                m_NextCreditsPageSTM.Position = new Vector3(MathS.Lerp(stm_curr_startX, stm_curr_endX, smoothStep), m_PanelOffset.y + (m_PanelSize.y * 0.5f) + GetTextOffset(), kDepth_Text);
            }
            yield return null;
        }
        // Make sure we finished the transition
        if (step > 1f) {
            if (sm_shared_panels != null) {
                sm_shared_panels.transform.position = Vector3.zero;
            }
            if (m_CurrCreditsPageSTM != null && m_NextCreditsPageSTM != null) {
                m_CurrCreditsPageSTM.Position = new Vector3(stm_next_endX, m_PanelOffset.y + (m_PanelSize.y * 0.5f) + GetTextOffset(), kDepth_Text);
                m_NextCreditsPageSTM.Position = new Vector3(stm_curr_endX, m_PanelOffset.y + (m_PanelSize.y * 0.5f) + GetTextOffset(), kDepth_Text);
            }
        }

        // Hide ourselves before we accidentally update and re-display the text
        if (m_NextCreditsPageSTM != null) {
            // Only the outgoing text is hidden; the current mesh stays shown. Hiding it also keeps
            // the old page from being shown again later.
            m_NextCreditsPageSTM.Hide();
        }
        if (!StringDB.instance.IsEFIGS() && !finished) {
            NativeExtern.UI_SetLabelText(1, 6, m_Pages[m_CurrentPage]);
        }

        // Cleared last, so CreditsTextUpdate and the input handlers stay locked out until the
        // animation is fully done.
        m_SlideInProgress = false;
        yield break;
    }

    /// <summary>
    /// Fills and shows the current page whenever its mesh is hidden and no slide runs. This is how
    /// page 0 first appears, on the first Update after Start.
    /// </summary>
    private void CreditsTextUpdate() {
        if (!m_SlideInProgress) {
            if (m_CurrCreditsPageSTM != null && m_CurrCreditsPageSTM.Hidden) {
                ShadowedTextMesh.SetTextToWidth(m_CurrCreditsPageSTM, m_Pages[m_CurrentPage], m_PanelSize.x);
                m_CurrCreditsPageSTM.Show();
                m_CurrCreditsPageSTM.Anchor = TextAnchor.MiddleCenter;
            }
        }
    }

    void Update() {
        // The shared status flag is handled once here and then cleared. On reconnect the next
        // button is reselected; on disconnect the controller menu is released.
        if (GameManager.mogaStatusChanged) {
            if (GameManager.mogaConnected) {
                ControllerSetInitialSelectedButton();
            } else if (mogaMenu != null) {
                mogaMenu.Release();
            }
            GameManager.mogaStatusChanged = false;
        }

        // Set by DeInit. Restores the options header text, then destroys this object.
        if (finished) {
            if (OptionsMenu.instance != null && OptionsMenu.instance.HeaderSTM != null) {
                OptionsMenu.instance.HeaderSTM.Text = StringDB.instance.GetString("ID_OPT");
            }
            GameObject.Destroy(gameObject);
        } else {
            CreditsTextUpdate();
            NavButtonUpdate();
            PageSetUpdate();

            CheckMogaControllerInput();

            // L1/R1 and L2/R2, with 0.25 s timed presses, page through the credits like the arrow
            // buttons, only while no slide runs.
            if (!m_SlideInProgress) {
                if (AndroidNative.IsL1ButtonTimedPressed(true, 0.25f)) {
                    JumpPage(-1);
                } else if (AndroidNative.IsR1ButtonTimedPressed(true, 0.25f)) {
                    JumpPage(1);
                }

                if (AndroidNative.IsL2ButtonTimedPressed(true, 0.25f)) {
                    JumpPage(-1);
                } else if (AndroidNative.IsR2ButtonTimedPressed(true, 0.25f)) {
                    JumpPage(1);
                }
            }
        }
    }
}
