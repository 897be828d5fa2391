/*
 * Runs one stage from setup to the results screen. Awake builds the main camera, the
 * fail-consumable list and the altitude range. Start reuses or creates the persistent player and
 * builds the event, skydome and countdown cameras and the land sky. It also applies any selected
 * difficulty reductions, starts a cutscene and gathers objectives. Update then advances
 * m_GameState frame by frame: pre-game cutscene, countdown, in game, then the win or fail
 * sequence, cutscenes and results. Objective removals set stage_complete_, which the INGAME branch
 * reads. The camera coroutines set m_FreezeTimeFinished, which WinLoop and FailLoop poll. Pausing
 * broadcasts OnPause to every GameObject in the scene.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Linq;
using UnityEngine;
using LiftOff;
using LiftOff.Stats;
using WinCondition = LiftOff.Defs.WinCondition;
using Defs = LiftOff.Defs;
using Achievements = LiftOff.Achievements;

public class GameStage : MonoBehaviour
{
	private enum Font { SMALL = UIKitX.Overlay.Indices.GAMEPLAY }	// the overlay of the cut-scene and results texts (hides UnityEngine.Font here)
	#region constant-variables
	
	/// <summary>
	/// Only the Skydome layer bit is set, so the skydome camera draws nothing but the sky.
	/// </summary>
	public static readonly int DEFAULT_SKYDOME_CULLING_MASK = 1 << Layer.Skydome;
	/// <summary>
	/// Every layer except Hidden, Gui, Cutscene and Skydome; assigned to the main camera in Awake
	/// and to both cameras when the countdown starts.
	/// </summary>
	public static readonly int DEFAULT_GAMEPLAY_CULLING_MASK = ~((1 << Layer.Hidden) | (1 << Layer.Gui) | (1 << Layer.Cutscene) | (1 << Layer.Skydome));
	/// <summary>
	/// The gameplay mask with the three player layers also cleared, so cutscenes, the fail zoom and
	/// the result menus render the world without the player model.
	/// </summary>
	public static readonly int DEFAULT_SEQUENCE_CULLING_MASK = DEFAULT_GAMEPLAY_CULLING_MASK & ~((1 << Layer.PlayerModel) | (1 << Layer.PlayerDescending) | (1 << Layer.PlayerAscending));

	/// <summary>
	/// Length of the win-camera flight toward the last enemy; the enemy detonates 0.525 s before
	/// the flight ends, at 2.975 s.
	/// </summary>
	private const float BOUNCE_TIME = 3.5f;
	/// <summary>
	/// Far clip plane shared by the event camera and the skydome camera that rides on it.
	/// </summary>
	private const float DEFAULT_EVENT_CAMERA_FAR = 3950f;
	/// <summary>
	/// The player is placed 2 units above the liftoff target in Start.
	/// </summary>
	private const float DEFAULT_LIFTOFF_TARGET_OFFSET_X = 0f;
	private const float DEFAULT_LIFTOFF_TARGET_OFFSET_Y = 2f;
	private const float DEFAULT_LIFTOFF_TARGET_OFFSET_Z = 0f;
	/// <summary>
	/// The event camera tripod sits 7 units above and 13.8 units behind the liftoff target, both in
	/// Start and again when the countdown starts.
	/// </summary>
	private const float DEFAULT_LIFTOFF_CAMERA_OFFSET_X = 0f;
	private const float DEFAULT_LIFTOFF_CAMERA_OFFSET_Y = 7f;
	private const float DEFAULT_LIFTOFF_CAMERA_OFFSET_Z = -13.8f;

	private const string PC_COUNTDOWN_ANIMATION = "Countdown";
	/// <summary>
	/// Loaded at runtime as a clip and also used as the name the clip is registered under, so
	/// Play(LIFTOFF_ZOOM_ANIMATION) finds it.
	/// </summary>
	private const string LIFTOFF_ZOOM_ANIMATION = "Liftoff Zoom";

	/// <summary>
	/// Applied to both MoveRateX and MoveRateZ, so a move rate of 4 becomes 8.
	/// </summary>
	private const float MOVE_RATE_INCREASE_MULTIPLIER = 2f;
	/// <summary>
	/// Replaces the global Physics.gravity with a downward pull of 25 for the lighter-character
	/// effect.
	/// </summary>
	private const float DIFFICULTY_REDUCTION_GRAVITY = -25f;
	private const float DIFFICULTY_REDUCTION_TARGET_SCALE = 2f;

	/// <summary>
	/// Resources path that FailLoop loads as the failure cutscene text.
	/// </summary>
	private const string FAILURE_CUTSCENE_FILE_PATH = "failure_scene";

	/// <summary>
	/// Scales Time.deltaTime in the finale camera Slerp; at 60 fps each frame moves about 0.083 of
	/// the way toward the target rotation.
	/// </summary>
	private const float MAX_CAMERA_DAMPING = 5f;
	private const float MAX_DIST_BEFORE_MENU = 200f;
	private const float MAX_TIME_AFTER_FREEZE = 3f; //time to freeze objects after initiating win or fail
	private const float MAX_TIME_DURING_FREEZE = 2f; //time to freeze objects before initiating win or fail
	private const float MAX_TIME_DURING_ENEMY_FREEZE = 3.5f; //time to freeze player in place after win condition met by destroying enemy
	private const float MAX_TIME_DURING_FINALE_FREEZE = 3f; //time to freeze player in place after win condition met by igniting finale

	#endregion
	
	#region integral-gamestage-members
	
	public Material m_ForcedSkyMaterial;
	
	public LiftOff.Defs.LANG DBG__LANG_PREF;
	public bool DBG__OVERRIDE_LANG_SETTING;
	public bool DBG__SKIP_COUNTDOWN;
	
	private float m_elapsedTime = 0;

	/// <summary>
	/// Foxfire owed to the player, accumulated by push_foxfire and passedFlowring and drained all
	/// at once by pop_foxfire.
	/// </summary>
	private int m_FoxfireToBeGenerated;
	/// <summary>
	/// Length of the current chain of flower rings; reset by clearPassedFlowring.
	/// </summary>
	protected int m_ConsecutivelyPassedFlowrings;
	
	public Camera main_camera;
	private Transform main_camera_transform = null;
	public Camera event_camera;
	public Camera skydome_camera;
	[System.NonSerialized]
	public bool m_EnableClouds = true;
	public GameObject m_Skybox;
	
	/// <summary>
	/// Null when the LandSky prefab could not be loaded; otherwise the world-index and rotation
	/// source used by the fail and floor-hit code.
	/// </summary>
	private LandSkyController m_LandSky = null;
	
	/// <summary>
	/// Set by PlayerHitWorldFloor; in worlds 3 and 4 it makes the fail sequence hold the camera in
	/// place rather than zoom out.
	/// </summary>
	private bool m_WorldFloorDeath = false;

	private GameObject event_camera_tripod;
	private GameObject the_countdown;
	private Camera countdown_camera;
	private GameObject countdown_model;

	public PlayerCharacter pc;
	public Target liftoff_target;
	private ExpiringObject m_LastObj;		// The detonating object
	public ExpiringTankObject m_LastEnemyObj;	// The object that the tank hit
	private bool m_LastForceByHorizontalRocket = false;
	private GameObject m_Last_Flowering;
	private BossEncounter m_BossFight;

	/// <summary>
	/// Becomes the minimum altitude in Awake.
	/// </summary>
	public readonly float floor_pos;
	public int current_score;
	/// <summary>
	/// Length of m_FailConsumables, cached by SetupFailConsumables.
	/// </summary>
	private int m_NumFailConsumables;
	
	/// <summary>
	/// These eight inspector flags are packed into a bit mask by SetupFailConsumables, in
	/// declaration order from bit 0 to bit 7.
	/// </summary>
	public bool moreManeuverabilityUsable;
	public bool lighterCharacterUsable;
	public bool biggerFlowerocketUsable;
	public bool secondChanceUsable;
	public bool noWindUsable;
	public bool noTornadoUsable;
	public bool noTankUsable;
	public bool skipLevelUsable;
	
	private ConsumableRetry [] m_FailConsumables;
	
	public int[] UnlocksOnWin;

	/// <summary>
	/// A value of zero or less is replaced in Awake with 200 for gold and 100 for silver.
	/// </summary>
	public int MinimumScoreForGold = -1;
	public int MinimumScoreForSilver = -1;
	
	public Color TimeOfDay = Color.white;
	public Vector3 InitialSkydomeRotation = Vector3.zero;

	/// <summary>
	/// Set by UpdateObjectives or stageClearUpdate when objectives run out; the INGAME branch of
	/// Update turns it into the COMPLETED state, and it also ends the first loop of UpdateLandSky.
	/// </summary>
	private bool stage_complete_ = false;
	/// <summary>
	/// Local position of the countdown model under the countdown camera, putting it 5 units in
	/// front of the camera and 1.5 units up.
	/// </summary>
	private readonly Vector3 countdown_offset = new Vector3(0.0f, 1.5f, 5f);

	/// <summary>
	/// Velocity restored to the player, and copied to the rocket, when WinLoop unfreezes a target
	/// or finale win.
	/// </summary>
	private Vector3 last_force_applied_ = Vector3.zero;

	//camera adjustment data
	private Vector3 liftoff_target_offset = new Vector3(DEFAULT_LIFTOFF_TARGET_OFFSET_X, DEFAULT_LIFTOFF_TARGET_OFFSET_Y, DEFAULT_LIFTOFF_TARGET_OFFSET_Z);
	private Vector3 liftoff_camera_offset = new Vector3(DEFAULT_LIFTOFF_CAMERA_OFFSET_X, DEFAULT_LIFTOFF_CAMERA_OFFSET_Y, DEFAULT_LIFTOFF_CAMERA_OFFSET_Z);

	//at start camera FOV begins changing after reaching a certin height
	private float fov_mod_start_height;
	private float default_fov = 60.0f; // fov at start
	private float max_fov = 100.0f; //max possible fov

	//for every increment in altitude fov increases by tiny amount normalized from 0.0f-1.0f
	//( als/max_alt )*fov_offset
	private float fov_to_height_ratio = 0.1f;

	private Color background_color = new Color(0.196f, 0.213f, 0.471f);

	public WinCondition win_condition = WinCondition.WIN_CONDITION_TARGETS;
	public bool playFinalStageMusic;

	public TextAsset pre_game_cutscene_file;
	public TextAsset post_game_cutscene_file;
	public ShaderSun lightController;
	/// <summary>
	/// Non-null while a cutscene object exists; each cutscene state waits for its isPlaying to turn
	/// false, then destroys it and clears this field.
	/// </summary>
	private CutScenePlayer current_cutscene;
	[HideInInspector]
	public SFX count_down_sfx;

	/// <summary>
	/// True for the build's free edition when the last played stage is the first stage of world
	/// index 1; it swaps the pre-game cutscene for the upgrade cutscene and popup.
	/// </summary>
	private bool m_EndOfLite;
	private EnhancedPopup m_FullVersionPopup;
	private EnhancedPopup m_FullVersionConfirmation;
	/// <summary>
	/// True once the upgrade popup has been created, which stops the pre-game branch from starting
	/// the countdown.
	/// </summary>
	private bool m_FullVersionPopupLoopActive;
	private bool m_FullVersionLoadToLevelSelect;

	private bool more_manueverability_;
	private bool bigger_flowerockets_;
	private bool lighter_character_;
	private bool no_wind_;
	private bool no_tornado_;
	private bool no_tanks_;
	private bool second_chance_;

	/// <summary>
	/// Pause request made by TryPauseGame; PausedGameCheck turns it into a real pause on the next
	/// Update.
	/// </summary>
	private bool m_PauseMenuActive;
	/// <summary>
	/// The state last broadcast by SetPaused, compared there so OnPause is only sent when the state
	/// changes.
	/// </summary>
	private bool m_Paused;

	public WinMenuUpdated winMenu;
	private float m_ElapsedUnfreezeTime;
	public FailMenu failMenu;
	private InGameHud m_Hud;
	private bool m_ShowCutsceneSkipButton;
	private bool m_ShowCutsceneBuyButton;
	private LiftOff.Defs.InGameState m_GameState;

	/// <summary>
	/// Marks a stage skipped with the consumable, so the win cutscene leads straight to the next
	/// stage rather than the win menu.
	/// </summary>
	private bool m_AutoSkipUsed;
	private bool m_IsNewWorld;
	private bool m_IsNextWorld;
	private int m_NextWorldIndex;

	private GameObject mainPlayerCamera;
	private PivotTracker m_PivotTracker;
	/// <summary>
	/// Only the motion paths that were auto-traversing in Awake; these are restarted at the
	/// countdown and stopped again on win or fail.
	/// </summary>
	private List<MotionNavi> m_NaviList;
	public Transform m_OutsideNaviParent;

	/// <summary>
	/// Set by the win and fail camera coroutines when their sequence has finished; WinLoop and
	/// FailLoop wait on it.
	/// </summary>
	private bool m_FreezeTimeFinished;
	private bool m_RecenteringCameraOnPlayer;
	/// <summary>
	/// Set in WinLoop when the player had no rocket at the moment of winning, choosing the
	/// relaunch-without-rocket path.
	/// </summary>
	private bool m_UnfreezeWithoutRocket;

	/// <summary>
	/// Each starts at -1, so the first objective count seen by stageClearUpdate always counts as a
	/// change.
	/// </summary>
	private int last_win_check_targets = -1;
	private int last_win_check_finale = -1;
	private int last_win_check_enemies = -1;
	private int last_win_check_rings = -1;
	/// <summary>
	/// Remaining objective count exposed as ObjectiveCount; fixed at 1 for the boss condition.
	/// </summary>
	private int m_LastWinCheck = -1;
	public List<GameObject> m_Objectives = new List<GameObject>();

	/// <summary>
	/// Per-rocket hit counts keyed by instance id, used only to award the multi-hit achievements.
	/// </summary>
	private struct GameCollision
	{
		public int TankCount;
		public int TargetCount;
	}

	private SummaryData m_Totals = new SummaryData();
	public SummaryData Totals
	{
		get {
			return m_Totals;
		}
		set {
			m_Totals = value;
		}
	}
	/// <summary>
	/// Counts one detonation per call whatever the amount; the amount only adds to the score.
	/// </summary>
	public void ModFlowerockets(int amount)
	{
		m_Totals.FlowerocketsDetonated++;
		m_Totals.FlowerocketsScore += amount;
	}

	public void ModFoxfire(int amount)
	{
		m_Totals.FoxfireCollected++;
		m_Totals.FoxfireScore += amount;
	}

	/// <summary>
	/// Integer halving, so 7 collected becomes 3.
	/// </summary>
	public void FailReduction()
	{
		m_Totals.FoxfireCollected /= 2;
	}

	public void ModEnemies(int amount)
	{
		Debug.Log("Totals>Enemies += " + amount);
		m_Totals.EnemiesScore += amount;
	}

	public void ModFlowerings(int amount)
	{
		m_Totals.FloweringsScore += amount;
	}

	public void ModFinales(int amount)
	{
		Debug.Log("Totals>Finales += " + amount);
		m_Totals.FinalesScore += amount;
	}

	private Dictionary<int, GameCollision> m_CollisionLookup = new Dictionary<int, GameCollision>();
	
	/// <summary>
	/// GameCollision is a struct, so TryGetValue yields a copy and the write-back below is what
	/// stores the new count. For example, a first target hit on id 5 stores (TargetCount 1,
	/// TankCount 0) and checks MultiShot with 1. A later tank hit on id 5 stores TankCount 1 and
	/// checks DoubleTime with 1. Only target hits on a new id and tank hits on a known id call
	/// TryUnlockAchievement.
	/// </summary>
	private void AddCollision(int instanceId, bool hitTarget)
	{
		GameCollision hit;
		if (m_CollisionLookup.TryGetValue(instanceId, out hit))
		{
			if (hitTarget)
				++hit.TargetCount;
			else {
				++hit.TankCount;
				AchievementsManager.instance.TryUnlockAchievement(hit.TankCount,  Achievements.ACID.A021_DoubleTime);
			}
			m_CollisionLookup[instanceId] = hit;
		}
		else
		{
			GameCollision newHit;
			if (hitTarget)
			{
				newHit.TargetCount = 1;
				newHit.TankCount = 0;
				AchievementsManager.instance.TryUnlockAchievement(newHit.TargetCount,  Achievements.ACID.A018_MultiShot);
			}
			else
			{
				newHit.TargetCount = 0;
				newHit.TankCount = 1;
			}
			m_CollisionLookup.Add(instanceId, newHit);
		}
	}

	/// <summary>
	/// Once the achievement is unlocked, hits are no longer recorded.
	/// </summary>
	public void AddRocketTargetCollision(int instanceId)
	{
		//check if achievement unlocked
		if (!AchievementsManager.instance.IsAchievementUnlocked(Achievements.ACID.A018_MultiShot))
		{
			AddCollision(instanceId, true);
		}
	}

	public void AddRocketTankCollision(int instanceId)
	{
		//check if achievement unlocked
		if (!AchievementsManager.instance.IsAchievementUnlocked(Achievements.ACID.A021_DoubleTime))
		{
			AddCollision(instanceId, false);
		}
	}
	#endregion
	


	// singleton PlayerCharacter continuation
	public static PlayerCharacter pcInstance = null;
	/// <summary>
	/// Holds the player across scene loads together with the DontDestroyOnLoad player object
	/// created in Start; later stages pick it up from here.
	/// </summary>
	public static Vector3 pcPosition = new Vector3(0.0f, 0.0f, 0.0f);

	/// <summary>
	/// When set, FailZoomOut leaves the camera where it is but still freezes the player and
	/// finishes the freeze.
	/// </summary>
	public static bool m_ShouldNotAnimateCamera = false;
	#region convinience methods
	
	
	///////////
	// count foxfire to be generated methods //
	/////////////////////////////
	public void push_foxfire(int n)
	{
		m_FoxfireToBeGenerated += n;
	}

	/// <summary>
	/// Returns the whole reserve and empties it: after push_foxfire(3) and push_foxfire(4) this
	/// returns 7, and the next call returns 0.
	/// </summary>
	public int pop_foxfire()
	{
		int result = m_FoxfireToBeGenerated;
		m_FoxfireToBeGenerated = 0;
		return result;
	}


	/////////
	// method to manage rewarding "chains" of flowerings
	// we reward chained ones with increasingly massive amounts of foxfire
	// chains end when increment is more than 1 flowering
	public void passedFlowring()
	{
		m_ConsecutivelyPassedFlowrings++;
		m_FoxfireToBeGenerated += 2 * m_ConsecutivelyPassedFlowrings;
	}

	public void clearPassedFlowring()
	{
		m_ConsecutivelyPassedFlowrings = 0;
	}

	#endregion

	#region accessor-methods
	
	////////////////
	// accessor methods
	////////////////
	
	public Transform main_cameras_transform 
	{ 
		get 
		{
			return main_camera_transform;
		}

		set
		{
			main_camera_transform = value;
		}
	}

	/// <summary>
	/// The skydome camera is updated only when the value changes; Start assigns the default mask
	/// straight to the camera, matching this field's initial value.
	/// </summary>
	public int SkydomeCullingMask
	{
		get { return m_SkydomeCullingMask; }
		set
		{
			if (m_SkydomeCullingMask != value)
			{
				if (skydome_camera != null)
					skydome_camera.cullingMask = value;
				m_SkydomeCullingMask = value;
			}
		}
	}

	private int m_SkydomeCullingMask = DEFAULT_SKYDOME_CULLING_MASK;
	private int m_GameplayCullingMask = DEFAULT_GAMEPLAY_CULLING_MASK;
	/// <summary>
	/// Only stored here; the value takes effect where Awake and startLiftoffCountdown copy it onto
	/// the cameras.
	/// </summary>
	public int GameplayCullingMask
	{
		get { return m_GameplayCullingMask; }
		set { m_GameplayCullingMask = value; }
	}
	
	private int m_SequenceCullingMask = DEFAULT_SEQUENCE_CULLING_MASK;
	public int SequenceCullingMask
	{
		get { return m_SequenceCullingMask; }
		set { m_SequenceCullingMask = value; }
	}

	/// <summary>
	/// Destroys the previous detonating object's GameObject, so only the latest one is kept for the
	/// finale camera and the delayed unpause.
	/// </summary>
	public void SetLastObj(ExpiringObject obj)
	{
		if (m_LastObj != null)
		{
			Destroy(m_LastObj.gameObject);
			m_LastObj = null;
		}
		m_LastObj = obj;
	}

	/// <summary>
	/// Unlike SetLastObj, this passes the component to Destroy, which removes only the
	/// ExpiringTankObject component from its GameObject.
	/// </summary>
	public void SetLastEnemyObj(ExpiringTankObject obj)
	{
		if (m_LastEnemyObj != null) {
		  Destroy(m_LastEnemyObj);
		  m_LastEnemyObj = null;
		}
		m_LastEnemyObj = obj;
	}


	public Vector3 last_force_applied {
		get {
		  return last_force_applied_;
		}
		set {
		  last_force_applied_ = value;
		}
	}
	public bool LastForceByHorizontalRocket {
		get {
			return m_LastForceByHorizontalRocket;
		}
		set {
			m_LastForceByHorizontalRocket = value;
		}
	}

	public GameObject last_flowering 
	{
		get {
		  return m_Last_Flowering; 
		}
		set {
		  m_Last_Flowering = value;
		}
	}

	public BossEncounter BossFight
	{ 
		get { 
			return m_BossFight; 
		}
		set {
			m_BossFight = value;
		}
 	}

	public int NumFailConsumables
	{
		get { return m_NumFailConsumables; }
	}

	public ConsumableRetry[] FailConsumables
	{
		get { return m_FailConsumables; }
	}

	public bool stage_complete 
	{ 
		get {
			return stage_complete_;
		}
		set {
			stage_complete_ = value;
		}
	}
	
	public float start_height
	{
		get { 
			return fov_mod_start_height;
		}
	}

	public bool CountdownActivated
	{
		get {
			return m_GameState == LiftOff.Defs.InGameState.COUNTDOWN;
		}
	}

	public int CountdownStart
	{
		get {
			return liftoff_countdown_start;
		}
	}

	public int CurrentCountdown
	{
		get {
			return liftoff_countdown;
		}
	}

	public float CountdownDelay
	{
		get {
			return countdown_delay;
		}
	}
	
	public float CountdownDuration
	{
		get {
			return countdown_duration;
		}
	}

	public bool EndOfLite
	{
		get {
			return m_EndOfLite;
		}
	}

	public bool more_manueverability
	{
		get {
			return more_manueverability_;
		}
	}

	public bool bigger_flowerockets
	{
		get {
			return bigger_flowerockets_;
		}
		set {
			bigger_flowerockets_ = value;
		}
	}

	public bool lighter_character
	{
		get {
			return lighter_character_;
		}
	}

	public bool no_wind
	{
		get {
			return no_wind_;
		}
	}

	public bool no_tornado
	{
		get {
			return no_tornado_;
		}
	}

	public bool no_tanks
	{
		get {
			return no_tanks_;
		}
	}

	public bool second_chance
	{
		get {
			return second_chance_;
		}
		set {
			second_chance_ = value;
		}
	}

	public bool InSecondChance
	{
		get {
			return m_GameState == LiftOff.Defs.InGameState.SECONDCHANCE;
		}
	}

	/// <summary>
	/// Broadcasts a pause first, then switches state; the SECONDCHANCE branch of Update then
	/// removes the countdown model.
	/// </summary>
	public void SetSecondChance()
	{
		SuspendGame();
		m_GameState = LiftOff.Defs.InGameState.SECONDCHANCE;
	}
	
	/// <summary>
	/// Restarts the play timer from zero, so TryPauseGame refuses a pause for the next half second.
	/// </summary>
	public void FinishedSecondChance()
	{
		ResumeGame();
		m_GameState = LiftOff.Defs.InGameState.INGAME;
		timer = 0;
		startTimer = true;
	}

	public bool InCutscene
	{
		get {
			return current_cutscene != null;
		}
	}

	private bool fail_cutscene_seen
	{
		get {
			return PlayerData.instance.ViewedFailCutScene;
		}
	}

	public float MinAlt
	{
		get {
			return m_MinAlt;
		}
	}

	public float MaxAlt
	{
		get {
			return m_MaxAlt;
		}
	}
	private float m_MinAlt;
	private float m_MaxAlt;
	
	public bool PauseMenuActive
	{
		get
		{
			return m_PauseMenuActive;
		}
	}

	public bool Pausable {
		get {
			return m_GameState == LiftOff.Defs.InGameState.INGAME || m_GameState == LiftOff.Defs.InGameState.SECONDCHANCE;
		}
	}

	public bool Paused {
		get {
			return m_Paused;
		}
	}

	/// <summary>
	/// Does nothing unless the pause menu was opened; the sound flag it stores later gates the
	/// floor-hit sounds.
	/// </summary>
	public void UnpauseGame(bool bSoundActive)
	{
		Debug.Log("UnpauseGame");
		if (m_PauseMenuActive) {
			m_SoundActive = bSoundActive;
			m_PauseMenuActive = false;
			ResumeGame();
		}
	}

	/// <summary>
	/// Unpauses and keeps the screen awake again; unlike PauseGame, it leaves GodMode as it is.
	/// </summary>
	private void ResumeGame()
	{
		Debug.Log("ResumeGame");
		SetPaused(false);
		AndroidNative.KeepScreenOn(true);
	}

	/// <summary>
	/// Also turns GodMode on, which makes PlayerHitWorldFloor ignore floor hits while paused.
	/// </summary>
	public void PauseGame()
	{
		Debug.Log("PauseGame");
		SetPaused(true);
		GameManager.instance.GodMode = true;
		AndroidNative.KeepScreenOn(false);
	}

	/// <summary>
	/// Pauses like PauseGame but without GodMode; used when the game halts for scripted sequences
	/// rather than the menu.
	/// </summary>
	private void SuspendGame()
	{
		Debug.Log("SuspendGame");
		SetPaused(true);
		AndroidNative.KeepScreenOn(false);
	}

	/// <summary>
	/// Only records the request; the pause itself happens in PausedGameCheck. With timer at 0.3 s
	/// nothing is set. The return value reports whether a menu request is active, including one
	/// made earlier.
	/// </summary>
	public bool TryPauseGame()
	{
		if (Pausable && timer > 0.5f) {
			m_PauseMenuActive = true;
			startTimer = false;
		}
		return m_PauseMenuActive;
	}

	private void PausedGameCheck()
	{
		if (Pausable && m_PauseMenuActive && !m_Paused) {
			PauseGame();
		}
	}

	/// <summary>
	/// Finds every GameObject in the scene and sends OnPause to each; the state check avoids
	/// repeating this costly broadcast when nothing changes.
	/// </summary>
	private void SetPaused(bool pState)
	{
		if (m_Paused != pState) {
			foreach(GameObject obj in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
				obj.SendMessage("OnPause", pState, SendMessageOptions.DontRequireReceiver);
			m_Paused = pState;
		}
	}

	public InGameHud Hud
	{
		get { return m_Hud; }
	}
	/// <summary>
	/// Hidden while a Loading screen exists.
	/// </summary>
	public bool ShowCutsceneButton
	{
		get {
			if (Loading.instance != null) {
				return false;
			}
			return m_ShowCutsceneSkipButton;
		}
		set {
			m_ShowCutsceneSkipButton = value;
		}
	}

	public bool ShowBuyCutsceneButton
	{
		get {
			return m_ShowCutsceneBuyButton;
		}
		set {
			m_ShowCutsceneBuyButton = value;
		}
	}
	
	/// <summary>
	/// Clears the overlay label and forces isPlaying false; the current state's branch of Update
	/// then destroys the cutscene on its next frame.
	/// </summary>
	public void SkipCutscene()
	{
		if (current_cutscene != null) {
			NativeExtern.UI_SetLabelText((int)Font.SMALL, 0, string.Empty);
			NativeExtern.UI_SetLabelHidden((int)Font.SMALL, 0, 1);
			current_cutscene.StopAllCoroutines();
			current_cutscene.isPlaying = false;
		}
		m_ShowCutsceneSkipButton = false;
	}

	public LiftOff.Defs.InGameState CurrentState
	{
		get {
			return m_GameState;
		}
	}
	
	public bool GameActive()
	{
		return (m_GameState == LiftOff.Defs.InGameState.INGAME);
	}

	#endregion
	
	/// <summary>
	/// Compares the last played stage's status, cast to int, against 2; with no last played stage
	/// the button stays hidden.
	/// </summary>
	private bool CanShowSkipButton()
	{
		bool showButton = false;
		Stage lastPlayedStage = GameManager.instance.LastPlayedStage;
		if (lastPlayedStage != null)
		{
			showButton = (int) lastPlayedStage.Status > 2;
		}
		return showButton;
	}

	/// <summary>
	/// Unity null comparison treats a destroyed object as null, so this waits until the ShaderSun
	/// is gone or unassigned before finishing the loading screen and starting the boss encounter.
	/// </summary>
	private IEnumerator WaitForShaderSun()
	{
		while (lightController != null)
		{
			yield return null;
		}

		if (Loading.instance != null) {
			Loading.instance.Finish();
		}
		if (m_BossFight != null) {
			m_BossFight.Init();
		}

		if(!StringDB.instance.IsEFIGS())
		{
			NativeExtern.UI_FlushView(0);
		}
	}

	/// <summary>
	/// Example: lighterCharacterUsable and noTankUsable set give 2 | 64 = 66. An empty generated
	/// list falls back to the default list, so m_NumFailConsumables is never taken from an empty
	/// result.
	/// </summary>
	private void SetupFailConsumables()
	{
		int enabledConsumables = 0;
		enabledConsumables |= moreManeuverabilityUsable ? 1 : 0;
		enabledConsumables |= (lighterCharacterUsable ? 1 : 0) << 1;
		enabledConsumables |= (biggerFlowerocketUsable ? 1 : 0) << 2;
		enabledConsumables |= (secondChanceUsable ? 1 : 0) << 3;
		enabledConsumables |= (noWindUsable ? 1 : 0) << 4;
		enabledConsumables |= (noTornadoUsable ? 1 : 0) << 5;
		enabledConsumables |= (noTankUsable ? 1 : 0) << 6;
		enabledConsumables |= (skipLevelUsable ? 1 : 0) << 7;

		m_FailConsumables = ConsumableRetry.GenConsumableList(enabledConsumables);
		
		if (m_FailConsumables.Length < 1)
		{
			m_FailConsumables = ConsumableRetry.DefaultConsumableList();
		}

		m_NumFailConsumables = m_FailConsumables.Length;
	}

	/// <summary>
	/// Skips the stage: it freezes the player, unlocks and saves the next stage, and learns through
	/// out parameters whether the skip crosses into another world. With no post-game cutscene it
	/// loads the next scene at once. Otherwise the WINCUTSCENE branch calls AutoSkipToNext once the
	/// cutscene ends.
	/// </summary>
	public void AutoSkip()
	{
		m_AutoSkipUsed = true;
		pc.TheRigidbody.isKinematic = true;
		event_camera.cullingMask = m_SequenceCullingMask;

		Stage lastStage = GameManager.instance.LastPlayedStage;
		Stage nextStage = GameManager.instance.GlobalGameData.GetNextStage(lastStage.Id, false, out m_IsNextWorld, out m_IsNewWorld);
		if (nextStage != null)
		{
			nextStage.Unlock();
			nextStage.WorldRef.SaveAll();
		}
		if (m_IsNextWorld)
		{
			m_NextWorldIndex = lastStage.WorldIndex + 1;
			GameManager.instance.SetUnlockedUIDsForWorld(lastStage.WorldNumber);
			GameManager.instance.SetFreebieUnlocksForWorld(nextStage.WorldIndex);
		}

		if (post_game_cutscene_file == null)
		{
			AutoSkipToNext();
		}
		else
		{
			// Play post-game and skip on tap
			m_ShowCutsceneSkipButton = CanShowSkipButton();
			current_cutscene = new GameObject("Cutscene: Post-Game").AddComponent<CutScenePlayer>();
			StartCoroutine(current_cutscene.PlayScene(post_game_cutscene_file));
			m_GameState = LiftOff.Defs.InGameState.WINCUTSCENE;
			m_AutoSkipUsed = true;
		}
		
		if(!StringDB.instance.IsEFIGS())
		{
			NativeExtern.UI_SetLabelHidden((int)Font.SMALL, 1, 1);
		}
		
		m_GameState = LiftOff.Defs.InGameState.WINCUTSCENE;
	}
	
	/// <summary>
	/// The LandSky clone is parented to the persistent player, so it would outlive the scene load
	/// unless destroyed here. A new world, or the lack of a next stage, loads the level select
	/// scene; otherwise the next stage id is loaded.
	/// </summary>
	private void AutoSkipToNext()
	{
		SoundManager.instance.stopAllAudio(true, true);
		Stage lastStage = GameManager.instance.LastPlayedStage;
		Stage nextStage = GameManager.instance.GlobalGameData.GetNextStage(lastStage);
		if (nextStage != null)
		{
			if (m_IsNewWorld)
			{
				// Force level select to scroll to the new world before entering it
				IntPair page = GameManager.instance.LevelSelectPageChange;
				page.y = m_NextWorldIndex;
				GameManager.instance.LevelSelectPageChange = page;
				
				GameObject landSky = GameObject.Find("LandSky(Clone)");
				if (landSky != null)
				{
					Destroy(landSky);
				}
				
				GameManager.instance.Load(-1, 2);
			}
			else
			{
				MessageReciever.LoadedLevelID = nextStage.Id;
				GameManager.instance.Load(-1, nextStage.Id);
			}
		}
		else
		{
			GameObject landSky = GameObject.Find("LandSky(Clone)");
			if (landSky != null)
			{
				Destroy(landSky);
			}
			GameManager.instance.Load(-1, 2);
		}
	}

	#region custom-methods

	//setup initial stage conditions
	void Awake()
	{
		NNAIGUI.ClearGUICam();
		if (lightController != null && PlayerData.instance.ShaderSunLighting)
		{
			lightController.DoBakeEnvironmentNonBlocking();
		}

		FreezeNavi();
		
		GameManager.instance.current_stage = this;

		SetupFailConsumables();

		if (MinimumScoreForGold <= 0)
		{
			MinimumScoreForGold = 200;
		}
		
		if (MinimumScoreForSilver <= 0)
		{
			MinimumScoreForSilver = 100;
		}

		//add main cam
		GameObject camera_go = new GameObject("Main Camera");
		camera_go.AddComponent(typeof(Camera));
		main_camera = camera_go.camera;
		main_camera.gameObject.tag = "MainCamera";
		GameObject main_camera_go = main_camera.gameObject;
		main_camera.cullingMask = m_GameplayCullingMask;
		main_camera_go.AddComponent(typeof(GUILayer));
		AudioListener listener = main_camera_go.AddComponent<AudioListener>();
		GameManager.instance.RegisterAudioListener(listener);
		main_camera.clearFlags = CameraClearFlags.Depth;
		main_camera.backgroundColor = background_color;
		switch(GameManager.settings)
		{
		  case GameManager.QSettings.LOW:
			{
				main_camera.far = 700.0f;
				main_camera.renderingPath = RenderingPath.VertexLit;
				break;
			}

		  default:
			{
				break;
			}
		}
		main_camera_transform = main_camera.transform;
		main_camera_transform.Rotate(90.0f , 0.0f , 0.0f);

		m_MinAlt = floor_pos;
		m_MaxAlt = 425.0f;
		
		GetMaxAlt();

		// prevent godMode when not in-game
		GameManager.instance.GodMode = false;
		GameManager.instance.SupermanMode = false;
	}

	/// <summary>
	/// Finds the child named FLOWEROCKETS, taking the last match, and takes the highest launch apex
	/// among its targets, inactive ones included. Each apex is position.y + launch_vector.y. For
	/// example, a target at y = 120 with a launch of 80 gives 200, so m_MaxAlt = 230. If no apex is
	/// zero or higher, the 425 default stays.
	/// </summary>
	private void GetMaxAlt()
	{
		GameObject flowerockets = null;
		foreach (Transform child in this.transform)
		{
			if (child.name == "FLOWEROCKETS")
			{
				flowerockets = child.gameObject;
			}
		}

		float max_alt = -1.0f;
		if (flowerockets != null)
		{
			BasicTarget[] basicTargets = flowerockets.GetComponentsInChildren<BasicTarget>(true);
			foreach (BasicTarget target in basicTargets)
			{
				max_alt = Mathf.Max(max_alt , target.transform.position.y + target.launch_vector.y);
			}

			FinaleTarget[] finaleTargets = flowerockets.GetComponentsInChildren<FinaleTarget>(true);
			foreach(FinaleTarget finale in finaleTargets)
			{
				if (finale.Bullseye != null)
				{
					max_alt = Mathf.Max(max_alt , finale.Bullseye.transform.position.y + finale.Bullseye.launch_vector.y);
				}

				if (finale.petal_targets != null)
				{
					foreach(FinalePetalTarget pt in finale.petal_targets)
					{
						if (pt != null)
						{
							max_alt = Mathf.Max(max_alt , pt.transform.position.y + pt.launch_vector.y);
						}
					}
				}
			}

			if (max_alt >= 0.0f)
			{
				m_MaxAlt = max_alt + 30.0f;
			}
		}
		else
		{
			m_MaxAlt = 425.0f;
		}
	}
	
		//setup initial objective conditions
	void Start()
	{
		// Marks petal objects under a "toppetals" parent as static when the global option is on.
		if (GameManager.makePetalsTopStatic)
		{
			foreach(GameObject child in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
			{
				if (child.name.Contains("petal") &&
				    child.transform.parent != null &&
				    child.transform.parent.name.Contains("toppetals"))
					child.isStatic = true;
			}
		}

		PlayerData.instance.CullBurstEffectParticles = PlayerData.DEFAULT_CULL_BURSTEFFECT_PARTICLES;
		PlayerData.instance.CullCloudHemisphere = PlayerData.DEFAULT_CULL_CLOUD_HEMISPHERE;
		TheGame.CheckInitialization();

		if(!StringDB.instance.IsEFIGS())
		{
			NativeExtern.UI_AttachView(3);
		}

		// A fresh summary per stage, so totals from a previous stage never carry over.
		m_Totals = new SummaryData();

		StartCoroutine(WaitForShaderSun());

		// The first stage creates a persistent player and stores it in pcInstance. Later stages
		// reuse it: they delete cameras and the land sky left from the previous stage by name.
		// They then reinitialise the player by calling CleanUp, Awake and Start directly and reset
		// its flags, rotation and gravity.
		if (pc == null) 
		{
			if (pcInstance == null)
			{
				Debug.Log("RECREATE PLAYER CHARACTER");
				GameObject pc_go = new GameObject("PLAYER" , new System.Type[] {typeof(PlayerCharacter)});
				pc = pc_go.GetComponent(typeof(PlayerCharacter)) as PlayerCharacter;
				DontDestroyOnLoad (pc_go);
				pcInstance = pc;
			} else {
				Debug.Log("GET ALREADY CREATED PLAYER CHARACTER");
				pc = pcInstance;
				GameManager.instance.GodMode = false;
				GameObject fail_player_cam = GameObject.Find("WIN: Player Camera");
				if (fail_player_cam != null)
					Destroy(fail_player_cam);
				fail_player_cam = GameObject.Find("FAIL: Player Camera");
				if (fail_player_cam != null)
					Destroy(fail_player_cam);
				fail_player_cam = GameObject.Find("Main Camera");
				if (fail_player_cam != null)
					Destroy(fail_player_cam);
				GameObject xx = GameObject.Find("LandSky(Clone)");
				if (xx != null)
					Destroy(xx);
				pc.CleanUp();
				pc.Awake();
				pc.Start();
				pc.diving = false;
				pc.TheRigidbody.useGravity = true;
				// While this reference is non-null, Update resets its local rotation every frame.
				mainPlayerCamera = GameObject.Find("Main Camera");
				if (mainPlayerCamera != null)
					mainPlayerCamera.camera.transform.localRotation = Quaternion.identity;
				if (m_LandSky != null)
					m_LandSky.ShouldRotateWorld = false;
				pc.pcStatusFlags = 0;
				pc.transform.localRotation = Quaternion.identity;
				// Restores the downward pitch Awake gave the main camera.
				main_camera.camera.transform.localRotation = Quaternion.Euler(90, 0, 0);
			}
			// Input stays off until doLiftOff turns it back on at the end of the countdown.
			GameManager.instance.current_stage.pc.IgnoreInput( true, true );
			pc.SetTimeOfDay(this.TimeOfDay); // was in awake
		}

		if (liftoff_target == null)
		{
			liftoff_target 	 = FindObjectOfType(typeof(Target)) as Target;
			if (liftoff_target == null) {
				Debug.Log("GameStage Start() ERROR! - No Targets found in scene!  Could not create liftoff target!!");
				return;
			}
		}

		m_BossFight = GetComponent(typeof(BossEncounter)) as BossEncounter;
		
		pc.TheTransform.position = liftoff_target.transform.position + liftoff_target_offset;

		//create event camera tripod
		event_camera_tripod = new GameObject("Event Camera Tripod");
		event_camera_tripod.transform.position = Vector3.zero;
		//create event camera
		GameObject event_camera_go = new GameObject("Event Camera");
		//add cam
		event_camera = event_camera_go.AddComponent<Camera>();
		//make it part of main cam
		event_camera.tag = "MainCamera";
		//copy clear operations
		event_camera.clearFlags = CameraClearFlags.Depth;
		//copy all sorts of stuff
		event_camera.near = main_camera.near=5;
		event_camera.far  = DEFAULT_EVENT_CAMERA_FAR;
		event_camera.gameObject.AddComponent(typeof(Animation));
		// Marked not to expire; the INGAME branch of Update removes this component.
		event_camera.gameObject.AddComponent<ExpiringObject>().Expiry = LiftOff.Defs.ExpiryMode.NONE;
		event_camera.animation.playAutomatically = false;

		UnityEngine.Object animation_obj;

		if (RuntimeLoad.AsObject(LIFTOFF_ZOOM_ANIMATION , typeof(AnimationClip) , out animation_obj))
		{
			event_camera.animation.clip = animation_obj as AnimationClip;
		}

		event_camera.animation.AddClip( event_camera.animation.clip , LIFTOFF_ZOOM_ANIMATION);

		event_camera.transform.parent = event_camera_tripod.transform;
		//position adjustments
		event_camera_tripod.transform.position = liftoff_target.transform.position + liftoff_camera_offset;

		event_camera.cullingMask = m_SequenceCullingMask;

		//create skydome_camera
		GameObject skydome_camera_go = new GameObject("Skydome Camera");
		skydome_camera = skydome_camera_go.AddComponent<Camera>();
		skydome_camera.cullingMask = DEFAULT_SKYDOME_CULLING_MASK;
		skydome_camera.transform.parent = event_camera.transform;
		skydome_camera.transform.localPosition = Vector3.zero;
		skydome_camera.transform.localRotation = Quaternion.identity;
		skydome_camera.far = DEFAULT_EVENT_CAMERA_FAR;
		skydome_camera.depth = 0;
		event_camera.depth = 1;
		main_camera.depth = 1;
		
		// The event camera shows the pre-game part; activateEventCam swaps the two at liftoff.
		main_camera.enabled = false;

		GameObject landsky = null;
		// Parented to the player so the sky follows it, while the hazard plane is moved under the
		// stage so it stays fixed in the world.
		if (RuntimeLoad.AsGameObject("LandSky" , out landsky, true))
		{
			landsky.transform.position = Vector3.zero;
			landsky.transform.parent = pc.TheTransform;
			m_LandSky = landsky.GetComponent(typeof(LandSkyController)) as LandSkyController;

			if (m_LandSky.HazardPlaneT != null)
				m_LandSky.HazardPlaneT.parent = this.transform;
			
			m_LandSky.transform.localRotation = Quaternion.Euler(InitialSkydomeRotation);
			
			if (GameManager.instance.LastPlayedStage == null)
			{
			}
			else
			{
				m_LandSky.WorldIndex = GameManager.instance.LastPlayedStage.WorldIndex;
			}
			
			m_LandSky.TryRotateCloudsphere();
			// Scales the sky hemisphere to the stage height: when m_MaxAlt equals HEMISPHERE_SCALE
			// the factor is 1, and taller stages get a proportionally larger hemisphere.
			float scale_factor = this.m_MaxAlt / LandSkyController.HEMISPHERE_SCALE;
			m_LandSky.StartScale = new Vector3(scale_factor , scale_factor , scale_factor);
		}

		// Each effect selected before the stage is applied once, counted in
		// Totals.TotalConsumables and cleared so it does not apply again. Second chance is also
		// applied whenever the player owns one. The array index is read as the CRType value.
		for (int i = 0; i < GameManager.instance.difficulty_reduction_effects.Length; ++i)
		{
			bool reduction_consumable_type_selected = (bool) GameManager.instance.difficulty_reduction_effects[i];
			
			if (reduction_consumable_type_selected || (i == (int)ConsumableRetry.CRType.SECOND_CHANCE && PlayerData.instance.HasSecondChance))
			{
				applyDifficultyReductionEffect( (ConsumableRetry.CRType) i );
				Totals.TotalConsumables++;
				GameManager.instance.difficulty_reduction_effects[i] = false;
			}
		}

		if (!PlayerData.instance.FullVersion) {
			m_EndOfLite = (GameManager.instance.LastPlayedStage == GameManager.instance.Worlds[1].FirstStage || GameManager.instance.LastPlayedStage.Id == GameManager.instance.Worlds[1].FirstStage.Id);
		}

		// Only builds for which this native check returns true keep the end-of-free-edition flow.
		if(!NativeExtern.RF_IsSamsungBuild())
		{
			m_EndOfLite = false;
		}

		// The local pre_game_cutscene_file hides the field, so the stage's own pre-game cutscene
		// is replaced by the upsell cutscene with both skip and buy buttons.
		if (m_EndOfLite)
		{
			TextAsset pre_game_cutscene_file = null;
			UnityEngine.Object obj = null;
			if (RuntimeLoad.AsObject("Upsell", typeof(TextAsset), out obj))
			{
				pre_game_cutscene_file = obj as TextAsset;
				m_ShowCutsceneSkipButton = false;
				m_ShowCutsceneSkipButton = true;
				ShowBuyCutsceneButton = true;
				current_cutscene = new GameObject("Cutscene: Upsell").AddComponent<CutScenePlayer>();
				StartCoroutine(current_cutscene.PlayScene(pre_game_cutscene_file as TextAsset));
			}
		}
		else if (!GameManager.instance.CheckReloaded())
		{
			// Play pre-game and skip on tap
			if (pre_game_cutscene_file != null)
			{
				m_ShowCutsceneSkipButton = CanShowSkipButton();
				current_cutscene = new GameObject("Cutscene: Pre-Game").AddComponent<CutScenePlayer>();
				StartCoroutine(current_cutscene.PlayScene(pre_game_cutscene_file));
			}
		}

		InitObjectives();

		// Alternates tracks by stage count: an odd count plays bgm01 and an even count bgm02, so
		// the first stage of a session plays bgm01. playFinalStageMusic overrides both.
		SoundManager.instance.num_levels_started++;
		string music_name = string.Empty;
		switch (SoundManager.instance.num_levels_started % 2 )
		{
			case 0:
				music_name = "bgm02";
				break;
			case 1:
				music_name = "bgm01";
				break;
			default:
				music_name = "bgm01";
				break;
		}
		if (playFinalStageMusic)
		{
			music_name = "bgm03";
		}

		SoundManager.instance.setMusic(music_name);
		
		count_down_sfx = SoundManager.instance.createNewSFX("npsx01" , false);

		
		//reset "hud" for scene loading second time and later
		if (m_Hud == null)
		{
			m_Hud = new GameObject("Hud").AddComponent<InGameHud>();
		}

		the_countdown = new GameObject(PC_COUNTDOWN_ANIMATION);

		// An orthographic camera placed far from the play area and rendering only the Cutscene
		// layer, drawn above all GUI cameras. It stays hidden until startLiftoffCountdown turns it
		// on.
		if (RuntimeLoad.AsGameObject("countdown_model" , out countdown_model, true))
		{
			GameObject cam_count_down = new GameObject("Countdown (Camera)" , new Type[] {typeof(Camera)});
			countdown_camera = cam_count_down.camera;

			countdown_camera.depth = NNAIGUI.GetMaxCameraDepth() + 1.0f;
			countdown_camera.transform.position = new Vector3(0.0f , -500f , 500.0f);
			countdown_camera.cullingMask = (1 << Layer.Cutscene);
			countdown_camera.clearFlags = CameraClearFlags.Depth;
			countdown_camera.orthographic = true;
			countdown_camera.far = 10.0f;
			countdown_camera.orthographicSize = 5.0f;
			countdown_camera.enabled = false;
			
			countdown_camera.transform.parent = the_countdown.transform;
			countdown_model.transform.parent = countdown_camera.transform;
			countdown_model.transform.localPosition = countdown_offset;
			NNAIGUI.SetObjectActive(countdown_camera.gameObject , false);
		}

		NativeExtern.StopAdBar((int)AdBarType.SMALL);

		if (m_LandSky != null)
		{
			StartCoroutine(UpdateLandSky());
		}

		// The boss encounter expects a MegaTank among this stage's children and takes its parent
		// as the boss parent.
		if (m_BossFight != null) {
			m_BossFight.BossMegaTank = GetComponentInChildren<MegaTank>();
			m_BossFight.TheBoss = m_BossFight.BossMegaTank.gameObject;
			m_BossFight.BossParent = m_BossFight.TheBoss.transform.parent;
		}
		
		m_PivotTracker = GetComponent<PivotTracker>();
	}

	/// <summary>
	/// Only on the free edition's last stage. The new player is parented to the stage and is
	/// neither persistent nor stored in pcInstance.
	/// </summary>
	public void CreateFox()
	{
		if (IsLastDemoMission())
		{
			GameObject pc_go = new GameObject("PLAYER", new System.Type[] { typeof(PlayerCharacter) });
			pc = pc_go.GetComponent(typeof(PlayerCharacter)) as PlayerCharacter;
			pc.TheTransform.parent = this.transform;

			GameManager.instance.current_stage.pc.IgnoreInput( true, true );
			pc.SetTimeOfDay(this.TimeOfDay); // was in awake
		}
	}

	/// <summary>
	/// Moves the persistent player, not the pc field, off camera.
	/// </summary>
	public void MoveFoxOutOfScreen()
	{
		pcInstance.TheTransform.localPosition = new Vector3(0.0f, -200.0f, -200.0f);
	}
	
	/// <summary>
	/// Keeps the sky hemisphere shaped around the viewpoint and the skydome camera glued to the
	/// active camera. Phase one lasts while the stage is running and the player alive, following
	/// the event camera during cutscenes and the player otherwise. It stops rotating the world and
	/// exits once failure or results begin.
	/// </summary>
	private IEnumerator UpdateLandSky()
	{
		if (event_camera == null || pc.TheTransform == null)
		{
			yield return null;
		}
		while (!stage_complete_ && pc.alive)
		{
			if (current_cutscene != null)
			{
				m_LandSky.MorphToFit(event_camera.transform.position);
			} else {
				m_LandSky.MorphToFit(pc.TheTransform.position);
			}
			skydome_camera.transform.parent = this.event_camera.enabled ? this.event_camera.transform : main_camera_transform;
			skydome_camera.transform.localPosition = Vector3.zero;
			skydome_camera.transform.localRotation = Quaternion.identity;
			if (m_GameState == LiftOff.Defs.InGameState.FAILED || m_GameState == LiftOff.Defs.InGameState.RESULTS_POST_INIT)
			{
				m_LandSky.ShouldRotateWorld = false;
				break;
			}
			yield return null;
		}

		// Relies on the enum order of InGameState: every state up to CALCULATING_RESULTS keeps the
		// sky fitted around the event camera.
		while ((int) m_GameState <= (int) LiftOff.Defs.InGameState.CALCULATING_RESULTS)
		{
			skydome_camera.transform.parent = this.event_camera.enabled ? this.event_camera.transform : main_camera_transform;
			skydome_camera.transform.localPosition = Vector3.zero;
			skydome_camera.transform.localRotation = Quaternion.identity;
			m_LandSky.MorphToFit(event_camera.transform.position);
			yield return null;
		}

		m_LandSky.MorphToFit(event_camera.transform.position);
		skydome_camera.transform.parent = this.event_camera.transform;
		skydome_camera.transform.localPosition = Vector3.zero;
		skydome_camera.transform.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// Includes inactive children and removes whole GameObjects, not just the components.
	/// </summary>
	void destroyGameStageObjectsOfType(System.Type object_type)
	{
		Component[] components = GetComponentsInChildren(object_type , true);
		foreach (Component component in components)
		{
			Destroy(component.gameObject);
		}
	}

	//fire countdown
	private void doLiftOff()
	{
		//switch to main camera
		activateEventCam(false);

		//turn on physics to comlete liftoff
		if ( pc.TheRigidbody.isKinematic && !GameManager.instance.current_stage.pc.FoxModel.animation.isPlaying )
		{
			GameManager.instance.setAccelerometerDeadzone(); //put this here so player won't feel accelerometric motion during countdown
			if (count_down_sfx != null)
			{
				count_down_sfx.signalCountdown();
			}
			pc.liftOff();
			SoundManager.instance.playMusic();
			GameManager.instance.current_stage.pc.IgnoreInput( false, false );
			
			if (!StringDB.instance.IsEFIGS())
			{
				NativeExtern.UI_SetLabelText((int)Font.SMALL, 0, string.Empty);
				NativeExtern.UI_SetLabelHidden((int)Font.SMALL, 0, 1);
			}
			
			if (m_Hud != null)
			{
				m_Hud.EnableGUIButtons();
			}

			m_GameState = LiftOff.Defs.InGameState.INGAME;

			// Starts the play timer that TryPauseGame checks.
			startTimer = true;
		}

		if (m_BossFight != null && m_BossFight.CurrentPhase == LiftOff.Defs.Phase.Prelude) {
			m_BossFight.NextPhase();
		}
	}

	//switch to event camera
	private void startLiftoffCountdown()
	{
		//reset any previously used event camera translations
		if (event_camera_tripod.animation != null)
		{
			Destroy(event_camera_tripod.animation);
		}

		event_camera_tripod.transform.position = liftoff_target.transform.position + liftoff_camera_offset;
		event_camera_tripod.transform.rotation = Quaternion.identity;

		event_camera.transform.localPosition = Vector3.zero;
		event_camera.transform.localRotation = Quaternion.identity;

		if (count_down_sfx != null && GameManager.instance.InGame)
		{
			count_down_sfx.playSFX();
		}
		activateEventCam(true);

		event_camera.cullingMask = m_GameplayCullingMask;
		main_camera.cullingMask = m_GameplayCullingMask;

		countdown_camera.enabled = true;
		NNAIGUI.SetObjectActive(countdown_camera.gameObject , true);

		countdown_model.animation.Play("theCountdown");
		the_countdown.AddComponent<ExpiringObject>().Expiry = LiftOff.Defs.ExpiryMode.ANIMATION;
		pc.PlayAnimation(PlayerCharacter.PickCountdown());
		event_camera.animation.Play(LIFTOFF_ZOOM_ANIMATION);

		m_GameState = LiftOff.Defs.InGameState.COUNTDOWN;

		if (m_PivotTracker != null) {
			m_PivotTracker.CollectTransforms(this.transform);
		}

		DefrostNavi();
	}
	
	public PivotTracker PivotTracker
	{
		get { return m_PivotTracker; }
	}

	/// <summary>
	/// Only flags and direct changes: move rates double, targets scale up, and hazard objects are
	/// removed. Physics.gravity is global engine state, so the lighter-character value outlives
	/// this component unless something resets it.
	/// </summary>
	private void applyDifficultyReductionEffect( ConsumableRetry.CRType effect_consumable_type )
	{
		switch (effect_consumable_type)
		{
			case ConsumableRetry.CRType.MORE_MANEUVERABILITY:

				more_manueverability_ = true;
				pc.MoveRateX *= MOVE_RATE_INCREASE_MULTIPLIER;
				pc.MoveRateZ *= MOVE_RATE_INCREASE_MULTIPLIER;
				break;

			case ConsumableRetry.CRType.LIGHTER_CHARACTER:
				
				lighter_character_ = true; //fox now lighter and falls slower

				Physics.gravity = new Vector3(0 , DIFFICULTY_REDUCTION_GRAVITY , 0);
				break;

			case ConsumableRetry.CRType.BIGGER_FLOWEROCKETS:

				bigger_flowerockets_ = true;

				Component[] flowerockets = GetComponentsInChildren(typeof(FlowerTarget) , true);

				foreach (Component flowerocket in flowerockets)
				{
					// The liftoff target keeps its size; every other flower target doubles on each
					// axis.
					if (flowerocket != liftoff_target)
					{
						flowerocket.gameObject.transform.localScale *= DIFFICULTY_REDUCTION_TARGET_SCALE;
					}
				}
				break;

			case ConsumableRetry.CRType.SECOND_CHANCE:
				
				second_chance_ = true;
				break;

			case ConsumableRetry.CRType.NO_WIND:

				no_wind_ = true;
				destroyGameStageObjectsOfType(typeof(WindBooster));
				break;

			case ConsumableRetry.CRType.NO_TORNADO:

				no_tornado_ = true;
				destroyGameStageObjectsOfType(typeof(TornadoBooster));
				break;

			case ConsumableRetry.CRType.NO_ENEMIES:

				no_tanks_ = true;
				destroyGameStageObjectsOfType(typeof(TankTarget));
				break;

			// These values are not stage effects; auto skip goes through AutoSkip instead.
			case ConsumableRetry.CRType.AUTO_SKIP:
			case ConsumableRetry.CRType.COUNT:
			default:

				Debug.Log("GameStage applyDifficultyReductionEffect() ERROR - Invalid type:  " + effect_consumable_type);
				break;
		}
	}

	/// <summary>
	/// Keeps exactly one of the two cameras enabled, tolerating either being missing.
	/// </summary>
	private void activateEventCam(bool activate)
	{
		if (activate)
		{
			if (event_camera != null)
			{
				event_camera.enabled = true;
			}
			
			if (main_camera != null)
			{
				main_camera.enabled = false;
			}
		}
		else
		{
			if (event_camera != null)
			{
				event_camera.enabled = false;
			}
			
			if (main_camera != null)
			{
				main_camera.enabled = true;
			}
		}
	}

	//as player character moves up in the atmosphere gradually decrease fov making it feel like player is actually flying up into the sky..
	private void cameraUpdate()
	{
		if (main_camera == null)
		{
		  return;
		}

		float als = (pc.TheTransform.position.y - fov_mod_start_height);
	
		if ( als <= 0 )
		{
			main_camera.fieldOfView = default_fov;
		}
		else //position is airborne scale fov...
		{
			main_camera.fieldOfView = default_fov + (als * fov_to_height_ratio);
			//limit
			if ( main_camera.fieldOfView > max_fov )
			{
				main_camera.fieldOfView = max_fov;
			}
		}
	}

	// this callback is used to hack in foxfire collection
	private bool touch_down = false;
	/// <summary>
	/// Acts only on the first frame of a touch. It casts a ray from the main camera against just
	/// the foxfire layer and collects the first unexpired collectible hit. Dead players collect
	/// nothing.
	/// </summary>
	private void touchUpdate()
	{
		if (!TouchManager.screenIsTouched)
		{
			touch_down = false;
		}
		else
		{
			if (!touch_down)
			{
				touch_down = true;
				
				if (!pc.alive)
					return;
				
				Ray tap = main_camera.ScreenPointToRay( TouchManager.touchPosition );
				RaycastHit hit_obj;
				LayerMask foxfire_mask = (1 << Layer.FoxfireCollectible);
				if (Physics.Raycast(tap , out hit_obj , Mathf.Infinity , foxfire_mask))
				{
					FoxfireCollectible fc = hit_obj.collider.GetComponent<FoxfireCollectible>();
					if (fc != null && !fc.Expired)
					{
						fc.handleCollection();
					}
				}
			}
		}
	}

	/// <summary>
	/// Seconds per displayed count.
	/// </summary>
	private float countdown_delay = 1.0f;
	private float countdown_duration = 0;

	/// <summary>
	/// Example with start 3 and delay 1: after 0.5 s, (int)(3 - 0.5 + 1) = 3; after 1.2 s it is 2;
	/// after 2.1 s it is 1; and just past 3 s, (int)0.9 = 0. Update checks for 0 before calling
	/// this, so liftoff comes the frame after. The initial value of 1 keeps the first countdown
	/// frame from launching.
	/// </summary>
	private void countdownUpdate()
	{
		countdown_duration += Time.deltaTime;
	
		liftoff_countdown = (int)(liftoff_countdown_start - countdown_duration / countdown_delay + 1.0f);
	}

	private int liftoff_countdown_start = 3;
	private int liftoff_countdown = 1;

	private void DetectTouchRelease()
	{
		if (Input.touchCount == 0)
		{
			GUIState.Accessing = false;
		}
	}

	/// <summary>
	/// Stored by UnpauseGame; gates the splash and cloud sounds in PlayerHitWorldFloor.
	/// </summary>
	private bool m_SoundActive = true;

	/// <summary>
	/// Counts play time since liftoff or a second chance; TryPauseGame needs it above 0.5 s.
	/// </summary>
	bool startTimer = false;
	float timer = 0f;

	private float fps;
	private int frame_count;
	private float sample_duration;
	/// <summary>
	/// Every 15 frames the rate is recomputed: 15 frames in 0.5 s gives 30.
	/// </summary>
	private int fps_frame_samples = 15;

	// Update is called once per frame
	void Update()
	{
		if (startTimer)
		{
			timer += Time.deltaTime;
		}
		if (mainPlayerCamera != null) // force main camera as 0 degree. In some cases, the values of rotation is changed to -1.59e-05 or weird values.
		{
			mainPlayerCamera.camera.transform.localRotation = Quaternion.identity;
			Debug.Log("reset main camera roatation");
		}

		if (PlayerData.instance.ShowInGameDevInfo)
		{
			RenderOSD();
		}

		frame_count++;
		sample_duration += Time.deltaTime;
		
		if (frame_count == fps_frame_samples)
		{
			fps = frame_count / sample_duration;
			frame_count = 0;
			sample_duration = 0;
		}
		
		DetectTouchRelease();
		PausedGameCheck();

		switch(m_GameState)
		{
			case LiftOff.Defs.InGameState.PREGAMECUTSCENE:
			{
				// Waits for the cutscene and then destroys it. On a later frame it either builds
				// the upgrade popup for the end of the free edition or starts the countdown once
				// no loading screen remains. The popup names FullVersionPopupDidFinish as its
				// callback, which clears m_FullVersionPopup. The popup branch then loads level
				// select once, guarded by its flag, when no purchase is in progress.
				if (event_camera.cullingMask != m_SequenceCullingMask)
				{
					event_camera.cullingMask = m_SequenceCullingMask;
				}

				if (!m_FullVersionPopupLoopActive)
				{
					if (current_cutscene != null)
					{
						if (current_cutscene.isPlaying)
						{
							return;
						}
						Destroy(current_cutscene.gameObject);
						current_cutscene = null;
					} else if (m_EndOfLite)
					{
						if (m_FullVersionPopup == null)
						{
							//remove skip cutscene buttons
							if (m_Hud != null)
							{
								if (m_Hud.m_SkipCutsceneButton != null)
								{
									m_Hud.m_SkipCutsceneButton.SetHidden(true);
									m_Hud.m_SkipCutsceneButton.DeInit();
									Destroy(m_Hud.m_SkipCutsceneButton.gameObject);
									m_Hud.m_SkipCutsceneButton = null;
								}
								
								if (m_Hud.m_BuyCutsceneButton != null)
								{
									m_Hud.m_BuyCutsceneButton.SetHidden(true);
									m_Hud.m_BuyCutsceneButton.DeInit();
									Destroy(m_Hud.m_BuyCutsceneButton.gameObject);
									m_Hud.m_BuyCutsceneButton = null;
								}
							}
							
							m_FullVersionPopup = new GameObject("Popup: Upgrade").AddComponent<EnhancedPopup>();
							m_FullVersionPopup.Style = Defs.PopupLayout.UPGRADE;
							m_FullVersionPopup.BGSize = new Vector2(450f, 350f);
							m_FullVersionPopup.Parent = this;
							m_FullVersionPopup.ReturnFunc = "FullVersionPopupDidFinish";
							m_FullVersionPopup.guiCam = m_Hud.guiCam;
							m_FullVersionPopupLoopActive = true;
						}
					} else if (Loading.instance == null)
					{
						AndroidNative.KeepScreenOn(true);
						startLiftoffCountdown();
					}
				}
				else if (!GameManager.Purchasing && m_FullVersionPopup == null && !m_FullVersionLoadToLevelSelect)
				{
					//popup dismissed
					m_FullVersionLoadToLevelSelect = true;
					GameManager.instance.Load(-1, 2);
				}
				break;
			}
		
			case LiftOff.Defs.InGameState.COUNTDOWN:
			{
				// The countdown neither advances nor launches while paused.
				if (m_Paused)
				{
					return;
				}

				if ( liftoff_countdown == 0 )
				{
					doLiftOff();
				}
				else
				{
					countdownUpdate();
				}
				break;
			}
			
			case LiftOff.Defs.InGameState.INGAME:
			{
				// Removes the expiry marker added in Start on the first in-game frame; later
				// frames find nothing.
				ExpiringObject expiringObject = event_camera.GetComponent<ExpiringObject>();
				if (expiringObject != null)
				{
					Destroy(expiringObject);
				}
				
				// Stage time accrues only while unpaused and unfinished; a paused frame returns
				// before any camera or touch work.
				if (!stage_complete_)
				{
					if (m_Paused)
						return;
					m_Totals.TimeElapsed += Time.deltaTime;
				}

				if (pc.alive)
				{
					cameraUpdate();

					//go into stage complete
					if (stage_complete_)
					{
						GameManager.instance.clearDifficultyReductionEffects();

						if (SoundManager.instance != null)
						{
							SoundManager.instance.stopMusic(false);
						}

						pc.StopSFX();
						
						if (m_Hud != null)
						{
							m_Hud.SetHUDHidden(true);
							m_Hud.KillObjectives();
						}
	
						m_GameState = LiftOff.Defs.InGameState.COMPLETED;

						RefreezeNavi();

						if (pc.FoxfireNode != null)
						{
							FoxfireCollectible[] ffs = pc.FoxfireNode.GetComponentsInChildren<FoxfireCollectible>();
							foreach (FoxfireCollectible ff in ffs)
							{
								if (ff != null)
								{
									ff.handleCollection();
								}
							}
						}

						SoundManager.instance.createNewSFX("snd_stage_complete" , true);
					}
				}
				else
				{
					GameManager.instance.clearDifficultyReductionEffects();

					if (SoundManager.instance != null)
					{
						SoundManager.instance.stopMusic(false);
					}
					
					pc.StopSFX();
					
					if (m_Hud != null)
					{
						Destroy(m_Hud.guiCam.gameObject);
						Destroy(m_Hud.gameObject);
						m_Hud = null;
					}

					// Show fail cutscene if conditions are met
					if (!event_camera.enabled)
					{
						activateEventCam(true);
						event_camera.fov = main_camera.fov;
						event_camera.transform.position = main_camera_transform.position;
						m_FreezeTimeFinished = false;

						// A fall onto the world floor in worlds 3 and 4 stops in place, any other failure zooms the camera out
						if ((m_LandSky.WorldIndex == 3 || m_LandSky.WorldIndex == 4) && m_WorldFloorDeath)
						{
							StartCoroutine(FailFalling(2f));
						}
						else
						{
							main_camera.cullingMask = m_SequenceCullingMask;
							event_camera.cullingMask = m_SequenceCullingMask;
							StartCoroutine(FailZoomOut(event_camera.gameObject, 30f, 2f));
						}
					}
						
					if (m_Hud != null)
					{
						m_Hud.KillObjectives();
					}

					RefreezeNavi();
					
					m_GameState = LiftOff.Defs.InGameState.FAILED;

					// Debug setting that turns any failure into a win.
					if (PlayerData.instance.AlwaysWin)
					{
						m_GameState = LiftOff.Defs.InGameState.COMPLETED;
						stage_complete_ = true;
					}
				}

				break;
			}

			case LiftOff.Defs.InGameState.SECONDCHANCE:
			{
				// Clean up countdown
				if (countdown_model != null)
				{
					Destroy(countdown_model.gameObject);
					countdown_model = null;
				}
				break;
			}
	
			case LiftOff.Defs.InGameState.FAILED:
			{
				// Once FailLoop reports the freeze is over, the player is hidden on the Hidden
				// layer and the fail animation starts.
				bool endOfFailLoop = FailLoop();
				
				if (endOfFailLoop)
				{
					pc.CleanUp();
					pc.SetLayerTo(Layer.Hidden);
					
					// by default, fail animation is not played so we should always play fail animation 
					// (do not check layer. player animation can be hidden while fail animation is playing

					pc.PlayAnimation( PlayerCharacter.Animations.FAIL );
	
					m_GameState = LiftOff.Defs.InGameState.FAILCUTSCENE;
				}
				break;
			}

			case LiftOff.Defs.InGameState.FAILCUTSCENE:
			{
				// After the failure cutscene, if any, the fail menu opens and results start.
				if (current_cutscene != null)
				{
					if (current_cutscene.isPlaying)
					{
						return;
					}
					Destroy(current_cutscene.gameObject);
					current_cutscene = null;
				}
				if (current_cutscene == null)
				{
					showFailMenu();
					m_GameState = LiftOff.Defs.InGameState.RESULTS_POST_INIT;
				}

				break;
			}
	
			case LiftOff.Defs.InGameState.COMPLETED:
			{
				// WinLoop runs every frame until it reports the end. The player is then made
				// kinematic and either the win menu or the post-game cutscene follows.
				bool endOfWinLoop = WinLoop();
				
				if (endOfWinLoop)
				{
					pc.CleanUp();
					pc.TheRigidbody.isKinematic = true;
					event_camera.cullingMask = m_SequenceCullingMask;
					
					if (post_game_cutscene_file == null)
					{
						showWinMenu();
					}
					else
					{
						// Play post-game and skip on tap
						m_ShowCutsceneSkipButton = CanShowSkipButton();
						current_cutscene = new GameObject("Cutscene: Post-Game").AddComponent<CutScenePlayer>();
						StartCoroutine(current_cutscene.PlayScene(post_game_cutscene_file));
						m_GameState = LiftOff.Defs.InGameState.WINCUTSCENE;
					}
				}

				break;
			}
			
			case LiftOff.Defs.InGameState.WINCUTSCENE:
			{
				// Also waits while an upgrade popup or its confirmation is open. An auto-skipped
				// stage loads the next stage at this point.
				if (current_cutscene != null)
				{
					if (current_cutscene.isPlaying)
					{
						return;
					}

					if (m_FullVersionPopup != null || m_FullVersionConfirmation != null)
					{
						return;
					}

					Destroy(current_cutscene.gameObject);
					current_cutscene = null;
					
					if (m_AutoSkipUsed)
					{
						AutoSkipToNext();
						return;
					}
					showWinMenu();
				}
				break;
			}
		
			case LiftOff.Defs.InGameState.RESULTS_POST_INIT:
			{
				// Runs for one frame. The fail menu pauses the whole scene, then unpauses the
				// player alone; the win menu only freezes the land sky.
				if (failMenu != null)
				{
					SetPaused(true);
					pc.OnPause(false);
				}
				else if (winMenu != null && m_LandSky!=null)
				{
					m_LandSky.ForcePause();
				}
				m_GameState = LiftOff.Defs.InGameState.RESULTS_LOOP;
				break;
			}
			
			case LiftOff.Defs.InGameState.RESULTS_LOOP:
			{
				break;
			}

			default:
				break;
		}

		touchUpdate();
	}

	private void FullVersionPopupDidFinish2(bool result)
	{
		if (result)
		{
			GameManager.instance.PurchaseUpgrade();
			NativeExtern.Flurry_LogEventWithParam("Full Version Pressed", "Screen", "World1 outro");
		}

		if (current_cutscene != null)
		{
			current_cutscene.isPlaying = false;
		}
		showWinMenu();
		m_FullVersionConfirmation = null;
	}

	/// <summary>
	/// Only the free edition can be on its last demo mission: the last stage of world 0, or the
	/// final secret stage once secrets are unlocked. Matching by Id as well as by reference lets a
	/// repeated play count.
	/// </summary>
	public bool IsLastDemoMission()
	{
		bool is_last_demo_mission = false;

		if (!PlayerData.instance.FullVersion)
		{
			Stage lastPlayableStage = GameManager.instance.Worlds[0].LastStageWithoutSecret;
			if (GameManager.instance.Worlds[0].CheckSecretsUnlocked)
			{
				lastPlayableStage = GameManager.instance.Worlds[0].LastStage;
			}

			is_last_demo_mission = ( GameManager.instance.LastPlayedStage == lastPlayableStage ||
			                         GameManager.instance.LastPlayedStage.Id == lastPlayableStage.Id); //allows for repeat play
		}
		return is_last_demo_mission;
	}

	public int ObjectiveCount
	{
		get { return m_LastWinCheck; }
	}

	/// <summary>
	/// Two-character codes, padded with a leading space where the code is one letter.
	/// </summary>
	public string ObjectiveType
	{
		get
		{
			switch(win_condition)
			{
			case WinCondition.WIN_CONDITION_CLOSED_TARGETS:
			    return "CT";
			case WinCondition.WIN_CONDITION_TARGETS:
				return " T";
			case WinCondition.WIN_CONDITION_FINALE:
				return " F";
			case WinCondition.WIN_CONDITION_RINGS:
				return " R";
			case WinCondition.WIN_CONDITION_ENEMIES:
				return " E";
			case WinCondition.WIN_CONDITION_GRAND_MARSHAL:
				return "GM";
			default:
				return string.Empty;
			}
		}
	}

	/// <summary>
	/// Collects the GameObjects that must be cleared. Without the inactive-children flag, only
	/// active objects count. Closed targets count only those with defense above 0, and the enemy
	/// condition counts tanks and UFOs together. The boss condition keeps no list and reports a
	/// count of 1.
	/// </summary>
	private void InitObjectives()
	{
		if (stage_complete_)
			return;

		switch (win_condition)
		{
			case WinCondition.WIN_CONDITION_CLOSED_TARGETS:
				BasicTarget[] basic_targets = GetComponentsInChildren<BasicTarget>();

				foreach (BasicTarget basic_target in basic_targets)
				{
					if (basic_target.defense > 0)
					{
						m_Objectives.Add(basic_target.gameObject);
					}
				}
				break;
			
			case WinCondition.WIN_CONDITION_TARGETS:
				BasicTarget[] basic_targets_2 = GetComponentsInChildren<BasicTarget>();
				
				foreach (BasicTarget basic_target in basic_targets_2)
				{
					m_Objectives.Add(basic_target.gameObject);
				}
				break;
			
			case WinCondition.WIN_CONDITION_FINALE:

				FinaleTarget[] finales = GetComponentsInChildren<FinaleTarget>();

				foreach (FinaleTarget finale in finales)
				{
					m_Objectives.Add(finale.gameObject);
				}

				break;
			
			case WinCondition.WIN_CONDITION_RINGS:

				FlowerRingCollectible[] rings = GetComponentsInChildren<FlowerRingCollectible>();

				foreach (FlowerRingCollectible ring in rings)
				{
					m_Objectives.Add(ring.gameObject);
				}
				break;

			case WinCondition.WIN_CONDITION_ENEMIES:

			{
				TankTarget[] tanks = GetComponentsInChildren<TankTarget>();

				foreach (TankTarget tank in tanks)
				{
					m_Objectives.Add(tank.gameObject);
				}

				UFOTarget[] ufos = GetComponentsInChildren<UFOTarget>();

				foreach (UFOTarget ufo in ufos)
				{
					m_Objectives.Add(ufo.gameObject);
				}
				break;
			}
			case WinCondition.WIN_CONDITION_GRAND_MARSHAL:
				// No initialization necessary
				break;
				
		}
		
		// Special-case if needed
		if (win_condition == WinCondition.WIN_CONDITION_GRAND_MARSHAL)
		{
			m_LastWinCheck = 1;
		}
		else
		{
			m_LastWinCheck = m_Objectives.Count;
		}
	}

	/// <summary>
	/// For the boss condition this is 1 while the boss lives and 0 after; with no boss encounter it
	/// is -1, which never reads as cleared.
	/// </summary>
	public int CountObjectives()
	{
		if (win_condition == WinCondition.WIN_CONDITION_GRAND_MARSHAL)
		{
			if (m_BossFight != null)
			{
				return m_BossFight.Alive ? 1 : 0;
			}
			return -1;
		}

		return m_Objectives.Count;
	}
	
	/// <summary>
	/// Example: with objectives [A, B, C], passing B removes it and leaves 2, so the stage goes on.
	/// An object not in the list instead purges entries that are already destroyed, which compare
	/// equal to null. Target and finale wins also suspend the game; ring and enemy wins do not. A
	/// null argument only settles the boss condition.
	/// </summary>
	public void UpdateObjectives(GameObject obj)
	{
		if (obj != null)
		{
			// listen for targets
			int index = m_Objectives.FindIndex(o => o == obj);
			int oldCount = m_Objectives.Count;
			if (index >= 0)
			{
				m_Objectives.RemoveAt(index);
			}
			// or listen for enemies dying
			else
			{
				m_Objectives.RemoveAll(o => o == null);
			}
			m_LastWinCheck = m_Objectives.Count;
			if (oldCount != m_LastWinCheck)
			{
				// listen for everything that's not rings
				switch(win_condition)
				{
				case WinCondition.WIN_CONDITION_TARGETS:
				case WinCondition.WIN_CONDITION_FINALE:
				case WinCondition.WIN_CONDITION_CLOSED_TARGETS:
					if (m_LastWinCheck < 1)
					{
						stage_complete_ = true;
						SuspendGame();
					}
					break;
				case WinCondition.WIN_CONDITION_RINGS:
				case WinCondition.WIN_CONDITION_ENEMIES:
					if (m_LastWinCheck < 1)
					{
						stage_complete_ = true;
					}
					break;
				}
			}
		}
		else if (m_BossFight != null && win_condition == WinCondition.WIN_CONDITION_GRAND_MARSHAL)
		{
			stage_complete_ = !m_BossFight.Alive;
		}
		else
		{
			return;
		}

		if (stage_complete_)
		{
			if (m_Hud != null)
			{
				m_Hud.KillObjectives();
			}
			if (pc.PlayerStats.StartedDiving)
			{
				pc.PlayerStats.RecordStats(Stat.DIVE);
			}

			pc.PlayerStats.ClearSingleLaunchStats();
		}
	}
	
	/// <summary>
	/// Stops each auto-traversing motion path, under the stage or under m_OutsideNaviParent, and
	/// resets it to its start. Only those paths are remembered, so DefrostNavi restarts just them
	/// when the countdown begins.
	/// </summary>
	private void FreezeNavi()
	{
		MotionNavi[] navi = GetComponentsInChildren<MotionNavi>(false);
		MotionNavi[] outsideNavi = null;
		if (m_OutsideNaviParent != null)
		{
			outsideNavi = m_OutsideNaviParent.GetComponentsInChildren<MotionNavi>(false);
		}
		m_NaviList = new List<MotionNavi>();
		if (navi != null)
		{
			foreach (MotionNavi n in navi)
			{
				if (n != null)
				{
					if (n.m_AutomaticTraversal)
					{
						n.Reset();
						n.m_AutomaticTraversal = false;
						m_NaviList.Add(n);
					}
				}
			}
		}
		
		if (outsideNavi != null)
		{
			foreach (MotionNavi n in outsideNavi)
			{
				if (n != null)
				{
					if (n.m_AutomaticTraversal)
					{
						n.Reset();
						n.m_AutomaticTraversal = false;
						m_NaviList.Add(n);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Stops again only the remembered paths that are still running.
	/// </summary>
	private void RefreezeNavi()
	{
		if (m_NaviList != null)
		{
			foreach (MotionNavi n in m_NaviList)
			{
				if (n != null)
				{
					if (n.m_AutomaticTraversal)
					{
						n.Reset();
						n.m_AutomaticTraversal = false;
					}
				}
			}
		}
	}
	
	private void DefrostNavi()
	{
		if (m_NaviList != null)
		{
			m_NaviList.ForEach(navi =>
				{
					if (navi != null)
					{
						navi.m_AutomaticTraversal = true;
						navi.Activate();
					}
				});
		}
	}
	
	/// <summary>
	/// Polling form of the clear check: a count is acted on only when it differs from the last one
	/// seen. For example, targets going 3, 3, 2, 0 trigger completion on the frame 0 first appears.
	/// Like UpdateObjectives, it records the dive stat and clears single-launch stats on
	/// completion.
	/// </summary>
	private void stageClearUpdate()
	{
		if (stage_complete_)
			return;

		switch (win_condition)
		{
			case WinCondition.WIN_CONDITION_TARGETS:
			case WinCondition.WIN_CONDITION_CLOSED_TARGETS:
				int curr_targets = CountObjectives();

				if (curr_targets != last_win_check_targets)
				{
					last_win_check_targets = curr_targets;

					if (last_win_check_targets == 0)
					{
						stage_complete_ = true;
						SuspendGame();
					}
				}
			break;

			case WinCondition.WIN_CONDITION_FINALE:

				int curr_finale = CountObjectives();

				if (curr_finale != last_win_check_finale)
				{
					last_win_check_finale = curr_finale;

					if (last_win_check_finale == 0)
					{
						stage_complete_ = true;
					}
				}
			break;

			case WinCondition.WIN_CONDITION_RINGS:

				int curr_rings = CountObjectives();

				if (curr_rings != last_win_check_rings)
				{
					last_win_check_rings = curr_rings;

					if (last_win_check_rings == 0)
					{
						stage_complete_ = true;
					}
				}
			break;

			case WinCondition.WIN_CONDITION_ENEMIES:
			case WinCondition.WIN_CONDITION_GRAND_MARSHAL:
				int curr_enemies = CountObjectives();

				if (curr_enemies != last_win_check_enemies)
				{
					last_win_check_enemies = curr_enemies;

					if (last_win_check_enemies == 0)
					{
						stage_complete_ = true;
					}
				}
			break;
		}

		if (stage_complete_)
		{
			if (pc.PlayerStats.StartedDiving)
			{
				pc.PlayerStats.RecordStats(Stat.DIVE);
			}
			pc.PlayerStats.ClearSingleLaunchStats();
		}
	}

	/// <summary>
	/// On its first call the event camera is still off, so this copies the main camera's pose to
	/// it, switches cameras and suspends the game. It then starts the per-condition camera
	/// coroutine that sets m_FreezeTimeFinished. Enemy wins fly 3.5 s to a point above the last
	/// enemy. Finale wins fly 3 s to a point above the finale and detonate it. Target and ring wins
	/// orbit 45 degrees around the player over 2 s.
	/// </summary>
	private bool WinLoop()
	{
		bool end_of_win_loop = false;
		
		
		if (!event_camera.enabled)
		{
			event_camera.transform.position = main_camera_transform.position;
			event_camera.transform.rotation = main_camera_transform.rotation;
			
			activateEventCam(true);
			m_FreezeTimeFinished = false;
			SuspendGame();
			
			if (win_condition == LiftOff.Defs.WinCondition.WIN_CONDITION_ENEMIES || win_condition == LiftOff.Defs.WinCondition.WIN_CONDITION_GRAND_MARSHAL)
			{
				if (m_LastEnemyObj != null)
				{
					StartCoroutine(MoveTo(event_camera.gameObject,
					                      event_camera.gameObject.transform.position,
					                      m_LastEnemyObj.transform.position + m_LastEnemyObj.transform.up * m_LastEnemyObj.ViewHeight,
					                      BOUNCE_TIME));
					StartCoroutine(DetonateLastEnemyAfterTime(false, BOUNCE_TIME - 0.525f));
				}
				else
				{
					m_FreezeTimeFinished = true;
				}
			}
			else if (win_condition == LiftOff.Defs.WinCondition.WIN_CONDITION_FINALE)
			{
				float freeze_time = 0.0f;
				
				freeze_time = 1.0f; // light up finale
				
				StartCoroutine(SetPauseStatusAfterTime(false, freeze_time));
				Vector3 final_position = Vector3.zero;
				if (m_LastObj != null)
				{
					// The point is 90 × the finale's world Y scale above it and 5 units to its
					// right; with no finale object the camera flies toward the world origin.
					final_position = m_LastObj.transform.position + m_LastObj.transform.up * m_LastObj.transform.lossyScale.y * 90.0f + m_LastObj.transform.right * 5;
				}
				StartCoroutine(MoveTo(event_camera.gameObject, event_camera.transform.position, final_position, MAX_TIME_DURING_FINALE_FREEZE));
				StartCoroutine(DetonateFinaleAfterTime(false, MAX_TIME_DURING_FINALE_FREEZE));
			}
			else if (win_condition == WinCondition.WIN_CONDITION_CLOSED_TARGETS || win_condition == WinCondition.WIN_CONDITION_TARGETS || win_condition == WinCondition.WIN_CONDITION_RINGS)
			{
				if (m_LastObj != null)
				{
					float freeze_time = 0.5f;
					StartCoroutine(SetPauseStatusAfterTime(false , freeze_time));
				}
				StartCoroutine(RotateObject(event_camera.gameObject, pc.TheTransform.position, Vector3.forward, 45, 2.0f));
				
			}
			// The rocket is hidden during the freeze, with the fox model moved onto the player,
			// and is brought back when WinLoop unfreezes.
			if (pc.players_rocket != null)
			{
				pc.FoxModel.transform.parent = pc.TheTransform;
				NNAIGUI.SetObjectActive(pc.players_rocket.transform , false);
			} else {
				m_UnfreezeWithoutRocket = true;
			}
		}
		
		// During the freeze the camera keeps aiming at the focus of the win each frame: the enemy,
		// the finale or the player.
		if (!m_FreezeTimeFinished)
		{
			if (win_condition == WinCondition.WIN_CONDITION_ENEMIES || win_condition == WinCondition.WIN_CONDITION_GRAND_MARSHAL)
			{
				if (m_LastEnemyObj != null)
				{
					event_camera.transform.LookAt(m_LastEnemyObj.transform);
				}
			}
			else if (win_condition == LiftOff.Defs.WinCondition.WIN_CONDITION_FINALE && m_LastObj != null)
			{
				if (!m_RecenteringCameraOnPlayer)
				{
					event_camera.transform.rotation = Quaternion.Slerp(event_camera.transform.rotation, Quaternion.LookRotation(m_LastObj.transform.position - event_camera.transform.position), Time.deltaTime * MAX_CAMERA_DAMPING);
				}
			}
			else if (win_condition == WinCondition.WIN_CONDITION_RINGS || win_condition == WinCondition.WIN_CONDITION_TARGETS || win_condition == WinCondition.WIN_CONDITION_CLOSED_TARGETS)
			{
				event_camera.transform.LookAt(pc.TheTransform);
			}
		}
		else
		{
			switch (win_condition)
			{
				case WinCondition.WIN_CONDITION_RINGS:
			
					// While a flower ring is recorded, falling is damped by 10% per frame. Once
					// the player is no longer falling, the rocket is reattached with the player's
					// velocity. Without a recorded ring the loop ends.
					if (m_Last_Flowering != null)
					{
						if (m_Paused)
						{
							ResumeGame();
						}
						if (pc.TheRigidbody.velocity.y < 0)
						{
							pc.TheRigidbody.velocity *= 0.9f;
						}
						else if (pc.players_rocket != null)
						{
							pc.players_rocket.gameObject.SetActiveRecursively(true);

							if (((BasicRocket)pc.players_rocket).horizontal)
							{
								pc.FoxRider.transform.localRotation = PlayerCharacter.FoxriderHorizontalLocalRotation;
								pc.FoxRider.transform.localPosition = PlayerCharacter.FoxriderHorizontalLocalOffset;
							}
							else
							{
								pc.FoxRider.transform.localRotation = PlayerCharacter.FoxriderVerticalLocalRotation;
								pc.FoxRider.transform.localPosition = PlayerCharacter.FoxriderVerticalLocalOffset;
							}

							pc.FoxRideOn(pc.FoxRider);
							pc.players_rocket.rigidbody.velocity = pc.TheRigidbody.velocity;
						}
						pc.TheRigidbody.useGravity = false;
					} else {
						if (m_Paused)
						{
							ResumeGame();
						}
						end_of_win_loop = true;
					}
			
			event_camera.transform.LookAt(pc.TheTransform);
	
			break;
			case WinCondition.WIN_CONDITION_ENEMIES:
			case WinCondition.WIN_CONDITION_GRAND_MARSHAL:
		if (m_Paused)
		{
			ResumeGame();
		}
		// Ends once the last enemy object has been destroyed by its detonation.
		if (m_LastEnemyObj == null) {
			end_of_win_loop = true;
		}
		break;
		
		
			case WinCondition.WIN_CONDITION_TARGETS:
			case WinCondition.WIN_CONDITION_FINALE:
			case WinCondition.WIN_CONDITION_CLOSED_TARGETS:
			
		// Without a rocket, the first unfrozen frame resumes the game and relaunches the player
		// with its stored velocity. Later frames end the loop when the player starts to fall or
		// after 3 s.
		if (m_UnfreezeWithoutRocket) {
			if (m_Paused)
			{
				ResumeGame();
				if (pc.TheRigidbody.isKinematic) {
					pc.TheRigidbody.isKinematic = false;
				}
				pc.TheRigidbody.velocity = last_force_applied_;
				pc.TheRigidbody.useGravity = false;
				if (pc.players_rocket != null) {
					NNAIGUI.SetObjectActive(pc.players_rocket.transform , true);
					pc.FoxRideOn(pc.players_rocket.gameObject);
					if (pc.players_rocket.rigidbody.isKinematic) {
						pc.players_rocket.rigidbody.isKinematic = false;
					}
					pc.players_rocket.rigidbody.velocity = pc.TheRigidbody.velocity;
				}
				pc.PlayAnimation( PlayerCharacter.Animations.ASCEND , false); //play fox ascend animation
			}
			else
			{
				m_ElapsedUnfreezeTime += Time.deltaTime;
				if (pc.TheRigidbody.velocity.y < 0 ||m_ElapsedUnfreezeTime > MAX_TIME_AFTER_FREEZE)
				{
					if (m_Paused)
					{
						ResumeGame();
					}
					end_of_win_loop = true;
				}
			}
		}
		else if (pc.players_rocket != null)
		{
			// With a rocket, the frame that resumes the game restores the stored velocity,
			// reattaches the fox at the pose for a horizontal or vertical rocket and unpauses the
			// rocket.
			if (m_Paused)
			{
				ResumeGame();
				pc.TheRigidbody.velocity = last_force_applied_;
				pc.TheRigidbody.useGravity = false;
				
				if (pc.players_rocket != null)
				{
					pc.players_rocket.gameObject.SetActiveRecursively(true);

					if (((BasicRocket)pc.players_rocket).horizontal)
					{
						pc.FoxRider.transform.localRotation = PlayerCharacter.FoxriderHorizontalLocalRotation;
						pc.FoxRider.transform.localPosition = PlayerCharacter.FoxriderHorizontalLocalOffset;
					}
					else
					{
						pc.FoxRider.transform.localRotation = PlayerCharacter.FoxriderVerticalLocalRotation;
						pc.FoxRider.transform.localPosition = PlayerCharacter.FoxriderVerticalLocalOffset;
					}

					pc.FoxRideOn(pc.FoxRider);
					pc.players_rocket.OnPause (false);
					pc.players_rocket.rigidbody.velocity = pc.TheRigidbody.velocity;
					
				}

				// By default player doesn't play the animation. The rocket plays the animation by default.
				// So we should play this animation.
				pc.PlayAnimation( PlayerCharacter.Animations.ASCEND_WITH_ROCKET , false ); //play fox ascend animation
			}
		}
		else
		{
			if (m_Paused)
			{
				ResumeGame();
			}
			end_of_win_loop = true;
		}

		if (win_condition == WinCondition.WIN_CONDITION_CLOSED_TARGETS || win_condition == WinCondition.WIN_CONDITION_TARGETS)
		{
			event_camera.transform.LookAt(pc.TheTransform);
		}

		break;
			}
		}
		
		return end_of_win_loop;
	}
	
	/// <summary>
	/// Starts the failure cutscene, if Resources holds one, as soon as the fail camera has
	/// finished. It reports the end on that same frame; FAILCUTSCENE waits for the cutscene.
	/// </summary>
	private bool FailLoop()
	{
		bool end_of_fail_loop = false;
		
		if (m_FreezeTimeFinished)
		{
			if (current_cutscene == null)
			{
				UnityEngine.Object cs = Resources.Load(FAILURE_CUTSCENE_FILE_PATH);
				
				if (cs != null)
				{
					m_ShowCutsceneSkipButton = CanShowSkipButton();
					current_cutscene = new GameObject("Cutscene: Failure").AddComponent<CutScenePlayer>();
					StartCoroutine(current_cutscene.PlayScene(cs as TextAsset));
				}
			}
			
			end_of_fail_loop = true;
		}
		
		return end_of_fail_loop;
	}
	
	/// <summary>
	/// Vector3.Slerp interpolates angle and length about the world origin, so the camera rises
	/// along a curve rather than straight up. With time = 2 the step grows by half of each frame's
	/// delta, taking about 120 frames at 60 fps. The end position is snapped to if the last step
	/// overshot.
	/// </summary>
	IEnumerator FailZoomOut(GameObject obj, float dist, float time)
	{
		main_camera.cullingMask = m_SequenceCullingMask;
		event_camera.cullingMask = m_SequenceCullingMask;

		yield return null;

		float step = 0f;
		float rate = 1f/time;
		float smoothStep = 0f;
		
		Vector3 startPosition = obj.transform.position;
		Vector3 endPosition = obj.transform.position + Vector3.up * dist;

		if (!m_ShouldNotAnimateCamera) {
			while (step < 1.0f)
			{
				step += Time.deltaTime * rate;
				smoothStep = Mathf.SmoothStep(0f, 1f, step);
				obj.transform.position = Vector3.Slerp(startPosition, endPosition, smoothStep);
				yield return null;
			}
	
			if (step > 1.0f)
			{
				obj.transform.position = endPosition;
			}
		}
		pc.TheRigidbody.isKinematic = true;
		pc.TheRigidbody.useGravity = false;
		m_FreezeTimeFinished = true;
	}
	
	/// <summary>
	/// The camera stays where it is; after the wait the player is frozen, and one frame later both
	/// cameras drop the player layers.
	/// </summary>
	IEnumerator FailFalling(float time)
	{
		yield return new WaitForSeconds(time);
		pc.TheRigidbody.isKinematic = true;
		pc.TheRigidbody.useGravity = false;
		m_FreezeTimeFinished = true;
		yield return null;

		main_camera.cullingMask = m_SequenceCullingMask;
		event_camera.cullingMask = m_SequenceCullingMask;
	}

	/// <summary>
	/// Called with false, so it unpauses the last detonating object after the delay.
	/// </summary>
	IEnumerator SetPauseStatusAfterTime(bool state, float time)
	{
		yield return new WaitForSeconds(time);
		if (m_LastObj != null)
		{
			m_LastObj.OnPause(state);
		}
	}

	/// <summary>
	/// Polls each frame after the detonation until the enemy's sound has finished or the enemy is
	/// gone; a missing enemy ends the freeze at once.
	/// </summary>
	IEnumerator DetonateLastEnemyAfterTime(bool state, float time)
	{
		yield return new WaitForSeconds(time);
		if (m_LastEnemyObj != null)
		{
			m_LastEnemyObj.Detonate();

			while (!m_FreezeTimeFinished && m_LastEnemyObj != null)
			{
				if (m_LastEnemyObj.SFXFinished())
				{
					m_FreezeTimeFinished = true;
					//State change will be triggered by win code
				}
				yield return null;
			}
		} else {
			m_FreezeTimeFinished = true;
		}
	}

	/// <summary>
	/// Ends the finale freeze whether or not a finale object was found to detonate.
	/// </summary>
	IEnumerator DetonateFinaleAfterTime(bool state, float time)
	{
		yield return new WaitForSeconds(time);
		if (m_LastObj != null)
		{
			ExpiringFinaleObject efo = m_LastObj as ExpiringFinaleObject;
			if (efo != null)
			{
				efo.DoDetonate();
			}
		}

		m_FreezeTimeFinished = true;
	}

	/// <summary>
	/// Rotates by the change in the smoothed progress each frame, so the pieces add up to
	/// rotateAmount. For 45 degrees, reaching a smoothed 0.5 means 22.5 degrees turned so far.
	/// </summary>
	IEnumerator RotateObject(GameObject obj, Vector3 point, Vector3 axis, float rotateAmount, float rotateTime)
	{
		float step = 0f;
		float rate = 1f/rotateTime;
		float smoothStep = 0f;
		float lastStep = 0f;

		while (step < 1.0f)
		{
			step += Time.deltaTime * rate;
			smoothStep = Mathf.SmoothStep(0f, 1f, step);
			obj.transform.RotateAround(point, axis, rotateAmount * (smoothStep - lastStep));
			lastStep = smoothStep;
			yield return null;
		}
		
		if (step > 1.0f)
		{
			obj.transform.RotateAround(point, axis, rotateAmount * (1 - lastStep));
		}
		
		m_FreezeTimeFinished = true;
	}
	
	/// <summary>
	/// For finale wins the freeze is ended by DetonateFinaleAfterTime, which fires at the same 3 s
	/// mark, rather than here.
	/// </summary>
	IEnumerator MoveTo(GameObject obj, Vector3 start, Vector3 finish, float time)
	{
		float step = 0f;
		float rate = 1f/time;
		float smoothStep = 0f;
		
		while (step < 1.0f)
		{
			step += Time.deltaTime * rate;
			smoothStep = Mathf.SmoothStep(0f, 1f, step);
			obj.transform.position = Vector3.Slerp(start, finish, smoothStep);
			yield return null;
		}
		
		if (step > 1.0f)
		{
			obj.transform.position = finish;
		}
		
		if (win_condition != WinCondition.WIN_CONDITION_FINALE)
		{
			m_FreezeTimeFinished = true;
		}
	}
	
	/// <summary>
	/// Builds the win menu only once, removing the HUD and switching to the event camera. The state
	/// moves to results even when the menu already existed.
	/// </summary>
	private void showWinMenu()
	{
		//setup win menu
		if (winMenu == null)
		{
			AndroidNative.KeepScreenOn(false);
			if (!event_camera.enabled)
			{
				activateEventCam(true);
			}
			
			//reset hud
			if (m_Hud != null)
			{
				Destroy(m_Hud.guiCam.gameObject);
				Destroy(m_Hud.gameObject);
				m_Hud = null;
			}

			GameObject win_menu_go = new GameObject("Win Menu");
			winMenu = win_menu_go.AddComponent<WinMenuUpdated>();
			main_camera.cullingMask = m_SequenceCullingMask;
			event_camera.cullingMask = m_SequenceCullingMask;
		}
		
		m_GameState = LiftOff.Defs.InGameState.RESULTS_POST_INIT;
		Debug.Log("GameState changed to [" + m_GameState + "].");
	}
	
	/// <summary>
	/// Leaves the state change to its caller, which sets RESULTS_POST_INIT right after.
	/// </summary>
	private void showFailMenu()
	{
		//setup fail menu
		if (failMenu == null)
		{
			AndroidNative.KeepScreenOn(false);
			activateEventCam(true);

			GameObject fail_menu_go = new GameObject("Fail Menu");
			failMenu = fail_menu_go.AddComponent<FailMenu>();
			main_camera.cullingMask = m_SequenceCullingMask;
			event_camera.cullingMask = m_SequenceCullingMask;
		}
	}

	/// <summary>
	/// Floor hits are ignored in GodMode, which PauseGame turns on, and in SupermanMode. World
	/// indexes up to 2, and 5, play a splash sound and place a water-death effect at height 0 below
	/// the hit. Other worlds only play a cloud sound.
	/// </summary>
	public void PlayerHitWorldFloor(Vector3 position)
	{
		if (GameManager.instance.GodMode || GameManager.instance.SupermanMode)
		{
			return;
		}
		//Game Over
		m_WorldFloorDeath = true;

		if (m_LandSky.WorldIndex <= 2 || m_LandSky.WorldIndex == 5)
		{
			if (m_SoundActive)
			{
				SoundManager.instance.createNewSFX("snd_splash",true);
			}
			GameObject death_splash = null;
			if (RuntimeLoad.AsGameObject("WaterDeath", out death_splash, true))
			{
				death_splash.transform.position = new Vector3(position.x,0,position.z);
				death_splash.AddComponent<DeathSplash>();
			}
		} else {
			if (m_SoundActive)
			{
				SoundManager.instance.createNewSFX("snd_cloud",true);
			}
		}
	}

	/// <summary>
	/// Called by name through the popup's ReturnFunc. Clearing the field lets the pre-game branch
	/// send the player to level select.
	/// </summary>
	private void FullVersionPopupDidFinish(bool result)
	{
		if (result)
		{
			GameManager.instance.PurchaseUpgrade();
			NativeExtern.Flurry_LogEventWithParam("Full Version Pressed", "Screen", "World1 Finished");
		}

		m_FullVersionPopup = null;
	}

	/// <summary>
	/// Debug overlay. The drag estimate is minus velocity times DragCoeff per axis: a velocity of
	/// (0, 10, 0) with a coefficient of (0, 0.5, 0) shows (0, -5, 0).
	/// </summary>
	void RenderOSD()
	{
		StringBuilder sb = new StringBuilder();
		if (m_Paused)
		{
			sb.Append("*** PAUSED ***\n");
		}
		if (GameManager.instance.GodMode)
		{
			sb.Append("(GodMode)\n");
		}
		if (GameManager.instance.SupermanMode)
		{
			sb.Append("(FreeLook)\n");
		}
		
		sb.Append("FPS: " + fps + "\n");
		
		if (GameManager.instance.LastPlayedStage != null)
		{
			sb.AppendFormat("Stage: {0} [\"{1}\"]\t[{2}]", GameManager.instance.LastPlayedStage.Id, Application.loadedLevelName, m_GameState);
		}
		else
		{
			sb.AppendFormat("Stage: {0}\t[{1}]", Application.loadedLevelName, m_GameState);
		}
		if (m_BossFight != null) {
			sb.AppendFormat("[{0}]", m_BossFight.CurrentPhase);
		}

		sb.AppendFormat("\nMove:{0}\n[an/{1}] sf/{2}{3}\n", pc.pcMovement, pc.CurrentAnimation.ToString(), pc.StatusFlags, pc.HasControl ? string.Empty : " [NO CONTROL]");
		sb.AppendFormat("LastV:{0}\nCurrV:{1}{2}\n", last_force_applied_.ToString("f2"), pc.TheRigidbody.velocity.ToString("f2"), pc.IsInWind() ? " [WIND]" : string.Empty);
		sb.AppendFormat("Drag Coeff:{0}", pc.DragCoeff.ToString("f1"));
		
		if (pc.DragCoeff != Vector3.zero)
		{
			sb.AppendFormat(" => {0}", new Vector3(pc.TheRigidbody.velocity.x * pc.DragCoeff.x * -1, pc.TheRigidbody.velocity.y * pc.DragCoeff.y * -1, pc.TheRigidbody.velocity.z * pc.DragCoeff.z * -1).ToString("f1"));
		}

		sb.AppendFormat("\nPC/r:{0}\n", pc.TheTransform.localEulerAngles.ToString("f2"));
		sb.AppendFormat("Pos:{0}\n", pc.TheTransform.position.ToString("f2"));

		if (pc.TheRigidbody.isKinematic)
		{
			sb.Append("[KINEMATIC]\n");
		}
		
		NNAIGUI.DrawOSDString(GameManager.instance.ScreenSize.x - 10f, sb.ToString(), new Vector2(10, GameManager.instance.ScreenSize.y - 260), Color.white);
		NNAIGUI.DrawOSDString(GameManager.instance.ScreenSize.x - 10f, "Reserved FF = " + m_FoxfireToBeGenerated, new Vector2(10, GameManager.instance.ScreenSize.y - 60), Color.white);
		if (m_GameState != LiftOff.Defs.InGameState.INIT)
		{
			NNAIGUI.DrawOSDString(100f, "Score: " + m_Totals.Score, new Vector2(GameManager.instance.ScreenSize.x - 300f, 15f), Color.white);
			
			NNAIGUI.DrawOSDString(250f, "Foxfire: " + PlayerData.instance.Foxfire + " Session: +" + m_Totals.FoxfireCollected, new Vector2(GameManager.instance.ScreenSize.x - 300f, 30f), Color.white);
			NNAIGUI.DrawOSDString(250f, string.Format("Time: {0:f2} sec ({1} pts)", m_Totals.TimeElapsed, m_Totals.TimeScore), new Vector2(GameManager.instance.ScreenSize.x - 300f, 45f), Color.white);
		}
	}
	
	#endregion
}
