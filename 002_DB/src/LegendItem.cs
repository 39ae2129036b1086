using UnityEngine;
using DB;

/// <summary>
/// One of the player's legends (heroes): portrait and name in its content, level and power in its
/// info part. SetData shows the content; HideInfo and HideContent hide the parts, and Clear releases
/// the portrait and empties the labels so the item can be reused.
/// </summary>
public class LegendItem : MonoBehaviour
{
	public GameObject content;
	public GameObject info;
	public UITexture portrait;
	public UILabel nameLabel;
	public UILabel levelLabel;
	public UILabel powerLabel;

	/// <summary>
	/// legendId is the id of the player's legend record (the legend DB's key). A legend the player does not have, or one
	/// missing from the config, leaves the item as it was.
	/// </summary>
	public void SetData(long legendId)
	{
		LegendData data;
		DBManager.inst.DB_Legend.Datas.TryGetValue(legendId, out data);
		LegendInfo legendInfo = data == null ? null : ConfigManager.inst.DB_Legend.GetLegendInfo(data.LegendID);
		if (legendInfo == null)
		{
			return;
		}
		NGUITools.SetActive(content, true);
		BuilderFactory.Instance.HandyBuild(portrait, legendInfo.Icon, null, true);
		nameLabel.text = legendInfo.Loc_Name;
		levelLabel.text = "Lv." + data.Level;
		powerLabel.text = data.Power.ToString();
	}

	public void HideInfo()
	{
		NGUITools.SetActive(info, false);
	}

	public void HideContent()
	{
		NGUITools.SetActive(content, false);
	}

	public void Clear()
	{
		BuilderFactory.Instance.Release(portrait);
		nameLabel.text = string.Empty;
		levelLabel.text = string.Empty;
		powerLabel.text = string.Empty;
	}
}
