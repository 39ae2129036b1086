/// <summary>
/// Serializable group of caption and value label pairs for the profile's name, alliance, kingdom,
/// motto, power and kill fields.
/// </summary>
[System.Serializable]
public class PlayerProfileInfo
{
    public UILabel name;
    public UILabel nameValue;

	public UILabel alliance;
	public UILabel allianceValue;

	public UILabel kiongdom;
	public UILabel kingdomValue;

    public UILabel motto;
    public UILabel mottoValue;

    public UILabel power;
    public UILabel powerValue;

	public UILabel kill;
	public UILabel killValue;
}
