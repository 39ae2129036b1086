/// <summary>
/// The resources the public HUD shows, with their limits.
/// </summary>
public class PlayerResourceData
{
	public long mGold;
	public long mSilver;
	public long mSilverLimit;
	public long mFood;
	public long mFoodLimit;
	public long mWood;
	public long mWoodLimit;
	public long mOre;
	public long mOreLimit;
}
