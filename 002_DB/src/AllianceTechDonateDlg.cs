/*
 * Popup that shows one alliance research's details, its donation progress and up to three donation
 * slots, and sends donate and research requests. OnShow stores the research id from its parameter
 * and hides every progress segment. It then fills the fixed text (RefreshNormalUI), the cooldown
 * and visibility state (UpdateUI), and the slot items and progress bar (RefreshCallBackUI), and
 * finally subscribes to the per-second tick and the alliance-leave event. A successful donation
 * updates the stored research and donation data and redraws the popup. OnHide clears the shown
 * flag, releases the icon and unsubscribes.
 */
using System.Collections;
using System.Collections.Generic;
using DB;
using I2.Loc;
using UI;
using UnityEngine;

public class AllianceTechDonateDlg : Popup
{
    public UILabel allianceTechName;

    public UILabel allianceDesc;
    public UITexture icon;

    public UILabel allainceLev;
    public UILabel currentValue;
    public UILabel nextValue;

    public UILabel exp;

    public UILabel title;

    public UIProgressBar progressbar;

    public UILabel normalTip;

    /// <summary>
    /// 研究提示
    /// </summary>
    public UILabel researchTip;

    /// <summary>
    /// 研究按钮
    /// </summary>
    public UIButton researchButton;

    public UILabel remainTime;
    public GameObject remainTimeContent;

    public GameObject donateContainer;
    public GameObject mark;

    public AllianceTechDonateItem[] donateItems;

    /// <summary>
    /// Research id taken from the show parameter. Every config lookup, stored-data lookup and
    /// donation-slot lookup in this popup is keyed by it.
    /// </summary>
    private int researchId;

    private Dictionary<int, Color> progressColors = new Dictionary<int, Color>();

    /// <summary>
    /// Progress bar segments, one per experience stage. GetDonateProgressIndex returns 0 to 4 and
    /// the code indexes this array with that value, so it needs at least five entries.
    /// </summary>
    public UISprite[] progressBars;

    public UILabel rewardPlus;

    /// <summary>
    /// Set in OnShow and cleared in OnHide. UpdateUI returns early while it is false, so the
    /// per-second tick draws nothing once the popup is hidden.
    /// </summary>
    private bool _isShow;

    public class AllianceTechDonateParam : Popup.PopupParameter
    {
        public int researchId;
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        // Set before the refresh calls below so that UpdateUI is not skipped.
        _isShow = true;
        base.OnShow(orgParam);
        AllianceTechDonateParam param = orgParam as AllianceTechDonateParam;
        // For any other parameter type nothing is refreshed or subscribed, and researchId keeps
        // its previous value.
        if (param != null)
        {
            Init();
            researchId = param.researchId;
            // Every segment is hidden first. SetPreProgressBar then shows only the segments up to
            // the current stage.
            for (int i = 0; i < progressBars.Length; i++)
            {
                UISprite sprite = progressBars[i];
                NGUITools.SetActive(sprite.gameObject, false);
            }

            RefreshNormalUI();
            UpdateUI();
            RefreshCallBackUI();
            AddEventHandler();
        }
    }

    private void Init()
    {

    }

    /// <summary>
    /// Picks the segment for the current stage and makes it the bar's foreground. The fill is set
    /// to the fraction done within that stage, or to 1 once total donation reaches the research's
    /// total experience.
    /// </summary>
    private void ResetProgressBarColorAndValue()
    {
        float currentProgressValue = 0f;
        int index = GetDonateProgressIndex(out currentProgressValue);

        UISprite currentProgressBar = progressBars[index];
        progressbar.value = 1;
        progressbar.foregroundWidget = currentProgressBar;
        if (CurrentDonateIsFull())
        {
            progressbar.value = 1;
        }
        else
        {
            progressbar.value = currentProgressValue;
        }

        SetPreProgressBar(index);
    }

    /// <summary>
    /// Shows segments 0 through index at a fixed width, so finished stages appear as full bars
    /// under the current one.
    /// </summary>
    private void SetPreProgressBar(int index)
    {
        for (int i = 0; i <= index; i++)
        {
            UISprite sprite = progressBars[i];
            sprite.width = 1516;
            NGUITools.SetActive(sprite.gameObject, true);
        }
    }

    /// <summary>
    /// Finds the first of the cumulative thresholds Exp1 to Exp5 that the donation total has not
    /// reached and returns its stage index. The fraction and the "done/needed" text are both
    /// measured within that stage. Example: with Exp1 100, Exp2 300 and donation 150, the result is
    /// index 1, value 50/200 = 0.25 and text "50/200". If donation is at or above Exp5, no branch
    /// matches: index stays 0, the value 0 and the text empty.
    /// </summary>
    private int GetDonateProgressIndex(out float currentProgressValue)
    {
        AllianceTechData techData = DBManager.inst.DB_AllianceTech.Get(researchId);
        AllianceTechInfo techInfo = ConfigManager.inst.DB_AllianceTech.GetItem(researchId);

        int index = 0;
        // A research with no stored data counts as zero donated.
        int donation = (techData == null) ? 0 : techData.donation;
        currentProgressValue = 0f;
        string progressTextValue = string.Empty;
        if (techInfo.Exp1 > donation)
        {
            index = 0;
            currentProgressValue = (float) donation/(float) (techInfo.Exp1);

            progressTextValue = donation.ToString() + "/" + techInfo.Exp1.ToString();
        }
        else if (techInfo.Exp2 > donation)
        {
            index = 1;
            currentProgressValue = (float) (donation - techInfo.Exp1)/
                                   (float) (techInfo.Exp2 - techInfo.Exp1);

            progressTextValue = (donation - techInfo.Exp1).ToString() + "/" +
                                (techInfo.Exp2 - techInfo.Exp1).ToString();
        }
        else if (techInfo.Exp3 > donation)
        {
            index = 2;
            currentProgressValue = (float) (donation - techInfo.Exp2)/
                                   (float) (techInfo.Exp3 - techInfo.Exp2);

            progressTextValue = (donation - techInfo.Exp2).ToString() + "/" +
                                (techInfo.Exp3 - techInfo.Exp2).ToString();
        }
        else if (techInfo.Exp4 > donation)
        {
            index = 3;
            currentProgressValue = (float) (donation - techInfo.Exp3)/
                                   (float) (techInfo.Exp4 - techInfo.Exp3);
            progressTextValue = (donation - techInfo.Exp3).ToString() + "/" +
                                (techInfo.Exp4 - techInfo.Exp3).ToString();
        }
        else if (techInfo.Exp5 > donation)
        {
            index = 4;
            currentProgressValue = (float) (donation - techInfo.Exp4)/
                                   (float) (techInfo.Exp5 - techInfo.Exp4);

            progressTextValue = (donation - techInfo.Exp4).ToString() + "/" +
                                (techInfo.Exp5 - techInfo.Exp4).ToString();
        }

        // Writes the label as a side effect, so every call to this method also refreshes the
        // experience text.
        exp.text = progressTextValue;
        return index;
    }

    /// <summary>
    /// Subscribed to the Oscillator second tick. It redraws cooldown and visibility each second so
    /// the countdown stays current.
    /// </summary>
    private void UpdateUIBySecond(int time)
    {
        UpdateUI();
    }

    public void OnCloseHandler()
    {
        UIManager.inst.ClosePopup(ID);
    }
    

    /// <summary>
    /// Fills what does not change while the popup is open: title, mark bonus, name, description,
    /// icon, level, and current and next effect.
    /// </summary>
    private void RefreshNormalUI()
    {
        title.text = ScriptLocalization.Get("alliance_knowledge_donations_title", false);
        // Default bonus text, used when the game config has no "alliance_donate_mark_boost" entry.
        // Otherwise the config value is shown as a percentage, so 0.5 becomes "+50%".
        rewardPlus.text = "+50%";
        GameConfigInfo info =
            ConfigManager.inst.DB_GameConfig.GetData("alliance_donate_mark_boost");
        if (info != null)
        {
            rewardPlus.text = "+" +
                               info.Value*100d + "%";
        }

        AllianceTechData data = DBManager.inst.DB_AllianceTech.Get(researchId);
        AllianceTechInfo info_current = ConfigManager.inst.DB_AllianceTech.GetItem(researchId);
        allianceTechName.text = info_current.LocName;

        allianceDesc.text = info_current.LocDescription;

        BuilderFactory.Instance.HandyBuild(icon, info_current.ImagePath, null, true);

        allainceLev.text = info_current.Level.ToString();

        string currentEffect = Utils.GetBenefitsOneDesc(info_current.Benefits);
        currentValue.text = currentEffect;

        AllianceTechInfo info_next =
            ConfigManager.inst.DB_AllianceTech.GetNextAllianceTechInfo(researchId);
        // The next-effect label is hidden when there is no next level.
        if (info_next == null)
        {
            NGUITools.SetActive(nextValue.gameObject, false);
        }
        else
        {
            NGUITools.SetActive(nextValue.gameObject, true);
            string nextEffect = Utils.GetBenefitsOneDesc(info_next.Benefits);
            nextValue.text = nextEffect;
        }
    }

    /// <summary>
    /// Redraws visibility and the cooldown. It does nothing before OnShow, after OnHide, or while
    /// the player has no alliance data, since normalHide reads that data.
    /// </summary>
    private void UpdateUI()
    {
        if (!_isShow) return;

        if (PlayerData.inst.allianceData == null) return;
        normalHide();

        // Seconds left on the donation cooldown: the manager's cooldown timestamp minus server
        // time. The text is written only while this is positive; normalHide hides the timer
        // otherwise.
        int data = PlayerData.inst.allianceTechManager.codeDownTime - NetServerTime.inst.ServerTimestamp;
        if (data > 0)
        {
            remainTime.text = Utils.FormatTime(data, false);
        }

        // The countdown uses the normal colour while donating is allowed and turns red while it is
        // blocked.
        remainTime.color = PlayerData.inst.allianceTechManager.canDonate ? new Color(0.7176471f, 0.38431373f, 0f) : Color.red;
    }

    /// <summary>
    /// Binds donation slot data to the item views, hooks up their donate and refresh callbacks,
    /// then redraws the progress bar.
    /// </summary>
    private void RefreshCallBackUI()
    {
        AllianceTechDonateData data = PlayerData.inst.allianceTechManager.GetDonateData(researchId);

        // With no stored donation data for this research, the first item gets a slot built from
        // config. The other items get null, which SetData shows as closed.
        if (data == null)
        {
            AllianceTechDonateData.AllianceTechDonateStruct struc = CreateDonateItem();

            for (int i = 0; i < donateItems.Length; i++)
            {
                AllianceTechDonateData.AllianceTechDonateStruct pData = null;
                if (i == 0)
                {
                    pData = struc;
                }
                donateItems[i].SetData(pData);
                donateItems[i].OnDonateDelegater = DonateHandler;
                donateItems[i].OnRefreshHandler = OnRefreshHandler;
            }
        }
        else
        {
            // Stored slots are matched to items by position. Slots beyond the number of items are
            // skipped.
            for (int i = 0; i < data.datas.Count; i++)
            {
                AllianceTechDonateData.AllianceTechDonateStruct pData = data.datas[i];
                if (donateItems.Length > i)
                {

                    donateItems[i].SetData(pData);
                    donateItems[i].OnDonateDelegater = DonateHandler;
                    donateItems[i].OnRefreshHandler = OnRefreshHandler;
                }
            }
        }
        ResetProgressBarColorAndValue();
    }
    /// <summary>
    /// Builds a default slot from config. Rewards come from the research's tier, the resource type
    /// from InitResources, and the amount from the tier's value for that resource. A type not
    /// listed in the switch leaves count at 0.
    /// </summary>
    private AllianceTechDonateData.AllianceTechDonateStruct CreateDonateItem()
    {
        AllianceTechInfo info =
           ConfigManager.inst.DB_AllianceTech.GetItem(researchId);
        AllianceTechTier tierinfo =
            ConfigManager.inst.DB_AllianceTech.GetAllianceTechTier(info.TierId);

        AllianceTechDonateData.AllianceTechDonateStruct dataStruct = new AllianceTechDonateData.AllianceTechDonateStruct();

        dataStruct.rewardFund = tierinfo.Reward_Fund_Value;
        dataStruct.rewardHonor = tierinfo.Reward_Honor_Value;
        dataStruct.rewardXp = tierinfo.Reward_EXP_Value;
        dataStruct.rewardDonation = tierinfo.Reward_Donation_Value;
        dataStruct.type = info.InitResources;
        switch (dataStruct.type)
        {
            case "food":
                dataStruct.count = tierinfo.Donate_Food_Value;
                break;
            case "wood":
                dataStruct.count = tierinfo.Donate_Wood_Value;
                break;
            case "ore":
                dataStruct.count = tierinfo.Donate_Ore_Value;
                break;
            case "silver":
                dataStruct.count = tierinfo.Donate_Silver_Value;
                break;
            case "gold":
                dataStruct.count = tierinfo.Donate_Gold_Value;
                break;
        }

        return dataStruct;
    }

    private void Clear()
    {
        BuilderFactory.Instance.Release(icon);
    }

    /// <summary>
    /// Paired with RemoveEventHandler, which runs in OnHide. Leaving the alliance closes the popup.
    /// </summary>
    private void AddEventHandler()
    {
        Oscillator.Instance.secondEvent += UpdateUIBySecond;
        AllianceManager.Instance.onLeave += OnLeavelHandler;
    }

    private void OnAllianceDataChange(long allianceId)
    {
        if (allianceId == PlayerData.inst.allianceId)
        {
            UpdateUI();
            RefreshCallBackUI();
        }
    }

    private void OnLeavelHandler()
    {
        OnCloseHandler();
    }

    private void RemoveEventHandler()
    {
        Oscillator.Instance.secondEvent -= UpdateUIBySecond;
        AllianceManager.Instance.onLeave -= OnLeavelHandler;
    }

    /// <summary>
    /// index is the slot position; gold is the extra gold an item passes when buying missing
    /// resources, and it is sent only when positive. Nothing is sent while the cooldown blocks
    /// donating.
    /// </summary>
    private void DonateHandler(int index,int gold)
    {
        if (PlayerData.inst.allianceTechManager.canDonate)
        {
            Hashtable hashtable = new Hashtable();
            hashtable.Add("uid", PlayerData.inst.uid);
            hashtable.Add("research_id", researchId);
            hashtable.Add("index", index);
			if (gold > 0)
			{
				hashtable.Add("gold", gold.ToString());
			}
            RequestManager.inst.SendRequest("AllianceTech:donate", hashtable, DonateCallBack, true);
        }
    }

    private void OnRefreshHandler()
    {
        UpdateUI();
        RefreshCallBackUI();
    }

    /// <summary>
    /// On success, the research data and the donation and cooldown state are both decoded from the
    /// same response, then cooldown, slots and progress are redrawn.
    /// </summary>
    private void DonateCallBack(bool success, object result)
    {
        if (success)
        {
            DBManager.inst.DB_AllianceTech.UpdateDatas(result, NetServerTime.inst.ServerTimestamp);
            PlayerData.inst.allianceTechManager.Update(result);
            UpdateUI();
            RefreshCallBackUI();
        }
    }

    /// <summary>
    /// Research can start only when no other research is running and the donation total has reached
    /// the total experience. Either failure shows the same warning toast and closes the popup.
    /// </summary>
    public void Research()
    {
        if (DBManager.inst.DB_AllianceTech.researchingId > 0)
        {
            OnCloseHandler();
            UIManager.inst.toast.Show(ScriptLocalization.Get("alliancetech_research_warning", false), null, 4f);
            return;
        }
        if (!CurrentDonateIsFull())
        {
            UIManager.inst.toast.Show(ScriptLocalization.Get("alliancetech_research_warning", false), null, 4f);
            OnCloseHandler();
            return;
        }
        Hashtable hashtable = new Hashtable();
        hashtable.Add("uid", PlayerData.inst.uid);
        hashtable.Add("research_id", researchId);
        RequestManager.inst.SendRequest("AllianceTech:research", hashtable, OnResearchCallBack, true);
    }
    private void OnResearchCallBack(bool success, object result)
    {
        if (success)
        {
            OnCloseHandler();
        }
    }


    /// <summary>
    /// Sets what is visible: the mark when this is the alliance's marked research, the timer while
    /// cooldown remains, and the donation slots until donation is full. Once full, members of title
    /// 4 or higher see the research button unless a research is running, and other members see the
    /// normal tip. While not full, the button and both tips are hidden.
    /// </summary>
    private void normalHide()
    {
        NGUITools.SetActive(mark.gameObject, (PlayerData.inst.allianceData.techMark == researchId));
        int remainTime = PlayerData.inst.allianceTechManager.codeDownTime - NetServerTime.inst.ServerTimestamp;
        bool isReseaching = DBManager.inst.DB_AllianceTech.researchingId > 0;
        NGUITools.SetActive(remainTimeContent, remainTime > 0);
        NGUITools.SetActive(donateContainer, !CurrentDonateIsFull());

        NGUITools.SetActive(researchTip.gameObject, isReseaching && IsR4Member());

        if (CurrentDonateIsFull())
        {
            NGUITools.SetActive(normalTip.gameObject, (!IsR4Member()));
            NGUITools.SetActive(researchButton.gameObject, IsR4Member()&&!isReseaching);
            NGUITools.SetActive(remainTimeContent, false);
            progressbar.value = 1;
        }
        else
        {
            NGUITools.SetActive(researchButton.gameObject, false);
            NGUITools.SetActive(normalTip.gameObject, false);
            NGUITools.SetActive(researchTip.gameObject, false);
        }
    }


    /// <summary>
    /// Full means the stored donation total has reached the config's TotalExp. With no stored data
    /// the research never counts as full.
    /// </summary>
    private bool CurrentDonateIsFull()
    {
        AllianceTechData data = DBManager.inst.DB_AllianceTech.Get(researchId);
        if (data == null)
        {
            return false;
        }
        else
        {
            AllianceTechInfo info =
           ConfigManager.inst.DB_AllianceTech.GetItem(researchId);
            return data.donation >= info.TotalExp;
        }
    }

    /// <summary>
    /// A member missing from the alliance member list is treated as title 1. Only members found
    /// with title 4 or above pass.
    /// </summary>
    private bool IsR4Member()
    {
        int title = 1;
        AllianceMemberData data = PlayerData.inst.allianceData.members.Get(PlayerData.inst.userData.uid);
        if (data != null)
        {
            title = data.title;
        }
        return title >= 4;
    }


    public override void OnHide(UIControler.UIParameter orgParam)
    {
        _isShow = false;
        base.OnHide(orgParam);
        Clear();
        RemoveEventHandler();
    }
}
