using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Item and store jobs from the city: the count picked in the use popup, more resources from the
	// HUD's resource bars, the reception's sign-in.
	[Collection("PlayerLoop")]
	public class ItemJobTests : IClassFixture<GameServerFixture>
	{
		readonly GameServerFixture server;

		public ItemJobTests(GameServerFixture server)
		{
			this.server = server;
		}

		static T Tapped<T>(GameObject go) where T : Component
		{
			Assert.True(UICamera.Tap(go));
			PlayerLoop.Frame();
			return Object.FindObjectOfType<T>();
		}

		static Hashtable Sent(string action, GameObject button)
		{
			Hashtable sent = null;
			MessageHub.inst.GetPortByAction(action).AddEvent(payload => sent = payload as Hashtable);
			Assert.True(UICamera.Tap(button));
			BootTests.Until(() => sent != null);
			Assert.NotNull(sent);
			return sent;
		}

		[Fact]
		public void UsePopupSendsTheCountTypedIntoItsPicker()
		{
			BootTests.InTheCity(server, () =>
			{
				ItemStore store = Tapped<ItemStore>(UI.UIManager.inst.publicHUD.mInventoryBtn.gameObject);
				ItemGroupRenderer row = store.itemStoreDlg.table.GetComponentInChildren<ItemGroupRenderer>();
				Assert.True(UICamera.Tap(row.itemRenderers[0].gameObject));
				ItemUseOrBuyPopup popup = Tapped<ItemUseOrBuyPopup>(row.useBt.gameObject);
				popup.progress.input.value = "2";
				Assert.Equal(2f / 3f, popup.progress.bar.value, 3);

				Hashtable sent = Sent("Item:useConsumableItem", popup.useBtn.gameObject);
				Assert.Equal("10001", sent["item_id"].ToString());
				Assert.Equal("2", sent["amount"].ToString());
			});
		}

		[Fact]
		public void HudWoodBarOpensMoreResourcesOnItsTabAndBuyingUsesTheShopRow()
		{
			BootTests.InTheCity(server, () =>
			{
				UserOrBuyResourceItemsDlg dlg = Tapped<UserOrBuyResourceItemsDlg>(UI.UIManager.inst.publicHUD.mWood.gameObject);
				Assert.Equal(1, dlg.SelectedIndex);
				ShortCutItemRenderer offer = dlg.grid.GetComponentsInChildren<ShortCutItemRenderer>().Single();
				Assert.Equal("1K Wood", offer.itemName.text);
				Assert.Equal("x0", offer.ownNum.text);
				Assert.Equal("10", offer.itemPrice.text);

				ItemUseOrBuyPopup popup = Tapped<ItemUseOrBuyPopup>(offer.buyBtn.gameObject);
				Hashtable sent = Sent("Item:buyAndUseConsumableGoods", popup.buyBtn.gameObject);
				Assert.Equal("4006", sent["shop_id"].ToString());

				// The ore tab lists the ore offer.
				Assert.True(UICamera.Tap(dlg.bar.buttons[2].gameObject));
				Assert.Equal("1K Ore", dlg.grid.GetComponentsInChildren<ShortCutItemRenderer>().Single().itemName.text);
			});
		}

		[Fact]
		public void ReceptionReopensTheDailySignIn()
		{
			BootTests.InTheCity(server, () =>
			{
				SignPopup sign = Object.FindObjectOfType<SignPopup>();
				Assert.NotNull(sign);
				sign.OnCloseButtonPressed();
				PlayerLoop.Frame();
				Assert.Null(Object.FindObjectOfType<SignPopup>());

				Assert.NotNull(Tapped<SignPopup>(GameObject.Find("CityMap/mReceptionBuilding")));
			});
		}
	}
}
