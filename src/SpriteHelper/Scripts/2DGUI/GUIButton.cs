/*
 * Implements a touch-driven on-screen button built from sprite-manager quads, with an optional
 * bitmap-font or ShadowedTextMesh label and a caption. Start turns the stored position into
 * viewport fractions, derives world and touch sizes from the reference camera's orthographic view,
 * and creates the regular, touched, glow, radio, label and caption sprites. Every Update
 * recomputes world and viewport bounds. ManageVisibility then picks which sprites to show from the
 * hidden flag, the pressed state, the toggle status and the pressed and label styles, and finally
 * the label text is drawn. Input is polled by DoUpdate, which lets one button at a time own a
 * touch through the shared GUIState.Accessing flag and records clicks and presses in latch fields
 * that GetClicked and GetPressed clear on read; the static Clicked, Pressed and PressedOrHeld
 * helpers bundle that poll-then-read sequence. Coroutines animate a pulsing call-to-attention
 * effect and a brief inflation of the touched sprite.
 */
using UnityEngine;

/// <summary>
/// Overrides the Click, Release, PressAndHold, IsPressed and IsHidden hooks of GUIBaseClass. Most
/// layout fields are public and are read by Start, so values assigned before Start determine which
/// sprites it builds and how large they are.
/// </summary>
public class GUIButton : GUIBaseClass
{
    /// <summary>
    /// Bit flags for the mask argument of SetAlpha and SetSpriteColor. Each constant is a distinct
    /// power of two, so several layers combine with bitwise OR; for example REGULAR_SPRITE_LAYER |
    /// GLOW_SPRITE_LAYER is 17.
    /// </summary>
    public const int REGULAR_SPRITE_LAYER = 1;
    public const int TOUCHED_SPRITE_LAYER = 2;
    public const int TEXT_LABEL_LAYER = 4;
    public const int TOUCHED_TEXT_LABEL_LAYER = 8;
    public const int GLOW_SPRITE_LAYER = 16;
    public const int CENTERED_LABEL_SPRITE_LAYER = 32;
    public const int SECONDARY_LABEL_SPRITE_LAYER = 64;
    public const int RADIO_SPRITE_LAYER = 128;
    public const int COMPOSITE_SPRITE_LAYER = 256;
    public const int TEXT_CAPTION_LAYER = 512;
    /// <summary>
    /// Sum of the ten flags above (1 + 2 + ... + 512 = 1023), so every layer bit is set; the
    /// one-argument SetAlpha and SetSpriteColor overloads pass it.
    /// </summary>
    public const int ALL_LAYERS = 1023;
    /// <summary>
    /// Read by Start and ManageVisibility. NORMAL_HALF_ALPHA makes the touched sprite a
    /// half-transparent copy of the regular sprite. The two glow styles add a glow sprite placed
    /// behind the first regular sprite. RADIO adds a separate radio sprite that replaces the
    /// regular one while RadioBtnActive is set.
    /// </summary>
    public enum PressedStyle { DEFAULT_PRESSED = 0, NORMAL_HALF_ALPHA = 1, NORMAL_WITH_GLOW = 2, TOUCHED_WITH_GLOW = 3, RADIO = 4 };
    /// <summary>
    /// NONE and OFF look the same in the normal state, but in the pressed state NONE shows the same
    /// sprites as ON.
    /// </summary>
    public enum ToggleStatus { NONE = 0, ON = 1, OFF = 2 };
    /// <summary>
    /// Only consulted for the TEXT_AND_SPRITE styles: TEXT hides the label sprite and SPRITE shows
    /// it.
    /// </summary>
    public enum LabelStatus { TEXT = 0, SPRITE = 1 };
    /// <summary>
    /// SPRITE and both TEXT_AND_SPRITE variants make Start create a label sprite. TEXT and both
    /// TEXT_AND_SPRITE variants let Update draw m_Label as text. Only TEXT_AND_SPRITE_WITH_CAPTIONS
    /// draws the caption label, and NONE draws neither.
    /// </summary>
    public enum LabelStyle { TEXT = 0, SPRITE = 1, TEXT_AND_SPRITE = 2, TEXT_AND_SPRITE_WITH_CAPTIONS = 3, NONE = 4 };
    public enum CoordinateSpace { ScreenSpace = 0, GameSpace = 1 };
    /// <summary>
    /// Tells Start how m_ViewportPosition was authored. FractionalCentered is already a viewport
    /// fraction of the button centre and is left as is. XMLExport is a pixel corner measured from
    /// the top of the screen. CenterOffset is a pixel offset from the screen centre.
    /// </summary>
    public enum CoordStyle { FractionalCentered = 0, XMLExport = 1, CenterOffset = 2 };
    /// <summary>
    /// Progress of a two-step press when TwoStep is set. A first tap inside moves NONE to
    /// NONE_TO_HIGHLIGHT, its release moves on to HIGHLIGHT_TO_PRESSED, and the next release inside
    /// latches the click and returns to NONE.
    /// </summary>
    public enum StepState { NONE = 0, NONE_TO_HIGHLIGHT = 1, HIGHLIGHT_TO_PRESSED = 2 };
    public GUIButtonSoundType SoundType;
    public GUIButton.LabelStyle m_LabelStyle;
    public GUIButton.LabelStatus m_LabelStatus;
    public GUIButton.PressedStyle m_PressedStyle;
    /// <summary>
    /// When true, ManageVisibility chooses sprites from m_Toggle instead of from the pressed style
    /// alone.
    /// </summary>
    public bool m_ToggleButton;
    private GUIButton.ToggleStatus m_Toggle;
    /// <summary>
    /// Requires two taps, or a highlight plus one tap, before a click is latched; see StepState.
    /// </summary>
    private bool m_TwoStep;
    private GUIButton.StepState m_CurrentStepState;
    /// <summary>
    /// Set from outside through Highlighted. It overlays the touched sprite in the normal state,
    /// lets a two-step button click on its next tap, and counts as pressed in IsPressed; Release
    /// clears it.
    /// </summary>
    private bool m_Highlighted;
    private int m_RegularSpriteIndex;
    public GUIButton.CoordStyle coordStyle;
    /// <summary>
    /// Added, in viewport fractions, to touchSize only when Start computes touchSize from the pixel
    /// size; a touchSize set in advance is used without it.
    /// </summary>
    public Vector3 extraTouch = Vector3.zero;
    /// <summary>
    /// Starts at 1 and becomes the number of regular sprites Start actually created.
    /// </summary>
    private int m_MaxRegularSprites = 1;
    public GUIButton.CoordinateSpace coordSpace = GUIButton.CoordinateSpace.GameSpace;
    /// <summary>
    /// Button centre in viewport fractions (0..1) once Start has converted it. UpdateBoundsInfo
    /// maps it to world space every frame, so changing it moves the button on the next Update.
    /// </summary>
    public Vector2 m_ViewportPosition = Vector2.zero;
    public Vector3 m_OriginalViewportPosition = Vector3.zero;
    private Vector3 m_LabelViewportPosition = Vector3.zero;
    public Vector2 touchedViewportPosition = Vector2.zero;
    /// <summary>
    /// Texture region of the touched sprite in pixels, with the start as the corner and the size as
    /// the extent. Both are truncated to int when the sprite is created.
    /// </summary>
    public Vector2 touchedSpritePixelStart = new Vector2(100f, 100f);
    public Vector2 touchedSpritePixelSize = new Vector2(100f, 100f);
    public Vector2 glowSpritePixelStart = Vector2.zero;
    public Vector2 glowSpritePixelSize = Vector2.zero;
    public Vector2 labelSpritePixelStart = Vector2.zero;
    public Vector2 labelSpritePixelSize = Vector2.zero;
    public Vector2 radioSpritePixelStart = Vector2.zero;
    public Vector2 radioSpritePixelSize = Vector2.zero;
    public Vector2 m_CaptionSpritePixelStart = Vector2.zero;
    public Vector2 m_CaptionSpritePixelSize = Vector2.zero;
    /// <summary>
    /// Added to the label world position before the button transform to place the caption text.
    /// m_CaptionSpriteOffset below is added to the button world position for the caption sprite
    /// instead.
    /// </summary>
    public Vector3 m_CaptionLabelOffset = Vector3.zero;
    public Vector3 m_CaptionSpriteOffset = Vector3.zero;
    private Vector3 m_CaptionLabelWorldPosition = Vector3.zero;
    private TextAnchor m_CaptionLabelAnchor = TextAnchor.MiddleCenter;
    /// <summary>
    /// Width and height of the touch box in viewport fractions, used directly as the size of
    /// m_TouchBounds. Its zero z leaves the box flat at z = 0.
    /// </summary>
    public Vector3 touchSize = Vector3.zero;
    /// <summary>
    /// Padding in world units, added to the scaled sprite size before Start divides by the view
    /// size to get touchSize.
    /// </summary>
    private Vector2 m_TouchPadding = Vector2.zero;
    /// <summary>
    /// Multiplies every pixel size to get the size the sprite manager draws at; with (1,1) a
    /// 100-pixel region is drawn 100 world units wide.
    /// </summary>
    public Vector2 worldScale = Vector2.one;
    /// <summary>
    /// Button centre in world space before the transform is applied, recomputed by UpdateBoundsInfo
    /// and used by ManageVisibility as the offset of every shown sprite.
    /// </summary>
    private Vector3 m_WorldPosition = Vector3.zero;
    private Vector3 m_WorldSize = Vector3.zero;
    private Vector2 m_TouchSpriteWorldSize = Vector2.zero;
    private Vector2 m_GlowSpriteWorldSize = Vector2.zero;
    private Vector2 m_RadioSpriteWorldSize = Vector2.zero;
    private Vector2 m_LabelSpriteWorldSize = Vector2.zero;
    private Vector2 m_CaptionSpriteWorldSize = Vector2.zero;
    /// <summary>
    /// World-space size of the touch box, the view width and height times touchSize; it only feeds
    /// m_WorldBounds.
    /// </summary>
    private Vector3 m_TouchWorldSize = Vector3.zero;
    /// <summary>
    /// -1 means no finger is owned. Otherwise it holds the fingerId of the touch that began inside
    /// the button, so only that finger's later phases affect it.
    /// </summary>
    private int m_CurrentFingerID = -1;
    /// <summary>
    /// Draw layer given to each sprite at creation. SetSpriteDrawLayer stores a new value here, so
    /// sprites made later by RefreshSpriteLabel or SetCompositeSpriteData pick it up too.
    /// </summary>
    private int spriteDrawLayer;
    public Vector2 spriteLabelOffset = Vector2.zero;
    public string m_Label = string.Empty;
    public Vector2 m_TabCurrentOffset = Vector2.zero;
    public float m_TabCurrentScale = 1.2f;
    public Color m_TabbedActiveColor = Color.white;
    public Color m_TabbedInactiveColor = Color.white;
    public Vector2 labelOffset = Vector2.zero;
    private Vector3 m_LabelWorldPosition = Vector3.zero;
    private Vector3 m_LabelWorldOffset = Vector3.zero;
    /// <summary>
    /// Any value &lt;= 0, including the default -1, draws the label on one line with
    /// DrawStringWithShadow; a positive width switches Update to DrawWrappedString.
    /// </summary>
    public float m_LabelWrapWidth = -1;
    public float m_CaptionLabelWrapWidth = -1;
    public float m_LabelSize = 1f;
    public Color m_LabelColor = Color.white;
    public float m_CaptionLabelSize = 1f;
    public Color m_CaptionLabelColor = Color.white;
    public Color m_TouchedLabelColor = Color.black;
    public BitmapFontHorizontalAlignment labelHorizontalAlignment = BitmapFontHorizontalAlignment.Center;
    public BitmapFontVerticalAlignment labelVerticalAlignment = BitmapFontVerticalAlignment.Center;
    /// <summary>
    /// Touch box in viewport space, rebuilt by UpdateBoundsInfo every frame and tested against
    /// viewport touch and mouse positions.
    /// </summary>
    public Bounds m_TouchBounds;
    private bool m_CaptionSpriteHidden;
    private bool m_CaptionLabelHidden;
    public bool m_CaptionSpriteExists;
    public bool m_CaptionLabelExists;
    /// <summary>
    /// Keeps the glow sprite shown in the normal state and, for two-step buttons, in the pressed
    /// state as well.
    /// </summary>
    public bool m_PersistentGlow;
    /// <summary>
    /// World-space touch box; only OnDrawGizmos reads it.
    /// </summary>
    private Bounds m_WorldBounds;
    private Transform m_Transform;
    private Sprite m_CaptionSprite;
    private string m_CaptionLabel;
    /// <summary>
    /// m_TabCurrent marks the selected tab: it adds m_TabCurrentOffset to the label position,
    /// scales the label size by m_TabCurrentScale and, together with m_TabbedButton, picks the
    /// active tab colour.
    /// </summary>
    public bool m_TabCurrent;
    public bool m_TabbedButton;
    /// <summary>
    /// When true and touchSize is still zero, Start derives touchSize from the primary sprite's
    /// pixel size.
    /// </summary>
    public bool matchTouchSizeToPixelSize;
    /// <summary>
    /// z given to the button and label world positions in UpdateBoundsInfo, replacing the depth
    /// that comes from the camera.
    /// </summary>
    public float zLayer;
    public float labelZOffset;

    /// <summary>
    /// Read once in Start. When true, a ShadowedTextMesh label is created, and Update moves and
    /// colours it instead of drawing bitmap text.
    /// </summary>
    private bool m_UseSTM;
    private TextAnchor m_STMAnchor = TextAnchor.MiddleCenter;
    private Vector3 m_STMOffset;
    private Color m_TouchedLabelSTMColor = Color.gray;
    public Quaternion m_InitialSTMRotation = Quaternion.identity;
    private float m_STMCharSize = 5;

    /// <summary>
    /// Passed, together with m_LabelTextColors, only to the wrapped DrawWrappedString call; the
    /// single-line path ignores them.
    /// </summary>
    public IntPair[] m_LabelIndexPairs;
    public Color[] m_LabelTextColors;
    public float m_LabelLineHeight;
    public bool m_LabelOverrideLineHeight;
    public float m_CaptionLabelLineHeight;
    public bool m_CaptionLabelOverrideLineHeight;
    public int m_LabelFontIndex;
    public int m_CaptionFontIndex;
    /// <summary>
    /// Owns every sprite except the label sprite when m_LabelSpriteManager is set. Start creates
    /// one from spriteTexture if none is assigned, and without it no sprites are built.
    /// </summary>
    public SpriteManager spriteManager;
    public Texture spriteTexture;
    /// <summary>
    /// Optional second manager for the label sprite. Each call that adds, removes, hides, shows or
    /// recolours the label sprite checks it first and falls back to spriteManager.
    /// </summary>
    public SpriteManager m_LabelSpriteManager;

    /// <summary>
    /// With PressedStyle.RADIO, this swaps the regular or touched sprite for the radio sprite in
    /// both the normal and the pressed state.
    /// </summary>
    public bool RadioBtnActive;

    /// <summary>
    /// Click latch. It is set by a release inside the touch box or by Click, and cleared by the
    /// first GetClicked that reads it, so each click is reported once.
    /// </summary>
    private bool m_ClickedInside;
    /// <summary>
    /// Parallel lists holding one pixel start and one pixel size per regular sprite. Awake replaces
    /// both with fresh one-entry lists, so the index-0 properties below work before anything else
    /// fills them.
    /// </summary>
    public System.Collections.Generic.List<Vector2> regularSpritePixelStarts;
    public System.Collections.Generic.List<Vector2> regularSpritePixelSizes;
    /// <summary>
    /// Press latch. It is set when a touch begins inside the box or by PressAndHold, and cleared by
    /// Release and by the first GetPressed that reads it.
    /// </summary>
    private bool m_Pressed;
    private bool m_bHidden;
    private bool m_ColorPicked;
    private ShadowedTextMesh m_LabelSTM;
    private System.Collections.Generic.List<Sprite> m_RegularSprites = new System.Collections.Generic.List<Sprite>(1);
    public Sprite m_TouchedSprite;
    private Sprite m_GlowSprite;
    private Sprite m_LabelSprite;
    private Sprite m_RadioSprite;
    /// <summary>
    /// In each entry, element [0] is the texture corner and [1] the pixel size. Entries line up by
    /// index with m_CompositeSpriteOffsets and m_CompositeSpriteColors.
    /// </summary>
    private System.Collections.Generic.List<Vector2[]> m_CompositeSpriteData; // <cornerPos,spriteSize>
    private System.Collections.Generic.List<Vector2> m_CompositeSpriteOffsets;
    private System.Collections.Generic.List<Color> m_CompositeSpriteColors;
    private System.Collections.Generic.List<Sprite> m_CompositeSprites;
    /// <summary>
    /// Pressed while an owning touch or the mouse is inside the box, Normal otherwise; it drives
    /// ManageVisibility and the label colour.
    /// </summary>
    private GUIButtonState m_State = GUIButtonState.Normal;
    private bool m_bEnabled = true;
    private Color m_GizmoColor = Color.red;
    // Touch variables
    public bool isBeingAccessed;
    // touch size calling to attention variables
    private bool m_CallingToAttention;
    /// <summary>
    /// inflated stays true from the start of an inflation until StartResetSizeAfterButtonTouched
    /// restores the size, which blocks a second inflation. inflating is true only while the
    /// animation runs, and it makes the reset wait.
    /// </summary>
    private bool inflated;
    private bool inflating;
    private float waitForTextureToLoad = 0.4f; // wait for try at most 0.4s before skipping the touch size modification
    /// <summary>
    /// (-1,-1) marks that the touched sprite's original size has not been captured yet. Once
    /// captured it is kept and reused, so repeated presses scale from the original size.
    /// </summary>
    private Vector2 oldTouchedSpriteSize = new Vector2(-1, -1);

    private Camera m_RefCam;

    // Alpha changes
    private bool alreadyStarted;

    /// <summary>
    /// The setter only stores the status; the sprites change at the next ManageVisibility, which
    /// Update runs every frame.
    /// </summary>
    public GUIButton.ToggleStatus Toggle
    {
        get { return m_Toggle; }
        set { if(m_Toggle != value) { m_Toggle = value; } }
    }

    public bool TwoStep
    {
        get { return m_TwoStep; }
        set { m_TwoStep = value; }
    }

    public GUIButton.StepState CurrentStepState
    {
        get { return m_CurrentStepState; }
        set { m_CurrentStepState = value; }
    }

    public bool Highlighted
    {
        get { return m_Highlighted; }
        set { m_Highlighted = value; }
    }

    public int RegularSpriteIndex
    {
        get { return m_RegularSpriteIndex; }
        // Out-of-range values wrap to the other end instead of throwing: with three regular
        // sprites, 3 becomes 0 and -1 becomes 2. With no sprites, any value from 0 upward becomes
        // 0.
        set { if(value > (m_RegularSprites.Count - 1)) m_RegularSpriteIndex = 0; else if(value < 0) m_RegularSpriteIndex = (m_RegularSprites.Count - 1); else m_RegularSpriteIndex = value; }
    }

	public Sprite CurrentRegularSprite
	{
		get 
		{
			// Indexes m_RegularSprites directly, so it needs at least one regular sprite;
			// ManageVisibility only calls it after checking that Count > 0.
			return m_RegularSprites[m_RegularSpriteIndex];
		}
	}

    public int MaxRegularSprites
    {
        get { return m_MaxRegularSprites; }
    }

	public Vector2 ViewportPosition
	{
		get	{ return m_ViewportPosition; }
		set	{ m_ViewportPosition = value; }
	}

    public Vector3 LabelViewportPosition
    {
        get { return m_LabelViewportPosition; }
        set { m_LabelViewportPosition = value; }
    }

	public Vector2 regularSpritePixelStart
	{
		// Aliases element 0 of the list, which Awake guarantees exists. Start and the
		// NORMAL_HALF_ALPHA touched sprite use these as the primary sprite's region.
		get { return regularSpritePixelStarts[0]; }
		set { regularSpritePixelStarts[0] = value; }
	}

	public Vector2 regularSpritePixelSize
	{
		get { return regularSpritePixelSizes[0]; }
		set { regularSpritePixelSizes[0] = value; }
	}

    // there is no allowance for when there is no regular sprite
    public Vector2 regularSpriteOffset
    {
        get { return m_RegularSprites[0].offset; }
    }

    public Vector2 regularSpriteSize
    {
        get
        {
            // Returns zero when there is no regular sprite or the first one is null.
            if (m_RegularSprites.Count > 0 && m_RegularSprites[0] != null)
                return new Vector2(m_RegularSprites[0].width, m_RegularSprites[0].height);
            else
                return Vector2.zero;
		}
	}

    /// <summary>
    /// These properties expose the same list objects that SetCompositeSpriteData stores. Assigning
    /// one replaces the reference without creating or removing any sprite.
    /// </summary>
    public System.Collections.Generic.List<Vector2[]> CompositeSpriteData
    {
        get { return m_CompositeSpriteData; }
        set { m_CompositeSpriteData = value; }
    }

    public System.Collections.Generic.List<Color> CompositeSpriteColors
    {
        get { return m_CompositeSpriteColors; }
        set { m_CompositeSpriteColors = value; }
    }

    public System.Collections.Generic.List<Vector2> CompositeSpriteOffsets
    {
        get { return m_CompositeSpriteOffsets; }
        set { m_CompositeSpriteOffsets = value; }
    }

    public System.Collections.Generic.List<Sprite> CompositeSprites
    {
        get { return m_CompositeSprites; }
        set { m_CompositeSprites = value; }
    }

	public string CaptionLabel
	{
		get { return m_CaptionLabel; }
		set { m_CaptionLabel = value; }
	}

    public TextAnchor CaptionLabelAnchor
    {
        get { return m_CaptionLabelAnchor; }
        set { m_CaptionLabelAnchor = value; }
    }

    public Vector2 TouchPadding
    {
        get { return m_TouchPadding; }
        set { m_TouchPadding = value; }
    }

    public Vector3 WorldPosition
    {
        get { return m_WorldPosition; }
    }

    /// <summary>
    /// A value set before Start stops Start from deriving the world size itself.
    /// </summary>
    public Vector3 WorldSize
    {
        get { return m_WorldSize; }
        set { m_WorldSize = value; }
    }

    public bool HideCaption
    {
        // Reads true if either caption part is hidden, and writing sets both. ManageVisibility
        // checks the sprite flag and Update checks the label flag.
        get { return m_CaptionSpriteHidden || m_CaptionLabelHidden; }
        set { m_CaptionSpriteHidden = value; m_CaptionLabelHidden = value; }
    }

    public bool UseSTM
    {
        get { return m_UseSTM; }
        set { m_UseSTM = value; }
    }

    public TextAnchor STMAnchor
    {
        get { return m_STMAnchor; }
        set { m_STMAnchor = value; }
    }

    public Vector3 STMOffset
    {
        get { return m_STMOffset; }
        set { m_STMOffset = value; }
    }

    public Color TouchedLabelSTMColor
    {
        get { return m_TouchedLabelSTMColor; }
        set { m_TouchedLabelSTMColor = value; }
    }

    public float STMCharSize
    {
        get { return m_STMCharSize; }
        set { m_STMCharSize = value; }
    }

    public ShadowedTextMesh LabelSTM
    {
        get { return m_LabelSTM; }
        set { m_LabelSTM = value; }
    }

    /// <summary>
    /// Rebuilds the label sprite from the current labelSprite pixel fields. The old sprite is
    /// removed from the manager that owns it and a new one is added at the new world size, left
    /// hidden. ManageVisibility shows and places it on its next run if the label style calls for
    /// it. Needs spriteManager or m_LabelSpriteManager to be set.
    /// </summary>
    public void RefreshSpriteLabel()
    {
        m_LabelSpriteWorldSize = new Vector2(labelSpritePixelSize.x * worldScale.x, labelSpritePixelSize.y * worldScale.y);
        if (m_LabelSprite != null)
        {
            m_LabelSprite.hidden = true; // Hide the old sprite; the new sprite in the new position appears.
        }
        if (m_LabelSpriteManager != null)
        {
            if (m_LabelSprite != null)
            {
                m_LabelSpriteManager.RemoveSprite(m_LabelSprite);
            }
            m_LabelSprite = m_LabelSpriteManager.AddSprite(gameObject, m_LabelSpriteWorldSize.x, m_LabelSpriteWorldSize.y,
                                                            (int)labelSpritePixelStart.x, (int)labelSpritePixelStart.y, (int)labelSpritePixelSize.x, (int)labelSpritePixelSize.y, false);
        }
        else
        {
            if (m_LabelSprite != null)
            {
                spriteManager.RemoveSprite(m_LabelSprite);
            }
            m_LabelSprite = spriteManager.AddSprite(gameObject, m_LabelSpriteWorldSize.x, m_LabelSpriteWorldSize.y,
                                                            (int)labelSpritePixelStart.x, (int)labelSpritePixelStart.y, (int)labelSpritePixelSize.x, (int)labelSpritePixelSize.y, false);
        }
        // Uses the stored draw layer so the new sprite matches those created in Start.
        m_LabelSprite.drawLayer = spriteDrawLayer;
        m_LabelSprite.hidden = true;
    }

    public GUIButtonState State
    {
        get
        {
            return m_State;
        }
    }

    public bool Hidden
    {
        get
        {
            return m_bHidden;
        }
    }
    public bool IsEnabled
    {
        get
        {
            return m_bEnabled;
        }
    }

    public bool CallingToAttention
    {
        get { return m_CallingToAttention; }
    }

    /// <summary>
    /// The flag blocks a second coroutine while one is running; FlashRegularSprite clears it when
    /// it finishes.
    /// </summary>
    public void CallToAttention(float interval, int cycles)
    {
        if (!m_CallingToAttention)
        {
            m_CallingToAttention = true;
            StartCoroutine(FlashRegularSprite(interval, cycles));
        }
    }

    // Permanent coroutine running while this GUIButton is still calling to attention
    // Interval determines the time required to fade in and fade the sprite's alpha out
    // MaxCycles are roughly equal to seconds
    private System.Collections.IEnumerator FlashRegularSprite(float interval, int maxCycles)
    {
        // One half-cycle eases alpha between 0.7 and 1 and scale between 1 and 1.1 over about
        // interval seconds (rate = 1 / interval, so 0.5 s gives a rate of 2). Only the first
        // regular sprite and m_LabelSize change. Without a regular sprite or a label sprite the
        // loop is skipped and the flag is cleared at once.
        float alpha_start = 0.7f;
        float alpha_end = 1f;
        float scale_start = 1f; // original reg sprite scale
        float scale_end = 1.1f;
        float step = 0;
        float rate = 1 / interval;
        float smoothStep = 0;
        bool trackCycles = maxCycles > 0;
        // After doubling, maxCycles counts half-cycles. With cycles = 3 it becomes 6, and since
        // elapsedCycles starts at 1 the loop breaks when it reaches 7, after six halves or three
        // full pulses. Zero or negative cycles turn the count off, so the pulse runs until
        // m_CallingToAttention is set false.
        if (trackCycles) maxCycles *= 2; // since one cycle is both sides

        float elapsedCycles = 1;

        if ((m_RegularSprites != null) && (m_RegularSprites.Count > 0) && (m_LabelSprite != null))
        {
            // Captured before any change. The size and label size are restored at the end, while
            // spriteColor keeps its RGB and only its alpha is animated.
            float oldLabelSize = m_LabelSize;
            Color spriteColor = m_RegularSprites[0].color;
            Vector2 oldSize = new Vector2(m_RegularSprites[0].width, m_RegularSprites[0].height);
            float cFactor = 0;
            step = 0;

            // The label sprite fade runs alongside the pulse and lasts 1.5 intervals, so 0.75 s
            // for a 0.5 s interval.
            StartCoroutine(FadeOutSpriteLabel(interval * 1.5f));

            // The flag is checked only between half-cycles, so clearing it lets the current
            // half-cycle finish first.
            while (m_CallingToAttention)
            {
                if (trackCycles && elapsedCycles > maxCycles)
                {
                    break;
                }

                // Fade in
                while (step < 1)
                {
                    step += Time.deltaTime * rate;
                    smoothStep = Mathf.SmoothStep(0, 1, step);
                    spriteColor.a = Mathf.Lerp(alpha_start, alpha_end, smoothStep);
                    m_RegularSprites[0].SetColor(spriteColor);
                    cFactor = Mathf.Lerp(scale_start, scale_end, smoothStep);
                    // The size scales from the captured size each frame. At smoothStep 0.5 on the
                    // way up the factor is 1.05, so a 100x40 sprite is drawn at 105x42.
                    m_RegularSprites[0].SetSize(oldSize.x * cFactor, oldSize.y * cFactor, SpriteManager.SPRITE_PLANE.XY);
                    m_LabelSize = cFactor * oldLabelSize;

                    yield return null;
                }

                //// Swap alpha start and end
                alpha_start += alpha_end;
                alpha_end = alpha_start - alpha_end;
                alpha_start -= alpha_end;

                //// Swap scale start and end
                scale_start += scale_end;
                scale_end = scale_start - scale_end;
                scale_start -= scale_end;

                // The three add-and-subtract lines above swap start and end without a temporary:
                // 0.7 and 1 become 1.7 and 0.7, then 1 and 0.7. The next half-cycle therefore runs
                // in reverse.
                if (trackCycles)
                {
                    elapsedCycles++;
                }

                // Resetting step starts the next half-cycle from its beginning; without it the
                // inner loop would not run again.
                step = 0;

            }

            // Set everything back to their original sizes and scales
            m_RegularSprites[0].SetColor(Color.white);
            m_RegularSprites[0].SetSize(oldSize.x, oldSize.y, SpriteManager.SPRITE_PLANE.XY);
            m_LabelSize = oldLabelSize;
        }
        m_CallingToAttention = false;
    }

    // Coroutine to fade sprite label out
    private System.Collections.IEnumerator FadeOutSpriteLabel(float time)
    {
        // Shows the label sprite and fades its alpha from 1 to 0 over time seconds. It then hides
        // the sprite and restores its previous colour, so after the fade the sprite is hidden
        // rather than transparent.
        if (m_LabelSprite != null)
        {
            float step = 0;
            float rate = 1 / time;
            float smoothStep = 0;
            Color spriteLabelColor = m_LabelSprite.color;
            Color oldSpriteLabelColor = m_LabelSprite.color;

            while (step < 1)
            {
                // Shown again on each frame of the fade, because the sprite may be hidden when the
                // fade starts or hidden again by ManageVisibility between frames.
                if (m_LabelSprite.hidden)
                {
                    m_LabelSprite.hidden = false;
                }
                step += Time.deltaTime * rate;
                // SmoothStep from 1 to 0 gives the eased alpha directly; at step 0.5 it is 0.5.
                smoothStep = Mathf.SmoothStep(1, 0, step);
                spriteLabelColor.a = smoothStep;
                m_LabelSprite.SetColor(spriteLabelColor);

                yield return null;
            }

            m_LabelSprite.hidden = true;
            m_LabelSprite.SetColor(oldSpriteLabelColor);
        }
    }

    /// <summary>
    /// Inflates the touched sprite from its original size to firstScale in animTime1 seconds, then
    /// shrinks it to secondScale in animTime2 seconds and leaves it there until
    /// StartResetSizeAfterButtonTouched brings it back. With the defaults, a 100-unit sprite
    /// reaches 160 after 0.1 s and settles at 130 after a further 0.09 s.
    /// </summary>
    private System.Collections.IEnumerator AnimateButtonTouchedSize(float firstScale = 1.6f, float secondScale = 1.3f, float animTime1 = 0.1f, float animTime2 = 0.09f)
    {
        if (gameObject != null)
        {
            float currentTime = 0;

            // Waits at least one frame, and up to waitForTextureToLoad seconds, for the touched
            // sprite to exist; if it is still null after that, the animation is skipped.
            do
            {
                currentTime += Time.deltaTime;
                yield return null;
            }
            while (m_TouchedSprite == null && currentTime < waitForTextureToLoad);

            // inflated stops stacking: a second press before the reset finishes skips the
            // animation rather than scaling an already inflated sprite.
            if (m_TouchedSprite != null && !inflated)
            {
                inflated = true;
                inflating = true;

                float currentScale = 1;
                float rate = firstScale - currentScale;

                Vector2 oldSize = new Vector2(m_TouchedSprite.width, m_TouchedSprite.height);

                // The first run captures the unscaled size, and later runs reuse it because the
                // sprite's current size may still be inflated.
                if (oldTouchedSpriteSize.x == -1 && oldTouchedSpriteSize.y == -1)
                {
                    oldTouchedSpriteSize = new Vector2(oldSize.x, oldSize.y);
                }
                else
                {
                    oldSize = oldTouchedSpriteSize;
                }

                currentTime = 0;

                while (currentTime < animTime1)
                {
                    currentTime += Time.deltaTime;

                    if (currentTime > animTime1)
                    {
                        // Clamping the elapsed time makes the last frame land exactly on
                        // firstScale instead of overshooting it.
                        currentTime = animTime1;
                    }

                    // The scale grows linearly with time. rate is firstScale - 1 = 0.6 by default,
                    // so halfway through (0.05 s) the scale is 1.3.
                    float newScale = currentScale + rate * (currentTime / animTime1);

                    // A hidden touched sprite is not resized, but the timer still runs, so the
                    // phase can end without the sprite ever growing.
                    if (!m_TouchedSprite.hidden)
                    {
                        m_TouchedSprite.SetSize(oldSize.x * newScale, oldSize.y * newScale, SpriteManager.SPRITE_PLANE.XY);
                    }
                    yield return null;
                }

                currentTime = 0;
                // The second phase runs from firstScale toward secondScale; with the defaults rate
                // is -0.3 and the scale goes from 1.6 to 1.3.
                rate = secondScale - firstScale;

                Vector2 intermediateSize = new Vector2(m_TouchedSprite.width, m_TouchedSprite.height);

                while (currentTime < animTime2)
                {
                    currentTime += Time.deltaTime;

                    if (currentTime > animTime2)
                    {
                        currentTime = animTime2;
                    }

                    float newScale = firstScale + rate * (currentTime / animTime2);

                    if (!m_TouchedSprite.hidden)
                    {
                        m_TouchedSprite.SetSize(oldSize.x * newScale, oldSize.y * newScale, SpriteManager.SPRITE_PLANE.XY);
                    }
                    yield return null;
                }
                // Clearing inflating lets a waiting StartResetSizeAfterButtonTouched restore the
                // size; inflated stays true until then.
                inflating = false;
            }
            else
            {
                yield return null;
            }
        }
        yield return null;
    }

    /// <summary>
    /// Refreshes the sprites first, then starts a coroutine that undoes the inflation once any
    /// running animation has finished.
    /// </summary>
    public void ResetSizeAfterButtonTouched()
    {
        ManageVisibility();

        if (gameObject != null)
        {
            StartCoroutine(StartResetSizeAfterButtonTouched());
        }
    }

    private System.Collections.IEnumerator StartResetSizeAfterButtonTouched()
    {
        if (gameObject != null)
        {
            // Yields at least one frame, then keeps yielding while AnimateButtonTouchedSize is
            // mid-animation, so a later animation frame cannot overwrite the restored size.
            do
            {
                yield return null;
            }
            while (inflating);

            // Restores the size only once an original size has been captured. Clearing inflated
            // then allows the next press to animate again.
            if (oldTouchedSpriteSize.x != -1 && oldTouchedSpriteSize.y != -1 && m_TouchedSprite != null)
            {
                m_TouchedSprite.SetSize(oldTouchedSpriteSize.x, oldTouchedSpriteSize.y, SpriteManager.SPRITE_PLANE.XY);
                inflated = false;
            }
        }
        yield return null;
    }

    /// <summary>
    /// Looks up the GUI camera through NNAIGUI.FindGUICamera on first use and caches it.
    /// UpdateBoundsInfo reads it every frame, and with no camera the world position stays at zero.
    /// </summary>
    public Camera RefCam
    {
        get
        {
            if (m_RefCam != null)
            {
                return m_RefCam;
            }

            m_RefCam = NNAIGUI.FindGUICamera();
            return m_RefCam;
        }
        set
        {
            m_RefCam = value;
        }
    }

    /// <summary>
    /// Runs before Start, so the pixel-start and pixel-size lists have their index-0 entry before
    /// Start reads regularSpritePixelSize.
    /// </summary>
    void Awake()
    {
        regularSpritePixelStarts = new System.Collections.Generic.List<Vector2>(1);
        regularSpritePixelStarts.Add(Vector2.zero);

        regularSpritePixelSizes = new System.Collections.Generic.List<Vector2>(1);
        regularSpritePixelSizes.Add(Vector2.zero);
    }

    public void Start()
    {
        // Start is public and can be called directly as well as by Unity; on a second call the
        // flag returns early, so sprites are not created twice.
        if (!alreadyStarted)
        {
            alreadyStarted = true;
        }
        else
        {
            return;
        }

        if (m_RefCam == null)
        {
            m_RefCam = NNAIGUI.FindGUICamera(); // must do here because this component gets created at run-time
        }

        if (coordStyle == GUIButton.CoordStyle.XMLExport)
        {
            // Sets the viewport position of the button when loaded from the XML file
            float widthOfSpriteHalf = regularSpritePixelSize.x / GameManager.instance.ScreenSize.x;
            float heightOfSpriteHalf = regularSpritePixelSize.y / GameManager.instance.ScreenSize.y;

            // Example with ScreenSize 1024x768 and a 100x50 sprite stored at (200,100):
            // widthOfSpriteHalf is 100/1024 and x becomes 200/1024 + 0.0488 = 0.244. y becomes 1 -
            // (100/768 + 0.0326) = 0.837, flipped because the stored y grows downward.
            m_ViewportPosition.x = (m_ViewportPosition.x / GameManager.instance.ScreenSize.x + widthOfSpriteHalf / 2f);
            m_ViewportPosition.y = 1f - (m_ViewportPosition.y / GameManager.instance.ScreenSize.y + heightOfSpriteHalf / 2f);
        }
        else if (coordStyle == GUIButton.CoordStyle.CenterOffset)
        {
            // Stored as an offset from the center of the screen
            float xPosFromLeft = (GameManager.instance.ScreenSize.x / 2f) + m_ViewportPosition.x;
            float yPosFromTop = (GameManager.instance.ScreenSize.y / 2f) + m_ViewportPosition.y;

            // Example: a screen width of 1024 and a stored x of -112 give (512 - 112) / 1024 =
            // 0.39. Unlike the XMLExport case, y is not flipped here.
            m_ViewportPosition.x = xPosFromLeft / GameManager.instance.ScreenSize.x;
            m_ViewportPosition.y = yPosFromTop / GameManager.instance.ScreenSize.y;
        }

        // All later positioning starts from the converted value; the original, label and touched
        // positions are copies taken after conversion.
        m_OriginalViewportPosition = m_ViewportPosition;
        m_LabelViewportPosition = m_ViewportPosition; // Label starts at the button position

        touchedViewportPosition = m_ViewportPosition;
        m_Transform = transform;
        float vWidth = 0;
        // The visible world height of an orthographic camera is twice its orthographicSize, and
        // the width follows from the aspect ratio; size 384 at aspect 4/3 gives 768 by 1024 world
        // units.
        float vHeight = RefCam.orthographicSize * 2;
        vWidth = vHeight * RefCam.aspect;

        // Computes the touch box only when none was set: (pixel width × worldScale + padding) /
        // view width. For example, (100 × 1 + 20) / 1024 = 0.117, and extraTouch is then added.
        if (matchTouchSizeToPixelSize && touchSize == Vector3.zero)
        {
            touchSize.x = ((regularSpritePixelSize.x * worldScale.x) + m_TouchPadding.x) / vWidth;
            touchSize.y = ((regularSpritePixelSize.y * worldScale.y) + m_TouchPadding.y) / vHeight;

            // Extra touch area is added on top of the computed touch size
            touchSize.x += extraTouch.x;
            touchSize.y += extraTouch.y;
        }

        // A preset m_WorldSize is kept. Otherwise it comes from the primary sprite's pixel size
        // times worldScale; with no pixel size it falls back to touchSize times worldScale, and it
        // stays zero if both are zero.
        if (m_WorldSize == Vector3.zero)
        {
            if (regularSpritePixelSize == Vector2.zero)
            {
                if (touchSize != Vector3.zero)
                {
                    m_WorldSize = new Vector3(touchSize.x * worldScale.x, touchSize.y * worldScale.y, 100f);
                }
            }
            else
            {
                m_WorldSize = new Vector3(regularSpritePixelSize.x * worldScale.x, regularSpritePixelSize.y * worldScale.y, 100f);
            }
        }

        // labelOffset is given in view fractions, so 0.1 across a 1024-unit view moves the label
        // 102.4 units; labelZOffset is used as is.
        m_LabelWorldOffset = new Vector3(labelOffset.x * vWidth, labelOffset.y * vHeight, labelZOffset);

        m_TouchWorldSize = new Vector3(vWidth * touchSize.x, vHeight * touchSize.y, 100f);

        // Needs m_Transform, assigned above, and the touch sizes just computed. It fills
        // m_WorldPosition and m_TouchBounds, which ManageVisibility and input handling rely on.
        UpdateBoundsInfo();

        // If no sprite manager was assigned, set one up with the spriteTexture that is defined
        if (spriteManager == null && spriteTexture != null)
        {
            // Builds a dedicated manager on a new GameObject, with clockwise winding and a
            // SpriteSimple material textured with spriteTexture. With neither a manager nor a
            // texture, no sprites are created and ManageVisibility does nothing.
            GameObject spriteManagerObj = new GameObject("ButtonSpriteManager_" + gameObject.name);
            spriteManager = spriteManagerObj.AddComponent("SpriteManager") as SpriteManager;
            spriteManager.winding = SpriteManager.WINDING_ORDER.CW;
            spriteManager.material = new Material(Shader.Find("SpriteSimple"));
            ((Material)spriteManager.material).mainTexture = spriteTexture;
        }

        // Removing this will cause arrays to attempt to access elements outside their boundaries; but the ideal solution is not assuming equivalence of array sizes anyway.
        if (spriteManager != null)
        {
            // Each regular sprite is sized at pixel size × worldScale and cut from its texture
            // region, with fractional pixels dropped by the int casts. Only index 0 takes part in
            // glow ordering, flashing, alpha reads and rotation.
            for (int regularSprIndex = 0, s = Mathf.Max(regularSpritePixelSizes.Count, regularSpritePixelStarts.Count); regularSprIndex < s; regularSprIndex++)
            {
                Vector2 regSprSize = new Vector2(regularSpritePixelSizes[regularSprIndex].x * worldScale.x, regularSpritePixelSizes[regularSprIndex].y * worldScale.y);
                Sprite p = spriteManager.AddSprite(gameObject, regSprSize.x, regSprSize.y, (int)(regularSpritePixelStarts[regularSprIndex].x), (int)(regularSpritePixelStarts[regularSprIndex].y), (int)(regularSpritePixelSizes[regularSprIndex].x), (int)(regularSpritePixelSizes[regularSprIndex].y), false);
                p.drawLayer = spriteDrawLayer;
                m_RegularSprites.Add(p);
            }
            m_MaxRegularSprites = m_RegularSprites.Count;

            m_TouchSpriteWorldSize = new Vector2(touchedSpritePixelSize.x * worldScale.x, touchedSpritePixelSize.y * worldScale.y);
            // Every button that has a manager gets a touched sprite, which ManageVisibility
            // requires. NORMAL_HALF_ALPHA reuses the primary regular region at m_WorldSize with
            // alpha 0.5, and every other style cuts its own touched region.
            if (m_PressedStyle != GUIButton.PressedStyle.NORMAL_HALF_ALPHA)
            {
                m_TouchedSprite = spriteManager.AddSprite(gameObject, m_TouchSpriteWorldSize.x, m_TouchSpriteWorldSize.y, (int)touchedSpritePixelStart.x, (int)touchedSpritePixelStart.y, (int)touchedSpritePixelSize.x, (int)touchedSpritePixelSize.y, false);
                m_TouchedSprite.drawLayer = spriteDrawLayer;
            }
            else if (m_PressedStyle == GUIButton.PressedStyle.NORMAL_HALF_ALPHA)
            {
                m_TouchedSprite = spriteManager.AddSprite(gameObject, m_WorldSize.x, m_WorldSize.y, (int)regularSpritePixelStart.x, (int)regularSpritePixelStart.y, (int)regularSpritePixelSize.x, (int)regularSpritePixelSize.y, false);
                m_TouchedSprite.SetColor(new Color(1, 1, 1, 0.5f));
                m_TouchedSprite.drawLayer = spriteDrawLayer;
            }
            m_GlowSpriteWorldSize = new Vector2(glowSpritePixelSize.x * worldScale.x, glowSpritePixelSize.y * worldScale.y);
            if (m_PressedStyle == GUIButton.PressedStyle.NORMAL_WITH_GLOW || m_PressedStyle == GUIButton.PressedStyle.TOUCHED_WITH_GLOW)
            {
                m_GlowSprite = spriteManager.AddSprite(gameObject, m_GlowSpriteWorldSize.x, m_GlowSpriteWorldSize.y,
                                                                        (int)glowSpritePixelStart.x, (int)glowSpritePixelStart.y, (int)glowSpritePixelSize.x, (int)glowSpritePixelSize.y, false);
                m_GlowSprite.drawLayer = spriteDrawLayer;
                // Orders the glow beneath the first regular sprite in the manager's draw order.
                spriteManager.MoveBehind(m_GlowSprite, m_RegularSprites[0]);
            }

            if (m_PressedStyle == GUIButton.PressedStyle.RADIO)
            {
                m_RadioSpriteWorldSize = new Vector2(radioSpritePixelSize.x * worldScale.x, radioSpritePixelSize.y * worldScale.y);
                // The radio sprite is attached to a child GameObject of the button, while the
                // other sprites are attached to the button's own GameObject.
                GameObject dynObj = new GameObject("BTN: RADIO");
                dynObj.transform.parent = gameObject.transform;
                m_RadioSprite = spriteManager.AddSprite(dynObj, m_RadioSpriteWorldSize.x, m_RadioSpriteWorldSize.y,
                                                                (int)radioSpritePixelStart.x, (int)radioSpritePixelStart.y, (int)radioSpritePixelSize.x, (int)radioSpritePixelSize.y, false);
                m_RadioSprite.drawLayer = spriteDrawLayer;
            }

            m_LabelSpriteWorldSize = new Vector2(labelSpritePixelSize.x * worldScale.x, labelSpritePixelSize.y * worldScale.y);

            // A label sprite exists only for the sprite-bearing label styles, and it goes to
            // m_LabelSpriteManager when that is set.
            if (m_LabelStyle == LabelStyle.TEXT_AND_SPRITE_WITH_CAPTIONS || m_LabelStyle == LabelStyle.SPRITE || m_LabelStyle == LabelStyle.TEXT_AND_SPRITE)
            {
                if (m_LabelSpriteManager != null)
                {
                    m_LabelSprite = m_LabelSpriteManager.AddSprite(gameObject, m_LabelSpriteWorldSize.x, m_LabelSpriteWorldSize.y,
                                                                            (int)labelSpritePixelStart.x, (int)labelSpritePixelStart.y, (int)labelSpritePixelSize.x, (int)labelSpritePixelSize.y, false);
                }
                else
                {
                    m_LabelSprite = spriteManager.AddSprite(gameObject, m_LabelSpriteWorldSize.x, m_LabelSpriteWorldSize.y,
                                                                            (int)labelSpritePixelStart.x, (int)labelSpritePixelStart.y, (int)labelSpritePixelSize.x, (int)labelSpritePixelSize.y, false);
                }
                m_LabelSprite.drawLayer = spriteDrawLayer;

            }
            if (m_CaptionSpriteExists == true)
            {
                // The caption sprite is created only when m_CaptionSpriteExists is set;
                // UpdateBoundsInfo positions the caption text only while this sprite exists.
                m_CaptionSpriteWorldSize = new Vector3(m_CaptionSpritePixelSize.x * worldScale.x, m_CaptionSpritePixelSize.y * worldScale.y, 100f);
                m_CaptionSprite = spriteManager.AddSprite(gameObject, m_CaptionSpriteWorldSize.x, m_CaptionSpriteWorldSize.y,
                                                                        (int)m_CaptionSpritePixelStart.x, (int)m_CaptionSpritePixelStart.y, (int)m_CaptionSpritePixelSize.x, (int)m_CaptionSpritePixelSize.y, false);
                m_CaptionSprite.drawLayer = spriteDrawLayer;
            }
        }

        // Applies the initial hidden, toggle and style state before the first frame.
        ManageVisibility();

        if (m_UseSTM)
        {
            // Created hidden, using m_Label, m_STMCharSize, m_LabelColor and m_STMAnchor. Update
            // moves and recolours it each frame, and SetHidden shows or hides it.
            m_LabelSTM = ShadowedTextMesh.Create("Label", GlobalDefines.SINGLE_SLEEVE_MESH, m_Label, transform, m_STMCharSize, m_LabelColor, Color.black, m_STMAnchor);
            m_LabelSTM.StartHidden = true;
            m_LabelSTM.transform.rotation = m_InitialSTMRotation;
        }
    }

    /// <summary>
    /// Replaces the extra sprites drawn with the button. The current pieces are hidden, and the
    /// stored data, offsets and colours are cleared and replaced by the arguments. Sprites are
    /// rebuilt only when both offsets and data are given; otherwise every piece is removed and the
    /// list becomes null. The passed lists are stored by reference, so later changes by the caller
    /// show through.
    /// </summary>
    public void SetCompositeSpriteData(System.Collections.Generic.List<Vector2[]> cSpriteData, System.Collections.Generic.List<Vector2> cSpriteOffset, System.Collections.Generic.List<Color> cSpriteColors)
    {
        if (m_CompositeSprites != null)
        {
            m_CompositeSprites.ForEach((s) => { s.hidden = true; });
        }
        
        if (m_CompositeSpriteData != null)
        {
            m_CompositeSpriteData.Clear();
            m_CompositeSpriteData = null;
        }

        if(cSpriteData != null)
        {
            m_CompositeSpriteData = cSpriteData;
        }

        if (m_CompositeSpriteOffsets != null)
        {
            m_CompositeSpriteOffsets.Clear();
            m_CompositeSpriteOffsets = null;
        }

        if(cSpriteOffset != null)
        {
            m_CompositeSpriteOffsets = cSpriteOffset;
        }

        if(m_CompositeSpriteColors != null)
        {
            m_CompositeSpriteColors.Clear();
            m_CompositeSpriteColors = null;
        }

        if(cSpriteColors != null)
        {
            m_CompositeSpriteColors = cSpriteColors;
        }
        else // Set to white to avoid a null reference issue
        {
            // Seven white entries are used when no colours are given, so the colour lookup in the
            // loop below finds a value for up to seven pieces; SetSpriteColor later multiplies by
            // these base colours.
            m_CompositeSpriteColors = new System.Collections.Generic.List<Color>(new Color[] { Color.white, Color.white, Color.white, 
                                                                                               Color.white, Color.white, Color.white, Color.white});
        }

		if( cSpriteOffset != null && cSpriteData != null ) 
		{
			if (m_CompositeSprites != null)
			{
				m_CompositeSprites.ForEach((s) => 
				{ 
					if(s != null)
					{
						// Each old piece is removed through its own manager, which may differ from
						// spriteManager.
						s.manager.RemoveSprite(s);
					}
				});

				m_CompositeSprites.Clear();
			}

			m_CompositeSprites = new System.Collections.Generic.List<Sprite>();

			// Creates one sprite per offset entry, so cSpriteData needs at least as many entries
			// as cSpriteOffset. Entry [1] gives the size, scaled by worldScale, and [0] gives the
			// texture corner.
			for(int i = 0;i < m_CompositeSpriteOffsets.Count;i++)
			{
				Vector3 cSpriteRenderSize = new Vector3(m_CompositeSpriteData[i][1].x * worldScale.x,
					m_CompositeSpriteData[i][1].y * worldScale.y, 100f);

				Sprite cSprite = spriteManager.AddSprite(gameObject, cSpriteRenderSize.x, cSpriteRenderSize.y,
					(int)m_CompositeSpriteData[i][0].x, (int)m_CompositeSpriteData[i][0].y, (int)m_CompositeSpriteData[i][1].x, (int)m_CompositeSpriteData[i][1].y, false);

				cSprite.hidden = true;
				// Names are 1-based: the third of five pieces is named COMPOSITE 3/5.
				cSprite.name = string.Format("COMPOSITE {0}/{1}", (i + 1), m_CompositeSpriteOffsets.Count);
				// ManageVisibility replaces this raw offset each frame with the button world
				// position plus the offset.
				cSprite.SetOffset(m_CompositeSpriteOffsets[i]);

				if(m_CompositeSpriteColors != null)
				{
					cSprite.SetColor(m_CompositeSpriteColors[i]); 
				}

				cSprite.drawLayer = spriteDrawLayer;
				m_CompositeSprites.Add(cSprite);
			}

		}
		else
		{
			if (m_CompositeSprites != null)
			{
				m_CompositeSprites.ForEach((s) => 
				{
					s.manager.RemoveSprite(s);
				});

				m_CompositeSprites.Clear();
				m_CompositeSprites = null;
			}
		}

        // New pieces were created hidden and are all shown together here; their placement follows
        // on the next ManageVisibility.
        if (m_CompositeSprites != null)
        {
            m_CompositeSprites.ForEach((s) => { s.hidden = false; });
        }
    }

    /// <summary>
    /// Passes every sprite returned by GetAllSprites to its own manager's SetBillboarded.
    /// </summary>
    public void SetBillboarded()
    {
        // For billboarding the sprites (costly, so use appropriately!)
        GetAllSprites().ForEach((s) => { s.manager.SetBillboarded(s); });
    }

    /// <summary>
    /// Collects into a new list in a fixed order: regular sprites, touched, glow, label, caption,
    /// composites, radio. Null slots are skipped, and changing the returned list leaves the
    /// button's own lists unchanged.
    /// </summary>
    public System.Collections.Generic.List<Sprite> GetAllSprites()
    {
        System.Collections.Generic.List<Sprite> allSprites = new System.Collections.Generic.List<Sprite>();
        if (m_RegularSprites != null)
        {
            m_RegularSprites.ForEach((s) => { allSprites.Add(s); });
        }
        if (m_TouchedSprite != null)
        {
            allSprites.Add(m_TouchedSprite);
        }
        if (m_GlowSprite != null)
        {
            allSprites.Add(m_GlowSprite);
        }
        if (m_LabelSprite != null)
        {
            allSprites.Add(m_LabelSprite);
        }
        if (m_CaptionSprite != null)
        {
            allSprites.Add(m_CaptionSprite);
        }
        if (m_CompositeSprites != null)
        {
            m_CompositeSprites.ForEach((s) => { allSprites.Add(s); });
        }
        if (m_RadioSprite != null)
        {
            allSprites.Add(m_RadioSprite);
        }

        return allSprites;
    }

    /// <summary>
    /// Removes every sprite from its manager, clears both labels, drops the spriteManager reference
    /// and destroys the button's GameObject. The label sprite goes to m_LabelSpriteManager when
    /// that is set, and all other sprites go through spriteManager, so it must still be assigned.
    /// </summary>
    public void DeInit()
    {
        if (m_RegularSprites != null)
        {
            m_RegularSprites.ForEach((s) => { spriteManager.RemoveSprite(s); });
            m_RegularSprites.Clear();
            m_RegularSprites = null;
        }
        if (m_TouchedSprite != null)
        {
            spriteManager.RemoveSprite(m_TouchedSprite);
            m_TouchedSprite = null;
        }
        if (m_GlowSprite != null)
        {
            spriteManager.RemoveSprite(m_GlowSprite);
            m_GlowSprite = null;
        }
        if (m_LabelSprite != null)
        {
            if (m_LabelSpriteManager != null)
            {
                m_LabelSpriteManager.RemoveSprite(m_LabelSprite);
            }
            else
            {
                spriteManager.RemoveSprite(m_LabelSprite);
            }

            m_LabelSprite = null;
        }
        if (m_CaptionSprite != null)
        {
            spriteManager.RemoveSprite(m_CaptionSprite);
            m_CaptionSprite = null;
        }
        if (m_CompositeSprites != null)
        {
            m_CompositeSprites.ForEach((s) => { spriteManager.RemoveSprite(s); });
            m_CompositeSprites.Clear();
            m_CompositeSprites = null;
        }
        if (m_RadioSprite != null)
        {
            spriteManager.RemoveSprite(m_RadioSprite);
            m_RadioSprite = null;
        }
        m_Label = string.Empty;
        m_CaptionLabel = string.Empty;
        spriteManager = null;
        Destroy(gameObject);
    }

    /// <summary>
    /// Stores the layer for sprites created later and moves the existing ones. Glow and label
    /// sprites are moved only when the current styles use them.
    /// </summary>
    public void SetSpriteDrawLayer(int iLayer)
    {      
        spriteDrawLayer = iLayer;

        if (m_RegularSprites != null)
        {
            foreach (Sprite r in m_RegularSprites)
                r.drawLayer = iLayer;
        }

        if (m_TouchedSprite != null)
        {
            m_TouchedSprite.drawLayer = iLayer;
        }
        if (m_GlowSprite != null)
        {
            if (m_PressedStyle == PressedStyle.NORMAL_WITH_GLOW || m_PressedStyle == PressedStyle.TOUCHED_WITH_GLOW)
                m_GlowSprite.drawLayer = iLayer;
        }
        if (m_LabelSprite != null)
        {
            if (m_LabelStyle == LabelStyle.SPRITE || m_LabelStyle == LabelStyle.TEXT_AND_SPRITE || m_LabelStyle == LabelStyle.TEXT_AND_SPRITE_WITH_CAPTIONS)
                m_LabelSprite.drawLayer = iLayer;
        }
        if (m_CaptionSprite != null && m_CaptionSpriteExists == true)
        {
            m_CaptionSprite.drawLayer = iLayer;
        }
        if (m_CompositeSprites != null)
        {
            m_CompositeSprites.ForEach((s) => { s.drawLayer = iLayer; });
        }
        if (m_RadioSprite != null)
        {
            m_RadioSprite.drawLayer = iLayer;
        }
    }

    /// <summary>
    /// Only the flag and the text mesh change here. Sprites are hidden by the next
    /// ManageVisibility, and bitmap text stops being drawn. A hidden button also ignores input and
    /// reports no clicks or presses.
    /// </summary>
    public void SetHidden(bool bHidden)
    {
        m_bHidden = bHidden;
        if (m_LabelSTM != null)
        {
            if (bHidden)
                m_LabelSTM.Hide(true);
            else
                m_LabelSTM.Show(true);
        }
    }

    /// <summary>
    /// A disabled button still draws, but DoUpdate, Click, Release and PressAndHold skip it, and
    /// IsPressed, GetPressed and GetClicked report false.
    /// </summary>
    public void SetEnabled(bool bEnabled)
    {
        if (m_bEnabled != bEnabled) m_bEnabled = bEnabled;
    }

    /// <summary>
    /// Maps the viewport positions of the button and its label into world space and applies the
    /// button transform. It then converts the button position back to viewport space to build
    /// m_TouchBounds, and rebuilds m_WorldBounds and the label and caption world positions.
    /// </summary>
    public void UpdateBoundsInfo()
    {
        Vector3 worldPos = Vector3.zero;
        Vector3 labelWorldPos = Vector3.zero;
		if ( RefCam != null )
        {
            // With an orthographic camera, ViewportToWorldPoint does the mapping and z is replaced
            // with zLayer.
            if(RefCam.isOrthoGraphic) {
		        worldPos = RefCam.ViewportToWorldPoint(new Vector3(m_ViewportPosition.x, m_ViewportPosition.y, 0f));
		        worldPos.z = zLayer;
		        m_WorldPosition = worldPos;
    		
		        labelWorldPos = RefCam.ViewportToWorldPoint(new Vector3(m_LabelViewportPosition.x, m_LabelViewportPosition.y, 0f));
		        labelWorldPos.z = zLayer;
            }
            else {
                // Otherwise the position is measured in pixels from the screen centre: x 0.25 on
                // an 800-pixel screen gives 200 - 400 = -200. Screen.width / 2 is integer
                // division, so an odd width loses the half pixel.
                worldPos = new Vector3(m_ViewportPosition.x * Screen.width - Screen.width/2, m_ViewportPosition.y * Screen.height - Screen.height /2, zLayer);
                labelWorldPos = new Vector3(m_LabelViewportPosition.x * Screen.width - Screen.width/2, m_LabelViewportPosition.y * Screen.height - Screen.height /2, zLayer);
            }
	    }

		m_WorldPosition = worldPos;

        // The world position is treated as local to the button's transform, so moving or scaling
        // the GameObject moves the touch box and label with it.
        Vector3 transformedPos = m_Transform.TransformPoint(m_WorldPosition);

        if (m_CaptionLabelExists && m_CaptionSprite != null)
        {
            Vector3 cLabelPos = m_Transform.TransformPoint(new Vector3(labelWorldPos.x + m_CaptionLabelOffset.x, labelWorldPos.y + m_CaptionLabelOffset.y, zLayer));
            m_CaptionLabelWorldPosition = cLabelPos;
            m_CaptionLabelWorldPosition.z -= .1f;
        }

        m_WorldBounds = new Bounds(transformedPos, m_TouchWorldSize);

        Vector3 vp = Vector3.zero;
        if (RefCam != null)
        {
            vp = RefCam.WorldToViewportPoint(transformedPos);
        }      

        // transform to new z-world for viewport check
        vp.z = 0;

        // The viewport point's z is zeroed because positions converted with ScreenToViewportPoint
        // from touches and the mouse have z 0, and touchSize has zero depth. Bounds size is the
        // full width, so a centre of 0.5 with touchSize.x 0.1 accepts x from 0.45 to 0.55.
        m_TouchBounds = new Bounds(vp, touchSize); // New z  value 0

        // The tab offset is added in world units only when m_TabCurrent is set; z is then pulled
        // 0.1 off zLayer, as for the caption text.
        m_LabelWorldPosition = m_Transform.TransformPoint(new Vector3((labelWorldPos.x + (m_TabCurrent ? m_TabCurrentOffset.x : 0f)),
                                                                        (labelWorldPos.y + (m_TabCurrent ? m_TabCurrentOffset.y : 0f)), zLayer));
        m_LabelWorldPosition.z -= .1f;
    }

    /// <summary>
    /// Consumes the click latch, returning true once per latched click and false afterwards. A
    /// hidden or disabled button returns false without clearing the latch.
    /// </summary>
    public bool GetClicked()
    {
        if (m_bHidden || !m_bEnabled)
        {
            return false;
        }

        if (m_ClickedInside)
        {
            m_ClickedInside = false;
            return true;
        }

        return false;
    }

    // Function is called when button is tapped (Released) AFTER being pressed
    public override void Click()
    {
        // An outside way to latch a click, ignored while hidden or disabled; it also drops any
        // partial two-step progress.
        if (m_bHidden || !m_bEnabled)
        {
            return;
        }

        m_ClickedInside = true;

        // Reset the step state
        m_CurrentStepState = GUIButton.StepState.NONE;
    }

    public override void Release()
    {
        if (m_bHidden || !m_bEnabled)
        {
            return;
        }
        // Returns the button to its normal look at once: state and latches are cleared, two-step
        // progress resets, and the touched sprite's inflation is undone.
        m_State = GUIButtonState.Normal; // Goes back to the normal state instantly
        m_Pressed = false;
        m_Highlighted = false;
        m_ClickedInside = false;

        // Reset the step state
        m_CurrentStepState = GUIButton.StepState.NONE;

        ResetSizeAfterButtonTouched();

    }

    /// <summary>
    /// Forces the pressed look from outside. It sets the state and the press latch, refreshes the
    /// sprites immediately and starts the inflate animation. Coroutines need an active GameObject,
    /// so an inactive one only logs an error.
    /// </summary>
    public override void PressAndHold()
    {
        if (m_bHidden || !m_bEnabled)
        {
            return;
        }
        m_State = GUIButtonState.Pressed;
        m_Pressed = true;

        ManageVisibility();

        if (gameObject.active)
        {
            StartCoroutine(AnimateButtonTouchedSize());
        }
        else
        {
            Debug.LogError(gameObject.name + " GameObject not active");
        }
    }

    // True - pressed or being touched but unmoved away from the bounds regardless of being released from the touch screen
    public override bool IsPressed()
    {
        if (m_bHidden || !m_bEnabled)
        {
            return false;
        }

        // Unlike GetPressed, this does not clear the latch, and a highlighted button also counts
        // as pressed.
        return m_Pressed || m_Highlighted;
    }

    public override bool IsHidden()
    {
        return m_bHidden;
    }

    /// <summary>
    /// Consumes the press latch set at touch-down, so it returns true once per press.
    /// </summary>
    public bool GetPressed()
    {
        if (m_bHidden || !m_bEnabled)
        {
            return false;
        }
        if (m_Pressed)
        {
            m_Pressed = false;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Polls the touch screen for this button, and the static helpers call it before reading the
    /// latches. Hidden or disabled buttons do not read input at all.
    /// </summary>
    public void DoUpdate()
    {
        if (m_bHidden || !m_bEnabled)
        {
            return;
        }
        
        HandleSmartphoneInput();
    }

    /// <summary>
    /// Hides a single sprite through spriteManager; it is used on each element of the regular
    /// sprite list.
    /// </summary>
    void HideAll(Sprite s)
    {
        spriteManager.HideSprite(s);
    }

    // Shows or hides the button's sprites according to its hidden state, pressed state, toggle and styles
    private void ManageVisibility()
    {
        // Does nothing unless the manager, the touched sprite and at least one regular sprite
        // exist. A hidden button hides every sprite. Otherwise the normal and pressed branches
        // choose which sprites to show and place them at m_WorldPosition with SetOffset, most
        // shown sprites also go through Transform, and the caption sprite is handled after both
        // branches.
        if ((spriteManager != null) && (m_TouchedSprite != null) && (m_RegularSprites != null) && (m_RegularSprites.Count > 0))
        {
            if (m_bHidden)
            {
                m_RegularSprites.ForEach((s) => { HideAll(s); });
                spriteManager.HideSprite(m_TouchedSprite);
                if (m_GlowSprite != null)
                {
                    spriteManager.HideSprite(m_GlowSprite);
                }
                if (m_LabelSprite != null)
                {
                    if (m_LabelSpriteManager != null)
                    {
                        m_LabelSpriteManager.HideSprite(m_LabelSprite);
                    }
                    else
                    {
                        spriteManager.HideSprite(m_LabelSprite);
                    }
                }
                if (m_CaptionSprite != null)
                {
                    spriteManager.HideSprite(m_CaptionSprite);
                }

                if (m_CompositeSprites != null)
                {
                    m_CompositeSprites.ForEach((s) => { spriteManager.HideSprite(s); });
                }

                if (m_RadioSprite != null)
                {
                    spriteManager.HideSprite(m_RadioSprite);
                }
            }
            else
            {
                if (m_State == GUIButtonState.Normal)
                {
                    if (m_ToggleButton == false)
                    {
                        // RADIO while active: the radio sprite replaces both the regular and the
                        // touched sprites. While inactive, the current regular sprite shows and
                        // the radio sprite hides.
                        if (m_PressedStyle == GUIButton.PressedStyle.RADIO)
                        {
                            if (RadioBtnActive) // Skin is ON - Show Radio Button Display
                            {
                                m_RegularSprites.ForEach((s) => { spriteManager.HideSprite(s); });
                                spriteManager.HideSprite(m_TouchedSprite);

                                m_RadioSprite.SetOffset(m_WorldPosition);
                                spriteManager.ShowSprite(m_RadioSprite);
                                spriteManager.Transform(m_RadioSprite);
                            }
                            else // Skin is OFF - We are Inactive
                            {
                                m_RegularSprites.ForEach((s) => { if (s != CurrentRegularSprite) { spriteManager.HideSprite(s); } });

                                CurrentRegularSprite.SetOffset(m_WorldPosition);
                                spriteManager.ShowSprite(CurrentRegularSprite);
                                spriteManager.Transform(CurrentRegularSprite);
                                spriteManager.HideSprite(m_TouchedSprite);
                                spriteManager.HideSprite(m_RadioSprite);
                            }
                        }
                        else
                        {
                            // Other styles keep only the current regular sprite visible, and
                            // Highlighted overlays the touched sprite on it.
                            m_RegularSprites.ForEach((s) => { if (s != CurrentRegularSprite) { spriteManager.HideSprite(s); } });

                            CurrentRegularSprite.SetOffset(m_WorldPosition);
                            spriteManager.ShowSprite(CurrentRegularSprite);
                            spriteManager.Transform(CurrentRegularSprite);
                            if (m_Highlighted)
                            {
                                m_TouchedSprite.SetOffset(m_WorldPosition);
                                spriteManager.ShowSprite(m_TouchedSprite);
                            }
                            else
                            {
                                spriteManager.HideSprite(m_TouchedSprite);
                            }
                        }
                    }
                    else
                    {
                        // A toggled-on button looks pressed. Glow styles keep the current regular
                        // sprite, with the glow decided further down, and other styles show the
                        // touched sprite in its place.
                        if (m_Toggle == ToggleStatus.ON)
                        {
                            m_RegularSprites.ForEach((s) => { spriteManager.HideSprite(s); });

                            if (m_PressedStyle == GUIButton.PressedStyle.NORMAL_WITH_GLOW || m_PressedStyle == GUIButton.PressedStyle.TOUCHED_WITH_GLOW)
                            {
                                CurrentRegularSprite.SetOffset(m_WorldPosition);
                                spriteManager.ShowSprite(CurrentRegularSprite);
                                spriteManager.Transform(CurrentRegularSprite);
                            }
                            else
                            {
                                m_TouchedSprite.SetOffset(m_WorldPosition);
                                spriteManager.ShowSprite(m_TouchedSprite);
                                spriteManager.Transform(m_TouchedSprite);
                            }
                        }
                        else if (m_Toggle == ToggleStatus.OFF || m_Toggle == ToggleStatus.NONE)
                        {
                            // OFF and NONE look like an untoggled normal button.
                            m_RegularSprites.ForEach((s) => { if (s != CurrentRegularSprite) { spriteManager.HideSprite(s); } });

                            CurrentRegularSprite.SetOffset(m_WorldPosition);
                            spriteManager.ShowSprite(CurrentRegularSprite);
                            spriteManager.Transform(CurrentRegularSprite);
                            spriteManager.HideSprite(m_TouchedSprite);
                        }
                    }

                    // Show label sprite when the main sprite is reset
                    if (m_LabelSprite != null)
                    {
                        // The label sprite sits at the world position plus spriteLabelOffset, with
                        // z lowered by 50. SPRITE shows it in every case, while the
                        // TEXT_AND_SPRITE styles show it only when m_LabelStatus is SPRITE.
                        if (m_LabelStyle == LabelStyle.SPRITE)
                        {
                            Vector3 p = m_WorldPosition;
                            p.x += spriteLabelOffset.x;
                            p.y += spriteLabelOffset.y;
                            p.z -= 50f;
                            m_LabelSprite.SetOffset(p);
                            if (m_LabelSpriteManager != null)
                            {
                                m_LabelSpriteManager.ShowSprite(m_LabelSprite);
                                m_LabelSpriteManager.Transform(m_LabelSprite);
                            }
                            else
                            {
                                spriteManager.ShowSprite(m_LabelSprite);
                                spriteManager.Transform(m_LabelSprite);
                            }
                        }
                        else if ((m_LabelStyle == LabelStyle.TEXT_AND_SPRITE) || (m_LabelStyle == LabelStyle.TEXT_AND_SPRITE_WITH_CAPTIONS))
                        {
                            if (m_LabelStatus == LabelStatus.TEXT)
                            {
                                if (m_LabelSpriteManager != null)
                                {
                                    m_LabelSpriteManager.HideSprite(m_LabelSprite);
                                }
                                else
                                {
                                    spriteManager.HideSprite(m_LabelSprite);
                                }
                            }
                            else
                            {
                                Vector3 l = m_WorldPosition;
                                l.x += spriteLabelOffset.x;
                                l.y += spriteLabelOffset.y;
                                l.z -= 50f;
                                m_LabelSprite.SetOffset(l);
                                if (m_LabelSpriteManager != null)
                                {
                                    m_LabelSpriteManager.ShowSprite(m_LabelSprite);
                                    m_LabelSpriteManager.Transform(m_LabelSprite);
                                }
                                else
                                {
                                    spriteManager.ShowSprite(m_LabelSprite);
                                    spriteManager.Transform(m_LabelSprite);
                                }
                            }
                        }
                    }
                    // Position the composite sprites relative to the button
                    if (m_CompositeSprites != null)
                    {
                        // Each piece follows the button at its stored offset; a world position of
                        // (100,200,zLayer) with offset (10,-5) gives (110,195,zLayer).
                        for (int i = 0; i < m_CompositeSprites.Count; i++)
                        {
                            Sprite s = m_CompositeSprites[i];
                            Vector2 cOffset = m_CompositeSpriteOffsets[i];
                            s.SetOffset(m_WorldPosition + new Vector3(cOffset.x, cOffset.y, 0f));
                        }
                    }

                    if (m_GlowSprite != null)
                    {
                        // Glow in the normal state: a persistent glow shows behind the first
                        // regular sprite. A two-step button hides the glow only once step progress
                        // is back to NONE, leaving it as it was mid-sequence. Otherwise the glow
                        // hides.
                        if (m_PersistentGlow)
                        {
                            spriteManager.MoveBehind(m_GlowSprite, m_RegularSprites[0]);
                            m_GlowSprite.SetOffset(m_WorldPosition);
                            spriteManager.ShowSprite(m_GlowSprite);
                            spriteManager.Transform(m_GlowSprite);
                        }
                        else if (m_TwoStep)
                        {
                            if (m_CurrentStepState == StepState.NONE)
                            {
                                spriteManager.HideSprite(m_GlowSprite);
                            }
                        }
                        else
                        {
                            spriteManager.HideSprite(m_GlowSprite);
                        }
                    }
                }
                else if (m_State == GUIButtonState.Pressed)
                {
                    // Pressed without a toggle. RADIO hides the regular sprites and shows the
                    // radio or the touched sprite depending on RadioBtnActive. NORMAL_WITH_GLOW
                    // keeps the regular sprite and leaves the glow below to mark the press.
                    // TOUCHED_WITH_GLOW adds the touched sprite, on a two-step button only while
                    // highlighted. Other styles swap to the touched sprite.
                    if (m_ToggleButton == false)
                    {
                        if (m_PressedStyle == GUIButton.PressedStyle.RADIO)
                        {
                            m_RegularSprites.ForEach((s) => { spriteManager.HideSprite(s); });
                            if (RadioBtnActive)
                            {
                                spriteManager.HideSprite(m_TouchedSprite);

                                m_RadioSprite.SetOffset(m_WorldPosition);
                                spriteManager.ShowSprite(m_RadioSprite);
                                spriteManager.Transform(m_RadioSprite);
                            }
                            else
                            {
                                m_TouchedSprite.SetOffset(m_WorldPosition);
                                spriteManager.ShowSprite(m_TouchedSprite);
                                spriteManager.Transform(m_TouchedSprite);
                                spriteManager.HideSprite(m_RadioSprite);
                            }
                        }
                        else
                        {
                            m_RegularSprites.ForEach((s) => { spriteManager.HideSprite(s); });
                            if (m_PressedStyle == GUIButton.PressedStyle.NORMAL_WITH_GLOW)
                            {
                                CurrentRegularSprite.SetOffset(m_WorldPosition);
                                spriteManager.ShowSprite(CurrentRegularSprite);
                                spriteManager.Transform(CurrentRegularSprite);
                            }
                            else if (m_PressedStyle == GUIButton.PressedStyle.TOUCHED_WITH_GLOW)
                            {
                                CurrentRegularSprite.SetOffset(m_WorldPosition);
                                spriteManager.ShowSprite(CurrentRegularSprite);
                                spriteManager.Transform(CurrentRegularSprite);
                                if ((!m_TwoStep) || (m_TwoStep && m_Highlighted))
                                {
                                    m_TouchedSprite.SetOffset(m_WorldPosition);
                                    spriteManager.ShowSprite(m_TouchedSprite);
                                    spriteManager.Transform(m_TouchedSprite);
                                }
                            }
                            else
                            {
                                m_TouchedSprite.SetOffset(m_WorldPosition);
                                spriteManager.ShowSprite(m_TouchedSprite);
                                spriteManager.Transform(m_TouchedSprite);
                            }
                        }
                    }
                    else
                    {
                        // Pressed with a toggle: ON and NONE show the pressed look, while OFF
                        // shows the regular sprite with the touched sprite hidden.
                        if ((m_Toggle == ToggleStatus.ON) || (m_Toggle == ToggleStatus.NONE))
                        {
                            m_RegularSprites.ForEach((s) => { spriteManager.HideSprite(s); });
                            if (m_PressedStyle == GUIButton.PressedStyle.NORMAL_WITH_GLOW || m_PressedStyle == GUIButton.PressedStyle.TOUCHED_WITH_GLOW)
                            {
                                CurrentRegularSprite.SetOffset(m_WorldPosition);
                                spriteManager.ShowSprite(CurrentRegularSprite);
                                spriteManager.Transform(CurrentRegularSprite);
                                // Show touched sprite when appropriate
                                if (m_PressedStyle == GUIButton.PressedStyle.TOUCHED_WITH_GLOW)
                                {
                                    m_TouchedSprite.SetOffset(m_WorldPosition);
                                    spriteManager.ShowSprite(m_TouchedSprite);
                                    spriteManager.Transform(m_TouchedSprite);
                                }
                            }
                            else
                            {
                                m_TouchedSprite.SetOffset(m_WorldPosition);
                                spriteManager.ShowSprite(m_TouchedSprite);
                                spriteManager.Transform(m_TouchedSprite);
                            }
                        }
                        else if (m_Toggle == ToggleStatus.OFF)
                        {
                            m_RegularSprites.ForEach((s) => { if (s != CurrentRegularSprite) { spriteManager.HideSprite(s); } });

                            CurrentRegularSprite.SetOffset(m_WorldPosition);
                            spriteManager.ShowSprite(CurrentRegularSprite);
                            spriteManager.Transform(CurrentRegularSprite);
                            spriteManager.HideSprite(m_TouchedSprite); // Whenever toggled OFF, the touched sprite has to be hidden
                        }
                    }
                    if (m_LabelSprite != null)
                    { // Show label sprite when the main sprite is reset
                        if (m_LabelStyle == LabelStyle.SPRITE)
                        {
                            Vector3 p = m_WorldPosition;
                            p.x += spriteLabelOffset.x;
                            p.y += spriteLabelOffset.y;
                            p.z -= 50f;
                            m_LabelSprite.SetOffset(p);
                            if (m_LabelSpriteManager != null)
                            {
                                m_LabelSpriteManager.ShowSprite(m_LabelSprite);
                                m_LabelSpriteManager.Transform(m_LabelSprite);
                            }
                            else
                            {
                                spriteManager.ShowSprite(m_LabelSprite);
                                spriteManager.Transform(m_LabelSprite);
                            }
                        }
                        else if ((m_LabelStyle == LabelStyle.TEXT_AND_SPRITE) || (m_LabelStyle == LabelStyle.TEXT_AND_SPRITE_WITH_CAPTIONS))
                        {
                            if (m_LabelStatus == LabelStatus.TEXT)
                            {
                                if (m_LabelSpriteManager != null)
                                {
                                    m_LabelSpriteManager.HideSprite(m_LabelSprite);
                                }
                                else
                                {
                                    spriteManager.HideSprite(m_LabelSprite);
                                }
                            }
                            else
                            {
                                Vector3 l = m_WorldPosition;
                                l.x += spriteLabelOffset.x;
                                l.y += spriteLabelOffset.y;
                                l.z -= 50f;
                                m_LabelSprite.SetOffset(l);
                                if (m_LabelSpriteManager != null)
                                {
                                    // Unlike the normal state, the pressed state calls MoveToFront
                                    // on the label sprite before showing it.
                                    m_LabelSpriteManager.MoveToFront(m_LabelSprite);
                                    m_LabelSpriteManager.ShowSprite(m_LabelSprite);
                                    m_LabelSpriteManager.Transform(m_LabelSprite);
                                }
                                else
                                {
                                    spriteManager.MoveToFront(m_LabelSprite);
                                    spriteManager.ShowSprite(m_LabelSprite);
                                    spriteManager.Transform(m_LabelSprite);
                                }

                                if (m_CompositeSprites != null)
                                {
                                    for (int i = 0; i < m_CompositeSprites.Count; i++)
                                    {
                                        Sprite s = m_CompositeSprites[i];
                                        Vector2 cOffset = m_CompositeSpriteOffsets[i];
                                        s.SetOffset(m_WorldPosition + m_CaptionSpriteOffset + new Vector3(cOffset.x, cOffset.y, 0f));
                                    }
                                }
                            }
                        }
                    }
                    // Composite pieces are placed at the world position plus their own offset
                    // here, as in the normal state.
                    if (m_CompositeSprites != null)
                    {
                        for (int i = 0; i < m_CompositeSprites.Count; i++)
                        {
                            Sprite s = m_CompositeSprites[i];
                            Vector2 cOffset = m_CompositeSpriteOffsets[i];
                            s.SetOffset(m_WorldPosition + new Vector3(cOffset.x, cOffset.y, 0f));
                        }
                    }

                    if (m_GlowSprite != null)
                    {
                        // Pressed glow applies only to the glow styles. Without two-step it shows
                        // behind the first regular sprite. With two-step it shows when the glow is
                        // persistent or the sequence has reached HIGHLIGHT_TO_PRESSED, and hides
                        // otherwise.
                        if (m_PressedStyle == GUIButton.PressedStyle.NORMAL_WITH_GLOW || m_PressedStyle == GUIButton.PressedStyle.TOUCHED_WITH_GLOW)
                        {
                            if (m_TwoStep)
                            {
                                if (m_PersistentGlow || m_CurrentStepState == StepState.HIGHLIGHT_TO_PRESSED)
                                {
                                    spriteManager.MoveBehind(m_GlowSprite, m_RegularSprites[0]);
                                    m_GlowSprite.SetOffset(m_WorldPosition);
                                    spriteManager.ShowSprite(m_GlowSprite);
                                    spriteManager.Transform(m_GlowSprite);
                                }
                                else
                                {
                                    spriteManager.HideSprite(m_GlowSprite);
                                }
                            }
                            else
                            {
                                spriteManager.MoveBehind(m_GlowSprite, m_RegularSprites[0]);
                                m_GlowSprite.SetOffset(m_WorldPosition);
                                spriteManager.ShowSprite(m_GlowSprite);
                                spriteManager.Transform(m_GlowSprite);
                            }
                        }
                    }
                }

                // In either state, the caption sprite sits at the world position plus
                // m_CaptionSpriteOffset and is moved to the front, unless its hidden flag is set.
                if (m_CaptionSprite != null)
                {
                    if (m_CaptionSpriteHidden == false)
                    {
                        m_CaptionSprite.SetOffset(m_WorldPosition + m_CaptionSpriteOffset);
                        spriteManager.MoveToFront(m_CaptionSprite);
                        spriteManager.ShowSprite(m_CaptionSprite);
                        spriteManager.Transform(m_CaptionSprite);
                    }
                    else
                    {
                        spriteManager.HideSprite(m_CaptionSprite);
                    }
                }
            }
        }
    }


    public void SetAlpha(float alpha)
    {
        SetAlpha(alpha, ALL_LAYERS);
    }
    /// <summary>
    /// Applies alpha to the layers selected by mask, skipping a layer whose alpha already matches
    /// at two-decimal precision. Values are truncated after multiplying by 100, so 0.504 and 0.509
    /// both give 50 and count as equal, while 0.5 and 0.51 differ.
    /// </summary>
    public void SetAlpha(float alpha, int mask)
    {
        // Discount various layers
        if ((mask & GUIButton.REGULAR_SPRITE_LAYER) > 0)
        {
            if (m_RegularSprites != null)
            {
                // Regular and glow sprites change through SetColor alone, whereas the touched,
                // label, caption, radio and composite-layer changes are followed by UpdateColors
                // on the owning manager.
                m_RegularSprites.ForEach((s) => { if ((int)(s.color.a * 100) != (int)(alpha * 100)) s.SetColor(new Color(s.color.r, s.color.g, s.color.b, alpha)); });
            }
        }
        if ((mask & GUIButton.TOUCHED_SPRITE_LAYER) > 0)
        {
            if ((m_TouchedSprite != null) && ((int)(m_TouchedSprite.color.a * 100) != (int)(alpha * 100)))
            {
                m_TouchedSprite.SetColor(new Color(m_TouchedSprite.color.r, m_TouchedSprite.color.g, m_TouchedSprite.color.b, alpha));
                spriteManager.UpdateColors(m_TouchedSprite);
            }
        }
        if ((mask & GUIButton.TEXT_LABEL_LAYER) > 0)
        {
            // Text layers only change the stored colour, which Update uses the next time it draws.
            if ((int)(m_LabelColor.a * 100) != (int)(alpha * 100))
            {
                m_LabelColor.a = alpha;
            }
        }
        if ((mask & GUIButton.TOUCHED_TEXT_LABEL_LAYER) > 0)
        {
            if ((int)(m_TouchedLabelColor.a * 100) != (int)(alpha * 100))
            {
                m_TouchedLabelColor.a = alpha;
            }
        }
        if ((mask & GUIButton.GLOW_SPRITE_LAYER) > 0)
        {
            if ((m_GlowSprite != null) && ((int)(m_GlowSprite.color.a * 100) != (int)(alpha * 100)))
            {
                m_GlowSprite.SetColor(new Color(m_GlowSprite.color.r, m_GlowSprite.color.g, m_GlowSprite.color.b, alpha));
            }
        }
        if ((mask & GUIButton.CENTERED_LABEL_SPRITE_LAYER) > 0)
        {
            if ((m_LabelSprite != null) && ((int)(m_LabelSprite.color.a * 100) != (int)(alpha * 100)))
            {
                m_LabelSprite.color.a = alpha;
                if (m_LabelSpriteManager != null)
                {
                    m_LabelSpriteManager.UpdateColors(m_LabelSprite);
                }
                else
                {
                    spriteManager.UpdateColors(m_LabelSprite);

                }
            }
            // The centred-label layer also fades the composite pieces, so they respond to either
            // CENTERED_LABEL_SPRITE_LAYER or COMPOSITE_SPRITE_LAYER.
            if (m_CompositeSprites != null)
            {
                m_CompositeSprites.ForEach((s) => { if ((int)(s.color.a * 100) != (int)(alpha * 100)) s.SetColor(new Color(s.color.r, s.color.g, s.color.b, alpha)); });
            }
        }
        if ((mask & GUIButton.SECONDARY_LABEL_SPRITE_LAYER) > 0)
        {
            if ((m_CaptionSprite != null) && ((int)(m_CaptionSprite.color.a * 100) != (int)(alpha * 100)))
            {
                m_CaptionSprite.color.a = alpha;
                spriteManager.UpdateColors(m_CaptionSprite);
            }
        }
        if ((mask & GUIButton.RADIO_SPRITE_LAYER) > 0)
        {
            if ((m_RadioSprite != null) && ((int)(m_RadioSprite.color.a * 100) != (int)(alpha * 100)))
            {
                m_RadioSprite.color.a = alpha;
                spriteManager.UpdateColors(m_RadioSprite);
            }
        }
        if ((mask & GUIButton.COMPOSITE_SPRITE_LAYER) > 0)
        {
            if (m_CompositeSprites != null)
            {
                m_CompositeSprites.ForEach((s) => { if ((int)(s.color.a * 100) != (int)(alpha * 100)) { s.color.a = alpha; spriteManager.UpdateColors(s); } });
            }
        }
    }


    //gets the alpha of regular sprite
    public float Alpha
    {
        // Reads the first regular sprite's alpha, so at least one regular sprite must exist;
        // setting goes through SetAlpha with ALL_LAYERS.
        get
        {
            return m_RegularSprites[0].color.a;
        }
        set
        {
            SetAlpha(value);
        }
    }

    /// <summary>
    /// Stores the offset and applies it only to the first regular sprite.
    /// </summary>
    public void SetRotationalOffset(float offset)
    {	
        rotOffset = offset;

        m_RegularSprites[0].SetRotationOffset(rotOffset);

    }

    private float rotOffset;
    /// <summary>
    /// Each frame, bounds are updated first so that ManageVisibility places sprites at the current
    /// position, and text drawing follows using the label positions UpdateBoundsInfo just computed.
    /// Input is not read here; it comes from DoUpdate.
    /// </summary>
    void Update()
    {
        UpdateBoundsInfo();

        ManageVisibility();



        if (m_bHidden == true)
        {
            if ((m_LabelSTM != null))
            {
                m_LabelSTM.Hide();
            }

        }
        else
        {

            if (m_LabelStyle == LabelStyle.TEXT_AND_SPRITE_WITH_CAPTIONS)
            {
                // Caption text needs the captions style, m_CaptionLabelExists, a non-empty
                // CaptionLabel and no hide flag. It is left-aligned and wraps only for a positive
                // m_CaptionLabelWrapWidth.
                if ((m_CaptionLabelExists == true) && (CaptionLabel.Length > 0) && ((m_CaptionLabelHidden == false)))
                {
                    if (m_CaptionLabelWrapWidth <= 0)
                        NNAIGUI.DrawStringWithShadow(m_CaptionFontIndex, m_CaptionLabel, m_CaptionLabelWorldPosition, m_CaptionLabelSize, BitmapFontHorizontalAlignment.Left, labelVerticalAlignment, m_CaptionLabelColor);
                    else
                    {
                        FontManager.GetInstance().GetFont(m_CaptionFontIndex).DrawWrappedString(m_CaptionLabelWrapWidth, CaptionLabel, m_CaptionLabelWorldPosition, m_CaptionLabelSize, 
                                                                                                BitmapFontHorizontalAlignment.Left, labelVerticalAlignment, m_CaptionLabelColor, m_CaptionLabelOverrideLineHeight, m_CaptionLabelLineHeight);
                    }
                }
            }

            // A null or empty m_Label draws nothing and leaves the text mesh where it was.
            if (m_Label != null && m_Label != string.Empty)
            {
                if (m_LabelStyle == LabelStyle.TEXT || m_LabelStyle == LabelStyle.TEXT_AND_SPRITE_WITH_CAPTIONS || m_LabelStyle == GUIButton.LabelStyle.TEXT_AND_SPRITE)
                {

                    // Text mesh path: the colour follows the pressed state, and the position is
                    // the label world position plus the label offset and m_STMOffset.
                    if (m_LabelSTM != null)
                    {
                        if (m_State == GUIButtonState.Pressed)
                        {
                            m_LabelSTM.MainColor = m_TouchedLabelSTMColor;
                        }
                        else
                        {
                            m_LabelSTM.MainColor = m_LabelColor;
                        }
                        m_LabelSTM.Position = m_LabelWorldPosition + m_LabelWorldOffset + m_STMOffset;

                    }
                    else
                    {

                        if (m_LabelWrapWidth <= 0)
                        {
                            // Colour choice: pressed tabbed buttons use the active tab colour and
                            // other pressed buttons the touched colour. When not pressed, tabbed
                            // buttons use the active or inactive colour depending on m_TabCurrent,
                            // and others use m_LabelColor.
                            Color tabTextColor = Color.white;
                            if (m_State == GUIButtonState.Pressed)
                            {
                                if (m_TabbedButton == true)
                                    tabTextColor = m_TabbedActiveColor;
                                else
                                    tabTextColor = m_TouchedLabelColor;
                            }
                            else
                            {
                                if (m_TabbedButton == true)
                                {
                                    tabTextColor = m_TabCurrent ? m_TabbedActiveColor : m_TabbedInactiveColor;
                                }
                                else
                                {
                                    tabTextColor = m_LabelColor;
                                }
                            }
                            // The current tab is drawn larger; with the defaults, a size of 1
                            // becomes 1 × 1.2 = 1.2.
                            NNAIGUI.DrawStringWithShadow(m_LabelFontIndex, m_Label, m_LabelWorldPosition + m_LabelWorldOffset, m_TabCurrent ? m_LabelSize * m_TabCurrentScale : m_LabelSize, labelHorizontalAlignment, labelVerticalAlignment, tabTextColor);
                        }
                        else
                        {
                            // Wrapped text uses the same size scaling but chooses only between the
                            // touched and normal colours, ignoring the tab colours, and passes
                            // m_LabelIndexPairs and m_LabelTextColors.
                            FontManager.GetInstance().GetFont(m_LabelFontIndex).DrawWrappedString(m_LabelWrapWidth, m_Label,
                                                                                                    m_LabelWorldPosition + m_LabelWorldOffset,
                                                                                                    m_TabCurrent ? m_LabelSize * m_TabCurrentScale : m_LabelSize,
                                                                                                    labelHorizontalAlignment, labelVerticalAlignment,
                                                                                                    m_State == GUIButtonState.Pressed ? m_TouchedLabelColor : m_LabelColor, m_LabelOverrideLineHeight, m_LabelLineHeight, m_LabelIndexPairs, m_LabelTextColors);
                        }
                    }
                }
            }
        }
    }

    void OnDestroy()
    {
        // Handle accessing state
        if (isBeingAccessed == true)
        {
            // Releases the shared access flag if this button held it, so other buttons can take
            // touches after this one is destroyed mid-press.
            GUIState.Accessing = false;
            isBeingAccessed = false;
        }
    }

    /// <summary>
    /// Walks every current touch. A touch beginning inside claims the button, later phases of that
    /// finger update the pressed state, and its end decides the click. Positions are converted with
    /// Camera.mainCamera rather than RefCam.
    /// </summary>
    void HandleSmartphoneInput()
    {
        Vector3 touchPositionInViewport = Vector3.zero;
        foreach (Touch touch in Input.touches)
        {
            // compute touched position in viewport coords
            touchPositionInViewport = Camera.mainCamera.ScreenToViewportPoint(touch.position);
            switch (touch.phase)
            {
                case TouchPhase.Began:
                    if (!GUIState.Accessing && !isBeingAccessed) // if nobody else is accessing, then the current object touch will access (otherwise ignore)
                    {
                        // if current object was touched
                        if (m_CurrentFingerID == -1 && m_TouchBounds.Contains(touchPositionInViewport))
                        {
                            // A new claim first undoes any leftover inflation, then sets the
                            // shared and local access flags, so no other button takes this or
                            // another touch until it ends.
                            ResetSizeAfterButtonTouched();
                            
							// globalize touch accessing state to prevent others from accessing

							GUIState.Accessing = true;
                            isBeingAccessed = true;

                            // Sets the press latch for GetPressed. The return after the finger is
                            // recorded leaves the remaining touches of this frame unprocessed for
                            // this button.
                            m_Pressed = true;

                            // Two-step: a highlighted button goes straight to
                            // HIGHLIGHT_TO_PRESSED. Otherwise the first tap starts
                            // NONE_TO_HIGHLIGHT, and a later tap keeps whatever stage was reached.
                            if (m_TwoStep)
                            {
                                if (m_Highlighted)
                                {
                                    m_CurrentStepState = StepState.HIGHLIGHT_TO_PRESSED;
                                }
                                else if (m_CurrentStepState == StepState.NONE)
                                {
                                    m_CurrentStepState = StepState.NONE_TO_HIGHLIGHT;
                                }
                            }
                            // store finger ID
                            m_CurrentFingerID = touch.fingerId;
                            // set object state to pressed
                            m_State = GUIButtonState.Pressed;

                            // stop processing the remaining touches
                            return;
                        }
                    }
                    break;

                case TouchPhase.Stationary:
                case TouchPhase.Moved:              // on the move
                    // Only the owning finger, while this button holds the access flags, can change
                    // the state; sliding out makes it Normal and sliding back in makes it Pressed
                    // again.
                    if (isBeingAccessed && GUIState.Accessing && m_CurrentFingerID != -1 && touch.fingerId == m_CurrentFingerID) // current object was being touched, continue accessing
                    {
                        if (m_TouchBounds.Contains(touchPositionInViewport)) // if still inside the collider, set state to pressed
                        {
                            m_State = GUIButtonState.Pressed;
                        }
                        else
                        {
                            m_State = GUIButtonState.Normal; // else set state to normal
                        }
                    }
                    break;

                default:                            // Anything else is treated as touch cancelled or ended. Check if this particular touch was detected by the current object as being the original touch, else ignore
                    // Ended and Canceled both release the finger, the access flags and the pressed
                    // state, but only an Ended touch inside the box can latch a click.
                    if (m_CurrentFingerID == touch.fingerId)
                    {
                        if (touch.phase == TouchPhase.Ended)
                        {
                            if (m_TouchBounds.Contains(touchPositionInViewport)) // trigger clicked
                            {
                                // Two-step trace without highlight: tap one begins
                                // NONE→NONE_TO_HIGHLIGHT, and its release moves to
                                // HIGHLIGHT_TO_PRESSED with no click. Tap two keeps that stage,
                                // and its release latches the click and returns to NONE.
                                if (m_TwoStep)
                                {
                                    if (CurrentStepState == StepState.NONE_TO_HIGHLIGHT)
                                    {
                                        m_CurrentStepState = StepState.HIGHLIGHT_TO_PRESSED;
                                    }
                                    else if (m_CurrentStepState == StepState.HIGHLIGHT_TO_PRESSED || m_Highlighted)
                                    {
                                        m_ClickedInside = true;
                                        m_CurrentStepState = StepState.NONE;
                                    }
                                }
                                else if (isBeingAccessed && GUIState.Accessing) // Check added to prevent accessing when RadioBtn is not visible
                                {
                                    // A one-step click also requires this button to still hold the
                                    // access flags when the touch ends.
                                    m_ClickedInside = true;
                                }
                            }
                        }
                        m_CurrentFingerID = -1; // clear the stored finger ID
                        if (isBeingAccessed)
                        {
                            GUIState.Accessing = false; // clear the global accessing state
                            isBeingAccessed = false;
                        }
                        // set object state back to normal
                        m_State = GUIButtonState.Normal;
                    }
                    break;
            }
        } // end of for-loop (each touch)
        // check the number of touches, if no more touches, then clear the current object state
        if (Input.touchCount == 0)
        {
            // With no touches left, any ownership this button held is dropped; the shared flag is
            // cleared only if this button held it.
            if (isBeingAccessed)
            {
                GUIState.Accessing = false;
            }
            isBeingAccessed = false;
            m_CurrentFingerID = -1;
        }
    }

    /// <summary>
    /// Cancels a press from outside: a visible button in Pressed or Hover returns to Normal and
    /// gives up its finger and access flags. Latches already set are kept.
    /// </summary>
    public void Untouch()
    {
        if (m_bHidden == false)
        {
            if (m_State == GUIButtonState.Pressed || m_State == GUIButtonState.Hover)
            {
                if (m_State != GUIButtonState.Normal)
                {
                    m_State = GUIButtonState.Normal;
                    m_CurrentFingerID = -1;
                    if (isBeingAccessed == true)
                    {
                        GUIState.Accessing = false;
                        isBeingAccessed = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Mouse version of the touch logic, for the left button. isMouseClickedInside is only the
    /// button-down frame; containment is tested further down.
    /// </summary>
    void HandleDesktopInput()
    {
        Vector3 touchPositionInViewport = Vector3.zero;
        // Check how the mouse interacts with this object, if at all
        bool isMouseClicked = false;
        bool isMouseReleased = false;
        bool isMouseStationaryDown = false;
        bool isMouseClickedInside = Input.GetMouseButtonDown(0);
        bool isMouseDown = Input.GetMouseButton(0);
        bool isMouseUp = Input.GetMouseButtonUp(0);

        if (isMouseClickedInside || isMouseUp || isMouseDown)
        {
            touchPositionInViewport = Camera.mainCamera.ScreenToViewportPoint(Input.mousePosition);
            // Any frame on which the left button goes down, is held or comes up also undoes
            // leftover inflation of the touched sprite.
            ResetSizeAfterButtonTouched();

            // On the down frame both GetMouseButtonDown and GetMouseButton are true, so
            // isMouseClicked and isMouseStationaryDown are set together. On the up frame
            // GetMouseButton is false, which routes to the release branch.
            if (isMouseClickedInside && isMouseDown)
            {
                isMouseClicked = true;
            }

            if (isMouseUp)
            {
                isMouseReleased = true;
            }

            if (isMouseDown)
            {
                isMouseStationaryDown = true;
            }
        }
        if (isMouseClicked || isMouseStationaryDown)
        {
            // After this button has claimed the mouse, held frames track inside and outside the
            // box as a moved touch does.
            if (isMouseStationaryDown && isBeingAccessed && GUIState.Accessing)
            {
                if (m_TouchBounds.Contains(touchPositionInViewport)) // if still inside the collider, set state to pressed
                {
                    m_State = GUIButtonState.Pressed;                      // Set state to pressed if Bounds contains the Viewport position on the z axis
                }
                else
                {
                    m_State = GUIButtonState.Normal;                       // else set state to normal
                }
            }
            else if (isMouseClicked && m_TouchBounds.Contains(touchPositionInViewport))
            {                   // Check for mouse clicks
                // A down frame inside claims access and latches the press, as a touch Began does;
                // if access is already held, the state is set to Normal instead.
                if (!GUIState.Accessing && !isBeingAccessed) // if nobody else is accessing, then the current object will access (otherwise ignore)
                {
                    GUIState.Accessing = true;                   // globalize touch accessing state to prevent others from accessing
                    isBeingAccessed = true;                            // local touch accessing state
                    m_State = GUIButtonState.Pressed;                   // set state to pressed

                    m_Pressed = true;

                    if (m_TwoStep)
                    {
                        if (m_Highlighted)
                        {
                            m_CurrentStepState = StepState.HIGHLIGHT_TO_PRESSED;
                        }
                        else if (m_CurrentStepState == StepState.NONE)
                        {
                            m_CurrentStepState = StepState.NONE_TO_HIGHLIGHT;
                        }
                    }
                }
                else
                {
                    m_State = GUIButtonState.Normal;                   // set state to normal
                }
            }
        }
        else if (isMouseReleased)
        {
            // Release frees access first. It then latches a click only if the button was Pressed
            // and the pointer is still inside, following the same two-step rules as touches.
            if (isBeingAccessed == true)
            {
                GUIState.Accessing = false;                        // Clear the global accessing state
                isBeingAccessed = false;                           // Clear the local access state
            }

            if (m_State == GUIButtonState.Pressed && m_TouchBounds.Contains(touchPositionInViewport))
            {  // if clicked inside and the button is pressed to highlight TRIGGER!

                if (m_TwoStep)
                {
                    if (CurrentStepState == StepState.NONE_TO_HIGHLIGHT)
                    {
                        m_CurrentStepState = StepState.HIGHLIGHT_TO_PRESSED;
                    }
                    else if (m_CurrentStepState == StepState.HIGHLIGHT_TO_PRESSED || m_Highlighted)
                    {
                        m_ClickedInside = true;
                        m_CurrentStepState = StepState.NONE;
                    }
                }
                else
                {
                    m_ClickedInside = true;
                }
            }

            m_State = GUIButtonState.Normal;             // set state back to normal
        }
    }

    // Sprite Color
    public bool DidSetSpriteColor(Color c)
    {
        // Compares exactly with the first regular sprite's colour, and returns false when there
        // are no regular sprites.
        if (m_RegularSprites != null && m_RegularSprites.Count >= 1)
        {
            return m_RegularSprites[0].color == c;
        }

        return false;
    }

    public void SetSpriteColor(Color c)
    {
        SetSpriteColor(c, GUIButton.ALL_LAYERS);
    }
    /// <summary>
    /// Sets colour on the layers in mask, following each sprite change with UpdateColors; text
    /// layers only store the colour for Update.
    /// </summary>
    public void SetSpriteColor(Color c, int mask)
    {
        // Discount various layers
        if ((mask & GUIButton.REGULAR_SPRITE_LAYER) > 0)
        {
            if (m_RegularSprites != null)
            {
                m_RegularSprites.ForEach((s) => { s.color = c; spriteManager.UpdateColors(s); });
            }
        }
        if ((mask & GUIButton.TOUCHED_SPRITE_LAYER) > 0)
        {
            if (m_TouchedSprite != null)
            {
                m_TouchedSprite.color = c;
                spriteManager.UpdateColors(m_TouchedSprite);
            }
        }
        if ((mask & GUIButton.TEXT_LABEL_LAYER) > 0)
        {
            m_LabelColor = c;
        }
        if ((mask & GUIButton.TOUCHED_TEXT_LABEL_LAYER) > 0)
        {
            m_TouchedLabelColor = c;
        }
        if ((mask & GUIButton.GLOW_SPRITE_LAYER) > 0)
        {
            if (m_GlowSprite != null)
            {
                m_GlowSprite.color = c;
                spriteManager.UpdateColors(m_GlowSprite);
            }
        }
        if ((mask & GUIButton.CENTERED_LABEL_SPRITE_LAYER) > 0)
        {
            if (m_LabelSprite != null)
            {
                m_LabelSprite.color = c;
                if(m_LabelSpriteManager != null)
                {
                    m_LabelSpriteManager.UpdateColors(m_LabelSprite);
                }
                else
                {
                    spriteManager.UpdateColors(m_LabelSprite);
                }
            }
            // This layer also sets the composite pieces to c outright.
            if (m_CompositeSprites != null)
            {
                m_CompositeSprites.ForEach((s) => { s.color = c; spriteManager.UpdateColors(s); });
            }
        }
        if (((mask & GUIButton.SECONDARY_LABEL_SPRITE_LAYER) > 0))
        {
            if (m_CaptionSprite != null)
            {
                m_CaptionSprite.color = c;
                spriteManager.UpdateColors(m_CaptionSprite);
            }
        }
        if ((mask & GUIButton.RADIO_SPRITE_LAYER) > 0)
        {
            if (m_RadioSprite != null)
            {
                m_RadioSprite.color = c;
                spriteManager.UpdateColors(m_RadioSprite);
            }
        }
        if ((mask & GUIButton.COMPOSITE_SPRITE_LAYER) > 0)
        {
            if (m_CompositeSprites != null)
            {
                // The composite layer tints each piece's base colour: base (1, 0.5, 0.5, 1) times
                // c (0.5, 0.5, 0.5, 1) gives (0.5, 0.25, 0.25, 1). With ALL_LAYERS this runs after
                // the centred-label layer, so the tinted value is what remains. It needs one base
                // colour per piece.
                for (int s = 0; s < m_CompositeSprites.Count; s++)
                {
                    m_CompositeSprites[s].color = m_CompositeSpriteColors[s] * c;
                    spriteManager.UpdateColors(m_CompositeSprites[s]);
                }
            }
        }
        // Caption text colour; no SetAlpha layer changes it.
        if ((mask & GUIButton.TEXT_CAPTION_LAYER) > 0)
        {
            m_CaptionLabelColor = c;
        }
    }

    // Draws boxes around the button (for debugging)
    void OnDrawGizmos()
    {
        // Draws editor gizmos for the world touch box. A colour is picked once from a random point
        // on the unit sphere, using its x and z as red and blue, and is used for the caption box.
        // The main box is recoloured by state: orange for Hover, yellow for Pressed, grey when
        // disabled, green otherwise.
        if (m_bHidden) return;

        if (m_ColorPicked == false)
        {
            Vector3 p = UnityEngine.Random.onUnitSphere;
            m_GizmoColor = new Color(p.x, 0f, p.z, 1f);
            m_ColorPicked = true;
        }
        Gizmos.color = m_GizmoColor;
        Vector3 drawPos = m_WorldBounds.center;
        Vector3 drawSize = m_WorldBounds.size;
        // With a caption sprite, the main box grows to fit a larger touched or glow sprite, and a
        // caption box is drawn below it; for bounds 100 high and a caption 30 high, the centre
        // drops 50 + 10 = 60.
        if (m_CaptionSprite != null)
        {
            if (m_TouchedSprite != null)
            {
                if (m_TouchedSprite.width > drawSize.x)
                {
                    drawSize.x = m_TouchedSprite.width;
                }
                if (m_TouchedSprite.height > drawSize.y)
                {
                    drawSize.y = m_TouchedSprite.height;
                }
            }
            if (m_GlowSprite != null)
            {
                if (m_GlowSprite.width > drawSize.x)
                {
                    drawSize.x = m_GlowSprite.width;
                }
                if (m_GlowSprite.height > drawSize.y)
                {
                    drawSize.y = m_GlowSprite.height;
                }
            }
            Vector3 captionDrawPos = m_WorldBounds.center;
            captionDrawPos.y -= (m_WorldBounds.size.y / 2f + (m_CaptionSprite.height - 10f) / 2f);
            Vector3 captionDrawSize = m_WorldBounds.size;
            captionDrawSize.y = m_CaptionSprite.height;
            Gizmos.DrawWireCube(captionDrawPos, captionDrawSize);
        }
        if (m_State == GUIButtonState.Hover)
        {
            Gizmos.color = new Color(1f, 0.5f, 0f, 1f);
        }
        else if (m_State == GUIButtonState.Pressed)
        {
            Gizmos.color = new Color(1f, 1f, 0f, 1f);
        }
        else if (!m_bEnabled)
        {
            Gizmos.color = Color.gray;
        }
        else
        {
            Gizmos.color = Color.green;
        }
        Gizmos.DrawWireCube(drawPos, drawSize);
    }

    /// <summary>
    /// Plays nothing when the SFX volume is zero. Otherwise each sound type maps to one named
    /// effect, and NoSound or any other value stays silent.
    /// </summary>
    public void PlayClickedSound()
    {
        if (OptionSettings.instance.SFXVolume > 0f)
        {
            switch (SoundType)
            {
                case GUIButtonSoundType.Confirm:
                    SoundManager.instance.createNewSFX("ui01", true);
                    break;
                case GUIButtonSoundType.Back:
                    SoundManager.instance.createNewSFX("ui02", true);
                    break;
                case GUIButtonSoundType.ScoreTally:
                    SoundManager.instance.createNewSFX("ui03", true);
                    break;
                case GUIButtonSoundType.Purchase:
                    SoundManager.instance.createNewSFX("ui04", true);
                    break;
                case GUIButtonSoundType.NoSound:
                default:
                    //SFX should be empty
                    break;
            }
        }
    }
    /// <summary>
    /// Polls with DoUpdate and consumes the click latch. A click stamps GameManager.TimeLevelLoaded
    /// with the current time, which makes PressedOrHeld return false for every button for the next
    /// second, and then plays the click sound.
    /// </summary>
    public static bool Clicked(GUIButton button)
    {
        if (button != null && button.m_bEnabled && !button.m_bHidden)
        {
            button.DoUpdate();
            if (button.GetClicked())
            {
                //reset the time level loaded so no buttons are pressed on the way in to level
                GameManager.TimeLevelLoaded = Time.time;
                button.PlayClickedSound();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Polls input and consumes the press latch, so it returns true once, on the poll in which a
    /// touch began inside, or on the next call after PressAndHold.
    /// </summary>
    public static bool Pressed(GUIButton button)
    {
        if (button != null && button.m_bEnabled && !button.m_bHidden)
        {
            button.DoUpdate();
            if (button.GetPressed())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true on every call while the button is in the Pressed state, except within one
    /// second after TimeLevelLoaded. With TimeLevelLoaded at 10, a call at 10.5 returns false and
    /// one at 11.2 returns true; a value of 0 removes the wait.
    /// </summary>
    public static bool PressedOrHeld(GUIButton button)
    {
        if (button != null && button.m_bEnabled && !button.m_bHidden)
        {
            button.DoUpdate();
            if (button.State == GUIButtonState.Pressed)
            {
                if (GameManager.TimeLevelLoaded == 0f ||
                    ((Time.time - GameManager.TimeLevelLoaded) > 1f))
                {
                    return true;
                }
            }
        }

        return false;
    }
}
