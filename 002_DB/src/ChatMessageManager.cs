using System.Collections.Generic;
using I2.Loc;

/// <summary>
/// Posts the game's own notices into the player's alliance chat: a finished trade, a started
/// rally and a forged equipment. Each carries trace data of its kind; a player with no alliance
/// has no channel, so nothing is sent.
/// </summary>
public static class ChatMessageManager
{
	/// <summary>
	/// resourceKey is the localization key of the traded resource (e.g. "id_food"); it may be empty.
	/// </summary>
	public static void SendTradeMessage(string resourceKey)
	{
		Dictionary<string, string> paras = new Dictionary<string, string>();
		paras.Add("0", string.IsNullOrEmpty(resourceKey) ? string.Empty : ScriptLocalization.Get(resourceKey, false));
		SendAllianceMessage(ScriptLocalization.GetWithPara("chat_alliance_trade_description", paras), ChatTraceData.TraceType.Trade, new string[] { resourceKey });
	}

	/// <summary>
	/// The trace keeps the rally id and the target's K, X and Y, so a reader can jump to it.
	/// </summary>
	public static void SendStartRallyMessage(long rallyId, Coordinate location)
	{
		Dictionary<string, string> paras = new Dictionary<string, string>();
		paras.Add("0", location.X.ToString());
		paras.Add("1", location.Y.ToString());
		SendAllianceMessage(ScriptLocalization.GetWithPara("chat_alliance_rally_description", paras), ChatTraceData.TraceType.Rally,
			new string[] { rallyId.ToString(), location.K.ToString(), location.X.ToString(), location.Y.ToString() });
	}

	/// <summary>
	/// key is the localization key of the text; equipmentName fills its "0" parameter.
	/// </summary>
	public static void SendForgeSuccessMessage(string key, string equipmentName)
	{
		Dictionary<string, string> paras = new Dictionary<string, string>();
		paras.Add("0", equipmentName);
		SendAllianceMessage(ScriptLocalization.GetWithPara(key, paras), ChatTraceData.TraceType.Forge, new string[] { equipmentName });
	}

	private static void SendAllianceMessage(string text, ChatTraceData.TraceType type, string[] traceDatas)
	{
		Chat.ChatManager chatManager = GameEngine.Instance.ChatManager;
		long channelId = chatManager.allianceChannelId;
		if (channelId == 0)
		{
			return;
		}
		ChatTraceData traceData = new ChatTraceData();
		traceData.type = type;
		traceData.InsertData(traceDatas);
		chatManager.SendGroupMessage(channelId, text, traceData);
	}
}
