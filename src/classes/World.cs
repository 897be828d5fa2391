/*
 * Owns the ordered stages of one world, marks chosen indices as secret stages when it is built,
 * and answers completion, unlock and gold queries over them. It stores all stages in one
 * PlayerPrefsX int array per world: a status and high score pair for each stage, followed by the
 * aggregate score, so n stages take 2n + 1 ints. LoadData reads that array back through
 * Stage.SetData, and SaveAll and SaveChanged write it. UpdateAggregate keeps the aggregate at the
 * highest sum of stage high scores seen so far and reports it to the leaderboard.
 */
using UnityEngine;
using System.Collections.Generic;
using LiftOff;
using Defs = LiftOff.Defs;

public class World {

	private const int MAX_SECRET_STAGES_PER_WORLD = 2;

	private int m_WorldIndex;
	private string m_WorldName = string.Empty;
	private int m_NumSecretStages;
	/// <summary>
	/// Symbols for the first and second secret stage, in order; MAX_SECRET_STAGES_PER_WORLD matches
	/// this length.
	/// </summary>
	private string[] m_SecretLabels = { "?", "!" };
	private int m_AggregateScore;
	private int m_NumStages;
	private readonly List<Stage> m_Stages;

	public int WorldIndex { get { return m_WorldIndex; } }
	public int WorldNumber { get { return m_WorldIndex + 1; } }
	public int NumSecretStages { get { return m_NumSecretStages; } }
	public int NumNormalStages { get { return m_NumStages - m_NumSecretStages; } }
	public string WorldName { get { return m_WorldName; } }
	public int AggregateScore { get { return m_AggregateScore; } }
	public string DisplayName { get { return m_WorldName; } }

	public int NumStages { get { return m_NumStages; } }
	public int NumStagesToDisplay {
		get {
			// Normal stages plus the secret stages already unlocked: 6 stages with 2 secrets, 1 of
			// them unlocked, gives 4 + 1 = 5.
			int num_stages = NumStages - NumSecretStages;
			
			int numUnlockedSecrets = 0;
			
			if (NumSecretStages > 0) {
				numUnlockedSecrets = Stages.FindAll(s => s.DefaultStatus == Defs.StageStatus.SECRET && s.Unlocked).Count;
			}
			
			return num_stages + numUnlockedSecrets;
		}
	}
	public List<Stage> Stages { get { return m_Stages; } } 
	public Stage FirstStage { get { return m_Stages[0]; } }
	public Stage LastStage { get { return m_Stages[m_Stages.Count -1]; } }
	public Stage LastStageWithoutSecret {
		get {
			// Scans from the end and skips stages whose default is SECRET; returns null when every
			// stage is one.
			for (int i = m_Stages.Count - 1; i >= 0; i--) {
				Stage stage = m_Stages[i];
				if (stage.DefaultStatus != Defs.StageStatus.SECRET) {
					return stage;
				}
			}
			return null;
		}
	}

	public bool CheckSecretsUnlocked {
		get {
			bool ok = false;
			for (int i = 0; i < m_Stages.Count && !ok; i++) {
				Stage stage = m_Stages[i];
				// True as soon as any secret-default stage has moved past both LOCKED and SECRET.
				if (stage.DefaultStatus == Defs.StageStatus.SECRET &&
				    stage.Status != Defs.StageStatus.LOCKED &&
				    stage.Status != Defs.StageStatus.SECRET) {
					ok = true;
				}
			}
			return ok;
		}
	}

	public bool CheckCompleted() {
		return CheckCompleted(false);
	}

	public bool CheckCompleted(bool includeSecret) {
		for (int i = 0; i < m_Stages.Count; i++)
		{
			Stage stage = m_Stages[i];

			// A stage counts as unfinished only while LOCKED or UNLOCKED; any other status counts
			// as done. Secret-default stages are checked only when includeSecret is set, and a
			// world with no stages counts as completed.
			if (stage.Status == Defs.StageStatus.LOCKED || stage.Status == Defs.StageStatus.UNLOCKED) {
				if (stage.DefaultStatus == Defs.StageStatus.SECRET) {
					if (includeSecret) {
						return false;
					}
				}
				else {
					return false;
				}
			}
		}

		return true;
	}

	public bool CheckUnlocked(bool includeSecret = false) {
		for (int i = 0; i < m_Stages.Count; i++) {
			Stage stage = m_Stages[i];
			// Only LOCKED fails here, so a secret stage that still has status SECRET counts as
			// unlocked.
			if (stage.Status == Defs.StageStatus.LOCKED) {
				if (stage.DefaultStatus == Defs.StageStatus.SECRET) {
					if (includeSecret) {
						return false;
					}
				}
				else {
					return false;
				}
			}
		}

		return true;
	}

	public bool CheckTripleGold(bool includeSecret) {
		for (int i = 0; i < m_Stages.Count; i++)
		{
			Stage stage = m_Stages[i];
			
			//are we including secret stages
			if (stage.DefaultStatus == Defs.StageStatus.SECRET && includeSecret && 
			    stage.Status != Defs.StageStatus.GOLD) {
				return false;
			}
			
			// Every stage whose default is not SECRET must be GOLD; secret-default stages must
			// also be GOLD when includeSecret is set.
			if (stage.DefaultStatus != Defs.StageStatus.SECRET && stage.Status != Defs.StageStatus.GOLD) {
				return false;
			}
		}
		
		return true;
	}

	public bool Unlocked { get { return (FirstStage.Status >= Defs.StageStatus.UNLOCKED); } }

	public World(int worldNumber, string worldName, int numStages, int[] hiddenStages) {
		m_WorldIndex = worldNumber;
		m_WorldName = worldName;
		m_NumStages = numStages;
		m_NumSecretStages = hiddenStages.Length;
		m_Stages = new List<Stage>(m_NumStages);

		int stageIndex = 0, hiddenIndex = 0;
		for (; stageIndex < m_NumStages; stageIndex++) {
			Stage stage = new Stage(this, m_WorldIndex, stageIndex);
			// Relies on hiddenStages being ascending: hiddenIndex advances only when the current
			// stage index equals the next hidden entry. With 5 stages and {2, 4}, stage 2 gets "?"
			// and stage 4 gets "!". Entries beyond the second are still counted in
			// m_NumSecretStages but are not made secret.
			if (hiddenIndex < hiddenStages.Length && stageIndex == hiddenStages[hiddenIndex]) {
				if (hiddenIndex < MAX_SECRET_STAGES_PER_WORLD) {
					stage.SetSecret(m_SecretLabels[hiddenIndex]);
					stage.Status = Defs.StageStatus.SECRET;
				}
				hiddenIndex++;
			}
			m_Stages.Add(stage);
		}
	}

	public void ResetData() {
		m_Stages.ForEach(s => s.ResetData());
		PlayerPrefs.DeleteKey(Defs.SaveKeys.kWorldData(m_WorldIndex));
	}

	public bool LoadData() {
		bool sequenceBroken = false;
		int[] data = PlayerPrefsX.GetIntArray(Defs.SaveKeys.kWorldData(m_WorldIndex));

		if (data != null) {
			// Pairs are read as [status, score]: with 5 stages the array holds 11 ints and the
			// aggregate is at index 10. (Length - 1) * 0.5 gives the stage count as the loop
			// bound.
			if (data.Length == m_NumStages * 2 + 1) {
				for (int i = 0; i < (data.Length - 1) * 0.5f; i++) {
					m_Stages[i].SetData(data[i * 2], data[i * 2 + 1]);
				}
				m_AggregateScore = data[data.Length - 1];
			}
			else {
				//there was a nonzero length present but the data was corrupt
				if (data.Length != 0)
				{
					// if the data is corrupt, just keep the locked status
				}
				// A missing array or one of the wrong length leaves every stage and the aggregate
				// as they were before the call.
				return false;
			}
		}
		else {
			return false;
		}

		return sequenceBroken;
	}

	public void SaveAll() {
		int[] data = new int[m_NumStages * 2 + 1];

		for (int i = 0; i < m_Stages.Count; i++) {
			Stage stage = m_Stages[i];

			// Save the default status if the stage is locked and is the default value (not unlocked
			// and the stage is not a secret stage)
			if (stage.Locked && stage.DefaultStatus <= Defs.StageStatus.SECRET) {
				data[i * 2] = ((int)stage.DefaultStatus);
			}
			else {
				data[i * 2] = ((int)stage.Status);
			}
			data[i * 2 + 1] = (stage.HighScore);
		}
		data[data.Length - 1] = m_AggregateScore;
		PlayerPrefsX.SetIntArray(Defs.SaveKeys.kWorldData(m_WorldIndex), data);
	}

	public void SaveChanged(int index, bool scoreChanged, bool statusChanged)
	{
		if (!scoreChanged && !statusChanged) {
			return;
		}
		int[] data = null;
		
		data = PlayerPrefsX.GetIntArray(Defs.SaveKeys.kWorldData(m_WorldIndex));
		
		// When the stored array has the expected length, only the changed stage's slots are
		// rewritten. A score change also recomputes the aggregate, which reports to the
		// leaderboard. index must lie within 0 and NumStages - 1.
		if (data != null && data.Length == m_NumStages * 2 + 1) {//just update what's necessary
			if (scoreChanged) {
				data[index * 2 + 1] = (m_Stages[index].HighScore);
				UpdateAggregate();
				data[data.Length - 1] = (m_AggregateScore);
			}
			if (statusChanged) {
				data[index * 2] = ((int)m_Stages[index].Status);
			}
		}
		else {//no data exists so save all
			// Rebuilding writes each stage's current Status with no default-status substitution,
			// unlike SaveAll.
			data = new int[m_NumStages * 2 + 1];
			for (int i = 0; i < m_Stages.Count; i++) {
				data[i * 2] = ((int)m_Stages[i].Status);
				data[i * 2 + 1] = (m_Stages[i].HighScore);
			}
			data[data.Length - 1] = m_AggregateScore;
		}
		PlayerPrefsX.SetIntArray(Defs.SaveKeys.kWorldData(m_WorldIndex), data);
	}

	public void UpdateAggregate() {
		int newAggregate = 0;
		// Sums every stage's high score, including -1 values left by ResetData. The aggregate only
		// rises: with 900 stored and a new sum of 800 it stays 900.
		m_Stages.ForEach(stg => newAggregate += stg.HighScore);
		if (newAggregate > m_AggregateScore) {
			m_AggregateScore = newAggregate;
		}
		else {
			//what should happen if our aggregate score goes down due to a M-rule violation
			//are we just going to allow this to mean that we can unlock a new world of stages
			//again. This is bad as hell.
			//stages can't be locked -> unlocked -> locked again, so we don't need to change anything
		}
		// Reports on every call, even when the aggregate did not change.
		NativeExtern.Leaderboard_Report(m_WorldIndex, m_AggregateScore);
	}

	public bool TryUnlockSpecial(Stage s) {
		// Returns false and changes nothing; Stage.TryUnlockSpecial calls this.
		return false;
	}
}
