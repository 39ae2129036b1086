using System.Text;
using DB;
using UI;

namespace Chat
{
	/// <summary>
	/// The chat screen: the messages of one channel, oldest first, one "name: text" a line, and an
	/// input to send a line to it. Opened with a personal Parameter it shows the player's private
	/// talk with that player; otherwise the kingdom channel. Its tabs switch to the kingdom, the
	/// alliance's channel or the next of the rooms the player is in; a room's settings and members
	/// open over it, as do the room search (JoinRoomDlg) and the new room's steps
	/// (CreateRoomStepDlg1); the contacts (ContactDlg) open as a dialog of their own. With the
	/// megaphone switched on, a line goes out with a megaphone (owned, or bought with gold) for the
	/// server to broadcast to the kingdom (the megaphone push, SystemMegaphone). It follows new
	/// messages while shown.
	/// </summary>
	public class ChatDlg : Dialog
	{
		public class Parameter : DialogParameter
		{
			public enum ChannelType
			{
				kingdom,
				personal,
				alliance,
				room
			}

			public ChannelType channelType;
			public long privateChannelId;
			public string privateChannelName = string.Empty;
		}

		public UILabel channelName;
		public UILabel messageList;
		public UIInput input;

		public JoinRoomDlg joinRoom;
		public CreateRoomStepDlg1 createRoom;
		public ChatRoomSetting roomSetting;
		public ChatRoomMemberList roomMembers;
		public UIToggle megaphone;

		private const string MEGAPHONE_SHOP_ITEM = "shopitem_megaphone";

		private Parameter.ChannelType _channelType;
		private long _privateChannelId;
		private long _roomChannelId;

		public override void OnShow(UIControler.UIParameter orgParam)
		{
			base.OnShow(orgParam);
			ChatManager chat = GameEngine.Instance.ChatManager;
			Parameter param = orgParam as Parameter;
			if (param != null && param.channelType == Parameter.ChannelType.personal)
			{
				_channelType = Parameter.ChannelType.personal;
				_privateChannelId = param.privateChannelId;
				channelName.text = param.privateChannelName;
			}
			else
			{
				OnKingdomClick();
			}
			chat.onMessageReceived += OnMessageReceived;
			ShowMessages();
		}

		public override void OnHide(UIControler.UIParameter orgParam)
		{
			base.OnHide(orgParam);
			GameEngine.Instance.ChatManager.onMessageReceived -= OnMessageReceived;
		}

		private void OnMessageReceived(ChatMessage message)
		{
			ShowMessages();
		}

		public void OnKingdomClick()
		{
			ShowChannel(Parameter.ChannelType.kingdom, GameEngine.Instance.ChatManager.kingdomChannel);
		}

		/// <summary>
		/// Without an alliance there is no channel: the list stays empty and nothing is sent.
		/// </summary>
		public void OnAllianceClick()
		{
			ShowChannel(Parameter.ChannelType.alliance, GameEngine.Instance.ChatManager.allianceChannel);
		}

		/// <summary>
		/// Each tap steps to the next room the player is in, after the last back to the first.
		/// </summary>
		public void OnRoomClick()
		{
			ChatManager chat = GameEngine.Instance.ChatManager;
			if (chat.roomChannels.Count == 0)
			{
				return;
			}
			int next = (chat.roomChannels.IndexOf(_roomChannelId) + 1) % chat.roomChannels.Count;
			_roomChannelId = chat.roomChannels[next];
			ShowChannel(Parameter.ChannelType.room, chat.GetChannel(_roomChannelId));
		}

		private void ShowChannel(Parameter.ChannelType type, ChatChannel channel)
		{
			_channelType = type;
			channelName.text = channel != null ? channel.channelName : string.Empty;
			ShowMessages();
		}

		public void OnJoinRoomClick()
		{
			joinRoom.Show();
		}

		public void OnCreateRoomClick()
		{
			createRoom.Show();
		}

		/// <summary>
		/// The settings and the members are those of the room shown; elsewhere they do not open.
		/// </summary>
		public void OnRoomSettingClick()
		{
			ChatRoomData room = DBManager.inst.DB_room.GetRoomByChannelId(_roomChannelId);
			if (_channelType == Parameter.ChannelType.room && room != null)
			{
				roomSetting.gameObject.SetActive(true);
				roomSetting.Setup(room);
			}
		}

		public void OnRoomMembersClick()
		{
			ChatRoomData room = DBManager.inst.DB_room.GetRoomByChannelId(_roomChannelId);
			if (_channelType == Parameter.ChannelType.room && room != null)
			{
				roomMembers.gameObject.SetActive(true);
				roomMembers.Setup(room.roomId);
			}
		}

		public void OnContactsClick()
		{
			((ContactDlg)UIManager.inst.OpenDlg("ContactDlg")).OpenDialog();
		}

		/// <summary>
		/// An empty or blank input sends nothing, nor does any input while the chat has not got the
		/// channel yet (before it connected).
		/// </summary>
		public void OnSendClick()
		{
			string text = input.value.Trim();
			ChatChannel channel = Channel();
			if (text.Length == 0 || channel == null)
			{
				return;
			}
			ChatManager chat = GameEngine.Instance.ChatManager;
			if (megaphone.value)
			{
				SendMegaphone(text);
			}
			else if (_channelType == Parameter.ChannelType.personal)
			{
				chat.SendPersonalMessage(_privateChannelId, text);
			}
			else
			{
				chat.SendGroupMessage(channel.channelId, text);
			}
			input.value = string.Empty;
			ShowMessages();
		}

		private void SendMegaphone(string text)
		{
			System.Collections.Hashtable extra = Utils.Hash("message", text);
			if (ItemBag.Instance.GetItemCountByShopID(MEGAPHONE_SHOP_ITEM) > 0)
			{
				ItemBag.Instance.UseItem(ConfigManager.inst.DB_Shop.GetShopData(MEGAPHONE_SHOP_ITEM).Item_InternalId, 1, extra, null);
			}
			else
			{
				ItemBag.Instance.BuyAndUseShopItem(MEGAPHONE_SHOP_ITEM, extra, null);
			}
		}

		/// <summary>
		/// The private talk with a player is taken from the player's own channel: the lines sent to
		/// that player's channel and those that came from it.
		/// </summary>
		private void ShowMessages()
		{
			bool personal = _channelType == Parameter.ChannelType.personal;
			ChatChannel channel = Channel();
			StringBuilder lines = new StringBuilder();
			if (channel != null)
			{
				foreach (ChatMessage message in channel.messages)
				{
					if (personal && message.receiveChannelId != _privateChannelId && message.senderChannelId != _privateChannelId)
					{
						continue;
					}
					if (lines.Length > 0)
					{
						lines.Append('\n');
					}
					lines.Append(message.senderName).Append(": ").Append(message.text);
				}
			}
			messageList.text = lines.ToString();
		}

		private ChatChannel Channel()
		{
			ChatManager chat = GameEngine.Instance.ChatManager;
			switch (_channelType)
			{
				case Parameter.ChannelType.personal:
					return chat.userChannel;
				case Parameter.ChannelType.alliance:
					return chat.allianceChannel;
				case Parameter.ChannelType.room:
					return chat.GetChannel(_roomChannelId);
				default:
					return chat.kingdomChannel;
			}
		}
	}
}
