using UI;

/// <summary>
/// The leader's customize page of the alliance (AllianceDlg's edit button): a collapsible section
/// for the alliance's language and one for its fortresses' names. A section that opens or closes
/// changes its height, so the table lays the sections out again.
/// </summary>
public class AllianceCustomizeDialog : Dialog
{
	public UITable m_Table;
	public UIScrollView m_ScrollView;
	public AllianceChangeLanguageHeader m_LanguageHeader;
	public AllianceChangeFortressHeader m_FortressHeader;

	public override void OnOpen(UIControler.UIParameter orgParam)
	{
		base.OnOpen(orgParam);
		m_LanguageHeader.onChanged += OnHeaderChanged;
		m_FortressHeader.onChanged += OnHeaderChanged;
		OnHeaderChanged();
	}

	public override void OnClose(UIControler.UIParameter orgParam)
	{
		base.OnClose(orgParam);
		m_LanguageHeader.onChanged -= OnHeaderChanged;
		m_FortressHeader.onChanged -= OnHeaderChanged;
	}

	private void OnHeaderChanged()
	{
		m_Table.Reposition();
		m_ScrollView.ResetPosition();
	}
}
