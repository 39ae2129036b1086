/*
 * Holds one dragon's state decoded from a hashtable: scalar stats plus nested tables for skill
 * point costs, benefit values and skill bars, each with its own Decode. DragonData.Decode gates on
 * update time, copies the scalars, hands each sub-table that is present to its nested decoder, and
 * then derives light and dark progress and a tendency. That last step uses the summed skill costs
 * and the level thresholds from the dragon config. A change of tendency raises
 * OnTendencyChangeEvent, so the nested cost totals must be current before the tendency step runs.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace DB
{
    public class DragonData : BaseData
    {
        public enum Tendency
        {
            normal,
            ferocious,
            swift,
            pure,
            shine,
        }

        public const long INVALID_ID = 0;
        public const int INVALID_SKILL_ID = 0;
        public const int MAX_SKILL_COUNT = 3;
        public struct Params
        {
            public const string KEY = "user_dragon";
            public const string UID = "uid";
            public const string NAME = "name";
            public const string XP = "xp";
            public const string LEVEL = "level";
            public const string POWER = "power";
            public const string LIGHT_POINT = "light_point";
            public const string DARK_POINT = "dark_point";
            public const string SKILL = "skill";
            public const string MARCH_ID = "march_id";
            public const string IS_DEFAULT_NAME = "is_default_name";
            public const string SKILL_COST = "skill_cost";
            public const string BENEFITS = "benefits";
            public const string C_TIME = "ctime";
            public const string M_TIME = "mtime";

        }


        private long _uid;
        private string _name;
        private long _lightPoint;
        private long _darkPoint;
        private long _xp;
        private long _power;
        private long _marchId;
        private int _is_default_name;
        private long _ctime;
        private int _level;
        /// <summary>
        /// Raised only from the tendency setter, and only when the value actually changes, which
        /// happens inside Decode.
        /// </summary>
        public event Action OnTendencyChangeEvent;

        DragonSkillCostsInfo _skill_cost = new DragonSkillCostsInfo();
        DragonBenfitsInfo _benefits = new DragonBenfitsInfo();
        DragonSkillInfo _skills = new DragonSkillInfo();

        /// <summary>
        /// Starts as normal, the default enum value, so a first Decode that also yields normal
        /// raises no event.
        /// </summary>
        private Tendency _tendency;
        #region public variable
        public long Uid
        {
            get { return _uid; }
            set { _uid = value; }
        }
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public long LightPoint
        {
            get { return _lightPoint; }
            set { _lightPoint = value; }
        }
        public long DarkPoint
        {
            get { return _darkPoint; }
            set { _darkPoint = value; }
        }
        public long Xp
        {
            get { return _xp; }
            set { _xp = value; }
        }
        public long Power
        {
            get { return _power; }
            set { _power = value; }
        }
        public long MarchId
        {
            get { return _marchId; }
            set { _marchId = value; }
        }
        public int Is_default_name
        {
            get { return _is_default_name; }
            set { _is_default_name = value; }
        }
        public DragonSkillCostsInfo Skill_cost { get { return _skill_cost; } }
        public DragonBenfitsInfo benefits { get { return _benefits; } }
        public DragonSkillInfo Skills { get { return _skills; } }
        public long Ctime
        {
            get { return _ctime; }
            set { _ctime = value; }
        }

        /// <summary>
        /// Read-only outside the class; only Decode writes _level.
        /// </summary>
        public int Level
        {
            get
            {
                return _level;
            }
        }

        public Tendency tendency
        {
            get
            {
                return _tendency;
            }
            private set
            {
                if (_tendency != value)
                {
                    _tendency = value;
                    if (OnTendencyChangeEvent != null)
                    {
                        OnTendencyChangeEvent();
                    }
                }
            }
        }

        #endregion

        #region tmp variable
        public int Character
        {
            get
            {
                return 0;
            }
        }

        public string modelPath { get { return string.Empty; } }
        public string imagePath { get { return string.Empty; } }
        public string iconPath { get { return string.Empty; } }
        public string DragonType { get { return "Prefab/Dragon/test_dragon"; } }
        #endregion

        #region public function

        /// <summary>
        /// Sets just uid, power and xp, without touching the update time or raising any event.
        /// </summary>
        public void Init(int uid, long power, long xp)
        {   
            _uid = uid;
                       
            _power = power;
            
            _xp = xp;
        }

        public bool Decode(object orgData, long updateTime)
        {
            // BaseData's CheckUpdateTime decides whether this payload may be applied at all.
            if (!CheckUpdateTime(updateTime))
                return false;
            _updateTime = updateTime;
            if (updateTime < _updateTime) return false;
            if (orgData == null) return false;
            // A payload that parses as a plain number is rejected.
            long parsedUid;
            if (long.TryParse(orgData.ToString(), out parsedUid))
            {
                return false;
            }
            Hashtable ht = orgData as Hashtable;
            if (ht == null) return false;

            // All the UpdateData calls run. ret becomes true if any of them, or any sub-table
            // decode below, returns true.
            bool ret = false;
            ret |= DatabaseTools.UpdateData(ht, Params.UID, ref _uid);
            ret |= DatabaseTools.UpdateData(ht, Params.NAME, ref _name);
            ret |= DatabaseTools.UpdateData(ht, Params.XP, ref _xp);
            ret |= DatabaseTools.UpdateData(ht, Params.LEVEL, ref _level);
            ret |= DatabaseTools.UpdateData(ht, Params.POWER, ref _power);
            ret |= DatabaseTools.UpdateData(ht, Params.LIGHT_POINT, ref _lightPoint);
            ret |= DatabaseTools.UpdateData(ht, Params.DARK_POINT, ref _darkPoint);
            ret |= DatabaseTools.UpdateData(ht, Params.MARCH_ID, ref _marchId);
            ret |= DatabaseTools.UpdateData(ht, Params.IS_DEFAULT_NAME, ref _is_default_name);
            ret |= DatabaseTools.UpdateData(ht, Params.C_TIME, ref _ctime);

            // Each sub-table is decoded only when its key is present. An absent key keeps the
            // previous contents, and for skill costs that includes the totals used below.
            if (ht.ContainsKey(Params.SKILL_COST))
            {
                ret |= _skill_cost.Decode(ht[Params.SKILL_COST]);
            }

            if (ht.ContainsKey(Params.SKILL))
            {
                ret |= _skills.Decode(ht[Params.SKILL]);
            }

            if (ht.ContainsKey(Params.BENEFITS))
            {
                ret |= _benefits.Decode(ht[Params.BENEFITS]);
            }

            //update dragon tendency
            DragonInfo dragonInfo = ConfigManager.inst.DB_ConfigDragon.GetDragonInfoByLevel(_level);
            // With no config for this level, the progress values and the tendency are left as they
            // were.
            if (dragonInfo != null)
            {
                // Both sides are offset by tendency_min, so the two progresses always sum to 1.
                // For example, with tendency_min 10, light 30 and dark 10 (total 40): light is
                // 40/60, about 0.667, and dark is 20/60, about 0.333. With both totals at zero,
                // each is 0.5.
                float light_progress = ((float)(Skill_cost.totalLightPoint + dragonInfo.tendency_min))
                                        / ((float)(Skill_cost.totalPoint + 2 * dragonInfo.tendency_min));
                float dark_progress = ((float)(Skill_cost.totalDarkPoint + dragonInfo.tendency_min))
                                      / ((float)(Skill_cost.totalPoint + 2 * dragonInfo.tendency_min));
                Skill_cost.Light_Progress = light_progress;
                Skill_cost.Dark_Progress = dark_progress;
                // Light wins only when its total is strictly greater; a tie goes to the dark
                // branch. In the example above, 0.667 is compared with min_light_2 first and then
                // with min_light_1.
                if (Skill_cost.totalLightPoint > Skill_cost.totalDarkPoint)
                {
                    if (light_progress >= dragonInfo.min_light_2)
                    {
                        tendency = Tendency.shine;
                    }
                    else if (light_progress >= dragonInfo.min_light_1)
                    {
                        tendency = Tendency.pure;
                    }
                    else
                    {
                        tendency = Tendency.normal;
                    }
                }
                else
                {
                    // Checked from the higher threshold down: ferocious needs min_dark_2, swift
                    // needs min_dark_1, and anything else is normal.
                    if (dark_progress >= dragonInfo.min_dark_2)
                    {
                        tendency = Tendency.ferocious;
                    }
                    else if (dark_progress >= dragonInfo.min_dark_1)
                    {
                        tendency = Tendency.swift;
                    }
                    else
                    {
                        tendency = Tendency.normal;
                    }
                }
            }

            // The result reports field and sub-table changes only; a change of tendency alone does
            // not make it true.
            return ret;
        }
        #endregion
        #region show
        /// <summary>
        /// Omits light and dark points, ctime, the tendency and the skill bars.
        /// </summary>
        public string Show()
        {
            string showMessage = "Dragon Data : \n";
            showMessage += "Uid : " + _uid + "\n";
            showMessage += "Name : " + _name + "\n";
            showMessage += "XP : " + _xp + "\n";
            showMessage += "Level : " + _level + "\n";
            showMessage += "Power : " + _power + "\n";
            showMessage += "March : " + _marchId + "\n";
            showMessage += "Is default name : " + Is_default_name + "\n";
            showMessage += _skill_cost.ShowInfo();
            showMessage += _benefits.ShowInfo();
            return showMessage;

        }
        #endregion
        
        /// <summary>
        /// Maps skill id to its light and dark point cost. The totals are rebuilt on every decode
        /// and feed the tendency calculation in DragonData.Decode.
        /// </summary>
        public class DragonSkillCostsInfo
        {
            public int totalLightPoint;
            public int totalDarkPoint;
            public int totalPoint;
            public Dictionary<int, DragonSkillCost> datas = new Dictionary<int, DragonSkillCost>();
            /// <summary>
            /// Both progresses stay at 0.5 until DragonData.Decode finds config for the dragon's
            /// level.
            /// </summary>
            private float dark_progress = 0.5f;
            private float light_progress = 0.5f;

            public float Dark_Progress
            {
                get
                {
                    return dark_progress;
                }
                set
                {
                    dark_progress = value;
                }
            }

            public float Light_Progress
            {
                get
                {
                    return light_progress;
                }
                set
                {
                    light_progress = value;
                }
            }

            public bool Decode(object orgData)
            {
                // The totals are zeroed first, so a payload that fails to parse leaves all three
                // at 0.
                totalLightPoint = totalDarkPoint = 0;
                totalPoint = 0;
                Hashtable ht = null;
                if (!CheckAndParseOrgData(orgData, out ht))
                    return false;

                // Entries already in datas whose keys are missing from this payload stay in the
                // dictionary but are not added to the totals.
                int key = 0;
                foreach (object str in ht.Keys)
                {
                    // A non-integer key aborts with false. totalPoint then stays 0 while the light
                    // and dark sums may be partial.
                    if (!int.TryParse(str.ToString(), out key))
                        return false;
                    if (!datas.ContainsKey(key))
                        datas.Add(key, new DragonSkillCost());
                    // Reuses the existing entry for a known skill id. DragonSkillCost.Decode's
                    // return value is ignored.
                    datas[key].Decode(ht[str], key);

                    totalLightPoint = totalLightPoint + datas[key].lightPoint;
                    totalDarkPoint = totalDarkPoint + datas[key].darkPoint;
                }
                // For example, skill 1 at L3/D0 and skill 2 at L1/D2 give light 4, dark 2 and
                // total 6.
                totalPoint = totalLightPoint + totalDarkPoint;

                return true;
            }

            public DragonSkillCost Get(int skillId)
            {
                if (datas.ContainsKey(skillId))
                {
                    return datas[skillId];
                }
                return null;
            }

            public string ShowInfo()
            {
                string showMessage = "Point cost \n";
                foreach (int i in datas.Keys)
                {
                    showMessage += i.ToString() + ":" + datas[i].ShowInfo() + "\n";
                }
                return showMessage;
            }
        }

        public class DragonSkillCost
        {
            public struct Params
            {
                public const string LIGHT_POINT = "light_point";
                public const string DARK_POINT = "dark_point";
            }

            public int skillId = 0;
            public int lightPoint = 0;
            public int darkPoint = 0;

            public bool Decode(object orgData, int newSkillId)
            {
                // skillId is set even when the payload fails to parse.
                skillId = newSkillId;
                Hashtable ht = null;
                if (!CheckAndParseOrgData(orgData, out ht))
                    return false;

                bool ret = false;
                ret |= DatabaseTools.UpdateData(ht, Params.LIGHT_POINT, ref lightPoint);
                ret |= DatabaseTools.UpdateData(ht, Params.DARK_POINT, ref darkPoint);
                return ret;
            }

            public string ShowInfo()
            {
                return string.Format("L : {0} <-> D : {1}", lightPoint, darkPoint);
            }
        }


        public class DragonBenfitsInfo
        {
            public struct Params
            {
                public const string DRAGON_BENEFIT_GATHER = "gather";
                public const string DRAGON_BENEFIT_ATTACK_MONSTER = "attack_monster";
                public const string DRAGON_BENEFIT_ATTACK = "attack";
                public const string DRAGON_BENEFIT_DEFEND = "defend";
            }
            /// <summary>
            /// Maps each benefit type to a table of int key to float value, read from matching
            /// sub-tables.
            /// </summary>
            public Dictionary<string, Dictionary<int, float>> datas = new Dictionary<string, Dictionary<int, float>>();

            public bool Decode(object orgData)
            {
                Hashtable ht = null;
                if (!CheckAndParseOrgData(orgData, out ht))
                    return false;
                bool ret = false;
                ret |= ChangeHashToDic(ht, Params.DRAGON_BENEFIT_ATTACK);
                ret |= ChangeHashToDic(ht, Params.DRAGON_BENEFIT_ATTACK_MONSTER);
                ret |= ChangeHashToDic(ht, Params.DRAGON_BENEFIT_GATHER);
                ret |= ChangeHashToDic(ht, Params.DRAGON_BENEFIT_DEFEND);
                // Returns true once the payload parses, whatever each ChangeHashToDic reports.
                return true;
            }

            public Dictionary<int, float> GetBenefits(string type)
            {
                if (datas.ContainsKey(type))
                {
                    return datas[type];
                }
                return null;
            }

            private bool ChangeHashToDic(Hashtable data, string type)
            {
                if (!datas.ContainsKey(type))
                    datas.Add(type, new Dictionary<int, float>());
                // The table is cleared before parsing, so a type that is missing or unparsable
                // leaves an empty dictionary rather than stale values.
                datas[type].Clear();

                Hashtable ht = null;
                if (!CheckAndParseOrgData(data[type], out ht))
                    return false;

                foreach (object str in ht.Keys)
                {
                    // int.Parse and float.Parse throw on non-numeric text. Add throws if two keys
                    // parse to the same int, such as "1" and "01".
                    datas[type].Add(int.Parse(str.ToString()), float.Parse(ht[str].ToString()));
                }

                return true;

            }

            public string ShowInfo()
            {
                string showMessage = "Dragon Benefit : \n";
                foreach (string t in datas.Keys)
                {
                    showMessage += "\t" + t + " : \n";
                    foreach (int i in datas[t].Keys)
                    {
                        showMessage += "\t\t" + i + " : " + datas[t][i] + "\n";
                    }
                }
                return showMessage;
            }


        }
        public class DragonSkillInfo
        {
            public struct Params
            {
                public const string DRAGON_BENEFIT_GATHER = "gather";
                public const string DRAGON_BENEFIT_ATTACK_MONSTER = "attack_monster";
                public const string DRAGON_BENEFIT_ATTACK = "attack";
                public const string DRAGON_BENEFIT_DEFEND = "defend";
            }

            /// <summary>
            /// Maps each usability key (gather, attack, attack_monster, defend) to the skill ids on
            /// that bar.
            /// </summary>
            public Dictionary<string, List<int>> datas = new Dictionary<string, List<int>>();

            public bool IsSetupSkill(int skill_id)
            {
                // True if the skill sits on any bar.
                foreach (var usability in datas.Values)
                {
                    if (usability.Contains(skill_id))
                        return true;
                }
                return false;
            }

            public bool IsSetupSkill(string usability, int skill_id)
            {
                var skillBar = GetSkillBar(usability);
                // An unknown usability has no bar and gives false.
                return skillBar != null ? skillBar.Contains(skill_id) : false;
            }

            public List<int> GetSkillBar(string usability)
            {
                List<int> skill_bar = null;
                datas.TryGetValue(usability, out skill_bar);

                return skill_bar;
            }

            public bool Decode(object orgData)
            {
                Hashtable ht = null;
                if (!CheckAndParseOrgData(orgData, out ht))
                    return false;

                ChangeHashToDic(ht, Params.DRAGON_BENEFIT_GATHER);
                ChangeHashToDic(ht, Params.DRAGON_BENEFIT_ATTACK);
                ChangeHashToDic(ht, Params.DRAGON_BENEFIT_ATTACK_MONSTER);
                ChangeHashToDic(ht, Params.DRAGON_BENEFIT_DEFEND);

                return true;

            }

            private void ChangeHashToDic(Hashtable ht, string type)
            {
                // Every decode replaces all four bars with fresh lists. A type that is missing, or
                // not an ArrayList, becomes an empty bar.
                List<int> skill_list = new List<int>();
                ArrayList list_ht = ht[type] as ArrayList;
                if (list_ht != null)
                {
                    for (int i = 0; i < list_ht.Count; i++)
                    {
                        // A null item becomes skill id 0 and is kept, while non-numeric text is
                        // dropped. For example, [5, null, "x"] becomes [5, 0].
                        string found_skill_id = list_ht[i] != null ? list_ht[i].ToString() : "0";
                        int skill_id = 0;

                        if (int.TryParse(found_skill_id, out skill_id))
                        {
                            skill_list.Add(skill_id);
                        }
                    }
                }

                datas[type] = skill_list;
            }
        }
    }
}
