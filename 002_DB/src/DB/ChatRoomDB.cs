/*
 * Keeps chat rooms keyed by room id in sync with server payloads and raises callbacks around each
 * change. Add and Update decode Hashtable payloads into ChatRoomData, and Update falls back to Add
 * for an unknown id. Remove only deletes when the stored room accepts the given update time.
 * Member payloads are decoded into ChatRoomMember and routed to their room. When the local player
 * ends up blacklisted or removed, the whole room is dropped through RemoveDatas. The created,
 * updated and remove publishers also fire the general changed callback afterwards, while the
 * removed callbacks fire on their own.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    public class ChatRoomDB
    {
        /// <summary>
        /// Room callbacks receive the room id. onDataChanged fires after each created, updated or
        /// remove callback, so it sees every room change. onDataRemoved carries no id and runs
        /// after the entry is gone.
        /// </summary>
        public Action<long> onDataChanged;
        public Action<long> onDataCreated;
        public Action<long> onDataUpdated;
        public Action<long> onDataRemove;
        public Action onDataRemoved;

        /// <summary>
        /// Member callbacks receive room id and uid. onMemberRemoved gets only the room id, after
        /// the member has been deleted.
        /// </summary>
        public Action<long, long> onMemberChanged;
        public Action<long, long> onMemberCreated;
        public Action<long, long> onMemberUpdated;
        public Action<long, long> onMemberRemove;
        public Action<long> onMemberRemoved;

        /// <summary>
        /// Public, so code that edits it directly bypasses all callbacks.
        /// </summary>
        public Dictionary<long, ChatRoomData> _datas = new Dictionary<long, ChatRoomData>();

        public ChatRoomDB() { }

        /// <summary>
        /// Enumerates the live dictionary. Adding or removing rooms while iterating makes MoveNext
        /// throw.
        /// </summary>
        public Dictionary<long, ChatRoomData>.KeyCollection.Enumerator keysEnumerator
        {
            get { return _datas.Keys.GetEnumerator(); }
        }

        public Dictionary<long, ChatRoomData>.ValueCollection.Enumerator valueEnumerator
        {
            get { return _datas.Values.GetEnumerator(); }
        }

        public void Publish_onDataChanged(long roomId)
        {
            if (onDataChanged != null)
            {
                onDataChanged(roomId);
            }
        }

        /// <summary>
        /// The specific callback runs before the general changed callback.
        /// </summary>
        public void Publish_onDataCreated(long roomId)
        {
            if (onDataCreated != null)
            {
                onDataCreated(roomId);
            }
            Publish_onDataChanged(roomId);
        }

        public void Publish_onDataUpdated(long roomId)
        {
            if (onDataUpdated != null)
            {
                onDataUpdated(roomId);
            }
            Publish_onDataChanged(roomId);
        }

        public void Publish_onDataRemove(long roomId)
        {
            if (onDataRemove != null)
            {
                onDataRemove(roomId);
            }
            Publish_onDataChanged(roomId);
        }

        public void Publish_onDataRemoved()
        {
            if (onDataRemoved != null)
            {
                onDataRemoved();
            }
        }

        public void Publish_onMemeberChanged(long roomId, long uid)
        {
            if (onMemberChanged != null)
            {
                onMemberChanged(roomId, uid);
            }
        }

        public void Publish_onMemeberCreated(long roomId, long uid)
        {
            if (onMemberCreated != null)
            {
                onMemberCreated(roomId, uid);
            }
            Publish_onMemeberChanged(roomId, uid);
        }

        public void Publish_onMemeberUpdated(long roomId, long uid)
        {
            if (onMemberUpdated != null)
            {
                onMemberUpdated(roomId, uid);
            }
            Publish_onMemeberChanged(roomId, uid);
        }

        public void Publish_onMemeberRemove(long roomId, long uid)
        {
            if (onMemberRemove != null)
            {
                onMemberRemove(roomId, uid);
            }
            Publish_onMemeberChanged(roomId, uid);
        }

        public void Publish_onMemeberRemoved(long roomId)
        {
            if (onMemberRemoved != null)
            {
                onMemberRemoved(roomId);
            }
        }

        #region Operations
        /// <summary>
        /// Returns false for null, non-Hashtable, a Decode that reports false, a zero room id, or
        /// an id already stored. An existing room is therefore never overwritten here.
        /// </summary>
        public bool Add(object orgData, long updateTime)
        {
            if (orgData == null)
            {
                return false;
            }

            Hashtable data = orgData as Hashtable;
            if (data == null)
            {
                return false;
            }

            ChatRoomData roomData = new ChatRoomData();
            // Decode must run first because the room id is only known after decoding.
            if (roomData.Decode(data, updateTime)
                && roomData.roomId != 0
                && !_datas.ContainsKey(roomData.roomId))
            {
                _datas.Add(roomData.roomId, roomData);

                Publish_onDataCreated(roomData.roomId);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Peeks at the room id before decoding, so a known room is decoded in place and an unknown
        /// one is created through Add with the same payload. If Decode reports no change, no event
        /// fires and the result is false.
        /// </summary>
        public bool Update(object orgData, long updateTime)
        {
            if (orgData == null)
            {
                return false;
            }

            Hashtable data = orgData as Hashtable;
            if (data == null)
            {
                return false;
            }

            long roomId = ChatRoomData.GetRoomId(data);
            // Payloads whose id resolves to INVALID_ID are rejected.
            if (roomId == 0)
            {
                return false;
            }

            if (_datas.ContainsKey(roomId))
            {
                ChatRoomData roomData = _datas[roomId];
                if (roomData.Decode(data, updateTime))
                {
                    Publish_onDataUpdated(roomId);
                    return true;
                }

                return false;
            }
            else
            {
                return Add(orgData, updateTime);
            }
        }

        /// <summary>
        /// Each element is applied on its own and the per-item results are discarded. Non-ArrayList
        /// input is ignored.
        /// </summary>
        public void UpdateDatas(object orgDatas, long updateTime)
        {
            ArrayList datas = orgDatas as ArrayList;
            if (datas == null)
            {
                return;
            }

            for (int i = 0, imax = datas.Count; i < imax; i++)
            {
                Update(datas[i], updateTime);
            }
        }

        /// <summary>
        /// Members of rooms not held here are dropped. For a known room, the member is merged and
        /// the updated callbacks fire after every merge attempt. Rooms where the local player is
        /// now blacklisted are collected, without duplicates, and removed at the end with the same
        /// update time.
        /// </summary>
        public void UpdateMembers(object orgDatas, long updateTime)
        {
            List<long> blackRoomIdList = new List<long>();
            ArrayList datas = orgDatas as ArrayList;
            if (datas == null)
            {
                return;
            }

            for (int i = 0, imax = datas.Count; i < imax; i++)
            {
                ChatRoomMember tmpMember = new ChatRoomMember();
                if (tmpMember.Decode(datas[i], updateTime))
                {
                    ChatRoomData tmpRoom = Get(tmpMember.roomId);
                    if (tmpRoom != null)
                    {
                        tmpRoom.UpdateMemeber(tmpMember , datas[i], updateTime);
                        Publish_onMemeberUpdated(tmpMember.roomId, tmpMember.uid);

                        if(tmpMember.uid == PlayerData.inst.uid && tmpMember.title == ChatRoomMember.Title.blackList)
                        {
                            if(blackRoomIdList.Contains(tmpMember.roomId) == false)
                                blackRoomIdList.Add(tmpMember.roomId);
                        }
                    }
                }
            }


            ArrayList blackRoomdata = new ArrayList();
            for (int j = 0; j < blackRoomIdList.Count; j++)
            {
                // Each synthetic entry holds the room id and the player's uid, since RemoveDatas
                // only reads the room id from it.
                blackRoomdata.Add(Utils.Hash("room_id", blackRoomIdList[j], "uid", PlayerData.inst.uid));
            }

            RemoveDatas(blackRoomdata,updateTime);
        }

        /// <summary>
        /// Returns null for an unknown id.
        /// </summary>
        public ChatRoomData Get(long key)
        {
            if (_datas.ContainsKey(key))
            {
                return _datas[key];
            }
            return null;
        }

        /// <summary>
        /// Linear scan over all rooms, returning the first whose channel matches, or null.
        /// </summary>
        public ChatRoomData GetRoomByChannelId(long channelId)
        {
            Dictionary<long, ChatRoomData>.ValueCollection.Enumerator it = _datas.Values.GetEnumerator();
            while (it.MoveNext())
            {
                if (it.Current.channelId == channelId)
                    return it.Current;
            }

            return null;
        }

        /// <summary>
        /// The remove callbacks run while the room is still in _datas, so listeners can still read
        /// it. onDataRemoved follows the actual deletion.
        /// </summary>
        public bool Remove(long roomId, long updateTime)
        {
            if (_datas.ContainsKey(roomId) && _datas[roomId].CheckUpdateTime(updateTime))
            {
                Publish_onDataRemove(roomId);

                _datas.Remove(roomId);

                Publish_onDataRemoved();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes each listed room by the id in its payload; failures are skipped silently.
        /// </summary>
        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList datas = orgDatas as ArrayList;
            if (datas == null)
            {
                return;
            }

            for (int i = 0, imax = datas.Count; i < imax; i++)
            {
                Remove(ChatRoomData.GetRoomId(datas[i]), updateTime);
            }
        }

        /// <summary>
        /// Every decoded member is passed to RemoveMember even when Decode reports false.
        /// </summary>
        public void RemoveMemebers(object orgDatas, long updateTime)
        {
            ArrayList datas = orgDatas as ArrayList;
            List<long> blackRoomIdList = new List<long>();
            if (datas == null)
            {
                return;
            }

            for (int i = 0, imax = datas.Count; i < imax; i++)
            {
                ChatRoomMember tmpMember = new ChatRoomMember();
                tmpMember.Decode(datas[i], updateTime);
                RemoveMember(tmpMember);
                // If the removed member is the local player, the whole room is then dropped
                // locally, whatever the member's title.
                if (tmpMember.uid == PlayerData.inst.uid && blackRoomIdList.Contains(tmpMember.roomId) == false)
                {
                    blackRoomIdList.Add(tmpMember.roomId);
                }
            }

            ArrayList blackRoomdata = new ArrayList();
            for (int j = 0; j < blackRoomIdList.Count; j++)
            {
                blackRoomdata.Add(Utils.Hash("room_id", blackRoomIdList[j], "uid", PlayerData.inst.uid));
            }

            RemoveDatas(blackRoomdata, updateTime);
        }

        /// <summary>
        /// Does nothing for an unknown room. The remove callbacks fire before the roster entry is
        /// deleted and the removed callback after.
        /// </summary>
        public void RemoveMember(ChatRoomMember member)
        {
            ChatRoomData room = Get(member.roomId);
            if (room != null)
            {
                Publish_onMemeberRemove(room.roomId, member.uid);

                room.RemoveMemeber(member);

                Publish_onMemeberRemoved(room.roomId);
            }
        }

        #endregion

        #region Debug
        public void ShowInfo()
        {
            Dictionary<long, ChatRoomData>.ValueCollection.Enumerator it = _datas.Values.GetEnumerator();
            while (it.MoveNext())
            {
            }
        }
        #endregion
    }
}
