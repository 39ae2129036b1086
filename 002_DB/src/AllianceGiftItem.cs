/*
 * One row in the alliance gift list. SetDetails stores the gift, the player's state for it and its
 * type config, then draws the row at once. While the row is enabled, a once-per-second tick
 * redraws it so the expiry countdown keeps moving. UpdateUI picks the buttons and text from the
 * player's status for the gift. Open sends a request, then redraws and notifies the owner; Clear
 * only notifies the owner, passing the gift id.
 */
using System;
using System.Collections;
using UnityEngine;

public class AllianceGiftItem : MonoBehaviour
{
	public UISprite mGiftIcon;
	public UILabel mGiftTitle;
	public UILabel mDescription;
	public GameObject mOpenBtn;
	public GameObject mClearBtn;
	public Action<int> onClearPressed;
	public Action<int> onOpenPressed;
	
	DB.AllianceGiftData m_AllianceGift;
	DB.UserAllianceGiftData m_UserAllianceGift;
	Gift_TypeInfo m_GiftTypeInfo;

	private void OnEnable()
	{
		// Subscribed only while enabled, so hidden rows stop redrawing and the shared oscillator
		// does not keep this row alive.
		Oscillator.Instance.secondEvent += OnSecond;
	}

	private void OnDisable()
	{
		Oscillator.Instance.secondEvent -= OnSecond;
	}

	private void OnSecond(int timestamp)
	{
		UpdateUI(timestamp);
	}

	public void SetDetails(DB.AllianceGiftData allianceGift, DB.UserAllianceGiftData userAllianceGift)
	{
		m_AllianceGift = allianceGift;
		m_UserAllianceGift = userAllianceGift;
		m_GiftTypeInfo = ConfigManager.inst.DB_Gift_Type.GetData(allianceGift.typeId);
		UpdateUI(Oscillator.Instance.ServerTime.ServerTimestamp);
	}

	private void UpdateUI(int timestamp)
	{
		int status = m_UserAllianceGift.status;
		int rewardCount = m_UserAllianceGift.rewardCount;
		int rewardId = m_UserAllianceGift.rewardId;
		int giftPoints = m_GiftTypeInfo.Gift_Points;

		mGiftTitle.text = m_GiftTypeInfo.ID;
		switch (status)
		{
		// Status 1 offers Open until the gift expires, then switches to Clear.
		case 1:
			mOpenBtn.SetActive(true);
			mClearBtn.SetActive(false);
			// An expiry equal to the current timestamp still counts as live, with 0 seconds left.
			if (m_AllianceGift.expire < timestamp)
			{
				mDescription.text = "Expired!";
				mOpenBtn.SetActive(false);
				mClearBtn.SetActive(true);
			}
			else
			{
				// For example, expire 1000 and timestamp 940 give 60 seconds to format.
				int timeInS = m_AllianceGift.expire - timestamp;
                mDescription.text = string.Format("[00AA00]Expires in: {0}", Utils.FormatTime(timeInS, false));
			}
			break;

		// Status 2 shows the reward count, its localized name and the gift points; an unknown item
		// leaves the name empty and logs an error.
		case 2:
			mOpenBtn.SetActive(false);
			mClearBtn.SetActive(true);
			string rewardName = string.Empty;
			ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(rewardId);
            if (itemInfo != null)
            {
                rewardName = I2.Loc.ScriptLocalization.Get(itemInfo.Loc_Name_Id, false);
            }
			else
			{
                Debug.LogError("Can't find reward in shop: " + rewardId);
			}
            mDescription.text = string.Format("{0} x {1}            +{2} Gift Points",rewardCount, rewardName, giftPoints);
			break;

		// Status 3 shows the reward with an expired marker. Any other status changes only the
		// title.
		case 3:
			mOpenBtn.SetActive(false);
			mClearBtn.SetActive(true);
			string rewardName2 = string.Empty;
			ItemStaticInfo itemInfo2 = ConfigManager.inst.DB_Items.GetItem(rewardId);
            if (itemInfo2 != null)
            {
                rewardName2 = I2.Loc.ScriptLocalization.Get(itemInfo2.Loc_Name_Id, false);
            }
            mDescription.text = string.Format("{0} x {1}            [dd0000]Expired!", rewardCount, rewardName2);
			break;
		}
	}

	public void OnOpenBtnPressed()
	{
		Hashtable postData = new Hashtable();
		postData.Add("gift_id", m_AllianceGift.giftId);
		MessageHub.inst.GetPortByAction("Gift:openAllianceGift").SendRequest(postData, OpenGiftCallback, true);
	}

	private void OpenGiftCallback(bool ret, object data)
	{
		// Redraws from the stored gift objects and notifies the owner, whether or not the request
		// succeeded.
		SetDetails(m_AllianceGift, m_UserAllianceGift);
		if (onOpenPressed != null)
		{
			onOpenPressed(m_AllianceGift.giftId);
		}
	}

	public void OnClearBtnPressed()
	{
		if (onClearPressed != null)
		{
			onClearPressed(m_AllianceGift.giftId);
		}
	}
}
