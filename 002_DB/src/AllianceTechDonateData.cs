/*
 * Decodes one research's donation options from server data into a fixed list of three slots. Each
 * slot holds a resource type, the amount to give and the rewards for giving it. The outer Decode
 * parses an array and hands each hashtable element to that slot's own Decode. A slot with no
 * matching element is cleared rather than removed, so after the first decode the list always holds
 * three slot objects, reused across updates.
 */
using System.Collections;
using System.Collections.Generic;

public class AllianceTechDonateData
{
    public int allianceTechId;

    public List<AllianceTechDonateStruct> datas;

    /// <summary>
    /// Number of donation slots. The list is sized to this, and elements of the incoming array past
    /// this index are ignored.
    /// </summary>
    public const int MAX_DONATE_COL = 3;

    public class AllianceTechDonateStruct
    {
        public struct Param
        {
            public const string TYPE = "type";
            public const string VALUE ="value";
            public const string reward_donation = "reward_donation";
            public const string reward_alliance_exp = "reward_alliance_exp";
            public const string reward_honor = "reward_honor";
            public const string reward_fund = "reward_fund";
        }
        public string type;
        public int count;
        public int rewardDonation;
        public int rewardHonor;
        public int rewardFund;
        public int rewardXp;

        /// <summary>
        /// Empties only type and count. An empty type is what the item view shows as a closed slot;
        /// the reward fields are left as they were.
        /// </summary>
        public void Clear()
        {
            type = string.Empty;
            count = 0;
        }
        /// <summary>
        /// Each UpdateData call reads one key into one field. The "value" key fills count and
        /// "reward_alliance_exp" fills rewardXp.
        /// </summary>
        public void Decode(object orgData)
        {
            Hashtable hash;
            DB.DatabaseTools.CheckAndParseOrgData(orgData, out hash);
            DB.DatabaseTools.UpdateData(hash, Param.TYPE, ref type);
            DB.DatabaseTools.UpdateData(hash, Param.VALUE, ref count);
            DB.DatabaseTools.UpdateData(hash, Param.reward_donation, ref rewardDonation);
            DB.DatabaseTools.UpdateData(hash, Param.reward_alliance_exp, ref rewardXp);
            DB.DatabaseTools.UpdateData(hash, Param.reward_honor, ref rewardHonor);
            DB.DatabaseTools.UpdateData(hash, Param.reward_fund, ref rewardFund);
        }
    }

    public void Decode(int inAllianceTechId, object orgData)
    {
        allianceTechId = inAllianceTechId;
        ArrayList _arrList;
        DB.DatabaseTools.CheckAndParseOrgData(orgData, out _arrList);
        // The three slot objects are created once and reused by later decodes, so references to
        // them held elsewhere keep pointing at current data.
        if (datas == null)
        {
            datas = new List<AllianceTechDonateStruct>(MAX_DONATE_COL);
            for (int index = 0; index < MAX_DONATE_COL; index++)
            {
                datas.Add(new AllianceTechDonateStruct());
            }
        }
        for (int i = 0; i < MAX_DONATE_COL; i++)
        {
            // A slot is decoded only if the array has an element at that position and that element
            // is a Hashtable. For example, an array of two hashtables decodes slots 0 and 1 and
            // clears slot 2.
            if (i < _arrList.Count && _arrList[i] is Hashtable)
            {
                datas[i].Decode(_arrList[i]);
            }
            else
            {
                datas[i].Clear();
            }
        }
    }
}
