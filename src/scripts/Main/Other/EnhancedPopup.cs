/*
 * Builds and runs a modal popup. On Start it attaches to a GUI camera, dims the screen, assembles
 * a mirrored two-piece background and Yes/No buttons, and creates either style-specific text
 * meshes or native labels, then wires up controller navigation. The Style value picks a switch
 * branch that sets the strings, colours, font sizes and layout offsets before any mesh is created,
 * so every public setting has to be assigned before Start runs. Each frame Update polls the back,
 * start, controller and button input, reports the choice to Parent through SendMessage with
 * ReturnFunc, and calls FinishPopup, which hides the native labels and destroys the popup's
 * GameObject. The ITEM_UNLOCK style instead lays out a grid of reward sprites, and a coroutine
 * fades them in group by group before a tap can dismiss the popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using LiftOff;
using LiftOff.Defs;

/// <summary>
/// Configured through its public properties after being added to a GameObject. Start reads Style,
/// Consumable, RewardSpriteData, CanvasSize, CanvasOffset and RenderQueue to build the layout, so
/// changing them later does not rebuild anything. Depth is the exception: its setter also moves the
/// dim block directly.
/// </summary>
public class EnhancedPopup : MonoBehaviour
{
	#region Properties

	#region Standard Data
	/// <summary>
	/// Update's back-button and Yes/No paths call SendMessage on this component without checking
	/// it, so it has to be assigned before the popup can be dismissed that way.
	/// </summary>
	Component			m_Parent = null;
	UnityEngine.Object	m_ReturnObject = null;
	/// <summary>
	/// Method name that SendMessage invokes on Parent. Yes passes true, and No, back and start pass
	/// false. The ITEM_UNLOCK dismissal calls it with no argument, and only when the name is
	/// non-empty.
	/// </summary>
	string				m_ReturnFunc = string.Empty;
	/// <summary>
	/// Defaults to UPGRADE. It decides which sprite sheets, buttons, strings, sizes and layout
	/// branch Start uses, and Update uses it to choose between button input and reward-grid input.
	/// </summary>
	PopupLayout			m_Style = PopupLayout.UPGRADE;

	public Component Parent
	{
		get { return m_Parent; }
		set { m_Parent = value; }
	}
	public string ReturnFunc
	{
		get { return m_ReturnFunc; }
		set { m_ReturnFunc = value; }
	}
	public PopupLayout Style
	{
		get { return m_Style; }
		set { m_Style = value; }
	}
	#endregion
	#region Background
	/// <summary>
	/// Sprite managers created in Start on this GameObject. sm_main holds the buttons, the
	/// consumable icons and all reward tiles, and sm_bg holds the background halves. sm_logo exists
	/// only for UPGRADE and CONTROLS, and sm_shop only for ITEM_UNLOCK, where single-name reward
	/// icons are drawn from it.
	/// </summary>
	SpriteManager		sm_main	= null;
	SpriteManager		sm_bg	= null;
	SpriteManager		sm_shop	= null;
	SpriteManager		sm_logo	= null;

	public bool			usesShopSpriteSheet = false;
	const float			m_Padding = 5f;

	Vector2				m_BGSize = Vector2.zero;

	/// <summary>
	/// Black overlay at 0.3 alpha, created at the base depth with the lowest render queue so the
	/// background and sprites draw over it.
	/// </summary>
	DimBlock			m_DimBlock = null;

	/// <summary>
	/// Start creates yesButton only outside ITEM_UNLOCK and only when GameManager does not report
	/// InGame. It creates noButton for every style except ITEM_UNLOCK. MogaInit sizes the
	/// controller menu from which of the two exist.
	/// </summary>
	public GUIButton	yesButton = null;
	public GUIButton	noButton = null;

	Sprite				m_BGa = null;
	Sprite				m_BGb = null;
	/// <summary>
	/// Size of one background half. The right half reuses the same texture region reversed, so the
	/// whole panel is twice this width, 694 by 554.
	/// </summary>
	Vector2				m_BGSidePieceSize = new Vector2(347, 554);
	public Sprite		BGDim = null;

	public Vector2 BGSize
	{
		get { return m_BGSize; }
		set { m_BGSize = value; }
	}
	#endregion
	#region Body Text
	string				m_BodyText = string.Empty;

	public string BodyText
	{
		get { return m_BodyText; }
		set { m_BodyText = value; }
	}
	#endregion
	#region Purchase
	Sprite				m_BlackFlowerSprite	= null;
	Sprite				m_IconSprite		= null;
	int					m_PurchaseCost		= 0;
	Sprite				m_CostSprite		= null;
	public Vector2		PurchaseSpriteTexPos = Vector2.zero;
	public Vector2		PurchaseSpriteTexSize = Vector2.zero;

	public int PurchaseCost
	{
		get { return m_PurchaseCost; }
		set { m_PurchaseCost = value; }
	}
	#endregion
	#region Camera Setup
	public Camera guiCam = null;
	public bool useGameGUICam = false;
	#endregion
	#region Consumables
	ConsumableRetry	m_Consumable = null;

	public ConsumableRetry Consumable
	{
		get { return m_Consumable; }
		set { m_Consumable = value; }
	}
	#endregion
	/// <summary>
	/// Texture position/size pairs for the button states, cached in Start. Element [1] is the size,
	/// which the button placement in Start reads.
	/// </summary>
	Vector2[]		yesTexData;
	Vector2[]		yesPressedTexData;
	Vector2[]		noTexData;
	Vector2[]		noPressedTexData;
	#region Layout sizes/dimensions
	public float	titleFontScale = 0.4f;
	public float	mainFontScale = 0.5f;
	public float	itemCostFontScale = 0.4f;
	public Vector2	costTextSize;
	#endregion
	#endregion

   // Use this for initialization
	void Start ()
	{
		#region Disable AdBar if Free
		// Pauses the native ad bar while the popup is open, but only for players without
		// FullVersion.
		if( !PlayerData.instance.FullVersion ) { NativeExtern.SuspendAdBar(); }
		#endregion
		#region Cache Button Data
		yesTexData			= UIData.instance.ShellTexData("popup_yes_up");
		yesPressedTexData	= UIData.instance.ShellTexData("popup_yes_down");
		noTexData			= UIData.instance.ShellTexData("popup_no_up");
		noPressedTexData	= UIData.instance.ShellTexData("popup_no_down");
		#endregion
		#region Setup special cameras
		// With useGameGUICam the popup is parented under the stage HUD camera (or one supplied
		// beforehand), and that camera survives FinishPopup. Otherwise a camera is created if none
		// was supplied and parented under the popup, so destroying the popup destroys that camera
		// too.
		if( useGameGUICam )
		{
			if( guiCam == null )
			{
				guiCam = GameManager.instance.current_stage.Hud.guiCam;
			}
			transform.parent = guiCam.transform;
		}
		else
		{
			if( guiCam == null )
			{
				guiCam = NNAIGUI.CreateGUICamera();
			}
			guiCam.transform.parent = transform;
		}
		NNAIGUI.SetGUICameraPosition(guiCam);
		#endregion

		#region Initialize Dimmed Block
		{
			m_DimBlock = NNAIGUI.CreateDimmedBlock("Popup: Dim", kDepth_BGDim, Layer.Gui, kRenderQueue_Dim, new Color(0f, 0f, 0f, 0.3f), transform);
		}
		#endregion

		#region Setup Sprite Managers
		if( sm_main == null )
		{
			// Main shell sheet. Its sprites are the ones whose colour and alpha the unlock fade
			// changes through SetColor.
			sm_main = NNAIGUI.CreateSpriteManager("SM: Shell", "lo_ui_menus_sprite", gameObject, "LiftOff/Sprite/VertexColorBlend", kRenderQueue_SM);
		}
		#region Logo SM
		if( m_Style == PopupLayout.UPGRADE )
		{
			sm_logo = NNAIGUI.CreateSpriteManager("SM: Upgrade Logo", "popup_logo", gameObject, "LiftOff/Sprite/VertexColorBlend", kRenderQueue_SM);

			// The native build flag puts the logo at y 34 instead of -32. The same flag also
			// raises the small header further down.
			if( NativeExtern.RF_IsSamsungBuild() )
			{
				NNAIGUI.AddSprite("logo", sm_logo, gameObject,
				                  new Vector2[]{new Vector2(0f, 0f), new Vector2(256f, 256f)}, new Vector3(0f, 34f, 0f), false);
			}
			else
			{
				NNAIGUI.AddSprite("logo", sm_logo, gameObject,
				                  new Vector2[]{new Vector2(0f, 0f), new Vector2(256f, 256f)}, new Vector3(0f, -32f, 0f), false);
			}
		}
		else if( m_Style == PopupLayout.CONTROLS )
		{
			sm_logo = NNAIGUI.CreateSpriteManager("SM: Upgrade Logo", "moga_logo", gameObject, "LiftOff/Sprite/VertexColorBlend", kRenderQueue_SM);
			NNAIGUI.AddSprite("logo", sm_logo, gameObject,
							  new Vector2[]{new Vector2(0f, 0f), new Vector2(128f, 128f)}, new Vector3(0f, 34f, 0f), false);
		}
		#endregion
		#region Pop SM
		if( sm_bg == null )
		{
			sm_bg = NNAIGUI.CreateSpriteManager("SM: Popup BG", "popup", gameObject, "LiftOff/Sprite/Simple", kRenderQueue_BG);
		}
		#endregion
		#region Shop SM
		// Only ITEM_UNLOCK needs the second shell sheet. It sits two render-queue steps above the
		// main sheet and supplies single-name reward icons.
		if( m_Style == PopupLayout.ITEM_UNLOCK )
		{
			if( sm_shop == null )
			{
				sm_shop = NNAIGUI.CreateSpriteManager("SM: Shop", "lo_ui_menus_sprite_2", gameObject, "LiftOff/Sprite/Simple", kRenderQueue_SM + 2);
			}
		}
		#endregion
		#endregion

		#region Creating the canvas and various canvas elements
		#region Background

		m_BGSize = new Vector2(m_BGSidePieceSize.x * 2, m_BGSidePieceSize.y);
		// Any half left from an earlier build is removed before the new one is added, so halves
		// are not stacked.
		if( m_BGa != null ) { sm_bg.RemoveSprite(m_BGa); }
		// Left half is centred half a piece width (173.5 units) left of the origin, at the GUI
		// depth.
		m_BGa = NNAIGUI.AddSprite("BG Left Piece",		sm_bg, gameObject, Vector2.zero,
							m_BGSidePieceSize, new Vector3(-m_BGSidePieceSize.x / 2f, 0, kDepth_GUI),
							m_BGSidePieceSize, false);
		if( m_BGb != null ) { sm_bg.RemoveSprite(m_BGb); }
		// The texture rectangle starts at the piece's right edge and has a negative width, so it
		// covers the left piece's region in reverse. The right half is therefore its mirror image,
		// centred 173.5 units right of the origin.
		m_BGb = NNAIGUI.AddSprite("BG Right Piece",	sm_bg, gameObject, new Vector2(m_BGSidePieceSize.x, 0),
							new Vector2(-m_BGSidePieceSize.x, m_BGSidePieceSize.y), new Vector3((float)m_BGSidePieceSize.x * 0.5f, 0f, kDepth_GUI),
							m_BGSidePieceSize, false);
		#endregion
		#region Accept/Reject Buttons
		// Buttons sit just under the canvas bottom edge on either side of its centre. Yes has its
		// right edge 5 units left of centre and No has its left edge 5 units right of it, leaving
		// a 10-unit gap. With the default canvas their y is -25 - 175 - h/2 + 5, where h is the
		// button texture height.
		if( m_Style != PopupLayout.ITEM_UNLOCK )
		{
			Vector2 noButtonPos = new Vector2(m_CanvasOffset.x + (noTexData[1].x * 0.5f) + m_Padding,
												m_CanvasOffset.y - (m_CanvasSize.y * 0.5f) - (noTexData[1].y * 0.5f) + m_Padding);
			
			Vector2 yesButtonPos = new Vector2(m_CanvasOffset.x - (yesTexData[1].x * 0.5f) - m_Padding,
												m_CanvasOffset.y - (m_CanvasSize.y * 0.5f) - (yesTexData[1].y * 0.5f) + m_Padding);

			// Positions are centre-relative offsets, converted to viewport coordinates for the
			// button API.
			Vector2 wp = NNAIGUI.CenterOffsetToViewport(noButtonPos);
			Vector2 yp = NNAIGUI.CenterOffsetToViewport(yesButtonPos);

			// In game no Yes button is made, which leaves only No. MogaInit then builds a
			// single-cell controller menu.
			if( !GameManager.instance.InGame )
			{
				if( m_Style == PopupLayout.CONTROLS )
				{
					// CONTROLS swaps paw textures into the Yes button but keeps its placement and
					// purchase sound.
					yesButton = NNAIGUI.AddTextLessButton("Button: Yes",
														gameObject,
														sm_main,
														GUIButton.LabelStyle.NONE,
														GUIButton.PressedStyle.DEFAULT_PRESSED,
														Vector2.one,
														yp,
														kDepth_Button,
														UIData.instance.ShellTexData("controls_paw_up"),
														UIData.instance.ShellTexData("controls_paw_down"),
														null,
														null,
														GUIButtonSoundType.Purchase);
				}
				else 
				{
					yesButton = NNAIGUI.AddTextLessButton("Button: Yes",
														gameObject,
														sm_main,
														GUIButton.LabelStyle.NONE,
														GUIButton.PressedStyle.DEFAULT_PRESSED,
														Vector2.one,
														yp,
														kDepth_Button,
														yesTexData,
														yesPressedTexData,
														null,
														null,
														GUIButtonSoundType.Purchase);
				}
			}
			noButton = NNAIGUI.AddTextLessButton("Button: No",
												gameObject,
												sm_main,
												GUIButton.LabelStyle.NONE,
												GUIButton.PressedStyle.DEFAULT_PRESSED,
												Vector2.one,
												wp,
												kDepth_Button, 
												noTexData,
												noPressedTexData,
												null,
												null,
												GUIButtonSoundType.Back);
		}
		#endregion
		#region Text strings
		// Each style sets its strings here and overrides the per-instance size, colour and width
		// fields. These values have to be in place before InitJKText and the text mesh code below
		// read them.
		switch( m_Style )
		{
			case PopupLayout.CONSUMABLE:
			{
				// The consumable's name and description are resolved with GetString as string IDs,
				// while the fixed headings go through GetStringLocalized.
				m_SmHeaderText = StringDB.instance.GetStringLocalized("ID_FAIL_BUY");
				if( m_Consumable != null )
				{
					m_LrgHeaderText = StringDB.instance.GetString(m_Consumable.Name);
					m_DescriptorText = StringDB.instance.GetString(m_Consumable.DescriptionId);
				}
				m_LrgHeaderTextColor = Color.white;
				m_FooterTextColor = Color.white;
				// Also sizes the footer cost text. With the default 476-wide canvas the descriptor
				// wraps at 238 units, leaving the left half for the icon.
				FOOTER_SIZE = 5f;
				m_DescriptorWidth = m_CanvasSize.x * 0.5f;
			} break;

			case PopupLayout.DATA_WIPE:
			{
				m_SmHeaderText = StringDB.instance.GetStringLocalized("ID_OPT_ERASE1");
				m_LrgHeaderText = StringDB.instance.GetStringLocalized("ID_OPT_ERASE2");
				m_DescriptorText = StringDB.instance.GetStringLocalized("ID_OPT_ERASE_INFO");
				m_Descriptor2Text = StringDB.instance.GetStringLocalized("ID_OPT_ERASE_B1");
				m_DescriptorTextColor = Color.white;
				m_Descriptor2TextColor = Color.gray;
				m_LrgHeaderTextColor = Color.red;
				DESCRIPTOR_SIZE = 3f;
				LARGE_HEADER_SIZE = 7f;
			} break;

			case PopupLayout.DLC:
			{
				m_SmHeaderText = StringDB.instance.GetStringLocalized("ID_UPDATEp");
				m_LrgHeaderText = StringDB.instance.GetStringLocalized("ID_UPDATE1");
				m_LrgHeaderTextColor = Color.white;
				m_DescriptorWidth = m_CanvasSize.x * 0.5f;
				// The chained assignment gives both headers size 3.
				SMALL_HEADER_SIZE = LARGE_HEADER_SIZE = 3f;
			} break;

			case PopupLayout.ITEM_UNLOCK:
			{
				m_LrgHeaderText = StringDB.instance.GetStringLocalized("ID_UNLOCK1");
				m_FooterText = StringDB.instance.GetStringLocalized("ID_UNLOCK2");
				m_LrgHeaderTextColor = Color.white;
				m_SmHeaderTextColor = Color.gray;
				LARGE_HEADER_SIZE = 6f;
				FOOTER_SIZE = 4f;
			} break;

			case PopupLayout.UPGRADE:
			{
				m_SmHeaderText = StringDB.instance.GetStringLocalized("ID_FULL");
				// The native build flag selects a different set of three body IDs. Either set is
				// joined with newlines into one descriptor string.
				if( NativeExtern.RF_IsSamsungBuild() )
				{
					m_DescriptorText = StringDB.instance.GetStringLocalized("ID_FULL_B1") + "\n" +
										StringDB.instance.GetStringLocalized("ID_FULL_B2") + "\n" +
										StringDB.instance.GetStringLocalized("ID_FULL_B3");
				}
				else
				{
					m_DescriptorText = StringDB.instance.GetStringLocalized("ID_NOADS_B1") + "\n" +
										StringDB.instance.GetStringLocalized("ID_NOADS_B2") + "\n" +
										StringDB.instance.GetStringLocalized("ID_NOADS_B3");
				}
				// Comes to 404.6 units with the default 476-wide canvas.
				m_DescriptorWidth = m_CanvasSize.x * 0.85f;
				LARGE_HEADER_SIZE = 7.4f;
			} break;

			case PopupLayout.CONTROLS:
			{
				m_LrgHeaderText = StringDB.instance.GetStringLocalized("ID_CONTROLLER");
				// Controller type 0 uses the B3 closing line and any other type uses B4. The first
				// two lines are the same for both.
				if( AndroidNative.GetMogaControllerType() == 0 )
				{
					m_DescriptorText = StringDB.instance.GetStringLocalized("ID_CONTROLLER_B1") + "\n" +
										StringDB.instance.GetStringLocalized("ID_CONTROLLER_B2") + "\n" +
										StringDB.instance.GetStringLocalized("ID_CONTROLLER_B3");
				}
				else
				{
					m_DescriptorText = StringDB.instance.GetStringLocalized("ID_CONTROLLER_B1") + "\n" +
										StringDB.instance.GetStringLocalized("ID_CONTROLLER_B2") + "\n" +
										StringDB.instance.GetStringLocalized("ID_CONTROLLER_B4");
				}
				m_SmHeaderTextColor = Color.white;
				m_DescriptorTextColor = Color.white;
				m_DescriptorWidth = m_CanvasSize.x * 0.85f;
				m_LrgHeaderTextColor = Color.white;
				LARGE_HEADER_SIZE = 6f;
				DESCRIPTOR_SIZE = 5f;
			} break;
		}

		// Runs after the switch because the labels it shows depend on the style. For EFIGS
		// languages it does nothing, and the text meshes below are used instead.
		InitJKText();
		#endregion
		#region Text meshes
		// ITEM_UNLOCK keeps only a large header near the top and a footer near the bottom. The
		// footer starts hidden, and DoFadeInUnlocks shows it after the last reward appears.
		if( m_Style == PopupLayout.ITEM_UNLOCK )
		{
			// With the default canvas this is -25 + 175 + 30 minus three quarters of one size-6
			// line, i.e. 180 minus 0.75 of a header line. The footer lands at -25 - 175 + 20 =
			// -180.
			m_LrgHeaderOffset = new Vector3(m_CanvasOffset.x,
											m_CanvasOffset.y + (m_CanvasSize.y * 0.5f) - (GlobalDefines.LINE_HEIGHT( FontMesh.SINGLE_SLEEVE, LARGE_HEADER_SIZE ) * 0.75f) + 30f,
											kDepth_GUI);
			m_FooterOffset = new Vector3(m_CanvasOffset.x, m_CanvasOffset.y - (m_CanvasSize.y * 0.5f) + 20f, kDepth_GUI);

			// Text meshes are made only for EFIGS. Otherwise m_LrgHeaderSTM and m_FooterSTM stay
			// null, and SetupUnlockables falls back to reserving a single footer line.
			if( StringDB.instance.IsEFIGS() )
			{
				m_LrgHeaderSTM = ShadowedTextMesh.Create("Popup Large Header Text", GlobalDefines.SINGLE_SLEEVE_MESH, m_LrgHeaderText, transform,
														LARGE_HEADER_SIZE, m_LrgHeaderTextColor, m_ShadowColor, TextAnchor.UpperCenter);
				m_LrgHeaderSTM.Alignment = TextAlignment.Center;
				m_LrgHeaderSTM.Position = m_LrgHeaderOffset;

				m_FooterSTM = ShadowedTextMesh.Create("Popup Footer Text", GlobalDefines.SINGLE_SLEEVE_MESH, string.Empty, transform,
														SMALL_HEADER_SIZE, m_FooterTextColor, m_ShadowColor, TextAnchor.LowerCenter);
				// Wraps to 80% of the canvas width (380.8 units by default). SetupUnlockables
				// reads the resulting Lines count to reserve space for the footer.
				ShadowedTextMesh.SetWrappedText(m_FooterSTM, m_FooterText, m_CanvasSize.x * 0.8f);
				m_FooterSTM.Position = m_FooterOffset;
				m_FooterSTM.Hide(true);
			}

			// Must come after the offsets and the footer, because the reward grid is fitted
			// between the large header and the wrapped footer.
			SetupUnlockables();
		}
		else
		{
			#region Headers
			// Small header y with the default canvas: CONTROLS gives -25 + 227.5 = 202.5, the
			// native build flag gives -25 + 175 = 150, and anything else gives -25 + 147 = 122.
			// The large header always sits one small-header line plus 10 units below it.
			if( m_Style == PopupLayout.CONTROLS )
			{
				m_SmHeaderOffset = new Vector3(m_CanvasOffset.x, m_CanvasOffset.y + (m_CanvasSize.y * 0.65f), kDepth_GUI);
			}
			else if( NativeExtern.RF_IsSamsungBuild() )
			{
				m_SmHeaderOffset = new Vector3(m_CanvasOffset.x, m_CanvasOffset.y + (m_CanvasSize.y * 0.5f), kDepth_GUI);
			}
			else
			{
				m_SmHeaderOffset = new Vector3(m_CanvasOffset.x, m_CanvasOffset.y + (m_CanvasSize.y * 0.42f), kDepth_GUI);
			}
			m_LrgHeaderOffset = m_SmHeaderOffset - new Vector3(0f, GlobalDefines.LINE_HEIGHT( FontMesh.SINGLE_SLEEVE, SMALL_HEADER_SIZE ) + 10f, 0f);

			if( StringDB.instance.IsEFIGS() )
			{
				m_SmHeaderSTM = ShadowedTextMesh.Create("Popup Small Header Text", GlobalDefines.SINGLE_SLEEVE_MESH, m_SmHeaderText, transform,
														SMALL_HEADER_SIZE, m_SmHeaderTextColor, m_ShadowColor, TextAnchor.UpperCenter);
				m_SmHeaderSTM.Position = m_SmHeaderOffset;

				// UPGRADE shows only the small header. Its switch branch never sets large header
				// text.
				if( m_Style != PopupLayout.UPGRADE )
				{
					m_LrgHeaderSTM = ShadowedTextMesh.Create("Popup Large Header Text", GlobalDefines.SINGLE_SLEEVE_MESH, m_LrgHeaderText, transform,
															LARGE_HEADER_SIZE, m_LrgHeaderTextColor, m_ShadowColor, TextAnchor.UpperCenter);
					m_LrgHeaderSTM.Position = m_LrgHeaderOffset;
				}
			}
			#endregion

			// Requires Consumable to be set: its Cost fills the footer, and its TexPos/TexSize
			// select the icon.
			if( m_Style == PopupLayout.CONSUMABLE )
			{
				#region Consumable
				m_FooterOffset = new Vector3(m_CanvasOffset.x, m_CanvasOffset.y - (m_CanvasSize.y * 0.5f) + 10f, kDepth_GUI);

				// The descriptor is centred vertically in a band. The band runs from one
				// large-header line (plus 5) below the large header down to one footer line (plus
				// 5) above the footer.
				float contentTop = m_LrgHeaderOffset.y - GlobalDefines.LINE_HEIGHT( FontMesh.SINGLE_SLEEVE, LARGE_HEADER_SIZE ) - 5f;
				float contentBottom = m_FooterOffset.y + GlobalDefines.LINE_HEIGHT( FontMesh.SINGLE_SLEEVE, FOOTER_SIZE ) + 5f;

				m_DescriptorOffset = new Vector3(m_CanvasOffset.x, contentTop - ((contentTop - contentBottom) * 0.5f), m_CanvasOffset.z);

				m_FooterSTM = ShadowedTextMesh.Create("Popup Footer Text", GlobalDefines.SINGLE_SLEEVE_MESH, string.Empty, transform,
														FOOTER_SIZE, m_FooterTextColor, m_ShadowColor, TextAnchor.LowerLeft);
				// Cost text is anchored lower-left at the canvas centre x. The currency sprite
				// placed below ends 5 units to its left, because its centre is half its width plus
				// 5 to the left.
				m_FooterSTM.Alignment = TextAlignment.Left;
				m_FooterSTM.Text = m_Consumable.Cost.ToString();
				m_FooterSTM.Position = m_FooterOffset;

				if( StringDB.instance.IsEFIGS() )
				{
					// Fits the consumable name to 95% of the canvas width, passing space as the
					// split character.
					ShadowedTextMesh.SetTextToWidth(m_LrgHeaderSTM, m_LrgHeaderSTM.Text, m_CanvasSize.x * 0.95f, new char[]{' '});

					m_DescriptorSTM = ShadowedTextMesh.Create("Popup Descriptor Text", GlobalDefines.SINGLE_SLEEVE_MESH, m_DescriptorText, transform,
																DESCRIPTOR_SIZE, m_DescriptorTextColor, m_ShadowColor, TextAnchor.MiddleLeft);
					m_DescriptorSTM.Position = m_DescriptorOffset;
					ShadowedTextMesh.SetWrappedText(m_DescriptorSTM, m_DescriptorText, m_DescriptorWidth);
					m_DescriptorSTM.RenderQueue = kRenderQueue_SM;
					m_DescriptorSTM.ShadowedOffset = new Vector2(1f, -1f);
				}

				// The icon area is half the canvas wide and as tall as the content band. Shifting
				// x left by a quarter width (119 units by default) centres it in the left half,
				// while the descriptor, anchored MiddleLeft at the centre, takes the right half.
				m_IconSpritesDrawableSize = new Vector2(m_CanvasSize.x * 0.5f, contentTop - contentBottom);
				m_IconSpritesOffset = m_DescriptorOffset;
				m_IconSpritesOffset.x -= m_CanvasSize.x * 0.25f;

				if( m_BlackFlowerSprite != null ) { sm_main.RemoveSprite(m_BlackFlowerSprite); }
				// The black backing and the consumable icon share a position. The icon is placed
				// 10 units along +z from it, since subtracting (0, 0, -10) adds 10, and sprites
				// from an earlier build are removed first.
				m_BlackFlowerSprite = NNAIGUI.AddSprite("Purchase Item Black Foxfire", sm_main, gameObject,
														UIData.instance.ShellTexData("black_foxfire"), m_IconSpritesOffset, false);

				if( m_IconSprite != null ) { sm_main.RemoveSprite(m_IconSprite); }
				m_IconSprite = NNAIGUI.AddSprite("Purchase Item", sm_main, gameObject, m_Consumable.TexPos, m_Consumable.TexSize,
												m_IconSpritesOffset - new Vector3(0f, 0f, -10f), false);

				Vector2[] costTexData = UIData.instance.ShellTexData("foxfire_no_outline_fail");
				Vector3 costPos = new Vector3(m_FooterOffset.x - ((costTexData[1].x * 0.5f) + m_Padding),
												m_FooterOffset.y + (GlobalDefines.LINE_HEIGHT( FontMesh.SINGLE_SLEEVE, FOOTER_SIZE ) * 0.5f),
												kDepth_GUI);
				if( m_CostSprite != null ) { sm_main.RemoveSprite(m_CostSprite); }
				m_CostSprite = NNAIGUI.AddSprite("Cost", sm_main, gameObject, costTexData, costPos, false);
				#endregion
			}
			else if( m_Style == PopupLayout.DATA_WIPE )
			{
				#region Data Wipe
				// The second descriptor is anchored LowerLeft 20 units above the canvas bottom and
				// a quarter width left of centre, at (-119, -180) with the defaults.
				m_Descriptor2Offset = new Vector3(m_CanvasOffset.x - (m_CanvasSize.x * 0.25f),
													m_CanvasOffset.y - (m_CanvasSize.y * 0.5f) + 20f,
													kDepth_GUI);

				// The main descriptor is raised above the second one by that text's height:
				// lineCount lines at DESCRIPTOR_SIZE plus lineCount - 1 gaps of a size-1 line. Two
				// lines give 2 * LINE_HEIGHT(3) + LINE_HEIGHT(1). An empty string still counts as
				// one line.
				int lineCount = m_Descriptor2Text.Split('\n').Length;
				m_DescriptorOffset = new Vector3(m_CanvasOffset.x,
												m_Descriptor2Offset.y + (GlobalDefines.LINE_HEIGHT( FontMesh.SINGLE_SLEEVE, DESCRIPTOR_SIZE ) * lineCount) +
													(GlobalDefines.LINE_HEIGHT( FontMesh.SINGLE_SLEEVE, 1f ) * (lineCount - 1)),
												kDepth_GUI);

				if( StringDB.instance.IsEFIGS() )
				{
					// Fits the small header to 60% and the large header to the full canvas width,
					// passing null as the split set.
					ShadowedTextMesh.SetTextToWidth(m_SmHeaderSTM, m_SmHeaderSTM.Text, m_CanvasSize.x * 0.6f, null);
					ShadowedTextMesh.SetTextToWidth(m_LrgHeaderSTM, m_LrgHeaderSTM.Text, m_CanvasSize.x, null);

					m_Descriptor2STM = ShadowedTextMesh.Create("Popup Descriptor2 Text", GlobalDefines.SINGLE_SLEEVE_MESH, m_Descriptor2Text, transform,
																DESCRIPTOR_SIZE, m_Descriptor2TextColor, m_ShadowColor, TextAnchor.LowerLeft);
					m_Descriptor2STM.Position = m_Descriptor2Offset;
					m_Descriptor2STM.RenderQueue = kRenderQueue_SM;

					m_DescriptorSTM = ShadowedTextMesh.Create("Popup Descriptor Text", GlobalDefines.SINGLE_SLEEVE_MESH, m_DescriptorText, transform,
																DESCRIPTOR_SIZE, m_DescriptorTextColor, m_ShadowColor, TextAnchor.MiddleCenter);
					m_DescriptorSTM.Alignment = TextAlignment.Center;
					m_DescriptorSTM.Position = m_DescriptorOffset;
					m_DescriptorSTM.RenderQueue = kRenderQueue_SM;
					m_DescriptorSTM.ShadowedOffset = new Vector2(1f, -1f);
				}
				#endregion
			}
			else if( m_Style == PopupLayout.UPGRADE )
			{
				#region Upgrade
				// The content band runs from one large-header line below the large header offset
				// down to 5 units above the canvas bottom, and the descriptor sits at its
				// midpoint.
				float contentTop = m_LrgHeaderOffset.y - GlobalDefines.LINE_HEIGHT( FontMesh.SINGLE_SLEEVE, LARGE_HEADER_SIZE ) - 5f;
				float contentBottom = m_CanvasOffset.y - (m_CanvasSize.y * 0.5f) + 5f;

				m_DescriptorOffset = new Vector3(m_CanvasOffset.x, contentTop - ((contentTop - contentBottom) * 0.5f), m_CanvasOffset.z);

				if( StringDB.instance.IsEFIGS() )
				{
					ShadowedTextMesh.SetWrappedText(m_SmHeaderSTM, m_SmHeaderSTM.Text, m_CanvasSize.x * 0.6f, new char[]{' '});

					m_DescriptorSTM = ShadowedTextMesh.Create("Popup Descriptor Text", GlobalDefines.SINGLE_SLEEVE_MESH, m_DescriptorText, transform,
																DESCRIPTOR_SIZE, m_DescriptorTextColor, m_ShadowColor, TextAnchor.MiddleCenter);
					// For FIGS languages the small header is hidden and the descriptor shrinks to
					// 90% and drops 10 units. The offset change comes before Position is assigned
					// just below, so it takes effect.
					if( StringDB.instance.IsFIGS() )
					{
						m_SmHeaderSTM.Hide(true);
						if( m_LrgHeaderSTM != null )
						{
							m_LrgHeaderSTM.CharacterSize = 6f;
							ShadowedTextMesh.SetWrappedText(m_LrgHeaderSTM, StringDB.instance.GetString("ID_FULL"), m_CanvasSize.x);
						}
						m_DescriptorSTM.CharacterSize = DESCRIPTOR_SIZE * 0.9f;
						m_DescriptorOffset.y -= 10f;
					}
					m_DescriptorSTM.Position = m_DescriptorOffset;
					ShadowedTextMesh.SetWrappedText(m_DescriptorSTM, m_DescriptorText, m_DescriptorWidth, -1f, new char[]{' '}, "  ");
					m_DescriptorSTM.RenderQueue = kRenderQueue_SM;
					m_DescriptorSTM.ShadowedOffset = new Vector2(1f, -1f);
				}
				#endregion
			}
			else if( m_Style == PopupLayout.CONTROLS )
			{
				#region Controls
				float contentTop = m_LrgHeaderOffset.y - GlobalDefines.LINE_HEIGHT( FontMesh.SINGLE_SLEEVE, LARGE_HEADER_SIZE ) - 5f;
				float contentBottom = m_CanvasOffset.y - (m_CanvasSize.y * 0.5f) + 5f;

				// CONTROLS puts the descriptor 65% of the way down the content band instead of
				// halfway.
				m_DescriptorOffset = new Vector3(m_CanvasOffset.x, contentTop - ((contentTop - contentBottom) * 0.65f), m_CanvasOffset.z);

				if( StringDB.instance.IsEFIGS() )
				{
					ShadowedTextMesh.SetWrappedText(m_SmHeaderSTM, m_SmHeaderSTM.Text, m_CanvasSize.x * 0.6f, new char[]{' '});

					m_DescriptorSTM = ShadowedTextMesh.Create("Popup Descriptor Text", GlobalDefines.SINGLE_SLEEVE_MESH, m_DescriptorText, transform,
																DESCRIPTOR_SIZE, m_DescriptorTextColor, m_ShadowColor, TextAnchor.MiddleCenter);
					if( StringDB.instance.IsFIGS() )
					{
						// Hides the small header and instead re-wraps the large header at size 6
						// across the full canvas width with the ID_CONTROLLER string.
						m_SmHeaderSTM.Hide(true);
						if( m_LrgHeaderSTM != null )
						{
							m_LrgHeaderSTM.CharacterSize = 6f;
							ShadowedTextMesh.SetWrappedText(m_LrgHeaderSTM, StringDB.instance.GetString("ID_CONTROLLER"), m_CanvasSize.x);
						}
						m_DescriptorSTM.CharacterSize = DESCRIPTOR_SIZE * 0.9f;
						m_DescriptorOffset.y -= 10f;
					}
					m_DescriptorSTM.Position = m_DescriptorOffset;
					ShadowedTextMesh.SetWrappedText(m_DescriptorSTM, m_DescriptorText, m_DescriptorWidth, -1f, new char[]{' '}, "  ");
					m_DescriptorSTM.RenderQueue = kRenderQueue_SM;
					m_DescriptorSTM.ShadowedOffset = new Vector2(1f, -1f);
				}
				#endregion
			}
		}

		// Shared finishing pass for EFIGS. Headers get the SM render queue and a (1, -1) shadow
		// offset. Styles whose branch built no descriptor, which are DLC and ITEM_UNLOCK, get a
		// centred one at m_DescriptorOffset.
		if( StringDB.instance.IsEFIGS() )
		{
			if( m_LrgHeaderSTM != null )
			{
				m_LrgHeaderSTM.RenderQueue = kRenderQueue_SM;
				m_LrgHeaderSTM.ShadowedOffset = new Vector2(1f, -1f);
			}
			if( m_SmHeaderSTM != null )
			{
				m_SmHeaderSTM.RenderQueue = kRenderQueue_SM;
				m_SmHeaderSTM.ShadowedOffset = new Vector2(1f, -1f);
			}
			if( m_DescriptorSTM == null )
			{
				m_DescriptorSTM = ShadowedTextMesh.Create("Popup Descriptor Text", GlobalDefines.SINGLE_SLEEVE_MESH, m_DescriptorText, transform,
															DESCRIPTOR_SIZE, m_DescriptorTextColor, m_ShadowColor, TextAnchor.MiddleCenter);
				m_DescriptorSTM.Position = m_DescriptorOffset;
				m_DescriptorSTM.RenderQueue = kRenderQueue_SM;
				m_DescriptorSTM.ShadowedOffset = new Vector2(1f, -1f);
			}
		}
		// The footer exists only for the styles and languages that created it above, so it is
		// checked separately from EFIGS.
		if( m_FooterSTM != null )
		{
			m_FooterSTM.RenderQueue = kRenderQueue_SM;
			m_FooterSTM.ShadowedOffset = new Vector2(1f, -1f);
		}
		#endregion
		#endregion

		// Runs last, after the buttons exist, so the controller menu can be filled with them.
		MogaInit();
	}

	#region Moga Data
	/// <summary>
	/// Stays null unless GameManager.mogaEnabled was set when MogaInit ran.
	/// </summary>
	ControllerMenu		mogaMenu = null;
	public void MogaInit()
	{
		if( GameManager.mogaEnabled )
		{
			// Unity's bool conversion of the button is used here. A missing or destroyed Yes gives
			// a one-cell menu with No at (0,0). Otherwise the menu has two cells, with Yes at
			// (0,0) and No at (0,1).
			if( (!yesButton) ){ mogaMenu = new ControllerMenu(1, 1); }
			else { mogaMenu = new ControllerMenu(1, 2); }

			if( noButton != null && yesButton != null )
			{
				mogaMenu.SetObject(0, 1, noButton, 0);
				noButton.Start();
			}
			else if( noButton != null && yesButton == null )
			{
				mogaMenu.SetObject(0, 0, noButton, 0);
				noButton.Start();
			}

			if( yesButton )
			{
				mogaMenu.SetObject(0, 0, yesButton, 0);
				yesButton.Start();
			}

			ControllerSetInitialSelectedButton();
		}
	}

	void ControllerSetInitialSelectedButton()
	{
		// Returns early when neither button exists, as in ITEM_UNLOCK. DATA_WIPE preselects (0,1),
		// which holds No when both buttons exist. Every other style starts on (0,0), which is Yes
		// or the lone No.
		if( noButton == null && yesButton == null ) { return; }
		if( GameManager.UseMogaMenus() )
		{
			switch( m_Style )
			{
				case PopupLayout.UPGRADE:
				{
					mogaMenu.SetCurrentControllAt(0, 0);
				} break;

				case PopupLayout.DATA_WIPE:
				{
					mogaMenu.SetCurrentControllAt(0, 1);
				} break;

				default:
				{
					mogaMenu.SetCurrentControllAt(0, 0);
				} break;
			}
		}
	}

	#endregion
	#region Item Unlock Stuff
	#region Canvas Setup
	/// <summary>
	/// Start overwrites these for the chosen style.
	/// </summary>
	public Vector3		m_SmHeaderOffset;
	public Vector3		m_LrgHeaderOffset;
	public Vector3		m_FooterOffset;
	public Vector3		m_DescriptorOffset;
	public Vector3		m_Descriptor2Offset;
	/// <summary>
	/// Default canvas is 476 by 350, centred 25 units below the origin. Almost every offset and
	/// width in Start is derived from these two values.
	/// </summary>
	private Vector3		m_CanvasSize = new Vector3(476f, 350f, 10f);
	public Vector3 CanvasSize
	{
		get { return m_CanvasSize; }
		set { m_CanvasSize = value; }
	}
	private Vector3		m_CanvasOffset = new Vector3(0f, -25f, -200f);
	public Vector3 CanvasOffset
	{
		get { return m_CanvasOffset; }
		set { m_CanvasOffset = value; }
	}
	#endregion
	Vector3				m_SpriteRewardCenter = Vector3.zero;
	Vector3				m_SpriteRewardSize = Vector3.zero;
	public Vector3		m_IconSpritesOffset = Vector3.zero;
	public Vector2		m_IconSpritesDrawableSize = Vector2.zero;

	/// <summary>
	/// m_UnlockSprites holds every reward sprite in creation order. m_UnlockIndices holds one [x,
	/// y) range into it per reward, and DoFadeInUnlocks walks those ranges in order.
	/// </summary>
	List<Sprite>		m_UnlockSprites = null;
	List<IntPair>		m_UnlockIndices = null;
	/// <summary>
	/// One entry per reward. It is either a texture name on the shop sheet or several '|'-separated
	/// packed colours for a firework.
	/// </summary>
	string[]			m_RewardSpriteData = null;

	public string[] RewardSpriteData
	{
		get { return m_RewardSpriteData; }
		set { m_RewardSpriteData = value; }
	}

	void SetupUnlockables()
	{
		m_UnlockSprites = new List<Sprite>();
		m_UnlockIndices = new List<IntPair>();

		Vector2[]		awardBgTexData		= UIData.instance.ShellTexData("black_foxfire_95");
		Vector2[]		levelSelectSmTexData	= UIData.instance.ShellTexData("level_selector_sm");

		// Columns are as many small tiles as fit the canvas width, capped at the reward count, and
		// rows are rounded up. For a tile 100 units wide, 476 / 100 gives 4 columns, and 6 rewards
		// then need 2 rows. Expects at least one reward.
		int icons_across = (int)(m_CanvasSize.x / levelSelectSmTexData[1].x);
		icons_across = Mathf.Min(icons_across, m_RewardSpriteData.Length);

		int icons_down = Mathf.CeilToInt((float)m_RewardSpriteData.Length / icons_across);

		float iconArea_max = m_LrgHeaderOffset.y - GlobalDefines.LINE_HEIGHT( FontMesh.SINGLE_SLEEVE, LARGE_HEADER_SIZE ) - 5f;
		float iconArea_min = 0.0f;

		if( StringDB.instance.IsEFIGS() )
		{
			// For EFIGS the reserved footer height follows the wrapped line count: lines times the
			// footer line height, plus a size-1 gap between lines, plus 5.
			iconArea_min = m_FooterOffset.y + (GlobalDefines.LINE_HEIGHT( FontMesh.SINGLE_SLEEVE, FOOTER_SIZE ) * m_FooterSTM.Lines) +
							((m_FooterSTM.Lines - 1) * GlobalDefines.LINE_HEIGHT( FontMesh.SINGLE_SLEEVE, 1f)) + 5f;
		}
		else
		{
			iconArea_min = m_FooterOffset.y + GlobalDefines.LINE_HEIGHT( FontMesh.SINGLE_SLEEVE, FOOTER_SIZE ) + 5f;
		}

		// The grid is centred horizontally on the canvas and vertically midway between the header
		// bottom and the footer top.
		m_SpriteRewardCenter = new Vector3(	m_CanvasOffset.x,
											iconArea_max - ((iconArea_max - iconArea_min) * 0.5f),
											m_CanvasOffset.z);

		m_SpriteRewardSize = new Vector3(	m_CanvasSize.x,
											iconArea_max - iconArea_min - 30f,
											m_CanvasSize.z);
		m_SpriteRewardSize.x -= Mathf.Abs(m_SpriteRewardCenter.x - m_CanvasOffset.x);

		// First tile centre, traced with 4 columns and 100-unit tiles: centre.x - 2 * 105 + 50 =
		// centre.x - 160. The columns then fall at -160, -55, 50 and 155 relative to the centre.
		// Rows start half the extra rows above centre, and z moves 50 units back.
		spriteRewardOffset = m_SpriteRewardCenter;
		spriteRewardOffset.x -=  (((float)icons_across * 0.5f) * (levelSelectSmTexData[1].x + 5f));
		spriteRewardOffset.x +=  levelSelectSmTexData[1].x * 0.5f;

		spriteRewardOffset.y +=	(((float)icons_down - 1f) * 0.5f) * (levelSelectSmTexData[1].y + 5f);
		spriteRewardOffset.z -= 50f;

		#region Creating the canvas and various canvas elements
		#region Unlockables
		Vector3		val = spriteRewardOffset;
		Vector2[]	fireworkOffsets = UIData.FireworkOffsets;
		Vector2[][]	fireworkTexData = new Vector2[][]
		{
			UIData.instance.ShellTexData("fireworks_color_A"),
			UIData.instance.ShellTexData("fireworks_color_B"),
			UIData.instance.ShellTexData("fireworks_color_C"),
			UIData.instance.ShellTexData("fireworks_color_D"),
			UIData.instance.ShellTexData("fireworks_color_E"),
			UIData.instance.ShellTexData("fireworks_color_shadow"),
			UIData.instance.ShellTexData("fireworks_color_blk")
		};
		int			i;
		int			rewardIndex = 0;
		for( i = 0; i < m_RewardSpriteData.Length; i++ )
		{
			// Wraps to a new row every icons_across rewards, moving down one tile height plus 5.
			if( i > 0 && (i % icons_across) == 0 )
			{
				val.x = spriteRewardOffset.x;
				val.y -= levelSelectSmTexData[1].y + 5f;
			}

			Vector2[] FoxfireTexData = awardBgTexData;

			#region background foxfire
			// Each reward starts with a background and a glow tile on draw layers i * 3 and i * 3
			// + 1.
			Sprite	background			= NNAIGUI.AddSprite("Reward #" + i + " BG", sm_main, gameObject, FoxfireTexData, val, true);
					background.drawLayer = i * 3;
			m_UnlockSprites.Add(background);

			Sprite	background_glow		= NNAIGUI.AddSprite("Reward #" + i + " BG Glow", sm_main, gameObject, levelSelectSmTexData, val, true);
					background_glow.drawLayer = i * 3 + 1;
			m_UnlockSprites.Add(background_glow);
			#endregion

			// More than one '|' chunk means a firework of seven layered parts. Chunk c is unpacked
			// into a colour for part c, and parts beyond the chunk count keep their texture
			// colour.
			string[] sd_chunks = m_RewardSpriteData[i].Split('|');
			if( sd_chunks.Length > 1 )
			{
				#region Fireworks
				Color[] colors = new Color[sd_chunks.Length];
				for( int c = 0; c < sd_chunks.Length && c < colors.Length; c++ )
				{
					colors[c] = ColorData.Unpack(sd_chunks[c]);
				}

				Sprite[] firework = new Sprite[7];
				for( int f = 0; f < firework.Length; f++ )
				{
					firework[f] = NNAIGUI.AddSprite("firework-comp-" + f, sm_main, gameObject, fireworkTexData[f],
										new Vector3(val.x + fireworkOffsets[f].x, val.y + fireworkOffsets[f].y, val.z - 20f), false);
					firework[f].drawLayer = (i * 3) + 2 + f;
					if( f < colors.Length )
					{
						firework[f].SetColor(colors[f]);
					}
				}

				foreach( Sprite fireworkSprite in firework )
				{
					m_UnlockSprites.Add(fireworkSprite);
				}

				// A firework reward spans 9 sprites (2 tiles and 7 parts) and a plain reward spans
				// 3. If the first reward is a firework and the second is plain, the ranges are [0,
				// 9) and [9, 12).
				m_UnlockIndices.Add( new IntPair(rewardIndex, rewardIndex + 7 + 2 ));
				rewardIndex += 7 + 2;
				#endregion
			}
			else
			{
				// A single chunk is a texture name, drawn from the shop sheet 20 units in front of
				// the tiles.
				string part_a = sd_chunks[0];

				Sprite	foxfire	= NNAIGUI.AddSprite("Reward #" + i, sm_shop,
										gameObject, UIData.instance.ShellTexData(part_a), val + new Vector3(0f, 0f, -20f), false);
				m_UnlockSprites.Add(foxfire);
				m_UnlockIndices.Add( new IntPair(rewardIndex, rewardIndex + 1 + 2) );
				rewardIndex += 3;
			}
			val.x += levelSelectSmTexData[1].x + 5f;
		}

		// Sorts by the drawLayer values set above. Every reward sprite is then hidden with alpha 0
		// so the fade can reveal them.
		sm_main.SortDrawingOrder();

		#region Clear out
		m_UnlockSprites.ForEach (delegate(Sprite s) {
			s.hidden =	true;
			Color c =	s.color;
			c.a =		0f;
			s.SetColor( c );
		});
		#endregion
		#endregion
		#endregion
	}
	/// <summary>
	/// Reveals one reward group at a time, scaling and fading every sprite in the current range
	/// until step reaches 1, then moves on to the next range.
	/// </summary>
	IEnumerator DoFadeInUnlocks(float time)
	{
		float	step = 0f;
		// The rate scales with the total sprite count, so each group takes time / Count seconds.
		// With 3 seconds and 15 sprites (one 9-sprite firework and two 3-sprite rewards) the rate
		// is 5 per second and each group takes about 0.2 s.
		float	rate = 1f / time * (float)m_UnlockSprites.Count;
		float	alpha = 0f;
		#region get sprite sizes
		// Natural sizes are captured first, so each frame's scale multiplies the original size
		// instead of compounding. The indices match m_UnlockSprites.
		List<Vector2> spriteSizes = new List<Vector2>();
		m_UnlockSprites.ForEach (delegate(Sprite s) {
			spriteSizes.Add(new Vector2(s.width, s.height));
		});
		#endregion
		Color	spriteColor = Color.white;
		foreach( IntPair pair in m_UnlockIndices )
		{
			step = alpha = 0f;
			while( step < 1f )
			{
				step += Time.deltaTime * rate;
				alpha = Mathf.SmoothStep( 0f, 1f, step );
				// Scale eases from 5x down to 1x while alpha eases from 0 to 1, so each group
				// shrinks into place as it appears.
				float scale = Mathf.SmoothStep( (float)(5f), 1f, step );

				for(int i = pair.x; i < pair.y; i++)
				{
					if( m_UnlockSprites[i].hidden )
					{
						m_UnlockSprites[i].hidden = false;
					}
					m_UnlockSprites[i].SetSize(spriteSizes[i].x * scale, spriteSizes[i].y * scale, SpriteManager.SPRITE_PLANE.XY);
					spriteColor =			m_UnlockSprites[i].color;
					spriteColor.a =			alpha;
					m_UnlockSprites[i].SetColor(spriteColor);
				}

				yield return null;
			}
			// Leaves every sprite of the finished group at its captured size and alpha 1 before
			// the next group starts.
			for(int i = pair.x; i < pair.y; i++)
			{
				m_UnlockSprites[i].SetSize(spriteSizes[i].x, spriteSizes[i].y, SpriteManager.SPRITE_PLANE.XY);
				spriteColor =				m_UnlockSprites[i].color;
				spriteColor.a =				1f;
				m_UnlockSprites[i].SetColor(spriteColor);
			}
		}
		// Only after the last group: shows the footer and sets the flag that HandleItemUnlock
		// waits for before it accepts a dismissal.
		if( m_FooterSTM != null ) { m_FooterSTM.Show( true ); }
		m_FinishedUnlockFade = true;
	}
	/// <summary>
	/// m_DidFadeInUnlocks makes the fade coroutine start only once, and m_FinishedUnlockFade holds
	/// off dismissal until the fade ends.
	/// </summary>
	bool			m_DidFadeInUnlocks =		false;
	bool			m_FinishedUnlockFade =		false;
	Vector3			spriteRewardOffset =		Vector3.zero;

	/// <summary>
	/// Called every frame from Update for ITEM_UNLOCK, and again from CheckMogaControllerInput on
	/// an A or Select press. The first call starts a 3-second fade, and input is ignored until the
	/// fade completes.
	/// </summary>
	void HandleItemUnlock()
	{
		if( !m_DidFadeInUnlocks )
		{
			m_DidFadeInUnlocks = true;
			StartCoroutine( DoFadeInUnlocks(3f) );
		}
		else if( m_FinishedUnlockFade )
		{
			#region Check for dismissing the popup to continue
			if( GameManager.UseMogaMenus() )
			{
				// With controller menus, A, Select or B dismisses the popup. A touch release also
				// counts, but only when mogaMenu.IsEmpty() reports true.
				bool pressed = AndroidNative.IsAButtonTimedPressed(true, 0.25F) || AndroidNative.IsSelectButtonTimedPressed(true, 0.25F) || AndroidNative.IsBButtonTimedPressed(true, 0.25F);
				if( mogaMenu.IsEmpty() && Input.touchCount > 0 )
				{
					foreach( Touch touch in Input.touches )
					{
						if( touch.phase == TouchPhase.Ended )
						{
							pressed = true;
						}
					}
				}
				
				if( pressed )
				{
					// Notifies the parent with no argument, unlike the Yes/No paths, and only when
					// a return function was given.
					if( !string.IsNullOrEmpty( m_ReturnFunc ) )
					{
						m_Parent.SendMessage( m_ReturnFunc, SendMessageOptions.DontRequireReceiver );
					}
					FinishPopup();
				}
			}
			else if( Input.touchCount > 0 )
			{
				// Without controller menus, any touch that ends this frame dismisses the popup.
				foreach (Touch touch in Input.touches)
				{
					if (touch.phase == TouchPhase.Ended)
					{
						if( !string.IsNullOrEmpty( m_ReturnFunc ) )
						{
							m_Parent.SendMessage( m_ReturnFunc, SendMessageOptions.DontRequireReceiver );
						}
						FinishPopup();
					}
				}
			}
			#endregion
		}
	}
	#endregion

	void Update()
	{
		#region AndroidNative.IsBackButtonPressed()
		// Closes first and then sends false with RequireReceiver. Destroy takes effect at the end
		// of the frame, so the rest of this block still runs, and the return skips the other input
		// checks this frame.
		if( AndroidNative.IsBackButtonPressed() )
		{
			FinishPopup();
			m_Parent.SendMessage(m_ReturnFunc, false, SendMessageOptions.RequireReceiver);
			if( LevelSelectMenu.instance != null ) { LevelSelectMenu.instance.AlertDismissed(); }
			return;
		}
		#endregion
		#region GameManager.mogaStatusChanged
		// A shared flag that is cleared here after handling, so only the first popup Update that
		// sees it reacts. Reconnecting reselects the initial button, and disconnecting releases
		// the menu.
		if( GameManager.mogaStatusChanged )
		{
			if( GameManager.mogaConnected )
			{
				ControllerSetInitialSelectedButton();
			}
			else
			{
				if(mogaMenu != null)
				{
					mogaMenu.Release();
				}
			}

			GameManager.mogaStatusChanged = false;
		}
		#endregion
		if( gameObject == null ) { return; }
		#region AndroidNative.IsStartButtonTimedPressed(true, 0.25F)
		// The start button jumps straight into a level. It scans every stage of the world at index
		// MaxWorldsUnlocked and keeps the last one marked UNLOCKED, because later matches
		// overwrite levelId. If none is found it clicks the selected menu item instead.
		if( AndroidNative.IsStartButtonTimedPressed(true, 0.25F) )
		{
			string levelId = string.Empty;
			for( int i = 0; i < GameManager.instance.Worlds[GameManager.instance.GlobalGameData.MaxWorldsUnlocked].NumStages; ++i )
			{
				if( GameManager.instance.Worlds[GameManager.instance.GlobalGameData.MaxWorldsUnlocked].Stages[i].Status == StageStatus.UNLOCKED )
				{
					levelId = GameManager.instance.Worlds[GameManager.instance.GlobalGameData.MaxWorldsUnlocked].Stages[i].Id;
				}
			}
			if( levelId != string.Empty )
			{
				// The parent gets false before the popup closes and the level loads with the ID
				// that was found.
				m_Parent.SendMessage(m_ReturnFunc, false, SendMessageOptions.DontRequireReceiver);
				FinishPopup();
				NativeExtern.SuspendAdBar();
				MessageReciever.LoadedLevelID = levelId;
				GameManager.instance.Load( 2, levelId );
			}
			else
			{
				mogaMenu.Click();
			}
		}
		#endregion
		#region Check for input
		if( m_Style == PopupLayout.ITEM_UNLOCK )
		{
			HandleItemUnlock();
		}
		else
		{
			#region User selected the Yes button
			// Because of the else-if, a Yes click takes priority over every No trigger in the same
			// frame.
			if( yesButton != null && GUIButton.Clicked(yesButton) )
			{
				m_Parent.SendMessage(m_ReturnFunc, true, SendMessageOptions.RequireReceiver);
				FinishPopup();
			}
            #endregion
			#region User pressed B button or back button or selected the No button
            else if( Input.GetKeyUp( KeyCode.Backspace ) || Input.GetKeyUp( KeyCode.Escape ) || (GameManager.UseMogaMenus() && AndroidNative.IsBButtonTimedPressed(true, 0.25F)) ||
                AndroidNative.IsBackButtonPressed() || GUIButton.Clicked(noButton) )
			{
				// Backspace, Escape, controller B, the native back button or a No click all send
				// false with RequireReceiver before closing.
				m_Parent.SendMessage(m_ReturnFunc, false, SendMessageOptions.RequireReceiver);
				FinishPopup();
			}
			#endregion
		}
		#endregion

		CheckMogaControllerInput();
	}
	/// <summary>
	/// Only with controller menus: A or Select clicks the highlighted menu item, or in ITEM_UNLOCK
	/// runs HandleItemUnlock a second time this frame. Menu navigation is then polled every frame.
	/// </summary>
	void CheckMogaControllerInput()
	{
		if( GameManager.UseMogaMenus() )
		{
			#region MOGA A Button - Click
			if( AndroidNative.IsAButtonTimedPressed(true, 0.25F) || AndroidNative.IsSelectButtonTimedPressed(true, 0.25F) )
			{
				if( m_Style != PopupLayout.ITEM_UNLOCK )
				{
					mogaMenu.Click();
				}
				else
				{
					HandleItemUnlock();
				}
			}
			#endregion

			mogaMenu.CheckNavigation();
		}
	}

	#region Text strings and labels
	/// <summary>
	/// For languages outside EFIGS, text appears through native UI labels addressed by group and
	/// slot and fed string IDs instead of resolved text. Every call here passes 0 as the third
	/// argument of UI_SetLabelHidden except two cases, which pass 1: slots 2 and 3 for UPGRADE on
	/// the native build flag, and slot 2 for CONTROLS.
	/// </summary>
	void InitJKText()
	{
		if( !StringDB.instance.IsEFIGS() )
		{
			if( m_Style == PopupLayout.CONSUMABLE )
			{
				NativeExtern.UI_SetLabelHidden(0, 2, 0);
				NativeExtern.UI_SetLabelText(0, 2, "ID_FAIL_BUY");

				NativeExtern.UI_SetLabelHidden(0, 5, 0);
				// Passes the consumable's Name and DescriptionId as IDs, the same values the EFIGS
				// path resolves with GetString.
				NativeExtern.UI_SetLabelText(0, 5, m_Consumable.Name);

				NativeExtern.UI_SetLabelHidden(0, 6, 0);
				NativeExtern.UI_SetLabelText(0, 6, m_Consumable.DescriptionId);
			}
			else if( m_Style == PopupLayout.DATA_WIPE )
			{
				NativeExtern.UI_SetLabelHidden(1, 7, 0);
				NativeExtern.UI_SetLabelText(1, 7, "ID_OPT_ERASE1");

				NativeExtern.UI_SetLabelHidden(1, 8, 0);
				NativeExtern.UI_SetLabelText(1, 8, "ID_OPT_ERASE2");
                
				NativeExtern.UI_SetLabelHidden(1, 9, 0);
				NativeExtern.UI_SetLabelText(1, 9, "ID_OPT_ERASE_INFO");
                
				NativeExtern.UI_SetLabelHidden(1, 10, 0);
				NativeExtern.UI_SetLabelText(1, 10, "ID_OPT_ERASE_B1");
			}
			else if( m_Style == PopupLayout.ITEM_UNLOCK )
			{
				NativeExtern.UI_SetLabelHidden(0, 7, 0);
				NativeExtern.UI_SetLabelHidden(0, 8, 0);
				
				NativeExtern.UI_SetLabelText(0, 7, "ID_UNLOCK1");
				NativeExtern.UI_SetLabelText(0, 8, "ID_UNLOCK2");
			}
			else if( m_Style == PopupLayout.UPGRADE )
			{
				// On the native build flag, slots 2 and 3 are passed 1 and slot 4 gets ID_FULL_B.
				// Otherwise all three slots are passed 0 and slot 4 gets ID_NOADS_B.
				if( NativeExtern.RF_IsSamsungBuild() )
				{
					NativeExtern.UI_SetLabelHidden(0, 2, 1);
					NativeExtern.UI_SetLabelHidden(0, 3, 1);
				
					NativeExtern.UI_SetLabelHidden(0, 4, 0);
					NativeExtern.UI_SetLabelText(0, 4, "ID_FULL_B");
				}
				else
				{
					NativeExtern.UI_SetLabelHidden(0, 2, 0);
					NativeExtern.UI_SetLabelHidden(0, 3, 0);
				
					NativeExtern.UI_SetLabelHidden(0, 4, 0);
					NativeExtern.UI_SetLabelText(0, 4, "ID_NOADS_B");
				}
			}
			else if( m_Style == PopupLayout.CONTROLS )
			{
				NativeExtern.UI_SetLabelHidden(0, 2, 1);

				NativeExtern.UI_SetLabelHidden(0, 3, 0);
				NativeExtern.UI_SetLabelText(0, 3, "ID_CONTROLLER");

				NativeExtern.UI_SetLabelHidden(0, 4, 0);
				if( AndroidNative.GetMogaControllerType() == 0 )
				{
					NativeExtern.UI_SetLabelText(0, 4, "ID_CONTROLLER_BPOCK");
				}
				else
				{
					NativeExtern.UI_SetLabelText(0, 4, "ID_CONTROLLER_BRO");
				}
			}
		}
	}
	/// <summary>
	/// Passes 1 for group 0 slots 2 to 8 and group 1 slots 7 to 10, which covers every slot
	/// InitJKText sets for any style.
	/// </summary>
	void ClearJKText()
	{
		if( !StringDB.instance.IsEFIGS() )
		{
			for( int i = 2; i <= 8; i++ )
			{
				NativeExtern.UI_SetLabelHidden(0, i, 1);
			}
			for( int i = 7; i <= 10; i++ )
			{
				NativeExtern.UI_SetLabelHidden(1, i, 1);
			}
		}
	}

	#region Standard Data
	public string HeaderText
	{
		get { return m_HeaderText; }
		set { m_HeaderText = value; }
	}
	#endregion
	#region Text strings
	private string		m_HeaderText = string.Empty;
	string				m_LrgHeaderText;
	string				m_SmHeaderText;
	string				m_FooterText;
	string				m_DescriptorText;
	string				m_Descriptor2Text;
	float				m_DescriptorWidth;
	#endregion
	#region Text Mesh data
	ShadowedTextMesh	m_HeaderSTM = null;
	ShadowedTextMesh	m_BodySTM = null;
	ShadowedTextMesh	m_CostSTM = null;
	ShadowedTextMesh	m_SmHeaderSTM = null;
	ShadowedTextMesh	m_LrgHeaderSTM = null;
	ShadowedTextMesh	m_FooterSTM = null;
	ShadowedTextMesh	m_DescriptorSTM = null;
	ShadowedTextMesh	m_Descriptor2STM = null;
	public Vector3		m_BodyTextOffset = Vector3.zero;
	public Vector2		m_BodyTextSize = Vector2.zero;
	public Vector3		m_CostTextOffset = Vector3.zero;
	public Vector2		m_HeaderSize = Vector2.zero;
	#endregion
	#endregion

	#region Rendering
	#region Control data for how far to push back the elements on the Z axis
	/// <summary>
	/// Base z for the popup. The dim block uses the base, the background and text use base - 10,
	/// and the buttons use base - 20, which gives -200, -210 and -220 by default.
	/// </summary>
	float kBaseDepth = -200f;
	float kDepth_BGDim {
		get { return kBaseDepth; }
	}
	float kDepth_GUI {
		get { return kBaseDepth - 10f; }
	}
	float kDepth_Button {
		get { return kBaseDepth - 20f; }
	}
	/// <summary>
	/// Changing Depth after Start moves only the dim block. Everything else keeps the depth it was
	/// given in Start.
	/// </summary>
	public float Depth {
		get { return kBaseDepth; }
		set {
			if( kBaseDepth != value )
			{
				if( m_DimBlock != null )
				{
					m_DimBlock.transform.localPosition = new Vector3( m_DimBlock.transform.localPosition.x,
																		m_DimBlock.transform.localPosition.y,
																		value );
				}
				kBaseDepth = value;
			}
		}
	}
	#endregion
	#region Control data for the render queue
	int		kRenderQueue_SM = 3008;	// white material with blend - foxfire
	int		kRenderQueue_BG = 3006;	// white material with blend - peices
	int		kRenderQueue_Dim = 3004;// dimmed block
	/// <summary>
	/// The setter keeps the queues in the order dim, background, sprites, two steps apart. Setting
	/// 4000 gives 4002 for the background and 4004 for the sprites, and the shop sheet then uses
	/// 4006.
	/// </summary>
	public int RenderQueue {
		get { return kRenderQueue_Dim; }
		set {
			kRenderQueue_Dim =	value;
			kRenderQueue_BG =	kRenderQueue_Dim + 2;
			kRenderQueue_SM =	kRenderQueue_BG + 2;
		}
	}
	#endregion
	#region Colors
	/// <summary>
	/// A colour set before Start only takes effect where the chosen style's switch branch does not
	/// overwrite it.
	/// </summary>
	Color		m_ShadowColor = new Color(0.25f, 0.25f, 0.25f, 1f);
	Color		m_HeaderTextColor = Color.gray;
	Color		m_DescriptorTextColor = Color.gray;
	Color		m_Descriptor2TextColor = Color.gray;
	Color		m_LrgHeaderTextColor = Color.gray;
	Color		m_SmHeaderTextColor = Color.gray;
	Color		m_BodyTextColor = Color.white;
	Color		m_FooterTextColor = Color.gray;

	#region Properties
	public Color HeaderTextColor
	{
		get { return m_HeaderTextColor; }
		set { m_HeaderTextColor = value; }
	}
	public Color DescriptorTextColor
	{
		get { return m_DescriptorTextColor; }
		set { m_DescriptorTextColor = value; }
	}
	public Color Descriptor2TextColor
	{
		get { return m_Descriptor2TextColor; }
		set { m_Descriptor2TextColor = value; }
	}
	public Color LrgHeaderTextColor
	{
		get { return m_LrgHeaderTextColor; }
		set { m_LrgHeaderTextColor = value; }
	}
	public Color SmHeaderTextColor
	{
		get { return m_SmHeaderTextColor; }
		set { m_SmHeaderTextColor = value; }
	}
	public Color BodyTextColor
	{
		get { return m_BodyTextColor; }
		set { m_BodyTextColor = value; }
	}
	public Color FooterTextColor
	{
		get { return m_FooterTextColor; }
		set { m_FooterTextColor = value; }
	}
	#endregion
	#endregion
	#region Text mesh sizes
	/// <summary>
	/// Per-instance sizes that Start's switch overrides per style before any text mesh or line
	/// height is computed from them.
	/// </summary>
	float SMALL_HEADER_SIZE = 3.6f;
	float LARGE_HEADER_SIZE = 7.4f;
	float FOOTER_SIZE = 3f;
	float DESCRIPTOR_SIZE = 4f;
	#endregion
	#endregion
	
	#region Helper Functions
	/// <summary>
	/// Hides the native labels, then destroys this GameObject along with everything Start created
	/// under it. Unless useGameGUICam is set, that includes the GUI camera.
	/// </summary>
	public void FinishPopup()
	{
		ClearJKText();
		GameObject.Destroy(gameObject);
	}
	#endregion

	#region Types
	public enum Layout
	{
		SIMPLE = 0,
		PURCHASE,
		BUTTONLESS,
		REWARD
	};
	#endregion
}
