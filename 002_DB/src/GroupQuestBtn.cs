using UnityEngine;

/// <summary>
/// The HUD's button to the alliance's group quests: shown only while the player is in an
/// alliance, and kept so as the player joins or leaves one.
/// </summary>
public class GroupQuestBtn : MonoBehaviour
{
	public void Init()
	{
		AllianceManager.Instance.onJoin += Refresh;
		AllianceManager.Instance.onLeave += Refresh;
		Refresh();
	}

	private void Refresh()
	{
		gameObject.SetActive(PlayerData.inst.allianceId > 0);
	}

	public void Dispose()
	{
		AllianceManager.Instance.onJoin -= Refresh;
		AllianceManager.Instance.onLeave -= Refresh;
	}
}
