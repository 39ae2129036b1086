/*
 * Checks how many more reinforcement troops a target can take before the player sends any. Show
 * copies the caller's Data, reads the tile owner at the target location, and requests the
 * reinforce list for the target uid, or the tile owner when the uid is 0. OnReinforceDataFresh
 * reads capacity_info from a successful reply. With free room it shows a used/capacity bar and
 * enables the reinforce button. Otherwise it shows a warning, capacity full or no embassy, and
 * disables the button. Reinforce hides the panel and passes the free room to the caller's
 * callback. Replies that arrive while the object is disabled are dropped.
 */
using UnityEngine;
using System.Collections;
using System;
using Hashtable = System.Collections.Hashtable;
using NewHomeCity.DB;
using UI;


public class ReinforceAllocPopup : MonoBehaviour
{
	/// <summary>
	/// Copy moves every field into the popup's own instance, so later changes to the caller's
	/// object do not reach it. The callback delegate is the same reference.
	/// </summary>
	public class Data
	{
		public long targetUid = 0;
		public long tileOwnerId = 0;
		public long targetCityId = -1;

		public Coordinate targetLocation;
		public System.Action<int> OnPopupCallback;

		public void Copy(Data orgData)
		{
			this.targetUid = orgData.targetUid;
			this.tileOwnerId = orgData.tileOwnerId;
			this.targetCityId = orgData.targetCityId;
			this.targetLocation = orgData.targetLocation;
			this.OnPopupCallback = orgData.OnPopupCallback;
		}
	}
	
	[Serializable]
	public class Panel
	{
        public Transform reinforceContainer;
        public UIProgressBar reinforceProgress;
        public UILabel reinforceCount;
        public UILabel noEmbassyWarning;

        public UIButton BT_cancel;
        public UIButton BT_reinforce;
	}
	
	[SerializeField] 
	private Panel panel;

    private Data data = new Data();
    /// <summary>
    /// Set by OnDisable, so a reply arriving after the panel is hidden changes nothing.
    /// </summary>
    private bool isClose = false;
    /// <summary>
    /// Last computed free room; OnReinforceButtonClick passes it to the callback.
    /// </summary>
    private int leftReinforceCount = 0;
    private int totalCapacity = 0;

    public void OnEnable()
    {
        isClose = false;
    }

    public void OnDisable()
    {
        isClose = true;
    }
	
	public void Show(Data inData)
	{
		gameObject.SetActive(true);
        data.Copy(inData);

        // The tile owner is looked up again on each Show and set to 0 when the map has no tile
        // there.
        TileData tileData = PVPMapData.Instance.GetReferenceAt(data.targetLocation);
        if (null != tileData)
        {
            data.tileOwnerId = tileData.OwnerID;
        }
        else
        {
            data.tileOwnerId = 0;
        }

        Hashtable postData = new Hashtable();

        postData["uid"] = PlayerData.inst.uid;
        // A non-zero targetUid takes precedence. Only when it is 0 is the request sent for the
        // tile's owner.
        postData["opp_uid"] = data.targetUid != 0 ? data.targetUid : data.tileOwnerId;
        MessageHub.inst.GetPortByAction("PVP:getReinforceList").SendRequest(postData, OnReinforceDataFresh, true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
    }

    public void OnReinforceDataFresh(bool result, object orgData)
    {
        if (isClose)
        {
            return;
        }
        long allTroopCount = 0;
        // A failed reply leaves the panel as it was.
        if (result)
        {
            var data = orgData as Hashtable;
            totalCapacity = 0;

            if (data.ContainsKey("capacity_info"))
            {
                data = data["capacity_info"] as Hashtable;
                if(data != null)
                {
                    if (data.ContainsKey("troops_amount"))
                    {
                        // Values are parsed from their string form, so a number or a numeric
                        // string both work; any other text makes int.Parse throw.
                        allTroopCount = int.Parse(data["troops_amount"].ToString());
                    }
                    if (data.ContainsKey("capacity"))
                    {
                        // totalCapacity is reset for each successful reply, so a reply without
                        // capacity leaves it at 0.
                        totalCapacity = int.Parse(data["capacity"].ToString());
                    }
                }
            }
            // For example, capacity 1000 with 400 troops leaves 600. The label then reads 400/1000
            // and the bar shows 0.4, while 0 or less left shows the capacity-full warning.
            if(totalCapacity > 0)
            {
                leftReinforceCount = (int)(totalCapacity - allTroopCount);
                if (leftReinforceCount > 0)
                {
                    panel.reinforceContainer.gameObject.SetActive(true);
                    panel.noEmbassyWarning.gameObject.SetActive(false);
                    panel.BT_reinforce.isEnabled = true;
                    panel.reinforceCount.text = string.Format("{0}/{1}", Utils.ConvertNumberToNormalString(allTroopCount),
                                                                  Utils.ConvertNumberToNormalString(totalCapacity));
                    panel.reinforceProgress.value = allTroopCount*1.0f/totalCapacity;

                    if(leftReinforceCount == 0)
                    {
                        UIManager.inst.OpenPopup("SingleButtonPopup", new SingleButtonPopup.Parameter {
                            title = Utils.XLAT("id_uppercase_warning"),
                            description = "No space left *",
                            buttonClickEvent = () => {
                                UIManager.inst.CloseAllPopup();
                                UIManager.inst.BackToPreDlg();
                            },
                            closeButtonCallbackEvent = () => {
                                UIManager.inst.CloseAllPopup();
                                UIManager.inst.BackToPreDlg();
                            }
                        });
                    }
                }
                else
                {
                    panel.reinforceContainer.gameObject.SetActive(false);
                    panel.noEmbassyWarning.gameObject.SetActive(true);
                    panel.noEmbassyWarning.text = Utils.XLAT("embassy_reinforcement_capacity_full");
                    panel.BT_reinforce.isEnabled = false;
                }
            }
            else
            {
                // A capacity of 0, or one missing from the reply, is treated as the target having
                // no embassy.
                panel.reinforceContainer.gameObject.SetActive(false);
                panel.noEmbassyWarning.gameObject.SetActive(true);
                panel.noEmbassyWarning.text = Utils.XLAT("embassy_target_no_embassy");
                panel.BT_reinforce.isEnabled = false;
            }
        }
    }
	
	/// <summary>
	/// Cancel returns to the previous dialog rather than only hiding this panel.
	/// </summary>
	public void OnCancelReinforceButtonClick()
	{
        UIManager.inst.BackToPreDlg();
	}
	
	public void OnReinforceButtonClick()
	{
        // The panel hides before the callback runs, and the callback receives the free room
        // computed from the last reply.
        Hide();
        if (null != data.OnPopupCallback)
        {
            data.OnPopupCallback(leftReinforceCount);
        }
	}
	
    /// <summary>
    /// Unity calls Reset when the component is added or reset in the editor. It binds the panel
    /// fields to children at fixed paths and rewires both buttons' click handlers. A missing path
    /// makes Find return null and the binding throw.
    /// </summary>
    public void Reset()
    {
        GameObject template = null;
        template = transform.Find("ReinforceContainer").gameObject;
        this.panel.reinforceContainer = template.transform;

        template = transform.Find("ReinforceContainer/ProcessBar").gameObject;
        this.panel.reinforceProgress = template.GetComponent<UISlider>();

        template = transform.Find("ReinforceContainer/ProcessBar/RatioValue").gameObject;
        this.panel.reinforceCount = template.GetComponent<UILabel>();

        template = transform.Find("NoEmbassyWarning").gameObject;
        panel.noEmbassyWarning = template.GetComponent<UILabel>();

        template = transform.Find("CancelBtn").gameObject;
        this.panel.BT_cancel = template.GetComponent<UIButton>();
        this.panel.BT_cancel.onClick.Clear();
        this.panel.BT_cancel.onClick.Add(new EventDelegate(OnCancelReinforceButtonClick));

        template = transform.Find("ReinforceBtn").gameObject;
        this.panel.BT_reinforce = template.GetComponent<UIButton>();
        this.panel.BT_reinforce.onClick.Clear();
        this.panel.BT_reinforce.onClick.Add(new EventDelegate(OnReinforceButtonClick));
    }
}
