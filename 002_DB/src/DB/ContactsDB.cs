/*
 * Keeps contact records decoded from hashtable payloads, keyed by contact uid, and mirrors each
 * record's status bit flags into five public uid lists. UpdateDatas and RemoveDatas walk an
 * ArrayList and send each element through Update or Remove. Update decodes into the cached record,
 * or passes a new uid on to Add. After every successful change the status lists are resynced
 * before any event fires. Create and update raise their own event and then onDataChanged; removal
 * raises onDataRemove and onDataChanged while the record is still cached, and raises onDataRemoved
 * once it is gone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DB
{
    public class ContactsDB
    {
        /// <summary>
        /// Receives the contact uid after each onDataCreated, onDataUpdated and onDataRemove, so
        /// one subscription sees every kind of change.
        /// </summary>
        public System.Action<long> onDataChanged;
        public System.Action<long> onDataCreated;
        public System.Action<long> onDataUpdated;
        public System.Action<long> onDataRemove;
        /// <summary>
        /// Carries no uid, because by the time it fires the record has already left the dictionary
        /// and all five lists.
        /// </summary>
        public System.Action onDataRemoved;

        private Dictionary<long, ContactsData> _datas = new Dictionary<long, ContactsData>();

        /// <summary>
        /// Each list holds contact uids and is kept in step by UpdateStatusList. A uid appears at
        /// most once per list, but it can sit in several lists when its status has several bits
        /// set.
        /// </summary>
        public List<long> friends = new List<long>();
        public List<long> inviting = new List<long>();
        public List<long> beInvited = new List<long>();
        public List<long> blocking = new List<long>();
        public List<long> beBlocked = new List<long>();

        public void Publish_onDataChanged(long itemId) { if (onDataChanged != null) onDataChanged(itemId); }
        public void Publish_onDataCreated(long itemId) { if (onDataCreated != null) onDataCreated(itemId); Publish_onDataChanged(itemId); }
        public void Publish_onDataUpdated(long itemId) { if (onDataUpdated != null) onDataUpdated(itemId); Publish_onDataChanged(itemId); }
        public void Publish_onDataRemove(long itemId) { if (onDataRemove != null) onDataRemove(itemId); Publish_onDataChanged(itemId); }
        public void Publish_onDataRemoved() { if (onDataRemoved != null) onDataRemoved(); }

        #region Public

        /// <summary>
        /// Returns false for null, for a non-Hashtable payload, for a failed decode, for a zero
        /// contact uid, or for a uid that is already cached. An existing entry is never overwritten
        /// here.
        /// </summary>
        public bool Add(object orgData, long updateTime)
        {
            if (orgData == null) return false;

            Hashtable ht = orgData as Hashtable;

            if (ht == null) return false;

            ContactsData itemInfo = new ContactsData();

            if (itemInfo.Decode(ht, updateTime))
            {
                if (itemInfo.contactUid != 0L && !_datas.ContainsKey(itemInfo.contactUid))
                {
                    _datas.Add(itemInfo.contactUid, itemInfo);

                    // The lists are synced before the create event, so listeners can read them in
                    // their handlers.
                    UpdateStatus(itemInfo);

                    Publish_onDataCreated(itemInfo.contactUid);

                    return true;
                }
            }

            return false;
        }

        public bool Update(object orgData, long updateTime)
        {
            Hashtable ht = null;
            
            // Only a payload that DatabaseTools.CheckAndParseOrgData accepts gets past this point,
            // with its table in ht.
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out ht))
            {
                return false;
            }

            // Once the player uid is known, payloads whose owner uid differs are ignored. While
            // PlayerData.inst.uid is zero, every payload passes.
            if (PlayerData.inst.uid != 0L)
            {
                if (ContactsData.GetUid(orgData) != PlayerData.inst.uid)
                {
                    return false;
                }
            }

            long contactUid = ContactsData.GetContactUid(ht);
            // Zero is treated as "no contact", matching the rule in Add.
            if(contactUid == 0L)
                return false;
            
            if (_datas.ContainsKey(contactUid))
            {
                // When Decode reports false, the lists and events are left alone and Update
                // returns false.
                if(_datas[contactUid].Decode(ht, updateTime))
                {
                    UpdateStatus(_datas[contactUid]);
                    
                    Publish_onDataUpdated(contactUid);
                    return true;
                }
            }
            else
            {
                // Add receives the original payload and decodes it again into a fresh record.
                return Add(orgData, updateTime);
            }

            return false;
        }

        public void UpdateDatas(object orgDatas, long updateTime)
        {
            ArrayList dataLst = orgDatas as ArrayList;

            if (null == dataLst) return;

            for (int i = 0, count = dataLst.Count; i < count; i++)
            {
                Update(dataLst[i], updateTime);
            }
        }

        /// <summary>
        /// The int key is widened to long for the lookup, so uids outside int range cannot be
        /// fetched through this method.
        /// </summary>
        public ContactsData Get(int key)
        {
            if (_datas.ContainsKey(key))
            {
                return _datas[key];
            }

            return null;
        }

        public bool Remove(long contactUid, long updateTime)
        {
            // Removal needs both a cached uid and a record whose CheckUpdateTime accepts
            // updateTime; otherwise nothing changes and the method returns false.
            if (_datas.ContainsKey(contactUid) && _datas[contactUid].CheckUpdateTime(updateTime))
            {
                // Fires before the record is dropped, so handlers can still Get it and still find
                // its uid in the lists.
                Publish_onDataRemove(contactUid);
                RemoveStatus(contactUid);
                _datas.Remove(contactUid);

                Publish_onDataRemoved();
                return true;
            }

            return false;
        }

        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList dataLst = orgDatas as ArrayList;

            if (null == dataLst) return;

            for (int i = 0, count = dataLst.Count; i < count; i++)
            {
                // Each element must be a hashtable carrying contact_uid. An element that does not
                // parse gives uid 0, and Remove finds nothing for it because Add never stores 0.
                Remove(ContactsData.GetContactUid(dataLst[i]), updateTime);
            }
        }

        #endregion

        private void UpdateStatus(ContactsData contact)
        {
            UpdateStatusList(contact, friends, ContactsData.ContactStatus.STATUS_FRIEND);
            UpdateStatusList(contact, blocking, ContactsData.ContactStatus.STATUS_BLOCKING);
            UpdateStatusList(contact, beBlocked, ContactsData.ContactStatus.STATUS_BE_BLOCKED);
            UpdateStatusList(contact, inviting, ContactsData.ContactStatus.STATUS_INVITING);
            UpdateStatusList(contact, beInvited, ContactsData.ContactStatus.STATUS_BE_INVITED);
        }

        private void RemoveStatus(long uid)
        {
            RemoveStatusList(uid, friends);
            RemoveStatusList(uid, blocking);
            RemoveStatusList(uid, beBlocked);
            RemoveStatusList(uid, inviting);
            RemoveStatusList(uid, beInvited);
        }

        private void UpdateStatusList(ContactsData contact, List<long> list, ContactsData.ContactStatus baseStatus)
        {
            // Bitwise test against one flag. For example, status 0x09 puts the uid into friends
            // and blocking, and takes it out of inviting, beInvited and beBlocked.
            if ((contact.status & baseStatus) > 0)
            {
                if (!list.Contains(contact.contactUid))
                {
                    list.Add(contact.contactUid);
                }
            }
            else
            {
                if (list.Contains(contact.contactUid))
                {
                    list.Remove(contact.contactUid);
                }
            }
        }

        private void RemoveStatusList(long uid, List<long> list)
        {
            if(list.Contains(uid))
                list.Remove(uid);
        }

        public void ShowInfo()
        {
            foreach(ContactsData i in _datas.Values)
            {    
                if(i == null) continue;
            }
        }

    }
}
