/*
 * Lazily created singleton that holds every configured tech level, keyed by internal id, plus a
 * string-id lookup and a sorted level list per tech. Init fills these once and applies the
 * player's research records: jobId 0 means completed, any other value means in progress and
 * current. It then subscribes to research DB change and remove events, which keep states and the
 * current research up to date. Dispose clears the tables, unsubscribes and drops the singleton, so
 * the next inst is a fresh object that needs Init. The query methods index the sorted lists by
 * level number.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DB;

public class ResearchManager {
	private bool initialized;

	public Dictionary<int, TechLevel> TechLevels = new Dictionary<int, TechLevel>();
	public Dictionary<int, Tech> Techs = new Dictionary<int, Tech>();
    
	//ID of TechLevel
	public Dictionary<string, int> TechLevelIDs = new Dictionary<string, int>();
	/// <summary>
	/// Holds each tech's levels, sorted by TechLevel's comparison.
	/// </summary>
	private Dictionary<int, List<TechLevel>> SortedTechLevelsOfTechID = new Dictionary<int, List<TechLevel>>();

    #region SingleTon
    static ResearchManager _singleton = null;
    public static ResearchManager inst
    {
        get
        {
            if (_singleton == null)
            {
                _singleton = new ResearchManager();
            }
            return _singleton;
        }
    }
    #endregion

	/// <summary>
	/// A linear scan over all keys. It returns the first key whose value matches, or an empty
	/// string.
	/// </summary>
	public string ResearchInternalId2ID(int researchId) {
		foreach(string key in inst.TechLevelIDs.Keys) {
			if(inst.TechLevelIDs[key] == researchId) {
				return key;
			}
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Research data db remove event handle, rollback current level state
	/// </summary>
	/// <param name="itemID">Item I.</param>
	private void OnDataRemove(long itemID) {
		// Removing a record puts the level back to Available and clears the current research.
		TechLevels [(int)itemID].SetState (TechLevel.ResearchState.Available);
		currentTech = null;
	}
    
    /// <summary>
    /// Research data db change event handle, set current level state, and notify listeners
    /// </summary>
    /// <param name="itemID">Item I.</param>
    private void OnDataChange(long itemID)
    {
        // jobId above 0 means in progress and current. Exactly 0 means completed, with a toast and
        // a sound. A negative jobId or a missing record changes nothing.
        int level_id = (int)itemID;
		ResearchData research = DBManager.inst.DB_Research.Get((int)itemID);
		if (research != null) {
			long jobId = research.jobId;
			if (jobId > 0) {
				TechLevels [level_id].SetState (TechLevel.ResearchState.InProgress);
				currentTech = TechLevels [level_id];
			} else if (jobId == 0) {
				TechLevels [level_id].SetState (TechLevel.ResearchState.Completed);
				currentTech = null;
				
				// Notify user
				ToastManager.Instance.AddBasicToast("toast_research_timer_complete", "Research_Name", TechLevels[level_id].Name,"Level",TechLevels[level_id].Level.ToString());
				AudioManager.Instance.PlaySound("sfx_city_research");
			}
        }
    }

    void OnDestroy()
    {
    }

	private TechLevel currentTech;

	public TechLevel CurrentResearch	{
		get {
			return currentTech;
		}
	}

	/// <summary>
	/// Returns the highest Level among this tech's completed levels, or 0 when none are completed
	/// or tech is null. Example: completed levels 1 and 3 give 3.
	/// </summary>
	public int Rank(Tech tech)
	{
		TechLevel highestRankedTech = null;
		if (tech != null) {
						foreach (var pair in TechLevels) {
								if (pair.Value != null) {
										if (pair.Value.Tech != null) {
												if (pair.Value.Tech.InternalID == tech.InternalID) {
														if (pair.Value.IsCompleted) {
																if (highestRankedTech == null) {
																		highestRankedTech = pair.Value;
																} else if (highestRankedTech.Level < pair.Value.Level) {
																		highestRankedTech = pair.Value;
								
																}
														}
												}
										}
								}
						}
				}
		return highestRankedTech == null ? 0 : highestRankedTech.Level;
	}

	public bool IsResearched(string techLevelID){
		if(TechLevelIDs.ContainsKey(techLevelID)) {
			TechLevel techLevel = TechLevels[TechLevelIDs[techLevelID]];
			// Because this is rank-based, a level counts as researched once any level at or above
			// it is completed. An unknown ID gives false.
			return Rank(techLevel.Tech) >= techLevel.Level;
		}else {
			return false;
		}
	}

   

	public void Init() {
        if (!initialized)
        {
            // Returning here leaves initialized false, so a later Init tries again.
            if(!GameEngine.IsAvailable) return;

            TechLevels.Clear();
            TechLevelIDs.Clear();
            Techs.Clear();
			SortedTechLevelsOfTechID.Clear();
			
            foreach (TechLevelData techLevelData in ConfigManager.inst.DB_TechLevels.Values)
            {

                // Add throws if two config entries share an InternalID.
                TechLevels.Add(techLevelData.InternalID, new TechLevel(techLevelData));
                
                if (!TechLevelIDs.ContainsKey(techLevelData.ID))
                {
                    TechLevelIDs.Add(techLevelData.ID, techLevelData.InternalID);
                }
            }

            Techs = ConfigManager.inst.DB_Techs.Techs;

            foreach (var researchDB in DBManager.inst.DB_Research.Datas)
            {
				// If several records are in progress, the last one visited becomes the current
				// research.
				if (researchDB.Value.jobId == 0)
				{
					TechLevels[(int)researchDB.Key].SetState(TechLevel.ResearchState.Completed);
				}
				else
				{
					TechLevels[(int)researchDB.Key].SetState(TechLevel.ResearchState.InProgress);
					currentTech = TechLevels[(int)researchDB.Key];
				}
            }
			
			foreach(var item in inst.TechLevels){
				if(!SortedTechLevelsOfTechID.ContainsKey(item.Value.Tech.InternalID)){
					SortedTechLevelsOfTechID[item.Value.Tech.InternalID] = new List<TechLevel>();
				}
					SortedTechLevelsOfTechID[item.Value.Tech.InternalID].Add(item.Value);
				// The list is re-sorted after every add, so it is ordered once the loop ends.
				SortedTechLevelsOfTechID[item.Value.Tech.InternalID].Sort();
			}
			
            DBManager.inst.DB_Research.onDataChanged += OnDataChange;
			DBManager.inst.DB_Research.onDataRemove += OnDataRemove;
            initialized = true;
        }
	}

	public void Dispose() {
        if (initialized)
        {
            initialized = false;         
            TechLevels.Clear();
            TechLevelIDs.Clear();
			currentTech = null;
			if(buildingInternalIDMap != null) {
				buildingInternalIDMap.Clear();
				buildingInternalIDMap = null;
			}
            DBManager.inst.DB_Research.onDataChanged -= OnDataChange;
			DBManager.inst.DB_Research.onDataRemove -= OnDataRemove;

            // With the singleton dropped, the next access to inst builds an empty manager.
            _singleton = null;
        }
	}
    
    /// <summary>
    /// Return Techs with tree specified
    /// </summary>
    /// <param name="tree">research tree</param>
    /// <returns></returns>
	public Dictionary<int, Tech> TechsOfTree(int tree)
	{
	    Dictionary<int, Tech> techs = new Dictionary<int, Tech>();
        foreach(var pair in Techs)
        {
            if(pair.Value.tree == tree)
            {
                techs.Add(pair.Key, pair.Value);
            }
        }
	    return techs;
	}
	
    /// <summary>
    /// Return the max levels of a tech
    /// </summary>
    /// <param name="tech"></param>
    /// <returns></returns>
	public int GetTechSteps(Tech tech){
		int count = 0;
		foreach(var item in TechLevels){
			if(item.Value.Tech.ID == tech.ID){
				count++;
			}
		}
		return count;
	}
	/// <summary>
	/// Get first level of techLevel
	/// </summary>
	/// <returns>The level of same tech level.</returns>
	/// <param name="techLevel">Tech level.</param>
	public TechLevel FirstLevelOfSameTechLevel(TechLevel techLevel){
		if(techLevel==null){
			Debug.LogError("techlevel should not be null ==============");
		}
		foreach(var item in TechLevels){
			// Returns the matching level numbered 1, or null if there is none.
			if(item.Value.Tech.ID == techLevel.Tech.ID && item.Value.Level == 1){
				return item.Value;
			}
		}
		return null;
	}

	public long GetJobId(TechLevel techLevel){
		// The player must already have a research record for this level.
		ResearchData rd = DBManager.inst.DB_Research.Get(techLevel.InternalID);
		return rd.jobId;
	}
    /// <summary>
    /// Get techlevel which is next level of techLevel
    /// </summary>
    /// <param name="techLevel">Need query techlevel</param>
    /// <returns></returns>
	public TechLevel NextTechLevelOfSameTech(TechLevel techLevel)
    {
        // The sorted list is indexed by Level, so index Level holds the following level. Example:
        // level 2 reads index 2, which is level 3, and the top level gives null.
        var curTechLevels = SortedTechLevelsOfTechID[techLevel.Tech.InternalID];
        if (curTechLevels.Count > techLevel.Level)
        {
            return curTechLevels[techLevel.Level];
		}
		return null;
	}

    public List<TechLevel> TechLevelList(int techInternalID)
    {
        return SortedTechLevelsOfTechID[techInternalID];
    }

	public float CurrentBonus(TechLevel techLevel){
		List<TechLevel> levelList = SortedTechLevelsOfTechID[techLevel.Tech.InternalID];
		if(techLevel.Level <= 1){
			return 0;
		}
		// Returns the previous level's first effect modifier. Example: level 3 reads index 1,
		// which is level 2. Level 1 or below gives 0.
		return levelList[techLevel.Level-2].Effects[0].Modifier;
	}

	public float NextRank(TechLevel techLevel){
		List<TechLevel> levelList = SortedTechLevelsOfTechID [techLevel.Tech.InternalID];
        
		if(techLevel.Level <= levelList.Count){
			// Returns this level's own first effect modifier, at index Level-1. A Level above the
			// list size gives 0.
			return levelList[techLevel.Level-1].Effects[0].Modifier;
		}
		return 0;
	}

	public int GetPowerAdded(TechLevel currentLevel){
		List<TechLevel> levelList = SortedTechLevelsOfTechID [currentLevel.Tech.InternalID];
		if (currentLevel.Level > 1) {
			// Returns the power gained over the previous level. Example: level 3 gives level 3
			// power minus level 2 power. Level 1 gives its full power.
			return currentLevel.Power - levelList[currentLevel.Level-2].Power;
		}
		return currentLevel.Power;
	}

	public bool IsTheSameTech(TechLevel a, TechLevel b){
		return a.Tech.InternalID == b.Tech.InternalID;
	}
	
	private Dictionary<int, List<TechLevel>> buildingInternalIDMap;
	/// <summary>
	/// Lists the level-1 tech levels, keyed by their first required building. The map is built on
	/// the first call and cleared by Dispose. Any level's building gets a key, so a key can hold an
	/// empty list. An unknown building gets a new empty list.
	/// </summary>
	public List<TechLevel> GetUnlockTechLevel(int buildingInternalID)
	{
		if(buildingInternalIDMap == null) {
			buildingInternalIDMap = new Dictionary<int, List<TechLevel>>();
			foreach (KeyValuePair<int, TechLevel> pair in inst.TechLevels)
			{
				int internalID = pair.Value.RequiredBuildings[0];
				if(!buildingInternalIDMap.ContainsKey(internalID)) {
					buildingInternalIDMap.Add(internalID, new List<TechLevel>());
				}
				if (pair.Value.Level == 1)
				{
					buildingInternalIDMap[internalID].Add(pair.Value);
				}
			}
		}

		if(buildingInternalIDMap.ContainsKey(buildingInternalID)) {
			return buildingInternalIDMap[buildingInternalID];
		}

		return new List<TechLevel>();
	}
}
