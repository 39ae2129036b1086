using UnityEngine;
using DB;

/// <summary>
/// Entry for a rally of the player's alliance: the upper list is the rallying side, which can be
/// joined, the lower list the target's side, with the target's tile between them and a bar that
/// follows the rally from gathering to marching.
/// </summary>
public class AllianceWar_MainDlg_Rally_Slot : AllianceWar_MainDlg_Slot
{
	protected class Data
	{
		public long rallyId;
		public long marchId;
	}

	[System.Serializable]
	protected class Panel
	{
		public AllianceWar_MainDlg_RallyList aboveList;
		public AllianceWar_MainDlg_RallyList belowList;
		public AllianceWar_TargetSlot targetSlot;
		public UISlider rallyProgress;
		public UILabel rallyProgressText;
	}

	[SerializeField]
	protected Panel panel;

	protected Data data = new Data();

	/// <summary>
	/// Set once the entry is destroyed; a rebuild of the list destroys entries that a later call
	/// may still reach.
	/// </summary>
	protected bool IsDestroy { get; private set; }

	/// <summary>
	/// Both the rally and its war data are needed for the member counts; without either the entry
	/// stays as it was.
	/// </summary>
	public override void Setup(long rallyId)
	{
		if (IsDestroy)
		{
			return;
		}

		RallyData rallyData = DBManager.inst.DB_Rally.Get(rallyId);
		AllianceWarManager.WarData warData = PlayerData.inst.allianceWarManager.GetData(rallyId);
		if (rallyData != null && warData != null)
		{
			data.rallyId = rallyId;
			SetupAboveList(rallyData, rallyData.ownerUid, rallyData.ownerAllianceId, warData.rallyCount);
			SetupBelowList(rallyData, rallyData.targetUid, rallyData.targetAllianceId, warData.defenseCount);
			SetupTargetSlot(rallyData);
			RefreshTime();
			// The entry's hall of war part holds its detail buttons (RallyDlg, DefenseDlg).
			HallOfWarSlot hallOfWar = GetComponent<HallOfWarSlot>();
			if (hallOfWar != null)
			{
				hallOfWar.Setup(rallyId);
			}
		}
	}

	/// <summary>
	/// The rallying side, joinable. The shared param keeps the last entry's values, so the portrait
	/// is cleared first; a name shows as "[ABC]Name" with an alliance.
	/// </summary>
	protected virtual void SetupAboveList(RallyData rallyData, long uid, long allianceId, int memberCount)
	{
		SetOwner(uid, allianceId);
		AllianceWar_MainDlg_RallyList.param.memberCount = memberCount;
		AllianceWar_MainDlg_RallyList.param.canJoin = true;
		AllianceWar_MainDlg_RallyList.param.isAttack = true;
		AllianceWar_MainDlg_RallyList.param.rallyType = AllianceWar_MainDlg_RallyList.Params.RallyListType.MEMBER;
		panel.aboveList.Setup(AllianceWar_MainDlg_RallyList.param);
	}

	/// <summary>
	/// The target's side, which cannot be joined from here.
	/// </summary>
	protected virtual void SetupBelowList(RallyData rallyData, long uid, long allianceId, int memberCount)
	{
		SetOwner(uid, allianceId);
		AllianceWar_MainDlg_RallyList.param.memberCount = memberCount;
		AllianceWar_MainDlg_RallyList.param.canJoin = false;
		AllianceWar_MainDlg_RallyList.param.isAttack = false;
		AllianceWar_MainDlg_RallyList.param.rallyType = AllianceWar_MainDlg_RallyList.Params.RallyListType.MEMBER;
		panel.belowList.Setup(AllianceWar_MainDlg_RallyList.param);
	}

	/// <summary>
	/// The target's city, on the SmallViewport layer that the list's viewport camera draws.
	/// </summary>
	protected virtual void SetupTargetSlot(RallyData rallyData)
	{
		panel.targetSlot.layerIndex = LayerMask.NameToLayer("SmallViewport");
		panel.targetSlot.SetCity(rallyData.targetCityId);
	}

	/// <summary>
	/// Gathering fills the bar as the wait runs out (300 s left of 600 s gives 0.5), then it stays
	/// full until the rally's march leaves and follows that march. Once the rally or its march is
	/// gone the bar hides and the war data is loaded again, so the list is rebuilt.
	/// </summary>
	protected virtual void RefreshTime()
	{
		int now = NetServerTime.inst.ServerTimestamp;
		RallyData rallyData = DBManager.inst.DB_Rally.Get(data.rallyId);
		MarchData marchData = rallyData != null ? DBManager.inst.DB_March.Get(rallyData.rallyMarchId) : null;
		if (rallyData != null && rallyData.state == RallyData.RallyState.waitRallying)
		{
			int leftTime = Mathf.Max(0, rallyData.waitTimeDuration.endTime - now);
			panel.rallyProgress.gameObject.SetActive(true);
			panel.rallyProgressText.text = string.Format("{0} {1}", Utils.XLAT("war_rally_rallying"), Utils.FormatTime(leftTime, false));
			panel.rallyProgress.value = 1 - leftTime * rallyData.waitTimeDuration.oneOverTimeDuration;
		}
		else if (rallyData != null && rallyData.state == RallyData.RallyState.waitAttacking)
		{
			panel.rallyProgress.gameObject.SetActive(true);
			panel.rallyProgressText.text = Utils.XLAT("war_rally_uppercase_rallied");
			panel.rallyProgress.value = 1;
		}
		else if (rallyData != null && rallyData.state == RallyData.RallyState.attacking && marchData != null && marchData.IsExpedition)
		{
			panel.rallyProgress.gameObject.SetActive(true);
			panel.rallyProgressText.text = string.Format("{0} {1}", Utils.XLAT("war_rally_marching"), Utils.FormatTime(marchData.endTime - now, false));
			panel.rallyProgress.value = (now - marchData.startTime) * marchData.timeDuration.oneOverTimeDuration;
		}
		else
		{
			panel.rallyProgress.gameObject.SetActive(false);
			PlayerData.inst.allianceWarManager.LoadDatas();
		}
	}

	private void SetOwner(long uid, long allianceId)
	{
		UserData userData = DBManager.inst.DB_User.Get(uid);
		AllianceData allianceData = DBManager.inst.DB_Alliance.Get(allianceId);
		AllianceWar_MainDlg_RallyList.param.ownerPortrait = 0;
		if (userData != null)
		{
			if (allianceData != null)
			{
				AllianceWar_MainDlg_RallyList.param.ownerName = string.Format("[{0}]{1}", allianceData.allianceAcronym, userData.userName);
			}
			else
			{
				AllianceWar_MainDlg_RallyList.param.ownerName = userData.userName;
			}
			AllianceWar_MainDlg_RallyList.param.ownerPortrait = userData.portrait;
		}
	}

	public void OnSecond(int timeStamp)
	{
		RefreshTime();
	}

	public void OnEnable()
	{
		Oscillator.Instance.secondEvent += OnSecond;
	}

	public void OnDisable()
	{
		Oscillator.Instance.secondEvent -= OnSecond;
	}

	public void OnDestroy()
	{
		IsDestroy = true;
	}
}
