/*
 * Keeps the player's foxfire currency, unlock state and cutscene flags in one lazily created
 * shared object that loads them from PlayerPrefs when first built. Persisted properties write
 * their key as soon as they are set, and Save rewrites stored values and flushes PlayerPrefs.
 * Spending takes two steps: AddToDebt reserves an amount against the balance, then PayBalance
 * deducts the whole reservation through modifyFoxfire. Debug and rendering toggles live only in
 * memory and start from their field initializers.
 */
using UnityEngine;

public class PlayerData
{
	
	/// <summary>
	/// Upper bound enforced by modifyFoxfire, so the stored total stays between 0 and 99999
	/// inclusive.
	/// </summary>
	public const int FOXFIRE_MAX = 99999;
	
	private int m_Foxfire = 0;
	/// <summary>
	/// Reserved but not yet charged foxfire; it is never written to PlayerPrefs, so it starts at
	/// zero whenever the object is created.
	/// </summary>
	private int m_Debt = 0;
    /// <summary>
    /// Unlike the other flags, this one has no PlayerPrefs key and is untouched by Load and Save.
    /// </summary>
    private bool m_BypassAppStore = false;
	private bool m_FullVersion = false;
	private bool m_FirstLaunch = true;
	private bool m_HasSecondChance = false;
	private bool m_ViewedFailCutScene = false;
	private bool m_ViewedShopCutscene = false;
	private int m_LastWorldPlayed = 0; 
	
	private PlayerData()
	{
		Load();
	}
	
	private static PlayerData shared_instance = null;
	private bool m_InGameDebugEnabled;
	private bool m_ShowingMenuDebug;
	private bool m_ShowInGameStats;
	private bool m_DiveOnPressOnly;
	private bool m_ShaderSunLighting = true;
	private bool m_AlwaysWin;
	private bool m_ShowAllFBTW;
	private bool m_CullCloudHemisphere = true;
	private bool m_CullBurstEffectParticles;
	private bool m_ShowTitleWaterBackground = true;
	private bool m_DamageBossMultitouch;
	private bool m_ShowInGameDevInfo;
	private bool m_UseGyro;
	
		
	public int Foxfire
	{
		get
		{
			return m_Foxfire;
		}
	}
	
	public int PendingTransaction
	{
		get
		{
			return m_Debt;
		}
	}
	
	/// <summary>
	/// Foxfire left after reservations, e.g. 500 owned with 300 reserved gives 200.
	/// </summary>
	public int PendingBalance
	{
		get
		{
			return m_Foxfire - m_Debt;
		}
	}

    public bool BypassAppStore
    {
        get
        {
            return m_BypassAppStore;
        }

        set
        {
            m_BypassAppStore = value;
        }
    }
	
	public bool FullVersion
	{
		get
		{
			return m_FullVersion;
		}
		
		set
		{
			m_FullVersion = value;
			// Besides being persisted, the new value is also passed to the Android side.
			PlayerPrefsX.SetBool("LFT_FULLVERSION", m_FullVersion);
			AndroidNative.SetFullVersion(value);
		}
	}
	
	public bool HasSecondChance
	{
		get
		{
			return m_HasSecondChance;
		}
		
		set
		{
			m_HasSecondChance = value;
			PlayerPrefsX.SetBool("LFT_SECOND_CHANCE", m_HasSecondChance);
		}
	}
	
	public bool ViewedFailCutScene
	{
		get
		{
			return m_ViewedFailCutScene;
		}
		
		set
		{
			m_ViewedFailCutScene = value;
			PlayerPrefsX.SetBool("LFT_VIEWED_FIRST_FAIL", m_ViewedFailCutScene);
		}
	}
	
	public bool FirstLaunch
	{
		get
		{
			return m_FirstLaunch;
		}
		
		set
		{
			m_FirstLaunch = value;
			PlayerPrefsX.SetBool("LFT_FIRST_LAUNCH", m_FirstLaunch);
		}
	}
	
	public bool ViewedShopCutscene
	{
		get
		{
			return m_ViewedShopCutscene;
		}
		
		set
		{
			m_ViewedShopCutscene = value;
			PlayerPrefsX.SetBool("LFT_VIEWED_FIRST_SHOP", m_ViewedShopCutscene);
		}
	}
	
	public int LastWorldPlayed
	{
		set
		{
			// Skips the PlayerPrefs write when the world number is unchanged.
			if (m_LastWorldPlayed != value)
			{
				m_LastWorldPlayed = value;
				PlayerPrefs.SetInt("LFT_LAST_PLAYED_WORLD", m_LastWorldPlayed);
			}
		}
		
		get
		{
			return m_LastWorldPlayed;
		}
	}
	
	public static int MaximumFoxfire
	{
		get
		{
			return FOXFIRE_MAX;
		}
	}
	
	public bool InGameDebugEnabled
	{
		get
		{ return m_InGameDebugEnabled; }
		set
		{ m_InGameDebugEnabled = value; }
	}
	
	public bool ShowingMenuDebug
	{
		get
		{ return m_ShowingMenuDebug; }
		set
		{ m_ShowingMenuDebug = value; }
	}
	
	public bool ShowInGameStats
	{
		get
		{ return m_ShowInGameStats; }
		set
		{ m_ShowInGameStats = value; }
	}
	
	public bool DiveOnPressOnly
	{
		get
		{ return m_DiveOnPressOnly; }
		set
		{ m_DiveOnPressOnly = value; }
	}
	
	/// <summary>
	/// Matches the initial value of m_ShaderSunLighting; each other DEFAULT_ property likewise
	/// matches its field's initializer.
	/// </summary>
	public static bool DEFAULT_SHADERSUN_LIGHTING
	{
		get
		{ return true; }
	}
	
	public bool ShaderSunLighting
	{
		get
		{ return m_ShaderSunLighting; }
		set
		{ m_ShaderSunLighting = value; }
	}
	
	public bool AlwaysWin
	{
		get
		{ return m_AlwaysWin; }
		set
		{ m_AlwaysWin = value; }
	}
	
	public bool ShowAllFBTW
	{
		get
		{ return m_ShowAllFBTW; }
		set
		{ m_ShowAllFBTW = value; }
	}
	
	public static bool DEFAULT_CULL_CLOUD_HEMISPHERE
	{
		get
		{ return true; }
	}
	
	public bool CullCloudHemisphere
	{
		get
		{ return m_CullCloudHemisphere; }
		set
		{ m_CullCloudHemisphere = value; }
	}
	
	public static bool DEFAULT_CULL_BURSTEFFECT_PARTICLES
	{
		get
		{ return false; }
	}
	
	public bool CullBurstEffectParticles
	{
		get
		{ return m_CullBurstEffectParticles; }
		set
		{ m_CullBurstEffectParticles = value; }
	}
	
	public static bool DEFAULT_SHOW_TITLE_WATER_BACKGROUND
	{
		get
		{ return true; }
	}
	
	public bool ShowTitleWaterBackground
	{
		get
		{ return m_ShowTitleWaterBackground; }
		set
		{ m_ShowTitleWaterBackground = value; }
	}
	
	public static bool DEFAULT_DAMAGE_BOSS_MULTITOUCH
	{
		get
		{ return false; }
	}
	
	public bool DamageBossMultitouch
	{
		get
		{ return m_DamageBossMultitouch; }
		set
		{ m_DamageBossMultitouch = value; }
	}
	
	public static bool DEFAULT_SHOW_INGAME_DEV_INFO
	{
		get
		{ return false; }
	}
	
	public bool ShowInGameDevInfo
	{
		get
		{ return m_ShowInGameDevInfo; }
		set
		{ m_ShowInGameDevInfo = value; }
	}
	
	public static bool DEFAULT_USE_GYRO
	{
		get
		{ return false; }
	}
	
	public bool UseGyro
	{
		get
		{ return m_UseGyro; }
		set
		{ m_UseGyro = value; }
	}
	
	/// <summary>
	/// Created on first access; since the constructor calls Load, stored values are read at that
	/// moment.
	/// </summary>
	public static PlayerData instance
	{
		get
		{
			if (shared_instance == null)
			{
				shared_instance = new PlayerData();
			}
			return shared_instance;
		}
	}

	
	private void Load()
	{
		m_Foxfire = PlayerPrefs.GetInt("LFT_FOXFIRE", 0);
		m_LastWorldPlayed = PlayerPrefs.GetInt("LFT_LAST_PLAYED_WORLD", 0);
		
		// True when RF_IsFreemium reports false, or when a true flag was saved earlier.
		m_FullVersion = (NativeExtern.RF_IsFreemium() == false) || PlayerPrefsX.GetBool("LFT_FULLVERSION", false);
		
		m_HasSecondChance = PlayerPrefsX.GetBool("LFT_SECOND_CHANCE", false);
		m_ViewedFailCutScene = PlayerPrefsX.GetBool("LFT_VIEWED_FIRST_FAIL", false);
		m_ViewedShopCutscene = PlayerPrefsX.GetBool("LFT_VIEWED_FIRST_SHOP", false);
		
		// Defaults to true so a device with no saved key counts as a first launch.
		m_FirstLaunch = PlayerPrefsX.GetBool("LFT_FIRST_LAUNCH", true);
	}
	
	public void Save() 
	{
		PlayerPrefs.SetInt("LFT_FOXFIRE", m_Foxfire);
		PlayerPrefs.SetInt("LFT_LAST_PLAYED_WORLD", m_LastWorldPlayed);
		
		PlayerPrefsX.SetBool("LFT_FULLVERSION", m_FullVersion);
		
		PlayerPrefsX.GetBool("LFT_SECOND_CHANCE", m_HasSecondChance);
		PlayerPrefsX.SetBool("LFT_VIEWED_FIRST_FAIL", m_ViewedFailCutScene);
		PlayerPrefsX.SetBool("LFT_VIEWED_FIRST_SHOP", m_ViewedShopCutscene);
		PlayerPrefsX.SetBool("LFT_FIRST_LAUNCH", m_FirstLaunch);
		
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Clears cutscene flags, second chance and the last world in memory and in PlayerPrefs;
	/// foxfire, full version and first launch are kept.
	/// </summary>
	public void ResetData()
	{
		PlayerPrefs.DeleteKey("LFT_SECOND_CHANCE");
		m_HasSecondChance = false;
		
		PlayerPrefs.DeleteKey("LFT_VIEWED_FIRST_FAIL");
		m_ViewedFailCutScene = false;

		PlayerPrefs.DeleteKey("LFT_VIEWED_FIRST_SHOP");
		m_ViewedShopCutscene = false;
		
		PlayerPrefs.DeleteKey("LFT_LAST_PLAYED_WORLD");
		m_LastWorldPlayed = 0;
		
		Save();
	}
	
	/// <summary>
	/// Rejects any change leaving the total below 0 or above FOXFIRE_MAX without touching foxfire:
	/// with 99990 owned, +20 gives 100010 and returns false. On success the new total is saved at
	/// once.
	/// </summary>
	public bool modifyFoxfire(int mod_value)
	{
		if (m_Foxfire + mod_value < 0 || m_Foxfire + mod_value > FOXFIRE_MAX) return false;
		
		m_Foxfire += mod_value;
		Save();
		return true;
	}
	
	public bool CheckTransaction(int transaction)
	{
		// An amount equal to PendingBalance still passes.
		if (PendingBalance >= transaction)
		{
			return true;
		}
		
		return false;
	}
	
	public bool AddToDebt(int transaction)
	{
		// Only reserves; foxfire is not deducted here. With 500 owned and 300 reserved, a request
		// of 250 fails because 200 remain.
		if (CheckTransaction(transaction) == false) return false;
		
		m_Debt += transaction;
		return true;
	}
	
	public bool PayBalance()
	{
		// Charges the whole reservation at once; if that would drop foxfire below zero, nothing
		// changes and the debt stays.
		if (modifyFoxfire(-m_Debt))
		{
			ClearBalance();
			return true;
		}
		
		return false;
	}
	
	public void ClearBalance()
	{
		m_Debt = 0;
	}

	public void DebugGive30kFoxfire()
	{
		// Adds 100 foxfire capped at FOXFIRE_MAX and drops reservations; nothing is saved here.
		m_Foxfire = Mathf.Min(m_Foxfire + 100, FOXFIRE_MAX);
		ClearBalance();
	}
	
	public void DebugClearFoxfire()
	{
		m_Foxfire = 0;
		ClearBalance();
	}

}
