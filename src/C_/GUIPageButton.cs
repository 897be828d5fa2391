/*
 * Turns a rectangle of the screen into a button that draws one of three sprites (regular, touched,
 * idle) through a sprite manager and turns touches on it into a one-shot click. Start converts the
 * layout coordinates into a viewport center, sizes the sprites and the touch area from the
 * reference camera, and creates the sprites. After that, every Update recomputes the bounds, picks
 * which sprite shows, and draws the optional label. Input is only read when DoUpdate or the static
 * Clicked is called. The static GUIState.Accessing flag, paired with isBeingAccessed, lets one
 * button at a time own a touch, and every path that drops a touch clears both.
 */
using System;
using UnityEngine;

[Serializable]
public class GUIPageButton : MonoBehaviour
{
    public AnchorStyle anchor = AnchorStyle.Center;
    /// <summary>
    /// After Start this is the button center in viewport units. For the XMLExport styles it starts
    /// as a top-left corner with y measured from the top, and Start rewrites it in place.
    /// </summary>
    public Vector2 viewportPosition = Vector2.zero;
    /// <summary>
    /// Start copies viewportPosition here for the single-position styles and converts it separately
    /// for XMLExport_2Pos. Nothing else in this class reads it.
    /// </summary>
    public Vector2 touchedViewportPosition = Vector2.zero;
    /// <summary>
    /// Pixel rectangles inside the sprite texture. The regular size also sets the world size of
    /// both the regular and the touched sprite, and may set the touch size.
    /// </summary>
    public Vector2 regularSpritePixelStart = Vector2.zero;
    public Vector2 regularSpritePixelSize = Vector2.zero;
    public Vector2 touchedSpritePixelStart = Vector2.zero;
    public Vector2 touchedSpritePixelSize = Vector2.zero;
    public Vector2 idleSpritePixelStart = Vector2.zero;
    public Vector2 idleSpritePixelSize = Vector2.zero;
    /// <summary>
    /// Touch area as a fraction of the viewport. It becomes the size of m_TouchBounds, so it is
    /// compared against viewport-space touch positions.
    /// </summary>
    public Vector3 touchSize = Vector3.zero;
    public GUIPageButton.CoordStyle coordStyle;
    public float zLayer;
    /// <summary>
    /// World units per texture pixel.
    /// </summary>
    public Vector2 worldScale = Vector2.one;
    /// <summary>
    /// Only has an effect when touchSize is left at zero; Start then derives touchSize from the
    /// regular sprite size plus m_TouchPadding.
    /// </summary>
    public bool matchTouchSizeToPixelSize;
    private int spriteDrawLayer;
    /// <summary>
    /// Extra margin in world units, added to the sprite size before it is divided by the view size
    /// in Start. It has no effect once Start has run.
    /// </summary>
    private Vector2 m_TouchPadding = Vector2.zero;
    private Vector3 m_WorldPosition = Vector3.zero;
    private Vector3 m_WorldSize = Vector3.zero;
    private Vector3 m_TouchWorldSize = Vector3.zero;
    private Vector3 m_IdleWorldSize = Vector3.zero;
    /// <summary>
    /// -1 means no finger owns the button; otherwise it holds the fingerId of the touch that began
    /// inside.
    /// </summary>
    private int m_CurrentFingerID = -1;
    /// <summary>
    /// Touch bounds are in viewport space and are used for hit tests. World bounds are only drawn
    /// as a gizmo.
    /// </summary>
    private Bounds m_TouchBounds;
    private Bounds m_WorldBounds;
    private Transform m_Transform;
    public string label = string.Empty;
    public Vector2 labelOffset = Vector2.zero;
    public float labelZOffset;
    private Vector3 m_LabelWorldPosition = Vector3.zero;
    private Vector3 m_LabelWorldOffset = Vector3.zero;
    /// <summary>
    /// A value of zero or below draws the label on a single line; a positive value wraps it at this
    /// width.
    /// </summary>
    public float labelWrapWidth = -1f;
    public float labelSize = 1f;
    public Color labelColor = Color.white;
    public Color labelTouchedColor = Color.black;
    public BitmapFontHorizontalAlignment labelHorizontalAlignment = BitmapFontHorizontalAlignment.Center;
    public BitmapFontVerticalAlignment labelVerticalAlignment = BitmapFontVerticalAlignment.Center;
    public int labelFontIndex;
    public SpriteManager spriteManager;
    public Texture spriteTexture;
    private Sprite m_RegularSprite;
    private Sprite m_TouchedSprite;
    private Sprite m_IdleSprite;
    /// <summary>
    /// Latched when a touch ends inside the bounds and cleared by GetClicked, so each click is
    /// reported once.
    /// </summary>
    private bool m_ClickedInside;
    private bool m_bHidden;
    private bool m_bEnabled = true;
    private GUIButtonState m_State = GUIButtonState.Normal;
    private GUIPageButtonSubState m_SubState = GUIPageButtonSubState.Idle;
    private bool m_ColorPicked;
    private Color m_GizmoColor = Color.red;
    /// <summary>
    /// True while this button holds the GUIState.Accessing flag; it must be cleared together with
    /// that flag.
    /// </summary>
    public bool isBeingAccessed;
    private Camera m_RefCam;

    [Serializable]
    public enum CoordStyle
    {
        FractionalCentered,
        XMLExport,
        FractionalCentered_2Pos,
        XMLExport_2Pos
    }

    [Serializable]
    public enum AnchorStyle
    {
        TopLeft,
        TopRight,
        Center,
        BottomLeft,
        BottomRight
    }

    public Vector2 TouchPadding
    {
        get
        {
            return this.m_TouchPadding;
        }
        set
        {
            this.m_TouchPadding = value;
        }
    }

    public GUIButtonState State
    {
        get
        {
            return this.m_State;
        }
    }

    public GUIPageButtonSubState SubState
    {
        get
        {
            return this.m_SubState;
        }
    }

    /// <summary>
    /// Setting this to true puts the button in the Active sub-state. ManageVisibility then shows
    /// the idle sprite in place of the regular one while the button is not pressed.
    /// </summary>
    public bool Current
    {
        get
        {
            return this.m_SubState == GUIPageButtonSubState.Active;
        }
        set
        {
            if (value)
                this.m_SubState = GUIPageButtonSubState.Active;
            else
                this.m_SubState = GUIPageButtonSubState.Idle;
        }
    }

    public bool Hidden
    {
        get
        {
            return this.m_bHidden;
        }
    }

    public bool Enabled
    {
        get
        {
            return this.m_bEnabled;
        }
    }

    public Camera RefCam
    {
        get
        {
            return this.m_RefCam;
        }
        set
        {
            this.m_RefCam = value;
        }
    }

    private void Awake()
    {
    }

    private void Start()
    {
        // Start needs a camera, because it reads orthographicSize and aspect straight away.
        if (this.m_RefCam == null)
            this.m_RefCam = NNAIGUI.FindGUICamera();
        // Converts a top-left corner to a center and flips y. The sprite size is taken as a
        // fraction of a 320×480 layout. Example: position (0.1, 0.2) with size 64×48 gives
        // fractions 0.2 and 0.1, so x = 0.1 + 0.1 = 0.2 and y = 1 − (0.2 + 0.05) = 0.75.
        if (this.coordStyle == GUIPageButton.CoordStyle.XMLExport || this.coordStyle == GUIPageButton.CoordStyle.XMLExport_2Pos)
        {
            float widthFraction = this.regularSpritePixelSize.x / 320f;
            float heightFraction = this.regularSpritePixelSize.y / 480f;
            this.viewportPosition.x = this.viewportPosition.x + widthFraction * 0.5f;
            this.viewportPosition.y = 1f - (this.viewportPosition.y + heightFraction * 0.5f);
            if (this.coordStyle == GUIPageButton.CoordStyle.XMLExport_2Pos)
            {
                float touchedWidthFraction = this.touchedSpritePixelSize.x / 320f;
                float touchedHeightFraction = this.touchedSpritePixelSize.y / 480f;
                this.touchedViewportPosition.x = this.touchedViewportPosition.x + touchedWidthFraction * 0.5f;
                this.touchedViewportPosition.y = 1f - (this.touchedViewportPosition.y + touchedHeightFraction * 0.5f);
            }
        }
        if (this.coordStyle == GUIPageButton.CoordStyle.FractionalCentered || this.coordStyle == GUIPageButton.CoordStyle.XMLExport)
            this.touchedViewportPosition = this.viewportPosition;
        this.m_Transform = this.transform;
        // For an orthographic camera the visible height in world units is twice orthographicSize,
        // and the width is that height times the aspect ratio.
        float viewHeight = this.m_RefCam.orthographicSize * 2f;
        float viewWidth = viewHeight * this.m_RefCam.aspect;
        // Example: a 100×50 px sprite, worldScale 1, no padding, orthographicSize 240 and aspect
        // 2/3 give a 480×320 view, so touchSize becomes (100/320, 50/480) ≈ (0.3125, 0.104).
        if (this.matchTouchSizeToPixelSize && this.touchSize == Vector3.zero)
        {
            this.touchSize.x = (this.regularSpritePixelSize.x * this.worldScale.x + this.m_TouchPadding.x) / viewWidth;
            this.touchSize.y = (this.regularSpritePixelSize.y * this.worldScale.y + this.m_TouchPadding.y) / viewHeight;
        }
        // The touched sprite reuses this regular world size (see its AddSprite call), so its own
        // pixel size only selects the texture area. The z value of 100 only gives the bounds
        // depth.
        this.m_WorldSize = new Vector3(this.regularSpritePixelSize.x * this.worldScale.x, this.regularSpritePixelSize.y * this.worldScale.y, 100f);
        this.m_IdleWorldSize = new Vector3(this.idleSpritePixelSize.x * this.worldScale.x, this.idleSpritePixelSize.y * this.worldScale.y, 100f);
        // The label offset is given as a fraction of the view and is converted here into world
        // units.
        this.m_LabelWorldOffset = new Vector3(this.labelOffset.x * viewWidth, this.labelOffset.y * viewHeight, this.labelZOffset);
        this.m_TouchWorldSize = new Vector3(viewWidth * this.touchSize.x, viewHeight * this.touchSize.y, 100f);
        // This must follow the m_Transform assignment and the touch world size computation,
        // because both are read inside UpdateBoundsInfo.
        this.UpdateBoundsInfo();
        // When no manager is assigned but a texture is, the button creates its own manager on a
        // new GameObject with a SpriteSimple material that uses that texture.
        if (this.spriteManager == null && this.spriteTexture != null)
        {
            this.spriteManager = new GameObject("ButtonSpriteManager_" + this.gameObject.name).AddComponent("SpriteManager") as SpriteManager;
            this.spriteManager.winding = SpriteManager.WINDING_ORDER.CW;
            this.spriteManager.material = new Material(Shader.Find("SpriteSimple"));
            this.spriteManager.material.mainTexture = this.spriteTexture;
        }
        if (this.spriteManager != null)
        {
            // All three sprites are attached to this GameObject and share spriteDrawLayer. The
            // idle sprite uses its own pixel size for its world size.
            this.m_IdleSprite = this.spriteManager.AddSprite(this.gameObject, this.m_IdleWorldSize.x, this.m_IdleWorldSize.y, (int)this.idleSpritePixelStart.x, (int)this.idleSpritePixelStart.y, (int)this.idleSpritePixelSize.x, (int)this.idleSpritePixelSize.y, false);
            this.m_IdleSprite.drawLayer = this.spriteDrawLayer;
            this.m_RegularSprite = this.spriteManager.AddSprite(this.gameObject, this.m_WorldSize.x, this.m_WorldSize.y, (int)this.regularSpritePixelStart.x, (int)this.regularSpritePixelStart.y, (int)this.regularSpritePixelSize.x, (int)this.regularSpritePixelSize.y, false);
            this.m_RegularSprite.drawLayer = this.spriteDrawLayer;
            this.m_TouchedSprite = this.spriteManager.AddSprite(this.gameObject, this.m_WorldSize.x, this.m_WorldSize.y, (int)this.touchedSpritePixelStart.x, (int)this.touchedSpritePixelStart.y, (int)this.touchedSpritePixelSize.x, (int)this.touchedSpritePixelSize.y, false);
            this.m_TouchedSprite.drawLayer = this.spriteDrawLayer;
        }
        // Shows the sprite for the starting state right away instead of waiting for the first
        // Update.
        this.ManageVisibility();
    }

    /// <summary>
    /// Removes the sprites from the manager and clears the label so Update draws no text. It then
    /// drops the manager reference, so ManageVisibility returns early from then on.
    /// </summary>
    public void DeInit()
    {
        if (this.m_RegularSprite != null)
        {
            if (this.spriteManager != null)
                this.spriteManager.RemoveSprite(this.m_RegularSprite);
            this.m_RegularSprite = (Sprite)null;
        }
        if (this.m_TouchedSprite != null)
        {
            if (this.spriteManager != null)
                this.spriteManager.RemoveSprite(this.m_TouchedSprite);
            this.m_TouchedSprite = (Sprite)null;
        }
        if (this.m_IdleSprite != null)
        {
            if (this.spriteManager != null)
                this.spriteManager.RemoveSprite(this.m_IdleSprite);
            this.m_IdleSprite = (Sprite)null;
        }
        this.label = string.Empty;
        this.spriteManager = (SpriteManager)null;
    }

    /// <summary>
    /// The stored layer is applied when Start creates sprites. Of the sprites that already exist,
    /// only the regular and touched ones are updated here.
    /// </summary>
    public void SetSpriteDrawLayer(int iLayer)
    {
        this.spriteDrawLayer = iLayer;
        if (this.m_RegularSprite != null)
            this.m_RegularSprite.drawLayer = iLayer;
        if (this.m_TouchedSprite == null)
            return;
        this.m_TouchedSprite.drawLayer = iLayer;
    }

    /// <summary>
    /// Hiding releases any touch held by this button, so the global access flag is not left set by
    /// a button that no longer reads input.
    /// </summary>
    public void SetHidden(bool bHidden)
    {
        this.m_bHidden = bHidden;
        if (bHidden)
            this.ReleaseTouch();
    }

    public void SetEnabled(bool bEnabled)
    {
        this.m_bEnabled = bEnabled;
        if (!bEnabled)
            this.ReleaseTouch();
    }

    /// <summary>
    /// The global flag is cleared only when this button set it, so releasing here never frees a
    /// touch owned by another button.
    /// </summary>
    private void ReleaseTouch()
    {
        this.m_CurrentFingerID = -1;
        this.m_State = GUIButtonState.Normal;
        if (this.isBeingAccessed)
        {
            GUIState.Accessing = false;
            this.isBeingAccessed = false;
        }
    }

    /// <summary>
    /// With an orthographic camera the viewport position maps to world space through the camera.
    /// Otherwise it becomes pixels measured from the screen center. Both results then pass through
    /// this transform, and the touch bounds are recentered by projecting that world point back to
    /// the viewport, so moving the parent moves the hit area.
    /// </summary>
    private void UpdateBoundsInfo()
    {
        Vector3 position = !this.m_RefCam.isOrthoGraphic ? new Vector3(this.viewportPosition.x * Screen.width - (Screen.width / 2), this.viewportPosition.y * Screen.height - (Screen.height / 2), this.zLayer) : this.m_RefCam.ViewportToWorldPoint(new Vector3(this.viewportPosition.x, this.viewportPosition.y, 0.0f));
        position.z = this.zLayer;
        this.m_WorldPosition = position;
        Vector3 center = this.m_Transform.TransformPoint(this.m_WorldPosition);
        this.m_WorldBounds = new Bounds(center, this.m_TouchWorldSize);
        Vector3 viewportCenter = this.m_RefCam.WorldToViewportPoint(center);
        viewportCenter.z = 0.0f;
        this.m_TouchBounds = new Bounds(viewportCenter, this.touchSize);
        this.m_LabelWorldPosition = center;
        // The label sits 0.1 lower in z than the sprite center.
        this.m_LabelWorldPosition.z = this.m_LabelWorldPosition.z - 0.1f;
    }

    /// <summary>
    /// Returns and clears the latched click. While the button is hidden or disabled it returns
    /// false and leaves the latch untouched.
    /// </summary>
    public bool GetClicked()
    {
        if (this.m_bHidden || !this.m_bEnabled)
            return false;
        if (this.m_ClickedInside)
        {
            this.m_ClickedInside = false;
            return true;
        }
        return false;
    }

    /// <summary>
    /// The only entry point for input in this class. Nothing is read unless the owner calls this,
    /// directly or through Clicked.
    /// </summary>
    public void DoUpdate()
    {
        if (this.m_bHidden || !this.m_bEnabled)
            return;
        this.HandleSmartphoneInput();
    }

    /// <summary>
    /// Hidden hides all three sprites. Normal with Idle sub-state shows the regular sprite. Normal
    /// with Active sub-state shows the idle sprite. Pressed shows the touched sprite. Any other
    /// state leaves the sprites as they are. Each shown sprite gets its offset reset to
    /// m_WorldPosition and is re-transformed every frame.
    /// </summary>
    private void ManageVisibility()
    {
        if (this.spriteManager == null || this.m_RegularSprite == null || this.m_TouchedSprite == null)
            return;
        if (this.m_bHidden)
        {
            this.spriteManager.HideSprite(this.m_RegularSprite);
            this.spriteManager.HideSprite(this.m_TouchedSprite);
            this.spriteManager.HideSprite(this.m_IdleSprite);
        }
        else if (this.m_State == GUIButtonState.Normal)
        {
            if (this.m_SubState == GUIPageButtonSubState.Idle)
            {
                if (this.m_RegularSprite != null)
                {
                    this.m_RegularSprite.SetOffset(this.m_WorldPosition);
                    this.spriteManager.ShowSprite(this.m_RegularSprite);
                    this.spriteManager.Transform(this.m_RegularSprite);
                }
                if (this.m_TouchedSprite != null)
                    this.spriteManager.HideSprite(this.m_TouchedSprite);
                if (this.m_IdleSprite == null)
                    return;
                this.spriteManager.HideSprite(this.m_IdleSprite);
            }
            else
            {
                if (this.m_RegularSprite != null)
                    this.spriteManager.HideSprite(this.m_RegularSprite);
                if (this.m_TouchedSprite != null)
                    this.spriteManager.HideSprite(this.m_TouchedSprite);
                if (this.m_IdleSprite == null)
                    return;
                this.m_IdleSprite.SetOffset(this.m_WorldPosition);
                this.spriteManager.ShowSprite(this.m_IdleSprite);
                this.spriteManager.Transform(this.m_IdleSprite);
            }
        }
        else
        {
            if (this.m_State != GUIButtonState.Pressed)
                return;
            if (this.m_RegularSprite != null)
                this.spriteManager.HideSprite(this.m_RegularSprite);
            if (this.m_TouchedSprite != null)
            {
                this.m_TouchedSprite.SetOffset(this.m_WorldPosition);
                this.spriteManager.ShowSprite(this.m_TouchedSprite);
                this.spriteManager.Transform(this.m_TouchedSprite);
            }
            if (this.m_IdleSprite == null)
                return;
            this.spriteManager.HideSprite(this.m_IdleSprite);
        }
    }

    /// <summary>
    /// The getter reads the regular sprite's alpha. The setter applies the value to all three
    /// sprites and to both label colors, then pushes the sprite colors to the manager.
    /// </summary>
    public float Alpha
    {
        get
        {
            return this.m_RegularSprite.color.a;
        }
        set
        {
            this.m_RegularSprite.color.a = value;
            this.labelColor.a = value;
            this.m_TouchedSprite.color.a = value;
            this.labelTouchedColor.a = value;
            this.m_IdleSprite.color.a = value;
            this.spriteManager.UpdateColors(this.m_RegularSprite);
            this.spriteManager.UpdateColors(this.m_TouchedSprite);
            this.spriteManager.UpdateColors(this.m_IdleSprite);
        }
    }

    /// <summary>
    /// Runs every frame whether or not DoUpdate is called, so position and sprite choice keep
    /// following the transform and state. The label is drawn every frame while it is non-empty and
    /// the button is not hidden, in the touched color while the button is pressed.
    /// </summary>
    private void Update()
    {
        this.UpdateBoundsInfo();
        this.ManageVisibility();
        if (this.label.Length <= 0 || this.m_bHidden)
            return;
        Color c = this.m_State == GUIButtonState.Pressed ? this.labelTouchedColor : this.labelColor;
        if (this.labelWrapWidth <= 0.0)
            FontManager.GetInstance().GetFont(this.labelFontIndex).DrawString(this.label, this.m_LabelWorldPosition + this.m_LabelWorldOffset, this.labelSize, this.labelHorizontalAlignment, this.labelVerticalAlignment, c);
        else
            FontManager.GetInstance().GetFont(this.labelFontIndex).DrawWrappedString(this.labelWrapWidth, this.label, this.m_LabelWorldPosition + this.m_LabelWorldOffset, this.labelSize, this.labelHorizontalAlignment, this.labelVerticalAlignment, c);
    }

    /// <summary>
    /// Releases the global access flag if this button held it, so destroying a pressed button does
    /// not block the others.
    /// </summary>
    private void OnDestroy()
    {
        if (!this.isBeingAccessed)
            return;
        GUIState.Accessing = false;
        this.isBeingAccessed = false;
    }

    /// <summary>
    /// Touch positions are converted with the main camera, while the bounds were computed with
    /// m_RefCam, so the two cameras need to share a viewport mapping for hits to line up.
    /// </summary>
    private void HandleSmartphoneInput()
    {
        Vector3 pos = Vector3.zero;
        Touch[] touches = Input.touches;
        int index = 0;
        while (index < touches.Length)
        {
            Touch touch = touches[index];
            pos = Camera.mainCamera.ScreenToViewportPoint(touch.position);
            // A new touch is claimed only when no button holds the global flag, this button has no
            // finger, and the point lies inside. The loop then breaks, so the remaining touches of
            // this frame are skipped.
            if (touch.phase == TouchPhase.Began)
            {
                if (!GUIState.Accessing && !this.isBeingAccessed && (this.m_CurrentFingerID == -1 && this.m_TouchBounds.Contains(pos)))
                {
                    GUIState.Accessing = true;
                    this.isBeingAccessed = true;
                    this.m_CurrentFingerID = touch.fingerId;
                    this.m_State = GUIButtonState.Pressed;
                    break;
                }
                ++index;
            }
            else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
            {
                if (this.isBeingAccessed && GUIState.Accessing && (this.m_CurrentFingerID != -1 && touch.fingerId == this.m_CurrentFingerID))
                {
                    if (this.m_TouchBounds.Contains(pos))
                        this.m_State = GUIButtonState.Pressed;
                    else
                        this.m_State = GUIButtonState.Normal;
                }
                ++index;
            }
            else
            {
                if (this.m_CurrentFingerID == touch.fingerId)
                {
                    if (touch.phase == TouchPhase.Ended && this.m_TouchBounds.Contains(pos))
                        this.m_ClickedInside = true;
                    this.m_CurrentFingerID = -1;
                    if (this.isBeingAccessed)
                    {
                        GUIState.Accessing = false;
                        this.isBeingAccessed = false;
                    }
                    this.m_State = GUIButtonState.Normal;
                }
                ++index;
            }
        }
    }

    /// <summary>
    /// Cancels an active press or hover without producing a click, releasing the finger and the
    /// global flag.
    /// </summary>
    public void Untouch()
    {
        if (!this.m_bEnabled || this.m_bHidden || (this.m_State != GUIButtonState.Pressed && this.m_State != GUIButtonState.Hover))
            return;
        if (this.m_State != GUIButtonState.Disabled)
        {
            this.m_State = GUIButtonState.Normal;
            this.m_CurrentFingerID = -1;
            if (this.isBeingAccessed)
            {
                GUIState.Accessing = false;
                this.isBeingAccessed = false;
            }
        }
    }

    /// <summary>
    /// Mouse equivalent of the touch handler for button 0. A press needs down and held in the same
    /// frame. While this button holds the flag, dragging switches between Pressed and Normal. A
    /// release latches a click only if the button was Pressed and the pointer is inside.
    /// </summary>
    private void HandleDesktopInput()
    {
        Vector3 pos = Vector3.zero;
        bool held = false;
        bool released = false;
        bool pressed = false;
        bool mouseButtonDown = Input.GetMouseButtonDown(0);
        bool mouseButton = Input.GetMouseButton(0);
        bool mouseButtonUp = Input.GetMouseButtonUp(0);
        if (mouseButtonDown || mouseButtonUp || mouseButton)
        {
            pos = Camera.mainCamera.ScreenToViewportPoint(Input.mousePosition);
            if (mouseButtonDown && mouseButton)
                pressed = true;
            if (mouseButtonUp)
                released = true;
            if (mouseButton)
                held = true;
        }
        if (pressed || held)
        {
            if (held && this.isBeingAccessed && GUIState.Accessing)
            {
                if (this.m_TouchBounds.Contains(pos))
                    this.m_State = GUIButtonState.Pressed;
                else
                    this.m_State = GUIButtonState.Normal;
            }
            else if (pressed && this.m_TouchBounds.Contains(pos))
            {
                if (!GUIState.Accessing && !this.isBeingAccessed)
                {
                    GUIState.Accessing = true;
                    this.isBeingAccessed = true;
                    this.m_State = GUIButtonState.Pressed;
                }
                else
                    this.m_State = GUIButtonState.Normal;
            }
        }
        else
        {
            if (!released)
                return;
            if (this.isBeingAccessed)
            {
                GUIState.Accessing = false;
                this.isBeingAccessed = false;
            }
            if (this.m_State == GUIButtonState.Pressed && this.m_TouchBounds.Contains(pos))
                this.m_ClickedInside = true;
            this.m_State = GUIButtonState.Normal;
        }
    }

    /// <summary>
    /// Applies the color to whichever sprites exist. The label colors are not changed.
    /// </summary>
    public void SetSpriteColor(Color c)
    {
        if (this.m_RegularSprite != null)
            this.m_RegularSprite.SetColor(c);
        if (this.m_TouchedSprite != null)
            this.m_TouchedSprite.SetColor(c);
        if (this.m_IdleSprite == null)
            return;
        this.m_IdleSprite.SetColor(c);
    }

    private void OnDrawGizmos()
    {
        if (!this.m_bEnabled || this.m_bHidden)
            return;
        // Picks a random color once per instance so that overlapping buttons' gizmos can be told
        // apart.
        if (!this.m_ColorPicked)
        {
            Vector3 randomDirection = UnityEngine.Random.onUnitSphere;
            this.m_GizmoColor = new Color(randomDirection.x, randomDirection.y, randomDirection.z, 1f);
            this.m_ColorPicked = true;
        }
        Gizmos.color = this.m_GizmoColor;
        Gizmos.DrawWireCube(this.m_WorldBounds.center, this.m_WorldBounds.size);
    }

    /// <summary>
    /// Polls input and then consumes the click in one call. A null, disabled or hidden button
    /// yields false without being polled.
    /// </summary>
    public static bool Clicked(GUIPageButton button)
    {
        if (button != null && button.m_bEnabled && !button.m_bHidden)
        {
            button.DoUpdate();
            if (button.GetClicked())
                return true;
        }
        return false;
    }
}
