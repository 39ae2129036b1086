using System.Collections.Generic;

namespace Chat
{
	/// <summary>
	/// One chat channel (personal, kingdom, alliance or a room): its name and welcome line, and the
	/// messages sent and received in it, oldest first, at most MaxMessages of them.
	/// </summary>
	public class ChatChannel
	{
		public const int MaxMessages = 100;

		public long channelId;
		public string channelName = string.Empty;
		public string channelWelcomeMsg = string.Empty;
		public List<ChatMessage> messages = new List<ChatMessage>();

		public ChatChannel(long channelId)
		{
			this.channelId = channelId;
		}

		public void MessageSend(ChatMessage message)
		{
			Add(message);
		}

		public void MessageReceived(ChatMessage message)
		{
			Add(message);
		}

		private void Add(ChatMessage message)
		{
			messages.Add(message);
			if (messages.Count > MaxMessages)
			{
				messages.RemoveAt(0);
			}
		}
	}
}
