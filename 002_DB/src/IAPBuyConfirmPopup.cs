/*
 * Confirmation popup for an IAP store package. OnOpen takes the package from the parameter, shows
 * it in the package panel and lists every reward of its base and alliance reward groups as cloned
 * rows in a grid. OnBuy starts the purchase with the package's pay id and store id, then closes
 * the popup at once without waiting for the result. OnClose destroys the rows.
 */
#pragma warning disable 169, 649

using System.Collections.Generic;
using UnityEngine;
using UI;

public class IAPBuyConfirmPopup : Popup
{
    public class Parameter : PopupParameter
    {
        public IAPStorePackage package;
    }

    public GameObject m_ItemPrefab;

    public IAPStorePackagePanel m_PackagePanel;
    public UIScrollView m_ScrollView;
    public UIGrid m_Grid;

    private Parameter m_Parameter;
    /// <summary>
    /// Keyed by row index, so rewards with the same item across both groups each get their own row.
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

    public void OnBuy()
    {
        IAPStorePackagePayload.Instance.BuyProduct(m_Parameter.package.package.pay_id, m_Parameter.package.id);
        OnClosePressed();
    }

    private void UpdateUI()
    {
        m_PackagePanel.SetData(m_Parameter.package);
        UpdateData();
    }

    /// <summary>
    /// Destroy only takes effect at the end of the frame, so rows are deactivated and detached
    /// first. That way they are no longer grid children when UpdateData repositions the grid in the
    /// same call.
    /// </summary>
    private void ClearData()
    {
        foreach (IAPStoreContentRenderer renderer in m_ItemList.Values)
        {
            renderer.gameObject.SetActive(false);
            renderer.transform.parent = null;
            Destroy(renderer.gameObject);
        }
        m_ItemList.Clear();
    }

    private void UpdateData()
    {
        ClearData();

        IAPPackageInfo packageInfo = m_Parameter.package.package;

        // Base rows are added before alliance rows, so they appear first. A null group is skipped
        // by the overload below.
        IAPRewardInfo baseReward = ConfigManager.inst.DB_IAPRewards.Get(packageInfo.reward_group_id);
        IAPRewardInfo allianceReward = ConfigManager.inst.DB_IAPRewards.Get(packageInfo.alliance_reward_group);

        UpdateData(baseReward);
        UpdateData(allianceReward);

        m_Grid.Reposition();
        m_ScrollView.ResetPosition();
    }

    private void UpdateData(IAPRewardInfo rewardInfo)
    {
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

            // The current Count is the next key, so keys run 0, 1, 2 across both groups: two base
            // rewards and one alliance reward give keys 0, 1 and 2.
            m_ItemList.Add(m_ItemList.Count, renderer);
        }
    }
}
