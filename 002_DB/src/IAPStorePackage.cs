/*
 * Models one store offer decoded from a server table and tied to its package and group config. Its
 * properties combine stored purchase stats with server time to give sale state, purchase count
 * within the sale window, time left and a sort key. Decode must run first, because these
 * properties read the package and group it looks up.
 */
using System.Collections;
using DB;

public class IAPStorePackage
{
	public string id = string.Empty;
	public string group_id = string.Empty;
	public long startTime;
	public long endTime;
	public IAPPackageInfo package;
	public IAPPackageGroupInfo group;

	public long Priority
	{
		get
		{
			// Subpriority.
			long count, date;
			IAPStoreUtils.GetPurchaseStats(id, out count, out date);

			// Final priority.
			long priority = CalculatePriority(group.type);
			// Group rank fills the high 32 bits and purchase count the low bits: type 4 with 5
			// purchases gives 3<<32|5.
			priority = priority << 32 | count;

			return priority;
		}
	}

	public long PurchaseCount
	{
		get
		{
			long count, date;
			IAPStoreUtils.GetPurchaseStats(id, out count, out date);
			// Stats last updated outside this offer's sale window count as zero purchases.
			if (date < startTime || date > endTime) return 0;
			return count;
		}
	}

	public bool CanPurchase
	{
		get
		{
			// 联盟才有购买资格
			if(package.alliance_reward_group != 0 && PlayerData.inst.allianceId == 0)
				return false;

			int now = NetServerTime.inst.ServerTimestamp;
			return PurchaseCount < package.times && startTime <= now && now <= endTime;
		}
	}

	public void Decode(Hashtable data)
	{
		DatabaseTools.UpdateData(data, "id", ref id);
		DatabaseTools.UpdateData(data, "group_id", ref group_id);
		DatabaseTools.UpdateData(data, "start_time", ref startTime);
		DatabaseTools.UpdateData(data, "end_time", ref endTime);
		package = ConfigManager.inst.DB_IAPPackage.Get(id);
		group = ConfigManager.inst.DB_IAPPackageGroup.Get(group_id);
	}

	public long LeftTime
	{
		get
		{
			int now = NetServerTime.inst.ServerTimestamp;
			return (startTime <= now && now <= endTime) ? (endTime - now) : 0;
		}
	}

	private static int CalculatePriority(int type)
	{
		switch (type)
		{
			case 1: return 4;
			case 4: return 3;
			case 3: return 2;
			case 2: return 1;
			default: return 0;
		}
	}
}
