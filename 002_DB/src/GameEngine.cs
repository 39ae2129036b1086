using System.Collections;
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

using Funplus;

using System.Threading;


using System.Runtime.InteropServices;
using UI;

public class GameEngine : MonoBehaviour
{
	public const string CityScene = "CityView";
	public const string CampaignScene = "CampaignMap";
	public const string KingdomScene = "KingdomMap";
	public const string WorldScene = "WorldMap";
	public const string ForceStartSceneField = "ForceStartScene";
	public const string RaceMode = "RaceMode";

	public const string bgPath = "Prefab/City/CityBG";
	
	#region dev setting
	[DevSetting("Chat/RTM disable")]
	public static bool devChatDisable = true;

	[DevSetting("Delete player on start")]
	public static bool devDeletePlayerOnStart = false;
	#endregion
	
	public static int GameLoopCount=0;

	private static GameEngine _instance = null;
	private static bool _shuttingDown = false;
	private static bool _initialized = false;

	public GameObject[] needDeactive;

	private UIManager _uiManager;
	private PlayerData _playerData;
	private March.MarchSystem _marchSystem;
	private DB.DBManager _DBManager;
	private Chat.ChatManager _chatManager;

	private delegate void ReadBundleFunction(WWW www);

	private delegate void ReadConfigFunction(string str);

	public enum GameMode
	{
		InitMode,
		LoadingMode,
		CityMode,
		PVPMode,
		WorldMode,
	}

	private GameMode _gameMode = GameMode.InitMode;

	public TextAsset iconLookupTable;
	public TextAsset nameLookupTable;


	public bool resourceLoadOK = false;

	[HideInInspector]
	public bool canStartGame = false;

	public float ResumeTime
	{
		get
		{
			return _resumeTime;
		}
	}

	public event Action<bool> OnGameModeStarted;
	private void GameModeStarted(bool clear = true)
	{
		if (OnGameModeStarted != null)
		{
			OnGameModeStarted(clear);
		}
	}

	public event Action OnGameModeReady;
	public void GameModeReady()
	{
		if (OnGameModeReady != null)
		{
			OnGameModeReady();
		}
	}

	public string logFilter;
    public int logLevel = 4;

    private Events _events = new Events();
    public Events events
    {
		get
		{
			return _events;
		}
    }

    #region SDK

    public bool ChatEnabled
    {
        get
        {
            return true;
        }
    }

    #endregion

    #region Properties And Fields

    public PlayerData PlayerData
    {
        get 
        {
			return _playerData;
        }
    }

    public DB.DBManager DBManager
    {
        get
        {
			return _DBManager;
        }
    }

    public UIManager UIManager
    {
        get 
        {
			return _uiManager;
        }
    }

    public Chat.ChatManager ChatManager
    {
        get
        {
			return _chatManager;
        }
    }

    public March.MarchSystem marchSystem
    {
		get
		{
			return _marchSystem;
		}
	}

    public static GameEngine Instance
    {
		get
		{
			if( null == _instance) 
			{
			}
			return _instance;
		}
	}

    public static bool IsAvailable
    {
		get
		{
			return _instance != null;
		}
	}
	
	public static bool IsShuttingDown
	{
		get
		{
			return _shuttingDown;
		}
	}

    private int _defaultLayer;
    public int DefaultLayer
    {
        get
        {
            return _defaultLayer;
        }
    }

    private int _transparentFXLayer;
    public int TransparentFXLayer
    {
        get
        {
            return _transparentFXLayer;
        }
    }


    private int _futileLayer;
    public int FutileLayer
    {
        get
        {
            return _futileLayer;
        }
    }

    private int _uiLayer;
    public int UILayer
    {
        get
        {
            return _uiLayer;
        }
    }

    private int _popupLayer;
    public int PopupLayer
    {
        get
        {
            return _popupLayer;
        }
    }

    private int _ui3DLayer;
    public int UI3DLayer
    {
        get
        {
            return _ui3DLayer;
        }
    }

    private int _actorLayer;
    public int ActorLayer
    {
        get
        {
            return _actorLayer;
        }
    }
    
    private int _pvpUILayer;
    public int PVPUILayer
    {
        get
        {
            return _pvpUILayer;
        }
    }
    
    private int _tutorialLayer;
    public int TutorialLayer
    {
        get
        {
            return _tutorialLayer;
        }
    }

    private int _tileLayer;
    public int TileLayer
    {
        get
        {
            return _tileLayer;
        }
    }

	[Tooltip("The scale we want for both pve and pvp tile map")]
    public float tileMapScale = 0.01f;
    [Tooltip("The up vector angle we want for both pve and pvp tile map")]
    public Vector3 tileMapUpAngle = new Vector3(-30f, 0f, 0f);

    [Tooltip("The character scale we want for both pve and pvp tile map")]
    public Vector3 tileCharacterScale = new Vector3(80, 80, 80);

    private Vector3 _tileMapUp;
    public Vector3 TileMapUp
    {
        get { return _tileMapUp; }
    }

    public GameMode CurrentGameMode
    {
		get
		{
			return _gameMode;
		}

		set
		{
			if (_gameMode == value || _gameMode == GameMode.LoadingMode)
			{
				return;
			}

			// Clear resource from old mode
			switch (_gameMode)
			{
				case GameMode.CityMode:
					CitadelSystem.inst.Hide();
					break;

				case GameMode.PVPMode:
					PVPSystem.inst.Hide();
					break;
			}

			_gameMode = GameMode.LoadingMode;

			StopAllCoroutines();

			// Notify others about the mode changed
			GameModeStarted();

			// Load the scene
			LoadScene(value);
		}
    }

    // Used for hack build target detection
	public string GetBuildTarget()
	{
		#if UNITY_IOS
        return "iOS";
		#elif UNITY_ANDROID
		return "Android";
		#else
		return null;
		#endif
	}

	//The server business logic should be handled correctly
	public void RestartGameConfirm(string error)
	{
		MessageHub.inst.OnError("Restart game",error);

        D.error("[Request Error]" + error);
        string errorMsg = I2.Loc.ScriptLocalization.Get ("network_error_description");
		UIManager.inst.ShowSystemBlocker(CommonBlocker.PATH, new CommonBlocker.Parameter
		                                 {
			type		    = CommonBlocker.CommonBlockerType.confirmation,
			displayType     = CommonBlocker.Parameter.DISPLAY_TYPE.TITLE_SYSTEM_ERROR_AND_CONFIRM,
			title           = "Restart game",
			descriptionText = errorMsg,
			buttonEventText = "Restart Game",
			buttonEvent     = RestartGame,
		});
	}
	
	//When an problem has not caught exception, the recommended method is to restart it.
	public void RestartGame()
	{
		canStartGame = false;
        
		NetApi.inst.Dispose();
		PopupManager.Instance.Dispose();
		PushManager.inst.Dispose();
		RequestManager.inst.Dispose();
		JobManager.Instance.Dispose();
		TimerBarManager.Instance.Terminate();
		Oscillator.Instance.Dispose();
		LoaderManager.inst.Dispose();
		MessageHub.inst.Dispose();

		AudioManager.Instance.Dispose();
		SkillEffectManager.Instance.StopAll(false);
		VfxManager.Instance.DeleteAll();
		AllianceManager.Instance.Dispose();
		TeleportManager.Instance.Dispose();
		UIManager.inst.Dispose();
		ResearchManager.inst.Dispose();
		PrefabManager.Instance.ClearCache();
		CollectionUIManager.Instance.Dispose();
		EquipmentManager.Instance.Dispose();
		CitadelSystem.inst.Dispose();
		_marchSystem.Dispose();
		IAPStorePackagePayload.Instance.Dispose();
		WishWellPayload.Dispose();
        ItemBag.Instance.Dispose();
		DBManager.Dispose();
		
		StopAllCoroutines();

		foreach (GameObject t in needDeactive)
		{
			DestroyImmediate(t);
		}

		Destroy(GameObject.Find("UIManager"));

		Destroy(gameObject);

		_instance = null;
		_shuttingDown = false;
        _initialized = false;

        AssetManager.Instance.Dispose();
		I2.Loc.LocalizationManager.GlobalSources = new string[]{"I2Loading"};

		NetWorkDetector.Instance.Dispose();

		PlatformAdaptor.NotifyGameRestart();
        
        NotificationManager.Instance.Stop();

		Encryptor.Close();

		if (BlackCamera.Instance != null)
		{
			BlackCamera.Instance.SetActive(true);
		}

		ConfigManager.inst.ClearData();

		CacheManager.Instance.Dispose();

		lockBack = false;
		SplashDataConfig.CurrentLoadStep = 0;
		Application.LoadLevel("BootScene");
	}

	public static bool IsReady()
	{
		return _initialized;
	}


    #endregion

    #region Unity Life By Order

    void Awake()
    {
        D.Level = logLevel;
        D.Filter = logFilter;

        if (_instance != null && _instance != this)
        {
            D.error("There is should be only one GameEngine object");
            UnityEngine.Object.Destroy(gameObject);
            return;
        }
        
        if (GameLoopCount == 0)
        {

        }

        GameLoopCount += 1;

		if (BlackCamera.Instance != null)
		{
			BlackCamera.Instance.SetActive(false);
		}

        //This is for Model;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

		Language.Instance.Initialize();
		PerformanceConfiguration.Instance.Initialize();
		PlatformAdaptor.NotifyApplicationStart();

		// Init Finger Gesture global touchfilter
		FingerGestures.GlobalTouchFilter = NGUITouchFilter;

		_tileMapUp = Quaternion.Euler(tileMapUpAngle) * Vector3.up;

		Shader.globalMaximumLOD = PerformanceConfiguration.Instance.ShaderLOD;

		SqliteDatabase.Setup();

		SettingManager.Instance.Init();

		// Init Const Params
		ConfigManager.inst.Init();
		foreach (GameObject go in needDeactive)
		{
			if (go != null)
			{
				go.SetActive(false);
			}
		}
	
		_defaultLayer = LayerMask.NameToLayer("Default");
		_transparentFXLayer = LayerMask.NameToLayer("TransparentFX");
		_futileLayer = LayerMask.NameToLayer("Futile1");
		_uiLayer = LayerMask.NameToLayer("NGUI");
		_popupLayer = LayerMask.NameToLayer("Overlay");
		_ui3DLayer = LayerMask.NameToLayer("UI3D");
		_actorLayer = LayerMask.NameToLayer("Actor");
		_tileLayer = LayerMask.NameToLayer("Tile");
		_pvpUILayer = LayerMask.NameToLayer("PVPUI");
		_tutorialLayer = LayerMask.NameToLayer("Tutorial");

        _instance = this;
        _uiManager = UI.UIManager.inst;

        DontDestroyOnLoad(gameObject);
    }

   
    public void Start()
    {

		OnLogoScreenHidden();

		RegisterConstructor();

    }

	void OnEnable()
	{
		Application.logMessageReceived += LogCallback;
		AppDomain.CurrentDomain.UnhandledException += OnHandleUnresolvedException;
	}

	void OnDisable()
	{
		AppDomain.CurrentDomain.UnhandledException -= OnHandleUnresolvedException;
		Application.logMessageReceived -= LogCallback;
	}
	
	void OnLogoScreenHidden()
    {
		NetWorkDetector.Instance.Init();

        _DBManager = new DB.DBManager();
        _DBManager.Init();
        
        // Chat system
        if (ChatEnabled)
        {
            _chatManager = new Chat.ChatManager();
        }

        _marchSystem = new March.MarchSystem();

        _playerData = new PlayerData();
        _playerData.Init();

		RequestManager request = this.gameObject.GetComponent<RequestManager>();

        //this order is important!
        
        // Load bundles for loading screen
        LoaderManager.inst.Init();
        
        Preloader.inst.Init();
        MessageHub.inst.Init();
        VfxManager.Instance.Startup();
        EquipmentManager.Instance.Init();

		foreach ( GameObject go in needDeactive )
		{
			if ( go != null )
			{
				go.SetActive(true);
			}
		}
    }

    #endregion

    #region Game Mode Switch
    public void StartGame()
    {
        D.warn("<color=yellow>START GAME</color>");
		
		PlatformAdaptor.NotifyGameStart();
		
		//hack: magin number, avoid homeland resource load failed in android.
		StartCoroutine(CitadelSystem.inst.PreloadCity(() => { DelayToInvoke(InitAll, 0.2f); } ));
    }


    private void InitAll()
    {
        if (ChatEnabled)
        {
            ChatManager.Connect();
        }

        BuildQueueManager.Instance.Init();
        PopupSearchCoordinates.Init();
		AllianceManager.Instance.Initialize();
		TeleportManager.Instance.Initialize();

        NotificationManager.Instance.Initialize();
        ResearchManager.inst.Init();
        ItemBag.Instance.Initialize();
        IAPStorePackagePayload.Instance.Initialize();
        _initialized = true;

        GameModeStarted(false);

        GameMode newMode = GameMode.CityMode;
        LoadScene(newMode);

		UIManager.inst.splashScreen.Hide();
    }

    private void LoadScene(GameMode inNewMode)
    {
        PreLoadScene();
      
        _gameMode = inNewMode;
		
		switch (_gameMode)
        {

            case GameMode.CityMode: //Citadel system should be first.
                TeleportManager.Instance.CheckCityState();
                UIManager.inst.timerHUD.Display = false;
                CitadelSystem.inst.Show();
				CitadelSystem.inst.Init();
				UIManager.inst.cloud.PokeCloud(null);
				_marchSystem.ExitScene();
                break;

            case GameMode.PVPMode: // PVPSystem.cs
                UIManager.inst.timerHUD.Display = true;
                PVPSystem.inst.Init();
                PVPSystem.inst.Show();
                _marchSystem.LoadScene();
				UIManager.inst.cloud.PokeCloud(null);
				OnGameModeReady();
                break;
				
			case GameMode.WorldMode:
				UIManager.inst.timerHUD.Display = false;
				WorldSystem world = WorldSystem.Create();
				if( world ) 
				{
					world.EnterWorldSystem();
				}
				break;
		}
        
        PostLoadScene();
    }

    private void PreLoadScene()
    {
        UIManager.inst.timerHUD.Display = false;
    }

    private void PostLoadScene()
    {
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    #endregion
    
    void OnApplicationPause(bool state)
    {
		NetWorkDetector.Instance.OnApplicationFocus(!state);
		
        if (!state)
        {
            _resumeTime = UnityEngine.Time.time;

			Application.targetFrameRate = 60;
		
			NotificationManager.Instance.Stop();

        }
		else
		{
            if (IsReady() && IsAvailable)
            {
				//reset device clear local push
				NotificationManager.Instance.Start();
				UI.UIManager.inst.OnLostDevice();
            }

			Application.targetFrameRate = 1;
        }
    }

	void OnApplicationFocus(bool state)
	{
	}

    void OnApplicationQuit()
    {

		if (PlayerData.inst != null)
		{
			PlayerData.inst.onlineFriendsManager.Logoff();
		}

        //do clear job for Android
        PushManager.inst.Dispose();
        
    
        _shuttingDown = true;
        _initialized = false;

		PlatformAdaptor.NotifyApplicationQuit();

    }
    private float _resumeTime;

    // for restart game
    bool restartGameFlag = false;
    public void MarkRestartGame()
    {
        restartGameFlag = true;
    }

    private bool lockBack;
    public void LockEscape()
    {
        lockBack = true;
    }

    public void UnLockEscape()
    {
        lockBack = false;
    }

    public float iTweenValue
    {
		get;
		set;
    }

    public void iTweenUpdateValueToHandler(float value)
    {
		iTweenValue = value;
    }

	void Update()
	{
        if (restartGameFlag)
        {
            restartGameFlag = false;
            RestartGame();
		}

		if ( !_initialized )
		{
			return;
		}

        if (Application.platform == RuntimePlatform.Android
			|| Application.isEditor
			)
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
                if (TutorialManager.Instance.IsRunning)
                    return;
                if (lockBack)
                    return;

				bool handle = _uiManager.OnEscapeHandler();
                
				if (!handle)
				{
					// Used in exit game popup
					string confirmationText = I2.Loc.ScriptLocalization.Get ("exit_game_description");
					string leftText = I2.Loc.ScriptLocalization.Get ("exit_game_confirm_button");
					string rightText = I2.Loc.ScriptLocalization.Get ("exit_game_cancel_button");
					string titleText = I2.Loc.ScriptLocalization.Get ("exit_game_title");
					
					UIManager.inst.OpenPopup(DoubleButtonPopup.PATH, new DoubleButtonPopup.Parameter
					                         {
						setType           = (DoubleButtonPopup.SetType.DES | DoubleButtonPopup.SetType.LEFT | DoubleButtonPopup.SetType.RIGHT | DoubleButtonPopup.SetType.TITLE | DoubleButtonPopup.SetType.COLOR),
						title             = titleText,
						leftButtonText    = rightText,
						leftButtonClickEvent = null,
						rightButtonText	  = leftText,
						rightButtonClickEvent = ConfirmQuitGameCallBack,
						description		  = confirmationText
					});
				}
			}
		}
	}
	
	private void ConfirmQuitGameCallBack()
	{
		NotificationManager.Instance.Start();
		Application.Quit();
	}
	
	void FixedUpdate()
	{
		if ( !_initialized )
		{
			return;
		}

		if ( GameDataManager.inst.mScriptCommands.Count > 0 )
		{
			for ( int i = GameDataManager.inst.mScriptCommands.Count-1; i >= 0; i-- )
			{
				CmdAction cmd = (GameDataManager.inst.mScriptCommands[i] as CmdAction);
				cmd.counter--;

				if ( cmd.counter <= 0 )
				{
					GameDataManager.inst.mScriptCommands.RemoveAt(i);
				}
			}
		}
	}

	/// <summary>
	/// Filter the touch event
	/// Return true to indicate that this gesture should not be processed
	/// </summary>
	/// <param name="fingerIndex"></param>
	/// <param name="position"></param>
	/// <returns></returns>
	bool NGUITouchFilter(int fingerIndex, Vector2 position)
	{
		FingerGestures.Finger finger = FingerGestures.GetFinger(fingerIndex);

		if (finger == null)
			return false;

		UICamera.MouseOrTouch mouse = finger.IsTouch ? UICamera.GetTouch(fingerIndex) : UICamera.GetMouse(fingerIndex);

		if (mouse == null)
			return false;

		const string PATH = "ClickThrough";

		return mouse.current == null
			|| mouse.current.GetComponent<UIRoot>() != null // Touch the Background
			|| mouse.current.CompareTag(PATH) // Touch the 3D Tiles
			|| mouse.current.layer == TileLayer; // Touch anything on Tile Layer
	}
	
	public static void devDeletePlayer()
	{
		string uuid = SystemInfo.deviceUniqueIdentifier;
		string url = PlayerPrefs.GetString("ServerURL", "http://dev-server.example/api/");
		WWW wwwItems = new WWW(url + "?key=1&class=Debug&method=resetAccountByUUID&params[uuid]=" + AccountManager.Instance.AccountId);

		float timeout = Time.realtimeSinceStartup;
		while (!wwwItems.isDone)
		{
			if (Time.realtimeSinceStartup - timeout > 3)
			{
				Debug.LogError ("Timeout resetting player");
				break;
			}
		}
	}

	const string ockey = "openingcinematic";
    const string movPath = "openingcinematic.mp4";

	public void PlayOpeningCinematic()
	{
		if (!PlayerPrefs.HasKey(ockey))
		{
			Handheld.PlayFullScreenMovie(movPath, Color.black, FullScreenMovieControlMode.Hidden);
			PlayerPrefs.SetInt(ockey, 1);			
		}
	}
	
	#region Exception handle
	void LogCallback(String logString, String stackTrace, LogType type)
	{
		LogPipeline.Log(logString, stackTrace, type);

		if (type == LogType.Exception)
		{
			HandleException(logString, stackTrace);
		}
		else if (type == LogType.Assert)
		{
			//Ignore the assert log for now
		}
	}

	public void DelayToInvoke(Action action, float delaySeconds)
	{
		StartCoroutine(DelayToInvokeDo(action, delaySeconds));
	}

	IEnumerator DelayToInvokeDo(Action action, float delaySeconds)
	{
		yield return new WaitForSeconds(delaySeconds);
		action();
	}

	public void OnHandleUnresolvedException(System.Object sender, System.UnhandledExceptionEventArgs args)
	{
		if (args == null || args.ExceptionObject == null)
			return;

		Type argsType = args.ExceptionObject.GetType();
		if (!typeof(System.Exception).IsAssignableFrom(argsType))
		{
			return;
		}

		System.Exception exception = args.ExceptionObject as System.Exception;
		
		LogPipeline.Log(exception.Source, exception.StackTrace, LogType.Exception);
		HandleException(exception.Source, exception.StackTrace);
	}

	public void HandleException(string log, string stack)
	{
		UIButton.current = null;
		
		UIManager.inst.ShowSystemBlocker(CommonBlocker.PATH, new CommonBlocker.Parameter
		                                 {
			type		    = CommonBlocker.CommonBlockerType.confirmation,
			displayType     = CommonBlocker.Parameter.DISPLAY_TYPE.TITLE_SYSTEM_ERROR_AND_CONFIRM,
			title           = "Fatal Error",
			descriptionText = string.Format("{0}:{1}", log, stack.Substring(0, Math.Min(200, stack.Length))),
			buttonEventText = "Restart Game",
			buttonEvent     = RestartGame,
		});
	}

	#endregion

	#region Dev use

	public static void ClearResourceCache()
	{
		DirectoryInfo DirInfo;
		DirInfo = new DirectoryInfo(Application.persistentDataPath);
		DirInfo.Delete(true);
	}
	#endregion

	//3rd-party require
	public void ReceiveJavaData(string jsonData)
	{

	}

    #region Ensure AOT Constructor exist
	void RegisterConstructor()
	{
        Type t = AotTypes._unused1.GetType();
        Type t2 = AotTypes._unused2.GetType();
        Type t3 = AotTypes._unused3.GetType();
        Type t4 = AotTypes._unused4.GetType();
        Type t5 = AotTypes._unused5.GetType();
        Type t6 = AotTypes._unused6.GetType();
	}
    #endregion
	#region PC test code:pos
	[DllImport ("__Internal")]
	private static extern void CCLog (string msg);
	#endregion
}
