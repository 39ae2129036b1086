/*
 * Builds a confirmation popup for cancelling a building's troop training. Initialize finds the
 * building, its current training unit and its training job. The troop count comes from that job's
 * data. It fills localized labels, putting the troop name and the count into the content text. It
 * loads the unit icon and stores the yes and no callbacks. OnOK and OnNo each run their stored
 * callback and then close the popup. Closing also releases the icon texture.
 */
using UnityEngine;
using System.Collections;
using I2.Loc;

public class CancelTrainPopup : PopupBase
{
    public System.Action onOK;
    public System.Action onNO;
    [SerializeField] UILabel m_TitleLabel;
    [SerializeField] UILabel m_ContentLabel;
    [SerializeField] UILabel m_Content2Label;
    [SerializeField] UILabel m_OkayLabel;
    [SerializeField] UIButton m_OkayButton;
    [SerializeField] UILabel m_NoayLabel;
    [SerializeField] UIButton m_NoayButton;
    [SerializeField] UIButton m_CloseButton;
    [SerializeField] UITexture m_IconTexture;

    public void Initialize(string titleKey, string contentKey, string content2Key,
        string okKey, string noKey, System.Action okCallback, System.Action noCallBack, long buildingID)
    {
        m_TitleLabel.text = ScriptLocalization.Get(titleKey, false);

        CityManager.BuildingItem building = CityManager.inst.GetBuildingFromID(buildingID);
        Unit_StatisticsInfo unitInfo = BarracksManager.Instance.GetCurrentTrainningUnit(buildingID);
        // The job is found through the building's training job ID, and its Data is read as a
        // Hashtable holding the "troop_count" entry.
        JobHandle job = JobManager.Instance.GetJob(building.mTrainingJobID);
        System.Collections.Hashtable data = job.Data as System.Collections.Hashtable;
        // int.Parse throws if the stored count's text is not a whole number.
        int count = int.Parse(data["troop_count"].ToString());

        // The "[-]" after the troop name closes a colour tag expected in the localized text, and
        // the count gets a colour prefix, so a count of 25 becomes "[ffaa00]25".
        var paraDic = new System.Collections.Generic.Dictionary<string, string>()
            {
                { "troops_name", ScriptLocalization.Get(unitInfo.Troop_Name_LOC_ID, false) + "[-]" },
                { "NO.", string.Format("[{0}]", "ffaa00") + count }
            };
            
        m_ContentLabel.text = ScriptLocalization.GetWithPara(contentKey, paraDic);
        m_Content2Label.text = ScriptLocalization.Get(content2Key, false);
        m_OkayLabel.text = ScriptLocalization.Get(okKey, false);
        m_NoayLabel.text = ScriptLocalization.Get(noKey, false);

        // The icon loaded into m_IconTexture here is released in OnClose, so every exit path
        // should go through OnClose.
        BuilderFactory.Instance.HandyBuild(m_IconTexture, unitInfo.Troop_ICON, null, true);

        this.onOK = okCallback;
        this.onNO = noCallBack;
    }

    public void OnOK()
    {
        if (this.onOK != null)
        {
            // The callback runs before the popup closes, so it still sees the popup open.
            this.onOK();
        }

        this.OnClose();
    }

    public void OnNo()
    {
        if (this.onNO != null)
        {
            this.onNO();
        }

        this.OnClose();
    }

    public void OnClose()
    {
        Close();
        BuilderFactory.Instance.Release(m_IconTexture);
    }
}
