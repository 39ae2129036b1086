using UnityEngine;
using System.Collections.Generic;
using UI;
using DB;

/// <summary>
/// The embassy's reinforcements: a row a march that stands in the city reinforcing it, with its owner,
/// troop count and a button that sends the troops home (MarchSystem.SendTroopHome), each followed by a
/// row a troop type.
/// </summary>
public class EmbassyDlg : Dialog
{
	public UIGrid grid;
	public GameObject marchTemplate;
	public EmbassySlotBarDetail slotTemplate;
	public UILabel emptyLabel;

	List<GameObject> rows = new List<GameObject>();

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		// Only the reinforcements that have arrived stand in the embassy; those on their way do not.
		List<MarchData> marches = DBManager.inst.DB_March.GetReinforceByUid(PlayerData.inst.uid).FindAll(march => march.state == MarchData.MarchState.reinforcing);
		foreach (MarchData march in marches)
		{
			GameObject header = AddRow(marchTemplate);
			UserData owner = DBManager.inst.DB_User.Get(march.ownerUid);
			header.transform.Find("ownerLabel").GetComponent<UILabel>().text = owner != null ? owner.userName : march.ownerUid.ToString();
			header.transform.Find("countLabel").GetComponent<UILabel>().text = Utils.FormatThousands(march.troopsInfo.totalCount.ToString());
			long ownerUid = march.ownerUid;
			header.transform.Find("sendBackBtn").GetComponent<UIButton>().onClick.Add(new EventDelegate(() => GameEngine.Instance.marchSystem.SendTroopHome(ownerUid)));
			foreach (KeyValuePair<string, PVE.Unit> troop in march.troopsInfo.troops)
			{
				AddRow(slotTemplate.gameObject).GetComponent<EmbassySlotBarDetail>().Setup(troop.Key, troop.Value.Count);
			}
		}
		emptyLabel.gameObject.SetActive(marches.Count == 0);
		grid.Reposition();
	}

	public override void OnHide(UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);
		foreach (GameObject row in rows)
		{
			Destroy(row);
		}
		rows.Clear();
	}

	GameObject AddRow(GameObject template)
	{
		GameObject row = NGUITools.AddChild(grid.gameObject, template);
		row.SetActive(true);
		rows.Add(row);
		return row;
	}
}
