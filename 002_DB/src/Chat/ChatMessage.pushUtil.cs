/*
 * Holds one chat message's sender, receiver, text and localization data, and converts it to and
 * from the hashtable push format keyed by ChatMessage.Params. Outgoing messages get their sender
 * fields from the local player through SetDefaultInfo and become {info, text} tables through
 * Encode. Incoming payloads are read back by Decode, which returns the receiver channel id used
 * for routing. The text property picks what to display: a localization key first, then the
 * translated or raw chat text. The static Encode builds a lighter payload directly from the
 * player's record without creating a message.
 */
using System.Collections.Generic;
using System.Collections;
using DB;
using UnityEngine;
namespace Chat
{
    public partial class ChatMessage
    {
        public long             senderChannelId;
        public long             senderUid;              
        public string           senderName = string.Empty;              
        public int              senderIcon;            
        public string           senderAllianceTag = string.Empty;    
        public int              senderVipLevel;
        /// <summary>
        /// -1 marks a sender with no alliance member title; SetDefaultInfo and Decode may replace
        /// it.
        /// </summary>
        public int              senderAllianceMemeberLevel = -1;
        /// <summary>
        /// Display name, written as [tag] name when there is an alliance tag; it stays null until
        /// SetDefaultInfo or Decode has run.
        /// </summary>
        private string          _fullName;         

        public long             receiveChannelId;       
        public int              sendTime;               

        //    //消息内容
        public string           language = "english";
        public string           chatText = string.Empty;
        /// <summary>
        /// text shows translateText instead of chatText when showTranslated is true and there is no
        /// localization key.
        /// </summary>
        public string           translateText = string.Empty;
        public string           translateType = string.Empty;
        public bool             showTranslated = false;

        public string           fullName
        {
            get
            {
                return _fullName;
            }
        }

        /// <summary>
        /// Plain counters with no logic beyond their properties.
        /// </summary>
        private int             _unreadKingdomMessage;
        private int             _unreadAllianceMessage;
        private int             _unreadRoomMessage;
        private int             _unreadPrivateMessage;

        /// <summary>
        /// For example, key k with no params returns Utils.XLAT(k); with params, the parameter
        /// values are translated too, through localParamDic.
        /// </summary>
        public string           text 
        {
            get 
            {
                if (localizationKey != null && localizationKey != string.Empty)
                {
                    if (localizationParam == null)
                    {
                        return Utils.XLAT(localizationKey);
                    }
                    else
                    {
                        return I2.Loc.ScriptLocalization.GetWithPara(localizationKey,localParamDic);
                    }
                }
                else
                {
                    if (showTranslated)
                    {
                        return translateText;
                    }
                    else 
                    {
                        return chatText;
                    }
                }
            }
        }

        public int              unreadKingdomMessage
        {
            set { _unreadKingdomMessage = value; }
            get { return _unreadKingdomMessage;}
        }

        public int              unreadAllianceMessage
        {
            set { _unreadAllianceMessage = value; }
            get { return _unreadAllianceMessage; }
        }

        public int              unreadRoomMessage
        {
            set { _unreadRoomMessage = value; }
            get { return _unreadRoomMessage; }
        }

        public int              unreadPrivateMessage
        {
            set { _unreadPrivateMessage = value; }
            get { return _unreadPrivateMessage; }
        }

        private string          _localizationKey;
        private Hashtable       _localizaionnParam;
        private string          _functionParam;
        private ChatTraceData   _traceData = new ChatTraceData();

        public string           localizationKey 
        {
            get { return _localizationKey; }
            set { _localizationKey = value; }
        }
        public Hashtable        localizationParam
        {
            get { return _localizaionnParam; }
            set { _localizaionnParam = value; }
        }
        /// <summary>
        /// Builds a new dictionary on every read, converting keys to strings and passing each value
        /// through Utils.XLAT, and returns null when there are no params; for example, {name: k}
        /// becomes {name: XLAT(k)}.
        /// </summary>
        public Dictionary<string, string> localParamDic
        {
            get
            {
                if (_localizaionnParam == null) return null;
                Dictionary<string, string> temp = new Dictionary<string, string>();
                IEnumerator it = _localizaionnParam.Keys.GetEnumerator();
                while(it.MoveNext())
                {
                    temp.Add(it.Current.ToString(), Utils.XLAT(_localizaionnParam[it.Current].ToString()));
                }
                return temp;
            }
        }
        public string           functionParam
        {
            get { return _functionParam; }
            set { _functionParam = value; }
        }
        /// <summary>
        /// Starts as an Empty trace from the ChatTraceData constructor; the string send overloads
        /// replace it when a trace is supplied.
        /// </summary>
        public ChatTraceData    traceData
        {
            get { return _traceData; }
            set { _traceData = value; }
        }

        /// <summary>
        /// If the player's record is missing, every field keeps its previous value.
        /// </summary>
        public void SetDefaultInfo()
        {
            UserData personalInfo = DBManager.inst.DB_User.Get(PlayerData.inst.uid);
            
            if (personalInfo != null)
            {
                senderChannelId = personalInfo.channelId;
                senderUid = personalInfo.uid;
                senderName = personalInfo.userName;
                senderIcon = personalInfo.portrait;
                // The VIP level counts only while VIP is active; otherwise it is 0.
                senderVipLevel = PlayerData.inst.hostPlayer.VIPActive ? PlayerData.inst.hostPlayer.VIPLevel : 0;
                // Uses the player's title from the cached alliance member list, or -1 when there
                // is no alliance, no list or no entry.
                if (PlayerData.inst.allianceData != null && PlayerData.inst.allianceData.members != null && PlayerData.inst.allianceData.members.Get(PlayerData.inst.uid) != null)
                {
                    senderAllianceMemeberLevel = PlayerData.inst.allianceData.members.Get(PlayerData.inst.uid).title;
                }
                else
                {
                    senderAllianceMemeberLevel = -1;
                }

                // For example, tag ABC and name Bob give the fullName [ABC] Bob; without an
                // alliance, the tag is empty and fullName is just the name.
                AllianceData alliance = DBManager.inst.DB_Alliance.Get(personalInfo.allianceId);
                if (alliance != null)
                {
                    senderAllianceTag = alliance.allianceAcronym;
                    _fullName = "[" + senderAllianceTag + "] " + senderName;
                }
                else
                {
                    senderAllianceTag = string.Empty;
                    _fullName = senderName;
                }
                // Send time is the server timestamp, and language becomes the current localization
                // code in place of the english default.
                sendTime = NetServerTime.inst.ServerTimestamp;
                language = I2.Loc.LocalizationManager.CurrentLanguageCode;
            }
        }

        /// <summary>
        /// Returns receiveChannelId, which ChatManager uses as the routing key. If the payload or
        /// its info table cannot be parsed, the fields stay as they were, and a fresh message
        /// returns 0.
        /// </summary>
        public long Decode(object orgData)
        {
            Hashtable data = null;
            if (DB.BaseData.CheckAndParseOrgData(orgData, out data))
            {
                Hashtable info = null;
                if (DB.BaseData.CheckAndParseOrgData(data[Params.CHAT_MSG_INFO],out info))
                {
                    DB.DatabaseTools.UpdateData(info, Params.CHAT_MSG_INFO_RECEIVE_CHANNEL_ID, ref receiveChannelId);
                    DB.DatabaseTools.UpdateData(info, Params.CHAT_MSG_INFO_SENDER_CHANNEL_ID, ref senderChannelId);
                    DB.DatabaseTools.UpdateData(info, Params.CHAT_MSG_INFO_SENDER_UID, ref senderUid);
                    DB.DatabaseTools.UpdateData(info, Params.CHAT_MSG_INFO_SENDER_NAME, ref senderName);
                    DB.DatabaseTools.UpdateData(info, Params.CHAT_MSG_INFO_SENDER_ICON, ref senderIcon);
                    DB.DatabaseTools.UpdateData(info, Params.CHAT_MSG_INFO_SENDER_ALLIANCE_TAG, ref senderAllianceTag);
                    DB.DatabaseTools.UpdateData(info, Params.CHAT_MSG_INFO_SENDER_ALLIANCE_R_LEVEL, ref senderAllianceMemeberLevel);
                    DB.DatabaseTools.UpdateData(info, Params.CHAT_MSG_INFO_SENDER_VIP_LEVEL, ref senderVipLevel);
                    // Reset before reading, so the result does not depend on any earlier value of
                    // the field.
                    _localizationKey = string.Empty;
                    DB.DatabaseTools.UpdateData(info, Params.CHAT_MSG_INFO_LOCAL, ref _localizationKey);
                    _localizaionnParam = null;
                    if (info.ContainsKey(Params.CHAT_MSG_INFO_LOCAL_PARAM))
                    {
                        _localizaionnParam = info[Params.CHAT_MSG_INFO_LOCAL_PARAM] as Hashtable;
                    }
                    _functionParam = string.Empty;
                    DB.DatabaseTools.UpdateData(info, Params.CHAT_MSG_FUNCTION, ref _functionParam);
                    // Without a trace key, the message keeps its current trace, which is an Empty
                    // one for a fresh message.
                    if (info.ContainsKey(Params.CHAT_MSG_FUNCTION_TRACING))
                    {
                        _traceData.Decode(info[Params.CHAT_MSG_FUNCTION_TRACING]);
                    }

                    DB.DatabaseTools.UpdateData(info, Params.CHAT_MSG_INFO_TIME, ref sendTime);
                    DB.DatabaseTools.UpdateData(info, Params.CHAT_MSG_INFO_LANGUAGE, ref language);

                    // The full name is rebuilt here because Encode does not send it.
                    if (!string.IsNullOrEmpty(senderAllianceTag))
                    {
                        _fullName = "[" + senderAllianceTag + "] " + senderName;
                    }
                    else
                    {
                        _fullName = senderName;
                    }
                }
                // text is read from the top level, not from info.
                if (data[Params.CHAT_MSG_TEXT] != null)
                {
                    chatText = data[Params.CHAT_MSG_TEXT].ToString();
                }
            }
            return receiveChannelId;
        }
        /// <summary>
        /// Produces {info: {...}, text: chatText}, the shape Decode reads; localizationParam is
        /// written even when null, and the trace goes out as its ArrayList.
        /// </summary>
        public object Encode()
        {
            Hashtable info = new Hashtable();
            info[Params.CHAT_MSG_INFO_RECEIVE_CHANNEL_ID] = receiveChannelId;
            info[Params.CHAT_MSG_INFO_SENDER_CHANNEL_ID] = senderChannelId;
            info[Params.CHAT_MSG_INFO_SENDER_UID] = senderUid;
            info[Params.CHAT_MSG_INFO_SENDER_NAME] = senderName;
            info[Params.CHAT_MSG_INFO_SENDER_ICON] = senderIcon;
            info[Params.CHAT_MSG_INFO_SENDER_ALLIANCE_TAG] = senderAllianceTag;
            info[Params.CHAT_MSG_INFO_SENDER_VIP_LEVEL] = senderVipLevel;
            info[Params.CHAT_MSG_INFO_SENDER_ALLIANCE_R_LEVEL] = senderAllianceMemeberLevel;
            info[Params.CHAT_MSG_INFO_TIME] = sendTime;
            info[Params.CHAT_MSG_INFO_LANGUAGE] = language;
            info[Params.CHAT_MSG_INFO_LOCAL] = localizationKey;
            info[Params.CHAT_MSG_INFO_LOCAL_PARAM] = localizationParam;
            info[Params.CHAT_MSG_FUNCTION_TRACING] = traceData.Encode();

            Hashtable pushData = new Hashtable();
            pushData[Params.CHAT_MSG_INFO] = info;
            pushData[Params.CHAT_MSG_TEXT] = chatText;
            return pushData;
        }
        public void ShowInfo()
        {
            string str = "<color=#ff00ff> Chat MSG </color>\n";
            str = str + "Text : " + this.chatText + "\n";
            str += "\n";
            str += "Recevie Info : \n";
            str += "\tChannel ID : " + receiveChannelId + "\n";
            str += "\n";
            str += "Sender Info : \n";
            str += "\tChannel ID : " + this.senderChannelId + "\n";
            str += "\tUID : " + this.senderUid + "\n";
            str += "\tName : " + this.senderName + "\n";
            str += "\tIcon : " + this.senderIcon + "\n";
            str += "\tAllianceTag : " + this.senderAllianceTag + "\n";
            str += "\tVIP : " + this.senderVipLevel + "\n";
            str += "\tLoc Key : " + this.localizationKey + "\n";
            str += "\tFunc : " + this.functionParam + "\n";
            str += "\tTime : " + this.sendTime + "\n";
            str += "\tLanguage :" + this.language + "\n";
            str += "\tTrace : " + this.traceData.ShowInfo() + "\n";
        }
        /// <summary>
        /// Builds a payload from the player's record alone, with language fixed to english; if the
        /// record is missing, info is an empty table but text is still set.
        /// </summary>
        public static object Encode(long receiveChannelID,string text)
        {
            Hashtable info = new Hashtable();
            UserData personalInfo = DBManager.inst.DB_User.Get(PlayerData.inst.uid);
            if (personalInfo != null)
            {
                info[Params.CHAT_MSG_INFO_RECEIVE_CHANNEL_ID] = receiveChannelID;
                info[Params.CHAT_MSG_INFO_SENDER_CHANNEL_ID] = personalInfo.channelId;
                info[Params.CHAT_MSG_INFO_SENDER_UID] = personalInfo.uid;
                info[Params.CHAT_MSG_INFO_SENDER_NAME] = personalInfo.userName;
                info[Params.CHAT_MSG_INFO_SENDER_ICON] = personalInfo.portrait;
                AllianceData alliance = DBManager.inst.DB_Alliance.Get(personalInfo.allianceId);
                if (alliance != null)
                {
                    info[Params.CHAT_MSG_INFO_SENDER_ALLIANCE_TAG] = alliance.allianceAcronym;
                }
                else
                {
                    info[Params.CHAT_MSG_INFO_SENDER_ALLIANCE_TAG] = string.Empty;
                }
                info[Params.CHAT_MSG_INFO_TIME] = NetServerTime.inst.ServerTimestamp;
                info[Params.CHAT_MSG_INFO_LANGUAGE] = "english";
            }

            Hashtable pushData = new Hashtable();
            pushData[Params.CHAT_MSG_INFO] = info;
            pushData[Params.CHAT_MSG_TEXT] = text;
            return pushData;
        }
    }
}
