/*
 * One row of the city stats list: it shows a resource building's level, its icon and its hourly
 * production as base plus bonus. SetData clears the row, subscribes it to city map updates and
 * draws it. After that, any update whose building id matches the row redraws it, and Clear
 * unsubscribes again. Icon instances are loaded once per prefab path and reused from a cache.
 */
using UnityEngine;
using System.Collections.Generic;
using DB;
using NGUITuple;
using System;
using I2.Loc;

public class CityResouceBuildingItem : MonoBehaviour
{
    [HideInInspector]
    public CityManager.BuildingItem mBuildingItem;
    public UILabel level;
    public UILabel speed;
    public GameObject buildingContainer;

    private ResouceGenSpeedData data;

    private GameObject building;
    public GameObject itemRoot;

    /// <summary>
    /// Upper bound in pixels for either icon side; RefreshBuildingIcon scales larger sprites down
    /// and keeps their aspect ratio.
    /// </summary>
    private int MAX_SIZE = 320;

    public string GamePath { get { return "Prefab/UI/BuildingPrefab/ui_"; } }

    private Dictionary<string, GameObject> buildings = new Dictionary<string, GameObject>();

    private void UpdateUI()
    {
        BuildingInfo info = ConfigManager.inst.DB_Building.GetData(mBuildingItem.mType, mBuildingItem.mLevel);
        // The path always ends in "_l1", so only the level's Building_ImagePath chooses the
        // picture.
        string buildingPath = "Prefab/UI/BuildingPrefab/ui_" + info.Building_ImagePath + "_l1";
        // Re-reads the level's base rate and gen_boost from the building item before the speeds
        // are read below.
        data.Refresh();
        RefreshBuildingIcon(buildingPath);
        level.text = ScriptLocalization.Get("id_level", false) + " " + mBuildingItem.mLevel;
        String su;
        double t = data.BaseSpeedInHour;
        su = t.ToString();
        if (data.TotalBenefitSpeedInHour > 0)
        {
            // NGUI colour markup: a base of 120 with a bonus of 30 shows "120", then a green
            // "+30", then "/h".
            su = su + "[00ff00]" + "+" + data.TotalBenefitSpeedInHour + "[-]";
        }
        su = su + "/h";
        speed.text = su;
    }

    private GameObject GetItem(string path)
    {
        GameObject go = null;
        // A cached instance is put back under the container; otherwise the prefab is loaded,
        // instantiated once and stored under its path.
        if (buildings.ContainsKey(path))
        {
            go = buildings[path];
            go.transform.parent = buildingContainer.transform;
        }
        if (go == null)
        {
            GameObject prefab = AssetManager.Instance.HandyLoad(path, null) as GameObject;
            go = NGUITools.AddChild(buildingContainer, prefab);
            buildings.Add(path, go);
        }
        NGUITools.SetActive(go, true);
        Utils.SetLayer(go, gameObject.layer);
        return go;

    }

    private void Release(GameObject go)
    {
        NGUITools.SetActive(go, false);
        go.transform.parent = itemRoot.transform;
    }

    private void RefreshBuildingIcon(string path)
    {
        building = GetItem(path);
        if (building != null)
        {
            building.GetComponent<UI2DSprite>().depth = 3;
            UI2DSprite sprit = building.GetComponent<UI2DSprite>();
            sprit.depth = 4;
            
            // Width is fitted first, then height: 640x400 becomes 320x200, and 200x500 becomes
            // 128x320 (the width is scaled by 0.64 and truncated).
            if (sprit.width > MAX_SIZE)
            {
                float percent = (float)MAX_SIZE / (float)sprit.width;
                sprit.width = MAX_SIZE;
                sprit.height = (int)(sprit.height * percent);
            }
            if (sprit.height > MAX_SIZE)
            {
                float percent = (float)MAX_SIZE / (float)sprit.height;
                sprit.height = MAX_SIZE;
                sprit.width = (int)(sprit.width * percent);
            }   
        }
    }

    private void Init()
    {
        DBManager.inst.DB_CityMap.onDataUpdated += OnUpgradeBuilding;
    }

    public void Clear()
    {
        // Hides the current icon but keeps it in the cache for reuse.
        mBuildingItem = null;
        if (building != null)
        {
            building.SetActive(false);
        }
        DBManager.inst.DB_CityMap.onDataUpdated -= OnUpgradeBuilding;
    }

    private void OnDestroy()
    {
        // DBManager is touched only while the engine is up and not shutting down.
        if (GameEngine.IsAvailable && GameEngine.IsShuttingDown == false)
        {
            DBManager.inst.DB_CityMap.onDataUpdated -= OnUpgradeBuilding;
        }
    }

    public void OnUpgradeBuilding(CityMapData cmd)
    {
        // Updates for other buildings, and any update while the row has no item, are ignored.
        if (IsID(cmd.buildingId))
        {
            UpdateUI();
        }
    }

    public bool IsID(long ID)
    {
        if (mBuildingItem != null)
        {
            return mBuildingItem.mID == ID;
        }
        return false;
    }

    public void SetData(CityManager.BuildingItem mBuildingItem, ResouceGenSpeedData data)
    {
        // Removing a handler that was never added does nothing, so calling Clear before Init
        // leaves exactly one subscription per row.
        Clear();
        Init();
        this.mBuildingItem = mBuildingItem;
        this.data = data;
        UpdateUI();
    }
}
