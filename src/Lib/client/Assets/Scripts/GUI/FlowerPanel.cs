using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// A framed panel made of one background sprite, four fixed-size corners and four stretched edge
/// strips, all drawn through sm_main. SetScale and SetSize rebuild it in place.
/// </summary>
public class FlowerPanel : MonoBehaviour {
	/// <summary>
	/// DEFAULT_DEPTH contains the default depth (z-axis value) at which all elements of this FlowerPanel will be drawn.
	/// It also defines the default thickness of the variable part of the panels (where scaling occurs) along the
	/// depth axis (DEFAULT_DEPTH - 2f).
	/// 
	/// Change the value of DEFAULT_DEPTH to set a different default depth for this system.
	/// </summary>
	public static readonly float DEFAULT_DEPTH = -10f;
	/// <summary>
	/// *Depth members may be updated to change the depth of all objects simultaneously.
	/// All objects will be drawn at:
	/// m_kDepth_Background (General background - belongs to UI base)
	/// m_kDepth_Frame (Variable dimensions - may be stretched and shrunk)
	/// </summary>
	protected float m_kDepth_Background = DEFAULT_DEPTH;
	/// <summary>
	/// See kDepth_Background description.
	/// </summary>
	protected float m_kDepth_Frame = DEFAULT_DEPTH - 2f;
	
	/// <summary>
	/// Depending on the overall design of this panel, we need to occasionally anchor it
	/// in the middle of a container. This variable holds that container.
	/// </summary>
	protected GameObject m_Client;
	
	/// <summary>
	/// All sprite objects made by this FlowerPanel must utilize the SM that has been
	/// set here (sm_main).
	/// </summary>
	protected SpriteManager sm_main;
	
	/// <summary>
	/// Does this FlowerPanel start out fully visible or not?
	/// </summary>
	private bool m_StartHidden;
	
	/// <summary>
	/// Colors/Opacity values.
	/// </summary>
	public Color m_BGColor = new Color(1f, 1f, 1f, 0.4f);
	/// <summary>
	/// This multiplies the background alpha in SetSpriteColor, Active and Alpha.
	/// </summary>
	protected float m_BGOpacity = 0.4f;
	
	/// <summary>
	/// General offset to be used for all frame sprites.
	/// </summary>
	protected static int OFFSET_PANEL_SLIDES = 6;
	
	/// <summary>
	/// Multiplied by a shell's dimensions, indicates how many pixels to leave remaining between the panel's corners
	/// and the frame border. Used when m_HasTop is false, and the panel itself is not fully open.
	/// </summary>
	protected const float m_FrameIndent = 0.175f;
	
	private const float m_Gap = 1f;
	
	/// <summary>
	/// Does this FlowerPanel start with a top border?
	/// </summary>
	protected bool m_HasTop = true;
	
	/// <summary>
	/// Active Moon UI shell texture UV values.
	/// </summary>
	protected Vector2[] m_TLData, m_TRData, m_BLData, m_BRData, m_TData, m_RData, m_BData, m_LData;
	
	/// <summary>
	/// Offsets to use for each corner element. These will be calculated at Start.
	/// </summary>
	protected Vector2 m_Offset_TL = Vector2.zero, m_Offset_TR = Vector2.zero, m_Offset_BL = Vector2.zero, m_Offset_BR = Vector2.zero;
	public Vector2 m_PanelBGOffset = Vector2.zero;
	
	/// <summary>
	/// The corners of any FlowerPanel are not manipulated at all - they always remain the same,
	/// fixed size.
	/// </summary>
	protected Sprite m_BG, m_TopLeft, m_TopRight, m_BottomRight, m_BottomLeft;
	
	/// <summary>
	/// Active Moon UI shell textures for frame edges.
	/// </summary>
	protected GameObject m_TopSectionObj, m_RightSectionObj, m_BottomSectionObj, m_LeftSectionObj;
	protected Sprite m_TopSprite, m_LeftSprite, m_RightSprite, m_BottomSprite;
	
	/// <summary>
	/// A FlowerPanel can, if it wants to explicitly set the dimensions of
	/// its main background image (the rectangle that makes up the center of the panel)
	/// may do so here.
	/// 
	/// It is important that the panel is constructed one functional segment at a time - which
	/// means that the panel's background sits in one game object, its corners sits in another,
	/// and its fragile sides sit in a third game object. This breakdown minimizes problems
	/// when the panel is scrolled onto and off of the screen in real time.
	/// </summary>
	public Vector2 m_BGSize = Vector2.zero;
	private Vector2 m_OriginalBGSize = Vector2.zero, m_TrimmedBGSize = Vector2.zero;
	
	/// <summary>
	/// How far the frame is offset from the corners of its containing object (in blocks).
	/// </summary>
	private float m_FrameOffset = 0.825f; 
	
	/// <summary>
	/// A generic list holding a reference to every Sprite object ever made by this FlowerPanel.
	/// This allows us to modify all objects simultaneously, where appropriate.
	/// </summary>
	private List<Sprite> allSprites = new List<Sprite>();

	
	public int renderQueue = 3000;
	public string customShader;
	private Transform m_Transform;
	
	/// <summary>
	/// Is this FlowerPanel currently fully visible, or hidden?
	/// </summary>
	protected bool m_Hidden;
	
	protected bool m_IntegrateSM;
	
	/// <summary>
	/// Size each individual block of a frame block.
	/// </summary>
	Vector2 m_FrameBlockSize = new Vector2(22f, 22f);
	
	private float m_Alpha = 1f;
	private Vector2 m_TrueScale = Vector2.one;
	public float kDepth {
		get {
			return m_kDepth_Background;
		}
		set {
			m_kDepth_Background = value;
			// The frame stays 2 below the background depth. Existing corner and side sprites pick
			// up the new z on the next rebuild, but the background keeps the z it was given in
			// Start.
			m_kDepth_Frame = value - 2f;
		}
	}
	private float kDepth_Background {
		get {
			return m_kDepth_Background;
		}
	}
	private float kDepth_Frame {
		get {
			return m_kDepth_Background - 2f;
		}
	}
	
	public GameObject Client {
		get {
			return m_Client;
		}
		set {
			m_Client = value;
		}
	}
	public SpriteManager SMMain {
		get {
			return sm_main;
		}
		set {
			sm_main = value;
		}
	}
	public bool StartHidden {
		get {
			return m_StartHidden;
		}
		set {
			m_StartHidden = value;
		}
	}
	public bool HasTop { 
		get {
			return m_HasTop;
		}
		set {
			m_HasTop = value;
		}
	}
	
	public void SetSpriteColor( Color c ) {
		if( m_TopLeft != null ) {
			m_TopLeft.SetColor( c );
		}
		if( m_TopRight != null ) {
			m_TopRight.SetColor( c );
		}
		if( m_BottomLeft != null ) {
			m_BottomLeft.SetColor( c );
		}
		if( m_BottomRight != null ) {
			m_BottomRight.SetColor( c );
		}
		if( m_TopSprite != null ) {
			m_TopSprite.SetColor( c );
		}
		if( m_BottomSprite != null ) {
			m_BottomSprite.SetColor( c );
		}
		if( m_LeftSprite != null ) {
			m_LeftSprite.SetColor( c );
		}
		if( m_RightSprite != null ) {
			m_RightSprite.SetColor( c );
		}
		if( m_BG != null ) {
			// Only the background alpha is scaled by m_BGOpacity. With a = 1 it becomes 0.4.
			m_BG.SetColor( new Color( c.r, c.g, c.b, c.a * m_BGOpacity ) );
		}
	}
	
	/// <summary>
	/// Readonly members.
	/// </summary>
	public Sprite BG {
		get {
			return m_BG;
		}
	}
	
	public static int FrameThickness {
		get {
			return 5;
		}
	}
	public float FrameIndent {
		get {
			return m_FrameIndent;
		}
	}
	public float FrameOffset {
		get {
			// For example, 0.825 * 22 = 18.15.
			return m_FrameOffset * m_FrameBlockSize.x; 
		}	
	}	
	 
	/// <summary>
	/// These properties are merely shortcuts for other important values.
	/// </summary>
	public Vector3 SMPosition {
		get {
			if( sm_main != null ) {
				return sm_main.transform.position;
			}
			// (-1, -1, -1) is returned when there is no sprite manager.
			return new Vector3( -1f, -1f, -1f );
		}
		set {
			if( sm_main != null ) {
				sm_main.transform.position = value;
			}
		}
	}
	public Transform TheTransform {
		get {
			return m_Transform;
		}
		set {
			m_Transform = value;
		}
	}
	public bool Hidden {
		get {
			return m_Hidden;
		}
		set {
			// Nothing happens unless the state actually changes. HideAll and ShowAll are the ones
			// that update m_Hidden.
			if( value != m_Hidden ) {
				if( value ) {
					HideAll();
				}
				else {
					ShowAll();
				}
			}
		}
	}
	
	/// <summary>
	/// FlowerPanels are frequently asked to remove their sprites from the screen or
	/// destroy themselves.
	/// </summary>
	public virtual void DeInit() {
		// The background is not in allSprites, so it is removed separately here, and the same
		// applies in HideAll and ShowAll.
		if( m_BG != null ) {
			m_BG.manager.RemoveSprite( m_BG );
		}
		allSprites.ForEach( (s) => {
			s.manager.RemoveSprite( s );
		});
	}
	public void HideAll() {
		if( m_BG != null ) {
			m_BG.hidden = true;
		}
		allSprites.ForEach( (s) => {
			s.hidden = true;
		});
		m_Hidden = true;
	}
	public void ShowAll() {
		if( m_BG != null ) {
			m_BG.hidden = false;
		}
		allSprites.ForEach( (s) => {
			s.hidden = false;
		});
		m_Hidden = false;
	}
	public bool Active {
		set {
			// The whole colour is replaced, so the alpha of the frame sprites goes back to 1 and
			// overrides any earlier Alpha value.
			Color newColor = Color.white;
			if( !value ) {
				newColor = Color.gray;
			}
			if( m_BG != null ) {
				Color bg = newColor;
				bg.a *= m_BGOpacity;
				m_BG.SetColor( bg );
			}
			allSprites.ForEach( (s) => {
				s.SetColor( newColor );
			});
		}
	}
	public float Alpha {
		get {
			return m_Alpha;
		}
		set {
			// The value is clamped to the range 0 to 1. Only the alpha channel changes, and the
			// background again gets value * m_BGOpacity.
			value = Mathf.Clamp01( value );
			if( m_BG != null ) {
				Color bg = m_BG.color;
				bg.a = value * m_BGOpacity;
				m_BG.SetColor( bg );
			}
			
			allSprites.ForEach( (s) => {
				if( s != null ) {
					Color c = s.color;
					c.a = value;
					s.SetColor( c );
				}
			});
			
			m_Alpha = value;
		}
	}
	
	public bool IntegrateSM {
		get {
			return m_IntegrateSM;
		}
		set {
			m_IntegrateSM = value;
		}
	}	
	void Start() {
		
		m_Transform = transform;
		
		/// Shell data.
		if( string.IsNullOrEmpty( customShader ) ){
			customShader = "LiftOff/Sprite/VertexColorBlend";
		}
		if( sm_main == null ) {
			// A manager assigned through SMMain before Start is shared. Otherwise one is made
			// here, and renderQueue and customShader are only read at this point.
			sm_main = NNAIGUI.CreateSpriteManager( "SM: Panel", "lo_ui_menus_sprite", gameObject, customShader, renderQueue );
		}

		// A zero size means the panel defaults to half the screen size.
		if( m_BGSize == Vector2.zero ) {
			m_BGSize = GameManager.instance.HalfScreenSize;
		}
		
		// This is the base that SetScale multiplies, so scaling never compounds.
		m_OriginalBGSize = m_BGSize;
		
		m_TLData = UIData.instance.ShellTexData("active_top_left");
		m_TRData = UIData.instance.ShellTexData("active_top_right");
		m_BLData = UIData.instance.ShellTexData("active_bottom_left");
		m_BRData = UIData.instance.ShellTexData("active_bottom_right");	
		m_TData = UIData.instance.ShellTexData("active_top");
		m_RData = UIData.instance.ShellTexData("active_right");
		m_BData = UIData.instance.ShellTexData("active_bottom");
		m_LData = UIData.instance.ShellTexData("active_left");
		// The edge strips are widened or heightened to the full frame block size. For the right
		// and bottom strips the UV origin moves back by the amount added, so the outer edge of the
		// texture stays put. For example, a right strip 16 wide with a block of 22 moves its
		// origin 6 left and becomes 22 wide.
		m_TData[1].y = m_FrameBlockSize.y;		
		m_LData[1].x = m_FrameBlockSize.x;
		m_RData[0].x -= ( m_FrameBlockSize.x - m_RData[1].x );
		m_RData[1].x = m_FrameBlockSize.x;
		m_BData[0].y -= ( m_FrameBlockSize.y - m_BData[1].y );
		m_BData[1].y = m_FrameBlockSize.y;
		
		/// The background and frame will be slightly smaller than what the user is requesting, to make the beveled
		/// look of the control look more natural. Once the FlowerPanel begins to close, the bevel will blend seamlessly
		/// enough.
		Vector3 bgso = new Vector3( 0f, 0f, kDepth_Background );
		if( m_HasTop ) {
			// For example, with a 40x40 corner the background shrinks by 14 on each axis with a
			// top border. Without one it shrinks by 7 wide and 8 high, and it is shifted up 3.5.
			m_TrimmedBGSize = new Vector2( m_BGSize.x - 0.35f * m_TLData[1].x, m_BGSize.y - 0.35f * m_TLData[1].y );
			bgso = new Vector3( m_PanelBGOffset.x, m_PanelBGOffset.y, kDepth_Background );
		}
		else {
			m_TrimmedBGSize = new Vector2( m_BGSize.x - m_FrameIndent * m_TLData[1].x, m_BGSize.y - m_FrameIndent * m_TLData[1].y - 1f );
			bgso = new Vector3( m_PanelBGOffset.x, m_PanelBGOffset.y + m_FrameIndent * m_TLData[1].y * 0.5f, kDepth_Background );
		}
			 
		Vector2 bg_uv = UIData.instance.ShellTexPos("blackbar_options");
		// The background samples one unit in from the named shell position, at a size of one. That
		// single texel is stretched over the whole trimmed area.
		bg_uv += Vector2.one;
		m_BG = NNAIGUI.AddSprite( "BG", sm_main, gameObject, bg_uv, Vector2.one, bgso, m_TrimmedBGSize, false );
		m_BG.SetColor( m_BGColor );

		// The background goes to the back first, and every frame sprite is then placed in front of
		// it. This keeps the frame drawn over the background whatever order the sprites were added
		// in.
		sm_main.MoveToBack( m_BG );
		// The background takes the current m_Hidden. Setting Hidden before Start therefore still
		// yields hidden sprites, since each sprite copies m_Hidden when it is created.
		m_BG.hidden = m_Hidden;
		
		/// Put together the corners and sides of the panel.
		ConstructPanelCorners();
		ConstructPanelSides();
		allSprites.ForEach( (s) => {
			sm_main.MoveInfrontOf( s, m_BG );
		});
		
		/// Potentially hide the system once it has been fully assembled.
		if( m_StartHidden == true ) {
			HideAll();	
		}
	}
	/// <summary>
	/// Construct the border corners of the system.
	/// </summary>
	private void ConstructPanelCorners() {
		/// Calculate the offset that must be used to position these sprites at this point in time.
		m_Offset_TL = new Vector2( -m_BGSize.x * 0.5f + m_TRData[1].x * 0.5f, m_BGSize.y * 0.5f - m_TRData[1].y * 0.5f ) + m_PanelBGOffset;
		
		m_Offset_BR = new Vector2( m_BGSize.x * 0.5f - m_TRData[1].x * 0.5f, -m_BGSize.y * 0.5f + m_TRData[1].y * 0.5f ) + m_PanelBGOffset;
		
		/// Yes, this is lazy and getting everything but the TL corner is trivial in nature. However, there's no need to create muliple
		/// vectors when I'm only going to remember the results of one calculation. Given the simple calculations
		/// involved here, it's totally not excessive to recalculate these vectors every time we want to add them. :)
		/// 
		/// Each sprite added here gets marked everywhere for the eventual de-init that might have to occur on it.
		m_Offset_TR = new Vector2( m_Offset_BR.x, m_Offset_TL.y );
		m_Offset_BL = new Vector2( m_Offset_TL.x, m_Offset_BR.y );
		
		if( m_HasTop ) {
			Vector3 v = new Vector3( m_Offset_TL.x, m_Offset_TL.y, kDepth_Frame );
			// If the sprite already exists it is only moved. This is what lets SetScale and
			// SetSize rerun the builders without adding duplicates to allSprites.
			if( m_TopLeft == null ) {
				m_TopLeft = NNAIGUI.AddSprite( "TopLeft", sm_main, gameObject, m_TLData[0], m_TLData[1], v, m_TLData[1], false );
				m_TopLeft.hidden = m_Hidden;
				allSprites.Add( m_TopLeft );
			}
			else {
				m_TopLeft.SetOffset( v );
			}
			
			v = new Vector3( m_Offset_TR.x, m_Offset_TR.y, kDepth_Frame );
			if( m_TopRight == null ) {
				m_TopRight = NNAIGUI.AddSprite( "TopRight", sm_main, gameObject, m_TRData[0], m_TRData[1], v, m_TRData[1], false );
				m_TopRight.hidden = m_Hidden;
				allSprites.Add( m_TopRight );
			}
			else {
				m_TopRight.SetOffset( v );
			}
		}
		else {
			Vector3 v = new Vector3( m_Offset_TL.x, m_Offset_TL.y, kDepth_Frame );
			if( m_TopLeft == null ) {
				m_TopLeft = NNAIGUI.AddSprite( "TopLeft", sm_main, gameObject, m_LData[0], m_LData[1], v, m_TLData[1], false );
				m_TopLeft.hidden = m_Hidden;
				allSprites.Add( m_TopLeft );
			}
			else {
				m_TopLeft.SetOffset( v );
			}
			
			v = new Vector3( m_Offset_TR.x, m_Offset_TR.y, kDepth_Frame );
			if( m_TopRight == null ) {
				m_TopRight = NNAIGUI.AddSprite( "TopRight", sm_main, gameObject, m_RData[0], m_RData[1], v, m_TRData[1], false );
				m_TopRight.hidden = m_Hidden;
				allSprites.Add( m_TopRight );
			}
			else {
				m_TopRight.SetOffset( v );
			}
		}

		Vector3 v2 = new Vector3( m_Offset_BL.x, m_Offset_BL.y, kDepth_Frame );
		if( m_BottomLeft == null ) {
			m_BottomLeft = NNAIGUI.AddSprite( "BottomLeft", sm_main, gameObject, m_BLData[0], m_BLData[1], v2, m_BLData[1], false );
			m_BottomLeft.hidden = m_Hidden;
			allSprites.Add( m_BottomLeft );
		}
		else {
			m_BottomLeft.SetOffset( v2 );
		}
		
		v2 = new Vector3( m_Offset_BR.x, m_Offset_BR.y, kDepth_Frame );
		if( m_BottomRight == null ) {
			m_BottomRight = NNAIGUI.AddSprite( "BottomRight", sm_main, gameObject, m_BRData[0], m_BRData[1], v2, m_BRData[1], false );
			m_BottomRight.hidden = m_Hidden;
			allSprites.Add( m_BottomRight );
		}
		else {
			m_BottomRight.SetOffset( v2 );
		}
	}
	
	/// Construct the sides of the panel.
	float hWidth, vHeight;
	private void ConstructPanelSides() {
		/// Calculate the horizontal and vertical dimensions for all sides.
		/// NOTE: The offset and the panel dimensions themselves have to remain less or equal to the
		/// user's minimum offset. If they are greater according to OFFSET_PANEL_SLIDES, this may cause discrepancies
		/// in all ordinates (vHeight, hWidth).
		hWidth = ( m_Offset_BR.x - m_TRData[1].x * 0.5f ) - ( m_Offset_BL.x + m_TRData[1].x * 0.5f ) + OFFSET_PANEL_SLIDES * 2;
		vHeight = ( m_Offset_TL.y - m_TRData[1].y * 0.5f ) - ( m_Offset_BL.y + m_TRData[1].y * 0.5f ) + OFFSET_PANEL_SLIDES * 2;
		
		Vector3 v = new Vector3( 0f, 0f, kDepth_Frame );
		v.x = m_Offset_TL.x;
		// The strip's top starts OFFSET_PANEL_SLIDES above the bottom edge of the top corner. With
		// the numbers above, 110 - 116 + 6 = 0, so the strip is centred.
		v.y = ( m_Offset_TL.y - m_TRData[1].y * 0.5f ) - vHeight * 0.5f + OFFSET_PANEL_SLIDES;
		
		if( m_LeftSprite == null ) {
			m_LeftSprite = NNAIGUI.AddSprite( "Left Edge", sm_main, gameObject, new Vector2( m_LData[0].x, m_LData[0].y ), new Vector2( m_LData[1].x, m_LData[1].y ), v, new Vector2( m_LData[1].x, vHeight ), false );
			m_LeftSprite.hidden = m_Hidden;
			allSprites.Add( m_LeftSprite );
		}
		else {
			m_LeftSprite.SetOffset( v );
			m_LeftSprite.SetSize( m_LData[1].x, vHeight, SpriteManager.SPRITE_PLANE.XY );
		}
		
		v.x = m_Offset_TR.x;
		// This takes its position from the built m_TopRight sprite rather than from m_Offset_TR
		// alone, which is another reason the corners have to exist first.
		v.y = ( m_TopRight.offset.y - m_TopRight.height * 0.5f ) - vHeight * 0.5f + OFFSET_PANEL_SLIDES;
		
		if( m_RightSprite == null ) {
			m_RightSprite = NNAIGUI.AddSprite( "Right Edge", sm_main, gameObject, new Vector2( m_RData[0].x, m_RData[0].y ), new Vector2( m_RData[1].x, m_RData[1].y ), v, new Vector2( m_RData[1].x, vHeight ), false );
			m_RightSprite.hidden = m_Hidden;
			allSprites.Add( m_RightSprite );
		}
		else {
			m_RightSprite.SetOffset( v );
			m_RightSprite.SetSize( m_RData[1].x, vHeight, SpriteManager.SPRITE_PLANE.XY );
		}
		
		v.x = ( m_BottomLeft.offset.x + m_BottomLeft.width * 0.5f ) + hWidth * 0.5f - OFFSET_PANEL_SLIDES;
		v.y = m_Offset_BL.y;
		
		if( m_BottomSprite == null ) {
			m_BottomSprite = NNAIGUI.AddSprite( "Bottom Edge", sm_main, gameObject, new Vector2( m_BData[0].x, m_BData[0].y ), new Vector2( m_BData[1].x, m_BData[1].y ), v, new Vector2( hWidth, m_BData[1].y ), false );
			m_BottomSprite.hidden = m_Hidden;
			allSprites.Add( m_BottomSprite );
		}
		else {
			m_BottomSprite.SetOffset( v );
			m_BottomSprite.SetSize( hWidth, m_BData[1].y, SpriteManager.SPRITE_PLANE.XY );
		}
		
		// The top edge strip is only made when m_HasTop is set. Otherwise the space is filled by
		// the edge-textured top corners.
		if( m_HasTop ) {
			v.x = ( m_TopLeft.offset.x + m_TopLeft.width * 0.5f ) + hWidth * 0.5f - OFFSET_PANEL_SLIDES;
			v.y = m_TopLeft.offset.y;
			
			if( m_TopSprite == null ) {
				m_TopSprite = NNAIGUI.AddSprite( "Top Edge", sm_main, gameObject, new Vector2( m_TData[0].x, m_TData[0].y ), new Vector2( m_TData[1].x, m_TData[1].y ), v, new Vector2( hWidth, m_TData[1].y ), false );
				m_TopSprite.hidden = m_Hidden;
				allSprites.Add( m_TopSprite );
			}
			else {
				m_TopSprite.SetOffset( v );
				m_TopSprite.SetSize( hWidth, m_TData[1].y, SpriteManager.SPRITE_PLANE.XY );
			}
		}
	}
	
	/// <summary>
	/// SetScale() and SetSize() are two very similar functions that accomplish near-identical tasks.
	/// However, SetScale() modifies the scale of the object it is asked to resize, and SetSize() resizes
	/// the panel to the desired dimensions. 
	/// </summary>
	/// <param name="scale">Scale.</param>
	public void SetScale( float x, float y ) {
		SetScale( new Vector2( x, y ) );
	}
	public void SetScale( Vector2 scale ) {
		// Negative sizes are clamped to zero.
		if( scale.x <= 0f ) {
			scale.x = 0f;
		}
		if( scale.y <= 0f ) {
			scale.y = 0f;
		}
		
		m_TrueScale = scale;
		
		// The scale is applied to m_OriginalBGSize. For example, 400x300 at a scale of 0.5 gives
		// 200x150.
		m_BGSize = new Vector2( m_OriginalBGSize.x * m_TrueScale.x, m_OriginalBGSize.y * m_TrueScale.y );
		
		// This runs after Start, because m_TLData is read here with no null check. The trim is
		// always 0.35 of a corner, whatever m_HasTop is.
		m_TrimmedBGSize = new Vector2( m_BGSize.x - 0.35f * m_TLData[1].x, m_BGSize.y - 0.35f * m_TLData[1].y );
		
		if( m_BG != null ) {
			m_BG.SetSize( m_TrimmedBGSize.x, m_TrimmedBGSize.y, SpriteManager.SPRITE_PLANE.XY );
		}
			
		ConstructPanelCorners();
		ConstructPanelSides();
	}
	
	public void SetSize( float x, float y ) {
		SetSize( new Vector2( x, y ) );
	}
	public void SetSize( Vector2 size ) {
		/// The user is requesting that this panel be very specifically sized in pixels. To do so, we must account
		/// for the much slenderer panel (automatically) set to Offset its corners and to keep
		/// the element sizes and offsets as slim as possible so that the text retains its crisp, clean quality.
		/// 
		/// The width and height of each panel is distributed across the m_Offset_TL/TR and m_Offset_BL/BR each by half.
		/// Therefore, the difference of Offset.xy and Offset.zw of the four corners together measure the total width
		/// of the container, perfectly, without special offsets or frame shenanigans. Length of side panels can be
		/// similarly modified by their ordinates divided by half.
		/// 
		if( size.x <= 0f ) {
			size.x = 0f;
		}
		if( size.y <= 0f ) {
			size.y = 0f;
		}
		
		m_BGSize = size;
		
		/// The standard, actual screen dimensions are reported to be different according to the aspect ratio of the
		/// platform running this game - so we need a horizontal correction so that FlowerPanels appear at an *actual* 1:1
		/// ratio with the user's requests in pixels.
		if( GameManager.instance.iPhoneAspect == false ) {
	    	// Only the width is corrected. With a ScreenSize of 960x640 on a 1920x1080 screen, x
	    	// is multiplied by 2 * 0.593, so a request of 100 becomes about 118.5.
	    	m_BGSize.x = size.x * ( Screen.width / GameManager.instance.ScreenSize.x ) * ( GameManager.instance.ScreenSize.y / Screen.height );
	    }
		// Later SetScale calls scale relative to this new size.
		m_OriginalBGSize = m_BGSize;
		
		m_TrimmedBGSize = new Vector2( m_BGSize.x - 0.35f * m_TLData[1].x, m_BGSize.y - 0.35f * m_TLData[1].y );
		
		if( m_BG != null ) {
			m_BG.SetSize( m_TrimmedBGSize.x, m_TrimmedBGSize.y, SpriteManager.SPRITE_PLANE.XY );
		}
		
		ConstructPanelCorners();
		ConstructPanelSides();
	}
}
