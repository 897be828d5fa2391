/*
 * Places a rectangular touch area on the GUI camera and turns touches into pressed, held and
 * clicked signals that callers read once per frame. Start converts the authored position and size
 * into viewport fractions and world sizes. Update then recomputes the bounds every frame and
 * either drives a ShadowedTextMesh label or draws the label directly through NNAIGUI. Touch
 * handling and GUIState.Accessing make sure that only one button at a time owns a finger. Press
 * and click events are latched into flags that GetPressed and GetClicked clear when read, usually
 * through the static Clicked, Pressed and PressedOrHeld helpers, which run input handling first.
 */
using UnityEngine;

/// <summary>
/// A 3D Touchbutton that works in NGUI cameras
/// It supports ViewPort coordinates and/or screenspace pixel coordinates
/// You can also scale it in world coordinates for some cool effects
/// </summary>
public class GUITouchButton : MonoBehaviour
{
    /// <summary>
    /// Base multiplier for the text mesh character size; with m_LabelSize of 1 the label gets 5.1 *
    /// 2 = 10.2.
    /// </summary>
    private const float LABEL_FULL_SIZE = 5.1f;

    public enum CoordinateSpace
    {
        ScreenSpace,
        GameSpace
    }

    /// <summary>
    /// Selects how Start reads m_ViewportPosition: FractionalCentered is used unchanged as a
    /// viewport fraction, and the other two styles are converted from pixels into one.
    /// </summary>
    public enum CoordStyle
    {
        FractionalCentered,     //  WheelController.cs uses relative coords and calls this "uncentered"
        XMLExport,              //  UI guys long for a centered coordinate frame
        CenterOffset            //  The UI guys seem to be moving towards this...which is currently a centered style (i.e. 0,0 is in the middle)
    }

    public enum Anchor
    {
        Center,
        Top, Left, Right, Bottom,
        TopLeft, TopRight, BottomLeft, BottomRight
    }

    public CoordinateSpace coordSpace = CoordinateSpace.GameSpace;
    public GUIButtonSoundType SoundType;
    public Vector2 m_ViewportPosition = Vector2.zero;
    public CoordStyle coordStyle = CoordStyle.FractionalCentered;
    public float zLayer = 0;
    private Vector3 m_LabelViewportPosition = Vector3.zero;
    /// <summary>
    /// Authored as a size in pixels, then overwritten in Start with a viewport fraction (padding
    /// included) that serves as the size of the touch bounds.
    /// </summary>
    public Vector3 touchSize = Vector3.zero;
    public float labelZOffset = 0;
    public bool matchTouchSizeToPixelSize = false;
    
    public float m_LabelLineHeight = 0;
    public bool m_LabelOverrideLineHeight = false;
    public int m_LabelFontIndex = 0;

    private Vector2 m_TouchPadding = Vector2.zero;
    public Vector2 worldScale = Vector2.one;

    private Vector3 m_WorldPosition = Vector3.zero;
    private Vector3 m_WorldSize = Vector3.zero;
    private Vector3 m_TouchWorldSize = Vector3.zero;
    /// <summary>
    /// Touch rectangle in viewport space, rebuilt every frame and hit-tested against touch and
    /// mouse positions.
    /// </summary>
    private Bounds m_TouchBounds;
    /// <summary>
    /// Rectangle in world space, used only for the editor gizmo; it grows by FocusPadding while the
    /// button is pressed.
    /// </summary>
    private Bounds m_WorldBounds;
    private Transform m_Transform;

    /// <summary>
    /// -1 means no finger is being tracked; otherwise it holds the fingerId that began the press.
    /// </summary>
    private int m_CurrentFingerID = -1;

    public string m_Label = string.Empty;
    private Transform m_LabelSTMParent = null;
    private ShadowedTextMesh m_LabelSTM = null;
    public Vector2 labelOffset = Vector2.zero;
    private Vector3 m_LabelWorldPosition = Vector3.zero;
    private Vector3 m_LabelWorldOffset = Vector3.zero;

    public float m_LabelMaxHeight = -1.0f;
    public float m_LabelMaxWidth = -1.0f;
    public float m_LabelSize = 1.0f;
    public Color m_LabelColor = Color.white;
    public Color m_TouchedLabelColor = Color.black;
    private bool m_ShrinkToFit;
    public BitmapFontHorizontalAlignment labelHorizontalAlignment = BitmapFontHorizontalAlignment.Center;
    public BitmapFontVerticalAlignment labelVerticalAlignment = BitmapFontVerticalAlignment.Center;

    /// <summary>
    /// One-shot click latch, set on release inside the bounds and cleared by GetClicked.
    /// </summary>
    private bool m_ClickedInside = false;

    private GUIButtonState m_State = GUIButtonState.Normal;
    /// <summary>
    /// One-shot press latch, set when a touch or mouse press begins inside the bounds and cleared
    /// by GetPressed.
    /// </summary>
    private bool m_Pressed = false;
    private bool m_bHidden = false;
    private bool m_bEnabled = true;

    private Color m_GizmoColor = Color.red;
    private bool m_ColorPicked = false;

    /// <summary>
    /// True while this button holds the shared GUIState.Accessing lock, so it knows to release that
    /// lock later.
    /// </summary>
    public bool isBeingAccessed;

    private Camera m_RefCam;

    public bool m_NoText;

    private bool m_IsTab = false;

    private Vector3 m_FocusPadding = Vector3.zero;

    public Vector2 ViewportPosition
    {
        get { return m_ViewportPosition; }
        set { m_ViewportPosition = value; }
    }

    public Vector3 LabelViewportPosition
    {
        get { return m_LabelViewportPosition; }
        set { m_LabelViewportPosition = value; }
    }

    public Vector2 TouchPadding
    {
        get { return m_TouchPadding; }
        set { m_TouchPadding = value; }
    }

    public Vector3 WorldSize
    {
        get { return m_WorldSize; }
        set { m_WorldSize = value; }
    }

    public Transform LabelSTMParent
    {
        get { return m_LabelSTMParent; }
        set { m_LabelSTMParent = value; }
    }

    public ShadowedTextMesh LabelSTM
    {
        get { return m_LabelSTM; }
        set { m_LabelSTM = value; }
    }

    public bool ShrinkToFit
    {
        get { return m_ShrinkToFit; }
        set { m_ShrinkToFit = value; }
    }

    public GUIButtonState State
    {
        get { return m_State; }
    }

    public bool Hidden 
    {
        get { return m_bHidden; }
    }

    public bool Enabled
    {
        get { return m_bEnabled; }
    }

    /// <summary>
    /// Finds the GUI camera on first use and caches it; setting the camera replaces the cached one.
    /// </summary>
    public UnityEngine.Camera RefCam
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

    //  Sets how much to pad the touch bounds to match some texture etc, e.g. stamps, badges, etc.
    public Vector3 FocusPadding
    {
        get { return m_FocusPadding; }
        set { m_FocusPadding = value; }
    }

    /// <summary>
    /// Uses RefCam so a camera assigned before Start is kept rather than replaced by the lookup.
    /// </summary>
    void Start()
    {
        if (m_RefCam == null)
        {
            m_RefCam = NNAIGUI.FindGUICamera();
        }

        // XMLExport treats the position as the top-left corner in pixels with y pointing down. For
        // example, on a 1024x768 screen with a 200x100 touchSize at (100,50), x becomes 100/1024 +
        // 0.0977 = 0.195 and y becomes 1 - (0.0651 + 0.0651) = 0.870, the centre in viewport terms
        // with y pointing up.
        if (coordStyle == CoordStyle.XMLExport)
		{
            float widthFraction = touchSize.x / GameManager.instance.ScreenSize.x;
            float heightFraction = touchSize.y / GameManager.instance.ScreenSize.y;

			m_ViewportPosition.x = (m_ViewportPosition.x / GameManager.instance.ScreenSize.x) + (widthFraction / 2);
			m_ViewportPosition.y = 1 - ((m_ViewportPosition.y / GameManager.instance.ScreenSize.y) + (heightFraction / 2));
		}
		else if (coordStyle == CoordStyle.CenterOffset)
		{
			// CenterOffset measures pixels from the screen centre. For example, on 1024x768,
			// (-112,84) becomes 400/1024 = 0.391 and 468/768 = 0.609.
			float screenSpaceX = (GameManager.instance.ScreenSize.x / 2) + m_ViewportPosition.x;
			float screenSpaceY = (GameManager.instance.ScreenSize.y / 2) + m_ViewportPosition.y;

			m_ViewportPosition.x = screenSpaceX / GameManager.instance.ScreenSize.x;
			m_ViewportPosition.y = screenSpaceY / GameManager.instance.ScreenSize.y;
		}

		m_LabelViewportPosition = m_ViewportPosition;

        // UpdateBoundsInfo dereferences m_Transform, so it must be set before the first bounds
        // update here and in Update.
        m_Transform = transform;

        float worldWidth = 0;
        // Height and width of the orthographic view in world units, used to express sizes as
        // fractions of the view.
        float worldHeight = RefCam.orthographicSize * 2;

        worldWidth = worldHeight * RefCam.aspect;

        // convert pixel sizes into fractional, whilst mixing in their padding also
        touchSize.x = ((touchSize.x * worldScale.x) + m_TouchPadding.x) / worldWidth;
        // For example, orthographicSize 384 with aspect 1.333 gives a 1024x768 view; a touch width
        // of 200 with worldScale 1 and padding 20 becomes (200 + 20) / 1024 = 0.215.
        touchSize.y = ((touchSize.y * worldScale.y) + m_TouchPadding.y) / worldHeight;

        // This multiplies the fraction by worldScale again, while m_TouchWorldSize converts the
        // same fraction back to world units (0.215 * 1024 = 220 in the example above).
        m_WorldSize = new Vector3(touchSize.x * worldScale.x, touchSize.y * worldScale.y, 100f);
        // labelOffset is a fraction of the view, so 0.1 horizontally in a 1024-wide view moves the
        // label 102.4 units.
        m_LabelWorldOffset = new Vector3(labelOffset.x * worldWidth, labelOffset.y * worldHeight, labelZOffset);
        m_TouchWorldSize = new Vector3(worldWidth * touchSize.x, worldHeight * touchSize.y, 100f);

        UpdateBoundsInfo();

        if (!m_NoText)
        {
            CreateLabel();
        }
    }

    /// <summary>
    /// A mesh label is built only for EFIGS text and when the font index is not 1; font index 1 is
    /// drawn directly every frame in Update instead.
    /// </summary>
    private void CreateLabel()
    {
        if (StringDB.instance.IsEFIGS() && m_LabelFontIndex != 1)
        {
            m_LabelSTM = ShadowedTextMesh.Create(name + " Label", GlobalDefines.SINGLE_SLEEVE_MESH, m_Label, m_LabelSTMParent, 6f, m_LabelColor, Color.black, TextAnchor.MiddleCenter);
            m_LabelSTM.Position = m_LabelWorldPosition + m_LabelWorldOffset;

            m_LabelSTM.CharacterSize = (LABEL_FULL_SIZE) * (m_LabelSize * 2f);
            // Limits are applied only if at least one of them is non-negative, and each is floored
            // at -1, which is the value the fields default to.
            if(m_LabelMaxWidth >= 0.0f || m_LabelMaxHeight >= 0.0f)
            {
                m_LabelSTM.MaxWidth = Mathf.Max(-1.0f, m_LabelMaxWidth);
                m_LabelSTM.MaxHeight = Mathf.Max(-1.0f, m_LabelMaxHeight);
                m_LabelSTM.ShrinkToFitWidth = ShrinkToFit;
            }
        }
    }

    /// <summary>
    /// Only x and y are set, so any z padding assigned through FocusPadding is kept.
    /// </summary>
    public void Focus(Vector2 padding)
    {
        m_FocusPadding.x = padding.x;
        m_FocusPadding.y = padding.y;
    }

    public void Unfocus()
    {
        m_FocusPadding = Vector3.zero;
    }

    public void SetHidden(bool bHidden)
    {
        m_bHidden = bHidden;
    }

    public void SetEnabled(bool bEnabled)
    {
        m_bEnabled = bEnabled;
    }

    /// <summary>
    /// Derives the button's world position, its world bounds and its viewport touch bounds from
    /// m_ViewportPosition. It runs once in Start and then every frame, so moving the transform or
    /// changing the state moves the hit area.
    /// </summary>
    private void UpdateBoundsInfo()
    {
        Vector3 worldPos = Vector3.zero;
        Vector3 labelPos = Vector3.zero;
        if (RefCam.isOrthoGraphic)
        {
            // With an orthographic camera the viewport position maps straight to world space, with
            // z forced to zLayer.
            Vector3 pos = new Vector3( m_ViewportPosition.x, m_ViewportPosition.y, 0.0f );
            worldPos = RefCam.ViewportToWorldPoint( pos );
            worldPos.z = zLayer;
            m_WorldPosition = worldPos;
            Vector3 labelPosOffset = new Vector3( m_LabelViewportPosition.x, m_LabelViewportPosition.y, 0.0f );
            labelPos = RefCam.ViewportToWorldPoint( labelPosOffset );
            labelPos.z = zLayer;
        }
        else
        {
            // Without an orthographic camera the position becomes pixel coordinates centred on the
            // screen, so 0.5,0.5 maps to 0,0.
            worldPos = new Vector3(m_ViewportPosition.x * Screen.width - Screen.width / 2, m_ViewportPosition.y * Screen.height - Screen.height / 2, this.zLayer);
        }
        m_WorldPosition = worldPos;

        // The computed position is treated as local to this object's transform.
        Vector3 convertedPosition = m_Transform.TransformPoint(m_WorldPosition);

        // just from the center
        m_WorldBounds = new Bounds(convertedPosition, m_TouchWorldSize + (m_State == GUIButtonState.Pressed ? m_FocusPadding : Vector3.zero));

        Vector3 ViewportPosition = Vector3.zero;
        // The world point is projected back to the viewport, and z is set to 0 so it lines up with
        // touch points, which come from 2D screen positions with z of 0.
        ViewportPosition = RefCam.WorldToViewportPoint(convertedPosition);
        ViewportPosition.z = 0;

        // Bounds.size is touchSize, so the hit area reaches half of touchSize to each side of the
        // centre.
        m_TouchBounds = new Bounds(ViewportPosition, touchSize);

        m_LabelWorldPosition = convertedPosition;
        // Moves the label 0.1 along z away from the button's plane.
        m_LabelWorldPosition.z -= 0.1f;
    }

    //  Accessor for when we need to force a label on or off
    public bool NoText
    {
        get
        {
            return m_NoText;
        }

        set
        {
            // Turning text on recreates the label only after Start has run (m_Transform is set);
            // before that, Start creates the label itself.
            if (m_NoText != value)
            {
                if (value)
                {
                    if (m_LabelSTM != null)
                    {
                        Destroy(m_LabelSTM.gameObject);
                        m_LabelSTM = null;
                    }
                }

                m_NoText = value;

                if (!value && m_Transform != null && m_LabelSTM == null)
                {
                    CreateLabel();
                }
            }
        }
    }

    public bool IsTab 
    {
        get
        {
            return m_IsTab;
        }

        set
        {
            m_IsTab = value;
        }
    }

    /// <summary>
    /// Returns a latched click once and clears it. While the button is hidden or disabled it
    /// returns false without clearing, so a pending click survives until the button is shown and
    /// enabled again.
    /// </summary>
    public bool GetClicked()
    {
        if (m_bHidden || !m_bEnabled)
        {
            return false;
        }
        else
        {
            if (m_ClickedInside)
            {
                m_ClickedInside = false;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Lets code set the press latch without a touch; GetPressed consumes it.
    /// </summary>
    public void Press()
    {
        Debug.Log("change_tab w/ stack=" + StackTraceUtility.ExtractStackTrace());
        m_Pressed = true;
    }

    public void Click()
    {
        m_ClickedInside = true;
    }

    /// <summary>
    /// Same one-shot behaviour as GetClicked, but for the press latch.
    /// </summary>
    public bool GetPressed()
    {
        if (m_bHidden || !m_bEnabled)
        {
            return false;
        }
        else
        {
            if (m_Pressed)
            {
                m_Pressed = false;
                return true;
            }
        }

        return false;
    }


    /// <summary>
    /// Called by the static helpers rather than by Update, so input is handled only when a caller
    /// polls the button.
    /// </summary>
    public void DoUpdate()
    {
        if (!m_bHidden && m_bEnabled)
        {
            HandleSmartphoneInput();
        } 
    }
    
    void Update()
    {
        UpdateBoundsInfo();

        if (m_Label.Length > 0)
        {
            // Font index 1 has no mesh label; the text is drawn every frame with the pressed or
            // normal colour and wraps when a positive max width is set.
            if (m_LabelFontIndex == 1)
            {
                if (!m_bHidden)
                {
                    Color color = Color.white;
                    if (m_State == GUIButtonState.Pressed)
                    {
                        color = m_TouchedLabelColor;
                    }
                    else
                    {
                        color = m_LabelColor;
                    }

                    if (m_LabelMaxWidth <= 0)
                    {
                        NNAIGUI.DrawStringWithShadow(m_LabelFontIndex, m_Label, m_LabelWorldPosition + m_LabelWorldOffset, m_LabelSize, labelHorizontalAlignment, labelVerticalAlignment, color);
                    }
                    else
                    {
                        NNAIGUI.DrawWrappedStringWithShadow(m_LabelFontIndex, m_LabelMaxWidth, m_Label, m_LabelWorldPosition + m_LabelWorldOffset, m_LabelSize, labelHorizontalAlignment, labelVerticalAlignment, color);
                    }
                }
            }
            else
            {
                // Mesh-label path; m_LabelSTM exists here because CreateLabel ran under the same
                // EFIGS and font-index conditions and NoText is false.
                if (StringDB.instance.IsEFIGS())
                {
                    if (!m_NoText)
                    {
                        if (!m_bHidden)
                        {
                            m_LabelSTM.Show();

                            // Tabs keep the normal label colour even while pressed.
                            if (!m_IsTab)
                            {
                                if (m_State == GUIButtonState.Pressed)
                                {
                                    m_LabelSTM.MainColor = m_TouchedLabelColor;
                                }
                                else
                                {
                                    m_LabelSTM.MainColor = m_LabelColor;
                                }
                            }
                            else
                            {
                                m_LabelSTM.MainColor = m_LabelColor;
                            }
                        }
                        else
                        {
                            m_LabelSTM.Hide();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Releases the shared lock if this button held it, otherwise other buttons could never start a
    /// press.
    /// </summary>
    void OnDestroy()
    {
        if (isBeingAccessed)
        {
            GUIState.Accessing = false;
            isBeingAccessed = false;
        }
    }
    
    /// <summary>
    /// Tracks one finger per button. A Began touch inside the bounds claims the finger and the
    /// global lock. Moves and holds by that finger switch between Pressed and Normal as it leaves
    /// or re-enters the bounds. Its end or cancel releases everything.
    /// </summary>
    private void HandleSmartphoneInput()
    {
        // some stuff taken from GUIStamp.cs
        Vector3 touchPosition = Vector3.zero;

        foreach (Touch t in Input.touches)
        {  
            touchPosition = Camera.mainCamera.ScreenToViewportPoint(t.position);
            
            if (t.phase == TouchPhase.Began)
            {
                // Every condition is needed: another button holding the lock, this button already
                // owning a press, or a finger already tracked all block a new claim.
                if( !GUIState.Accessing && !isBeingAccessed && m_CurrentFingerID == -1 && m_TouchBounds.Contains(touchPosition))
                {
                    GUIState.Accessing = true;
                    isBeingAccessed = true;

                    m_Pressed = true;

                    m_CurrentFingerID = t.fingerId;
                    m_State = GUIButtonState.Pressed;

                    // Stops at the first claiming touch, so later touches in the same frame are
                    // not processed.
                    break;
                }
            }
            else if (t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary)
            {
                if( isBeingAccessed && GUIState.Accessing && m_CurrentFingerID != -1 && t.fingerId == m_CurrentFingerID)
                {
                    // Sliding out only shows the Normal state; ownership is kept, so sliding back
                    // in shows Pressed again.
                    if( m_TouchBounds.Contains(touchPosition))
                    {
                        m_State = GUIButtonState.Pressed;
                    }
                    else
                    {
                        m_State = GUIButtonState.Normal;
                    }
                }
            }
            else
            {
                if (m_CurrentFingerID == t.fingerId)
                {
                    // A click counts only when the tracked finger ends inside the bounds; a
                    // cancelled touch or a release outside just releases the button.
                    if (t.phase == TouchPhase.Ended)
                    {
                        if (m_TouchBounds.Contains(touchPosition))
                        {
                            m_ClickedInside = true;
                        }
                    }
                    
                    m_CurrentFingerID = -1;

                    if( isBeingAccessed )
                    {
                        GUIState.Accessing = false;
                        isBeingAccessed = false;
                    }

                    m_State = GUIButtonState.Normal;
                }
            }
        }
        // If every finger has lifted while this button still holds the lock, the lock and the
        // tracked finger are released here; m_State is left unchanged.
        if (Input.touchCount == 0 && isBeingAccessed)
        {
            GUIState.Accessing = false;
            isBeingAccessed = false;
            m_CurrentFingerID = -1;
        }
    }

    /// <summary>
    /// Forces a pressed or hovered button back to Normal and gives up its finger and lock without
    /// producing a click.
    /// </summary>
    public void Untouch()
    {
        if (m_bEnabled && !m_bHidden)
        {
            if (m_State == GUIButtonState.Pressed || m_State == GUIButtonState.Hover)
            {
                if( m_State != GUIButtonState.Normal)
                {
                    m_State = GUIButtonState.Normal;
                    m_CurrentFingerID = -1;

                    if( isBeingAccessed )
                    {
                        GUIState.Accessing = false;
                        isBeingAccessed = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Mouse version of the touch logic, using the left button. On the press frame both bDown and
    /// bHover are true, but the first branch needs an existing claim, so a new press is handled by
    /// the bDown branch.
    /// </summary>
    private void HandleDesktopInput()
    {
        Vector3 mousePos = Vector3.zero;
        
        bool bHover = false;
        bool bUp = false;
        bool bDown = false;
        
        bool bMouseDown = Input.GetMouseButtonDown(0);
        bool bMouseOn = Input.GetMouseButton(0);
        bool bMouseUp = Input.GetMouseButtonUp(0);

        if (bMouseDown || bMouseUp || bMouseOn)
        {
            mousePos = Camera.mainCamera.ScreenToViewportPoint(Input.mousePosition);

            if (bMouseDown && bMouseOn)
            {
                bDown = true;
            }

            if (bMouseUp)
            {
                bUp = true;
            }

            if (bMouseOn)
            {
                bHover = true;
            }
        }

        if (bDown || bHover)
        {
            if( bHover && isBeingAccessed && GUIState.Accessing)
            {
                if (m_TouchBounds.Contains(mousePos))
                {
                    m_State = GUIButtonState.Pressed;
                }
                else
                {
                    m_State = GUIButtonState.Normal;
                }
            }
            else if (bDown && m_TouchBounds.Contains(mousePos))
            {
                // A press inside the bounds while another button holds the lock leaves this one
                // Normal.
                if( !GUIState.Accessing && !isBeingAccessed)
                {
                    GUIState.Accessing = true;
                    isBeingAccessed = true;

                    m_State = GUIButtonState.Pressed;

                    m_Pressed = true;
                }
                else
                {
                    m_State = GUIButtonState.Normal;
                }
            }
        }
        else if(bUp)
        {
            if( isBeingAccessed )
            {
                GUIState.Accessing = false;
                isBeingAccessed = false;
            }

            // button was released while mouse moved away
            if (m_State == GUIButtonState.Pressed && m_TouchBounds.Contains(mousePos))
            {
                m_ClickedInside = true;
            }

            m_State = GUIButtonState.Normal;
        }
    }

    void OnDrawGizmos()
    {
        if (!m_bEnabled || m_bHidden)
        {
            return;
        }

        // Each instance picks its colour once, from the components of a random unit vector, so
        // overlapping buttons can be told apart.
        if (!m_ColorPicked)
        {
            Vector3 rand = Random.onUnitSphere;
            m_GizmoColor = new Color(rand.x, rand.y, rand.z, 1.0f);
            m_ColorPicked = true;
        }

        Gizmos.color = m_GizmoColor;

        Vector3 center = m_WorldBounds.center;
        Vector3 size = m_WorldBounds.size;

        Gizmos.DrawWireCube(center, size);
    }

    /// <summary>
    /// Maps SoundType to a named UI sound effect; NoSound and any other value play nothing.
    /// </summary>
    public void PlayClickedSound()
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
                //  Do nothing
                break;
        }
    }

    /*
     *  Static helper methods that automatically provide null checks and do some standard things
     *  (e.g. some may inherically play a click sound so keep that in mind)
     *  
     *  Clicked( GUITouchButton ) returns true if the button was clicked this frame
     *  Pressed( GUITouchButton ) returns true if the button was pressed this frame
     *  PressedOrHeld( GUITouchButton ) returns true if the button is currently pressed
     */
    public static bool Clicked(GUITouchButton button)
    {
        // Each helper calls DoUpdate itself, so input is processed on every call. A latched click
        // is consumed by the first call that sees it, which also plays the click sound.
        if (button != null && button.m_bEnabled && !button.m_bHidden)
        {
            button.DoUpdate();

            if (button.GetClicked())
            {
                button.PlayClickedSound();
                return true;
            }
        }

        return false;
    }

    public static bool Pressed(GUITouchButton button)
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
    /// Reads the live state rather than a latch, so it stays true on every frame while the finger
    /// or mouse stays inside the bounds.
    /// </summary>
    public static bool PressedOrHeld(GUITouchButton button)
    {
        if (button != null && button.m_bEnabled && !button.m_bHidden)
        {
            button.DoUpdate();

            if (button.State == GUIButtonState.Pressed)
            {
                return true;
            }
        }

        return false;
    }
}
