/*
 * Runs the stage-complete screen. Start reads the finished stage's totals, or the debug summary
 * data when no stage is loaded, and grades the total into a bronze, silver or gold medal. When a
 * last-played stage is known, it also saves progress, unlocks the next stage and banks the
 * collected foxfire, then builds the sprites, text meshes, buttons, cameras and firework bursts.
 * The UpdateScoresTally coroutine counts each score up in turn through m_ShownScores and
 * m_ScoreIndex, and Update draws them every frame through UpdateScores. Finishing the tally starts
 * the medal fade-in, whose completion flag lets Update launch the fireworks bursts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LiftOff;
using LiftOff.Achievements;
using LiftOff.Defs;
using LiftOff.Social;

public class WinMenuUpdated : MonoBehaviour {
    /// <summary>
    /// Inspector-editable debug values; of this group only DBG_SUMMARYDATA is read below, as the
    /// score source when GameManager has no current stage.
    /// </summary>
    public int DBG_FLOWEROCKETS_SCORE = 0;
    public int DBG_FOXFIRES_SCORE = 0;
    public int DBG_FINALES_SCORE = 0;
    public int DBG_FLOWERINGS_SCORE = 0;
    public int DBG_ENEMIES_SCORE = 0;
    public float DBG_TIME_ELAPSED = 0;
    /// <summary>
    /// Fallback summary used in Start in place of CGameStage.Totals, for its non-zero count and its
    /// score array.
    /// </summary>
    private SummaryData DBG_SUMMARYDATA = new SummaryData();
    public int[] DBG_SCORES;
    public int DBG_MINIMUM_SCORE_FOR_GOLD = 500;
    public int DBG_MINIMUM_SCORE_FOR_SILVER = 300;
    public int DBG_CURRENT_HIGHSCORE = 600;
    public int DBG_FOXFIRE_COLLECTED = 5;
    public string DBG_STAGE_LABEL = "1-1";
    /// <summary>
    /// Holds the PlayerCharacter created only on the debug path of Start, when no stage is loaded;
    /// the stage path uses CGameStage.pc instead.
    /// </summary>
    private PlayerCharacter pc;
    
    
#region VARIABLE
    /// <summary>
    /// Slot indices into m_NavBtns. The Start loop matches them in a switch, and MogaInit places
    /// the buttons in the controller grid by these same indices.
    /// </summary>
    const int NAV_NEXT = 0;
    const int NAV_LEVEL_SELECT = 1;
    const int NAV_RETRY = 2;
    
    const int MAX_NAV_BTNS = 3;

    /// <summary>
    /// The NAV_NEXT entry stays null when there is no next stage, so readers of this slot must
    /// null-check it, as UpdateBtns does.
    /// </summary>
    GUIButton[] m_NavBtns = new GUIButton[MAX_NAV_BTNS];
    
    //colider variable
    bool DBG_WORLD_FINISH_TRIGGER = false;
    /// <summary>
    /// Set to the GameObject named "WIN: Player Camera" after that camera is created; Update
    /// toggles its active flag every frame.
    /// </summary>
    GameObject player_model;

    const float WIN_TEXT_WIDTH = 384.0f;
        
    /// <summary>
    /// Z depths for panel, GUI sprites and text. More negative values are used for later layers:
    /// panel -10, sprites -60, text -110.
    /// </summary>
    static float kDepth_Panel = -10.0f;
    static float kDepth_GUI   = -60.0f;
    static float kDepth_Text  = -110.0f;
    
    ShadowedTextMesh m_ResultsSTM;
    ShadowedTextMesh m_TotalTextSTM;
    ShadowedTextMesh m_TotalScoreSTM;
    /// <summary>
    /// Chosen in Start: the HUD camera if GameManager has one, otherwise a preassigned camera,
    /// otherwise a newly created GUI camera.
    /// </summary>
    Camera m_GUICam = null; // to catch camera below, if not Camera.main
    public Camera guiCam {
        get { return m_GUICam;}
        set { m_GUICam = value; }
    }
    
    /// <summary>
    /// Per-row layout constants for the score grid. Awake adjusts some of them per device and adds
    /// the panel offset to the top-left corner before Start uses them.
    /// </summary>
    const int MAX_SV_INDICES = 6; // score value indices
    float IC_TOPLEFT_X = 174.0f;
    float IC_TOPLEFT_Y = 220.0f;
    float IC_HGAP_X    = 190.0f;
    float IC_VGAP_Y    = 80.0f;
    float SV_HGAP_X    = 100.0f;

    float SCORE_DIVIDER_IC_YOFFSET = 50.0f;
    public Vector2 m_DividerSize = Vector2.zero;
    public Vector2 m_DividerOffset = Vector2.zero;
    
    //Foxfire stuff
    public Vector3 m_FoxfireTextOffset = Vector3.zero;

    /// <summary>
    /// Upper bound for the bit loop in Start, which tests bits 0..5 of Totals.Bitfield against the
    /// six entries of m_ICData.
    /// </summary>
    const int MAX_IC_INDICES = 6; // Icon indices.... NA - Not Applicable
    public enum IC
    {
        FLOWEROCKETS,
        FOXFIRES,
        FINALES,
        RINGS,
        ENEMIES,
        TIME,
        TOTAL,
        TOTAL_SCORE,
        MAX = 9
    }
    
    private enum ScoreSprite {
        FLOWEROCKETS,
        FOXFIRE,
        ENEMIES,
        TIME,
        TOTAL,
        MAX
    }

    string m_LevelLabel = "1-1";
    string m_ResultsTextFormat  = System.String.Empty;
    string m_ResultsTextParam   = System.String.Empty;
    public BitmapFontHorizontalAlignment resultsBFHA = BitmapFontHorizontalAlignment.Center;
    public BitmapFontVerticalAlignment resultsBFVA = BitmapFontVerticalAlignment.Center;
    
    /// <summary>
    /// Graded in Start from the stage score; it decides the medal sprites, the award sound, the
    /// burst count and the burst strength.
    /// </summary>
    LiftOff.Defs.StageStatus m_CurrentMedal = LiftOff.Defs.StageStatus.BRONZE;
    
    /// <summary>
    /// Set to the last played world index plus one only when the next stage opens a new world;
    /// copied into LevelSelectPageChange.y when leaving for level select.
    /// </summary>
    int m_NextWorldIndex = -1;
    
    public Camera playerCamera; //used to show the movement of the player after the stage has been won representated by the summary data the player earned in game.
    public Camera fireworksCamera;
    
    //Effects
    List<MeshBurstEffect> burstEffects;
    /// <summary>
    /// Only created when the run set a new high score; detonated once by DetonateHighScoreBursts.
    /// </summary>
    List<MeshBurstEffect> highScoreBursts;
    
    GUIButton m_ShopBtn;
    GUIButton twitterBtn;
    GUIButton facebookBtn;
    GUIButton m_FullVersionBtn;
    public EnhancedPopup m_FullVersionConfirmation;
    
    /// <summary>
    /// Two local positions under the fireworks camera, filled in Start for the new-high-score case
    /// before GenerateBursts reads them.
    /// </summary>
    Vector3[] highScoreBurstPos;
    int m_MaxBursts            = 0;
    int m_NumICUsed            = 0;
    Sprite[] m_Medals        = null;
    Sprite m_MedalBG         = null;
    Vector3 m_MedalBGOffset  = Vector3.zero;
    Vector3 m_LevelLabelOffset = Vector3.zero;
    Vector2[] goldSpriteData   = null;
    Vector2[] greySpriteData   = null;
    
    public SFX score_tally_sound;
    public SFX medalAwardSFX;
    
    // Textures
    public Sprite m_MainPanelSprite    = null;
    public Sprite m_BGSprite           = null;
    
    public SpriteManager sm_main;
    SpriteManager sm_facebook;
    SpriteManager sm_foxfire;
    SpriteManager sm_results;
    SpriteManager sm_localized_btns;
    
    Sprite m_WinSprite        = null;
    Sprite m_DividerSprite    = null;
    
    /// <summary>
    /// m_EarnedScores holds the final values (the last entry is the total), while m_ShownScores
    /// holds the animated values drawn each frame. m_ScoreIndex is the entry being tallied; it
    /// equals the array length once the tally is done.
    /// </summary>
    int[] m_EarnedScores = null;
    int[] m_ShownScores  = null;
    int m_ScoreIndex     = 0;

    /// <summary>
    /// True during the short wait after a score finishes. UpdateScores then skips drawing the entry
    /// at m_ScoreIndex, which has already moved to the next, not yet started score.
    /// </summary>
    bool m_ScoreTallyPaused = false;
    
    Vector2[][] m_NextLevelBtnData;
    Vector2[][] m_LevelSelectBtnData;
    Vector2[][] m_RetryBtnData;
    
    Vector2[] m_DividerData;
    
    Vector2[] m_MedalBGData;
    
    Vector2[][] m_ICData = null;
    Vector3[] m_ICOffsets  = null;
    Vector3[] m_SVOffsets  = null;
    Vector3[] m_SVTotalOffsets = null;
    
    Vector3 m_MedalOffset;
    Vector2 m_PanelSize   = Vector2.zero;
    Vector2 m_PanelOffset = Vector2.zero;
    
    
    const float timeBeforeFFUpdate = 0.5f;
    /// <summary>
    /// Seconds each score's count-up takes, computed in Start. m_CurrentTallyRate is its
    /// reciprocal, so adding rate times deltaTime reaches 1.0 after exactly that many seconds.
    /// </summary>
    float[] m_SVTallyRate     = null;
    float m_CurrentTallyRate  = 0.0f;   // The tally rate at its current maximum.
    const float MAX_FADE_IN_TIME = 750f * 0.001f;
    
    const float INITIAL_MEDAL_SCALE = 5.0f;
    
    /// <summary>
    /// Pause after each finished score; UpdateScoresTally halves it when the finished score was
    /// zero.
    /// </summary>
    const float MAX_WAIT_TIME_INBETWEEN_SCORES = 0.250f;
    // While the scores have a variable time based on the score amount we don't want to go beyond a certain threshold,
    // this limit helps defines that threshold
    const float MAX_TIME_WAIT_FOR_EARLY_FINISH = 0.300f;
    
    /// <summary>
    /// Each full block of 50 points adds 0.25 s to a score's tally time. Example: 230 points is 4
    /// whole chunks, so 1.0 s.
    /// </summary>
    const float MAX_TIME_PER_SCORE = 500f * 0.001f;
    const float MAX_TIME_PER_SCORE_CHUNK = 250f * 0.001f;
    const int SCORE_CHUNK_SIZE = 50;
    
    const float MIN_TIME_BETWEEN_BURSTS = 0.75f;
    const float MAX_TIME_BETWEEN_BURSTS = 1.05f;
    
    Sprite[]     m_ScoreSprites     = null;
    Vector2 m_NextLevelVPOffset = Vector2.zero;
    Vector2 m_LevelSelectVPOffset = Vector2.zero;
    Vector2 m_RetryVPOffset     = Vector2.zero;
    public UnityEngine.Vector2 m_ResultsTextOffset = new UnityEngine.Vector2(0,0);
    public float m_ResultsTextSize = 0;
    Vector3 m_WinSpriteOffset = Vector3.zero;
    
    const float MAX_TIME_FOR_FF_UPDATE = 1.5f;
    Sprite        ffCreditSprite      = null;
    FlowerPanel   fPanel              = null;
    /// <summary>
    /// ffTallyCurrent is the foxfire balance before this run's reward; ffTallyCollected is the
    /// reward after the multiplier. UpdateFoxfire animates between the two.
    /// </summary>
    int           ffTallyCurrent      = 0;
    int           ffTallyCollected    = 0;
    /// <summary>
    /// Set when every medal has faded in; Update waits for it before launching the win bursts.
    /// </summary>
    bool m_MedalFadedIn     = false;
    float m_ElapsedTallyPct  = 0.0f;
    float elapsedFFUpdateTime = 0.0f;
    /// <summary>
    /// Requested by touch, controller buttons or back, and read by the tally loops to stop early.
    /// m_FinishedScoreTally is set once the tally coroutine has filled in all final values.
    /// </summary>
    bool m_SkipScoreTally      = false;
    bool m_FinishedScoreTally  = false;
    public bool m_NewHighScore      = false;
    
    /// <summary>
    /// Out values from GetNextStage in Start. m_IsNewWorld makes both leaving paths move the
    /// level-select page to m_NextWorldIndex.
    /// </summary>
    bool m_IsNextWorld         = false;
    bool m_IsNewWorld          = false;
    bool m_HasNextStage        = false;
    
    /// <summary>
    /// Accumulates frame time so Update restarts the button bounce every BOUNCE_TIME seconds.
    /// BOUNCE_TIME is also the particle energy of gold bursts.
    /// </summary>
    float m_elapsedTime = 0;
    const float BOUNCE_TIME = 3.5f;
    PlayerCharacter player_caracter;
    ControllerMenu mogaMenu;
    
    /// <summary>
    /// One-shot guards: the medal fade and the high-score bursts start at most once, the native
    /// "total" label is set up once, and the native results label is set once.
    /// </summary>
    bool m_BeganShowingMedal = false;
    bool m_BeganDetonatingHighScoreBursts = false;
    bool m_DidShowTotal = false;
    /// <summary>
    /// Next standard burst to schedule; Update raises it once per frame until it reaches
    /// m_MaxBursts.
    /// </summary>
    int currentBurstIndex = 0;
    bool m_DidSetResultsText = false;
    
#endregion VARIABLE

    
#region DELEGATE
    /// <summary>
    /// Shortcut to the stage that was just played. It is null when the scene runs without a stage,
    /// which selects the debug paths in Start.
    /// </summary>
    GameStage CGameStage {
        get { return GameManager.instance.current_stage; }
    }
#endregion DELEGATE

#region APP_DELEGATE
    /// <summary>
    /// Picks the panel size, button viewport positions, results text placement and divider size per
    /// device. The score grid corner is moved by the panel offset at the end, so every icon offset
    /// built in Start already includes it.
    /// </summary>
    void Awake() {
        
        if (GameManager.instance.iPad)
        {
            m_PanelSize   = new Vector2(834.0f, 566.0f);
            m_PanelOffset = new Vector2(0.0f, -15.0f);
            
            m_RetryVPOffset     = new Vector2(0.58f, 0.22f);
            m_LevelSelectVPOffset    = new Vector2(0.70f, 0.22f);
            m_NextLevelVPOffset = new Vector2(0.82f, 0.22f);
            
            m_ResultsTextOffset = new UnityEngine.Vector2(-208.0f,-212.0f);
            m_ResultsTextSize = 378.0f;
            
            m_DividerSize.x = 344f;
            m_DividerSize.y = 2f;
            
            m_DividerOffset.x = -214.0f;
        }
        else
        {
            m_PanelSize   = new Vector2(800.0f, 540.0f);
            m_PanelOffset = new Vector2(0.0f, -30.0f);
            
            m_RetryVPOffset     = new Vector2(0.6f, 0.158f);
            m_LevelSelectVPOffset    = new Vector2(0.72f, 0.158f);
            m_NextLevelVPOffset = new Vector2(0.84f, 0.158f);
            
            m_ResultsTextOffset = new UnityEngine.Vector2(-182.0f,-220.0f);
            m_ResultsTextSize = 364.0f;
            
            // Non-iPad layout raises the grid and tightens spacing. Top-left Y goes from 220 to
            // 200, then becomes 170 after the -30 panel offset below.
            IC_TOPLEFT_Y -= 20.0f;
            SCORE_DIVIDER_IC_YOFFSET -= 8.0f;
            m_DividerSize.x = 350f;
            m_DividerSize.y = 2f;
            
            m_DividerOffset.x = -184.0f;
            
            IC_VGAP_Y -= 4.0f;
        }
        
        IC_TOPLEFT_X += m_PanelOffset.x;
        IC_TOPLEFT_Y += m_PanelOffset.y;
        
    }
#endregion APP_DELEGATE
    /// <summary>
    /// Plays a one-shot scale bounce on the localized button sprite manager. The curve overshoots
    /// to 1.25, dips to 0.85 and settles through 1.05 to 1.0 at quarter steps of time. After
    /// playback the scale is forced to one and the Animation component is destroyed, so each call
    /// adds a fresh component.
    /// </summary>
    IEnumerator BounceButtonsIn(float time)
    {
         AnimationCurve scale_curves = new AnimationCurve(new Keyframe(0.0f, 1),
                                             new Keyframe(time*0.25f, 1.25f),
                                             new Keyframe(time*0.5f, 0.85f),
                                             new Keyframe(time*0.75f, 1.05f),
                                             new Keyframe(time, 1.0f));
    
         AnimationClip bounceIn = new AnimationClip();
         bounceIn.name = "Button Bounce Effect";
         
         bounceIn.SetCurve("", typeof(Transform), "localScale.x", scale_curves);
         bounceIn.SetCurve("", typeof(Transform), "localScale.y", scale_curves);
         bounceIn.SetCurve("", typeof(Transform), "localScale.z", scale_curves);
    
        // The component is destroyed at the end of each run, so Update's repeated calls every
        // BOUNCE_TIME seconds need to add it again here.
        if(sm_localized_btns.animation == null)
        {
            sm_localized_btns.gameObject.AddComponent<Animation>();
        }
        
        sm_localized_btns.animation.AddClip(bounceIn, bounceIn.name);
        sm_localized_btns.animation[bounceIn.name].blendMode = AnimationBlendMode.Blend;
        
        sm_localized_btns.animation.CrossFade(bounceIn.name);
        
        // Waits frame by frame until the clip stops, so the cleanup below never cuts the bounce
        // short.
        while(sm_localized_btns.animation.isPlaying)
        {
            yield return null;
        }
        sm_localized_btns.animation[bounceIn.name].time = time; // Set to the last possible frame.
        sm_localized_btns.transform.localScale = Vector3.one; // Reset to 1
        Destroy(sm_localized_btns.animation); //Then remove the animation component
        yield break;
    }
    /// <summary>
    /// Builds the whole screen in one pass. Scores and layout are computed first, because icon,
    /// divider, medal and total positions all derive from m_ICOffsets and m_SVOffsets. Save and
    /// unlock work follows grading, and the buttons are created after the sprites. The tally
    /// coroutine, controller setup and ads come last.
    /// </summary>
    void Start() {
        
        // Created here only if nothing was assigned. The sheet name depends on RF_IsSamsungBuild.
        if (sm_localized_btns == null)
        {
            sm_localized_btns = NNAIGUI.CreateSpriteManager("SM: Localized Buttons", 
                (NativeExtern.RF_IsSamsungBuild()) ? "lo_ui_localized_fullversion" : "lo_ui_localized_noads",
                gameObject,
                "LiftOff/Sprite/VertexColorBlend",
                3000);
        }    
        
        // Leaderboards are only updated with positive run totals.
        if(CGameStage != null)
        {
            if(CGameStage.Totals.FlowerocketsDetonated > 0) {
                NativeExtern.Leaderboard_UpdateReport((int)LeaderboardID.FLOWERS_LAUNCHED, CGameStage.Totals.FlowerocketsDetonated);
            }
            
            if(CGameStage.Totals.FoxfireCollected > 0) {
                NativeExtern.Leaderboard_UpdateReport((int)LeaderboardID.FOXFIRES_COLLECTED, CGameStage.Totals.FoxfireCollected);
            }
            
        }
        
        // Top-left corner in GUI space with the origin at screen centre. Example: a 960×640 screen
        // gives (-480, 320).
        Vector2 screen_TL = new Vector2(-GameManager.instance.ScreenSize.x*0.5f, GameManager.instance.ScreenSize.y*0.5f);
        
        // Win sprite offset: target offset of clear slash
        m_WinSpriteOffset = (Vector3)(new Vector2(0, m_PanelSize.y*0.5f) + m_PanelOffset);
        m_WinSpriteOffset.z = kDepth_GUI;
        // Setup NEXT
        m_NextLevelBtnData = new Vector2[][] {
            UIData.instance.ShellTexData("nextlevel_paw"),
            UIData.instance.ShellTexData("nextlevel_paw_down"),
        };
        
        m_LevelSelectBtnData = new Vector2[][] {
            UIData.instance.ShellTexData("levelselect_paw_up"),
            UIData.instance.ShellTexData("levelselect_paw_down"),
        };
        
        m_RetryBtnData = new Vector2[][] {
            UIData.instance.ShellTexData("retry_paw_up"),
            UIData.instance.ShellTexData("retry_paw_down"),
        };
        
        //Positions for the divider.
        m_DividerData = UIData.instance.ShellTexData("thinblack_bar_win");
        
        
        // NonZeroScores decides how many icon and value slots are laid out. ToArray supplies the
        // values, with the total as the last entry.
        if (CGameStage != null) {
            m_NumICUsed  = CGameStage.Totals.NonZeroScores;
            m_EarnedScores = CGameStage.Totals.ToArray();
        } else {
            m_NumICUsed  = DBG_SUMMARYDATA.NonZeroScores;
            m_EarnedScores = DBG_SUMMARYDATA.ToArray();
        }
        
        // Four or fewer icons fill at most two rows, so the block moves down to stay centred in
        // the panel: 40 on iPad, 30 elsewhere.
        if (GameManager.instance.iPad) {
            if (m_NumICUsed <= 4) {
                IC_TOPLEFT_Y += 40.0f;
            }
        } else {
            if (m_NumICUsed <= 4) {
                IC_TOPLEFT_Y += 30.0f;
            }
        }
        
        
        // A negative total is shown and tallied as zero. The save below clamps the score the same
        // way.
        m_EarnedScores[m_EarnedScores.Length-1] = System.Math.Max(m_EarnedScores[m_EarnedScores.Length-1], 0);
        
        // Clear current with earned.
        m_ShownScores = new int[m_EarnedScores.Length];
        System.Array.Clear(m_ShownScores, 0, m_ShownScores.Length);
        
        // Per-score durations in whole chunks, using integer division. Example: 120 points gives 2
        // chunks, so 0.5 s and a rate of 2 per second. Below 50 points the duration is 0 and the
        // rate becomes infinite, so that score completes on its first frame.
        m_SVTallyRate = new float[m_EarnedScores.Length];
        for(int i = 0; i < m_SVTallyRate.Length; i++) {
            m_SVTallyRate[i] = MAX_TIME_PER_SCORE_CHUNK * (Mathf.Abs(m_EarnedScores[i]) / SCORE_CHUNK_SIZE);
        }
        m_CurrentTallyRate = 1.0f / m_SVTallyRate[0];
        
        // Set points
        m_ICData = new Vector2[][] {
                                        UIData.instance.ShellTexData("red_flower_win"),
                                        UIData.instance.ShellTexData("fire_win"),
                                        UIData.instance.ShellTexData("finale_flower_win"),
                                        UIData.instance.ShellTexData("flower_ring_win"),
                                        UIData.instance.ShellTexData("skull_win"),
                                        UIData.instance.ShellTexData("clock_win")
                                      };
        
        List<Vector3> l_ICOffsets = new List<Vector3>();
        
        List<Vector3> l_SVOffsets = new List<Vector3>();
        
        Vector3 l_NewOffset;
        // Lays icons out two per row: even slots in the left column, odd slots IC_HGAP_X to the
        // right, with each pair one IC_VGAP_Y lower. Each value sits SV_HGAP_X right of its icon,
        // at text depth.
        for (int i = 0; i < m_NumICUsed; i++)
        {
            l_NewOffset = new Vector3(screen_TL.x + IC_TOPLEFT_X, screen_TL.y - IC_TOPLEFT_Y, kDepth_GUI);
            if (i % 2 != 0) {
                l_NewOffset.x += IC_HGAP_X;
            }
            l_NewOffset.y -= (int)(i / 2) * IC_VGAP_Y;
            l_ICOffsets.Add(l_NewOffset);
            l_SVOffsets.Add(new Vector3(l_NewOffset.x + SV_HGAP_X, l_NewOffset.y, kDepth_Text));
        }
        
        m_ICOffsets = l_ICOffsets.ToArray();
        m_SVOffsets = l_SVOffsets.ToArray();
        
        // With an odd count the final icon would sit alone in the left column, so it and its value
        // move to the right column. Example with 5 icons: slot 4 would be row 2 left, and ends up
        // row 2 right.
        if (m_NumICUsed % 2 != 0) {
            m_ICOffsets[m_ICOffsets.Length-1].x += IC_HGAP_X;
            m_SVOffsets[m_SVOffsets.Length-1].x += IC_HGAP_X;
        }
        
        m_MedalBGData    = UIData.instance.ShellTexData("blue_foxfire");
        // The medal background sits under the last row, two and a half divider offsets down. On
        // non-iPad that is 42 × 2.5 = 105 units below. Its X lines up with the first icon's
        // column.
        m_MedalBGOffset  = new Vector3(m_ICOffsets[0].x, m_ICOffsets[m_ICOffsets.Length-1].y - SCORE_DIVIDER_IC_YOFFSET*2.5f, kDepth_GUI);
        
        // Entry 0 aligns with the last icon's X and entry 1 with the last value's X, both on the
        // medal row. Start places the "total" label and total score from these.
        m_SVTotalOffsets = new Vector3[]{
                                new Vector3(m_ICOffsets[m_ICOffsets.Length-1].x, m_MedalBGOffset.y, kDepth_Text),
                                new Vector3(m_SVOffsets[m_SVOffsets.Length-1].x, m_MedalBGOffset.y, kDepth_Text)};
        
        
        // Set level values
        m_CurrentMedal = LiftOff.Defs.StageStatus.BRONZE;
        int score = 0;
        Stage last_played = null;

        if (CGameStage != null) {
            score = CGameStage.Totals.Score;
            string medalName = string.Empty;
    
            // Gold, silver and bronze are tested from the top down. Below gold, the parameter is
            // the points still needed for the next medal. Example with thresholds 500 and 300: a
            // score of 450 is silver and shows "50". Formatting a zero with "#,#" gives an empty
            // string.
            if (score >= CGameStage.MinimumScoreForGold) {
                m_ResultsTextFormat = "ID_WIN_NOHS";
                m_ResultsTextParam  = string.Empty;
                m_CurrentMedal      = LiftOff.Defs.StageStatus.GOLD;
                medalName = "Gold";
                medalAwardSFX = SoundManager.instance.createNewSFX("ui_3star", false);
            } else if (score >= CGameStage.MinimumScoreForSilver) {
                int value          = CGameStage.MinimumScoreForGold - score;
                m_ResultsTextFormat = "ID_WIN_2STAR";
                m_ResultsTextParam  = value.ToString("#,#");
                m_CurrentMedal      = LiftOff.Defs.StageStatus.SILVER;
                medalName = "Silver";
                medalAwardSFX = SoundManager.instance.createNewSFX("ui_2star", false);
            } else {
                int value         = CGameStage.MinimumScoreForSilver - score;
                m_ResultsTextFormat = "ID_WIN_1STAR";
                m_ResultsTextParam = value.ToString("#,#");
                m_CurrentMedal     = LiftOff.Defs.StageStatus.BRONZE;
                medalName = "Bronze";
                medalAwardSFX = SoundManager.instance.createNewSFX("ui_1star", false);
            }
            
            // Saving, unlocking, foxfire and achievements only happen when the game knows which
            // stage was played.
            last_played = GameManager.instance.LastPlayedStage;
            
            if (last_played != null) {
                // Send totals to Flurry
                NativeExtern.Flurry_LogEventWithParams( last_played.Label, 5, new string[] {
                    "Result",             medalName,
                    "Consumables Purchased", CGameStage.Totals.TotalConsumables.ToString(),
                    "Score",              CGameStage.Totals.Score.ToString(),
                    "Foxfire Collected",  CGameStage.Totals.FoxfireCollected.ToString(),
                    "Time",              ((int)CGameStage.Totals.TimeElapsed).ToString()
                });
                
                
                
                // Register that the stage was completed with the medal earned. 
                m_LevelLabel = last_played.Label;
                
                // We need to ascertain new high score before calling save complete otherwise it won't be new high score
                m_NewHighScore = (score >= last_played.HighScore);
                
                // Gold text is refined once the high-score result is known. With a new best it
                // uses ID_WIN_3STAR; otherwise the parameter is the gap to the stored high score.
                if(m_CurrentMedal == LiftOff.Defs.StageStatus.GOLD)
                {
                    if(m_NewHighScore)
                    {
                        m_ResultsTextFormat = "ID_WIN_3STAR";
                        m_ResultsTextParam  = string.Empty;
                    }
                    else
                    {
                        m_ResultsTextFormat = "ID_WIN_NOHS";
                        m_ResultsTextParam  = (last_played.HighScore - score).ToString("#,#");
                    }
                    
                }
                
               
                // TryUnlockSpecial runs before SaveComplete, so it still sees the stage state from
                // before this run is recorded.
                last_played.TryUnlockSpecial();
                int score_to_save = System.Math.Max(0, score);
                    
                
                last_played.SaveComplete(m_CurrentMedal, score_to_save);
                // Update page offset for level select
                IntPair l_Page = GameManager.instance.LevelSelectPageChange;
                l_Page.x = GameManager.instance.LastViewedPage;
                GameManager.instance.LevelSelectPageChange = l_Page;
                
                // Unlock next level                 
                GameManager.instance.GlobalGameData.UnlockSecret(last_played);
                
                // GetNextStage also reports, through out parameters, whether the next stage is in
                // a following world. The result decides whether the Next button is created at all.
                Stage next_stage = GameManager.instance.GlobalGameData.GetNextStage(last_played.Id, false, out m_IsNextWorld, out m_IsNewWorld);
                if(next_stage != null) {
                    m_HasNextStage = true;
                    next_stage.Unlock();
                    next_stage.WorldRef.SaveAll();
                }
                else {
                    m_HasNextStage = false;
                }
                
                // On entering a new world, the UID and freebie unlocks are set for the world just
                // completed. The logged world is WorldNumber plus one.
                if(m_IsNextWorld)
                {
                    m_NextWorldIndex = last_played.WorldIndex + 1;
                    GameManager.instance.SetUnlockedUIDsForWorld(last_played.WorldIndex);
                    GameManager.instance.SetFreebieUnlocksForWorld(last_played.WorldIndex);
                    if(last_played != null) NativeExtern.Flurry_LogEventWithParam("Unlocked World", "World", (last_played.WorldNumber+1).ToString());
                }
                // Persists every unlock and the saved result in one call, after SaveComplete, the
                // secret unlock and the next-stage unlock have all run.
                GameManager.instance.GlobalGameData.SaveAllData();
                
                // The stage's foxfire is tripled unless RF_IsFreemium reports true. Example: 10
                // collected becomes 30.
                float multiplier = 1;
                if(!NativeExtern.RF_IsFreemium())
                    multiplier = 3;
                
                // The balance is read before modifyFoxfire adds the reward, so UpdateFoxfire can
                // count from the old balance up to the new one.
                ffTallyCurrent = PlayerData.instance.Foxfire;
                ffTallyCollected = (int)(CGameStage.Totals.FoxfireCollected * multiplier);
                
                // Bankaccount update
                PlayerData.instance.modifyFoxfire(ffTallyCollected);
                            
                // Payday Achievement for collecting 5 Foxfire.
                AchievementsManager.instance.TryUnlockAchievement(ffTallyCollected, ACID.A006_BigPayday);
                AchievementsManager.instance.AddFoxfireCollected(ffTallyCollected);
                
                // Let's check foxfire achievements based off of the Total foxfire collected .. NOT the total foxfire collected in this session like we were before.
                AchievementsManager.instance.TryUnlockAchievement(AchievementsManager.instance.FoxfireCollected, ACID.A007_Thousandaire);
                
                // TotalConsumables from this run is passed to its achievement check. The
                // thousandaire check above uses the running lifetime count instead.
                AchievementsManager.instance.TryUnlockAchievement(CGameStage.Totals.TotalConsumables, ACID.A023_TotallyConsumed);
            }
        }
        
        // A HUD camera always wins over a preassigned one. A new GUI camera is created only when
        // neither exists.
        if (GameManager.instance.hud_camera != null) {
            m_GUICam = GameManager.instance.hud_camera;
        } else if (m_GUICam == null) {
            m_GUICam = NNAIGUI.CreateGUICamera("Win");
        }
        
        
        // For languages where IsEFIGS is true, the results and "total" text are in-scene text
        // meshes. Otherwise they come from native labels set in UpdateScores and Update.
        if (StringDB.instance.IsEFIGS()) {
            // Set text
            m_ResultsSTM = ShadowedTextMesh.Create("Results Text", GlobalDefines.SINGLE_SLEEVE_MESH, 
                                        string.Empty, transform, 5.1f, Color.white, Color.black, TextAnchor.MiddleCenter);
            m_ResultsSTM.Position = new Vector3(m_ResultsTextOffset.x, m_ResultsTextOffset.y, kDepth_Text);
            m_ResultsSTM.RenderQueue = 3000;
            m_ResultsSTM.ObjectLayer = Layer.Gui;
            // The results string is the localized format from m_ResultsTextFormat filled with
            // m_ResultsTextParam, wrapped at WIN_TEXT_WIDTH.
            ShadowedTextMesh.SetWrappedText(m_ResultsSTM, 
                string.Format(StringDB.instance.GetString(m_ResultsTextFormat),m_ResultsTextParam), WIN_TEXT_WIDTH);
            m_ResultsSTM.Hide(); // hide until win stuff is done
            
            m_TotalTextSTM   = ShadowedTextMesh.Create("Total Text", GlobalDefines.SINGLE_SLEEVE_MESH, 
                                        StringDB.instance.GetString("ID_TOTAL"), transform, 6.8f, Color.green, Color.black, TextAnchor.MiddleRight);
            m_TotalTextSTM.Position = new Vector3(m_SVTotalOffsets[0].x, m_SVTotalOffsets[1].y-2.0f, kDepth_Text); // -2.0f for the Y offset makes them align none-the-less silly that they don't already.
            m_TotalTextSTM.RenderQueue = 3000;
            m_TotalTextSTM.ObjectLayer = Layer.Gui;
            m_TotalTextSTM.Hide(); // hide until win stuff is done
        }
        
        // Total text element.
        // Set score value with shadowed text mesh
        m_TotalScoreSTM = ShadowedTextMesh.Create("Total Score Text", GlobalDefines.SINGLE_SLEEVE_MESH, 
                                    string.Empty, transform, 6.8f, Color.green, Color.black, TextAnchor.MiddleRight);
        m_TotalScoreSTM.Position = new Vector3(m_SVTotalOffsets[1].x, m_SVTotalOffsets[1].y-2.0f, kDepth_Text); 
        m_TotalScoreSTM.RenderQueue = 3000;
        m_TotalScoreSTM.ObjectLayer = Layer.Gui;
        m_TotalScoreSTM.Hide(); // hide until win stuff is done
        
        
        // Sprite managers
        NNAIGUI.SetGUICameraPosition(m_GUICam);
        
        //Previous parent, and place
        transform.position = Vector3.zero;
        // The GUI camera is parented to this object at the origin. GUI sprites attached to the
        // camera's GameObject therefore move with this screen.
        m_GUICam.transform.parent = transform;
        
        if (sm_main == null) {
            sm_main     = NNAIGUI.CreateSpriteManager("SM: Shell", 
                                                        "lo_ui_menus_sprite",
                                                        m_GUICam.gameObject,
                                                        "LiftOff/Sprite/VertexColorBlend", 
                                                        3000);
        }

        // The Facebook and foxfire sprite managers use render queue 3003, drawing after the 3000
        // queue of the other managers.
        if (sm_facebook == null) {
            sm_facebook     = NNAIGUI.CreateSpriteManager("SM: Facebook Select", 
                                                            "lo_ui_menus_facebook",
                                                            gameObject,
                                                            "LiftOff/Sprite/VertexColorBlend",
                                                            3003);
        }
        
        if(sm_foxfire == null) {
            sm_foxfire = NNAIGUI.CreateSpriteManager("SM: Foxfire", 
                                                        "lo_ui_menus_sprite",
                                                        m_GUICam.gameObject,
                                                        "LiftOff/Sprite/VertexColorBlend",
                                                        3003);
        }
        
        // The results sheet is chosen by language group: IsEF, IsCRFB, or the rest.
        if(sm_results == null) {
            if (StringDB.instance.IsEF()) {
                sm_results = NNAIGUI.CreateSpriteManager("SM: Localized WinMiss(EF)", "lo_ui_localized_winmiss_EF",
                    gameObject, "LiftOff/Sprite/VertexColorBlend",
                    3000);
            } else if (StringDB.instance.IsCRFB()) {
                sm_results = NNAIGUI.CreateSpriteManager("SM: Localized WinMiss(CRFB)", "lo_ui_localized_winmiss_ChRuFiPor",
                    gameObject, "LiftOff/Sprite/VertexColorBlend",
                    3000);
            } else {
                sm_results = NNAIGUI.CreateSpriteManager("SM: Localized WinMiss(IGSJK)", "lo_ui_localized_winmiss_IGSJK",
                    gameObject, "LiftOff/Sprite/VertexColorBlend",
                    3000);
            }
        }
        
        
        // Picks the localized "win" title. Most languages sit 10 units higher; the CH variant sits
        // 5 lower, and the default sheet keeps the panel-top offset.
        if (m_WinSprite == null) {
            Vector2[] win_txt_data;
            switch(((LANG)StringDB.instance.LangIndex)) {
                case LANG.FR: win_txt_data = UIData.instance.ShellTexData("FR_win");
                    m_WinSpriteOffset.y += 10.0f;
                break; case LANG.IT: win_txt_data = UIData.instance.ShellTexData("IT_win");
                break; case LANG.DE: win_txt_data = UIData.instance.ShellTexData("DE_win");
                break; case LANG.ES: win_txt_data = UIData.instance.ShellTexData("SP_win");
                    m_WinSpriteOffset.y += 10.0f;
                break; case LANG.JA: win_txt_data = UIData.instance.ShellTexData("JP_win");
                    m_WinSpriteOffset.y += 10.0f;
                break; case LANG.KO: win_txt_data = UIData.instance.ShellTexData("KO_win");
                    m_WinSpriteOffset.y += 10.0f;
                break; case LANG.RU: win_txt_data = UIData.instance.ShellTexData("RU_win");
                    m_WinSpriteOffset.y += 10.0f;
                break; case LANG.FN: win_txt_data = UIData.instance.ShellTexData("FN_win");
                    m_WinSpriteOffset.y += 10.0f;
                break; case LANG.CH: win_txt_data = UIData.instance.ShellTexData("CH_win");
                    m_WinSpriteOffset.y -= 5.0f;
                break; case LANG.BPT: win_txt_data = UIData.instance.ShellTexData("BPT_win");
                   m_WinSpriteOffset.y += 10.0f;
                break; default: win_txt_data = UIData.instance.ShellTexData("win");
                break;
            }
        
            m_WinSprite     = NNAIGUI.AddSprite("Sprite: Win text",
                                                sm_results, 
                                                m_GUICam.gameObject, 
                                                win_txt_data,
                                                m_WinSpriteOffset,
                                                false);
        }
        
        // Reapplied even when the sprite already existed, so the language nudge above only changes
        // a newly built title.
        m_WinSprite.SetOffset(m_WinSpriteOffset);

        if (fPanel == null) {
            fPanel = NNAIGUI.SetupFlowerPanel("Panel: Win Body", m_GUICam.gameObject, m_PanelSize, new Vector3(m_PanelOffset.x, m_PanelOffset.y, kDepth_Panel), 3000);
            fPanel.IntegrateSM = true;
        }
        
        Vector2[] ffData = UIData.instance.ShellTexData("foxfire_credits_rightcorner");
        // Any foxfire credit sprite from an earlier setup is removed before a new one is added.
        if (ffCreditSprite != null) {
            sm_foxfire.RemoveSprite(ffCreditSprite);
        }

        // Credit sprite and foxfire text are shifted left by ShopUpData[1].x, the second sheet
        // entry, which this file uses as a sprite size elsewhere.
        Vector3 ffOffset = NNAIGUI.FoxfireOffset;
        ffOffset.x -= NNAIGUI.ShopUpData[1].x;
        
        ffCreditSprite      = NNAIGUI.AddSprite("Sprite: Foxfire Credit",
                                                 sm_foxfire,
                                                 m_GUICam.gameObject,
                                                 ffData[0],
                                                 ffData[1],
                                                 ffOffset,
                                                 ffData[1],
                                                 false);
        

        m_FoxfireTextOffset = NNAIGUI.FoxfireTextOffset;
        m_FoxfireTextOffset.x -= NNAIGUI.ShopUpData[1].x;
        m_FoxfireTextOffset.z = kDepth_Text;

        // Setup buttons last, so click states work.
        string l_ButtonName           = string.Empty;
        Vector2 l_ButtonOffset        = Vector2.zero;
        Vector2[][] l_ButtonImageData = null;
        // One pass per nav slot. The switch picks name, up/down images and viewport position. Next
        // is skipped when there is no next stage, leaving its slot null.
        for (int i = 0; i < MAX_NAV_BTNS; i++) {
            switch(i) {
                case NAV_NEXT         : l_ButtonName = "Button: Next Level";  l_ButtonImageData = m_NextLevelBtnData;   l_ButtonOffset = m_NextLevelVPOffset;     break;
                case NAV_LEVEL_SELECT : l_ButtonName = "Button: Level Select"; l_ButtonImageData = m_LevelSelectBtnData;  l_ButtonOffset = m_LevelSelectVPOffset;  break;
                case NAV_RETRY        : l_ButtonName = "Button: Retry";        l_ButtonImageData = m_RetryBtnData;         l_ButtonOffset = m_RetryVPOffset;         break;
            }
            
            if(i == NAV_NEXT && !m_HasNextStage)
                continue;
            
            m_NavBtns[i]        = NNAIGUI.AddTextLessButton(l_ButtonName,
                                                    m_GUICam.gameObject,
                                                    sm_main,
                                                    GUIButton.LabelStyle.NONE,
                                                    GUIButton.PressedStyle.DEFAULT_PRESSED,
                                                    Vector2.one,
                                                    l_ButtonOffset,
                                                    kDepth_GUI,
                                                    l_ButtonImageData[0],
                                                    l_ButtonImageData[1],
                                                    null,
                                                    null,
                                                    GUIButtonSoundType.Confirm);
        }

        // Setup Shop Button
        m_ShopBtn = NNAIGUI.AddTextLessButton("Button: Shop",
                                                   m_GUICam.gameObject,
                                                   sm_main,
                                                   GUIButton.LabelStyle.NONE,
                                                   GUIButton.PressedStyle.DEFAULT_PRESSED,
                                                   Vector2.one,
                                                   NNAIGUI.ShopBtnPos,
                                                   kDepth_GUI,
                                                   NNAIGUI.ShopUpData,
                                                   NNAIGUI.ShopDownData,
                                                   null,
                                                   null,
                                                   GUIButtonSoundType.Purchase);
        // Adds 15 units of touch area around the shop button on each axis.
        m_ShopBtn.TouchPadding = new Vector2(15f, 15f);
        
        
        // Twitter Button
        if(GameManager.twitterEnabled && NativeExtern.HaveTwitter()
        && (GameManager.instance.owned_tw_achievements_ids.Count + GameManager.instance.owned_tw_highscores_ids.Count) > 0)
        {
            twitterBtn = NNAIGUI.AddTextLessButton("Button: Twitter",
                                                   gameObject,
                                                   sm_facebook,
                                                   GUIButton.LabelStyle.NONE,
                                                   GUIButton.PressedStyle.DEFAULT_PRESSED,
                                                   Vector2.one,
                                                   NNAIGUI.TwitterBtnResPos,
                                                   kDepth_GUI,
                                                   NNAIGUI.TwitterBUpData,
                                                   NNAIGUI.TwitterBDownData,
                                                   null,
                                                   null,
                                                   GUIButtonSoundType.Confirm);
            twitterBtn.TouchPadding = new Vector2(15f, 15f);
            GenericSocialTemplate.PaintTip(SocialType.SOCIAL_TWITTER, sm_facebook, gameObject, null, guiCam, true);
        }

        // Facebook Button
        if(GameManager.facebookEnabled
        && (GameManager.instance.owned_fb_achievements_ids.Count + GameManager.instance.owned_fb_highscores_ids.Count) > 0)
        {
            facebookBtn = NNAIGUI.AddTextLessButton("Button: Facebook",
                                                    gameObject,
                                                    sm_facebook,
                                                    GUIButton.LabelStyle.NONE,
                                                    GUIButton.PressedStyle.DEFAULT_PRESSED,
                                                    Vector2.one,
                                                    NNAIGUI.FacebookBtnResPos,
                                                    kDepth_GUI,
                                                    NNAIGUI.FacebookBUpData,
                                                    NNAIGUI.FacebookBDownData,
                                                    null,
                                                    null,
                                                    GUIButtonSoundType.Confirm);
            facebookBtn.TouchPadding = new Vector2(15f, 15f);
            GenericSocialTemplate.PaintTip(SocialType.SOCIAL_FACEBOOK, sm_facebook, gameObject, null, guiCam, true);
        }

        
        
        //Full Version
        Vector2 spriteoffset = (GameManager.instance.iPad) ? new Vector2(0.92f, 0.36f) : new Vector2(0.92f, 0.36f);
        m_FullVersionBtn = NNAIGUI.AddTextLessButton("Button: Localized Full Version",
                                               gameObject,
                                               sm_localized_btns,
                                               GUIButton.LabelStyle.NONE,
                                               GUIButton.PressedStyle.DEFAULT_PRESSED,
                                               Vector2.one,
                                               spriteoffset,
                                               kDepth_GUI,
                                               UIData.instance.GetLocalizedFullVersionSheet(false),
                                               UIData.instance.GetLocalizedFullVersionSheet(true),
                                               null,
                                               null,
                                               GUIButtonSoundType.Confirm);
                                               
        // Uses the chosen GUI camera for this button, which is parented to this object rather than
        // to the camera.
        m_FullVersionBtn.RefCam = guiCam;
        
        // Owners of the full version never see the upgrade button. Otherwise it bounces in once
        // now, unless controller menus are in use.
        if(PlayerData.instance.FullVersion)
        {
            m_FullVersionBtn.SetHidden(true);
        }
        else
        {
            if (!GameManager.UseMogaMenus())
            {
              StartCoroutine(BounceButtonsIn(1.0f));
            }
            
            m_FullVersionBtn.SetHidden(false);
        }
        
        
        
        // Creates one hidden icon per set bit, packed into consecutive slots j, so the sprite
        // order follows bit order. Example: bits 0, 1 and 4 set give icons in slots 0, 1 and 2
        // with data entries 0, 1 and 4.
        m_ScoreSprites = new Sprite[m_NumICUsed];
        for(int i = 0,j = 0; i < MAX_IC_INDICES; i ++) {
            if (((CGameStage.Totals.Bitfield >> i) & 1) > 0) {
                Sprite l_ScoreSprite = NNAIGUI.AddSprite(string.Format("IC{0}-{1}",i,j),
                                                sm_main,
                                                m_GUICam.gameObject,
                                                m_ICData[i],
                                                m_ICOffsets[j],
                                                false
                                               );
                l_ScoreSprite.hidden = true; // unhide when needed
                m_ScoreSprites[j] = l_ScoreSprite;
                j ++;
            }
        }
        m_MedalBG     = NNAIGUI.AddSprite("Blue Flower",
                                    sm_main,
                                    m_GUICam.gameObject,
                                    m_MedalBGData,
                                    m_MedalBGOffset,
                                    false
                                   );
        // Stays hidden until the tally ends; UpdateScores draws the level label only once it is
        // visible.
        m_MedalBG.hidden = true;
        
        goldSpriteData = UIData.instance.ShellTexData("smallgold_win");
        greySpriteData = UIData.instance.ShellTexData("smallgrey_win");
        
        // Set medals
        float medalYOffset = m_MedalBGOffset.y - ((m_MedalBGData[1].y*0.5f) - (goldSpriteData[1].y*0.5f));
        // Each case builds three medals left to right, spaced one medal width apart around the
        // background's X. Bronze has one gold, silver two and gold three; the rest use grey data.
        switch(m_CurrentMedal) {
            case LiftOff.Defs.StageStatus.BRONZE:
                // Add sprites in order
                m_Medals = new Sprite[] {
                    NNAIGUI.AddSprite("Sprite: Medal 1/3",
                                        sm_main,
                                        m_GUICam.gameObject,
                                        goldSpriteData[0],
                                        goldSpriteData[1],
                                        new Vector3(m_MedalBGOffset.x - goldSpriteData[1].x, medalYOffset, kDepth_GUI),
                                        false
                                       ),
                    NNAIGUI.AddSprite("Sprite: Medal 2/3",
                                        sm_main,
                                        m_GUICam.gameObject,
                                        greySpriteData[0],
                                        greySpriteData[1],
                                        new Vector3(m_MedalBGOffset.x, medalYOffset, kDepth_GUI),
                                        false
                                       ),
                    NNAIGUI.AddSprite("Sprite: Medal 3/3",
                                        sm_main,
                                        m_GUICam.gameObject,
                                        greySpriteData[0],
                                        greySpriteData[1],
                                        new Vector3(m_MedalBGOffset.x + goldSpriteData[1].x, medalYOffset, kDepth_GUI),
                                        false
                                       )
                };
            break; case LiftOff.Defs.StageStatus.SILVER:
                // Add sprites in order
                m_Medals = new Sprite[] {
                    NNAIGUI.AddSprite("Sprite: Medal 1/3",
                                        sm_main,
                                        m_GUICam.gameObject,
                                        goldSpriteData[0],
                                        goldSpriteData[1],
                                        new Vector3(m_MedalBGOffset.x - goldSpriteData[1].x, medalYOffset, kDepth_GUI),
                                        false
                                       ),
                    NNAIGUI.AddSprite("Sprite: Medal 2/3",
                                        sm_main,
                                        m_GUICam.gameObject,
                                        goldSpriteData[0],
                                        goldSpriteData[1],
                                        new Vector3(m_MedalBGOffset.x, medalYOffset, kDepth_GUI),
                                        false
                                       ),
                    NNAIGUI.AddSprite("Sprite: Medal 3/3",
                                        sm_main,
                                        m_GUICam.gameObject,
                                        greySpriteData[0],
                                        greySpriteData[1],
                                        new Vector3(m_MedalBGOffset.x + goldSpriteData[1].x, medalYOffset, kDepth_GUI),
                                        false
                                       )
                };
            break; case LiftOff.Defs.StageStatus.GOLD:
                // Add sprites in order
                m_Medals = new Sprite[] {
                    NNAIGUI.AddSprite("Sprite: Medal 1/3",
                                        sm_main,
                                        m_GUICam.gameObject,
                                        goldSpriteData[0],
                                        goldSpriteData[1],
                                        new Vector3(m_MedalBGOffset.x - goldSpriteData[1].x, medalYOffset, kDepth_GUI),
                                        false
                                       ),
                    NNAIGUI.AddSprite("Sprite: Medal 2/3",
                                        sm_main,
                                        m_GUICam.gameObject,
                                        goldSpriteData[0],
                                        goldSpriteData[1],
                                        new Vector3(m_MedalBGOffset.x, medalYOffset, kDepth_GUI),
                                        false
                                       ),
                    NNAIGUI.AddSprite("Sprite: Medal 3/3",
                                        sm_main,
                                        m_GUICam.gameObject,
                                        goldSpriteData[0],
                                        goldSpriteData[1],
                                        new Vector3(m_MedalBGOffset.x + goldSpriteData[1].x, medalYOffset, kDepth_GUI),
                                        false
                                       )
                };
            break;
        }
        
        // Medals start fully transparent; DoFadeInMedals raises alpha and shrinks them one after
        // another.
        foreach(Sprite sMedal in m_Medals) {
            sMedal.SetColor(new Color(1.0f, 1.0f, 1.0f, 0.0f));
        }

        // The level label is drawn a quarter medal height above the medal background's centre
        // offset.
        m_LevelLabelOffset = new Vector3(m_MedalBGOffset.x, m_MedalBGOffset.y + (goldSpriteData[1].y*0.25f), kDepth_Text);
        
        
        // The divider sits SCORE_DIVIDER_IC_YOFFSET below the last icon row and stays hidden until
        // the tally reaches the total.
        if (m_DividerSprite == null) {
             m_DividerOffset.y = m_ICOffsets[m_ICOffsets.Length-1].y- SCORE_DIVIDER_IC_YOFFSET;
            m_DividerSprite     = NNAIGUI.AddSprite("Sprite: Horizontal Divider",
                                                sm_main,
                                                m_GUICam.gameObject,
                                                m_DividerData[0],
                                                m_DividerData[1],
                                                m_DividerOffset,
                                                m_DividerSize,
                                                false
                                               );
            m_DividerSprite.hidden = true; // unhide when needed
        }

        // Make Character 
        Vector3 camOffsetPos = new Vector3(-3.5f,-1,-12);
        if(!GameManager.instance.iPad)
            camOffsetPos = new Vector3(-4.5f,-0.55f,-11);

        // The player-model camera is created at one depth above the GUI camera and attached to the
        // character. The character and its fox model are reset to identity rotation so the model
        // faces the camera.
        if (CGameStage != null) {
            playerCamera  = NNAIGUI.CreatePlayerModelCamera("WIN: Player Camera",
                                                            m_GUICam.depth + 1,
                                                            CGameStage.pc.gameObject
                                                           );
            player_model = GameObject.Find("WIN: Player Camera");
			playerCamera.transform.localPosition = camOffsetPos;
			CGameStage.pc.transform.localRotation = Quaternion.identity;
			CGameStage.pc.FoxModel.transform.localRotation = Quaternion.identity;
            player_caracter = CGameStage.pc;
        } else {
            // Debug path: a bare PlayerCharacter is created so the camera and animations have a
            // target without a loaded stage.
            GameObject p_Go = new GameObject("DBG_ONLY: Player Character");
            pc = p_Go.AddComponent<PlayerCharacter>();
            playerCamera  = NNAIGUI.CreatePlayerModelCamera("WIN: Player Camera",
                                                            m_GUICam.depth + 1,
                                                            pc.gameObject
                                                           );
            player_model = GameObject.Find("WIN: Player Camera");
            playerCamera.transform.localPosition = camOffsetPos;
            pc.TheTransform.localRotation = Quaternion.identity;
            pc.FoxModel.transform.localRotation = Quaternion.identity;
            player_caracter = pc;
        }
        
        // Make Fireworks camera
        fireworksCamera = new GameObject("WIN: Fireworks Camera", new System.Type[] {typeof(Camera)}).camera;
        fireworksCamera.clearFlags = CameraClearFlags.Depth; // Don't clear the screen, just overlay from the player model camera.
        fireworksCamera.orthographic = true;
        fireworksCamera.far = 200.0f;
        fireworksCamera.depth = m_GUICam.depth - 1; // Under the Player camera and over the GUI camera.
        // The fireworks camera renders only the Firework layer, so the burst objects parented to
        // it are the only thing it draws.
        fireworksCamera.cullingMask = (1 << Layer.Firework);
        fireworksCamera.orthographicSize = 50.0f;
        fireworksCamera.transform.localPosition = new Vector3(0, 0, 2000);
        
        
        
        burstEffects = new List<MeshBurstEffect>(); 
        
        // Bronze always gets a single standard burst; Random.Range with ints excludes its upper
        // bound.
        m_MaxBursts = 1;
        if (m_CurrentMedal == LiftOff.Defs.StageStatus.SILVER) {
            m_MaxBursts = UnityEngine.Random.Range(2,4); // 2 to 3
        } else if (m_CurrentMedal == LiftOff.Defs.StageStatus.GOLD) {
            m_MaxBursts = UnityEngine.Random.Range(4,6); // 4 to 5
        }
        
        // Two fixed high-score burst spots per device, placed halfway along the fireworks camera's
        // depth range.
        if (m_NewHighScore) {
            if (GameManager.instance.iPad)  {
                highScoreBurstPos = new Vector3[]{
                      new Vector3(12.5f, -3f, ((fireworksCamera.far - fireworksCamera.near) * 0.5f)),
                      new Vector3(35.7f, -3f, ((fireworksCamera.far - fireworksCamera.near) * 0.5f))
                  };
            } else {
                highScoreBurstPos = new Vector3[]{
                      new Vector3(15.8f, -10f, ((fireworksCamera.far - fireworksCamera.near) * 0.5f)),
                      new Vector3(42.5f, -10f, ((fireworksCamera.far - fireworksCamera.near) * 0.5f))
                  };
            }
        }
        
        // Must run after the fireworks camera, m_MaxBursts and highScoreBurstPos are set, since it
        // parents to that camera and reads those values.
        GenerateBursts();
        
        if (CGameStage != null) {
            if (m_NewHighScore) {
                CGameStage.pc.StopAnimation();
                CGameStage.pc.PlayAnimation(PlayerCharacter.Animations.COMPLETE_WITH_HIGHSCORE);
            } else {
                CGameStage.pc.StopAnimation();
                CGameStage.pc.PlayAnimation(PlayerCharacter.Animations.COMPLETE);
            }
        } else {
            if (m_NewHighScore) {
                pc.StopAnimation();
                pc.PlayAnimation(PlayerCharacter.Animations.COMPLETE_WITH_HIGHSCORE);
            } else {
                pc.StopAnimation();
                pc.PlayAnimation(PlayerCharacter.Animations.COMPLETE);
            }
        }
        
        // The tally sound is created without playing; UpdateScoresTally starts, pauses and stops
        // it around each score.
        score_tally_sound = SoundManager.instance.createNewSFX("ui03", false);
        SoundManager.instance.createNewSFX("vox03", true);
        
        StartCoroutine(UpdateScoresTally());
        
        PlayerPrefs.Save();
        
        // Runs after all buttons exist, since the controller grid stores references to them.
        MogaInit();
        
        // reset select/B button state
        AndroidNative.IsAButtonPressed(true);
        AndroidNative.IsBButtonPressed(true);
        AndroidNative.IsSelectButtonPressed(true);
        
        // Interstitials always launch when RF_IsSamsungBuild is false; when it is true they launch
        // only without the full version.
        if (!NativeExtern.RF_IsSamsungBuild()) {
            NativeExtern.AdManager_LaunchInterstitial("win_screen_display");
        }
        else {
            if (!PlayerData.instance.FullVersion) {   // show ad only if not the full version
                NativeExtern.AdManager_LaunchInterstitial("win_screen_display");
            }
        }
        
        string[] levelsToShowInterstitialAds = new string[] {
            "1d",
            "1h",
            "2j",
            "3l",
            "4n",
            "5p",
            "6f"
        };
        // Extra ads run only for the listed level ids, outside that build flag and without the
        // full version; the break stops after the first match.
        if (!NativeExtern.RF_IsSamsungBuild() && !PlayerData.instance.FullVersion) {   // show ad only if not the full version
            for (int i = 0; i < levelsToShowInterstitialAds.Length; i ++) {
                if (string.Compare(MessageReciever.LoadedLevelID, levelsToShowInterstitialAds[i]) == 0) {
                    NativeExtern.AdManager_LaunchFlurryAd();
                    NativeExtern.AdManager_LaunchChartboostAd("Level Complete");
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Maps the screen onto a 5×4 controller grid. Row 3 holds shop, Facebook, Twitter and the
    /// upgrade button. Column 4 holds retry, level select and next. Placeholder GridItems fill the
    /// other cells with only directions, steering movement towards real buttons.
    /// </summary>
    void MogaInit()
    {
        if (GameManager.mogaEnabled)
        {
            /*(int maxX, int maxY)*/
            mogaMenu = new ControllerMenu(5, 4);

            /*(int x, int y, GridItem item, int initialSubItem)*/
            mogaMenu.SetObject(0, 3, m_ShopBtn, 0);
            // Facebook and Twitter references may be null when those buttons were not created; the
            // grid receives them as they are.
            mogaMenu.SetObject(1, 3, facebookBtn, 0);
            mogaMenu.SetObject(2, 3, twitterBtn, 0);

            /*(Direction abovePrevObject, Direction belowPrevObject, Direction abovePrevGrid, Direction belowPrevGrid)*/
            GridItem shopGridItem = new GridItem(Direction.RIGHT, Direction.DOWN, Direction.UP, Direction.DOWN);
            mogaMenu.SetObject(0, 2, shopGridItem, 0);
            mogaMenu.SetObject(1, 2, shopGridItem, 0);
            mogaMenu.SetObject(2, 2, shopGridItem, 0);
            mogaMenu.SetObject(3, 2, shopGridItem, 0);

            // With the full version there is no upgrade button, so that cell gets a direction-only
            // item instead.
            if (!PlayerData.instance.FullVersion)
            {
                mogaMenu.SetObject(3, 3, m_FullVersionBtn, 0);
            }
            else
            {
                GridItem noAction = new GridItem(Direction.UP, Direction.UP, Direction.UP, Direction.DOWN); ;
                mogaMenu.SetObject(3, 3, noAction, 0);
            }

            mogaMenu.SetObject(4, 0, m_NavBtns[NAV_RETRY], 0);
            mogaMenu.SetObject(4, 1, m_NavBtns[NAV_LEVEL_SELECT], 0);
            mogaMenu.SetObject(4, 2, m_NavBtns[NAV_NEXT], 0);
            mogaMenu.SetObject(4, 3, GridItem.neutralGridItem, 0);

            GridItem navGridItem = new GridItem(Direction.RIGHT, Direction.DOWN, Direction.RIGHT, Direction.DOWN);
            mogaMenu.SetObject(3, 0, navGridItem, 0);
            mogaMenu.SetObject(3, 1, navGridItem, 0);
            mogaMenu.SetObject(3, 2, navGridItem, 0);

            // Raising this flag makes the next Update apply the connected or disconnected state to
            // this menu.
            GameManager.mogaStatusChanged = true;

            ControllerSetInitialSelectedButton();
        }
    }

    /// <summary>
    /// Skipped while the controller-connected confirmation is showing. Otherwise A or select, timed
    /// at 0.25 s, clicks the focused button after the tally, or skips the tally while it is still
    /// running.
    /// </summary>
    void CheckMogaControllerInput()
    {
        if (GameManager.UseMogaMenus() 
        && MessageReciever.m_ControlsConnectedConfirmation == null)
        {
            mogaMenu.CheckNavigation();

            if (AndroidNative.IsAButtonTimedPressed(true, 0.25f) || AndroidNative.IsSelectButtonTimedPressed(true, 0.25f))
            {
        		if (m_FinishedScoreTally == true)
				{
					mogaMenu.Click();
				}
				else
				{
					m_SkipScoreTally = true;
				}
            }
        }
    }

    /// <summary>
    /// Focus starts on cell (4,2), the Next button's cell in MogaInit.
    /// </summary>
    void ControllerSetInitialSelectedButton()
    {
        //setting the initial controller focus
        if (GameManager.UseMogaMenus()) 
        {
            mogaMenu.SetCurrentControllAt(4,2);
        }
    }
    
    /// <summary>
    /// Draws the foxfire balance each frame. If the tally is skipped, or the old balance is below
    /// the reward, it shows the real balance at once. Otherwise it lerps over 1.5 s and clamps to
    /// MaximumFoxfire. Example: old 100, reward 30, 0.75 s in gives 115.
    /// </summary>
    void UpdateFoxfire() {
        elapsedFFUpdateTime += Time.deltaTime;
        
        string foxfireString = System.String.Empty;
        if (m_SkipScoreTally
        || ffTallyCurrent < ffTallyCollected) {
            foxfireString = string.Format("{0}", PlayerData.instance.Foxfire);
        } else {
            float pos = (elapsedFFUpdateTime >= MAX_TIME_FOR_FF_UPDATE) ? 1.0f : elapsedFFUpdateTime / MAX_TIME_FOR_FF_UPDATE;
            int foxfire = (int)Mathf.Lerp(ffTallyCurrent, ffTallyCurrent + ffTallyCollected, pos);
            foxfire = Mathf.Min(foxfire, PlayerData.MaximumFoxfire);
            foxfireString = foxfire.ToString();
        }
            
        NNAIGUI.DrawStringWithShadow(0,
                                     foxfireString,
                                     m_FoxfireTextOffset,
                                     NNAIGUI.FoxfireFontScale,
                                     BitmapFontHorizontalAlignment.Left,
                                     BitmapFontVerticalAlignment.Center,
                                     Color.white);
    }
    
    /// <summary>
    /// Counts each score up from zero in order. Each pass reveals the icon, eases the value with
    /// SmoothStep over that score's duration, then waits before the next one. Skipping or finishing
    /// stops both loops. The final block then fills in every final value, shows everything, and
    /// starts the bursts and the medal fade exactly once.
    /// </summary>
    IEnumerator UpdateScoresTally() {
        if (gameObject != null) {
            m_ScoreSprites[0].hidden = false;
            while (m_ScoreIndex < m_EarnedScores.Length && !m_SkipScoreTally && !m_FinishedScoreTally) {
                if (m_ScoreIndex < m_ScoreSprites.Length) {
                    m_ScoreSprites[m_ScoreIndex].hidden = false;
                }
                
                // The divider appears when the tally reaches the last entry, the total.
                if (m_ScoreIndex == m_EarnedScores.Length-1) {
                    m_DividerSprite.hidden = false;
                }
                
                // Check to see if the tally is about to finish before we actually reach it.
                bool earlyFinish = Mathf.Abs(m_ShownScores[m_ScoreIndex] - m_EarnedScores[m_ScoreIndex]) < float.Epsilon;
                
                if(score_tally_sound != null && !MessageReciever.audioPaused) {
                    if (!score_tally_sound.has_started) {
                        score_tally_sound.playSFX();
                    } else if (score_tally_sound.IsPaused) {
                        score_tally_sound.resumeSFX();
                    }
                }
                // The tally sound is paused before counting only when the shown value already
                // equals the earned one and at least 0.3 of the tally has elapsed.
                if(earlyFinish && m_ElapsedTallyPct >= MAX_TIME_WAIT_FOR_EARLY_FINISH) {
                    if(score_tally_sound != null
                            && score_tally_sound.has_started) {
                        score_tally_sound.pauseSFX();
                    }
                }

                while(m_ElapsedTallyPct < 1.0f && !m_SkipScoreTally && !m_FinishedScoreTally) {
                    m_ElapsedTallyPct += (m_CurrentTallyRate * Time.deltaTime);
                    // The value is eased from zero to the earned amount and truncated to int.
                    // Example: 200 points at 0.5 eased progress shows 100.
                    m_ShownScores[m_ScoreIndex] = (int)MathS.Lerp(0, m_EarnedScores[m_ScoreIndex], MathS.SmoothStep(0, 1, m_ElapsedTallyPct));
                    yield return null;
                }

                if(score_tally_sound != null
                   && score_tally_sound.has_started) {
                    score_tally_sound.pauseSFX();
                }

                // The next score's rate is loaded here, so the inner loop above always runs on the
                // current score's duration.
                m_ScoreIndex ++;
                m_ElapsedTallyPct = 0.0f;
                if(m_ScoreIndex < m_SVTallyRate.Length) {
                    m_CurrentTallyRate = 1.0f / m_SVTallyRate[m_ScoreIndex];
                }
				m_ScoreTallyPaused = true;
				if (!m_SkipScoreTally && !m_FinishedScoreTally)
				{
					// lose a little bit of time for the given score based on the value of the score earned
					if (m_ShownScores[m_ScoreIndex-1] == 0)
					{
						yield return new WaitForSeconds(MAX_WAIT_TIME_INBETWEEN_SCORES * 0.5f);
					}
					else
					{
						yield return new WaitForSeconds(MAX_WAIT_TIME_INBETWEEN_SCORES);
					}
				}
				m_ScoreTallyPaused = false;
            }
            
            // Reached by finishing normally or by skipping. Filling in every earned value here
            // makes the screen end in the same state either way.
            foreach(Sprite s in m_ScoreSprites) {
                s.hidden = false;
            }
            
            for (int i = 0; i < m_ShownScores.Length; i++) 
            {
                m_ShownScores[i] = m_EarnedScores[i];
            }
            m_ScoreIndex = m_EarnedScores.Length;
            // Once set, Update stops handling skip input and starts the burst and results logic.
            m_FinishedScoreTally = true;// prevents it from running ever again
            m_SkipScoreTally = false; // resets the skip.
            
            m_DividerSprite.hidden = false;
            
            if(score_tally_sound != null) {
                score_tally_sound.stopSFX(true);
                score_tally_sound = null;
            }
            
            if(m_NewHighScore && m_BeganDetonatingHighScoreBursts == false) {
                m_BeganDetonatingHighScoreBursts = true; //Stops this from looping.
                StartCoroutine(DetonateHighScoreBursts());
            }
            
            if (m_BeganShowingMedal == false) { //Checks to see if the Medal is already being shown, if it is don't run the StartCoroutine again.
                m_MedalBG.hidden = false;
                m_BeganShowingMedal = true;
                StartCoroutine(DoFadeInMedals(MAX_FADE_IN_TIME));
            }

            yield return null;
        } else {
            yield return null;
        }
    }
    
    /// <summary>
    /// Draws every value up to the one being tallied, skipping the current entry during the pause
    /// between scores. Once m_ScoreIndex passes the last value slot, it shows the total and, after
    /// the medal appears, the level label.
    /// </summary>
    void UpdateScores() {
        // Set score values
        for(int i = 0; i < m_SVOffsets.Length && i <= m_ScoreIndex; i ++) {
            if (i != m_ScoreIndex || (i == m_ScoreIndex && !m_ScoreTallyPaused)) {
                NNAIGUI.DrawStringWithShadow(0, m_ShownScores[i].ToString(), m_SVOffsets[i], 0.25f, BitmapFontHorizontalAlignment.Right, BitmapFontVerticalAlignment.Center, Color.white);
            }
        }
        
        // Set Medal level & total score text
        if (m_ScoreIndex >= m_SVOffsets.Length) {
            // The total's text mesh and label are shown once the shown total matches the earned
            // one or has moved off zero.
            if(m_EarnedScores[m_EarnedScores.Length-1] == m_ShownScores[m_ShownScores.Length-1] || m_ShownScores[m_ShownScores.Length-1] != 0) { 
                if (m_MedalBG.hidden == false) {
                      NNAIGUI.DrawStringWithShadow(0, m_LevelLabel, m_LevelLabelOffset, 0.25f, BitmapFontHorizontalAlignment.Center, BitmapFontVerticalAlignment.Center, Color.white);
                    }
                if(m_TotalScoreSTM != null) {
                     m_TotalScoreSTM.Show();
                    m_TotalScoreSTM.Text = m_ShownScores[m_ShownScores.Length-1].ToString();
                }

                if (m_DidShowTotal == false) {
                    if (StringDB.instance.IsEFIGS()) {
                        if(m_TotalTextSTM != null) {
                            m_TotalTextSTM.Show();
                        }
                    } else {
                       // Native path: 3 or 4 icons form two rows, (n+1)/2 == 2, so "total" uses
                       // label 2; other counts use label 3. Example: 5 icons gives 3 rows and
                       // label 3.
                       if((m_NumICUsed + 1) / 2 == 2) {
                            NativeExtern.UI_SetLabelText(3, 2, "ID_TOTAL");
                            NativeExtern.UI_SetLabelHidden(3, 2, 0);
                            NativeExtern.UI_SetLabelHidden(3, 3, 1);
                       }
                       else {
                            NativeExtern.UI_SetLabelText(3, 3, "ID_TOTAL");
                            NativeExtern.UI_SetLabelHidden(3, 2, 1);
                            NativeExtern.UI_SetLabelHidden(3, 3, 0);
                       }
                    }
                    m_DidShowTotal = true;
                }
            }
        }
    }
    
    void HandleDesktopInput() {
    }
    
    /// <summary>
    /// Any touch during the tally requests a skip; once the tally is done, touches are left to the
    /// buttons.
    /// </summary>
    void HandleSmartphoneInput() {
        if (!m_FinishedScoreTally && Input.touchCount > 0) {
            m_SkipScoreTally = true;
        }
    }
    
    /// <summary>
    /// Plays the medal sound, then fades medals in one at a time. Each takes time/3 seconds, while
    /// alpha rises from 0 to 1 and size shrinks from 5× to 1×. With MAX_FADE_IN_TIME of 0.75 s,
    /// each medal takes 0.25 s. Completion sets the flag that starts the standard bursts.
    /// </summary>
    IEnumerator DoFadeInMedals(float time) {
        // Fade in medals, big to small
        //Starting audio fanfare for appriopriate medal + sound;
        if(medalAwardSFX != null
           && !MessageReciever.audioPaused)
        {
            medalAwardSFX.playSFX();
        }
         
        float step    = 0.0f;
        float rate    = (1.0f / time) * 3.0f; // 3 because there are 3 medals
        foreach(Sprite sMedal in m_Medals) {
            step = 0.0f;
            float alpha   = 0.0f;
            while(step < 1.0f) {
                step += (Time.deltaTime * rate);
                alpha = Mathf.SmoothStep(0.0f, 1.0f, step);
                float scale = Mathf.SmoothStep(INITIAL_MEDAL_SCALE, 1.0f, step);
                sMedal.SetSize(goldSpriteData[1].x*scale, goldSpriteData[1].y*scale, SpriteManager.SPRITE_PLANE.XY);
                sMedal.SetColor(new Color(1.0f, 1.0f, 1.0f, alpha));
                yield return null;
            }
            // Forces full opacity, since the last step may stop short of exactly 1.
            sMedal.SetColor(Color.white);
        }
        
        m_MedalFadedIn = true;
    }

    /// <summary>
    /// Detonates each high-score burst not already fired, one per frame, with an explosion sound
    /// each.
    /// </summary>
    IEnumerator DetonateHighScoreBursts() { //Used to detonate the bursts, in order but with a pause between them.
        if(highScoreBursts != null) {
            foreach(MeshBurstEffect b in highScoreBursts) {
                if (!b.detonated && !b.isDetonating()) {
                    b.SetParticleEmitterRotation(new Vector3 (90,0,0)); // These are facing the wrong way when spawned in, so I flip them to face downward towards the screen.
                    b.detonate();
                    SoundManager.instance.createNewSFX("snd_explosion1", true);
                }
                yield return null;
            }
        }
        yield return null;
    }

    /// <summary>
    /// Waits a random delay growing with the index, then fires that burst if it has not fired yet.
    /// Index 0 uses a fixed 1.05 s. Index 2, for example, waits 2.25 to 3.15 s. All calls start
    /// within a few frames of each other, so the delays spread the bursts out.
    /// </summary>
    public IEnumerator DetonateWinBurst(int index) {
        if(index < burstEffects.Count) {
            float minTime = 750f * 0.001f * (index+1);
            float maxTime = 1050f *0.001f  * (index+1);
            if(index == 0) { //Caps the time for the first to be the same time as the second (because the second has a higher range)
               minTime = maxTime;
            }

            //Range between Max And Min time between bursts
            var waitTime =  UnityEngine.Random.Range(minTime, maxTime);
            yield return new WaitForSeconds(waitTime);
            MeshBurstEffect b = burstEffects[index];
            if (!b.detonated && !b.isDetonating()) {
                b.SetParticleEmitterRotation(new Vector3 (90,0,0)); // These are facing the wrong way when spawned in, so I flip them to face downward towards the screen.
                b.detonate();
                SoundManager.instance.createNewSFX("snd_explosion1", true);
            }
        }
    }

    /// <summary>
    /// Creates the two high-score bursts when needed, then m_MaxBursts standard bursts under the
    /// fireworks camera. Standard bursts sit at random points within the middle half of its view.
    /// Emission and lifetime grow with the medal.
    /// </summary>
    void GenerateBursts() {
        // High score
        if (m_NewHighScore) {
            highScoreBursts = new List<MeshBurstEffect>();
            
            GameObject hsb1 = new GameObject("High Score Burst 1");
            hsb1.transform.parent = fireworksCamera.gameObject.transform;
            hsb1.transform.localPosition = highScoreBurstPos[0];
            MeshBurstEffect burst_hs_1 = hsb1.AddComponent<MeshBurstEffect>();
            burst_hs_1.RandomRotation = false;
            burst_hs_1.SetEmission(150.0f,150.0f);
            highScoreBursts.Add(burst_hs_1);

            GameObject hsb2 = new GameObject("High Score Burst 2");
            hsb2.transform.parent = fireworksCamera.gameObject.transform;
            hsb2.transform.localPosition = highScoreBurstPos[1];
            MeshBurstEffect burst_hs_2 = hsb2.AddComponent<MeshBurstEffect>();
            burst_hs_2.RandomRotation = false;
            burst_hs_2.SetEmission(150.0f,150.0f);
            highScoreBursts.Add(burst_hs_2);
        }
        
		// The visible area is derived from the orthographic size. Example: size 50 and aspect 1.5
		// give height 100 and width 150, so offsets of ±37.5 by ±25.
		float fireworkScreenTotalHeight = fireworksCamera.orthographicSize * 2;
		float fireworkScreenTotalWidth = fireworkScreenTotalHeight;
		
        if (fireworksCamera.aspect > 1) // if the ratio of the width to the height is greater than 1 indicaton width > height
        {
        	fireworkScreenTotalWidth *= fireworksCamera.aspect;
        }
		else // width is lass than height
        {
        	fireworkScreenTotalWidth /= fireworksCamera.aspect;
        }
        
        float xoffset = fireworkScreenTotalWidth/4.0f;
        float yoffset = fireworkScreenTotalHeight/4.0f;
        // Standard bursts
        for (int i = 0; i < m_MaxBursts; i ++) {

            // Z is half the camera's depth range; with Unity's default near plane of 0.3 and far
            // 200 that is 99.85.
            Vector3 pos = new Vector3(UnityEngine.Random.Range(-xoffset, xoffset), UnityEngine.Random.Range(-yoffset, yoffset), (fireworksCamera.far - fireworksCamera.near)*0.5f);

            GameObject go = new GameObject("Burst [" + i + "]");
            go.transform.parent = fireworksCamera.gameObject.transform;
            go.transform.localPosition = pos;
            MeshBurstEffect burst = go.AddComponent<MeshBurstEffect>();
            if (m_CurrentMedal == LiftOff.Defs.StageStatus.BRONZE) {
                burst.SetEmission(100.0f,100.0f);
                burst.SetEnergy(2.75f,2.75f); // In seconds
            } else if (m_CurrentMedal == LiftOff.Defs.StageStatus.SILVER) {
                burst.SetEmission(125.0f,125.0f);
                burst.SetEnergy(3.0f,3.0f); // In seconds
            } else if (m_CurrentMedal == LiftOff.Defs.StageStatus.GOLD) {
                burst.SetEmission(175.0f,175.0f);
                burst.SetEnergy(BOUNCE_TIME,BOUNCE_TIME); // In seconds
            }
            burstEffects.Add(burst);
        }
    }
    
    /// <summary>
    /// Handles the three nav buttons, checked in order Next, Level Select, Retry, with at most one
    /// per frame. Nothing happens while the controller-connected confirmation is up.
    /// </summary>
    void UpdateBtns() {
        if(MessageReciever.m_ControlsConnectedConfirmation != null)
        {
           return; 
        }
        
        if (m_NavBtns[NAV_NEXT] != null && GUIButton.Clicked(m_NavBtns[NAV_NEXT])) {
            // Native labels are hidden before loading, since they are outside the scene objects.
            if (!StringDB.instance.IsEFIGS()) {
                NativeExtern.UI_SetLabelHidden(3, 0, 1);
                NativeExtern.UI_SetLabelHidden(3, 2, 1);
                NativeExtern.UI_SetLabelHidden(3, 3, 1);
                NativeExtern.UI_SetLabelHidden(3, 1, 1);
            }
            
            SoundManager.instance.stopAllAudio(true, true);
            Stage last_played = GameManager.instance.LastPlayedStage;
            if (last_played != null) {
                Stage next = GameManager.instance.GlobalGameData.GetNextStage(last_played);
                if (next != null) {
                    // Change Y val to new world index
                    if(m_IsNewWorld)
                    {
                        IntPair l_Page = GameManager.instance.LevelSelectPageChange;
                        l_Page.y = m_NextWorldIndex;
                        GameManager.instance.LevelSelectPageChange = l_Page;
                        GameManager.instance.Load(-1, 2);
                    }
                    else
                    {
                        MessageReciever.LoadedLevelID = next.Id;
                        GameManager.instance.Load(-1, next.Id);
                    }
                }
            }
        }
        else if(GUIButton.Clicked(m_NavBtns[NAV_LEVEL_SELECT]) || 
        (GameManager.UseMogaMenus() && AndroidNative.IsBButtonTimedPressed(true, 0.25f)) || AndroidNative.IsBackButtonPressed())
        {
            // The back button has no click of its own, so the Level Select button's click sound is
            // played for it.
            if (AndroidNative.IsBackButtonPressed()) {
                m_NavBtns[NAV_LEVEL_SELECT].PlayClickedSound();
            }
            
            // Leaving is allowed only once the total has been shown; before that, the same input
            // just skips the tally.
            if (m_DidShowTotal) {
                HideWinCamera();
                
                if (!StringDB.instance.IsEFIGS()) {
                    NativeExtern.UI_DetachView(3);
                }
                
                SoundManager.instance.stopAllAudio(true, false);
                
                if(m_IsNewWorld) {
                    // Change Y val to new world index
                    IntPair l_Page = GameManager.instance.LevelSelectPageChange;
                    l_Page.y = m_NextWorldIndex;
                    GameManager.instance.LevelSelectPageChange = l_Page;
                }
                    
                // The object named "LandSky(Clone)" is destroyed before loading the level-select
                // scene.
                GameObject movingLandSky = GameObject.Find("LandSky(Clone)");
                if(movingLandSky != null) {
                    Destroy(movingLandSky);
                }
                GameManager.instance.Load(-1, 2);
            } else {
                m_SkipScoreTally = true;
            }
        }
        else if(GUIButton.Clicked(m_NavBtns[NAV_RETRY])) {
            SoundManager.instance.stopAllAudio(true, true);
            
            if (!StringDB.instance.IsEFIGS()) {
                NativeExtern.UI_SetLabelHidden(3, 0, 1);
                NativeExtern.UI_SetLabelHidden(3, 2, 1);
                NativeExtern.UI_SetLabelHidden(3, 3, 1);
                NativeExtern.UI_SetLabelHidden(3, 1, 1);
            }
            
            // Retry reloads only when the game knows the last played stage; the audio and labels
            // are stopped and hidden either way.
            if (GameManager.instance.LastPlayedStage != null) {
                GameManager.instance.ReloadRecent();
            }
        }
    }
    
    /// <summary>
    /// The method name given to the upgrade popup in Update. A true result starts the purchase and
    /// logs it. Clearing m_FullVersionConfirmation lets Update run again. The character returns and
    /// the native labels are shown again, with "total" on label 2.
    /// </summary>
    public void FullVersionPopupDidFinish (bool result)
    {
        if (result) 
        {
            GameManager.instance.PurchaseUpgrade();
            NativeExtern.Flurry_LogEventWithParam("Full Version Pressed", "Screen", "Win");
        }
        m_FullVersionConfirmation = null;
        
        if(player_caracter != null)
        {
            HideCharacter(false); 
        }
        
        if (!StringDB.instance.IsEFIGS()) {
            NativeExtern.UI_SetLabelText(3, 2, "ID_TOTAL");
            NativeExtern.UI_SetLabelHidden(3, 0, 0);
            NativeExtern.UI_SetLabelHidden(3, 2, 0);
            NativeExtern.UI_SetLabelHidden(3, 1, 0);
        }
    }
    
    /// <summary>
    /// Public counterpart of the Level Select branch of UpdateBtns, with the same leave-or-skip
    /// rule based on m_DidShowTotal.
    /// </summary>
    public void PressingBFromPlayerCharacter()
    {
        if (m_DidShowTotal) {
            HideWinCamera();
            
            if (!StringDB.instance.IsEFIGS()) {
                NativeExtern.UI_DetachView(3);
            }
            
            SoundManager.instance.stopAllAudio(true, false);
            
            if(m_IsNewWorld) {
                // Change Y val to new world index
                IntPair l_Page = GameManager.instance.LevelSelectPageChange;
                l_Page.y = m_NextWorldIndex;
                GameManager.instance.LevelSelectPageChange = l_Page;
            }
                
            GameObject movingLandSky = GameObject.Find("LandSky(Clone)");
            if(movingLandSky != null) {
                Destroy(movingLandSky);
            }
            GameManager.instance.Load(-1, 2);
            
        } else {
            m_SkipScoreTally = true;
        }
    }
    
    /// <summary>
    /// Destroys the player-model camera by its created name, which removes the character view
    /// before a scene change.
    /// </summary>
    void HideWinCamera()
    {
        GameObject player_camera = GameObject.Find("WIN: Player Camera");
        if(player_camera != null) 
        {
            Destroy(player_camera);
        }
    }
    
    /// <summary>
    /// Per-frame driver. It pauses entirely while the upgrade popup is open and hides the player
    /// camera during the controller confirmation. It also handles controller status, the periodic
    /// bounce and the shop, social and upgrade buttons, then drives bursts, foxfire, scores,
    /// results text and nav input.
    /// </summary>
    void Update () {
        if(m_FullVersionConfirmation != null)
        {
            return;
        }
        
        if(MessageReciever.m_ControlsConnectedConfirmation)
        {
            player_model.active = false;    
        }
        else
        {
            player_model.active = true;
        }  
        
        // Reacts once to a controller change. A connection restores focus on the Next cell, and a
        // disconnection releases the menu.
        if (GameManager.mogaStatusChanged) {
            if (GameManager.mogaConnected) {
                ControllerSetInitialSelectedButton();
            } else {
                if (mogaMenu != null) {
                    mogaMenu.Release();
                }
            }
            GameManager.mogaStatusChanged = false;
        }
        
        if (!GameManager.UseMogaMenus())  
        {
          m_elapsedTime += Time.deltaTime;
          if(m_elapsedTime > BOUNCE_TIME)
          {
            StartCoroutine(BounceButtonsIn(1.0f));
            m_elapsedTime = 0.0f;
          }
        }
        
        // The shop, Facebook and Twitter buttons each detach the native view and remove the player
        // camera before loading their scene.
        if (GUIButton.Clicked(m_ShopBtn)) {
            if (!StringDB.instance.IsEFIGS()) {
                NativeExtern.UI_DetachView(3);
            }
            HideWinCamera();
            GameManager.instance.Load(2, 3);
        }
        if (GUIButton.Clicked(facebookBtn)) {
            if (!StringDB.instance.IsEFIGS()) {
                NativeExtern.UI_DetachView(3);
            }
            HideWinCamera();
            SocialMenu.socialTypeNeeded = SocialType.SOCIAL_FACEBOOK;
            GameManager.instance.Load(2, 4);
        }
        if (GUIButton.Clicked(twitterBtn)) {
            if (!StringDB.instance.IsEFIGS()) {
                NativeExtern.UI_DetachView(3);
            }
            HideWinCamera();
            SocialMenu.socialTypeNeeded = SocialType.SOCIAL_TWITTER;
            GameManager.instance.Load(2, 4);
        }

        else if (GUIButton.Clicked(m_FullVersionBtn)
        && m_FullVersionConfirmation == null)
        {
            if(player_caracter != null)
            {
                HideCharacter(true); 
            }
            
            m_FullVersionConfirmation = new GameObject("Popup: Upgrade").AddComponent<EnhancedPopup>();
            m_FullVersionConfirmation.Style = LiftOff.Defs.PopupLayout.UPGRADE;
		    m_FullVersionConfirmation.BGSize = new Vector2(450f, 350);
            
            m_FullVersionConfirmation.Parent = this;
            m_FullVersionConfirmation.ReturnFunc = "FullVersionPopupDidFinish";
            
            if (!StringDB.instance.IsEFIGS()) {
                NativeExtern.UI_SetLabelHidden(3, 0, 1);
                NativeExtern.UI_SetLabelHidden(3, 2, 1);
                NativeExtern.UI_SetLabelHidden(3, 3, 1);
                NativeExtern.UI_SetLabelHidden(3, 1, 1);
            }
        }
        
        if(!m_FinishedScoreTally) {
            HandleSmartphoneInput();
        } else {           
            // After the medals finish, one burst coroutine is started per frame until every
            // standard burst is scheduled.
            if(m_MedalFadedIn == true) {
                if (currentBurstIndex < m_MaxBursts) {
                    StartCoroutine(DetonateWinBurst(currentBurstIndex));
                    currentBurstIndex++;
                }
            }
        }
        UpdateFoxfire();
        UpdateScores();
        if (m_FinishedScoreTally) {
            if (StringDB.instance.IsEFIGS()) {
                if(m_ResultsSTM != null) {
                    m_ResultsSTM.Show();
                }
            } else {
                // Native results label is set only once, after the tally, with the format id and
                // its parameter.
                if (m_DidSetResultsText == false) {
                    m_DidSetResultsText = true;
                    NativeExtern.UI_SetLabelTextFormat(3, 1, 2, new string[] { m_ResultsTextFormat, m_ResultsTextParam });
                }
            }
        }
        
        if(m_FullVersionConfirmation == null) 
        {
            UpdateBtns();
        }
        
        CheckMogaControllerInput();

    }
    
    /// <summary>
    /// Pushes the character and its fox model 2000 units along their local Z to take them out of
    /// the camera's view, and pulls them back when hide is false. It also hides or shows the
    /// upgrade button and disables or enables it to match.
    /// </summary>
    private void HideCharacter(bool hide) 
    {
        float change = (hide) ? 2000.0f : -2000.0f;
    
        if(m_FullVersionBtn != null)
        {
            m_FullVersionBtn.SetHidden(hide);
            m_FullVersionBtn.SetEnabled(!hide);
        }
        
        if(player_caracter == null)
        {
            return;   
        }
        
        player_caracter.transform.Translate(new Vector3(0,0, change));  
        player_caracter.FoxModel.transform.Translate(new Vector3(0,0, change)); 
    }
}
