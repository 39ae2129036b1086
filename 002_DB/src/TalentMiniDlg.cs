using UnityEngine;
using UI;

/// <summary>
/// The HUD's small talent panel: closed at start, opened by the talent button, and leading on to
/// the full talent tree.
/// </summary>
public class TalentMiniDlg : MonoBehaviour
{
	public GameObject panel;

	public void Init()
	{
		panel.SetActive(false);
	}

	public void Show()
	{
		panel.SetActive(true);
	}

	public void OnClosePressed()
	{
		panel.SetActive(false);
	}

	public void OnTalentTreePressed()
	{
		panel.SetActive(false);
		UIManager.inst.OpenDlg("Talent/TalentTreeDlg", null, true, true, true);
	}
}
