using UnityEngine;
using DB;

/// <summary>
/// Entry for marches that stay at a fortress demolishing it: one entry a fortress, listing its
/// march's owner and how many players demolish it, with the time the demolition has left.
/// </summary>
public class AllianceWar_MainDlg_Stay_Slot : AllianceWar_MainDlg_Slot
{
	public class StaySlotParameter : AllianceWar_MainDlg_Slot.SlotParameter
	{
		/// <summary>
		/// The players demolishing the fortress.
		/// </summary>
		public int userCount;
	}

	protected class Data
	{
		public long marchId;
	}

	[System.Serializable]
	protected class Panel
	{
		public AllianceWar_MainDlg_RallyList memberList;
		public UILabel stayTime;
		public AllianceWar_TargetSlot targetSlot;
	}

	[SerializeField]
	protected Panel panel;

	protected Data data = new Data();

	/// <summary>
	/// Does nothing unless the parameter is a StaySlotParameter and the march is in the table.
	/// </summary>
	public override void Setup(long id, AllianceWar_MainDlg_Slot.SlotParameter param)
	{
		StaySlotParameter p = param as StaySlotParameter;
		MarchData marchData = DBManager.inst.DB_March.Get(id);
		if (p == null || marchData == null)
		{
			return;
		}
		data.marchId = id;
		UserData owner = DBManager.inst.DB_User.Get(marchData.ownerUid);
		// The shared param keeps the last entry's values, so every field is set.
		AllianceWar_MainDlg_RallyList.param.ownerName = owner != null ? owner.userName : string.Empty;
		AllianceWar_MainDlg_RallyList.param.ownerPortrait = owner != null ? owner.portrait : 0;
		AllianceWar_MainDlg_RallyList.param.memberCount = p.userCount;
		AllianceWar_MainDlg_RallyList.param.canJoin = false;
		AllianceWar_MainDlg_RallyList.param.isAttack = marchData.ownerAllianceId == PlayerData.inst.allianceId;
		AllianceWar_MainDlg_RallyList.param.rallyType = AllianceWar_MainDlg_RallyList.Params.RallyListType.FORTRESS;
		panel.memberList.Setup(AllianceWar_MainDlg_RallyList.param);

		OnSecond(NetServerTime.inst.ServerTimestamp);
	}

	/// <summary>
	/// Once the march or its fortress is gone, the war data is loaded again so the list is rebuilt.
	/// </summary>
	public void OnSecond(int timeStamp)
	{
		MarchData marchData = DBManager.inst.DB_March.Get(data.marchId);
		AllianceFortressData fortressData = marchData != null ? DBManager.inst.DB_AllianceFortress.GetDataByCoordinate(marchData.targetLocation) : null;
		if (fortressData != null)
		{
			panel.stayTime.text = string.Format("{0} {1}", Utils.XLAT("alliance_fort_status_demolishing"), Utils.FormatTime1(AllianceBuildUtils.GetBuildingJobLeftTime(fortressData)));
		}
		else
		{
			PlayerData.inst.allianceWarManager.LoadDatas();
		}
	}

	public void OnEnable()
	{
		Oscillator.Instance.secondEvent += OnSecond;
	}

	public void OnDisable()
	{
		Oscillator.Instance.secondEvent -= OnSecond;
	}
}
