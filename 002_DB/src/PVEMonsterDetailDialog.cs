using UnityEngine;
using I2.Loc;
using UI;

/// <summary>
/// The detail of the monster on a kingdom tile: its name, level and picture from the world
/// encounter table. The attack button sends a march against it.
/// </summary>
public class PVEMonsterDetailDialog : Dialog
{
	public UILabel monsterName;
	public UILabel monsterLevel;
	public UITexture monsterImage;

	private Coordinate m_Coordinate;

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		Parameter param = orgParam as Parameter;
		if (param != null)
		{
			m_Coordinate = param.coordinate;
		}
		TileData tile = PVPMapData.Instance.GetTileAt(m_Coordinate);
		WorldEncounterData encounter = tile != null ? ConfigManager.inst.DB_WorldEncount.GetData(tile.ResourceId) : null;
		if (encounter != null)
		{
			monsterName.text = ScriptLocalization.Get(encounter.Name);
			monsterLevel.text = encounter.level.ToString();
			BuilderFactory.Instance.Build(monsterImage, encounter.MonsterImage);
		}
	}

	public override void OnHide(UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);
		BuilderFactory.Instance.Release(monsterImage);
	}

	public void OnAttackBtnPressed()
	{
		UIManager.inst.OpenDlg("MarchAllocDlg_Dragon", new MarchAllocDlg.Parameter
		{
			marchType = MarchAllocDlg.MarchType.monsterAttack,
			location = m_Coordinate
		}, true, true, true);
	}

	public class Parameter : DialogParameter
	{
		public Coordinate coordinate;
	}
}
