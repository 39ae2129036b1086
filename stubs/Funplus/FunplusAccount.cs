// Stand-in for the maker's SDK account service (Funplus.FunplusAccount), not rebuilt: opening a
// session signs in at once with a local account of this device, checking nothing. The account id is
// made once and kept in the player preferences; each session gets a new key. The delegate hears of
// it on the next frame, as the SDK's answers came.
using System;
using UnityEngine;

namespace Funplus
{
	public class FunplusAccount
	{
		public interface IDelegate
		{
			void OnOpenSession(bool isLoggedIn);
			void OnLoginSuccess(FunplusSession session);
			void OnLogout();
			void OnCloseUserCenter();
		}

		const string FpidKey = "FunplusLocalAccountId";

		static FunplusAccount instance;

		public static FunplusAccount Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new FunplusAccount();
				}
				return instance;
			}
		}

		IDelegate accountDelegate;

		public FunplusAccount SetDelegate(IDelegate accountDelegate)
		{
			this.accountDelegate = accountDelegate;
			return this;
		}

		/// <summary>
		/// Signs in the local account: on the next frame the delegate gets OnOpenSession(true), then
		/// OnLoginSuccess with the session.
		/// </summary>
		public void OpenSession()
		{
			string fpid = PlayerPrefs.GetString(FpidKey, string.Empty);
			if (string.IsNullOrEmpty(fpid))
			{
				fpid = new System.Random().Next(100000000, int.MaxValue).ToString();
				PlayerPrefs.SetString(FpidKey, fpid);
				PlayerPrefs.Save();
			}
			FunplusSession session = new FunplusSession(fpid, Guid.NewGuid().ToString("N"), FunplusAccountType.FPAccountTypeExpress);
			SdkCallbacks.Post(() =>
			{
				if (accountDelegate != null)
				{
					accountDelegate.OnOpenSession(true);
					accountDelegate.OnLoginSuccess(session);
				}
			});
		}

		/// <summary>Signs out; the delegate hears so on the next frame. The local account stays for the next session.</summary>
		public void Logout()
		{
			SdkCallbacks.Post(() =>
			{
				if (accountDelegate != null)
				{
					accountDelegate.OnLogout();
				}
			});
		}

		/// <summary>
		/// There is no user center to show: it closes at once, and the delegate hears so on the next frame.
		/// </summary>
		public void ShowUserCenter()
		{
			SdkCallbacks.Post(() =>
			{
				if (accountDelegate != null)
				{
					accountDelegate.OnCloseUserCenter();
				}
			});
		}
	}
}
