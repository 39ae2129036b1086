/*
 * Holds one contact record, a contact uid and a status bit set, decoded from a hashtable payload.
 * Decode first passes the payload and update time through BaseData's CheckOrgDataAndUpdateTime,
 * then copies the two fields. The static GetUid and GetContactUid read the owner uid and contact
 * uid straight from a raw payload without building a record.
 */
using System;
using System.Collections;

namespace DB
{
    public class ContactsData : BaseData
    {
        /// <summary>
        /// Each value is a distinct bit, so one int can hold several at once; for example, friend
        /// plus blocking is 0x09.
        /// </summary>
        public enum ContactStatus
        {
            STATUS_FRIEND = 0x00000001,
            STATUS_INVITING = 0x00000002,
            STATUS_BE_INVITED = 0x00000004,
            STATUS_BLOCKING = 0x00000008,
            STATUS_BE_BLOCKED = 0x00000010,
        }

        public struct Params
        {
            public const string KEY = "user_contacts";
            public const string CONTACTS_UID = "uid";
            public const string CONTACTS_CONTACTS_UID = "contact_uid";
            public const string CONTACTS_STATUS = "contact_status";
            
        }

        long _contactUid;
        int _status;

        public ContactsData()
        {
        }

        public long contactUid { get { return _contactUid; } }
        public ContactStatus status { get { return (ContactStatus)_status; } }

        public bool Decode(object orgData, long updateTime)
        {
            Hashtable orgTable = null;
            // When the check fails, no field is touched and Decode returns false.
            if (!CheckOrgDataAndUpdateTime(orgData, updateTime, out orgTable)) return false;
            
            bool ret = false;

            // The compound |= evaluates both UpdateData calls every time, and ret is true if
            // either call returned true.
            ret |= DatabaseTools.UpdateData(orgTable, Params.CONTACTS_CONTACTS_UID, ref _contactUid);
            ret |= DatabaseTools.UpdateData(orgTable, Params.CONTACTS_STATUS, ref _status);
            
            return ret;
        }
        
        static public long GetUid(object orgData)
        {
            Hashtable orgTable;

            if (CheckAndParseOrgData(orgData, out orgTable))
            {
                // Returns 0 only when the payload cannot be parsed. A missing or non-numeric uid
                // value throws instead.
                return System.Int64.Parse(orgTable[Params.CONTACTS_UID].ToString());
            }

            return 0;
        }

        static public long GetContactUid(object orgData)
        {
            Hashtable orgTable;

            if (CheckAndParseOrgData(orgData, out orgTable))
            {
                return System.Int64.Parse(orgTable[Params.CONTACTS_CONTACTS_UID].ToString());
            }

            return 0;
        }
        
        public string ShowInfo(int tableCount)
        {   
            string tableString = string.Empty;
            for(int i = 0 ; i < tableCount ; i++)
            {
                tableString += "\t";
            }
            
            
            // Prefixes tableCount tabs. Because the enum has no Flags attribute, a single flag
            // prints its name (1 gives STATUS_FRIEND), while a combination prints the number (0x09
            // gives 9).
            return tableString + "Contact Uit : " + contactUid + ":" + status.ToString();
        }
    }
}
