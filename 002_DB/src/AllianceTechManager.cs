/*
 * Holds the player's alliance-tech donation state, decoded from server responses: the cooldown
 * times and one AllianceTechDonateData per research id. Decode and Update read the "cool_down" and
 * "donate" sections. Data for a research already seen is decoded into its existing object, so
 * objects returned by GetDonateData stay current across updates.
 */
using DB;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AllianceTechManager
{
    public struct Param
    {
        public const string COOL_DOWN = "cool_down";
        public const string COOL_DOWN_CD = "cd";
        public const string COOL_DOWN_DONATETIME = "can_donation";
        public const string DONATE = "donate";
    }

    /// <summary>
    /// Timestamp when the donation cooldown ends. The views subtract server time from it to get the
    /// seconds left.
    /// </summary>
    private int _codeDownTime;
    /// <summary>
    /// Timestamp after which donating is allowed again. canDonate is true only once server time has
    /// passed it.
    /// </summary>
    private int _donateTime;


    private Dictionary<int, AllianceTechDonateData> _datas = new Dictionary<int, AllianceTechDonateData>();

    public int codeDownTime
    {
        get
        {
            return _codeDownTime;
        }
    }

    public bool canDonate
    {
        get
        {
            return _donateTime < NetServerTime.inst.ServerTimestamp;
        }
    }

    public void LoadData()
    {

    }
    public void ResearchTech()
    {

    }

    public void MarkTech()
    {


    }

    public void ServerPush_MarchChanged()
    {

    }

    public void SeverPush_JobComplete()
    {

    }

    /// <summary>
    /// 解析捐赠
    /// </summary>
    public void Decode(object orgData)
    {
        Hashtable hash;
        DatabaseTools.CheckAndParseOrgData(orgData, out hash);
        Hashtable token;
        // Each section is applied only when CheckAndParseOrgData accepts it, so a response
        // carrying just one section leaves the other state unchanged.
        if (DatabaseTools.CheckAndParseOrgData(hash[Param.COOL_DOWN], out token))
        {
            DatabaseTools.UpdateData(token, Param.COOL_DOWN_CD, ref _codeDownTime);
            DatabaseTools.UpdateData(token, Param.COOL_DOWN_DONATETIME, ref _donateTime);
        }

        Hashtable _data;
        if (DatabaseTools.CheckAndParseOrgData(hash[Param.DONATE], out _data))
        {
            //捐赠当前的什么科技
            IEnumerator ite = _data.Keys.GetEnumerator();
            while (ite.MoveNext())
            {
                //解析捐赠
                int key = int.Parse(ite.Current.ToString());
                if (_datas.ContainsKey(key))
                {
                    _datas[key].Decode(key, _data[ite.Current]);
                }
                else
                {
                    AllianceTechDonateData pData = new AllianceTechDonateData();
                    pData.Decode(key, _data[ite.Current]);
                    _datas.Add(key, pData);
                }
            }
        }
    }

    public void Update(object orgData)
    {
        Decode(orgData);
    }


    /// <summary>
    /// Returns null for a research with no decoded donation data. The dialog then builds a default
    /// slot from config.
    /// </summary>
    public AllianceTechDonateData GetDonateData(int key)
    {
        if (_datas.ContainsKey(key))
        {
            return _datas[key];
        }
        return null;
    }


}
