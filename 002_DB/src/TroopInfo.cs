/// <summary>
/// Plain record for one troop row: key, name, icon and level, filled in by TroopInfoManager.
/// </summary>
public class TroopInfo
{
    public string m_Key;
    public string m_Name;
    public string m_Icon;
    public int m_Level;
}
