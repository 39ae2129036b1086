/*
 * A chat room roster entry decoded from a Hashtable payload. Decode runs the BaseData update-time
 * check and then copies each field, reporting whether any changed. Stored ints are exposed as
 * Status and Title enums, and the portrait number is turned into a texture path.
 */
using System.Collections;

namespace DB
{
    public class ChatRoomMember : BaseData
    {
        public struct Params
        {
            public const string KEY				= "chat_room_roster";
            public const string ROOM_ID         = "room_id";
            public const string UID				= "uid";
            public const string USERNAME        = "name";
            public const string PORTRAIT        = "portrait";
            public const string TITLE           = "title";
            public const string STATUS          = "status";
        }

        /// <summary>
        /// Status values as stored in the payload's status field.
        /// </summary>
        public enum Status
        {
            normal = 0,
            silence = 1,
        }

        /// <summary>
        /// ChatRoomDB treats the local player having blackList as losing access to the room.
        /// Casting an unknown number gives an unnamed enum value rather than an error.
        /// </summary>
        public enum Title
        {
            blackList = 1,      //black
            application = 2,
            member = 3,         //normal member
            admin = 4,          //admin
            owner = 5,          //creator of room
        }

        public const string USER_PORTRAIT_ICON_PATH_PRE = "Texture/Hero/Portrait_Icon/player_portrait_icon_";

        
        long _roomId;
        long _uid;
        string _name;
        int _portrait;
        int _title;
        int _status;

        public ChatRoomMember() { }

        public long roomId
        {
            get { return _roomId; }
        }

        public long uid
        {
            get { return _uid; }
        }

        public string userName
        {
            get { return _name; }
        }

        public int portrait
        {
            get { return _portrait; }
        }

        public string PortraitIconPath
        {
            // For example, portrait 3 yields the prefix followed by 3, with no file extension
            // added.
            get { return USER_PORTRAIT_ICON_PATH_PRE + _portrait; }
        }

        public int titleIndex
        {
            get { return _title; }
        }

        public Title title
        {
            get { return (Title)_title; }
        }

        public Status status
        {
            get { return (Status)_status; }
        }

        #region Operations
        public bool Decode(object orgData, long updateTime)
        {
            Hashtable data;
            if (!CheckOrgDataAndUpdateTime(orgData, updateTime, out data))
            {
                return false;
            }

            bool ret = false;

            // Like the room decode, |= applies every field and reports true if any one changed.
            ret |= DatabaseTools.UpdateData(data, Params.ROOM_ID, ref _roomId);
            ret |= DatabaseTools.UpdateData(data, Params.UID, ref _uid);
            ret |= DatabaseTools.UpdateData(data, Params.USERNAME, ref _name);
            ret |= DatabaseTools.UpdateData(data, Params.PORTRAIT, ref _portrait);
            ret |= DatabaseTools.UpdateData(data, Params.TITLE, ref _title);
            ret |= DatabaseTools.UpdateData(data, Params.STATUS, ref _status);

            return ret;
        }

        #endregion

        #region Debug
        /// <summary>
        /// Builds indented multi-line text, with tableCount tabs before each line; the enums print
        /// by name.
        /// </summary>
        public string ShowInfo(int tableCount)
        {
            string tableString = string.Empty;

            for (int i = 0; i < tableCount; i++)
            {
                tableString += "\t";
            }

            string strInfo = tableString + "Chat memeber : " + uid + "\n";
            strInfo += tableString + "roomId : " + roomId + "\n";
            strInfo += tableString + "name : " + userName + "\n";
            strInfo += tableString + "title : " + title + "\n";
            strInfo += tableString + "status : " + status + "\n";


            return strInfo;
        }

        #endregion
    }
}
