using DB;

/// <summary>
/// Dragon helpers shared by the dragon dialogs, the lair and marches: the model and icon of a
/// tendency and level, and the tendency skills.
/// </summary>
public static class DragonUtils
{
	/// <summary>
	/// The tendency skills in the order the tendency bar shows them, from darkest to lightest;
	/// each is an ID of the tendency table.
	/// </summary>
	public static readonly string[] DRAGON_TENDENCY_SKILL_IDS = { "dark_2", "dark_1", "normal", "light_1", "light_2" };

	public static int GetDragonTendencySkillCount()
	{
		return DRAGON_TENDENCY_SKILL_IDS.Length;
	}

	/// <summary>
	/// The ID of the tendency skill that the dragon's current tendency gives.
	/// </summary>
	public static string GetDragonTendencySkillID(DragonData dragonData)
	{
		return ConfigManager.inst.DB_ConfigDragonTendencyBoost.GetTendencySkillID(dragonData.tendency);
	}

	public static DragonViewData GetDragonViewData(DragonData dragonData, int viewType = 0)
	{
		return GetDragonViewData((int)dragonData.tendency, dragonData.Level, viewType);
	}

	/// <summary>
	/// The model grows with the dragon's age (from the level table) and takes the look of its
	/// tendency. viewType 1 is the model made for the UI's close-up, 0 the one for the city and
	/// the kingdom map.
	/// </summary>
	public static DragonViewData GetDragonViewData(int tendency, int level, int viewType)
	{
		DragonViewData data = new DragonViewData();
		data.prefabPath = "Prefab/Dragon/" + (viewType == 1 ? "UI/" : string.Empty) + "dragon_" + GetTendencyAgeName(tendency, level);
		return data;
	}

	public static string GetDragonIconPath(int tendency, int level)
	{
		return "Texture/Dragon/icon_dragon_" + GetTendencyAgeName(tendency, level);
	}

	/// <summary>
	/// "tendency_age", e.g. "pure_2"; a level with no row of the level table counts as age 1.
	/// </summary>
	private static string GetTendencyAgeName(int tendency, int level)
	{
		DragonInfo info = ConfigManager.inst.DB_ConfigDragon.GetDragonInfoByLevel(level);
		int age = info != null ? info.age : 1;
		return ((DragonData.Tendency)tendency).ToString() + "_" + age;
	}
}
