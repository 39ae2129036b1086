using UnityEngine;
using UI;
using Chat;

/// <summary>
/// The HUD's chat line: the latest message the player received, as "name: text"; a tap opens the
/// chat.
/// </summary>
public class ChatMiniDlg : MonoBehaviour
{
	public UILabel lastMessage;

	private bool _listening;

	public void Init()
	{
		lastMessage.text = string.Empty;
		ChatManager chat = GameEngine.Instance.ChatManager;
		if (chat != null && !_listening)
		{
			chat.onMessageReceived += OnMessageReceived;
			_listening = true;
		}
	}

	private void OnMessageReceived(ChatMessage message)
	{
		lastMessage.text = message.senderName + ": " + message.text;
	}

	void OnDestroy()
	{
		if (_listening && GameEngine.IsAvailable && GameEngine.Instance.ChatManager != null)
		{
			GameEngine.Instance.ChatManager.onMessageReceived -= OnMessageReceived;
		}
	}

	void OnClick()
	{
		UIManager.inst.OpenDlg("ChatDlg", null, true, true, true);
	}
}
