/*
 * Tracks achievement unlocks as bits of one int, plus running foxfire, dive-distance and dive-time
 * totals mirrored into PlayerPrefs. A lazily created singleton loads the stored values when it is
 * constructed. Callers pass a measured value to TryUnlockAchievement, which compares it with the
 * achievement's threshold in the lookup table. On success it sets the bit, reports it natively,
 * adds it to the social share selections and saves. Unlocks gathered during a game sit in a list
 * until DisplayWinAchievements clears it.
 */
using UnityEngine;
using System.Collections.Generic;
using LiftOff.Achievements;

public class AchievementsManager{

    /// <summary>
    /// Minimum value each achievement needs before TryUnlockAchievement sets it; entries of 0
    /// unlock on any call, including the overload that passes no value. CriteriaLookup throws
    /// KeyNotFoundException for an ACID missing here.
    /// </summary>
    private static readonly Dictionary<ACID,float> m_ACIDLookup = new Dictionary<ACID, float>(){
                                                                {ACID.A001_NewHighScore, 0.0f},
		                                                        {ACID.A002_GoldStandard, 1.0f},
                                                                {ACID.A003_YoureGolden, 25.0f},
                                                                {ACID.A004_HardcoreHero, 0.0f},
                                                                {ACID.A005_QuickDraw, 5.0f},
                                                                {ACID.A006_BigPayday, 30.0f},
                                                                {ACID.A007_Thousandaire, 1000.0f},
                                                                {ACID.A008_EndOfTheBeginning, 0.0f},
                                                                {ACID.A009_SaveTheVillage, 0.0f},
                                                                {ACID.A010_UltimateBullseye, 0.0f},
                                                                {ACID.A011_FashionBug, 10.0f},
                                                                {ACID.A012_MrSparkly, 10.0f},
                                                                {ACID.A013_SoShapely, 5.0f},
                                                                {ACID.A014_PaintTheSky, 10.0f},
                                                                {ACID.A015_HighDive, 300.0f},
                                                                {ACID.A016_DivingExpert, 5.0f},
                                                                {ACID.A017_DiveChamp, 300.0f},
                                                                {ACID.A018_MultiShot, 1.0f},
                                                                {ACID.A019_2Rings1Jump, 2.0f},
                                                                {ACID.A020_3RingCircus, 3.0f},
                                                                {ACID.A021_DoubleTime, 2.0f},
                                                                {ACID.A022_FriendlyMisfire, 0.0f},
                                                                {ACID.A023_TotallyConsumed, 1.0f},
                                                                {ACID.A024_GrandFinale, 0.0f}};

    public static readonly int A005_MINIMUM_UNLOCKED_WORLD_INDEX_BEFORE_VALID = 4;

	/// <summary>
	/// One bit per achievement: bit n stands for the ACID whose integer value is n, so ACID value 5
	/// is stored as 1 &lt;&lt; 5 = 32.
	/// </summary>
	private int m_ACIDBitField;
    private int m_FoxfireCollected;
    private float m_DistanceDived;
    private float m_TimeDived;
    private List<ACID> unlockedAchievements;//just stores what ones to report at the end of a game

    static AchievementsManager shared_instance = null;
    /// <summary>
    /// Without Load the totals and bitfield keep their zero defaults and the unlocked list is not
    /// created.
    /// </summary>
    private AchievementsManager(){
		if(GameManager.instance != null)//can be null when editor script loads it
			Load();
	}
    public int FoxfireCollected { get { return m_FoxfireCollected; } }
    public float DistanceDived { get { return m_DistanceDived; } }
    public float TimeDived { get { return m_TimeDived; } }

    /// <summary>
    /// Builds a map of bits 0 to 23, "1" for set and "-" for clear, with a space after every fifth;
    /// bits 0 and 2 set start it as "1-1-- -----".
    /// </summary>
    public string DebugAchievementString{get{
        string ret_val = string.Empty;
        for( int i = 0; i < 24; i++){
            ret_val += IsAchievementUnlocked(i) ? "1" : "-";
            if( (i + 1) % 5 == 0)
                ret_val+=" ";
            }
        return ret_val;
        }}
	
	public static AchievementsManager instance{
		get{
			if(shared_instance == null)
				shared_instance = new AchievementsManager();
			return shared_instance;
		}
	}
	
	/// <summary>
	/// Replaces only the bitfield; totals and the unlocked list are untouched.
	/// </summary>
	void Load(int bitfield){
		m_ACIDBitField = bitfield;
    }
    /// <summary>
    /// Every read defaults to zero, so a first run starts with nothing unlocked; the list of this
    /// game's unlocks starts empty.
    /// </summary>
    void Load(){
        m_FoxfireCollected = PlayerPrefs.GetInt("LFT_TOTAL_FOXFIRE_COLLECTED", 0);
        m_DistanceDived = PlayerPrefs.GetFloat("LFT_TOTAL_DISTANCE_DIVED", 0.0f);
        m_TimeDived = PlayerPrefs.GetFloat("LFT_TOTAL_TIME_DIVED", 0.0f);
        m_ACIDBitField = PlayerPrefs.GetInt("LFT_ACID_FIELD",0);
        unlockedAchievements = new List<ACID>();
    }
    /// <summary>
    /// Takes the incoming bits only when nothing is unlocked locally: local 0 with incoming 6
    /// becomes 6, local 1 stays 1. The field is written to PlayerPrefs either way.
    /// </summary>
    public void SyncGCAchievements(int achievementData)
    {
        if ( m_ACIDBitField == 0 )
            m_ACIDBitField = achievementData;
        PlayerPrefs.SetInt("LFT_ACID_FIELD", m_ACIDBitField);
    }
	/// <summary>
	/// Besides the totals and bitfield, stores SocialData's Facebook and Twitter achievement
	/// selections as int arrays through PlayerPrefsX.
	/// </summary>
	public void Save(){
		PlayerPrefs.SetInt("LFT_TOTAL_FOXFIRE_COLLECTED", m_FoxfireCollected);
        PlayerPrefs.SetFloat("LFT_TOTAL_DISTANCE_DIVED", m_DistanceDived);
        PlayerPrefs.SetInt("LFT_ACID_FIELD", m_ACIDBitField);
        PlayerPrefsX.SetIntArray("LFT_FB_ACHIEVEMENTS", SocialData.instance.m_SelectedFBAchievementsIndices.ToArray());
        PlayerPrefsX.SetIntArray("LFT_TW_ACHIEVEMENTS", SocialData.instance.m_SelectedTWAchievementsIndices.ToArray());
    }
	
	public void Reset(){
		PlayerPrefs.DeleteKey("LFT_TOTAL_FOXFIRE_COLLECTED");
        m_FoxfireCollected = 0;
        PlayerPrefs.DeleteKey("LFT_TOTAL_DISTANCE_DIVED");
        m_DistanceDived = 0.0f;
        PlayerPrefs.DeleteKey("LFT_ACID_FIELD");
        m_ACIDBitField = 0;
	}
	public bool TryUnlockAchievement(ACID ach){
        return TryUnlockAchievement(0.0f,ach);
	}
    /// <summary>
    /// The unlocked check comes first, so an achievement already earned returns true without
    /// looking at val. Otherwise val must reach the threshold: GoldMedalAchievementCheck(3) unlocks
    /// A002 (needs 1) and returns false for A003 (needs 25).
    /// </summary>
    public bool TryUnlockAchievement(float val, ACID ach){
        if (IsAchievementUnlocked(ach))//already unlocked, don't do anything
            return true;
        if (val < CriteriaLookup(ach))//didn't meet the criteria for the unlock
            return false;
		
        int id = (int)ach;
		// Masking the shift to 0–31 keeps the bit inside the int.
		m_ACIDBitField |= 1 << (id&31);

        NativeExtern.Achievement_Report(id);
        unlockedAchievements.Add(ach);

        // The Contains checks keep each id in each share list once.
        if(  !SocialData.instance.SelectedFBAchievementsIndices.Contains(id) )
            SocialData.instance.SelectedFBAchievementsIndices.Add(id);
        if (!SocialData.instance.SelectedTWAchievementsIndices.Contains(id))
            SocialData.instance.SelectedTWAchievementsIndices.Add(id);

        // Saves at once, so the unlock and share selections persist even if no later save happens.
        Save();
        return true;
    }
    public float CriteriaLookup(ACID ach){
        return m_ACIDLookup[ach];
    }
    public bool IsAchievementUnlocked( ACID aID ){
        return IsAchievementUnlocked((int)aID);
    }
    public bool IsAchievementUnlocked( int id ){
        // Moves bit id down to position 0 and tests it; id 5 reads the bit worth 32.
        return ((m_ACIDBitField >> id) & 0x01) > 0;
    }
    public void GoldMedalAchievementCheck(int goldCount)
    {
        TryUnlockAchievement(goldCount, ACID.A002_GoldStandard);
        TryUnlockAchievement(goldCount, ACID.A003_YoureGolden);
    }
    /// <summary>
    /// Each Add method accumulates and writes the new total to PlayerPrefs immediately rather than
    /// waiting for Save.
    /// </summary>
    public void AddDistanceDived(float distanceDived)
    {
        m_DistanceDived += distanceDived;
        PlayerPrefs.SetFloat("LFT_TOTAL_DISTANCE_DIVED", m_DistanceDived);
    }
    public void AddTimeDived(float timeDived)
    {
        m_TimeDived += timeDived;
        PlayerPrefs.SetFloat("LFT_TOTAL_TIME_DIVED", m_TimeDived);
    }
    public void AddFoxfireCollected(int foxfireCollected)
    {
        m_FoxfireCollected += foxfireCollected;
        PlayerPrefs.SetInt("LFT_TOTAL_FOXFIRE_COLLECTED", m_FoxfireCollected);
    }
    /// <summary>
    /// Only clears the list gathered during the game.
    /// </summary>
    public void DisplayWinAchievements()
    {
        unlockedAchievements.Clear();
    }
}
