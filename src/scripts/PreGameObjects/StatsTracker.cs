using UnityEngine;
using LiftOff;
using Defs = LiftOff.Defs;
using Stats = LiftOff.Stats;

/// <summary>
/// Statistics tracker
/// </summary>
public class StatsTracker : MonoBehaviour
{
    #region Members
    private float m_DiveDistance;       ///< Dive Distance
    private float m_DiveStartY;         ///< Start diving
    private float m_DiveEndY;           ///< End diving
    private int m_FloweringsCollected;  ///< Flowerings collected
    private int m_FoxfireCollected;     ///< Foxfire collected
    private int m_FlowerocketsDetonated; ///< How many rockets fired
    private bool m_StartedDiving;       ///< Diving in progress

    private float m_CurrentMaxDiveTime = 0.0f;  /// max time to survive a dive in-game
    private float m_SessionTotalDiveTime = 0.0f; /// overall time in a single flower rocket
    private float m_CurrentDiveTime = 0.0f;     /// temporary accumulator for current dive time

    #endregion

    #region Accessors/Mutators


    /// <summary>
    /// Current Stage
    /// </summary>
    public GameStage CGameStage
    {
        get
        {
            return GameManager.instance.current_stage;
        }
    }

    /// <summary>
    /// Current player
    /// </summary>
    public PlayerCharacter CPlayer
    {
        get
        {
            // This reads the stage without a null check, so only use it when CGameStage is not
            // null.
            return GameManager.instance.current_stage.pc;
        }
    }

    /// <summary>
    /// Dive distance
    /// </summary>
    public float DiveDistance
    {
        get
        {
            return m_DiveDistance;
        }
    }

    /// <summary>
    /// Dive start
    /// </summary>
    public float DiveStartY
    {
        get
        {
            return m_DiveStartY;
        }
        set
        {
            m_DiveStartY = value;
        }
    }

    /// <summary>
    /// Dive end
    /// </summary>
    public float DiveEndY
    {
        get
        {
            return m_DiveEndY;
        }
        set
        {
            m_DiveEndY = value;
        }
    }

    /// <summary>
    /// curernt dive length
    /// </summary>
    public float CurrentDiveDistance
    {
        get
        {
            // This is the height difference from the dive start to the fox's current position, in
            // either direction. Example: start 120, fox at 45 gives 75. It is 0 when not diving or
            // with no stage.
            if (m_StartedDiving && GameManager.instance.current_stage != null)
            {
                return Mathf.Abs(m_DiveStartY - GameManager.instance.current_stage.pc.FoxModel.transform.position.y);
            }

            return 0.0f;
        }
    }
    /// <summary>
    /// number of flowerings collected
    /// </summary>
    public int FloweringsCollected
    {
        get
        {
            return m_FloweringsCollected;
        }
    }

    /// <summary>
    /// number of foxfire collected
    /// </summary>
    public int FoxfireCollected
    {
        get
        {
            return m_FoxfireCollected;
        }
    }

    /// <summary>
    /// total number of flowerockets shot
    /// </summary>
    public int FlowerocketsDetonated
    {
        get
        {
            return m_FlowerocketsDetonated;
        }
    }

    /// <summary>
    /// Start diving
    /// </summary>
    public bool StartedDiving
    {
        get
        {
            return m_StartedDiving;
        }
        set
        {
            m_StartedDiving = value;
        }
    }

    /// <summary>
    /// maximum time survived in diving for current session
    /// </summary>
    public float SessionSingleMaxDiveTime
    {
        get
        {
            return m_CurrentMaxDiveTime;
        }
    }

    /// <summary>
    /// total time survived in diving since game session beginning
    /// </summary>
    public float SessionTotalDiveTime
    {
        get
        {
            return m_SessionTotalDiveTime;
        }
    }

    /// <summary>
    /// current time dived in this execution of game
    /// </summary>
    public float CurrentDiveTime
    {
        get
        {
            return m_CurrentDiveTime;
        }
        set
        {
            m_CurrentDiveTime = value;
        }
    }


    #endregion

    #region Unity functions
    /// <summary>
    /// init
    /// </summary>
    private void Awake()
    {
        m_DiveDistance = 0.0f;
        m_DiveStartY = 0.0f;
        m_DiveEndY = 0.0f;
        m_FloweringsCollected = 0;
        m_FoxfireCollected = 0;
        m_StartedDiving = false;
        m_CurrentMaxDiveTime = 0.0f;
        m_SessionTotalDiveTime = 0.0f;
        m_CurrentDiveTime = 0.0f;
    }

    #endregion

    #region Stats functions

    /// <summary>
    /// add collected
    /// </summary>
    public void AddFloweringCollected()
    {
        // Every ring collected rechecks the ring achievements right away. Recording only
        // FLOWERINGS does not clear the count, so it keeps rising through the launch.
        m_FloweringsCollected++;

        RecordStats(LiftOff.Stats.Stat.FLOWERINGS);
    }

    /// <summary>
    /// add fox fire
    /// </summary>
    public void AddFoxfireCollected()
    {
        m_FoxfireCollected++;
    }

    /// <summary>
    /// clear all stats
    /// </summary>
    public void ClearStats()
    {
        ClearStats(Stats.Stat.ALL);
    }

    /// <summary>
    /// clear stats
    /// </summary>
    /// <param name="stat"></param>
    public void ClearStats(Stats.Stat stat)
    {
        // stat is tested as bit flags, so a combined value such as ALL clears every group whose
        // bit it shares.
        if((stat & Stats.Stat.DIVE) > 0)
        {
            m_StartedDiving = false;
            m_DiveDistance = 0.0f;
            m_DiveEndY = 0.0f;
            m_DiveStartY = 0.0f;
            // Clearing a dive resets only the current dive time. The session total and the session
            // maximum are kept.
            m_CurrentDiveTime = 0.0f;
        }
        if ((stat & Stats.Stat.FLOWERINGS) > 0)
        {
            m_FloweringsCollected = 0;
        } 
        if ((stat & Stats.Stat.FOXFIRES) > 0)
        {
            m_FoxfireCollected = 0;
        }
    }

    /// <summary>
    /// clear single launch data
    /// </summary>
    public void ClearSingleLaunchStats()
    {
        // Only the dive group is reset between launches. Ring and foxfire counts carry over until
        // cleared separately.
        ClearStats(Stats.Stat.DIVE);
    }

    /// <summary>
    /// Record stats gathered
    /// </summary>
    public void RecordStats()
    {
        RecordStats(Stats.Stat.ALL);
    }

    /// <summary>
    /// Record stats gathered
    /// </summary>
    public void RecordStats(Stats.Stat stat)
    {
        // Dive distance is the absolute drop between the recorded start and end heights. Example:
        // start 200, end 80 gives 120.
        if ((stat & Stats.Stat.DIVE) > 0)
        {
            float diveDist = Mathf.Abs(m_DiveStartY - m_DiveEndY);
            AchievementsManager.instance.TryUnlockAchievement(diveDist, LiftOff.Achievements.ACID.A015_HighDive);
            // The current dive time must be added here before ClearStats below zeroes it.
            // Otherwise the dive adds nothing to the session total.
            m_SessionTotalDiveTime += m_CurrentDiveTime;
            AchievementsManager.instance.TryUnlockAchievement(m_SessionTotalDiveTime, LiftOff.Achievements.ACID.A016_DivingExpert);
            AchievementsManager.instance.AddDistanceDived(diveDist);
            AchievementsManager.instance.AddTimeDived(m_CurrentDiveTime);
            // The lifetime total is read after AddTimeDived, so this dive already counts toward
            // the check.
            AchievementsManager.instance.TryUnlockAchievement(AchievementsManager.instance.TimeDived, LiftOff.Achievements.ACID.A017_DiveChamp);
        }

        if ((stat & Stats.Stat.FLOWERINGS) > 0)
        {
            AchievementsManager.instance.TryUnlockAchievement((float)m_FloweringsCollected, LiftOff.Achievements.ACID.A019_2Rings1Jump);
            AchievementsManager.instance.TryUnlockAchievement((float)m_FloweringsCollected, LiftOff.Achievements.ACID.A020_3RingCircus);
        }

        if ((stat & Stats.Stat.FOXFIRES) > 0)
        {
            // Foxfire is reset on record without any achievement check.
            m_FoxfireCollected = 0;
        }

        // Recording only FLOWERINGS keeps the count. Any other mask, ALL included, clears every
        // group it names after recording.
        if (stat != Stats.Stat.FLOWERINGS)
        {
            ClearStats(stat);
        }
    }

    /// <summary>
    /// Render to the ingame debug UI
    /// </summary>
    private void RenderOSD()
    {
        // The overlay is hidden with no stage, while paused, or when the player setting is off.
        // This check also guards the CPlayer access below.
        if (CGameStage != null && CGameStage.CurrentState != Defs.InGameState.PAUSE && (PlayerData.instance.ShowInGameStats))
        {
            // Text starts a quarter of the way across the screen and may use the remaining three
            // quarters. Rows are 15 pixels apart, starting at 15.
            float maxWidth = GameManager.instance.ScreenSize.x * 0.75f;
            float rightJust = GameManager.instance.ScreenSize.x * 0.25f;
            int iter = 1;

            Color indicatorColor = Color.green;
            string indicatorText = "DIVING";

            if (!CPlayer.diving)
            {
                indicatorColor = Color.red;
                indicatorText = "N/A";
            }

            // display dive indicator
            NNAIGUI.DrawOSDString(maxWidth, indicatorText, new Vector2(rightJust, 15f * iter++), indicatorColor);
            NNAIGUI.DrawOSDString(maxWidth, string.Format("Lifetime Dive Dist: {0:f2} (+{1:f2})", AchievementsManager.instance.DistanceDived, CurrentDiveDistance), new Vector2(rightJust, 15f * iter++), Color.white);
            NNAIGUI.DrawOSDString(maxWidth, string.Format("Lifetime Dive Time: {0:f2}s (+{1:f2}s)", AchievementsManager.instance.TimeDived, m_CurrentDiveTime), new Vector2(rightJust, 15f * iter++), Color.white);
            NNAIGUI.DrawOSDString(maxWidth, string.Format("Longest Session Dive Time: {0:f2}s (Current: {1:f2}s)", m_CurrentMaxDiveTime, m_CurrentDiveTime), new Vector2(rightJust, 15f * iter++), Color.white);
            NNAIGUI.DrawOSDString(maxWidth, string.Format("# Rings in Launch: {0}", m_FloweringsCollected), new Vector2(rightJust, 15f * iter++), Color.white);
        }
    }

    /// <summary>
    /// Update stats
    /// </summary>
    public void Update()
    {
        RenderOSD();
        // update current dive time
        if (GameManager.instance.current_stage != null && GameManager.instance.current_stage.CurrentState == Defs.InGameState.INGAME)
        {
            // Dive time builds up only in the INGAME state, so pausing stops the clock. It keeps
            // growing until ClearStats(DIVE).
            if(GameManager.instance.current_stage.pc.diving)
            {
                m_CurrentDiveTime += Time.deltaTime;
            }          
        }
    }


    #endregion
}
