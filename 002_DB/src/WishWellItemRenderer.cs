/*
 * One wish button for the resource named by m_Type. UpdateUI stores the callback and shows the
 * boosted amount and the price. The price is free when the player has wish gems; otherwise it is a
 * gold price based on how many gold wishes were made for this type. OnItemClicked checks gold when
 * no gems remain and sends the wish request. On success it decodes the reply into WishWellPayload,
 * then calls the stored callback.
 */
using System.Collections;
using UnityEngine;

public class WishWellItemRenderer : MonoBehaviour
{
	public delegate void OnWishCallback();

	public string m_Type;
	public UILabel m_Count;
	public UILabel m_Price;
	public UITexture m_Icon;
	public UITexture m_ItemIcon;

	private OnWishCallback m_OnWish;

	private void Start()
	{
		// The icon path is built from m_Type, so food loads
		// "Texture/BuildingConstruction/food_icon".
		BuilderFactory.Instance.HandyBuild(m_ItemIcon, "Texture/BuildingConstruction/" + m_Type + "_icon", null);
	}

	public void UpdateUI(OnWishCallback callback)
	{
		m_OnWish = callback;

		int level = CityManager.inst.GetHighestBuildingLevelFor("wish_well");
		WishWellData wishWellData = ConfigManager.inst.DB_WishWell.GetWishWellDataByLevel(level);

		// The boost comes from the total wishes made for this type. With base 1000 and a boost of
		// 0.25 the shown count is 1250, and the cast drops any fraction.
		double percent = ConfigManager.inst.DB_WishWellTimes.GetBoostValue(WishWellPayload.Instance.GetTotalWishes(m_Type));
		int baseValue = GetBaseValueByType(wishWellData);
		int bonus = (int)(baseValue * (1 + percent));
		m_Count.text = Utils.FormatThousands(bonus.ToString());

		// Any free gem makes the wish free, and no gold price is shown then.
		if (WishWellPayload.Instance.gems > 0)
		{
			m_Price.text = Utils.XLAT("id_uppercase_free");
			m_Price.color = Color.white;
			BuilderFactory.Instance.HandyBuild(m_Icon, "Texture/ItemIcons/item_wishing_well_gem", null);
		}
		else
		{
			int price = ConfigManager.inst.DB_WishWellTimes.GetPriceValue(WishWellPayload.Instance.GetGoldWishes(m_Type));
			Utils.SetPriceToLabel(m_Price, price);
			BuilderFactory.Instance.HandyBuild(m_Icon, "Texture/BuildingConstruction/gold_coin", null);
		}
	}

	public void OnItemClicked()
	{
		// Gold is checked only when no free gems remain. With gems, the request goes out without a
		// price check.
		if (WishWellPayload.Instance.gems <= 0)
		{
			int price = ConfigManager.inst.DB_WishWellTimes.GetPriceValue(WishWellPayload.Instance.GetGoldWishes(m_Type));
			if (price > PlayerData.inst.hostPlayer.Currency)
			{
				Utils.ShowNotEnoughGoldTip();
				return;
			}
		}
		PlaySound();
		Hashtable postData = new Hashtable();
		postData["type"] = m_Type;
		MessageHub.inst.GetPortByAction("Wishing:wish").SendRequest(postData, (ret, data) =>
		{
			if (ret)
			{
				AudioManager.Instance.StopAndPlaySound("sfx_city_make_wish");
				// The reply updates the shared payload before the callback runs, so the callback
				// reads this wish's category, amount and critical.
				WishWellPayload.Instance.Decode(data as Hashtable);
				if (m_OnWish != null)
				{
					m_OnWish();
				}
			}
		}, true);
	}

	/// <summary>
	/// Unknown types give 0, which makes the shown amount 0.
	/// </summary>
	private int GetBaseValueByType(WishWellData wishWellData)
	{
		switch (m_Type)
		{
			case "food":
				return wishWellData.Food;

			case "wood":
				return wishWellData.Wood;

			case "ore":
				return wishWellData.Ore;

			case "silver":
				return wishWellData.Silver;

			case "steel":
				return wishWellData.Steel;
			default:
				return 0;
		}
	}

	private void PlaySound ()
	{
		switch (m_Type)
		{
		case "food":
			AudioManager.Instance.StopAndPlaySound("sfx_city_wish_food");
			break;
			
		case "wood":
			AudioManager.Instance.StopAndPlaySound("sfx_city_wish_wood");
			break;
			
		case "ore":
			AudioManager.Instance.StopAndPlaySound("sfx_city_wish_ore");
			break;
			
		case "silver":
			AudioManager.Instance.StopAndPlaySound("sfx_city_wish_silver");
			break;

		case "steel":
			AudioManager.Instance.StopAndPlaySound("sfx_city_wish_silver");
			break;
		}
	}
}
