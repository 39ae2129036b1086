// Stand-in for the maker's SDK core (Funplus.FunplusSdk), a service that is not rebuilt: Install
// checks nothing and reports success (it never fails) to the delegate on the next frame, as the SDK's answer came.
namespace Funplus
{
	public class FunplusSdk
	{
		public interface IDelegate
		{
			void OnSdkInstallSuccess(string config);
		}

		static FunplusSdk instance;

		public static FunplusSdk Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new FunplusSdk();
				}
				return instance;
			}
		}

		IDelegate sdkDelegate;
		bool installed;

		public FunplusSdk SetDelegate(IDelegate sdkDelegate)
		{
			this.sdkDelegate = sdkDelegate;
			return this;
		}

		/// <summary>
		/// Installed at once; the delegate hears of it on the next frame with the config it was given.
		/// </summary>
		public void Install(string gameId)
		{
			installed = true;
			string config = "{\"game_id\":\"" + gameId + "\"}";
			SdkCallbacks.Post(() =>
			{
				if (sdkDelegate != null)
				{
					sdkDelegate.OnSdkInstallSuccess(config);
				}
			});
		}

		public bool IsSdkInstalled()
		{
			return installed;
		}
	}
}
