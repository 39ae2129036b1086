/*
 * Records which skill ids each dragon uid has learned, and indexes those ids by their config group
 * id. UpdateDatas and RemoveDatas take ArrayLists of hashtables with uid and skill_id. Add and
 * Remove keep both dictionaries in step and raise events keyed by the dragon uid, not the skill.
 * The skill group queries read only the group index and the skill config. The updateTime arguments
 * are accepted but not used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

namespace DB
{
    public class DragonSkillDB
    {
        /// <summary>
        /// Maps dragon uid to its learned skill ids; a given skill id appears at most once per
        /// dragon.
        /// </summary>
        private Dictionary<long, List<long>> dragonSkillByUid = new Dictionary<long, List<long>>();
        /// <summary>
        /// Maps config group id to learned skill ids across every dragon. The same skill learned by
        /// two dragons appears twice.
        /// </summary>
        private Dictionary<int, List<long>> groups2Skills = new Dictionary<int, List<long>>();

        /// <summary>
        /// Returns the live list, or null for a group with no learned skill.
        /// </summary>
        public List<long> GetSkillDataByGroupId(int group_id)
        {
            if (!groups2Skills.ContainsKey(group_id))
                return null;
            return groups2Skills[group_id];
        }
        public Dictionary<long, List<long>> Datas
        {
            get
            {
                return dragonSkillByUid;
            }
        }
        public event Action<long> onDataChanged;
        public event Action<long> onDataUpdate;
        public event Action<long> onDataRemove;
        public event Action<long> onDataCreate;

        private void Publish_OnDataChanged(long generalID)
        {
            if (onDataChanged != null)
            {
                onDataChanged(generalID);
            }
        }

        private void Publish_OnDataCreate(long generalID)
        {
            if (onDataCreate != null)
            {
                onDataCreate(generalID);
            }
            Publish_OnDataChanged(generalID);
        }

        private void Publish_OnDataUpdate(long generalID)
        {
            if (onDataUpdate != null)
            {
                onDataUpdate(generalID);
            }
            Publish_OnDataChanged(generalID);
        }

        private void Publish_OnDataRemove(long generalID)
        {
            Publish_OnDataChanged(generalID);
            if (onDataRemove != null)
            {
                onDataRemove(generalID);
            }
        }

        /// <summary>
        /// Returns false for a skill the dragon already has, leaving its group list and events
        /// alone.
        /// </summary>
        private bool Add(long uid, long skillID)
        {
            bool ret = false;
            DragonSkillData itemInfo = new DragonSkillData(uid, skillID);
            // A dragon seen for the first time gets an empty list before the duplicate check.
            if (!dragonSkillByUid.ContainsKey(itemInfo.Uid))
            {
                dragonSkillByUid.Add(itemInfo.Uid, new List<long>());
            }
            if (!dragonSkillByUid[itemInfo.Uid].Contains(itemInfo.SkillId))
            {
                dragonSkillByUid[itemInfo.Uid].Add(itemInfo.SkillId);
                ret = true;
            }
            else
            {
                return false;
            }

            // The skill config supplies the group id that this skill is filed under in the group
            // index.
            ConfigDragonSkillMainInfo cfg = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfo((int)itemInfo.SkillId);
            if (!groups2Skills.ContainsKey(cfg.group_id))
            {
                groups2Skills.Add(cfg.group_id, new List<long>());
            }
            groups2Skills[cfg.group_id].Add(itemInfo.SkillId);

            // Create fires once per newly learned skill, but carries the dragon uid.
            Publish_OnDataCreate(itemInfo.Uid);
            return ret;

        }

        private bool Update(object orgData, long updateTime)
        {
            if (orgData == null) return false;
            Hashtable ht = orgData as Hashtable;
            if (ht == null) return false;
            bool ret = false;

            // long.Parse throws when uid or skill_id is missing or not numeric, which ends the
            // UpdateDatas loop early.
            long ItemID = long.Parse(ht[DragonSkillData.Params.UID].ToString());
            long skillID = long.Parse(ht[DragonSkillData.Params.SKILL_ID].ToString());

            ret |= Add(ItemID, skillID);

            return ret;
        }

        public void UpdateDatas(object orgDatas, long updateTime)
        {
            ArrayList dataLst = orgDatas as ArrayList;

            if (null == dataLst) return;

            for (int i = 0, count = dataLst.Count; i < count; i++)
            {
                Update(dataLst[i], updateTime);
            }
        }

        private bool Remove(object orgData, long updateTime)
        {
            Hashtable ht = orgData as Hashtable;
            // Each element must be a hashtable with uid and skill_id.
            long ItemID = long.Parse(ht[DragonSkillData.Params.UID].ToString());
            long skillID = long.Parse(ht[DragonSkillData.Params.SKILL_ID].ToString());

            DragonSkillData itemInfo = new DragonSkillData(ItemID, skillID);
            if (dragonSkillByUid.ContainsKey(ItemID))
            {
                if (dragonSkillByUid[ItemID].Contains(skillID))
                {
                    dragonSkillByUid[ItemID].Remove(skillID);
                    ConfigDragonSkillMainInfo cfg = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfo((int)itemInfo.SkillId);
                    // A group whose list becomes empty leaves the index, so
                    // GetLearnedDragonSkillGroupsByTypeAndUsability no longer returns it.
                    groups2Skills[cfg.group_id].Remove(itemInfo.SkillId);
                    if (groups2Skills[cfg.group_id].Count == 0)
                        groups2Skills.Remove(cfg.group_id);

                    // Fires onDataChanged and then onDataRemove with the dragon uid. The dragon's
                    // list stays in dragonSkillByUid even when it becomes empty.
                    Publish_OnDataRemove(ItemID);
                    return true;
                }
            }

            return false;
        }

        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList dataLst = orgDatas as ArrayList;

            if (null == dataLst) return;

            for (int i = 0, count = dataLst.Count; i < count; i++)
            {
                Remove(dataLst[i], updateTime);
            }
        }

        #region Special API for SkillType#dragon
        /// <summary>
        /// True as soon as any learned skill's config level is above 1. With no learned skills it
        /// returns false.
        /// </summary>
        public bool CanResetAllSKill()
        {
            foreach (int typeKeyKey in groups2Skills.Keys)
            {
                List<long> skills = groups2Skills[typeKeyKey];
                for (int i = 0; i < skills.Count; i++)
                {
                    ConfigDragonSkillMainInfo cfg = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfo((int)skills[i]);
                    if (cfg.level > 1)
                        return true;
                }

            }

            return false;
        }

        public List<ConfigDragonSkillGroupInfo> GetLearnedDragonSkillGroupsByTypeAndUsability(string type, string usability)
        {
            List<ConfigDragonSkillGroupInfo> insList = new List<ConfigDragonSkillGroupInfo>();
            var it = groups2Skills.GetEnumerator();
            while (it.MoveNext())
            {
                // Each group key is listed once, however many of its skills are learned. The
                // result follows dictionary enumeration order.
                ConfigDragonSkillGroupInfo skillGroupInfo = ConfigManager.inst.DB_ConifgDragonSkillGroup.GetDragonSkillGroupInfo(it.Current.Key);
                if (skillGroupInfo.type == type && skillGroupInfo.CanBeUsedAs(usability))
                    insList.Add(skillGroupInfo);
            }
            return insList;
        }
        #endregion
    }
}
