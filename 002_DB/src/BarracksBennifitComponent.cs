/*
 * Fills one bonus panel of a troop detail popup for a single bonus source (hero skill, research,
 * building or other). UpdateUI takes a troop class ID, strips everything up to its first
 * underscore, and builds one property key per row from BENNIFITKEYS. Each key is looked up twice:
 * in the local benefit table for the value, and in the config property table for the display name.
 * Rows whose property is not in the config table are blanked. The "no bonus" label is shown only
 * when every row came out blank. The caller must set bennifitSource before UpdateUI, because both
 * the title and the value column depend on it.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;

public class BarracksBennifitComponent : MonoBehaviour
{
        public BarracksBennifitSource bennifitSource;
        public UILabel title;
        public UILabel noBenifitLabel;
        public UILabel[] nameLabels;
        public UILabel[] valueLabels;
        /// <summary>
        /// Maps each bonus source to the localization key of its panel title. A source missing from
        /// this map makes the lookup in UpdateUI throw.
        /// </summary>
        public static Dictionary<BarracksBennifitSource, string> titleKeyDic = new Dictionary<BarracksBennifitSource, string>
        {
                { BarracksBennifitSource.HERO_SKILL,    "id_barracks_bonuses_heroskills"    },
                { BarracksBennifitSource.RESEARCH,      "id_barracks_bonuses_research"      },
                { BarracksBennifitSource.BUILDING,      "id_barracks_bonuses_building"      },
                { BarracksBennifitSource.OTHERS,        "id_barracks_bonuses_other"         }
        };

        /// <summary>
        /// Property key templates, one per row and in row order; {0} is filled with the troop class
        /// suffix. UpdateUI indexes this array by the row index, so nameLabels may have at most
        /// eight entries.
        /// </summary>
        public static string[] BENNIFITKEYS = new string[]
        {
                "prop_{0}_health",
                "prop_{0}_attack",
                "prop_{0}_defense",
                "prop_{0}_speed",
                "prop_{0}_load",
                "prop_{0}_upkeep",
                "prop_{0}_training_time",
                "prop_{0}_healing_time"
        };

        /// <summary>
        /// Assumes nameLabels and valueLabels are the same length. Every row is rewritten on each
        /// call, so calling it again for another troop leaves no stale text.
        /// </summary>
        public void UpdateUI(string type)
        {
                // Keeps the part after the first underscore; for example "x_y" gives "y" and the
                // key "prop_y_health". If there is no underscore, IndexOf returns -1, so the whole
                // string is kept.
                string _key_type = type.Substring(type.IndexOf("_") + 1);

                title.text = ScriptLocalization.Get(titleKeyDic[bennifitSource], false);
                // Becomes true as soon as any row finds its property in config.
                bool _hasBennifit = false;
                for (int i = 0; i < nameLabels.Length; i++)
                {
                        string _key = string.Format(BENNIFITKEYS[i], _key_type);

                        // The benefit entry holds a separate value for each source; the switch
                        // below reads only the one matching bennifitSource.
                        DB.BenefitInfo _benefit = DB.DBManager.inst.DB_Local_Benefit.Get(_key);

                        switch (bennifitSource)
                        {
                                case BarracksBennifitSource.HERO_SKILL:
                                        // A property missing from config blanks the row, whatever
                                        // benefit value exists.
                                        if (ConfigManager.inst.DB_Properties[string.Format(BENNIFITKEYS[i], _key_type)] != null)
                                        {
                                                nameLabels[i].text = ConfigManager.inst.DB_Properties[string.Format(BENNIFITKEYS[i], _key_type)].Name;
                                                valueLabels[i].text = _benefit.hero.value.ToString();
                                                _hasBennifit = true;
                                        } else {
                                                nameLabels[i].text = string.Empty;
                                                valueLabels[i].text = string.Empty;
                                        }
                                        break;

                                case BarracksBennifitSource.RESEARCH:
                                        if (ConfigManager.inst.DB_Properties[string.Format(BENNIFITKEYS[i], _key_type)] != null)
                                        {
                                                nameLabels[i].text = ConfigManager.inst.DB_Properties[string.Format(BENNIFITKEYS[i], _key_type)].Name;
                                                valueLabels[i].text = _benefit.research.value.ToString();
                                                _hasBennifit = true;
                                        }
                                        else
                                        {
                                                nameLabels[i].text = string.Empty;
                                                valueLabels[i].text = string.Empty;
                                        }
                                        break;

                                case BarracksBennifitSource.BUILDING:
                                        if (ConfigManager.inst.DB_Properties[string.Format(BENNIFITKEYS[i], _key_type)] != null)
                                        {
                                                nameLabels[i].text = ConfigManager.inst.DB_Properties[string.Format(BENNIFITKEYS[i], _key_type)].Name;
                                                valueLabels[i].text = _benefit.building.value.ToString();
                                                _hasBennifit = true;
                                        }
                                        else
                                        {
                                                nameLabels[i].text = string.Empty;
                                                valueLabels[i].text = string.Empty;
                                        }
                                        break;

                                // Other bonuses show only the property name; the value column is
                                // left empty.
                                case BarracksBennifitSource.OTHERS:
                                        if (ConfigManager.inst.DB_Properties[string.Format(BENNIFITKEYS[i], _key_type)] != null)
                                        {
                                                nameLabels[i].text = ConfigManager.inst.DB_Properties[string.Format(BENNIFITKEYS[i], _key_type)].Name;
                                                valueLabels[i].text = string.Empty;
                                                _hasBennifit = true;
                                        }
                                        else
                                        {
                                                nameLabels[i].text = string.Empty;
                                                valueLabels[i].text = string.Empty;
                                        }
                                        break;
                        }   
                }

                // The hint shows only when no row had a property.
                noBenifitLabel.enabled = !_hasBennifit;
        }
}
