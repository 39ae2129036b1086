/*
 * An immediate-mode debug panel for the running game. Update counts frames to derive fps and frame
 * time, and sets initFinish once a PublicHUD exists. Start fills the tab4 strings, builds the
 * page-renderer array and attaches a hidden LogConsole. The tab methods and Console draw GUILayout
 * controls whose clicks send debug requests through RequestManager, write server choices to
 * PlayerPrefs, restart the game, or open and close popups. Server lists are lazily built static
 * name/URL pairs, and the equipment fields form per-type parallel lists read by
 * GetCurEquipmentInfo.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using ICSharpCode.SharpZipLib.Zip;
using ArabicSupport;

public class DebugMenu : MonoBehaviour
{
    /// <summary>
    /// Public and static so code outside this component can read it; tab1's toggle rewrites it on
    /// every GUI pass.
    /// </summary>
    public static bool ShowBlockBoundary = false;
    /// <summary>
    /// Reference width for SCALE_FACTOR_X and the log console's width; the height reference for
    /// scaling is 480, not this value.
    /// </summary>
    private const float debugMenuWidthConst = 800.0f;
    private const float debugMenuHeightConst = 600.0f;

    private const float DELTA_CLICK_TIME = 1.0f;
    private float lastClickTime = -10;
    /// <summary>
    /// CheckTouchCount needs at least this many touches down, with exactly this many ending in the
    /// same frame.
    /// </summary>
    static int MAX_COUNT = 5;
    private Vector3 scale = Vector3.one;

    private bool _display = false;

    /// <summary>
    /// Seconds of frames gathered before _fps and _ms are recomputed.
    /// </summary>
    private float _updateInterval = 1f;
    private float _lastInterval;
    private int _frames = 0;
    private float _ms;
    private float _fps;

    public static char[] SERVER_URL_SPLIT_CHARS = new char[] { ' ', '\t' };

    /// <summary>
    /// Keeps the console text between GUI passes, because GUI.TextField only returns the edited
    /// value and stores nothing itself.
    /// </summary>
    private string consoleInput = string.Empty;
    /// <summary>
    /// Holds the control focus as read at the end of the previous Console pass, so key handling
    /// tests last pass's focus.
    /// </summary>
    private string focusedControlName = string.Empty;

    private string annoucementTest = string.Empty;
    private string _eqpQualityName = null;
    static string _eqpFilePath;
    /// <summary>
    /// Holds only an ID and a type; the three-argument constructor takes a quality value but does
    /// not store it.
    /// </summary>
    class EquipmentInfo
    {
        public string ID = null;
        public string type = null;

        public EquipmentInfo()
        {
            ID = type = null;
        }
        public EquipmentInfo(string tmpID, string tmpType, string tmpQuality)
        {
            ID = tmpID;
            type = tmpType;
        }
    };

    private string _eqpIDName = string.Empty;
    private string _eqpTypeName = string.Empty;

    /// <summary>
    /// List of equipment type names; its positions are meant to line up with _eqps and _eqpsIndex.
    /// </summary>
    private ArrayList _eqpType;
    //这个Type状态在Type改变时需要更新
    private int _eqpTypeIndex = 0;
    /// <summary>
    /// One entry per type, each an ArrayList of EquipmentInfo, indexed by _eqpTypeIndex.
    /// </summary>
    private ArrayList _eqps;
    /// <summary>
    /// Boxed int per type giving the selected item within that type's _eqps list;
    /// GetCurEquipmentInfo unboxes it.
    /// </summary>
    private ArrayList _eqpsIndex;

    //选项卡的位置长宽均固定不变
    public const int ADD_EQP_RECT_X = 0;
    public const int ADD_EQP_RECT_Y = 100;
    public const int ADD_EQP_RECT_WIDTH = 600;
    public const int ADD_EQP_RECT_HEIGHT = 300;
    public const int EACH_LINE_STEP = 100;
    public const int LINE_HEIGHT = 80;
    public const int LINE_WIDTH = 600;
    public const int LABEL_WIDTH = 80;
    public const int LABEL_HEIGHT = 80;
    public const int BUTTON_WIDTH = 80;
    public const int BUTTON_HEIGHT = 80;
    public const int TEXT_AREA_WIDTH = 360;
    public const int TEXT_AREA_HEIGHT = 80;
    /// <summary>
    /// Set by Update as soon as a PublicHUD is found, and InitEquipArea returns early once it is
    /// true, so the two compete for the same flag.
    /// </summary>
    bool initFinish = false;
    /// <summary>
    /// Built on first access by the serverURLs and serverToolURLs getters and never rebuilt
    /// afterwards.
    /// </summary>
    static List<KeyValuePair<string, string>> _serverURLs = null;
    static List<KeyValuePair<string, string>> _serverToolURLs = null;
    static string[] _serverNameList = null;
    static string[] _serverUrlList = null;
    /// <summary>
    /// Index 0 of serverURLs is the "Custom" entry, which tab3 stores as ServerIndex; tab2 starts
    /// its buttons at index 1 to skip it.
    /// </summary>
    public const int SERVER_URL_CUSTOM_INDEX = 0;
    public const int SERVER_URL_DEFAULT_INDEX = 1;

    DebugConsole console = null;
    int selectTab = 0;
    /// <summary>
    /// Page renderers by index: 0 draws the log page, 1 the account page.
    /// </summary>
    private Action[] uifunc;
    private long fakeHostUid;
    private long orgHostUid;
    private long contactUid;
    private PlayerData _playerData;
    private int popupId;

    /// <summary>
    /// Resets the fps window to the current time and prepares the tab state, then attaches the log
    /// console last.
    /// </summary>
    private void Start()
    {

        _lastInterval = Time.realtimeSinceStartup;
        _frames = 0;
        // The bound of 10 matches the length of Tab4str; a larger bound would throw
        // IndexOutOfRangeException.
        for (int i = 0; i < 10; i++)
            Tab4str[i] = string.Empty;

        uifunc = null;
        uifunc = new Action[] { LogPageRenderer, AccountPageRenderer };
        SetupLogPage();
    }
    /// <summary>
    /// Runs every frame: it sets the one-way initFinish flag, then keeps the frame-rate sample.
    /// </summary>
    private void Update()
    {
        // One-way latch; once true it is never cleared here.
        if (initFinish == false && GameObject.FindObjectOfType<PublicHUD>() != null)
        {
            initFinish = true;
        }
        _frames++;
        float time = Time.realtimeSinceStartup;

        // Worked case: 62 frames counted over 1.03 s gives _fps ≈ 60.2 and _ms ≈ 16.6, then the
        // count restarts at the current time.
        if (time > _lastInterval + _updateInterval)
        {
            _fps = (float)_frames / (float)(time - _lastInterval);
            // Mathf.Max keeps the division finite when no frames were counted and _fps is 0.
            _ms = 1000.0f / Mathf.Max(_fps, 0.00001f);
            _frames = 0;
            _lastInterval = time;
        }
    }

    /// <summary>
    /// True only when at least MAX_COUNT touches exist and exactly MAX_COUNT of them are in the
    /// Ended phase this frame. With 6 touches and 5 ended it returns true; with 5 touches and 4
    /// ended it returns false.
    /// </summary>
    bool CheckTouchCount()
    {
        if (Input.touchCount < MAX_COUNT)
            return false;

        int count = 0;

        foreach (Touch t in Input.touches)
        {
            if (t.phase == TouchPhase.Ended)
                count++;
        }

        return count == MAX_COUNT;
    }



    /// <summary>
    /// Handles the key event first, using focus from the previous pass, and only then reads the new
    /// focus and draws the field. Enter submits non-empty input and clears it, while the up and
    /// down arrows swap in DebugConsole history.
    /// </summary>
    void Console()
    {
        if (Event.current.type == EventType.KeyDown && string.Equals(focusedControlName, "DebugConsole"))
        {
            if (Event.current.keyCode == KeyCode.Return || Event.current.keyCode == KeyCode.KeypadEnter || Event.current.character == '\n')
            {
                // Empty input is never sent, so pressing Enter on an empty field does nothing.
                if (!string.IsNullOrEmpty(consoleInput))
                {
                    DebugConsole.Instance.EnterCommand(consoleInput);
                    consoleInput = string.Empty;
                }
            }
            if (Event.current.keyCode == KeyCode.UpArrow)
            {
                consoleInput = DebugConsole.Instance.PreviousCommand();
            }
            if (Event.current.keyCode == KeyCode.DownArrow)
            {
                consoleInput = DebugConsole.Instance.NextCommand();
            }
        }
        // Read before SetNextControlName so the next pass sees which control held focus when this
        // one was drawn.
        focusedControlName = GUI.GetNameOfFocusedControl();
        // Must come directly before the TextField; the name only attaches to the next control
        // drawn.
        GUI.SetNextControlName("DebugConsole");
        // Full-width strip 24 pixels high along the bottom edge of the screen.
        consoleInput = GUI.TextField(new Rect(0, Screen.height - 24, Screen.width, 24), consoleInput);
    }

    private bool testFullscreen = false;
    /// <summary>
    /// Two rows of large action buttons, plus a text area for the announcement test.
    /// </summary>
    void tab5()
    {
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Bomb!!\n(Delete Player)", GUILayout.Width(200), GUILayout.Height(100)))
        {
            string deviceId = SystemInfo.deviceUniqueIdentifier;
            string url = NetApi.GetCurrentUrl();
            // Issues a GET against the current API base with the account ID in the query. The game
            // restarts right after, without waiting for the request to finish.
            new WWW(url + "?key=1&class=Debug&method=resetAccountByUUID&params[uuid]=" +
                AccountManager.Instance.AccountId);
            GameEngine.Instance.RestartGame();
        }
        if (GUILayout.Button("Build All Building to 30", GUILayout.Width(200), GUILayout.Height(100)))
        {
            // Sends the player's uid and current city id only; the request carries no level value.
            RequestManager.inst.SendLoader("debug:allBuildingFullLevel",
                Utils.Hash(
                "uid", PlayerData.inst.uid,
            "city_id", PlayerData.inst.cityId
                ));
        }                
        if (GUILayout.Button("Send LocalNotifaction", GUILayout.Width(100), GUILayout.Height(100)))
        {
            NotificationManager.Instance.GetActivtyNotifcationData();
        }
        if (GUILayout.Button("Show HelpShift FASQS", GUILayout.Width(100), GUILayout.Height(100)))
        {
            AccountManager.Instance.ShowFASQs();
        }




        if (GUILayout.Button("Show HelpShift ShowConversation", GUILayout.Width(100), GUILayout.Height(100)))
        {
            List<Funplus.FunplusProduct> data = PaymentManager.Instance.ProductList;
            string pay_id = string.Empty;
            for (int i = 0; i < data.Count; ++i)
            {
                pay_id = data[i].GetProductId();
            }

        }
        if (GUILayout.Button("HIDE", GUILayout.Width(200), GUILayout.Height(100)))
        {
            // The flag flips on every click, so the alert shows only on clicks made while the flag
            // was false, which is every other click.
            if (!testFullscreen)
            {
                UI.Alert.Show("123");
            }
            else
            {
            }
            testFullscreen = !testFullscreen;
        }



        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("build hall of war1", GUILayout.Width(100), GUILayout.Height(100)))
        {
            // Each build button sends the same request with a different building type string.
            RequestManager.inst.SendLoader("debug:addBuilding",
                Utils.Hash(
                    "uid", PlayerData.inst.uid,
                    "city_id", PlayerData.inst.cityId,
                    "type", "war_rally_1"
                    ));
        }
        if (GUILayout.Button("build Embassy", GUILayout.Width(100), GUILayout.Height(100)))
        {
            RequestManager.inst.SendLoader("debug:addBuilding",
                Utils.Hash(
                    "uid", PlayerData.inst.uid,
                    "city_id", PlayerData.inst.cityId,
                    "type", "embassy_1"
                    ));
        }
        if (GUILayout.Button("build Market", GUILayout.Width(100), GUILayout.Height(100)))
        {
            RequestManager.inst.SendLoader("debug:addBuilding",
                Utils.Hash(
                    "uid", PlayerData.inst.uid,
                    "city_id", PlayerData.inst.cityId,
                    "type", "marketplace_1"
                    ));
        }
        if (GUILayout.Button("unload unuesd resource", GUILayout.Width(100), GUILayout.Height(100)))
        {
            Resources.UnloadUnusedAssets();
        }
        if (GUILayout.Button("Test Annoucement", GUILayout.Width(100), GUILayout.Height(100)))
        {
            // Sends whatever the text area below held after the previous pass's edit.
            RequestManager.inst.SendLoader("player:sendAnnouncement",
                Utils.Hash("uid", PlayerData.inst.uid, "content", annoucementTest));
        }


        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        // Assigning the return value is what keeps typed text across passes.
        annoucementTest = GUILayout.TextArea(annoucementTest);
        GUILayout.EndHorizontal();
    }

    string tab3InputStr = "http://";

    /// <summary>
    /// Stores the typed URL as the custom server in PlayerPrefs and clears _display; nothing here
    /// applies the change or restarts.
    /// </summary>
    void tab3()
    {
        GUILayout.BeginVertical();
        tab3InputStr = GUILayout.TextField(tab3InputStr);
        if (GUILayout.Button("Change Server"))
        {
            // Saves the custom index together with the URL so the pair stays consistent in
            // PlayerPrefs.
            PlayerPrefs.SetInt("ServerIndex", SERVER_URL_CUSTOM_INDEX);
            PlayerPrefs.SetString("ServerURL", tab3InputStr);
            _display = false;
        }
        GUILayout.EndVertical();
    }


    /// <summary>
    /// Builds the name/URL table once and caches it in a static field. Index 0 is "Custom" and
    /// index 1 is "dw-default", matching SERVER_URL_CUSTOM_INDEX and SERVER_URL_DEFAULT_INDEX, so
    /// entries must not be reordered at the front.
    /// </summary>
    public static List<KeyValuePair<string, string>> serverURLs
    {
        get
        {
            if (_serverURLs == null)
            {
                _serverURLs = new List<KeyValuePair<string, string>>();
                _serverURLs.Add(new KeyValuePair<string, string>("Custom", string.Empty));
                _serverURLs.Add(new KeyValuePair<string, string>("dw-default", "http://unity-ci.example:10000/api/"));
                _serverURLs.Add(new KeyValuePair<string, string>("dw-dev", "http://dw-dev.example/api/"));
                _serverURLs.Add(new KeyValuePair<string, string>("dw-devtest", "http://unity-ci.example:10000/api/"));
                _serverURLs.Add(new KeyValuePair<string, string>("dw-china", "http://203.0.113.10/api/"));
                _serverURLs.Add(new KeyValuePair<string, string>("dw-global", "http://dw-ap.example/api/"));
                _serverURLs.Add(new KeyValuePair<string, string>("dw-self", "http://127.0.0.1/api/"));
                _serverURLs.Add(new KeyValuePair<string, string>("dw-master", "http://dw-master.example/api/"));
                _serverURLs.Add(new KeyValuePair<string, string>("dw-release", "http://dw-release.example/api/"));
                _serverURLs.Add(new KeyValuePair<string, string>("dw-beta", "http://dw-beta.example/api/"));
                _serverURLs.Add(new KeyValuePair<string, string>("dw-qa", "http://dw-qa.example/api/"));
                _serverURLs.Add(new KeyValuePair<string, string>("test_alpha", "http://dw-alpha.example/api/"));
                _serverURLs.Add(new KeyValuePair<string, string>("dw-bravo", "http://10.0.1.121/api/"));
                _serverURLs.Add(new KeyValuePair<string, string>("dw-charlie", "http://10.0.1.112/api/"));
                _serverURLs.Add(new KeyValuePair<string, string>("dw-Delta", "http://10.0.0.120:8080/api/"));
                _serverURLs.Add(new KeyValuePair<string, string>("dw-echo", "http://10.0.0.151:8080/api/"));
                _serverURLs.Add(new KeyValuePair<string, string>("dw-foxtrot", "http://10.0.1.92/api/"));
                _serverURLs.Add(new KeyValuePair<string, string>("dw-foxtrot-wifi", "http://10.0.38.37/api/"));
            }
            return _serverURLs;
        }
    }

    /// <summary>
    /// Lists the same names in the same order as serverURLs; tab6 relies on this, labelling its
    /// buttons from serverURLs at the same index.
    /// </summary>
    public static List<KeyValuePair<string, string>> serverToolURLs
    {
        get
        {
            if (_serverToolURLs == null)
            {
                _serverToolURLs = new List<KeyValuePair<string, string>>();
                _serverToolURLs.Add(new KeyValuePair<string, string>("Custom", string.Empty));
                _serverToolURLs.Add(new KeyValuePair<string, string>("dw-default", "http://tools-ci.example:8000/"));
                _serverToolURLs.Add(new KeyValuePair<string, string>("dw-dev", "http://dw-dev.example:8001/"));
                _serverToolURLs.Add(new KeyValuePair<string, string>("dw-devtest", "http://tools-ci.example:8000/"));
                _serverToolURLs.Add(new KeyValuePair<string, string>("dw-china", "http://203.0.113.10:8080/"));
                _serverToolURLs.Add(new KeyValuePair<string, string>("dw-global", "http://dw-ap-gm.example:555/"));
                _serverToolURLs.Add(new KeyValuePair<string, string>("dw-self", "http://127.0.0.1/api/"));
                _serverToolURLs.Add(new KeyValuePair<string, string>("dw-master", "http://dw-master.example/api/"));
                _serverToolURLs.Add(new KeyValuePair<string, string>("dw-release", "http://dw-release.example/api/"));
                _serverToolURLs.Add(new KeyValuePair<string, string>("dw-beta", "http://dw-beta.example/api/"));
                _serverToolURLs.Add(new KeyValuePair<string, string>("dw-qa", "http://dw-qa.example/api/"));
                _serverToolURLs.Add(new KeyValuePair<string, string>("test_alpha", "http://dw-alpha.example/api/"));
                _serverToolURLs.Add(new KeyValuePair<string, string>("dw-bravo", "http://10.0.1.121/api/"));
                _serverToolURLs.Add(new KeyValuePair<string, string>("dw-charlie", "http://10.0.1.112:8000/"));
                _serverToolURLs.Add(new KeyValuePair<string, string>("dw-Delta", "http://10.0.0.120:8080/api/"));
                _serverToolURLs.Add(new KeyValuePair<string, string>("dw-echo", "http://10.0.0.151:8080/api/"));
                _serverToolURLs.Add(new KeyValuePair<string, string>("dw-foxtrot", "http://10.0.1.92/api/"));
                _serverToolURLs.Add(new KeyValuePair<string, string>("dw-foxtrot-wifi", "http://10.0.38.37/api/"));
            }
            return _serverToolURLs;
        }
    }

    /// <summary>
    /// Clears the cache before the null check, so every access allocates a fresh array. Element i
    /// is the name of serverURLs[i].
    /// </summary>
    public static string[] serverNameList
    {
        get
        {
            _serverNameList = null;
            if (_serverNameList == null)
            {
                _serverNameList = new string[serverURLs.Count];
                for (int i = 0, count = serverURLs.Count; i < count; ++i)
                {
                    _serverNameList[i] = serverURLs[i].Key;
                }
            }
            return _serverNameList;
        }
    }

    /// <summary>
    /// Same pattern as serverNameList: each access rebuilds the array, and element i is
    /// serverURLs[i].Value.
    /// </summary>
    public static string[] serverUrlList
    {
        get
        {
            _serverUrlList = null;
            if (_serverUrlList == null)
            {
                _serverUrlList = new string[serverURLs.Count];
                for (int i = 0, count = serverURLs.Count; i < count; ++i)
                {
                    _serverUrlList[i] = serverURLs[i].Value;
                }
            }
            return _serverUrlList;
        }
    }

    string nativeRtn = string.Empty;
    /// <summary>
    /// Top row restarts the game or deletes persistentDataPath recursively. Below is a grid of
    /// server buttons, then the boost and native-call row.
    /// </summary>
    void tab2()
    {
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("restart game " + NetApi.GetCurrentUrl(), GUILayout.Width(400), GUILayout.Height(60)))
        {
            GameEngine.Instance.RestartGame();
        }
        if (GUILayout.Button("clear " + Application.persistentDataPath, GUILayout.Width(400), GUILayout.Height(60)))
        {
            Directory.Delete(Application.persistentDataPath, true);
        }
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        // Starts at entry 1 so "Custom" gets no button. With 18 entries there are 17 buttons, and
        // i % 3 == 2 ends a row after every third, giving rows of 3, 3, 3, 3, 3 and 2.
        for (int i = 0; i < serverURLs.Count - 1; ++i)
        {
            if (GUILayout.Button(serverURLs[i + 1].Key, GUILayout.Width(800f / 3), GUILayout.Height(50)))
            {
                // Writes only the ServerURL preference; ServerIndex is left as it was and nothing
                // restarts.
                PlayerPrefs.SetString("ServerURL", serverURLs[i + 1].Value);
            }
            if (i % 3 == 2)
            {
                GUILayout.EndHorizontal();
                GUILayout.BeginHorizontal();
            }
        }
        // Closes the last row even when it is empty, which happens when the button count is a
        // multiple of three.
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("boost", GUILayout.Width(800f / 3), GUILayout.Height(50)))
        {
            GameEngine.Instance.events.Publish_OnBoostButton();
        }

        if (GUILayout.Button("callnative", GUILayout.Width(800f / 3), GUILayout.Height(50)))
        {
        }
        GUILayout.Label(nativeRtn);
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Grid of buttons over the tool-server list, laid out three per row like tab2.
    /// </summary>
    void tab6()
    {
        GUILayout.BeginHorizontal();
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        // Evaluating serverToolURLs in this condition builds the backing field, which is what
        // makes the direct _serverToolURLs read inside the loop non-null.
        for (int i = 0; i < serverToolURLs.Count - 1; ++i)
        {
            if (GUILayout.Button(serverURLs[i + 1].Key, GUILayout.Width(800f / 3), GUILayout.Height(50)))
            {
                // Stores the chosen entry under a fixed literal key.
                PlayerPrefs.SetString(@"http://tools-ci.example:8000/", _serverToolURLs[i + 1].Value);
            }
            if (i % 3 == 2)
            {
                GUILayout.EndHorizontal();
                GUILayout.BeginHorizontal();
            }
        }
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label(nativeRtn);
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Left column holds the equipment controls, block-boundary toggle and language button. Right
    /// column holds the resource buttons and bundle sizes.
    /// </summary>
    void tab1()
    {

        GUILayout.BeginHorizontal();
        GUILayout.BeginVertical(GUILayout.Width(400));
        // Looks up five fixed equipment IDs in the config table and sends an add-inventory request
        // for each.
        if (GUILayout.Button("Default Armor Load", GUILayout.Height(50)))
        {
            ConfigManager configManager = ConfigManager.inst;
            Hero_EquipmentData data = configManager.DB_Hero_Equipment.GetData("EQUIP_BOOTS_SCOUT_White");
            ItemInventory.Instance.SendAddInventory(data);
            data = configManager.DB_Hero_Equipment.GetData("EQUIP_CHEST_SCOUT_White");
            ItemInventory.Instance.SendAddInventory(data);
            data = configManager.DB_Hero_Equipment.GetData("EQUIP_GAUNTLETS_SCOUT_White");
            ItemInventory.Instance.SendAddInventory(data);
            data = configManager.DB_Hero_Equipment.GetData("EQUIP_HELM_SCOUT_White");
            ItemInventory.Instance.SendAddInventory(data);
            data = configManager.DB_Hero_Equipment.GetData("EQUIP_WEAP_PLAINSWORDSHIELD_White");
            ItemInventory.Instance.SendAddInventory(data);
        }
        GUILayout.BeginVertical(GUILayout.Width(400));
        GUILayout.BeginHorizontal();
        GUILayout.Label("Type");
        // Reads _eqps.Count when _eqpType is non-null, so both lists must be built together, as
        // InitEquipArea does.
        if (_eqpType == null || _eqps.Count <= 0)
            GUILayout.Label("Equipment Type not exist");
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("ID", GUILayout.Height(50));
        int bIndex = _eqpTypeIndex, bItemDex = 0;
        // Indexing by _eqpTypeIndex needs _eqpsIndex to hold an entry for that type.
        if (_eqpsIndex != null && _eqpsIndex.Count > 0)
            bItemDex = (int)_eqpsIndex[_eqpTypeIndex];
        if (_eqps == null || _eqps.Count <= 0)
            GUILayout.Label("Equipment ID not exist");
        GUILayout.EndHorizontal();

        if (GUILayout.Button("Add Equipment", GUILayout.Height(50)))
        {
            int typeIndex = 0;
            // Every branch below indexes the lists, so the whole block runs only when both are
            // non-empty.
            if (_eqpType != null && _eqpType.Count > 0 && _eqps != null && _eqps.Count > 0)
            {
                int tmpIndex;
                if ((tmpIndex = _eqpType.IndexOf(_eqpTypeName)) >= 0)
                    _eqpTypeIndex = tmpIndex;
                else
                    typeIndex = -1;
                // typeIndex encodes the outcome. Type found and ID found gives 0 → 0 − 2 + 2 = 0
                // (no error). Type found and ID missing gives −2 ("ID ERROR"). Type missing and ID
                // found gives −1 − 2 + 2 = −1 ("Type ERROR"). Both missing gives −3 ("Type & ID
                // ERROR").
                typeIndex -= 2;
                // Searches the list of the current _eqpTypeIndex, which stays unchanged when the
                // typed type name was not found.
                foreach (EquipmentInfo t in (ArrayList)_eqps[_eqpTypeIndex])
                    if (t.ID.Equals(_eqpIDName))
                    {

                        // Records the matched item's position as the selection for that type.
                        _eqpsIndex[_eqpTypeIndex] = ((ArrayList)_eqps[_eqpTypeIndex]).IndexOf(t);
                        typeIndex += 2;
                        break;
                    }
                //同步输入框与当前
                _eqpTypeName = GetCurEquipmentInfo().type;
                // Overwrites the typed names with the current selection, so an unmatched ID
                // reverts to whatever was selected before.
                _eqpIDName = GetCurEquipmentInfo().ID;
                _eqpQualityName = typeIndex == 0 ? string.Empty :
                                 (typeIndex == -1 ? "Type ERROR" :
                                 (typeIndex == -2 ? "ID ERROR" : "Type & ID ERROR"));
                // These absolute-position controls are drawn only in the pass where the button
                // reports a click, and their returned text is discarded.
                GUI.TextField(new Rect(215, 252, 200, 20), _eqpIDName);
                GUI.TextField(new Rect(215, 212, 200, 20), _eqpTypeName);
                GUI.Label(new Rect(215, 290, 200, 20), _eqpQualityName);
            }

            // typeIndex stays 0 when the lists are empty, so the lists are checked again here
            // before anything is added.
            if (typeIndex >= 0 && _eqpType != null && _eqpType.Count > 0 && _eqps != null && _eqps.Count > 0)
                AddEquipment(GetCurEquipmentInfo().ID);
        }

        // Rewrites the static flag from the toggle's state on every pass.
        ShowBlockBoundary = GUILayout.Toggle(ShowBlockBoundary, "Show Block Boundary");

        if (GUILayout.Button("Default English", GUILayout.Height(50)))
        {
            // Only stores the language preference; nothing here reloads text.
            PlayerPrefs.SetString("I2 Language", "English");

        }
        // The first EndVertical closes the group opened just before "Type", and the second closes
        // the 400-wide left column.
        GUILayout.EndVertical();
        GUILayout.EndVertical();
        GUILayout.BeginVertical(GUILayout.Width(400));
        // Each resource button requests 10,000,000 of one resource for the current city.
        if (GUILayout.Button("Add sliver", GUILayout.Width(800f / 3), GUILayout.Height(60)))
        {
            addReource(CityManager.ResourceTypes.SILVER, 10000000);
        }
        if (GUILayout.Button("Add Food", GUILayout.Width(800f / 3), GUILayout.Height(60)))
        {
            addReource(CityManager.ResourceTypes.FOOD, 10000000);
        }
        if (GUILayout.Button("Add Wood", GUILayout.Width(800f / 3), GUILayout.Height(60)))
        {
            addReource(CityManager.ResourceTypes.WOOD, 10000000);
        }
        if (GUILayout.Button("Add Ore", GUILayout.Width(800f / 3), GUILayout.Height(60)))
        {
            addReource(CityManager.ResourceTypes.ORE, 10000000);
        }


        // Nothing is drawn until BundleManager has recorded at least one bundle size.
        if (BundleManager.Instance.bundleSize.Count > 0)
        {
            _scrollPosition = GUILayout.BeginScrollView(_scrollPosition, GUILayout.Width(350), GUILayout.Height(200));
            string bundleText = string.Empty;
            foreach (string key in BundleManager.Instance.bundleSize.Keys)
            {
                long value = BundleManager.Instance.bundleSize[key];
                // Bytes to megabytes, rounded to two decimals by the format-and-parse round trip.
                // For example, 1,572,864 bytes gives 1.5, formatted "1.50", parsed back to 1.5 and
                // shown as "1.5 MB".
                float v = value / (1024.0f * 1024.0f);
                float mb = float.Parse(v.ToString("#0.00"));
                // The text is rebuilt by concatenation on every GUI pass.
                bundleText += key + " : " + mb + " MB\n";
            }
            GUILayout.TextArea(bundleText);
            GUILayout.EndScrollView();
        }
        GUILayout.EndVertical();
        GUILayout.EndHorizontal();
    }
    /// <summary>
    /// Looks up one equipment record by ID and sends an add-inventory request with whatever the
    /// lookup returns.
    /// </summary>
    public void AddEquipment(string equipment)
    {
        ConfigManager configManager = ConfigManager.inst;
        Hero_EquipmentData data = configManager.DB_Hero_Equipment.GetData(equipment);
        ItemInventory.Instance.SendAddInventory(data);
    }
    /// <summary>
    /// 在布局或分辨率发生改变时数据重构
    /// </summary>
    private static void _FreshData()
    {
        // Multiplies each layout static in place by the scale factors, truncating to int. Because
        // the base values are overwritten, a second call scales them again: with a factor of 1.6,
        // FIRST_TEXT_X goes 160 → 256 → 409. THIRD_LINE_START_X and THIRD_LINE_START_Y are not
        // scaled here.
        FIRST_LINE_START_X = (int)(FIRST_LINE_START_X * SCALE_FACTOR_X);
        FIRST_LINE_START_Y = (int)(FIRST_LINE_START_Y * SCALE_FACTOR_Y);
        FIRST_LABEL_WIDTH = (int)(FIRST_LABEL_WIDTH * SCALE_FACTOR_X);
        FIRST_LABEL_HEITH = (int)(FIRST_LABEL_HEITH * SCALE_FACTOR_Y);
        FIRST_LABEL_X = (int)(FIRST_LABEL_X * SCALE_FACTOR_X);
        FIRST_LABEL_Y = (int)(FIRST_LABEL_Y * SCALE_FACTOR_Y);
        FIRST_BUTTON_1_WIDTH = (int)(FIRST_BUTTON_1_WIDTH * SCALE_FACTOR_X);
        FIRST_BUTTON_1_HEIGHT = (int)(FIRST_BUTTON_1_HEIGHT * SCALE_FACTOR_Y);
        FIRST_BUTTON_1_X = (int)(FIRST_BUTTON_1_X * SCALE_FACTOR_X);
        FIRST_BUTTON_1_Y = (int)(FIRST_BUTTON_1_Y * SCALE_FACTOR_Y);
        FIRST_TEXT_WIDTH = (int)(FIRST_TEXT_WIDTH * SCALE_FACTOR_X);
        FIRST_TEXT_HEIGHT = (int)(FIRST_TEXT_HEIGHT * SCALE_FACTOR_Y);
        FIRST_TEXT_X = (int)(FIRST_TEXT_X * SCALE_FACTOR_X);
        FIRST_TEXT_Y = (int)(FIRST_TEXT_Y * SCALE_FACTOR_Y);
        FIRST_BUTTON_2_WIDTH = (int)(FIRST_BUTTON_2_WIDTH * SCALE_FACTOR_X);
        FIRST_BUTTON_2_HEIGHT = (int)(FIRST_BUTTON_2_HEIGHT * SCALE_FACTOR_Y);
        FIRST_BUTTON_2_X = (int)(FIRST_BUTTON_2_X * SCALE_FACTOR_X);
        FIRST_BUTTON_2_Y = (int)(FIRST_BUTTON_2_Y * SCALE_FACTOR_Y);
        SECOND_LINE_START_X = (int)(SECOND_LINE_START_X * SCALE_FACTOR_X);
        SECOND_LINE_START_Y = (int)(SECOND_LINE_START_Y * SCALE_FACTOR_Y);
        SECOND_LABEL_WIDTH = (int)(SECOND_LABEL_WIDTH * SCALE_FACTOR_X);
        SECOND_LABEL_HEITH = (int)(SECOND_LABEL_HEITH * SCALE_FACTOR_Y);
        SECOND_LABEL_X = (int)(SECOND_LABEL_X * SCALE_FACTOR_X);
        SECOND_LABEL_Y = (int)(SECOND_LABEL_Y * SCALE_FACTOR_Y);
        SECOND_BUTTON_1_WIDTH = (int)(SECOND_BUTTON_1_WIDTH * SCALE_FACTOR_X);
        SECOND_BUTTON_1_HEIGHT = (int)(SECOND_BUTTON_1_HEIGHT * SCALE_FACTOR_Y);
        SECOND_BUTTON_1_X = (int)(SECOND_BUTTON_1_X * SCALE_FACTOR_X);
        SECOND_BUTTON_1_Y = (int)(SECOND_BUTTON_1_Y * SCALE_FACTOR_Y);
        SECOND_TEXT_WIDTH = (int)(SECOND_TEXT_WIDTH * SCALE_FACTOR_X);
        SECOND_TEXT_HEIGHT = (int)(SECOND_TEXT_HEIGHT * SCALE_FACTOR_Y);
        SECOND_TEXT_X = (int)(SECOND_TEXT_X * SCALE_FACTOR_X);
        SECOND_TEXT_Y = (int)(SECOND_TEXT_Y * SCALE_FACTOR_Y);
        SECOND_BUTTON_2_WIDTH = (int)(SECOND_BUTTON_2_WIDTH * SCALE_FACTOR_X);
        SECOND_BUTTON_2_HEIGHT = (int)(SECOND_BUTTON_2_HEIGHT * SCALE_FACTOR_Y);
        SECOND_BUTTON_2_X = (int)(SECOND_BUTTON_2_X * SCALE_FACTOR_X);
        SECOND_BUTTON_2_Y = (int)(SECOND_BUTTON_2_Y * SCALE_FACTOR_Y);
        THIRD_BUTTON_WIDTH = (int)(THIRD_BUTTON_WIDTH * SCALE_FACTOR_X);
        THIRD_BUTTON_HEIGHT = (int)(THIRD_BUTTON_HEIGHT * SCALE_FACTOR_Y);
        THIRD_BUTTON_X = (int)(THIRD_BUTTON_X * SCALE_FACTOR_X);
        THIRD_BUTTON_Y = (int)(THIRD_BUTTON_Y * SCALE_FACTOR_Y);

    }

    /// <summary>
    /// Read once, when the class's static fields initialize. Width is scaled against 800 and height
    /// against 480; for example, a 1280×720 screen gives 1.6 and 1.5.
    /// </summary>
    public static float SCALE_FACTOR_X = (Screen.width) / debugMenuWidthConst;
    public static float SCALE_FACTOR_Y = (Screen.height) / 480.0f;
    public static int FIRST_LINE_START_X = 0;
    public static int FIRST_LINE_START_Y = 100;
    public static int FIRST_LABEL_WIDTH = 80;
    public static int FIRST_LABEL_HEITH = 80;
    /// <summary>
    /// Static field initializers run in textual order, so derived positions see the base values
    /// declared above them, e.g. FIRST_TEXT_X = 0 + 80 + 80 = 160.
    /// </summary>
    public static int FIRST_LABEL_X = FIRST_LINE_START_X;
    public static int FIRST_LABEL_Y = FIRST_LINE_START_Y;
    public static int FIRST_BUTTON_1_WIDTH = 80;
    public static int FIRST_BUTTON_1_HEIGHT = 80;
    public static int FIRST_BUTTON_1_X = FIRST_LABEL_X + FIRST_LABEL_WIDTH;
    public static int FIRST_BUTTON_1_Y = FIRST_LINE_START_Y;
    public static int FIRST_TEXT_WIDTH = 360;
    public static int FIRST_TEXT_HEIGHT = 80;
    public static int FIRST_TEXT_X = FIRST_BUTTON_1_X + FIRST_BUTTON_1_WIDTH;
    public static int FIRST_TEXT_Y = FIRST_LINE_START_Y;
    public static int FIRST_BUTTON_2_WIDTH = 80;
    public static int FIRST_BUTTON_2_HEIGHT = 80;
    public static int FIRST_BUTTON_2_X = FIRST_TEXT_X + FIRST_TEXT_WIDTH;
    public static int FIRST_BUTTON_2_Y = FIRST_LINE_START_Y;
    public static int SECOND_LINE_START_X = 0;
    public static int SECOND_LINE_START_Y = 200;
    public static int SECOND_LABEL_WIDTH = 80;
    public static int SECOND_LABEL_HEITH = 80;
    public static int SECOND_LABEL_X = SECOND_LINE_START_X;
    public static int SECOND_LABEL_Y = SECOND_LINE_START_Y;
    public static int SECOND_BUTTON_1_WIDTH = 80;
    public static int SECOND_BUTTON_1_HEIGHT = 80;
    public static int SECOND_BUTTON_1_X = SECOND_LABEL_X + SECOND_LABEL_WIDTH;
    public static int SECOND_BUTTON_1_Y = SECOND_LINE_START_Y;
    public static int SECOND_TEXT_WIDTH = 360;
    public static int SECOND_TEXT_HEIGHT = 80;
    public static int SECOND_TEXT_X = SECOND_BUTTON_1_X + SECOND_BUTTON_1_WIDTH;
    public static int SECOND_TEXT_Y = SECOND_LINE_START_Y;
    public static int SECOND_BUTTON_2_WIDTH = 80;
    public static int SECOND_BUTTON_2_HEIGHT = 80;
    public static int SECOND_BUTTON_2_X = SECOND_TEXT_X + SECOND_TEXT_WIDTH;
    public static int SECOND_BUTTON_2_Y = SECOND_LINE_START_Y;
    public static int THIRD_LINE_START_X = 0;
    public static int THIRD_LINE_START_Y = 300;
    public static int THIRD_BUTTON_WIDTH = 600;
    public static int THIRD_BUTTON_HEIGHT = 80;
    public static int THIRD_BUTTON_X = THIRD_LINE_START_X;
    public static int THIRD_BUTTON_Y = THIRD_LINE_START_Y;

    /// <summary>
    /// IDs of popups opened from tab4, in the order they were opened; "Top" closes the last one.
    /// </summary>
    List<int> popups = new List<int>();

    /// <summary>
    /// Ten slots, filled with empty strings in Start.
    /// </summary>
    string[] Tab4str = new string[10];
    int Tab4Type;
    /// <summary>
    /// Popup test page: an ID field, then buttons to open a test popup, close one by ID, or close
    /// the most recent.
    /// </summary>
    public void tab4()
    {
        GUILayout.BeginVertical();

        // int.TryParse sets popupId to 0 when the text is not an integer, so clearing the field
        // makes the ID 0.
        int.TryParse(GUILayout.TextField(popupId.ToString()), out popupId);


        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Show"))
        {
            if (UI.UIManager.inst != null)
            {
                // Keeps the ID returned by OpenPopup so "Hide" and "Top" can close it later.
                popups.Add(UI.UIManager.inst.OpenPopup("SingleButtonPopup",
                    new SingleButtonPopup.Parameter
                    {
                        description = "Test",
                        title = "Test"
                    }).ID);
            }
        }
        if (GUILayout.Button("Hide"))
        {
            // Only IDs this page opened and still lists can be closed, and each is removed from
            // the list before closing.
            if (UI.UIManager.inst != null && popups.Contains(popupId))
            {
                popups.Remove(popupId);
                UI.UIManager.inst.ClosePopup(popupId, null);
            }
        }
        if (GUILayout.Button("Top"))
        {
            if (UI.UIManager.inst != null && popups.Count > 0)
            {
                // Closes the most recently opened popup, then drops it from the end of the list.
                UI.UIManager.inst.ClosePopup(popups[popups.Count - 1], null);
                popups.RemoveAt(popups.Count - 1);
            }
        }
        if (GUILayout.Button("List"))
        {
            for (int i = 0; i < popups.Count; i++)
            {
            }
        }
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
    }

    /// <summary>
    /// Builds a text dump of a Hashtable, recursing into nested Hashtable and ArrayList values and
    /// skipping null values. Keys must be strings, or the foreach cast throws. Key order follows
    /// Hashtable enumeration. For {a:1, b:[2]} the output is " { a : 1, b :  [ 0 : 2 ],  }, ".
    /// </summary>
    public static string GetHashtableInfo(Hashtable hashtable)
    {
        string info = " { ";
        foreach (string key in hashtable.Keys)
        {
            if (hashtable[key] == null)
                continue;
            if (hashtable[key] is Hashtable)
                info += key + " : " + GetHashtableInfo(hashtable[key] as Hashtable);
            else if (hashtable[key] is ArrayList)
                info += key + " : " + GetArrayListInfo(hashtable[key] as ArrayList);
            else
                info += key + " : " + hashtable[key].ToString() + ", ";
        }
        info += " }, ";
        return info;
    }

    /// <summary>
    /// Prefixes each element with its index and recurses into nested collections. Null elements are
    /// skipped, so indices can show gaps, e.g. [x, null, y] lists 0 and 2.
    /// </summary>
    public static string GetArrayListInfo(ArrayList arraylist)
    {
        string info = " [ ";
        for (int index = 0; index < arraylist.Count; index++)
        {
            if (arraylist[index] == null)
                continue;
            if (arraylist[index] is Hashtable)
                info += index + " : " + GetHashtableInfo(arraylist[index] as Hashtable);
            else if (arraylist[index] is ArrayList)
                info += index + " : " + GetArrayListInfo(arraylist[index] as ArrayList);
            else
                info += index + " : " + arraylist[index].ToString();
        }
        info += " ], ";
        return info;
    }

    /// <summary>
    /// Builds empty equipment lists and scales the layout once. It does nothing when ConfigManager
    /// is not ready or initFinish is already set, so _FreshData is not reapplied after that.
    /// </summary>
    void InitEquipArea()
    {
        if (initFinish)
            return;
        if (ConfigManager.inst == null)
            return;
        _eqpType = new ArrayList();
        _eqpTypeIndex = 0;
        _eqps = new ArrayList();
        _eqpsIndex = new ArrayList();
        _FreshData();
        initFinish = true;
    }

    /// <summary>
    /// Requires _eqps[_eqpTypeIndex] to be an ArrayList and _eqpsIndex[_eqpTypeIndex] a boxed int
    /// within its range; anything else throws.
    /// </summary>
    EquipmentInfo GetCurEquipmentInfo()
    {
        return (EquipmentInfo)((ArrayList)_eqps[_eqpTypeIndex])[(int)_eqpsIndex[_eqpTypeIndex]];
    }

    private void addReource(CityManager.ResourceTypes inType, int inCount)
    {
        // The enum name lower-cased becomes the request type, e.g. SILVER → "silver".
        string strType = inType.ToString().ToLower();
        Hashtable Data = new Hashtable();
        Data["city_id"] = CityManager.inst.GetCityID();
        Data["type"] = strType;
        Data["value"] = inCount;
        RequestManager.inst.SendLoader("Debug:addResources", Data,
            null,
            true);
        // Runs directly after sending, with no callback passed, so the local event fires before
        // any server reply arrives.
        addResourceCallBack(inType, inCount);
    }

    /// <summary>
    /// Publishes the resource-added event with the same type and amount that were requested.
    /// </summary>
    public void addResourceCallBack(CityManager.ResourceTypes inType, int inCount)
    {
        GameEngine.Instance.events.Publish_onUseAddResourceItem(inType, inCount);
    }

    /// <summary>
    /// For each entry, builds a line of the form int i_name = GetIndex(header, "name"); into a
    /// local string.
    /// </summary>
    public static void printIndex(ArrayList arr)
    {
        string data = string.Empty;
        for (int i = 0; i < arr.Count; i++)
            data += "int i_" + arr[i] + " = GetIndex(header, \"" + arr[i] + "\");\n";



    }

    #region Log

    /// <summary>
    /// Scroll offset of the bundle-size view in tab1, kept across passes.
    /// </summary>
    private Vector2 _scrollPosition;

    /// <summary>
    /// Account ID typed on the account page, kept across passes.
    /// </summary>
    private string _accountId = string.Empty;

    private LogConsole _log;

    /// <summary>
    /// Adds a LogConsole to this GameObject, disabled, 800 wide and 400 high; Start calls this
    /// after uifunc is built.
    /// </summary>
    void SetupLogPage()
    {
        _log = this.gameObject.AddComponent<LogConsole>();
        _log.enabled = false;
        _log.width = debugMenuWidthConst;
        _log.height = 400;
    }


    void LogPageRenderer()
    {
    }

    /// <summary>
    /// Shows the current account and a field for a new ID. The button applies the change before
    /// requesting the restart.
    /// </summary>
    void AccountPageRenderer()
    {
        GUILayout.Label("Current Account:" + AccountManager.Instance.AccountId);
        GUILayout.BeginHorizontal();
        GUILayout.Label("Account Id:");
        _accountId = GUILayout.TextArea(_accountId);
        GUILayout.EndHorizontal();
        if (GUILayout.Button("Change And Restart"))
        {
            AccountManager.Instance.ChangeAccount(_accountId);
            GameEngine.Instance.RestartGame();
        }
    }

    #endregion
}
