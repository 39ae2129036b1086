/*
 * Popup that shows one dragon skill group: its current and next level, the level and point costs
 * of the next upgrade, and the power reward, with upgrade, reset and buy-points buttons. OnShow
 * stores the Parameter and calls Init, which draws once and attaches button handlers. OnClose
 * detaches them and releases the textures. Every refresh goes through UpdatUI, which first reruns
 * InitData to recompute the level infos and the confirm flags. DrawRequire and ConfigBtns then
 * read those flags, so they must not run before InitData. The refresh runs after item use and
 * after a successful upgrade.
 */
using UnityEngine;
using UI;

public class DragonSkillUpgradePopup : Popup
{
	private const string RESET_SINGLE_SHOP_ID = "shopitem_dragon_skill_reset_single";
	private const string RESET_VFX_PATH = "Prefab/VFX/fx_dragon_xidian_02";

	public UILabel desLabel;
	public UILabel titleLabe;
	public UITexture iconTexture;
	public UILabel levelLabel;

	public DragonSkillRequire item0;
	public DragonSkillRequire item1;
	public DragonSkillRequire item2;

	public DragonSkillReward reward0;

	public UIButton resetSkillBtn;
	public UIButton upgradeBtn;
	public UIButton getMoreLightPointBtn;
	public UIButton getMoreDarkPointBtn;

	public UILabel nameLabel0;
	public UILabel nameLabel1;

	public UILabel valueLable0;
	public UILabel valueLabel1;

	public GameObject bonus;

	public UILabel levelFullLabel;
	public GameObject fullGameobject;

	public GameObject unlockGameobject;
	public UILabel unlockMessage; 

	public ParticleSystem vfx;

	public IVfx currentScreenVfx;

	public UITable contentTable;

	Parameter parameter;
	int dragonSkillGroupID;

	/// <summary>
	/// nextMainInfo is only assigned while the group is below its top level; at the top level it
	/// keeps any earlier value.
	/// </summary>
	private ConfigDragonSkillMainInfo nextMainInfo;
	private ConfigDragonSkillMainInfo currentMainInfo;
	private ConfigDragonSkillMainInfo disPlayingMainInfo;

	private ConfigDragonSkillGroupInfo skillGroupInfo;

	private DragonController controller;
	private DB.DragonData myDragon;

	/// <summary>
	/// The confirm flags are computed in InitData and shared by DrawRequire and ConfigBtns; at the
	/// top level only levelConfirm is reassigned.
	/// </summary>
	private bool levelConfirm;
	private bool darkPointConfirm;
	private bool lightPoitnConfirm;

	private bool isTopLevelofGroup;
	private int itemsAvailable;
	private int topLevelOfGroup;

	public class Parameter : Popup.PopupParameter
	{
		public int dragonSkillGroupID;
	}

	public void OnCloseButtonClick()
	{
		UIManager.inst.ClosePopup(ID);
	}

	/// <summary>
	/// Both get-more handlers open the item use popup for a small light or dark point shop item.
	/// Its callback refreshes this popup so the new point totals are re-checked.
	/// </summary>
	public void OnGetMoreLightPointClick()
	{
		ShopStaticInfo staticInfo = ConfigManager.inst.DB_Shop.GetShopData("shopitem_dragon_light_small");
		ItemUseOrBuyPopup.Parameter param = new ItemUseOrBuyPopup.Parameter();
		param.shop_id = staticInfo.internalId;
		param.type = ItemUseOrBuyPopup.Parameter.Type.UseItem;
		param.onUseOrBuyCallBack = useItemCallBack;
		UIManager.inst.OpenPopup("ItemUseOrBuyPopup", param);
	}

	public void OnGetMoreDarkPointClick()
	{
		ShopStaticInfo staticInfo = ConfigManager.inst.DB_Shop.GetShopData("shopitem_dragon_dark_small");
		ItemUseOrBuyPopup.Parameter param = new ItemUseOrBuyPopup.Parameter();
		param.shop_id = staticInfo.internalId;
		param.type = ItemUseOrBuyPopup.Parameter.Type.UseItem;
		param.onUseOrBuyCallBack = useItemCallBack;
		UIManager.inst.OpenPopup("ItemUseOrBuyPopup", param);
	}

	/// <summary>
	/// The success flag is not checked; the whole UI is redrawn either way.
	/// </summary>
	void useItemCallBack(bool success, object data)
	{
		UpdatUI();
	}

	void Init()
	{
		UpdatUI();
		AddEventListener();
	}

    /// <summary>
    /// Clears every delegate on the four buttons, not only those added in Init, then frees all
    /// textures this popup built.
    /// </summary>
    void Dispose()
    {
		RemoveEventListener();

		BuilderFactory.Instance.Release(iconTexture);
		BuilderFactory.Instance.Release(item0.iconTexture);
		BuilderFactory.Instance.Release(item1.iconTexture);
		BuilderFactory.Instance.Release(item2.iconTexture);
		BuilderFactory.Instance.Release(reward0.iconTextrue);
    }

    void InitData()
	{
		myDragon = PlayerData.inst.dragonData;
		controller = PlayerData.inst.dragonController;
		dragonSkillGroupID = parameter.dragonSkillGroupID;

		// Example: a top level of 3 out of 5 gives current level 3 and next level 4, and the label
		// shows 4. A top level of 0 shows level 1 config as current, because level 0 has no entry
		// looked up, and the next level is 1.
		int topLevel = controller.GetTopLevelofGroup(dragonSkillGroupID);
		int totalLevel = controller.GetTotalLevelofGroup(dragonSkillGroupID);
		topLevelOfGroup = topLevel;
		isTopLevelofGroup = topLevel >= totalLevel;

		if (!isTopLevelofGroup)
		{
			if (topLevel == 0)
			{
				currentMainInfo = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfoofGrounpofLevel(dragonSkillGroupID, 1);
			}
			else
			{
				currentMainInfo = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfoofGrounpofLevel(dragonSkillGroupID, topLevel);
			}

			nextMainInfo = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfoofGrounpofLevel(dragonSkillGroupID, topLevel + 1);

			// Raw light and dark costs pass through the benefit calculator, so the displayed and
			// checked cost can differ from the config value.
			int lightCost = ConfigManager.inst.DB_BenefitCalc.GetFinalData(nextMainInfo.light, "calc_dragon_light_cost");
			int drakCost = ConfigManager.inst.DB_BenefitCalc.GetFinalData(nextMainInfo.dark, "calc_dragon_dark_cost");

			// Each check passes when the cost is at most what the dragon has, so equal values
			// count as met.
			levelConfirm = nextMainInfo.req_dragon_level <= myDragon.Level;
			lightPoitnConfirm = lightCost <= myDragon.LightPoint;
			darkPointConfirm = drakCost <= myDragon.DarkPoint;


			levelLabel.text = nextMainInfo.level.ToString();

		}
		else
		{

			currentMainInfo = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfoofGrounpofLevel(dragonSkillGroupID, topLevel);
			levelLabel.text = currentMainInfo.level.ToString();

			// At the top level there is no next level to check, and the upgrade button is disabled
			// through isTopLevelofGroup instead.
			levelConfirm = true;

		}

		skillGroupInfo = ConfigManager.inst.DB_ConifgDragonSkillGroup.GetDragonSkillGroupInfo(dragonSkillGroupID);

	}

	/// <summary>
	/// Order matters: InitData must run before drawing because the draw methods read the infos and
	/// flags it sets. Requirements and reward are skipped at the top level, where nextMainInfo is
	/// not refreshed.
	/// </summary>
	void UpdatUI()
	{
		InitData();

		DrawLabel();
		if (!isTopLevelofGroup)
		{
			DrawRequire();
			DrawReward();
		}

		ConfigBtns();

		contentTable.Reposition();
	}

	void DrawLabel()
	{
		titleLabe.text =Utils.XLAT(skillGroupInfo.localization_name);
		desLabel.text = Utils.XLAT(skillGroupInfo.localization_description);
		BuilderFactory.Instance.HandyBuild(iconTexture, skillGroupInfo.IconPath, null);


		// At the top level, only the first benefit pair of the current level is shown, under a
		// literal "Total Bonus:" caption, and the second name and value pair is hidden.
		if (isTopLevelofGroup)
		{
			bonus.SetActive(false);
			fullGameobject.SetActive(true);
			levelFullLabel.text = Utils.XLAT("dragon_skill_upgrade_max_level_description");
			nameLabel0.text = "Total Bonus:";
			if (currentMainInfo.benefit.GetBenefitsPairs().Count > 0)
			{
				var benefits = currentMainInfo.benefit.GetBenefitsPairs();
				var key = benefits[0].internalID;
				var value = benefits[0].value;

				var property = ConfigManager.inst.DB_Properties[key];
				SetBonus(value, property, valueLable0);

			}
			else
			{
				valueLable0.gameObject.SetActive(false);
			}

			nameLabel1.gameObject.SetActive(false);
			valueLabel1.gameObject.SetActive(false);
		}
		else
		{
			nameLabel1.gameObject.SetActive(true);
			valueLabel1.gameObject.SetActive(true);
			fullGameobject.SetActive(false);
			// Below the top level, the first benefit pair of the current and next level fill the
			// two value labels. The next level's pair is read whenever the current level has any.
			if (currentMainInfo.benefit.GetBenefitsPairs().Count > 0)
			{
				var benefits = currentMainInfo.benefit.GetBenefitsPairs();
				var key = benefits[0].internalID;
				var value = benefits[0].value;
				var property = ConfigManager.inst.DB_Properties[key];
				SetBonus(value, property, valueLable0);

				var benefitsNext = nextMainInfo.benefit.GetBenefitsPairs();
				var keyNext = benefitsNext[0].internalID;
				var valueNext = benefitsNext[0].value;

				var propertyNext = ConfigManager.inst.DB_Properties[keyNext];
				SetBonus(valueNext, propertyNext, valueLabel1);
			}
			else
			{
				valueLable0.gameObject.SetActive(false);
				valueLabel1.gameObject.SetActive(false);
			}
		}


	}


	/// <summary>
	/// Formats the value with the property's own format string, such as a percent or a flat number.
	/// </summary>
	void SetBonus( double value,PropertyDefinition prop , UILabel label)
	{
		label.text = Utils.GetBenefitValueString(prop.Format, value);
	}


	void DrawRequire()
	{
		int lightCost = ConfigManager.inst.DB_BenefitCalc.GetFinalData(nextMainInfo.light, "calc_dragon_light_cost");
		int drakCost = ConfigManager.inst.DB_BenefitCalc.GetFinalData(nextMainInfo.dark, "calc_dragon_dark_cost");

		BuilderFactory.Instance.HandyBuild(item0.iconTexture, DragonUtils.GetDragonIconPath(0, nextMainInfo.req_dragon_level), null);
        // Row 0 always shows the dragon level requirement and never offers a get-more button.
        item0.contentLabel.text = string.Format(Utils.XLAT("dragon_dragon_lv_num"), nextMainInfo.req_dragon_level);
		item0.confirmGameobjcet.SetActive(levelConfirm);
		item0.unconfirmGameobject.SetActive(!levelConfirm);
		item0.getmoreGameobject.SetActive(false);

		// A zero cost hides its row entirely. A positive cost shows "have/cost"; for example 40
		// points against a cost of 100 gives a red 40 followed by "/100", plus the get-more
		// button.
		if (lightCost > 0)
		{
			item1.gameObject.SetActive(true);
			BuilderFactory.Instance.HandyBuild(item1.iconTexture, "Texture/Dragon/icon_dragon_power_light", null);
            item1.contentLabel.text = ConfigColor(lightPoitnConfirm, myDragon.LightPoint) + "/" + lightCost;
			item1.confirmGameobjcet.SetActive(lightPoitnConfirm);
			item1.unconfirmGameobject.SetActive(!lightPoitnConfirm);
			item1.getmoreGameobject.SetActive(!lightPoitnConfirm);
		}
		else
		{
			item1.gameObject.SetActive(false);
		}


		if (drakCost > 0)
		{
			item2.gameObject.SetActive(true);
			BuilderFactory.Instance.HandyBuild(item2.iconTexture, "Texture/Dragon/icon_dragon_power_dark", null);
			item2.contentLabel.text = ConfigColor(darkPointConfirm, myDragon.DarkPoint) + "/" + drakCost;
			item2.confirmGameobjcet.SetActive(darkPointConfirm);
			item2.unconfirmGameobject.SetActive(!darkPointConfirm);
			item2.getmoreGameobject.SetActive(!darkPointConfirm);
		}
		else
		{
			item2.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Wraps the amount in NGUI color markup, red and closed by [-], only when the requirement is
	/// not met.
	/// </summary>
	string ConfigColor(bool comfirm, long source)
	{
		if (!comfirm)
		{
			return "[FF0000FF]" + source + "[-]";
		}
		return "" + source;
	}

	void DrawReward()
	{
		BuilderFactory.Instance.HandyBuild(reward0.iconTextrue, "Texture/Reward/icon_power",null);
		reward0.contentLabel.text = Utils.XLAT("id_power");
		reward0.valueLabel.text = nextMainInfo.power.ToString();

	}

	void ConfigBtns()
	{

		upgradeBtn.gameObject.SetActive(true);
		resetSkillBtn.gameObject.SetActive(true);
		// Upgrade needs all three checks plus a level left. Reset needs a top level above 1, so
		// groups at level 0 or 1 cannot be reset.
		upgradeBtn.isEnabled = (levelConfirm && lightPoitnConfirm && darkPointConfirm && !isTopLevelofGroup);
		resetSkillBtn.gameObject.SetActive(true);
		resetSkillBtn.isEnabled = topLevelOfGroup > 1;

		unlockGameobject.SetActive(false);
		unlockMessage.gameObject.SetActive(false);
	}


	/// <summary>
	/// Passes the group id to the item popup so the reset applies to this group only. On success
	/// OnHandlePayload plays the reset sound and closes this popup rather than redrawing it.
	/// </summary>
	public void OnResetBtnClicked()
	{
		var paras = Utils.Hash("group_id", dragonSkillGroupID);
		ShopStaticInfo shopData = ConfigManager.inst.DB_Shop.GetShopData(RESET_SINGLE_SHOP_ID);
		UseOrBuyAndUseItemPopup.Parameter param = new UseOrBuyAndUseItemPopup.Parameter();
		param.titleText = Utils.XLAT("dragon_skill_reset_skill_title");
		param.btnText = Utils.XLAT("dragon_skill_reset_skill_button");
		param.param = paras;
		param.itemStaticInfo = ConfigManager.inst.DB_Items.GetItem(shopData.Item_InternalId);
		param.callback = OnHandlePayload;

		UIManager.inst.OpenPopup("UseOrBuyAndUseItemPopup", param);
	}

	void OnHandlePayload(bool ret, object data)
	{
		if (ret)
		{
			AudioManager.Instance.PlaySound("sfx_city_dragon_skill_reset_all");
			UIManager.inst.ClosePopup(ID);
		}
	}

	/// <summary>
	/// The effect is created once and reused; later calls replay it on the 2D UI camera.
	/// </summary>
	public void AddScreenVfx()
	{
		if (currentScreenVfx == null)
		{
			currentScreenVfx = VfxManager.Instance.Create(RESET_VFX_PATH);
		}
		currentScreenVfx.Play(UIManager.inst.ui2DCamera.transform);
	}

	private void AddEventListener()
	{
		upgradeBtn.onClick.Add(new EventDelegate(OnUpgradeBtnClicked));
		resetSkillBtn.onClick.Add(new EventDelegate(OnResetBtnClicked));
		getMoreLightPointBtn.onClick.Add(new EventDelegate(OnGetMoreLightPointClick));
		getMoreDarkPointBtn.onClick.Add(new EventDelegate(OnGetMoreDarkPointClick));
	}

	private void RemoveEventListener()
	{
		upgradeBtn.onClick.Clear();
		resetSkillBtn.onClick.Clear();
		getMoreLightPointBtn.onClick.Clear();
		getMoreDarkPointBtn.onClick.Clear();
	}

	/// <summary>
	/// Sends the next level's config id. Only after the server call returns are the effect and
	/// sound played and the UI rebuilt, which recomputes the next level.
	/// </summary>
	void OnUpgradeBtnClicked()
	{
		PlayerData.inst.dragonController.UpgradeSkill(nextMainInfo.internalId, (obj) =>
		{
			vfx.Play();
			AudioManager.Instance.PlaySound("sfx_city_dragon_skill_upgrade");
			UpdatUI();
		});
	}


	public override void OnShow(UIControler.UIParameter orgParam)
	{
        base.OnShow(orgParam);
        parameter = orgParam as Parameter;
        Init();
	}

	public override void OnClose(UIControler.UIParameter orgParam)
	{
		base.OnClose(orgParam);
		Dispose();
	}
}
