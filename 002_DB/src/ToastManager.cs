/*
 * Queues toasts and shows them one at a time on the overlay camera. AddToast only buffers a block
 * in the per-frame queue. LateUpdate moves buffered blocks to the main list, sorted by priority
 * when more than one arrived that frame. Update creates the dialog for the front block from its
 * registered prefab and plays it. Once the dialog reports played, Update reuses it for a following
 * toast of the same type or destroys it, then drops the front block. A toast plays in its fast
 * form whenever another waits behind it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ToastArgs
{
    public ToastData data;

    public Dictionary<string, string> para;

    public ToastArgs(ToastData data, Dictionary<string, string> para)
    {
        this.data = data;
        this.para = para;
    }
}

public class ToastManager : MonoBehaviour {
	
	public const string BASIC_TOAST = "BASIC_TOAST";

    public const string LVLUP_TOAST = "LVLUP_TOAST";

    public const string WARN_TOAST = "WARN_TOAST";
	
	public enum Mode
	{
		Serial,
		Parallel
	}

    public class ToastBlock
    {
        public string toastType;
        public object args;

        private int _toastPriority;
        public int toastPriority { get { return _toastPriority; } set { _toastPriority = value; } }

        public ToastBlock(string type, object args)
        {
            toastType = type;
            this.args = args;
        }
    }

	
	/// <summary>
	/// Lets the caller change a block's priority after AddToast. This affects order only until the
	/// block is sorted in that frame's LateUpdate.
	/// </summary>
	public class ToastHandle
	{
        private ToastBlock myToast;

        public ToastHandle(ToastBlock t)
        {
            myToast = t;
        }

        public void SetPriority(int prio)
        {
            myToast.toastPriority = prio;
        }
	}
	
	/// <summary>
	/// _list holds blocks in play order, with the one showing at the front; _oneFrameSortQueue
	/// collects blocks added since the last LateUpdate.
	/// </summary>
	private LinkedList<ToastBlock> _list;
    private LinkedList<ToastBlock> _oneFrameSortQueue;
	private Dictionary<string, string> _template;

    private ToastDialog currentToast;

    private void SortAndAddQueuedToasts()
    {
        // OrderByDescending is stable, so blocks of equal priority keep the order they were added.
        var sortedList = _oneFrameSortQueue.OrderByDescending(t => t.toastPriority);
        foreach (var toastBlock in sortedList)
        {
            _list.AddLast(toastBlock);
            // unload current toast if a new higher prio one is queued
            if (_list.Count == 2 && currentToast != null)
            {
                currentToast.Interrupted();
            }
        }
        _oneFrameSortQueue.Clear();
    }

    
	private void LateUpdate ()
	{
        // A single block skips sorting and does not call Interrupted on the showing toast.
        if (_oneFrameSortQueue.Count == 1)
        {
            foreach (var node in _oneFrameSortQueue)
            {
                _list.AddLast(node);
            }
            _oneFrameSortQueue.Clear();
        } 
        else if (_oneFrameSortQueue.Count > 1)
        {
            SortAndAddQueuedToasts();
        }
	}
	
	private static ToastManager _instance = null;
	void Awake(){
		// A second instance logs an error and destroys its own object, keeping the first.
		if(_instance != null && _instance != this)
		{
			Debug.LogError ("There should be only one QueueDialogManager instance.");
			GameObject.Destroy(this.gameObject);
			return;
		}
		
		_instance = this;
		_list = new LinkedList<ToastBlock>();
        _template = new Dictionary<string, string>();

        _oneFrameSortQueue = new LinkedList<ToastBlock>();

        RegisterDialogTemplate(BASIC_TOAST, "Prefab/ToastPrefab/StandardToast");
        RegisterDialogTemplate(LVLUP_TOAST, "Prefab/ToastPrefab/LevelUpToast");
        RegisterDialogTemplate(WARN_TOAST, "Prefab/ToastPrefab/WarningToast");
	}
	
	/// <summary>
	/// Logs an error and returns null if no instance has woken yet.
	/// </summary>
	public static ToastManager Instance{
		get{
			if (_instance == null) {
				D.error ("QueueDialogManager haven't been created yet.");
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// Dictionary.Add throws ArgumentException if the type is already registered.
	/// </summary>
	public void RegisterDialogTemplate(string type, string preferbPath){
		_template.Add(type, preferbPath);;
	}

	private ToastDialog GetDialogTemplate(string type){
		string path = null;
		UnityEngine.Object prefab = null;
		ToastDialog dialog = null;
		
		// An unregistered type leaves path null, and the method returns null without loading
		// anything.
		_template.TryGetValue(type, out path);
		
		if (path != null) {
			prefab = AssetManager.Instance.HandyLoad (path, null);
			GameObject dialogInst = GameObject.Instantiate(prefab) as GameObject;
			dialog = dialogInst.GetComponent<ToastDialog>();
			if(null == dialog){
				Debug.LogWarning ("null inst!!!");
				return null;
			}
			
			// Setting the parent keeps the world transform and so can change the local scale; the
			// scale is reset to one after it.
			dialog.transform.parent = UI.UIManager.inst.ui2DOverlayCamera.transform;
			dialog.transform.localScale = Vector3.one;
		}
		
		return dialog;
	}
	
	public ToastHandle AddToast(string type, object args)
	{
        var t = new ToastBlock(type, args);
        _oneFrameSortQueue.AddLast(t);
        return new ToastHandle(t);
	}

    public ToastHandle AddBasicToast(string imagePath, string title, string content)
    {
        ToastArgs toastArgs = new ToastArgs(new ToastData() { icon = imagePath, title = title, content = content }, null);
        return AddToast(BASIC_TOAST, toastArgs);
    }

    /// <summary>
    /// args are key and value pairs for placeholders. AddBasicToast("id", "name", "x") gives {name:
    /// x}, while AddBasicToast("id", "name") is odd and returns null. A repeated key throws
    /// ArgumentException from Dictionary.Add.
    /// </summary>
    public ToastHandle AddBasicToast(string identifier, params string[] args)
    {
        if (args != null && (args.Length & 1) == 1)
        {
            Debug.LogError("Argument list must be even");
            return null;
        }

        var toastData = ConfigManager.inst.DB_Toast.GetData(identifier);
        if (toastData == null)
        {
            Debug.LogError("Failed to get toast identifier '" + identifier + "'");
            return null;
        }

        var paras = new Dictionary<string, string>();

        if (args != null)
        {
            for (int i = 0; i < args.Length; i += 2)
            {
                paras.Add(args[i], args[i+1]);
            }            
        }        

        ToastArgs toastArgs = new ToastArgs(toastData, paras);
        return AddToast(BASIC_TOAST, toastArgs);
    }

    public ToastHandle AddBasicToast(string identifier)
    {
        // The null binds to the params array itself, so no placeholders are added.
        return AddBasicToast(identifier, null);
    }

	/// <summary>
	/// Detaching before Destroy takes the dialog out of the UI hierarchy at once, since Destroy
	/// completes only at the end of the frame.
	/// </summary>
	private void UnloadCurToast()
	{
        currentToast.gameObject.SetActive(false);
        currentToast.transform.parent = null;
        GameObject.Destroy(currentToast.gameObject);
        currentToast = null;
	}
	
	// Update is called once per frame
	private void Update () {
        if (_list.Count == 0)
        {
            return;
        }
        
        if (null == currentToast)
        {
        	// If no dialog can be made for the front block, Update returns without removing it,
        	// and the same block is tried again next frame.
        	currentToast = GetDialogTemplate(_list.First.Value.toastType);
        	if (null != currentToast)
        	{
                currentToast.Init();
        		currentToast.SeedData(_list.First.Value.args);
        	}
        	else
        	{
        		return;
        	}
        }
        if (null != currentToast)
        {
            if(!currentToast.isplaying && !currentToast.played)
            {
                // FastPlay is chosen when another block waits, so a backlog is worked through with
                // shorter holds.
                if (_list.Count > 1)
                {
                    currentToast.FastPlay();
                }
                else
                {
                    currentToast.Play();
                }
            }
            
            if (currentToast.isplaying)
            {
                return;
            }
            if(!currentToast.isplaying && currentToast.played)
            { 
                // When the next block has the same type, the dialog is reset and seeded with that
                // block's args, so no new prefab is instantiated. The next frame finds it unplayed
                // and plays it.
                bool sameToast = _list.Count > 1 && _list.First.Next.Value.toastType == _list.First.Value.toastType;
                if (sameToast)
                {
                    currentToast.Init();
                    currentToast.SeedData(_list.First.Next.Value.args);
                }
                else
                {
                    UnloadCurToast();
                }
                // Removed after the reuse check, because that check reads the block behind the
                // front.
                _list.RemoveFirst();
            }
        }
	}
}
