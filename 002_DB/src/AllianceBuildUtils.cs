/*
 * Static helpers that read alliance fortress state from DBManager and building settings from
 * ConfigManager. Most of them take either the player's own alliance fortress (GetMyFortressData)
 * or the fortress whose zone holds the player's city. From that data they derive benefits, troop
 * lists and counts, remaining times, an interpolated durability and localized state text. A march
 * in a fortress's Troops map counts only when DB_March has it and it is not a rally attack; the
 * march, slot, troop-count, durability and timer helpers all apply this filter. LoadMaxTroopCount
 * is the only server call, and it writes the capacity that GetMaxTroopCount returns.
 */
using System.Collections.Generic;
using System.Collections;
using DB;
using System;

public class AllianceBuildUtils
{
    private static Dictionary<string, int> cache;

    /// <summary>
    /// Looks up the fortress whose zone holds the player's city. The result is 0 when there is no
    /// such fortress or it lacks this benefit, because TryGetValue leaves value at 0 on a miss.
    /// </summary>
    public static float GetMyAllianceBenefit(int benefitInternalID)
    {
        float value = 0;
        long fortressID = PlayerData.inst.playerCityData.in_fortress_id;
        AllianceFortressData afd = DBManager.inst.DB_AllianceFortress.Get(fortressID);
        if (afd != null)
        {
            afd.Benefits.TryGetValue(benefitInternalID, out value);
        }
        return value;
    }

    /// <summary>
    /// Returns the uid whose stored march id is smallest, starting the comparison from
    /// int.MaxValue. With no troops, or only ids at or above int.MaxValue, it returns 0. For
    /// example, {uid 7: march 50, uid 9: march 20} gives 9.
    /// </summary>
    public static long GetFortressOwner(int fortressId)
    {
        long fastestTime = int.MaxValue;
        long owner = 0;
        AllianceFortressData fd = DB.DBManager.inst.DB_AllianceFortress.Get(fortressId);
        foreach (var uid in fd.Troops.Keys)
        {
            var marchID = fd.Troops[uid];
            if(fastestTime > marchID)
            {
                fastestTime = marchID;
                owner = uid;
            }
        }
        return owner;
    }

    public static List<MarchData> GetMarchsByFortressID(int fortressId)
    {
        List<MarchData> result = new List<MarchData>();
        AllianceFortressData fd = DB.DBManager.inst.DB_AllianceFortress.Get(fortressId);
        foreach (long mid in fd.Troops.Values)
        {
            MarchData md = DBManager.inst.DB_March.Get(mid);
            if (md == null)
            {
                continue;
            }
            if (md.type == MarchData.MarchType.rally_attack)
            {
                continue;
            }
            result.Add(md);
        }
        return result;
    }


    /// <summary>
    /// Works like the int overload after mapping the property key to its InternalID; an unknown key
    /// looks up internal id 0.
    /// </summary>
    public static float GetMyAllianceBenefit(string benefitID)
    {
        float value = 0;
        long fortressID = PlayerData.inst.playerCityData.in_fortress_id;
        int internalID = 0;
        PropertyDefinition pd = ConfigManager.inst.DB_Properties[benefitID];
        if (pd != null)
        {
            internalID = pd.InternalID;
        }
        AllianceFortressData afd = DBManager.inst.DB_AllianceFortress.Get(fortressID);
        if (afd != null)
        {
            afd.Benefits.TryGetValue(internalID, out value);
        }
        return value;
    }

    /// <summary>
    /// False when the city is in no fortress zone (id 0). Otherwise it is true unless the cached
    /// fortress belongs to the player's alliance, so a fortress id with no cached data also counts
    /// as another alliance's.
    /// </summary>
    public static bool InOtherAllianceFortressZone
    {
        get
        {
            long fortressID = PlayerData.inst.playerCityData.in_fortress_id;
            if (fortressID == 0)
            {
                return false;
            }
            AllianceFortressData afd = DBManager.inst.DB_AllianceFortress.Get(fortressID);
            if (afd != null)
            {
                return afd.allianceId != PlayerData.inst.allianceId;
            }
            return true;
        }
    }

    /// <summary>
    /// False while the building is locked by alliance level. Once it is unlocked, the result is
    /// true only when the player's alliance has no fortress data yet.
    /// </summary>
    public static bool CheckBuildCanBuild(int fortressId)
    {
       
        if (CheckBuildIsLock(fortressId))
            return false;
        AllianceFortressData afd = DBManager.inst.DB_AllianceFortress.GetMyFortressData();
        AllianceBuildingStaticInfo building = ConfigManager.inst.DB_AllianceBuildings.Get(fortressId);

        if (afd == null)
            return true;


        return false;
    }

    public static bool CheckBuildIsPlace()
    {
        AllianceFortressData afd = DBManager.inst.DB_AllianceFortress.GetMyFortressData();
        return afd != null;
    }


    /// <summary>
    /// Locked while the alliance level is below the level named by the building's ReqAllianceLev
    /// entry. With a requirement of 3, level 2 is locked and level 3 and above are not.
    /// </summary>
    public static bool CheckBuildIsLock(int fortressId)
    {
        AllianceBuildingStaticInfo building = ConfigManager.inst.DB_AllianceBuildings.Get(fortressId);
        Alliance_LevelInfo allianceLevelInfo = ConfigManager.inst.DB_Alliance_Level.GetData(building.ReqAllianceLev);
        if(allianceLevelInfo.Alliance_Level <= PlayerData.inst.allianceData.allianceLevel)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns the march ids, not the records, that pass the same filter as IsValidateMarch.
    /// </summary>
    internal static List<long> GetSlotData(AllianceFortressData afd)
    {
        List<long> result = new List<long>();
        foreach (long val in afd.Troops.Values)
        {
            MarchData md = DBManager.inst.DB_March.Get(val);
            if (md == null)
            {
                continue;
            }
            if (md.type == MarchData.MarchType.rally_attack)
            {
                continue;
            }
            result.Add(val);
        }
        return result;
    }

    /// <summary>
    /// Estimates durability between server updates by linear interpolation. While building, it adds
    /// (max − stored) ÷ (finish − update) per elapsed second. For example, with max 1000, stored 400,
    /// 60 s from the update to the finish and 10 s since the update, it adds 100 and gives 500.
    /// </summary>
    internal static long CalcCurrentFortressDurabilityByFortressData(AllianceFortressData data)
    {
        // With no fortress data, the configured maximum of the single fortress building is
        // returned as is.
        AllianceBuildingStaticInfo building = ConfigManager.inst.DB_AllianceBuildings.GetOneFortress();
        if (data == null)
        {
            return building.MaxDurability;
        }
        long d = data.Durability;
        double per = 0;
        int j = 0;
        // Outside demolition the value rises toward the maximum, so the change spread over the
        // span is the missing durability.
        int i = building.MaxDurability - (int)(data.Durability);
        // In demolition the target is 0 and the end time is that of the first valid march found.
        // If no march is valid, the end time stays 0, the span comes out negative and the stored
        // value is kept. Example: stored 600, end 30 s after the update and 10 s elapsed gives -20
        // per second, so 400.
        if (data.State == "demolishing")
        {
            
            foreach(long mid in data.Troops.Values){
                if(IsValidateMarch(mid)){
                    MarchData md = DBManager.inst.DB_March.Get(mid);
                    j = md.endTime;
                    break;
                }
            }
            i = -(int)data.Durability;
        }
        else
        {
            // All other states take FinishTime as the end time.
            j = data.FinishTime;
        }
        int timeGap = NetServerTime.inst.ServerTimestamp - data.UpdateDurationTime;
        int f = j - data.UpdateDurationTime;
        // When the update came at or after the end time, f ≤ 0 and the stored value is used
        // unchanged, which avoids division by zero.
        if (f > 0) {
            per = ((double)i) / ((double)f);
            d += (long)Math.Round(timeGap * per);
        }
        if (d < 0)
        {
            d = 0;
        }
        // Elapsed time is not capped at the span, so these clamps bound the result. With max 1000,
        // stored 400, a 60 s span and 80 s elapsed, 400 + 800 = 1200 is clamped to 1000.
        if (d > building.MaxDurability)
        {
            d = building.MaxDurability;
        }
        return d;
    }
    internal static long GetCurrentTroopCount(AllianceFortressData afd)
    {
        long r = 0;
        foreach (long mid in afd.Troops.Values)
        {
            if (IsValidateMarch(mid))
            {
                MarchData md = DBManager.inst.DB_March.Get(mid);
                r += md.troopsInfo.totalCount;
            }
        }
        return r;
    }

    public static bool IsValidateMarch(long id)
    {
        MarchData md = DBManager.inst.DB_March.Get(id);
        if (md == null) { 
            return false;
        }
        if(md.type == MarchData.MarchType.rally_attack){
            return false;
        }
        return true;
    }
    

    /// <summary>
    /// Returns the capacity last stored on the data, which LoadMaxTroopCount refreshes from the
    /// server.
    /// </summary>
    internal static long GetMaxTroopCount(AllianceFortressData afd)
    {
        return afd.MaxTroopsCount;
    }

    /// <summary>
    /// Asks the server for the fortress capacity and, on success, stores it on afd with negatives
    /// floored at 0. The value goes through ToString and int.Parse, so a number or a numeric string
    /// both work and anything else throws. The callback runs after both success and failure so that
    /// callers can redraw once the request settles.
    /// </summary>
    internal static void LoadMaxTroopCount(AllianceFortressData afd, System.Action callback)
    {
        Hashtable ht = new Hashtable();
        ht.Add("uid", PlayerData.inst.hostPlayer.uid);
        ht.Add("alliance_id", afd.allianceId);
        ht.Add("fortress_id", afd.fortressId);
        RequestManager.inst.SendRequest("Alliance:getFortressCapacity", ht, delegate(bool ret, object data)
        {
            if (ret)
            {
                Hashtable d = data as Hashtable;
                if (d != null && d.ContainsKey("capacity"))
                {
                    string c = (d["capacity"]).ToString();
                    afd.MaxTroopsCount = int.Parse(c);
                }
                if(afd.MaxTroopsCount < 0)
                {
                    afd.MaxTroopsCount = 0;
                }
            }
            if (callback != null)
            {
                callback();
            }
        }, true);
    }

    /// <summary>
    /// Returns the seconds left on the current job, never negative. Demolition counts down to the
    /// first valid march's endTime and gives 0 if no march is valid. Other states count down to
    /// FinishTime: a FinishTime 90 s ahead returns 90, and a past or zero FinishTime returns 0.
    /// </summary>
    internal static int GetBuildingJobLeftTime(AllianceFortressData afd)
    {
        int time = 0;
        if (afd.State == "demolishing")
        {
            foreach (long mid in afd.Troops.Values)
            {
                if (IsValidateMarch(mid))
                {
                    MarchData md = DBManager.inst.DB_March.Get(mid);
                    time = md.endTime;
                    break;
                }
            }
            int r = time - NetServerTime.inst.ServerTimestamp;
            if(r < 0)
            {
                r = 0;
            }
            return r;
        }
        else
        {
            if (afd.FinishTime > 0)
            {
                if (afd.FinishTime > NetServerTime.inst.ServerTimestamp)
                {
                    return (afd.FinishTime - NetServerTime.inst.ServerTimestamp);
                }
            }
        }
        return 0;
    }

    internal static bool HasRightToDemolish()
    {
        return Utils.IsR5Member();
    }

    /// <summary>
    /// Prefers the name set on the alliance fortress. It falls back to the building's localized
    /// config name when no fortress exists or that name is null or empty.
    /// </summary>
    public static string GetBuildName(int buildConfigID)
    {
        AllianceFortressData afd = DBManager.inst.DB_AllianceFortress.GetMyFortressData();
        AllianceBuildingStaticInfo building = ConfigManager.inst.DB_AllianceBuildings.Get(buildConfigID);
        if (afd == null)
        {
            return building.LocalName;
        }
        if (string.IsNullOrEmpty(afd.Name))
        {
            return building.LocalName;
        }
        return afd.Name;
    }

    /// <summary>
    /// Counts every Troops entry, including marches that GetSlotData filters out.
    /// </summary>
    internal static int GetMaxSlotCount(AllianceFortressData afd)
    {
        return afd.Troops.Count;
    }

    public static long CalcCurrentFortressDurability(int fortressId)
    {
        AllianceFortressData afd = DBManager.inst.DB_AllianceFortress.GetMyFortressData();
        return CalcCurrentFortressDurabilityByFortressData(afd);
    }

    public static bool CheckAllianceBuildingIsPlace(int fortressId)
    {
        AllianceFortressData afd = DBManager.inst.DB_AllianceFortress.GetMyFortressData();
        AllianceBuildingStaticInfo building = ConfigManager.inst.DB_AllianceBuildings.Get(fortressId);
        if (afd == null)
        {
            return false;
        }
        return true;
    }

   

    public static string GetBuildCoordinatesDesc(int fortressId)
    {
        AllianceFortressData afd = DBManager.inst.DB_AllianceFortress.GetMyFortressData();
        AllianceBuildingStaticInfo building = ConfigManager.inst.DB_AllianceBuildings.Get(fortressId);
        if (afd == null)
        {
            return string.Empty;
        }
        return afd.Location.ToShortString();
    }

   

    /// <summary>
    /// Without fortress data this gives the not-built text. The six known state strings map to
    /// their localization keys, and any other state leaves resultkey empty.
    /// </summary>
    public static string GetBuildStateDesc(int fortressId)
    {
        string result = string.Empty;
        AllianceFortressData afd = DBManager.inst.DB_AllianceFortress.GetMyFortressData();
        AllianceBuildingStaticInfo building = ConfigManager.inst.DB_AllianceBuildings.Get(fortressId);
        if (afd == null)
        {
            return I2.Loc.ScriptLocalization.Get("alliance_fort_status_not_built", false);
        }
        string resultkey = string.Empty;
        switch (afd.State)
        {
            case "unComplete":
                resultkey = "alliance_fort_status_not_complete";
                break;
            case "building":
                resultkey = "alliance_fort_player_status_constructing";
                break;
            case "unDefend":
                resultkey = "alliance_fort_status_not_garrisoned";
                break;
            case "defending":
                resultkey = "alliance_fort_player_status_defending";
                break;
            case "broken":
                resultkey = "alliance_fort_status_damaged";
                break;
            case "demolishing":
                resultkey = "alliance_fort_status_demolishing";
                break;
            default:
                break;
        }
        result = I2.Loc.ScriptLocalization.Get(resultkey, false);
        return result;
    }

    /// <summary>
    /// True only when the fortress has at least one Troops entry, belongs to an alliance other than
    /// the march owner's and is not being demolished.
    /// </summary>
    public static bool HasEnemyTroop(MarchData marchData, AllianceFortressData afd)
    {
        if (afd == null)
        {
            return false;
        }
        if (afd.Troops == null)
        {
            return false;
        }
        if (afd.Troops.Count == 0)
        {
            return false;
        }
        if (afd.allianceId != marchData.ownerAllianceId)
        {
            if (afd.State == "demolishing"){
                return false;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Troops is keyed by player uid with march ids as values, so the player's entry is found by
    /// comparing each key with the host uid.
    /// </summary>
    internal static bool HasMyTroop(AllianceFortressData afd)
    {
        foreach (long id in afd.Troops.Keys)
        {
            if (id == PlayerData.inst.hostPlayer.uid)
            {
                return true;
            }
        }
        return false;
    }

    internal static long GetMyTroopId(AllianceFortressData afd)
    {
        foreach (long id in afd.Troops.Keys)
        {
            if (id == PlayerData.inst.hostPlayer.uid)
            {
                return afd.Troops[id];
            }
        }
        return 0;
    }
    /// <summary>
    /// Compares the stored durability, not the interpolated one, with the configured maximum of
    /// alliance_fortress, so a fortress still filling between updates reads as not full.
    /// </summary>
    internal static bool IsFullDurability(DB.AllianceFortressData afd)
    {
        long maxD = GetFullDurability();
        if(maxD == afd.Durability){
            return true;
        }
        return false;
    }

    internal static long GetFullDurability()
    {
        AllianceBuildingStaticInfo building = ConfigManager.inst.DB_AllianceBuildings.Get("alliance_fortress");
        return building.MaxDurability;
    }

    internal static bool HasTroop(AllianceFortressData afd)
    {
        return afd.Troops.Count != 0;
    }
}
