/*
 * One chat room record decoded from a Hashtable payload, plus its member roster keyed by uid.
 * Decode first runs the BaseData check on payload and update time. It then copies each known field
 * through DatabaseTools.UpdateData and reports whether any field changed. ChatRoomDB uses that
 * result to decide whether to publish an update. Members are merged or removed only when their
 * room id matches this room's id.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    public class ChatRoomData : BaseData
    {
        public struct Params
        {
            public const string KEY				= "chat_room";
            public const string CHAT_ROOM_ID	= "room_id";
            public const string CHAT_ROOM_UID	= "uid";
            public const string CHAT_ROOM_NAME = "name";
            public const string CHAT_ROOM_TITLE = "title";
            public const string CHAT_ROOM_CHANNEL = "chat_channel";
            public const string CHAT_ROOM_IS_OPEN = "is_open";
            public const string CHAT_ROOM_IS_SEARCH = "is_search";
        }

        /// <summary>
        /// Returned by GetRoomId when the payload can't be parsed. ChatRoomDB rejects rooms
        /// carrying this id.
        /// </summary>
        public const long INVALID_ID = 0;
        long _roomId;
        long _uid;
        string _roomName;
        string _roomTitle;
        long _channelId;
        int _isOpen;
        int _isSearch;

        public Dictionary<long, ChatRoomMember> members = new Dictionary<long, ChatRoomMember>();

        public ChatRoomData() { }

        public long roomId
        {
            get { return _roomId; }
        }

        public long uid
        {
            get { return _uid; }
        }

        public string roomName
        {
            get { return _roomName; }
        }

        public string roomTitle
        {
            get { return _roomTitle; }
        }

        public long channelId
        {
            get { return _channelId; }
        }

        public bool isOpen
        {
            // True only for exactly 1; 0, 2 or an unset field read as false.
            get { return _isOpen == 1 ? true : false; }
        }

        public bool isSearch
        {
            get { return _isSearch == 1 ? true : false; }
        }

        #region Operations
        public bool Decode(object orgData, long updateTime)
        {
            Hashtable data;
            // When the base check rejects the payload or its time, no field is touched.
            if (!CheckOrgDataAndUpdateTime(orgData, updateTime, out data))
            {
                return false;
            }

            bool ret = false;

            // The non-short-circuit |= makes every field be applied even after an earlier one
            // reports a change; || would skip the rest.
            ret |= DatabaseTools.UpdateData(data, Params.CHAT_ROOM_ID, ref _roomId);
            ret |= DatabaseTools.UpdateData(data, Params.CHAT_ROOM_UID, ref _uid);
            ret |= DatabaseTools.UpdateData(data, Params.CHAT_ROOM_NAME, ref _roomName);
            ret |= DatabaseTools.UpdateData(data, Params.CHAT_ROOM_TITLE, ref _roomTitle);
            ret |= DatabaseTools.UpdateData(data, Params.CHAT_ROOM_CHANNEL, ref _channelId);
            ret |= DatabaseTools.UpdateData(data, Params.CHAT_ROOM_IS_OPEN, ref _isOpen);
            ret |= DatabaseTools.UpdateData(data, Params.CHAT_ROOM_IS_SEARCH, ref _isSearch);

            ShowInfo(0);

            return ret;
        }

        /// <summary>
        /// On first sighting, the caller's already decoded instance is stored as-is. Later payloads
        /// are decoded into the existing member, so references held by listeners stay valid.
        /// Returns false only for a member of another room or a Decode with no change.
        /// </summary>
        public bool UpdateMemeber(ChatRoomMember tmpMemeber, object orgData, long updateTime)
        {
            if(tmpMemeber.roomId != roomId)
            {
                return false;
            }
            if(members.ContainsKey(tmpMemeber.uid))
            {
                return members[tmpMemeber.uid].Decode(orgData, updateTime);
            }
            else
            {
                members.Add(tmpMemeber.uid, tmpMemeber);
                return true;
            }
        }

        /// <summary>
        /// Returns true even when the uid was not in the roster; false only for a member of another
        /// room.
        /// </summary>
        public bool RemoveMemeber(ChatRoomMember tmpMemeber)
        {
            if (tmpMemeber.roomId != roomId)
            {
                return false;
            }
            if (members.ContainsKey(tmpMemeber.uid))
            {
                members.Remove(tmpMemeber.uid);
            }
            return true;
        }

        /// <summary>
        /// Reads room_id from the raw payload without decoding a whole room, so callers can find
        /// the stored record first.
        /// </summary>
        public static long GetRoomId(object orgData)
        {
            Hashtable data;
            if (CheckAndParseOrgData(orgData, out data))
            {
                return long.Parse(data[Params.CHAT_ROOM_ID].ToString());
            }
            return INVALID_ID;
        }

        #endregion

        #region Debug
        /// <summary>
        /// Prefixes every line with tableCount tabs; for example, 2 gives two tabs before each
        /// line. The channel id is shown under the label token.
        /// </summary>
        public string ShowInfo(int tableCount)
        {
            string tableString = string.Empty;

            for(int i = 0 ; i < tableCount ; i ++) 
            {
                tableString += "\t";
            }
            
            string strInfo = tableString + "Chat Room : " + roomId + "\n";
            strInfo += tableString + "Room name : " + roomName + "\n";
            strInfo += tableString + "Room title : " + roomTitle + "\n";
            strInfo += tableString + "Room token : " + channelId + "\n";
            strInfo += tableString + "Room is opened : " + isOpen + "\n";
            strInfo += tableString + "Room can be searched : " + isSearch + "\n";

            return strInfo;
        }

        #endregion

    }
}
