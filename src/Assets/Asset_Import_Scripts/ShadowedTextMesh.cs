/*
 * Draws one string twice, as a main TextMesh and a shadow copy shifted by m_ShadowedOffset, and
 * keeps the two meshes in step. Create builds the host GameObject, records settings through the
 * properties and then loads both meshes through RuntimeLoad. Because the meshes are absent at that
 * point, most setters only store their value, and Start replays every stored value onto the
 * meshes. SetWrappedText and SetTextToWidth build the text one word at a time, measuring the main
 * renderer's bounds after each word, and either insert line breaks or shrink the character size by
 * 10% and start again. Hide and Show switch the two mesh objects on and off and track the outcome
 * in m_Hidden.
 */
using UnityEngine;

public class ShadowedTextMesh : MonoBehaviour
{
	//------------------------------------------------------------
							#region Data Members
	private const int MAX_RESIZE_ATTEMPTS = 10;
	
	//------------------------------------------------------------
	private GameObject m_MainMeshObject;
	/// <summary>
	/// GameObjects of the two meshes, filled in by Create after a successful load. Hide, Show,
	/// Start and ObjectLayer act on these objects rather than on the TextMesh components.
	/// </summary>
	private GameObject m_ShadowedMeshObject;
	private TextMesh m_MainMesh;
	private TextMesh m_ShadowedMesh;
		
	//------------------------------------------------------------
	private float m_MaxWidth;
	/// <summary>
	/// When MaxWidth is above 0, Start wraps the stored text unless m_WrappedText is already set.
	/// The height is also passed only when MaxHeight is above 0.
	/// </summary>
	private float m_MaxHeight;
	/// <summary>
	/// SetWrappedText sets this to true so that Start does not wrap the text a second time.
	/// SetTextToWidth clears it.
	/// </summary>
	private bool m_WrappedText = false;
	private bool m_ShrinkToFitWidth = false;
				
	//------------------------------------------------------------
	private float m_CharacterSize;
	/// <summary>
	/// SetTextToWidth restarts from this size on every call. SetWrappedText lowers it to the shrunk
	/// size when ShrinkToFitWidth is on.
	/// </summary>
	private float m_MaxCharacterSize;
	private string m_Text;
	
	//------------------------------------------------------------
	private Color m_MainColor = Color.white;
	private Color m_ShadowColor = Color.black;
	private float m_Alpha = 1.0f;
	/// <summary>
	/// The RenderQueue setter keeps this between 3000 and 4000.
	/// </summary>
	private int m_RenderQueue = 3004; // GUI
	
	//------------------------------------------------------------
	public TextAnchor m_Anchor = TextAnchor.MiddleCenter;
	private TextAlignment m_Alignment;
	private float m_LineSpacing = 1.0f;
	
	//------------------------------------------------------------
	private int m_ObjectLayer = Layer.Gui;
	
	//------------------------------------------------------------
	private bool m_Hidden = false;
	/// <summary>
	/// If this or m_Hidden is true when Start runs, both mesh objects are deactivated there.
	/// </summary>
	private bool m_StartHidden = false;
	
	//------------------------------------------------------------
	private Transform m_Transform;
	
	//------------------------------------------------------------
	private Vector2 m_ShadowedOffset = new Vector2( 1.0f, -1.0f );
	
	//------------------------------------------------------------
	private int m_Lines = 1;
	
	//------------------------------------------------------------
	private Vector3 m_BoundingSize = new Vector3( 0, 0, 10 ); // 10 is arbitrary, just 2D representation
	
	//------------------------------------------------------------
	private Vector3 m_Size = new Vector3( -1, -1, -1 );
	public Vector3 m_RealTimeSize = new Vector3( -1, -1, -1 );
	
							#endregion Data Members
	//------------------------------------------------------------
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///static_
	public static Vector3 FarFarAway
	//------------------------------------------------------------
	{
		get
		{
			// Builds a new vector on each read, with every component set to 10000.
			return new Vector3( 10000, 10000, 10000 );
		}
	}
	// static_
	//============================================================
	//------------------------------------------------------------
	//------------------------------------------------------------
		
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///get;set;
	public TextMesh MainMesh
	//------------------------------------------------------------
	{
		get
		{
			return m_MainMesh;
		}
		
		set
		{
			m_MainMesh = value;
		}
	}
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///get;set;
	public TextMesh ShadowedMesh
	//------------------------------------------------------------
	{
		get
		{
			return m_ShadowedMesh;
		}
		
		set
		{
			m_ShadowedMesh = value;
		}
	}
		
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///get;set;
	public float MaxWidth
	//------------------------------------------------------------
	{
		get
		{
			return m_MaxWidth;
		}
		
		set
		{
			m_MaxWidth = value;
		}
	}
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///get;set;
	public float MaxHeight
	//------------------------------------------------------------
	{
		get
		{
			return m_MaxHeight;
		}
		
		set
		{
			m_MaxHeight = value;
		}
	}
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///get;set;
	public bool WrappedText
	//------------------------------------------------------------
	{
		get
		{
			return m_WrappedText;
		}
		
		set
		{
			m_WrappedText = value;
		}
	}
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///get;set;
	public bool ShrinkToFitWidth
	//------------------------------------------------------------
	{
		get
		{
			return m_ShrinkToFitWidth;
		}
		
		set
		{
			m_ShrinkToFitWidth = value;
		}
	}
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///get;set;
	public float CharacterSize
	//------------------------------------------------------------
	{
		get
		{
			return m_CharacterSize;
		}
		
		set
		{
			// Pushes the size to both meshes only when both exist. Before that the value is only
			// stored, and Start applies it.
			if( m_MainMesh != null && m_ShadowedMesh != null )
			{
				m_MainMesh.characterSize = value;
				m_ShadowedMesh.characterSize = value;
			}
			m_CharacterSize = value;
		}
	}
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///get;set;
	public float MaxCharacterSize
	//------------------------------------------------------------
	{
		get
		{
			return m_MaxCharacterSize;
		}
		
		set
		{
			m_MaxCharacterSize = value;
		}
	}
		
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///get;set;
	public string Text
	//------------------------------------------------------------
	{
		get
		{
			return m_Text;
		}
		
		set
		{
			if( m_MainMesh != null && m_ShadowedMesh != null ) // Text will only be valid
			{                                                  // after instantiation
				m_MainMesh.text = value;
				m_ShadowedMesh.text = value;
			}
			m_Text = value;
		}
	}
		
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///get;set;
	public Color MainColor
	//------------------------------------------------------------
	{
		get
		{
			return m_MainColor;
		}
		
		set
		{
			// Does nothing when the colour is unchanged. Without a main mesh only the field
			// changes, and Start writes it to the material later. Setting this does not update
			// m_Alpha.
			if( m_MainColor != value )
			{
				if( m_MainMesh != null )
				{
					// Use of renderer.material.xxx causes a durplicate material to be instatiated
					m_MainMesh.renderer.material.SetColor( "_Color", value );
				}
				m_MainColor = value;
			}
		}
	}
		
		
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///get;set;
	public Color ShadowColor
	//------------------------------------------------------------
	{
		get
		{
			return m_ShadowColor;
		}
		
		set
		{
			if( m_ShadowColor != value )
			{
				if( m_ShadowedMesh != null )
				{
					// Use of renderer.material.xxx causes a durplicate material to be instatiated
					m_ShadowedMesh.renderer.material.SetColor( "_Color", value );
				}
				m_ShadowColor = value;
			}
		}
	}
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///get;set;
	public float Alpha
	//------------------------------------------------------------
	{
		get
		{
			return m_Alpha;
		}
		
		set
		{
			// Reads each material's current _Color and replaces only the alpha, so main and shadow
			// keep their own RGB. For example, with white text, a black shadow and Alpha 0.5, the
			// results are (1,1,1,0.5) and (0,0,0,0.5). Start later overwrites m_Alpha with
			// m_MainColor.a.
			if( m_Alpha != value )
			{
				if( m_MainMesh != null && m_ShadowedMesh != null )
				{
					// Use of renderer.material.xxx causes a durplicate material to be instatiated
					Color mc = m_MainMesh.renderer.material.GetColor( "_Color" );
					Color sc = m_ShadowedMesh.renderer.material.GetColor( "_Color" );
					mc.a = value;
					sc.a = value;
					
					m_MainMesh.renderer.material.SetColor( "_Color", mc );
					m_ShadowedMesh.renderer.material.SetColor( "_Color", sc );
				}
				m_Alpha = value;
			}
		}
	}
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///get;set;
	public int RenderQueue
	//------------------------------------------------------------
	{
		get
		{
			return m_RenderQueue;
		}
		
		set
		{
			if( m_RenderQueue != value )
			{
				//HACK: Ugly, but whatever at this point
				m_RenderQueue = Mathf.Clamp( value, 3000, 4000 );
				if( m_MainMesh != null && m_ShadowedMesh != null )
				{
					// Use of renderer.material.xxx causes a durplicate material to be instatiated
					m_MainMesh.renderer.material.renderQueue = m_RenderQueue;
					m_ShadowedMesh.renderer.material.renderQueue = m_RenderQueue;
				}
			}
		}
	}
		
		
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///get;set;
	public TextAnchor Anchor
	//------------------------------------------------------------
	{
		get
		{
			return m_Anchor;
		}
		
		set
		{
			if( m_MainMesh != null && m_ShadowedMesh != null ) // Text will only be valid
			{                                                  // after instantiation
				m_MainMesh.anchor = value;
				m_ShadowedMesh.anchor = value;
			}
			m_Anchor = value;
		}
	}
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///get;set;
	public TextAlignment Alignment
	//------------------------------------------------------------
	{
		get
		{
			return m_Alignment;
		}
		
		set
		{
			if( value != m_Alignment )
			{
				if( m_MainMesh != null & m_ShadowedMesh != null )
				{
					m_MainMesh.alignment = value;
					m_ShadowedMesh.alignment = value;
				}
				m_Alignment = value;
			}
		}
	}
		
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///get;set;
	public float LineSpacing
	//------------------------------------------------------------
	{
		get
		{
			return m_LineSpacing;
		}
		
		set
		{
			if( value != m_LineSpacing )
			{
				if( m_MainMesh != null & m_ShadowedMesh != null )
				{
					m_MainMesh.lineSpacing = value;
					m_ShadowedMesh.lineSpacing = value;
				}
				m_LineSpacing = value;
			}
		}
	}
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///get;set;
	public int ObjectLayer
	//------------------------------------------------------------
	{
		get
		{
			return m_ObjectLayer;
		}
		
		set
		{
			// The check is on the meshes, but the writes go to their GameObjects, which Create
			// assigns right after loading. Create sets this before loading, so there only the
			// field is stored, and Start applies it.
			if( m_MainMesh != null && m_ShadowedMesh != null ) // Text will only be valid
			{                                                  // after instantiation
				m_MainMeshObject.layer = value;
				m_ShadowedMeshObject.layer = value;
			}
			m_ObjectLayer = value;
		}
	}
		
		
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///get
	public bool Hidden
	//------------------------------------------------------------
	{
		get
		{ 
			return m_Hidden; 
		}
	}
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///get;set;
	public bool StartHidden
	//------------------------------------------------------------
	{
		get
		{
			return m_StartHidden;
		}
		
		set
		{
			m_StartHidden = value;
		}
	}
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///get;set;
	public Transform TheTransform
	//------------------------------------------------------------
	{
		get
		{
			return m_Transform;
		}
		
		set
		{
			m_Transform = value;
		}
	}
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///set
	public Vector3 Position
	//------------------------------------------------------------
	{
		set
		{
			// Writes through the transform cached in Awake, so this can only be used after Awake
			// has run.
			m_Transform.position = new Vector3( value.x, value.y, value.z );
		}
	}
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///get;set;
	public Vector2 ShadowedOffset
	//------------------------------------------------------------
	{
		get
		{
			return m_ShadowedOffset;
		}
		
		set
		{
			if( m_ShadowedMesh != null )
			{
				// The shadow is placed in the host's local space with z 0. The default (1,-1) puts
				// it one unit right of and one unit below the main text.
				m_ShadowedMesh.transform.localPosition = new Vector3( value.x, value.y, 0 );
			}
			m_ShadowedOffset = value;
		}
	}
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///get
	public int Lines
	//------------------------------------------------------------
	{
		get
		{
			return m_Lines;
		}
	}
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///static_
	public static ShadowedTextMesh Create( string name, string resPath, string text,
	 									   Transform parent, float characterSize,
	 									   Color mainColor, Color shadowColor, 
	 									   TextAnchor anchor )
	//------------------------------------------------------------
	{
		GameObject obj = new GameObject( "STM: " + name );
		// The parent is optional. The local position, rotation and scale are reset either way, so
		// the text sits at the parent's origin, or at the world origin when there is no parent.
		if( parent != null ) {
			obj.transform.parent = parent;
		}
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localScale = Vector3.one;
		ShadowedTextMesh stm = obj.AddComponent<ShadowedTextMesh>();
		
		// Load Scripted Properties
		//----------
		stm.CharacterSize = characterSize;
		stm.MaxCharacterSize = characterSize;
		stm.Text = text;
		stm.MainColor = mainColor;
		stm.ShadowColor = shadowColor;
		stm.Anchor = anchor;
		stm.ObjectLayer = Layer.Gui;
		
		// Locate prefab assets
		//----------		
		if( RuntimeLoad.AsInstantiatedTextMeshFromPrefab( resPath, out stm.m_MainMesh, out stm.m_ShadowedMesh, obj.transform, characterSize ) )
		{                                                         
			stm.MainMesh.name = "Main Text String";
			stm.ShadowedMesh.name = "Shadowed Text String";
			
			//HACK: It is sad that all of these properties are setup correctly ad Start up.... but other things don't
			stm.ShadowedMesh.transform.localPosition = new Vector3( stm.ShadowedOffset.x, stm.ShadowedOffset.y, 0 );
			// Offsets the shadow's drawn z by 1 from the main text so the two layers do not share
			// a depth.
			stm.ShadowedMesh.offsetZ = 1;
			
			// Only set on a successful load; Hide, Show and Start dereference these objects.
			stm.m_MainMeshObject = stm.m_MainMesh.gameObject;
			stm.m_ShadowedMeshObject = stm.m_ShadowedMesh.gameObject;
		}
		
		return stm;
	}
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///static_
	public static Vector2 GetTextSize( ShadowedTextMesh stm, string text )
	//------------------------------------------------------------
	{
		// Returns (-1,-1) for empty text or when either mesh is missing. Otherwise it swaps the
		// text into both meshes, reads the main renderer's bounds and restores the old text, so
		// the visible string is unchanged afterwards. Only the x and y of the bounds are kept.
		if( string.IsNullOrEmpty( text ) ) return new Vector2( -1, -1 );
		if( stm == null || stm.MainMesh == null || stm.ShadowedMesh == null ) return new Vector2( -1, -1 );
		
		string oldText = stm.Text;
		stm.Text = text;
		Vector2 rs = stm.MainMesh.renderer.bounds.size;
		
		// Restore original
		stm.Text = oldText;
		
		return rs;
	}
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///static_
	public static void SetWrappedText( ShadowedTextMesh stm, string text, float maxWidth )
	//------------------------------------------------------------
	{
		// Passes null trim characters, so each word is trimmed of whitespace.
		SetWrappedText( stm, text, maxWidth, null );
	}
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///static_
	public static void SetWrappedText( ShadowedTextMesh stm, string text, float maxWidth, char[] trimChars )
	//------------------------------------------------------------
	{
		// A max height of -1 switches off the height check in the full overload.
		SetWrappedText( stm, text, maxWidth, -1, trimChars );
	}
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///static_
	public static void SetWrappedText( ShadowedTextMesh stm, string text, float maxWidth, float maxHeight, char[] trimChars )
	//------------------------------------------------------------
	{
		// An empty newLineSpacing means nothing is placed after each inserted line break.
		SetWrappedText( stm, text, maxWidth, maxHeight, trimChars, string.Empty );
	}
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///static_
	public static void SetWrappedText( ShadowedTextMesh stm, string text, float maxWidth, float maxHeight, char[] trimChars,
									   string newLineSpacing )
	//------------------------------------------------------------
	{
		// Returns without changing anything for empty text or when either mesh is missing. Every
		// call starts from the current character size, not from MaxCharacterSize.
		if( string.IsNullOrEmpty( text ) ) return;
		if( stm == null || stm.MainMesh == null || stm.ShadowedMesh == null ) return;
		
		// Setup Bounds
		//----------
		stm.MaxWidth = maxWidth;
		// The bounding size keeps only positive limits and stores 0 in place of a missing one.
		stm.m_BoundingSize.x = ( maxWidth > 0 ? maxWidth : 0 );
		stm.m_BoundingSize.y = ( maxHeight > 0 ? maxHeight : 0 );
		
		// Split
		//----------
		string[] words = text.Split( new char[] { ' ' } );
		string printText = string.Empty;
		Renderer mrr = stm.MainMesh.renderer;
		float cw = 0;
		float ch = 0;
		int loopCount = 0;
		string str = string.Empty;
		int linecount = 1;
		
		// Create wrapped text
		//----------
		for( int i = 0; i < words.Length; ++i )
		{
			if( trimChars == null ) {
				str = words[i].Trim();
			}
			else {
				str = words[i].Trim( trimChars );
			}
			
			// The first word goes in as split. Later words are added trimmed, with one space
			// before each.
			if( i == 0 ) {
				printText = words[0];
			}
			else {
				printText = printText + " " + str;
			}
			
			// Each time, the growing string is written to both meshes and measured on the main
			// renderer's width.
			stm.Text = printText;
			cw = mrr.bounds.size.x;
			if( cw > stm.MaxWidth ) 
			{
				bool resized = false;
				// With shrinking on, the size drops by 10% and the loop restarts at word 0 (i = -1
				// becomes 0 after ++i). For example, the size goes 1.0, then 0.9, then 0.81. After
				// MAX_RESIZE_ATTEMPTS passes this falls through to line breaking.
				if( stm.ShrinkToFitWidth ) 
				{
					if( loopCount++ < MAX_RESIZE_ATTEMPTS ) 
					{
						stm.CharacterSize -= ( stm.CharacterSize * 0.1f );	// Reduce by 10% of the current size
						i = -1;
						printText = string.Empty;
						resized = true;
					}
				}
				
				if( !resized )
				{
					// Removes the word just added, leaving its preceding space, and puts it on a
					// new line. For example, "Hello big" with str "big" becomes "Hello " plus "\n"
					// plus newLineSpacing plus "big". A single word wider than the limit still
					// stays on its own line.
					printText = printText.Substring( 0, printText.Length - str.Length );
					printText = printText + "\n" + newLineSpacing + str;
					linecount++;
					
					stm.Text = printText;
				}
			}
			
			// This check runs after every word, whether or not the line broke. Going over
			// maxHeight shrinks the size by 10%, clears the text and resets the line count before
			// restarting. Unlike the width path, it does not count toward loopCount.
			ch = mrr.bounds.size.y;
			if( maxHeight > 0 ) 
			{
				if( ch > maxHeight ) 
				{
					// This sux, start over
					stm.CharacterSize -= ( stm.CharacterSize * 0.1f );	// Reduce by 10% of the current size
					i = -1;
					printText = string.Empty;
					linecount = 1;
				}
			}
		}
		
		// Keeps the shrunk size as the new maximum, so a later SetTextToWidth starts from it.
		if( stm.ShrinkToFitWidth ) 
		{
			stm.MaxCharacterSize = stm.CharacterSize;
		}
		
		// Lines counts only the line breaks inserted here. Line breaks already in the input text
		// are not counted.
		stm.m_Lines = linecount;
		
		// Ok
		stm.WrappedText = true;
	}
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///static_
	public static void SetTextToWidth( ShadowedTextMesh stm, string text, float maxWidth, char[] trimChars = null )
	//------------------------------------------------------------
	{
		// Fits the text on one line by shrinking only; it never inserts breaks, so Lines is always
		// 1. It returns early for empty text or when a mesh is missing. After MAX_RESIZE_ATTEMPTS
		// shrinks, any remaining overflow is accepted.
		if( string.IsNullOrEmpty( text ) ) return;
		if( stm == null || stm.MainMesh == null || stm.ShadowedMesh == null ) return;
		
		// Setup Bounds
		//----------
		stm.m_BoundingSize.x = ( maxWidth > 0 ? maxWidth : 0 );
		
		// Split
		//----------
		string[] words = text.Split( new char[] { ' ' } );
		string printText = string.Empty;
		Renderer mrr = stm.MainMesh.renderer;
		float cw = 0;
		int loopCount = 0;
		string str = string.Empty;
		int linecount = 1;
		
		// Create wrapped text
		//----------
		stm.CharacterSize = stm.m_MaxCharacterSize;
		for( int i = 0; i < words.Length; ++i )
		{
			if( trimChars == null ) {
				str = words[i].Trim();
			}
			else {
				str = words[i].Trim( trimChars );
			}
			
			if( i == 0 ) {
				printText = words[0];
			}
			else {
				printText = printText + " " + str;
			}
			
			stm.Text = printText;
			cw = mrr.bounds.size.x;
			if( cw > maxWidth ) 
			{
				// Resize
				if( loopCount++ < MAX_RESIZE_ATTEMPTS ) 
				{
					// Same 10% shrink and restart from word 0 as in SetWrappedText.
					stm.CharacterSize -= ( stm.CharacterSize * 0.1f );	// Reduce by 10% of the current size
					i = -1;
					printText = string.Empty;
				}
			}
		}
		
		stm.m_Lines = linecount;
		
		// Ok
		stm.WrappedText = false;
	}
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///
	public void Hide()
	//------------------------------------------------------------
	{
		Hide( false );
	}
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///
	public void Hide( bool forced )
	//------------------------------------------------------------
	{
		// Unless forced, nothing happens when the text is already hidden. m_Hidden becomes true
		// only if both mesh objects exist and were deactivated.
		if( !m_Hidden || forced )
		{
			bool hm = false;
			if( m_MainMeshObject != null )
			{
				m_MainMeshObject.SetActiveRecursively( false );
				hm = true;
			}
			
			bool hs = false;
			if( m_ShadowedMeshObject != null )
			{
				m_ShadowedMeshObject.SetActiveRecursively( false );
				hs = true;
			}
			
			m_Hidden = ( hm && hs );
		}
	}
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///
	public void Show()
	//------------------------------------------------------------
	{
		Show( false );
	}
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///
	public void Show( bool forced )
	//------------------------------------------------------------
	{
		// Mirrors Hide. m_Hidden stays true unless both mesh objects exist and were reactivated.
		if( m_Hidden || forced )
		{
			bool sm = false;
			if( m_MainMeshObject != null )
			{
				m_MainMeshObject.SetActiveRecursively( true );
				sm = true;
			}
		
			bool ss = false;
			if( m_ShadowedMeshObject != null )
			{
				m_ShadowedMeshObject.SetActiveRecursively( true );
				ss = true;
			}
		
			m_Hidden = !( sm && ss );
		}
	}
	

	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///(Unity)
	private void Awake()
	//------------------------------------------------------------
	{
		// Caches the transform read by Position and TheTransform.
		m_Transform = transform;
	}

	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///(Unity)
	private void Start()
	//------------------------------------------------------------
	{
		// Configure
		//----------
		if( m_MainMesh != null ) 
		{
			// Replays every stored setting, because the setters called in Create ran before the
			// meshes existed.
			m_MainMesh.characterSize = m_CharacterSize;
			m_MainMesh.text = m_Text;
			m_MainMesh.renderer.material.SetColor( "_Color", m_MainColor );
			m_MainMesh.renderer.material.renderQueue = m_RenderQueue;
			m_MainMesh.anchor = m_Anchor;
			m_MainMesh.alignment = m_Alignment;
			m_MainMesh.lineSpacing = m_LineSpacing;
			m_MainMeshObject.layer = m_ObjectLayer;
			
			// Size is a snapshot taken here, before the wrap below. CurrentSize reads the bounds
			// live.
			m_Size = m_MainMesh.renderer.bounds.size;
			
			if( m_Hidden || m_StartHidden ) {
				m_MainMeshObject.active = false;
			}
		}
		
		if( m_ShadowedMesh != null ) 
		{
			m_ShadowedMesh.characterSize = m_CharacterSize;
			m_ShadowedMesh.text = m_Text;
			m_ShadowedMesh.renderer.material.SetColor( "_Color", m_ShadowColor );
			m_ShadowedMesh.renderer.material.renderQueue = m_RenderQueue;
			m_ShadowedMesh.anchor = m_Anchor;
			m_ShadowedMesh.alignment = m_Alignment;
			m_ShadowedMesh.lineSpacing = m_LineSpacing;
			m_ShadowedMeshObject.layer = m_ObjectLayer;
		
			if( m_Hidden || m_StartHidden ) {
				m_ShadowedMeshObject.active = false;
				// Counts as hidden only if the main mesh also exists, matching the both-objects
				// rule in Hide.
				m_Hidden = ( m_MainMesh != null );
			}
		}
		
		// Auto-wraps once, using the limits stored before Start. A limit of 0 or below means no
		// wrapping.
		if( !m_WrappedText && m_MaxWidth > 0 ) // Don't apply again, and you want to apply?
		{
			if( m_MaxHeight > 0 ) {
				SetWrappedText( this, m_Text, m_MaxWidth, m_MaxHeight, null );
			}
			else {
				SetWrappedText( this, m_Text, m_MaxWidth );
			}
		}
		
		// Internals
		//----------
		m_Alpha = m_MainColor.a;
	}
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///
	public Vector3 Size
	//------------------------------------------------------------
	{
		get
		{
			return m_Size;
		}
	}
		
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///
	public Vector3 CurrentSize
	//------------------------------------------------------------
	{
		get
		{
			// Returns (-1,-1,-1) while hidden or without a main mesh. Otherwise it returns the
			// main renderer's bounds for the current text.
			if( !m_Hidden && m_MainMesh != null )
			{
				return m_MainMesh.renderer.bounds.size;
			}
			return new Vector3( -1, -1, -1 );
		}
	}
	
} // class ShadowedTextMesh
