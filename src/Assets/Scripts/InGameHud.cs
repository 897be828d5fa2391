using LiftOff.Defs;
using System.Collections;
using UnityEngine;
using Defs = LiftOff.Defs;

public class InGameHud : MonoBehaviour {
    private const float BOUNCE_TIME = 3.5f;
    private const int kHudFontIndex = 4;
    private const float HEADER_FONT_SIZE = 5f;

    #region MEMBERS
    public Camera guiCam;
    private static float kDepth_GUI = -10f;

    private GUIButton m_HUDDiveButton;
    public GUIButton HUDDiveButton { get { return m_HUDDiveButton; } }
    private GUIButton m_HUDPauseButton;
    public GUIButton HUDPauseButton { get { return m_HUDPauseButton; } }

    private bool m_ShowObjectiveCountText = true;
    private Sprite m_HUDObjectiveIcon;
    private Vector3 m_HUDObjectiveIconOffset;
    private Vector2[] m_ObjectivesData;

    public SpriteManager sm_dim;
    public GUIButton m_SkipCutsceneButton, m_BuyCutsceneButton;
    private float m_elapsedTime;
    private bool m_DiveReady = true;

    private Sprite m_CutsceneDim;

    private FlowerPanel m_HUDObjectivesPanel, m_HUDSecondChancePanel;

    private string m_ObjectiveString = string.Empty;
    private bool m_ShowHUDText;
    private string m_ObjectiveParams;
    private int m_ObjectiveCount;
    private string m_ObjectiveText;
    #endregion

    #region ACCESSORS
    public string ObjectiveString { get { return m_ObjectiveString.ToUpper(); } }

    // state
    public bool DonePause {
        get { return m_DonePause; }
        set {
            if (value && m_DonePause != value) {
                // we are resuming the game, set color to full
                m_SpriteColor.a = 1f;
            }
            m_DonePause = value;
        }
    }
    #endregion

    #region SHORTCUTS
    public GameStage CGameStage { get { return GameManager.instance.current_stage; } }
    public PlayerCharacter CPlayer { get { return GameManager.instance.current_stage.pc; } }
    #endregion

    #region FADING
    public Color m_SpriteColor = new Color(1f, 1f, 1f, 0f);
    private readonly float[][] aScales = new float[][] {
        new float[] { 0f, 1f },
        new float[] { 1f, 1f },
        new float[] { 1f, 1f },
        new float[] { 1f, 1.025f },
        new float[] { 1.025f, 0f }
    };
    #endregion

    public SpriteManager sm_main, sm_cutscene_skip, sm_cutscene_buy;

    private bool m_DiveIsPressed = false;
    private bool m_DiveWasPressed = false;
    private bool m_DivePressedOrHeld = false;

    private bool m_FadedInHUD = false;
    private bool m_DidShowObjectives = false;
    private bool m_DidShowSecondChance = false;

    private bool m_DiveOn = false;
    private bool m_StopDiving = false;

    private float alt_height;

    public bool m_DonePause = false;
    public bool Paused { get { return m_Paused; } }
    private bool m_Paused = false;
    public void OnPause(bool pStatus) {
        if (m_Paused != pStatus) {

            Animation[] animations = GetComponentsInChildren<Animation>();
            foreach (Animation a in animations) {
                foreach (AnimationState s in a) {
                    s.speed = pStatus ? 0 : 1;
                }
            }
            m_Paused = pStatus;
        }
    }
    #region diving

    public PauseMenu pauseMenu;

    private ShadowedTextMesh m_ObjectivesSTM;
    private ShadowedTextMesh m_SecondChanceSTM;
    private ShadowedTextMesh m_ObjectivesCountSTM;

    private bool m_Diving = false;
    private bool m_FinishedSetup = false;

    private bool m_HUDHidden = false;
    private bool m_WaitForRelease;

    // used for native touch dive behavior
    private int currentFingerId1 = -1, currentFingerId2 = -1;
    private Vector3 pTouch1 = Vector3.zero;
    private Vector3 pTouch2 = Vector3.zero;
    private Vector3 currentTouch = Vector3.zero;
    private Vector3 previousTouch = Vector3.zero;
    private float pTouchDist;
    private bool _touched;
    private bool _held;
    private bool _translating;
    private bool _rotating;
    private bool _translating_height;

    // debug
    private SFX skipCutsceneSFX;
    private bool m_DebugSkipCutscene = false;
    private int m_DebugAction = -1;
    private bool m_DebugSet = false;

    #endregion

    #region METHODS
    public void StartDiveCooldown() {
        if (m_HUDDiveButton != null) {
            m_HUDDiveButton.Untouch();
        }
        if (m_DiveReady) {
            m_DiveReady = false;
            StartCoroutine(DoDiveCooldown(0.5f));
        }
    }

    private IEnumerator DoDiveCooldown(float time) {
        yield return new WaitForSeconds(time);
        m_DiveReady = true;
    }

    public void ShowCutsceneDim(bool state) {
        if (m_CutsceneDim == null || sm_dim == null) { return; }

        if (state && m_CutsceneDim.hidden) {
            sm_dim.ShowSprite(m_CutsceneDim);
        } else if (!m_CutsceneDim.hidden) {
            sm_dim.HideSprite(m_CutsceneDim);
        }
    }

    public void HideUI() {
        if (m_HUDPauseButton != null) {
            m_HUDPauseButton.SetHidden(true);
        }
        if (m_HUDDiveButton != null) {
            m_HUDDiveButton.SetHidden(true);
        }
        if (m_HUDObjectiveIcon != null) {
            m_HUDObjectiveIcon.hidden = true;
        }
        if (m_ObjectivesCountSTM != null) {
            m_ObjectivesCountSTM.Hide();
        }
        m_ShowObjectiveCountText = false;
    }

    public void ShowUI() {
        if (m_HUDPauseButton != null) {
            m_HUDPauseButton.SetHidden(false);
        }
        if (m_HUDDiveButton != null) {
            m_HUDDiveButton.SetHidden(false);
        }
        if (m_HUDObjectiveIcon != null) {
            m_HUDObjectiveIcon.hidden = false;
        }
        if (m_ObjectivesCountSTM != null) {
            m_ObjectivesCountSTM.Show();
        }
        m_ShowObjectiveCountText = true;
    }

    void Awake() {
        m_DiveIsPressed = false;
        m_DiveWasPressed = false;
    }

    IEnumerator BounceButtonsIn(float time) {
        AnimationCurve scale_curves = new AnimationCurve(new Keyframe(0, 1.0f),
                                                          new Keyframe(time * 0.25f, 1.05f),
                                                          new Keyframe(time * 0.50f, 0.95f),
                                                          new Keyframe(time * 0.75f, 1.03f),
                                                          new Keyframe(time * 1.00f, 1.00f));

        AnimationClip bounceIn = new AnimationClip();
        bounceIn.name = "Button Bounce Effect";
        bounceIn.SetCurve(string.Empty, typeof(Transform), "localScale.x", scale_curves);
        bounceIn.SetCurve(string.Empty, typeof(Transform), "localScale.y", scale_curves);

        AnimationCurve scale_curves_z = new AnimationCurve(new Keyframe(0, 1.0f),
                                                            new Keyframe(time * 0.25f, 1f),
                                                            new Keyframe(time * 0.50f, 1f),
                                                            new Keyframe(time * 0.75f, 1f),
                                                            new Keyframe(time * 1.00f, 1.00f));
        bounceIn.SetCurve(string.Empty, typeof(Transform), "localScale.z", scale_curves_z);

        if (sm_cutscene_buy.animation == null) {
            sm_cutscene_buy.gameObject.AddComponent<Animation>();
        }
        sm_cutscene_buy.animation.AddClip(bounceIn, bounceIn.name);
        sm_cutscene_buy.animation[bounceIn.name].blendMode = AnimationBlendMode.Blend;
        sm_cutscene_buy.animation.CrossFade(bounceIn.name);

        while (sm_cutscene_buy.animation.isPlaying) {
            yield return null;
        }
        sm_cutscene_buy.animation[bounceIn.name].time = time;
        sm_cutscene_buy.transform.localScale = Vector3.one;
        Destroy(sm_cutscene_buy.animation);
    }

    void Start() {
        Camera.mainCamera.cullingMask = ~((1 << Layer.Gui) | (1 << Layer.Cutscene));

        transform.position = Vector3.zero;

        if (guiCam == null) {
            guiCam = NNAIGUI.CreateGUICamera("HUD");
        }

        guiCam.depth = NNAIGUI.GetMaxCameraDepth() + 2;

        guiCam.transform.parent = transform;

        NNAIGUI.SetGUICameraPosition(guiCam);

        if (sm_main == null) {
            sm_main = NNAIGUI.CreateSpriteManager("SM: Hud", "lo_ui_menus_sprite", gameObject, "LiftOff/Sprite/VertexColorBlend", 3003);
        }
        if (sm_cutscene_skip == null) {
            sm_cutscene_skip = NNAIGUI.CreateSpriteManager("SM: Cutscene Skip", "lo_ui_menus_sprite", gameObject, "LiftOff/Sprite/Simple", 3004);
        }

        if (sm_cutscene_buy == null) {

            if (NativeExtern.RF_IsSamsungBuild()) {
                sm_cutscene_buy = NNAIGUI.CreateSpriteManager("SM: Localized Buttons", "lo_ui_localized_fullversion", gameObject, "LiftOff/Sprite/VertexColorBlend", 3000);
            } else {
				sm_cutscene_buy = NNAIGUI.CreateSpriteManager("SM: Localized Buttons", "lo_ui_localized_noads", gameObject, "LiftOff/Sprite/VertexColorBlend", 3000);
            }
        }
        if (sm_dim == null) {
            sm_dim = NNAIGUI.CreateSpriteManager("SM: Dim Layer", "lo_ui_menus_sprite", gameObject, "LiftOff/Sprite/VertexColorBlend", 3000);
            sm_dim.gameObject.layer = Layer.Cutscene;
        }

        SetObjectivesText();

        m_HUDObjectiveIconOffset = new Vector3((-GameManager.instance.ScreenSize.x / 2.0f) + ((m_ObjectivesData[1].x * 0.5f) + 4f), // Screen left edge (ScreenSize.x/2) + width ofico/2 + distance from left of screen
                                                (-GameManager.instance.HalfScreenSize.y) + (m_ObjectivesData[1].y * 0.5f + 4f), // Screen bottom edge + height/2 + distance from bottom 
                                                kDepth_GUI);
        float ar_fix = 1.0f;

        if (!GameManager.instance.iPhoneAspect) {
            ar_fix = (float)Screen.width / GameManager.instance.ScreenSize.x * GameManager.instance.ScreenSize.y / (float)Screen.height;
            m_HUDObjectiveIconOffset.x += 15f;
            m_HUDObjectiveIconOffset.x *= ar_fix;
        }

        m_HUDObjectiveIcon = NNAIGUI.AddSprite("Objectives Icon", sm_main, gameObject, m_ObjectivesData, new Vector3(Screen.width, Screen.height, kDepth_GUI));
        m_HUDObjectiveIcon.SetColor(new Color(1f, 1f, 1f, 0f));
        sm_main.HideSprite(m_HUDObjectiveIcon);

        Vector3 ObjPos = new Vector3((-GameManager.instance.ScreenSize.x / 2.0f) + m_ObjectivesData[1].x, // Screen left edge (ScreenSize.x/2) + distance from left of screen
                                                    (-GameManager.instance.ScreenSize.y / 2.0f) + (m_ObjectivesData[1].y * 0.5f), // Screen bottom edge + height/2 + distance from bottom 
                                                    0f);
        if (!GameManager.instance.iPhoneAspect) {
            ObjPos.x += 15f;
            ObjPos.x *= ar_fix;
        }

        m_ObjectivesCountSTM = ShadowedTextMesh.Create("Objectives", GlobalDefines.SINGLE_SLEEVE_MESH, "X ", transform, 6f, Color.white, Color.black, TextAnchor.MiddleLeft);
        m_ObjectivesCountSTM.Position = ShadowedTextMesh.FarFarAway;
        m_ObjectivesCountSTM.Hide();
        m_ObjectivesCountSTM.Position = ObjPos;

        #region CONTROLS
        Vector2[] pression_up = UIData.instance.ShellTexData("pause_up_hud"),
                        pression_down = UIData.instance.ShellTexData("pause_down_hud");

        Vector2 PauseOffset = new Vector2((1f + (pression_up[1].x / 2.0f)) / GameManager.instance.ScreenSize.x,
                                            1f - ((1f + (pression_up[1].y / 2.0f)) / GameManager.instance.ScreenSize.y));

        m_HUDPauseButton = NNAIGUI.AddTextLessButton("Button: Pause", gameObject, sm_main,
                                                    GUIButton.LabelStyle.NONE, GUIButton.PressedStyle.DEFAULT_PRESSED,
                                                    Vector2.one, PauseOffset, kDepth_GUI, pression_up, pression_down, null, null, GUIButtonSoundType.Confirm);
        m_HUDPauseButton.RefCam = guiCam;
        m_HUDPauseButton.SetHidden(true);


        #endregion

        //Add Dive Button
        Vector2[] dive_up = UIData.instance.ShellTexData("dive_up_hud"),
                        dive_down = UIData.instance.ShellTexData("dive_down_hud");

		Vector2 DiveOffset = new Vector2((GameManager.instance.ScreenSize.x - (dive_up[1].x / 2.0f)) / GameManager.instance.ScreenSize.x,
                                         (dive_up[1].y / 2.0f) / GameManager.instance.ScreenSize.y);
                                                
        m_HUDDiveButton = NNAIGUI.AddTextLessButton("Button: Dive", gameObject, sm_main,
                                                GUIButton.LabelStyle.NONE, GUIButton.PressedStyle.DEFAULT_PRESSED,
                                                Vector2.one, DiveOffset, kDepth_GUI, dive_up, dive_down);
        m_HUDDiveButton.RefCam = guiCam;
        m_HUDDiveButton.SetHidden(true);

        m_HUDDiveButton.m_ToggleButton = true;
        m_HUDDiveButton.Toggle = GUIButton.ToggleStatus.OFF;


        Vector2[] cutscene_up = UIData.instance.ShellTexData("nextlevel_paw"),
                        cutscene_down = UIData.instance.ShellTexData("nextlevel_paw_down");
        Vector2 buyCutsceneOffset = new Vector2(1f - (cutscene_up[1].x / 2.0f / GameManager.instance.ScreenSize.x), //Right
                                                 cutscene_up[1].y / 2.0f / GameManager.instance.ScreenSize.y); //Bottom

        if (CGameStage.ShowBuyCutsceneButton) {
            Vector2[] buyCutsceneUp = UIData.instance.GetLocalizedFullVersionSheet(false);
            Vector2[] buyCutsceneDown = UIData.instance.GetLocalizedFullVersionSheet(true);



            m_SkipCutsceneButton = NNAIGUI.AddTextLessButton("Skip Cutscene", gameObject, sm_cutscene_skip,
                                                    GUIButton.LabelStyle.NONE, GUIButton.PressedStyle.DEFAULT_PRESSED,
                                                    Vector2.one, buyCutsceneOffset, kDepth_GUI, cutscene_up, cutscene_down);

            buyCutsceneOffset += new Vector2(-0.03f, 0.25f);

            m_BuyCutsceneButton = NNAIGUI.AddTextLessButton("Buy Cutscene", gameObject, sm_cutscene_buy,
                                                    GUIButton.LabelStyle.NONE, GUIButton.PressedStyle.DEFAULT_PRESSED,
                                                    Vector2.one, buyCutsceneOffset, kDepth_GUI,
                                                    buyCutsceneUp, buyCutsceneDown);
            m_BuyCutsceneButton.SetHidden(!CGameStage.ShowBuyCutsceneButton);
            m_BuyCutsceneButton.SetHidden(true);
            m_BuyCutsceneButton.SetEnabled(false);
            m_BuyCutsceneButton.RefCam = guiCam;
            CGameStage.ShowBuyCutsceneButton = false;
        } else {
            m_SkipCutsceneButton = NNAIGUI.AddTextLessButton("Skip Cutscene", gameObject, sm_cutscene_skip,
                                                    GUIButton.LabelStyle.NONE, GUIButton.PressedStyle.DEFAULT_PRESSED,
                                                    Vector2.one, buyCutsceneOffset, kDepth_GUI, cutscene_up, cutscene_down);
        }

        m_SkipCutsceneButton.RefCam = guiCam;
        m_SkipCutsceneButton.SetHidden(!CGameStage.ShowCutsceneButton);

        //Off screen	
        Vector2 bottomBar = UIData.instance.ShellTexPos("blackbar_options") + Vector2.one;

        m_CutsceneDim = NNAIGUI.AddSprite("BG Dim", sm_dim, gameObject, bottomBar,
                                                Vector2.one, new Vector3(0.0f, 0.0f, 100f), GameManager.instance.ScreenSize);
        m_CutsceneDim.SetColor(new Color(1f, 1f, 1f, 0.7f));
        sm_dim.HideSprite(m_CutsceneDim);
    }



    public void SetObjectivesText() {

        WinCondition winCondition = CGameStage.win_condition;
        m_ObjectiveCount = CGameStage.CountObjectives();
        switch (winCondition) {
        case WinCondition.WIN_CONDITION_ENEMIES:
            m_ObjectivesData = UIData.instance.ShellTexData("skull_win");
            if (m_ObjectiveCount > 1) {
                m_ObjectiveString = "ID_GOAL_EN2";
                m_ObjectiveParams = m_ObjectiveCount.ToString();
            } else {
                m_ObjectiveString = "ID_GOAL_EN1";
            }
            break;
        case WinCondition.WIN_CONDITION_GRAND_MARSHAL:
            m_ObjectivesData = UIData.instance.ShellTexData("skull_win");
            m_ObjectiveString = "ID_GOAL_GM";
            break;
        case WinCondition.WIN_CONDITION_FINALE:
            m_ObjectivesData = UIData.instance.ShellTexData("finale_flower_win");
            if (m_ObjectiveCount > 1) {
                m_ObjectiveString = "ID_GOAL_FI2";
                m_ObjectiveParams = m_ObjectiveCount.ToString();
            } else {
                m_ObjectiveString = "ID_GOAL_FI1";
            }
            break;
        case WinCondition.WIN_CONDITION_RINGS:
            m_ObjectivesData = UIData.instance.ShellTexData("flower_ring_win");
            if (m_ObjectiveCount > 1) {
                m_ObjectiveString = "ID_GOAL_RI2";
                m_ObjectiveParams = m_ObjectiveCount.ToString();
            } else {
                m_ObjectiveString = "ID_GOAL_RI1";
            }
            break;
        case WinCondition.WIN_CONDITION_TARGETS:
            m_ObjectivesData = UIData.instance.ShellTexData("red_flower_win");
            if (m_ObjectiveCount > 1) {
                m_ObjectiveString = "ID_GOAL_RO2";
                m_ObjectiveParams = m_ObjectiveCount.ToString();
            } else {
                m_ObjectiveString = "ID_GOAL_RO1";
            }
            break;
        case WinCondition.WIN_CONDITION_CLOSED_TARGETS:
            m_ObjectivesData = UIData.instance.ShellTexData("red_flower_win");
            m_ObjectiveString = "ID_GOAL_W6";
            break;
        default:
            // winCondition is fixed or doesn't require HUD Icon
            break;
        }

        StartCoroutine(CreateHUDPanels());
    }

    IEnumerator CreateHUDPanels() {
        yield return null; // wait for a render frame, or the ssts will position incorrectly.

        Vector2 objectivesTextSize = Vector2.zero, secondChanceTextSize = Vector2.zero;

        if (StringDB.instance.IsEFIGS()) {

            #region create ShadowedTextMesh for the seconc chance text
            m_SecondChanceSTM = ShadowedTextMesh.Create("Second Chance", GlobalDefines.SINGLE_SLEEVE_MESH, StringDB.instance.GetString("ID_SECOND_CHANCE"),
                                                        transform, HEADER_FONT_SIZE, Color.white, Color.black, TextAnchor.MiddleCenter);
            m_SecondChanceSTM.Position = ShadowedTextMesh.FarFarAway;
            #endregion

            #region create ShadowedTextMesh for the Objectives text
            m_ObjectiveText = string.Empty;
            if (m_ObjectiveCount > 1) {
                m_ObjectiveText = string.Format(StringDB.instance.GetString(m_ObjectiveString), m_ObjectiveCount);
            }
            else {
                m_ObjectiveText = StringDB.instance.GetString(m_ObjectiveString);
            }

            m_ObjectivesSTM = ShadowedTextMesh.Create("Objectives String", GlobalDefines.SINGLE_SLEEVE_MESH, m_ObjectiveText,
                                                        transform, HEADER_FONT_SIZE, Color.white, Color.black, TextAnchor.MiddleCenter);
            m_ObjectivesSTM.Position = ShadowedTextMesh.FarFarAway;
            #endregion

            yield return null; // wait a frame to let the settings update. else the sizes are 0!

            #region calculate size of Second Chance panel
            secondChanceTextSize = new Vector2(m_SecondChanceSTM.Size.x + (4f * m_SecondChanceSTM.CharacterSize),
                                    m_SecondChanceSTM.Size.y + (2f * m_SecondChanceSTM.CharacterSize));

            m_SecondChanceSTM.Hide();
            m_SecondChanceSTM.Position = new Vector3(NNAIGUI.HeaderPanelOffset.x, NNAIGUI.HeaderPanelOffset.y, kDepth_GUI);
            #endregion

            #region calculate size of Objectives panel
            objectivesTextSize = new Vector2(m_ObjectivesSTM.Size.x + (4f * m_SecondChanceSTM.CharacterSize),
                                    m_ObjectivesSTM.Size.y + (2f * m_SecondChanceSTM.CharacterSize));
            m_ObjectivesSTM.Hide();
            m_ObjectivesSTM.Position = new Vector3(NNAIGUI.HeaderPanelOffset.x, NNAIGUI.HeaderPanelOffset.y, kDepth_GUI);
            #endregion
        } else {
            secondChanceTextSize = objectivesTextSize = NNAIGUI.HeaderPanelSize;
        }

        #region create panels
        m_HUDObjectivesPanel = NNAIGUI.SetupFlowerPanel("HUD Notice Panel",
                                                        gameObject,
                                                        objectivesTextSize,
                                                        new Vector3(NNAIGUI.HeaderPanelOffset.x, NNAIGUI.HeaderPanelOffset.y, 0f),
                                                        3000);
        m_HUDObjectivesPanel.gameObject.SetActiveRecursively(false);

        m_HUDSecondChancePanel = NNAIGUI.SetupFlowerPanel("HUD Second Chance Panel", gameObject, secondChanceTextSize, new Vector3(NNAIGUI.HeaderPanelOffset.x, NNAIGUI.HeaderPanelOffset.y, 0f), 3000);
        m_HUDSecondChancePanel.gameObject.SetActiveRecursively(false);
        #endregion create panels
        m_FinishedSetup = true;
    }
    private Color m_GlobalHUDColor = Color.white;
    public void SetHUDHidden(bool hidden) {
        if (m_HUDHidden != hidden) {
            m_GlobalHUDColor.a = hidden ? 0.0f : 1.0f;
            if (m_HUDDiveButton != null) {
                m_HUDDiveButton.SetHidden(hidden);
                m_HUDDiveButton.SetEnabled(!hidden);
                m_HUDDiveButton.SetSpriteColor(m_GlobalHUDColor);
            }
            if (m_HUDPauseButton != null) {
                m_HUDPauseButton.SetHidden(hidden);
                m_HUDPauseButton.SetEnabled(!hidden);
                m_HUDPauseButton.SetSpriteColor(m_GlobalHUDColor);
            }

            if (m_HUDPauseButton.DidSetSpriteColor(m_GlobalHUDColor) && m_HUDPauseButton.DidSetSpriteColor(m_GlobalHUDColor)) {
                m_HUDHidden = hidden;
            }

            if (m_HUDObjectiveIcon != null) {
                m_HUDObjectiveIcon.SetColor(m_GlobalHUDColor);
            }
        }
    }


    public IEnumerator DoFadeInHUD(float time) {
        float step = 0f;
        float rate = 1f / time;
        float smoothStep = 0f;

        Color buttonStartColor = new Color(1f, 1f, 1f, 0.0f);
        Color buttonColor = Color.clear;
        m_HUDDiveButton.SetHidden(false);
        m_HUDDiveButton.SetSpriteColor(buttonStartColor);
        m_HUDDiveButton.SetEnabled(false);

        m_HUDPauseButton.SetHidden(false);
        m_HUDPauseButton.SetSpriteColor(buttonStartColor);
        m_HUDPauseButton.SetEnabled(false);
        m_HUDObjectiveIcon.SetOffset(m_HUDObjectiveIconOffset);
        sm_main.ShowSprite(m_HUDObjectiveIcon);
        m_SpriteColor.a = 0f;

        while (step < 1f) {
            if (!m_Paused) {
                step += Time.deltaTime * rate;
                smoothStep = MathS.SmoothStep(0f, 1f, step);
                buttonColor = Color.Lerp(buttonStartColor, Color.white, smoothStep);

                if (m_HUDDiveButton != null) {
                    m_HUDDiveButton.SetSpriteColor(buttonColor);
                }
                if (m_HUDPauseButton != null) {
                    m_HUDPauseButton.SetSpriteColor(buttonColor);
                }
                m_SpriteColor.a = smoothStep;
                if (m_HUDObjectiveIcon != null) {
                    m_HUDObjectiveIcon.SetColor(m_SpriteColor);
                }
                if (m_ObjectivesCountSTM != null) {
                    m_ObjectivesCountSTM.MainColor = m_SpriteColor;
                }
            }
            yield return null;
        }
        if (step > 1f) {
            if (m_HUDDiveButton != null) {
                m_HUDDiveButton.SetSpriteColor(Color.white);
            }
            if (m_HUDPauseButton != null) {
                m_HUDPauseButton.SetSpriteColor(Color.white);
            }
            m_SpriteColor.a = 1f;
            if (m_HUDObjectiveIcon != null) {
                m_HUDObjectiveIcon.SetColor(m_SpriteColor);
            }
            if (m_ObjectivesCountSTM != null) {
                m_ObjectivesCountSTM.MainColor = m_SpriteColor;
            }
        }
    }

    public void EnableGUIButtons() {
        if (m_HUDPauseButton != null) {
            m_HUDPauseButton.SetHidden(false);
            m_HUDPauseButton.SetEnabled(true);
            m_HUDPauseButton.SetSpriteColor(Color.white);
        }
        if (m_HUDDiveButton != null) {
            m_HUDDiveButton.SetHidden(false);
            m_HUDDiveButton.SetEnabled(true);
            m_HUDDiveButton.SetSpriteColor(Color.white);
        }
    }

    /// <summary>
    /// Show HUD Panels
    /// </summary>
    /// <param name="time">total time to show HUD Panels</param>
    public void StartShowingObjectives(float time) {
        if (m_SkipCutsceneButton != null) {
            m_SkipCutsceneButton.DeInit();
            Destroy(m_SkipCutsceneButton.gameObject);
            m_SkipCutsceneButton = null;
        }

        float scaleTime1 = time * 0.3f;
        float timeOnScreen = time * 0.15f;
        // break up fade out time for more natural movement
        float retract1 = scaleTime1 * 0.65f;
        float scaleOut1 = scaleTime1;
        float scaleOut2 = time - timeOnScreen;
        float scaleOut3 = scaleOut2 + (timeOnScreen * 0.75f);
        float scaleOut4 = time;

        float[] timeslices = new float[] { retract1, scaleOut1 - retract1, scaleOut2 - scaleOut1, scaleOut3 - scaleOut2, scaleOut4 - scaleOut3 };
        StartCoroutine(DoShowObjectives(time, timeslices));
    }

    public IEnumerator DoShowObjectives(float time, float[] timeslices) {
        NNAIGUI.SetObjectActive(m_HUDObjectivesPanel.gameObject, true);

        float step = 0f;
        float smoothStep = 0f;
        float rate = 1f / time;
        m_HUDObjectivesPanel.transform.position = new Vector3(0f, m_HUDObjectivesPanel.m_PanelBGOffset.y, 0);

        bool shownJKObjectiveText = false;
        if (StringDB.instance.IsEFIGS()) {
            m_ObjectivesSTM.Show();
        }
        else {
            if (string.IsNullOrEmpty(m_ObjectiveParams)) {
                NativeExtern.UI_SetLabelText((int)FlowerPanelParameterSupport.Notice_BG, (int)FlowerPanelParameterSupport.Notice_Text, m_ObjectiveString);
            }
            else {
                NativeExtern.UI_SetLabelTextFormat((int)FlowerPanelParameterSupport.Notice_BG, (int)FlowerPanelParameterSupport.Notice_Text, 2, new string[2] { m_ObjectiveString, m_ObjectiveParams });
            }
            NativeExtern.UI_SetLabelHidden((int)FlowerPanelParameterSupport.Notice_BG, (int)FlowerPanelParameterSupport.Notice_Text, 1);
        }

        for (int k = 0; k < aScales.Length; k++) {
            float scale_time = timeslices[k];
            float from_scale = aScales[k][0];
            float to_scale = aScales[k][1];

            step = 0f;
            rate = 1f / scale_time;

            while (step < 1f) {

                if (!CGameStage.PauseMenuActive) {
                    m_HUDObjectivesPanel.Hidden = false;
                    if (m_ObjectivesSTM != null) {
                        m_ObjectivesSTM.Show();
                    }
                    step += Time.deltaTime * rate;
                    smoothStep = Mathf.SmoothStep(from_scale, to_scale, step);

                    if (m_HUDObjectivesPanel != null && m_HUDObjectivesPanel.SMMain != null) {
                        if (!m_ShowHUDText) {
                            m_ShowHUDText = true;
                        }
                        m_HUDObjectivesPanel.transform.localScale = new Vector3(1f, smoothStep, 1f);
                        if (StringDB.instance.IsEFIGS() && m_ObjectivesSTM != null) {
                            m_ObjectivesSTM.TheTransform.localScale = new Vector3(1f, smoothStep, 1f);
                        }
                    }
                    if (!StringDB.instance.IsEFIGS()) {
                        if (k + 1 < aScales.Length - 1 && !shownJKObjectiveText) {
                            shownJKObjectiveText = true;
                            NativeExtern.UI_SetLabelHidden((int)FlowerPanelParameterSupport.Notice_BG, (int)FlowerPanelParameterSupport.Notice_Text, 0);
                        }
                    }
                } else {
                    m_HUDObjectivesPanel.Hidden = true;
                    if (m_ObjectivesSTM != null) {
                        m_ObjectivesSTM.Hide();
                    }
                }
                yield return null;
            }
            if (!StringDB.instance.IsEFIGS()) {
                if (k + 1 == aScales.Length - 1) {
                    NativeExtern.UI_SetLabelText((int)FlowerPanelParameterSupport.Notice_BG, (int)FlowerPanelParameterSupport.Notice_Text, string.Empty);
                    NativeExtern.UI_SetLabelHidden((int)FlowerPanelParameterSupport.Notice_BG, (int)FlowerPanelParameterSupport.Notice_Text, 1);
                }
            }

        }
        m_HUDObjectivesPanel.gameObject.SetActiveRecursively(false);
        m_ShowHUDText = false;
        Destroy(m_HUDObjectivesPanel.gameObject);
        m_HUDObjectivesPanel = null;
        if (m_ObjectivesSTM != null) {
            Destroy(m_ObjectivesSTM.gameObject);
            m_ObjectivesSTM = null;
        }
    }

    public void StartShowingSecondChance(float time) {
        float scaleTime1 = time * 0.25f;
        float timeOnScreen = time * 0.15f;
        // break up fade out time for more natural movement
        float retract1 = scaleTime1 * 0.65f;
        float scaleOut1 = scaleTime1;
        float scaleOut2 = time - timeOnScreen;
        float scaleOut3 = scaleOut2 + (timeOnScreen * 0.75f);
        float scaleOut4 = time;

        float[] timeslices = new float[] { retract1, scaleOut1 - retract1, scaleOut2 - scaleOut1, scaleOut3 - scaleOut2, scaleOut4 - scaleOut3 };
        StartCoroutine(DoShowSecondChance(time, timeslices));
    }

    public IEnumerator DoShowSecondChance(float time, float[] timeslices) {
        NNAIGUI.SetObjectActive(m_HUDSecondChancePanel.gameObject, true);
        float step = 0f;
        float smoothStep = 0f;
        float rate = 1f / time;
        m_HUDSecondChancePanel.transform.position = new Vector3(0f, m_HUDSecondChancePanel.m_PanelBGOffset.y, 0);


        if (m_SecondChanceSTM != null) {
            m_SecondChanceSTM.Show();
        }
        for (int k = 0; k < aScales.Length; k++) {
            float scale_time = timeslices[k];
            float from_scale = aScales[k][0];
            float to_scale = aScales[k][1];
            step = 0f;
            rate = 1f / scale_time;
            bool shownJKSecondChanceText = false;

            if (!StringDB.instance.IsEFIGS()) {
                NativeExtern.UI_SetLabelText((int)FlowerPanelParameterSupport.Notice_BG, (int)FlowerPanelParameterSupport.Notice_Text, "ID_SECOND_CHANCE");
                NativeExtern.UI_SetLabelHidden((int)FlowerPanelParameterSupport.Notice_BG, (int)FlowerPanelParameterSupport.Notice_Text, 1);
            }

            while (step < 1f) {
                if (!CGameStage.PauseMenuActive) {
                    m_HUDSecondChancePanel.Hidden = false;
                    if (m_SecondChanceSTM != null) {
                        m_SecondChanceSTM.Show();
                    }
                    step += Time.deltaTime * rate;
                    smoothStep = Mathf.SmoothStep(from_scale, to_scale, step);

                    if (m_HUDSecondChancePanel != null && m_HUDSecondChancePanel.SMMain != null) {
                        if (!m_ShowHUDText) {
                            m_ShowHUDText = true;
                        }
                        m_HUDSecondChancePanel.transform.localScale = new Vector3(1f, smoothStep, 1f);
                        if (StringDB.instance.IsEFIGS() && m_SecondChanceSTM != null) {
                            m_SecondChanceSTM.TheTransform.localScale = new Vector3(1f, smoothStep, 1f);
                        }
                    }
                    if (!StringDB.instance.IsEFIGS()) {
                        if (k + 1 <= aScales.Length - 1 && !shownJKSecondChanceText) { //delay text being displayed since it doesnt scale with the panel
                            shownJKSecondChanceText = true;
                            NativeExtern.UI_SetLabelHidden((int)FlowerPanelParameterSupport.Notice_BG, (int)FlowerPanelParameterSupport.Notice_Text, 0);
                        }
                    }
                } else {
                    m_HUDSecondChancePanel.Hidden = true;
                    if (m_SecondChanceSTM != null) {
                        m_SecondChanceSTM.Hide();
                    }
                }
                yield return null;
            }
            if (!StringDB.instance.IsEFIGS()) {
                if (k + 1 == aScales.Length - 1) {
                    NativeExtern.UI_SetLabelText((int)FlowerPanelParameterSupport.Notice_BG, (int)FlowerPanelParameterSupport.Notice_Text, string.Empty);
                    NativeExtern.UI_SetLabelHidden((int)FlowerPanelParameterSupport.Notice_BG, (int)FlowerPanelParameterSupport.Notice_Text, 1);
                }
            }
        }
        m_HUDSecondChancePanel.gameObject.SetActiveRecursively(false);
        m_ShowHUDText = false;
        m_DidShowSecondChance = false;
    }

    #region diving
    public bool WaitForRelease {
        get { return m_WaitForRelease; }
        set {
            if (m_WaitForRelease != value) {
                if (value) {
                    m_DiveOn = false;
                    m_DivePressedOrHeld = false;
                }
                m_WaitForRelease = value;
            }
        }
    }

    private void diveUpdate() {
        handleDiveOnToggle();
    }

    private void handleDiveOnToggle() {
        if ((CPlayer.IgnoreInputX && CPlayer.IgnoreInputZ) ||
             (CPlayer.players_rocket != null && ((BasicRocket)CPlayer.players_rocket).horizontal) ||
             (CPlayer.CheckDebuffActive(PlayerCharacter.Status.SHOCKED) || CPlayer.CheckDebuffActive(PlayerCharacter.Status.HITBYMORTAR))) { //rocket horizontal/cant tilt or input disabled
            m_HUDDiveButton.SetEnabled(false);
            m_HUDDiveButton.SetSpriteColor(Color.gray);
        }
        else {
            m_HUDDiveButton.SetEnabled(true);
            m_HUDDiveButton.SetSpriteColor(Color.white);
        }
        if (CPlayer.diving) {
            m_HUDDiveButton.Toggle = GUIButton.ToggleStatus.ON;
        }
        else {
            m_HUDDiveButton.Toggle = GUIButton.ToggleStatus.NONE;
            if (CPlayer.dive_sound != null) {
                CPlayer.dive_sound.stopSFX();
                CPlayer.dive_sound = null;
            }
        }
        if (!m_DiveReady) {
            m_DivePressedOrHeld = false;
            m_HUDDiveButton.Toggle = GUIButton.ToggleStatus.OFF;
            return;
        }

        if (GUIButton.PressedOrHeld(m_HUDDiveButton) || AndroidNative.IsDivePressed()) {
            m_DiveIsPressed = true;
        }
        //if user releases the dive button while ascending
        if (m_DiveOn && !CPlayer.diving && CPlayer.isAscending) {
            m_StopDiving = true;    //tell the player to undive next dive update
            m_DiveOn = false;       //we can start diving again
            m_HUDDiveButton.Toggle = GUIButton.ToggleStatus.OFF;
        }
        if (m_DiveIsPressed && m_DiveWasPressed) {
            if (CGameStage.CurrentCountdown <= 0 && !CPlayer.diving && !m_StopDiving) {
                CPlayer.dive();
                m_DiveOn = true;
            }
        } else if ((!m_DiveIsPressed && m_DiveWasPressed) || m_DiveIsPressed && !m_DiveWasPressed || AndroidNative.IsDiveReleased(true)) {
            if (m_StopDiving) {
                m_StopDiving = false;
                CPlayer.undive();
            }
        }

        m_DiveWasPressed = m_DiveIsPressed;
        m_DiveIsPressed = false;
    }
    #endregion

    public void FinishDebug(int action, bool skipCutscene) {
        m_DebugAction = action;
        m_DebugSkipCutscene = skipCutscene;
        if (m_DebugAction < 0 && !m_DebugSkipCutscene) {
            m_DebugAction = -1;
            m_DebugSet = false;
        }
        else {
            m_DebugSet = true;
        }
    }
    private void ApplyDebugFlags() {
        if (m_DebugSet) {
            if (m_DebugSkipCutscene) {
                if (CGameStage.InCutscene) {
                    CGameStage.SkipCutscene();
                }
                m_DebugSkipCutscene = false;
            }
            if (m_DebugAction != -1) {
                if (m_DebugAction == 3) {
                    GameManager.instance.GodMode = true;
                    GameManager.instance.SupermanMode = false;
                    m_DebugAction = -1;
                }
                else if (m_DebugAction == 4) {
                    GameManager.instance.SupermanMode = true;
                    GameManager.instance.GodMode = false;
                    m_DebugAction = -1;
                }
                else {
                    GameManager.instance.GodMode = false;
                    GameManager.instance.SupermanMode = false;
                    if (pauseMenu == null) {
                        if (m_DebugAction == 1) {
                            CGameStage.stage_complete = true;
                        }
                        else if (m_DebugAction == 2) {
                            CGameStage.pc.die();
                        }
                        m_DebugAction = -1;
                    }
                }
            }
            if (!m_DebugSkipCutscene && m_DebugAction == -1) {
                m_DebugSet = false;
            }
        }
    }
    public void KillObjectives() {
        if (m_HUDObjectiveIcon != null) {
            sm_main.RemoveSprite(m_HUDObjectiveIcon);
            Destroy(m_HUDObjectiveIcon.client);
            m_HUDObjectiveIcon = null;
        }
        if (m_ObjectivesCountSTM != null) {
            Destroy(m_ObjectivesCountSTM.gameObject);
            m_ObjectivesCountSTM = null;
        }
    }
    float delayPauseMenu = 0.0f;

    public void Update() {

        if (GameManager.DELAY_PAUSE_AT_INTERRUPT) {
            if (CGameStage.PauseMenuActive && NativeExtern.RF_HasFocus()) {
                delayPauseMenu += Time.deltaTime;
            } else {
                delayPauseMenu = 0.0f;
            }
        }


        if (!m_FinishedSetup) { return; }

        if (skipCutsceneSFX != null && skipCutsceneSFX.isSFXDonePlaying()) {
            skipCutsceneSFX.stopSFX(true);
            skipCutsceneSFX = null;
        }
        if (!m_Paused) {
            if (m_CutsceneDim != null) {
                if (CGameStage.InCutscene) {
                    SetHUDHidden(true);
                } else {
                    sm_dim.HideSprite(m_CutsceneDim);
                }
            }

            if (m_SkipCutsceneButton != null) {
                if (CGameStage.ShowCutsceneButton) {
                    if (m_SkipCutsceneButton.Hidden) {
                        m_SkipCutsceneButton.SetHidden(false);
                    }
                    if (GUIButton.Clicked(m_SkipCutsceneButton) || AndroidNative.IsBButtonPressed()) {
                        if (!StringDB.instance.IsEFIGS()) {
                            NativeExtern.UI_SetLabelText((int)FlowerPanelParameterSupport.Notice_Root, (int)FlowerPanelParameterSupport.Notice_Text, string.Empty);
                            NativeExtern.UI_SetLabelHidden((int)FlowerPanelParameterSupport.Notice_Root, (int)FlowerPanelParameterSupport.Notice_Text, 1);
                        }
                        CGameStage.SkipCutscene();
                    }
                } else {
                    if (!m_SkipCutsceneButton.Hidden) {
                        m_SkipCutsceneButton.SetHidden(true);
                    }
                }
            }
            if (m_BuyCutsceneButton != null) {
                if (CGameStage.ShowCutsceneButton) {
                    if (m_BuyCutsceneButton.Hidden) {
                        if (!m_BuyCutsceneButton.IsEnabled) {
                            m_BuyCutsceneButton.SetEnabled(true);
                            m_BuyCutsceneButton.SetAlpha(1.0f);
                            StartCoroutine(BounceButtonsIn(1f));
                        } else {
                            m_BuyCutsceneButton.SetHidden(false);
                        }
                    }
                    m_elapsedTime += Time.deltaTime;
                    if (m_elapsedTime > BOUNCE_TIME) {
                        StartCoroutine(BounceButtonsIn(1f));
                        m_elapsedTime = 0.0f;
                    }
                    if (GUIButton.Clicked(m_BuyCutsceneButton)) {
                        m_BuyCutsceneButton.DeInit();
                        Destroy(m_BuyCutsceneButton.gameObject);
                        m_BuyCutsceneButton = null;
                        if (!StringDB.instance.IsEFIGS()) {
                            NativeExtern.UI_SetLabelText((int)FlowerPanelParameterSupport.Notice_Root, (int)FlowerPanelParameterSupport.Notice_Text, string.Empty);
                        }
                        CGameStage.SkipCutscene();
                    }
                } else if (!m_BuyCutsceneButton.Hidden) {
                    m_BuyCutsceneButton.SetHidden(true);
                }
            }
            ApplyDebugFlags();
        }

        if (!m_DidShowObjectives) { // m_DidShowObjectives is never reset, so this hud will only display once
            if (CGameStage.CountdownActivated) {
                m_DidShowObjectives = true;
                float time = CGameStage.CountdownStart - (CGameStage.CountdownDuration / (float)CGameStage.CountdownDelay) + 1f;
                StartShowingObjectives(time * 0.90f);
            }
        }

        if (CGameStage.CurrentCountdown <= 0) {
            if (GameManager.instance.SupermanMode) {
                if (!CPlayer.TheRigidbody.isKinematic) {
                    CPlayer.TheRigidbody.useGravity = false;
                    CPlayer.TheRigidbody.velocity = Vector3.zero;
                    CPlayer.TheRigidbody.isKinematic = true;
                }
                UpUpAndAway();
            }

            if (PlayerData.instance.DamageBossMultitouch &&
                 GameManager.instance.InGame &&
                 CGameStage.BossFight != null &&
                 Input.touchCount == 3) {
                CGameStage.BossFight.DoDamage();
            }

            if (GameManager.instance.GodMode &&
             GameManager.instance.InGame &&
             Input.touchCount == 2) {
                CPlayer.godModeBounce();
            }
        }
        if (CGameStage.InSecondChance) {
            if (!m_PlayerInSecondChance) {
                m_PlayerInSecondChance = true;
                CPlayer.diving = false;
                m_HUDDiveButton.Toggle = GUIButton.ToggleStatus.NONE;
                m_HUDDiveButton.Untouch();
                m_HUDDiveButton.SetEnabled(false);
                if (!m_DidShowSecondChance) {
                    m_DidShowSecondChance = true;
                    //display a second chance banner
                    StartShowingSecondChance(5f);
                }
            }
        } else if (m_PlayerInSecondChance) {
            m_PlayerInSecondChance = false;
            m_HUDDiveButton.SetEnabled(true);
        }


        if (((int)CGameStage.CurrentState >= (int)InGameState.WELCOME) && CGameStage.stage_complete == false && m_ShowObjectiveCountText && m_ObjectivesCountSTM != null) {
            m_ObjectivesCountSTM.Show();
            m_ObjectivesCountSTM.Text = " X " + CGameStage.ObjectiveCount;
        }

        if (m_DonePause) {
            if (pauseMenu != null) {
                Destroy(pauseMenu.gameObject);
                pauseMenu = null;
                StartCoroutine(Util.DelayUntilActive(m_HUDPauseButton));
            }

            if (m_HUDPauseButton.Hidden) {
                m_HUDPauseButton.SetHidden(false);
            }
            m_ObjectivesCountSTM.MainColor = m_SpriteColor;
            m_DonePause = false;
            SoundManager.instance.ResumeAudio(Defs.eTypeSFX.eTypeSFX_MusicRound);
        }
        if (CGameStage.PauseMenuActive) {
            if (!GameManager.DELAY_PAUSE_AT_INTERRUPT || (NativeExtern.RF_HasFocus() && delayPauseMenu >= 0.2f)) {
                if (pauseMenu == null) {
                    SoundManager.instance.PauseAudio(Defs.eTypeSFX.eTypeSFX_MusicRound);
                    Debug.Log("Create(Enter) Pause Menu");
                    pauseMenu = new GameObject("Pause Menu").AddComponent<PauseMenu>();
                    m_SpriteColor.a *= 0.3f;
                    if (!m_HUDPauseButton.Hidden) {
                        m_HUDPauseButton.SetHidden(true);
                    }
                    sm_dim.HideSprite(m_CutsceneDim);
                    m_DonePause = false;
                }
                return;
            }
        }
        if (pauseMenu != null) {
            Destroy(pauseMenu.gameObject);
            pauseMenu = null;
            StartCoroutine(Util.DelayUntilActive(m_HUDPauseButton));
            m_DonePause = false;
        }
        if (CGameStage.CurrentCountdown <= 0 && (int)CGameStage.CurrentState >= (int)InGameState.PLAYING && !CGameStage.stage_complete) {
            if (m_HUDDiveButton != null) {
                diveUpdate();
            }

            if (m_HUDHidden) {
                SetHUDHidden(false);
            }
        } else {
            if (CGameStage.CurrentState == InGameState.COUNTDOWN && CGameStage.CurrentCountdown <= 1f && !m_FadedInHUD) {
                m_FadedInHUD = true;
                float time = CGameStage.CountdownStart - (CGameStage.CountdownDuration / (float)CGameStage.CountdownDelay) + 1f;
                StartCoroutine(DoFadeInHUD(time));
            }
            if ((int)CGameStage.CurrentState < (int)InGameState.WELCOME) {
                if (!m_HUDHidden) {
                    SetHUDHidden(true);
                }
            }
        }
        if (m_HUDPauseButton != null && !m_HUDPauseButton.IsHidden()) {
            if (Input.GetKeyUp(KeyCode.Backspace) || GUIButton.Clicked(m_HUDPauseButton) || AndroidNative.IsStartButtonTimedPressed() || AndroidNative.IsBackButtonPressed()) {
                CGameStage.TryPauseGame();
            }else if(Input.GetKeyUp(KeyCode.Escape)) {
                TheGame.instance.Simulate_DeviceBackgroundThenForeground();
            }
        }

    }

    private void UpUpAndAway() {
        if (Input.touchCount <= 0) {
            currentFingerId1 = currentFingerId2 = -1;
            pTouch1 = Vector3.zero;
            pTouch2 = Vector3.zero;
            pTouchDist = 0.0f;
            return;
        }
        foreach (Touch tch in Input.touches) {
            if (tch.phase == TouchPhase.Began) {
                if (currentFingerId1 == -1) {
                    currentFingerId1 = tch.fingerId;
                    pTouch1 = Camera.mainCamera.ScreenToViewportPoint(tch.position);
                }
                else if (currentFingerId2 == -1) {
                    currentFingerId2 = tch.fingerId;
                    pTouch2 = Camera.mainCamera.ScreenToViewportPoint(tch.position);
                }
                if (currentFingerId1 != -1 && currentFingerId2 != -1) {
                    pTouchDist = Vector3.Distance(pTouch1, pTouch2);
                }

            }
            else if (tch.phase == TouchPhase.Ended) {
                if (tch.fingerId == currentFingerId1) {
                    currentFingerId1 = -1;
                }
                if (tch.fingerId == currentFingerId2) {
                    currentFingerId2 = -1;
                }
            }
            else if (tch.phase == TouchPhase.Moved) {
                if (currentFingerId1 != -1 && currentFingerId2 != -1) {
                    if (tch.fingerId == currentFingerId1) {
                        Vector3 currentPos = Camera.mainCamera.ScreenToViewportPoint(tch.position);
                        float cDist = Vector3.Distance(currentPos, pTouch2);

                        float gainFactor = cDist / pTouchDist * 5.0f - 5.0f;
                        Vector3 translator = (CPlayer.TheTransform.rotation * new Vector3(0, gainFactor, 0));
                        CPlayer.TheTransform.position = new Vector3(CPlayer.TheTransform.position.x + translator.x,
                            CPlayer.TheTransform.position.y + translator.y,
                            CPlayer.TheTransform.position.z + translator.z);

                    }
                    else if (tch.fingerId == currentFingerId2) {
                        Vector3 currentPos = Camera.mainCamera.ScreenToViewportPoint(tch.position);
                        float cDist = Vector3.Distance(currentPos, pTouch1);
                        float gainFactor = cDist / pTouchDist * 5.0f - 5.0f;
                        Vector3 translator = (CPlayer.TheTransform.rotation * new Vector3(0, gainFactor, 0));
                        CPlayer.TheTransform.position = new Vector3(CPlayer.TheTransform.position.x + translator.x,
                            CPlayer.TheTransform.position.y + translator.y,
                            CPlayer.TheTransform.position.z + translator.z);
                    }
                }
                else if (currentFingerId1 != -1 || currentFingerId2 != -1) {
                    //single touch movement
                    if (currentFingerId1 != -1) {
                        Vector3 currentPos = Camera.mainCamera.ScreenToViewportPoint(tch.position);
                        float dx = currentPos.x - pTouch1.x;
                        float dy = currentPos.y - pTouch1.y;
                        Vector3 translator = CPlayer.TheTransform.rotation * new Vector3((dx * 40.0f), (dy * 40.0f), 0);
                        CPlayer.TheTransform.position = new Vector3(CPlayer.TheTransform.position.x + translator.x,
                            CPlayer.TheTransform.position.y + translator.y,
                            CPlayer.TheTransform.position.z + translator.z);

                        pTouch1 = currentPos;
                        pTouchDist = Vector3.Distance(pTouch1, pTouch2);
                    }
                    else if (currentFingerId2 != -1) {
                        Vector3 currentPos = Camera.mainCamera.ScreenToViewportPoint(tch.position);
                        float dx = (currentPos.x - pTouch2.x) * 80.0f;
                        float dy = (currentPos.y - pTouch2.y) * 80.0f;
                        Vector3 translator = CPlayer.TheTransform.rotation * new Vector3((dx * 40.0f), (dy * 40.0f), 0);
                        CPlayer.TheTransform.position = new Vector3(CPlayer.TheTransform.position.x + translator.x,
                            CPlayer.TheTransform.position.y + translator.y,
                            CPlayer.TheTransform.position.z + translator.z);
                        pTouch2 = currentPos;
                        pTouchDist = Vector3.Distance(pTouch1, pTouch2);
                    }
                }
            }
        }
    }

    private bool m_PlayerInSecondChance;
    #endregion
}
