/*
 * Tracks one stage of a World: its indices, its letter id, its display label, its status and its
 * high score. Status starts LOCKED, can be given a SECRET or TOPSECRET default along with a symbol
 * label, and is restored from saved ints by SetData or reset to the default by ResetData.
 * SaveComplete records a finished run. It raises status and score only upward, works out a flat
 * stage index for social high-score lists and stores those lists, then has the owning World
 * recompute its aggregate and save. Last, it checks the achievements for world completion and gold
 * medals.
 */
using UnityEngine;
using System;
using LiftOff;
using Defs = LiftOff.Defs;
using Achievements = LiftOff.Achievements;

public class Stage {

	private readonly World m_WorldRef;
	private int m_WorldIndex;
	private int m_StageIndex;
	private int m_HighScore;
	private char m_Stage;

	private string m_Symbol = string.Empty;

	public Stage(World worldRef, int worldIndex, int stageIndex) {
		m_WorldRef = worldRef;
		m_WorldIndex = worldIndex;
		m_StageIndex = stageIndex;
		// Letter id from the index: stageIndex 2 gives 'c', which Id joins to the world number, as
		// in "1c".
		m_Stage = (char)('a' + stageIndex);
	}

	public World WorldRef {get { return m_WorldRef; } }

	private Defs.StageStatus m_DefaultStatus = Defs.StageStatus.LOCKED;
	public Defs.StageStatus DefaultStatus { get { return m_DefaultStatus; } }

	public void SetSecret(string label) {
		m_DefaultStatus = Defs.StageStatus.SECRET;
		m_Symbol = label;
	}

	public void SetCredits(string label) {
		m_DefaultStatus = Defs.StageStatus.TOPSECRET;
		m_Symbol = label;
	}

	public void TryUnlockSpecial() {
		m_WorldRef.TryUnlockSpecial(this);
	}

	public int WorldNumber { get { return m_WorldIndex + 1; } }
	public int WorldIndex { get { return m_WorldIndex; } }
	public int StageIndex { get { return m_StageIndex; } }
	public int HighScore {
		get {
			return m_HighScore;
		}
		set {
			// Only ever raises the score: with 300 stored, assigning 200 leaves 300. ResetData and
			// SetData write the field directly and bypass this rule.
			m_HighScore = Mathf.Max(m_HighScore, value);
		}
	}

	private Defs.StageStatus m_Status = Defs.StageStatus.LOCKED;
	public Defs.StageStatus Status {
		get {
			return m_Status;
		}
		set {
			m_Status = value;
		}
	}

	/// <summary>
	/// Locked and Secret depend on the enum's ordering: Locked covers every status below UNLOCKED,
	/// Secret every status at or below SECRET.
	/// </summary>
	public bool Locked { get { return m_Status < Defs.StageStatus.UNLOCKED; } }
	public bool Secret { get { return m_Status <= Defs.StageStatus.SECRET; } }
	public bool Unlocked { get { return !Locked; } }

	public void Unlock() {
		// Statuses that are neither locked nor secret, such as GOLD, are left as they are, so
		// unlocking never lowers progress.
		if (Locked ||
			Secret) {
			m_Status = Defs.StageStatus.UNLOCKED;
		}
	}

	public string Label {
		get {
			// Stages whose default status is at or below SECRET show their symbol, as in "1-?";
			// others show the 1-based position, so world index 0, stage index 2 gives "1-3".
			if (m_DefaultStatus <= Defs.StageStatus.SECRET)
			{
				return WorldNumber + "-" + m_Symbol;
			}
			else {
				return WorldNumber + "-" + (m_StageIndex + 1);
			}
		}
	}

	public string Id {
		get {
			return WorldNumber + string.Empty + m_Stage;
		}
	}

	public void SaveComplete(Defs.StageStatus st, int score) {

		// A result ranking below the current status changes nothing here. Status is only raised
		// when the score also ties or beats the stored high score.
		if (st >= m_Status) {
			bool goldAchieved = false;
			if (st == Defs.StageStatus.GOLD && m_Status != st) {
				goldAchieved = true;
			}

			if (score >= m_HighScore) {
				// The first clear, starting from a high score of 0 or -1, does not count as
				// beating a previous score.
				if (m_HighScore > 0) {
					AchievementsManager.instance.TryUnlockAchievement(score, Achievements.ACID.A001_NewHighScore); //we only want to beat a previous highscore
				}
				m_Status = st;
				m_HighScore = score;
				
				/////HIGH SCORE
				int sID = 0, pos = 0;
				bool ok = false;
				// Walks every stage of every world in order, counting pos across worlds, so sID
				// becomes the flat index of the first stage whose label matches. With 5 stages in
				// the first world, "2-2" gets sID 6. Once ok is set, the inner FindAll of each
				// later world returns nothing.
				GameManager.instance.GlobalGameData.Worlds.FindAll(w => !ok).ForEach(w =>
				                                                                     {
					w.Stages.FindAll(s => !ok).ForEach(stN =>
					                                   {
						if (stN.Label.Equals(Label)) {
							sID = pos;
							ok = true;
							if (GameManager.instance.current_stage != null) {
								if (GameManager.instance.current_stage.Totals.Score > stN.HighScore)
									stN.HighScore = GameManager.instance.current_stage.Totals.Score;
							}
						}
						pos++;
					}
					                                   );
				}
				                                                                     );
				
				// The index is added to each list only if it is not already there, and both lists
				// are then written out as int arrays.
				if (!SocialData.instance.SelectedFBHighscoresIndices.Contains(sID))
					SocialData.instance.SelectedFBHighscoresIndices.Add(sID);
				SocialData.instance.PurchaseFacebook(1, sID);
				
				if (!SocialData.instance.SelectedTWHighscoresIndices.Contains(sID))
					SocialData.instance.SelectedTWHighscoresIndices.Add(sID);
				
				PlayerPrefsX.SetIntArray("LFT_FB_HIGHSCORES", Util.ToArray<int>(SocialData.instance.m_SelectedFBHighscoresIndices));
				PlayerPrefsX.SetIntArray("LFT_TW_HIGHSCORES", Util.ToArray<int>(SocialData.instance.m_SelectedTWHighscoresIndices));

			}



			// These run on every accepted result, even when the score did not beat the high score.
			m_WorldRef.UpdateAggregate();
			m_WorldRef.SaveAll();

			if (goldAchieved) {
				AchievementsManager.instance.GoldMedalAchievementCheck(GameManager.instance.GlobalGameData.GoldCount());
			}
		}

		// World completion is checked after every call, whatever the result; only world indices 0
		// and 2 have achievements tied to it.
		if (GameManager.instance.GlobalGameData.Worlds[m_WorldIndex].CheckCompleted()) {
			if (m_WorldIndex == 0 && 
			    !AchievementsManager.instance.IsAchievementUnlocked(Achievements.ACID.A008_EndOfTheBeginning)) {
				AchievementsManager.instance.TryUnlockAchievement(Achievements.ACID.A008_EndOfTheBeginning);
			}
			else if (m_WorldIndex == 2 && 
			         !AchievementsManager.instance.IsAchievementUnlocked(Achievements.ACID.A009_SaveTheVillage)){
				AchievementsManager.instance.TryUnlockAchievement(Achievements.ACID.A009_SaveTheVillage);
			}
		}
		if (GameManager.instance.GlobalGameData.MaxWorldsUnlocked >= AchievementsManager.A005_MINIMUM_UNLOCKED_WORLD_INDEX_BEFORE_VALID) {
			if (!AchievementsManager.instance.IsAchievementUnlocked(Achievements.ACID.A004_HardcoreHero)) {
				if (GameManager.instance.GlobalGameData.CheckTripleGolds()) {
					AchievementsManager.instance.TryUnlockAchievement(Achievements.ACID.A004_HardcoreHero);
				}
			}
		}
	}

	public void ResetData() {
		m_Status = m_DefaultStatus;
		m_HighScore = -1;
	}

	public void SetData(int status, int score) {
		// Saved statuses from SECRET through GOLD are taken as they are, except that a saved
		// LOCKED on a stage whose default is SECRET comes back as SECRET. Any value outside that
		// range falls back to the default status.
		if (status >= (int)Defs.StageStatus.SECRET &&
			status <= (int)Defs.StageStatus.GOLD) {
			if (status == (int)Defs.StageStatus.LOCKED &&
				m_DefaultStatus == Defs.StageStatus.SECRET) {
				m_Status = Defs.StageStatus.SECRET;
			}
			else {
				m_Status = (Defs.StageStatus)status;
			}
		}
		else {
			m_Status = m_DefaultStatus;
		}

		// Stored as is, bypassing the max rule of HighScore, so a saved -1 is restored as -1.
		m_HighScore = score;
	}
}
