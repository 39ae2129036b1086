/*
 * Stores inventory equipment rows in one dictionary keyed by the uid and item_id pair, and answers
 * lookups by item id, by equipment config id or by equipment type. UpdateDatas sends each
 * ArrayList row to Update, which decodes the pair first, refreshes a stored InventoryItemData in
 * place, or hands a new pair to Add. RemoveDatas decodes the pair from each row and removes that
 * entry. InventoryItemData.Decode also fetches the equipment config for its item_property_id, and
 * every type or config-id query reads that config. Notifications carry uid and itemId, and all of
 * them except onDataRemoved are followed by onDataChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// Keeps inventory items of every user keyed by (uid, itemId); the "My" queries filter by the
    /// current player's uid.
    /// </summary>
    public class InventoryDB
    {
        public System.Action<long, long> onDataChanged;
        public System.Action<long, long> onDataCreated;
        public System.Action<long, long> onDataUpdated;
        public System.Action<long, long> onDataRemove;
        public System.Action<long, long> onDataRemoved;

        /// <summary>
        /// InventoryItemIdentifier is a struct of two longs, so default value equality makes any
        /// two identifiers with the same uid and itemId the same key.
        /// </summary>
        private Dictionary<InventoryItemIdentifier, InventoryItemData> DataByIdentifier = new Dictionary<InventoryItemIdentifier, InventoryItemData>();

        void Publish_onDataChanged(long uid, long itemId)
        {
            if (onDataChanged != null)
            {
                onDataChanged(uid, itemId);
            }
        }

        void Publish_onDataCreated(long uid, long itemId)
        {
            if (onDataCreated != null)
            {
                onDataCreated(uid, itemId);
            }
            Publish_onDataChanged(uid, itemId);
        }

        void Publish_onDataUpdated(long uid, long itemId)
        {
            if (onDataUpdated != null)
            {
                onDataUpdated(uid, itemId);
            }
            Publish_onDataChanged(uid, itemId);
        }

        void Publish_onDataRemove(long uid, long itemId)
        {
            if (onDataRemove != null)
            {
                onDataRemove(uid, itemId);
            }
            Publish_onDataChanged(uid, itemId);
        }

        void Publish_onDataRemoved(long uid, long itemId)
        {
            if (onDataRemoved != null)
            {
                onDataRemoved(uid, itemId);
            }
        }

        /// <summary>
        /// Reached from Update only for pairs not yet stored, since Dictionary.Add throws on an
        /// existing key. Rows whose item_property_id decodes to 0 are dropped.
        /// </summary>
        bool Add(object orgData, long updateTime)
        {
            if (orgData == null)
            {
                return false;
            }
            Hashtable _orgData = orgData as Hashtable;
            if (_orgData == null)
            {
                return false;
            }

            InventoryItemData newData = new InventoryItemData();
            if (newData.Decode(_orgData, updateTime) && newData.internalId != 0)
            {
                DataByIdentifier.Add(newData.identifier, newData);
                Publish_onDataCreated(newData.uid, newData.itemId);
                return true;
            }

            return false;
        }

        bool Update(object orgData, long updateTime)
        {
            Hashtable _orgData = orgData as Hashtable;
            if (_orgData == null)
            {
                return false;
            }
            // A fresh identifier starts at (0, 0), so a row missing either field stays invalid and
            // is ignored.
            InventoryItemIdentifier identifier = new InventoryItemIdentifier();
            identifier.Decode(_orgData);
            if (!identifier.IsValid)
            {
                return false;
            }
            if (DataByIdentifier.ContainsKey(identifier))
            {
                // A stored row whose Decode returns false falls through to return false without an
                // event.
                if (DataByIdentifier[identifier].Decode(_orgData, updateTime))
                {
                    Publish_onDataUpdated(identifier.uid, identifier.itemId);
                    return true;
                }
            }
            else
            {
                return Add(orgData, updateTime);
            }
            return false;
        }

        public void UpdateDatas(object orgDatas, long updateTime = 0)
        {
            var _orgDatas = orgDatas as ArrayList;
            if (_orgDatas != null)
            {
                for (int i = 0, imax = _orgDatas.Count; i < imax; i++)
                {
                    Update(_orgDatas[i], updateTime);
                }
            }
        }

        /// <summary>
        /// Removes only when CheckUpdateTime on the stored row accepts updateTime. onDataRemove and
        /// its onDataChanged fire while the pair is still stored.
        /// </summary>
        bool Remove(InventoryItemIdentifier identifier, long updateTime = 0)
        {
            if (DataByIdentifier.ContainsKey(identifier) && DataByIdentifier[identifier].CheckUpdateTime(updateTime))
            {
                Publish_onDataRemove(identifier.uid, identifier.itemId);
                DataByIdentifier.Remove(identifier);
                Publish_onDataRemoved(identifier.uid, identifier.itemId);
                return true;
            }
            return false;
        }

        public void RemoveDatas(object orgDatas, long updateTime = 0)
        {
            var _orgDatas = orgDatas as ArrayList;
            if (_orgDatas == null)
            {
                return;
            }

            for (int i = 0, imax = _orgDatas.Count; i < imax; i++)
            {
                InventoryItemIdentifier identifier = new InventoryItemIdentifier();
                // Decode's result is not checked. A row missing both keys leaves (0, 0), which
                // Update never stores, so nothing is removed.
                identifier.Decode(_orgDatas[i]);
                Remove(identifier, updateTime);
            }
        }

        /// <summary>
        /// Scans every row for the first one of uid whose equipment config has this internalId. If
        /// several match, the dictionary's enumeration order decides which one is returned.
        /// </summary>
        public InventoryItemData GetByInternalID(long uid, long internalID)
        {
            Dictionary<InventoryItemIdentifier, InventoryItemData>.Enumerator iter = DataByIdentifier.GetEnumerator();
            while (iter.MoveNext())
            {
                InventoryItemData d = iter.Current.Value;
                if (d.uid == uid && d.equipment.internalId == internalID)
                {
                    return d;
                }
            }
            return null;
        }

        /// <summary>
        /// Direct hash lookup; TryGetValue leaves itemData null when the pair is absent.
        /// </summary>
        public InventoryItemData GetByItemID(long uid, long itemId)
        {
            InventoryItemIdentifier identifier = new InventoryItemIdentifier();
            identifier.uid = uid;
            identifier.itemId = itemId;
            InventoryItemData itemData;
            DataByIdentifier.TryGetValue(identifier, out itemData);
            return itemData;
        }

        /// <summary>
        /// Returns the first item of uid that is equipped (non-zero equiped field) and whose config
        /// type matches, or null if there is none.
        /// </summary>
        public InventoryItemData GetEquippedItemByType(long uid, int type)
        {
            Dictionary<InventoryItemIdentifier, InventoryItemData>.Enumerator iter = DataByIdentifier.GetEnumerator();
            while (iter.MoveNext())
            {
                InventoryItemData d = iter.Current.Value;
                if (d.uid == uid && d.isEquipped && d.equipment.type == type)
                {
                    return d;
                }
            }
            return null;
        }

        #region MyData
        public InventoryItemData GetMyItemByItemID(long itemId)
        {
            return GetByItemID(PlayerData.inst.uid, itemId);
        }

        public InventoryItemData GetMyItemByInternalID(long internalID)
        {
            return GetByInternalID(PlayerData.inst.uid, internalID);
        }

        /// <summary>
        /// Matches on the equipment config's internalId, not on itemId.
        /// </summary>
        public bool HasMyEquipment(int equipmentID)
        {
            return GetMyItemByInternalID(equipmentID) != null;
        }

        /// <summary>
        /// Looks only at the current player's items.
        /// </summary>
        public bool HasMyEquipmentByType(int type)//根据装备类型判断用户是否有这样一个类型的装备
        {
            Dictionary<InventoryItemIdentifier, InventoryItemData>.Enumerator iter = DataByIdentifier.GetEnumerator();
            while (iter.MoveNext())
            {
                InventoryItemData d = iter.Current.Value;
                if (d.uid == PlayerData.inst.uid && d.equipment.type == type)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a new list on each call; the list is empty when nothing matches.
        /// </summary>
        public List<InventoryItemData> GetMyItemListByType(int type)//可根据玩家类型获取全部兵牌
        {
            long uid = PlayerData.inst.uid;
            List<InventoryItemData> list = new List<InventoryItemData>();
            Dictionary<InventoryItemIdentifier, InventoryItemData>.Enumerator iter = DataByIdentifier.GetEnumerator();
            while (iter.MoveNext())
            {
                InventoryItemData d = iter.Current.Value;
                if (d.equipment.type == type && d.uid == uid)
                {
                    list.Add(d);
                }
            }
            return list;
        }

        public List<InventoryItemData> GetMyItemList()//获取全部兵牌
        {
            long uid = PlayerData.inst.uid;
            List<InventoryItemData> list = new List<InventoryItemData>();
            Dictionary<InventoryItemIdentifier, InventoryItemData>.Enumerator iter = DataByIdentifier.GetEnumerator();
            while (iter.MoveNext())
            {
                InventoryItemData d = iter.Current.Value;
                if (d.uid == uid)
                {
                    list.Add(d);
                }
            }
            return list;
        }
        #endregion
    }

    /// <summary>
    /// Composite dictionary key for inventory rows; both parts are decoded from the row's uid and
    /// item_id fields.
    /// </summary>
    public struct InventoryItemIdentifier
    {
        public long uid;
        public long itemId;
        public const string INVENTORY_ITEM_UID = "uid";
        public const string INVENTORY_ITEM_ITEM_ID = "item_id";

        /// <summary>
        /// Returns the OR of the two UpdateData results; the callers here rely on IsValid instead
        /// of this value.
        /// </summary>
        public bool Decode(object orgData)
        {
            Hashtable _orgData = orgData as Hashtable;
            if (_orgData == null)
            {
                return false;
            }

            bool result = false;

            result |= DatabaseTools.UpdateData(_orgData, INVENTORY_ITEM_UID, ref uid);
            result |= DatabaseTools.UpdateData(_orgData, INVENTORY_ITEM_ITEM_ID, ref itemId);

            return result;
        }

        /// <summary>
        /// Both parts must be non-zero; for example uid 5 with item 0 is rejected by Update.
        /// </summary>
        public bool IsValid
        {
            get { return uid != 0 && itemId != 0; }
        }
    }

    /// <summary>
    /// One inventory row: the identifier pair, the config id, the enhanced value and the equipped
    /// flag, plus the config looked up from that id.
    /// </summary>
    public class InventoryItemData : BaseData
    {
        public struct Params
        {
            public const string KEY = "user_inventory";
            public const string INVENTORY_ITEM_INTERNAL_ID = "item_property_id";
            public const string INVENTORY_ITEM_ENHANCED = "enhanced";
            public const string INVENTORY_ITEM_EQUIPPED = "equiped";
        }
        public const int INVALID_ID = 0;

        /// <summary>
        /// Filled by Decode; the uid, itemId and identifier properties all read through it.
        /// </summary>
        InventoryItemIdentifier _identifier;

        int _internalId;
        int _enhanced;
        int _equipped;

        //用户基础兵表，用于显示，和逻辑处理
        public ConfigEquipmentMainInfo equipment;

		public event Action OnChanged;

        public long uid
        {
            get { return _identifier.uid; }
        }
        public long itemId
        {
            get { return _identifier.itemId; }
        }
        public InventoryItemIdentifier identifier
        {
            get { return _identifier; }
        }
        public int internalId
        {
            get { return _internalId; }
        }

        public int enhanced
        {
            get { return _enhanced; }
        }

        public int equipped
        {
            get { return _equipped;}
        }

        /// <summary>
        /// The config lookup comes after the fields so it uses the freshly decoded _internalId. It
        /// runs on every accepted Decode, even when no field reported a change.
        /// </summary>
        public bool Decode(object orgData, long updateTime)
        {
            if (!CheckAndResetUpdateTime(updateTime))
            {
                return false;
            }
            if (orgData == null)
            {
                return false;
            }
            var _orgData = orgData as Hashtable;
            if (_orgData == null)
            {
                return false;
            }

            bool result = false;

            // Passes the original object; the identifier's own Decode repeats the Hashtable cast.
            result |= _identifier.Decode(orgData);

            result |= DatabaseTools.UpdateData(_orgData, Params.INVENTORY_ITEM_INTERNAL_ID, ref _internalId);
            result |= DatabaseTools.UpdateData(_orgData, Params.INVENTORY_ITEM_ENHANCED, ref _enhanced);
            result |= DatabaseTools.UpdateData(_orgData, Params.INVENTORY_ITEM_EQUIPPED, ref _equipped);

			equipment = ConfigManager.inst.DB_EquipmentMain.GetData (_internalId);
            return result;
        }

        /// <summary>
        /// Any non-zero equiped value counts, so 1 and 2 both mean equipped.
        /// </summary>
        public bool isEquipped
        {
            get { return _equipped != 0; }
        }
    }
}
