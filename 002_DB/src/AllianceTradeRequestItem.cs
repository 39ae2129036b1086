/*
 * One row in the trade request list, showing the requester's portrait, name, power and the icon of
 * the wanted resource. The player's own request shows a cancel button and a countdown. Update
 * decrements that countdown each frame and rebuilds the dialog's request list when it runs out.
 * Other members' requests show a send button, which opens the send-resources popup with tax and
 * capacity taken from the marketplace level.
 */
using UnityEngine;
using UI;

public class AllianceTradeRequestItem : MonoBehaviour 
{
	public UITexture mPlayerIcon;
	public UILabel mPlayerName;
	public UILabel mPowerAmount;
	public UISprite mNeedIcon;

	public GameObject mSendBtn;
	public GameObject mCancelBtn;

	public UILabel mTimeLeft;


	/// <summary>
	/// Seconds remaining, counted down in Update only for the player's own request.
	/// </summary>
	private double _secondsLeft;

	private long _jobID;
	private long _uid;
	private Coordinate _loc = new Coordinate();

	public void SetDetails (long jobID, long UID, string playerName, string portrait, int power, CityManager.ResourceTypes resType, double timeLeft, Coordinate loc)
	{
		_jobID = jobID;
		_uid = UID;
		_loc = loc;

		_secondsLeft = timeLeft;

		BuilderFactory.Instance.HandyBuild(mPlayerIcon, portrait, null, true);
		mPlayerName.text = playerName;
		mPowerAmount.text = Utils.FormatThousands(power.ToString ());

		// A resource type not listed here keeps the prefab's sprite.
		switch (resType) {
			case CityManager.ResourceTypes.FOOD:
				mNeedIcon.spriteName = "food_icon";
				break;
			case CityManager.ResourceTypes.WOOD:
				mNeedIcon.spriteName = "wood_icon";
				break;
			case CityManager.ResourceTypes.SILVER:
				mNeedIcon.spriteName = "silver_icon";
				break;
			case CityManager.ResourceTypes.ORE:
				mNeedIcon.spriteName = "ore_icon";
				break;
		}

		if( UID == PlayerData.inst.uid ) {
			mSendBtn.SetActive(false);
			mCancelBtn.SetActive(true);
			mTimeLeft.gameObject.SetActive(true);
		}
		else												
		{
			mSendBtn.SetActive(true);
			mCancelBtn.SetActive(false);
			mTimeLeft.gameObject.SetActive(false);
		}
	}

	public void OnSendBtnPressed()
	{
		int lvl = CityManager.inst.GetHighestBuildingLevelFor ("marketplace");
		if (lvl < 1)
			lvl = 1;
		BuildingInfo buildInfo = ConfigManager.inst.DB_Building.GetData ("marketplace", lvl);
		
		AllianceSendResources.Parameter parameter = new AllianceSendResources.Parameter();
		parameter.Uid = _uid;
		parameter.TaxPercent = buildInfo.Benefit_Value_2;
		parameter.MaxResourceLoad = ConfigManager.inst.DB_BenefitCalc.GetFinalData((int)buildInfo.Benefit_Value_1, "calc_trade_capacity");
		parameter.TargetLocation = _loc;
		UIManager.inst.OpenPopup("AllianceSendTradePopup", parameter);
	}

	public void OnCancelBtnPressed()
	{
		// CancelCallback rebuilds the dialog's list whatever the reply is.
		MessageHub.inst.GetPortByAction("Alliance:cancelTradeHelp").SendRequest(Utils.Hash(
			"uid", _uid,
			"job_id", _jobID), 
		                                                                          CancelCallback);
	}

	private void CancelCallback (bool ret, object data)
	{
		Utils.FindClass<AllianceTradeDlg>().RefreshRequests ();
	}

	void Update()
	{
		if (_uid == PlayerData.inst.uid) {
			_secondsLeft -= Time.deltaTime;
			
			// Once time runs out, RefreshRequests is called each frame until the rebuild destroys
			// this row; the rebuild skips the expired request.
			if (_secondsLeft > 0)
				mTimeLeft.text = Utils.ConvertSecsToString (_secondsLeft);
			else
				Utils.FindClass<AllianceTradeDlg>().RefreshRequests ();
		}
	}
}
