using System.Text;
using UI;

namespace Chat
{
	/// <summary>
	/// The chat screen: the messages of one channel, oldest first, one "name: text" a line, and an
	/// input to send a line to it. Opened with a personal Parameter it shows the player's private
	/// talk with that player; otherwise the kingdom channel. It follows new messages while shown.
	/// </summary>
	public class ChatDlg : Dialog
	{
		public class Parameter : DialogParameter
		{
			public enum ChannelType
			{
				kingdom,
				personal
			}

			public ChannelType channelType;
			public long privateChannelId;
			public string privateChannelName = string.Empty;
		}

		public UILabel channelName;
		public UILabel messageList;
		public UIInput input;

		private Parameter.ChannelType _channelType;
		private long _privateChannelId;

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
				_channelType = Parameter.ChannelType.kingdom;
				ChatChannel kingdom = chat.kingdomChannel;
				channelName.text = kingdom != null ? kingdom.channelName : string.Empty;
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

		/// <summary>
		/// An empty or blank input sends nothing, nor does any input while the chat has not got the
		/// channel yet (before it connected).
		/// </summary>
		public void OnSendClick()
		{
			string text = input.value.Trim();
			if (text.Length == 0 || Channel() == null)
			{
				return;
			}
			ChatManager chat = GameEngine.Instance.ChatManager;
			if (_channelType == Parameter.ChannelType.personal)
			{
				chat.SendPersonalMessage(_privateChannelId, text);
			}
			else
			{
				chat.SendGroupMessage(chat.kingdomChannelId, text);
			}
			input.value = string.Empty;
			ShowMessages();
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
			return _channelType == Parameter.ChannelType.personal ? chat.userChannel : chat.kingdomChannel;
		}
	}
}
