/*
 * Pairs a dragon uid with a skill id. DragonSkillDB builds one per payload just to carry these two
 * values into its indexes. Decode copies uid and skill_id from a hashtable and returns true for
 * any hashtable, whatever UpdateData reports.
 */
using System.Collections;

namespace DB
{
    public class DragonSkillData : BaseData
    {
        public const long INVALID_ID = 0;
        public struct Params
        {
            public const string KEY = "dragon_skill";
            public const string UID = "uid";
            public const string SKILL_ID = "skill_id";
        }


        long _uid;
        /// <summary>
        /// Set only through the Ctime property; neither the constructor nor Decode writes it.
        /// </summary>
        long _ctime;
        long _skill_id;

        public DragonSkillData(long uid, long skillID)
        {
            Uid = uid;
            SkillId = skillID;
        }


        public long Uid
        {
            get
            {
                return _uid;
            }
            set
            {
                _uid = value;
            }
        }

        public long Ctime
        {
            get { return _ctime; }
            set { _ctime = value; }
        }

        public long SkillId
        {
            get { return _skill_id; }
            set { _skill_id = value; }
        }

        public bool Decode(object orgData, long updateTime)
        {
            Hashtable ht = orgData as Hashtable;
            if (ht == null) return false;

            DatabaseTools.UpdateData(ht, Params.UID, ref _uid);
            DatabaseTools.UpdateData(ht, Params.SKILL_ID, ref _skill_id);

            return true;

        }
    }
}
