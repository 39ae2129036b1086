/*
 * One kingdom's world-map entry, decoded from a Hashtable: kingdom id, king and alliance names,
 * player count, chat channel and a raw mini-wonder value. WorldMapDB calls GetKingdomId on raw
 * data to choose a row, then calls Decode to fill it. ShowInfo renders the entry as indented text.
 */
using System.Collections;

namespace DB
{
    public class WorldMapData : BaseData
    {
        public struct Params
        {
            public const string KEY = "world_map";

            public const string WORLD_MAP_KINGDOME_ID = "k";
            public const string WORLD_MAP_KING_NAME = "king_username";
            public const string WORLD_MAP_ALLIANCE_NAME = "king_alliance_name";
            public const string WORLD_MAP_PLAYER_COUNT = "player_count";
            public const string WORLD_MAP_MINI_WONDER = "mini_wonder";
            public const string WORLD_MAP_CHANNEL = "chat_channel";
        }

        /// <summary>
        /// Zero means no kingdom; WorldMapDB refuses to store or update rows with this id.
        /// </summary>
        public const int INVALID_ID = 0;

        private int _kingdomId = INVALID_ID;
        private string _kingName;
        private string _kingAllianceName;
        private int _playerCount;
        private long _channelId;
        /// <summary>
        /// Kept as the raw object from the table, unparsed; only ShowInfo's JSON output reads it.
        /// </summary>
        private object miniWonder;


        public WorldMapData() {
        }

        public int kingdomId { get { return _kingdomId; } }
        public string kingName { get { return _kingName; } }
        public string kingAllianceName { get { return _kingAllianceName; } }
        public int playerCount { get { return _playerCount; } }
        public long channelId { get { return _channelId; } }

        public bool Decode(object orgData, long updateTime)
        {
            Hashtable inData;
            if(!CheckOrgDataAndUpdateTime(orgData, updateTime, out inData))
            {
                return false;
            }

            // Each field is copied even after an earlier one reports true, because |= does not
            // short-circuit.
            bool ret = false;
            ret |= DatabaseTools.UpdateData(inData, Params.WORLD_MAP_KINGDOME_ID  , ref _kingdomId);
            ret |= DatabaseTools.UpdateData(inData, Params.WORLD_MAP_KING_NAME, ref _kingName);
            ret |= DatabaseTools.UpdateData(inData, Params.WORLD_MAP_ALLIANCE_NAME, ref _kingAllianceName);
            ret |= DatabaseTools.UpdateData(inData, Params.WORLD_MAP_PLAYER_COUNT, ref _playerCount);
            ret |= DatabaseTools.UpdateData(inData, Params.WORLD_MAP_CHANNEL, ref _channelId);
            // The mini-wonder value is taken as is when its key exists. It adds nothing to ret, so
            // Decode's result reflects only the five UpdateData calls.
            if (inData.ContainsKey(Params.WORLD_MAP_MINI_WONDER)) {
                miniWonder = inData[Params.WORLD_MAP_MINI_WONDER];
            }

            return ret;
        }

        public static int GetKingdomId(object orgData)
        {
            Hashtable inData;
            if(CheckAndParseOrgData(orgData, out inData))
            {
                // The "k" value is turned into text and then parsed, so both numeric and string
                // ids are read; int.Parse throws on non-numeric text.
                return int.Parse(inData[Params.WORLD_MAP_KINGDOME_ID].ToString());
            }
            return INVALID_ID;
        }

        /// <summary>
        /// Each line is prefixed with tableCount tabs; the mini-wonder is serialised through
        /// Utils.Object2Json.
        /// </summary>
        public string ShowInfo(int tableCount)
        {
            string tableDot = string.Empty;
            for (int i = 0; i < tableCount; ++i)
            {
                tableDot += TAB_SPACE;
            }
            string infoStr = tableDot + "Kingdom : " + kingdomId + NEW_LINE;
            infoStr += tableDot + "king's name : " + kingName + NEW_LINE;
            infoStr += tableDot + "king's alliance name" + kingAllianceName + NEW_LINE;
            infoStr += tableDot + "kingdom player count : " + playerCount + NEW_LINE;
            infoStr += tableDot + "Channle : " + channelId + NEW_LINE;
            infoStr += tableDot + "Wonder" + Utils.Object2Json(miniWonder) + NEW_LINE;
            return infoStr;
        }
    }
}
