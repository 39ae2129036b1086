/*
 * Looks up the purchase count and last-update time for an offer under "iap_" plus its id, or zeros
 * if no record exists.
 */
using DB;

public static class IAPStoreUtils
{
	public static void GetPurchaseStats(string id, out long count, out long date)
	{
		count = 0;
		date = 0;

		string statsId = "iap_" + id;
		StatsData data = DBManager.inst.DB_Stats.Get(statsId);
		if (data != null)
		{
			count = data.count;
			date = data.mtime;
		}
	}
}
