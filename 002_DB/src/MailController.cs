using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UI;

/// <summary>
/// The player's mail: every mail the server sends (the mail push, list and send replies, which
/// MailAPI publishes through GameEngine's events) is kept here by id and in the local mail store.
/// Commands go through MailAPI; local flags change when the server accepts them.
/// </summary>
public class MailController
{
	/// <summary>
	/// The received mails, newest first. Next and previous stay within the category of the mail
	/// they start from, so a thread never steps into a report.
	/// </summary>
	public class MailList
	{
		private List<AbstractMailEntry> _mails = new List<AbstractMailEntry>();

		public void Add(AbstractMailEntry mail)
		{
			int index = 0;
			while (index < _mails.Count && _mails[index].timeAsInt >= mail.timeAsInt)
			{
				index++;
			}
			_mails.Insert(index, mail);
		}

		public void Remove(AbstractMailEntry mail)
		{
			_mails.Remove(mail);
		}

		/// <summary>
		/// The next older mail of the same category, or null.
		/// </summary>
		public AbstractMailEntry GetNextMail(AbstractMailEntry mail)
		{
			int index = _mails.IndexOf(mail);
			if (index < 0)
				return null;
			for (int i = index + 1; i < _mails.Count; i++)
			{
				if (_mails[i].category == mail.category)
					return _mails[i];
			}
			return null;
		}

		/// <summary>
		/// The next newer mail of the same category, or null.
		/// </summary>
		public AbstractMailEntry GetPreMail(AbstractMailEntry mail)
		{
			int index = _mails.IndexOf(mail);
			for (int i = index - 1; i >= 0; i--)
			{
				if (_mails[i].category == mail.category)
					return _mails[i];
			}
			return null;
		}
	}

	/// <summary>
	/// An attachment not yet claimed (2 is claimed, 0 none).
	/// </summary>
	private const int ATTACHMENT_UNCLAIMED = 1;

	private MailAPI _api;
	private ClientMailStorage _storage = new ClientMailStorage();
	private MailList _currentList = new MailList();
	private bool _inited = false;

	public Dictionary<long, AbstractMailEntry> mailsById = new Dictionary<long, AbstractMailEntry>();

	public MailController(MailAPI api)
	{
		_api = api;
		_api.parent = this;
	}

	public MailAPI API
	{
		get { return _api; }
	}

	public ClientMailStorage MailStorage
	{
		get { return _storage; }
	}

	public MailList CurrentList
	{
		get { return _currentList; }
	}

	/// <summary>
	/// Opens the player's mail store and starts listening; runs once.
	/// </summary>
	public void Init()
	{
		if (_inited)
			return;
		_inited = true;
		_storage.Initialize();
		_api.Initialize();
		GameEngine.Instance.events.onReceiveMail += OnReceiveMail;
		GameEngine.Instance.events.onReceiveFavMail += OnReceiveMail;
		GameEngine.Instance.events.onUpdateMail += OnUpdateMail;
	}

	private void OnReceiveMail(Hashtable mail, bool isNew)
	{
		OnUpdateMail(mail);
	}

	/// <summary>
	/// A known mail takes the new data in place, so views holding it refresh; a new one is stored.
	/// </summary>
	private void OnUpdateMail(Hashtable mail)
	{
		if (mail == null || mail["mail_id"] == null)
			return;
		long mailId = long.Parse(mail["mail_id"].ToString());
		AbstractMailEntry entry;
		if (mailsById.TryGetValue(mailId, out entry))
		{
			entry.ApplyData(mail);
			_storage.UpdateMailEntry(entry);
			return;
		}
		entry = _storage.StoreMail(mail);
		entry.controller = this;
		entry.mailAPI = _api;
		mailsById[entry.mailID] = entry;
		_currentList.Add(entry);
	}

	public void ComposeMail(List<string> recipients)
	{
		UIManager.inst.OpenDlg("Mail/MailComposeDlg", new MailComposeDlg.Parameter() { recipents = recipients }, true, true, true);
	}

	/// <summary>
	/// Opens the compose dialog addressed to the whole alliance; the members are shown and cannot
	/// be edited.
	/// </summary>
	public void SendAllianceMail(long allianceId, List<string> members)
	{
		UIManager.inst.OpenDlg("Mail/MailComposeDlg", new MailComposeDlg.Parameter()
		{
			isAllianceMail = true,
			allianceID = allianceId,
			recipents = members
		}, true, true, true);
	}

	public void SendAllianceMail(long allianceId, string content, Action callBack)
	{
		_api.SendAllianceMail(allianceId, content, callBack);
	}

	public void ValidateRecipient(ArrayList recipients, Action<bool, object> callBack)
	{
		_api.ValidateRecipient(recipients, callBack);
	}

	/// <summary>
	/// The reply's mails reach OnUpdateMail before the callback runs.
	/// </summary>
	public void SendMail(ArrayList recipientUids, string content, Action callBack)
	{
		_api.SendMail(recipientUids, content, callBack);
	}

	public void TagFavToMail(long mailId, bool isFavorite, int category)
	{
		Dictionary<long, bool> mails = new Dictionary<long, bool>();
		mails.Add(mailId, isFavorite);
		_api.TagFavorite(mails, category, () =>
		{
			AbstractMailEntry entry;
			if (mailsById.TryGetValue(mailId, out entry))
			{
				entry.isFavorite = isFavorite;
				_storage.UpdateMailEntry(entry);
			}
		});
	}

	/// <summary>
	/// Only unread mails are sent. Without notifyServer the flags change locally alone.
	/// </summary>
	public void MarkMailAsRead(int category, List<AbstractMailEntry> mails, bool notifyServer)
	{
		List<AbstractMailEntry> unread = mails.FindAll((AbstractMailEntry m) => { return !m.isRead; });
		if (unread.Count == 0)
			return;
		if (!notifyServer)
		{
			SetRead(unread);
			return;
		}
		List<long> ids = unread.ConvertAll((AbstractMailEntry m) => { return m.mailID; });
		_api.TagRead(category, ids, () =>
		{
			SetRead(unread);
		});
	}

	private void SetRead(List<AbstractMailEntry> mails)
	{
		for (int i = 0; i < mails.Count; i++)
		{
			mails[i].isRead = true;
			_storage.UpdateMailEntry(mails[i]);
		}
	}

	/// <summary>
	/// Mails with an unclaimed attachment are kept; the callback is told whether any was kept.
	/// </summary>
	public void DeleteMailList(int category, List<AbstractMailEntry> mails, Action<bool> callBack)
	{
		List<AbstractMailEntry> deletable = mails.FindAll((AbstractMailEntry m) => { return m.attachment_status != ATTACHMENT_UNCLAIMED; });
		bool notDeleteFully = deletable.Count < mails.Count;
		List<long> ids = deletable.ConvertAll((AbstractMailEntry m) => { return m.mailID; });
		_api.DeleteMail(category, ids, () =>
		{
			for (int i = 0; i < deletable.Count; i++)
			{
				mailsById.Remove(deletable[i].mailID);
				_currentList.Remove(deletable[i]);
				_storage.DeleteMail(deletable[i].mailID);
			}
			if (callBack != null)
			{
				callBack(notDeleteFully);
			}
		});
	}

	/// <summary>
	/// Keeps the stored copy in step once an attachment is claimed.
	/// </summary>
	public void MailGainAttachChanged(AbstractMailEntry mail)
	{
		_storage.UpdateMailEntry(mail);
	}

	/// <summary>
	/// Players the user has mailed with whose name contains the text, ignoring case, sorted.
	/// </summary>
	public List<string> GetMatchingContactsForSubstring(string text)
	{
		List<string> result = new List<string>();
		foreach (string stored in _storage.InteractedUsernames())
		{
			string name = StoredNameToName(stored);
			if (name.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0 && !result.Contains(name))
			{
				result.Add(name);
			}
		}
		result.Sort(StringComparer.OrdinalIgnoreCase);
		return result;
	}

	/// <summary>
	/// The store keeps a name quote-doubled and then written as a quoted, escaped string.
	/// </summary>
	private static string StoredNameToName(string stored)
	{
		string name = stored ?? string.Empty;
		if (name.Length >= 2 && name[0] == '"' && name[name.Length - 1] == '"')
		{
			name = Regex.Unescape(name.Substring(1, name.Length - 2));
		}
		return name.Replace("''", "'");
	}
}
