/*
 * Collects the per-stage score parts and elapsed time, then derives a total, a score array and a
 * bitfield saying which optional parts are present. Setters clamp each part at zero. The time part
 * is a deduction, so the total can still be negative. NonZeroScores and Bitfield are computed on
 * first read and then kept, so every score should be set before either of them is read.
 */
using UnityEngine;

/// <summary>
/// Summary data to be passed onto PostStage
/// </summary>
public class SummaryData
{
	/// <summary>
	/// Applied per whole second: 12.7 s elapsed truncates to 12, giving 12 * -25 = -300.
	/// </summary>
	private const int SCORE_DEDUCTION_PER_SECOND = -25;

	/// <summary>
	/// Flags for Bitfield, one for each slot that ToArray can hold; bit order follows array order.
	/// </summary>
	private const byte BFLOWEROCKETS	= 0x1;
	private const byte BFOXFIRES		= 0x2;
	private const byte BFINALES			= 0x4;
	private const byte BFLOWERINGS		= 0x8;
	private const byte BENEMIES			= 0x10;
	private const byte BTIME			= 0x20;
	
	private int m_TotalConsumables;
	private int m_FlowerocketsScore;
	private int m_FinalesScore;
	private int m_FloweringsScore;
	private int m_FoxfireScore;
	private int m_EnemiesScore;
	private int m_FoxfireCollected;
	private float m_TimeElapsed;

	private int m_FlowerocketsDetonated;

	public SummaryData()
	{
		m_FlowerocketsScore = m_FoxfireScore = m_FinalesScore = m_FloweringsScore = m_EnemiesScore = m_FoxfireCollected = m_FlowerocketsDetonated = 0;
		m_TimeElapsed = 0f;
	}

	public int TotalConsumables
	{
		get
		{
			return m_TotalConsumables;
		}
		set
		{
			m_TotalConsumables = value;
		}
	}

	public int FlowerocketsScore
	{
		get
		{
			return m_FlowerocketsScore;
		}
		set
		{
			m_FlowerocketsScore = Mathf.Max(0, value);
		}
	}

	public int FinalesScore
	{
		get
		{
			return m_FinalesScore;
		}
		set
		{
			m_FinalesScore = Mathf.Max(0, value);
		}
	}

	public int FloweringsScore
	{
		get
		{		 
			return m_FloweringsScore;
		}
		set
		{
			m_FloweringsScore = Mathf.Max(0, value);
		}
	}

	public int FoxfireScore
	{
		get
		{
			return m_FoxfireScore;
		}
		set
		{
			m_FoxfireScore = Mathf.Max(0, value);
		}
	}

	public int EnemiesScore
	{
		get
		{
			return m_EnemiesScore;
		}
		set
		{
			m_EnemiesScore = Mathf.Max(0, value);
		}
	}

	public int FoxfireCollected
	{
		get
		{
			return m_FoxfireCollected;
		}
		set
		{
			m_FoxfireCollected = Mathf.Max(0, value);
		}
	}

	public float TimeElapsed
	{
		get
		{
			return m_TimeElapsed;
		}
		set
		{
			m_TimeElapsed = Mathf.Max(0f, value);
		}
	}

	public int TimeScore
	{
		get
		{
			// The cast truncates the elapsed time before the multiply, so a partial second costs
			// nothing.
			return (int)m_TimeElapsed * SCORE_DEDUCTION_PER_SECOND;
		}
	}

	public int Score
	{
		get
		{
			// TotalConsumables and FoxfireCollected are not part of the total.
			return m_FlowerocketsScore + m_FoxfireScore + m_FinalesScore + m_FloweringsScore + m_EnemiesScore + TimeScore;
		}
	}

	//---------------------------------------------------------------------------------------
	// Enough stuff to restore some high-level achievement data
	//---------------------------------------------------------------------------------------
	public int FlowerocketsDetonated
	{
		get
		{
			return m_FlowerocketsDetonated;
		}
		set
		{
			m_FlowerocketsDetonated = Mathf.Max(0,value);
		}
	}


	private int m_NonZeroScores = -1;
	public int NonZeroScores
	{
		get
		{
			// The negative sentinel means not yet computed; once it is set, later score changes
			// leave the count unchanged.
			if( m_NonZeroScores < 0 )
			{
				m_NonZeroScores = 3; //Flowerocket + Foxfire + Time
				m_NonZeroScores += (m_FinalesScore > 0)?1:0;
				m_NonZeroScores += (m_FloweringsScore > 0)?1:0;
				m_NonZeroScores += (m_EnemiesScore > 0)?1:0;
			}
			return m_NonZeroScores;
		}
	}

	/// <summary>
	/// The order is rockets and foxfire, then finales, flowerings and enemies only when above zero,
	/// then time and the total, so the length is NonZeroScores plus one.
	/// </summary>
	public int[] ToArray()
	{
		System.Collections.Generic.List<int> scores = new System.Collections.Generic.List<int>();
		scores.Add(m_FlowerocketsScore);
		scores.Add(m_FoxfireScore);
		if( m_FinalesScore > 0 ) { scores.Add(m_FinalesScore); }
		if( m_FloweringsScore > 0 ) { scores.Add(m_FloweringsScore); }
		if( m_EnemiesScore > 0 ) { scores.Add(m_EnemiesScore); }
		scores.Add(this.TimeScore);
		scores.Add(this.Score);
		return scores.ToArray();
	}

	private int m_Bitfield = -1;
	public int Bitfield
	{
		get
		{
			if( m_Bitfield < 0 )
			{
				// Example: finales and flowerings above zero with enemies at zero gives
				// 0x1|0x2|0x20|0x4|0x8 = 47.
				int bitfield = (BFLOWEROCKETS|BFOXFIRES|BTIME);
				if( m_FinalesScore > 0 ) { bitfield |= BFINALES; }
				if( m_FloweringsScore > 0 ) { bitfield |= BFLOWERINGS; }
				if( m_EnemiesScore > 0 ) { bitfield |= BENEMIES; }
				m_Bitfield = bitfield;
			}
			return m_Bitfield;
		}
	}
}
