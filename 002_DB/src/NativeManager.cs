/*
 * A lazily created singleton, not a MonoBehaviour, that reports app version and device details.
 * The version parts are set from outside and joined by AppVersion; the other members read Unity's
 * Application and SystemInfo directly.
 */
using UnityEngine;

public class NativeManager 
{
	
	private static NativeManager _instance = null;
	public static NativeManager inst
	{
		get{
			if(_instance == null)
			{
				_instance = new NativeManager();
			}
			return _instance;
		}
	}


	//APP版本号(主版本号.次版本号.编译版本号)
	public string AppMajorVersion { get; set; }

	public string AppMinorVersion { get; set; }
	
	public string BuildNumber { get; set; }

	/// <summary>
	/// The editor always reports "editor_android", whatever host it runs on, and any player other
	/// than Android or iOS reports "editor".
	/// </summary>
	public string GetOS()
	{
		string os = string.Empty;
		if (Application.isEditor) {
			os = "editor_android";
		}else{
			switch(Application.platform)
			{
			case RuntimePlatform.Android:
				os = "android";
				break;
			case RuntimePlatform.IPhonePlayer:
				os = "ios";
				break;
			default:
				os = "editor";
				break;
			}
		}
		return os;
	}

	public string VersionContent { get; set; }

	/// <summary>
	/// Joins the three parts with dots, so major "1", minor "2" and build "30" give "1.2.30"; unset
	/// parts format as empty text.
	/// </summary>
	public string AppVersion
	{
		get
		{
			return string.Format("{0}.{1}.{2}", AppMajorVersion, AppMinorVersion, BuildNumber);
		}
	}

	public string DeviceName {
		get { 
			return Application.platform.ToString(); 
		}
	}

	public string DeviceVersion {
		get { 
			return "0.0.00"; 
		}
	}

	public string OperatingSystem {
		get { 
			return SystemInfo.operatingSystem; 
		}
	}

	/// <summary>
	/// Each reachability check is true only for its own network type, so both are false when the
	/// device is offline.
	/// </summary>
	public bool IsReachableViaLocalAreaNetwork {
		get { 
			return Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork;
		}
	}

	public bool IsReachableViaCarrierDataNetwork {
		get { 
			return Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork;
		}
	}

	public string Idfa {
		get { 
			return string.Empty;
		}
	}

	public string Idfv {
		get { 
			return string.Empty; 
		}
	}

	public string AndroidId {
		get { 
			return string.Empty; 
		}
	}

	public string DeviceId
	{
		get{
			return SystemInfo.deviceUniqueIdentifier;
		}
	}

}
