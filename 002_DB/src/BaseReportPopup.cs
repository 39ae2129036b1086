/*
 * Popup base for a single mail report, shown from a Parameter carrying an AbstractMailEntry.
 * OnShow stores the parameter and Init copies the entry's time, id and favorite flag before
 * UpdateIconState sets up the icons and labels. Bookmark, delete and share buttons change that
 * state. Bookmarking and deleting go through PlayerData.inst.mail. Delete first asks for
 * confirmation, and ConfirmDeleteCallBack then either only unbookmarks a favorite or sends the
 * delete request. Sharing is limited by a cooldown whose last-share timestamp is kept in
 * PlayerPrefs.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UI;
using I2.Loc;

public class BaseReportPopup : UI.Popup {

	/// <summary>
	/// Filled by Init from param.mail; the handlers below rely on Init having run first.
	/// </summary>
	protected long mailtime;
	protected long mailID;
	protected Parameter param;
	
	private const string shareprefix = "SharedMail";

	protected AbstractMailEntry maildata;
	public UILabel title;
	public UILabel coordinate;
	public UILabel time;
	public UITexture headerTexture;

	//icons
	public GameObject favIcon;
	public GameObject favBaseIcon;
	public GameObject delIcon;
	public GameObject shareIcon;

	protected bool isFavorite = false;
	protected bool canShare = false;
	/// <summary>
	/// Share cooldown in seconds: 10 * 60 = 600.
	/// </summary>
	private const int timelast = 10 * 60;
	
	public void OnCloseBtnPressed()
	{
		UIManager.inst.CloseTopPopup();
	}

	public void OnDeleteMail()
	{
		OnDeleteBtnClicked();
	}

	public void OnBookmarkMail()
	{
		// Flips the local flag first, so the server call and UpdateIconState below both use the
		// new value.
		isFavorite = !isFavorite;
		if(favIcon != null)
		{
			favIcon.SetActive(isFavorite);
			maildata.isFavorite = isFavorite;
		}
		PlayerData.inst.mail.TagFavToMail(mailID, isFavorite , (int)maildata.category);
		UpdateIconState();
	}

	// Go to these target place where battle happend
	protected void GoToTargetPlace( int k, int x, int y ) {

		// The target is stored as a pending request on PVPMap, and the world map is loaded only
		// when the game is not already in PVP mode.
		PVPMap.PendingGotoRequest = new Coordinate( k, x, y);
		if( GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode )
		{
			CitadelSystem.inst.OnLoadWorldMap();
		}
		// Closes every popup and then the dialog, so the report and anything under it go away
		// before the map shows the target.
		UIManager.inst.CloseAllPopup();
		UIManager.inst.CloseDlg();

	}

	/// <summary>
	/// Opens a two-button confirm; only the right ("yes") button has a handler, and the left and
	/// close buttons just dismiss it.
	/// </summary>
	public void OnDeleteBtnClicked()
	{
		string Content = ScriptLocalization.Get("mail_delete_confirm",false);
		string btnyestext = ScriptLocalization.Get("delete_mail_choice_yes",false);
		string btnnotext = ScriptLocalization.Get("delete_mail_choice_no",false);
		string title = ScriptLocalization.Get("id_uppercase_confirm",false);

		UIManager.inst.OpenPopup("DoubleButtonPopup", new DoubleButtonPopup.Parameter()
		                         {
			setType = DoubleButtonPopup.SetType.legacy,

			title = title,
			leftButtonText = btnnotext,
			leftButtonClickEvent = null,
			closeButtonCallbackEvent = null,
			rightButtonText = btnyestext,
			rightButtonClickEvent = ConfirmDeleteCallBack,
			description = Content
		});
	}

	public virtual void OnShareBtnClicked()
	{
		if(PlayerData.inst.allianceId == 0)
		{
			string Content = ScriptLocalization.Get("toast_battle_report_share_no_alliance", false);
			UIManager.inst.toast.Show(Content, null, 4.0f, true);
			canShare = false;
		}
		else
		{

			// A stored value of 0 means no share has been recorded yet (PlayerPrefs returns the
			// default 0 when the key is absent).
			int lastshare = PlayerPrefs.GetInt(shareprefix,0);
			int difftime;
			if(lastshare == 0)
			{
				// Forces the first share past the cooldown check: 601 > 600.
				difftime = timelast + 1;
			}
			else
			{
				difftime = NetServerTime.inst.ServerTimestamp - lastshare;
			}
			// Example: the last share was 250 s ago, so difftime = 250, which is not > 600, and
			// the wait toast is shown instead of sharing.
			if(difftime > timelast)
			{
				UIManager.inst.ShowBasicToast("toast_battle_report_share_success");

				PlayerPrefs.SetInt(shareprefix, NetServerTime.inst.ServerTimestamp);

				// canShare records the result of this check for code that runs after it.
				canShare = true;
			}
			else
			{
				Dictionary<string,string> para = new Dictionary<string,string>();
				// Remaining minutes use integer division: (600 - 250) / 60 = 5, so the toast says
				// 5, not 5.83.
				para.Add("0", ((timelast - difftime) / 60).ToString());
				string Content = ScriptLocalization.GetWithPara("toast_battle_report_share_wait", para);
				UIManager.inst.toast.Show(Content, null, 4.0f, true);

				canShare = false;
			}
		}
	}

	private void ConfirmDeleteCallBack()
	{
		// A favorite is not deleted here; OnBookmarkMail unbookmarks it on the server, and the
		// popup closes.
		if(maildata.isFavorite)
		{
			OnBookmarkMail();
			UIManager.inst.ClosePopup(ID);
		}
		else
		{
			// Sends a delete for a list that holds only this entry; the popup stays open until
			// OnDeleteFavCallBack reports the result.
			PlayerData.inst.mail.DeleteMailList((int)maildata.category, new List<AbstractMailEntry>(){maildata}, OnDeleteFavCallBack);
		}
	}

	/**
	 *	check if delelt delete message, but it contains un-claimed rewards
	 */
	private void OnDeleteFavCallBack(bool notDeleteFully)
	{
		// On a partial delete the notice opens and the report popup stays open; otherwise the
		// popup closes.
		if (notDeleteFully)
		{
			MessageBoxWith1Button.Parameter paramMsg = new MessageBoxWith1Button.Parameter();
			paramMsg.Title = Utils.XLAT("embassy_uppercase_notice");
			paramMsg.Content = Utils.XLAT("mail_delete_attachments_not_deleted_notice");
			paramMsg.Okay = "OKAY";
			UIManager.inst.OpenPopup("MessageBoxWith1Button", paramMsg);
		}
		else
		{
			UIManager.inst.ClosePopup(ID); 
		}
	}
	
	/// <summary>
	/// Shared mail hides the favorite, favorite-base, delete and share icons. The delete icon shows
	/// only for a non-favorite, so a favorite has to be unbookmarked before it can be deleted.
	/// </summary>
	private void UpdateIconState()
	{
		if( favIcon != null)
			favIcon.SetActive(isFavorite && !maildata.isShared);
		if( favBaseIcon != null)
			favBaseIcon.SetActive(maildata.category != MailCategory.System && !maildata.isShared);
		if( delIcon != null)
			delIcon.SetActive(!isFavorite && !maildata.isShared);
		if( shareIcon != null)
			shareIcon.SetActive(true && !maildata.isShared);
		if( time != null)
			time.text = Utils.FormatTimeForMail(mailtime);
		if( coordinate != null)
		{
			// Only WarMessage entries have a coordinate; for other mail the coordinate label keeps
			// its previous text.
			WarMessage message = maildata as WarMessage;
			if( message != null)
				coordinate.text = (maildata as WarMessage).Cordinate();
		}

		if( title != null)
		{
			title.text = Utils.RemoveBBCode(maildata.GetTitleString());
		}
	}

	private void Init()
	{
		// Init reads param.mail directly, so OnShow needs a Parameter with a non-null mail.
		mailtime = param.mail.timeAsInt;
		mailID = param.mail.mailID;
		maildata = param.mail;
		isFavorite = param.mail.isFavorite;

		UpdateIconState();
	}

	public override void OnShow(UIControler.UIParameter orgParam = null)
	{
		base.OnShow(orgParam);
		param = orgParam as Parameter;
		Init();
	}

	public override void OnHide(UIControler.UIParameter orgParam = null)
	{
		// Releases the header texture through BuilderFactory before the base hide runs.
		if (null != headerTexture)
		{
			BuilderFactory.Instance.Release(headerTexture);
		}
		
		base.OnHide(orgParam);
	}

	public class Parameter : UI.Popup.PopupParameter
	{
		public Hashtable hashtable;
		public AbstractMailEntry mail;

	}
}
