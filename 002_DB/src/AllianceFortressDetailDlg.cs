/*
 * Dialog for one alliance fortress, chosen by map coordinate. On open it focuses the map on that
 * tile and loads the fortress record. If the fortress belongs to the player's alliance, it also
 * requests alliance member info. Once the max troop count has loaded, it fills the info panel, the
 * slot container, the title, the state hint and the demolish button, and fortress and march
 * database events keep them current until close. The dialog closes when the fortress is removed,
 * whether a removal event arrives or a refresh finds the record missing.
 */
using System.Collections;
using System.Text;

using I2.Loc;

using UnityEngine;

using DB;

using UI;

public class AllianceFortressDetailDlg : Dialog
{
	public class Parameter : DialogParameter
	{
		/// <summary>
		/// Kingdom/x/y tile of the fortress to show; it is the key used to look up the fortress
		/// record.
		/// </summary>
		public Coordinate cor;
	}

	public AllianceFortressInfo info;
	public AllianceFortressSlotContainer container;
	public UILabel title;
	public UILabel hint;
	public UIWidget m_FocusTarget;
	public UIButton demolishBtn;

	Coordinate fortressCor;
	AllianceFortressData afd;
	/// <summary>
	/// Set when the component is destroyed, so a late LoadMaxTroopCount callback or event does not
	/// update destroyed UI.
	/// </summary>
	bool isDestroy;

	#region dlg life circle
	public override void OnOpen (UIControler.UIParameter orgParam)
	{
		base.OnShow (orgParam);
		Parameter param = orgParam as Parameter;
		// If the parameter is not of this type, fortressCor and afd keep their previous values.
		if (param != null) {
			fortressCor = param.cor;
			afd = DBManager.inst.DB_AllianceFortress.GetDataByCoordinate (param.cor);
		}

		var wp = PVPMapData.ConvertTileKXYToWorldPosition (fortressCor);
		PVPSystem.inst.Map.FocusTile (wp, m_FocusTarget);

		//close teleport button
		UIManager.inst.CloseKingdomTouchCircle ();

		// request alliance member for auth
		if (PlayerData.inst.allianceId == afd.allianceId) {
			Hashtable postData = new Hashtable ();
			postData ["alliance_id"] = PlayerData.inst.allianceId;
			MessageHub.inst.GetPortByAction ("Alliance:getAllianceMemberInfo").SendRequest (postData, null, true);
		}

		// The first fill of the panels waits for this callback; the events subscribed below can
		// also trigger UpdateUI later.
		AllianceBuildUtils.LoadMaxTroopCount (afd,
		                                     () => {
			UpdateUI ();
		}
		);

		AddEventHandler ();
	}

	void OnDestroy ()
	{
		isDestroy = true;
	}

	public override void OnClose (UIControler.UIParameter UIParam)
	{
		base.OnClose (UIParam);

		Clear ();

		RemoveEventHandler ();
	}

	public void OnCloseHandler ()
	{
		UIManager.inst.CloseDlg ();
	}

	void Clear ()
	{
		info.Clear ();
		container.Clear ();
	}
	#endregion

	#region update ui
	void UpdateUI ()
	{
		if (isDestroy) {
			return;
		}

		// Re-reads the record by coordinate, so a fortress that has left the local database closes
		// the dialog instead of rendering.
		var temp = DBManager.inst.DB_AllianceFortress.GetDataByCoordinate (fortressCor);
		if (temp == null) {// it is removed
			OnCloseHandler ();
			return;
		}

		info.SeedData (fortressCor);
		container.SetData (afd);
		title.text = GetTitle ();
		hint.text = GetHintByState (afd.State);

		UpdateDemolishBtnState ();
	}

	/// <summary>
	/// Prefixes the owning alliance's acronym in parentheses when that alliance is in the local
	/// database, e.g. "(ABC)" followed by the localized fortress name; otherwise only the name is
	/// shown.
	/// </summary>
	string GetTitle ()
	{
		AllianceData ad = DBManager.inst.DB_Alliance.Get (afd.OwnerAllianceID);
		StringBuilder sb = new StringBuilder ();
		if (ad != null) {
			sb.Append ("(" + ad.allianceAcronym + ")");
		}

		sb.Append (Utils.XLAT ("alliance_fortress_name"));

		return sb.ToString ();
	}

	void UpdateDemolishBtnState ()
	{
		bool canDim = false;
		// Only members of the fortress's own alliance can demolish, and only if AllianceBuildUtils
		// grants that right.
		if (PlayerData.inst.allianceId == afd.allianceId) {//owner side
			canDim = AllianceBuildUtils.HasRightToDemolish ();
		} else {//non-owner side
			canDim = false;
		}

		demolishBtn.isEnabled = canDim;
	}
	#endregion

	#region event handler
	void AddEventHandler ()
	{
		DBManager.inst.DB_AllianceFortress.onDataUpdate += OnFortressUpdated;
		DBManager.inst.DB_AllianceFortress.onDataRemoved += OnFortressRemoved;
		DBManager.inst.DB_March.onDataChanged += onMarchDataChangeHandler;
	}

	void onMarchDataChangeHandler (long marchId)
	{
		UpdateUI ();
	}

	void OnFortressRemoved (AllianceFortressData obj)
	{
		if (afd.fortressId == obj.fortressId) {
			OnCloseHandler ();
		}
	}

	void RemoveEventHandler ()
	{
		DBManager.inst.DB_AllianceFortress.onDataUpdate -= OnFortressUpdated;
		DBManager.inst.DB_AllianceFortress.onDataRemoved -= OnFortressRemoved;
		DBManager.inst.DB_March.onDataChanged -= onMarchDataChangeHandler;
	}

	void OnFortressUpdated (AllianceFortressData obj)
	{
		if (afd.fortressId == obj.fortressId) {
			UpdateUI ();
		}
	}
	#endregion

	#region util
	/// <summary>
	/// Maps the fortress state to a localized tip key; building and repairing share the
	/// construction-speed tip, and an unknown state looks up an empty key.
	/// </summary>
	string GetHintByState (string sts)
	{
		string result = string.Empty;
		string key = string.Empty;
		switch (afd.State) {
			case "building":
			case "repairing":
			key = "alliance_fort_troop_construction_speed_tip";
			break;
			case "unDefend":
			key = "alliance_fort_troop_garrison_tip";
			break;
			case "defending":
			key = "alliance_fort_troop_hospital_tip";
			break;
			case "broken":
			key = "alliance_fort_troop_repair_tip";
			break;
			case "demolishing":
			key = "alliance_fort_troop_recapture_tip";
			break;
			default:
			key = string.Empty;
			break;
		}

		result = ScriptLocalization.Get (key);

		return result;
	}
	#endregion

	#region button event
	/// <summary>
	/// ConfirmDemolish runs only on confirm; no callback is given for cancel.
	/// </summary>
	public void OnDemolishBtnClicked ()
	{
		string content = ScriptLocalization.Get ("alliance_buildings_fort_confirm_demolish_description");
		string title = ScriptLocalization.Get ("alliance_buildings_confirm_placement_button");
		string BTNconfirm = ScriptLocalization.Get ("id_uppercase_confirm");
		string BTNcancel = ScriptLocalization.Get ("id_uppercase_cancel");

		UIManager.inst.ShowConfirmationBox (title, content, BTNconfirm, BTNcancel,
		                                    ChooseConfirmationBox.ButtonState.BothButton, ConfirmDemolish, null);
	}

	/// <summary>
	/// Sends the fortress's kingdom and x/y to the server, then calls OnCloseButtonPress at once
	/// without waiting for a reply.
	/// </summary>
	void ConfirmDemolish ()
	{
		Hashtable postData = new Hashtable ();
		postData.Add ("k", afd.Location.K);
		postData.Add ("x", afd.Location.X);
		postData.Add ("y", afd.Location.Y);

		MessageHub.inst.GetPortByAction ("Map:takeBackAllianceFortress").SendRequest (postData, null, true);

		OnCloseButtonPress ();
	}
	#endregion
}
