/*
 * Compact hero widget showing a portrait, the level, experience progress and a spirit bar, plus an
 * experience effect. Hero and user data change events only set a flag, and Update turns that flag
 * into at most one Refresh per frame; the spirit bar is recomputed every frame. PlayAnimation
 * starts the sprite animation and effect, and Update hides the animation once it stops playing.
 */
using System;
using Data;
using DB;
using UI;
using UnityEngine;

public class HeroMiniDlg : MonoBehaviour
{
	public UITexture heroPortrait;
	public UILabel level;
	public UISlider expProgress;
	public UISlider vitProgress;

	public UISpriteAnimation animation;
	public Transform effectroot;

	public SpiritDecreaseController spiritController;

	private bool m_Play;

	private bool m_Refresh;

	// Use this for initialization
	void Start()
	{
		m_Refresh = true;
		NGUITools.SetActive(animation.gameObject, false);
	}

	void OnEnable()
	{
		m_Refresh = true;
		DBManager.inst.DB_hero.onDataChanged += OnHeroInfoChanged;
		DBManager.inst.DB_User.onDataChanged += OnUserDataChanged;
	}

	void OnDisable()
	{
		// Handlers are removed and the animation hidden only while the engine is available, ready
		// and not shutting down; otherwise nothing is done.
		if (GameEngine.IsAvailable && !GameEngine.IsShuttingDown && GameEngine.IsReady())
		{
			DBManager.inst.DB_hero.onDataChanged -= OnHeroInfoChanged;
			DBManager.inst.DB_User.onDataChanged -= OnUserDataChanged;
			NGUITools.SetActive(animation.gameObject, false);
		}
	}

	public void PlayAnimation()
	{
		NGUITools.SetActive(animation.gameObject, true);
		animation.ResetToBeginning();
		animation.Play();
		m_Play = true;
		VfxManager.Instance.CreateAndPlay("Prefab/VFX/fx_EXP", transform);
	}

	private void Refresh()
	{
		DB.HeroData h = PlayerData.inst.heroData;
		if (h != null)
		{
			level.text = h.level.ToString();
			// Progress is 0 at level 0, when the table's max level is 0, or at the max level, so
			// the next-level lookup happens only below the top. Otherwise progress runs from this
			// level's requirement to the next: xp 150 with requirements 100 and 300 gives 0.25.
			if (h.level == 0 || ConfigManager.inst.DB_Hero_Point.MaxLevel == 0 || h.level == ConfigManager.inst.DB_Hero_Point.MaxLevel)
			{
				expProgress.value = 0.0f;
			}
			else
			{
				int cur = ConfigManager.inst.DB_Hero_Point[h.level].ExperienceRequired;
				int max = ConfigManager.inst.DB_Hero_Point[h.level + 1].ExperienceRequired;
				expProgress.value = (h.xp - (float)cur) / (float)(max - cur);
			}
		}

		BuilderFactory.Instance.Build(heroPortrait, PlayerData.inst.userData.PortraitIconPath);
		UpdateSpiritSlider();
	}

	void Update()
	{
		if (m_Play && !animation.isPlaying)
		{
			m_Play = false;
			NGUITools.SetActive(animation.gameObject, false);
		}
		UpdateSpiritSlider();
		if (m_Refresh)
		{
			m_Refresh = false;
			Refresh();
		}
	}

	private void OnHeroInfoChanged(long id)
	{
		// Only changes for the local player's id trigger a refresh.
		if (PlayerData.inst.uid == id)
			m_Refresh = true;
	}

	private void OnUserDataChanged(long id)
	{
		if (PlayerData.inst.uid == id)
			m_Refresh = true;
	}

	private void UpdateSpiritSlider()
	{
		try
		{
			DB.HeroData h = PlayerData.inst.heroData;
			// Max spirit defaults to 100 when the "spirit_max" config entry is missing, so 45
			// spirit fills 0.45 of the bar. Any exception, such as missing hero data, is caught
			// and leaves the bar unchanged.
			int maxSpirit = 100;
			GameConfigInfo cutRate = ConfigManager.inst.DB_GameConfig.GetData("spirit_max");
			if (cutRate != null)
				maxSpirit = cutRate.ValueInt;
			vitProgress.value = (float)h.spirit / maxSpirit;
		}
		catch (Exception)
		{
		}
	}
}
