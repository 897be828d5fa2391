/*
 * Drives a level-select button built from sprites in a SpriteManager, with a background, optional
 * touched and glow sprites, a label sprite and three medal slots. Start turns the configured
 * position into a viewport centre, sizes the touch box and builds every sprite; Update then
 * recomputes bounds and visibility each frame and draws the text label. Input is read only when
 * DoUpdate runs, usually through the static Clicked, Pressed or PressedOrHeld helpers, which
 * consume the one-shot m_Pressed and m_ClickedInside flags. The shared GUIState.Accessing flag,
 * paired with isBeingAccessed, lets only one button own a touch at a time. Coroutines inflate the
 * touched sprite and run a flash-and-fade effect that draws attention to the button.
 */
using System;
using System.Collections;
using LiftOff.Defs;
using UnityEngine;

#pragma warning disable 618, 168

public class GUILevelButton : GUIBaseClass
{
	/// <summary>
	/// Chooses how Start reads m_ViewportPosition: FractionalCentered leaves it unchanged as a
	/// viewport fraction, XMLExport treats it as a pixel corner, and CenterOffset treats it as a
	/// pixel offset from the screen centre.
	/// </summary>
	public enum CoordStyle
	{
		FractionalCentered = 0,
		XMLExport = 1,
		CenterOffset = 2,
	}

	public enum CoordinateSpace
	{
		ScreenSpace,
		GameSpace
	}

	private const int GREYMDL = 0;

	private const int GOLDMDL = 1;

	private const int P0_MAX_INDICES = 4;

	private const int P1_MAX_INDICES = 3;

	private const int P2_MAX_INDICES = 2;

	private const int MAX_POSITIONS = 3;

	/// <summary>
	/// Bit flags for the mask argument of SetAlpha and SetSpriteColor; they can be OR-ed, so 1 | 16
	/// = 17 changes only the regular and glow sprites.
	/// </summary>
	public const int REGULAR_SPRITE_LAYER = 1;

	public const int TOUCHED_SPRITE_LAYER = 2;

	public const int TEXT_LABEL_LAYER = 4;

	public const int TOUCHED_TEXT_LABEL_LAYER = 8;

	public const int GLOW_SPRITE_LAYER = 16;

	public const int CENTERED_LABEL_SPRITE_LAYER = 32;

	public const int SECONDARY_LABEL_SPRITE_LAYER = 64;

	/// <summary>
	/// 1023 has its ten lowest bits set, so it contains every flag above.
	/// </summary>
	public const int ALL_LAYERS = 1023;

    public CoordinateSpace coordSpace = CoordinateSpace.GameSpace;
	/// <summary>
	/// After Start this is the button centre in viewport units (0..1); before Start its meaning
	/// depends on coordStyle.
	/// </summary>
	public Vector2 m_ViewportPosition = Vector2.zero;
	public Vector3 m_OriginalViewportPosition = Vector3.zero;
	private Vector3 m_LabelViewportPosition = Vector3.zero;
	public Vector2 touchedViewportPosition = Vector2.zero;
	public GUIButtonSoundType SoundType = GUIButtonSoundType.Confirm;
	public enum LabelStatus
	{
		TEXT,
		SPRITE
	}

	public LabelStatus m_LabelStatus = LabelStatus.SPRITE;

	/// <summary>
	/// A value of 1 means locked (see Locked); the StatusState setter maps anything outside 1..5
	/// back to 1.
	/// </summary>
	private int m_StatusState = 1;

	public enum PressedStyle
	{
		DEFAULT_PRESSED,
		NORMAL_HALF_ALPHA,
		NORMAL_WITH_GLOW,
		TOUCHED_WITH_GLOW
	}

	/// <summary>
	/// Decides in Start which touched and glow sprites get created, and in ManageVisibility how a
	/// press is drawn.
	/// </summary>
	public PressedStyle m_PressedStyle = PressedStyle.TOUCHED_WITH_GLOW;

	public CoordStyle coordStyle;

	public Vector2 regularUnlockedSpritePixelStart = Vector2.zero;

	public Vector2 regularUnlockedSpritePixelSize = Vector2.zero;

	public Vector2 regularLockedSpritePixelStart = Vector2.zero;

	public Vector2 regularLockedSpritePixelSize = Vector2.zero;

	public Vector2 touchedSpritePixelStart = new Vector2(100f, 100f);

	public Vector2 touchedSpritePixelSize = new Vector2(100f, 100f);

	public Vector2 glowSpritePixelStart = Vector2.zero;

	public Vector2 glowSpritePixelSize = Vector2.zero;

	public Vector2 labelSpritePixelStart = Vector2.zero;

	public Vector2 labelSpritePixelSize = Vector2.zero;

	/// <summary>
	/// Touch box size in viewport units; if it is zero and matchTouchSizeToPixelSize is set, Start
	/// derives it from the locked sprite's pixel size.
	/// </summary>
	public Vector3 touchSize = Vector3.zero;

	/// <summary>
	/// World-unit padding added to the sprite size before Start converts it into touchSize.
	/// </summary>
	private Vector2 m_TouchPadding = Vector2.zero;

	/// <summary>
	/// Multiplier from atlas pixel sizes to world sizes for every sprite this button creates.
	/// </summary>
	public Vector2 worldScale = Vector2.one;

	public float zLayer;

	private Vector3 m_WorldPosition = Vector3.zero;

	private Vector3 m_WorldSize = Vector3.zero;

	public bool matchTouchSizeToPixelSize;

	/// <summary>
	/// Applied to each sprite as it is created, and to the existing ones by SetSpriteDrawLayer.
	/// </summary>
	private int spriteDrawLayer;

	private Vector2 m_TouchSpriteWorldSize = Vector2.zero;

	private Vector2 m_GlowSpriteWorldSize = Vector2.zero;

	private Vector2 m_LabelSpriteWorldSize = Vector2.zero;

	private Vector3 m_TouchWorldSize = Vector3.zero;

	/// <summary>
	/// -1 means no finger owns this button; otherwise the fingerId of the touch that began on it.
	/// </summary>
	private int m_CurrentFingerID = -1;

	public Vector2 ViewportPosition
	{
		get
		{
			return m_ViewportPosition;
		}
		set
		{
			m_ViewportPosition = value;
		}
	}

	public Vector3 LabelViewportPosition
	{
		get
		{
			return m_LabelViewportPosition;
		}
		set
		{
			m_LabelViewportPosition = value;
		}
	}

	public Vector2 TouchPadding
	{
		get
		{
			return m_TouchPadding;
		}
		set
		{
			m_TouchPadding = value;
		}
	}

	public Vector3 WorldSize
	{
		get
		{
			return m_WorldSize;
		}
		set
		{
			m_WorldSize = value;
		}
	}

	/// <summary>
	/// Rebuilds the label sprite from the current labelSprite pixel rectangle and worldScale,
	/// removing the previous one so the manager does not hold both. Needs spriteManager to be set;
	/// the new sprite is positioned and shown by the next UpdateStatusSprites pass.
	/// </summary>
	public void RefreshSpriteLabel()
	{
		m_LabelSpriteWorldSize = new Vector2(labelSpritePixelSize.x * worldScale.x, labelSpritePixelSize.y * worldScale.y);
		if(m_LabelSprite != null)
		{
			spriteManager.RemoveSprite(m_LabelSprite);
		}
		m_LabelSprite = spriteManager.AddSprite(gameObject, m_LabelSpriteWorldSize.x, m_LabelSpriteWorldSize.y, (int)labelSpritePixelStart.x, (int)labelSpritePixelStart.y, (int)labelSpritePixelSize.x, (int)labelSpritePixelSize.y, false);
		m_LabelSprite.drawLayer = spriteDrawLayer;
	}

	public int StatusState
	{
		get
		{
			return m_StatusState;
		}
		set
		{
			// Out-of-range values fall back to locked, e.g. setting 0 or 6 stores 1.
			if(value < 1 || value > 5)
			{
				m_StatusState = 1;
			}
			else
			{
				m_StatusState = value;
			}
		}
	}

	/// <summary>
	/// Slot offsets from the button centre, built from greySpriteData[1]: slot 0 steps one x to the
	/// left, slot 1 is centred, slot 2 steps one x to the right, and y places the medal's bottom
	/// edge on the locked sprite's bottom edge. For a locked sprite 100 high and greySpriteData[1]
	/// = (20, 16), slot 0 is at (-20, -50 + 8) = (-20, -42). Reads m_RegularLockedSprite, so it
	/// must be evaluated after that sprite exists.
	/// </summary>
	private Vector3 MedalP0Offset
	{
		get
		{
			if(greySpriteData != null)
				return new Vector3(-greySpriteData[1].x, -m_RegularLockedSprite.height * 0.5f + greySpriteData[1].y * 0.5f, 0);
			else
				return Vector3.zero;
		}
	}
	private Vector3 MedalP1Offset
	{
		get
		{
			if(greySpriteData != null)
				return new Vector3(0f, -m_RegularLockedSprite.height * 0.5f + greySpriteData[1].y * 0.5f, 0);
			else
				return Vector3.zero;
		}
	}

	private Vector3 MedalP2Offset
	{
		get
		{
			if(greySpriteData != null)
				return new Vector3(greySpriteData[1].x, -m_RegularLockedSprite.height * 0.5f + greySpriteData[1].y * 0.5f, 0f);
			else
				return Vector3.zero;
		}
	}

	/// <summary>
	/// Locked buttons use the locked background, all others the unlocked one;
	/// CurrentOffRegularSprite below returns the other of the pair, so callers show one and hide
	/// the other.
	/// </summary>
	public Sprite CurrentRegularSprite
	{
		get
		{
			if(Locked)
			{
				return m_RegularLockedSprite;
			}
			return m_RegularUnlockedSprite;
		}
	}

	public Sprite CurrentOffRegularSprite
	{
		get
		{
			if(Locked)
			{
				return m_RegularUnlockedSprite;
			}
			return m_RegularLockedSprite;
		}
	}

	public bool Locked
	{
		get
		{
			return m_StatusState == 1;
		}
	}

	/// <summary>
	/// True only for the DEFAULT_PRESSED style once its touched sprite exists.
	/// </summary>
	public bool HasTouchSprite
	{
		get
		{
			return m_PressedStyle == PressedStyle.DEFAULT_PRESSED && m_TouchedSprite != null;
		}
	}

	/// <summary>
	/// Places and shows the background, label and medal sprites for the current status, returning
	/// early until Start has built them. When hidden it hides all of them; otherwise the current
	/// background is shown and the other hidden, the label sprite is shown only while locked, and
	/// the medal sprites for the status are chosen and shown.
	/// </summary>
	private void UpdateStatusSprites()
	{
		if(m_MedalSprites == null || m_RegularLockedSprite == null || m_RegularUnlockedSprite == null)
			return;

		if(m_bHidden)
		{
			for(int i=0; i<m_MedalSprites.Length; ++i)
			{
				for(int j=0; j<m_MedalSprites[i].Length; ++j)
				{
					spriteManager.HideSprite(m_MedalSprites[i][j]);
				}
			}
			spriteManager.HideSprite(m_LabelSprite);
			spriteManager.HideSprite(m_RegularLockedSprite);
			spriteManager.HideSprite(m_RegularUnlockedSprite);
			return;
		}

		if(Locked)
		{
			// Locked buttons show the label sprite; unlocked ones switch to TEXT and hide it,
			// leaving Update to draw m_Label as text.
			m_LabelStatus = LabelStatus.SPRITE;
			m_LabelSprite.SetOffset(m_WorldPosition);
			spriteManager.ShowSprite(m_LabelSprite);
			spriteManager.Transform(m_LabelSprite);
		}
		else
		{
			m_LabelStatus = LabelStatus.TEXT;
			m_LabelSprite.SetOffset(m_WorldPosition);
			spriteManager.HideSprite(m_LabelSprite);
		}

		CurrentRegularSprite.SetOffset(m_WorldPosition);
		spriteManager.ShowSprite(CurrentRegularSprite);
		spriteManager.Transform(CurrentRegularSprite);

		CurrentOffRegularSprite.SetOffset(m_WorldPosition);
		spriteManager.HideSprite(CurrentOffRegularSprite);

		// All six medal sprites are hidden first so only the three picked below remain visible
		// after a status change.
		for(int i = 0; i < m_MedalSprites.Length; ++i)
		{
			for(int j = 0; j < m_MedalSprites[i].Length; ++j)
			{
				spriteManager.HideSprite(m_MedalSprites[i][j]);
			}
		}

		bool showArray = true;
		// Each row of m_MedalSprites is one slot with a grey sprite at index 0 and a gold one at
		// index 1; BRONZE gilds slot 0, SILVER slots 0 and 1, GOLD all three, UNLOCKED none. For
		// LOCKED or any other value m_pSprites keeps its earlier contents and nothing is shown.
		switch((StageStatus)m_StatusState)
		{
		case StageStatus.UNLOCKED:
			m_pSprites = new Sprite[] {m_MedalSprites[0][0], m_MedalSprites[1][0], m_MedalSprites[2][0]};
			break;
		case StageStatus.BRONZE:
			m_pSprites = new Sprite[] {m_MedalSprites[0][1], m_MedalSprites[1][0], m_MedalSprites[2][0]};
			break;
		case StageStatus.SILVER:
			m_pSprites = new Sprite[] {m_MedalSprites[0][1], m_MedalSprites[1][1], m_MedalSprites[2][0]};
			break;
		case StageStatus.GOLD:
			m_pSprites = new Sprite[] {m_MedalSprites[0][1], m_MedalSprites[1][1], m_MedalSprites[2][1]};
			break;
		case StageStatus.LOCKED:
		default:
			showArray = false;
			break;
		}

		if(showArray)
		{
			for(int i=0; i< m_pSprites.Length; ++i)
			{
				spriteManager.ShowSprite(m_pSprites[i]);
				// Each chosen sprite is placed at the button position plus its slot offset.
				m_pSprites[i].SetOffset(m_WorldPosition + m_MedalOffsets[i]);
			}
		}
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

	public bool Enabled
	{
		get
		{
			return m_bEnabled;
		}
	}

	private GUIButtonState m_State = GUIButtonState.Normal;

	private bool m_bHidden;

	private bool m_bEnabled = true;

	public string m_Label = string.Empty;

	public Vector2 labelOffset = Vector2.zero;

	private Vector3 m_LabelWorldPosition = Vector3.zero;

	private Vector3 m_LabelWorldOffset = Vector3.zero;

	/// <summary>
	/// Zero or below draws the label on one line with a shadow; a positive value wraps it at this
	/// width through the font's wrapped-string routine.
	/// </summary>
	public float m_LabelWrapWidth = -1f;

	public float m_LabelSize = 1f;

	public Color m_LabelColor = Color.white;

	public Color m_TouchedLabelColor = Color.black;

	public Color m_CurrentSpriteColor = Color.white;

	public BitmapFontHorizontalAlignment labelHorizontalAlignment = BitmapFontHorizontalAlignment.Center;

	public BitmapFontVerticalAlignment labelVerticalAlignment = BitmapFontVerticalAlignment.Center;

	public float labelZOffset;

	public IntPair[] m_LabelIndexPairs;

	public Color[] m_LabelTextColors;

	public float m_LabelLineHeight;

	public bool m_LabelOverrideLineHeight;

	public int m_LabelFontIndex;

	public SpriteManager spriteManager;

	public Vector2 spriteLabelOffset = Vector2.zero;

	private Color m_GizmoColor = Color.red;

	private bool m_ColorPicked;

	public Texture spriteTexture;

	private Sprite m_RegularUnlockedSprite;

	private Sprite m_RegularLockedSprite;

	private Sprite m_TouchedSprite;

	private Sprite m_GlowSprite;

	private Sprite m_LabelSprite;

	/// <summary>
	/// Start overwrites this and greySpriteData with UIData.instance.ShellTexData lookups, so
	/// values assigned before Start do not survive.
	/// </summary>
	public Vector2[] goldSpriteData;

	public Vector2[] silverSpriteData;

	public Vector2[] bronzeSpriteData;

	public Vector2[] greySpriteData;

	/// <summary>
	/// The three medal sprites currently shown, one per slot, picked by UpdateStatusSprites and
	/// recoloured by SetAlpha, SetSpriteColor and FadeOutSpriteLabel; it begins as three nulls,
	/// which those loops skip.
	/// </summary>
	public Sprite[] m_pSprites = new Sprite[3];

	/// <summary>
	/// Indexed [slot][0 = grey, 1 = gold].
	/// </summary>
	private Sprite[][] m_MedalSprites;

	private Vector3[] m_MedalOffsets;

	/// <summary>
	/// Set when a touch ends inside the box (or by Click) and cleared when GetClicked reports it.
	/// </summary>
	private bool m_ClickedInside;

	/// <summary>
	/// Set when a press begins; cleared by GetPressed, GetClicked and Release.
	/// </summary>
	private bool m_Pressed;

	public bool isBeingAccessed;

	private bool m_CallingToAttention;

	/// <summary>
	/// inflated stays true from the start of an inflate until the size is restored, which blocks a
	/// second inflate from compounding; inflating is true only while the animation runs.
	/// </summary>
	private bool inflated;

	private bool inflating;

	/// <summary>
	/// (-1, -1) means the unscaled touched-sprite size has not been recorded yet.
	/// </summary>
	private Vector2 oldTouchedSpriteSize = new Vector2(-1f, -1f);

	/// <summary>
	/// Seconds AnimateButtonTouchedSize waits for m_TouchedSprite to exist before giving up.
	/// </summary>
	private float waitForTextureToLoad = 0.4f;

	private Camera m_RefCam;

	private Transform m_Transform;

	/// <summary>
	/// m_TouchBounds is in viewport units and is used for hit testing; m_WorldBounds is in world
	/// units and is only drawn as a gizmo.
	/// </summary>
	private Bounds m_TouchBounds;

	private Bounds m_WorldBounds;

	private float rotOffset;

	/// <summary>
	/// Enlarges the touched sprite in two linear stages: from 1x to firstScale over animTime1
	/// seconds, then from firstScale to secondScale over animTime2. With the defaults a sprite 100
	/// wide reaches 160 after 0.1 s and settles at 130 after another 0.09 s. It logs a warning and
	/// does nothing if the sprite never appears or is already inflated.
	/// </summary>
	private IEnumerator AnimateButtonTouchedSize(float firstScale = 1.6f, float secondScale = 1.3f, float animTime1 = 0.1f, float animTime2 = 0.09f)
	{
		if(gameObject != null)
		{
			float currentTime = 0f;
			// The do-while always yields at least one frame before checking for the sprite.
			do
			{
				currentTime += Time.deltaTime;
				yield return null;
			}
			while(m_TouchedSprite == null && currentTime < waitForTextureToLoad);
			if(m_TouchedSprite == null || inflated)
			{
				Debug.LogWarning(string.Format("AnimateButtonTouchedSize: invalid w/ m_TouchedSprite={0} inflated={1}", m_TouchedSprite, inflated));
				yield return null;
			}
			else
			{
				inflated = true;
				inflating = true;
				float currentScale = 1f;
				float rate = firstScale - currentScale;
				Vector2 oldSize = new Vector2(m_TouchedSprite.width, m_TouchedSprite.height);
				// The first run records the unscaled size; later runs reuse it so scaling always
				// starts from the original size.
				if(oldTouchedSpriteSize.x == -1f && oldTouchedSpriteSize.y == -1f)
				{
					oldTouchedSpriteSize = new Vector2(oldSize.x, oldSize.y);
				}
				else
				{
					oldSize = oldTouchedSpriteSize;
				}
				currentTime = 0f;
				while(currentTime < animTime1)
				{
					currentTime += Time.deltaTime;
					if(currentTime > animTime1)
					{
						// Clamping makes the last frame land exactly on the stage's target scale.
						currentTime = animTime1;
					}
					float newScale = currentScale + rate * currentTime / animTime1;
					// A hidden sprite is not resized, but the stage timer still advances.
					if(!m_TouchedSprite.hidden)
					{
						m_TouchedSprite.SetSize(oldSize.x * newScale, oldSize.y * newScale, SpriteManager.SPRITE_PLANE.XY);
					}
					yield return null;
				}
				currentTime = 0f;
				rate = secondScale - firstScale;
				while(currentTime < animTime2)
				{
					currentTime += Time.deltaTime;
					if(currentTime > animTime2)
					{
						currentTime = animTime2;
					}
					float newScale = firstScale + rate * currentTime / animTime2;
					if(!m_TouchedSprite.hidden)
					{
						m_TouchedSprite.SetSize(oldSize.x * newScale, oldSize.y * newScale, SpriteManager.SPRITE_PLANE.XY);
					}
					yield return null;
				}
				inflating = false;
			}
		}
		yield return null;
	}

	/// <summary>
	/// Only refreshes sprite visibility for the current state through ManageVisibility.
	/// </summary>
	public void ResetSizeAfterButtonTouched()
	{
		ManageVisibility();
	}

	/// <summary>
	/// Waits until any inflate animation finishes, then restores the recorded size and clears
	/// inflated so the next press can inflate again; nothing changes if no size was recorded.
	/// </summary>
	private IEnumerator StartResetSizeAfterButtonTouched()
	{
		if(gameObject != null)
		{
			do
			{
				yield return null;
			}
			while(inflating);
			if(oldTouchedSpriteSize.x != -1f && oldTouchedSpriteSize.y != -1f && m_TouchedSprite != null)
			{
				m_TouchedSprite.SetSize(oldTouchedSpriteSize.x, oldTouchedSpriteSize.y, SpriteManager.SPRITE_PLANE.XY);
				inflated = false;
			}
		}
		yield return null;
	}

	/// <summary>
	/// Finds the GUI camera lazily on first use and caches it.
	/// </summary>
	public Camera RefCam
	{
		get
		{
			if(m_RefCam != null)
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

	// Use this for initialization
	private void Start()
	{
		if(m_RefCam == null)
		{
			m_RefCam = NNAIGUI.FindGUICamera();
		}
		// Turns a pixel corner into a viewport centre: on a 960x640 screen a 96x64 sprite at (480,
		// 320) gives x = 0.5 + 0.05 = 0.55 and y = 1 - (0.5 + 0.05) = 0.45, the 1 - step flipping
		// the vertical axis.
		if(coordStyle == CoordStyle.XMLExport)
		{
			float newBoundsX = regularUnlockedSpritePixelSize.x / GameManager.instance.ScreenSize.x;
			float newBoundsY = regularUnlockedSpritePixelSize.y / GameManager.instance.ScreenSize.y;
			m_ViewportPosition.x = m_ViewportPosition.x / GameManager.instance.ScreenSize.x + (newBoundsX / 2f);
			m_ViewportPosition.y = 1f - (m_ViewportPosition.y / GameManager.instance.ScreenSize.y + (newBoundsY / 2f));
		}
		else if(coordStyle == CoordStyle.CenterOffset)
		{
			// Turns a pixel offset from the screen centre into a viewport fraction: on 960x640 an
			// offset of (-96, 64) gives (384 / 960, 384 / 640) = (0.4, 0.6).
			float centerX = (GameManager.instance.ScreenSize.x / 2f) + m_ViewportPosition.x;
			float centerY = (GameManager.instance.ScreenSize.y / 2f) + m_ViewportPosition.y;
			m_ViewportPosition.x = centerX / GameManager.instance.ScreenSize.x;
			m_ViewportPosition.y = centerY / GameManager.instance.ScreenSize.y;
		}
		// The converted position is kept as the original, and the label and touched positions
		// start from it.
		m_OriginalViewportPosition = m_ViewportPosition;
		m_LabelViewportPosition = m_ViewportPosition;
		touchedViewportPosition = m_ViewportPosition;
		m_Transform = base.transform;
		float vWidth = 0f;
		// An orthographic view is 2 * orthographicSize high and that times aspect wide; these
		// convert viewport fractions to world units, e.g. size 320 with aspect 1.5 gives 640 by
		// 960.
		float vHeight = RefCam.orthographicSize * 2f;
		vWidth = vHeight * RefCam.aspect;
		// With a 96-pixel locked sprite, worldScale 1, no padding and a 960-wide view, touchSize.x
		// becomes 96 / 960 = 0.1.
		if(matchTouchSizeToPixelSize && touchSize == Vector3.zero)
		{
			touchSize.x = ((regularLockedSpritePixelSize.x * worldScale.x) + m_TouchPadding.x) / vWidth;
			touchSize.y = ((regularLockedSpritePixelSize.y * worldScale.y) + m_TouchPadding.y) / vHeight;
		}
		// The z of 100 gives the world and touch boxes depth.
		m_WorldSize = new Vector3(regularLockedSpritePixelSize.x * worldScale.x, regularLockedSpritePixelSize.y * worldScale.y, 100f);
		m_LabelWorldOffset = new Vector3(labelOffset.x * vWidth, labelOffset.y * vHeight, labelZOffset);
		m_TouchWorldSize = new Vector3(vWidth * touchSize.x, vHeight * touchSize.y, 100f);
		// Needs m_Transform and the sizes computed above, so it runs after them and before the
		// sprites are placed.
		UpdateBoundsInfo();
		// Builds a private SpriteManager with the SpriteSimple shader when none is assigned but a
		// texture is.
		if(spriteManager == null && spriteTexture != null)
		{
			GameObject spriteManagerObj = new GameObject("ButtonSpriteManager_" + base.gameObject.name);
			spriteManager = spriteManagerObj.AddComponent("SpriteManager") as SpriteManager;
			spriteManager.winding = SpriteManager.WINDING_ORDER.CW;
			spriteManager.material = new Material(Shader.Find("SpriteSimple"));
			spriteManager.material.mainTexture = spriteTexture;
		}
		// With neither a manager nor a texture no sprites are created, and ManageVisibility and
		// UpdateStatusSprites return early for good.
		if(spriteManager != null)
		{
			Vector2 lockedSprSize = new Vector2(regularLockedSpritePixelSize.x * worldScale.x, regularLockedSpritePixelSize.y * worldScale.y);
			m_RegularLockedSprite = spriteManager.AddSprite(base.gameObject, lockedSprSize.x, lockedSprSize.y, (int)regularLockedSpritePixelStart.x, (int)regularLockedSpritePixelStart.y, (int)regularLockedSpritePixelSize.x, (int)regularLockedSpritePixelSize.y, false);
			m_RegularLockedSprite.drawLayer = spriteDrawLayer;
			Vector2 unlockedSprSize = new Vector2(regularUnlockedSpritePixelSize.x * worldScale.x, regularUnlockedSpritePixelSize.y * worldScale.y);
			m_RegularUnlockedSprite = spriteManager.AddSprite(base.gameObject, unlockedSprSize.x, unlockedSprSize.y, (int)regularUnlockedSpritePixelStart.x, (int)regularUnlockedSpritePixelStart.y, (int)regularUnlockedSpritePixelSize.x, (int)regularUnlockedSpritePixelSize.y, false);
			m_RegularUnlockedSprite.drawLayer = spriteDrawLayer;
			// NORMAL_HALF_ALPHA draws a press by halving alpha, so it gets no touched sprite.
			if(m_PressedStyle != PressedStyle.NORMAL_HALF_ALPHA)
			{
				m_TouchSpriteWorldSize = new Vector2(touchedSpritePixelSize.x * worldScale.x, touchedSpritePixelSize.y * worldScale.y);
				m_TouchedSprite = spriteManager.AddSprite(base.gameObject, m_TouchSpriteWorldSize.x, m_TouchSpriteWorldSize.y, (int)touchedSpritePixelStart.x, (int)touchedSpritePixelStart.y, (int)touchedSpritePixelSize.x, (int)touchedSpritePixelSize.y, false);
				m_TouchedSprite.drawLayer = spriteDrawLayer;
				spriteManager.HideSprite(m_TouchedSprite);
			}
			m_GlowSpriteWorldSize = new Vector2(glowSpritePixelSize.x * worldScale.x, glowSpritePixelSize.y * worldScale.y);
			// Only the glow styles get a glow sprite, drawn behind the unlocked background.
			if(m_PressedStyle == PressedStyle.NORMAL_WITH_GLOW || m_PressedStyle == PressedStyle.TOUCHED_WITH_GLOW)
			{
				m_GlowSprite = spriteManager.AddSprite(base.gameObject, m_GlowSpriteWorldSize.x, m_GlowSpriteWorldSize.y, (int)glowSpritePixelStart.x, (int)glowSpritePixelStart.y, (int)glowSpritePixelSize.x, (int)glowSpritePixelSize.y, false);
				m_GlowSprite.drawLayer = spriteDrawLayer;
				spriteManager.MoveBehind(m_GlowSprite, m_RegularUnlockedSprite);
			}
			m_LabelSpriteWorldSize = new Vector2(labelSpritePixelSize.x * worldScale.x, labelSpritePixelSize.y * worldScale.y);
			m_LabelSprite = spriteManager.AddSprite(base.gameObject, m_LabelSpriteWorldSize.x, m_LabelSpriteWorldSize.y, (int)labelSpritePixelStart.x, (int)labelSpritePixelStart.y, (int)labelSpritePixelSize.x, (int)labelSpritePixelSize.y, false);
			m_LabelSprite.drawLayer = spriteDrawLayer;

            // These lookups must come before the medal offsets, which read greySpriteData.
            goldSpriteData = UIData.instance.ShellTexData("smallgold_win");
            greySpriteData = UIData.instance.ShellTexData("smallgrey_win");

			m_MedalOffsets = new Vector3[3] {MedalP0Offset, MedalP1Offset, MedalP2Offset};
			// Medals start at the position from UpdateBoundsInfo; UpdateStatusSprites places and
			// shows them per status.
			m_MedalSprites = new Sprite[][] {
				new Sprite[] {NNAIGUI.AddSprite("small_grey", spriteManager, base.gameObject, greySpriteData, m_WorldPosition + m_MedalOffsets[0], false), NNAIGUI.AddSprite("small_gold", spriteManager, base.gameObject, goldSpriteData, m_WorldPosition + m_MedalOffsets[0], false)},
				new Sprite[] {NNAIGUI.AddSprite("small_grey", spriteManager, base.gameObject, greySpriteData, m_WorldPosition + m_MedalOffsets[1], false), NNAIGUI.AddSprite("small_gold", spriteManager, base.gameObject, goldSpriteData, m_WorldPosition + m_MedalOffsets[1], false)},
				new Sprite[] {NNAIGUI.AddSprite("small_grey", spriteManager, base.gameObject, greySpriteData, m_WorldPosition + m_MedalOffsets[2], false), NNAIGUI.AddSprite("small_gold", spriteManager, base.gameObject, goldSpriteData, m_WorldPosition + m_MedalOffsets[2], false)}};
		}
		// Sets the first visible state before the first Update.
		ManageVisibility();
	}

	/// <summary>
	/// Each sprite is billboarded through its own manager; medal sprites are not in the list.
	/// </summary>
	public void SetBillboarded()
	{
		GetAllSprites().ForEach(delegate(Sprite s)
		{
			s.manager.SetBillboarded(s);
		});
	}

	/// <summary>
	/// Returns the background, touched, glow and label sprites that exist, in that order; medal
	/// sprites are not included.
	/// </summary>
	public System.Collections.Generic.List<Sprite> GetAllSprites()
	{
		System.Collections.Generic.List<Sprite> allSprites = new System.Collections.Generic.List<Sprite>();
		if(m_RegularUnlockedSprite != null)
		{
			allSprites.Add(m_RegularUnlockedSprite);
		}
		if(m_RegularLockedSprite != null)
		{
			allSprites.Add(m_RegularLockedSprite);
		}
		if(m_TouchedSprite != null)
		{
			allSprites.Add(m_TouchedSprite);
		}
		if(m_GlowSprite != null)
		{
			allSprites.Add(m_GlowSprite);
		}
		if(m_LabelSprite != null)
		{
			allSprites.Add(m_LabelSprite);
		}
		return allSprites;
	}

	/// <summary>
	/// Removes the five main sprites, clears the label text and drops the manager reference, after
	/// which ManageVisibility returns early.
	/// </summary>
	public void DeInit()
	{
		if(m_RegularUnlockedSprite != null)
		{
			spriteManager.RemoveSprite(m_RegularUnlockedSprite);
			m_RegularUnlockedSprite = null;
		}
		if(m_RegularLockedSprite != null)
		{
			spriteManager.RemoveSprite(m_RegularLockedSprite);
			m_RegularLockedSprite = null;
		}
		if(m_TouchedSprite != null)
		{
			spriteManager.RemoveSprite(m_TouchedSprite);
			m_TouchedSprite = null;
		}
		if(m_GlowSprite != null)
		{
			spriteManager.RemoveSprite(m_GlowSprite);
			m_GlowSprite = null;
		}
		if(m_LabelSprite != null)
		{
			spriteManager.RemoveSprite(m_LabelSprite);
			m_LabelSprite = null;
		}
		m_Label = string.Empty;
		spriteManager = null;
	}

	/// <summary>
	/// The glow sprite's layer is only updated for the glow styles.
	/// </summary>
	public void SetSpriteDrawLayer(int iLayer)
	{
		spriteDrawLayer = iLayer;
		if(m_RegularUnlockedSprite != null)
		{
			m_RegularUnlockedSprite.drawLayer = iLayer;
		}
		if(m_RegularLockedSprite != null)
		{
			m_RegularLockedSprite.drawLayer = iLayer;
		}
		if(m_TouchedSprite != null)
		{
			m_TouchedSprite.drawLayer = iLayer;
		}
		if(m_GlowSprite != null && (m_PressedStyle == PressedStyle.NORMAL_WITH_GLOW || m_PressedStyle == PressedStyle.TOUCHED_WITH_GLOW))
		{
			m_GlowSprite.drawLayer = iLayer;
		}
		if(m_LabelSprite != null)
		{
			m_LabelSprite.drawLayer = iLayer;
		}
	}

	/// <summary>
	/// Only stores the flag; sprites change on the next ManageVisibility, which Update runs each
	/// frame.
	/// </summary>
	public void SetHidden(bool bHidden)
	{
		m_bHidden = bHidden;
	}

	public void SetEnabled(bool bEnabled)
	{
		m_bEnabled = bEnabled;
	}

	/// <summary>
	/// Converts the viewport position to world space, then builds m_WorldBounds around the
	/// transformed point with m_TouchWorldSize and m_TouchBounds around its viewport projection
	/// with touchSize. For a perspective camera viewport maps to pixels around the screen centre,
	/// e.g. x = 0.75 on a 960-wide screen gives 720 - 480 = 240.
	/// </summary>
	private void UpdateBoundsInfo()
	{
		Vector3 worldPos = Vector3.zero;
		Vector3 labelWorldPos = Vector3.zero;
		if(RefCam.isOrthoGraphic)
		{
			worldPos = RefCam.ViewportToWorldPoint(new Vector3(m_ViewportPosition.x, m_ViewportPosition.y, 0f));
			worldPos.z = zLayer;
			m_WorldPosition = worldPos;
			labelWorldPos = RefCam.ViewportToWorldPoint(new Vector3(m_LabelViewportPosition.x, m_LabelViewportPosition.y, 0f));
			labelWorldPos.z = zLayer;
		}
		else
		{
			worldPos = new Vector3(m_ViewportPosition.x * Screen.width - Screen.width * 0.5f, m_ViewportPosition.y * Screen.height - Screen.height * 0.5f, zLayer);
			labelWorldPos = new Vector3(m_LabelViewportPosition.x * Screen.width - Screen.width * 0.5f, m_LabelViewportPosition.y * Screen.height - Screen.height * 0.5f, zLayer);
		}
		m_WorldPosition = worldPos;
		// Applying the object's transform keeps the hit box where the sprites are drawn when the
		// button is moved or parented.
		Vector3 transformedPos = m_Transform.TransformPoint(m_WorldPosition);
		m_WorldBounds = new Bounds(transformedPos, m_TouchWorldSize);
		Vector3 vp = Vector3.zero;
		vp = RefCam.WorldToViewportPoint(transformedPos);
		// z is zeroed to line up with touch points, which come from 2D screen positions.
		vp.z = 0f;
		m_TouchBounds = new Bounds(vp, touchSize);
		m_LabelWorldPosition = m_Transform.TransformPoint(new Vector3(labelWorldPos.x, labelWorldPos.y, zLayer));
		// The label sits 0.1 lower in z than the button plane.
		m_LabelWorldPosition.z -= 0.1f;
	}

	/// <summary>
	/// One-shot: reports a completed click once, also clearing the press flag.
	/// </summary>
	public bool GetClicked()
	{
		if(m_bHidden || !m_bEnabled)
		{
			return false;
		}
		if(m_ClickedInside)
		{
			m_ClickedInside = false;
			m_Pressed = false;
			return true;
		}
		return false;
	}

	/// <summary>
	/// One-shot: reports a press once, then returns false until a new press.
	/// </summary>
	public bool GetPressed()
	{
		if(m_bHidden || !m_bEnabled)
		{
			return false;
		}
		if(m_Pressed)
		{
			m_Pressed = false;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Lets other code trigger a click that the next GetClicked reports.
	/// </summary>
	public override void Click()
	{
		if(!m_bHidden && m_bEnabled)
		{
			m_ClickedInside = true;
		}
	}

	/// <summary>
	/// Returns to Normal, clears both flags and releases the shared GUI lock.
	/// </summary>
	public override void Release()
	{
		if(!m_bHidden && m_bEnabled)
		{
			m_State = GUIButtonState.Normal;
			m_Pressed = false;
			m_ClickedInside = false;
			GUIState.Accessing = false;
			isBeingAccessed = false;
			ResetSizeAfterButtonTouched();
		}
	}

	/// <summary>
	/// Unity cannot start coroutines on an inactive GameObject, so the inflate runs only while it
	/// is active.
	/// </summary>
	public override void PressAndHold()
	{
		if(!m_bHidden && m_bEnabled)
		{
			m_State = GUIButtonState.Pressed;
			m_Pressed = true;
			ManageVisibility();
			if(gameObject.active)
			{
				StartCoroutine(AnimateButtonTouchedSize());
			}
		}
	}

	public override bool IsPressed()
	{
		if(m_bHidden || !m_bEnabled)
		{
			return false;
		}
		return m_Pressed;
	}

	public override bool IsHidden()
	{
		return m_bHidden;
	}

	/// <summary>
	/// Touch input is polled here rather than in Update, so it is read only when a caller or static
	/// helper asks.
	/// </summary>
	public void DoUpdate()
	{
		if(!m_bHidden && m_bEnabled)
		{
			HandleSmartphoneInput();
		}
	}

	private void HideAll(Sprite s)
	{
		spriteManager.HideSprite(s);
	}

	/// <summary>
	/// Returns early until the required sprites exist, then syncs status sprites and applies the
	/// per-state look: hidden hides touched and glow, Normal shows the plain background, Pressed
	/// applies the pressed style.
	/// </summary>
	private void ManageVisibility()
	{
		if(spriteManager == null || m_RegularLockedSprite == null || m_RegularUnlockedSprite == null || (m_PressedStyle == PressedStyle.DEFAULT_PRESSED && m_TouchedSprite == null))
		{
			return;
		}
		UpdateStatusSprites();
		if(m_bHidden)
		{
			if(HasTouchSprite)
			{
				spriteManager.HideSprite(m_TouchedSprite);
			}
			if(m_GlowSprite != null)
			{
				spriteManager.HideSprite(m_GlowSprite);
			}
		}
		else if(m_State == GUIButtonState.Normal)
		{
			if(m_PressedStyle == PressedStyle.NORMAL_HALF_ALPHA)
			{
				// When the sprite colour is faded to near-zero alpha, the white restore is skipped
				// so a faded button stays invisible.
				if(m_CurrentSpriteColor.a > 1E-06f)
				{
					CurrentRegularSprite.SetColor(Color.white);
					CurrentOffRegularSprite.SetColor(Color.white);
					if(Locked)
						m_LabelSprite.SetColor(Color.white);
				}
			}
			else
			{
				m_TouchedSprite.hidden = true;
				CurrentRegularSprite.SetOffset(m_WorldPosition);
				CurrentRegularSprite.hidden = false;
				CurrentOffRegularSprite.hidden = true;
				m_LabelSprite.hidden = Locked ? false : true;
			}
			if(m_GlowSprite != null)
			{
				m_GlowSprite.hidden = true;
			}
		}
		else if(m_State == GUIButtonState.Pressed)
		{
			// The unlocked sprite is hidden first; the branches below may show it again as
			// CurrentRegularSprite.
			m_RegularUnlockedSprite.hidden = true;
			if(m_PressedStyle == PressedStyle.NORMAL_HALF_ALPHA)
			{
				Color color = new Color(1f, 1f, 1f, 0.5f);
				CurrentRegularSprite.SetColor(color);
				if(Locked)
				{
					m_LabelSprite.SetColor(color);
				}
				CurrentRegularSprite.SetOffset(m_WorldPosition);
				CurrentOffRegularSprite.hidden = true;
			}
			else if(m_PressedStyle == PressedStyle.NORMAL_WITH_GLOW)
			{
				CurrentRegularSprite.hidden = false;
				CurrentOffRegularSprite.hidden = true;
			}
			else if(Locked)
			{
				CurrentRegularSprite.hidden = false;
				CurrentOffRegularSprite.hidden = true;
				m_LabelSprite.hidden = false;
				m_TouchedSprite.hidden = true;
			}
			else
			{
				CurrentRegularSprite.hidden = true;
				CurrentOffRegularSprite.hidden = true;
				m_LabelSprite.hidden = true;
				m_TouchedSprite.SetOffset(m_WorldPosition);
				m_TouchedSprite.hidden = false;
			}
			// The glow is placed and shown behind the current background on every press.
			if(m_GlowSprite != null)
			{
				spriteManager.MoveBehind(m_GlowSprite, CurrentRegularSprite);
				m_GlowSprite.SetOffset(m_WorldPosition);
				spriteManager.ShowSprite(m_GlowSprite);
				spriteManager.Transform(m_GlowSprite);
			}
		}
	}

	public void SetAlpha(float alpha)
	{
		SetAlpha(alpha, ALL_LAYERS);
	}

	/// <summary>
	/// Alpha is compared in hundredths to skip UpdateColors for changes under 0.01, e.g. 0.503 and
	/// 0.509 both truncate to 50. The text label layers only store the alpha, which Update uses
	/// when drawing.
	/// </summary>
	public void SetAlpha(float alpha, int mask)
	{
		if((mask & REGULAR_SPRITE_LAYER) > 0)
		{
			if(m_RegularLockedSprite != null && (int)(m_RegularLockedSprite.color.a * 100f) != (int)(alpha * 100f))
			{
				m_RegularLockedSprite.color.a = alpha;
				spriteManager.UpdateColors(m_RegularLockedSprite);
			}
			if(m_RegularUnlockedSprite != null && (int)(m_RegularUnlockedSprite.color.a * 100f) != (int)(alpha * 100f))
			{
				m_RegularUnlockedSprite.color.a = alpha;
				spriteManager.UpdateColors(m_RegularUnlockedSprite);
			}
			// The touched sprite is also under the regular flag, so a full mask reaches it twice,
			// the second check finding the alpha already equal.
			if(m_TouchedSprite != null && (int)(m_TouchedSprite.color.a * 100f) != (int)(alpha * 100f))
			{
				m_TouchedSprite.color.a = alpha;
				spriteManager.UpdateColors(m_TouchedSprite);
			}
			// Medal sprites are updated without the hundredths check.
			if(m_pSprites != null)
				for(int i = 0; i < m_pSprites.Length; ++i)
				{
					if(m_pSprites[i] != null)
					{
						m_pSprites[i].color.a = alpha;
						spriteManager.UpdateColors(m_pSprites[i]);
					}
				}
		}
		if((mask & TOUCHED_SPRITE_LAYER) > 0)
		{
			if(m_TouchedSprite != null && (int)(m_TouchedSprite.color.a * 100f) != (int)(alpha * 100f))
			{
				m_TouchedSprite.color.a = alpha;
				spriteManager.UpdateColors(m_TouchedSprite);
			}
		}
		if((mask & TEXT_LABEL_LAYER) > 0)
		{
			if((int)(m_LabelColor.a * 100f) != (int)(alpha * 100f))
			{
				m_LabelColor.a = alpha;
			}
		}
		if((mask & TOUCHED_TEXT_LABEL_LAYER) > 0)
		{
			if((int)(m_TouchedLabelColor.a * 100f) != (int)(alpha * 100f))
			{
				m_TouchedLabelColor.a = alpha;
			}
		}
		if((mask & GLOW_SPRITE_LAYER) > 0)
		{
			if(m_GlowSprite != null && (int)(m_GlowSprite.color.a * 100f) != (int)(alpha * 100f))
			{
				m_GlowSprite.color.a = alpha;
				spriteManager.UpdateColors(m_GlowSprite);
			}
		}
		if((mask & CENTERED_LABEL_SPRITE_LAYER) > 0)
		{
			if(m_LabelSprite != null && (int)(m_LabelSprite.color.a * 100f) != (int)(alpha * 100f))
			{
				m_LabelSprite.color.a = alpha;
				spriteManager.UpdateColors(m_LabelSprite);
			}
		}
	}

	/// <summary>
	/// Reads the unlocked sprite, so it needs Start to have created it.
	/// </summary>
	public float Alpha
	{
		get
		{
			return m_RegularUnlockedSprite.color.a;
		}
		set
		{
			SetAlpha(value);
		}
	}

	/// <summary>
	/// Only the unlocked background receives the offset.
	/// </summary>
	public void SetRotationalOffset(float offset)
	{
		rotOffset = offset;
		m_RegularUnlockedSprite.SetRotationOffset(rotOffset);
	}

	/// <summary>
	/// Bounds are refreshed before visibility so sprites are placed at the current position; the
	/// text label is drawn every frame while visible and non-empty, in the touched colour while
	/// pressed.
	/// </summary>
	private void Update()
	{
		UpdateBoundsInfo();
		ManageVisibility();
		if(!m_bHidden && m_Label.Length > 0)
		{
			if(m_LabelWrapWidth <= 0f)
			{
				Color color = Color.white;
				if(m_State == GUIButtonState.Pressed)
				{
					color = m_TouchedLabelColor;
				}
				else
				{
					color = m_LabelColor;
				}
				NNAIGUI.DrawStringWithShadow(m_LabelFontIndex, m_Label, m_LabelWorldPosition + m_LabelWorldOffset, m_LabelSize, labelHorizontalAlignment, labelVerticalAlignment, color);
			}
			else
			{
				BitmapFont font = FontManager.GetInstance().GetFont(m_LabelFontIndex);
				font.DrawWrappedString(m_LabelWrapWidth, m_Label, m_LabelWorldPosition + m_LabelWorldOffset, m_LabelSize, labelHorizontalAlignment, labelVerticalAlignment, (m_State != GUIButtonState.Pressed) ? m_LabelColor : m_TouchedLabelColor, m_LabelOverrideLineHeight, m_LabelLineHeight, m_LabelIndexPairs, m_LabelTextColors);
			}
		}
	}

	/// <summary>
	/// Releases the shared lock so other buttons are not left blocked by a destroyed owner.
	/// </summary>
	private void OnDestroy()
	{
		if(isBeingAccessed)
		{
			GUIState.Accessing = false;
			isBeingAccessed = false;
		}
	}

	/// <summary>
	/// A touch that begins inside the box claims the button for its finger; moving keeps Pressed
	/// only while inside; ending inside marks a click; any end for that finger releases ownership.
	/// </summary>
	private void HandleSmartphoneInput()
	{
		Vector3 touchPositionInViewport = Vector3.zero;
		Touch[] touches = Input.touches;
		for(int i = 0; i < touches.Length; i++)
		{
			Touch touch = touches[i];
			// Touches are mapped with the main camera while m_TouchBounds comes from RefCam, so
			// both need the same viewport mapping.
			touchPositionInViewport = Camera.mainCamera.ScreenToViewportPoint(touch.position);
			if(touch.phase == TouchPhase.Began)
			{
				// A touch can only claim the button when no button owns input and no finger owns
				// this one.
				if(!GUIState.Accessing && !isBeingAccessed && m_CurrentFingerID == -1 && m_TouchBounds.Contains(touchPositionInViewport))
				{
					ResetSizeAfterButtonTouched();
					GUIState.Accessing = true;
					isBeingAccessed = true;
					m_Pressed = true;
					m_CurrentFingerID = touch.fingerId;
					m_State = GUIButtonState.Pressed;
					// Stops scanning once this button is claimed in this frame.
					break;
				}
				continue;
			}
			if(touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
			{
				// Dragging off only switches to Normal; ownership stays, so dragging back shows
				// Pressed again.
				if(isBeingAccessed && GUIState.Accessing && m_CurrentFingerID != -1 && touch.fingerId == m_CurrentFingerID)
				{
					if(m_TouchBounds.Contains(touchPositionInViewport))
					{
						m_State = GUIButtonState.Pressed;
					}
					else
					{
						m_State = GUIButtonState.Normal;
					}
				}
				continue;
			}
			// Any other phase of the owning finger ends the press, but only Ended inside the box
			// counts as a click.
			if(m_CurrentFingerID == touch.fingerId)
			{
				if(touch.phase == TouchPhase.Ended && m_TouchBounds.Contains(touchPositionInViewport))
				{
					m_ClickedInside = true;
				}
				m_CurrentFingerID = -1;
				if(isBeingAccessed)
				{
					GUIState.Accessing = false;
					isBeingAccessed = false;
				}
				m_State = GUIButtonState.Normal;
			}
		}
		// With no touches at all ownership is cleared, even if no end phase was seen for the
		// finger.
		if(Input.touchCount == 0)
		{
			if(isBeingAccessed)
				GUIState.Accessing = false;
			isBeingAccessed = false;
			m_CurrentFingerID = -1;
		}
	}

	/// <summary>
	/// Drops a pressed or hover state back to Normal and releases ownership.
	/// </summary>
	public void Untouch()
	{
		if(!m_bHidden && (m_State == GUIButtonState.Pressed || m_State == GUIButtonState.Hover) && m_State != GUIButtonState.Normal)
		{
			m_State = GUIButtonState.Normal;
			m_CurrentFingerID = -1;
			if(isBeingAccessed)
			{
				GUIState.Accessing = false;
				isBeingAccessed = false;
			}
		}
	}

	/// <summary>
	/// Only a state other than Normal and Pressed, such as Hover, can move to Pressed here, and
	/// only when no button owns input.
	/// </summary>
	public void Touch()
	{
		if(m_bEnabled && !m_bHidden && m_State != GUIButtonState.Pressed && m_State != GUIButtonState.Normal && !isBeingAccessed && !GUIState.Accessing)
		{
			m_State = GUIButtonState.Pressed;
			isBeingAccessed = true;
			GUIState.Accessing = true;
		}
	}

	/// <summary>
	/// Mouse counterpart of HandleSmartphoneInput using button 0.
	/// </summary>
	private void HandleDesktopInput()
	{
		Vector3 touchPositionInViewport = Vector3.zero;
		bool isMouseStationaryDown = false;
		bool isMouseReleased = false;
		bool isMouseClicked = false;
		bool isMouseClickedInside = Input.GetMouseButtonDown(0);
		bool isMouseDown = Input.GetMouseButton(0);
		bool isMouseUp = Input.GetMouseButtonUp(0);
		if(isMouseClickedInside || isMouseUp || isMouseDown)
		{
			touchPositionInViewport = Camera.mainCamera.ScreenToViewportPoint(Input.mousePosition);
			ResetSizeAfterButtonTouched();
			// In the frame of a press both GetMouseButtonDown and GetMouseButton are true, which
			// marks a fresh click.
			if(isMouseClickedInside && isMouseDown)
			{
				isMouseClicked = true;
			}
			if(isMouseUp)
			{
				isMouseReleased = true;
			}
			if(isMouseDown)
			{
				isMouseStationaryDown = true;
			}
		}
		// A held mouse owned by this button tracks inside or outside; a fresh click inside claims
		// it if nothing owns input.
		if(isMouseClicked || isMouseStationaryDown)
		{
			if(isMouseStationaryDown && isBeingAccessed && GUIState.Accessing)
			{
				if(m_TouchBounds.Contains(touchPositionInViewport))
				{
					m_State = GUIButtonState.Pressed;
				}
				else
				{
					m_State = GUIButtonState.Normal;
				}
			}
			else if(isMouseClicked && m_TouchBounds.Contains(touchPositionInViewport))
			{
				if(!GUIState.Accessing && !isBeingAccessed)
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
		else if(isMouseReleased)
		{
			if(isBeingAccessed)
			{
				GUIState.Accessing = false;
				isBeingAccessed = false;
			}
			if(m_State == GUIButtonState.Pressed && m_TouchBounds.Contains(touchPositionInViewport))
			{
				m_ClickedInside = true;
			}
			m_State = GUIButtonState.Normal;
		}
	}

	/// <summary>
	/// Compares with the last colour passed to SetSpriteColor.
	/// </summary>
	public bool DidSetSpriteColor(Color c)
	{
		return m_CurrentSpriteColor == c;
	}

	public void SetSpriteColor(Color c)
	{
		SetSpriteColor(c, ALL_LAYERS);
	}

	/// <summary>
	/// The colour is recorded whatever the mask, and ManageVisibility reads its alpha for the
	/// NORMAL_HALF_ALPHA style.
	/// </summary>
	public void SetSpriteColor(Color c, int mask)
	{
		m_CurrentSpriteColor = c;
		if((mask & REGULAR_SPRITE_LAYER) > 0)
		{
			if(m_RegularUnlockedSprite != null)
			{
				m_RegularUnlockedSprite.SetColor(c);
			}
			if(m_RegularLockedSprite != null)
			{
				m_RegularLockedSprite.SetColor(c);
			}
			if(m_pSprites != null)
				for(int i = 0; i < m_pSprites.Length; ++i)
				{
					if(m_pSprites[i] != null)
					{
						m_pSprites[i].SetColor(c);
					}
				}
		}
		if((mask & TOUCHED_SPRITE_LAYER) > 0)
		{
			if(m_TouchedSprite != null)
			{
				m_TouchedSprite.color = c;
				spriteManager.UpdateColors(m_TouchedSprite);
			}
		}
		if((mask & TEXT_LABEL_LAYER) > 0)
		{
			m_LabelColor = c;
		}
		if((mask & TOUCHED_TEXT_LABEL_LAYER) > 0)
		{
			m_TouchedLabelColor = c;
		}
		if((mask & GLOW_SPRITE_LAYER) > 0)
		{
			if(m_GlowSprite != null)
			{
				m_GlowSprite.color = c;
				spriteManager.UpdateColors(m_GlowSprite);
			}
		}
		if((mask & CENTERED_LABEL_SPRITE_LAYER) > 0)
		{
			if(m_LabelSprite != null)
			{
				m_LabelSprite.SetColor(c);
			}
		}
	}

	public Vector3 m_WorldBoundsCenter;

	/// <summary>
	/// The random colour comes from a unit vector used as RGB and is picked once so it stays stable
	/// across redraws.
	/// </summary>
	private void OnDrawGizmos()
	{
		m_WorldBoundsCenter = m_WorldBounds.center;
		if(m_bHidden)
		{
			return;
		}
		if(!m_ColorPicked)
		{
			Vector3 randomColor = UnityEngine.Random.onUnitSphere;
			m_GizmoColor = new Color(randomColor.x, randomColor.y, randomColor.z, 1f);
			m_ColorPicked = true;
		}
		Gizmos.color = m_GizmoColor;
		Gizmos.DrawWireCube(m_WorldBounds.center, m_WorldBounds.size);
	}

	/// <summary>
	/// Maps the sound type to a named effect; NoSound plays nothing.
	/// </summary>
	public void PlayClickedSound()
	{
		switch(SoundType)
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
			break;
		}
	}

	/// <summary>
	/// Polls input, then consumes the click and plays the sound.
	/// </summary>
	public static bool Clicked(GUILevelButton button)
	{
		if(button != null && button.m_bEnabled && !button.m_bHidden)
		{
			button.DoUpdate();
			if(button.GetClicked())
			{
				button.PlayClickedSound();
				return true;
			}
		}
		return false;
	}

	public static bool Pressed(GUILevelButton button)
	{
		if(button != null && button.m_bEnabled && !button.m_bHidden)
		{
			button.DoUpdate();
			if(button.GetPressed())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Reports the current pressed state without consuming any flag.
	/// </summary>
	public static bool PressedOrHeld(GUILevelButton button)
	{
		if(button != null && button.m_bEnabled && !button.m_bHidden)
		{
			button.DoUpdate();
			if(button.m_State == GUIButtonState.Pressed)
			{
				return true;
			}
		}
		return false;
	}

	public bool CallingToAttention
	{
		get
		{
			return m_CallingToAttention;
		}
	}

	/// <summary>
	/// Ignored while a flash is running; cycles of 0 or less gives the loop no cycle limit.
	/// </summary>
	public void CallToAttention(float interval, int cycles)
	{
		if(!m_CallingToAttention)
		{
			m_CallingToAttention = true;
			StartCoroutine(FlashRegularSprite(interval, cycles));
		}
	}

	/// <summary>
	/// Each half-cycle eases alpha from 0.7 to 1 and scale from 1 to 1.1 over interval seconds,
	/// then swaps the endpoints so the next half runs back. maxCycles is doubled because a cycle
	/// has two halves: cycles 2 with interval 0.5 runs four halves, about 2 s. The label text size
	/// scales along.
	/// </summary>
	private IEnumerator FlashRegularSprite(float interval, int maxCycles)
	{
		var alpha_start = 0.7f;
		var alpha_end = 1f;
		var scale_start = 1f;
		var scale_end = 1.1f;
		var step = 0f;
		var rate = 1f / interval;
		var smoothStep = 0f;
		bool trackCycles = maxCycles > 0;
		if(trackCycles)
		{
			maxCycles = 2 * maxCycles;
		}
		float elapsedCycles = 1;
		if(CurrentRegularSprite != null && m_LabelSprite != null)
		{
			var oldLabelSize = m_LabelSize;
			var spriteColor = CurrentRegularSprite.color;
			var oldSize = new Vector2(CurrentRegularSprite.width, CurrentRegularSprite.height);
			var cFactor = 0f;
			step = 0f;
			// The label fade runs alongside over half an interval.
			StartCoroutine(FadeOutSpriteLabel(interval * 0.5f));
			while(m_CallingToAttention)
			{
				if(trackCycles && elapsedCycles > maxCycles)
				{
					break;
				}
				while(step < 1.0f)
				{
					step += Time.deltaTime * rate;
					smoothStep = Mathf.SmoothStep(0f, 1f, step);
					spriteColor.a = Mathf.Lerp(alpha_start, alpha_end, smoothStep);
					CurrentRegularSprite.SetColor(spriteColor);
					cFactor = Mathf.Lerp(scale_start, scale_end, smoothStep);
					CurrentRegularSprite.SetSize(oldSize.x * cFactor, oldSize.y * cFactor, SpriteManager.SPRITE_PLANE.XY);
					m_LabelSize = cFactor * oldLabelSize;
					yield return null;
				}
				// Swaps start and end values without a temporary: a += b; b = a - b; a -= b.
				alpha_start += alpha_end;
				alpha_end = alpha_start - alpha_end;
				alpha_start -= alpha_end;
				scale_start += scale_end;
				scale_end = scale_start - scale_end;
				scale_start -= scale_end;
				if(trackCycles)
				{
					elapsedCycles++;
				}
				step = 0f;
			}
			// Restores white, the original size and the label size.
			CurrentRegularSprite.SetColor(Color.white);
			CurrentRegularSprite.SetSize(oldSize.x, oldSize.y, SpriteManager.SPRITE_PLANE.XY);
			m_LabelSize = oldLabelSize;
		}
		m_CallingToAttention = false;
	}

	/// <summary>
	/// Fades the label sprite from full alpha to 0 over time seconds while the medals dip to 0 by
	/// the halfway point and return to 1. At step 0.25 the medal alpha is SmoothStep(1, 0, 0.5) =
	/// 0.5. Afterwards the medals are white and the label is hidden with its old colour.
	/// </summary>
	private IEnumerator FadeOutSpriteLabel(float time)
	{
		if(m_LabelSprite != null)
		{
			m_LabelSprite.SetOffset(m_WorldPosition);
			float step = 0f;
			float rate = 1f / time;
			float smoothStep = 0f;
			var spriteLabelColor = m_LabelSprite.color;
			var oldSpriteLabelColor = m_LabelSprite.color;
			var spriteMedalColor = Color.white;
			while(step < 1f)
			{
				// Update's visibility pass hides the label sprite on unlocked buttons, so it is
				// re-shown each frame while fading.
				if(m_LabelSprite.hidden)
				{
					m_LabelSprite.hidden = false;
				}
				step += Time.deltaTime * rate;
				smoothStep = Mathf.SmoothStep(1f, 0f, step);
				spriteLabelColor.a = smoothStep;
				m_LabelSprite.SetColor(spriteLabelColor);
				if(m_pSprites != null)
				{
					if(step * 2 <= 1f)
					{
						spriteMedalColor.a = Mathf.SmoothStep(1f, 0f, step * 2f);
					}
					else
					{
						spriteMedalColor.a = Mathf.SmoothStep(0f, 1f, Mathf.Abs(1f - step * 2f));
					}
					foreach(Sprite s in m_pSprites)
					{
						if(s != null)
						{
							s.SetColor(spriteMedalColor);
						}
					}
				}
				yield return null;
			}
			if(m_pSprites != null)
			{
				foreach(Sprite s in m_pSprites)
				{
					if(s != null)
					{
						s.SetColor(Color.white);
					}
				}
			}
			m_LabelSprite.hidden = true;
			m_LabelSprite.SetColor(oldSpriteLabelColor);
		}
	}
}
