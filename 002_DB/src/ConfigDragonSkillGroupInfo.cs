/*
 * Holds one dragon skill group row read from config and maps a usability string onto the matching
 * per-mode usable flag.
 */
using DB;

public class ConfigDragonSkillGroupInfo
{
    public int internalId;

    [Config(Name = "id")]
    public string ID;
    [Config(Name = "type")]
    public string type;
    [Config(Name = "learn_method")]
    public int learn_method;
    [Config(Name = "pve_usable")]
    public bool pve_usable;
    [Config(Name = "pvp_attack_usable")]
    public bool pvp_attack_usable;
    [Config(Name = "defense_usable")]
    public bool defense_usable;
    [Config(Name = "gather_usable")]
    public bool gather_usable;
    [Config(Name = "localization_name")]
    public string localization_name;
    [Config(Name = "localization_description")]
    public string localization_description;
    [Config(Name = "image")]
    public string image;
    /// <summary>
    /// The config column "sort" is stored under the name priority.
    /// </summary>
    [Config(Name = "sort")]
    public int priority;

    public static string DARK = "dark";
    public static string LIGHT = "light";

    /// <summary>
    /// Appends the image column to the fixed "Texture/Dragon/Skill/Icon/" folder.
    /// </summary>
    public string IconPath
    {
        get
        {
            return "Texture/Dragon/Skill/Icon/" + image;
        }
    }

    /// <summary>
    /// The case labels are constant strings from LocalDragonData.Usability; any other string, null
    /// included, falls to default and returns false, so an unrecognised mode counts as not usable.
    /// </summary>
    public bool CanBeUsedAs(string usability)
    {
        switch (usability)
        {
            case DB.LocalDragonData.Usability.attack_monster:
                return pve_usable;
            case DB.LocalDragonData.Usability.attack:
                return pvp_attack_usable;
            case DB.LocalDragonData.Usability.gather:
                return gather_usable;
            case DB.LocalDragonData.Usability.defend:
                return defense_usable;
            default:
                return false;
        }
    }
}
