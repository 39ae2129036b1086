/*
 * Names the keys of a chat push payload: a top-level info table holding sender, receiver, time,
 * language, localization and trace fields, beside a top-level text entry.
 */
using DB;
using UnityEngine;

namespace Chat
{
    public partial class ChatMessage
    {
        #region Push Keys

        public struct Params
        {
            /// <summary>
            /// Key of the nested table that holds every other key below except text.
            /// </summary>
            public const string CHAT_MSG_INFO                         = "info";
            //    //接受人的channel ID,世界频道的channel ID，联盟频道的channel ID,聊天室的channel ID,帮派聊天的channel ID,任务聊天的channel ID
            public const string CHAT_MSG_INFO_RECEIVE_CHANNEL_ID      = "r_cid";
            //    //发送人的channel ID,世界频道的channel ID，联盟频道的channel ID,聊天室的channel ID,帮派聊天的channel ID,任务聊天的channel ID
            public const string CHAT_MSG_INFO_SENDER_CHANNEL_ID       = "s_cid";
            //    //可选，发送人的玩家UID
            public const string CHAT_MSG_INFO_SENDER_UID              =  "s_u_uid";
            //     //可选，发送人的玩家用户名
            public const string CHAT_MSG_INFO_SENDER_NAME             =  "s_u_name";
            //     //发送人的玩家的portrait ID
            public const string CHAT_MSG_INFO_SENDER_ICON             =  "s_u_icon";
            //     //可选，发送方的联盟简称
            public const string CHAT_MSG_INFO_SENDER_ALLIANCE_TAG     =  "s_a_tag";
            public const string CHAT_MSG_INFO_SENDER_ALLIANCE_R_LEVEL = "s_a_r_level";
            public const string CHAT_MSG_INFO_SENDER_VIP_LEVEL        = "s_v_l";
            //     //消息发送时间
            public const string CHAT_MSG_INFO_TIME                    =  "time";
            public const string CHAT_MSG_INFO_LANGUAGE                = "language";
            public const string CHAT_MSG_INFO_LOCAL                   = "loc";
            public const string CHAT_MSG_INFO_LOCAL_PARAM             = "loc_params";

            /// <summary>
            /// Read into functionParam on decode.
            /// </summary>
            public const string CHAT_MSG_FUNCTION                     = "func";


            /// <summary>
            /// Holds the ChatTraceData list.
            /// </summary>
            public const string CHAT_MSG_FUNCTION_TRACING             = "trace";

            /// <summary>
            /// Sits at the top level next to info and carries the raw chat text.
            /// </summary>
            public const string CHAT_MSG_TEXT                         = "text";
        }

        #endregion
    }
}
