// Stand-in for the maker's SDK payment service (Funplus.FunplusPayment), not rebuilt: payment answers
// unpaid. The store has no products on sale, so StartHelper lists none; Buy never charges and reports
// the purchase as failed (cancelled) to the delegate on the next frame, logging the store's refusal. Only a test may set
// TestPurchasesPay, and then Buy reports success instead; nothing in the game or the player sets it.
using System.Collections.Generic;

namespace Funplus
{
	public class FunplusPayment
	{
		public interface IDelegate
		{
			void OnInitializeSuccess(List<FunplusProduct> products);
			void OnPurchaseSuccess(string productId, string throughCargo);
			void OnPurchaseError(FunplusError error);
		}

		/// <summary>The error code the store gives a purchase that was not paid.</summary>
		const long PurchaseCancelled = 3001;

		/// <summary>Set by a test alone: purchases then report success. Never set by the game or the player.</summary>
		public static bool TestPurchasesPay;

		static FunplusPayment instance;

		public static FunplusPayment Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new FunplusPayment();
				}
				return instance;
			}
		}

		IDelegate paymentDelegate;

		public void SetDelegate(IDelegate paymentDelegate)
		{
			this.paymentDelegate = paymentDelegate;
		}

		/// <summary>Starts the store; on the next frame the delegate gets its product list (empty).</summary>
		public void StartHelper()
		{
			List<FunplusProduct> products = new List<FunplusProduct>();
			SdkCallbacks.Post(() =>
			{
				if (paymentDelegate != null)
				{
					paymentDelegate.OnInitializeSuccess(products);
				}
			});
		}

		/// <summary>
		/// Answers on the next frame: unpaid (OnPurchaseError) unless a test has set TestPurchasesPay.
		/// </summary>
		public void Buy(string productId, string throughCargo)
		{
			bool paid = TestPurchasesPay;
			SdkCallbacks.Post(() =>
			{
				if (paymentDelegate == null)
				{
					return;
				}
				if (paid)
				{
					paymentDelegate.OnPurchaseSuccess(productId, throughCargo);
				}
				else
				{
					// The store's own refusal, which the platform showed the player over the game.
					FunplusError error = new FunplusError(PurchaseCancelled, "The purchase of " + productId + " was cancelled: payment is not available.");
					UnityEngine.Debug.LogWarning("[Payment] " + error.GetErrorLocalizedMsg());
					paymentDelegate.OnPurchaseError(error);
				}
			});
		}
	}
}
