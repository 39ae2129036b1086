/*
 * IAP store dialog with three parts: the player's gold balance, a grid of gold packages from the
 * DB_IAPGold config, and a rotator of the available store packages. When there are no packages, a
 * marker is shown instead of the rotator. OnOpen subscribes to user data changes, purchase success
 * and package data changes, and OnClose removes the same three handlers, so opens and closes must
 * alternate. A successful package purchase during the visit makes OnClose show AccountManager's
 * bind popup once.
 */
#pragma warning disable 169, 649

using System.Collections.Generic;
using UnityEngine;
using UI;

public class IAPStoreDialog : Dialog
{
    public UILabel m_GoldCount;

    public GameObject m_GoldPrefab;
    public UIScrollView m_GoldScrollView;
    public UIGrid m_GoldGrid;

    public GameObject m_RotatorPrefab;
    public GameObject m_RootNode;
    public GameObject m_NoPackages;

    private IAPStoreRotator m_Rotator;
    private List<IAPStoreItemRenderer> m_GoldPackageList = new List<IAPStoreItemRenderer>();

    /// <summary>
    /// Set by OnPaymentSuccess; OnClose reads it and resets it.
    /// </summary>
    private bool needToTip;

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        DB.DBManager.inst.DB_User.onDataChanged += OnUserDataChanged;
        IAPStorePackagePayload.Instance.OnPurchaseSucceed += OnPaymentSuccess;
        IAPStorePackagePayload.Instance.OnPackageDataChanged += OnPackageDataChanged;
        UpdateUI();
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        ClearGoldPackages();
        DB.DBManager.inst.DB_User.onDataChanged -= OnUserDataChanged;
        IAPStorePackagePayload.Instance.OnPurchaseSucceed -= OnPaymentSuccess;
        IAPStorePackagePayload.Instance.OnPackageDataChanged -= OnPackageDataChanged;

        if (needToTip)
        {
            needToTip = false;
            AccountManager.Instance.ShowBindPop();
        }
    }

    private void OnUserDataChanged(long uid)
    {
        // User data events carry the uid of whichever user changed; only the local player's
        // changes update the gold label.
        if (uid == PlayerData.inst.uid)
        {
            m_GoldCount.text = Utils.FormatThousands(PlayerData.inst.userData.currency.gold.ToString());
        }
    }

    private void ClearGoldPackages()
    {
        foreach (var package in m_GoldPackageList)
        {
            package.gameObject.SetActive(false);
            package.transform.parent = null;
            // Rows are deactivated and detached first, because Destroy is deferred to the end of
            // the frame and the grid is repositioned right after a rebuild.
            Destroy(package.gameObject);
        }
        m_GoldPackageList.Clear();
    }

    private void UpdateGoldPackages()
    {
        ClearGoldPackages();
        var packageList = ConfigManager.inst.DB_IAPGold.GetDataList();
        foreach (var renderData in packageList)
        {
            var packageObject = GameObject.Instantiate(m_GoldPrefab) as GameObject;
            packageObject.SetActive(true);
            packageObject.transform.parent = m_GoldGrid.transform;
            packageObject.transform.localScale = Vector3.one;

            var package = packageObject.GetComponent<IAPStoreItemRenderer>();
            package.SetData(renderData, OnGoldPurchased);
            // Each renderer was given OnGoldPurchased, which redraws every gold package when a
            // purchase reports true.
            m_GoldPackageList.Add(package);
        }

        m_GoldGrid.Reposition();
        m_GoldScrollView.ResetPosition();
    }

    private void OnGoldPurchased(bool result)
    {
        if (result)
        {
            foreach (var package in m_GoldPackageList)
            {
                package.UpdateUI();
            }
        }
    }

    private void UpdateUI()
    {
        OnUserDataChanged(PlayerData.inst.uid);
        UpdateGoldPackages();
        RegenerateRotator();
    }

    private void RegenerateRotator()
    {
        List<IAPStorePackage> packageList = IAPStorePackagePayload.Instance.GetAvailablePackages();
        // The marker and the rotator exclude each other: with zero packages the marker shows and
        // no rotator is created.
        m_NoPackages.SetActive(packageList.Count == 0);

        if (m_Rotator)
        {
            // Any existing rotator is destroyed, so each call rebuilds it from the current package
            // list.
            Destroy(m_Rotator.gameObject);
            m_Rotator = null;
        }

        if (packageList.Count > 0)
        {
            var rotatorObject = GameObject.Instantiate(m_RotatorPrefab) as GameObject;
            if (rotatorObject)
            {
                rotatorObject.SetActive(true);
                rotatorObject.transform.parent = m_RootNode.transform;
                rotatorObject.transform.localScale = Vector3.one;

                m_Rotator = rotatorObject.GetComponent<IAPStoreRotator>();
                m_Rotator.SetPackageList(packageList);
            }
        }
    }

    private void OnPaymentSuccess(object result)
    {
        foreach (var package in m_GoldPackageList)
        {
            package.UpdateUI();
        }
        needToTip = true;
    }

    private void OnPackageDataChanged()
    {
        RegenerateRotator();
    }
}
