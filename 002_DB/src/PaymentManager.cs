/*
 * Lazily created singleton around the Funplus payment SDK. Initialize builds the payment agent and
 * starts the SDK helper only once; later calls just register the same agent as the delegate again.
 * BuyProduct stores one caller callback and sends the purchase, and the agent's buy result comes
 * back through OnBuyCallback, which forwards it to that stored callback.
 */
using UnityEngine;
using System.Collections.Generic;
using Funplus;
using DB;

public class PaymentManager
{
	private FunplusPaymentAgent payment;
	private bool init = false;
	private System.Action<bool> callBack;

	Dictionary<string, System.Action<bool>> infos = new Dictionary<string, System.Action<bool>>();

	private PaymentManager(){}
	//-------------------------------------------
	private static PaymentManager _instance = null;
	public static PaymentManager Instance {
		get {
			if(_instance == null) {
				_instance = new PaymentManager();
			}
			return _instance;
		}
	}

	#region 初始化
	public void Initialize()
	{
		if (!init)
		{
			init = true;
			payment = new FunplusPaymentAgent();
			payment.OnBuyCallBack += this.OnBuyCallback;
			FunplusPayment.Instance.SetDelegate(payment);
			FunplusPayment.Instance.StartHelper();
		}
		else
		{
			FunplusPayment.Instance.SetDelegate(payment);
		}
	}
    #endregion
	
	
	//统一处理购买回复的回调函数
	void OnBuyCallback(bool success)
	{
		if (callBack != null)
		{
			callBack(success);
		}
	}
	
	public bool IsReady
	{
		get{
			// Ready means the agent exists and has received a product list; before Initialize,
			// both checks fail.
			return payment != null && payment.Products != null;
		}
	}
	
	public List<FunplusProduct> ProductList
	{
		get {
			if(payment != null) {
				return payment.Products;
			}
			return null;
		}
	}
	
	
	
	public FunplusProduct GetProduct(string id)
	{
		List<FunplusProduct> products = this.ProductList;
		if(products != null)
		{
			for(int i = 0; i < products.Count; i++)
			{
				if(products[i].GetProductId() == id)
				{
					return products[i];
				}
			}
		}
		return null;
	}
	
	public bool IsPaidUser
	{
		get
		{
			StatsData sd = DBManager.inst.DB_Stats.Get("pay_count");
			if(sd != null && sd.count > 0)
			{
				return true;
			}
			return false;
		}
	}
	
	public void BuyProduct(string productId,string packageName = "", System.Action<bool> callBack = null)
	{
		try
		{
			// Only one callback is held, so a second purchase started before the first answers
			// replaces the first caller's callback.
			this.callBack = callBack;
			
			// The payload is the player uid and the package name joined by "|", for example
			// "42|starter" for uid 42.
			string body = PlayerData.inst.uid.ToString() + "|" + packageName;
			FunplusPayment.Instance.Buy(productId, body);
		}
		catch
		{
		}
	}
}
