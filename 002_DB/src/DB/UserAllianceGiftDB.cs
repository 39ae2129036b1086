/*
 * Keeps the player's alliance gifts keyed by gift id and applies server batches to them. Update
 * reads gift_id from a Hashtable record, with -1 meaning none, and refreshes an existing gift or
 * falls through to Add. Creates and updates raise a typed event followed by onDataChanged.
 * RemoveDatas parses gift_id from each record and drops the gift when its update-time check
 * passes. UserAllianceGiftData.Decode checks the time, records it, then copies the gift fields.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace DB
{
    public class UserAllianceGiftDB
    {

        public UserAllianceGiftDB()
        {
            
        }

        public event Action<UserAllianceGiftData> onDataChanged;
        public event Action<UserAllianceGiftData> onDataUpdate;
        public event Action<UserAllianceGiftData> onDataRemove;
        public event Action<UserAllianceGiftData> onDataCreate;

        /// <summary>
        /// Keyed by long while giftId is an int; the int id widens to the long key in Add.
        /// </summary>
        Dictionary<long, UserAllianceGiftData> m_Data = new Dictionary<long, UserAllianceGiftData>();

        void Publish_OnDataChanged(UserAllianceGiftData gift)
        {
            if (this.onDataChanged != null)
                this.onDataChanged(gift);
        }

        void Publish_OnDataCreate(UserAllianceGiftData gift)
        {
            if (this.onDataCreate != null)
                this.onDataCreate(gift);

            Publish_OnDataChanged(gift);
        }

        void Publish_OnDataUpdate(UserAllianceGiftData gift)
        {
            if (this.onDataUpdate != null)
                this.onDataUpdate(gift);

            Publish_OnDataChanged(gift);
        }

        /// <summary>
        /// Here onDataChanged fires before onDataRemove, the reverse of the order used by the
        /// create and update publishers.
        /// </summary>
        void Publish_OnDataRemove(UserAllianceGiftData gift)
        {
            Publish_OnDataChanged(gift);
            if (this.onDataRemove != null)
                this.onDataRemove(gift);
        }

        bool Add(object orgData, long updateTime)
        {
            if (orgData == null)
                return false;

            Hashtable data = orgData as Hashtable;
            if (data == null)
                return false;

            UserAllianceGiftData rgd = new UserAllianceGiftData();
            // A gift whose id is still INVALID_ID after decoding is not stored, and for a
            // duplicate id the first stored instance is kept.
            if (rgd.Decode(data, updateTime) && rgd.giftId != UserAllianceGiftData.INVALID_ID && !m_Data.ContainsKey(rgd.giftId))
            {
                m_Data.Add(rgd.giftId, rgd);
                Publish_OnDataCreate(rgd);
                return true;
            }

            return false;
        }

        bool Update(object orgData, long updateTime)
        {
            if (orgData == null)
                return false;

            Hashtable data = orgData as Hashtable;
            if (data == null)
                return false;
            long key = CheckKeyFromData(data);
            // -1 is the no-key result of CheckKeyFromData and equals
            // UserAllianceGiftData.INVALID_ID.
            if (key == -1L)
                return false;

            if (m_Data.ContainsKey(key))
            {
                // The update event fires only when Decode reports a changed field.
                if (m_Data[key].Decode(data, updateTime))
                {
                    Publish_OnDataUpdate(m_Data[key]);
                    return true;
                }
                return false;
            }

            return Add(orgData, updateTime);
        }

        public void UpdateDatas(object orgDatas, long updateTime)
        {
            ArrayList datas = orgDatas as ArrayList;
            if (datas == null)
                return;
            for (int i = 0, count = datas.Count; i < count; i++)
            {
                Update(datas[i], updateTime);
            }
        }

        bool Remove(long id, long updateTime)
        {
            // The stored gift's CheckUpdateTime must accept the time; this method raises no event.
            if (m_Data.ContainsKey(id) && m_Data[id].CheckUpdateTime(updateTime))
            {
                m_Data.Remove(id);
                return true;
            }
            return false;
        }

        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList datas = orgDatas as ArrayList;
            if (datas == null)
                return;
            for (int i = 0, count = datas.Count; i < count; i++)
            {
                Hashtable data = datas[i] as Hashtable;
                // long.Parse throws FormatException when gift_id is not a number.
                Remove(long.Parse(data[UserAllianceGiftData.Params.GIFT_ID].ToString()), updateTime);
            }
        }

        public UserAllianceGiftData Get(long id)
        {
            if (m_Data.ContainsKey(id))
            {
                return (UserAllianceGiftData)m_Data[id];
            }
            return null;
        }

        long CheckKeyFromData(object orgData)
        {
            if (orgData == null)
                return -1L;

            Hashtable data = orgData as Hashtable;

            // A boxed long is taken as the gift id itself.
            if (orgData is long)
                return long.Parse(orgData.ToString());

            if (data == null)
                return -1L;

            long giftId = -1;
            // E.g. gift_id "42" gives 42, and text that does not parse gives -1.
            if (long.TryParse(data[UserAllianceGiftData.Params.GIFT_ID].ToString(), out giftId))
            {
                return giftId;
            }
            return -1L;
        }
    }

    public class UserAllianceGiftData : BaseData
    {
        public static class Params
        {
            public const string KEY = "user_alliance_gift";
            public const string GIFT_ID = "gift_id";
            public const string STATUS = "status";
            public const string REWARD_ID = "reward_id";
            public const string REWARD_COUNT = "reward_count";
        }

        public const int INVALID_ID = -1;

        /// <summary>
        /// Starts at INVALID_ID so an object that never receives a gift_id is rejected by Add.
        /// </summary>
        public int giftId = INVALID_ID;
        public int status;
        public int rewardId;
        public int rewardCount;


        public bool Decode(Hashtable orgData, long updateTime)
        {
            if (!CheckUpdateTime(updateTime))
                return false;
            // Stores the accepted time right after the check, before the record itself is read.
            this._updateTime = updateTime;

            if (orgData == null)
                return false;

            Hashtable data = orgData as Hashtable;
            if (data == null)
                return false;


            // ORs the four field results, so true means at least one of gift id, status, reward id
            // or reward count changed.
            bool isUpdated = false;
            isUpdated |= DatabaseTools.UpdateData(data, Params.GIFT_ID, ref this.giftId);
            isUpdated |= DatabaseTools.UpdateData(data, Params.STATUS, ref this.status);
            isUpdated |= DatabaseTools.UpdateData(data, Params.REWARD_ID, ref this.rewardId);
            isUpdated |= DatabaseTools.UpdateData(data, Params.REWARD_COUNT, ref this.rewardCount);


            return isUpdated;
        }
    }
}
