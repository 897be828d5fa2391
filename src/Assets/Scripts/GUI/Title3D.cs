/*
 * Runs the title screen. Start builds the cameras, the player model, the rocket, the sprite
 * managers and the hidden buttons, then plays the title model's "Main Intro" clip. Update waits
 * for that clip to stop, or for a touch to skip it, and then starts FadeButtonsIn and
 * BounceButtonsIn. Once m_BounceFinished is set, each frame detonates firework bursts, handles the
 * debug and options menus, and calls UpdateButtons, which turns clicks and controller presses into
 * scene loads, popups and native calls. The statics first, pcTemp and instance let a reloaded
 * title scene reuse the player object and GUI camera from the first load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LiftOff;
using LiftOff.Defs;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Scene component; only one per title scene is expected, since Start overwrites the static
/// instance and builds cameras and buttons under this object.
/// </summary>
public class Title3D : MonoBehaviour {
	/// <summary>
	/// Set in Start, not Awake, so it is null until the first Start runs; the FinishedOptions
	/// setter reads rocketObj through it.
	/// </summary>
	public static Title3D instance;

	public const float STATIC_PARTICLE_FORCE_SCALE = 10f;
	/// <summary>
	/// Used three ways: the fade-in duration in seconds, the fraction of the bounce time at which
	/// the scale curve peaks, and the window passed to every timed controller button check.
	/// </summary>
	private const float time_frame = 0.25f;

	/// <summary>
	/// Swapped for pcTemp in Awake on every load after the first, and set to null once a level load
	/// starts so the title stops driving it.
	/// </summary>
	public PlayerCharacter pc;
	/// <summary>
	/// Holds the player object from the first title load so later loads reuse it instead of the
	/// copy placed in the scene.
	/// </summary>
	public static PlayerCharacter pcTemp;
	public Camera guiCam;
	private Camera m_BGCam;
	/// <summary>
	/// Static, so the grid outlives the scene; MogaInit rebuilds it and
	/// ControllerSetInitialSelectedButton ignores it while null.
	/// </summary>
	private static ControllerMenu mogaMenu;
	/// <summary>
	/// Read by updateBar: while true the ad bar is suspended even for non-full-version players.
	/// </summary>
	private bool suspendBar;
	private SpriteManager sm_main;
	private SpriteManager sm_localized_btns;
	private SpriteManager sm_restore_btns;
	private DebugMenu m_DebugMenu;
	private GUITouchButton m_DebugBtn;
	public GameObject m_TitleModel;
	/// <summary>
	/// True while the play button or the guy fox touch area is held, during which rocket particle
	/// force and background scroll are sped up; the cached values below restore them on release.
	/// </summary>
	private bool m_PlayFeedbackEnabled;
	private Vector2 m_CachedBGScrollSpeed;
	/// <summary>
	/// Filled once by UpdateRocket and used as the base value for both the sped-up and the restored
	/// particle forces.
	/// </summary>
	private Vector3[] m_CachedRocketParticleForce;
	/// <summary>
	/// Non-null while the upgrade popup is open; this blocks controller navigation and most of
	/// Update until FullVersionPopupDidFinish clears it.
	/// </summary>
	public EnhancedPopup m_FullVersionConfirmation;
	private GUIButton m_PlayBtn;
	private GUIButton m_ComicsBtn;
	private GUIButton m_FullVersionBtn;
	private GUIButton m_GetMoreGamesBtn;
	private GUIButton m_OptionsBtn;
	private GUITouchButton m_GuyFoxTouchBtn;
	private GUIButton m_RestoreBtn;
	/// <summary>
	/// Assigned from a Vector2 in Start, so z is 0; it must be set before CreateButtons reads it
	/// for the guy fox touch area.
	/// </summary>
	private Vector3 guyFoxTouchPaddingSize;
	private OptionsMenu optionsMenu;
	public bool inOptionsMenu;
	private bool samsungBuild;
	public GameObject rocketObj;
	private float x_move;
	private float z_move;
	private float x_move2;
	/// <summary>
	/// x_move2 and z_move2 are smoothed copies of x_move and z_move, updated by
	/// UpdateAccelerometer.
	/// </summary>
	private float z_move2;
	/// <summary>
	/// Set once the intro clip stops or is skipped; until then, play clicks are ignored and the
	/// held-play feedback cannot start.
	/// </summary>
	private bool animationFinished;
	private float hAxis;
	private float vAxis;
	private Vector2[] m_LocalizedPlayData;
	private Vector2[] m_LocalizedPlayData_P;
	private Vector2[] m_LocalizedFullVersionData;
	private Vector2[] m_LocalizedFullVersionData_P;
	private Vector2[] m_LocalizedMoreGamesData;
	private Vector2[] m_LocalizedMoreGamesData_P;
	private Vector2[] m_LocalizedComicsData;
	private Vector2[] m_LocalizedComicsData_P;
	/// <summary>
	/// Set by the touch skip; it ends the FadeButtonsIn alpha loop early so the buttons snap to
	/// full alpha.
	/// </summary>
	private bool m_InterruptedAnimation;
	/// <summary>
	/// The main gate for the interactive state: UpdateButtons returns at once until it is true, and
	/// setting it also ends BounceButtonsIn's wait loop.
	/// </summary>
	private bool m_BounceFinished;
	/// <summary>
	/// Set on the first accepted play press so the level load is requested only once.
	/// </summary>
	public bool m_playPressed;
	private Transform m_BackgroundFireworks;
	private SFX m_SFX_ui06;
	public Transform m_Rocket;
	public Renderer m_RocketRenderer;
	public ParticleAnimator[] m_RocketParticleAnimators;
	public ParticleEmitter[] m_RocketParticleEmitters;
	private TitleBG m_TitleBGScroll;
	/// <summary>
	/// Last state given to OnPause; LaunchFireworks also stops spawning while it is true.
	/// </summary>
	private bool m_Paused;
	/// <summary>
	/// Reset in Awake, so MogaInit registers the cutscene text mappings at most once per title load
	/// even though it can run several times.
	/// </summary>
	private static bool cutsceneTextMappingDone;
	/// <summary>
	/// Guards against starting a second LaunchFireworks loop; both BounceButtonsIn and Update check
	/// it.
	/// </summary>
	private bool m_StartedLaunchingFireworks;
	private GameObject burstObj;
	private Vector3 adjusted;
	/// <summary>
	/// vRange and hRange are the multipliers applied by UpdateAccelerometer to negative (x) and
	/// positive (y) tilt values.
	/// </summary>
	public Vector2 vRange = new Vector2(-1f, 1f);
	public Vector2 hRange = new Vector2(-0.6f, 0.6f);
	/// <summary>
	/// Bursts spawned by LaunchFireworks; DetonateBursts places and fires them and drops entries
	/// whose objects were destroyed, which is what lets the count fall below the spawn cap.
	/// </summary>
	private List<MeshBurstEffect> m_BurstEffects = new List<MeshBurstEffect>();
	/// <summary>
	/// Indexed by color_index in Start to tint the rocket material.
	/// </summary>
	private Color[] m_RocketColors = new Color[] {
		new Color(0.1569f, 0.1569f, 0.1569f, 1f),
		new Color(1f, 0f, 0f, 1f),
		new Color(0f, 0f, 0.9961f, 1f),
		new Color(1f, 0.9843f, 0f, 1f),
		new Color(0.8431f, 0.8431f, 0.8431f, 1f)
	};

	/// <summary>
	/// Setting true acts as a one-shot close of the options menu: it restores the player model and
	/// buttons and then resets the field to false, so the getter reads false again and a later true
	/// runs the close again.
	/// </summary>
	public bool FinishedOptions {
		get {
			return m_FinishedOptions;
		}
		set {
			if (m_FinishedOptions != value) {
				// Runs on any real change of the value, before the branch on the new value.
				if (instance.rocketObj) {
					instance.rocketObj.SetActiveRecursively(true);
				}
				m_FinishedOptions = value;
				if (m_FinishedOptions) {
					// Adds the three player layers back to the GUI camera's mask; the & 31 keeps
					// each shift count in the 0–31 bit range of the int mask.
					guiCam.cullingMask |= (1 << (Layer.PlayerModel & 31)) | (1 << (Layer.PlayerAscending & 31)) | (1 << (Layer.PlayerDescending & 31));
					pc.TheTransform.localPosition = PCLocalOffset;
					if (optionsMenu != null) {
						Destroy(optionsMenu.gameObject);
						optionsMenu = null;
					}

					inOptionsMenu = false;
					
					// Puts the field back to false so the next true assignment is seen as a
					// change, and so Update's options branch keeps waiting rather than running its
					// own close.
					m_FinishedOptions = false;
					m_PlayBtn.SetEnabled(true);
					m_ComicsBtn.SetEnabled(true);
					m_GuyFoxTouchBtn.SetEnabled(true);
					this.m_GetMoreGamesBtn.SetEnabled(true);
					// m_RestoreBtn is only created when RF_IsSamsungBuild() is false (see
					// CreateButtons), so every use of it is guarded by the same check.
					if (!NativeExtern.RF_IsSamsungBuild()) {
						m_RestoreBtn.SetEnabled(true);
					}
					// Puts the controller selection back on the play slot after the menu closes.
					ControllerSetInitialSelectedButton();
				}
			}
		}
	}

	/// <summary>
	/// Multiplier for negative vertical tilt when the player does not have the full version, used
	/// in place of vRange.x.
	/// </summary>
	public const float LO_VRANGE_LITE = -0.164f;

	/// <summary>
	/// Multiplier applied to rocket particle force and background scroll rate while play is held.
	/// </summary>
	private const float SPEED_UP_FACTOR = 4.0f;
	private const float TITLE_PARTICLE_SPEED_UP_FACTOR = 2.0f;
	/// <summary>
	/// DEFAULT_ROT_X and DEFAULT_ROT_Y set the title model rotation, the main camera and background
	/// yaw, and the firework burst pitch.
	/// </summary>
	private const float DEFAULT_ROT_X = 90.0f;
	private const float DEFAULT_ROT_Y = 180.0f;
    private const string fullversion_mat_path = "Materials/title_fullversion";
    private const string fullversion_tex_path = "Textures/lo_title_fullversion";

    /// <summary>
    /// When false, Awake and Start reuse pcTemp and look up the existing GUI camera by name instead
    /// of creating new ones.
    /// </summary>
    public static bool first = true;

	/// <summary>
	/// Static, so StartLevelSelect is sent only on the first options or full-version click of the
	/// app run, across title reloads.
	/// </summary>
	public static bool firstPlay = true;
	
	//Pad box viewport, similar dimmensions for the printed guy box for buttons.
	private static float kDepth_Button = -40.0f;

	/// <summary>
	/// Viewport centre of the guy fox touch area; like the other VP and PC properties below, it is
	/// chosen by the GameManager.instance.iPad flag and by FullVersion, so re-reading it after a
	/// purchase gives the new layout.
	/// </summary>
	public Vector2 PlayFoxBtnVP {
		get {
			if (GameManager.instance.iPad) {
				return PlayerData.instance.FullVersion ? new Vector2(0.43f, 0.27f) : new Vector2(0.43f, 0.33f);
			} 
			
			return PlayerData.instance.FullVersion ? new Vector2(0.44f, 0.41f) : new Vector2(0.44f, 0.33f);
		}
	}

	public Vector2 PlayBtnVP {
		get {
			if (GameManager.instance.iPad) {
				return PlayerData.instance.FullVersion ? new Vector2(0.255f, 0.185f) : new Vector2(0.255f, 0.245f);
			} 
			return PlayerData.instance.FullVersion ? new Vector2(0.25f, 0.26f) : new Vector2(0.27f, 0.28f);
		}
	}

	/// <summary>
	/// Without the more-games button, comics takes that button's place; otherwise both branches
	/// give the same position.
	/// </summary>
	public Vector2 ComicsBtnVP {
		get {
			if (!GameManager.HasGetMoreGamesButton) {
				return MoreGamesBtnVP;
			}
			
			if (GameManager.instance.iPad) {
				return PlayerData.instance.FullVersion ? new Vector2(0.37f, 0.91f) : new Vector2(0.37f, 0.91f);
			}
			
			return PlayerData.instance.FullVersion ? new Vector2(0.37f, 0.91f) : new Vector2(0.37f, 0.91f);
		}
	}
	public Vector2 MoreGamesBtnVP {
		get {
			if (GameManager.instance.iPad) {
				return PlayerData.instance.FullVersion ? new Vector2(0.745f, 0.185f) : new Vector2(0.745f, 0.285f);
			} 
			return PlayerData.instance.FullVersion ? new Vector2(0.75f, 0.26f) : new Vector2(0.73f, 0.32f);
		}
	}

	/// <summary>
	/// Resting local position of the player under guiCam, used as the end of the fly-in, after a
	/// skip, after options close and after a purchase.
	/// </summary>
	public Vector3 PCLocalOffset {
		get {
			if (GameManager.instance.iPad) {
				return PlayerData.instance.FullVersion ? new Vector3(-92.5f, -230f, 500f) : new Vector3(-95f, -175f, 500f);
			}

			return PlayerData.instance.FullVersion ? new Vector3(-90f, -135f, 500f) : new Vector3(-70f, -120f, 500f);
		}
	}

	public Vector3 PCLocalScale {
		get {
			if (GameManager.instance.iPad) {
				return PlayerData.instance.FullVersion ? new Vector3(50f, 50f, 50f) : new Vector3(40f, 40f, 40f);
			}

			return PlayerData.instance.FullVersion ? new Vector3(45f, 45f, 45f) : new Vector3(40, 40, 40);
		}
	}

	/// <summary>
	/// Acts only when the state changes: it toggles every non-null rocket emitter and the
	/// background scroll, and records the state so repeated calls, such as Update's per-frame
	/// OnPause(false), do nothing.
	/// </summary>
	private void OnPause(bool pStatus) {
		if (m_Paused != pStatus) {
			foreach (ParticleEmitter emitter in m_RocketParticleEmitters) {
				if (emitter != null) {
					emitter.enabled = !pStatus;
				} 
			}

			m_TitleBGScroll.OnPause(pStatus);
			m_Paused = pStatus;
		}
	}
	
	/// <summary>
	/// Drops the title sound so Update does not replay it after a resume; on resume (pause false)
	/// an interstitial is requested with a placement chosen by full-version status.
	/// </summary>
	private void OnApplicationPause(bool pause) {
        m_SFX_ui06 = null;

		if (!pause) {
			if (PlayerData.instance.FullVersion) {
                NativeExtern.AdManager_LaunchInterstitial("on_resume_user");
			} else {
                NativeExtern.AdManager_LaunchInterstitial("on_resume");
            }
		}
	}
	
	/// <summary>
	/// Runs before Start. On reloads it disables the player placed in this scene and switches to
	/// the one kept from the first load, so the GUI camera found in Start still parents the same
	/// object.
	/// </summary>
	private void Awake() {
		cutsceneTextMappingDone = false;
		if (!Title3D.first) {
			GameObject rogueCam = GameObject.Find("GUI Camera (Title (Player, UI))");
			pc.gameObject.SetActiveRecursively(false);
			pc = pcTemp;
		} else {
			pcTemp = pc;
		}
		GameManager.instance.is_title_loaded = true;
	}
	
	/// <summary>
	/// The order below matters: guiCam must exist before the player is parented and before
	/// CreateButtons gives each button its RefCam, and the sprite managers must exist before
	/// CreateButtons uses them.
	/// </summary>
	private void Start() {
		//Init
		instance = this;
		AndroidNative.KeepScreenOn(false);
		samsungBuild = NativeExtern.RF_IsSamsungBuild();
		
		// Audio
		GameManager.instance.RegisterAudioListener((Camera.mainCamera.GetComponent<AudioListener>() as AudioListener));
		SoundManager.instance.setMusic("bgm04");// if the audio never died it didn't matter. now that it dies when we need it for paused/resume, it does
		SoundManager.instance.playMusic();

		// Loading screen
		if (Loading.instance != null) {
			Loading.instance.Finish();
		}
		if (!StringDB.instance.IsEFIGS()) {
			NativeExtern.UI_FlushView(0);
		}

		// Camera settings/position
		GameManager.instance.zeroAccelerometerDeadzone();

		Camera.mainCamera.name = "Main Camera (Model, Fireworks)";
		// The main camera draws only fireworks and cutscene layers and clears depth only, so it
		// draws over the background camera's output.
		Camera.mainCamera.transform.localRotation = Quaternion.Euler(new Vector3(0f, Title3D.DEFAULT_ROT_Y, 0f));
		Camera.mainCamera.cullingMask = (1 << Layer.Firework) | (1 << Layer.Cutscene);
		Camera.mainCamera.clearFlags = CameraClearFlags.Depth;

		m_BackgroundFireworks = new GameObject("Background Fireworks").transform;
		
		// Setup cameras
		if (first) {
			// First load only: creates the GUI camera that draws UI and the three player layers;
			// later loads must find it under the name used on the next branch.
			Debug.Log("CREATE");
			guiCam = NNAIGUI.CreateGUICamera("Title (Player, UI)");
			guiCam.cullingMask = (1 << Layer.Gui) | (1 << Layer.PlayerModel) | (1 << Layer.PlayerAscending) | (1 << Layer.PlayerDescending);
			NNAIGUI.SetGUICameraPosition(guiCam);
		} else {
			guiCam = GameObject.Find("GUI Camera (Title (Player, UI))").camera;
		}


		m_playPressed = false;
		
		guiCam.enabled = true;
		pc.TheTransform.parent = guiCam.transform;
		// Starts the player far below the view; BounceButtonsIn flies it from the screen corner to
		// PCLocalOffset.
		pc.TheTransform.localPosition = new Vector3(0f, -1000f, -300f);
		pc.TheTransform.localRotation = guyFoxExpectedRotation;
		pc.TheTransform.localScale = PCLocalScale;
		
		// Setup player (guy fox) animation
		pc.InitialAnimation = (int)PlayerCharacter.Animations.TITLE_POSE;
		CameraSettings.Init();

		// Background scroll cam
		m_BGCam = NNAIGUI.CreateGUICamera("Scrolling Background");
		// The background camera draws only the Pulsewave layer.
		m_BGCam.cullingMask = 1 << Layer.Pulsewave;
		NNAIGUI.SetGUICameraPosition(m_BGCam);

		// Camera depth management
		m_BackgroundFireworks.parent = Camera.mainCamera.transform;
		// Depth order: background 0, main 1, GUI 2, so the UI and player draw over fireworks,
		// which draw over the scrolling background.
		m_BGCam.depth = 0f; 
		Camera.mainCamera.depth = 1f; 
		guiCam.depth = 2f;
		
		// Setup rocket
		Material rocket_mat;
		// If the material fails to load, the rocket keeps the material it already had.
		if (RuntimeLoad.AsMaterial(GlobalDefines.WHITE_TARGET_MAT_FILE_NAME, out rocket_mat, true)) {
			int color_index = 1;// Red, cause that's what every other screen uses. HARDCODED bad.
			rocket_mat.SetColor("_Color", m_RocketColors[color_index]);
			m_RocketRenderer.material = rocket_mat;
		}

		// First call fills m_CachedRocketParticleForce; the later call in BounceButtonsIn finds
		// the cache filled and changes nothing.
		UpdateRocket();

		foreach (ParticleEmitter emitter in m_RocketParticleEmitters) {
			// Scales particle size by the largest axis of the emitter's world scale, e.g.
			// lossyScale (2, 3, 1) multiplies minSize and maxSize by 3.
			float scale = Mathf.Max(new float[] { 
                emitter.gameObject.transform.lossyScale.x, 
                emitter.gameObject.transform.lossyScale.y, 
                emitter.gameObject.transform.lossyScale.z 
            });
			
			emitter.minSize *= scale;
			emitter.maxSize *= scale;
		}

		// Guy Fox button setup
		this.guyFoxTouchPaddingSize = new Vector2(200f, 300f);
		
		// Title (guy fox) model setup
		if (GameManager.instance.iPad) {
			m_TitleModel.transform.localPosition = new Vector3(-0.25f, 0.7f, 13.5f);
		} else {
			if (PlayerData.instance.FullVersion) {
				m_TitleModel.transform.localPosition = new Vector3(-0.20f, 0.4f, 13.0f);
			} else {
				// iPhone4
				m_TitleModel.transform.localPosition = new Vector3(-0.20f, 0.7f, 13.0f);
			}
		}
		
		m_TitleModel.transform.localRotation = Quaternion.Euler(DEFAULT_ROT_X, DEFAULT_ROT_Y, 0f);
		// The intro is started explicitly below, so Update can treat "not playing" as the signal
		// that the intro is done.
		m_TitleModel.animation.playAutomatically = false;
		
		// Create sprite manager for general ui elements
		if (sm_main == null) {
			sm_main = NNAIGUI.CreateSpriteManager("SM: Main", "lo_ui_menus_sprite", base.gameObject, "LiftOff/Sprite/VertexColorBlend", 3000);
		}

		// Create sprite manager for language-specific button
		if (sm_localized_btns == null) {
			// Sheet name is a base name chosen by RF_IsSamsungBuild() plus a language suffix, e.g.
			// French on a build where that call returns false gives "Localized
			// Buttons/lo_ui_localized_noads_fr"; any unlisted language falls back to "_en".
			string sprite_name;
			if (NativeExtern.RF_IsSamsungBuild()) {
                sprite_name = "Localized Buttons/lo_ui_localized";
			} else {
				sprite_name = "Localized Buttons/lo_ui_localized_noads";
			}
			
			switch ((LANG)StringDB.instance.LangIndex) {
			case LANG.EN:
				sprite_name += "_en";
				break;
			case LANG.FR:
				sprite_name += "_fr";
				break;
			case LANG.IT:
				sprite_name += "_it";
				break;
			case LANG.DE:
				sprite_name += "_de";
				break;
			case LANG.ES:
				sprite_name += "_es";
				break;
			case LANG.JA:
				sprite_name += "_jp";
				break;
			case LANG.KO:
				sprite_name += "_kr";
				break;
			case LANG.RU:
				sprite_name += "_ru";
				break;
			case LANG.FN:
				sprite_name += "_fn";
				break;
			case LANG.CH:
				sprite_name += "_ch";
				break;
			case LANG.BPT:
				sprite_name += "_pt";
				break;
			default:
				sprite_name += "_en";
				break;
			}
			
			sm_localized_btns = NNAIGUI.CreateSpriteManager("SM: Localized Buttons", sprite_name, base.gameObject, "LiftOff/Sprite/VertexColorBlend", 3000);
		}
		
		// Left null on builds where RF_IsSamsungBuild() returns true, which is why every
		// restore-sheet use checks that call first.
		if (sm_restore_btns == null) {
                if (!NativeExtern.RF_IsSamsungBuild()) {
                    sm_restore_btns = NNAIGUI.CreateSpriteManager("SM: Localized Restore Buttons", "lo_ui_localized_restorepurchases", base.gameObject, "LiftOff/Sprite/VertexColorBlend", 3000);
                }
		}
		
		// Every button is created hidden; FadeButtonsIn reveals them after the intro.
		CreateButtons();
		
		// Init background animation
		GameObject bg = null;
		RuntimeLoad.AsGameObject("TitleBG", out bg, true);
		// The TitleBG component is taken from the loaded object; m_TitleBGScroll must be set
		// before OnPause or the play feedback in UpdateButtons can use it.
		m_TitleBGScroll = bg.GetComponent<TitleBG>();
		m_TitleBGScroll.transform.parent = m_BGCam.transform;
		m_TitleBGScroll.transform.localPosition = new Vector3(0f, 0f, 900f);
		m_TitleBGScroll.transform.localRotation = Quaternion.Euler(0f, Title3D.DEFAULT_ROT_Y, 0f);
		
		if (GameManager.instance.iPad) {
			m_TitleBGScroll.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
		} else {
			m_TitleBGScroll.transform.localScale = new Vector3(1.25f, 1.25f, 1f);
		}
		
		// Title model intro animation
		m_TitleModel.animation.Play("Main Intro");
		
		// Title sound
		m_SFX_ui06 = SoundManager.instance.createNewSFX("ui06", true);
		

		// Native/bookkeeping calls
		animationFinished = false;
		NativeExtern.SplashComplete();
		
		if (!PlayerData.instance.FullVersion) {
            if (!GameManager.instance.iPad) {
                NativeExtern.NUSDK_SetAdMobAds(1);
            }
            
            NativeExtern.ResumeAdBar();
		} else {
            NativeExtern.StopAdBar(1);
		}
		
		NativeExtern.Flurry_LogEvent("Title");
		NativeExtern.NUSDK_AlertWindowEligible(1);
		
		if (GameManager.hasDebugMenu) {
			// A custom unlock setting is applied only once: the accepted key blocks reapplying it
			// on later launches, and values other than 1 or 2 are just marked accepted.
			if (PlayerPrefs.HasKey("LFT_CUSTOM_SETTINGS")) {
				int setting = PlayerPrefs.GetInt("LFT_CUSTOM_SETTINGS");
				if (!PlayerPrefs.HasKey("LFT_CUSTOM_SETTINGS_ACCEPTED")) {
					if (setting == 1) { // Basic 
						GameManager.instance.SetDebugUnlockedUIDsForVersion(false);
					} else if (setting == 2) { // Full
						GameManager.instance.SetDebugUnlockedUIDsForVersion(true);
					}
					PlayerPrefs.SetInt("LFT_CUSTOM_SETTINGS_ACCEPTED", 1);
				}
			}
		}
		
		// Rocket init
		rocketObj = GameObject.Find("rocket");
		// The main camera was renamed above, so this only finds another object still named exactly
		// "Main Camera".
		GameObject mainCam = GameObject.Find("Main Camera");
		if (mainCam != null) { 
			mainCam.camera.enabled = false;
		}
		
		if (!GameManager.HasGetMoreGamesButton) {
			m_GetMoreGamesBtn.SetHidden(true);
		}
		
		GameObject shopRebound;
		// Reuses an existing "Shop Rebound" object if one survives from earlier, otherwise creates
		// it, and adds a ShopRebound component either way.
		if (GameObject.Find("Shop Rebound")) {
			shopRebound = GameObject.Find("Shop Rebound");
		} else {
			shopRebound = new GameObject("Shop Rebound");
		}

		shopRebound.AddComponent<ShopRebound>();

        // The static flag limits this purchase sync to the first title load of the app run; the
        // restore button can request it again.
        if (!is_iap_synched) {
            is_iap_synched = true;
            NativeExtern.IAP_SyncPurchaseData();
        }


        if (PlayerData.instance.FullVersion) {
            NativeExtern.AdManager_LaunchInterstitial("title_screen_user_en");
		} else {
            NativeExtern.AdManager_LaunchInterstitial("title_screen_nonuser_en");
			if (!NativeExtern.RF_IsSamsungBuild()) {
			    NativeExtern.AdManager_LaunchFlurryAd();
			}
		}
		
		// Sets the title model height and main camera field of view for the current version.
		UpdateModelForFullVersion();
		
		if (this.samsungBuild) {
			// Polls updateBar every half second so the ad bar follows suspendBar and the purchase
			// state.
			this.InvokeRepeating("updateBar", 0f, 0.5f);
		}
	}
	
	/// <summary>
	/// Static so the purchase sync happens once per app run, not once per title load.
	/// </summary>
	private static bool is_iap_synched;
    private bool m_FinishedOptions;
	#region Moga controller functionality
	/// <summary>
	/// Builds the controller grid. Every layout puts m_PlayBtn at (1, 0), where
	/// ControllerSetInitialSelectedButton starts the selection; options is always at (0, 0), and
	/// slots with no button are either left empty or given a GridItem with the Direction values
	/// shown.
	/// </summary>
	private void MogaInit() {
		if(GameManager.mogaEnabled) {
			// The static flag keeps the mappings from being added again when this method reruns on
			// reconnect.
			if(!cutsceneTextMappingDone) {
				GameManager.AddControllerCutsceneTextMapping("ID_C1A_Z03","ID_C1A_Z03_CONTROLLER");
				GameManager.AddControllerCutsceneTextMapping("ID_C1C_Z01","ID_C1C_Z01_CONTROLLER");
				GameManager.AddControllerCutsceneTextMapping("ID_C2F_H01","ID_C2F_H01_CONTROLLER");
				cutsceneTextMappingDone = true;
			}

			// With more games, the grid is 2x3 with comics beside options and more games beside
			// play; slot (1, 2) gets the restore button, or a GridItem when there is no restore
			// button and the player lacks the full version.
			if(GameManager.HasGetMoreGamesButton) {
				mogaMenu = new ControllerMenu(2,3);
				mogaMenu.SetObject(0,0,m_OptionsBtn);
				mogaMenu.SetObject(0,1,m_ComicsBtn);
				
				if(!PlayerData.instance.FullVersion) {
					mogaMenu.SetObject(0,2,m_FullVersionBtn);

					if (NativeExtern.RF_IsSamsungBuild()) {
						mogaMenu.SetObject(1,2,new GridItem(Direction.RIGHT,Direction.LEFT,Direction.LEFT,Direction.LEFT));
					}
				}

				if (!NativeExtern.RF_IsSamsungBuild()) {
				    mogaMenu.SetObject(1,2,m_RestoreBtn);
				}

				mogaMenu.SetObject(1,0,m_PlayBtn);
				mogaMenu.SetObject(1,1,m_GetMoreGamesBtn);
			} else if (NativeExtern.RF_IsSamsungBuild()){ // samsung has no restore
				// Without more games and with RF_IsSamsungBuild() true there is no restore button,
				// so a 2x2 grid is enough.
				mogaMenu = new ControllerMenu(2,2);
				mogaMenu.SetObject(0,0,m_OptionsBtn);

				if(!PlayerData.instance.FullVersion) {
					mogaMenu.SetObject(0,1,m_FullVersionBtn);
				}
				
				mogaMenu.SetObject(1,0,m_PlayBtn);
				mogaMenu.SetObject(1,1,m_ComicsBtn);
			} else { //has restore
				// Without more games but with restore, (0, 1) is filled with a GridItem because no
				// button sits there.
				mogaMenu = new ControllerMenu(2,3);
				mogaMenu.SetObject(0,0,m_OptionsBtn);
				mogaMenu.SetObject(0,1,new GridItem(Direction.RIGHT,Direction.LEFT,Direction.LEFT,Direction.LEFT));

				if(!PlayerData.instance.FullVersion) {
					mogaMenu.SetObject(0,2,m_FullVersionBtn);
				}
				mogaMenu.SetObject(1,2,m_RestoreBtn);
				mogaMenu.SetObject(1,0,m_PlayBtn);
				mogaMenu.SetObject(1,1,m_ComicsBtn);
			}
			
			
			ControllerSetInitialSelectedButton();
		}
	}
	
	/// <summary>
	/// Does nothing while controller menus are off or the grid has not been built.
	/// </summary>
	private void ControllerSetInitialSelectedButton() {
		if (GameManager.UseMogaMenus() && mogaMenu != null) {
			mogaMenu.SetCurrentControllAt(1,0);
		}
	}

	/// <summary>
	/// Each localized button takes a texture pair from ShellTexData, the key and its "_p" variant
	/// for the pressed state; every button gets guiCam as RefCam and starts hidden.
	/// </summary>
	private void CreateButtons() {
        m_LocalizedPlayData = UIData.instance.ShellTexData("play");
		m_LocalizedPlayData_P = UIData.instance.ShellTexData("play_p");
        m_LocalizedFullVersionData = UIData.instance.ShellTexData("fullversion");
		m_LocalizedFullVersionData_P = UIData.instance.ShellTexData("fullversion_p");
        m_LocalizedMoreGamesData = UIData.instance.ShellTexData("moregames");
		m_LocalizedMoreGamesData_P = UIData.instance.ShellTexData("moregames_p");

        m_LocalizedComicsData = UIData.instance.ShellTexData("comics");
		m_LocalizedComicsData_P = UIData.instance.ShellTexData("comics_p");
		
		// The guy fox touch area is centred on PlayFoxBtnVP with guyFoxTouchPaddingSize as its
		// padding; a click on it is treated the same as the play button.
		m_GuyFoxTouchBtn = NNAIGUI.AddTouchButton("Touch Button: Guy Fox", base.gameObject, 
			Vector2.one, PlayFoxBtnVP, kDepth_Button, guyFoxTouchPaddingSize, GUITouchButton.Anchor.Center);
		m_GuyFoxTouchBtn.SoundType = GUIButtonSoundType.Confirm;
		m_GuyFoxTouchBtn.RefCam = guiCam;

		// Options art has separate up and down entries for iPad and non-iPad layouts.
		Vector2[] options_btn_up_data                      = GameManager.instance.iPad ? UIData.instance.ShellTexData("options_up") : UIData.instance.ShellTexData("options_up_iphone");
		Vector2[] options_btn_dn_data                      = GameManager.instance.iPad ? UIData.instance.ShellTexData("options_down") : UIData.instance.ShellTexData("options_down_iphone");
		m_OptionsBtn = NNAIGUI.AddTextLessButton("Button: Options", base.gameObject, 
            sm_main, GUIButton.LabelStyle.NONE, GUIButton.PressedStyle.DEFAULT_PRESSED,
			Vector2.one, NNAIGUI.BackBtnPos, kDepth_Button, options_btn_up_data, options_btn_dn_data, null, null, GUIButtonSoundType.Confirm);
		m_OptionsBtn.TouchPadding = new Vector2(20f, 20f);
		m_OptionsBtn.RefCam = guiCam;
		m_OptionsBtn.SetHidden(true);
		
		Vector2 fullversion_btn_pos = GameManager.instance.iPad ? new Vector2(0.9f, 0.8f) : new Vector2(0.885f, 0.775f);
		
		m_FullVersionBtn = NNAIGUI.AddTextLessButton("Button: Localized Full Version", base.gameObject, 
            sm_localized_btns, GUIButton.LabelStyle.NONE, GUIButton.PressedStyle.DEFAULT_PRESSED,
			Vector2.one, fullversion_btn_pos, kDepth_Button, m_LocalizedFullVersionData, m_LocalizedFullVersionData_P, null, null, GUIButtonSoundType.Confirm);
		m_FullVersionBtn.RefCam = guiCam;
		m_FullVersionBtn.SetHidden(true);
		
		m_GetMoreGamesBtn = NNAIGUI.AddTextLessButton("Button: Localized Get More Games", base.gameObject, 
            this.sm_localized_btns, GUIButton.LabelStyle.NONE, GUIButton.PressedStyle.DEFAULT_PRESSED,
			Vector2.one, MoreGamesBtnVP, kDepth_Button, m_LocalizedMoreGamesData, m_LocalizedMoreGamesData_P, null, null, GUIButtonSoundType.Confirm);
		m_GetMoreGamesBtn.RefCam = guiCam;
		m_GetMoreGamesBtn.SetHidden(true);
		
		m_PlayBtn = NNAIGUI.AddTextLessButton("Button: Localized Play", base.gameObject,
            this.sm_localized_btns, GUIButton.LabelStyle.NONE, GUIButton.PressedStyle.DEFAULT_PRESSED,
			Vector2.one, PlayBtnVP, kDepth_Button, m_LocalizedPlayData, m_LocalizedPlayData_P, null, null, GUIButtonSoundType.Confirm);
		m_PlayBtn.RefCam = guiCam;
		m_PlayBtn.SetHidden(true);
		
		m_ComicsBtn = NNAIGUI.AddTextLessButton("Button: Localized Comics", base.gameObject, 
            this.sm_localized_btns, GUIButton.LabelStyle.NONE, GUIButton.PressedStyle.DEFAULT_PRESSED,
			Vector2.one, ComicsBtnVP, kDepth_Button, m_LocalizedComicsData, m_LocalizedComicsData_P, null, null, GUIButtonSoundType.Confirm);
		m_ComicsBtn.RefCam = guiCam;
		m_ComicsBtn.SetHidden(true);

		// Created only when the restore sprite manager exists, under the same RF_IsSamsungBuild()
		// check.
		if (!NativeExtern.RF_IsSamsungBuild()) {
		    Vector2 restore_btn_vp = new Vector2(0.885f, 0.5f);
    		m_RestoreBtn = NNAIGUI.AddTextLessButton("Button: Localized Restore", base.gameObject, 
                this.sm_restore_btns, GUIButton.LabelStyle.NONE, GUIButton.PressedStyle.DEFAULT_PRESSED,
    			Vector2.one, restore_btn_vp, kDepth_Button, UIData.instance.GetLocalizedRestoreSheet(false), 
                UIData.instance.GetLocalizedRestoreSheet(true), null, null, GUIButtonSoundType.Confirm);
    		m_RestoreBtn.RefCam = guiCam;
    		m_RestoreBtn.SetHidden(true);
		}
		
		if (GameManager.hasDebugMenu) {
			// Placed at viewport (1, 1) with a top-right anchor, so the 40x40 touch area sits in
			// the screen's top-right corner.
			m_DebugBtn = NNAIGUI.AddTouchButton("Touch Button: Debug Menu", base.gameObject,
				Vector2.one, Vector2.one, kDepth_Button, new Vector2(40f, 40f), GUITouchButton.Anchor.TopRight);
			m_DebugBtn.SetHidden(true);
			m_DebugBtn.RefCam = guiCam;
		}
	}

    /// <summary>
    /// Reveals the buttons and ramps their alpha from 0 to 1 over time seconds with smoothstep
    /// easing, then does one-off setup that needs the buttons: the message receiver, an ad request,
    /// the controller grid and the controller state.
    /// </summary>
    private IEnumerator FadeButtonsIn(float time) {
		float step = 0f;
		// With time 0.25, rate is 4: at 60 fps step grows by about 0.067 a frame and reaches 1 in
		// about 15 frames; at step 0.5 the smoothstep, and so the alpha, is 0.5.
		float rate = 1f / time;
		float smoothStep = 0f;
		float alpha = 0f;
		
		m_PlayBtn.SetHidden(false);
		m_ComicsBtn.SetHidden(false);
		
		if (GameManager.HasGetMoreGamesButton) {
			m_GetMoreGamesBtn.SetHidden(false);
		}
		
		m_OptionsBtn.SetHidden(false); 
		m_GuyFoxTouchBtn.SetHidden(false);
		
		if (!NativeExtern.RF_IsSamsungBuild()) {
    		m_RestoreBtn.SetHidden(false);
		}
		
		if (!PlayerData.instance.FullVersion) {
			m_FullVersionBtn.SetHidden(false);
		}
		
		// Stops early when a touch skip sets m_InterruptedAnimation; a fade started after the skip
		// skips the loop entirely.
		while (step < 1f && !m_InterruptedAnimation) {
			step += Time.deltaTime * rate;
			smoothStep = Mathf.SmoothStep(0f, 1f, step);
			alpha = Mathf.Lerp(0f, 1f, smoothStep);
			
			m_PlayBtn.SetAlpha(alpha);
			m_ComicsBtn.SetAlpha(alpha);
			m_OptionsBtn.SetAlpha(alpha);
			m_FullVersionBtn.SetAlpha(alpha);
			m_GetMoreGamesBtn.SetAlpha(alpha);
			
			if (!NativeExtern.RF_IsSamsungBuild()) {
			    m_RestoreBtn.SetAlpha(alpha);
			}
			
			yield return null;
		}
		
		// Snaps every button to full alpha whether the loop finished or was cut short.
		m_PlayBtn.SetAlpha(1f);
		m_ComicsBtn.SetAlpha(1f);
		m_OptionsBtn.SetAlpha(1f);
		m_FullVersionBtn.SetAlpha(1f);
		m_GetMoreGamesBtn.SetAlpha(1f);
		
		if (!NativeExtern.RF_IsSamsungBuild()) {
		    m_RestoreBtn.SetAlpha(1f);
		}
		
		// Resets the sprite manager scales in case the bounce was cut short mid-curve.
		sm_main.transform.localScale = Vector3.one;
		sm_localized_btns.transform.localScale = Vector3.one;
		
		if (!NativeExtern.RF_IsSamsungBuild()) {
		    m_RestoreBtn.transform.localScale = Vector3.one;
		}
		
        // Created once and kept across scene loads by DontDestroyOnLoad, so later title loads skip
        // this block.
        if (GameManager.messageReciever == null) {
			GameManager.messageReciever = new GameObject("Message Reciever");
			GameManager.messageReciever.AddComponent<MessageReciever>();
			DontDestroyOnLoad(GameManager.messageReciever);
			NativeExtern.NotyfiMessageRecieverAdded();
		}
		
		if (!PlayerData.instance.FullVersion && !NativeExtern.RF_IsSamsungBuild()) {
			NativeExtern.AdManager_LaunchChartboostAd("Main Menu");
		}
		
		// The grid is built here, after the buttons are visible.
		MogaInit();
		
		if (GameManager.messageReciever != null) {
			if(AndroidNative.GetMogaConnectionState() == 0f) {
				GameManager.messageReciever.GetComponent<MessageReciever>().ChangeMogaControllerState("true");
			} else {
				GameManager.messageReciever.GetComponent<MessageReciever>().ChangeMogaControllerState("false");
			}
		} 
	}

    /// <summary>
    /// Runs until the component is destroyed (Unity's null check on this); while not paused and not
    /// in options it keeps at most 3 bursts in the list, waiting 1.25–2.1 seconds after each spawn
    /// and one frame otherwise.
    /// </summary>
    private IEnumerator LaunchFireworks() {
		m_StartedLaunchingFireworks = true;
		
		while (this != null) {
            // Don't launch new fireworks if we're in the options menu or paused
            if (!inOptionsMenu && !m_Paused) {
                // LIMIT FIREWORKS ON MAIN MENU!!!
                if (m_BurstEffects.Count < 3) {
                    // Bursts are children of the fireworks root under the main camera;
                    // DetonateBursts later gives each one its world position.
                    burstObj = new GameObject("Burst");
                    burstObj.transform.parent = m_BackgroundFireworks;
                    burstObj.transform.localRotation = Quaternion.identity;
                    burstObj.transform.localPosition = Vector3.zero;

                    MeshBurstEffect burstEffect = burstObj.AddComponent<MeshBurstEffect>();
                    burstEffect.Randomized = true;
                    m_BurstEffects.Add(burstEffect);

                    float delay = Random.Range(1.25f, 2.1f);
                    yield return new WaitForSeconds(delay); 

                    burstObj = null;
                }
			}
			yield return null;
		}
	}

    /// <summary>
    /// Animates the button groups and the player in. The scale curve for time 1 goes 0 → 1.25 at
    /// 0.25 s → 0.85 at 0.5 s → 1.05 at 0.75 s → 1 at 1 s, and the player flies from (ScreenSize.x,
    /// -ScreenSize.y) to PCLocalOffset with z held fixed.
    /// </summary>
    private IEnumerator BounceButtonsIn(float time) {
		AnimationCurve scale_curves = new AnimationCurve(
			new Keyframe(0f, 0f),
			new Keyframe(time * time_frame, 1.25f),
			new Keyframe(time * 0.5f, 0.85f),
			new Keyframe(time * 0.75f, 1.05f),
			new Keyframe(time, 1f)
		);
		
		AnimationCurve[] localposition_curves = new AnimationCurve[] {
			new AnimationCurve(
				new Keyframe(0f, GameManager.instance.ScreenSize.x),
				new Keyframe(time, PCLocalOffset.x)
			),
			
			new AnimationCurve(
				new Keyframe(0f, -GameManager.instance.ScreenSize.y),
				new Keyframe(time, PCLocalOffset.y)
			),
			
			new AnimationCurve(
				new Keyframe(0f, PCLocalOffset.z),
				new Keyframe(time, PCLocalOffset.z)
			)
		};
		
		AnimationClip bounceIn = new AnimationClip();
		bounceIn.name = "Button Bounce Effect";
		// Clips are built at runtime; the empty path targets the transform of whichever object
		// plays the clip, so one clip scales each sprite manager's whole group of buttons.
		bounceIn.SetCurve("", typeof(Transform), "localScale.x", scale_curves);
		bounceIn.SetCurve("", typeof(Transform), "localScale.y", scale_curves);
		
		AnimationClip flyIn = new AnimationClip();
		flyIn.name = "Fly In";
		
		flyIn.SetCurve(string.Empty, typeof(Transform), "localPosition.x", localposition_curves[0]);
		flyIn.SetCurve(string.Empty, typeof(Transform), "localPosition.y", localposition_curves[1]);
		flyIn.SetCurve(string.Empty, typeof(Transform), "localPosition.z", localposition_curves[2]);
		
		// Attach garbage animations to obj
		if (sm_main.animation == null) {
			sm_main.gameObject.AddComponent<Animation>();
		}
		
		if (sm_localized_btns.animation == null) {
			sm_localized_btns.gameObject.AddComponent<Animation>();
		}
		
		if (!NativeExtern.RF_IsSamsungBuild()) {
    		if (sm_restore_btns.animation == null) {
    			sm_restore_btns.gameObject.AddComponent<Animation>();
    		}
    		
    		sm_restore_btns.animation.AddClip(bounceIn, bounceIn.name);
    		sm_restore_btns.animation[bounceIn.name].blendMode = AnimationBlendMode.Blend;
    		
    		sm_restore_btns.animation.CrossFade(bounceIn.name);
		}
		
		sm_main.animation.AddClip(bounceIn, bounceIn.name);
		sm_localized_btns.animation.AddClip(bounceIn, bounceIn.name);
		
		sm_main.animation[bounceIn.name].blendMode = AnimationBlendMode.Blend;
		sm_localized_btns.animation[bounceIn.name].blendMode = AnimationBlendMode.Blend;
		
		sm_main.animation.CrossFade(bounceIn.name);
		sm_localized_btns.animation.CrossFade(bounceIn.name);
			
		pc.PlayAnimation(PlayerCharacter.Animations.TITLE_POSE, true);

		if (pc.animation == null) {
			pc.gameObject.AddComponent<Animation>();
		}

		// The fly-in runs through an Animation component on the player, added above if it has
		// none.
		pc.animation.AddClip(flyIn, flyIn.name);
		pc.animation[flyIn.name].blendMode = AnimationBlendMode.Blend;

		pc.animation.CrossFade(flyIn.name);
		
		if (!NativeExtern.RF_IsSamsungBuild()) {
            // Waits until every animation stops or a touch skip sets m_BounceFinished; the restore
            // sprite manager is only checked when it exists.
            while((sm_main.animation.isPlaying || sm_localized_btns.animation.isPlaying || sm_restore_btns.animation.isPlaying || pc.animation.isPlaying) && !m_BounceFinished) {
				yield return null;
			}
        } else {
            while((sm_main.animation.isPlaying || sm_localized_btns.animation.isPlaying || pc.animation.isPlaying) && !m_BounceFinished) {
				yield return null;
			}   
        }
		
		// Kick off endstates and destroy garbage animation components
		if (!NativeExtern.RF_IsSamsungBuild()) {
			sm_restore_btns.animation[bounceIn.name].time = time;
			sm_restore_btns.transform.localScale = Vector3.one;
			Destroy(sm_restore_btns.animation);
		}
		
		sm_main.animation[bounceIn.name].time = time;
		sm_localized_btns.animation[bounceIn.name].time = time;

		// Jumps the player clip to its end; unlike the sprite manager components, the player's
		// Animation is kept.
		pc.animation[flyIn.name].time = time;
		
		sm_main.transform.localScale = Vector3.one;
		sm_localized_btns.transform.localScale = Vector3.one;
		
		Destroy(sm_main.animation);
		Destroy(sm_localized_btns.animation);
		
		// Unlocks UpdateButtons and the interactive branch of Update.
		m_BounceFinished = true;
		
		UpdateRocket();
		
		if (!m_StartedLaunchingFireworks) {
			StartCoroutine(LaunchFireworks());
		}
	}

    /// <summary>
    /// Computes each particle animator's force once, pointing opposite the rocket's forward and
    /// scaled per axis by lossyScale × 20, and caches it; e.g. forward (0, 0, 1) at unit scale
    /// gives (0, 0, -20). Later calls find the cache filled and do nothing.
    /// </summary>
    private void UpdateRocket() {
		if (m_CachedRocketParticleForce == null || m_CachedRocketParticleForce.Length < 1) {
			m_CachedRocketParticleForce = new Vector3[m_RocketParticleAnimators.Length];
			
			Vector3 scale = m_Rocket.lossyScale * 20f;
			for (int i = 0; i < m_RocketParticleAnimators.Length; i++) {
				m_RocketParticleAnimators[i].force = Vector3.Scale(-m_Rocket.forward, scale);
                m_CachedRocketParticleForce[i] = m_RocketParticleAnimators[i].force;
			}
		}
	}
	#endregion
	
	#region Input Handling
	/// <summary>
	/// Controller navigation is skipped while options or either popup is open, so the grid does not
	/// act behind them.
	/// </summary>
	private void CheckMogaControllerInput() {
        if (!GameManager.UseMogaMenus() || inOptionsMenu || m_FullVersionConfirmation != null || MessageReciever.m_ControlsConnectedConfirmation != null) {
			return;
		}
		
		mogaMenu.CheckNavigation(); 
        // Either the A or the select button inside the time_frame window clicks the selected grid
        // item.
        if (AndroidNative.IsAButtonTimedPressed(true, time_frame) || AndroidNative.IsSelectButtonTimedPressed(true, time_frame)) {
			mogaMenu.Click();	
		}
	}

	/// <summary>
	/// Keeps the ad bar showing only for non-full-version players while suspendBar is false;
	/// otherwise it is suspended.
	/// </summary>
	private void updateBar() {
		if (!PlayerData.instance.FullVersion && !suspendBar) {
            NativeExtern.ResumeAdBar();
		} else {
            NativeExtern.SuspendAdBar();
        }
	}
	
	/// <summary>
	/// Order per frame: debug overlay, music check, ad bar flag, controller connection change, then
	/// the main block gated on no popups and no purchase in progress, and finally controller
	/// navigation.
	/// </summary>
	private void Update() {
		RenderOSD();
		
		if(MessageReciever.audioStayPaused == false) {
			SoundManager.instance.checkMusicPlaying();
		}
		
		// On builds where RF_IsSamsungBuild() returns true, the ad bar is suspended while options
		// are open.
		if (NativeExtern.RF_IsSamsungBuild()) {
			if (inOptionsMenu) {
				this.suspendBar = true;
			} else {
				this.suspendBar = false;
			}
		}
		
		// Handled once per change, then the flag is cleared. On connect the grid is rebuilt and
		// more games hidden; on disconnect the grid is released and more games shown, and comics
		// re-reads ComicsBtnVP, which depends on HasGetMoreGamesButton, on both paths.
		if(GameManager.mogaStatusChanged) {
			if(GameManager.mogaConnected) {
				ControllerSetInitialSelectedButton();
				if(GameManager.HasGetMoreGamesButton_Orig) {
					m_ComicsBtn.m_ViewportPosition = ComicsBtnVP;
					MogaInit();
					m_GetMoreGamesBtn.SetHidden(true);
				}
			} else {
				if(mogaMenu != null) {
					mogaMenu.Release();
				}
				if(GameManager.HasGetMoreGamesButton_Orig) {
					m_ComicsBtn.m_ViewportPosition = ComicsBtnVP;
					m_GetMoreGamesBtn.SetHidden(false);
				}
			}
			GameManager.mogaStatusChanged = false;
		}
		
		// Nothing below runs while the upgrade popup, the controls-connected popup or a purchase
		// is active.
		if (m_FullVersionConfirmation == null && MessageReciever.m_ControlsConnectedConfirmation == null && !GameManager.Purchasing) {
			if (!GameManager.mogaActiveDialog) {
				// Debug kills
				AndroidNative.IsBButtonTimedPressed(true, time_frame);
				AndroidNative.IsStartButtonTimedPressed(true, time_frame);
			}
			
			if (m_FullVersionBtn != null) {
				// Rechecked every frame so a completed purchase disables the upgrade button at
				// once.
				m_FullVersionBtn.SetEnabled(!PlayerData.instance.FullVersion);
			}
			
			// Starts the title sound once and releases it when finished; OnApplicationPause also
			// drops it.
			if (m_SFX_ui06 != null) {
				if (!m_SFX_ui06.has_started) {
					m_SFX_ui06.playSFX();
				} else if (m_SFX_ui06.finished) {
					m_SFX_ui06.stopSFX(true);
					m_SFX_ui06 = null;
				}
			}
				
			// First frame after the intro clip stops: the 0.25 s fade and the 1 s bounce start
			// together, and the else-if below waits for the bounce.
			if (!animationFinished) {
				if (!m_TitleModel.animation.isPlaying) {
					animationFinished = true;
					
					StartCoroutine(FadeButtonsIn(time_frame));
					StartCoroutine(BounceButtonsIn(1f));
				}
			} else if (m_BounceFinished) {
				if (m_FullVersionBtn != null) {
					// Hides the upgrade button once the full version is owned.
					m_FullVersionBtn.SetHidden(PlayerData.instance.FullVersion);
				}
				
				DetonateBursts();
                // Debug menu handling
				if (GameManager.hasDebugMenu) {
					// While the debug menu exists the whole Update ends here, including controller
					// input; a click on the debug button hides the player, opens the menu and
					// pauses effects.
					if (m_DebugMenu != null) {
						return;
					} else if (GUITouchButton.Clicked(m_DebugBtn)) {
						if (m_DebugMenu == null) {
							pc.TheTransform.localPosition = guyFoxOffScreenPosition;
							
							GameObject debug_menu = new GameObject("Debug Menu");
							m_DebugMenu = debug_menu.AddComponent<DebugMenu>();
							OnPause(true);
						}
						
						m_DebugBtn.SetHidden(true);
						
						return;
					}
					
					// Called every frame; OnPause ignores it unless the debug menu had paused
					// things.
					OnPause(false);
				}
				
				// Needed for the skip path: a touch before the intro ends skips BounceButtonsIn
				// entirely, so the fireworks loop is started from here instead.
				if (!m_StartedLaunchingFireworks ) {
					StartCoroutine(LaunchFireworks());
				}
				
				if (GameManager.hasDebugMenu) {
					m_DebugBtn.SetHidden(false);
				}

                // Handle OPTIONS close
				if (inOptionsMenu) {
					if (GameManager.hasDebugMenu) {
						m_DebugBtn.SetHidden(true);
					}
					
					if (optionsMenu != null) {
						if (!m_FinishedOptions) {
							return;
						}
						Destroy(optionsMenu.gameObject);
						optionsMenu = null;
						inOptionsMenu = false;
						m_PlayBtn.SetEnabled(true);
						m_ComicsBtn.SetEnabled(true);
						m_GuyFoxTouchBtn.SetEnabled(true);
						m_GetMoreGamesBtn.SetEnabled(true);
						if (!NativeExtern.RF_IsSamsungBuild()) {
						    m_RestoreBtn.SetEnabled(true);
						}
						
						StartCoroutine(Util.DelayUntilActive(m_OptionsBtn));
						guiCam.cullingMask |= (1 << (Layer.PlayerModel & 31)) | (1 << (Layer.PlayerAscending & 31)) | (1 << (Layer.PlayerDescending & 31));
						pc.TheTransform.localPosition = PCLocalOffset;
					}
				}
				
				UpdateButtons();
			}
			
			// Skip initial title model animation
			if (m_TitleModel.animation.isPlaying && m_TitleModel.animation["Main Intro"].weight > 0f || !m_BounceFinished) {
				foreach (Touch touch in Input.touches) {
					if (touch.phase == TouchPhase.Ended) {
						pc.TheTransform.localPosition = PCLocalOffset;
						
						// Skip title intro animation
						m_TitleModel.animation["Main Intro"].time = 48f;
						m_InterruptedAnimation = true;
						// Setting both flags ends BounceButtonsIn's wait and makes Update move on
						// to the interactive branch.
						m_BounceFinished = true;
						animationFinished = true;
						
						// This fade sees m_InterruptedAnimation already set, so it snaps the
						// buttons to full alpha and runs its one-off setup.
						StartCoroutine(FadeButtonsIn(time_frame));
						UpdateRocket();
					}
				}
			}
			
			UpdateAccelerometer();
			// UpdateButtons returns at once until m_BounceFinished, so before the bounce this call
			// does nothing.
			UpdateButtons();
		}
		
		CheckMogaControllerInput();
	}

    /// <summary>
    /// Reads tilt from the gyro or the accelerometer and scales each sign separately. For example,
    /// raw vAxis -0.5 gives -0.5 with the full version (vRange.x -1) and -0.082 without
    /// (LO_VRANGE_LITE), and raw hAxis 0.5 gives 0.3.
    /// </summary>
    private void UpdateAccelerometer() {
		if (PlayerData.instance.UseGyro) {
			Vector3 accel = GameManager.instance.GetGyroAcceleration();
			hAxis = accel.x;
			vAxis = accel.y;
		} else {
			hAxis = Input.acceleration.x;
			vAxis = Input.acceleration.y;
		}
		
		if (vAxis < 0f) {
			if (!PlayerData.instance.FullVersion) {
				vAxis = Title3D.LO_VRANGE_LITE * Mathf.Abs(vAxis);
			} else {
				vAxis = vRange.x * Mathf.Abs(vAxis);
			}
		} else {
			vAxis = vRange.y * Mathf.Abs(vAxis);
		}
		
		if (hAxis < 0f) {
			hAxis = hRange.x * Mathf.Abs(hAxis);
		} else {
			hAxis = hRange.y * Mathf.Abs(hAxis);
		}
		
		// The gyro path skips the stored accelerometer offset; both paths apply sensitivity and
		// the ControlSet sign or scale.
		if (PlayerData.instance.UseGyro) {
			x_move = vAxis * GameManager.instance.accel_x_sensitivity * GameManager.instance.ControlSet.x;
			z_move = -(hAxis * GameManager.instance.accel_z_sensitivity) * GameManager.instance.ControlSet.y;
		} else {
			x_move = ((vAxis - GameManager.instance.accelOffset.x) * GameManager.instance.accel_x_sensitivity) * GameManager.instance.ControlSet.x;
			z_move = -((hAxis - GameManager.instance.accelOffset.y) * GameManager.instance.accel_z_sensitivity) * GameManager.instance.ControlSet.y;
		}
		
		// Exponential smoothing with 10% new value: a steady x_move of 1 from 0 gives 0.1, 0.19,
		// 0.271 and so on towards 1.
		x_move2 = x_move * 0.1f + x_move2 * 0.9f;
		z_move2 = z_move * 0.1f + z_move2 * 0.9f;
	}
	
	private void LateUpdate() {
	}
	
	/// <summary>
	/// Fires each live burst that is neither detonated nor detonating at a random point near a
	/// screen edge, and drops destroyed entries.
	/// </summary>
	private void DetonateBursts() {
		for (int i = 0; i < m_BurstEffects.Count; i++) {
			MeshBurstEffect burstEffect = m_BurstEffects[i];
			if (m_BurstEffects[i] != null) {
				if (!m_BurstEffects[i].detonated) {
					if (!m_BurstEffects[i].isDetonating()) {
						// Each axis picks one of two edge bands; Random.Range(0, 10) returns 0–9,
						// so % 2 picks either band with equal odds.
						float[] x_percentage = new float[]{
							Random.Range(0.05f, 0.2197f),// Left Edge
							Random.Range(0.8281f, 0.95f),// Right Edge
						};
						
						float[] y_percentage = new float[]{
							Random.Range(0.05f, 0.3034f),// Bottom Edge
							Random.Range(0.7018f, 0.95f),// Top Edge
						};
						
						float xScreen = x_percentage[Random.Range(0, 10) % 2] * GameManager.instance.ScreenSize.x;
						float yScreen = y_percentage[Random.Range(0, 10) % 2] * GameManager.instance.ScreenSize.y;
						// Distance from the main camera for ScreenToWorldPoint, so bursts appear
						// 100–225 units deep.
						float zCoord = Random.Range(100f, 225f);
						Vector3 particlePos = Camera.mainCamera.ScreenToWorldPoint(new Vector3(xScreen, yScreen, zCoord));
						
						burstEffect.transform.position = particlePos;
						burstEffect.transform.rotation = Quaternion.Euler(Title3D.DEFAULT_ROT_X, 0f, 0f);
						
						m_BurstEffects[i].detonate();
					}
				}
			} else {
				// Removing at i shifts the next entry into slot i, which the loop then passes over
				// until the next call.
				m_BurstEffects.RemoveAt(i);
			}
		}
	}
	#endregion
	
	/// <summary>
	/// Position used to hide the player when a level load or the debug menu starts.
	/// </summary>
	public UnityEngine.Vector3 guyFoxOffScreenPosition = new UnityEngine.Vector3(0f, -1000f, -500f);
	public UnityEngine.Vector3 guyFoxExpectedPositionFull;
	public UnityEngine.Vector3 guyFoxExpectedPositionLite;
	private UnityEngine.Vector3 guyFoxExpectedScale;
	/// <summary>
	/// Applied at startup and whenever UpdateButtons finds the player out of the title pose.
	/// </summary>
	private UnityEngine.Quaternion guyFoxExpectedRotation = UnityEngine.Quaternion.Euler(-45f, 30f, 0f);
	public readonly UnityEngine.Vector3 DefaultSMRotation = UnityEngine.Vector3.zero;

	/// <summary>
	/// Called by the popup through the method name stored in ReturnFunc, so that string must match
	/// this name. A true result starts the upgrade purchase, and clearing the popup field reopens
	/// Update's main block.
	/// </summary>
	private void FullVersionPopupDidFinish(bool result) {
		if (!PlayerData.instance.FullVersion) {
            NativeExtern.ResumeAdBar();
		}
		
		if (result) {
			GameManager.instance.PurchaseUpgrade();
			NativeExtern.Flurry_LogEventWithParam("Full Version Pressed", "Screen", "Title");
		}
		
		OnPause(false);
		m_FullVersionConfirmation = null;
		
		ControllerSetInitialSelectedButton();
	}
	
	#region Buttons
	/// <summary>
	/// Only one of options, upgrade or more games is handled per frame through the else-if chain;
	/// the final else handles comics, restore and the held-play feedback.
	/// </summary>
	private void UpdateButtons() {
		if (!m_BounceFinished) {
			return;
		}
		
		if (GUIButton.Clicked(m_OptionsBtn)) {
			// Opens options only if none is open; the other buttons are disabled until the
			// FinishedOptions setter re-enables them.
			if (!this.inOptionsMenu && this.optionsMenu == null) {
				this.inOptionsMenu = true;
				if (Title3D.firstPlay) {
					NativeExtern.StartLevelSelect();
					Title3D.firstPlay = false;
				}
				this.optionsMenu = new GameObject("Options Menu").AddComponent<OptionsMenu>();
				optionsMenu.inGame = false;
				this.optionsMenu.guiCam = this.guiCam;
				m_FinishedOptions = false;
				m_PlayBtn.SetEnabled(false);
				m_ComicsBtn.SetEnabled(false);
				m_GuyFoxTouchBtn.SetEnabled(false);
				m_GetMoreGamesBtn.SetEnabled(false);
				if (!NativeExtern.RF_IsSamsungBuild()) {
				    m_RestoreBtn.SetEnabled(false);
				}
			}
		} else if (GUIButton.Clicked(m_FullVersionBtn)) {
			if (m_FullVersionConfirmation == null) {
				if (Title3D.firstPlay) {
					NativeExtern.StartLevelSelect();
					Title3D.firstPlay = false;
				}
				
				m_FullVersionConfirmation = (new GameObject("Popup: Upgrade").AddComponent<EnhancedPopup>() as EnhancedPopup);
				m_FullVersionConfirmation.Style = PopupLayout.UPGRADE;
				m_FullVersionConfirmation.BGSize = new Vector2(450f, 350f);
				m_FullVersionConfirmation.Parent = this;
				m_FullVersionConfirmation.ReturnFunc = "FullVersionPopupDidFinish";
				// Pauses the rocket particles and background scroll while the popup is up;
				// FullVersionPopupDidFinish resumes them.
				OnPause(true);
			}
		} else if (GUIButton.Clicked(m_GetMoreGamesBtn)) {
            NativeExtern.AdManager_LaunchMoreGames("more_games");
		} else {
			// Reads as: intro not finished, or neither play nor guy fox is pressed or held. In
			// that case comics or restore may fire or the feedback is undone; otherwise play is
			// held.
			if (!animationFinished || !GUIButton.PressedOrHeld(m_PlayBtn) && !GUITouchButton.PressedOrHeld(m_GuyFoxTouchBtn)) {
				if (GUIButton.Clicked(m_ComicsBtn)) {
                    SoundManager.instance.stopAllAudio();
					NativeExtern.Comics_DoShow();
				} else if (!NativeExtern.RF_IsSamsungBuild() && GUIButton.Clicked(m_RestoreBtn)) {
					NativeExtern.IAP_SyncPurchaseData();
				} else if (m_PlayFeedbackEnabled) {
					m_PlayFeedbackEnabled = false;
					// Restores the cached forces and scroll rate once when the hold ends.
					for (int i = 0; i < m_CachedRocketParticleForce.Length; i++) {
						m_RocketParticleAnimators[i].force = m_CachedRocketParticleForce[i];
					}
					m_TitleBGScroll.uvAnimationRate = m_CachedBGScrollSpeed;
				}
			} else {
				if (!m_PlayFeedbackEnabled) {
					m_PlayFeedbackEnabled = true;
					
					// Holding play multiplies rocket force and scroll rate by 4 and spins the
					// rocket 45 degrees per second about its local z axis.
					for (int i = 0; i < m_CachedRocketParticleForce.Length; i++) {
						m_RocketParticleAnimators[i].force = m_CachedRocketParticleForce[i] * Title3D.SPEED_UP_FACTOR;
					}
					
					if (m_TitleBGScroll != null) {
						// The rate is cached just before scaling so release restores the value in
						// use at press time.
						m_CachedBGScrollSpeed = m_TitleBGScroll.uvAnimationRate;
						m_TitleBGScroll.uvAnimationRate = m_CachedBGScrollSpeed * Title3D.SPEED_UP_FACTOR;
					}
				}
				
				m_Rocket.Rotate(0f, 0f, 45f * Time.deltaTime);
			}
		}

		// Puts the player back into the title pose and rotation if anything else changed its
		// animation.
		if (pc != null && pc.CurrentAnimation != PlayerCharacter.Animations.TITLE_POSE) {
			pc.TheTransform.localRotation = guyFoxExpectedRotation;
			pc.PlayAnimation(PlayerCharacter.Animations.TITLE_POSE);
		}
		
		if (GameManager.UseMogaMenus()) {
			if (AndroidNative.IsStartButtonTimedPressed(true, time_frame)) {
				string stage_to_load = string.Empty;

				// Picks the last UNLOCKED stage in the highest unlocked world; the loop keeps
				// overwriting, so for statuses [UNLOCKED, UNLOCKED, LOCKED] stage 1 wins.
				for (int i = 0; i < GameManager.instance.Worlds[GameManager.instance.GlobalGameData.MaxWorldsUnlocked].NumStages; i++) {
					if (GameManager.instance.Worlds[GameManager.instance.GlobalGameData.MaxWorldsUnlocked].Stages[i].Status == StageStatus.UNLOCKED) {
						stage_to_load = GameManager.instance.Worlds[GameManager.instance.GlobalGameData.MaxWorldsUnlocked].Stages[i].Id;
					}
				}
				
				if (stage_to_load != string.Empty) {
          			// Closes any open upgrade popup through the same finish path before leaving
          			// the scene.
          			if (m_FullVersionConfirmation) {
            			m_FullVersionConfirmation.FinishPopup();
            			FullVersionPopupDidFinish(false);
          			}
          
					pc.TheTransform.localPosition = guyFoxOffScreenPosition;
					guiCam.enabled = false;
					pc = null;
					NativeExtern.NUSDK_AlertWindowEligible(0);
					NativeExtern.SuspendAdBar();
					this.suspendBar = true;
					MessageReciever.LoadedLevelID = stage_to_load;
					GameManager.instance.Load(1, stage_to_load);
				} else {
					// With no unlocked stage, Start acts like a click on the selected grid item.
					mogaMenu.Click();	
				}
			}
		}

		if (animationFinished && !m_playPressed) {
			if (GUIButton.Clicked(m_PlayBtn) || GUITouchButton.Clicked(m_GuyFoxTouchBtn) || Input.GetKeyUp(KeyCode.P)) {
				// A play press is accepted only while the player's animation is not playing;
				// m_playPressed then blocks repeats.
				if (pc == null || pc.animation == null || !pc.animation.isPlaying) {
					m_playPressed = true;
					pc.TheTransform.localPosition = guyFoxOffScreenPosition;
					guiCam.enabled = false;
					
					pc = null;
					
					NativeExtern.NUSDK_AlertWindowEligible(0);
					GameManager.instance.Load(1, 2);
				}
			}
		}
		
		// While the controls-connected popup is up, back and B must not quit the app.
		if (MessageReciever.m_ControlsConnectedConfirmation != null) {
			return;
		}
		
		if (GameManager.UseMogaMenus()) {
			// && binds tighter, so B quits on its own and the back button needs m_BounceFinished,
			// which is already true past this method's first check.
			if (AndroidNative.IsBButtonTimedPressed(true, time_frame) || AndroidNative.IsBackButtonPressed() && m_BounceFinished) {
				Application.Quit();
			}
		} else {
			if (AndroidNative.IsBackButtonPressed() && m_BounceFinished) {
				Application.Quit();
			}
		}
	}
	#endregion
	#region Paid version updates
	/// <summary>
	/// Re-applies the version-dependent offset and scale, for use after the full version is bought.
	/// </summary>
	public void UpdatePCTransformForFullVersion() {
		pc.TheTransform.localPosition = PCLocalOffset;
		pc.TheTransform.localScale = PCLocalScale;
	}
	
	/// <summary>
	/// Re-reads each viewport property so the buttons move to the layout for the current version.
	/// </summary>
	public void UpdateBtnPositionForFullVersion() {
		m_PlayBtn.m_ViewportPosition = PlayBtnVP;
		m_ComicsBtn.m_ViewportPosition = ComicsBtnVP;
		m_GuyFoxTouchBtn.m_ViewportPosition = PlayFoxBtnVP;
		m_GetMoreGamesBtn.m_ViewportPosition = MoreGamesBtnVP;
	}
	
	/// <summary>
	/// Changes the model's world y and the main camera's field of view by version; x and z keep
	/// their values.
	/// </summary>
	public void UpdateModelForFullVersion() {
		Vector3 model_pos = m_TitleModel.transform.position;
		
		if (PlayerData.instance.FullVersion) {
			model_pos.y = GameManager.instance.iPad ? 0.4f : 0.4f;
			Camera.main.fov = 32f;
		} else {
            model_pos.y = 0.45f;
            Camera.main.fov = GameManager.instance.iPad ? 35f : 37f;
		}
		
		m_TitleModel.transform.position = model_pos;
	}
	#endregion
	
	#region Debug/UI
	/// <summary>
	/// Returns the bracketed name of the state with the greatest positive weight, "[NOTHING]" if
	/// none has weight, or "N/A" without a title model; ties keep the first state found.
	/// </summary>
	private string GetAnimationPlaying() {
		if (m_TitleModel != null) {
			float greatest_weight = -1f;
			string anim_name = "NOTHING";
			
			foreach (AnimationState state in m_TitleModel.animation ) {
				if (state.weight > 0f && state.weight > greatest_weight) {
					greatest_weight = state.weight;
					anim_name = state.name;
				}
			}
			
			return string.Format("[{0}]", anim_name);
		}
		
		return "N/A";
	}
	
	private void RenderOSD() {
		if (PlayerData.instance.ShowingMenuDebug) {
			string device = string.Format("{0}x{1}", GameManager.instance.ScreenSize.x, GameManager.instance.ScreenSize.y);

			if (GameManager.instance.iPhone4) {
				device += "[iPhone4]";
			} else if (GameManager.instance.iPhone) {
				device += "[iPhone]";
			} else if (GameManager.instance.iPhone5) {
				device += "[iPhone5]";
			} else {
				// Catch-all tag when none of the phone flags is set.
				device += "[iPad]";
			}
			
			int yOffset = 1;
			NNAIGUI.DrawOSDString(GameManager.instance.ScreenSize.x * 0.5f, device, new Vector2(60f, 15f * yOffset++), Color.white);
			
			float raw_x = 0f;
			float raw_y = 0f;
			// Shows raw readings (R) beside the scaled axis values (A) from UpdateAccelerometer;
			// the gyro branch also prints the device attitude and the corrected vector.
			if (!PlayerData.instance.UseGyro || !Input.isGyroAvailable) {
				raw_x = Input.acceleration.x;
				raw_y = Input.acceleration.y;
				
				NNAIGUI.DrawOSDString(GameManager.instance.ScreenSize.x - 60f,
					string.Format("hAxis:[R:{0:f4}][A:{1:f4}]", 
					raw_x.ToString("f4").PadLeft(7, ' '), hAxis.ToString("f4").PadLeft(7, ' ')), new Vector2(60f, 15f * yOffset++), Color.green);
				NNAIGUI.DrawOSDString(GameManager.instance.ScreenSize.x - 60f,
					string.Format("vAxis:[R:{0:f4}][A:{1:f4}]", 
					raw_y.ToString("f4").PadLeft(7, ' '), vAxis.ToString("f4").PadLeft(7, ' ')), new Vector2(60f, 15f * yOffset++), Color.green);
			} else {
				Vector3 test_accel = GameManager.instance.GetGyroAcceleration();
				raw_x = test_accel.x;
				raw_y = test_accel.y;
				
				NNAIGUI.DrawOSDString(GameManager.instance.ScreenSize.x - 60f, "GYRO.attitude [dev]: " + GameManager.instance.Gyro.attitude.eulerAngles.ToString("f3"), new Vector2(60f, 15f * yOffset++), Color.magenta);
				NNAIGUI.DrawOSDString(GameManager.instance.ScreenSize.x - 60f, "GYRO.attitude [cor]: " + GameManager.instance.GetGyroAcceleration().ToString("f3"), new Vector2(60f, 15f * yOffset++), Color.magenta);
				
				NNAIGUI.DrawOSDString(GameManager.instance.ScreenSize.x - 60f,
					string.Format("hAxis:[R:{0:f4}][A:{1:f4}]", 
					raw_x.ToString("f4").PadLeft(7, ' '), hAxis.ToString("f4").PadLeft(7, ' ')), new Vector2(60f, 15f * yOffset++), Color.magenta);
				NNAIGUI.DrawOSDString(GameManager.instance.ScreenSize.x - 60f,
					string.Format("vAxis:[R:{0:f4}][A:{1:f4}]", 
					raw_y.ToString("f4").PadLeft(7, ' '), vAxis.ToString("f4").PadLeft(7, ' ')), new Vector2(60f, 15f * yOffset++), Color.magenta);
			}
			
			NNAIGUI.DrawOSDString(GameManager.instance.ScreenSize.x * 0.5f, string.Format("X:{0} Y:{1} ({2})", GameManager.instance.ControlSet.x, GameManager.instance.ControlSet.y, OptionSettings.instance.GameControls), new Vector2(60f, 15f * yOffset++), Color.cyan);
		}
	}
	#endregion
	
	#region PlayHaven Monetization handling
	/// <summary>
	/// Static reward callback: "daily_foxfire" adds amount to foxfire, "bigger_flower_reward" sets
	/// a flag on the current stage and ignores amount, and any other name is only logged.
	/// </summary>
	public static void OnPlayHavenRewardGiven(string name, int amount){
		Debug.Log("Reward Title Given! " + name + "X" + amount);
		if(name == "daily_foxfire") {
			PlayerData.instance.modifyFoxfire(amount);
		}
		
		if(name == "bigger_flower_reward")
		{
			GameManager.instance.current_stage.bigger_flowerockets = true;
		}
	}
	#endregion
}
