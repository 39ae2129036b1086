using System.Collections.Generic;
using UnityEngine;
using UI;

/// <summary>
/// The mailbox ("Mail/MailMainDlg", the HUD's mail button): the mails the mail controller holds,
/// newest first, one row each with the sender and the mail's text. On show it asks the server for
/// the list (Mail:getList through the controller's MailAPI) and draws again once the answer's mails
/// are in. A row opens its mail; the compose button opens a new, unaddressed one. The favourites
/// tab shows only the mails marked favourite, asking the server for its favourites list
/// (Mail:getList of category 5); the inbox tab shows all again.
/// </summary>
public class MailMainDlg : Dialog
{
	/// <summary>
	/// The row template, saved inactive: a label with a button.
	/// </summary>
	public UILabel mailRow;
	public UIGrid mailGrid;

	private MailController _controller;
	private List<GameObject> _rows = new List<GameObject>();
	private bool _favorites;

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		_controller = PlayerData.inst.mail;
		DrawList();
		// MailCategory names one category alone, System; the list is asked for it.
		_controller.API.GetList(AbstractMailEntry.InvalidMailID, (int)MailCategory.System, DrawList);
	}

	public void OnInboxTabPressed()
	{
		_favorites = false;
		DrawList();
		_controller.API.GetList(AbstractMailEntry.InvalidMailID, (int)MailCategory.System, DrawList);
	}

	public void OnFavoritesTabPressed()
	{
		_favorites = true;
		DrawList();
		_controller.API.GetFavList(AbstractMailEntry.InvalidMailID, DrawList);
	}

	public void OnComposeBtnPressed()
	{
		_controller.ComposeMail(new List<string>());
	}

	private void DrawList()
	{
		for (int i = 0; i < _rows.Count; i++)
		{
			GameObject.Destroy(_rows[i]);
		}
		_rows.Clear();
		List<AbstractMailEntry> mails = new List<AbstractMailEntry>(_controller.mailsById.Values);
		mails.Sort((a, b) => b.timeAsInt.CompareTo(a.timeAsInt));
		for (int i = 0; i < mails.Count; i++)
		{
			AbstractMailEntry mail = mails[i];
			if (_favorites && !mail.isFavorite)
			{
				continue;
			}
			GameObject row = NGUITools.AddChild(mailGrid.gameObject, mailRow.gameObject);
			row.GetComponent<UILabel>().text = mail.sender + ": " + mail.GetBodyString();
			row.GetComponent<UIButton>().onClick.Add(new EventDelegate(() => mail.Display()));
			row.SetActive(true);
			_rows.Add(row);
		}
		mailGrid.repositionNow = true;
	}
}
