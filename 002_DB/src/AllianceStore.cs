/*
 * Alliance store dialog with two tabs: toggle 0 shows the honor panel and toggle 1 the fund panel,
 * and panels switch only when the selected index changes. Showing the dialog starts the item bag
 * time sync and hiding it stops the sync; leaving the alliance hides both panels, closes the
 * dialog and shows a toast.
 */
using UI;
using DB;
public class AllianceStore : Dialog
{
	public UILabel m_Honor;
	public UIToggle[] m_Toggles;
	public AllianceStoreHonorPanel m_HonorPanel;
	public AllianceStoreFundPanel m_FundPanel;
	private int m_SelectedIndex = -1;

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		ItemBag.Instance.StartSyncTime();
		// Reset to -1 so the next toggle change counts as new and opens the honor tab.
		m_SelectedIndex = -1;
		m_Toggles[0].Set(true);
		AllianceManager.Instance.onLeave += OnLeave;
	}
	
	private void OnLeave()
	{
		m_HonorPanel.Hide();
		m_FundPanel.Hide();
		UIManager.inst.CloseDlg();
        UIManager.inst.toast.Show("You left the alliance.");
    }

	public override void OnHide(UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);
		ClearData();
		ItemBag.Instance.StopSyncTime();
		AllianceManager.Instance.onLeave -= OnLeave;
	}
	
	public void OnToggleValueChanged()
	{
		int index = GetSelectedIndex();
		if(index != m_SelectedIndex)
		{
			m_SelectedIndex = index;
			if(m_SelectedIndex==0)
			{
				m_FundPanel.Hide();
				m_HonorPanel.Show();
			}
			else if(m_SelectedIndex==1)
			{
				m_HonorPanel.Hide();
				m_FundPanel.Show();
			}
		}
	}
	
	private int GetSelectedIndex()
	{
		for(int i = 0; i < m_Toggles.Length; i++)
		{
			if(m_Toggles[i].value)
			{
				return i;
			}
		}
		return -1;
	}

	private void ClearData()
	{
		m_HonorPanel.Hide();
		m_FundPanel.Hide();
	}
}
