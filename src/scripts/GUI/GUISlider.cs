/*
 * A horizontal slider control built from SpriteManager sprites, with an optional text label, that
 * turns a touch's horizontal position into a fill percent from 0 to 1. Start must run first: it
 * finds the camera, converts the pixel-based sizes and offsets into world and viewport sizes,
 * builds the sprites and orders their draw layers. Each frame, Update reads the first touch and
 * swaps between the normal and pressed pip sprites. Update does not call DoUpdate, so the bounds,
 * pip, fill and label only move when DoUpdate runs. The shared GUIState.Accessing flag is claimed
 * while a slider is grabbed and released when it is let go, and a new grab only starts while the
 * flag is clear.
 */
using System.Collections;
using UnityEngine;

public class GUISlider : MonoBehaviour
{
    /// <summary>
    /// World z given to the slider's position in UpdateBoundsInfo.
    /// </summary>
    public float zLayer;
    /// <summary>
    /// Width in world units over which touch x maps to the range 0..1 and over which the pip
    /// travels. If it is left at 0, Start sets it to the bar's world width.
    /// </summary>
    public float sliderRangeInWorldSpace;
    //ShadowedTextMesh Label
    private ShadowedTextMesh m_LabelSTM;

    /// <summary>
    /// Built from worldPosition and touchWorldSize. It is drawn as the gizmo and sets how far the
    /// label is shifted.
    /// </summary>
    public Bounds worldBounds;
    /// <summary>
    /// Hit-test area in viewport coordinates, where 0..1 spans the screen. It is centred on
    /// viewportPosition and sized by touchSize.
    /// </summary>
    public Bounds touchBounds;
    
    public SpriteManager spriteManager;
	/// <summary>
	/// Trimmed from each end of the pip's travel in DoUpdate. It is compared directly with offsets
	/// measured in the units of sliderRangeInWorldSpace.
	/// </summary>
	public float sliderPipEndCoverageInPixels;
	private Sprite sliderBgSprite;
    private Sprite sliderBarSprite;
    public Sprite sliderFillSprite;
	private Sprite sliderPipSprite;
	private Sprite sliderPipDownSprite;
	
	/// <summary>
	/// True only after PressAndHold. SelectPip, DeselectPip and every touch path clear it.
	/// </summary>
	private bool pressed;
	
	//Label
	public int labelFontIndex;
	
    /// <summary>
    /// When true, Update skips touch handling but still swaps the pip sprites.
    /// </summary>
    public bool disableInput;

    /// <summary>
    /// Centre of the slider in viewport coordinates; (0.5, 0.5) is the centre of the screen.
    /// </summary>
    public Vector2 viewportPosition = Vector2.zero;
    private Vector3 worldPosition = Vector3.zero;
    private Vector3 touchWorldSize = Vector3.zero;
    /// <summary>
    /// Extra touch margin as a viewport fraction. Start overwrites it with twice this margin plus
    /// the bar's share of the screen.
    /// </summary>
    public Vector3 touchSize = Vector3.zero;
	public Vector2 worldScale = Vector2.one;

    //Hidden control
    private bool m_bHidden;

    private int currentFingerID = -1;
    /// <summary>
    /// Always kept within 0..1, and the slider starts at the middle.
    /// </summary>
    private float currentFillPercent = 0.5f;

    public Vector2 sliderBgTopLeft = Vector2.zero;
    public Vector2 sliderBgSize = Vector2.zero;
    /// <summary>
    /// Each of these world sizes is the matching texture size multiplied by worldScale.
    /// </summary>
    private Vector2 sliderBgWorldSize = Vector2.zero;

    public Vector2 sliderBarTopLeft = Vector2.zero;
    public Vector2 sliderBarSize = Vector2.zero;
    private Vector2 sliderBarWorldSize = Vector2.zero;

    public Vector2 sliderFillTopLeft = Vector2.zero;
    public Vector2 sliderFillSize = Vector2.zero;
    private Vector2 sliderFillWorldSize = Vector2.zero;

    public Vector2 sliderPipTopLeft = Vector2.zero;
    public Vector2 sliderPipSize = Vector2.zero;
    private Vector2 sliderPipWorldSize = Vector2.zero;

    public Vector2 sliderPipDownTopLeft = Vector2.zero;
    public Vector2 sliderPipDownSize = Vector2.zero;
    private Vector2 sliderPipDownWorldSize = Vector2.zero;

	public string label = string.Empty;
	/// <summary>
	/// Label offset as a viewport fraction, which Start converts to world units in
	/// labelWorldOffset.
	/// </summary>
	public Vector2 labelOffset = Vector2.zero;
	private Vector3 labelWorldPosition = Vector3.zero;
	private Vector3 labelWorldOffset = Vector3.zero;
    public float labelSize = 1.0f;
    public Color labelColor = Color.white;
    public BitmapFontHorizontalAlignment labelHorizontalAlignment = BitmapFontHorizontalAlignment.Center;
    public BitmapFontVerticalAlignment labelVerticalAlignment = BitmapFontVerticalAlignment.Center;
    /// <summary>
    /// Black means no gizmo colour has been picked yet.
    /// </summary>
    private Color gizmoColor = Color.black;

    /// <summary>
    /// True while this slider holds GUIState.Accessing. Several paths check it before releasing the
    /// shared flag, so one slider does not clear a grab held by another.
    /// </summary>
    private bool isBeingAccessed = false;

    private Camera m_RefCam;

    private bool inflated = false;
    /// <summary>
    /// The value (-1, -1) means the pressed pip's original size has not been recorded yet.
    /// </summary>
    private Vector2 oldTouchedSpriteSize = new Vector2(-1f, -1f);

    public ShadowedTextMesh LabelSTM
    {
        get { return m_LabelSTM; }
    }

    //Get/Set for fill percent
    public float fillPercent
    {
        get
        {
            return currentFillPercent;
        }
        set
        {
            // Out-of-range values are clamped, so 1.4 becomes 1 and -0.2 becomes 0. Sprites are
            // not refreshed here; the pip moves on the next DoUpdate.
            currentFillPercent = Mathf.Clamp( value, 0.0f, 1.0f );
        }
    }

    /// <summary>
    /// Claims the shared flag without checking it and shows the pressed pip in front. It clears
    /// pressed, so PressAndHold sets that field afterwards.
    /// </summary>
    public void SelectPip()
    {
        Debug.LogWarning("Select PIP");
        pressed = false;
        isBeingAccessed = true;
        GUIState.Accessing = true;
		if ( sliderPipSprite != null )
		{
            spriteManager.HideSprite(sliderPipSprite);
		}
		if ( sliderPipDownSprite != null )
		{
            spriteManager.MoveToFront(sliderPipDownSprite);
            spriteManager.ShowSprite(sliderPipDownSprite);
		}
    }

    /// <summary>
    /// Releases the shared flag and shows the normal pip again.
    /// </summary>
    public void DeselectPip()
    {
        pressed = false;
        isBeingAccessed = false;
        GUIState.Accessing = false;
		spriteManager.ShowSprite(sliderPipSprite);
        spriteManager.HideSprite(sliderPipDownSprite);
    }

    /// <summary>
    /// The grow animation only starts when a pressed sprite exists and the GameObject is active,
    /// because a coroutine can't run otherwise.
    /// </summary>
    public void PressAndHold()
    {
        SelectPip();
        pressed = true;

        if (sliderPipDownSprite != null && this.gameObject.active)
        {
            StartCoroutine(AnimateButtonTouchedSize());
        }
    }

    /// <summary>
    /// Also restores the pressed pip to the size recorded before the grow animation.
    /// </summary>
    public void Release()
    {
        DeselectPip();
        ResetSizeAfterButtonTouched();
    }

    public bool IsPressed()
    {
        return pressed;
    }

    public void SetSpriteColor(Color c)
    {
        if (sliderBgSprite != null)
        {
            sliderBgSprite.SetColor(c);
        }
        if (sliderBarSprite != null)
        {
            sliderBarSprite.SetColor(c);
        }
        if (sliderFillSprite != null)
        {
            sliderFillSprite.SetColor(c);
        }
        if (sliderPipSprite != null)
        {
            sliderPipSprite.SetColor(c);
        }
        if (sliderPipDownSprite != null)
        {
            sliderPipDownSprite.SetColor(c);
        }
    }

    //Hidden control
    public bool Hidden
    {
        get
        {
            return m_bHidden;
        }

        set
        {
            // Only a real change does anything. Hiding covers the label and all five sprite slots.
            if (m_bHidden != value)
            {
                if (m_LabelSTM != null)
                {
                    if (value)
                        m_LabelSTM.Hide();
                    else
                        m_LabelSTM.Show();
                }

                if (value)
                {
                    spriteManager.HideSprite(sliderBarSprite);
                    spriteManager.HideSprite(sliderFillSprite);
                    spriteManager.HideSprite( sliderPipSprite);
                    spriteManager.HideSprite(sliderPipDownSprite);
                    spriteManager.HideSprite(sliderBgSprite);
                }
                else
                {
                    spriteManager.ShowSprite(sliderBarSprite);
                    spriteManager.ShowSprite(sliderFillSprite);
                    spriteManager.ShowSprite( sliderPipSprite);
                    spriteManager.ShowSprite(sliderPipDownSprite);
                    spriteManager.ShowSprite(sliderBgSprite);
                }

                m_bHidden = value;
            }
        }
    }

    public Camera RefCam
    {
        get { return m_RefCam; }
        set { m_RefCam = value; }
    }

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        if (m_RefCam == null)
        {
            // Falls back to the GUI camera when no camera was assigned.
            m_RefCam = NNAIGUI.FindGUICamera();
        }

        float width = 0;
        // Full visible height of the orthographic view. For example, an orthographic size of 5
        // gives a height of 10, and with an aspect of 1.5 the width is 15.
        float height = m_RefCam.orthographicSize * 2.0f;
        
        if(Camera.mainCamera.aspect < 1)
        {
            width = height * m_RefCam.aspect;            
        }
        else
        {
            width = height * m_RefCam.aspect;          
        }

		sliderBarWorldSize = sliderBarSize;
		sliderPipWorldSize = sliderPipSize;
		sliderBarWorldSize.x *= worldScale.x;
		sliderBarWorldSize.y *= worldScale.y;
		sliderPipWorldSize.x *= worldScale.x;
		sliderPipWorldSize.y *= worldScale.y;

        // Converts the bar width into a viewport fraction and adds the margin on both sides.
        // Example: a margin of 0.05, a bar 3 units wide and a width of 15 give 0.1 + 0.2 = 0.3.
        touchSize.x = touchSize.x * 2.0f + sliderBarWorldSize.x / width;
        touchSize.y = touchSize.y * 2.0f + sliderBarWorldSize.y / height;

        // The z depth of 100 makes worldBounds deep enough to hold any point along z.
        touchWorldSize = new Vector3(width * touchSize.x, height * touchSize.y, 100f);
		labelWorldOffset = new Vector3(labelOffset.x * width, labelOffset.y * height, 0f);

        // Must come after touchWorldSize and labelWorldOffset are set, because UpdateBoundsInfo
        // reads them.
        UpdateBoundsInfo();

        // The label exists only when this check is true, and DoUpdate uses the same check before
        // it uses m_LabelSTM.
        if (StringDB.instance.IsEFIGS())
        {
            // Create the STM using the static create method.
            TextAnchor anchor = TextAnchor.MiddleCenter;
            // Maps the bitmap-font alignment to a TextAnchor on the middle row; any other value
            // stays centred.
            if (labelHorizontalAlignment == BitmapFontHorizontalAlignment.Left)
            {
                anchor = TextAnchor.MiddleLeft;
            }
            else if (labelHorizontalAlignment == BitmapFontHorizontalAlignment.Right)
            {
                anchor = TextAnchor.MiddleRight;
            }
            m_LabelSTM = ShadowedTextMesh.Create("Slider Label", GlobalDefines.SINGLE_SLEEVE_MESH, label, transform, 5.1f, Color.white, Color.black,anchor);
        }
        #region NrTSpriteFromSAtlas.cs code type replace
        if ( spriteManager != null )
		{
            // Layers are handed out in the order fill, background, bar, normal pip, pressed pip.
            // Missing sprites skip a number, so with all five present they get 1 to 5.
            int drawLayer = 1;

            sliderBarSprite = NNAIGUI.AddSprite("Slider Bar", spriteManager, this.gameObject, sliderBarTopLeft, sliderBarSize, Vector3.zero, sliderBarWorldSize, false);
            //For setting slider the visual mode
            if (sliderRangeInWorldSpace == 0)
                sliderRangeInWorldSpace = sliderBarWorldSize.x;

			sliderPipSprite = NNAIGUI.AddSprite("Slider Pip (Up)", spriteManager, this.gameObject, sliderPipTopLeft, sliderPipSize, Vector3.zero, sliderPipWorldSize, false);

			// The pressed pip, background and fill sprites are optional and are only created when
			// their texture size is non-zero.
			if ( sliderPipDownSize != Vector2.zero )
			{
				sliderPipDownWorldSize = new Vector2(sliderPipDownSize.x * worldScale.x, sliderPipDownSize.y * worldScale.y);
				sliderPipDownSprite = NNAIGUI.AddSprite("Slider Pip (Down)", spriteManager, this.gameObject, sliderPipDownTopLeft, sliderPipDownSize, Vector3.zero, sliderPipDownWorldSize, false);
			}

			if ( sliderBgSize != Vector2.zero )
			{
	            sliderBgWorldSize = new Vector2(sliderBgSize.x * worldScale.x, sliderBgSize.y * worldScale.y);
				sliderBgSprite = NNAIGUI.AddSprite("Slider Bar BG Fill", spriteManager, this.gameObject, sliderBgTopLeft, sliderBgSize, Vector3.zero, sliderBgWorldSize, false);
			}
            if ( sliderFillSize != Vector2.zero )
			{
                sliderFillWorldSize = new Vector2(sliderFillSize.x * worldScale.x, sliderFillSize.y * worldScale.y);
                sliderFillSprite = NNAIGUI.AddSprite("Slider Bar Fill", spriteManager, this.gameObject, sliderFillTopLeft, sliderFillSize, Vector3.zero, sliderFillWorldSize, false);
            }


            if ( sliderFillSprite != null )
            {
                sliderFillSprite.drawLayer = drawLayer++;
            }
            if (sliderBgSprite != null)
            {
                sliderBgSprite.drawLayer = drawLayer++;
            }
            if (sliderBarSprite != null)
            {
                sliderBarSprite.drawLayer = drawLayer++;
            }
			if ( sliderPipSprite != null )
			{
				sliderPipSprite.drawLayer = drawLayer++;
			}
			if ( sliderPipDownSprite != null )
			{
				sliderPipDownSprite.drawLayer = drawLayer++;
			}
            spriteManager.SortDrawingOrder();
        }
        #endregion
    }

    /// <summary>
    /// Recomputes both bounds and the label position from viewportPosition. touchBounds stays in
    /// viewport space while worldBounds is in world space.
    /// </summary>
    private void UpdateBoundsInfo()
    {
        Vector3 v3Pos = new Vector3(viewportPosition.x, viewportPosition.y, 0.0f);
        touchBounds = new Bounds(v3Pos, touchSize);
        Vector3 pos = m_RefCam.ViewportToWorldPoint(new Vector3(viewportPosition.x, viewportPosition.y, 0.0f));
        pos.z = zLayer;
        worldPosition = pos;

        worldBounds = new Bounds(worldPosition, touchWorldSize);

        // The label sits 0.1 nearer the camera than the slider in z.
        labelWorldPosition = new Vector3(worldPosition.x, worldPosition.y, worldPosition.z - 0.1f);
        // Left and Right alignment shift the label by half the bounds width, and then every
        // alignment shifts left by a full width. For example, a width of 6 with Left alignment
        // moves the label 9 units left of centre, and with Center alignment 6 units.
        if (labelHorizontalAlignment == BitmapFontHorizontalAlignment.Left)
        {
            labelWorldPosition.x -= worldBounds.size.x / 2.0f;
        }
        else if (labelHorizontalAlignment == BitmapFontHorizontalAlignment.Right)
        {
            labelWorldPosition.x += worldBounds.size.x / 2.0f;
        }
        labelWorldPosition.x -= worldBounds.size.x;
    }

    // Update is called once per frame
    void Update()
    {
        if (m_bHidden == true)
        {
            return;
        }

        if (this.enabled == false)
        {
            return;
        }

        if ( disableInput == false )
        {
            HandleSmartphoneInput();
        }

        // The pip sprites are chosen again every frame from isBeingAccessed, which covers grabs
        // from touch as well as from SelectPip.
        if (isBeingAccessed)
        {
            spriteManager.HideSprite(sliderPipSprite);
            spriteManager.MoveToFront(sliderPipDownSprite);
            spriteManager.ShowSprite(sliderPipDownSprite);
        }
        else
        {
            spriteManager.ShowSprite(sliderPipSprite);
			spriteManager.HideSprite(sliderPipDownSprite);
        }
    }

    void OnDestroy()
    {
        // Releases the shared flag if the slider is destroyed mid-grab, so other controls can take
        // input again.
        if (isBeingAccessed)
        {
            GUIState.Accessing = false;
            isBeingAccessed = false;
        }
    }

    //Hidden control
    public void DoUpdate()
    {
        if (m_bHidden == true)
        {
            return;
        }

        if (this.enabled == false)
        {
            return;
        }

        // Bounds are rebuilt on every call, so a change to viewportPosition takes effect here.
        UpdateBoundsInfo();

        transform.position = worldPosition;

		if ( sliderBarSprite != null )
		{
            spriteManager.Transform(sliderBarSprite);
		}
        if (sliderFillSprite != null)
        {
            spriteManager.Transform(sliderFillSprite);
        }

		// The fill is only rescaled when a background sprite exists, because UpdateSliderFill
		// scales that sprite.
		if ( sliderBgSprite != null )
		{
            spriteManager.Transform(sliderBgSprite);
            UpdateSliderFill();
		}

		if ( sliderPipSprite != null )
		{
            float sliderWidth = sliderRangeInWorldSpace;
            // Maps the percent to an offset from the centre, then keeps it away from the ends.
            // Example: a range of 4, a percent of 0.75 and an end coverage of 0.5 give 3 - 2 = 1,
            // inside ±1.5. A percent of 0 gives -2, which is clamped to -1.5.
            float sliderOffset = sliderWidth * currentFillPercent - sliderWidth / 2.0f;
            float lowerLimit = -sliderWidth / 2.0f + sliderPipEndCoverageInPixels;
            float upperLimit = sliderWidth / 2.0f - sliderPipEndCoverageInPixels;
            sliderOffset = Mathf.Clamp(sliderOffset, lowerLimit, upperLimit);
            
			if ( sliderPipDownSprite != null )
			{
				sliderPipDownSprite.SetOffset(new Vector3(sliderOffset, 0f, 0f));
			}
			sliderPipSprite.SetOffset(new Vector3(sliderOffset, 0f, 0f));
			
			spriteManager.Transform(sliderPipSprite);
            spriteManager.Transform(sliderPipDownSprite);
		}
		
        if (StringDB.instance.IsEFIGS())
		{
            m_LabelSTM.Position = labelWorldPosition + labelWorldOffset;
		}
    }

    #region OldInputSysCode

    /// <summary>
    /// Reads only the first touch. A Began touch inside touchBounds grabs the slider only if no
    /// control holds the flag. Moved updates the value only while grabbed. Ended or Canceled
    /// releases the grab and restores the pip size.
    /// </summary>
    void HandleSmartphoneInput()
    {
        Vector3 viewportTouch = Vector3.zero;
        if ( Input.touches.Length > 0 )
        {
            Touch t = Input.touches[0];

            viewportTouch = m_RefCam.ScreenToViewportPoint(t.position);

            if ( t.phase == TouchPhase.Began )
            {
                if ( touchBounds.Contains(viewportTouch) && ( GUIState.Accessing == false && isBeingAccessed == false ) )
                {
                    GUIState.Accessing = true;
                    isBeingAccessed = true;
                    pressed = false;
                    UpdateSliderPositionFromTouch(viewportTouch);
                }
            }
            else if ( t.phase == TouchPhase.Moved )
            {
                if ( isBeingAccessed == true && GUIState.Accessing == true )
                {
                    UpdateSliderPositionFromTouch(viewportTouch);
                }
            }
            else if ( t.phase == TouchPhase.Stationary )
            {
            }
            else
            {
                if ( isBeingAccessed == true )
                {
                    GUIState.Accessing = false;
                    isBeingAccessed = false;
                    pressed = false;
                    ResetSizeAfterButtonTouched();
                }
            }
        }
    }

    /// <summary>
    /// Clears the shared flag at the start, and sets it again only while this slider is held or
    /// newly grabbed. Dragging outside touchBounds lets go through Release.
    /// </summary>
    void HandleDesktopInput()
    {
        bool wasBeingAccessed = GUIState.Accessing;
        GUIState.Accessing = false;
        Vector3 viewportTouch = Vector3.zero;
        bool wasTapped = false;
        bool wasHolded = false;
        if ( Input.GetMouseButton(0) )
        {
            viewportTouch = m_RefCam.ScreenToViewportPoint(Input.mousePosition);
            if ( isBeingAccessed == true && wasBeingAccessed == true )
            {
                // Dragging slider
                GUIState.Accessing = true;
                if ( touchBounds.Contains(viewportTouch) == true )
                {
                    UpdateSliderPositionFromTouch(viewportTouch);
                }
                else
                {
                    // Release pip, being accessed
                    Release();
                }
            }
            else
            {
                if ( touchBounds.Contains(viewportTouch) == true )
                {
                    GUIState.Accessing = true;
                    isBeingAccessed = true;
                    pressed = false;
                    UpdateSliderPositionFromTouch(viewportTouch);
                }
            }
        }
        else if ( Input.GetMouseButtonUp(0) )
        {
            if ( isBeingAccessed == true )
            {
                // Release pip, being accessed
                GUIState.Accessing = false;
                isBeingAccessed = false;
                pressed = false;
            }
        }
    }
    #endregion

    void UpdateSliderPositionFromTouch(Vector3 viewportTouch)
    {
        // Example: with a range of 4, a touch 1 unit right of centre gives (1 + 2) / 4 = 0.75. A
        // touch 3 units right is clamped to 2 and gives 1.0.
        Vector3 touchPos = m_RefCam.ViewportToWorldPoint(viewportTouch);
        float valueX = (touchPos.x - worldPosition.x);
        valueX = Mathf.Clamp(valueX, -sliderRangeInWorldSpace / 2.0f, sliderRangeInWorldSpace / 2.0f);
        
        currentFillPercent = (valueX + (sliderRangeInWorldSpace / 2.0f)) / sliderRangeInWorldSpace;
        UpdateSliderFill();
    }

    void UpdateSliderFill()
    {
        // The background sprite is scaled by the unfilled share, so a percent of 0.75 passes 0.25.
        spriteManager.ScaleSliderFill(sliderBgSprite, 1.0f - currentFillPercent);
    }

    void OnDrawGizmos()
    {
        // Picks a random colour once, so each slider's gizmo stays the same colour between
        // redraws.
        if (gizmoColor == UnityEngine.Color.black)
        {
            Vector3 v3 = Random.onUnitSphere;
            gizmoColor = new Color(v3.x, v3.y, v3.z, 1.0f);
        }
        Gizmos.color = gizmoColor;
        Gizmos.DrawWireCube(worldBounds.center, worldBounds.size);
    }

    /// <summary>
    /// Scales the pressed pip linearly from its original size to firstScale over animTime1, then to
    /// secondScale over animTime2, one step per frame. With the defaults that is 1.0 to 1.6 in 0.1
    /// s, then to 1.3 in 0.09 s. Setting inflated stops a second run from starting until
    /// ResetSizeAfterButtonTouched clears it.
    /// </summary>
    IEnumerator AnimateButtonTouchedSize(float firstScale = 1.6f, float secondScale = 1.3f, float animTime1 = 0.1f, float animTime2 = 0.09f)
    {
        if (sliderPipDownSprite == null)
            yield break;

        if (inflated == true)
            yield break;

        inflated = true;

        float currentScale = 1.0f;
        float rate = firstScale - currentScale;
        Vector2 oldSize = new Vector2(sliderPipDownSprite.width, sliderPipDownSprite.height);

        // The size is only recorded on the first run, so later presses scale from the true
        // original size and don't compound.
        if (oldTouchedSpriteSize.x == -1f && oldTouchedSpriteSize.y == -1f)
            oldTouchedSpriteSize = new Vector2(oldSize.x, oldSize.y);
        else
            oldSize = oldTouchedSpriteSize;

        float currentTime = 0;
        while (currentTime < animTime1)
        {
            currentTime += Time.deltaTime;
            // Clamping the time makes the last frame of each phase land exactly on the target
            // scale.
            if (currentTime > animTime1)
                currentTime = animTime1;
            float newScale = currentScale + rate * currentTime / animTime1;
            sliderPipDownSprite.SetSize(oldSize.x * newScale, oldSize.y * newScale, SpriteManager.SPRITE_PLANE.XY);

            yield return null;
        }

        currentTime = 0;
        rate = secondScale - firstScale;

        Vector2 intermediateSize = new Vector2(sliderPipDownSprite.width, sliderPipDownSprite.height);
        while (currentTime < animTime2)
        {
            currentTime += Time.deltaTime;
            if (currentTime > animTime2)
                currentTime = animTime2;
            float newScale = firstScale + rate * currentTime / animTime2;
            sliderPipDownSprite.SetSize(oldSize.x * newScale, oldSize.y * newScale, SpriteManager.SPRITE_PLANE.XY);

            yield return null;
        }

        yield return null;
    }

    public void ResetSizeAfterButtonTouched()
    {
        // Only acts once a size has been recorded. Clearing inflated here lets the next press
        // animate again.
        if (oldTouchedSpriteSize.x != -1f && oldTouchedSpriteSize.y != -1f)
        {
            if (sliderPipDownSprite != null)
            {
                sliderPipDownSprite.SetSize(oldTouchedSpriteSize.x, oldTouchedSpriteSize.y, SpriteManager.SPRITE_PLANE.XY);
                inflated = false;
            }
        }
    }
}
