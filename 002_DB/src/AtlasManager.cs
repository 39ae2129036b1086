using UnityEngine;
using UI;

/// <summary>
/// A single shared holder for the atlases, with inst set in Awake. Reading it before any Awake has
/// run gives null.
/// </summary>
public class AtlasManager: MonoBehaviour{

	public UIAtlas atlasCommon;
	public UIAtlas atlasBasicGui;
	public UIAtlas atlasGemIcons;
	public UIAtlas atlasPVETiles;
	public UIAtlas atlasGUI_2;

	private static AtlasManager _inst;
	public static AtlasManager inst
	{
		get
		{
			return _inst;
		}
	}

	void Awake ()
	{
		_inst = this;
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}
}
