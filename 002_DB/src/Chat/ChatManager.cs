/*
 * Tracks the player's chat channels and routes chat traffic between them and the push connection.
 * Init runs once. It builds channels for the player's personal, kingdom and alliance ids and for
 * each stored room. It then registers them with PushManager and subscribes to the hub's
 * chat_message port, to alliance join and leave events, and to room table changes. Send methods
 * record a local copy on a channel and push the message out, while incoming payloads are decoded
 * and routed by their receiver channel id. Connect must follow Init, since it passes the collected
 * channel id list to the push layer and, on success, loads kingdom and alliance history.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using DB;
using Rtm.Connection;

namespace Chat
{
    public class ChatManager
    {
        /// <summary>
        /// Every known channel, keyed by its id; _AddChannel and _RemoveChannel keep it in step
        /// with _channelList.
        /// </summary>
        private Dictionary<long, ChatChannel>   _channels;
        /// <summary>
        /// The same ids in insertion order (personal, kingdom, alliance, then rooms at Init);
        /// Connect hands this list to the push layer.
        /// </summary>
        private List<long>                      _channelList;
        /// <summary>
        /// Each of the three fixed channels stays null when its id was 0 or its record was missing
        /// at Init, and the matching Id property then reports 0.
        /// </summary>
        private ChatChannel                     _personChannel;
        private ChatChannel                     _kingdomChannel;
        private ChatChannel                     _allianceChannel;
        /// <summary>
        /// Ids of room channels, used for the room list and to skip rooms that are already joined.
        /// </summary>
        private List<long>                      _roomChannels;

        public System.Action onRoomChanged;
        /// <summary>
        /// Returns the live list itself, so callers see rooms added or removed later.
        /// </summary>
        public List<Int64> roomChannels
        {
            get
            {
                return _roomChannels;
            }
        }
        /// <summary>
        /// Raised after an incoming message, live or from history, has been stored on its channel.
        /// </summary>
        public System.Action<ChatMessage>       onMessageReceived;

        public long             userChannelId
        {
            get
            {
                if (_personChannel != null)
                    return _personChannel.channelId;
                return 0;
            }
        }
        /// <summary>
        /// Looks the id up again in _channels, so it yields null when there is no personal channel
        /// (id 0).
        /// </summary>
        public ChatChannel      userChannel
        {
            get
            {
                return GetChannel(userChannelId);
            }
        }
        public long             kingdomChannelId
        {
            get
            {
                if (_kingdomChannel != null)
                    return _kingdomChannel.channelId;
                return 0;
            }
        }
        public ChatChannel      kingdomChannel
        {
            get
            {
                return GetChannel(kingdomChannelId);
            }
        }
        public long             allianceChannelId
        {
            get
            {
                if (_allianceChannel != null)
                    return _allianceChannel.channelId;
                return 0;
            }
        }
        public ChatChannel      allianceChannel
        {
            get
            {
                return GetChannel(allianceChannelId);
            }
        }
        
        /// <summary>
        /// Guards Init so that channels and event subscriptions are set up only once.
        /// </summary>
        private bool            _isInited = false;
        private PushManager     _pushManager;           //推送工具
        private HubPort         messagePort; //聊天广播通知

        /// <summary>
        /// Times a connect or reconnect; SendData2RUM reads it when the result arrives.
        /// </summary>
        private Stopwatch watch = new Stopwatch();

        public void Init()
        {
            if (_isInited) return;
            _channels = new Dictionary<long, ChatChannel>();
            _channelList = new List<long>();
            // Reads the player, city, alliance and kingdom records; a missing record just leaves
            // its channel out.
            UserData userData = DBManager.inst.DB_User.Get(PlayerData.inst.uid);
            CityData cd = DBManager.inst.DB_City.Get(PlayerData.inst.cityId);
            AllianceData ad = null;
            WorldMapData wm = null;
            if (userData != null)
            {
                ad = DBManager.inst.DB_Alliance.Get(userData.allianceId);
            }
            if (cd != null)
            {
                // The kingdom channel comes from the world map entry selected by the city's K
                // coordinate.
                wm = DBManager.inst.DB_WorldMap.Get((int)cd.cityLocation.K);
            }

            // A channel id of 0 means no channel, so none is created.
            if (userData != null && userData.channelId != 0)
            {
                _personChannel = new ChatChannel(userData.channelId);
                _AddChannel(userData.channelId, _personChannel);
            }
            if (wm != null && wm.channelId != 0)
            {
                _kingdomChannel = new ChatChannel(wm.channelId);
                _AddChannel(wm.channelId, _kingdomChannel);
            }
            if (ad != null && ad.channelId != 0)
            {
                _allianceChannel = new ChatChannel(ad.channelId);
                _AddChannel(ad.channelId, _allianceChannel);
            }

            _roomChannels = new List<Int64>();
            // Each stored room becomes a channel named after the room, with the room title as its
            // welcome text.
            Dictionary<long, ChatRoomData>.ValueCollection.Enumerator roomEnumerator = DBManager.inst.DB_room.valueEnumerator;
            while (roomEnumerator.MoveNext())
            {
                ChatRoomData crd = roomEnumerator.Current;
                ChatChannel cl = new ChatChannel(crd.channelId);
                cl.channelName = crd.roomName;
                cl.channelWelcomeMsg = crd.roomTitle;
                _AddChannel(cl.channelId, cl);
                _roomChannels.Add(cl.channelId);
            }
            // PushManager.Init reads userChannelId, so the personal channel must already be set
            // above.
            _pushManager = PushManager.inst;
            _pushManager.Init(this.userChannelId);
            messagePort = MessageHub.inst.GetPortByAction("chat_message");
            messagePort.AddEvent(OnNewMessageReceive);

            AllianceManager.Instance.onJoin += OnAllianceJoined;
            AllianceManager.Instance.onLeave += OnAllianceQuit;

            //房间
            DBManager.inst.DB_room.onDataCreated += RoomJoined;
            // Created and updated rooms both go through RoomJoined, which ignores rooms whose
            // channel is already listed.
            DBManager.inst.DB_room.onDataUpdated += RoomJoined;
            DBManager.inst.DB_room.onDataRemove += RoomLeave;
            _isInited = true;
        }

        /// <summary>
        /// The argument is the room key in the room table, while the channel is stored and joined
        /// under the room's channelId.
        /// </summary>
        private void RoomJoined(long chatRoomId)
        {
            ChatRoomData chatRoom = DBManager.inst.DB_room.Get(chatRoomId);
            if (chatRoom != null)
            {
                // Skips rooms already known, so an update event for a joined room does nothing;
                // otherwise the channel is added, the push group joined and listeners notified.
                if (!_roomChannels.Contains(chatRoom.channelId))
                {
                    ChatChannel cl = new ChatChannel(chatRoom.channelId);
                    cl.channelName = chatRoom.roomName;
                    cl.channelWelcomeMsg = chatRoom.roomTitle;
                    _AddChannel(cl.channelId, cl);
                    _roomChannels.Add(cl.channelId);
                    _pushManager.GroupJoin(chatRoom.channelId);
                    Publish_RoomChangedMessage();
                }
            }
        }
        /// <summary>
        /// Leaves the push group for a room that is still listed and notifies listeners; as in
        /// RoomJoined, the argument is the room table key.
        /// </summary>
        private void RoomLeave(long chatRoomId)
        {
            ChatRoomData chatRoom = DBManager.inst.DB_room.Get(chatRoomId);
            if (chatRoom != null)
            {
                if (_roomChannels.Contains(chatRoom.channelId))
                {
                    _roomChannels.Remove(chatRoom.channelId);
                    _pushManager.GroupLeave(chatRoom.channelId);
                    Publish_RoomChangedMessage();
                }
            }
        }

        private void Publish_RoomChangedMessage()
        {
            if (onRoomChanged != null)
            {
                onRoomChanged();
            }
        }

        /// <summary>
        /// Returns null for unknown ids, including 0.
        /// </summary>
        public ChatChannel GetChannel(long channelId)
        {
            if (_channels.ContainsKey(channelId))
                return _channels[channelId];
            return null;
        }
        ///发送个人私聊消息
        public bool SendPersonalMessage(long personalChannelId, ChatMessage message)
        {
            // The local copy goes to the player's own channel rather than the recipient's, while
            // the encoded message is sent to the recipient's channel; the result is always true.
            message.receiveChannelId = personalChannelId;
            ChatChannel ownChannel = userChannel;
            if (ownChannel != null)
                ownChannel.MessageSend(message);
            _pushManager.Send("chat_message", personalChannelId, message.Encode());
            return true;
        }

        ///发送个人私聊消息
        /// traceData 如果为空就代表发送的就是文本，如果不是null,就代表这个消息是跟游戏中的事件相关的
        public bool SendPersonalMessage(long personalChannelId, string msg, ChatTraceData traceData = null)
        {
            // Builds a message stamped with the player's sender data; without traceData, its trace
            // type is Empty.
            ChatMessage message = new ChatMessage();
            message.SetDefaultInfo();
            message.receiveChannelId = personalChannelId;
            message.chatText = msg;
            if (traceData == null)
            {
                message.traceData.type = ChatTraceData.TraceType.Empty;
            }
            else
            {
                message.traceData = traceData;
            }

            return SendPersonalMessage(personalChannelId, message);
        }
        //发送世界频道消息
        public bool PushGroupMessage(long channelId, ChatMessage message)
        {
            // Pushes only the message's displayed text, not the encoded hashtable, and records no
            // local copy.
            message.receiveChannelId = channelId;
            _pushManager.PushGroup("chat_message", channelId, message.text);
            return true;
        }

        public bool PushGroupMessage(long channelId, string msg, ChatTraceData traceData = null)
        {
            ChatMessage message = new ChatMessage();
            message.SetDefaultInfo();
            message.chatText = msg;
            if (traceData == null)
            {
                message.traceData.type = ChatTraceData.TraceType.Empty;
            }
            else
            {
                message.traceData = traceData;
            }

            return PushGroupMessage(channelId, message);
        }

        //发送给指定某个channel
        public bool SendGroupMessage(long channelId, ChatMessage message)
        {
            // channelId must already be in _channels, because the indexer throws
            // KeyNotFoundException otherwise.
            message.receiveChannelId = channelId;
            _channels[channelId].MessageSend(message);
            _pushManager.SendGroup("chat_message", channelId, message.Encode());
            return true;
        }

        public bool SendGroupMessage(long channelId, string msg, ChatTraceData traceData = null)
        {
            ChatMessage message = new ChatMessage();
            message.SetDefaultInfo();
            message.chatText = msg;
            if (traceData == null)
            {
                message.traceData.type = ChatTraceData.TraceType.Empty;
            }
            else
            {
                message.traceData = traceData;
            }

            return SendGroupMessage(channelId, message);
        }

        /// <summary>
        /// Decode returns the receiver channel id, which selects the channel.
        /// </summary>
        public void OnNewMessageReceive(object orgData, bool isHistory)
        {
            ChatMessage m = new ChatMessage();
            long channelId = m.Decode(orgData);
            // Drops messages with no receiver, messages for channels not held here, and live
            // messages sent by the local player, whose own copies the send methods already hand to
            // MessageSend; history replays (isHistory true) keep the player's own lines.
            if (channelId == 0 || !_channels.ContainsKey(channelId) || ((m.senderUid == PlayerData.inst.uid) && !isHistory))
            {
                D.warn("channelId=" + channelId + " _channels.ContainsKey(channelId) = " + _channels.ContainsKey(channelId) + " ");
                return;
            }
            _channels[channelId].MessageReceived(m);

            if (onMessageReceived != null)
                onMessageReceived(m);
        }

        /// <summary>
        /// Same routing without the history flag, so the local player's own messages are always
        /// dropped and nothing is logged.
        /// </summary>
        public void OnNewMessageReceive(object orgData)
        {
            ChatMessage m = new ChatMessage();
            long channelId = m.Decode(orgData);
            if (channelId == 0 || !_channels.ContainsKey(channelId) || (m.senderUid == PlayerData.inst.uid))
            {
                return;
            }
            _channels[channelId].MessageReceived(m);

            if (onMessageReceived != null)
                onMessageReceived(m);
        }

        /// <summary>
        /// Must run after Init; ConnectCallback reads the timer started here through SendData2RUM.
        /// </summary>
        public void Connect()
        {
            watch.Reset();
            watch.Start();
            _pushManager.DoConnect(_channelList, ConnectCallback);
        }

        public void ReConnect()
        {
            watch.Reset();
            watch.Start();
            _pushManager.ReConnect();
        }

        /// <summary>
        /// Stores the connect time in milliseconds, or -1 when the connection failed; for example,
        /// a success after 350 ms stores 350.
        /// </summary>
        private void SendData2RUM(bool result)
        {
            int time = (int)watch.ElapsedMilliseconds;
            watch.Stop();
            if (!result)
            {
                time = -1;
            }
            NetWorkDetector.Instance.RTM_TIME = time;
        }

        /// <summary>
        /// On success, loads the last 20 kingdom messages and, when the player is in an alliance,
        /// the last 20 alliance messages.
        /// </summary>
        public void ConnectCallback(bool result)
        {
            SendData2RUM(result);
            if (result)
            {
                LoadGroupHistory(kingdomChannelId, 20);
                if (allianceChannelId != 0)
                {
                    LoadGroupHistory(allianceChannelId, 20);
                }
            }
        }

        /// <summary>
        /// Ignores ids already present, so both collections hold each id once; a null channel gets
        /// a fresh ChatChannel.
        /// </summary>
        private void _AddChannel(long channelId, ChatChannel channel = null)
        {
            if (_channels.ContainsKey(channelId))
                return;
            if (channel == null)
            {
                channel = new ChatChannel(channelId);
            }
            _channels.Add(channelId, channel);
            _channelList.Add(channelId);
        }

        private void _RemoveChannel(long channelId)
        {
            if (_channels.ContainsKey(channelId))
            {
                _channels.Remove(channelId);
                _channelList.Remove(channelId);
            }
        }

        /// <summary>
        /// Replaces any current alliance channel by first leaving its group. If the new alliance
        /// record is found, its channel is then added and joined; without a record, the player has
        /// no alliance channel.
        /// </summary>
        private void OnAllianceJoined()
        {
            long allianceId = PlayerData.inst.allianceId;
            if (_allianceChannel != null)
            {
                _RemoveChannel(_allianceChannel.channelId);
                _pushManager.GroupLeave(_allianceChannel.channelId);
                _allianceChannel = null;
            }
            AllianceData ins_info = DBManager.inst.DB_Alliance.Get(allianceId);
            if (ins_info != null)
            {
                _allianceChannel = new ChatChannel(ins_info.channelId);
                _AddChannel(ins_info.channelId, _allianceChannel);
                _pushManager.GroupJoin(ins_info.channelId);
            }
        }

        private void OnAllianceQuit()
        {
            if (_allianceChannel != null)
            {
                _RemoveChannel(_allianceChannel.channelId);
                _pushManager.GroupLeave(_allianceChannel.channelId);
                _allianceChannel = null;
            }
        }

        /// <summary>
        /// The offset of -1 is passed unchanged to GroupHistoryMessage, and results arrive in
        /// LoadHistoryCallBack.
        /// </summary>
        private void LoadGroupHistory(long id,int num = 20,long offset = -1)
        {
            _pushManager.GroupHistoryMessage(id, num, offset, LoadHistoryCallBack);
        }

        private void LoadHistoryCallBack(MsgResult result)
        {
            // Walks the result from the last entry to the first, so the channel receives messages
            // in the reverse of the listed order.
            for (int i = result.Msgs.Count - 1; i >= 0; i--)
            {
                try
                {
                    // Each body is JSON. Bodies that are not objects, or whose cmd is not
                    // chat_message, are skipped, and the payload of the rest is routed as history.
                    Hashtable data = Utils.Json2Object(result.Msgs[i].Body, true) as Hashtable;
                    if (data == null)
                        continue;
                    if (!data.Contains("cmd"))
                        continue;
                    string cmd = data["cmd"].ToString();
                    if (cmd.CompareTo("chat_message") != 0)
                        continue;
                    OnNewMessageReceive(data["payload"], true);
                }
                catch (System.Exception e)
                {
                    // A failure on one body is logged and the loop moves on to the next.
                    D.error("[History Message]Error:" + e.Message);
                }
            }
        }
    }
}
