/*
 * Shows one build-queue slot: a progress bar, a time label, a status label and a building picture
 * for the job it tracks. StartJob binds a job handle, draws the building icon and subscribes to
 * the once-per-second tick and to job removal. Each tick redraws the bar, and removal of the
 * matching job runs Finish, which clears the labels, unsubscribes and returns to IDLE. The state
 * field drives the Animator's integer "State" parameter and what a click does: open the quest tip
 * when idle, use a free speedup when free, or centre the city camera on the building when busy.
 */
using UnityEngine;
using System.Collections;
using UI;

public class BuildQueueIcon : MonoBehaviour
{
    public enum BuildQueueIconType
    {
        NORMAL = 0,
        ADDITION,
    }

    public enum State
    {
        NONE = 0,
        IDLE,
        BUSY,
        FREE            // Only for additional queue
    }

    /// <summary>
    /// Starts as IDLE, so the first OnEnable puts the Animator into the idle state.
    /// </summary>
    protected State state = State.IDLE;
    public UI2DSprite progress;
    public UILabel content;
    public UILabel time;
    public GameObject buildingIconParent;

    public BuildQueueIconType type;
  
    protected JobHandle jobHandle;
    protected Animator anim;
    protected QuestTipDlg questTipDlg;
    
    void Awake()
    {
        anim = GetComponent<Animator>();
    }

    void OnEnable()
    {
        // Sends the stored state to the Animator again each time the component is enabled, so the
        // animation follows the field after the object is reactivated.
        ChangeState(state);
    }

    public virtual void Init()
    {
        time.text = content.text = string.Empty;
        progress.gameObject.SetActive(false);

        ChangeState(State.IDLE);
    }

    /// <summary>
    /// Keeps the field and the Animator parameter in step; the Animator receives the enum's integer
    /// value, so BUSY is sent as 2 and FREE as 3.
    /// </summary>
    protected void ChangeState(State target)
    {
        state = target;
        anim.SetInteger("State", (int)state);
    }

    void LaterCall()
    {
        if (enabled)
        {
            anim.SetInteger("State", (int)state);
        }
    }

    public void Dispose()
    {
        Oscillator.Instance.secondEvent -= OnSecond;
        JobManager.Instance.OnJobRemove -= OnJobRemove;
    }

    public IEnumerator StartJob(JobHandle jobHandle)
    {
        // Waits until the end of the current frame, so binding the job and the first redraw happen
        // after this frame has rendered.
        yield return new WaitForEndOfFrame();

        ChangeState(State.BUSY);
        this.jobHandle = jobHandle;

        UpdateUI(jobHandle);

        AddBuildIcon();

        // Each call adds one subscription to each event, and Finish or Dispose removes one, so
        // every StartJob must be paired with one of them.
        JobManager.Instance.OnJobRemove += OnJobRemove;
        Oscillator.Instance.secondEvent += OnSecond;
    }

    void AddBuildIcon()
    {
        if (jobHandle.Data != null)
        {
            Hashtable table = jobHandle.Data as Hashtable;
            // Expects "building_id" in the data as text that long.Parse accepts; the building's
            // type and level then select its config row.
            string id = table["building_id"].ToString();
            CityManager.BuildingItem buildingItem = CityManager.inst.GetBuildingFromID(long.Parse(id));
            BuildingInfo info = ConfigManager.inst.DB_Building.GetData(buildingItem.mType, buildingItem.mLevel);
            // An image path of "farm" gives "Prefab/UI/BuildingPrefab/ui_farm_l1".
            string imagePath = "Prefab/UI/BuildingPrefab/ui_" + info.Building_ImagePath + "_l1";
            GameObject buildingObj = AssetManager.Instance.HandyLoad(imagePath, null) as GameObject;
            if (buildingObj != null)
            {
                // Destroy is deferred to the end of the frame, so children keep their indices
                // during this loop and every old icon goes before the new one is added.
                for (int i = 0; i < buildingIconParent.transform.childCount; i++)
                {
                    Destroy(buildingIconParent.transform.GetChild(i).gameObject);
                }
                
                GameObject go = NGUITools.AddChild(buildingIconParent, buildingObj);
                go.transform.localScale = Vector3.one * 0.5f;
            }
        }
    }

    void OnJobRemove(long jobID)
    {
        // The event fires for every removed job; only the job this icon holds ends it.
        if (jobHandle != null && jobID == jobHandle.GetJobID())
        {
            Finish();
        }
    }

    void OnSecond(int timestamp)
    {
        UpdateUI(jobHandle);
    }

    public virtual void UpdateUI(JobHandle jobHandle)
    {
        progress.gameObject.SetActive(true);
        // The bar shows the elapsed fraction: 30 seconds left of 120 gives 1 - 30/120 = 0.75.
        progress.fillAmount = 1.0f - (float)jobHandle.LeftTime() / jobHandle.Duration();
        // A real or true job whose remaining time is within the free speedup time switches the
        // slot to FREE, so a click uses the free speedup.
        if ((jobHandle.IsRealJob || jobHandle.IsTrueJob) &&
            jobHandle.LeftTime() <= CityManager.inst.GetFreeSpeedUpTime())
        {
            // Sets the field directly rather than through ChangeState, so the Animator parameter
            // does not change here; OnClick reads the field.
            state = State.FREE;
            content.text = Utils.XLAT("id_uppercase_free");
            progress.color = new Color(0.45490196f, 0.36862746f, 1);
        }
        else
        {
            content.text = string.Empty;
            progress.color = new Color(0, 0.3529412f, 0.4627451f);
        }
            
        // A negative remaining time leaves the previous time text in place.
        if (jobHandle.LeftTime() >= 0)
        {
            time.text = Utils.FormatTime(jobHandle.LeftTime(), false);
        }
    }

    public virtual void Finish()
    {
        time.text = content.text = string.Empty;
        progress.gameObject.SetActive(false);

        Oscillator.Instance.secondEvent -= OnSecond;
        JobManager.Instance.OnJobRemove -= OnJobRemove;

        ChangeState(State.IDLE);
    }

    public virtual void OnClick()
    {
        if(state == State.IDLE)
        {
			// The dialog is searched for once and cached; if none exists the click does nothing.
			if (questTipDlg == null) {
				questTipDlg = FindObjectOfType<QuestTipDlg>();
			}
			
            if(questTipDlg != null) {
                questTipDlg.OnClickHandler();
            }
        }
        else if(state == State.FREE)
        {
            // The handle's id is the default; when the focused building has a timer bar, the id
            // returned by its FreeEndBuild is used instead, and 0 ends the click without using the
            // speedup.
            long jobID = jobHandle.GetJobID();
            BuildingController build = FocusBuilding();
            if (null != build)
            {
                CityTimerbar ct = build.GetComponentInChildren<CityTimerbar>();
                if (null != ct)
                {
                    jobID = ct.FreeEndBuild();
                }
            }

            if (jobID == 0)
            {
                return;
            }

            ItemBag.Instance.UseFreeSpeedup(jobID, null);
        }
        else if(state == State.BUSY)
        {
            FocusBuilding();
        }
    }

    /// <summary>
    /// Returns the controller after centring the camera on it, or null when the handle, its
    /// Hashtable data, the "building_id" key, the building item or its controller is missing; only
    /// the missing key and a null handle or data log an error.
    /// </summary>
    protected BuildingController FocusBuilding()
    {
        if (jobHandle != null && jobHandle.Data != null)
        {
            Hashtable table = jobHandle.Data as Hashtable;

            if (table != null)
            {
                if (table.ContainsKey("building_id"))
                {
                    string id = table["building_id"].ToString();
                    CityManager.BuildingItem buildingItem = CityManager.inst.GetBuildingFromID(long.Parse(id));

                    if (buildingItem != null)
                    {
                        BuildingController controller = CitadelSystem.inst.GetBuildControllerFromBuildingItem(buildingItem);
                        if (controller != null)
                        {
                            UIManager.inst.cityCamera.FocusTarget(controller.transform, CityCamera.FocusMode.Center);
                            return controller;
                        }
                    }
                }
                else
                {
                    D.error("jobhanle doesn't have building_id in data");
                }
            }
        }
        else
        {
            D.error("jobhandle or jobhandle's data is null");
        }

        return null;
    }
}
