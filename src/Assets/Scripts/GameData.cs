/*
 * Holds six-row world tables, builds one World per available world and loads their saved state,
 * falling back to opening the first stage. Stages are named by a 1-based world number plus a
 * letter, such as "3c". GetStage and the GetNextStage chain turn those names into Stage objects;
 * moving forward also unlocks following stages, next worlds and the highest-world index as side
 * effects. That index lives in a field mirrored in the LFT_MAX_UNLOCKED_WORLD key, while each
 * World saves its own stages through SaveAll.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LiftOff.Defs;

public class GameData{
	
	#region Members
	public static readonly string [] DummyIslandPrefabPaths = {"Dummy Islands/island_w1",
																"Dummy Islands/island_w2",
																"Dummy Islands/island_w3",
																"Dummy Islands/island_w4",
																"Dummy Islands/island_w5",
                                                                "Dummy Islands/island_w6"};
	public const int CREDITS_WORLD_INDEX = -1;
	public const int CREDITS_STAGE_INDEX = -1;

	private const int MAX_WORLDS = 5;
	private const int MAX_WORLDS_WITH_DLC = 6;
	
	//Editable
	readonly int[][] m_HiddenStages = new int[][]{new int[]{8,9},			//Default at One & Two
												  new int[]{10,11},			//Three & Four
												  new int[]{12,13},			//Five & Six
												  new int[]{14,15},			//Seven & Eight
												  new int[]{15,16},			//Nine & Ten
                                                  new int[]{6,7}};			//One & Two

	/// <summary>
	/// Stage count per world index; GetNextStage also uses it to tell when the next stage falls
	/// into the next world.
	/// </summary>
	readonly int[] m_NumStagesPerWorld = new int[]{10,
													12,
													14,
													16,
													17,
                                                    8};
													
	/// <summary>
	/// Returned unchanged by UnlockablePerWorldCompletion, one row per world index.
	/// </summary>
	readonly int[][] m_UnlockablePerWorldCompletion = new int[][]{new int[]{11,1005,2011,3011,4007,5004,6005,7004},	//run the one index version of this to get the results
																  new int[]{17,1007,2017,3017,4011,5006,6007,7006}, 
																  new int[]{22,1009,2023,3022,4014,5008,6009,7008}, 
																  new int[]{27,1011,2029,3027,4017,5010,6011,7009}, 
																  new int[]{32,1012,2035,3031,4020,5011,6013,7010},
                                                                  new int[]{37,1013,2047,3034,4022,5011,6021,7010}};
	
	readonly int[][] m_FreeItemsPerWorldCompletion = new int[][]{new int[]{1003,2006,3008},	//keep these all ascending to save user side sorting
																 new int[]{12,2012,4011}, 
																 new int[]{18,2018,6008}, 
																 new int[]{23,2024,3023}, 
                                                                 new int[]{32,2030,4020},
                                                                 new int[]{37,2036,6014}};
	
	/// <summary>
	/// Passed to each World as its name.
	/// </summary>
	readonly string[] m_WorldNames = new string[]{"ID_LS1",	//ID_LS1
                                                  "ID_LS2",	//ID_LS2
                                                  "ID_LS3",	//ID_LS3
                                                  "ID_LS4",	//ID_LS4
                                                  "ID_LS5", //ID_LS5
                                                  "ID_LS6"  //ID_LS6
													 };

	#endregion
	
	#region Props
    public int[][] FreeItemsPerWorldCompletion
    {
		get{return m_FreeItemsPerWorldCompletion;}
	}
    /// <summary>
    /// Chooses 5 or 6 worlds from the build's scene count: 75 scenes or fewer give 5, more give 6.
    /// Every per-world table has six rows, so either count stays inside them.
    /// </summary>
    public static int MaxWorlds
    {
        get
        {
            if (Application.levelCount <= 75)//base amount of scenes
                return 5;
            return 6;
        }
    }

	public int[][] UnlockablePerWorldCompletion
    {
		get{return m_UnlockablePerWorldCompletion;}
	}

    int m_MaxUnlockedWorldIndex;
    public int MaxWorldsUnlocked
    {
        get { return m_MaxUnlockedWorldIndex; }
    }
	/// <summary>
	/// Both overloads set the field and write the key at once.
	/// </summary>
	private void SetCurrentMaxUnlockedWorlds(World w)
    {
        m_MaxUnlockedWorldIndex = w.WorldIndex;
        PlayerPrefs.SetInt("LFT_MAX_UNLOCKED_WORLD", m_MaxUnlockedWorldIndex);
    }
    private void SetCurrentMaxUnlockedWorlds(int worldIndex)
    {
        m_MaxUnlockedWorldIndex = worldIndex;
        PlayerPrefs.SetInt("LFT_MAX_UNLOCKED_WORLD", m_MaxUnlockedWorldIndex);
    }
	#endregion
	
	/// <summary>
	/// Field initialisers run before the constructor body, so the world count is fixed when
	/// GameData is created.
	/// </summary>
	int m_NumWorlds = GameData.MaxWorlds;

	private readonly List<World> m_Worlds;
	
	public GameData(){
		m_Worlds = new List<World>(m_NumWorlds);
		
		// World i takes row i of the name, stage-count and hidden-stage tables.
		for(int i = 0; i < m_NumWorlds; i++){
			m_Worlds.Add(new World(i,
			                       m_WorldNames[i],
			                       m_NumStagesPerWorld[i],
			                       m_HiddenStages[i]));
		}
		
		// LoadData is true when any world found saved data, so only a run with nothing saved gets
		// the default unlock.
		if(!LoadData())
        {
			LoadDefaultGameData();
        }

        m_MaxUnlockedWorldIndex = PlayerPrefs.GetInt("LFT_MAX_UNLOCKED_WORLD", 0);
	}
	
	#region Determine Stage/World Status & Unlocks
	/// <summary>
	/// Splits a trimmed name into the number before its last character and that character,
	/// lower-cased: "12B" gives world 12 and stage 'b'. An empty name, or one whose prefix is not
	/// an integer such as "b", returns false.
	/// </summary>
	public bool GetComponents(string name, ref int world, ref char stage){
		name = name.Trim();
		if(!String.IsNullOrEmpty(name)){
			var matchThing = name.Substring(name.Length-1,1);
			var matchThing2 = name.Substring(0,name.Length-1);
			if(Char.TryParse(matchThing,out stage) && int.TryParse(matchThing2, out world)){
				stage = Char.ToLower(stage);
				return true;
			}
		} 
		
		return false;
	}
	
	/// <summary>
	/// WorldNumber is 1-based, hence the minus one.
	/// </summary>
	public World GetWorld(Stage stage){
		return m_Worlds[stage.WorldNumber-1];
	}
	
	public Stage GetStage(string stageName){
		
		int world = -1;
		char stage = '\0';
		
		if(GetComponents(stageName,ref world, ref stage)){
			
			int stageIndex = stage - 'a';
			
			// "3c" becomes world index 2 and stage index 2 ('c' - 'a').
			world--;
			
			// A world outside the list or a stage index at or past NumStages gives null.
			if(world >= 0 && world < m_NumWorlds && stageIndex < m_Worlds[world].NumStages){
				return m_Worlds[world].Stages[stageIndex];
			}
		}
	
		return null;
	}
	
	/// <summary>
	/// These overloads all lead to the four-argument version, dropping the flags they don't return
	/// and skipping secret stages unless asked.
	/// </summary>
	public Stage GetNextStage(Stage s){
		bool blank;
		return GetNextStage(s.Id,out blank);
	}

    public Stage GetNextStage(Stage s, out bool isNextWorld)
    {
        return GetNextStage(s.Id, out isNextWorld);
    }

    public Stage GetNextStage(string stageName, out bool isNextWorld)
    {
        return GetNextStage(stageName, false, out isNextWorld);
    }
    public Stage GetNextStage(string stageName, bool includeSecret, out bool isNextWorld)
    {
        bool blank;
        return GetNextStage(stageName, includeSecret, out isNextWorld, out blank);
    }

    /// <summary>
    /// Finds the stage after stageName, unlocking as it goes. isNextWorld is true only when the
    /// result is the next world's first stage. newWorldUnlocked is true only when that stage was
    /// locked before this call. Null comes back for an unparsable name, the end of the last world,
    /// or a next stage without a scene.
    /// </summary>
    public Stage GetNextStage(string stageName, bool includeSecret, out bool isNextWorld, out bool newWorldUnlocked)
    {
        int world = -1;
        char stage = '\0';
        newWorldUnlocked = false;
        if (!GetComponents(stageName, ref world, ref stage))
        {
            isNextWorld = newWorldUnlocked = false;
            return null;
        }

        int currentStageIndex = stage - 'a';
        int nextStageIndex = currentStageIndex + 1;

        // World 1 has 10 stages, so "1j" is index 9 and next index 10 crosses into world index 1.
        if (nextStageIndex >= m_NumStagesPerWorld[world - 1])
        {//if the next stage is in the next world
            // world is still the 1-based number, so m_Worlds[world] is the following world,
            // present whenever world is below the count.
            if (world < m_NumWorlds)
            {//if there is a next world
                //unlock the next world and make sure it's saved
                if (m_Worlds[world].FirstStage.Locked)//only do this on the first time we unlock the world
                {
                    m_Worlds[world].FirstStage.Unlock();
                    newWorldUnlocked = true;
                    m_Worlds[world].SaveAll();
                }
                else
                {
                    newWorldUnlocked = false;
                }
                //registering furthest player has progressed in worlds is important for using things like premium currency (also the only used currently)
                //will be useful down the line if we want to define certain things as "Only available in world ___"
                if (m_Worlds[world].WorldIndex > m_MaxUnlockedWorldIndex)
                    SetCurrentMaxUnlockedWorlds(m_Worlds[world]);//check above, if this worlds index is higher than the currently stored "MaxWorldIndex", then save that one

                isNextWorld = true;
                GameManager.instance.LastViewedPage = m_Worlds[world].WorldIndex;//the nextworld is what will be added to the last viewed page, since the innermost loop (to get to here) does the same
                return m_Worlds[world].FirstStage;
            }
            else
            {
                isNextWorld = newWorldUnlocked = false;
                return null;
            }
        }


        // Rebuilt with the 1-based number: world 1 and index 3 give "1d".
        string nextStageName = string.Format("{0}{1}", world, (char)('a' + nextStageIndex));
        //get the world
        Stage nextStage = GameManager.instance.GlobalGameData.GetStage(nextStageName);
        if (nextStage != null)//should never hit unless no stage defined
        {
            // Reaching a stage that starts LOCKED also opens the next world's first stage and
            // raises the stored index if needed; from the last world there is no next world.
            if (nextStage.DefaultStatus == StageStatus.LOCKED && nextStage.WorldIndex < (m_Worlds.Count - 1))
            {//if the stage default status is locked, but NOT THE LAST WORLD, Unlock the next world
                World nextWorld = m_Worlds[nextStage.WorldIndex + 1];
                if (nextWorld != null && !(nextWorld.Unlocked))
                {
                    nextWorld.FirstStage.Unlock();
                    nextWorld.SaveAll();
                    if (nextWorld.WorldIndex > this.MaxWorldsUnlocked)
                        SetCurrentMaxUnlockedWorlds(nextWorld.WorldIndex);//check above, if this worlds index is higher than the currently stored "MaxWorldIndex", then save that one
                }                
            }
            // Secret stages are passed over by recursing from their name; includeSecret stays
            // false, so a run of secrets is skipped until a normal stage or the world's end.
            if (nextStage.Secret && !includeSecret)//not static, so we can recurse
                return GetNextStage(nextStageName, includeSecret, out isNextWorld, out newWorldUnlocked);
            
            
            // A negative scene index yields null, though any world unlocked above stays unlocked.
            int sceneIndex = GameManager.instance.StageToSceneIndex(nextStage.Id);
            
            if( sceneIndex >= 0){
                // Asking for the next stage also opens it and saves its world.
                if (nextStage.Locked)
                    {
                    nextStage.Unlock();
                    nextStage.WorldRef.SaveAll();
	            }
                isNextWorld = false;
                newWorldUnlocked = false;
                return nextStage;
			}else{
                newWorldUnlocked = false;
                isNextWorld = false;
                return null;
            }
        }
        else
        {
            newWorldUnlocked = isNextWorld = false;
            return null;
        }
    }
	
	/// <summary>
	/// An ordinary stage opens the world's first secret stage once every non-secret stage has gold.
	/// A stage that starts LOCKED needs at least bronze and a non-null next stage first.
	/// </summary>
	public void UnlockSecret(Stage stage){
		World world = m_Worlds[stage.WorldNumber-1];
        if (stage.DefaultStatus != StageStatus.LOCKED)
        {
            bool canOpen = true;
            for (int s = 0; s < world.Stages.Count; s++)
            {
                Stage w = world.Stages[s];
                if (w != null && !(w.Secret) && w.Status != StageStatus.GOLD)
                {
                    canOpen = false;
                    break;
                }
            }


            if(canOpen){
                // FindIndex gives -1 when the world has no secret stage; the check below then does
                // nothing.
                int index = world.Stages.FindIndex(delegate(Stage s){
                    return s.Secret;
                });
                if (index >= 0)
                {
                    world.Stages[index].Unlock();
                    world.SaveAll();
                }
            }
        }
        else
        {
            if (stage.Status < StageStatus.BRONZE)
                return;
			bool nextWorld = false;
			// This call unlocks the next stage, and possibly the next world, like any GetNextStage
			// call.
			Stage nextStage = GetNextStage(stage.Id, true, out nextWorld);//pass in include secret so we DO actually get it
			if (nextStage != null)
			{                
                int index = world.Stages.FindIndex(delegate (Stage s)
                {
                    return s.Secret;
                });
                if (index >= 0)//should always be okay since we also check secrets to GetNextStage
                {
                    world.Stages[index].Unlock();
                    world.SaveAll();
                }
			}
        }
	}
	#endregion
	
	#region Data Reading
	/// <summary>
	/// Sums gold over every world; GoldCount(int) returns 0 for an index at or past the world
	/// count.
	/// </summary>
	public int GoldCount(){
		int gold = 0;
		m_Worlds.ForEach(delegate(World w) {
			gold += GoldCount(w);
		});
		
		return gold;
	}
	public int GoldCount(int worldIndex){
		int gold = 0;
		if(worldIndex < m_Worlds.Count){
			gold = GoldCount(m_Worlds[worldIndex]);
		}
		return gold;
	}
	public int GoldCount(World world){
		int gold = 0;
		
		world.Stages.ForEach(delegate(Stage s) {
            if (s.Status == StageStatus.GOLD)
                gold++;
        });
		
		return gold;
	}
	
	/// <summary>
	/// Stops at the first world that is not complete.
	/// </summary>
	public bool CheckCompleted(){
		bool completed = true;
		
		for(int i = 0; i < m_Worlds.Count && completed; i++){
			if(!CheckCompleted(m_Worlds[i]))
				return false;
		}
		
		return completed;
	}
	public bool CheckCompleted(World world){
		return world.CheckCompleted();
	}
	public bool CheckCompleted(int worldIndex){
		if(worldIndex < m_Worlds.Count){
			return CheckCompleted(m_Worlds[worldIndex]);
		}
		return false;
	}
	
	public bool CheckTripleGolds(){
        return CheckTripleGolds(m_MaxUnlockedWorldIndex, false);
	}
    /// <summary>
    /// Checks worlds 0 to maxWorld - 1: with the highest index at 2, worlds 0 and 1 are checked,
    /// world 2 is not.
    /// </summary>
    public bool CheckTripleGolds(int maxWorld, bool includeSecret)
    {
        //increasing limit to worlds up to current unlocked level, rather than all worlds. Since the top world levels aren't unlocked or reachable, don't count their missing threestars towards med count.
        for (int i = 0; i < maxWorld; i++)
        {
            if (!m_Worlds[i].CheckTripleGold(includeSecret))
                return false;
        }
		return true;
	}

	public bool TryUnlockSpecial(){
		if(GameData.CREDITS_WORLD_INDEX < 0 || GameData.CREDITS_STAGE_INDEX < 0)
			return false;
		for(int i = 0; i < GameData.CREDITS_WORLD_INDEX;i++){
			if(!m_Worlds[i].CheckUnlocked())
				return false;
		}        
        m_Worlds[GameData.CREDITS_WORLD_INDEX].Stages[GameData.CREDITS_STAGE_INDEX].Unlock();
        return true;
	}
	#endregion
	
	
	public int NumWorlds {
		get{
			return m_NumWorlds;
		}
	}

    public List<World> Worlds
    {
        get{
            return m_Worlds;
        }
    }
	public World FirstWorld{
		get{
			return m_Worlds[0];
		}
	}
	
	public World LastWorld{
		get{
			return m_Worlds[m_Worlds.Count-1];
		}
	}
	
	#region Save/Load
	/// <summary>
	/// The key is deleted and then written back as 0 by SetCurrentMaxUnlockedWorlds.
	/// </summary>
	public void ResetData(){
		m_Worlds.ForEach(delegate(World w) {
			w.ResetData();
			w.SaveAll();
		});

        PlayerPrefs.DeleteKey("LFT_MAX_UNLOCKED_WORLD");
        SetCurrentMaxUnlockedWorlds(0);
	}
	
	public void SaveAllData(){
        PlayerPrefs.SetInt("LFT_MAX_UNLOCKED_WORLD", m_MaxUnlockedWorldIndex);

		m_Worlds.ForEach(delegate(World w) {
			w.SaveAll();
		});
	}
	
	public bool LoadData(){
		var dataLoaded = false;
		m_Worlds.ForEach (delegate (World w) {
			if(w.LoadData())
				dataLoaded = true;
		});

		return dataLoaded;
	}
	
	/// <summary>
	/// Opens the first stage of the first world and saves it.
	/// </summary>
	public void LoadDefaultGameData(){
		FirstWorld.FirstStage.Unlock();
		FirstWorld.SaveAll();
	}
	#endregion
	#region Testing
	/// <summary>
	/// Opens locked stages in worlds 0 to upToIndex - 1 whose default is at least UNLOCKED, so
	/// stages that start LOCKED stay closed.
	/// </summary>
	public void CheatUnlockUpTo(int upToIndex)
    {
		for(int i = 0; i < upToIndex;i++){
			m_Worlds[i].Stages.ForEach(delegate(Stage s) {
				if(s.Locked && s.DefaultStatus >= StageStatus.UNLOCKED){
					s.Unlock();
				}
			});
		}
	}

    /// <summary>
    /// Same rule for one world's first NumNormalStages stages, then a save.
    /// </summary>
    public void CustomCheatCall(int world)
    {
        for (int s = 0; s < m_Worlds[world].NumNormalStages; s++)
        {
            if (m_Worlds[world].Stages[s].Locked && m_Worlds[world].Stages[s].DefaultStatus >= StageStatus.UNLOCKED)
            {
                m_Worlds[world].Stages[s].Unlock();
            }
        }
        m_Worlds[world].SaveAll();
    }

    public void CustomCheatMedalCall(int world)
    {
        // Stopping at NumNormalStages - 1 leaves the stage at that index as it was.
        for (int s = 0; s < m_Worlds[world].NumNormalStages - 1; s++)
        {
            if (m_Worlds[world].Stages[s].Unlocked)
            {
                m_Worlds[world].Stages[s].Status = StageStatus.GOLD;
            }
                
        }
        //not unlocking the secret stage on purpose            
        m_Worlds[world].SaveAll();
    }
	
	/// <summary>
	/// Sends every stage whose status equals type back to UNLOCKED. The full version covers all
	/// worlds and sets the highest index to MaxWorlds - 1; otherwise only the first world, with the
	/// index set to 1.
	/// </summary>
	public void CheatUnlock(StageStatus type){
        if (PlayerData.instance.FullVersion)
        {
            m_Worlds.ForEach(delegate(World w)
            {
                w.Stages.FindAll(delegate(Stage s)
                {
                    return s.Status == type;
                }).ForEach(delegate(Stage st)
                {
                    st.Status = StageStatus.UNLOCKED;
                });
                w.SaveAll();
            });
            SetCurrentMaxUnlockedWorlds(GameData.MaxWorlds - 1);            
        }
        else
        {
            FirstWorld.Stages.FindAll(delegate(Stage s)
            {
                return s.Status == type;
            }).ForEach(delegate(Stage st)
            {
                st.Status = StageStatus.UNLOCKED;
            });
            FirstWorld.SaveAll();            
            SetCurrentMaxUnlockedWorlds(1);            
        }
    }
	
	/// <summary>
	/// doSecret picks stages starting LOCKED, otherwise those starting UNLOCKED; in worlds 0
	/// through the highest index inclusive, those below BRONZE become BRONZE.
	/// </summary>
	public void Cheat1StarSet(bool doSecret)
    {
        StageStatus defaultStatus = doSecret ? StageStatus.LOCKED : StageStatus.UNLOCKED;
        for (int t = 0; t <= m_MaxUnlockedWorldIndex; t++)
        {
            m_Worlds[t].Stages.FindAll(delegate (Stage s)
            {
                return s.DefaultStatus == defaultStatus && s.Status < StageStatus.BRONZE;
            }).ForEach(delegate (Stage st)
            {
                st.Status = StageStatus.BRONZE;
            });
            m_Worlds[t].SaveAll();
        }

    }

    /// <summary>
    /// Only the field changes; the stored key keeps its value until the next write.
    /// </summary>
    public void RestrictTo(bool isFreemium, int oldUnlocked)
    {
        if (isFreemium)
        {
            if (m_MaxUnlockedWorldIndex > 0)
                m_MaxUnlockedWorldIndex = 0;
        }
        else
        {
            m_MaxUnlockedWorldIndex = oldUnlocked;
        }
    }

    /// <summary>
    /// Joins labels of stages that start LOCKED and aren't Secret with ", ", from all worlds for
    /// the full version or the first otherwise: "A, B, C", or empty for none.
    /// </summary>
    public string SecretStagesUnlocked()
    {
        List<Stage> secretStages = new List<Stage>();
        if (PlayerData.instance.FullVersion)
        {
            m_Worlds.ForEach(delegate (World w)
            {
                secretStages.AddRange(w.Stages.FindAll(delegate (Stage s)
                {
                    return s.DefaultStatus == StageStatus.LOCKED && !s.Secret;
                }));
            });
        }
        else
        {        
            secretStages.AddRange(FirstWorld.Stages.FindAll(delegate (Stage s)
            {
                return s.DefaultStatus == StageStatus.LOCKED && !s.Secret;
            }));
        }

        string outStr = string.Empty;

        for (int i = 0; i < secretStages.Count; i++)
        {
            outStr += secretStages[i].Label;
            if (i < secretStages.Count - 1) outStr += ", ";
        }
        return outStr;
    }

	#endregion
}
