/*
 * Receives Funplus payment SDK callbacks. A successful initialization stores the product list
 * exposed through Products, which stays null until then. Each purchase result becomes a bool on
 * OnBuyCallBack: true on success, false on error.
 */
using Funplus;
using System;
using System.Collections.Generic;
using UnityEngine;

public class FunplusPaymentAgent : FunplusPayment.IDelegate
{
    private List<FunplusProduct> products;

    #region Buy
    public event Action<bool> OnBuyCallBack;
    #endregion

    public List<FunplusProduct> Products
    {
        get { return products; }
    }

    #region Init
    public void OnInitializeSuccess(List<FunplusProduct> products)
    {
        this.products = products;
    }

    public void OnInitializeError(FunplusError error)
    {

    }
    #endregion

    #region Buy

    /// <summary>
    /// productId and throughCargo are not passed on, so listeners cannot tell which product
    /// succeeded.
    /// </summary>
    public void OnPurchaseSuccess(string productId, string throughCargo)
    {
        if (OnBuyCallBack != null)
        {
            OnBuyCallBack(true);
        }
    }


    public void OnPurchaseError(FunplusError error)
    {
        if (OnBuyCallBack != null)
        {
            OnBuyCallBack(false);
        }
    }

    #endregion
}
