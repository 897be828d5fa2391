/*
 * Central singleton holding the game's global options, device and quality setup, purchase
 * callbacks, unlock progress, owned and active customization items, scene loading and tilt/gyro
 * input state. The first read of instance builds it. The constructor picks emission levels, screen
 * size and the stage-to-scene table, and then LoadData reads the saved sets and arrays from
 * PlayerPrefs before any other member uses them. Unlock state is kept as a maximum UID per shop: a
 * UID divided by 1000 gives its shop slot, and the remainder gives the item index inside that
 * shop. Most changes are written back to PlayerPrefs at once, so memory and storage stay in step
 * between sessions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LiftOff;
using Defs = LiftOff.Defs;
using Shop = LiftOff.Shop;

public class GameManager
{
	#region Static Constant Properties
	/// <summary>
	/// Tutorial text IDs come in pairs: each touch ID has a controller variant that is the same ID
	/// with a controller suffix, suited to AddControllerCutsceneTextMapping.
	/// </summary>
	public const string TOUCH_TILT_TEXT_ID				= "ID_C1A_Z03";
	public const string CONTROLLER_TILT_TEXT_ID			= "ID_C1A_Z03_CONTROLLER";
	public const string TOUCH_COLLECT_TEXT_ID			= "ID_C1C_Z01";
	public const string CONTROLLER_COLLECT_TEXT_ID		= "ID_C1C_Z01_CONTROLLER";
	public const string TOUCH_DIVE_TEXT_ID				= "ID_C2F_H01";
	public const string CONTROLLER_DIVE_TEXT_ID 		= "ID_C2F_H01_CONTROLLER";
	#endregion
	// Build-related versioning stuff. We need to make changes to the data collected during
	// any given release of Liftoff, so track what version the save games were put out for and verify
	// if we need to alter in any way during runtime.
	#region By Version Constants
	public const int VER_1_0_0_SCENE_COUNT 			= 75;					// IMPORTANT: Make sure this value matches the release version scene count!!!
	#endregion
	//Freemium Constants
	#region Closed Constants
	private const int	UPGRADE_REWARD_FOXFIRE			= 2500;					// The Amount of Foxfire that the user will automatically receive when unlocking the full version.
	public const float  FREEMIUM_FOXFIRE_AT_WIN_BONUS_PERCENT = 2f;			// Always 2 percent of current foxfire
	#endregion
	//Game Constants
	#region Closed Constants
	private const float DEFAULT_GRAVITY 					= -40.0f;
	/// <summary>
	/// Default tilt sensitivities, copied into the public accel_x_sensitivity and
	/// accel_z_sensitivity fields when the manager is built.
	/// </summary>
	private const float DEFAULT_ACCEL_X_SENSITIVITY			= 3f;
	private const float DEFAULT_ACCEL_Z_SENSITIVITY			= 3f;
	/// <summary>
	/// Highest UID unlocked at start for each shop, in shop order. Every value sits inside its
	/// shop's band of 1000 (3011 is in band 3), which SetUnlockedUID and LoadUnlockedUIDs rely on.
	/// </summary>
	private const int   DEFAULT_MAX_UNLOCKED_PARTICLE_UID	= 7;
	private const int   DEFAULT_MAX_UNLOCKED_BURST_EFFECT_UID = 1003;
	private const int   DEFAULT_MAX_UNLOCKED_COLOR_UID		= 2005;
	private const int   DEFAULT_MAX_UNLOCKED_HEAD_UID		= 3011;
	private const int   DEFAULT_MAX_UNLOCKED_FACE_UID		= 4003;
	private const int	DEFAULT_MAX_UNLOCKED_UPPER_UID		= 5002;
	private const int	DEFAULT_MAX_UNLOCKED_SHIRT_UID		= 6003;
	private const int   DEFAULT_MAX_UNLOCKED_LOWER_UID		= 7002;
	/// <summary>
	/// Upper ends of the free starter fireworks. LoadDefaultCustomizationData grants every UID from
	/// the start of each band up to these, inclusive, and DEFAULT_FREE_UPPER_UID is the single
	/// starter accessory.
	/// </summary>
	private const int	DEFAULT_MAX_FREE_PARTICLE_UID		= 1;
	/// <summary>
	/// Besides its own meaning, this value serves across the class as the band width: uid / 1000
	/// gives the shop number and uid % 1000 the index inside that shop.
	/// </summary>
	private const int   DEFAULT_MAX_FREE_BURST_EFFECT_UID	= 1000;
	private const int	DEFAULT_MAX_FREE_COLOR_UID			= 2001;
	private const int   DEFAULT_FREE_UPPER_UID				= 5000;
	#endregion
	/// <summary>
	/// Backing field for the lazy singleton; it stays null until the first read of instance.
	/// </summary>
	private static GameManager shared_instance 				= null;
	//Options
	public static bool useSound 							= true;
	/// <summary>
	/// These options are process-wide statics. The constructor overwrites the emission percentages
	/// from the native quality setting, so these initial values only hold before the first instance
	/// read.
	/// </summary>
	public static bool useParticles 						= true;
	public static bool spawnFoxFire 						= true;
	public static bool rotateMenuCamera 					= true;
	public static bool lowerParticlesEmissionRate 			= false;
	public static float explosionEmissionPercent 			= 100.0f;	//Emission setting for fx_boom_fb prefab
	public static float rocketEmissionPercent				= 100.0f;	//Emission setting for fx_rocketTrail_fb prefab
	public static float foxfireEmissionPercent 				= 100.0f;	//Emission setting for fx_rocketCharge_fb prefab
	public static float cloudEmissionPercent				= 100.0f;	//Emission setting for fx_explodeClouds_fb prefab
	public static float waterBubblesEmissionPercent			= 100.0f;	//Emission setting for fx_boom_water prefab
	public static float mortarEmissionPercent				= 100.0f;	//Emission setting for MortarFX_Ring prefab

	/// <summary>
	/// Set from a native platform check when the instance is first built; it gates the t-shirt
	/// availability check below and feeds DELAY_PAUSE_AT_INTERRUPT.
	/// </summary>
	public static bool BarnesAndNoble_isAvailable = false;
	public static int BarnesAndNoble_unlockableUId = 6022;
	public static bool makePetalsTopStatic = false;
	//Debug Line
	public static bool hasDebugMenu 						= false;
	/// <summary>
	/// Quality tier read from the native side in the constructor; it selects one of the three
	/// emission profiles.
	/// </summary>
	public static QSettings settings 						= QSettings.MEDIUM;
	public static bool HasGetMoreGamesButton 				= false;
	public static bool HasGetMoreGamesButton_Orig 			= false;
	public static string ComicsUrl							= " http://www.comics.example/comics/rocket-fox/rocket-launch";
	public static string TrusteUrl							= "http://redirect.publisher.example/?id=REDIRECT_ID";
	/// <summary>
	/// Both social flags start true here, but the constructor turns them off.
	/// </summary>
	public static bool facebookEnabled						=true;
	public static bool twitterEnabled						=true;
	/// <summary>
	/// Three controller flags; the controller-menu check below needs all three of them to be true.
	/// </summary>
	public static bool mogaConnected						=false;
	public static bool mogaEnabled							=false;
	public static bool mogaStatusChanged					=false;
	public static bool mogaActiveDialog						= true;
	/// <summary>
	/// Set once in the instance getter from the platform checks made there.
	/// </summary>
	public static bool DELAY_PAUSE_AT_INTERRUPT				= false;
	/// <summary>
	/// Maps a touch text ID to its controller text ID. AddControllerCutsceneTextMapping fills it
	/// and GetControllerCutsceneTextId reads it.
	/// </summary>
	private static System.Collections.Hashtable mapControllerTutoriaTexts = new System.Collections.Hashtable();
	public static GameObject messageReciever				= null;
	public static int scaleFixFactor						= 100;

	/// <summary>
	/// Four store slots, indexed by the third field of each string passed to SyncStoreData; a slot
	/// that is never filled stays IAPData.Empty.
	/// </summary>
	private IAPData[] m_StoreData							= new IAPData[]	{ 
																				IAPData.Empty, 
																				IAPData.Empty, 
																				IAPData.Empty, 
																				IAPData.Empty
																			};
	/// <summary>
	/// Time.time at the last index-based Load call, exposed as TimeLevelLoaded.
	/// </summary>
	private static float m_timeLevelLoaded					= 0.0f;
	/// <summary>
	/// True between a native upgrade request and its answer; the completion, revert, bundle and
	/// failure callbacks below all set it back to false.
	/// </summary>
	private static bool m_Purchasing						= false;
	private string m_Version								= string.Empty;
	/// <summary>
	/// Set by ReloadRecent and cleared by the first CheckReloaded call that sees it.
	/// </summary>
	private bool m_Reloaded									= false;
	private AudioListener m_AudioListener					= null;
	/// <summary>
	/// Scene index of the previous state, or -1 when there is none; on -1, LoadPrevious falls back
	/// to the cutscene scene.
	/// </summary>
	private int m_Previous									= -1;
	private bool m_GodMode									= false;
	private bool m_SupermanMode								= false;
	/// <summary>
	/// Sprite names or packed colors from the last SetFreebieUnlocksForWorld call, handed out once
	/// by GetUnlocks.
	/// </summary>
	private string[] m_Unlocks								= null;
	/// <summary>
	/// Reference UI resolution chosen in the constructor from the device type, not the live Screen
	/// size; HalfScreenSize holds it scaled by 0.5.
	/// </summary>
	private Vector2 m_ScreenSize							= Vector2.zero;
	private Vector2 m_HalfScreenSize						= Vector2.zero;
	
	/// <summary>
	/// Starts as iPad and only changes when the constructor sees a 3:2 screen.
	/// </summary>
	private DEVICE_TYPE m_DeviceType						= DEVICE_TYPE.iPad;
	/// <summary>
	/// Eight difficulty reduction flags; clearDifficultyReductionEffects sets every one of them to
	/// false.
	/// </summary>
	public bool[] difficulty_reduction_effects				= new bool[8];
	private IntPair m_LevelSelectPageChange					= IntPair.None;
	
	
	private bool b_iPhoneAspect								= false;
	//Stage Infos
	static readonly Dictionary< string, int > Stages 		= new Dictionary< string, int >();
	
	/// <summary>
	/// Active stage. InGame, Paused, hud and ReloadRecent all treat null as not being in a stage.
	/// </summary>
	public GameStage current_stage;
	
	#region Enums
	enum DEVICE_TYPE
	{
		iPhone, iPhone4, iPad,iPhone5
	}
	
	public enum QSettings 	{LOW, MEDIUM, HIGH};
	
	public enum Quality 	{FASTEST, SIMPLE, GOOD};
	#endregion
	public IAPData[] StoreData 								{ get { return m_StoreData; } }
	public static float TimeLevelLoaded 					{ get{ return m_timeLevelLoaded; } set{ m_timeLevelLoaded = value; } }
	public static bool Purchasing 							{ get{ return m_Purchasing; } set{ m_Purchasing = value; } }
	// Accessor References !!! DO NOT REMOVE !!!
	public string Version 									{ get {	if (string.IsNullOrEmpty(m_Version)) m_Version = NativeExtern.BuildVersion();	return m_Version; }}
	/// <summary>
	/// Version asks the native side for the build string only while the cache is empty. InGame and
	/// Paused read through instance, so using them before the singleton exists builds it first.
	/// </summary>
	public bool InGame 										{ get {	if (instance.current_stage == null) return false; return instance.current_stage.GameActive(); } }
	public bool Paused 										{ get {	if (instance.current_stage != null) return instance.current_stage.Paused; return false; } }
	public int PreviousState 								{ get { return m_Previous; } }
	public bool GodMode				 						{ get { return m_GodMode; } set { m_GodMode = false; } }
	public bool SupermanMode				 				{ get { return m_SupermanMode; } set { m_SupermanMode = false; } }

	/// <summary>
	/// Scene index of the first gameplay stage. Scenes below it are menus and cutscenes, so
	/// AddStage numbers stages from here and Load attaches the stage view at or above it.
	/// </summary>
	private int STAGE_INDEX_START 							{ get { return 8; } } //Temporary. Cutscene index count.
	public Vector2 ScreenSize 								{ get { return m_ScreenSize; } }
	public Vector2 HalfScreenSize 							{ get { return m_HalfScreenSize; } }
	public bool iPad 										{ get { return m_DeviceType == DEVICE_TYPE.iPad; } }
	public bool iPhone 										{ get { return m_DeviceType == DEVICE_TYPE.iPhone; } }
	public bool iPhone4 									{ get { return m_DeviceType == DEVICE_TYPE.iPhone4; } }
	public bool iPhone5 									{ get { return m_DeviceType == DEVICE_TYPE.iPhone5; } }
	public IntPair LevelSelectPageChange 					{ get { return m_LevelSelectPageChange; } set { m_LevelSelectPageChange = value; } }
	public bool iPhoneAspect 								{ get { return b_iPhoneAspect; } }
	
	/// <summary>
	/// Private, so the instance getter is the only way to construct the object. It sets statics,
	/// device metrics and the stage table but loads no saves; LoadData does that afterwards.
	/// </summary>
	private GameManager() 
	{
		hasDebugMenu = NativeExtern.RF_IsDebugging();
		facebookEnabled = false;
		twitterEnabled = false;
		settings = NativeExtern.RF_GetNativeQuality();
		HasGetMoreGamesButton = NativeExtern.RF_HasMoreGames();
		HasGetMoreGamesButton_Orig = HasGetMoreGamesButton;
		mogaEnabled = NativeExtern.RF_HasMoga();
		
		if( hasDebugMenu )
		{
			Debug.Log( string.Format("settings={0}", settings) );
			Debug.Log( string.Format("mogaEnabled={0}", mogaEnabled) );
		}
		
		// Each tier sets all six emission percentages. LOW also sets lowerParticlesEmissionRate
		// and drops the foxfire effect to 0 percent.
		switch( settings )
		{
			case QSettings.LOW:
				lowerParticlesEmissionRate	= true;
				explosionEmissionPercent	= 10.0f;
				rocketEmissionPercent		= 20.0f;
				foxfireEmissionPercent		= 0.0f;
				cloudEmissionPercent		= 20.0f;
				waterBubblesEmissionPercent	= 40.0f;
				mortarEmissionPercent		= 30.0f;
				break;
			case QSettings.MEDIUM:
				lowerParticlesEmissionRate	= false;
				explosionEmissionPercent	= 50.0f;
				rocketEmissionPercent		= 60.0f;
				foxfireEmissionPercent		= 50.0f;
				cloudEmissionPercent		= 60.0f;
				waterBubblesEmissionPercent	= 70.0f;
				mortarEmissionPercent		= 65.0f;
				break;
			case QSettings.HIGH:
				lowerParticlesEmissionRate	= false;
				explosionEmissionPercent	= 100.0f;
				rocketEmissionPercent		= 100.0f;
				foxfireEmissionPercent		= 100.0f;
				cloudEmissionPercent		= 100.0f;
				waterBubblesEmissionPercent	= 100.0f;
				mortarEmissionPercent		= 100.0f;
				break;
		}
		
		m_Version = NativeExtern.BuildVersion();

		// A 3:2 screen, such as 960 by 640 where 960 / 640 = 1.5, is marked as the iPhone4 layout.
		// The test is exact float equality, so 1136 by 640 (about 1.775) does not match.
		if((float)Screen.width/ (float)Screen.height == 1.5f)
		{
			m_DeviceType	= DEVICE_TYPE.iPhone4;
			b_iPhoneAspect 	= true;
		}

		// Only the editor string and one listed device model get the GOOD Unity quality level; any
		// other device string gets FASTEST.
		string deviceType = NativeExtern.DeviceType();
		switch (deviceType) 
		{
			case "EDITOR":
			case "GT-I9100"://Samsung Galaxy SII
				SetQuality(Quality.GOOD);
				break;

			default:
				SetQuality(Quality.FASTEST);
				break;
		}
		
		// Reference sizes per device type: iPad 1024 by 768, iPhone5 1136 by 640, and 960 by 640
		// for anything else.
		if(m_DeviceType == DEVICE_TYPE.iPad)
		{
			m_ScreenSize = new Vector2(1024.0f, 768.0f);
		}
		else if(m_DeviceType == DEVICE_TYPE.iPhone5)
		{
			m_ScreenSize = new Vector2(1136.0f, 640.0f);
		}
		else
		{			
			m_ScreenSize = new Vector2(960.0f, 640.0f);
		}
		
		// Vector2 is a struct, so this copies the size, and Scale halves only the copy: 960 by 640
		// gives 480 by 320.
		m_HalfScreenSize = m_ScreenSize;
		m_HalfScreenSize.Scale( new Vector2(0.5f, 0.5f) );
		
		// The stage table must be filled before any load by key. Stages is static and AddStage
		// skips keys already present, so filling it again adds nothing.
		HashLevels();
		OptionSettings test = OptionSettings.instance;
		// Groups the eight owned-ID sets by shop name. The dictionary holds the same HashSet
		// objects that the fields hold at this moment.
		Dictionary<string, HashSet<int>> test2 = new Dictionary<string, HashSet<int>>();
		test2.Add("Particles", owned_particle_ids);
		test2.Add("BurstEffects", owned_burst_effect_ids);
        test2.Add("Colors", owned_color_ids);
		test2.Add("Head", owned_head_accessory_ids);
		test2.Add("Face", owned_face_accessory_ids);
		test2.Add("Upper", owned_upper_accessory_ids);
		test2.Add("Shirt", owned_shirt_accessory_ids);
		test2.Add("Lower", owned_lower_accessory_ids);
        owned_set_ids = test2;
	}

	public static GameManager instance 
	{
		get 
		{
			// Builds the singleton on first use. LoadData runs after the constructor returns
			// rather than inside it. Controls, platform flags and the string database are set up
			// next, and every later read returns the same object.
			if (shared_instance == null) 
			{
				shared_instance = new GameManager ();
				shared_instance.LoadData();
				shared_instance.UpdateControls( OptionSettings.instance.CurrentControls ); // the saved scheme: OptionSettings is made inside the constructor
				string device = NativeExtern.DeviceType();
				device = device.ToUpper();
				Debug.Log( string.Format("device={0}", device) );
                BarnesAndNoble_isAvailable = NativeExtern.RF_IsNook();

                // The interrupt pause delay is on for the flagged platform, or for a device string
                // that starts with a fixed prefix after uppercasing.
                DELAY_PAUSE_AT_INTERRUPT = BarnesAndNoble_isAvailable || device.ToUpper().StartsWith("KINDLE");
			    StringDB.instance.Init();
			}
			
			return shared_instance;
		}
	}

    /// <summary>
    /// True only when the platform flag is set and the visited-shop preference exists with a
    /// nonzero value; the method below stores 1 under that key.
    /// </summary>
    public static bool isBarnesAndNobleTShirtAvailable()
    {
        if (!BarnesAndNoble_isAvailable)
        {
            return false;
        }

        if (!PlayerPrefs.HasKey("LFT_BN_VISITED_SHOP"))
        {
            return false;
        }

		if(PlayerPrefs.GetInt("LFT_BN_VISITED_SHOP") == 0)
			return false;

        return true;
    }

    public static void makeBarnesAndNobleTShirtAvailable()
    {
        PlayerPrefs.SetInt("LFT_BN_VISITED_SHOP", 1);
    }

	
	public static string StoreLink{
		get{ return "http://www.publisher.example/android";}
	}
	
	/// <summary>
	/// The first mapping wins: a later call with the same touch ID is ignored and does not replace
	/// the stored controller ID.
	/// </summary>
	public static void AddControllerCutsceneTextMapping(string touchInputTextID, string controllerInputTextID){
		if ( !mapControllerTutoriaTexts.ContainsKey( touchInputTextID ) ) {
			mapControllerTutoriaTexts.Add(touchInputTextID,controllerInputTextID);
		}
	}
	
	/// <summary>
	/// Returns null when no controller variant was registered for the ID.
	/// </summary>
	public static string GetControllerCutsceneTextId(string touchInputTextID){
		if( mapControllerTutoriaTexts.ContainsKey( touchInputTextID)){
			return (string)mapControllerTutoriaTexts[ touchInputTextID ];
		}
		return null;
	}
	
	/// <summary>
	/// Controller menus need all three: a connected controller, support enabled by the native side,
	/// and the active-dialog flag.
	/// </summary>
	public static bool UseMogaMenus(){
		return mogaConnected && mogaEnabled && mogaActiveDialog;
	}

	
	/// <summary>
	/// Native callback that passes the packed achievement value on unchanged.
	/// </summary>
	public static void AchievementsLoaded( int achievementData )
	{
		AchievementsManager.instance.SyncGCAchievements(achievementData);
	}
	
	/// <summary>
	/// Native callback taking five strings in the form "cost|currency|index|amount". A string with
	/// any other field count is logged and skipped, and an index outside the four m_StoreData slots
	/// is dropped. Example: "0.99|USD|2|500" stores cost 0.99, currency USD and amount 500 in slot
	/// 2. A failed int parse leaves 0, so a bad index writes slot 0 and a bad amount stores 0.
	/// </summary>
	public static void 	SyncStoreData( string iap1, string iap2, string iap3, string iap4, string iap5 )
	{
		Debug.Log("Native call to SyncStoreData(...)\n" + iap1+"\n"+ iap2+"\n"+ iap3+"\n"+ iap4+"\n"+ iap5+"\n");
		var iaps = new string[] { iap1, iap2, iap3, iap4, iap5 };
		
		foreach( var iapStr in iaps )
		{
			var data = iapStr.Split('|');
			if( data.Length == 4 )
			{
				string	cost 		= data[ 0 ];
				string	currency 	= data[ 1 ];
				int	index;
				int.TryParse(data[ 2 ], out index); 
				
				int amount = 0;
				int.TryParse(data[ 3 ], out amount);
				
				if( index >= 0 && index < instance.m_StoreData.Length )
				{
					var newStore = new IAPData( cost, currency, amount );
					instance.m_StoreData[ index ] = newStore;
					Debug.Log("Sucessfully parsed [" + newStore.ToString() + "] for index [" + index + "].");
				}
			}
			else
			{
				Debug.Log("iapStr:[" + iapStr + "] is not in the correct format...");
			}
		}

		Debug.Log("Finished with SyncStoreData(...).");
	}
	
	/// <summary>
	/// Native callback for the full-version purchase. The UPGRADE_REWARD_FOXFIRE reward is granted
	/// only when the flag switches from off to on, after the flag is saved. The ad bar is suspended
	/// and the title screen is refreshed on every call.
	/// </summary>
	public static void UpgradePurchaseCompleted( int success )
	{
		
		if( !PlayerData.instance.FullVersion )
		{
			PlayerData.instance.FullVersion = true;
			PlayerData.instance.Save();
			PlayerData.instance.modifyFoxfire( UPGRADE_REWARD_FOXFIRE );
		}
		NativeExtern.SuspendAdBar();
		
		if(Title3D.instance != null)
		{
			Title3D.instance.UpdateModelForFullVersion();
			Title3D.instance.UpdatePCTransformForFullVersion();
			Title3D.instance.UpdateBtnPositionForFullVersion();
		}
		
		m_Purchasing = false;
	}
	
	/// <summary>
	/// Undoes the full-version state only if it is set: it saves the cleared flag, resumes ads and
	/// refreshes the title screen. Foxfire granted at upgrade is not taken back here.
	/// </summary>
	public static void RevertPurchaseFullVersion()
	{
		if( !PlayerData.instance.FullVersion )
		{
			return;
		}
		
		PlayerData.instance.FullVersion = false;
		PlayerData.instance.Save();
		
		NativeExtern.ResumeAdBar();
		if(Title3D.instance != null)
		{
			Title3D.instance.UpdateModelForFullVersion();
			Title3D.instance.UpdatePCTransformForFullVersion();
			Title3D.instance.UpdateBtnPositionForFullVersion();
		}
		
		m_Purchasing = false;
	}
	
	/// <summary>
	/// While the shop menu is open, the amount goes through the foxfire shop's completion handler;
	/// otherwise it is added to the player directly.
	/// </summary>
	public static void BundlePurchaseCompleted( int amount )
	{
		if( ShopMenu.instance != null )
		{
			FoxfireShopMenu.PurchaseCompleted( amount );
		}
		else
		{
			PlayerData.instance.modifyFoxfire( amount );
		}
		
		m_Purchasing = false;
	}
	
	/// <summary>
	/// Reports zero to the foxfire shop's completion handler, then clears the purchasing flag.
	/// </summary>
	public static void TransactionFailed()
	{
		FoxfireShopMenu.PurchaseCompleted( 0 );
		m_Purchasing = false;
	}
	
	/// <summary>
	/// Purchasing is set before the native call. UpgradePurchaseCompleted and TransactionFailed are
	/// the methods here that clear it.
	/// </summary>
	public void PurchaseUpgrade()
	{
		Debug.Log("GameManager.PurchaseUpgrade");
		
		Purchasing = true;
		NativeExtern.PurchaseUpgrade();
	}
	
	#region Puchasing
	/// <summary>
	/// Guards LoadData so saved data is read only once per instance.
	/// </summary>
	private bool m_Initialized								= false;
	#endregion
	
	/// <summary>
	/// One-shot read: it returns true once after ReloadRecent set the flag, then false until the
	/// flag is set again.
	/// </summary>
	public bool CheckReloaded()
	{
		if( m_Reloaded )
		{
			m_Reloaded = false;
			return true;
		}
		return false;
	}
	
	
	/// <summary>
	/// Registers the audio listener.
	/// </summary>
	/// <param name='al'>
	/// The audio listener.
	/// </param>
	public void RegisterAudioListener( AudioListener al )
	{
		// Destroys the earlier listener component before keeping the new one, so at most one
		// registered listener stays alive.
		if( m_AudioListener != null )
		{
			GameObject.Destroy( m_AudioListener );
		}
		
		m_AudioListener = al;
	}
	
	/// <summary>
	/// One-shot like CheckReloaded: it hands out the stored array and clears it, so a second call
	/// returns null.
	/// </summary>
	public string[] GetUnlocks()
	{
		if( m_Unlocks != null )
		{
			string[] unlocks = m_Unlocks;
			m_Unlocks = null;
			return unlocks;
		}
		return null;
	}
	
	#region Start Of Hash Sets
	/// <summary>
	/// Owned UIDs per shop, loaded from and added under the LFT_OWNED_* keys; GetOwnedIdSet maps
	/// shop types onto these sets.
	/// </summary>
	private HashSet<int> owned_burst_effect_ids = new HashSet<int>();
	private HashSet<int> owned_particle_ids = new HashSet<int>();
    private HashSet<int> owned_color_ids = new HashSet<int>();
	private HashSet<int> owned_head_accessory_ids = new HashSet<int>();
	private HashSet<int> owned_face_accessory_ids = new HashSet<int>();
	private HashSet<int> owned_upper_accessory_ids = new HashSet<int>();
	private HashSet<int> owned_shirt_accessory_ids = new HashSet<int>();
	private HashSet<int> owned_lower_accessory_ids = new HashSet<int>();
    private Dictionary<string, HashSet<int>> owned_set_ids;
	/// <summary>
	/// Active selections read by the PickRandom methods: asset paths for particles and bursts, and
	/// colors stored in consecutive groups of five.
	/// </summary>
	private List<string> active_particle_paths = new List<string>();
	private List<string> active_burst_paths = new List<string>();
    private List<Color> active_colors = new List<Color>();
	/// <summary>
	/// One "asset@texture@flags" string per accessory slot; the private active_*_accessory
	/// properties name slots 0 to 4.
	/// </summary>
	private string[] active_accessories = new string[(int)Shop.SHOP_ACCESSORIES.MAX];
	#endregion
	#region Unlocked UIDs
	/// <summary>
	/// Highest unlocked UID per shop, indexed by shop number (uid / 1000) and stored under
	/// LFT_UNLOCKED_INDICES.
	/// </summary>
	private int[] max_unlocked_uids;
	private int[] max_social_unlocked_uids;
	/// <summary>
	/// Top UID of the free starter range for particles, bursts and colors, in that order.
	/// </summary>
	private readonly int[] DEFAULT_FREE_FIREWORKS = 
	{ 
		DEFAULT_MAX_FREE_PARTICLE_UID,
		DEFAULT_MAX_FREE_BURST_EFFECT_UID,
		DEFAULT_MAX_FREE_COLOR_UID 
	};
	/// <summary>
	/// Defaults in shop order. They are cloned before use, so SetUnlockedUID never changes this
	/// array.
	/// </summary>
	private readonly int[] DEFAULT_MAX_UNLOCKED_UIDS =
	{ 
		DEFAULT_MAX_UNLOCKED_PARTICLE_UID, 
		DEFAULT_MAX_UNLOCKED_BURST_EFFECT_UID, 
		DEFAULT_MAX_UNLOCKED_COLOR_UID,
		DEFAULT_MAX_UNLOCKED_HEAD_UID,
		DEFAULT_MAX_UNLOCKED_FACE_UID,
		DEFAULT_MAX_UNLOCKED_UPPER_UID,
		DEFAULT_MAX_UNLOCKED_SHIRT_UID,
		DEFAULT_MAX_UNLOCKED_LOWER_UID,
	};
	/// <summary>
	/// Social defaults use the same band scheme. Achievements top out at 24 in bands 0 and 2 (24
	/// and 2024). Highscores sit the scene count into bands 1 and 3, so with 75 scenes the FB value
	/// is 1075. These statics read Application.levelCount when the class is first initialised.
	/// </summary>
	public static int DEFAULT_MAX_SOCIAL_UNLOCKED_FB_ACHIEVEMENTS_UID = 24;
	public static int DEFAULT_MAX_SOCIAL_UNLOCKED_FB_HIGHSCORES_UID = DEFAULT_MAX_FREE_BURST_EFFECT_UID + Application.levelCount;
	public static int DEFAULT_MAX_SOCIAL_UNLOCKED_TW_ACHIEVEMENTS_UID = 2024;
	public static int DEFAULT_MAX_SOCIAL_UNLOCKED_TW_HIGHSCORES_UID = 3000 + Application.levelCount;
	public static int[] DEFAULT_MAX_SOCIAL_UNLOCKED_UIDS = 
	{ 
		DEFAULT_MAX_SOCIAL_UNLOCKED_FB_ACHIEVEMENTS_UID, 
		DEFAULT_MAX_SOCIAL_UNLOCKED_FB_HIGHSCORES_UID,
		DEFAULT_MAX_SOCIAL_UNLOCKED_TW_ACHIEVEMENTS_UID,
		DEFAULT_MAX_SOCIAL_UNLOCKED_TW_HIGHSCORES_UID
	};
	public bool is_title_loaded;
    #endregion
	
	/// <summary>
	/// Returns the live array, not a copy; writes made through it skip storage.
	/// </summary>
	public int[] UnlockedUIDs
	{
		get { return max_unlocked_uids; }
	}
	
	public int[] SocialUnlockedUIDs
	{
		get { return max_social_unlocked_uids; }
	}
	
	/// <summary>
	/// Marks every item in every shop list as owned by adding its UID to the matching owned set,
	/// then saves the shop data.
	/// </summary>
	public void SetAllPurchased()
	{
		for (int i = 0; i < (int)(Shop.SHOP_TYPE.MAX); i++)
		{
			List<ConsumableData> shop_list = ShopData.instance.GetList(i);
			HashSet<int> idset = this.GetOwnedIdSet((Shop.SHOP_TYPE)i);
			for (int j = 0; j < shop_list.Count; j++)
			{
				idset.Add( (shop_list[j] as ConsumableData).UID );
			}
		}
        ShopData.instance.SaveData();
	}


	/// <summary>
	/// Applies the last world's completion list for full-version players and the first world's list
	/// otherwise, raising maxima through SetUnlockedUID.
	/// </summary>
	public void SetDebugUnlockedUIDsForVersion()
	{
		int[] test;
		if ( PlayerData.instance.FullVersion )
		{
			test = GlobalGameData.UnlockablePerWorldCompletion[GlobalGameData.UnlockablePerWorldCompletion.Length-1];
		}
		else
		{
			test = GlobalGameData.UnlockablePerWorldCompletion[0];
		}
		foreach( int id in test )
		{
			SetUnlockedUID(id);
		}
	}
	/// <summary>
	/// The larger fixed list is used only when both the stored full-version flag and the argument
	/// are true; each ID raises its shop's maximum through SetUnlockedUID.
	/// </summary>
	public void SetDebugUnlockedUIDsForVersion(bool fullVersion)
	{
		int[] test;
		if ( PlayerData.instance.FullVersion && fullVersion)
		{
			test = new int[]{37, DEFAULT_MAX_UNLOCKED_BURST_EFFECT_UID+10, DEFAULT_MAX_UNLOCKED_COLOR_UID+6, 3034, 4022, 5011, 6021, 7010};
		}
		else
		{
			test = new int[]{8, DEFAULT_MAX_UNLOCKED_BURST_EFFECT_UID, DEFAULT_MAX_FREE_COLOR_UID+2, 3010, 4007, 5003, 6004, 7003};
		}
		foreach( int id in test )
		{
			SetUnlockedUID(id);
		}
	}

	/// <summary>
	/// Raises the unlock maxima with every UID in that world's completion list. worldNumber indexes
	/// the list directly, so it is zero-based.
	/// </summary>
	public void SetUnlockedUIDsForWorld(int worldNumber)
	{
		int[] ids = GlobalGameData.UnlockablePerWorldCompletion[worldNumber];
		foreach( int uid in ids )
		{
			SetUnlockedUID( uid );
		}
	}
	
	/// <summary>
	/// Grants a world's free items and skips UIDs already owned. Each new firework is bought,
	/// recorded as owned and selected; each new accessory is bought, recorded and equipped in its
	/// slot. m_Unlocks then gets one entry per new item for GetUnlocks. If any of the world's items
	/// was already owned, m_Unlocks is set to null instead and nothing is announced.
	/// </summary>
	public void SetFreebieUnlocksForWorld( int world )
	{
		//Set that the user owns these silly pleasant things.
		int[] uids = m_GlobalGameData.FreeItemsPerWorldCompletion[world];

		bool[] alreadyOwns	= new bool[uids.Length];
		var unlocks = new List<string>();
		for( int i = 0; i < uids.Length; ++i )
		{
			int uid = uids[i];
			// The owner set is found from the UID's band, and a UID whose band has no set is
			// skipped.
			var owned_set = GetOwnedIdSet( uid );
			if( owned_set != null )
			{
				ConsumableData currData = ShopData.instance.LookupByUID(uid);
				if( owned_set.Contains( uid ) )
				{
					// skip it since already owned
					alreadyOwns[i]	= true;
				}
				else
				{
					// The band number becomes the shop type. For example, uid 2003 gives 2, inside
					// the firework range, while uid 5002 gives 5, past Colors, so it takes the
					// accessory branch with slot 5 - 3 = 2.
					int shop = uid / DEFAULT_MAX_FREE_BURST_EFFECT_UID;
					Shop.SHOP_TYPE shopType = (Shop.SHOP_TYPE)shop;
					if( shopType <= Shop.SHOP_TYPE.Colors && shopType >= Shop.SHOP_TYPE.Particles )
					{
						Shop.SHOP_FIREWORKS firework = (Shop.SHOP_FIREWORKS)shop;
						// This first PurchaseFirework call passes the full UID; each case below
						// calls it again with the index found in that shop's list.
						ShopData.instance.PurchaseFirework( shop, uid, true );
						if( currData != null )
						{
							switch( firework )
							{
							case Shop.SHOP_FIREWORKS.PARTICLES:
								active_particle_paths.Add( currData.AssetPath );
								
								Util.TryAddUid(this.owned_particle_ids, currData.UID, "LFT_OWNED_FIREWORKS_P", "Owned Particle Ids");
								
								// Index in the shop list, looked up by UID. When it is found, the
								// item is also added to the selected indices.
								int particleIndex = ShopData.instance.Particles.FindIndex( c => c.UID == currData.UID );
								if( particleIndex >=0 )
								{
									ShopData.instance.SelectedParticleIndices.Add( particleIndex );
									ShopData.instance.AddParticleSelected(particleIndex);
									
									ShopData.instance.PurchaseFirework( shop, particleIndex, true );
								}
								break;
							case Shop.SHOP_FIREWORKS.BURST_EFFECTS:
								active_burst_paths.Add( currData.AssetPath );
								
								Util.TryAddUid(this.owned_burst_effect_ids, currData.UID, "LFT_OWNED_FIREWORKS_B", "Owned Burst Effect Ids");
								
								int burstIndex = ShopData.instance.BurstEffects.FindIndex( c => c.UID == currData.UID );
								if( burstIndex >=0 )
								{
									ShopData.instance.SelectedBurstEffectIndices.Add( burstIndex );
									ShopData.instance.AddBurstEffectSelected(burstIndex);
								
									ShopData.instance.PurchaseFirework( shop, burstIndex, true );
								}
								break;
							case Shop.SHOP_FIREWORKS.COLORS:
                                // One color item expands into several colors from its asset data,
                                // and all of them are appended to active_colors.
                                foreach (Color c in ColorData.FixedArrayFromString(currData.AssetData))
                                {
                                    active_colors.Add(c);
				                }

								Util.TryAddUid(this.owned_color_ids, currData.UID, "LFT_OWNED_FIREWORKS_C", "Owned Color Ids");
								
								int colIndex = ShopData.instance.Colors.FindIndex( c => c.UID == currData.UID );

								if( colIndex >=0 )
								{
									ShopData.instance.SelectedColorIndices.Add( colIndex );
									ShopData.instance.AddColorSelected( colIndex );
									
									ShopData.instance.PurchaseFirework( shop, colIndex, true );
								}
								break;
							}
						}
						
						// Records ownership again through the shop-typed overload. The owned sets
						// are HashSets, so adding the same UID twice leaves one entry.
						SavePurchasedItemData(firework, uid );
						// Colors are announced as a packed color string, and other fireworks by
						// their sprite name.
						if( firework == Shop.SHOP_FIREWORKS.COLORS )
						{
							unlocks.Add( ColorData.PackArray(ColorData.FixedArrayFromString(currData.AssetData)) );
						}
						else
						{
							unlocks.Add(currData.SpriteName);
						}
					}
					else
					{
						// The accessory slot is the band minus three, matching
						// GetOwnedIdSet(SHOP_ACCESSORIES), which adds three back.
						Shop.SHOP_ACCESSORIES acc = (Shop.SHOP_ACCESSORIES)shop-3;
						if (currData != null)
						{
							// Builds the "asset@texture@flags" form that GetActiveAccessoryData
							// parses; a missing path leaves its part empty, as in "acc_a@@0".
							System.Text.StringBuilder dataStr = new System.Text.StringBuilder();
							dataStr.AppendFormat("{0}", (!string.IsNullOrEmpty(currData.AssetPath)) ? currData.AssetPath : string.Empty );
							dataStr.AppendFormat("@{0}", ( !string.IsNullOrEmpty(currData.TexturePath) ) ? currData.TexturePath : string.Empty);
							dataStr.AppendFormat("@{0}", ( currData.AccFlags ) );
							ApplyActiveAccessory(acc, dataStr.ToString() );
							switch (acc)
							{
							case Shop.SHOP_ACCESSORIES.HEAD:
								int headIndex = ShopData.instance.HeadItems.FindIndex( c => c.UID == currData.UID );
								if (headIndex >=0 )
								{
									ShopData.instance._SelectedHeadItemIndex = headIndex;
								}
								Util.TryAddUid(this.owned_head_accessory_ids, currData.UID, "LFT_OWNED_ACCESSORIES_H", "Owned Head Accessory Ids");
								break;
							case Shop.SHOP_ACCESSORIES.FACE:
								int faceIndex = ShopData.instance.FaceItems.FindIndex( c => c.UID == currData.UID );
								if (faceIndex >=0 )
								{
									ShopData.instance._SelectedFaceItemIndex = faceIndex;
								}
								
								Util.TryAddUid(this.owned_face_accessory_ids, currData.UID, "LFT_OWNED_ACCESSORIES_F", "Owned Face Accessory Ids");
								break;
							case Shop.SHOP_ACCESSORIES.UPPER:
								int upperIndex = ShopData.instance.UpperItems.FindIndex( c => c.UID == currData.UID );
								if (upperIndex >=0 )
								{
									ShopData.instance._SelectedUpperItemIndex = upperIndex;
								}
								
								Util.TryAddUid(this.owned_upper_accessory_ids, currData.UID, "LFT_OWNED_ACCESSORIES_U", "Owned Upper Accessory Ids");
								break;
							case Shop.SHOP_ACCESSORIES.SHIRT:
								int shirtIndex = ShopData.instance.ShirtItems.FindIndex( c => c.UID == currData.UID );
								if (shirtIndex >=0 )
								{
									ShopData.instance._SelectedShirtItemIndex = shirtIndex;
								}
								
								Util.TryAddUid(this.owned_shirt_accessory_ids, currData.UID, "LFT_OWNED_ACCESSORIES_S", "Owned Shirt Accessory Ids");
								break;
							case Shop.SHOP_ACCESSORIES.LOWER:
								int lowerIndex = ShopData.instance.LowerItems.FindIndex( c => c.UID == currData.UID );
								if (lowerIndex >=0 )
								{
									ShopData.instance._SelectedLowerItemIndex = lowerIndex;
								}
								
								Util.TryAddUid(this.owned_lower_accessory_ids, currData.UID, "LFT_OWNED_ACCESSORIES_L", "Owned Lower Accessory Ids");
								break;
							}
							
							// Takes the accessory slot and the index within the band, uid % 1000,
							// so 5002 gives slot 2 and index 2.
							ShopData.instance.PurchaseAccessory(shop-3, uid%DEFAULT_MAX_FREE_BURST_EFFECT_UID, true);
							SavePurchasedItemData(acc, uid);
						}
						// Shop data is saved once for each accessory item handled here.
						ShopData.instance.SaveData();
						
						unlocks.Add(currData.SpriteName);
					}
				}
			}
		}
		
		// A single already-owned item cancels the whole announcement list, even when the world's
		// other items were new.
		for( int i = 0; i < alreadyOwns.Length; ++i )
		{
			if( alreadyOwns[ i ] )
			{
				this.m_Unlocks = null;
				return ;
			}
		}
		
		this.m_Unlocks = unlocks.ToArray();
	}
	
	/// <summary>
	/// MAX is not a shop and yields -1; any other value indexes the maxima array directly.
	/// </summary>
	public int GetUnlockedUID( Shop.SHOP_TYPE shop )
	{
		if( shop == Shop.SHOP_TYPE.MAX )
		{
			return -1;
		}
		return max_unlocked_uids[ (int)shop ];
	}

	public int GetUnlockedUIDSocial( LiftOff.Social.SOCIAL_TYPE shop )
	{
		if( shop == LiftOff.Social.SOCIAL_TYPE.MAX )
		{
			return -1;
		}
		return max_social_unlocked_uids[ (int)shop ];
	}

	/// <summary>
	/// The band number picks the shop, and UIDs outside bands 0 to MAX-1 are ignored. The stored
	/// maximum only rises: with 3011 stored, uid 3020 makes it 3020, while uid 3005 leaves it. The
	/// whole array is written on every call.
	/// </summary>
	public void SetUnlockedUID( int uid )
	{
		int shopNum = uid / DEFAULT_MAX_FREE_BURST_EFFECT_UID;
		if( shopNum < 0 || shopNum >= (int)(Shop.SHOP_TYPE.MAX) )
		{
			return;
		}
		
		max_unlocked_uids[ shopNum ] = Mathf.Max( max_unlocked_uids[ shopNum ], uid);
		
		PlayerPrefsX.SetIntArray( "LFT_UNLOCKED_INDICES", max_unlocked_uids );
	}

	/// <summary>
	/// Same scheme on the social array, so uid 2030 raises slot 2 from 2024 to 2030.
	/// </summary>
	public void SetUnlockedUIDSocial( int uid )
	{
		int shopNum = uid / DEFAULT_MAX_FREE_BURST_EFFECT_UID;
		if( shopNum < 0 || shopNum >= (int)(LiftOff.Social.SOCIAL_TYPE.MAX) )
		{
			return;
		}
		
		max_social_unlocked_uids[ shopNum ] = Mathf.Max( max_social_unlocked_uids[ shopNum ], uid);
		
		PlayerPrefsX.SetIntArray( "LFT_UNLOCKED_SOCIAL_INDICES", max_social_unlocked_uids );
	}
	
	/// <summary>
	/// A stored array is used only if its length matches the shop count. A missing or differently
	/// sized array falls back to a copy of the defaults.
	/// </summary>
	public void LoadUnlockedUIDs()
	{
		int[] indices = PlayerPrefsX.GetIntArray( "LFT_UNLOCKED_INDICES" );
		if( indices != null && indices.Length == (int)(Shop.SHOP_TYPE.MAX) )
		{
			max_unlocked_uids = indices;
		}
		else
		{
			max_unlocked_uids = (int[])DEFAULT_MAX_UNLOCKED_UIDS.Clone();
		}
	}
	
	public void LoadUnlockedSocialUIDs()
	{
		int[] indices = PlayerPrefsX.GetIntArray( "LFT_UNLOCKED_SOCIAL_INDICES" );
		if( indices != null && indices.Length == (int)(LiftOff.Social.SOCIAL_TYPE.MAX) )
		{
			max_social_unlocked_uids = indices;
		}
		else
		{
			max_social_unlocked_uids = (int[])DEFAULT_MAX_SOCIAL_UNLOCKED_UIDS.Clone();
		}
	}
	
	/// <summary>
	/// Resets memory to a copy of the defaults and writes the defaults back to storage.
	/// </summary>
	public void ResetUnlockedUIDs()
	{
		max_unlocked_uids = (int[])DEFAULT_MAX_UNLOCKED_UIDS.Clone();
		
		PlayerPrefs.DeleteKey( "LFT_UNLOCKED_INDICES" );
		
		PlayerPrefsX.SetIntArray( "LFT_UNLOCKED_INDICES", DEFAULT_MAX_UNLOCKED_UIDS );
	}
	
	public void ResetUnlockedSocialUIDs()
	{
		max_social_unlocked_uids = (int[])DEFAULT_MAX_SOCIAL_UNLOCKED_UIDS.Clone();
		
		PlayerPrefs.DeleteKey( "LFT_UNLOCKED_SOCIAL_INDICES" );
		
		PlayerPrefsX.SetIntArray( "LFT_UNLOCKED_SOCIAL_INDICES", DEFAULT_MAX_SOCIAL_UNLOCKED_UIDS );
	}
	
	/// <summary>
	/// Replaces the whole selection only when the array has exactly one entry per slot and none is
	/// null or empty; otherwise the call does nothing. The caller's array is kept, not copied.
	/// </summary>
	public void ApplyActiveAccessories(string[] activeSelection)
	{
		if( activeSelection.Length != (int)(Shop.SHOP_ACCESSORIES.MAX) )
		{
			return;
		}
		
		bool isBlank = false;
		for( int i = 0; i < activeSelection.Length; i++ )
		{
			if( string.IsNullOrEmpty(activeSelection[i]) )
			{
				isBlank = true;
			}
		}
		
		if( !isBlank )
		{
			PlayerPrefsX.SetStringArray( "LFT_ACTIVE_ACCESSORIES", activeSelection );
			active_accessories = activeSelection;
		}
	}
	
	/// <summary>
	/// Sets one slot and writes every slot back, so the stored array mirrors active_accessories
	/// after each call.
	/// </summary>
	public void ApplyActiveAccessory(Shop.SHOP_ACCESSORIES shop, string activeSelection)
	{
		active_accessories[ (int)shop ] = activeSelection;
		
		PlayerPrefsX.SetStringArray( "LFT_ACTIVE_ACCESSORIES", active_accessories );

		string test = "ApplyActiveAccessoryData() > ACCESSORIES\n";
		int ctr = 0;
		foreach( var x in active_accessories )
		{
			test += string.Format("[{0}][{1}]\n",ctr++,x);
		}
	}

	/// <summary>
	/// Parses a slot's "asset@texture@flags" string into the ref arguments. It returns -1 when the
	/// slot is null or empty, 0 for "@@@" with no ref changed, and 1 when any part is present.
	/// Example: "acc_neckerchief@acc_upper_neckerchief@10" fills both paths, sets flags to 10 and
	/// returns 1. Fields past the third are ignored, missing fields leave the caller's values, and
	/// a non-numeric flags field becomes 0.
	/// </summary>
	public int GetActiveAccessoryData(Shop.SHOP_ACCESSORIES accType, ref string assetPath, ref string texturePath, ref int accFlags)
	{
		string data = string.Empty;

		switch(accType)
		{
			case Shop.SHOP_ACCESSORIES.HEAD:
				data = active_head_accessory;
				break;
			case Shop.SHOP_ACCESSORIES.FACE:
				data = active_face_accessory;
				break;
			case Shop.SHOP_ACCESSORIES.UPPER:
				data = active_upper_accessory;
				break;
			case Shop.SHOP_ACCESSORIES.SHIRT:
				data = active_shirt_accessory;
				break;
			case Shop.SHOP_ACCESSORIES.LOWER:
				data = active_lower_accessory;
				break;
		}
		
		
		if( string.IsNullOrEmpty(data) )
		{
			return -1;
		}
		
		// The compare ignores case, and "@@@" returns before the split.
		if( string.Compare( data, "@@@", true) == 0 )
		{
			return 0;
		}
		
		string[] dataArr = data.Split(new char[1]{'@'});
		bool foundData = false;
		
		for( int i = 0; i < dataArr.Length; i++ )
		{
			if( !string.IsNullOrEmpty(dataArr[i]) )
			{
				foundData = true;
			}
			
			switch( i )
			{
				case 0:
					assetPath = dataArr[i];
				break;
				case 1:
					texturePath = dataArr[i];
				break;
				case 2:
					if( !int.TryParse(dataArr[i], out accFlags) )
					{
						accFlags = 0;
					}
				break;
			}
		}
		
		// This check reads the ref values after parsing, so values the caller passed in also count
		// toward the result.
		if(string.IsNullOrEmpty(assetPath) && string.IsNullOrEmpty(texturePath) && accFlags == 0)
		{
			foundData = false;
		}
		
		if( foundData )
		{
			return 1;
		}
		return -1;
	}

	/// <summary>
	/// Fixed slot indices 0 to 4 for head, face, upper, shirt and lower, the same mapping
	/// GetActiveAccessoryData uses.
	/// </summary>
	private string active_head_accessory
	{
		set { active_accessories[ 0 ] = value; }
		get { return active_accessories[ 0 ]; }
	}
	private string active_face_accessory
	{
		set { active_accessories[ 1 ] = value; }
		get { return active_accessories[ 1 ]; }
	}
	private string active_upper_accessory
	{
		set { active_accessories[ 2 ] = value; }
		get { return active_accessories[ 2 ]; }
	}
	private string active_shirt_accessory
	{
		set { active_accessories[ 3 ] = value; }
		get { return active_accessories[ 3 ]; }
	}
	private string active_lower_accessory
	{
		set { active_accessories[ 4 ] = value; }
		get { return active_accessories[ 4 ]; }
	}

	/// <summary>
	/// The stored array is used only when it has one entry per slot. Otherwise every slot becomes
	/// "@@@" except upper, which keeps the current value of slot 2.
	/// </summary>
	private void LoadActiveAccessories()
	{
		string[] accessories = PlayerPrefsX.GetStringArray( "LFT_ACTIVE_ACCESSORIES" );
		
		if( accessories != null && accessories.Length == (int)(Shop.SHOP_ACCESSORIES.MAX) )
		{
			active_accessories = accessories;
		}
		else
		{
			active_accessories = new string[]{ 
				"@@@",
				"@@@",
				active_upper_accessory,
				"@@@",
				"@@@"
			};
		}
	}
	
	/// <summary>
	/// Built from the last '@' field of each slot, with underscores turned into dashes and the text
	/// uppercased, or "(N/A)" when empty; for "a@b@10" that field is "10". A null slot throws
	/// inside the try, and the fixed fallback text is returned.
	/// </summary>
	public string active_accessory_string
	{
		get 
		{
			try
			{
				string[] h = active_head_accessory.Split(new char[1]{'@'});
				string[] f = active_face_accessory.Split(new char[1]{'@'});
				string[] u = active_upper_accessory.Split(new char[1]{'@'});
				string[] s = active_shirt_accessory.Split(new char[1]{'@'});
				string[] l = active_lower_accessory.Split(new char[1]{'@'});
				
				string[] s_out = new string[] { h[h.Length-1], f[f.Length-1], u[u.Length-1], s[s.Length-1], l[l.Length-1] };
				for( int i = 0; i < s_out.Length; i++ )
				{
					s_out[i] = s_out[i].Replace( '_', '-' );
				}
				
				return string.Format( "HEAD:{0}, FACE:{1}, UPPER:{2}, SHIRT:{3}, LOWER:{4}", 
					(string.IsNullOrEmpty(s_out[0])) ? "(N/A)" : s_out[0].ToUpper(), 
					(string.IsNullOrEmpty(s_out[1])) ? "(N/A)" : s_out[1].ToUpper(),
					(string.IsNullOrEmpty(s_out[2])) ? "(N/A)" : s_out[2].ToUpper(),
					(string.IsNullOrEmpty(s_out[3])) ? "(N/A)" : s_out[3].ToUpper(),
					(string.IsNullOrEmpty(s_out[4])) ? "(N/A)" : s_out[4].ToUpper() );
			}
			catch(System.Exception)
			{
				return "DATA UNAVAILABLE AT THE MOMENT, SORRY!";
			}
			
		}
	}
	#region Firework Methods
	/// <summary>
	/// A non-empty list is stored and kept by reference, so later changes the caller makes to it
	/// show here. Null or empty clears both the memory list and the stored key.
	/// </summary>
	public void ApplyActiveBurstEffects(List<string> activeSelection)
	{
		if( activeSelection != null && activeSelection.Count > 0 )
		{
			PlayerPrefsX.SetStringArray( "LFT_ACTIVE_FIREWORKS_B", activeSelection.ToArray() );
			active_burst_paths = activeSelection;
		}
		else
		{
			PlayerPrefs.DeleteKey( "LFT_ACTIVE_FIREWORKS_B" );
			active_burst_paths.Clear();
		}
	}
	
	/// <summary>
	/// Starts from an empty list, so a missing key leaves it empty.
	/// </summary>
	private void LoadActiveBurstEffects()
	{
		active_burst_paths.Clear();
		
		string[] file = PlayerPrefsX.GetStringArray( "LFT_ACTIVE_FIREWORKS_B" );
		
		if( file != null )
		{
			active_burst_paths = new List<string>( file );
		}
	}
	
	public void ApplyActiveFBAchievements(List<string> selection)
	{}
	public void ApplyActiveFBHighscores(List<string> selection)
	{}
	public void ApplyActiveTWAchievements(List<string> selection)
	{}
	public void ApplyActiveTWHighscores(List<string> selection)
	{}
	/// <summary>
	/// Same rules as ApplyActiveBurstEffects: a non-empty list is kept by reference and stored, and
	/// null or empty clears both.
	/// </summary>
	public void ApplyActiveParticles(List<string> selection)
	{
		if( selection != null && selection.Count > 0 )
		{
			active_particle_paths = selection;
			PlayerPrefsX.SetStringArray( "LFT_ACTIVE_FIREWORKS_P", this.active_particle_paths.ToArray() );
		}
		else
		{
			active_particle_paths.Clear();
			PlayerPrefs.DeleteKey( "LFT_ACTIVE_FIREWORKS_P" );
		}
	}
	
	private void LoadActiveParticles()
	{
		active_particle_paths.Clear();
		
		string[] file = PlayerPrefsX.GetStringArray( "LFT_ACTIVE_FIREWORKS_P" );
		
		if( file != null )
		{
			active_particle_paths = new List<string>(file);
		}
	}

    /// <summary>
    /// Same rules again, with colors written through PlayerPrefsX's color array.
    /// </summary>
    public void ApplyActiveColors(List<Color> activeSelection)
    {
        if (activeSelection != null && activeSelection.Count > 0)
		{
			PlayerPrefsX.SetColorArray( "LFT_ACTIVE_FIREWORKS_C", activeSelection.ToArray() );
			active_colors = activeSelection;
		}
		else
		{
			PlayerPrefs.DeleteKey( "LFT_ACTIVE_FIREWORKS_C" );
			active_colors.Clear();
		}
    }

	private void LoadActiveColors()
	{
		active_colors.Clear();
		Color[] file = PlayerPrefsX.GetColorArray( "LFT_ACTIVE_FIREWORKS_C" );
		if (file != null)
		{
			active_colors = new List<Color>(file);
        }
    }
	#endregion
	#region Getters
	/// <summary>
	/// Uniform pick: Random.Range with int arguments excludes its upper bound, so every index from
	/// 0 to Count-1 can be chosen. An empty selection yields an empty string.
	/// </summary>
	public string PickRandomBurstEffectShape()
	{
		if( active_burst_paths.Count < 1 )
		{
			return string.Empty;
		}
		
		int index = UnityEngine.Random.Range(0, active_burst_paths.Count);
		
		return active_burst_paths[ index ];
	}
	
	public string PickRandomParticleShape()
	{
		if( active_particle_paths.Count < 1 )
		{
			return string.Empty;
		}
		
		int index = UnityEngine.Random.Range(0, active_particle_paths.Count);
		
		return active_particle_paths[ index ];
	}
	
	/// <summary>
	/// Treats active_colors as consecutive groups of five and returns a copy of one group. With 15
	/// colors the group index is 0 to 2, and index 1 returns colors 5 to 9. Returns null when there
	/// are no colors.
	/// </summary>
	public Color[] PickRandomAnimationColor()
	{
		if( active_colors.Count < 1 )
		{
			return null;
		}
		
		int index = UnityEngine.Random.Range(0, active_colors.Count/5);
		
		List<Color> colors = active_colors.GetRange(index*5, 5);
		
		return colors.ToArray();
	}
	
	#endregion
    /// <summary>
    /// Searches Unity's quality names for the requested level, starting at the entry after the
    /// current one and wrapping to 0, until it finds a match or comes full circle. The start entry
    /// is tested last, so each name is checked once. Names are lowercased before comparing with the
    /// names array, which is indexed by the Quality value.
    /// </summary>
    public void SetQuality(Quality level)
	{
		int start = QualitySettings.GetQualityLevel();
		int current = start;
		bool found = false;
		do
		{
			if(current == QualitySettings.names.Length - 1)
			{
				current = 0;
			}
			else
			{
				current++;
			}
			if(QualitySettings.names[current].ToLower().Equals(names[ (int)level ] ))
			{
				found = true;
				QualitySettings.SetQualityLevel(current);
				Debug.Log("Quality set to " + QualitySettings.names[current]);
			}
		}while(!found && current != start);//exit if we are back where we started
		if(!found)
		{
			Debug.LogError(names[ (int)level ] +" quality level was removed for editor.Reset it!!");
		}
	}
	/// <summary>
	/// Indexed by Quality: FASTEST, SIMPLE, GOOD.
	/// </summary>
	private string[] names = {"fastest","simple","good"};

	/// <summary>
	/// Stages get consecutive scene indices from STAGE_INDEX_START: "1a" is 8, "1j" is 17 and "2a"
	/// is 18, and the 70 stages of worlds 1 to 5 end with "5r" at 77. World 6 is added only when
	/// the build has more scenes than the 1.0 release count.
	/// </summary>
	private void HashLevels()
	{
		AddStage( "1a", "1b", "1c", "1d", "1e", "1f", "1g", "1h", "1i", "1j" );
		AddStage( "2a", "2b", "2c", "2d", "2e", "2f", "2g", "2h", "2i", "2j", "2k", "2l" );
		AddStage( "3a", "3b", "3c", "3d", "3e", "3f", "3g", "3h", "3i", "3j", "3k", "3l", "3m", "3n" );
		AddStage( "4a", "4b", "4c", "4d", "4e", "4f", "4g", "4h", "4i", "4j", "4k", "4l", "4m", "4n", "4o", "4p" );
		AddStage( "5a", "5b", "5c", "5d", "5e", "5f", "5g", "5h", "5i", "5j", "5k", "5l", "5m", "5n", "5o", "5p", "5q", "5r" );
		
		if( Application.levelCount > VER_1_0_0_SCENE_COUNT )
		{
			AddStage( "6a", "6b", "6c", "6d", "6e", "6f", "6g", "6h" );
		}
	}
	
	/// <summary>
	/// The index is the current count plus the start offset, so call order decides each stage's
	/// scene. A key already present, or an index already taken, is skipped.
	/// </summary>
	private void AddStage( params string[] keys )
	{
		foreach( string key in keys )
		{
			int	ind	= Stages.Keys.Count + STAGE_INDEX_START;
			if( !Stages.ContainsKey( key ) && !Stages.ContainsValue( ind ) )
			{
				Stages.Add( key, ind );
			}
		}
	}
	
	/// <summary>
	/// Returns -1 for unknown keys.
	/// </summary>
	public int StageToSceneIndex( string stageKey )
	{
		int level = 0;
		
		if( Stages.TryGetValue( stageKey, out level ) )
		{
			return level;
		}
		return -1;
	}
	/// <summary>
	/// Loads asynchronously by default.
	/// </summary>
	public void Load(int prevIndex, int sceneIndex)
	{
		Load(prevIndex,sceneIndex,true);
	}
	/// <summary>
	/// Records the load time and the previous state, with any negative value stored as -1. When the
	/// string database is not in EFIGS mode, native UI views are switched: the view of the state
	/// being left is detached and the one being entered is attached (2 options, 4 shop, 3 stage).
	/// Async loads other than the cutscene go through the loading scene with the target queued in
	/// LoadingStore; otherwise the scene loads synchronously.
	/// </summary>
	public void Load(int prevIndex, int sceneIndex, bool async)
	{
		m_timeLevelLoaded = Time.time;
		
		m_Previous = prevIndex < 0 ? -1: prevIndex;

		if (!StringDB.instance.IsEFIGS() )
		{
			// View 0 is flushed for any scene past the cutscene.
			if (sceneIndex > (int)Defs.GameState.CUTSCENE )
			{
				NativeExtern.UI_FlushView( 0 );
			}
			
			if( prevIndex == ( int ) Defs.GameState.OPTIONS_MENU )
			{
				NativeExtern.UI_DetachView( 2 );
			}
			else if( prevIndex == ( int ) Defs.GameState.SHOP_MENU )
			{
				NativeExtern.UI_DetachView( 4 );
			}
			else if( prevIndex >= STAGE_INDEX_START )
			{
				NativeExtern.UI_DetachView( 3 );
			}
			
			
			
			if( sceneIndex == ( int ) Defs.GameState.OPTIONS_MENU )
			{
				NativeExtern.UI_AttachView( 2 );
			}
			else if( sceneIndex == ( int ) Defs.GameState.SHOP_MENU )
			{
				NativeExtern.UI_AttachView( 4 );
			}
			else if( sceneIndex >= STAGE_INDEX_START )
			{
				NativeExtern.UI_AttachView( 3 );
			}
		}

		if( async && sceneIndex != (int)Defs.GameState.CUTSCENE )
		{
			if (!StringDB.instance.IsEFIGS() )
			{
				NativeExtern.UI_FlushView( 0 );
			}
			
			LoadingStore.QueueNextLevel(prevIndex, sceneIndex);
			Application.LoadLevelAsync((int)Defs.GameState.LOADING);
		}
		else
		{
			Application.LoadLevel(sceneIndex);
		}
	}
	
	/// <summary>
	/// Returns to m_Previous when one was recorded, or to the cutscene scene otherwise; prevIndex
	/// becomes the new previous state.
	/// </summary>
	public void LoadPrevious(int prevIndex = -1)
	{
		if( m_Previous >= 0 )
		{
			Load( prevIndex, m_Previous );
		}
		else
		{
			Load( prevIndex, (int) Defs.GameState.CUTSCENE );
		}
	}
	
	public void Load(int prevIndex, string stageKey)
	{
		Load(prevIndex,stageKey,true);
	}
	
	public Stage LastPlayedStage							= null;
	/// <summary>
	/// Loads a stage by key. Unknown, locked and secret stages return silently, as do keys with no
	/// scene index. On success it records the last stage, the zero-based world for the level-select
	/// page and the player data, and the previous state. It then loads like the index overload but
	/// without attaching a native view.
	/// </summary>
	public void Load(int prevIndex, string stageKey, bool async)
	{
		Stage currentStage = GlobalGameData.GetStage( stageKey );
		if(currentStage==null)
		{
			return ;
		}
		
		if( currentStage.Locked )
		{
			//Locked, cannot load
			return;
		}
		else if( currentStage.Secret )
		{
			//Prevent secret level access until an Easter egg system is setup/placed
			return;
		}
		
		int sceneIndex = StageToSceneIndex( stageKey );
		
		if( sceneIndex >= 0 )
		{
			LastPlayedStage	= m_GlobalGameData.GetStage(stageKey);
			
			// WorldNumber is one-based, so world 3 becomes page 2.
			int world = currentStage.WorldNumber - 1;
			if( world != LastViewedPage )
			{
				LastViewedPage = world;
			}
			
			PlayerData.instance.LastWorldPlayed = world;
			
			m_Previous = prevIndex < 0 ? -1: prevIndex;
			
			if (!StringDB.instance.IsEFIGS() )
			{
				NativeExtern.UI_FlushView( 0 );
				if( prevIndex == ( int ) Defs.GameState.OPTIONS_MENU )
				{
					NativeExtern.UI_DetachView( 2 );
				}
				else if( prevIndex == ( int ) Defs.GameState.SHOP_MENU )
				{
					NativeExtern.UI_DetachView( 4 );
				}
			}
			
			
			if( async && sceneIndex != (int)Defs.GameState.CUTSCENE )
			{
				LoadingStore.QueueNextLevel(prevIndex, sceneIndex);
				Application.LoadLevelAsync( (int)Defs.GameState.LOADING );
			}
			else
			{
				Application.LoadLevel( sceneIndex );
			}
		}
	}
	
	public void ReloadRecent()
	{
		ReloadRecent( true );
	}
	
	/// <summary>
	/// The reload flag is set true when there is no stage or the stage state is above 0. The last
	/// played stage then reloads with no previous state, and nothing loads if no stage was played.
	/// </summary>
	public void ReloadRecent(bool async)
	{
		if( instance.current_stage != null )
		{
			m_Reloaded = instance.current_stage.CurrentState > 0;
		}
		else
		{
			m_Reloaded = true;
		}
		
		if ( LastPlayedStage != null )
		{
			Load(-1, LastPlayedStage.Id, async );
		}
	}
	
	/// <summary>
	/// Any scene index above 8 is reported as LOADING; indices 0 to 8 are cast directly to
	/// GameState.
	/// </summary>
	public Defs.GameState current_game_state
	{
		get {
			int stateIndex = Application.loadedLevel;
			
			if( stateIndex > 8 )
			{
				return Defs.GameState.LOADING;
			}
			
			return (Defs.GameState)stateIndex;
		}
	}

    #region Start of Social Data

    //Achievements
    public HashSet<int> owned_fb_achievements_ids
    {
        // The social owned sets are views onto SocialData; no copy is kept here.
        set
        {
            SocialData.instance.SelectedFBAchievementsIndices = value;
        }
        get
        {
            return SocialData.instance.SelectedFBAchievementsIndices;
        }
    }

    public HashSet<int> owned_fb_highscores_ids
    {
        set
        {
            SocialData.instance.SelectedFBHighscoresIndices = value;
        }
        get
        {
            return SocialData.instance.SelectedFBHighscoresIndices;
        }
    }

    public HashSet<int> owned_tw_achievements_ids
    {
        set
        {
            SocialData.instance.SelectedTWAchievementsIndices = value;
        }
        get
        {
            return SocialData.instance.SelectedTWAchievementsIndices;
        }
    }

    public HashSet<int> owned_tw_highscores_ids
    {
        set
        {
            SocialData.instance.SelectedTWHighscoresIndices = value;
        }
        get
        {
            return SocialData.instance.SelectedTWHighscoresIndices;
        }
    }

    #endregion

	/// <summary>
	/// Stage and world data, exposed through GlobalGameData and read by the stage-key Load.
	/// </summary>
	private GameData m_GlobalGameData						= new GameData();
	
	public GameData GlobalGameData							{ get { return m_GlobalGameData; } }
	
	private int 	m_LastViewedPage;
	public int LastViewedPage 								{ get { return m_LastViewedPage; } set { m_LastViewedPage = value; } }
	
	public List< World > Worlds 							{ get { return m_GlobalGameData.Worlds; } }
	
	/// <summary>
	/// Null when there is no stage or the stage has no HUD.
	/// </summary>
	public InGameHud hud
	{
		get {
			if (this.current_stage != null && this.current_stage.Hud != null)
			{
			return this.current_stage.Hud;
			}
			return null;
		}
	}
	public Camera hud_camera
	{
		get {
			if (this.hud != null && this.hud.guiCam != null)
			{
				return this.hud.guiCam;
			}
			return null;
		}
	}

    #region Start Of Particles Data

    public List<string> ActiveParticlePaths
	{
		get { return active_particle_paths; }
	}
	
	public List<string> ActiveBurstPaths
	{
		get { return active_burst_paths; }
	}
	
	public List<Color> ActiveColors
	{
		get { return active_colors; }
	}

    #endregion
	
	#region Touch Input
	private Vector2 accel_offset	= new Vector2(0,0);
	
	private Vector2 control_set 	= Vector2.one;
	public Vector2 ControlSet 		{ get{ return control_set; } }
	/// <summary>
	/// Maps the control scheme to per-axis signs: X_FLIP gives (-1,1), Y_FLIP (1,-1), XY_FLIP
	/// (-1,-1), and anything else (1,1).
	/// </summary>
	public void UpdateControls( Defs.Controls controls )
	{
		switch( controls )
		{
		case Defs.Controls.X_FLIP:
			control_set = new Vector2( -1, 1 );
			break;
		case Defs.Controls.Y_FLIP:
			control_set = new Vector2( 1, -1 );
			break;
		case Defs.Controls.XY_FLIP:
			control_set = new Vector2( -1, -1 );
			break;
		default:
			control_set = Vector2.one;
			break;
		}
	}

	public float accel_x_sensitivity = DEFAULT_ACCEL_X_SENSITIVITY;
	public float accel_z_sensitivity = DEFAULT_ACCEL_Z_SENSITIVITY;
	
	private Gyroscope m_Gyro 				= null;
	/// <summary>
	/// Caches Input.gyro on the first read.
	/// </summary>
	public Gyroscope Gyro
	{
		get
		{
			if( m_Gyro == null )
			{
				m_Gyro = Input.gyro;
			}
			
			return m_Gyro;
		}
	}
	/// <summary>
	/// Records the current tilt as the neutral offset. With the gyro option on and a gyro present,
	/// it also stores the inverse of the current attitude, so GetGyroRotation returns identity at
	/// that pose.
	/// </summary>
	public void setAccelerometerDeadzone()
	{
		accel_offset = new Vector2( Input.acceleration.x, Input.acceleration.y );
		
		if( PlayerData.instance.UseGyro )
		{
			if( Input.isGyroAvailable )
			{
				if( m_Gyro == null )
				{
					m_Gyro = Input.gyro;
				}
				
				m_CalibrationQuaternion = Quaternion.Inverse( m_Gyro.attitude );
			}
		}
	}
	
	public void zeroAccelerometerDeadzone()
	{
		accel_offset = Vector2.zero;
	}
	
	public Vector2 accelOffset
	{
		get{ return accel_offset; }
	}
	
	private Quaternion m_CalibrationQuaternion 		= Quaternion.identity;
	public Quaternion CalibrationQuaternion
	{
		get { return m_CalibrationQuaternion; }
	}
	
	/// <summary>
	/// Rotation relative to the last calibration; before any calibration the raw attitude is
	/// returned, since the calibration starts as identity.
	/// </summary>
	public Quaternion GetGyroRotation()
	{
		return m_Gyro.attitude * m_CalibrationQuaternion;
	}
	
	/// <summary>
	/// Euler angles from 0 to 360 map to -1 to 1 on each axis: 90 becomes (90 - 180) / 180 = -0.5,
	/// and 180 becomes 0.
	/// </summary>
	public Vector3 GetGyroAcceleration()
	{
		Quaternion resultingQuaternion = m_Gyro.attitude * m_CalibrationQuaternion;
		
		Vector3 result = resultingQuaternion.eulerAngles;
		result.x = (result.x - 180.0f)/180.0f;
		result.y = (result.y - 180.0f)/180.0f;
		result.z = (result.z - 180.0f)/180.0f;
		
		return result;
	}
	
	//Set to neutral for main menu
	public void clearDifficultyReductionEffects()
	{
		// Gravity returns to DEFAULT_GRAVITY, -40 on Y.
		Physics.gravity = new Vector3(0, DEFAULT_GRAVITY, 0);
		
		for(int i = 0; i < instance.difficulty_reduction_effects.Length; i++)
		{
			instance.difficulty_reduction_effects[i] = false;
		}
	}
	#endregion
	
	//Moved dta initialization away from constructor to prevent looping when data fields
	//interact with methods of GameManager that reference instance->forms a loop.
	private void LoadData()
	{
		// The save format is migrated first so every loader below reads the current layout. Owned
		// items load before the active selections, and LoadOwnedItemData may write the starter
		// defaults.
		if( !m_Initialized )
		{
			if( Versioning.NeedsNewFormat() )
			{
				Versioning.UpdateFormat();
			}
			
			LoadOwnedItemData();
			LoadUnlockedUIDs();
			LoadActiveAccessories();
			
			LoadActiveBurstEffects();
			LoadActiveParticles();
			
            LoadActiveColors();
			
			LoadUnlockedSocialUIDs();
			
			m_Initialized = true;
		}
	}
	
	/// <summary>
	/// Resets options and player data, deletes and clears all customization, writes the starter
	/// items back, refreshes any live character's accessories, then resets the unlock maxima.
	/// Defaults load after the reset so the reset does not wipe them.
	/// </summary>
	public void EraseAll()
	{
		OptionSettings.instance.EraseData();
		PlayerData.instance.ResetData();
		
		ResetCustomizationData();
		LoadDefaultCustomizationData();
		
		if( OptionsMenu.instance != null && OptionsMenu.instance.m_Player != null )
		{
			OptionsMenu.instance.m_Player.ClearAccessories();
			OptionsMenu.instance.m_Player.ReloadAccessoryData( 2 );
		}
		if( PlayerCharacter.instance != null )
		{
			PlayerCharacter.instance.ClearAccessories();
			PlayerCharacter.instance.ReloadAccessoryData( 2 );
		}
		ResetUnlockedUIDs();
		ResetUnlockedSocialUIDs();		
	}
	
	/// <summary>
	/// Grants the starter items: particle UIDs 0 to 1, burst UID 1000, color UIDs 2000 to 2001 and
	/// the upper accessory 5000. Each is marked owned and selected by its index (uid % 1000), and
	/// the active paths, colors and accessories are stored. Active lists are appended to, not
	/// replaced; EraseAll clears them first through ResetCustomizationData.
	/// </summary>
	public void LoadDefaultCustomizationData()
	{
		HashSet<int> start_particles = new HashSet<int>();
		for( int i = 0; i <= DEFAULT_FREE_FIREWORKS[0]; i++ )
		{
			//Load the Firework's data, if it's the first one & assign the path/color.
			ConsumableData currData = ShopData.instance.LookupByUID(i);
			if( currData != null )
			{
				this.active_particle_paths.Add( currData.AssetPath );
			}
			
			ShopData.instance.PurchaseFirework( 0, i%DEFAULT_MAX_FREE_BURST_EFFECT_UID, true );
			SavePurchasedItemData(Shop.SHOP_FIREWORKS.PARTICLES, i );
			start_particles.Add(i%DEFAULT_MAX_FREE_BURST_EFFECT_UID);
		}
		PlayerPrefsX.SetStringArray( "LFT_ACTIVE_FIREWORKS_P", this.active_particle_paths.ToArray() );
		ShopData.instance.SelectedParticleIndices = start_particles;
		///----------//	
		HashSet<int> start_bursts = new HashSet<int>();
		for( int i = DEFAULT_MAX_FREE_BURST_EFFECT_UID; i <= DEFAULT_FREE_FIREWORKS[1]; i++ )
		{
			//Load the Firework's data, if it's the first one & assign the path/color.
			ConsumableData currData = ShopData.instance.LookupByUID(i);
			if( currData != null )
			{
				this.active_burst_paths.Add( currData.AssetPath );
			}
			ShopData.instance.PurchaseFirework( 1, i%DEFAULT_MAX_FREE_BURST_EFFECT_UID, true );
			SavePurchasedItemData(Shop.SHOP_FIREWORKS.BURST_EFFECTS, i );
			start_bursts.Add(i%DEFAULT_MAX_FREE_BURST_EFFECT_UID);
		}
		PlayerPrefsX.SetStringArray( "LFT_ACTIVE_FIREWORKS_B", this.active_burst_paths.ToArray() );
		ShopData.instance.SelectedBurstEffectIndices = start_bursts;
		///----------//
		HashSet<int> start_colors = new HashSet<int>();
		for( int i = 2000; i <= DEFAULT_FREE_FIREWORKS[2]; i++ )
		{
			//NOTICE: The active colors must be started (both from here and COLORS PANEL) if they are displayed color buttons.
			//Load the Firework's data, if it's the first one & assign the path/color.
			ConsumableData currData = ShopData.instance.LookupByUID(i);
			if( currData != null )
			{
                foreach (Color c in ColorData.FixedArrayFromString(currData.AssetData))
                {
                    this.active_colors.Add(c);
				}
			}
			ShopData.instance.PurchaseFirework( 2, i%DEFAULT_MAX_FREE_BURST_EFFECT_UID, true );
			SavePurchasedItemData(Shop.SHOP_FIREWORKS.COLORS, i );
			start_colors.Add(i%DEFAULT_MAX_FREE_BURST_EFFECT_UID);
   		}
		PlayerPrefsX.SetColorArray( "LFT_ACTIVE_FIREWORKS_C", this.active_colors.ToArray() );
		ShopData.instance.SelectedColorIndices = start_colors;
		
		//Upper
		ShopData.instance.PurchaseAccessory(2, 0, true);
		SavePurchasedItemData(Shop.SHOP_ACCESSORIES.UPPER, DEFAULT_FREE_UPPER_UID);
		ShopData.instance.SelectedAccessories = new int[5]{-1,-1,0,-1,-1};
		// Same format GetActiveAccessoryData parses: an asset, a texture and flags 10.
		active_upper_accessory = "acc_neckerchief@acc_upper_neckerchief@10";
		
		// Rebuilt so the other four slots hold the explicit empty value "@@@".
		active_accessories = new string[]{ "@@@", "@@@", active_upper_accessory, "@@@", "@@@" };
		
		PlayerPrefsX.SetStringArray( "LFT_ACTIVE_ACCESSORIES", this.active_accessories );
		
		ShopData.instance.SaveData();
		SocialData.instance.SaveData();
	}
	
	/// <summary>
	/// Deletes every customization and social key and clears the matching sets and selections,
	/// leaving the accessory slots null and the selected item indices at -1.
	/// </summary>
	public void ResetCustomizationData()
	{
		PlayerPrefs.DeleteKey( "LFT_SELECTED_AI" );
		PlayerPrefs.DeleteKey( "LFT_SELECTED_PI" );
		PlayerPrefs.DeleteKey( "LFT_SELECTED_CI" );
		PlayerPrefs.DeleteKey( "LFT_SELECTED_SI" );
		
		//facebook
		PlayerPrefs.DeleteKey( "LFT_FB_ACHIEVEMENTS" );
		PlayerPrefs.DeleteKey( "LFT_FB_HIGHSCORES" );
		
		//twitter
		PlayerPrefs.DeleteKey( "LFT_TW_ACHIEVEMENTS" );
		PlayerPrefs.DeleteKey( "LFT_TW_HIGHSCORES" );
		
		PlayerPrefs.DeleteKey( "LFT_ACTIVE_FIREWORKS_P" );
		active_particle_paths.Clear();
		PlayerPrefs.DeleteKey( "LFT_ACTIVE_FIREWORKS_B" );
		active_burst_paths.Clear();
        PlayerPrefs.DeleteKey( "LFT_ACTIVE_FIREWORKS_C" );
        active_colors.Clear();
		PlayerPrefs.DeleteKey( "LFT_ACTIVE_ACCESSORIES" );
		active_accessories = new string[(int)Shop.SHOP_ACCESSORIES.MAX];
		
		PlayerPrefs.DeleteKey( "LFT_OWNED_FIREWORKS_P" );
		owned_particle_ids.Clear();
		PlayerPrefs.DeleteKey( "LFT_OWNED_FIREWORKS_B" );
		owned_burst_effect_ids.Clear();
        PlayerPrefs.DeleteKey( "LFT_OWNED_FIREWORKS_C" );
        owned_color_ids.Clear();
		PlayerPrefs.DeleteKey( "LFT_OWNED_ACCESSORIES_H" );
		owned_head_accessory_ids.Clear();
		PlayerPrefs.DeleteKey( "LFT_OWNED_ACCESSORIES_F" );
		owned_face_accessory_ids.Clear();
		PlayerPrefs.DeleteKey( "LFT_OWNED_ACCESSORIES_U" );
		owned_upper_accessory_ids.Clear();
		PlayerPrefs.DeleteKey( "LFT_OWNED_ACCESSORIES_S" );
		owned_shirt_accessory_ids.Clear();
		PlayerPrefs.DeleteKey( "LFT_OWNED_ACCESSORIES_L" );
		owned_lower_accessory_ids.Clear();
		
		PlayerPrefs.DeleteKey( "LFT_FB_ACHIEVEMENTS" );
		SocialData.instance.SelectedFBAchievementsIndices.Clear();
         
		PlayerPrefs.DeleteKey( "LFT_FB_HIGHSCORES" );
		SocialData.instance.SelectedFBHighscoresIndices.Clear();
		
		PlayerPrefs.DeleteKey( "LFT_TW_ACHIEVEMENTS" );
		SocialData.instance.SelectedTWAchievementsIndices.Clear();
		
		PlayerPrefs.DeleteKey( "LFT_TW_HIGHSCORES" );
		SocialData.instance.SelectedTWHighscoresIndices.Clear();
		
		ShopData.instance.SelectedParticleIndices.Clear();
		ShopData.instance.SelectedBurstEffectIndices.Clear();
		ShopData.instance.SelectedColorIndices.Clear();
		SocialData.instance.SelectedFBAchievementsIndices.Clear();
		SocialData.instance.SelectedFBHighscoresIndices.Clear();
		SocialData.instance.SelectedTWAchievementsIndices.Clear();
		SocialData.instance.SelectedTWHighscoresIndices.Clear();
        
        ShopData.instance._SelectedHeadItemIndex = -1;
		ShopData.instance._SelectedFaceItemIndex = -1;
		ShopData.instance._SelectedUpperItemIndex = -1;
		ShopData.instance._SelectedShirtItemIndex = -1;
		ShopData.instance._SelectedLowerItemIndex = -1;
		
		SetInitialIndicesSocial();		
	}
	
	/// <summary>
	/// Rebuilds the social selections. They stay empty unless ShowAllFBTW is set; then highscores
	/// cover every scene index and achievements cover indices 0 to 23. They are saved in either
	/// case.
	/// </summary>
	public void SetFullFBTW()
	{
		// FB/TW
        SocialData.instance.SelectedFBAchievementsIndices.Clear();
        SocialData.instance.SelectedFBHighscoresIndices.Clear();
        SocialData.instance.SelectedTWAchievementsIndices.Clear();
        SocialData.instance.SelectedTWHighscoresIndices.Clear();
		if(PlayerData.instance.ShowAllFBTW)
		{
			for (int i = 0; i < Application.levelCount; i++)
			{
				SocialData.instance.SelectedFBHighscoresIndices.Add(i);
				SocialData.instance.SelectedTWHighscoresIndices.Add(i);
			}
			for (int i = 0; i < 24; i++)
			{
				SocialData.instance.SelectedFBAchievementsIndices.Add(i);
            	SocialData.instance.SelectedTWAchievementsIndices.Add(i);
			}
		}
        SocialData.instance.SaveData();
	}
	
	public void SetInitialIndicesSocial()
	{
	}
	
	/// <summary>
	/// Adds the UID to the matching firework owned set through Util.TryAddUid, passing that set's
	/// storage key.
	/// </summary>
	public void SavePurchasedItemData(Shop.SHOP_FIREWORKS shop, int uid)
	{
		switch(shop)
		{
			case Shop.SHOP_FIREWORKS.PARTICLES:
				Util.TryAddUid(this.owned_particle_ids, uid, "LFT_OWNED_FIREWORKS_P", "Owned Particles Ids");
			break;
			
			case Shop.SHOP_FIREWORKS.BURST_EFFECTS:
			Util.TryAddUid(this.owned_burst_effect_ids, uid, "LFT_OWNED_FIREWORKS_B", "Owned Bursts Ids");
			break;

			case Shop.SHOP_FIREWORKS.COLORS:
			Util.TryAddUid(this.owned_color_ids, uid, "LFT_OWNED_FIREWORKS_C", "Owned Color Ids");
			break;
		}
	}
	
	public void SavePurchasedItemData(Shop.SHOP_ACCESSORIES shop, int uid)
	{
		switch(shop)
		{
			case Shop.SHOP_ACCESSORIES.HEAD:
				Util.TryAddUid(this.owned_head_accessory_ids, uid, "LFT_OWNED_ACCESSORIES_H", "Owned Head Accessory Ids");
			break;
			
			case Shop.SHOP_ACCESSORIES.FACE:
				Util.TryAddUid(this.owned_face_accessory_ids, uid, "LFT_OWNED_ACCESSORIES_F", "Owned Face Accessory Ids");
			break;
			
			case Shop.SHOP_ACCESSORIES.UPPER:
				Util.TryAddUid(this.owned_upper_accessory_ids, uid, "LFT_OWNED_ACCESSORIES_U", "Owned Upper Accessory Ids");
			break;
			
			case Shop.SHOP_ACCESSORIES.SHIRT:
				Util.TryAddUid(this.owned_shirt_accessory_ids, uid, "LFT_OWNED_ACCESSORIES_S", "Owned Shirt Accessory Ids");
			break;
			
			case Shop.SHOP_ACCESSORIES.LOWER:
				Util.TryAddUid(this.owned_lower_accessory_ids, uid, "LFT_OWNED_ACCESSORIES_L", "Owned Lower Accessory Ids");
			break;
		}
	}
	
	public void SavePurchasedItemData(LiftOff.Social.SOCIAL_FACEBOOK shop, int uid)
	{
		switch(shop)
		{
			case LiftOff.Social.SOCIAL_FACEBOOK.FB_ACHIEVEMENTS:
				Util.TryAddUid(SocialData.instance.SelectedFBAchievementsIndices, uid, "LFT_FB_ACHIEVEMENTS", "Owned FB Achievements Ids");
			break;
			
			case LiftOff.Social.SOCIAL_FACEBOOK.FB_HIGHSCORES:
				Util.TryAddUid(SocialData.instance.SelectedFBHighscoresIndices, uid, "LFT_FB_HIGHSCORES", "Owned FB Highscores Ids");
			break;
		}
	}
	
	public void SavePurchasedItemData(LiftOff.Social.SOCIAL_TWITTER shop, int uid)
	{
		switch(shop)
		{
			case LiftOff.Social.SOCIAL_TWITTER.TW_ACHIEVEMENTS:
				Util.TryAddUid(SocialData.instance.SelectedTWAchievementsIndices, uid, "LFT_TW_ACHIEVEMENTS", "Owned TW Achievements Ids");
			break;

			case LiftOff.Social.SOCIAL_TWITTER.TW_HIGHSCORES:
				Util.TryAddUid(SocialData.instance.SelectedTWHighscoresIndices, uid, "LFT_TW_HIGHSCORES", "Owned TW Highscores Ids");
			break;
		}
	}
	
	/// <summary>
	/// Accessory slots sit three after the firework types, so slot 2 maps to shop type 5.
	/// </summary>
	public HashSet<int> GetOwnedIdSet( Shop.SHOP_ACCESSORIES shop )
	{
		const int ACC = 3;
		return this.GetOwnedIdSet( (Shop.SHOP_TYPE)(ACC + (int)shop) );
	}
	
	public HashSet<int> GetOwnedIdSet( Shop.SHOP_FIREWORKS shop )
	{
		return this.GetOwnedIdSet( (Shop.SHOP_TYPE)shop );
	}
	
	/// <summary>
	/// Returns null for MAX or any value without a set.
	/// </summary>
	public HashSet<int> GetOwnedIdSet( Shop.SHOP_TYPE shop )
	{
		switch( shop )
		{
			case Shop.SHOP_TYPE.Particles:
				return owned_particle_ids;
				
			case Shop.SHOP_TYPE.BurstEffects:
				return owned_burst_effect_ids;
            case Shop.SHOP_TYPE.Colors:
				return owned_color_ids;
			
			case Shop.SHOP_TYPE.Head:
				return owned_head_accessory_ids;
			
			case Shop.SHOP_TYPE.Face:
				return owned_face_accessory_ids;
			
			case Shop.SHOP_TYPE.Upper:
				return owned_upper_accessory_ids;
			
			case Shop.SHOP_TYPE.Shirt:
				return owned_shirt_accessory_ids;
			
			case Shop.SHOP_TYPE.Lower:
				return owned_lower_accessory_ids;
		}
		
		return null;
	}
	
	/// <summary>
	/// Band lookup, so 4003 / 1000 gives 4. The bound accepts MAX itself, which the switch turns
	/// into null.
	/// </summary>
	public HashSet<int> GetOwnedIdSet(int uid)
	{
		int shopNum = uid / DEFAULT_MAX_FREE_BURST_EFFECT_UID;
		
		if( shopNum >= 0 && shopNum <= (int)(Shop.SHOP_TYPE.MAX) )
		{
			return GetOwnedIdSet( (Shop.SHOP_TYPE)shopNum );
		}
		
		return null;
	}

	public HashSet<int> GetOwnedIdSetSocial(LiftOff.Social.SOCIAL_TYPE shop)
	{
		switch( shop )
		{
			case LiftOff.Social.SOCIAL_TYPE.FB_Achievements:
				return SocialData.instance.SelectedFBAchievementsIndices;
				
			case LiftOff.Social.SOCIAL_TYPE.FB_HighScores:
				return SocialData.instance.SelectedFBHighscoresIndices;
				
			case LiftOff.Social.SOCIAL_TYPE.TW_Achievements:
				return SocialData.instance.SelectedTWAchievementsIndices;
			
			case LiftOff.Social.SOCIAL_TYPE.TW_HighScores:
				return SocialData.instance.SelectedTWHighscoresIndices;
		}
		
		return null;
	}
	
	public bool CheckOwned(Shop.SHOP_FIREWORKS shop, int uid)
	{
		switch( shop )
		{
			case Shop.SHOP_FIREWORKS.PARTICLES:
				return this.owned_particle_ids.Contains( uid );
				
			case Shop.SHOP_FIREWORKS.BURST_EFFECTS:
				return this.owned_burst_effect_ids.Contains( uid );
			case Shop.SHOP_FIREWORKS.COLORS:
				return this.owned_color_ids.Contains( uid );
		}
		
		return false;
	}
	
	public bool CheckOwned(Shop.SHOP_ACCESSORIES shop, int uid)
	{
		switch( shop )
		{
			case Shop.SHOP_ACCESSORIES.HEAD:
				return this.owned_head_accessory_ids.Contains( uid );
				
			case Shop.SHOP_ACCESSORIES.FACE:
				return this.owned_face_accessory_ids.Contains( uid );
				
			case Shop.SHOP_ACCESSORIES.UPPER:
				return this.owned_upper_accessory_ids.Contains( uid );
			
			case Shop.SHOP_ACCESSORIES.SHIRT:
				return this.owned_shirt_accessory_ids.Contains( uid );
			
			case Shop.SHOP_ACCESSORIES.LOWER:
				return this.owned_lower_accessory_ids.Contains( uid );
		}
		
		return false;
	}
	
	public bool CheckOwned(LiftOff.Social.SOCIAL_FACEBOOK shop, int uid)
	{
		switch( shop )
		{
			case LiftOff.Social.SOCIAL_FACEBOOK.FB_ACHIEVEMENTS:
				return owned_fb_achievements_ids.Contains( uid );
				
			case LiftOff.Social.SOCIAL_FACEBOOK.FB_HIGHSCORES:
				return owned_fb_highscores_ids.Contains( uid );
		}
		
		return false;
	}
	
	public bool CheckOwned(LiftOff.Social.SOCIAL_TWITTER shop, int uid)
	{
		switch( shop )
		{
			case LiftOff.Social.SOCIAL_TWITTER.TW_ACHIEVEMENTS:
				return owned_tw_achievements_ids.Contains( uid );
				
			case LiftOff.Social.SOCIAL_TWITTER.TW_HIGHSCORES:
				return owned_tw_highscores_ids.Contains( uid );
		}
		
		return false;
	}
	
	/// <summary>
	/// A UID is owned when it is in the set for its band; the result is false when the band has no
	/// set.
	/// </summary>
	public bool CheckOwned(int uid)
	{
		HashSet<int> ownedIds = GetOwnedIdSet(uid);
		
		if(ownedIds != null)
		{
			return ownedIds.Contains( uid );
		}
		
		return false;
	}
	
	
	/**
	 * For file items specifically!
	 */
	public void LoadOwnedItemData()
	{
		// Loads each owned set from its key; the four social sets load straight into SocialData's
		// fields.
		Util.LoadSetFromIntArray( ref this.owned_burst_effect_ids, "LFT_OWNED_FIREWORKS_B" );
		Util.LoadSetFromIntArray( ref this.owned_particle_ids, "LFT_OWNED_FIREWORKS_P" );
		Util.LoadSetFromIntArray( ref this.owned_color_ids, "LFT_OWNED_FIREWORKS_C" );
		Util.LoadSetFromIntArray( ref this.owned_head_accessory_ids, "LFT_OWNED_ACCESSORIES_H" );
		Util.LoadSetFromIntArray( ref this.owned_face_accessory_ids, "LFT_OWNED_ACCESSORIES_F" );
		Util.LoadSetFromIntArray( ref this.owned_upper_accessory_ids, "LFT_OWNED_ACCESSORIES_U" );
		Util.LoadSetFromIntArray( ref this.owned_shirt_accessory_ids, "LFT_OWNED_ACCESSORIES_S" );
		Util.LoadSetFromIntArray( ref this.owned_lower_accessory_ids, "LFT_OWNED_ACCESSORIES_L" );
        Util.LoadSetFromIntArray( ref SocialData.instance.m_SelectedFBAchievementsIndices, "LFT_FB_ACHIEVEMENTS");
        Util.LoadSetFromIntArray( ref SocialData.instance.m_SelectedFBHighscoresIndices, "LFT_FB_HIGHSCORES");
        Util.LoadSetFromIntArray( ref SocialData.instance.m_SelectedTWAchievementsIndices, "LFT_TW_ACHIEVEMENTS");
        Util.LoadSetFromIntArray( ref SocialData.instance.m_SelectedTWHighscoresIndices, "LFT_TW_HIGHSCORES");
		
		//Load Defaults
		int selectedCount = owned_burst_effect_ids.Count + owned_particle_ids.Count + owned_color_ids.Count + owned_upper_accessory_ids.Count;
		// Fewer than four owned items across particles, bursts, colors and upper accessories is
		// treated as a fresh save, and the defaults then add six UIDs.
		if(selectedCount < 4)
		LoadDefaultCustomizationData();
	}
}
