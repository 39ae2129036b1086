/*
 * Holds the current player's consumable item rows, keyed by item_property_id, and keeps each row's
 * quantity in step with server Hashtable packets. UpdateDatas walks an ArrayList and sends each
 * row to Update. Update drops rows whose uid differs from PlayerData.inst.uid, decodes into the
 * stored ConsumableItemData when the id is known, and otherwise goes through Add. Each create,
 * update or remove raises its own Action<int> and then onDataChanged, except onDataRemoved, which
 * fires alone after the entry is gone. Decode also records whether the stored quantity rose, so
 * listeners can read IsIncrease in their update handler.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace DB
{
    /// <summary>
    /// One stored consumable: its id, its count, and flags set by Decode or by callers.
    /// </summary>
    public class ConsumableItemData : BaseData
    {
        public struct Params
        {
			public const string UID = "uid";
            public const string KEY = "user_consumable";
            public const string ITEM_INTERNAL_ID = "item_property_id";
            public const string ITEM_QUANTITY = "quantity";
        }
        
        /// <summary>
        /// Id 0 means absent: GetInternalId returns it on failure, and ConsumableItemsDB.Add
        /// refuses it.
        /// </summary>
        public const int INVALID_ID = 0;

        int _internalId;
        int _quantity;
		bool _isNew = false; //当前数据为当前兵牌数据库中并没有的数据，从0-->1
        
        public int internalId{
            get
            {
                return _internalId;
            }
            set
            {
                _internalId = value;
            }
        }
        
        public int quantity
        {
            get
            {
                return _quantity;
            }
            set
            {
                _quantity = value;
            }
        }

        /// <summary>
        /// 数量是否增加，true增加，false减少
        /// </summary>
        public bool IsIncrease{
            get;
            set;
        }

        /// <summary>
        /// Returns false before any item field is read when CheckAndResetUpdateTime rejects
        /// updateTime or the data is not a Hashtable. Otherwise it returns the OR of the two
        /// DatabaseTools.UpdateData results.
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
            result |= DatabaseTools.UpdateData(_orgData, Params.ITEM_INTERNAL_ID, ref _internalId);

            // newQuantity starts at the stock, so a packet without quantity keeps it and sets
            // IsIncrease to false. For example, 5 then 8 gives true, and 8 then 8 gives false.
            int newQuantity = _quantity;
			result |= DatabaseTools.UpdateData(_orgData, Params.ITEM_QUANTITY,  ref newQuantity);
			// Equal and lower counts both give false, so a drop from 8 to 3 reads the same as no
			// change.
			if (_quantity < newQuantity) {
				IsIncrease = true;
			} else {
				IsIncrease = false;
			}
			_quantity = newQuantity;
            return result;
        }

        public string ShowInfo(int tableCount){
            string headStr = "";
            for (int i = 0; i < tableCount; i++)
			{
                headStr = "\t";
			}

			return string.Empty;
        }

        /// <summary>
        /// Reads the id without building an object, so Update can look up the store before
        /// decoding. Null input, non-Hashtable input, a missing key or an unparsable value such as
        /// "abc" all give 0.
        /// </summary>
        public static int GetInternalId(object orgData){
            if (orgData == null)
            {
                return 0;
            }
            var _orgData = orgData as Hashtable;
            if (_orgData == null)
            {
                return 0;
            }
            int id = 0;
			if( _orgData.ContainsKey( Params.ITEM_INTERNAL_ID ) )
            {
				int.TryParse(_orgData[Params.ITEM_INTERNAL_ID].ToString(), out id);
			}
            return id;
        }

		public bool isNew {
			get{
				return _isNew;
			}
			set{
				_isNew = value;
			}
		}

    }

    public class ConsumableItemsDB
    {
        /// <summary>
        /// Fires after every create, update and remove notification with the item id, so one
        /// subscriber can hear about all three.
        /// </summary>
        public Action<int> onDataChanged;
        public Action<int> onDataCreated;//新数据产生
        public Action<int> onDataUpdated;
        public Action<int> onDataRemove;
        /// <summary>
        /// The only event not followed by onDataChanged; it fires after the entry has left _datas.
        /// </summary>
        public Action<int> onDataRemoved;

        /// <summary>
        /// Keyed by internalId widened to long; Get and GetQuantity pass int keys, which convert
        /// implicitly.
        /// </summary>
        Dictionary<long, ConsumableItemData> _datas = new Dictionary<long, ConsumableItemData>();

        public void Publish_onDataChanged(int internalId)
        {
            if (onDataChanged != null)
            {
                onDataChanged(internalId);
            }
        }

        public void Publish_onDataCreated(int internalId)
        {
            if (onDataCreated != null)
            {
                onDataCreated(internalId);
            }
            Publish_onDataChanged(internalId);
        }

        public void Publish_OnDataUpdated(int internalId)
        {
            if (onDataUpdated != null)
            {
                onDataUpdated(internalId);
            }
            Publish_onDataChanged(internalId);
        }

        public void Publish_onDataRemove(int internalId)
        {
            if (onDataRemove != null)
            {
                onDataRemove(internalId);
            }
            Publish_onDataChanged(internalId);
        }

        public void Publish_onDataRemoved(int internalId)
        {
            if (onDataRemoved != null)
            {
                onDataRemoved(internalId);
            }
        }

        /// <summary>
        /// Stores a freshly decoded item only when Decode returns true, the id is non-zero and the
        /// id is not yet stored. A duplicate id returns false and leaves the stored entry
        /// untouched. Add itself does no uid check; Update does it before calling here.
        /// </summary>
        public bool Add(object orgData, long updateTime){
            if (orgData == null)
            {
                return false;
            }
            var _orgData = orgData as Hashtable;
            if (_orgData == null)
            {
                return false;
            }

            ConsumableItemData newData = new ConsumableItemData();
			if (newData.Decode(_orgData, updateTime) && newData.internalId != 0 && !_datas.ContainsKey(newData.internalId))
            {
				_datas.Add(newData.internalId, newData);
				Publish_onDataCreated(newData.internalId);
                return true;
            }

            return false;
        }

        public bool Update(object orgData, long updateTime){
            if (orgData == null)
            {
                return false;
            }
            var _orgData = orgData as Hashtable;
            if (_orgData == null)
            {
                return false;
            }
            // A row without uid is dropped, and long.Parse then requires the uid value to print as
            // a number.
            if (!_orgData.ContainsKey(ConsumableItemData.Params.UID))
            {
                return false;
            }

            string uid_string = _orgData[ConsumableItemData.Params.UID].ToString();
            long uid_long = long.Parse(uid_string);
            if (PlayerData.inst.uid != uid_long)
            {
                return false;
            }

            int id = ConsumableItemData.GetInternalId(_orgData);
            if (id == 0)
            {
                return false;
            }

            // Known ids are decoded in place, so subscribers keep the same object. A Decode that
            // returns false raises no event.
            if (_datas.ContainsKey(id))
            {
                if (_datas[id].Decode(_orgData, updateTime))
                {   
                    Publish_OnDataUpdated(id);
                    return true;
                }
                else{
                    return false;
                }
            }
            else
            {
                // Unknown ids go to Add with the original object, which decodes it again into a
                // new ConsumableItemData.
                return Add(orgData, updateTime);   
            }

        }

        public void UpdateDatas(object orgDatas, long updateTime = 0)
        {
            var _orgDatas = orgDatas as ArrayList;
            if (_orgDatas == null)
            {
                return;
            }
            // The count is read once before the loop; each row is handled on its own, and a row
            // that returns false does not stop the others.
            for(int i = 0 , imax = _orgDatas.Count ; i < imax ; i++)
            {
                Update(_orgDatas[i], updateTime);
            }
        }

        public ConsumableItemData Get(int key){
            if (_datas.ContainsKey(key))
            {
                return _datas[key];
            }
            return null;
        }

        public bool Remove(int internalId, long updateTime = 0)
        {
            // A removal happens only when CheckUpdateTime on the stored row returns true for
            // updateTime.
            if (_datas.ContainsKey(internalId) && _datas[internalId].CheckUpdateTime(updateTime))
            {
                // onDataRemove and its onDataChanged fire while the entry is still stored, so
                // handlers can still Get it; onDataRemoved follows the deletion.
                Publish_onDataRemove(internalId);
                _datas.Remove(internalId);
                Publish_onDataRemoved(internalId);
                return true;
            }
            return false;
        }

        public void RemoveDatas(object orgDatas, long updateTime = 0)
        {
            ArrayList orgDatasArray = orgDatas as ArrayList;
            if (orgDatasArray == null)
            {
                return;
            }
            for (int  i = 0 , imax = orgDatasArray.Count; i < imax ; i++)
            {
                // Each row must carry uid and item_property_id; rows for other players are
                // skipped.
                Hashtable item = orgDatasArray[i] as Hashtable;
                string uid_string = item[ConsumableItemData.Params.UID].ToString();
                long uid_long = long.Parse(uid_string);
                if (PlayerData.inst.uid != uid_long)
                {
                    continue;
                }
                Remove(int.Parse(item[ConsumableItemData.Params.ITEM_INTERNAL_ID].ToString()), updateTime);
            }

        }

        /// <summary>
        /// 获取道具数量
        /// </summary>
        /// <returns>The quantity.</returns>
        /// <param name="internalId">Internal identifier.</param>
        public int GetQuantity(int internalId){
            // A missing item reads as 0, the same as an item held at zero.
            ConsumableItemData itemData = Get(internalId);
            if (itemData != null)
            {
                return itemData.quantity;
            }
            return 0;
        }

        public Dictionary<long, ConsumableItemData> Datas
        {
            get { return _datas; }
        }

        public void ShowInfo()
        {
        }
    }


}
