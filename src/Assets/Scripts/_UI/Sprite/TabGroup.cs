/*
 * Builds a row of tabs above a panel out of sprites, then keeps the tab for CurrentTab drawn
 * raised and the others drawn lowered. Start reads texture rects from UIData and works out the tab
 * width. It then builds two copies of every tab, one short inactive copy and one active copy, each
 * with frame corners, sides and a faint background; the active copies also get a glow outline.
 * Each Update shows only the current tab's active copy and the other tabs' inactive copies, and
 * stretches two horizontal bars from the current tab out to the panel edges. Callers set
 * CurrentTab and poll Changed to consume the change. m_NumTabs must be positive before Start and
 * before CurrentTab is set, because both divide by it.
 */
using UnityEngine;
using System.Collections.Generic;

public class TabGroup : MonoBehaviour
{
	public static readonly float DEFAULT_DEPTH = -65.0f;
	protected float m_kDepth_Background = DEFAULT_DEPTH;
	protected float m_kDepth_Frame = DEFAULT_DEPTH - 10.0f;
	/// <summary>
	/// Setting the depth moves the frame depth with it, keeping it 10 units below the background.
	/// </summary>
	public float kDepth
	{
		get
		{
			return m_kDepth_Background;
		}
		set
		{
			m_kDepth_Background = value;
			m_kDepth_Frame = value - 10.0f;
		}
	}

	private float kDepth_Background
	{
		get
		{
			return m_kDepth_Background;
		}
	}
	/// <summary>
	/// Depths step down 4 units per layer from the background: with the default -65, inactive
	/// frames sit at -69, active frames at -73 and glow at -77.
	/// </summary>
	private float kDepth_Inactive
	{
		get
		{
			return m_kDepth_Background - 4;
		}
	}
	private float kDepth_Active
	{
		get
		{
			return m_kDepth_Background - 8;
		}
	}
	private float kDepth_Glow
	{
		get
		{
			return m_kDepth_Background - 12;
		}
	}

	/// <summary>
	/// White at 40% alpha, so tab backgrounds tint only faintly.
	/// </summary>
	private Color m_BGColor = new Color( 1.0f, 1.0f, 1.0f, 0.4f );

	// Layout:
	// - Two sets of tabs, one active and one inactive

	protected GameObject m_Client;
	private SpriteManager sm_main = null;
	private SpriteManager sm_bg = null;

	public GameObject Client
	{
		get { return m_Client; }
		set { m_Client = value; }
	}
	public SpriteManager SM
	{
		get { return sm_main; }
		set { sm_main = value; }
	}
	public SpriteManager SM_BG
	{
		get { return sm_bg; }
		set { sm_bg = value; }
	}

	protected string[] m_TabNames = null;

	protected bool m_HasTop = true;

	/// <summary>
	/// Each rect array is read as [0] = texture position and [1] = size; [1] is also passed as the
	/// sprite's on-screen size, so these pieces draw at one unit per pixel.
	/// </summary>
	protected Vector2[] m_TLData = null;
	protected Vector2[] m_TRData = null;
	protected Vector2[] m_BLData = null;
	protected Vector2[] m_BRData = null;
	protected Vector2[] m_TData = null;
	protected Vector2[] m_RData = null;
	protected Vector2[] m_BData = null;
	protected Vector2[] m_LData = null;

	protected Vector2[] m_iTLData = null;
	protected Vector2[] m_iTRData = null;
	protected Vector2[] m_iTData = null;
	protected Vector2[] m_iLData = null;
	protected Vector2[] m_iRData = null;

	protected Vector2[] m_gTData = null;
	protected Vector2[] m_gRData = null;
	protected Vector2[] m_gBData = null;
	protected Vector2[] m_gLData = null;

	protected Vector2[] m_gTLData = null;
	protected Vector2[] m_gTRData = null;
	protected Vector2[] m_gBLData = null;
	protected Vector2[] m_gBRData = null;

	protected Sprite m_BG = null;

	protected Sprite m_TopLeft = null;
	protected Sprite m_TopRight = null;
	protected Sprite m_BottomRight = null;
	protected Sprite m_BottomLeft = null;

	protected GameObject m_TopSectionObj = null;
	protected GameObject m_RightSectionObj = null;
	protected GameObject m_BottomSectionObj = null;
	protected GameObject m_LeftSectionObj = null;

	protected Sprite m_TopSprite = null;
	protected Sprite m_LeftSprite = null;
	protected Sprite m_RightSprite = null;
	protected Sprite m_BottomSprite = null;

	protected bool m_Hidden = false;

	protected Vector2 m_Offset_TL = Vector2.zero;
	protected Vector2 m_Offset_TR = Vector2.zero;

	/// <summary>
	/// Multiplied by the 22-unit frame block, this trims 3.85 units off the background so it sits
	/// inside the frame.
	/// </summary>
	protected const float m_FrameIndent = 0.175f;
	public Vector2 m_BGSize = Vector2.zero;
	public Vector2 m_TabSize = Vector2.zero;
	public int m_NumTabs = 0;

	/// <summary>
	/// Inactive tabs are shorter by this fraction of the tab height: with the default height of 100
	/// they lose 25 units.
	/// </summary>
	public float m_NormalTabFactor = 0.25f;
	private float m_NormalTabHeightDiff;

	public Vector2 m_PanelOffset = Vector2.zero;
	/// <summary>
	/// A position in the menu texture, shifted by one on both axes in Start and sampled with a 1x1
	/// size for the tab backgrounds.
	/// </summary>
	Vector2 m_BGData = Vector2.zero;
	public int renderQueue = 3000;

	Vector2 m_FrameBlockSize = new Vector2( 22, 22 );
	Vector2 m_FrameThinBlockSize = new Vector2( 5, 5 );
	Vector2 m_TabOffset = Vector2.zero;
	/// <summary>
	/// -1 never matches a real tab, so the next SetHBarSizes recomputes the bars; ShowAll resets it
	/// to -1 for the same reason.
	/// </summary>
	int m_LastTab = -1;
	const float m_Gap = 2.0f;
	public int debug_offset = 0;

	public string[] TabNames
	{
		get { return m_TabNames; }
		set { m_TabNames = value; }
	}

	public Sprite BG
	{
		get { return m_BG; }
	}

	public float FrameIndent
	{
		get { return m_FrameIndent; }
	}

	public bool HasTop
	{
		get { return m_HasTop; }
	}

	public bool Hidden
	{
		get { return m_Hidden; }
		// HideAll and ShowAll update m_Hidden themselves; setting the same value again does
		// nothing.
		set
		{
			if( value != m_Hidden )
			{
				if( value )
					HideAll();
				else
					ShowAll();
			}
		}
	}

	private int m_CurrentTab = 0;
	public int CurrentTab
	{
		get { return m_CurrentTab; }
		// Wraps one span either side of the range: with 4 tabs, -1 becomes 3 and 4 becomes 0.
		// Values below -m_NumTabs stay negative, and SetHidden then ignores them.
		set
		{
			int fix = (value + m_NumTabs) % m_NumTabs;

			if (fix != m_CurrentTab)
			{
				m_CurrentTab = fix;
				m_TabChanged = true;
			}
		}
	}

	private bool m_TabChanged = false;
	public bool TabChanged
	{
		get { return m_TabChanged; }
		set { m_TabChanged = value; }
	}

	public List< SpriteTab > m_ActiveTabs;
	public List< SpriteTab > m_InactiveTabs;
	public string customShader;
	private Sprite m_LeftActiveHBar;
	private Sprite m_RightActiveHBar;


	/// <summary>
	/// Reads and clears the change flag in one step. While the group is hidden the flag stays set,
	/// so the change is reported once the group is shown again.
	/// </summary>
	public static bool Changed( TabGroup tGroup )
	{
		bool result = false;
		if( !tGroup.Hidden && tGroup.TabChanged )
		{
			tGroup.TabChanged = false;
			result = true;
		}

		return result;
	}

	public virtual void DeInit()
	{
		PerformDeInit();
	}

	protected virtual void PerformDeInit()
	{
		m_ActiveTabs.ForEach(o => o.DeInit() );
		m_InactiveTabs.ForEach(o => o.DeInit() );
	}

	/// <summary>
	/// Needs Start to have run first, because the tab lists and bars are created there.
	/// </summary>
	protected virtual void HideAll()
	{
		m_ActiveTabs.ForEach(o => o.Hide(true) );
		m_InactiveTabs.ForEach(o => o.Hide(true) );
		m_LeftActiveHBar.hidden = true;
		m_RightActiveHBar.hidden = true;
		m_Hidden = true;
	}

	/// <summary>
	/// The bars stay hidden here; resetting m_LastTab makes the next Update unhide and resize them
	/// for the current tab.
	/// </summary>
	protected virtual void ShowAll()
	{
		m_ActiveTabs.ForEach(o => o.Hide(false) );
		m_InactiveTabs.ForEach(o => o.Hide(false) );
		m_LastTab = -1;
		m_Hidden = false;
	}

	protected virtual void Start()
	{
		// Sprite managers are only created when none were assigned. The background manager is
		// parented under the main manager's object.
		if( sm_main == null )
		{
			if(string.IsNullOrEmpty(customShader)) customShader = "LiftOff/Sprite/Simple";
			sm_main = NNAIGUI.CreateSpriteManager( "SM: Flower Panel", "lo_ui_texture", gameObject, customShader, renderQueue );
		}
		if( sm_bg == null )
			sm_bg = NNAIGUI.CreateSpriteManager( "SM: BG", "lo_ui_menus_sprite", sm_main.gameObject, "LiftOff/Sprite/VertexColorBlend", renderQueue );

		// A zero size defaults to half the screen in each axis.
		if( m_BGSize == Vector2.zero )
			m_BGSize = new Vector2( GameManager.instance.ScreenSize.x * 0.5f, GameManager.instance.ScreenSize.y * 0.5f );

		m_TLData = UIData.instance.ShellTexData("active_top_left" );
		m_TRData = UIData.instance.ShellTexData("active_top_right");
		m_BLData = UIData.instance.ShellTexData("active_bottom_left");
		m_BRData = UIData.instance.ShellTexData("active_bottom_right");
		m_TData = UIData.instance.ShellTexData("active_top");
		m_RData = UIData.instance.ShellTexData("active_right");
		m_BData = UIData.instance.ShellTexData("active_bottom");
		m_LData = UIData.instance.ShellTexData("active_left");
		
		m_gTLData = UIData.instance.ShellTexData("glow_top_left");
		m_gTRData = UIData.instance.ShellTexData("glow_top_right");
		m_gBLData = UIData.instance.ShellTexData("glow_bottom_left");
		m_gBRData = UIData.instance.ShellTexData("glow_bottom_right");
		m_gTData = UIData.instance.ShellTexData("glow_top");
		m_gRData = UIData.instance.ShellTexData("glow_right");
		m_gBData = UIData.instance.ShellTexData("glow_bottom");
		m_gLData = UIData.instance.ShellTexData("glow_left");

		// Widens the side and edge rects to a full frame block. For the right and bottom rects the
		// position moves back by the growth, so position + size stays the same: with [1].x = 10,
		// [0].x moves 12 left and the width becomes 22.
		m_TData[1].y = m_FrameBlockSize.y;
		m_LData[1].x = m_FrameBlockSize.x;
		m_RData[0].x -= m_FrameBlockSize.x - m_RData[1].x;
		m_RData[1].x = m_FrameBlockSize.x;
		m_BData[0].y -= m_FrameBlockSize.y - m_BData[1].y;
		m_BData[1].y = m_FrameBlockSize.y;

		m_iTLData = UIData.instance.ShellTexData("inactive_top_left");
		m_iTRData = UIData.instance.ShellTexData("inactive_top_right");

		m_iTData = UIData.instance.ShellTexData("inactive_top");
		m_iLData = UIData.instance.ShellTexData("inactive_left");
		m_iRData = UIData.instance.ShellTexData("inactive_right");

		m_iTData[1].y = m_FrameBlockSize.y;
		m_iLData[1].x = m_FrameBlockSize.x;
		m_iRData[0].x -= m_FrameBlockSize.x - m_iRData[1].x;
		m_iRData[1].x = m_FrameBlockSize.x;


		// With the default background size on an 1600-wide screen and 4 tabs, each tab is 800 / 4
		// = 200 wide; a zero height becomes 100.
		if( m_TabSize.x == 0 )
			m_TabSize.x = m_BGSize.x / m_NumTabs;
		if( m_TabSize.y == 0 )
			m_TabSize.y = 100;

		m_NormalTabHeightDiff = m_TabSize.y * m_NormalTabFactor;
		
		// Top-left corner of the background relative to the panel centre, before m_PanelOffset is
		// added.
		m_TabOffset = new Vector2( -m_BGSize.x * 0.5f, m_BGSize.y * 0.5f );

		if( debug_offset > 0 )
			m_TabOffset.y += debug_offset;

		m_BGData = UIData.instance.ShellTexPos("blackbar_options");
		m_BGData += Vector2.one;

		// Both lists are filled in index order, so index i names the same tab position in both;
		// Update and SetHidden rely on this.
		m_ActiveTabs = new List<SpriteTab>( m_NumTabs );
		m_InactiveTabs = new List<SpriteTab>( m_NumTabs );

		// Construct Tabs 
		for( int i = 0; i < m_NumTabs; ++i )
		{
			SpriteTab data = new SpriteTab();
			Build( i, false, ref data );
			m_InactiveTabs.Add( data );
		}

		for( int i = 0; i < m_NumTabs; ++i )
		{
			SpriteTab data = new SpriteTab();
			Build( i, true, ref data );
			m_ActiveTabs.Add( data );
		}

		//Add Horizontal bar between active tabs
		m_LeftActiveHBar = NNAIGUI.AddSprite(
			"Left Top Horiz Bar",
			sm_main,
			gameObject,
			new Vector2( m_BData[0].x, m_BData[0].y ),
			new Vector2( m_BData[1].x, m_BData[1].y ),
			new Vector3( m_PanelOffset.x - m_TabSize.x, m_PanelOffset.y + ( m_BGSize.y * 0.5f - m_TabSize.y ), kDepth_Active ),
            new Vector2(m_BData[1].x, m_BData[1].y),
            false
		);
		// The bars start hidden. Because m_LastTab is -1, the first Update replaces these sizes
		// and positions and decides which bar to show.
		m_LeftActiveHBar.hidden = true;

		m_RightActiveHBar = NNAIGUI.AddSprite(
			"Right Top Horiz Bar",
			sm_main,
			gameObject,
			new Vector2( m_BData[0].x, m_BData[0].y ),
			new Vector2( m_BData[1].x, m_BData[1].y ),
			new Vector3( m_PanelOffset.x + m_TabSize.x, m_PanelOffset.y + ( m_BGSize.y * 0.5f - m_TabSize.y ), kDepth_Active ),
            new Vector2(m_BData[1].x, m_BData[1].y),
            false
		);
		m_RightActiveHBar.hidden = true;


		// Active-tab glows start hidden; the MOGA fade methods bring them in.
		m_ActiveTabs.ForEach( o => { o.MogaHideAnimGlow(true); });
	}

	/// <summary>
	/// Corners must come before sides, because ConstructPanelSides measures from the TopLeft and
	/// TopRight sprites. The glow builds its own corners.
	/// </summary>
	protected virtual void Build( int num, bool active, ref SpriteTab tabData )
	{
		ConstructPanelBG( num, active, ref tabData );
		ConstructPanelCorners( num, active, ref tabData );
		ConstructPanelSides( num, active, ref tabData );
		ConstructPanelGlow (num, active, ref tabData, 1.5f);
	}

	/// <summary>
	/// Tab 0, 800x400 background, 200x100 tabs, no panel offset: the active centre is (-300,150)
	/// and the size is (196.15,94.15). The inactive centre drops to y 137.5 with height 75, so both
	/// copies share the bottom edge y 100 and the inactive top is 25 lower.
	/// </summary>
	protected virtual void ConstructPanelBG( int num, bool active, ref SpriteTab tabData )
	{
		Vector2 effectiveTabSize = m_TabSize;

		if (!active) effectiveTabSize.y -= m_NormalTabHeightDiff;

		Vector3 pos = GetTabOffset( TabAnchor.TOPLEFT, num ) + new Vector2( effectiveTabSize.x * 0.5f, -effectiveTabSize.y * 0.5f );
		pos.z = kDepth_Background;

		if (!active) pos.y -= m_NormalTabHeightDiff;

		Vector2 size = new Vector2(
			effectiveTabSize.x - m_FrameIndent * m_FrameBlockSize.x,
			effectiveTabSize.y - m_FrameIndent * m_FrameBlockSize.y - m_Gap
		);

		Vector2 newpos = pos;

		newpos.y -= m_FrameIndent * m_FrameBlockSize.y * 0.5f + m_Gap * 0.5f;
																			
		tabData.BG = NNAIGUI.AddSprite( string.Format( "{0} [Tab#{1}] BG", active ? "Active" : "Inactive", num ), sm_bg, gameObject, m_BGData, Vector2.one, newpos, size );
		tabData.BG.SetColor( m_BGColor );
	}

	/// <summary>
	/// Corner y is pinned half a block below the panel's top edge for every tab. The first tab's
	/// left corner snaps to the panel's left edge, and the last tab's right corner snaps to the
	/// right edge.
	/// </summary>
	protected virtual void ConstructPanelCorners( int num, bool active, ref SpriteTab tabData )
	{
		Vector2[] tl = active ? m_TLData : m_iTLData;
		Vector2[] tr = active ? m_TRData : m_iTRData;

		float colOffset = m_TabSize.x * num;
		Vector2 topLeft = m_TabOffset + new Vector2( colOffset + 1.0f, -1.0f );
		Vector2 topRight = m_TabOffset + new Vector2( colOffset + m_TabSize.x, -1.0f );

		Vector2 TLpos = topLeft + m_PanelOffset + new Vector2( m_FrameBlockSize.x * 0.5f, -m_FrameBlockSize.y * 0.5f );
		Vector2 TRpos = topRight + m_PanelOffset + new Vector2( -m_FrameBlockSize.x * 0.5f, -m_FrameBlockSize.y * 0.5f );

		TLpos.y = m_PanelOffset.y + (m_BGSize.y*0.5f - m_FrameBlockSize.y*0.5f);
		TRpos.y = TLpos.y;

		if( num == 0 )
		{
			// The first tab starts at the panel's left edge
			TLpos = m_PanelOffset + new Vector2( -m_BGSize.x * 0.5f + m_FrameBlockSize.x * 0.5f, m_BGSize.y * 0.5f - m_FrameBlockSize.y * 0.5f );
			TRpos = TLpos + new Vector2( m_TabSize.x - m_FrameBlockSize.x, 0.0f );
		}
		else if( num == m_NumTabs - 1 )
		{
			// The last tab ends at the panel's right edge
			TRpos = m_PanelOffset + new Vector2( m_BGSize.x * 0.5f - m_FrameBlockSize.x * 0.5f, m_BGSize.y * 0.5f - m_FrameBlockSize.y * 0.5f );
		}

		// Inactive corners drop by the same height difference as the background.
		if( !active )
		{
			TLpos.y -= m_NormalTabHeightDiff;
			TRpos.y -= m_NormalTabHeightDiff;
		}

		float depth = active ? kDepth_Active : kDepth_Inactive;

		tabData.TopLeft = NNAIGUI.AddSprite( string.Format( "{0} [Tab#{1}] Top-Left", active ? "Active" : "Inactive", num ), sm_main, gameObject, tl[0], tl[1], new Vector3( TLpos.x, TLpos.y, depth ), tl[1] );
		tabData.TopRight = NNAIGUI.AddSprite( string.Format( "{0} [Tab#{1}] Top-Right", active ? "Active" : "Inactive", num ), sm_main, gameObject, tr[0], tr[1], new Vector3( TRpos.x, TLpos.y, depth ), tr[1] );
	}

	protected virtual void ConstructPanelSides( int num, bool active, ref SpriteTab tabData )
	{
		Vector2[] l = active ? m_LData : m_iLData;
		Vector2[] r = active ? m_RData : m_iRData;
		Vector2[] t = active ? m_TData : m_iTData;

		Vector2 topLeftPos = tabData.TopLeft.offset;
		float depth = active ? kDepth_Active : kDepth_Inactive;

		// Distance from the bottom of the top-left corner sprite down to the tab's bottom edge.
		// With the corner centre at y 189, corner height 22 and tab bottom at 100, this gives 78,
		// so the side centres at 139.
		float height = tabData.TopLeft.offset.y - tabData.TopLeft.height * 0.5f - GetTabOffset( TabAnchor.BOTTOMLEFT, num ).y;

		// Left
		Vector3 lpos = new Vector3( tabData.TopLeft.offset.x, tabData.TopLeft.offset.y - tabData.TopLeft.height * 0.5f - height * 0.5f, depth );
		Vector2 lsize = new Vector2( l[1].x, height );

		// Inactive sides grow 0.8 and move up 0.4, so the bottom stays put and the top reaches 0.8
		// higher. Active sides after the first lose one block at the bottom to make room for the
		// linking bottom corner.
		if( !active )
		{
			lsize.y += 0.8f;
			lpos.y += 0.4f;
		}
		else if( num > 0 )
		{
			lsize.y -= m_FrameBlockSize.y;
			lpos.y += m_FrameBlockSize.y * 0.5f;
		}

		tabData.Left = NNAIGUI.AddSprite(
			string.Format( "{0} [Tab#{1}] Left", active ? "Active" : "Inactive", num ),
			sm_main, gameObject,
			new Vector2( l[0].x, l[0].y ), new Vector2( l[1].x, l[1].y ),
			lpos,
			lsize
		);

		// Right
		Vector3 rpos = new Vector3( tabData.TopRight.offset.x, tabData.TopRight.offset.y - tabData.TopRight.height * 0.5f - height * 0.5f, depth );
		Vector2 rsize = new Vector2( r[1].x, height );
		// Only active tabs that have a right-hand neighbour lose a block at the bottom for the
		// linking corner.
		if( active && num < m_NumTabs - 1 )
		{
			rsize.y -= m_FrameBlockSize.y;
			rpos.y += m_FrameBlockSize.y * 0.5f;
		}
		tabData.Right = NNAIGUI.AddSprite(
			string.Format( "{0} [Tab#{1}] Right", active ? "Active" : "Inactive", num ),
			sm_main, gameObject,
			new Vector2( r[0].x, r[0].y ), new Vector2( r[1].x, r[1].y ),
			rpos,
			rsize
		);

		// Top
		float effectiveTabWidth = GetTabOffset( TabAnchor.TOPRIGHT, num ).x - GetTabOffset( TabAnchor.TOPLEFT, num ).x - m_FrameBlockSize.x;
		Vector3 tpos = new Vector3( topLeftPos.x - m_FrameBlockSize.x * 0.5f + m_TabSize.x * 0.5f, topLeftPos.y, depth );
		tabData.Top = NNAIGUI.AddSprite(
			string.Format( "{0} [Tab#{1}] Top", active ? "Active" : "Inactive", num ),
			sm_main, gameObject,
			new Vector2( t[0].x, t[0].y ), new Vector2( t[1].x, t[1].y ),
			tpos,
			new Vector2( effectiveTabWidth, t[1].y )
		);

		if( active )
		{
			// Active panels have extra corners at the bottom
			// to link to the neighbouring panels
			Vector3 BLpos = new Vector3( tabData.Left.offset.x, tabData.Left.offset.y - tabData.Left.height * 0.5f - m_BLData[1].y * 0.5f, kDepth_Active );
			// Moves the corner left by its width minus the thin block, so it reaches out toward
			// the neighbouring tab. It is drawn with the bottom-right rect, and the right-hand
			// corner below uses the bottom-left rect.
			BLpos.x += -m_BLData[1].x + m_FrameThinBlockSize.x;
			if( num != 0 )
			{
				tabData.BottomLeft = NNAIGUI.AddSprite(
					string.Format( "Active [Tab#{0}] Bottom-Left", num ),
					sm_main, gameObject,
					new Vector2( m_BRData[0].x, m_BRData[0].y ), new Vector2( m_BRData[1].x, m_BRData[1].y ),
					BLpos,
					new Vector2( m_BRData[1].x, m_BRData[1].y )
				);
			}

			Vector3 BRpos = new Vector3( tabData.Right.offset.x, tabData.Right.offset.y - tabData.Right.height * 0.5f - m_BRData[1].y * 0.5f, kDepth_Active );
			BRpos.x += m_BRData[1].x - m_FrameThinBlockSize.x;
			if( num != m_NumTabs - 1 )
			{
				tabData.BottomRight = NNAIGUI.AddSprite(
					string.Format( "Active [Tab#{0}] Bottom-Right", num ),
					sm_main, gameObject,
					new Vector2( m_BLData[0].x, m_BLData[0].y ), new Vector2( m_BLData[1].x, m_BLData[1].y ),
					BRpos,
					new Vector2( m_BLData[1].x, m_BLData[1].y )
				);
			}
		}
	}

	/// <summary>
	/// Visibility is reapplied every frame, so direct changes to tab sprites elsewhere are
	/// overwritten while the group is shown.
	/// </summary>
	private void Update()
	{
		if( m_Hidden )
			return;
		if( m_ActiveTabs != null )
		{
			// Empty lists would leave no tab for SetHidden to exempt.
			if( m_ActiveTabs.Count < 1 ||
				m_InactiveTabs.Count < 1 )
				return;
		}

		// Active list: only the current tab is shown. Inactive list: every tab except the current
		// one is shown.
		SetHidden( m_ActiveTabs, m_CurrentTab, true );
		SetHidden( m_InactiveTabs, m_CurrentTab, false );

		SetHBarSizes();
		if(GameManager.UseMogaMenus())
			m_ActiveTabs.ForEach( o => { o.MogaFadeUpdate(); });
	}

	/// <summary>
	/// Runs only when the tab differs from the last one handled. Each bar spans from the current
	/// tab to one panel edge.
	/// </summary>
	private void SetHBarSizes()
	{
		if( m_LastTab != m_CurrentTab )
		{
			bool isFirstTab = m_CurrentTab == 0;
			bool isLastTab = m_CurrentTab == m_NumTabs - 1;

			m_LeftActiveHBar.hidden = isFirstTab;
			m_RightActiveHBar.hidden = isLastTab;

			// A fixed row 11 units above the tab bottoms (twice the 5-unit thin block, plus 1).
			float hBarY = GetTabOffset( TabAnchor.BOTTOMLEFT, 0 ).y + m_FrameThinBlockSize.y * 2 + 1;

			if( !isFirstTab )
			{
				Vector2 firstTabBotLeft = GetTabOffset( TabAnchor.BOTTOMLEFT, 0 );
				Vector2 currentTabBotLeft = GetTabOffset( TabAnchor.BOTTOMLEFT, m_CurrentTab );
				// With 200-wide tabs and current tab 2, the bar is 400 wide, centred at x -200
				// from the left edge at -400.
				float barWidth = ( currentTabBotLeft.x - firstTabBotLeft.x );

				m_LeftActiveHBar.SetSize( barWidth, m_LeftActiveHBar.height, SpriteManager.SPRITE_PLANE.XY );
				m_LeftActiveHBar.SetOffset( new Vector3( firstTabBotLeft.x + barWidth * 0.5f, hBarY, kDepth_Active ) );
			}

			if( !isLastTab )
			{
				Vector2 current = GetTabOffset( TabAnchor.BOTTOMRIGHT, m_CurrentTab );
				Vector2 last = GetTabOffset( TabAnchor.BOTTOMRIGHT, m_NumTabs - 1 );
				// With 4 tabs and current tab 1, this runs from x 0 to 400: 400 wide, centred at
				// 200.
				float barWidth = ( last.x - current.x );

				m_RightActiveHBar.SetSize( barWidth, m_RightActiveHBar.height, SpriteManager.SPRITE_PLANE.XY );
				m_RightActiveHBar.SetOffset( new Vector3( current.x + barWidth * 0.5f, hBarY, kDepth_Active ) );
			}

			m_LastTab = m_CurrentTab;
		}
	}

	/// <summary>
	/// Passes status to every entry except exemptIndex, which gets the opposite. An out-of-range
	/// index leaves every entry unchanged.
	/// </summary>
	private void SetHidden( List<SpriteTab> list, int exemptIndex, bool status )
	{
		if( exemptIndex < 0 || exemptIndex >= list.Count )
			return;
		for( int i = 0; i < list.Count; ++i )
		{
			if( i != exemptIndex )
				list[ i ].Hide( status );
		}

		list[ exemptIndex ].Hide( !status );
	}

	private Vector2 GetTabOffset( TabAnchor anchor, int tab )
	{
		// Centre of tab cell `tab`, with cells laid left to right from the panel's left edge along
		// its top. Tab 0 of an 800x400 panel with 200x100 tabs centres at (-300,150).
		Vector2 center = new Vector2( -m_BGSize.x * 0.5f + m_TabSize.x * 0.5f + m_PanelOffset.x + m_TabSize.x * tab, m_BGSize.y * 0.5f - m_TabSize.y * 0.5f + m_PanelOffset.y );
		switch( anchor )
		{
			case TabAnchor.CENTER: return center;
			case TabAnchor.TOPLEFT: return center + new Vector2( -m_TabSize.x * 0.5f, m_TabSize.y * 0.5f );
			case TabAnchor.TOPRIGHT: return center + new Vector2( m_TabSize.x * 0.5f, m_TabSize.y * 0.5f );
			case TabAnchor.BOTTOMLEFT: return center + new Vector2( -m_TabSize.x * 0.5f, -m_TabSize.y * 0.5f );
			case TabAnchor.BOTTOMRIGHT: return center + new Vector2( m_TabSize.x * 0.5f, -m_TabSize.y * 0.5f );
			default: return Vector2.zero;
		}
	}

	private enum TabAnchor
	{
		CENTER,
		TOPLEFT,
		TOPRIGHT,
		BOTTOMLEFT,
		BOTTOMRIGHT
	}

	/// <summary>
	/// Only active tabs get a glow. Its corners use the same positions as the active frame corners,
	/// without the first/last-tab snapping.
	/// </summary>
	protected virtual void ConstructPanelGlow( int num, bool active, ref SpriteTab tabData, float scale = 1.5f  )
	{
		if( !active )
			return;

		Vector2[] tl = m_gTLData;
		Vector2[] tr = m_gTRData;

		float depth = kDepth_Glow;

		float colOffset = m_TabSize.x * num;
		Vector2 topLeft = m_TabOffset + new Vector2( colOffset + 1.0f, -1.0f );
		Vector2 topRight = m_TabOffset + new Vector2( colOffset + m_TabSize.x, -1.0f );


		Vector2 TLpos = topLeft + m_PanelOffset + new Vector2( m_FrameBlockSize.x * 0.5f, -m_FrameBlockSize.y * 0.5f );
		Vector2 TRpos = topRight + m_PanelOffset  + new Vector2( -m_FrameBlockSize.x * 0.5f, -m_FrameBlockSize.y * 0.5f );

		TLpos.y = m_PanelOffset.y + (m_BGSize.y*0.5f - m_FrameBlockSize.y*0.5f);
		TRpos.y = TLpos.y;

		tabData.TopLeftGlow = NNAIGUI.AddSprite(
			string.Format("{0} [Tab#{1}] Top-Left-Glow", "Glow", num),
			sm_main, gameObject,
			tl[0], tl[1],
			new Vector3(TLpos.x, TLpos.y, depth), tl[1] );
		tabData.TopRightGlow = NNAIGUI.AddSprite(
			string.Format("{0} [Tab#{1}] Top-Right-Glow", "Glow", num),
			sm_main, gameObject,
			tr[0], tr[1],
			new Vector3(TRpos.x, TLpos.y, depth), tr[1] );

		Vector2[] l = m_gLData;
		Vector2[] r = m_gRData;
		Vector2[] t = m_gTData;
		Vector2[] b = m_gBData;

		Vector2 topLeftPos = tabData.TopLeftGlow.offset;

		float height = tabData.TopLeftGlow.offset.y - tabData.TopLeftGlow.height * 0.5f - GetTabOffset( TabAnchor.BOTTOMLEFT, num ).y;

		// Left
		Vector3 lpos = new Vector3( tabData.TopLeftGlow.offset.x, tabData.TopLeftGlow.offset.y - tabData.TopLeftGlow.height * 0.5f - height * 0.5f, depth );
		Vector2 lsize = new Vector2( l[1].x, height );

		// Taking 24 off the height and moving the centre up 12 keeps the top fixed and raises the
		// bottom by 24.
		lsize.y-= m_FrameBlockSize.y+2;
		lpos.y += m_FrameBlockSize.y * 0.5f+1;

		tabData.LeftGlow = NNAIGUI.AddSprite(
			string.Format( "{0} [Tab#{1}] Left-Glow", "Glow", num ),
			sm_main, gameObject,
			new Vector2( l[0].x, l[0].y ), new Vector2( l[1].x, l[1].y ),
			lpos,
			lsize
		);

		// Right
		Vector3 rpos = new Vector3( tabData.TopRightGlow.offset.x, tabData.TopRightGlow.offset.y - tabData.TopRightGlow.height * 0.5f - height * 0.5f, depth );
		Vector2 rsize = new Vector2( r[1].x, height );
		{
			rsize.y -= m_FrameBlockSize.y+2;
			rpos.y += m_FrameBlockSize.y * 0.5f+1;
		}
		tabData.RightGlow = NNAIGUI.AddSprite(
			string.Format( "{0} [Tab#{1}] Right-Glow", "Glow", num ),
			sm_main, gameObject,
			new Vector2( r[0].x, r[0].y ), new Vector2( r[1].x, r[1].y ),
			rpos,
			rsize
		);

		// Top
		float effectiveTabWidth = GetTabOffset( TabAnchor.TOPRIGHT, num ).x - GetTabOffset( TabAnchor.TOPLEFT, num ).x - m_FrameBlockSize.x;
		Vector3 tpos = new Vector3( topLeftPos.x - m_FrameBlockSize.x * 0.5f + m_TabSize.x * 0.5f, topLeftPos.y, depth );
		tabData.TopGlow = NNAIGUI.AddSprite(
			string.Format( "{0} [Tab#{1}] Top", "Glow", num ),
			sm_main, gameObject,
			new Vector2( t[0].x, t[0].y ), new Vector2( t[1].x, t[1].y ),
			tpos,
			new Vector2( effectiveTabWidth, t[1].y )
		);

		// Placed half the right glow's height below that glow's bottom edge, using the same width
		// and centre x as the top glow.
		Vector3 bpos = new Vector3( topLeftPos.x - m_FrameBlockSize.x * 0.5f + m_TabSize.x * 0.5f, tabData.RightGlow.offset.y - tabData.RightGlow.height, depth );
		tabData.BottomGlow = NNAIGUI.AddSprite(
			string.Format( "{0} [Tab#{1}] Top", "Glow", num ),
			sm_main, gameObject,
			new Vector2( b[0].x, b[0].y ), new Vector2( b[1].x, b[1].y ),
			bpos,
			new Vector2( effectiveTabWidth, b[1].y ) );


		// The bottom corners line up with the side glows in x and with the bottom glow in y.
		Vector3 blpos = new Vector3( tabData.LeftGlow.offset.x, tabData.BottomGlow.offset.y , depth );

		tabData.BottomLeftGlow = NNAIGUI.AddSprite(
			"Active [Tab#" + num + "] Bottom-Left-Glow",
			sm_main, gameObject,
			new Vector2( m_gBLData[0].x, m_gBLData[0].y ), new Vector2( m_gBLData[1].x, m_gBLData[1].y ),
			blpos,
			new Vector2( m_gBLData[1].x, m_gBLData[1].y )
			);

		Vector3 brpos = new Vector3( tabData.RightGlow.offset.x, tabData.BottomGlow.offset.y , depth );
		tabData.BottomRightGlow = NNAIGUI.AddSprite(
			"Active [Tab#" + num + "] Bottom-Right-Glow",
			sm_main, gameObject,
			new Vector2( m_gBRData[0].x, m_gBRData[0].y ), new Vector2( m_gBRData[1].x, m_gBRData[1].y ),
			brpos,
			new Vector2( m_gBRData[1].x, m_gBRData[1].y )
		);
		// Groups all eight glow pieces so they can be driven as one.
		tabData.groupGlow = new SpriteGroup();
		tabData.groupGlow.AddSprite(tabData.BottomGlow);
		tabData.groupGlow.AddSprite (tabData.TopGlow);
		tabData.groupGlow.AddSprite(tabData.LeftGlow);
		tabData.groupGlow.AddSprite(tabData.RightGlow);
		tabData.groupGlow.AddSprite(tabData.TopLeftGlow);
		tabData.groupGlow.AddSprite(tabData.BottomLeftGlow);
		tabData.groupGlow.AddSprite (tabData.TopRightGlow);
		tabData.groupGlow.AddSprite (tabData.BottomRightGlow);
	}
	#region MOGA
	/// <summary>
	/// Indices outside the active list are ignored, here and in MogaFadeOut.
	/// </summary>
	public void MogaFadeIn(int index)
	{
		if (index < 0 || index >= m_ActiveTabs.Count)
			return;
		m_ActiveTabs[index].MogaFadeIn();
	}

	public void MogaFadeOut(int index)
	{
		if (index < 0 || index >= m_ActiveTabs.Count)
			return;
		m_ActiveTabs[index].MogaFadeOut();
	}
	#endregion
}
