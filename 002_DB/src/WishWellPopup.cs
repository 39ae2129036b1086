/*
 * Main wish well popup. OnShow hides every wish button and asks the server for wish data. That
 * reply, or the result of using a wish gem item, is decoded into WishWellPayload. UpdateUI then
 * shows the gem count, the add button and the buttons unlocked at the current stronghold level. A
 * successful wish calls OnWish, which spawns the result animation from the payload and refreshes
 * without resetting the scroll. The banner texture is built in OnOpen and released in OnHide.
 */
using UnityEngine;

public class WishWellPopup : UI.Popup {
	public const string ITEM_WISH_WELL_GEM = "item_wish_well_gem";

	public UITexture m_GemIcon;
	public UITexture m_Banner;
	public UILabel m_GemCount;
	public UIButton m_AddButton;
	public WishWellItemRenderer[] m_WishWellItems;
	public GameObject m_AnimControlPrefab;
	public GameObject m_RootNode;
	public UIScrollView m_ScrollView;
	public UIGrid m_Grid;

	public override void OnOpen(UI.UIControler.UIParameter orgParam)
	{
		base.OnOpen(orgParam);
		BuilderFactory.Instance.Build(m_Banner, "Texture/GUI_Textures/wishing_well_top_banner", null);
	}

	public override void OnHide(UI.UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);
		BuilderFactory.Instance.Release(m_Banner);
	}

	public override void OnShow(UI.UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		
		for (int i = 0; i < m_WishWellItems.Length; i++)
		{
			WishWellItemRenderer item = m_WishWellItems[i];
			// Buttons stay hidden until the loadData reply decides which ones are unlocked.
			item.gameObject.SetActive(false);
		}

		MessageHub.inst.GetPortByAction("Wishing:loadData").SendRequest(OnHandlePayload);
	}

	public void OnCloseButtonPressed() 
	{
		UI.UIManager.inst.CloseAllPopup(null);
	}
	
	public void OnAddButtonPressed()
	{
		UseItemPopup.Parameter popup = new UseItemPopup.Parameter ();
		popup.itemStaticInfo = ConfigManager.inst.DB_Items.GetItem(ITEM_WISH_WELL_GEM);
		// The item-use result goes through the same handler, so it is decoded into the payload and
		// the view refreshes.
		popup.callback = OnHandlePayload;
			
		UI.UIManager.inst.OpenPopup("UseItemPopup", popup);
	}
	
	private void OnHandlePayload(bool ret, object data) 
	{
		if (ret) 
		{
			WishWellPayload.Instance.Decode(data);
			UpdateUI(true);
		}
	}
	
	private void UpdateUI(bool needResetScrollView = false)
	{
		BuilderFactory.Instance.HandyBuild(m_GemIcon, "Texture/ItemIcons/item_wishing_well_gem", null);
		int gemCount = ItemBag.Instance.GetItemCount(ITEM_WISH_WELL_GEM);
		m_GemCount.text = string.Format("{0} : {1}", I2.Loc.ScriptLocalization.Get("id_uppercase_free", false), Utils.FormatThousands(WishWellPayload.Instance.gems.ToString()));
		
		// The add button shows only when the free gems are used up and the bag still holds wish
		// gem items.
		m_AddButton.gameObject.SetActive(WishWellPayload.Instance.gems == 0 && gemCount > 0);
		
		// Default unlock levels for food, wood, ore, silver and steel. Each is replaced by its
		// game config value when one exists.
		int[] levelUnlockArr = new int[] {1,1,10,15,8};

		GameConfigInfo info  = ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_food");
		if (info != null) levelUnlockArr[0] = info.ValueInt;
		
		info  = ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_wood");
		if (info != null) levelUnlockArr[1] = info.ValueInt;

		info  = ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_ore");
		if (info != null) levelUnlockArr[2] = info.ValueInt;
        
		info = ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_silver");
		if (info != null) levelUnlockArr[3] = info.ValueInt;

		info = ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_steel");
		if (info != null) levelUnlockArr[4] = info.ValueInt;
		
		int currentStrongholdLevel = PlayerData.inst.CityData.mStronghold.mLevel;
		
		// Index i pairs a button with levelUnlockArr[i], so m_WishWellItems needs at most five
		// entries, in food, wood, ore, silver, steel order. With the defaults and stronghold level
		// 12, the silver button (15) stays hidden and the rest show.
		for (int i = 0; i < m_WishWellItems.Length; i++)
		{
			WishWellItemRenderer item = m_WishWellItems[i];
			item.UpdateUI(OnWish);
			item.gameObject.SetActive(currentStrongholdLevel >= levelUnlockArr[i]);
		}

		m_Grid.Reposition();

		if (needResetScrollView) {
			m_ScrollView.ResetPosition();
		}
	}

	private void OnWish()
	{
		// Runs after WishWellItemRenderer has decoded the wish reply, so the payload holds this
		// wish's result.
		GameObject obj = GameObject.Instantiate(m_AnimControlPrefab) as GameObject;
		obj.transform.parent = m_RootNode.transform;
		obj.transform.localScale = Vector3.one;
		int quantity = 0;
		string category = WishWellPayload.Instance.GetCategoryAndQuantity (out quantity);
		WishWellAnimController controller = obj.GetComponent<WishWellAnimController>();
		controller.SetData(category, quantity, WishWellPayload.Instance.critical);
		// Passing false keeps the scroll position while the buttons refresh.
		UpdateUI (false);
	}
}
