/*
 * Runs the screen shown after a failed level. Awake picks layout numbers for the device. Start
 * credits foxfire and builds the sprite sheets, buttons, fail message, retry-item buttons, a
 * camera on the player model, an optional first-time cutscene and the controller grid. Update
 * draws the foxfire tally and message each frame, then turns clicks into scene loads, popups or a
 * retry. The two popups report back by calling PurchaseDialogDidFinish or
 * FullVersionPopupDidFinish through the name stored in ReturnFunc. Item costs go to PlayerData's
 * pending balance: retry pays it, back clears it, and an auto-skip item pays its own cost at once.
 */
using LiftOff.Defs;
using LiftOff.Social;
using System;
using System.Collections;
using UnityEngine;

public class FailMenu : MonoBehaviour
{
	private enum CornerNavButton
	{
		BACK,
		SHOP,
		ACHIEVEMENTS,
		HIGHSCORES,
		MAX
	}

	/// <summary>
	/// Values line up index for index with DEBUG__FAILMSG_STRIDS, so casting one to int picks its
	/// string id; SetupFailedText uses them only when there is no current stage.
	/// </summary>
	public enum DEBUGG_FAILMSG : int
	{
		GM2,
		GM,
		EN2,
		EN1,
		FI2,
		FI1,
		RI2,
		RI1,
		RO2,
		RO1
	}

	private const float BOUNCE_TIME = 3.5f;

	private const int MAX_ROWS_PER_PAGE = 2;

	private const int MAX_COLS_PER_PAGE = 3;

	private const float MAX_TIME_FOR_FF_UPDATE = 1.5f;

	private const float timeBeforeFFUpdate = 0.5f;

	public bool DEBUG__SHOW_FAIL_CUTSCENE;

	public float DEBUG__POSX_FACEBOOK;

	public float DEBUG__POSY_FACEBOOK;

	public float DEBUG__POSX_TWITTER;

	public float DEBUG__POSY_TWITTER;

	public float DEBUG__POSX_BUYFULLVERSION;

	public float DEBUG__POSY_BUYFULLVERSION;

	/// <summary>
	/// Holds the object found by the name "FAIL: Player Camera" in Start; Update sets it active or
	/// inactive every frame depending on the controller confirmation.
	/// </summary>
	private GameObject player_model;

	public int DEBUG__NUM_RETRY_CONSUMABLES = 2;

	/// <summary>
	/// Chooses which debug message SetupFailedText shows when CGameStage is null.
	/// </summary>
	public FailMenu.DEBUGG_FAILMSG DEBUG__FAILMSG = FailMenu.DEBUGG_FAILMSG.RO1;

	/// <summary>
	/// Fills the format placeholder of the debug fail message.
	/// </summary>
	public int DEBUG__NUM_REMAINING;

	/// <summary>
	/// Holds the same string ids the live path in SetupFailedText picks from, ordered to match
	/// DEBUGG_FAILMSG.
	/// </summary>
	private string[] DEBUG__FAILMSG_STRIDS = new string[]
	{
		"ID_FAIL_GM2",
		"ID_FAIL_GM",
		"ID_FAIL_EN2",
		"ID_FAIL_EN1",
		"ID_FAIL_FI2",
		"ID_FAIL_FI1",
		"ID_FAIL_RI2",
		"ID_FAIL_RI1",
		"ID_FAIL_RO2",
		"ID_FAIL_RO1"
	};

	private Camera guiCam;

	/// <summary>
	/// Camera over the fox model. It is disabled while the purchase popup is open, has culling mask
	/// 0 during the first-time cutscene, and is destroyed on an auto-skip purchase.
	/// </summary>
	private Camera m_PlayerCamera;

	/// <summary>
	/// Set by SetupFailedText only on the EFIGS and debug paths. Other languages get a native label
	/// instead, though Update still draws this string uppercased for them.
	/// </summary>
	public string m_FailText = string.Empty;

	/// <summary>
	/// Follows UIColor, so the drawn fail text fades together with the item labels while a popup is
	/// open.
	/// </summary>
	private Color m_FailTextColor = Color.white;

	/// <summary>
	/// One slot per fail consumable of the stage, allocated in Start before SetupPityHelperItems
	/// fills it and MogaInit places the first six in the controller grid.
	/// </summary>
	private ConsumableRetryButton[] pityHelperItems;

	/// <summary>
	/// Set when an item opens the purchase popup, read by PurchaseDialogDidFinish, then reset to
	/// null there.
	/// </summary>
	private ConsumableRetry m_CurrentConsumable;

	private GUIButton retryButton;

	private GUIButton levelSelectButton;

	private GUIButton m_ShopBtn;

	private GUIButton twitterBtn;

	private GUIButton facebookBtn;

	private GUIButton m_FullVersionBtn;

	public EnhancedPopup m_FullVersionConfirmation;

	public Sprite failedTextSprite;

	private SpriteManager sm_results;

	private SpriteManager sm_localized_btns;

	public SpriteManager sm_main;

	private SpriteManager sm_facebook;

	private FlowerPanel fPanel;

	public EnhancedPopup purchasePopup;

	/// <summary>
	/// True from the moment the purchase popup is created until PurchaseDialogDidFinish. Together
	/// with a non-null purchasePopup it makes Update return right after drawing.
	/// </summary>
	private bool inPurchasePopup;

	private Sprite foxfireCreditSprite;

	private Vector3 m_FoxfireTextOffset;

	private ShadowedTextMesh m_FailedTextSTM;

	public float m_FailTextWidth;

	public Vector3 m_FailTextOffset;

	public Vector2 m_FailPanelSize;

	public Vector2 m_FailPanelOffset;

	private Vector2 m_LevelSelectButtonPos;

	private Vector2 m_RetryButtonPos;

	public Vector2 m_FlowerIconSize = Vector2.zero;

	public Vector2 m_FailItemAreaSize = Vector2.zero;

	public Vector2 m_FailItemAreaOffset = Vector2.zero;

	private Vector3 m_FailTextSpriteOffset;

	private static float kDepth_GUI = -60f;

	/// <summary>
	/// Exists only while the first-time fail cutscene plays; while it is non-null Update handles no
	/// buttons.
	/// </summary>
	private CutScenePlayer m_FailCutscene;

	private PlayerCharacter player_caracter;

	/// <summary>
	/// Counts seconds toward the next button bounce and is reset each time the bounce starts.
	/// </summary>
	private float m_elapsedTime;

	/// <summary>
	/// Set by retry or back so that later frames stop handling input while the next scene loads.
	/// </summary>
	private bool m_SceneTransitioning;

	/// <summary>
	/// Holds (-1,-1) when empty. Opening an item popup stores i/3 and i%3 here, and the next Update
	/// with a controller connected uses it once and then clears it.
	/// </summary>
	private Vector2 firstAbailableButtonPos = new Vector2(-1f, -1f);

	private ControllerMenu mogaMenu;

	/// <summary>
	/// Cell (4,3) of the controller grid, which MogaInit gives to the retry button.
	/// </summary>
	private Vector2 MOGA_FAIL_SCREEN_DEFAULT_ENTRY = new Vector2(4f, 3f);

	private float elapsedFFUpdateTime;

	/// <summary>
	/// Player foxfire read in Start before the credit was added; the tally counts up from here.
	/// </summary>
	private int ffTallyCurrent;

	/// <summary>
	/// Half the foxfire collected in the stage, truncated; the tally counts up by this much.
	/// </summary>
	private int ffTallyCollected;

	/// <summary>
	/// Becomes true once the 1.5 second count-up reaches its end; after that the tally shows
	/// PlayerData's pending balance.
	/// </summary>
	private bool m_DoneTallying;

	private Color m_UIColor = Color.white;

	private Vector2 nextAvailableSelection = new Vector2(-1f, -1f);

	public string DEBUG__FAILMSG_STR
	{
		get
		{
			return this.DEBUG__FAILMSG_STRIDS[(int)this.DEBUG__FAILMSG];
		}
	}

	/// <summary>
	/// Null when the screen runs with no active stage, which switches Start, SetupFailedText and
	/// SetupPityHelperItems onto their placeholder paths.
	/// </summary>
	public GameStage CGameStage
	{
		get
		{
			return GameManager.instance.current_stage;
		}
	}

	/// <summary>
	/// The setter does nothing when the colour is unchanged. Otherwise it recolours the label and
	/// caption of every filled item button and the fail text, so one assignment fades or restores
	/// all of them.
	/// </summary>
	public Color UIColor
	{
		get
		{
			return this.m_UIColor;
		}
		set
		{
			if (m_UIColor != value)
			{
				ConsumableRetryButton[] items = this.pityHelperItems;
				for (int i = 0; i < items.Length; i++)
				{
					ConsumableRetryButton consumableRetryButton = items[i];
					if (consumableRetryButton != null)
					{
						consumableRetryButton.m_Button.m_LabelColor = value;
						consumableRetryButton.m_Button.m_CaptionLabelColor = value;
					}
				}
				this.m_FailTextColor = value;
				this.m_UIColor = value;
			}
		}
	}

	/// <summary>
	/// Clears PlayerData's pending balance so purchases from an earlier screen don't carry over,
	/// then picks sizes and positions from the device flags: one set when the iPad flag is on,
	/// another otherwise, with a wider panel when the iPhone5 flag is on.
	/// </summary>
	private void Awake()
	{
		PlayerData.instance.ClearBalance();
		if (GameManager.instance.iPad)
		{
			this.m_FailTextOffset = new Vector3(-212f, -205f, FailMenu.kDepth_GUI);
			this.m_FailTextWidth = 382f;
			this.m_FailPanelSize = new Vector2(834f, 580f);
			this.m_FailPanelOffset = new Vector2(0f, -22f);
			this.m_LevelSelectButtonPos = new Vector2(0.6483788f, 0.2245618f);
			this.m_RetryButtonPos = new Vector2(0.7746139f, 0.2245618f);
			this.m_FailTextSpriteOffset = new Vector3(-194f, 170f, FailMenu.kDepth_GUI);
			this.m_FlowerIconSize = new Vector2(115f, 147f);
			this.m_FailItemAreaSize = new Vector2(420f, 400f);
			this.m_FailItemAreaOffset = new Vector2(-180f, 40f);
		}
		else
		{
			this.m_FailTextOffset = new Vector3(-212f, -195f, FailMenu.kDepth_GUI);
			this.m_FailTextWidth = 384f;
			if (GameManager.instance.iPhone5)
			{
				this.m_FailPanelSize = new Vector2(990f, 520f);
			}
			else
			{
				this.m_FailPanelSize = new Vector2(840f, 520f);
			}
			this.m_FailPanelOffset = new Vector2(0f, -30f);
			this.m_LevelSelectButtonPos = new Vector2(0.5976042f, 0.184375f);
			this.m_RetryButtonPos = new Vector2(0.7726759f, 0.184375f);
			this.m_FailTextSpriteOffset = new Vector3(-206f, 150f, FailMenu.kDepth_GUI);
			this.m_FlowerIconSize = new Vector2(121f, 152f);
			this.m_FailItemAreaSize = new Vector2(434f, 380f);
			this.m_FailItemAreaOffset = new Vector2(-170f, 20f);
		}
		// Replaces the per-device value set above with the panel's top centre. For example, on the
		// iPad layout (0, 580*0.5) + (0, -22) gives (0, 268); on the other layout (0, 260) + (0,
		// -30) gives (0, 230). Start then shifts y further by language.
		this.m_FailTextSpriteOffset = new Vector2(0f, this.m_FailPanelSize.y * 0.5f) + this.m_FailPanelOffset;
		this.m_FailTextSpriteOffset.z = FailMenu.kDepth_GUI;
	}

	/// <summary>
	/// Coroutine that scales the localized button sheet's x and y through 1, 1.05, 0.95, 1.03 and
	/// back to 1 over `time` seconds, keeping z at 1. It waits for the clip to end, snaps the scale
	/// back to one and removes the Animation component. Update starts it again every 3.5 seconds.
	/// </summary>
	private IEnumerator BounceButtonsIn(float time)
	{
		AnimationCurve scale_curves = new AnimationCurve(new Keyframe[]
		{
			new Keyframe(0f, 1f),
			new Keyframe(time * 0.25f, 1.05f),
			new Keyframe(time * 0.5f, 0.95f),
			new Keyframe(time * 0.75f, 1.03f),
			new Keyframe(time, 1f)
		});
		AnimationClip bounceIn = new AnimationClip
		{
			name = "Button Bounce Effect"
		};
		bounceIn.SetCurve(string.Empty, typeof(Transform), "localScale.x", scale_curves);
		bounceIn.SetCurve(string.Empty, typeof(Transform), "localScale.y", scale_curves);
		AnimationCurve scale_curves_z = new AnimationCurve(new Keyframe[]
		{
			new Keyframe(0f, 1f),
			new Keyframe(time * 0.25f, 1f),
			new Keyframe(time * 0.5f, 1f),
			new Keyframe(time * 0.75f, 1f),
			new Keyframe(time, 1f)
		});
		bounceIn.SetCurve(string.Empty, typeof(Transform), "localScale.z", scale_curves_z);
		// The Animation component is destroyed at the end of every run, so each new bounce has to
		// add it again.
		if (sm_localized_btns.animation == null)
		{
			sm_localized_btns.gameObject.AddComponent<Animation>();
		}
		sm_localized_btns.animation.AddClip(bounceIn, bounceIn.name);
		sm_localized_btns.animation[bounceIn.name].blendMode = AnimationBlendMode.Blend;
		sm_localized_btns.animation.CrossFade(bounceIn.name);
		while (sm_localized_btns.animation.isPlaying)
		{
			yield return null;
		}
		// Snaps the clip to its end time and the scale to exactly one, so the buttons don't stay
		// slightly scaled after playback.
		sm_localized_btns.animation[bounceIn.name].time = time;
		sm_localized_btns.transform.localScale = Vector3.one;
		UnityEngine.Object.Destroy(sm_localized_btns.animation);
		yield break;
	}

	/// <summary>
	/// Order matters here. pityHelperItems is allocated before SetupPityHelperItems and MogaInit
	/// index it, guiCam exists before any button takes it as RefCam, and the model camera is made
	/// after guiCam because its depth is guiCam.depth + 1.
	/// </summary>
	private void Start()
	{
		// The vendor build check chooses which localized sheet supplies the full-version button
		// art.
		if (this.sm_localized_btns == null)
		{
			if (NativeExtern.RF_IsSamsungBuild())
			{
				this.sm_localized_btns = NNAIGUI.CreateSpriteManager("SM: Localized Buttons", "lo_ui_localized_fullversion", base.gameObject, "LiftOff/Sprite/VertexColorBlend", 3000);
			}
			else
			{
				this.sm_localized_btns = NNAIGUI.CreateSpriteManager("SM: Localized Buttons", "lo_ui_localized_noads", base.gameObject, "LiftOff/Sprite/VertexColorBlend", 3000);
			}
		}
		if (this.CGameStage != null)
		{
			this.pityHelperItems = new ConsumableRetryButton[this.CGameStage.NumFailConsumables];
			// Example: 10 foxfire collected gives 5.0, so the tally counts up by 5. modifyFoxfire
			// gets 15 when RF_IsFreemium is false and 5 when it is true.
			float foxfire = (float)this.CGameStage.Totals.FoxfireCollected * 0.5f;
			this.ffTallyCurrent = PlayerData.instance.Foxfire;
			this.ffTallyCollected = (int)foxfire;
			if (!NativeExtern.RF_IsFreemium())
			{
				foxfire *= 3f;
			}
			PlayerData.instance.modifyFoxfire((int)foxfire);
		}
		if (GameStage.pcInstance != null)
		{
			GameStage.pcInstance.MoveRateX = 40f;
			GameStage.pcInstance.MoveRateZ = 40f;
		}
		this.SetupFailedText();
		if (GameManager.instance.hud_camera != null)
		{
			this.guiCam = GameManager.instance.hud_camera;
			this.guiCam.name = "GUI Camera (HUD)";
		}
		else
		{
			this.guiCam = NNAIGUI.CreateGUICamera("Fail");
		}
		NNAIGUI.SetGUICameraPosition(this.guiCam);
		base.transform.position = Vector3.zero;
		this.guiCam.transform.parent = base.transform;
		// Font scale follows screen height against a 768 base; a 1536-pixel-high screen gives 2.
		FontManager.GetInstance().globalScale = GameManager.instance.ScreenSize.y / 768f;
		if (this.sm_main == null)
		{
			this.sm_main = NNAIGUI.CreateSpriteManager("SM: Shell", "lo_ui_menus_sprite", base.gameObject, "LiftOff/Sprite/VertexColorBlend", 3000);
		}
		if (this.sm_facebook == null)
		{
			this.sm_facebook = NNAIGUI.CreateSpriteManager("SM: Facebook Select", "lo_ui_menus_facebook", base.gameObject, "LiftOff/Sprite/VertexColorBlend", 3003);
		}
		if (this.fPanel == null)
		{
			this.fPanel = NNAIGUI.SetupFlowerPanel("Panel: Fail Body", base.gameObject, this.m_FailPanelSize, this.m_FailPanelOffset, 3000);
		}
		Vector2[] creditData = UIData.instance.ShellTexData("foxfire_credits_rightcorner");
		// Removes any credit sprite left from an earlier Start, so only one is drawn.
		if (this.foxfireCreditSprite != null)
		{
			this.sm_main.RemoveSprite(this.foxfireCreditSprite);
		}
		// Moves the credit icon left by the x of the shop texture data's second entry, the same
		// shift later applied to the tally text offset.
		Vector2 offset = NNAIGUI.FoxfireOffset;
		offset.x -= NNAIGUI.ShopUpData[1].x;
		this.foxfireCreditSprite = NNAIGUI.AddSprite("Sprite: Foxfire Credit", this.sm_main, base.gameObject, creditData[0], creditData[1], offset, creditData[1], false);
		// The results sheet is chosen by language group, and the localized "miss" sprite below is
		// taken from it.
		if (StringDB.instance.IsEF())
		{
			this.sm_results = NNAIGUI.CreateSpriteManager("SM: Localized WinMiss(EF)", "lo_ui_localized_winmiss_EF", base.gameObject, "LiftOff/Sprite/VertexColorBlend", 3000);
		}
		else if (StringDB.instance.IsCRFB())
		{
			this.sm_results = NNAIGUI.CreateSpriteManager("SM: Localized WinMiss(CRFB)", "lo_ui_localized_winmiss_ChRuFiPor", base.gameObject, "LiftOff/Sprite/VertexColorBlend", 3000);
		}
		else
		{
			this.sm_results = NNAIGUI.CreateSpriteManager("SM: Localized WinMiss(IGSJK)", "lo_ui_localized_winmiss_IGSJK", base.gameObject, "LiftOff/Sprite/VertexColorBlend", 3000);
		}
		Vector2[] missTexData;
		// Most languages that have their own miss art raise the sprite 10 units and CH raises it
		// 5. IT, DE and the default keep the offset computed in Awake.
		switch ((LANG)StringDB.instance.LangIndex)
		{
			case LANG.FR:
				missTexData = UIData.instance.ShellTexData("FR_miss");
				this.m_FailTextSpriteOffset.y = this.m_FailTextSpriteOffset.y + 10f;
				break;
			case LANG.IT:
				missTexData = UIData.instance.ShellTexData("IT_miss");
				break;
			case LANG.DE:
				missTexData = UIData.instance.ShellTexData("DE_miss");
				break;
			case LANG.ES:
				missTexData = UIData.instance.ShellTexData("SP_miss");
				this.m_FailTextSpriteOffset.y = this.m_FailTextSpriteOffset.y + 10f;
				break;
			case LANG.JA:
				missTexData = UIData.instance.ShellTexData("JP_miss");
				this.m_FailTextSpriteOffset.y = this.m_FailTextSpriteOffset.y + 10f;
				break;
			case LANG.KO:
				missTexData = UIData.instance.ShellTexData("KO_miss");
				this.m_FailTextSpriteOffset.y = this.m_FailTextSpriteOffset.y + 10f;
				break;
			case LANG.RU:
				missTexData = UIData.instance.ShellTexData("RU_miss");
				this.m_FailTextSpriteOffset.y = this.m_FailTextSpriteOffset.y + 10f;
				break;
			case LANG.FN:
				missTexData = UIData.instance.ShellTexData("FN_miss");
				this.m_FailTextSpriteOffset.y = this.m_FailTextSpriteOffset.y + 10f;
				break;
			case LANG.CH:
				missTexData = UIData.instance.ShellTexData("CH_miss");
				this.m_FailTextSpriteOffset.y = this.m_FailTextSpriteOffset.y + 5f;
				break;
			case LANG.BPT:
				missTexData = UIData.instance.ShellTexData("BPT_miss");
				this.m_FailTextSpriteOffset.y = this.m_FailTextSpriteOffset.y + 10f;
				break;
			default:
				missTexData = UIData.instance.ShellTexData("miss");
				break;
		}
		this.failedTextSprite = NNAIGUI.AddSprite("Sprite: Failed Text", this.sm_results, base.gameObject, missTexData, this.m_FailTextSpriteOffset, false);
		this.retryButton = NNAIGUI.AddTextLessButton("Button: Retry", base.gameObject, this.sm_main, GUIButton.LabelStyle.NONE, GUIButton.PressedStyle.DEFAULT_PRESSED, Vector2.one, this.m_RetryButtonPos, FailMenu.kDepth_GUI, UIData.instance.ShellTexData("retry_paw_up"), UIData.instance.ShellTexData("retry_paw_down"), null, null, GUIButtonSoundType.Confirm);
		this.levelSelectButton = NNAIGUI.AddTextLessButton("Button: Level Select", base.gameObject, this.sm_main, GUIButton.LabelStyle.NONE, GUIButton.PressedStyle.DEFAULT_PRESSED, Vector2.one, this.m_LevelSelectButtonPos, FailMenu.kDepth_GUI, UIData.instance.ShellTexData("levelselect_paw_up"), UIData.instance.ShellTexData("levelselect_paw_down"), null, null, GUIButtonSoundType.Confirm);
		this.SetupPityHelperItems();
		// The flag is set before the asset loads, so the cutscene is tried at most once even if
		// loading fails.
		if (!PlayerData.instance.ViewedFailCutScene)
		{
			PlayerData.instance.ViewedFailCutScene = true;
			UnityEngine.Object cutsceneAsset = null;
			if (RuntimeLoad.AsObject("FirstFail", typeof(TextAsset), out cutsceneAsset))
			{
				this.m_FailCutscene = new GameObject("Cutscene: Fail (First Time)").AddComponent<CutScenePlayer>();
				base.StartCoroutine(this.m_FailCutscene.PlayScene((TextAsset)cutsceneAsset));
			}
		}
		if (this.m_FailCutscene != null)
		{
			// Hides the native fail label while the cutscene covers the screen; Update shows it
			// again when the cutscene ends.
			NativeExtern.UI_SetLabelHidden(3, 1, 1);
		}
		// With a real stage, the fox is reset to identity rotation, its model moved to the
		// PlayerModel layer, and the FAIL animation started. A camera is then placed in front of
		// it, at (-3.5,-1,-12) with the iPad flag and at (-4.5,-0.55,-11) without it.
		if (this.CGameStage != null)
		{
			this.CGameStage.pc.transform.localRotation = UnityEngine.Quaternion.identity;
			this.CGameStage.pc.FoxModel.transform.localRotation = UnityEngine.Quaternion.identity;
			NNAIGUI.SetGameObjectLayer(this.CGameStage.pc.FoxModel.gameObject, true, Layer.PlayerModel);
			this.CGameStage.pc.StopAnimation();
			this.CGameStage.pc.PlayAnimation(PlayerCharacter.Animations.FAIL, true);
			this.m_PlayerCamera = NNAIGUI.CreatePlayerModelCamera("FAIL: Player Camera", this.guiCam.depth + 1f, this.CGameStage.pc.gameObject);
			// The player model camera is found by its own name; HideFailCamera later finds and
			// destroys it the same way.
			this.player_model = GameObject.Find("FAIL: Player Camera");
			this.m_PlayerCamera.transform.localRotation = Quaternion.identity;
			Vector3 localPosition = new Vector3(-3.5f, -1f, -12f);
			if (!GameManager.instance.iPad)
			{
				localPosition = new Vector3(-4.5f, -0.55f, -11f);
			}
			this.m_PlayerCamera.transform.localPosition = localPosition;
			this.player_caracter = this.CGameStage.pc;
			if (GameManager.instance.LastPlayedStage != null)
			{
				// Logs a "Failed" result for the stage label to analytics.
				NativeExtern.Flurry_LogEventWithParam(GameManager.instance.LastPlayedStage.Label, "Result", "Failed");
			}
		}
		else
		{
			// With no stage, a placeholder character with InitialAnimation 7 stands in, so the
			// camera and the HideCharacter calls still have something to act on.
			Debug.Log("FAIL SCREEN: CREATE PLAYER CHARACTER");
			GameObject characterObject = new GameObject("DBG_ONLY: Player Character");
			PlayerCharacter playerCharacter = characterObject.AddComponent<PlayerCharacter>();
			playerCharacter.InitialAnimation = 7;
			this.m_PlayerCamera = NNAIGUI.CreatePlayerModelCamera("FAIL: Player Camera", this.guiCam.depth + 1f, playerCharacter.gameObject);
			this.player_model = GameObject.Find("FAIL: Player Camera");
			this.m_PlayerCamera.transform.localRotation = Quaternion.identity;
			Vector3 localPosition2 = new Vector3(-3.5f, -1f, -12f);
			if (!GameManager.instance.iPad)
			{
				localPosition2 = new Vector3(-4.5f, -0.55f, -11f);
			}
			this.m_PlayerCamera.transform.localPosition = localPosition2;
			this.player_caracter = playerCharacter;
		}
		if (this.m_FailCutscene != null && this.m_PlayerCamera != null)
		{
			// A zero culling mask keeps the fox from drawing over the cutscene. Update restores
			// the player layers once the cutscene stops.
			this.m_PlayerCamera.cullingMask = 0;
		}
		SoundManager.instance.createNewSFX("vox02", true);
		this.m_ShopBtn = NNAIGUI.AddTextLessButton("Button: Shop", base.gameObject, this.sm_main, GUIButton.LabelStyle.NONE, GUIButton.PressedStyle.DEFAULT_PRESSED, Vector2.one, NNAIGUI.ShopBtnPos, FailMenu.kDepth_GUI, NNAIGUI.ShopUpData, NNAIGUI.ShopDownData, null, null, GUIButtonSoundType.Purchase);
		this.m_ShopBtn.RefCam = this.guiCam;
		this.m_ShopBtn.TouchPadding = new Vector2(15f, 15f);
		// The Twitter button exists only when Twitter is enabled, available on the device, and at
		// least one Twitter achievement or highscore id is owned. Otherwise twitterBtn stays null
		// and its click check never fires.
		if (GameManager.twitterEnabled && NativeExtern.HaveTwitter() && GameManager.instance.owned_tw_achievements_ids.Count + GameManager.instance.owned_tw_highscores_ids.Count > 0)
		{
			this.twitterBtn = NNAIGUI.AddTextLessButton("Button: Twitter", base.gameObject, this.sm_facebook, GUIButton.LabelStyle.NONE, GUIButton.PressedStyle.DEFAULT_PRESSED, Vector2.one, NNAIGUI.TwitterBtnResPos, FailMenu.kDepth_GUI, NNAIGUI.TwitterBUpData, NNAIGUI.TwitterBDownData, null, null, GUIButtonSoundType.Confirm);
			this.twitterBtn.TouchPadding = new Vector2(15f, 15f);
			this.twitterBtn.RefCam = this.guiCam;
			GenericSocialTemplate.PaintTip(SocialType.SOCIAL_TWITTER, this.sm_facebook, base.gameObject, null, this.guiCam, true);
		}
		// The Facebook button follows the same rule, counting owned Facebook ids.
		if (GameManager.facebookEnabled && GameManager.instance.owned_fb_achievements_ids.Count + GameManager.instance.owned_fb_highscores_ids.Count > 0)
		{
			this.facebookBtn = NNAIGUI.AddTextLessButton("Button: Facebook", base.gameObject, this.sm_facebook, GUIButton.LabelStyle.NONE, GUIButton.PressedStyle.DEFAULT_PRESSED, Vector2.one, NNAIGUI.FacebookBtnResPos, FailMenu.kDepth_GUI, NNAIGUI.FacebookBUpData, NNAIGUI.FacebookBDownData, null, null, GUIButtonSoundType.Confirm);
			this.facebookBtn.TouchPadding = new Vector2(15f, 15f);
			this.facebookBtn.RefCam = this.guiCam;
			GenericSocialTemplate.PaintTip(SocialType.SOCIAL_FACEBOOK, this.sm_facebook, base.gameObject, null, this.guiCam, true);
		}
		Vector2 buttonPosition;
		if (GameManager.instance.iPad)
		{
			buttonPosition = new Vector2(0.92f, 0.36f);
		}
		else
		{
			buttonPosition = new Vector2(0.92f, 0.36f);
		}
		GUIButton.PressedStyle style = GUIButton.PressedStyle.DEFAULT_PRESSED;
		this.m_FullVersionBtn = NNAIGUI.AddTextLessButton("Button: Localized Full Version", base.gameObject, this.sm_localized_btns, GUIButton.LabelStyle.NONE, style, Vector2.one, buttonPosition, FailMenu.kDepth_GUI, UIData.instance.GetLocalizedFullVersionSheet(false), UIData.instance.GetLocalizedFullVersionSheet(true), null, null, GUIButtonSoundType.Confirm);
		this.m_FullVersionBtn.RefCam = this.guiCam;
		// An owned full version hides the upgrade button. Otherwise the button shows and, when
		// controller menus are off, bounces once right away before the 3.5 second timer takes
		// over.
		if (PlayerData.instance.FullVersion)
		{
			this.m_FullVersionBtn.SetHidden(true);
		}
		else
		{
			if (!GameManager.UseMogaMenus())
			{
				base.StartCoroutine(this.BounceButtonsIn(1f));
			}
			this.m_FullVersionBtn.SetHidden(false);
		}
		// The tally text gets the same leftward shift as the credit icon and sits at GUI depth.
		this.m_FoxfireTextOffset = NNAIGUI.FoxfireTextOffset;
		this.m_FoxfireTextOffset.x = this.m_FoxfireTextOffset.x - NNAIGUI.ShopUpData[1].x;
		this.m_FoxfireTextOffset.z = FailMenu.kDepth_GUI;
		if (!PlayerData.instance.FullVersion)
		{
			NativeExtern.AdManager_LaunchInterstitial("lose_screen_display");
		}
		this.MogaInit();
		AndroidNative.IsAButtonPressed(true);
		AndroidNative.IsBButtonPressed(true);
		AndroidNative.IsSelectButtonPressed(true);
		if (!PlayerData.instance.FullVersion)
		{
			NativeExtern.AdManager_LaunchInterstitial("lose_screen_display");
		}
	}

	/// <summary>
	/// Builds a 5 by 4 controller grid, addressed as (row, column) by the local names. Column 3
	/// holds shop, Facebook, Twitter and full version in rows 0 to 3. Rows 1 and 2 hold up to six
	/// items. Row 4 holds a GridItem, then level select and retry. Selection starts on retry at
	/// (4,3).
	/// </summary>
	private void MogaInit()
	{
		if (GameManager.mogaEnabled)
		{
			this.mogaMenu = new ControllerMenu(5, 4);
			this.mogaMenu.SetObject(0, 3, this.m_ShopBtn, 0);
			this.mogaMenu.SetObject(1, 3, this.facebookBtn, 0);
			this.mogaMenu.SetObject(2, 3, this.twitterBtn, 0);
			ControllerMenu menu = this.mogaMenu;
			int row = 3;
			int col = 3;
			object obj;
			if (!PlayerData.instance.FullVersion)
			{
				obj = this.m_FullVersionBtn;
			}
			else
			{
				// With the full version owned its button is hidden, so a GridItem takes that cell
				// instead.
				obj = new GridItem(Direction.UNDEFINED, Direction.UNDEFINED, Direction.UP, Direction.DOWN);
			}
			menu.SetObject(row, col, obj, 0);
			this.mogaMenu.SetObject(4, 2, this.levelSelectButton, 0);
			this.mogaMenu.SetObject(4, 3, this.retryButton, 0);
			// Item i goes to row 1 + i/3, column i%3; for example i = 4 lands at (2,1). Cells past
			// the item count get the neutral GridItem.
			for (int i = 0; i < 6; i++)
			{
				int itemRow = i / 3;
				int itemCol = i % 3;
				ControllerMenu itemMenu = this.mogaMenu;
				int gridRow = 1 + itemRow;
				int gridCol = itemCol;
				object item;
				if (i < this.pityHelperItems.Length)
				{
					item = this.pityHelperItems[i].m_Button;
				}
				else
				{
					item = GridItem.neutralGridItem;
				}
				itemMenu.SetObject(gridRow, gridCol, item, 0);
			}
			this.mogaMenu.SetObject(4, 1, new GridItem(Direction.RIGHT, Direction.UP, Direction.UP, Direction.DOWN), 0);
			this.mogaMenu.SetInitialItem((int)this.MOGA_FAIL_SCREEN_DEFAULT_ENTRY.x, (int)this.MOGA_FAIL_SCREEN_DEFAULT_ENTRY.y, false);
			// Raising the flag makes the next Update apply the initial selection or release the
			// menu, depending on whether a controller is connected.
			GameManager.mogaStatusChanged = true;
		}
	}

	/// <summary>
	/// Moves the grid selection and clicks it on an A or Select press held for the 0.25 s timing,
	/// but only while no controller confirmation message is up.
	/// </summary>
	private void CheckMogaControllerInput()
	{
		if (GameManager.UseMogaMenus() && MessageReciever.m_ControlsConnectedConfirmation == null)
		{
			this.mogaMenu.CheckNavigation();
			if (AndroidNative.IsAButtonTimedPressed(true, 0.25f) || AndroidNative.IsSelectButtonTimedPressed(true, 0.25f))
			{
				this.mogaMenu.Click();
			}
		}
	}

	/// <summary>
	/// Uses the cell stored when an item popup opened once, then clears it; otherwise goes back to
	/// the default retry cell.
	/// </summary>
	private void ControllerSetInitialSelectedButton()
	{
		if (GameManager.UseMogaMenus())
		{
			if (this.firstAbailableButtonPos.x != -1f)
			{
				this.mogaMenu.SetCurrentControllAt((int)this.firstAbailableButtonPos.x, (int)this.firstAbailableButtonPos.y);
				this.firstAbailableButtonPos.x = -1f;
				this.firstAbailableButtonPos.y = -1f;
			}
			else
			{
				this.mogaMenu.SetCurrentControllAt((int)this.MOGA_FAIL_SCREEN_DEFAULT_ENTRY.x, (int)this.MOGA_FAIL_SCREEN_DEFAULT_ENTRY.y);
			}
		}
	}

	/// <summary>
	/// Picks a string id by win condition. When more than one objective remains the plural id is
	/// used and filled with the count; for example 3 rings left gives ID_FAIL_RI2 formatted with 3,
	/// while 1 left gives ID_FAIL_RI1 as is. EFIGS languages render through a ShadowedTextMesh;
	/// other languages write native label 1 of view 3.
	/// </summary>
	public void SetupFailedText()
	{
		if (this.CGameStage != null)
		{
			int remaining = 0;
			string stringId = string.Empty;
			switch (this.CGameStage.win_condition)
			{
				case WinCondition.WIN_CONDITION_GRAND_MARSHAL:
					// A boss that carries an UltimateTank component gets ID_FAIL_GM2; every other
					// boss case, including a missing boss fight, gets ID_FAIL_GM. remaining stays
					// 0 here, so no count is formatted in.
					if (this.CGameStage != null && this.CGameStage.BossFight != null)
					{
						if (this.CGameStage.BossFight.TheBoss.GetComponent<UltimateTank>() != null)
						{
							stringId = "ID_FAIL_GM2";
						}
						else
						{
							stringId = "ID_FAIL_GM";
						}
					}
					else
					{
						stringId = "ID_FAIL_GM";
					}
					break;
				case WinCondition.WIN_CONDITION_ENEMIES:
					remaining = this.CGameStage.CountObjectives();
					if (remaining > 1)
					{
						stringId = "ID_FAIL_EN2";
					}
					else
					{
						stringId = "ID_FAIL_EN1";
					}
					break;
				case WinCondition.WIN_CONDITION_FINALE:
					remaining = this.CGameStage.CountObjectives();
					if (remaining > 1)
					{
						stringId = "ID_FAIL_FI2";
					}
					else
					{
						stringId = "ID_FAIL_FI1";
					}
					break;
				case WinCondition.WIN_CONDITION_RINGS:
					remaining = this.CGameStage.CountObjectives();
					if (remaining > 1)
					{
						stringId = "ID_FAIL_RI2";
					}
					else
					{
						stringId = "ID_FAIL_RI1";
					}
					break;
				case WinCondition.WIN_CONDITION_TARGETS:
				case WinCondition.WIN_CONDITION_CLOSED_TARGETS:
					remaining = this.CGameStage.CountObjectives();
					if (remaining > 1)
					{
						stringId = "ID_FAIL_RO2";
					}
					else
					{
						stringId = "ID_FAIL_RO1";
					}
					break;
			}
			if (StringDB.instance.IsEFIGS())
			{
				if (remaining > 1)
				{
					this.m_FailText = string.Format(StringDB.instance.GetString(stringId), remaining);
				}
				else
				{
					this.m_FailText = StringDB.instance.GetString(stringId);
				}
			}
			else
			{
				// Unhides the native label before setting it; the format call passes the id and
				// the count as two arguments.
				NativeExtern.UI_SetLabelHidden(3, 1, 0);
				if (remaining > 1)
				{
					NativeExtern.UI_SetLabelTextFormat(3, 1, 2, new string[]
					{
						stringId,
						remaining.ToString()
					});
				}
				else
				{
					NativeExtern.UI_SetLabelText(3, 1, stringId);
				}
			}
		}
		else
		{
			// The debug path always formats, using DEBUG__NUM_REMAINING even when it is 0 or 1.
			this.m_FailText = string.Format(StringDB.instance.GetString(this.DEBUG__FAILMSG_STR), this.DEBUG__NUM_REMAINING);
		}
		// The mesh is created empty and then given the wrapped text, so lines break at
		// m_FailTextWidth.
		this.m_FailedTextSTM = ShadowedTextMesh.Create("Failed Text", GlobalDefines.SINGLE_SLEEVE_MESH, string.Empty, base.transform, 5.1f, Color.white, Color.black, TextAnchor.MiddleCenter);
		this.m_FailedTextSTM.Position = this.m_FailTextOffset;
		ShadowedTextMesh.SetWrappedText(this.m_FailedTextSTM, this.m_FailText, this.m_FailTextWidth);
	}

	/// <summary>
	/// Lays out up to six item buttons in rows of three around m_FailItemAreaOffset and converts
	/// each position to viewport coordinates. colCount is 3 whenever there is at least one item and
	/// 0 when there are none. freeSpace is the area left after half an icon plus colCount and
	/// rowCount icons.
	/// </summary>
	public void SetupPityHelperItems()
	{
		Vector2[] iconUpData = UIData.instance.ShellTexData("black_foxfire");
		Vector2[] iconDownData = UIData.instance.ShellTexData("fail_blackflower_down");
		Vector2[] selectorData = UIData.instance.ShellTexData("level_selector_lrg");
		Vector2[] foxfireData = UIData.instance.ShellTexData("foxfire_no_outline_fail");
		int itemCount = 0;
		if (this.CGameStage != null)
		{
			itemCount = this.CGameStage.NumFailConsumables;
		}
		int rowCount = Mathf.CeilToInt((float)itemCount / 3f);
		int colCount = (rowCount <= 0) ? (itemCount % 3) : 3;
		Vector2 freeSpace = new Vector2(this.m_FailItemAreaSize.x - this.m_FlowerIconSize.x / 2f - this.m_FlowerIconSize.x * (float)colCount, this.m_FailItemAreaSize.y - this.m_FlowerIconSize.y / 2f - this.m_FlowerIconSize.y * (float)rowCount);
		// Example with the non-iPad numbers and three items: freeSpace.x is 434 - 60.5 - 363 =
		// 10.5 and cellSize is (131,158), so cellSpacing.x is 141.5.
		Vector2 cellSize = new Vector2(10f, 6f) + this.m_FlowerIconSize;
		Vector2 cellSpacing = freeSpace + cellSize;
		for (int i = 0; i < 6; i++)
		{
			if (i >= itemCount)
			{
				break;
			}
			int row = i / 3;
			int col = i % 3;
			Vector2 groupOffset = Vector2.zero;
			Vector2 cellOffset = Vector2.zero;
			// A single row is centred on the item count. With 3 items, groupOffset.x is -141.5 and
			// cell x offsets are 0, 131 and 262, giving -141.5, -10.5 and 120.5. Two rows use the
			// full 3-column spacing and are shifted up by half a row spacing.
			if (row == 0 && rowCount == 1)
			{
				groupOffset = new Vector2(-cellSpacing.x * ((float)(itemCount - 1) / 2f), 0f);
				cellOffset = new Vector2(cellSize.x * (float)col, 0f);
			}
			else
			{
				groupOffset = new Vector2(-cellSpacing.x * 1f, cellSpacing.y * (float)(rowCount - 1) / 2f);
				cellOffset = new Vector2(cellSpacing.x * (float)col, -cellSpacing.y * (float)row);
			}
			// Lowers the icon so the icon texture's half height lines up with the flower's half
			// height before the area and grid offsets are added.
			Vector2 position = new Vector2(0f, -iconUpData[1].y / 2f + this.m_FlowerIconSize.y / 2f) + this.m_FailItemAreaOffset + groupOffset + cellOffset;
			position = NNAIGUI.CenterOffsetToViewport(position);
			ConsumableRetry consumableRetry = null;
			// The loop only runs when itemCount is above zero, which takes a stage, so this lookup
			// always happens before the button is built from it.
			if (this.CGameStage != null)
			{
				consumableRetry = this.CGameStage.FailConsumables[i];
			}
			if (this.pityHelperItems[i] == null)
			{
				this.pityHelperItems[i] = new ConsumableRetryButton();
			}
			this.pityHelperItems[i].m_Button = NNAIGUI.AddCaptionedButton("Button: Pity Item #" + i, base.gameObject, this.sm_main, GUIButton.PressedStyle.NORMAL_HALF_ALPHA, Vector2.one, position, FailMenu.kDepth_GUI, iconUpData, iconDownData, consumableRetry.TexData, selectorData, foxfireData, consumableRetry.Cost.ToString(), 0, 0.25f, GUIButtonSoundType.Confirm);
			this.pityHelperItems[i].m_Button.m_CaptionLabelSize = 0.225f;
			this.pityHelperItems[i].m_Button.m_CaptionFontIndex = 0;
			// Places the foxfire icon and the cost caption near the bottom of the icon; both use
			// the same vertical offset, built from the icon and foxfire texture heights.
			this.pityHelperItems[i].m_Button.m_CaptionSpriteOffset = new Vector3(-foxfireData[1].x + 4f, -iconUpData[1].y - 5f + foxfireData[1].y + 10f, 0f);
			this.pityHelperItems[i].m_Button.m_CaptionLabelOffset = new Vector3(0.5f, -iconUpData[1].y - 5f + foxfireData[1].y + 10f, 0f);
			this.pityHelperItems[i].m_Consumable = consumableRetry;
		}
	}

	/// <summary>
	/// The popup calls this through ReturnFunc. An auto-skip purchase undoes every other bought
	/// item and its difficulty effect, pays its cost at once, skips the stage and destroys this
	/// screen. Any other purchase only adds its cost to the pending balance and marks its button
	/// bought. Afterwards the colours, the model camera and the native labels are restored.
	/// </summary>
	public void PurchaseDialogDidFinish(bool purchased)
	{
		if (purchased)
		{
			if (this.m_CurrentConsumable.Type == ConsumableRetry.CRType.AUTO_SKIP)
			{
				for (int i = 0; i < this.pityHelperItems.Length; i++)
				{
					this.pityHelperItems[i].m_Purchased = false;
					this.pityHelperItems[i].m_Button.HideCaption = false;
					this.pityHelperItems[i].m_Button.CaptionLabel = this.pityHelperItems[i].m_Consumable.Cost.ToString();
					this.pityHelperItems[i].m_Button.m_PersistentGlow = false;
					GameManager.instance.difficulty_reduction_effects[(int)this.pityHelperItems[i].m_Consumable.Type] = false;
				}
				// The cost is paid at once here because this path leaves the screen without going
				// through the retry branch, where PayBalance normally runs.
				PlayerData.instance.ClearBalance();
				PlayerData.instance.AddToDebt(this.m_CurrentConsumable.Cost);
				PlayerData.instance.PayBalance();
				if (!StringDB.instance.IsEFIGS())
				{
					NativeExtern.UI_SetLabelHidden(3, 0, 1);
					NativeExtern.UI_SetLabelHidden(3, 1, 1);
					NativeExtern.UI_SetLabelHidden(3, 2, 1);
					NativeExtern.UI_SetLabelHidden(3, 3, 1);
				}
				this.CGameStage.AutoSkip();
				UnityEngine.Object.Destroy(this.m_PlayerCamera.gameObject);
				this.m_PlayerCamera = null;
				// Destroy is deferred until the end of the frame, so the shared reset code below
				// still runs; m_PlayerCamera is already null, so it is left alone.
				UnityEngine.Object.Destroy(base.gameObject);
			}
			else
			{
				// The cost stays pending: retry pays it and back clears it. The loop marks only
				// the first button holding this consumable and turns on the difficulty effect at
				// its type index.
				PlayerData.instance.AddToDebt(this.m_CurrentConsumable.Cost);
				for (int j = 0; j < this.pityHelperItems.Length; j++)
				{
					if (this.pityHelperItems[j].m_Consumable == this.m_CurrentConsumable)
					{
						this.pityHelperItems[j].m_Purchased = true;
						this.pityHelperItems[j].m_Button.HideCaption = true;
						this.pityHelperItems[j].m_Button.CaptionLabel = string.Empty;
						this.pityHelperItems[j].m_Button.m_PersistentGlow = true;
						GameManager.instance.difficulty_reduction_effects[(int)this.m_CurrentConsumable.Type] = true;
						break;
					}
				}
				if (!StringDB.instance.IsEFIGS())
				{
					NativeExtern.UI_SetLabelHidden(3, 1, 0);
				}
			}
			if (GameManager.UseMogaMenus())
			{
				this.firstAbailableButtonPos.x = -1f;
				this.firstAbailableButtonPos.y = -1f;
			}
		}
		else if (!StringDB.instance.IsEFIGS())
		{
			NativeExtern.UI_SetLabelHidden(3, 1, 0);
		}
		// Shared reset for every outcome: the popup gate opens, the faded colour returns to white
		// and the model camera draws again.
		this.m_CurrentConsumable = null;
		this.inPurchasePopup = false;
		this.UIColor = Color.white;
		if (this.m_PlayerCamera != null)
		{
			this.m_PlayerCamera.enabled = true;
		}
		if (!StringDB.instance.IsEFIGS())
		{
			NativeExtern.UI_SetLabelHidden(3, 0, 1);
			NativeExtern.UI_SetLabelHidden(3, 2, 1);
			NativeExtern.UI_SetLabelHidden(3, 3, 1);
		}
	}

	/// <summary>
	/// Runs every frame from Update. When ffTallyCurrent is below ffTallyCollected, or the count-up
	/// is finished, it shows the pending balance. Otherwise it counts from ffTallyCurrent up by
	/// ffTallyCollected over 1.5 s, capped at MaximumFoxfire. For example, 100 and 30 at 0.75 s
	/// gives amount 0.5 and shows 115.
	/// </summary>
	private void UpdateFoxfire()
	{
		this.elapsedFFUpdateTime += Time.deltaTime;
		string text = string.Empty;
		if (this.ffTallyCurrent < this.ffTallyCollected || this.m_DoneTallying)
		{
			text = PlayerData.instance.PendingBalance.ToString();
		}
		else
		{
			float amount = (this.elapsedFFUpdateTime >= 1.5f) ? 1f : (this.elapsedFFUpdateTime / 1.5f);
			int tally = (int)Mathf.Lerp((float)this.ffTallyCurrent, (float)(this.ffTallyCurrent + this.ffTallyCollected), amount);
			tally = Mathf.Min(tally, PlayerData.MaximumFoxfire);
			text = tally.ToString();
			if (amount >= 1f)
			{
				this.m_DoneTallying = true;
			}
		}
		NNAIGUI.DrawStringWithShadow(0, text, this.m_FoxfireTextOffset, NNAIGUI.FoxfireFontScale, BitmapFontHorizontalAlignment.BFHA_LEFT, BitmapFontVerticalAlignment.BFVA_CENTER, Color.white);
	}

	/// <summary>
	/// The upgrade popup calls this through ReturnFunc. Accepting starts the upgrade purchase and
	/// logs it. Either way the native label shows again and the reference is cleared, so Update
	/// resumes input, and the character is moved back into view.
	/// </summary>
	public void FullVersionPopupDidFinish(bool result)
	{
		if (result)
		{
			GameManager.instance.PurchaseUpgrade();
			NativeExtern.Flurry_LogEventWithParam("Full Version Pressed", "Screen", "Miss");
		}
		if (!StringDB.instance.IsEFIGS())
		{
			NativeExtern.UI_SetLabelHidden(3, 1, 0);
		}
		this.m_FullVersionConfirmation = null;
		if (this.player_caracter != null)
		{
			this.HideCharacter(false);
		}
	}

	/// <summary>
	/// Finds the camera by name rather than by field, so it also works from
	/// PressingBFromPlayerCharacter; doing nothing when the camera is missing makes repeated calls
	/// harmless.
	/// </summary>
	private void HideFailCamera()
	{
		GameObject cameraObject = GameObject.Find("FAIL: Player Camera");
		if (cameraObject != null)
		{
			UnityEngine.Object.Destroy(cameraObject);
		}
	}

	/// <summary>
	/// Each frame, controller selection, model visibility, the bounce timer, the tally and the fail
	/// text are handled first, even while a popup, a scene change or the cutscene is active. Input
	/// below runs only when none of them is active.
	/// </summary>
	private void Update()
	{
		// Runs when the controller status changes or when an item popup left a cell to return to.
		// A connected controller gets its selection set; otherwise the menu is released.
		if (GameManager.mogaStatusChanged || (this.firstAbailableButtonPos.x != -1f && this.firstAbailableButtonPos.y != -1f))
		{
			if (GameManager.mogaConnected)
			{
				this.ControllerSetInitialSelectedButton();
			}
			else if (this.mogaMenu != null)
			{
				this.mogaMenu.Release();
			}
			GameManager.mogaStatusChanged = false;
		}
		if (MessageReciever.m_ControlsConnectedConfirmation)
		{
			this.player_model.active = false;
		}
		else
		{
			this.player_model.active = true;
		}
		if (!GameManager.UseMogaMenus())
		{
			this.m_elapsedTime += Time.deltaTime;
			// Restarts the one-second bounce whenever more than 3.5 seconds have passed since the
			// last one.
			if (this.m_elapsedTime > 3.5f)
			{
				base.StartCoroutine(this.BounceButtonsIn(1f));
				this.m_elapsedTime = 0f;
			}
		}
		this.UpdateFoxfire();
		if (!StringDB.instance.IsEFIGS())
		{
			if (this.m_FailTextWidth > 0f)
			{
				NNAIGUI.DrawWrappedStringWithShadow(0, this.m_FailTextWidth, this.m_FailText.ToUpper(), this.m_FailTextOffset, 0.25f, BitmapFontHorizontalAlignment.BFHA_CENTER, BitmapFontVerticalAlignment.BFVA_CENTER, this.m_FailTextColor);
			}
			else
			{
				NNAIGUI.DrawStringWithShadow(0, this.m_FailText.ToUpper(), this.m_FailTextOffset, 0.25f, BitmapFontHorizontalAlignment.BFHA_CENTER, BitmapFontVerticalAlignment.BFVA_CENTER, this.m_FailTextColor);
			}
			// Keeps the native label hidden every frame while the upgrade popup is open.
			if (this.m_FullVersionConfirmation != null)
			{
				NativeExtern.UI_SetLabelHidden(3, 1, 1);
			}
		}
		if (this.inPurchasePopup && this.purchasePopup != null)
		{
			return;
		}
		if (this.m_SceneTransitioning)
		{
			return;
		}
		// While the cutscene plays it is unpaused every frame and all input is blocked. When it
		// stops, the model camera gets the three player layers back, the cutscene object is
		// destroyed and the native fail label shows again.
		if (this.m_FailCutscene != null)
		{
			if (!this.m_FailCutscene.isPlaying)
			{
				this.m_PlayerCamera.cullingMask = (1 << Layer.PlayerModel | 1 << Layer.PlayerAscending | 1 << Layer.PlayerDescending);
				UnityEngine.Object.Destroy(this.m_FailCutscene.gameObject);
				this.m_FailCutscene = null;
				if (!StringDB.instance.IsEFIGS())
				{
					NativeExtern.UI_SetLabelHidden(3, 0, 1);
					NativeExtern.UI_SetLabelHidden(0, 9, 1);
					NativeExtern.UI_SetLabelHidden(3, 1, 0);
				}
			}
			else
			{
				this.m_FailCutscene.OnPause(false);
			}
			return;
		}
		// Shop, Facebook and Twitter each detach the native view, destroy the model camera and
		// load another scene. The social buttons also set which network the social menu opens
		// with.
		if (GUIButton.Clicked(this.m_ShopBtn))
		{
			if (!StringDB.instance.IsEFIGS())
			{
				NativeExtern.UI_DetachView(3);
			}
			this.HideFailCamera();
			GameManager.instance.Load(2, 3);
		}
		if (GUIButton.Clicked(this.facebookBtn))
		{
			if (!StringDB.instance.IsEFIGS())
			{
				NativeExtern.UI_DetachView(3);
			}
			this.HideFailCamera();
			SocialMenu.socialTypeNeeded = SocialType.SOCIAL_FACEBOOK;
			GameManager.instance.Load(2, 4);
		}
		if (GUIButton.Clicked(this.twitterBtn))
		{
			if (!StringDB.instance.IsEFIGS())
			{
				NativeExtern.UI_DetachView(3);
			}
			this.HideFailCamera();
			SocialMenu.socialTypeNeeded = SocialType.SOCIAL_TWITTER;
			GameManager.instance.Load(2, 4);
		}
		else if (GUIButton.Clicked(this.m_FullVersionBtn) && this.m_FullVersionConfirmation == null)
		{
			if (this.player_caracter != null)
			{
				this.HideCharacter(true);
			}
			if (!StringDB.instance.IsEFIGS())
			{
				NativeExtern.UI_SetLabelHidden(3, 1, 1);
			}
			this.m_FullVersionConfirmation = new GameObject("Popup: Upgrade").AddComponent<EnhancedPopup>();
			this.m_FullVersionConfirmation.Style = PopupLayout.UPGRADE;
			this.m_FullVersionConfirmation.BGSize = new Vector2(450f, 350f);
			this.m_FullVersionConfirmation.Parent = this;
			this.m_FullVersionConfirmation.ReturnFunc = "FullVersionPopupDidFinish";
		}
		bool itemClicked = false;
		// While the upgrade popup exists, nothing below runs: no item, retry or back input.
		if (this.m_FullVersionConfirmation != null)
		{
			return;
		}
		// Item affordability is checked every frame. Affordable items get a white caption and can
		// open the purchase popup. Unaffordable ones are drawn at half alpha with a gray caption
		// and cannot be clicked. Bought items are skipped entirely.
		for (int i = 0; i < this.pityHelperItems.Length; i++)
		{
			ConsumableRetryButton consumableRetryButton = this.pityHelperItems[i];
			if (consumableRetryButton != null && consumableRetryButton.m_Button != null && !consumableRetryButton.m_Purchased)
			{
				if (PlayerData.instance.CheckTransaction(consumableRetryButton.m_Consumable.Cost))
				{
					consumableRetryButton.m_Button.m_CaptionLabelColor = Color.white;
					if (GUIButton.Clicked(consumableRetryButton.m_Button))
					{
						itemClicked = true;
						// Only one purchase popup opens at a time; the item's grid cell is saved
						// so controller selection can return to it.
						if (!this.inPurchasePopup && this.purchasePopup == null)
						{
							this.m_CurrentConsumable = consumableRetryButton.m_Consumable;
							GameObject popupObject = new GameObject("Consumable Popup");
							this.purchasePopup = popupObject.AddComponent<EnhancedPopup>();
							this.purchasePopup.Style = PopupLayout.CONSUMABLE;
							this.purchasePopup.RenderQueue = 3012;
							this.purchasePopup.BGSize = new Vector2(456f, 338f);
							this.purchasePopup.Consumable = this.m_CurrentConsumable;
							this.purchasePopup.Parent = this;
							this.purchasePopup.ReturnFunc = "PurchaseDialogDidFinish";
							if (GameManager.UseMogaMenus())
							{
								this.firstAbailableButtonPos.x = (float)(i / 3);
								this.firstAbailableButtonPos.y = (float)(i % 3);
							}
							this.inPurchasePopup = true;
							this.UIColor = NNAIGUI.FadedColor;
							if (this.m_PlayerCamera != null)
							{
								this.m_PlayerCamera.enabled = false;
							}
							if (!StringDB.instance.IsEFIGS())
							{
								NativeExtern.UI_SetLabelHidden(3, 0, 1);
								NativeExtern.UI_SetLabelHidden(3, 2, 1);
								NativeExtern.UI_SetLabelHidden(3, 3, 1);
								NativeExtern.UI_SetLabelHidden(3, 1, 1);
							}
						}
					}
				}
				else
				{
					consumableRetryButton.m_Button.SetAlpha(0.5f, 1022);
					consumableRetryButton.m_Button.m_CaptionLabelColor = Color.gray;
				}
			}
		}
		bool retryPressed;
		// Retry comes from the button or the R key and is ignored on a frame where an item was
		// clicked. With difficulty effect 3 active it grants a second chance. It pays the pending
		// balance before reloading, and the reload happens only when a last played stage exists.
		retryPressed = (GUIButton.Clicked(this.retryButton) || Input.GetKeyUp(KeyCode.R));
		if (retryPressed)
		{
			if (!itemClicked)
			{
				if (GameManager.instance.difficulty_reduction_effects[3])
				{
					PlayerData.instance.HasSecondChance = true;
				}
				this.m_SceneTransitioning = true;
				SoundManager.instance.stopAllAudio(true, true);
				PlayerData.instance.PayBalance();
				if (!StringDB.instance.IsEFIGS())
				{
					NativeExtern.UI_FlushView(3);
				}
				if (GameManager.instance.LastPlayedStage != null)
				{
					GameManager.instance.ReloadRecent();
				}
			}
		}
		if (MessageReciever.m_ControlsConnectedConfirmation == null)
		{
			bool backPressed;
			// Back comes from the level select button, a timed B press with controller menus on,
			// or the platform back button, and is ignored while a controller confirmation is up.
			// It clears the pending balance instead of paying it, removes any LandSky clone and
			// loads another scene.
			backPressed = (GUIButton.Clicked(this.levelSelectButton) || (GameManager.UseMogaMenus() && AndroidNative.IsBButtonTimedPressed(true, 0.25f)) || AndroidNative.IsBackButtonPressed());
			if (backPressed)
			{
				if (!itemClicked)
				{
					this.HideFailCamera();
					this.m_SceneTransitioning = true;
					SoundManager.instance.stopAllAudio(true, true);
					PlayerData.instance.ClearBalance();
					if (!StringDB.instance.IsEFIGS())
					{
						NativeExtern.UI_DetachView(3);
					}
					GameObject landSky = GameObject.Find("LandSky(Clone)");
					if (landSky != null)
					{
						UnityEngine.Object.Destroy(landSky);
					}
					GameManager.instance.Load(-1, 2);
				}
			}
		}
		this.CheckMogaControllerInput();
	}

	/// <summary>
	/// Performs the same exit as the back branch in Update, without the item-click check or the
	/// controller-confirmation gate.
	/// </summary>
	public void PressingBFromPlayerCharacter()
	{
		this.HideFailCamera();
		this.m_SceneTransitioning = true;
		SoundManager.instance.stopAllAudio(true, true);
		PlayerData.instance.ClearBalance();
		if (!StringDB.instance.IsEFIGS())
		{
			NativeExtern.UI_DetachView(3);
		}
		GameObject landSky = GameObject.Find("LandSky(Clone)");
		if (landSky != null)
		{
			UnityEngine.Object.Destroy(landSky);
		}
		GameManager.instance.Load(-1, 2);
	}

	/// <summary>
	/// Hides or shows the character by moving it and its model 2000 units along their own z axis
	/// and back again, so calls must come in hide and show pairs. The full-version button is hidden
	/// and disabled with it whenever that button exists.
	/// </summary>
	private void HideCharacter(bool hide)
	{
		float offsetZ = (!hide) ? -2000f : 2000f;
		if (this.m_FullVersionBtn != null)
		{
			this.m_FullVersionBtn.SetHidden(hide);
			this.m_FullVersionBtn.SetEnabled(!hide);
		}
		if (this.player_caracter == null)
		{
			return;
		}
		this.player_caracter.transform.Translate(new Vector3(0f, 0f, offsetZ));
		this.player_caracter.FoxModel.transform.Translate(new Vector3(0f, 0f, offsetZ));
	}
}
