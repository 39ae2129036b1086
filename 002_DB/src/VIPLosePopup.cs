/*
 * Popup listing the positive effects of the player's VIP level, which is derived from their VIP
 * points. Its buttons either dismiss it or open the VIP dialog. Button handlers are added in
 * OnShow and cleared in OnHide.
 */
using UnityEngine;
using DB;
using UI;

public class VIPLosePopup : Popup
{
	public UIGrid entriesGrid;
	public VIPEntryRender templateBright;

	public UIButton notNowBtn;
	public UIButton activeBtn;
	public UILabel levelLabe;
	
	private VIP_Level_Info levelInfo;


	public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
		AddEvtListener();
		UserData user = DBManager.inst.DB_User.Get(PlayerData.inst.uid);
		// The level info is chosen from the user's current VIP point total, cast to int.
		this.levelInfo = ConfigManager.inst.DB_VIP_Level.VIPInfoForPoints((int)user.vipPoint);
		UpdateUI();

    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        RemoveEvtListener();
        base.OnHide(orgParam);
    }
    
    public void OnCloseBtnClose()
    {
       UIManager.inst.ClosePopup(ID, null);
    }

	private void AddEvtListener()
    {
        notNowBtn.onClick.Add(new EventDelegate(OnNotNowClicked));
        activeBtn.onClick.Add(new EventDelegate(OnActiveBtnClicked));
    }
    
    private void RemoveEvtListener()
    {
        // Clear removes every delegate on each button, not only the ones AddEvtListener added.
        notNowBtn.onClick.Clear();
        activeBtn.onClick.Clear();
    }
	
	public void UpdateUI()
    {
		levelLabe.text = levelInfo.Level.ToString();
		
		for (int i = 0; i < levelInfo.Effects.Count; i++)
        {
			Effect effect = levelInfo.Effects[i];
			// Effects with a zero or negative modifier get no row.
			if(effect.Modifier > 0 )
			{
				Effect curEffect = levelInfo.Effects[i];
				if (curEffect.Modifier > 0)
				{
					// Each row is cloned from templateBright and activated explicitly, then shown
					// with its increase marker on.
					GameObject entryObject = NGUITools.AddChild(entriesGrid.gameObject, templateBright.gameObject);
	                entryObject.SetActive(true);
	                entryObject.GetComponent<VIPEntryRender>().Init(curEffect, true);
            	}
			}
        } 

		// Asks the grid to lay out the new rows on its next update.
		entriesGrid.repositionNow = true;
    }


    void ClearGrid()
    {
        UIUtils.CleanGrid(entriesGrid);
    }


	private void OnNotNowClicked()
    {
        UIManager.inst.ClosePopup(ID, null);
    }
	
	private void OnActiveBtnClicked()
    {
        
		// Every popup is closed before the VIP dialog opens, so none stays above it.
		UIManager.inst.CloseAllPopup(null);
		UIManager.inst.OpenDlg("VIP/VipBaseDlg", null, true, true, true);
    }
}
