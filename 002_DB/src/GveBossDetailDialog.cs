using UnityEngine;
using I2.Loc;
using UI;

/// <summary>
/// The bosses of a GvE camp, one at a time: its name, level and picture from the gve_boss table.
/// The previous and next buttons go through the camp's bosses; the rally button starts a GvE rally
/// against the boss shown.
/// </summary>
public class GveBossDetailDialog : Dialog
{
	public UILabel bossName;
	public UILabel bossLevel;
	public UITexture bossImage;
	public UIButton rallyButton;

	private TileData m_TileData;
	private GveCampData m_CampData;
	private int m_BossIndex;

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		Parameter param = orgParam as Parameter;
		if (param != null)
		{
			m_TileData = param.tileData;
			m_CampData = param.gveCampData;
			m_BossIndex = 0;
		}
		ShowBoss();
	}

	public override void OnHide(UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);
		BuilderFactory.Instance.Release(bossImage);
	}

	public void OnPrevBossPressed()
	{
		if (m_BossIndex > 0)
		{
			m_BossIndex--;
			ShowBoss();
		}
	}

	public void OnNextBossPressed()
	{
		if (m_CampData != null && m_BossIndex < m_CampData.bossIds.Count - 1)
		{
			m_BossIndex++;
			ShowBoss();
		}
	}

	public void OnRallyPressed()
	{
		UIManager.inst.OpenDlg("MarchAllocDlg_Dragon", new MarchAllocDlg.Parameter
		{
			marchType = MarchAllocDlg.MarchType.startGveRally,
			location = m_TileData.Location,
			isRally = true,
			bossIndex = m_BossIndex
		}, true, true, true);
	}

	/// <summary>
	/// A camp without bosses, or a boss missing from the table, shows no boss and cannot be rallied.
	/// </summary>
	private void ShowBoss()
	{
		ConfigGveBossData boss = null;
		if (m_CampData != null && m_BossIndex < m_CampData.bossIds.Count)
		{
			boss = ConfigManager.inst.DB_GveBoss.GetData(m_CampData.bossIds[m_BossIndex]);
		}
		rallyButton.isEnabled = boss != null;
		if (boss == null)
		{
			bossName.text = string.Empty;
			bossLevel.text = string.Empty;
			return;
		}
		bossName.text = ScriptLocalization.Get(boss.name);
		bossLevel.text = boss.boss_level.ToString();
		BuilderFactory.Instance.Build(bossImage, ConfigGveBossData.IMAGE_ROOT_PATH + boss.image);
	}

	public class Parameter : DialogParameter
	{
		public TileData tileData;
		public GveCampData gveCampData;
	}
}
