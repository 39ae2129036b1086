/*
 * Popup shown for a purchased IAP store package. It writes the package's gold amount after a
 * localized Gold label and loads the package group's artwork into the poster texture. It also
 * lists the rewards of the base and alliance reward groups as cloned rows in one grid. Rows are
 * rebuilt on every open and destroyed on close.
 */
#pragma warning disable 169, 649

using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UI;

public class IAPBuySuccessPopup : Popup
{
    public class Parameter : PopupParameter
    {
        public IAPStorePackage package;
    }

    public UITexture m_Post;
    public UILabel m_GoldCount;
    public GameObject m_ItemPrefab;

    public UIScrollView m_ScrollView;
    public UIGrid m_Grid;

    private Parameter m_Parameter;
    /// <summary>
    /// Keyed by row order, so an item present in both groups gets its own row.
    /// </summary>
    private Dictionary<int, IAPStoreContentRenderer> m_ItemList = new Dictionary<int, IAPStoreContentRenderer>();

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        m_Parameter = orgParam as Parameter;
        UpdateUI();
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        ClearData();
    }

    public void OnClosePressed()
    {
        UIManager.inst.ClosePopup(ID, null);
    }

    private void UpdateUI()
    {
        // The text is the localized Gold string, then " +", then the gold amount as a string
        // passed through Utils.FormatThousands.
        m_GoldCount.text = ScriptLocalization.Get("Gold", false) + " +" + Utils.FormatThousands(m_Parameter.package.package.gold.ToString());
        BuilderFactory.Instance.HandyBuild(m_Post, m_Parameter.package.group.GraphPath);

        UpdateData();
    }

    private void ClearData()
    {
        foreach (IAPStoreContentRenderer renderer in m_ItemList.Values)
        {
            // Detaching removes the row from the grid's children immediately, while Destroy waits
            // until the end of the frame.
            renderer.transform.parent = null;
            Destroy(renderer.gameObject);
        }
        m_ItemList.Clear();
    }

    private void UpdateData()
    {
        ClearData();

        IAPPackageInfo packageInfo = m_Parameter.package.package;
        // Both groups share one grid; base rows come first and alliance rows follow.
        IAPRewardInfo baseReward = ConfigManager.inst.DB_IAPRewards.Get(packageInfo.reward_group_id);
        IAPRewardInfo allianceReward = ConfigManager.inst.DB_IAPRewards.Get(packageInfo.alliance_reward_group);

        UpdateData(baseReward);
        UpdateData(allianceReward);

        // Reposition lays out the new rows, and ResetPosition scrolls the view back to its start.
        m_Grid.Reposition();
        m_ScrollView.ResetPosition();
    }

    private void UpdateData(IAPRewardInfo rewardInfo)
    {
        // As in the confirm popup, a group with null Rewards is skipped.
        if (rewardInfo == null || rewardInfo.Rewards == null)
        {
            return;
        }

        var rewards = rewardInfo.Rewards.GetRewards();
        for (var i = 0; i < rewards.Count; i++)
        {
            var reward = rewards[i];
            var item = reward.internalID;
            var value = reward.value;

            var itemInfo = ConfigManager.inst.DB_Items.GetItem(item);

            var rendererObject = GameObject.Instantiate(m_ItemPrefab) as GameObject;
            rendererObject.SetActive(true);
            rendererObject.transform.parent = m_Grid.transform;
            rendererObject.transform.localScale = Vector3.one;

            var renderer = rendererObject.GetComponent<IAPStoreContentRenderer>();
            renderer.SetData(itemInfo, value);

            // Count before Add is the next free key, starting at 0 after ClearData.
            m_ItemList.Add(m_ItemList.Count, renderer);
        }
    }
}
