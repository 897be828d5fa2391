/*
 * Provides the shared behaviour of a paged shop screen as an abstract Unity component. Start
 * builds the GUI camera, two sprite managers, a tabbed panel, a grid of item buttons filled from
 * CurrentList, per-category page indicators, page arrows and an optional buy button. Update then
 * polls controller status, the buy button, item presses, tab changes and paging every frame. The
 * grid shows CurrentList from index List_SI onward, one slot per button, at most m_MaxRowsPerPage
 * by m_MaxColsPerPage; paging refreshes the existing buttons in place. Flags and data such as
 * m_HasCustomLayout, m_HasBuyBtn, numCategories, categoryTabNames and CurrentList are read in
 * Start, so they must be set before it runs, and DoUpdatePlacement shifts every part of the screen
 * by one offset so the shop can slide.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LiftOff.Shop;
using UnityEngine;

public abstract class GenericShopTemplate : MonoBehaviour
{
    #region Static Vars

    protected const float creditsFontSize = 0.4f;
    /// <summary>
    /// Start overwrites all three from kStartingIndex: the panel at the index, buttons 10 below and
    /// text 20 below. Because they are static, every shop instance uses the values written by
    /// whichever shop started last.
    /// </summary>
    protected static float kDepth_Panel = -20.0f;
    protected static float kDepth_Button = -50.0f;
    protected static float kDepth_Text = -40.0f;

    /// <summary>
    /// Three rows by four columns gives a MaxItemsPerPage of 12, the same count
    /// NumConsumablesOnPage returns by default. Being static, the grid shape is shared by every
    /// shop.
    /// </summary>
    protected static int m_MaxRowsPerPage = 3;
    protected static int m_MaxColsPerPage = 4;

    #endregion

    #region Publicly Visible Vars

    /// <summary>
    /// Read only when GameManager.instance.iPad is false, where PageButtonUpdate passes it to
    /// GetShopPageCountByType to choose which ShopData lists are counted.
    /// </summary>
    public SHOP_TAB m_iCurrentShopType;

    /// <summary>
    /// Start creates either sprite manager only while it is still null. DoUpdatePlacement moves
    /// both transforms with the sliding offset, and sm_shop also draws the item buttons' label
    /// sprites.
    /// </summary>
    public SpriteManager sm_main;
    public SpriteManager sm_shop;

    /// <summary>
    /// Holds the last offset applied by DoUpdatePlacement; assigning it through the setter moves
    /// nothing on screen.
    /// </summary>
    public Vector3 Anchor
    {
        get { return m_Anchor; }
        set { m_Anchor = value; }
    }

    public bool FinishedSliding
    {
        get { return m_FinishedSliding; }
        set { m_FinishedSliding = value; }
    }

    public Camera PreviewCamera
    {
        get { return m_PreviewCamera; }
        set { m_PreviewCamera = value; }
    }

    public List<GUIButton> Buttons
    {
        get { return m_Buttons; }
    }

    public bool HasTabs
    {
        get { return m_HasTabs; }
        set { m_HasTabs = value; }
    }

    public bool HasCustomLayout
    {
        get { return m_HasCustomLayout; }
        set { m_HasCustomLayout = value; }
    }

    public GUIButton BuyBtn
    {
        get { return m_BuyBtn; }
        set { m_BuyBtn = value; }
    }

    /// <summary>
    /// Does nothing, not even touching the native label, while m_BuyBtn is null. When IsEFIGS is
    /// false, Start empties the button's own label, so a native label is hidden and shown together
    /// with the button instead.
    /// </summary>
    public void SetBuyButtonHidden(bool hidden)
    {
        if (m_BuyBtn != null)
        {
            if (hidden)
            {
                m_BuyBtn.SetHidden(true);

                if (!StringDB.instance.IsEFIGS())
                    NativeExtern.UI_SetLabelHidden(2, 12, 1);
            }
            else
            {
                m_BuyBtn.SetHidden(false);

                if (!StringDB.instance.IsEFIGS())
                {
                    // While a shop cutscene is playing the native label stays hidden even though
                    // the button itself is shown. Otherwise its text is reset to ID_SHOP_BUY
                    // before it is shown.
                    if (ShopMenu.instance.ShopCutscene != null && ShopMenu.instance.ShopCutscene.isPlaying)
                    {
                        NativeExtern.UI_SetLabelHidden(2, 12, 1);
                    }
                    else
                    {
                        NativeExtern.UI_SetLabelText(2, 12, "ID_SHOP_BUY");
                        NativeExtern.UI_SetLabelHidden(2, 12, 0);
                    }
                }
            }
        }
    }

    public Vector2 BGOffset
    {
        get { return m_BGOffset; }
    }

    /// <summary>
    /// Fixed at 12 by the static three-by-four grid shape.
    /// </summary>
    public int MaxItemsPerPage
    {
        get { return (m_MaxRowsPerPage * m_MaxColsPerPage); }
    }

    public int CurrentPage
    {
        get { return m_CurrentPage; }
        // Wraps the page into 0 to m_MaxPagesInCategory - 1: with 3 pages, assigning -1 gives (-1
        // + 3) % 3 = 2 and assigning 3 gives 0. Values below -m_MaxPagesInCategory stay negative.
        // With the field's initial value of 1, every assignment yields 0. JumpPage and
        // PageButtonUpdate also write m_CurrentPage directly, which skips this wrap.
        set { m_CurrentPage = (value + m_MaxPagesInCategory) % m_MaxPagesInCategory; }
    }

    public int CurrentCategory
    {
        get { return m_CurrentCategory; }
    }

    #endregion
    #region Protected Shared Vars
    #region Unit Sizes
    #endregion

    #region Locations

    /// <summary>
    /// Set once in Start from the tabbed panel's drawable area and then kept, so
    /// UpdateShopItemButtonLayout can lay out the grid again with the same centre and size.
    /// NonSerialized keeps Unity from saving these with the component.
    /// </summary>
    [NonSerialized]
    public Vector2 m_TabbedPanelCenter;
    [NonSerialized]
    public Vector2 m_TabbedPanelSize;

    #endregion

    #endregion

    #region Protected Shared Vars

    /// <summary>
    /// Also indexes m_PageButtonSet and m_PageSpriteSet. Update passes it by ref to
    /// mogaMenu.UpdateTabs, which may change it.
    /// </summary>
    protected int m_CurrentCategory;            // the top buttons which move through the three screens (i.e. Ability Tab).
    /// <summary>
    /// All four are loaded from ShellTexData in Start, before the grid is built. As elsewhere in
    /// this class, element [0] is used as a pixel start and element [1] as a pixel size.
    /// SetupShopItemButtonLayout sizes cells, captions and gaps from element [1].
    /// </summary>
    protected Vector2[] nData;		// 'n' data
    protected Vector2[] gData;		// base ad bar
    protected Vector2[] tData;		// toggle button
    protected Vector2[] cData;

    #endregion

    #region Unit Sizes

    #endregion

    #region Locations

    #endregion
    #region Protected Vars

    /// <summary>
    /// Base x position of the preview camera. DoUpdatePlacement adds the slide to this value rather
    /// than to the camera's current x, so repeated slides do not accumulate.
    /// </summary>
    protected Vector3 m_CurrentCameraOffset	= Vector3.zero;
    /// <summary>
    /// Used as the half view height when the preview camera is not orthographic, giving
    /// DoUpdatePlacement a view height of twice this value.
    /// </summary>
    protected float m_CameraFactor		= 1.0f;
    protected Vector3 m_Anchor		= Vector3.zero;
    protected bool m_FinishedSliding		= false;

    protected Camera m_PreviewCamera	= null;
    protected GameObject m_PreviewRoot	= null;

    protected bool m_HasTabs		= true;

    protected Vector3 debugTextPos = Vector3.zero;

    protected List<GUIButton> m_Buttons = null;
    /// <summary>
    /// The selected item. Update shows the buy button only while this refers to an unowned item;
    /// ClearLast, SetCurrentCategory and a controller group change reset it to null.
    /// </summary>
    protected ConsumableShopButton m_LastButtonClicked = null;

    /// <summary>
    /// Start always assigns this, and Update reads its Tabs without a null check. Update therefore
    /// relies on Start having run first, which Unity guarantees for an enabled component.
    /// </summary>
    public TabbedPanel m_TabbedPanel = null;

    /// <summary>
    /// SetupPageButtonArrows creates both arrows hidden; PageButtonUpdate decides each frame
    /// whether they are shown.
    /// </summary>
    protected GUIButton m_TabbedLeftArrow = null;
    protected GUIButton m_TabbedRightArrow = null;

    protected bool m_HasCustomLayout = false;

    protected GUIButton m_BuyBtn = null;
    protected Vector2 m_BuyBtnPos = Vector2.zero;
    private ShadowedTextMesh m_BuyText = null;

    protected Vector2 m_BuyPanelOffset;
    protected Vector2 m_BuyBtnSize;

    protected bool m_ShowBuyBtn = false;
    /// <summary>
    /// Start creates m_BuyBtn only when this is already true, so it has to be set before Start
    /// runs.
    /// </summary>
    protected bool m_HasBuyBtn = false;

    protected bool inPopup = false;
    /// <summary>
    /// Start creates this camera when it is unassigned. Item buttons use it as their reference
    /// camera, and DoUpdatePlacement uses it to turn the pixel offset into viewport units.
    /// </summary>
    public Camera guiCam = null;

    protected string m_ShopName = string.Empty;

    /// <summary>
    /// With a custom layout, m_BGSize and m_BGOffset size and place the tabbed panel that Start
    /// creates.
    /// </summary>
    protected Vector2 m_BGSize = Vector2.zero;
    protected Vector2 m_BGPanelTopLeft = Vector2.zero;       // in screen coords
    protected Vector2 m_BGOffset = Vector2.zero;	// place offset so the top left corner at 0,0 in screen coords

    protected Vector2 headerTextOffset = Vector2.zero;	// the sub-header, whch could be "RESTORE YOUR PURCHASES", or "ENTER CODE", or something else

    /// <summary>
    /// Base depth from which Start derives the panel, button and text depths. The tabbed panel
    /// itself goes 10 below the panel depth.
    /// </summary>
    public float kStartingIndex = -20.0f;

    /// <summary>
    /// One entry per category index. UpdatePageSet shows only the entry for m_CurrentCategory.
    /// PageButtonUpdate uses the button set when one exists for the category and otherwise only
    /// updates the sprite set.
    /// </summary>
    protected GUIPageSpriteSet[] m_PageSpriteSet;
    protected GUIPageButtonSet[] m_PageButtonSet;
    #endregion

    #region Consumable Shop Buttons

    #region Shop Specific Data

    /// <summary>
    /// Slot i of the grid sits at row i / columns and column i % columns and shows
    /// CurrentList[List_SI + i]. SetupShopItemButtonLayout creates this list lazily and appends
    /// buttons to it; DeInit sets it back to null.
    /// </summary>
    public List<ConsumableShopButton> consumableShopButtons = null;
    public List<GUIButton> shopCategoryTabs = null;
    /// <summary>
    /// When the layout is not custom, Start passes these and numCategories to the tabbed panel, so
    /// they must be set before Start.
    /// </summary>
    protected string[] categoryTabNames;

    /// <summary>
    /// Start fills in a default only when this is null; the default uses the same texture key for
    /// all five entries.
    /// </summary>
    protected Vector2[][] categorySpriteLabelData;
    protected Vector2[] categorySpriteLabelOffset;
    #endregion

    #region Shop Agnostic Data

    protected GUIButton clickedButton;

    protected int numCategories;

    protected int nConsumablesOnPage = 12;

    protected Vector2 modTextStartingOffset;
    protected Vector2 modTextCurrentOffset;

    protected bool doIncrementFoxfire = false;

    protected int modAmount = -1;

    /// <summary>
    /// Modulus used by the CurrentPage setter.
    /// </summary>
    protected int m_MaxPagesInCategory = 1;

    /// <summary>
    /// -1 means no previewed item. ClearLast and SetCurrentCategory reset it, and RenderOSD prints
    /// it.
    /// </summary>
    protected int m_CurrentPreviewID = -1;

    /// <summary>
    /// Private, so derived classes change the page through CurrentPage, with its wrap, or through
    /// JumpPage.
    /// </summary>
    private int m_CurrentPage;

    protected Vector2 categoryCenterOffset = Vector2.zero;

    #endregion

    #endregion

    #region Shop Data
    /// <summary>
    /// CurrentList holds the items of the current category. List_SI is the index shown in slot 0
    /// and List_EI is the inclusive index of the last slot, so 12 slots starting at 0 give List_EI
    /// = 11. Every index into CurrentList in this class is List_SI plus a slot number.
    /// </summary>
    protected List<ConsumableData> CurrentList;

    protected int List_SI;
    protected int List_EI;

    /// <summary>
    /// One texture rect per layer of a composite button sprite. For each refreshed button,
    /// SetupShopItemButtonLayout copies it into a new list and pairs the entries with
    /// fireworkOffsetsV2 and a colour list.
    /// </summary>
    protected Vector2[][] m_FireworkTexData = null;

    protected ControllerMenu mogaMenu = null;

    /// <summary>
    /// Seven layer offsets, matching the seven colours SetupShopItemButtonLayout builds for a
    /// composite sprite: five from AssetData or white, plus two white.
    /// </summary>
    private static readonly Vector2[] fireworkOffsetsV2 = new Vector2[]
    {
        new Vector2(14.2f, -19.22f),
        new Vector2(8.17f, -12.39f),
        new Vector2(-1.19f, -3.52f),
        new Vector2(-7.16f, 9.85f),
        new Vector2(-13.7f, 16.16f),
        new Vector2(-4, -1),
        Vector2.zero
    };
    #endregion

    #region Public Data


    #endregion

    #region Functions
    #region Public Functions

    public virtual void UpdateButtonsVisibility(bool bVisible)
    {
    }

    /// <summary>
    /// Drops the selection. Null entries and entries without a button are skipped; every other item
    /// button loses its highlight and two-step state, and the buy button is hidden.
    /// </summary>
    public virtual void ClearLast()
    {
        m_LastButtonClicked = null;
        m_CurrentPreviewID = -1;

        if (consumableShopButtons != null)
            consumableShopButtons.ForEach((csb) =>
            {
                if (csb != null && (csb.m_Button != null))
                {
                    csb.m_Button.Highlighted = false;
                    csb.m_Button.CurrentStepState = GUIButton.StepState.NONE;
                }
            });

        SetBuyButtonHidden(true);
    }

    /// <summary>
    /// Resets only the selection. The page, list window, button contents and page sets are left as
    /// they were.
    /// </summary>
    protected virtual void SetCurrentCategory(int category)
    {
        m_CurrentCategory = category;
        m_LastButtonClicked = null;
        m_CurrentPreviewID = -1;
    }

    /// <summary>
    /// Any panel move clears the selection and hides the buy button.
    /// </summary>
    public virtual void PanelMoved()
    {
        ClearLast();
    }

    /// <summary>
    /// The base version ignores the page and always reports a full page of 12, equal to
    /// MaxItemsPerPage.
    /// </summary>
    protected virtual int NumConsumablesOnPage(int page)
    {
        return 12;
    }

    /// <summary>
    /// Takes an offset in screen pixels. Buttons live in viewport space, so the offset is divided
    /// by the screen size: on a 1024-wide screen, an offset of -512 moves each button by -0.5.
    /// Button positions are rebuilt from m_OriginalViewportPosition on each call, so calls do not
    /// add up. Sprite manager transforms take the raw pixel offset.
    /// </summary>
    protected virtual void DoUpdatePlacement(Vector3 offset)
    {
        Vector3 vpOffset = new Vector3(offset.x / Screen.width, offset.y / Screen.height, 0);

        if (consumableShopButtons != null && consumableShopButtons.Count > 0)
            consumableShopButtons.ForEach((o) =>
            {
                o.m_Button.LabelViewportPosition = o.m_Button.m_OriginalViewportPosition + vpOffset;
            });

        if (shopCategoryTabs != null && shopCategoryTabs.Count > 0)
            shopCategoryTabs.ForEach((o) =>
            {
                o.LabelViewportPosition = o.m_OriginalViewportPosition + vpOffset;
            });

        if (m_BuyBtn != null)
        {
            m_BuyBtn.LabelViewportPosition = m_BuyBtn.m_OriginalViewportPosition + vpOffset;
        }
    
        if (sm_main != null)
            sm_main.transform.position = offset;

        if (sm_shop != null)
            sm_shop.transform.position = offset;

        if (m_TabbedPanel != null)
        {
            // The tabbed panel draws through its own sprite managers, which need the same shift.
            m_TabbedPanel.Tabs.SM.transform.position = offset;
            m_TabbedPanel.Panel.SMMain.transform.position = offset;
        }

        if (m_PreviewCamera != null)
        {
            // The offset becomes a viewport fraction, is scaled by the camera's view width in
            // world units, and is applied in the opposite direction on x only. Example:
            // orthographic size 5 gives a height of 10, aspect 1.5 gives a width of 15, and an
            // offset of -0.5 viewport puts the camera at m_CurrentCameraOffset.x + 7.5.
            Vector3 offsetVP = guiCam.ScreenToViewportPoint(offset);

            float height = m_PreviewCamera.isOrthoGraphic ? m_PreviewCamera.orthographicSize * 2.0f : m_CameraFactor * 2.0f;
            float width = height * m_PreviewCamera.aspect;

            Vector3 newPosition = new Vector3(m_CurrentCameraOffset.x + -(offsetVP.x * width),
                                              m_PreviewCamera.transform.position.y,
                                              m_PreviewCamera.transform.position.z);

            m_PreviewCamera.transform.position = newPosition;
        }

        m_Anchor = offset;
    }

    /// <summary>
    /// Horizontal slide with the sign flipped: UpdatePlacement(100) moves everything 100 pixels to
    /// the left.
    /// </summary>
    public void UpdatePlacement(float offset)
    {
        DoUpdatePlacement(new Vector3(-offset, 0, 0));
    }

    public void UpdatePlacement(Vector3 offset)
    {
        DoUpdatePlacement(offset);
    }

    protected virtual void UpdatePageArrowButtons()
    {
    }

    /// <summary>
    /// Item buttons and category tabs are deinitialised and their lists set to null. The tabbed
    /// panel and page sets are deinitialised but their references are kept.
    /// </summary>
    public virtual void DeInit()
    {
        if (consumableShopButtons != null)
        {
            consumableShopButtons.ForEach((s) => { s.m_Button.DeInit(); });
            consumableShopButtons.Clear();
            consumableShopButtons = null;
        }

        if (shopCategoryTabs != null)
        {
            shopCategoryTabs.ForEach((s) => { s.DeInit(); });
            shopCategoryTabs.Clear();
            shopCategoryTabs = null;
        }


        if (m_TabbedPanel != null)
        {
            m_TabbedPanel.DeInit();
        }

        if (m_PageButtonSet != null)
        {
            for (int i = 0; i < m_PageButtonSet.Length; i++)
            {
                if (m_PageButtonSet[i] != null)
                    m_PageButtonSet[i].DeInit();
            }
        }

        if (m_PageSpriteSet != null)
        {
            for (int i = 0; i < m_PageSpriteSet.Length; i++)
            {
                if (m_PageSpriteSet[i] != null)
                    m_PageSpriteSet[i].DeInit();
            }
        }
    }
    #endregion

    #region Protected Functions
    protected virtual void SetupPreviewCamera()
    {
    }

    protected virtual void Awake()
    {
    }

    /// <summary>
    /// Re-enables the tabbed panel and the page button sets that Start and SetupPageSet disabled
    /// while a cutscene played. The arrows and the buy button are not touched here.
    /// </summary>
    public virtual void ShopCutsceneFinished()
    {
        if (m_TabbedPanel != null)
            m_TabbedPanel.Disabled = false;

        if (m_PageButtonSet != null)
        {
            for (int i = 0; i < m_PageButtonSet.Length; i++)
            {
                if (m_PageButtonSet[i] != null)
                    m_PageButtonSet[i].Disabled = false;
            }
        }
    }

    /// <summary>
    /// The order matters. Depths are set before anything is created, the texture data is loaded
    /// before the grid layout reads it, and the tabbed panel is built before the grid, which is
    /// placed inside its drawable area.
    /// </summary>
    protected virtual void Start()
    {
        // mogaMenu is taken from ShopMenu, and its pending action is reset when this shop starts.
        mogaMenu = ShopMenu.instance.mogaMenu;
        if (mogaMenu != null)
            mogaMenu.ResetAction();

        // Buy button position as a pixel offset from the screen centre. It sits 24.4 pixels lower
        // when GameManager.instance.iPad is set.
        if (GameManager.instance.iPad)
            m_BuyPanelOffset = new Vector2(290, -250);
        else
            m_BuyPanelOffset = new Vector2(290, -225.6f);

        m_BuyBtnSize = new Vector2(280, 50);

        if (categorySpriteLabelData == null)
        {
            categorySpriteLabelData = new Vector2[][]
            {
            UIData.instance.ShellTexData("shirt_accessories_shop"),
            UIData.instance.ShellTexData("shirt_accessories_shop"),
            UIData.instance.ShellTexData("shirt_accessories_shop"),
            UIData.instance.ShellTexData("shirt_accessories_shop"),
            UIData.instance.ShellTexData("shirt_accessories_shop"),
            };
        }

        if (categorySpriteLabelOffset == null)
        {
            categorySpriteLabelOffset = new Vector2[]
            {
            new Vector2(-1f, 10f)
            };
        }

        kDepth_Panel = kStartingIndex;
        kDepth_Button = kStartingIndex - 10.0f;
        kDepth_Text = kStartingIndex - 20.0f;

        if (guiCam == null)
        {
            guiCam = NNAIGUI.CreateGUICamera("GenericShopTemplate");
        }

        NNAIGUI.SetGUICameraPosition(guiCam);

        transform.localPosition = Vector3.zero;

        // Font scale follows screen height against 768: a 1536-pixel-tall screen gives 2.0.
        FontManager.GetInstance().globalScale = GameManager.instance.ScreenSize.y / 768f;

        if (sm_main == null)
        {
            sm_main = NNAIGUI.CreateSpriteManager("SM: Shell", "lo_ui_menus_sprite", gameObject, "LiftOff/Sprite/VertexColorBlend", 3002);
        }

        if (sm_shop == null)
        {
            sm_shop = NNAIGUI.CreateSpriteManager("SM: Shop", "lo_ui_menus_sprite_2", gameObject, "LiftOff/Sprite/VertexColorBlend", 3003);
        }

        // Loaded here because SetupShopItemButtonLayout, called further down, reads their sizes.
        nData = UIData.instance.ShellTexData("black_foxfire_95");
        gData = UIData.instance.ShellTexData("level_selector_sm");
        tData = UIData.instance.ShellTexData("black_foxfire_down_foxfireshop");
        cData = UIData.instance.ShellTexData("foxfire_no_outline_fail");

        // The standard layout gets category tabs and the shared toolbar size and offset. A custom
        // layout gets a panel with no tabs but with a top, sized by m_BGSize and m_BGOffset.
        if (!m_HasCustomLayout)
        {

            m_TabbedPanel = NNAIGUI.SetupTabbedPanel("Tabbed Panel", this.gameObject,
                this.numCategories, this.categoryTabNames,
                0.2f, 68f,
                NNAIGUI.TabbedPanelSize, NNAIGUI.TabbedPanelOffset,
                kDepth_Panel - 10,
                3000);

            m_TabbedPanel.RefCam = ShopMenu.instance.GuiCam;
            m_TabbedPanel.HasTop = false;
        }
        else
        {

            m_TabbedPanel = NNAIGUI.SetupTabbedPanel("Tabbed Panel", this.gameObject,
                0, null,
                0f, 0f,
                m_BGSize, m_BGOffset,
                kDepth_Panel - 10,
                3000);

            m_TabbedPanel.RefCam = ShopMenu.instance.GuiCam;
            m_TabbedPanel.HasTop = true;
        }

        // Disabled while a cutscene plays; ShopCutsceneFinished turns it back on.
        if (ShopMenu.instance.ShopCutscene != null && ShopMenu.instance.ShopCutscene.isPlaying)
        {
            m_TabbedPanel.Disabled = true;
        }

        m_TabbedPanel.IntegrateSM = true;

        if (!m_HasCustomLayout)
        {
            // The grid is built only when no buttons exist yet. UpdateShopItemButtons runs first
            // so that List_SI is set before the layout reads CurrentList.
            if (consumableShopButtons == null)
            {
                UpdateShopItemButtons();

                // TabbedPanel Setup
                float tabbedPanelToolbarHeight = NNAIGUI.TabbedPanelToolbarSize.y;
                m_TabbedPanelCenter = m_TabbedPanel.DrawableCenter;
                // The grid centre sits 20 pixels below the panel's drawable centre, or 30 pixels
                // below when GameManager.instance.iPad is set.
                m_TabbedPanelCenter.y -= 20f;
                if (GameManager.instance.iPad)
                    m_TabbedPanelCenter.y -= 10;

                m_TabbedPanelSize = m_TabbedPanel.DrawableSize;

                SetupShopItemButtonLayout(false, m_MaxRowsPerPage, m_MaxColsPerPage, m_TabbedPanelCenter, m_TabbedPanelSize);
            }

            // Page sets first, then arrows, then UpdatePageSet, so only the current category's
            // page set is visible.
            SetupPageSet();
            SetupPageButtonArrows();
            UpdatePageSet();
        }

        modTextStartingOffset = ShopMenu.ffTextOffset;
        modTextCurrentOffset = modTextStartingOffset;

        // Hook called after the grid exists.
        SetupPreviewCamera();

        if (m_HasBuyBtn)
        {
            m_BuyBtn = NNAIGUI.AddSimpleTextButton("Button: Buy Button", gameObject, sm_main,
                StringDB.instance.GetString("ID_SHOP_BUY"), Color.white, 0, 0.5f,
                Vector2.zero, Vector2.one,
                NNAIGUI.CenterOffsetToViewport(m_BuyPanelOffset),
                kDepth_Button, UIData.instance.ShellTexData("buy_button_up"), UIData.instance.ShellTexData("buy_button_down"));

            m_BuyBtn.SoundType = GUIButtonSoundType.Purchase;

            // When IsEFIGS is true, the button draws its text as a shadowed text mesh anchored
            // middle-left and moved 25 units left. Otherwise its label is emptied and
            // SetBuyButtonHidden drives a native label instead.
            if (StringDB.instance.IsEFIGS())
            {
                m_BuyBtn.UseSTM = true;
                m_BuyBtn.STMAnchor = TextAnchor.MiddleLeft;
                m_BuyBtn.STMOffset = new Vector3(-25f, 0.0f, 0f);
                m_BuyBtn.TouchedLabelSTMColor = new Color(0.75f, 0.75f, 0.75f);
            }
            else
            {
                m_BuyBtn.m_Label = string.Empty;
            }

            if (ShopMenu.instance.GuiCam != null)
                m_BuyBtn.RefCam = ShopMenu.instance.GuiCam;

            // Debug text sits just under the buy button. With the non-iPad offset it lands at
            // (290, -225.6 - 50 + 3) = (290, -272.6).
            debugTextPos = new Vector3(m_BuyPanelOffset.x, m_BuyPanelOffset.y - m_BuyBtnSize.y + 3, kDepth_Text);

            // Stays hidden until Update finds an unowned selected item.
            SetBuyButtonHidden(true);
        }
    }

    /// <summary>
    /// Debug overlay, drawn only for the standard tabbed layout and only while ShowingMenuDebug is
    /// on. It shows three lines of selected particle, burst and colour indices, one line of costume
    /// selections, then a dump of every grid slot.
    /// </summary>
    protected virtual void RenderOSD()
    {
        if (!m_HasTabs || m_HasCustomLayout)
            return;
        // Each total is zero-padded to two digits, so 7 active paths prints as 07.
        if (PlayerData.instance.ShowingMenuDebug)
        {
            // Render Particle Preview Indices
            StringBuilder curPreviewParticles = new StringBuilder(string.Format("P:(T:{0})[ ", GameManager.instance.ActiveParticlePaths.Count.ToString().PadLeft(2, '0')));
            foreach (int i in ShopData.instance.SelectedParticleIndices)
            {
                curPreviewParticles.AppendFormat("{0} ", i);
            }
            curPreviewParticles.Append("]");

            // Render Burst Effect Preview Indices
            StringBuilder curPreviewBursts = new StringBuilder(string.Format("B:(T:{0})[ ", GameManager.instance.ActiveBurstPaths.Count.ToString().PadLeft(2, '0')));
            foreach (int i in ShopData.instance.SelectedBurstEffectIndices)
            {
                curPreviewBursts.AppendFormat("{0} ", i);
            }
            curPreviewBursts.Append("]");

            // Render Shell Color Preview Indices
            StringBuilder curPreviewColors = new StringBuilder(string.Format("C:[T:{0}][ ", GameManager.instance.ActiveColors.Count.ToString().PadLeft(2, '0')));
            foreach (int i in ShopData.instance.SelectedColorIndices)
            {
                curPreviewColors.AppendFormat("{0} ", i);
            }
            curPreviewColors.Append("]");

            // Render Selected Costume items in a single line
            string curCostumeItemsString =
                string.Format("H:[{0}]/{1} F:[{2}]/{3} U:[{4}]/{5} S:[{6}]/{7} L:[{8}]/{9}",
                    ShopData.instance.SelectedHeadItemIndex, ShopData.instance.HeadItems.Count,
                    ShopData.instance.SelectedFaceItemIndex, ShopData.instance.FaceItems.Count,
                    ShopData.instance.SelectedUpperItemIndex, ShopData.instance.UpperItems.Count,
                    ShopData.instance.SelectedShirtItemIndex, ShopData.instance.ShirtItems.Count,
                    ShopData.instance.SelectedLowerItemIndex, ShopData.instance.LowerItems.Count);

            // Draw the preview "status" lines along the top
            NNAIGUI.DrawOSDString(GameManager.instance.ScreenSize.x, curPreviewParticles.ToString(), new Vector2(10.0f, GameManager.instance.ScreenSize.y - 35.0f), Color.green);
            NNAIGUI.DrawOSDString(GameManager.instance.ScreenSize.x, curPreviewBursts.ToString(), new Vector2(10.0f, GameManager.instance.ScreenSize.y - 20.0f), Color.green);
            NNAIGUI.DrawOSDString(GameManager.instance.ScreenSize.x, curPreviewColors.ToString(), new Vector2(10.0f, GameManager.instance.ScreenSize.y - 5.0f), Color.green);
            NNAIGUI.DrawOSDString(GameManager.instance.HalfScreenSize.x, curCostumeItemsString, new Vector2(GameManager.instance.HalfScreenSize.x, GameManager.instance.ScreenSize.y - 5.0f), Color.green);

            string curShopItemName = string.Empty;
            // If we're in the Shop and not doing something like moving from Shell -> Shop state
            if (ShopMenu.instance.CurrentState != ShopMenu.ShopState.FOXFIRE && !ShopMenu.instance.IsSlidingPanel)
            {
                StringBuilder shopDump = new StringBuilder();
                shopDump.AppendFormat("[bIdx]<=[lIdx] :: Name | [OWNED?][ACTIVE?\"*\"][\"G\"LOW][\"H\"IGHLIGHT][CurrentStepState]\n");
                // Render Shop Page Buttons

                if (consumableShopButtons != null)
                {
                    for (int i = 0; i < consumableShopButtons.Count; i++)
                    {
                        // list slot index
                        int lIdx = List_SI + i;

                        // Null slots, and slots whose list index runs past the end of CurrentList,
                        // are left out of the dump.
                        if (consumableShopButtons[i] != null)
                            if (lIdx < CurrentList.Count)
                            {
                                curShopItemName = CurrentList[List_SI + i].Name.Replace("\n", "/");
                                // Example line for slot 3 with List_SI 12, showing an owned,
                                // active, glowing, highlighted item named Star that costs 250:
                                // [03]<=[15] :: Star [250] | T (*) G | H | NONE. Line breaks in
                                // the name are printed as slashes.
                                shopDump.AppendFormat("[{0}]<=[{1}] :: {2} | {3}{4}{5} | {6} | {7}\n",
                                    i.ToString("d").PadLeft(2, '0'),
                                    lIdx.ToString("d").PadLeft(2, '0'),
                                    curShopItemName + " [" + CurrentList[List_SI + i].Cost + "]",
                                    GameManager.instance.GetOwnedIdSet(CurrentList[List_SI + i].UID).Contains(CurrentList[List_SI + i].UID) ? "T" : "F",
                                    CurrentList[List_SI + i].Active ? " (*)" : string.Empty,
                                    consumableShopButtons[i].m_Button.m_PersistentGlow ? " G" : string.Empty,
                                    consumableShopButtons[i].m_Button.Highlighted ? "H" : "_",
                                    consumableShopButtons[i].m_Button.CurrentStepState);
                            }
                    }
                }

                shopDump.Append("\n==> LAST BUTTON CLICKED:");
                if (m_LastButtonClicked != null)
                {
                    if (m_LastButtonClicked.m_ConsumableData != null)
                    {
                        shopDump.AppendFormat("Item: [UID:{0}|Name:{1}]", m_LastButtonClicked.m_ConsumableData.UID, m_LastButtonClicked.m_ConsumableData.Name);
                    }
                    else
                    {
                        shopDump.Append("Item: [N/A]");
                    }
                }
                else
                {
                    shopDump.Append("[NOTHING]");
                }

                shopDump.AppendFormat("\n==> CURRENT PREVIEW ID:{0}", m_CurrentPreviewID);

                NNAIGUI.DrawOSDString(GameManager.instance.ScreenSize.x, shopDump.ToString(), new Vector3(10, 15, kDepth_Text), Color.magenta);
            }
        }
    }

    /// <summary>
    /// Each arrow sits at one end of the toolbar, pulled inward by half the arrow's width from
    /// element [1]. On an 800-wide toolbar with a 60-wide arrow, the left arrow lands 370 pixels
    /// left of the toolbar offset. Both positions are converted to viewport space.
    /// </summary>
    protected virtual void SetupPageButtonArrows()
    {
        Vector2[] pboor = UIData.instance.ShellTexData("left_arrow");
        Vector2[] pioor = UIData.instance.ShellTexData("left_arrow_sml");
        Vector2[] nboor = UIData.instance.ShellTexData("right_arrow");
        Vector2[] nioor = UIData.instance.ShellTexData("right_arrow_sml");

        Vector2 leftArrowPos = NNAIGUI.TabbedPanelToolbarWorldOffset + new Vector2(-(NNAIGUI.TabbedPanelToolbarSize.x * 0.5f), 0)
            + new Vector2(pboor[1].x * 0.5f, 0);

        Vector2 rightArrowPos = NNAIGUI.TabbedPanelToolbarWorldOffset + new Vector2((NNAIGUI.TabbedPanelToolbarSize.x * 0.5f), 0)
            + new Vector2(-(nboor[1].x * 0.5f), 0);

        Vector2 leftArrowPosVP = NNAIGUI.CenterOffsetToViewport(leftArrowPos);
        Vector2 rightArrowPosVP = NNAIGUI.CenterOffsetToViewport(rightArrowPos);

        m_TabbedLeftArrow = NNAIGUI.AddTextLessButton("Tabbed Panel Button: Prev Page", gameObject, sm_main, GUIButton.LabelStyle.NONE, GUIButton.PressedStyle.DEFAULT_PRESSED,
                                                  Vector2.one, leftArrowPosVP,
                                                  kDepth_Button,
                                                  pioor,
                                                  pboor,
                                                  null,
                                                  null,
                                                  GUIButtonSoundType.Back);

        m_TabbedLeftArrow.TouchPadding = new Vector2(50.0f, 50.0f);

        m_TabbedRightArrow = NNAIGUI.AddTextLessButton("Tabbed Panel Button: Next Page", gameObject, sm_main, GUIButton.LabelStyle.NONE, GUIButton.PressedStyle.DEFAULT_PRESSED,
                                                   Vector2.one, rightArrowPosVP,
                                                   kDepth_Button,
                                                   nioor,
                                                   nboor,
                                                   null,
                                                   null,
                                                   GUIButtonSoundType.Confirm);

        m_TabbedRightArrow.TouchPadding = new Vector2(50.0f, 50.0f);

        m_TabbedLeftArrow.SetHidden(true);
        m_TabbedRightArrow.SetHidden(true);
    }

    /// <summary>
    /// Creates five button sets, one for each category index 0 to 4, all at the same spot; only one
    /// is shown at a time. The 5-pixel gap is turned into viewport units by dividing by the screen
    /// height, e.g. 5 / 768 ≈ 0.0065.
    /// </summary>
    protected virtual void SetupPageSet()
    {
        m_PageButtonSet = new GUIPageButtonSet[5];
        Vector2 offset = UIData.instance.LayoutViewportOffset("lo_ui_level select_coordinates_adbar", "PAGE SELECT STAR");
        offset.y -= 5.0f / (float)GameManager.instance.ScreenSize.y; //for a little bit of spacing

        for (int i = 0; i < m_PageButtonSet.Length; i++)
        {
            m_PageButtonSet[i] = new GUIPageButtonSet(transform, sm_main, 5, new Vector2(0.5f, offset.y), Vector2.one, Vector2.one * 10f, kDepth_Button,
                UIData.instance.ShellTexData("levelselect_flower"), UIData.instance.ShellTexData("levelselect_flower"), UIData.instance.ShellTexData("levelselect_smallflower"));

            m_PageButtonSet[i].RefCam = ShopMenu.instance.GuiCam;

            // Disabled while a cutscene plays; ShopCutsceneFinished re-enables them.
            if (ShopMenu.instance.ShopCutscene != null && ShopMenu.instance.ShopCutscene.isPlaying)
            {
                m_PageButtonSet[i].Disabled = true;
            }
        }
    }

    protected virtual void UpdatePageSet()
    {
        if (m_PageButtonSet != null)
        {
            for (int i = 0; i < m_PageButtonSet.Length; i++)
            {
                if (m_PageButtonSet[i] != null)
                    m_PageButtonSet[i].Hidden = (i != m_CurrentCategory);
            }
        }

        if (m_PageSpriteSet != null)
        {
            for (int i = 0; i < m_PageSpriteSet.Length; i++)
            {
                if (m_PageSpriteSet[i] != null)
                    m_PageSpriteSet[i].Hidden = (i != m_CurrentCategory);
            }
        }
    }

    /// <summary>
    /// The base version always starts the window at 0, whatever the page. The page only affects the
    /// count, through NumConsumablesOnPage.
    /// </summary>
    protected virtual void UpdateShopItemButtons()
    {
        List_SI = 0;
        List_EI = List_SI + (NumConsumablesOnPage(CurrentPage)) - 1;
    }

    /// <summary>
    /// Re-initialises the controller menu, then registers the grid buttons in it.
    /// </summary>
    public virtual void UpdateMogaMenu()
    {
        ShopMenu.instance.MogaInit(false);
        UpdateMogaButtons();
    }

    protected void UpdateShopItemButtonLayout()
    {
        SetupShopItemButtonLayout(true, m_MaxRowsPerPage, m_MaxColsPerPage, m_TabbedPanelCenter, m_TabbedPanelSize);
    }

    /// <summary>
    /// Counts visible slots the same way SetupShopItemButtonLayout does: above 12 the count is
    /// rounded down to a multiple of 12 (30 gives 24), otherwise it is used as is. Up to 12 visible
    /// slots go into the controller grid at row r + 2, so consumableShopButtons must hold an entry
    /// for each of them.
    /// </summary>
    private void UpdateMogaButtons()
    {
        int toGo = NumConsumablesOnPage(m_CurrentPage);
        int visibleButtonsNumber = 0;
        if (toGo > m_MaxRowsPerPage * m_MaxColsPerPage)
        {
            visibleButtonsNumber = toGo - toGo % (m_MaxRowsPerPage * m_MaxColsPerPage);
        }
        else
        {
            visibleButtonsNumber = toGo;
        }

        if (GameManager.UseMogaMenus() && mogaMenu != null)
        {
            for (int i = 0; i < MaxItemsPerPage; ++i)
            {
                int r = i / m_MaxColsPerPage;
                int c = i % m_MaxColsPerPage;
                bool isHidden = i >= visibleButtonsNumber;
                if (!isHidden)
                {
                    mogaMenu.SetObject(r + 2, c, consumableShopButtons[i], ShopMenu.SocialGrIndex);
                }
            }
        }
    }

    /// <summary>
    /// With update false, it creates one button per visible slot. With update true, it rewrites the
    /// content of existing buttons in place without moving them, and creates buttons only for slots
    /// that have none yet. Positions are computed as pixel offsets from the screen centre and then
    /// converted to viewport space.
    /// </summary>
    protected virtual void SetupShopItemButtonLayout(bool update, int maxRowsPerPage, int maxColsPerPage, Vector2 centerOffset, Vector2 drawableSpace)
    {
        Vector2 startingPadding = new Vector2(4, 4);

        // caotBox is used only in the iPhoneAspect branch. When GameManager.instance.iPad is set,
        // the caption box is stacked under the cell minus the 4-pixel padding: sizes (100,120) and
        // (40,20) give (140,136).
        Vector2 caotBox = Vector2.zero;

        // Approach to shirt/costume size concat,
        if (GameManager.instance.iPad)
            caotBox = gData[1] + (cData[1] + new Vector2(0, -startingPadding.y));
        else
            caotBox = gData[1];

        if (consumableShopButtons == null)
            consumableShopButtons = new List<ConsumableShopButton>();

        int toGo = NumConsumablesOnPage(m_CurrentPage);
        int visibleButtonsNumber = 0;
        if (toGo > maxRowsPerPage * maxColsPerPage)
        {
            visibleButtonsNumber = toGo - toGo % (maxRowsPerPage * maxColsPerPage);
        }
        else
        {
            visibleButtonsNumber = toGo;
        }

        // The space left after the cells, and after 1.5 arrow heights vertically, is split into
        // two half-gaps per row or column. Example: a 600-high area, a 40-high arrow and three
        // 100-high cells give (600 - 60 - 300) / 6 = 40, so rows are 180 apart. A 900-wide area
        // with four 150-wide cells gives 37.5, so columns are 225 apart.
        float halfPagingStepVertical = (drawableSpace.y - UIData.instance.ShellTexData("left_arrow")[1].y * 1.5f - maxRowsPerPage * nData[1].y) / (2 * maxRowsPerPage);
        float halfPagingStepHorizontal = (drawableSpace.x - maxColsPerPage * nData[1].x) / (2 * maxColsPerPage);

        Vector2 buttonsPagingStep;
        Vector2 layoutTopLeft;

        if (!GameManager.instance.iPhoneAspect)
        {
            buttonsPagingStep = new Vector2(2 * halfPagingStepHorizontal + nData[1].x, 2 * halfPagingStepVertical + nData[1].y);
            // Starts from the drawable area's top-left corner, then moves right by one cell width
            // plus a half-gap and down by half a cell. With the numbers above, the first cell sits
            // at (-262.5, 250) from the centre offset.
            layoutTopLeft = centerOffset
                            + new Vector2(-drawableSpace.x, drawableSpace.y) * 0.5f
                            + new Vector2(nData[1].x + halfPagingStepHorizontal, -nData[1].y * 0.5f);
        }
        else
        {
            Debug.Log("iPhoneAspect");
            // The width left over after the boxes is spread over the columns and rounded up: 900
            // wide with four 200-wide boxes gives a step of ceil(100 / 4 + 200) = 225. Rows are
            // the box height plus 2 apart.
            Vector2 paddedBoxPagingStep = new Vector2(Mathf.CeilToInt(drawableSpace.x - caotBox.x * maxColsPerPage),
                                                      Mathf.CeilToInt(drawableSpace.y - caotBox.y * maxRowsPerPage));

            buttonsPagingStep = new Vector2(Mathf.CeilToInt(paddedBoxPagingStep.x / maxColsPerPage + caotBox.x),
                                            Mathf.CeilToInt(caotBox.y + 2));

            layoutTopLeft = centerOffset
                            + new Vector2(-drawableSpace.x, drawableSpace.y) * 0.5f
                            + new Vector2(gData[1].x, -gData[1].y) * 0.5f
                            + new Vector2(10f, 13);
        }

        // Slots past the visible count are only hidden, not destroyed, so a later page with more
        // items refreshes them in place.
        for (int i = 0; i < MaxItemsPerPage; i++)
        {
            if (i >= visibleButtonsNumber)
            {
                if (i < consumableShopButtons.Count)
                {
                    consumableShopButtons[i].m_Button.SetHidden(true);
                }
            }
            else
            {
                // With four columns, slot 5 is row 1, column 1, so it sits one step right and one
                // step down from the first cell.
                int row = i / maxColsPerPage;
                int col = i % maxColsPerPage;

                // Calculate the offset for the button relative to the panel's placement
                Vector2 tempPageOffset = new Vector2(buttonsPagingStep.x * col, -buttonsPagingStep.y * row);

                // Calculate the spot on the screen, center point
                Vector2 aot = layoutTopLeft + tempPageOffset;

                Vector2 tempButtonViewportPosition = NNAIGUI.CenterOffsetToViewport(aot);

                float captionHeight = 24;

                // On the update path, a slot whose list index is past the end of CurrentList keeps
                // its previous content and visibility.
                if (update && i < consumableShopButtons.Count)
                {
                    if (List_SI + i < CurrentList.Count)
                    {
                        consumableShopButtons[i].m_ConsumableData = CurrentList[List_SI + i];

                        // Non-empty AssetData is parsed as colours for a composite sprite. Exactly
                        // five colours are used as given; any other count is replaced by five
                        // white. Two white are then appended, so the seven colours match the seven
                        // layer offsets.
                        if (!string.IsNullOrEmpty(CurrentList[List_SI + i].AssetData))
                        {
                            Color[] colorList = ColorData.DynArrayFromString(CurrentList[List_SI + i].AssetData);
                            List<Color> mColorList = new List<Color>();
                            if (colorList.Length == 5)
                            {
                                mColorList.AddRange(colorList);
                            }
                            else
                            {
                                mColorList.AddRange(new[] { Color.white,
                                                            Color.white,
                                                            Color.white,
                                                            Color.white,
                                                            Color.white});
                            }
                            mColorList.AddRange(new[] { Color.white,
                                                        Color.white});
                            consumableShopButtons[i].m_Button.SetCompositeSpriteData(new List<Vector2[]>(m_FireworkTexData), new List<Vector2>(fireworkOffsetsV2), mColorList);
                        }
                        else
                        {
                            consumableShopButtons[i].m_Button.SetCompositeSpriteData(null, null, null);
                        }

                        consumableShopButtons[i].m_Button.HideCaption = false;

                        consumableShopButtons[i].m_Button.CaptionLabel = CurrentList[List_SI + i].Cost.ToString();
                        consumableShopButtons[i].m_Button.m_PersistentGlow = false;

                        // TexData[0] and TexData[1] give the label sprite's pixel start and size;
                        // RefreshSpriteLabel applies them.
                        consumableShopButtons[i].m_Button.labelSpritePixelStart = CurrentList[List_SI + i].TexData[0];
                        consumableShopButtons[i].m_Button.labelSpritePixelSize = CurrentList[List_SI + i].TexData[1];

                        consumableShopButtons[i].m_Button.RefreshSpriteLabel();

                        // Owned items show no price and glow only when Active. Unowned items show
                        // their cost and never glow.
                        if (GameManager.instance.CheckOwned(CurrentList[List_SI + i].UID))
                        {
                            consumableShopButtons[i].m_Button.SetAlpha(1.0f);
                            consumableShopButtons[i].m_Button.HideCaption = true;
                            consumableShopButtons[i].m_Button.CaptionLabel = string.Empty;
                            consumableShopButtons[i].m_Button.m_PersistentGlow = CurrentList[List_SI + i].Active;
                            }
                        else
                        {
                            consumableShopButtons[i].m_Button.HideCaption = false;
                            consumableShopButtons[i].m_Button.CaptionLabel = CurrentList[List_SI + i].Cost.ToString();
                            consumableShopButtons[i].m_Button.m_PersistentGlow = false;
                            }

                        // This branch runs only for slots below visibleButtonsNumber, so v is
                        // false and the button is shown.
                        bool v = i > visibleButtonsNumber;

                        consumableShopButtons[i].m_Button.SetHidden(v);

                        consumableShopButtons[i].m_Button.Highlighted = false;
                        consumableShopButtons[i].m_Button.CurrentStepState = GUIButton.StepState.NONE;

                        // Grid rows are offset by 2 in the controller menu, matching
                        // UpdateMogaButtons.
                        if (GameManager.UseMogaMenus() && !v && mogaMenu != null)
                        {
                            mogaMenu.SetObject(row + 2, col, consumableShopButtons[i], ShopMenu.SocialGrIndex);
                        }
                    }
                }
                else
                {
                    // Reached on the first build, and whenever update is true but the slot has no
                    // button yet. CurrentList must hold an item at List_SI + i for every visible
                    // slot, because it is read here without a bounds check. New buttons are
                    // appended, so list order matches slot order only while slots are filled in
                    // sequence.
                    GUIButton btn = NNAIGUI.AddTextLessButton("Button: Shop Item Index #" + i, this.gameObject, sm_main,
                        GUIButton.LabelStyle.TEXT_AND_SPRITE_WITH_CAPTIONS, GUIButton.PressedStyle.TOUCHED_WITH_GLOW,
                        Vector2.one, tempButtonViewportPosition,
                        kDepth_Button,
                        nData,
                        tData,
                        CurrentList[List_SI + i].TexData,
                        gData,
                        GUIButtonSoundType.Purchase);
                    btn.RefCam = guiCam;

                    btn.TwoStep = true;

                    btn.m_LabelSpriteManager = sm_shop;
                    if (!string.IsNullOrEmpty(CurrentList[List_SI + i].AssetData))
                    {
                        // When AssetData is present, the item's name becomes a wrapped text label,
                        // 70 units wide with 24-unit lines.
                        btn.m_Label = CurrentList[List_SI + i].Name;

                        btn.m_LabelWrapWidth = 70;
                        btn.m_LabelOverrideLineHeight = true;
                        btn.m_LabelLineHeight = captionHeight;

                        // Here AssetData is read as up to three comma-separated numbers: "1, 0.5,
                        // 0" gives a label colour of (1, 0.5, 0). If there are not exactly three
                        // parts, or any part fails to parse, the label keeps its default colour.
                        string[] split = CurrentList[List_SI + i].AssetData.Split(new string[] { "," }, 3, StringSplitOptions.None);
                        for (int j = 0; j < split.Length; j++)
                        {
                            split[j] = split[j].Trim();
                        }

                        Color actColor = Color.white;
                        if (split.Length == 3 && float.TryParse(split[0], out actColor.r) && float.TryParse(split[1], out actColor.g) && float.TryParse(split[2], out actColor.b))
                        {
                            btn.m_LabelColor = actColor;
                        }
                    }
                    else
                    {
                        btn.m_Label = string.Empty;

                        btn.m_LabelWrapWidth = 0;
                        btn.m_LabelOverrideLineHeight = false;
                        btn.m_LabelLineHeight = 0;
                    }

                    btn.m_CaptionFontIndex = 0;
                    btn.m_CaptionLabelSize = 0.25f;

                    btn.m_LabelStatus = GUIButton.LabelStatus.SPRITE;
                    btn.m_CaptionSpriteExists = true;

                    btn.m_CaptionSpritePixelStart = cData[0];
                    btn.m_CaptionSpritePixelSize = cData[1];

                    // The price sprite offset is derived from the cell and caption sizes with the
                    // 4-pixel padding: a (150,150) cell and a (40,30) caption give (-36, -124).
                    btn.m_CaptionSpriteOffset = new Vector3(-cData[1].x + startingPadding.x,
                        -nData[1].y + cData[1].y - startingPadding.y, 0);
                    btn.m_CaptionLabelOffset = new Vector3(0.5f, -nData[1].y + cData[1].y - startingPadding.y, 0);
                    btn.m_CaptionLabelExists = true;

                    btn.CaptionLabel = CurrentList[List_SI + i].Cost.ToString();
                    btn.CaptionLabelAnchor = TextAnchor.MiddleLeft;

                    // Also always false here, so new buttons start out shown.
                    btn.SetHidden(i > visibleButtonsNumber);
                    btn.SetAlpha(1.0f);

                    if (GameManager.instance.CheckOwned(CurrentList[List_SI + i].UID))
                    {
                        btn.HideCaption = true;
                        if (CurrentList[List_SI + i].Active)
                        {
                            btn.CaptionLabel = string.Empty;
                            btn.m_PersistentGlow = true;
                        }
                        else
                        {
                            btn.CaptionLabel = string.Empty;
                            btn.m_PersistentGlow = false;
                        }
                    }
                    else
                    {
                        btn.m_PersistentGlow = false;
                        btn.HideCaption = false;
                    }

                    btn.Highlighted = (CurrentList[List_SI + i].UID == m_CurrentPreviewID);
                    btn.Highlighted = false;
                    btn.CurrentStepState = GUIButton.StepState.NONE;
                    // The wrapper pairs the button with its list item, so press handling, the buy
                    // button and the debug dump can read the item from the button.
                    ConsumableShopButton csb = new ConsumableShopButton(btn, CurrentList[List_SI + i]);
                    consumableShopButtons.Add(csb);

                    if (GameManager.UseMogaMenus() && mogaMenu != null)
                    {
                        mogaMenu.SetObject(row + 2, col, csb, ShopMenu.SocialGrIndex);
                    }
                }
            }
        }
    }

    protected virtual void ProcessBuyBtnClick()
    {
    }

    /// <summary>
    /// Acts once per change of the static GameManager.mogaStatusChanged flag. On connect, the
    /// controller grid is rebuilt and an initial button selected; on disconnect, the menu is
    /// released. The flag is cleared here, so only the first component to poll it after a change
    /// reacts.
    /// </summary>
    protected void NotifyAboutMoga()
    {
        if (GameManager.mogaStatusChanged)
        {
            if (GameManager.mogaConnected)
            {
                UpdateMogaMenu();
                ShopMenu.instance.ControllerSetInitialSelectedButton();
            }
            else
            {
                if (mogaMenu != null)
                    mogaMenu.Release();
            }
            GameManager.mogaStatusChanged = false;
        }
    }

    /// <summary>
    /// Controller handling runs first, even during a cutscene. Everything from the debug text down
    /// to paging is skipped whenever ShopMenu.instance.ShopCutscene is non-null, whether or not it
    /// is playing.
    /// </summary>
    protected virtual void Update()
    {
        NotifyAboutMoga();
        if (mogaMenu != null)
        {
            mogaMenu.SetTabbedPanel(m_TabbedPanel);
            mogaMenu.UpdateTabs(ref m_CurrentCategory);
            // Moving controller focus to any group other than SocialGrIndex, where the grid
            // buttons are registered, drops the selection and hides the buy button.
            if (mogaMenu.GroupChanged() && mogaMenu.CurrentElementsGroup() != ShopMenu.SocialGrIndex)
            {
                m_LastButtonClicked = null;
                SetBuyButtonHidden(true);
                Debug.Log("Should Hide Button");
            }
        }

        if (ShopMenu.instance.ShopCutscene != null)
            return;

        if (m_LastButtonClicked != null && PlayerData.instance.ShowingMenuDebug)
        {
            // Draws the selected item's UID and name at debugTextPos under the buy button, with a
            // shadow shifted half a unit.
            NNAIGUI.DrawStringWithShadow(1, string.Format("[ITEM|ID:{0}|NAME:{1}])",
                m_LastButtonClicked.m_ConsumableData.UID,
                m_LastButtonClicked.m_ConsumableData.Name),
                debugTextPos, debugTextPos + new Vector3(0.5f, -0.5f, 0), 0.5f, 0.5f,
                BitmapFontHorizontalAlignment.Center, BitmapFontVerticalAlignment.Middle,
                Color.red, Color.black);
        }

        if (m_HasBuyBtn && m_BuyBtn != null)
        {
            // The buy button is shown only for an unowned selected item. If
            // PlayerData.CheckTransaction rejects the item's cost, the button is greyed and clicks
            // on it are ignored.
            if (m_LastButtonClicked != null && !GameManager.instance.CheckOwned(m_LastButtonClicked.m_ConsumableData.UID))
            {
                if (!GameManager.instance.CheckOwned(m_LastButtonClicked.m_ConsumableData.UID))
                {
                    SetBuyButtonHidden(false);
                    bool useClippedButton = !PlayerData.instance.CheckTransaction(m_LastButtonClicked.m_ConsumableData.Cost);

                    if (useClippedButton)
                    {
                        m_BuyBtn.SetSpriteColor(Color.gray);
                    }
                    else
                    {
                        m_BuyBtn.SetSpriteColor(Color.white);

                        if (GUIButton.Clicked(m_BuyBtn))
                        {
                            ProcessBuyBtnClick();
                        }
                    }
                }
                else
                {
                    SetBuyButtonHidden(true);
                }
            }
            else
            {
                SetBuyButtonHidden(true);
            }
        }

        if (consumableShopButtons != null)
        {
            // Only the first pressed button in list order is handled. Every other button loses its
            // two-step state and highlight before ProcessInitialShopItemPress runs.
            List<ConsumableShopButton> pressed = consumableShopButtons.FindAll((csb) => { return GUIButton.Pressed(csb.m_Button); });
            if (pressed.Count > 0)
            {
                consumableShopButtons.FindAll((csb) => { return csb != pressed[0]; })
                    .ForEach((csb) => { csb.m_Button.CurrentStepState = GUIButton.StepState.NONE; csb.m_Button.Highlighted = false; });
                ProcessInitialShopItemPress(pressed[0]);
            }
            else
            {
                // With no press this frame, each button is tinted grey when its item is neither
                // owned nor affordable, and white otherwise.
                consumableShopButtons.ForEach((csb) =>
                {
                    Color color = Color.white;
                    if (!GameManager.instance.CheckOwned(csb.m_ConsumableData.UID) && !PlayerData.instance.CheckTransaction(csb.m_ConsumableData.Cost)) color = Color.gray;
                    csb.m_Button.SetSpriteColor(color, 576);
                });
            }
        }

        // The base class reacts to a tab change only through ProcessShopCategoryClick;
        // m_CurrentCategory itself is not changed here.
        if (TabGroup.Changed(m_TabbedPanel.Tabs))
        {
            ProcessShopCategoryClick();
        }

        PageButtonUpdate();
    }

    /// <summary>
    /// Wraps using the current category's page button set: with 4 pages, jumping -1 from page 0
    /// gives (0 - 1 + 4) % 4 = 3. A page button set must exist for m_CurrentCategory. Jumps larger
    /// than minus the page count leave a negative page.
    /// </summary>
    protected virtual void JumpPage(int jump)
    {
        m_CurrentPage = (m_CurrentPage + jump + m_PageButtonSet[m_CurrentCategory].NumPages) % m_PageButtonSet[m_CurrentCategory].NumPages;
        UpdateShopItemButtons();
        UpdateShopItemButtonLayout();
    }

    protected virtual void UpdateFromPageButtonPress()
    {
        UpdateShopItemButtons();
        UpdateShopItemButtonLayout();
    }

    /// <summary>
    /// When controller menus are in use, moves the selection to the initial button unless the
    /// category changer holds it. mogaMenu was copied from ShopMenu.instance.mogaMenu in Start, so
    /// both refer to the same menu.
    /// </summary>
    protected virtual void ProcessShopCategoryClick()
    {
        if (GameManager.UseMogaMenus())
        {
            if (mogaMenu != null && !ShopMenu.instance.mogaMenu.IsCategoryChangerSelected())
                ShopMenu.instance.ControllerSetInitialSelectedButton();
        }
    }

    protected virtual void ProcessInitialShopItemPress(ConsumableShopButton csb)
    {
    }

    protected virtual void ProcessShopItemClick(ConsumableShopButton csb)
    {
    }

    public virtual void ApplyChanges()
    {
    }

    /// <summary>
    /// Pages needed for one category at 12 items per page, rounded up: 25 head items give 3 pages
    /// and an empty list gives 0. A shop or category that matches no case gives 1.
    /// </summary>
    private int GetShopPageCountByType(SHOP_TAB shop, int cathegory)
    {
        int pages = 1;
        switch (shop)
        {
        case SHOP_TAB.ACCESORIES:
            switch (cathegory)
            {
            case 0:     // avatar_head
                pages = Mathf.CeilToInt((float)ShopData.instance.HeadItems.Count / (float)MaxItemsPerPage);
                break;
            case 1:     // avatar_face
                pages = Mathf.CeilToInt((float)ShopData.instance.FaceItems.Count / (float)MaxItemsPerPage);
                break;
            case 2:     // avatar_upper
                pages = Mathf.CeilToInt((float)ShopData.instance.UpperItems.Count / (float)MaxItemsPerPage);
                break;
            case 3:     // avatar_shirt
                pages = Mathf.CeilToInt((float)ShopData.instance.ShirtItems.Count / (float)MaxItemsPerPage);
                break;
            case 4:     // avatar_lower
                pages = Mathf.CeilToInt((float)ShopData.instance.LowerItems.Count / (float)MaxItemsPerPage);
                break;
            }
            break;

        case SHOP_TAB.FIREWORKS:
            switch (cathegory)
            {
            case 0:     // particles
                pages = Mathf.CeilToInt((float)ShopData.instance.Particles.Count / (float)MaxItemsPerPage);
                break;
            case 1:     // burst_effects
                pages = Mathf.CeilToInt((float)ShopData.instance.BurstEffects.Count / (float)MaxItemsPerPage);
                break;
            case 2:     // shell_colors
                pages = Mathf.CeilToInt((float)ShopData.instance.Colors.Count / (float)MaxItemsPerPage);
                break;
            }
            break;
        }
        return pages;
    }

    /// <summary>
    /// Runs every frame. It shows or hides each arrow for the current page and applies arrow clicks
    /// through the wrapping CurrentPage setter and ClearLast. It keeps controller grid row 5, group
    /// 3, in step with the visible arrows, then lets the page indicator jump straight to another
    /// page.
    /// </summary>
    protected virtual void PageButtonUpdate()
    {
        bool pageChanged = false;

        // Left Arrow
        if (m_TabbedLeftArrow != null)
        {
            bool leftArrowIsHidden = m_CurrentPage == 0;
            // The click is read before the arrow is hidden or released, so a click registered this
            // frame still counts.
            bool leftArrowIsPressed = GUIButton.Clicked(m_TabbedLeftArrow);

            if (leftArrowIsHidden)
            {
                m_TabbedLeftArrow.Release();
            }

            m_TabbedLeftArrow.SetHidden(leftArrowIsHidden);

            if (leftArrowIsPressed)
            {
                pageChanged = true;
                CurrentPage--;
                ClearLast();
            }

            if (mogaMenu != null)
            {
                // On the first page the whole row holds neutral items. Otherwise column 0 is the
                // arrow, and columns 1 to 3 share one GridItem.
                if (leftArrowIsHidden)
                {
                    for (int c = 0; c < 4; ++c)
                    {
                        mogaMenu.SetObject(5, c, GridItem.neutralGridItem, 3);
                    }
                }
                else
                {
                    GridItem leftItem = new GridItem(Direction.RIGHT, Direction.LEFT, Direction.LEFT, Direction.LEFT);
                    for (int c = 1; c < 4; ++c)
                    {
                        mogaMenu.SetObject(5, c, leftItem, 3);
                    }
                    mogaMenu.SetObject(5, 0, m_TabbedLeftArrow, 3);
                }
            }
        }

        // Right Arrow
        if (m_TabbedRightArrow != null)
        {
            // When GameManager.instance.iPad is set, the last page comes from the category's page
            // button set and the controller row is updated. Otherwise the last page comes from
            // GetShopPageCountByType and the controller row is left alone.
            if (GameManager.instance.iPad)
            {
                if (m_PageButtonSet[m_CurrentCategory] == null)
                {
                    m_TabbedRightArrow.SetHidden(true);
                }
                else
                {
                    bool rightArrowIsHidden = m_CurrentPage == (m_PageButtonSet[m_CurrentCategory].NumPages - 1);
                    bool rightArrowIsPressed = GUIButton.Clicked(m_TabbedRightArrow);

                    if (rightArrowIsHidden)
                    {
                        m_TabbedRightArrow.Release();
                    }

                    m_TabbedRightArrow.SetHidden(rightArrowIsHidden);

                    if (rightArrowIsPressed)
                    {
                        pageChanged = true;
                        CurrentPage++;
                        ClearLast();
                    }

                    if (mogaMenu != null)
                    {
                        if (rightArrowIsHidden)
                        {
                            // The left arrow was updated earlier this frame, so its Hidden state
                            // is current. When both arrows are hidden nothing is written here,
                            // leaving the neutral row set by the left-arrow block.
                            if (!m_TabbedLeftArrow.Hidden)
                                mogaMenu.SetObject(5, 3, new GridItem(Direction.RIGHT, Direction.LEFT, Direction.LEFT, Direction.LEFT), 3);
                        }
                        else
                        {
                            if (!m_TabbedLeftArrow.Hidden)
                                mogaMenu.SetObject(5, 2, new GridItem(Direction.RIGHT, Direction.LEFT, Direction.RIGHT, Direction.RIGHT), 3);
                            else
                            {
                                GridItem rightItem = new GridItem(Direction.RIGHT, Direction.LEFT, Direction.RIGHT, Direction.RIGHT);
                                for (int c = 0; c < 3; ++c)
                                {
                                    mogaMenu.SetObject(5, c, rightItem, 3);
                                }
                            }
                            mogaMenu.SetObject(5, 3, m_TabbedRightArrow, 3);
                        }
                    }
                }
            }
            else
            {
                int pages = GetShopPageCountByType(m_iCurrentShopType, m_CurrentCategory);

                bool rightArrowIsHidden = m_CurrentPage == (pages - 1);
                bool rightArrowIsPressed = GUIButton.Clicked(m_TabbedRightArrow);

                if (rightArrowIsHidden)
                {
                    m_TabbedRightArrow.Release();
                }

                m_TabbedRightArrow.SetHidden(rightArrowIsHidden);

                if (rightArrowIsPressed)
                {
                    pageChanged = true;
                    CurrentPage++;
                    ClearLast();
                }
            }
        }

        // A single refresh covers a click on either arrow.
        if (pageChanged)
            UpdateFromPageButtonPress();

        // Page Number Icon
        if (m_PageButtonSet != null && m_PageButtonSet[m_CurrentCategory] != null)
        {
            // DoUpdate returns the page the indicator points to, and a negative result is ignored.
            // A different page is written straight into m_CurrentPage, skipping the setter's wrap:
            // a result of 2 while on page 0 sets page 2 and refreshes the grid.
            int lastPage = m_PageButtonSet[m_CurrentCategory].DoUpdate(CurrentPage);
            if (lastPage >= 0 && lastPage != CurrentPage)
            {
                m_CurrentPage = lastPage;
                UpdateFromPageButtonPress();
            }
        }
        else if (m_PageSpriteSet != null && m_PageSpriteSet[m_CurrentCategory] != null)
        {
            // Without a button set for the category, the sprite set only displays the current
            // page.
            m_PageSpriteSet[m_CurrentCategory].DoUpdate(CurrentPage);
        }
    }
    #endregion
    #endregion
}
