/*
 * Builds every server, CDN and local-file URL the game uses, and exposes values read from a
 * server-supplied manifest Hashtable through one lazily created NetApi instance. Callers assign
 * Manifest first; the version, push-system, proxy and CDN getters then read keys from it, and
 * several cache the first non-empty result in private fields. Remote URL builders combine the
 * resolved API root or the first CDN entry with those versions, then pass the result through
 * RandomUrl. ReBuildUrl rotates a failed URL to the next proxy or CDN entry. Dispose clears the
 * cached version fields so they are read again from the manifest.
 */
using UnityEngine;
using System;
using System.Net;
using System.Collections;
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.GZip;


public class NetApi
{
  public const string DATA_RETURN_PARAM = "ret";


  public const string ServerUrlField = "ServerURL";
  public const string ServerToolUrlFiled = "ServerToolURL";


  public const string DefaultServerURL = "http://unity-ci.example:10000/api/";
  public const string DefaultToolServerURL = "http://unity-ci-tools.example:8000/";


  /// <summary>
  /// When true, RandomUrl adds a query string to each remote URL; it is false unless set.
  /// </summary>
  private bool UseRandomUrl;

  private string _token;
  private string _rtmToken;
  private string _assetform;
  private Hashtable _manifest;
  private Dictionary<string, string> _headers;
  private Dictionary<string, string> _encryptHeaders;
  private Dictionary<string, string> _configHeaders;

  private int _seqNum;

  private string _bundlesVersion;
  private string _configFilesVersion;
  private string _upgradeUrl;
  /// <summary>
  /// None is the "not yet read" marker that makes State parse the manifest again on its next call.
  /// </summary>
  private AppVersioState _state = AppVersioState.None;

  public string LocalBundleVersion { get; set; }
  public string LocalConfigFilesVersion { get; set; }

  private static NetApi _instance;
  private bool _inited;    
  private string _ip = string.Empty;
  private string _mac = string.Empty;


  /// <summary>
  /// 实例化一个处理网络事务的NetApi实例
  /// </summary>
  /// <value>The inst.</value>
  public static NetApi inst
  {
    get
    {
      // The first access creates the instance and calls Init, so later callers share its manifest,
      // token and cached URL.
      if (_instance == null)
      {
        _instance = new NetApi();
        _instance.Init();
      }
      return _instance;
    }
  }


  /// <summary>
  /// 初始化NetApi类，初始框架信息
  /// </summary>
  public void Init()
  {
          // Clearing the flag makes the next GetRootUrl resolve the server host again.
          _inited = false; 
  }

  /// <summary>
  /// 释放内存
  /// </summary>
  public void Dispose()
  {
    // _manifest, tokens and headers stay as they are; only the derived version fields are cleared,
    // so their getters read the manifest again.
    _inited = false;
    _bundlesVersion = null;
    _configFilesVersion = null;
    _upgradeUrl = null;
    _state = AppVersioState.None;
  }

  /// <summary>
  /// 当前服务端URL
  /// </summary>		
  public static string GetCurrentUrl()
  {
    // Returns the URL stored under ServerUrlField, or DefaultServerURL when nothing is stored.
    return PlayerPrefs.GetString(ServerUrlField, DefaultServerURL);
  }

  public static string GetCurrentToolUrl()
  {
    return DefaultToolServerURL;
  }

  private string _rootUrl;


  /// <summary>
  /// Gets the url.
  /// </summary>
  /// <returns>The url.</returns>
  public string GetRootUrl()
  {
    // The root URL is worked out once; later calls return the stored value until Init or Dispose
    // clears _inited.
    if (!_inited)
    {
      _rootUrl = GetCurrentUrl();

      try
      {
        int start = _rootUrl.IndexOf("http://") + "http://".Length;
        int end = _rootUrl.IndexOf("/api");

        string root = _rootUrl.Substring(0, start);
        string host = _rootUrl.Substring(start, end - start);
        string path = _rootUrl.Substring(end, _rootUrl.Length - end);

        IPHostEntry hostEntry = Dns.GetHostByName(host);
        IPAddress[] ips = hostEntry.AddressList;
        // Only the first resolved address is used, and it replaces the host name in the stored
        // URL.
        string ip = ips[0].ToString();

        _rootUrl = string.Format("{0}{1}{2}", root, ip, path);
      }
      catch (Exception e)
      {
        // If parsing or DNS lookup throws, _rootUrl keeps the URL read from PlayerPrefs.
        D.error("[NetApi]Dns parse error:" + e.Message);
      }
      finally
      {
        // Set in finally, so a failed lookup is not retried on later calls.
        _inited = true;
      }

    }
    return _rootUrl;
  }


  /// <summary>
  /// Builds the API URL.
  /// </summary>
  /// <returns>The API.</returns>
  /// <param name="uri">URI.</param>
  public string BuildApiUrl(string uri = "")
  {
    // The root URL is followed by "/" and then uri, so a root ending in a slash gives two slashes.
    string fullUrl = string.Format("{0}/{1}", GetRootUrl(), uri);
    return RandomUrl(fullUrl);
  }
    
  public string BuildConfigUrl(string fileName)
  {
    // Uses the first CDN entry, so AssetsAddrs must be non-empty and ConfigFilesVersion should
    // already be readable from the manifest.
    string fullUrl = string.Format(
                          "{0}/{1}/{2}/{3}/{4}",
                          AssetsAddrs[0],
                          "assets",
                          "config",
                          ConfigFilesVersion,
                          this.UrlEncode(fileName)
                  );

    return RandomUrl(fullUrl);
  }

  public string BuildBundleUrl(string fileName)
  {
    // Path shape is cdn/assets/bundle/version/form/file, with the file name URL-escaped.
    string fullUrl = string.Format(
        "{0}/{1}/{2}/{3}/{4}/{5}",
        AssetsAddrs[0],
        "assets",
        "bundle",
        BundlesVersion,
        AssetForm,
        UrlEncode (fileName)
    );
    return RandomUrl(fullUrl);
  }


  /// <summary>
  /// Builds the Asset URL.
  /// </summary>
  /// <returns>The asset URL.</returns>
  /// <param name="fileName">File name.</param>
  public string BuildAssetLocalServerUrl(string fileName)
  {
    // Needs at least two CDN entries in the manifest, or the index throws.
    string fullUrl = string.Format(
                          "{0}/{1}/{2}/{3}/{4}/{5}",
        AssetsAddrs[1], // Channge to use study local server,1
                          "assets",
                          "bundle",
                          BundlesVersion,
                          AssetForm,
                          UrlEncode(fileName)
                  );
    return RandomUrl(fullUrl);
  }


  /// <summary>
  /// Builds the local URL.
  /// </summary>
  /// <returns>The local URL.</returns>
  /// <param name="fileName">File name.</param>
  public string BuildLocalUrl(string fileName)
  {
    return string.Format("file:///{0}/{1}", AssetConfig.localPath, fileName);
  }

    public string BuildLocalPath(string fileName)
    {
        return string.Format("{0}/{1}", AssetConfig.localPath, fileName);
    }

  public string BuildLocalBundleUrl(string fileName)
  {
          return string.Format("file:///{0}/{1}", AssetConfig.BundleCacheDir, fileName);
  }

    public string BuildLocalBundlePath(string fileName)
    {
        return string.Format("{0}/{1}", AssetConfig.BundleCacheDir, fileName);
    }

  public string BuildStreamingAssetsPath(string fileName)
  {
    return string.Format ("{0}/{1}", Application.streamingAssetsPath, fileName);
  }

  public string BuildStreamingAssetsCacheUrl(string fileName)
  {
    string url = null;
    if (Application.platform == RuntimePlatform.Android) {
      url = string.Format("{0}/{1}", BuildConfig.BUNDLE_CACHE_FOLDER, fileName);
    }
    else {
      url = string.Format ("file:///{0}/{1}", BuildConfig.BUNDLE_CACHE_FOLDER, fileName);
    }
    return url;
  }

  public string BuildStreamingAssetsCachePath(string fileName)
  {
    string path = string.Format ("{0}/{1}", BuildConfig.BUNDLE_CACHE_FOLDER, fileName);
    return path;
  }



  /// <summary>
  /// 加入api操作队列
  /// </summary>
  /// <param name="action">Action.</param>
  /// <param name="ht">Ht.</param>
  /// <param name="callback">Callback.</param>
  public void Enqueue(string action, Hashtable ht = null, Action<Hashtable, Hashtable> callback = null)
  {
  }

  /// <summary>
  /// count is the retry number. Each call assumes the URL still holds the address at index (count -
  /// 1) modulo the list size and swaps it for the next entry. With three proxies and count 4, entry
  /// 0 is replaced by entry 1.
  /// </summary>
  public string ReBuildUrl(string url, int count)
  {
    // A first attempt (count 0 or less) keeps the URL and only applies RandomUrl.
    if (count < 1)
    {
      return RandomUrl(url);
    }
    else
    {
      int indexSrc = 0;
      int indexDes = 0;
      string reUrl = url;

      // API URLs are checked first, so a URL containing both "/api/" and "/assets/" rotates
      // through the proxy list.
      if (url.Contains("/api/") && ProxyAddrs != null && ProxyAddrs.Count > 0)
      {
        indexSrc = (count - 1) % ProxyAddrs.Count;
        indexDes = count % ProxyAddrs.Count;
        reUrl = url.Replace(ProxyAddrs[indexSrc].ToString(), ProxyAddrs[indexDes].ToString());

        return RandomUrl(reUrl);
      }

      if (url.Contains("/assets/") && AssetsAddrs != null && AssetsAddrs.Count > 0)
      {
        indexSrc = (count - 1) % AssetsAddrs.Count;
        indexDes = count % AssetsAddrs.Count;
        reUrl = url.Replace(AssetsAddrs[indexSrc].ToString(), AssetsAddrs[indexDes].ToString());

        return RandomUrl(reUrl);
      }

      // If neither list applies, the URL is returned unchanged apart from RandomUrl.
      return RandomUrl(reUrl);
    }
  }

  private string UrlEncode(string str)
  {
    if (str == null)
    {
      return null;
    }

    // Escapes the file name so spaces and reserved characters are safe inside one path segment.
    return WWW.EscapeURL(str);
  }

  private string RandomUrl(string url)
  {
    if (UseRandomUrl)
    {
      // The key joins the server update time and a random float, so each request URL differs and
      // HTTP caches are bypassed.
      return string.Format("{0}?key={1}{2}", url, NetServerTime.inst.UpdateTime, UnityEngine.Random.value);
    }

    return url;
  }
    

  /// <summary>
  /// 登录凭据
  /// </summary>
  /// <value>The token.</value>
  public string Token
  {
    get
    {
      return _token;
    }
    set
    {
      _token = value;
    }
  }

  /// <summary>
  /// RTM身份验证凭据
  /// </summary>
  public string RtmToken
  {
    get
    {
      return _rtmToken;
    }
    set
    {
      _rtmToken = value;
    }
  }

  /// <summary>
  ///the manifest of update
  /// </summary>
  public Hashtable Manifest
  {
    get
    {
      return _manifest;
    }
    set
    {
      _manifest = value;
    }
  }

  public int SeqNum
  {
    get
    {
      return _seqNum;
    }
    set
    {
      _seqNum = value;
    }
  }

  public Hashtable MainVersion
  {
    get
    {
      if (_manifest != null)
      {
        // Returns null if the manifest has no "build" entry or it is not a Hashtable.
        return _manifest["build"] as Hashtable;
      }
      return null;
    }

  }

  public Hashtable PushSystemInfo
  {
    get
    {
      if (_manifest != null && _manifest.ContainsKey("rtm"))
      {
        return _manifest["rtm"] as Hashtable;
      }
      return null;
    }
  }

  public int PushSystemId
  {
    get
    {
      Hashtable pushSystem = PushSystemInfo;
      if (pushSystem != null && pushSystem.ContainsKey("project_id"))
      {
        string projectID = pushSystem["project_id"] as string;
        int id = 0;
        if (Int32.TryParse(projectID, out id))
        {
          return id;
        }
      }
      // Falls back to 10001 when the "rtm" section, its "project_id" or a parseable value is
      // missing.
      return 10001;
    }
  }

  public ArrayList PushSystemHosts
  {
    get
    {
      Hashtable pushSystem = PushSystemInfo;
      if (pushSystem != null && pushSystem.ContainsKey("client_hosts"))
      {
        return pushSystem["client_hosts"] as ArrayList;
      }
      return null;
    }
  }

  public int PushSystemTimeout
  {
    get
    {
      Hashtable pushSystem = PushSystemInfo;
      int timeout = 0;
      if (pushSystem != null && pushSystem.ContainsKey("timeout"))
      {
        // The value must be stored as a string; a boxed number makes the "as string" cast null,
        // TryParse fails and 0 is returned.
        if (Int32.TryParse(pushSystem["timeout"] as string, out timeout))
        {
          return timeout;
        }
      }
      return 0;
    }
  }

  /// <summary>
  ///版本号
  /// </summary>
  /// <value>The main ver.</value>
  public string BundlesVersion
  {
    get
    {
      // Cached after the first non-empty read, so replacing Manifest later does not change the
      // value until Dispose clears it.
      if (string.IsNullOrEmpty(_bundlesVersion) && _manifest != null && _manifest.ContainsKey("app_ver"))
      {
        Hashtable appVer = _manifest["app_ver"] as Hashtable;
        if (appVer != null && appVer.ContainsKey("bundle_version"))
        {
          _bundlesVersion = appVer["bundle_version"].ToString();
        }
      }

      return _bundlesVersion;
    }
  }

  /// <summary>
  ///版本号
  /// </summary>
  /// <value>The main ver.</value>
  public string ConfigFilesVersion
  {
    get
    {
      if (string.IsNullOrEmpty(_configFilesVersion) && _manifest != null && _manifest.ContainsKey("app_ver"))
      {
        Hashtable appVer = _manifest["app_ver"] as Hashtable;
        if (appVer != null && appVer.ContainsKey("config_version"))
        {
          _configFilesVersion = appVer["config_version"].ToString();
        }
      }

      return _configFilesVersion;
    }
  }

  /// <summary>
  /// 版本是否可用
  /// </summary>
  /// <value>The appver state.</value>
  public AppVersioState State
  {
    get
    {
      if (_state == AppVersioState.None && _manifest != null && _manifest.ContainsKey("app_ver"))
      {
        Hashtable appVer = _manifest["app_ver"] as Hashtable;
        if (appVer != null && appVer.ContainsKey("state"))
        {
          // int.Parse throws if "state" is not an integer string; the number is cast straight to
          // AppVersioState.
          int state = int.Parse(appVer["state"].ToString());
          _state = (AppVersioState)state;
        }
      }

      return _state;
    }
  }

  /// <summary>
  /// 更新包地址
  /// </summary>
  /// <value>The install.</value>
  public string UpdateURL
  {
    get
    {
      if (string.IsNullOrEmpty(_upgradeUrl) && _manifest != null && _manifest.ContainsKey("app_ver"))
      {
        Hashtable appVer = _manifest["app_ver"] as Hashtable;
        if (appVer != null && appVer.ContainsKey("update_url"))
        {
          _upgradeUrl = appVer["update_url"].ToString();
        }
      }
      return _upgradeUrl;
    }
  }

  public ArrayList ProxyAddrs
  {
    get
    {
      if (_manifest != null)
        return _manifest["proxy_ip"] as ArrayList;
      return null;
    }
  }

  public ArrayList AssetsAddrs
  {
    get
    {
      if (_manifest != null)
        return _manifest["cdn"] as ArrayList;
      return null;
    }
  }

  public string ImType
  {
    get
    {
      if (_manifest != null)
        return _manifest["im"] as string;
      return null;
    }
  }

  public bool Encrypted
  {
    get
    {
      if (_manifest != null && _manifest.ContainsKey("en"))
      {
        // The direct cast throws if "en" holds anything other than a boxed bool.
        return (bool)_manifest["en"];
      }
      return false;
    }
  }

  public Dictionary<string, string> Headers
  {
	  get
	  {
		  // Built once; ClientVer is added only if NativeManager reports a version at that first
		  // access and is not added later.
		  if (_headers == null)
		  {
			  _headers = new Dictionary<string, string>();
			  _headers["Content-Type"] = "application/json";
			  _headers["Accept-Encoding"] = "gzip";
			  _headers["Pragma"] = "no-cache";
			  _headers["Cache-Control"] = "no-cache";
			  _headers["Expires"] = "0";
			  _headers["Connection"] = "Keep-Alive";
			  _headers["GDataVer"] = "v1";
			  if (NativeManager.inst != null && !string.IsNullOrEmpty(NativeManager.inst.AppMajorVersion))
			  {
				  _headers["ClientVer"] = NativeManager.inst.AppMajorVersion;
			  }
		  }
		  return _headers;
	  }
  }

  public Dictionary<string, string> EncryptHeaders
  {
    get
    {
      if (_encryptHeaders == null)
      {
        _encryptHeaders = new Dictionary<string, string>();
        // Same headers as Headers except that the body is sent as raw bytes rather than JSON.
        _encryptHeaders["Content-Type"] = "application/octet-stream";
        _encryptHeaders["Accept-Encoding"] = "gzip";
        _encryptHeaders["Pragma"] = "no-cache";
        _encryptHeaders["Cache-Control"] = "no-cache";
        _encryptHeaders["Expires"] = "0";
        _encryptHeaders["Connection"] = "Keep-Alive";
        _encryptHeaders["GDataVer"] = "v1";
        if (NativeManager.inst != null && !string.IsNullOrEmpty(NativeManager.inst.AppMajorVersion))
        {
          _encryptHeaders["ClientVer"] = NativeManager.inst.AppMajorVersion;
        }
      }
      return _encryptHeaders;
    }
  }

  public Dictionary<string, string> ConfigHeaders
  {
    get
    {
      if (_configHeaders == null)
      {
        // Only content type and gzip are sent for config requests, with none of the no-cache
        // headers.
        _configHeaders = new Dictionary<string, string>();
        _configHeaders["Content-Type"] = "application/json";
        _configHeaders["Accept-Encoding"] = "gzip";
      }
      return _configHeaders;
    }
  }
  public string AssetForm
  {
    get
    {
      // Fixed value that becomes the form segment in every bundle URL.
      return "androidhd";
    }
  }



  /// <summary>
  /// 当前使用的IP地址
  /// </summary>
  /// <value>The host ip.</value>
  public string HostIp
  {
    get
    {
      // The address is stored only when GetIp returns text, so an empty result means GetIp runs
      // again on the next access.
      if (string.IsNullOrEmpty(_ip))
      {
        _ip = GetIp();
      }

      return _ip;
    }
  }

  /// <summary>
  /// mac地址
  /// </summary>
  /// <value>The mac address.</value>
  public string MacAddress
  {
    get
    {
      if (string.IsNullOrEmpty(_mac))
      {
        _mac = GetMac();
      }
      return _mac;
    }
  }    

  /// <summary>
  /// 获取iphone的ip地址
  /// </summary>
  /// <returns>The ip.</returns>
  public string GetIp()
  {
    return string.Empty;
  }

  /// <summary>
  /// 获取iphone的mac地址
  /// </summary>
  /// <returns>The mac.</returns>
  public string GetMac()
  {
    return string.Empty;
  }        



  /// <summary>
  /// 应用版本状态
  /// </summary>
  public enum AppVersioState
  {
    /// <summary>
    /// 正常
    /// </summary>
    Normal = 1,
    /// <summary>
    /// 需要升级
    /// </summary>
    Update = 0,
    /// <summary>
    /// 不支持
    /// </summary>
    NotSupported = -1,
    /// <summary>
    /// 未知
    /// </summary>
    None = 999,
  }

  /// <summary>
  /// Maps a build server tag to a tool server base URL; any tag not listed falls to the default
  /// case.
  /// </summary>
  public static string GetServerToolUrl(string arg)
  {
    switch (arg)
    {
      case "SERVER_DW_BETA":
        return "http://dw-dev.example:8001/";

      case "SERVER_DW_MASETER":
        return "http://dw-dev.example:8001/";

      case "SERVER_DW_DEV":
        return "http://dw-dev.example:8001/";

      case "SERVER_DW_RELEASE":
        return "http://dw-release.example/api/";

      case "SERVER_DW_DEVTEST":
        return DefaultToolServerURL;

      case "SERVER_DW_GLOBAL":
        return "http://dw-ap-gm.example:555/";

      case "SERVER_DW_CHINA":
        return "http://203.0.113.10:8080/";

      case "SERVER_DW_STAGING":
        return "http://10.0.1.66:8080/api/";

      default:
        return "http://dw-dev.example:8001/";
    }
  }
}
