/*
 * Singleton that keeps the store offers fetched from the server, sorted by priority, and refreshes
 * them after each payment-success push. Initialize requests the list and subscribes to the push,
 * and Dispose unsubscribes and drops all listeners. BuyProduct shows a blocker that the refresh
 * after a payment hides. Listeners learn of changes through the two events.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class IAPStorePackagePayload
{
	public event Action<object> OnPurchaseSucceed;
	public event Action OnPackageDataChanged;

	private static IAPStorePackagePayload m_Instance = null;
	private List<IAPStorePackage> m_Packages = new List<IAPStorePackage>();

	public static IAPStorePackagePayload Instance { get { return m_Instance ?? (m_Instance = new IAPStorePackagePayload()); } }

	public void Initialize()
	{
		MessageHub.inst.GetPortByAction("Payment:getPackage").SendRequest(null,
			(bool ret, object orgData) => { if (ret) Decode(orgData); }, true);

		MessageHub.inst.GetPortByAction("payment_success").AddEvent(OnPushPaymentSuccess);
	}

	public void Dispose()
	{
		MessageHub.inst.GetPortByAction("payment_success").RemoveEvent(OnPushPaymentSuccess);

		OnPurchaseSucceed = null;
		OnPackageDataChanged = null;
	}

	private void OnPushPaymentSuccess(object result)
	{
		if (OnPurchaseSucceed != null)
		{
			OnPurchaseSucceed(result);
		}
		// 刷新
		MessageHub.inst.GetPortByAction("Payment:getPackage").SendRequest(null,
			(bool ret, object data) => {
				// Hides the blocker that BuyProduct showed, whether or not the refresh succeeded.
				UI.UIManager.inst.HideManualBlocker();
				if (ret)
				{
					Decode(data);
				}
			}, true);
	}

	public void Decode(object orgData)
	{
		// The list is cleared first, so a reply that is not a list leaves no offers.
		m_Packages.Clear();

		ArrayList arrayList = orgData as ArrayList;
		if (arrayList == null) return;

		for (int i = 0; i < arrayList.Count; i++)
		{
			Hashtable data = arrayList[i] as Hashtable;
			IAPStorePackage package = new IAPStorePackage();
			package.Decode(data);
			m_Packages.Add(package);
		}

		m_Packages.Sort(Compare);

		if (OnPackageDataChanged != null)
		{
			OnPackageDataChanged();
		}
	}

	private static int Compare(IAPStorePackage x, IAPStorePackage y)
	{
		// Higher priority sorts first, and Math.Sign turns the long difference into an int result.
		return Math.Sign(y.Priority - x.Priority);
	}

	public List<IAPStorePackage> GetAvailablePackages()
	{
		var result = new List<IAPStorePackage>();
		for (int i = 0; i < m_Packages.Count; i++)
		{
			if (m_Packages[i].CanPurchase)
			{
				result.Add(m_Packages[i]);
			}
		}
		return result;
	}

	public IAPStorePackage GetFirstAvailablePackage()
	{
		for (int i = 0; i < m_Packages.Count; i++)
		{
			if (m_Packages[i].CanPurchase)
			{
				// The list is sorted, so this is the highest-priority offer that is on sale.
				return m_Packages[i];
			}
		}
		return null;
	}

	public void BuyProduct(string productId, string packageName)
	{
		UI.UIManager.inst.ShowManualBlocker();
		// The result callback is ignored, and the payment_success push drives the refresh.
		PaymentManager.Instance.BuyProduct(productId, packageName, OnPurchaseCallback);
	}

	private void OnPurchaseCallback(bool success)
	{
		// do nothing. wait for server return result.
	}
}
