using UnityEngine;
using System.Collections.Generic;
using Rect = UnityEngine.Rect;

/// <summary>
/// Tabbed Panel.
/// </summary>
public class TabbedPanel : MonoBehaviour
{
    public int debug_offset;

    public TabGroup m_Tabs;

    /// <summary>
    /// The panel.
    /// </summary>
    private FlowerPanel m_Panel;

    /// <summary>
    /// The client.
    /// </summary>
    protected GameObject m_Client;

    /// <summary>
    /// The sprite manager.
    /// </summary>
    protected SpriteManager sm_main;

    /// <summary>
    /// The sprite manager for bg sprites.
    /// </summary>
    protected SpriteManager sm_bg;

    /// <summary>
    /// The m_HasTop.
    /// </summary>
    protected bool m_HasTop;

    /// <summary>
    /// The tab labels.
    /// </summary>
    private string[] m_TabLabels;

    /// <summary>
    /// Keep track of hidden panel.
    /// </summary>
    protected bool m_Hidden;

    /// <summary>
    /// The default depth.
    /// </summary>
    public static readonly float DEFAULT_DEPTH = -65.0f;

    /// <summary>
    /// The depth.
    /// </summary>
    public float kDepth = DEFAULT_DEPTH;

    /// <summary>
    /// Offset from center of panel to center of window.
    /// </summary>
    public Vector2 m_PanelOffset = Vector2.zero;

    /// <summary>
    /// Size of background sprite.
    /// </summary>
    public Vector2 m_BGSize = Vector2.zero;

    /// <summary>
    /// Start of background sprite.
    /// </summary>
    public Vector2 m_BGStart = Vector2.zero;

    /// <summary>
    /// The normal tab scale factor.
    /// </summary>
    private float m_NormalTabScaleFactor = 1f;

    /// <summary>
    /// The height of the taller tab. > m_NormalTabScaleFactor
    /// </summary>
    private float m_MaxTabHeight = 1f;

    /// <summary>
    /// Tab Button size.
    /// </summary>
    public Vector2 m_TabSize = Vector2.zero;

    /// <summary>
    /// The normal tab size factor.
    /// </summary>
    public float m_NormalTabFactor = .25f;

    /// <summary>
    /// The num tabs.
    /// </summary>
    private int m_NumTabs;

    /// <summary>
    /// The current tab.
    /// </summary>
    private int m_CurrentTab;

    /// <summary>
    /// The render queue offset.
    /// </summary>
    public int renderQueue = 3000;

    /// <summary>
    /// The custom shader.
    /// </summary>
    public string customShader = "LiftOff/Sprite/VertexColorBlend";

    /// <summary>
    /// The tab buttons.
    /// </summary>
    private List<GUITouchButton> m_TabButtons;

    /// <summary>
    /// The m_ active color.
    /// </summary>
    private Color m_ActiveColor = Color.white;

    /// <summary>
    /// The m_ inactive color.
    /// </summary>
    private Color m_InactiveColor = new Color(.7f, .7f, .7f, 1f);

    /// <summary>
    /// The m_ disabled.
    /// </summary>
    private bool m_Disabled;

    #region Getters and Setters

    /// <summary>
    /// Gets the tabs.
    /// </summary>
    /// <value>The tabs.</value>
    public TabGroup Tabs { get { return m_Tabs; } }

    /// <summary>
    /// Gets the panel.
    /// </summary>
    /// <value>The panel.</value>
    public FlowerPanel Panel { get { return m_Panel; } }

    /// <summary>
    /// Gets or sets the client.
    /// </summary>
    /// <value>The client.</value>
    public GameObject Client { get { return m_Client; } set { m_Client = value; } }

    /// <summary>
    /// Gets or sets the sprite manager.
    /// </summary>
    /// <value>The sprite manager.</value>
    public SpriteManager SM { get { return sm_main; } set { sm_main = value; } }

    /// <summary>
    /// Gets or sets the sprite manager for bg sprites.
    /// </summary>
    /// <value>The sprite manager for background sprites.</value>
    public SpriteManager SM_BG { get { return sm_bg; } set { sm_bg = value; } }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="TabbedPanel"/> has top.
    /// </summary>
    /// <value><c>true</c> if has top; otherwise, <c>false</c>.</value>
    public bool HasTop { get { return m_HasTop; } set { m_HasTop = value; } }

    /// <summary>
    /// Gets or sets the tab labels.
    /// </summary>
    /// <value>The tab labels.</value>
    public string[] TabLabels { get { return m_TabLabels; } set { m_TabLabels = value; } }

    /// <summary>
    /// Gets or sets the normal tab scale factor.
    /// </summary>
    /// <value>The normal tab scale factor.</value>
    public float NormalTabScaleFactor { get { return m_NormalTabScaleFactor; } set { m_NormalTabScaleFactor = value; } }

    /// <summary>
    /// Gets or sets the max height of the tab.
    /// </summary>
    /// <value>The height of the max tab.</value>
    public float MaxTabHeight { get { return m_MaxTabHeight; } set { m_MaxTabHeight = value; } }

    /// <summary>
    /// Checks and sets hidden state.
    /// </summary>
    /// <value><c>true</c> if hidden; otherwise, <c>false</c>.</value>
    public bool Hidden
    {
        get
        {
            return m_Hidden;
        }

        set
        {
            // Only a real change calls HideAll/ShowAll. Both dereference m_Panel, which exists
            // only after Start, so set this only after Start has run.
            if (value != m_Hidden)
            {
                if (value)
                {
                    HideAll();
                }
                else
                {
                    ShowAll();
                }

                m_Hidden = value;
            }
        }
    }

    /// <summary>
    /// Gets or sets the num tabs.
    /// </summary>
    /// <value>The num tabs.</value>
    public int NumTabs { get { return m_NumTabs; } set { m_NumTabs = value; } }

    /// <summary>
    /// Gets or sets the current tab.
    /// </summary>
    /// <value>The current tab.</value>
    public int CurrentTab { get { return m_CurrentTab; } set { m_CurrentTab = (value + m_NumTabs) % m_NumTabs; } }

    /// <summary>
    /// Gets the center of the drawn panel.
    /// </summary>
    /// <value>The drawable center.</value>
    public Vector2 DrawableCenter
    {
        get
        {
            if (NumTabs > 0)
            {
                // The centre drops by half the tallest tab, e.g. offset (0,0) with MaxTabHeight 40
                // gives (0,-20).
                return new Vector2(m_PanelOffset.x, m_PanelOffset.y - m_MaxTabHeight / 2f);
            }

            return m_PanelOffset;
        }
    }

    /// <summary>
    /// Gets the size of the drawn panel.
    /// </summary>
    /// <value>The drawable size.</value>
    public Vector2 DrawableSize
    {
        get
        {
            if (NumTabs > 0)
            {
                // For example, 400x300 with MaxTabHeight 40 gives 400x260.
                return m_BGSize - new Vector2(0, m_MaxTabHeight);
            }

            return m_BGSize;
        }
    }

    /// <summary>
    /// Gets the tab buttons.
    /// </summary>
    /// <value>The tab buttons.</value>
    public List<GUITouchButton> TabButtons { get { return m_TabButtons; } }

    /// <summary>
    /// The m_ integrate sprite manager.
    /// </summary>
    private bool m_IntegrateSM;

    /// <summary>
    /// Gets or sets a value indicating whether we should integrate sprite manager.  If true will look for preexisting main
    ///  sprite manager instead of creating it.  Also, assume if flag set, component lifetime is shortened to client.
    /// </summary>
    /// <value><c>true</c> if should integrate sp; otherwise, <c>false</c>.</value>
    public bool IntegrateSM { get { return m_IntegrateSM; } set { m_IntegrateSM = value; } }

    /// <summary>
    /// The m_ ref cam.
    /// </summary>
    private Camera m_RefCam;

    /// <summary>
    /// Gets or sets the reference camera in case we need it.
    /// </summary>
    /// <value>The reference camera.</value>
    public Camera RefCam { get { return m_RefCam; } set { m_RefCam = value; } }

    #endregion

    /// <summary>
    /// De-inits this instance.
    /// </summary>
	public void DeInit()
	{
		// The null checks let this run before Start has created the panel and tabs.
		if (m_Panel != null)
		{
			m_Panel.DeInit();
		}
		if (m_Tabs != null)
		{
			m_Tabs.DeInit();
		}
	}

    /// <summary>
    /// Hides all sprites.
    /// </summary>
    public void HideAll()
    {
        m_Panel.Hidden = true;
        m_Tabs.Hidden = true;
    }

    /// <summary>
    /// Shows all sprites.
    /// </summary>
    public virtual void ShowAll()
    {
        m_Panel.Hidden = false;
        m_Tabs.Hidden = false;
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="TabbedPanel"/> is disabled.
    /// </summary>
    /// <value><c>true</c> if disabled; otherwise, <c>false</c>.</value>
    public bool Disabled { get { return m_Disabled; } set { m_Disabled = value; } }

    /// <summary>
    /// Initializes this instance.
    /// </summary>
    private void Start()
    {
        if (sm_main == null)
        {
            // A new manager is created only when none was assigned before Start.
            sm_main = NNAIGUI.CreateSpriteManager(
                "SM: Frame",
                "lo_ui_menus_sprite",
                gameObject,
                customShader,
                renderQueue);
        }

        // A zero size means the background falls back to half the screen size.
        if (m_BGSize == Vector2.zero)
        {
            m_BGSize = GameManager.instance.HalfScreenSize;
        }
        
        // This replaces any m_Tabs assigned beforehand.
        m_Tabs = NNAIGUI.SetupTabGroup("TabGroup",
            gameObject,
            m_NumTabs,
            m_TabLabels,
            m_NormalTabScaleFactor,
            m_MaxTabHeight,
            m_BGSize,
            m_PanelOffset,
            kDepth,
            renderQueue);

        // Both tab group sprite managers receive sm_main.
        m_Tabs.SM = sm_main;
        m_Tabs.SM_BG = sm_main;

        m_Tabs.debug_offset = debug_offset;

        // The panel takes the tab group's size minus the tab strip and is centred half a tab
        // lower, so it sits under the tabs. For example, 400x300 with 40-high tabs gives 400x260
        // at offset.y - 20. The m_Tabs values are used, not m_BGSize.
        m_Panel = NNAIGUI.SetupFlowerPanel("Panel",
            gameObject,
            new Vector2(m_Tabs.m_BGSize.x, m_Tabs.m_BGSize.y - m_Tabs.m_TabSize.y),
            new Vector3(m_PanelOffset.x, m_PanelOffset.y - m_Tabs.m_TabSize.y/2f, kDepth),
            renderQueue);

        // These are copied once at Start, so IntegrateSM and HasTop must be set before then.
        m_Panel.IntegrateSM = m_IntegrateSM;

        m_Panel.SMMain = sm_main;
        m_Panel.HasTop = m_HasTop;

        // This is the width of one tab, e.g. 400 / 4 = 100. With zero tabs it is infinite, but the
        // loop below does not run then.
        float temp_panel_stretch_factor = m_Tabs.m_BGSize.x / m_Tabs.m_NumTabs;

        m_TabButtons = new List<GUITouchButton>(m_Tabs.m_NumTabs);
        // m_TabLabels must hold at least m_NumTabs entries, or m_TabLabels[i] throws.
        for (int i = 0; i < m_NumTabs; ++i)
        {
            GUITouchButton element = null;
            // A lot of fussing to get the results we want...lots of hard code...
            // Assume: each tab button is equal width and normalTabFactor * tabSize is the default shown size
            var tab_button_size = new Vector3(temp_panel_stretch_factor, m_Tabs.m_TabSize.y * (1f - m_NormalTabScaleFactor), 0f);

            // The center of the total panel...(not including tabs
            Vector2 screenPos =
                    new Vector2(m_Panel.m_PanelBGOffset.x - m_Panel.m_BGSize.x / 2f, m_Panel.m_PanelBGOffset.y + m_Panel.m_BGSize.y / 2f);

            // The start is the panel's top-left corner. This moves to the centre of tab i, raised
            // by half the tab height minus half the scaled button height.
            screenPos.x += i * tab_button_size.x + tab_button_size.x / 2f;
            screenPos.y += m_Tabs.m_TabSize.y / 2f - (tab_button_size.y * m_NormalTabScaleFactor) / 2f;
            // This converts from centred screen units to 0..1 coordinates, e.g. with ScreenSize.x
            // 1024, x -512 becomes 0 and x 0 becomes .5.
            screenPos.x = screenPos.x / GameManager.instance.ScreenSize.x + .5f;
            screenPos.y = screenPos.y / GameManager.instance.ScreenSize.y + .5f;
			
			// ipad adjustments...
			if (!GameManager.instance.iPhoneAspect)
			{
				// On non-iPhone aspects x is recomputed from scratch and only y keeps the earlier
				// result. ScreenSize.x cancels out, so one slot is BGSize.x / (NumTabs *
				// ScreenSize.y * Screen.width / Screen.height). For example, a 2048x1536 screen,
				// ScreenSize.y 768, BG width 960 and 4 tabs give a slot of 960/4096 ≈ .234. Tab 0
				// is then at .117 + .02 = .137.
				float ipad_adjust = .02f;
				screenPos.x = m_Panel.m_BGSize.x / (m_Tabs.m_NumTabs * GameManager.instance.ScreenSize.x *
					Screen.width / GameManager.instance.ScreenSize.x * GameManager.instance.ScreenSize.y / Screen.height) / 2f + ipad_adjust;
				screenPos.x += i * m_Panel.m_BGSize.x / (m_Tabs.m_NumTabs * GameManager.instance.ScreenSize.x * Screen.width /
					GameManager.instance.ScreenSize.x * GameManager.instance.ScreenSize.y / Screen.height);
			}

            if (debug_offset > 0)
            {
                screenPos.y += debug_offset / GameManager.instance.ScreenSize.y;
            }

            // Position and size are passed in 0..1 screen units.
            element = NNAIGUI.AddTouchButton("Touch Button:Tab #" + i, gameObject, m_TabLabels[i], Color.white,
                0, .5f, Vector2.one, screenPos, -100,
                new Vector2(tab_button_size.x / GameManager.instance.ScreenSize.x, tab_button_size.y / GameManager.instance.ScreenSize.y) ,
								GUITouchButton.Anchor.Center);

            // touchSize stays in screen units; the label width below depends on it.
            element.touchSize = tab_button_size;

            element.IsTab = true;

            if (StringDB.instance.IsEFIGS())
            {
                // The label fits inside the button minus both frame edges and 2 more units.
                element.m_LabelMaxWidth = element.touchSize.x - FlowerPanel.FrameThickness * 2 - 2;
                element.ShrinkToFit = true;
                element.LabelSTMParent = sm_main.transform;
                if (m_RefCam != null)
                {
                    element.RefCam = m_RefCam;
                }
            }

            m_TabButtons.Add(element);
        }
    }

    /// <summary>
    /// Sets the tab to newly active tab.  Normally tab buttons do this.  Add a call if tab switch is required...
    /// </summary>
    /// <param name="index">Index.</param>
    public void SetTab(int index)
    {
        // This sets the tab group's current tab, which Update reads, not this class's CurrentTab.
        m_Tabs.CurrentTab = index;
    }

    /// <summary>
    /// Registers touch...
    /// </summary>
	private void Update()
	{
        // While disabled, neither presses nor label colours are processed, so labels keep their
        // last state.
        if (m_Disabled)
        {
            return;
        }

        // FindAll copies the pressed buttons before ForEach runs. If several are pressed in one
        // frame, the last in list order becomes the current tab, and the loop below turns the
        // others inactive again.
        m_TabButtons.FindAll(gb => GUITouchButton.Pressed(gb)).ForEach(delegate(GUITouchButton gb)
		{
			int index = m_TabButtons.FindIndex(o => o == gb);
			
			gb.m_LabelColor = m_ActiveColor;
			m_Tabs.CurrentTab = index;
			
			if (StringDB.instance.IsEFIGS())
			{
				gb.LabelSTM.CharacterSize = gb.LabelSTM.MaxCharacterSize;
			}
		});

		// The current tab's label is never recoloured here. It keeps its creation colour (white,
		// equal to m_ActiveColor) until another tab is pressed.
		for (int i = 0; i < m_TabButtons.Count; i++)
		{
			if (m_Tabs.CurrentTab != i)
			{
				m_TabButtons[i].m_LabelColor = m_InactiveColor;
				
				if (StringDB.instance.IsEFIGS())
				{
					// Inactive labels are drawn at 80% of the size that pressed labels get.
					m_TabButtons[i].LabelSTM.CharacterSize = m_TabButtons[i].LabelSTM.MaxCharacterSize * 0.8f;
				}
			}
		}
	}
}
