/*
 * Holds small data classes for named sound items and queued commands, plus a lazily created,
 * scene-persistent GameDataManager. The manager holds tile size constants, scroll and building
 * lock flags, and a list of CmdAction entries appended by AddCommand. It also provides XLAT, which
 * translates codes through a table loaded on first use and keyed first by code and then by
 * mLocale.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SFXItem
{
	public string mName;
	public int mPriority;

	public SFXItem( string name, int priority )
	{
		mName = name;
		mPriority = priority;
	}
}

public class CmdAction
{
	public object data;
	/// <summary>
	/// Each new command starts with counter 1.
	/// </summary>
	public int counter = 1;
	public string key = string.Empty;

	public CmdAction( string _key, object _data )
	{
		data = _data;
		key = _key;
	}
}

public class GameDataManager : MonoBehaviour
{
	/// <summary>
	/// Full tile sizes are halved: 72/2 = 36 and 53.28/2 = 26.64, and the half-size constants below
	/// are 18 and 13.32.
	/// </summary>
	public const float TILE_WIDTH=72f/2;
	public const float TILE_HEIGHT=53.28f/2;
	
	public const float TILE_HWIDTH=36f/2;
	public const float TILE_HHEIGHT=26.64f/2;

	public Vector2 [] DEBUGWALL = new Vector2[6];

	public float XX;
	public float YY;
	public float WW;
	public float HH;

	bool _lockScrolling = false;
	bool _lockBuilding = false;
	public bool mButtonDown = false;
	public int mBuildingSerialOffset = 0;
	public bool bLoadFonts = true;
	public bool bLoadKingdomFonts = true;

	public string mLocale = "EN";
	public System.Collections.ArrayList mScriptCommands = new System.Collections.ArrayList();
	private Hashtable _xlatTable;

	// ----------------------------
	// Singleton pattern
	//
	private static GameDataManager _singleton;
	
	/// <summary>
	/// The first access builds a new GameObject named GameDataManager with this component and marks
	/// it to survive scene loads; _singleton is assigned only here.
	/// </summary>
	public static GameDataManager inst
	{ get {
		if (_singleton==null)
		{
			GameObject go=new GameObject();
			_singleton=go.AddComponent<GameDataManager>();
			_singleton.name="GameDataManager";
			DontDestroyOnLoad(go);
		}
		return _singleton;
	} }
	
    public static string VERSION = "1.0.67";

	public int currentDebugIndex = 0;
	public System.Collections.IEnumerator CRB;
	
    bool bStarted=false;
	void Start()
	{
		// The bStarted guard makes Start run its body once, whether it is reached through Activate
		// or through the engine's own call.
		if (bStarted)
			return;

		bStarted=true;
	}
	public void Activate()
	{
		Start();
	}
	public void AddCommand(string _key, object _data)
	{
		mScriptCommands.Add(new CmdAction(_key, _data));
	}


	public bool IsScrollLocked()
	{
		return _lockScrolling;
	}
	public void LockScrolling()
	{
		_lockScrolling = true;
	}
	public void UnlockScrolling()
	{
		_lockScrolling = false;
	}
	public bool IsBuildingLocked()
	{
		return _lockBuilding;
	}
	public void LockBuilding()
	{
		_lockBuilding = true;
	}
	public void UnlockBuilding()
	{
		_lockBuilding = false;
	}
    public bool mLock2 = false;
    public bool mTutorialLock = false;

    /// <summary>
    /// Returns an empty string for an empty code, the text for mLocale when both code and locale
    /// exist, "!!" plus the code when the code exists but lacks that locale, and the code unchanged
    /// when it is unknown; for example, with mLocale "EN" an unknown code "abc" returns "abc".
    /// </summary>
    public string XLAT(string code)
    {

        if (code.Length == 0) return string.Empty;

        if (_xlatTable == null)
        {
            // The Translations text asset is parsed once into a Hashtable and reused for every
            // later call.
            string jSonPretty = (AssetManager.Instance.HandyLoad("Translations", null) as TextAsset).text;  
            _xlatTable = Utils.Json2Object(jSonPretty, true) as Hashtable;
        }

        if (_xlatTable.ContainsKey(code))
        {
            Hashtable val = _xlatTable[code] as Hashtable;
            if (val.ContainsKey(mLocale))
                return val[mLocale].ToString();
            return "!!" + code;
        }

        return code;
    }

    public static void LogEvent(string eventName)
    {
    }
}
