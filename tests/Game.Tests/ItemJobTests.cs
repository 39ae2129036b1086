/*
 * Drives the city UI with taps and single frames of the player loop against a seeded game server,
 * then checks what the dialogs show and which request each button sends. Tapped, OpensAndCloses
 * and Sent are shared helpers that the other classes here also call. Tapped asserts a tap landed,
 * runs one frame and finds the opened component. Sent asserts that a request under a named action
 * went out and returns its parameters. Each fact runs inside BootTests.InTheCity with its class's
 * fixture. All classes share the PlayerLoop collection, so xUnit runs them one after another
 * rather than in parallel.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Item and store jobs from the city: the count picked in the use popup, more resources from the
	// HUD's resource bars, the daily sign-in and the reception's, the tavern's daily activities.
	[Collection("PlayerLoop")]
	public class ItemJobTests : IClassFixture<GameServerFixture>
	{
		/// <summary>
		/// One fixture instance per class, handed to every fact; InTheCity boots the city against
		/// it.
		/// </summary>
		readonly GameServerFixture server;

		public ItemJobTests(GameServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// Returns the first active T after the tap's frame, or null when nothing opened, so a
		/// caller that dereferences it fails at once. The Assert fails the fact when Tap reports
		/// false.
		/// </summary>
		internal static T Tapped<T>(GameObject go) where T : Component
		{
			Assert.True(UICamera.Tap(go));
			// This frame lets the window the tap created enter the scene before it is searched
			// for.
			PlayerLoop.Frame();
			return Object.FindObjectOfType<T>();
		}

		// Opens T by a tap on opener and closes it by its close button.
		internal static void OpensAndCloses<T>(GameObject opener) where T : Component
		{
			// A missing closeBtn child makes Find return null, and the .gameObject access then
			// throws instead of failing an Assert.
			Assert.True(UICamera.Tap(Tapped<T>(opener).transform.Find("closeBtn").gameObject));
			// The frame lets the close take effect. FindObjectOfType skips inactive objects, so a
			// hidden T and a destroyed T both pass the Null check.
			PlayerLoop.Frame();
			Assert.Null(Object.FindObjectOfType<T>());
		}

		internal static Hashtable Sent(string action, GameObject button)
		{
			// CityJobTests.Sent gets the action and the tap to run; a null result means no request
			// under that action was seen, which fails here.
			Hashtable sent = CityJobTests.Sent(action, () => Assert.True(UICamera.Tap(button)));
			Assert.NotNull(sent);
			return sent;
		}

		[Fact]
		public void UsePopupSendsTheCountTypedIntoItsPicker()
		{
			BootTests.InTheCity(server, () =>
			{
				// The bag opens from the HUD inventory button, and the first item-group row of its
				// table is the one checked.
				ItemStore store = Tapped<ItemStore>(UI.UIManager.inst.publicHUD.mInventoryBtn.gameObject);
				ItemGroupRenderer row = store.itemStoreDlg.table.GetComponentInChildren<ItemGroupRenderer>();
				// A speed-up is used on a timer, not from the bag: it shows no use button.
				Assert.True(UICamera.Tap(row.itemRenderers[1].gameObject));
				Assert.Equal("1-Minute Speed Up", row.itemName.text);
				Assert.False(row.useBt.gameObject.activeSelf);
				// Selecting the row's first item brings the use button back, which the popup tap
				// on the next line needs.
				Assert.True(UICamera.Tap(row.itemRenderers[0].gameObject));
				ItemUseOrBuyPopup popup = Tapped<ItemUseOrBuyPopup>(row.useBt.gameObject);
				// A count over the 3 owned is held to 3.
				popup.progress.input.value = "9";
				Assert.Equal("3", popup.progress.input.value);
				// Two of the three owned puts the bar at 2 / 3, about 0.667, compared to three
				// decimals.
				popup.progress.input.value = "2";
				Assert.Equal(2f / 3f, popup.progress.bar.value, 3);
				// The + and - step the count by one.
				Assert.True(UICamera.Tap(popup.progress.plusBtn.gameObject));
				Assert.Equal("3", popup.progress.input.value);
				Assert.True(UICamera.Tap(popup.progress.minusBtn.gameObject));
				Assert.True(UICamera.Tap(popup.progress.minusBtn.gameObject));
				Assert.Equal("1", popup.progress.input.value);
				// Going 3, then 2, then 1, this step brings the count back to 2, the amount the
				// request carries.
				Assert.True(UICamera.Tap(popup.progress.plusBtn.gameObject));

				Hashtable sent = Sent("Item:useConsumableItem", popup.useBtn.gameObject);
				// 10001 is the item selected at index 0 of the row.
				Assert.Equal("10001", sent["item_id"].ToString());
				Assert.Equal("2", sent["amount"].ToString());

				// A row of the item without its quantity keeps the count.
				int owned = ItemBag.Instance.GetItemCount(10001);
				Assert.NotEqual(0, owned);
				// The payload is a set of user_consumable holding one row with uid and
				// item_property_id only. It is stamped one second after the current server time,
				// in milliseconds.
				DB.DBManager.inst.ReciveDatas(Utils.Json2Object("{\"set\":{\"user_consumable\":[{\"uid\":10001,\"item_property_id\":10001}]}}", true), ((long)NetServerTime.inst.ServerTimestamp + 1) * 1000);
				Assert.Equal(owned, ItemBag.Instance.GetItemCount(10001));
			});
		}

		[Fact]
		public void HudWoodBarOpensMoreResourcesOnItsTabAndBuyingUsesTheShopRow()
		{
			BootTests.InTheCity(server, () =>
			{
				// The wood bar opens the dialog on tab index 1; the ore tab below is index 2.
				UserOrBuyResourceItemsDlg dlg = Tapped<UserOrBuyResourceItemsDlg>(UI.UIManager.inst.publicHUD.mWood.gameObject);
				Assert.Equal(1, dlg.SelectedIndex);
				// Single fails unless the tab lists exactly one offer.
				ShortCutItemRenderer offer = dlg.grid.GetComponentsInChildren<ShortCutItemRenderer>().Single();
				Assert.Equal("1K Wood", offer.itemName.text);
				// x0: none of the wood item is held, so the offer is reached through its buy
				// button.
				Assert.Equal("x0", offer.ownNum.text);
				Assert.Equal("10", offer.itemPrice.text);

				ItemUseOrBuyPopup popup = Tapped<ItemUseOrBuyPopup>(offer.buyBtn.gameObject);
				// The popup's buy button sends the shop row, 4006, rather than an item id.
				Hashtable sent = Sent("Item:buyAndUseConsumableGoods", popup.buyBtn.gameObject);
				Assert.Equal("4006", sent["shop_id"].ToString());

				// The ore tab lists the ore offer.
				Assert.True(UICamera.Tap(dlg.bar.buttons[2].gameObject));
				Assert.Equal("1K Ore", dlg.grid.GetComponentsInChildren<ShortCutItemRenderer>().Single().itemName.text);
			});
		}

		[Fact]
		public void VipDialogOpensTheVipItemsAndBuyingOneUsesItsShopRow()
		{
			BootTests.InTheCity(server, () =>
			{
				// The VIP entry is found by name under the HUD, and the VIP dialog's activateBtn
				// opens the item list.
				VIPDlg vip = Tapped<VIPDlg>(UI.UIManager.inst.publicHUD.transform.Find("VIPGameobject").gameObject);
				VIPItemsDlg items = Tapped<VIPItemsDlg>(vip.transform.Find("activateBtn").gameObject);
				VIPListItem row = items.grid.GetComponentsInChildren<VIPListItem>().Single();
				Assert.Equal("24-Hour VIP", row.itemName.text);
				Assert.Equal("250", row.itemPrice.text);
				ItemUseOrBuyPopup popup = Tapped<ItemUseOrBuyPopup>(row.buyBtn.gameObject);
				// 4010 is the shop row of the 24-hour VIP item, sent by the popup's buy button.
				Assert.Equal("4010", Sent("Item:buyAndUseConsumableGoods", popup.buyBtn.gameObject)["shop_id"].ToString());
			});
		}

		[Fact]
		public void DockWithoutARunningMonthCardShowsTheBuyHint()
		{
			BootTests.InTheCity(server, () =>
			{
				// This fixture's seed runs no month card, so the dock shows its buy hint and not
				// its collect hint, and the popup shows its inactive part. The alliance seed's
				// test below shows the opposite.
				BuildingControllerDock dock = GameObject.Find("CityMap/mDockBuilding").GetComponent<BuildingControllerDock>();
				Assert.True(dock.activehint.activeSelf);
				Assert.False(dock.collecthint.activeSelf);
				MonthCardPopup popup = Tapped<MonthCardPopup>(dock.gameObject);
				Assert.True(popup.inactiveContent.activeSelf);
				Assert.False(popup.activeContent.activeSelf);
			});
		}

		[Fact]
		public void BlackMarketListsTheServersGoodsAndBuyingASlotEmptiesIt()
		{
			BootTests.InTheCity(server, () =>
			{
				GameObject market = GameObject.Find("CityMap/mBlackMarketBuilding");
				// Tapping the market sends npcstore:loadGoods. The dialog is searched for only
				// after one more frame.
				CityJobTests.Sent("npcstore:loadGoods", () => Assert.True(UICamera.Tap(market)));
				PlayerLoop.Frame();
				NpcStoreDialog store = Object.FindObjectOfType<NpcStoreDialog>();
				NpcStoreItemSlot[] slots = store.grid.GetComponentsInChildren<NpcStoreItemSlot>();
				// Slots keep the order of the server's goods: food first, then the speed-up.
				Assert.Equal(new[] { "1K Food", "1-Hour Speed Up" }, slots.Select(s => s.itemName));
				// The food costs 4,000 wood, which the 5,000 held pay.
				Assert.Equal("wood", slots[0].costType);
				Assert.True(slots[0].transform.Find("BT_Buy").GetComponent<UIButton>().isEnabled);

				Hashtable sent = Sent("npcstore:buyGoods", slots[0].transform.Find("BT_Buy").gameObject);
				// The first slot, index 0 in the grid, is sent as slot 1.
				Assert.Equal("1", sent["slot"].ToString());
				PlayerLoop.Frame();
				// After a frame the bought slot's row is gone, and only the speed-up is left.
				Assert.Equal(new[] { "1-Hour Speed Up" }, store.grid.GetComponentsInChildren<NpcStoreItemSlot>().Select(s => s.itemName));
			});
		}

		[Fact]
		public void TavernShowsTheDaysScoreAndOpensTheChestItReached()
		{
			BootTests.InTheCity(server, () =>
			{
				GameObject tavern = GameObject.Find("CityMap/mTavernBuilding");
				// The tavern tap sends Quest:loadDailyQuest; the dialog is looked for one frame
				// later.
				CityJobTests.Sent("Quest:loadDailyQuest", () => Assert.True(UICamera.Tap(tavern)));
				PlayerLoop.Frame();
				DailyActiviesDlg dlg = Object.FindObjectOfType<DailyActiviesDlg>();
				// A score of 70 against the top tier's 120.
				Assert.Equal("70/120", dlg.scoreLabel.text);
				Icon[] chests = dlg.grid.GetComponentsInChildren<Icon>();
				// Tiers by score; the stronghold's level 2 doubles the item counts.
				Assert.Equal(new[] { "30", "60", "120" }, chests.Select(c => c.labels[0].text));
				// With the counts doubled, a base count of 2 shows X4 and a base count of 1 shows
				// X2.
				Assert.Equal(new[] { "X4", "X4", "X2" }, chests.Select(c => c.labels[2].text));
				// Only the chest of 60 is reached and not yet opened.
				Assert.Equal(new[] { false, true, false }, chests.Select(c => c.GetComponentInChildren<UIButton>().isEnabled));

				Hashtable sent = Sent("Quest:openDailyChest", chests[1].GetComponentInChildren<UIButton>().gameObject);
				// The chest of 60, second in the grid, has id 2.
				Assert.Equal("2", sent["chest_id"].ToString());
				PlayerLoop.Frame();
				// After the open's frame no chest button is enabled: 30 was reached and already
				// opened, and 120 is not reached.
				Assert.DoesNotContain(dlg.grid.GetComponentsInChildren<Icon>(), c => c.GetComponentInChildren<UIButton>().isEnabled);
			});
		}

		[Fact]
		public void DailySignInCollectsTheDaysRewardAndTheReceptionReopensIt()
		{
			BootTests.InTheCity(server, () =>
			{
				// The sign-in popup is open at boot in this seed; no tap opens it here.
				SignPopup sign = Object.FindObjectOfType<SignPopup>();
				Assert.NotNull(sign);
				// The seed answers the day's sign-in with its reward, 1K Food, and one day signed.
				Sent("Player:signIn", sign.m_Collect.gameObject);
				// The wait lasts until the collect button turns off after the sign-in.
				BootTests.Until(() => !sign.m_Collect.isEnabled);
				Assert.Equal("Signed in [00FF00]1[-] days in a row", sign.m_Tip.text);
				Assert.Equal(4, ItemBag.Instance.GetItemCount(10001));
				// The close button is found by its name, CloseButton, unlike the closeBtn of other
				// popups.
				Assert.True(UICamera.Tap(sign.transform.Find("CloseButton").gameObject));
				PlayerLoop.Frame();
				Assert.Null(Object.FindObjectOfType<SignPopup>());

				// With the popup closed, a tap on the reception building opens it again.
				Assert.NotNull(Tapped<SignPopup>(GameObject.Find("CityMap/mReceptionBuilding")));
			});
		}
	}

	// Item jobs on the alliance seed: its house being built, its recommended quest done, its speed-up
	// fragments, its timer chest, its running event and its Fallen Knight to start.
	[Collection("PlayerLoop")]
	public class ItemSeedJobTests : IClassFixture<AllianceSeedFixture>
	{
		/// <summary>
		/// The alliance seed's fixture, one per class like the one above.
		/// </summary>
		readonly AllianceSeedFixture server;

		public ItemSeedJobTests(AllianceSeedFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void SpeedUpPopupListsTheOwnedSpeedUpsAndUsesTheSelectedOnTheRunningJob()
		{
			BootTests.InTheCity(server, () =>
			{
				CityJobTests.TapCircle(5, "march_speedup");
				SpeedUpPopUp popup = Object.FindObjectOfType<SpeedUpPopUp>();
				SpeedUpItem[] items = popup.group.GetComponentsInChildren<SpeedUpItem>();
				Assert.Equal(new[] { "1-Minute Speed Up", "1-Hour Speed Up" }, items.Select(i => i.labels[0].text));
				// The first listed item, the 1-minute one, starts selected, so its id 10005 is the
				// one sent.
				Assert.True(items[0].Selected);
				// 5 one-minute items cover less than the time left: all 5 are offered.
				Assert.Equal("5", popup.inputLabel.value);

				Hashtable sent = ItemJobTests.Sent("Item:useConsumableItem", popup.useButton.gameObject);
				// 79001 is the running job the popup was opened on.
				Assert.Equal("79001", sent["job_id"].ToString());
				Assert.Equal("10005", sent["item_id"].ToString());
				Assert.Equal("5", sent["amount"].ToString());
				Assert.True(UICamera.Tap(popup.transform.Find("closeBtn").gameObject));
				PlayerLoop.Frame();
				Assert.Null(Object.FindObjectOfType<SpeedUpPopUp>());
			});
		}

		[Fact]
		public void ComposeButtonOfAFragmentOpensItsRecipeAndSendsTheCountPicked()
		{
			BootTests.InTheCity(server, () =>
			{
				ItemStore store = ItemJobTests.Tapped<ItemStore>(UI.UIManager.inst.publicHUD.mInventoryBtn.gameObject);
				// Tab 1 of the bag's button bar holds the fragments, and Single checks there is
				// exactly one row.
				Assert.True(UICamera.Tap(store.itemStoreDlg.buttonBar.buttons[1].gameObject));
				ItemGroupRenderer row = store.itemStoreDlg.table.GetComponentsInChildren<ItemGroupRenderer>().Single();
				Assert.True(UICamera.Tap(row.itemRenderers[0].gameObject));
				// A fragment shows no use button, only a compose button.
				Assert.False(row.useBt.gameObject.activeSelf);
				// The popup is opened and closed once, then opened again for the checks.
				ItemJobTests.OpensAndCloses<ItemComposePopup>(row.composeBt.gameObject);
				ItemComposePopup popup = ItemJobTests.Tapped<ItemComposePopup>(row.composeBt.gameObject);
				Assert.Equal("1-Hour Speed Up", popup.tarItem.labels[0].text);
				// The label reads 25 held against 10 needed for each speed-up.
				Assert.Equal("25/10", popup.notscrollroot.GetComponentInChildren<Icon>().labels[0].text);
				// The picker starts at none, which cannot be combined; 25 fragments at 10 a speed-up make 2 at most.
				Assert.Equal("0", popup.tarNum.text);
				Assert.False(popup.useBtn.isEnabled);
				popup.spb.input.value = "3";
				// Typing 3 shows 2, since 25 / 10 rounds down to 2.
				Assert.Equal("2", popup.tarNum.text);
				popup.spb.input.value = "1";
				Assert.True(popup.useBtn.isEnabled);
				// From 1, one plus step makes 2, the amount sent.
				Assert.True(UICamera.Tap(popup.spb.plusBtn.gameObject));
				Assert.Equal("2", popup.tarNum.text);
				Hashtable sent = ItemJobTests.Sent("Item:compose", popup.useBtn.gameObject);
				// compose_id 1 is the recipe of the 1-hour speed-up.
				Assert.Equal("1", sent["compose_id"].ToString());
				Assert.Equal("2", sent["amount"].ToString());
			});
		}

		[Fact]
		public void QuestTipClaimsTheDoneRecommendedQuestAndThenHides()
		{
			BootTests.InTheCity(server, () =>
			{
				// The tip sits in the HUD and shows the recommended quest; its finish mark is on
				// because the quest is done.
				QuestTipDlg tip = UI.UIManager.inst.publicHUD.GetComponentInChildren<QuestTipDlg>();
				Assert.Equal("Upgrade the Stronghold to level 3", tip.questName.text);
				Assert.True(tip.finish.gameObject.activeSelf);

				// A tap on the tip itself, not on a button in it, claims the reward.
				Hashtable sent = ItemJobTests.Sent("Quest:collectEmpireQuestReward", tip.gameObject);
				Assert.Equal("1", sent["quest_id"].ToString());
				PlayerLoop.Frame();
				// One frame after the claim the DB holds no recommended quest, and the tip hides.
				Assert.Null(DB.DBManager.inst.DB_Quest.RecommendQuest);
				Assert.False(tip.gameObject.activeSelf);
			});
		}

		[Fact]
		public void HudEventsButtonOpensTheRunningEventWithItsTargetsAndRewards()
		{
			BootTests.InTheCity(server, () =>
			{
				GameObject events = UI.UIManager.inst.publicHUD.transform.Find("mEventsBtn").gameObject;
				// The events button sends activity:getIntegralActivityState, and the dialog is
				// looked for one frame later.
				CityJobTests.Sent("activity:getIntegralActivityState", () => Assert.True(UICamera.Tap(events)));
				PlayerLoop.Frame();
				ActivityMainDlg dlg = Object.FindObjectOfType<ActivityMainDlg>();
				Assert.Equal("Gold Rush", dlg.titleLabel.text);
				Assert.Equal("250", dlg.scoreLabel.text);
				// 250 lies three quarters of the way from the target 100 to 300, in the bar's second third.
				Assert.Equal(1.75f / 3f, dlg.stepReward.progressSlider.value, 3);
				Assert.Equal("600", dlg.stepReward.stepReward3.labels[0].text);
				// Two target icons are listed under the step requirements.
				Assert.Equal(2, dlg.stepRequire.grid.GetComponentsInChildren<Icon>().Length);
				Assert.Equal(new[] { "1-Hour Speed Up", "100 Gold" }, dlg.stageRank.grid.GetComponentsInChildren<Icon>().Select(i => i.labels[0].text));
			});
		}

		[Fact]
		public void GveCampOpensTheFallenKnightAndTheLeaderStartsItAtAnOpenDifficulty()
		{
			BootTests.InTheCity(server, () =>
			{
				Assert.True(UICamera.Tap(UI.UIManager.inst.publicHUD.mKingdomBtn));
				// The switch to the map is complete only when the mode is PVP and the cloud is
				// gone.
				BootTests.Until(() => GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode && !UI.UIManager.inst.cloud.gameObject.activeSelf);
				Coordinate camp = new Coordinate(1, 122, 242);
				// The wait lasts until the camp tile has a reference.
				BootTests.Until(() => PVPMapData.Instance.GetReferenceAt(camp) != null);
				// The map keeps the blocks an earlier test's seed filled; the camp's block is asked again.
				CityJobTests.Sent("Map:enterKingdomBlock", () => MessageHub.inst.GetPortByAction("Map:enterKingdomBlock").SendLoader(new Hashtable(), null, true, true));
				// Once the block's answer is applied, the camp tile reads as a GvE camp.
				Assert.Equal(TileType.GveCamp, PVPMapData.Instance.GetReferenceAt(camp).TileType);
				PVPSystem.inst.Map.ShowCircleAt(camp);
				// The circle is shown directly at the camp, and half a second lets it open.
				PlayerLoop.Run(0.5f);
				// The Fallen Knight entry is found by name under the circle.
				GameObject knight = KingdomTouchCircle.Instance.transform.Find("id_fallen_knight").gameObject;
				CityJobTests.Sent("activity:getIntegralActivityState", () => Assert.True(UICamera.Tap(knight)));
				PlayerLoop.Frame();
				ActivityFallenKnightDlg dlg = Object.FindObjectOfType<ActivityFallenKnightDlg>();
				// The start panel is shown and the unstarted label is not.
				Assert.True(dlg.AbleToStartPanel.activeInHierarchy);
				Assert.False(dlg.EventUnstartLabel.gameObject.activeInHierarchy);
				// The alliance's best score of 600 opens difficulty 2 of the three; 3 needs 1000.
				Assert.Equal("2", dlg.DifficultyLevelLabel.text);
				dlg.IncreaseDifficultyLevel();
				// Increase stays at 2 because difficulty 3 is not open; Decrease then drops it to
				// 1, the difficulty the start sends.
				Assert.Equal("2", dlg.DifficultyLevelLabel.text);
				dlg.DecreaseDifficultyLevel();

				// The R4 start button opens the popup; it is opened and closed once, then opened
				// again to send.
				ItemJobTests.OpensAndCloses<ActivityFallenKnightStartPopup>(dlg.AbleToStartR4.transform.Find("startBtn").gameObject);
				ActivityFallenKnightStartPopup popup = ItemJobTests.Tapped<ActivityFallenKnightStartPopup>(dlg.AbleToStartR4.transform.Find("startBtn").gameObject);
				Hashtable sent = ItemJobTests.Sent("alliance:startKnightAttack", popup.transform.Find("confirmBtn").gameObject);
				Assert.Equal("1", sent["difficulty"].ToString());
				// 30001 is the player's alliance in this seed.
				Assert.Equal("30001", sent["alliance_id"].ToString());
			});
		}

		[Fact]
		public void PostClaimsTheTimerChestAndShowsEachItemItHeld()
		{
			BootTests.InTheCity(server, () =>
			{
				GameObject post = GameObject.Find("CityMap/mPostBuilding");
				// The post tap sends Gift:openTimerChest, and the confirm popup is looked for one
				// frame later.
				CityJobTests.Sent("Gift:openTimerChest", () => Assert.True(UICamera.Tap(post)));
				PlayerLoop.Frame();
				TimerChestConfirmPopup popup = Object.FindObjectOfType<TimerChestConfirmPopup>();
				Assert.Equal("5-Minute Speed Up", popup.LB_Name.text);
				Assert.Equal("X 2", popup.LB_Count.text);

				// Another player's row ahead of the player's in one batch leaves the player's chest time to the player's row.
				DB.DBManager.inst.ReciveDatas(Utils.Json2Object("{\"set\":{\"user_timer_chest\":[{\"uid\":10002,\"active_time\":5},{\"uid\":10001,\"active_time\":7}]}}", true), (long)NetServerTime.inst.ServerTimestamp * 1000);
				// 7 comes from the player's row, not the 5 of the row ahead of it.
				Assert.Equal(7, DB.DBManager.inst.DB_Local_TimerChest.chestUpdateTime);
			});
		}

		[Fact]
		public void DockOpensTheRunningMonthCardAndTakingTodaysRewardTurnsItsButtonOff()
		{
			BootTests.InTheCity(server, () =>
			{
				BuildingControllerDock dock = GameObject.Find("CityMap/mDockBuilding").GetComponent<BuildingControllerDock>();
				// This seed runs a month card, so the dock shows its collect hint.
				Assert.True(dock.collecthint.activeSelf);
				MonthCardPopup popup = ItemJobTests.Tapped<MonthCardPopup>(dock.gameObject);
				// 15 days of the card are left.
				Assert.Equal("15", popup.leftDaysLabel.text);
				Assert.True(popup.collectBtn.isEnabled);

				ItemJobTests.Sent("Player:monthCardRewards", popup.collectBtn.gameObject);
				PlayerLoop.Frame();
				// After the reward's frame, both the popup's button and the dock's collect hint
				// are off.
				Assert.False(popup.collectBtn.isEnabled);
				Assert.False(dock.collecthint.activeSelf);
				Assert.True(UICamera.Tap(popup.transform.Find("closeBtn").gameObject));
				PlayerLoop.Frame();
				Assert.Null(Object.FindObjectOfType<MonthCardPopup>());
			});
		}

		[Fact]
		public void GoldStoreShowsTheBundleOnSaleItsItemsAndAnUnpaidPurchaseGivesNothing()
		{
			BootTests.InTheCity(server, () =>
			{
				// The HUD gold value opens the IAP store; the bundle panel is the first one in the
				// rotator's wrap content.
				ItemJobTests.Tapped<IAPStoreDialog>(UI.UIManager.inst.publicHUD.mGoldValue.gameObject);
				IAPStorePackagePanel panel = Object.FindObjectOfType<IAPStoreRotator>().m_WrapContent.GetComponentInChildren<IAPStorePackagePanel>();
				Assert.Equal("Builder's Bundle", panel.m_PackageName.text);
				Assert.Equal("One purchase only", panel.m_Tip.text);

				ItemJobTests.OpensAndCloses<IAPBuyConfirmPopup>(panel.gameObject);
				IAPBuyConfirmPopup popup = ItemJobTests.Tapped<IAPBuyConfirmPopup>(panel.gameObject);
				// Each string is an item name plus its count, sorted so the grid's order does not
				// matter.
				Assert.Equal(new[] { "1-Hour Speed Up 2", "Builder's Hammer 1" }, popup.m_Grid.GetComponentsInChildren<IAPStoreContentRenderer>()
					.Select(r => r.m_ItemName.text + " " + r.m_ItemCount.text).OrderBy(t => t));

				string refusal = null;
				// The listener keeps each log message that starts with [Payment]; the refusal is
				// read from the log.
				Application.LogCallback listen = (text, stack, type) => { if (text.StartsWith("[Payment]")) refusal = text; };
				Application.logMessageReceived += listen;
				try
				{
					Assert.True(UICamera.Tap(popup.transform.Find("buyBtn").gameObject));
					// The wait ends at the first such message.
					BootTests.Until(() => refusal != null);
				}
				finally
				{
					// The finally block unhooks the listener even when Until throws, so later
					// tests' logs are not caught.
					Application.logMessageReceived -= listen;
				}
				Assert.Contains("package_builder_1 was cancelled", refusal);
				// The gold stays at 500 because the cancelled purchase gives nothing.
				Assert.Equal(500, PlayerData.inst.hostPlayer.Currency);
			});
		}
	}

	/// <summary>
	/// Passes the seed name "short" to the base fixture.
	/// </summary>
	public class ShortSeedFixture : GameServerFixture
	{
		public ShortSeedFixture() : base("short")
		{
		}
	}

	// The short seed: the player has 500 food, less than the farm's upgrade costs.
	[Collection("PlayerLoop")]
	public class ShortSeedJobTests : IClassFixture<ShortSeedFixture>
	{
		/// <summary>
		/// One fixture per class, on the short seed.
		/// </summary>
		readonly ShortSeedFixture server;

		public ShortSeedJobTests(ShortSeedFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void UpgradeShortOfFoodOffersTheShortfallForGoldAndSendsTheGold()
		{
			BootTests.InTheCity(server, () =>
			{
				// Opens the upgrade of building 2, the farm, the building_id the request sends.
				CityJobTests.TapCircle(2, "id_upgrade");
				BuildingConstruction dlg = Object.FindObjectOfType<BuildingConstruction>();
				// The shortfall popup is opened and closed once; then the build button is tapped
				// again and the popup checked.
				ItemJobTests.OpensAndCloses<BuildingResPopUp>(dlg.mBuildBtn.gameObject);
				Assert.True(UICamera.Tap(dlg.mBuildBtn.gameObject));
				PlayerLoop.Frame();
				BuildingResPopUp popup = Object.FindObjectOfType<BuildingResPopUp>();
				Assert.Equal("Not Enough Resources", popup.title.text);
				// 5 gold is asked for the 500 missing food.
				Assert.Equal("5", popup.needGold.text);
				// The farm needs 1,000 food: 500 are missing.
				Assert.Equal(new[] { "500" }, popup.GetComponentsInChildren<UILabel>().Where(l => l.name == "num").Select(l => l.text));

				// The popup's actionBtn sends the upgrade and pays the shortfall in gold.
				Hashtable sent = ItemJobTests.Sent("City:upgradeObject", popup.transform.Find("actionBtn").gameObject);
				Assert.Equal("5", sent["gold"].ToString());
				Assert.Equal("2", sent["building_id"].ToString());
			});
		}

		[Fact]
		public void ShortfallPopupDropsTheFoodOnceThePlayerHasEnough()
		{
			BootTests.InTheCity(server, () =>
			{
				CityJobTests.TapCircle(2, "id_upgrade");
				BuildingConstruction dlg = Object.FindObjectOfType<BuildingConstruction>();
				BuildingResPopUp popup = ItemJobTests.Tapped<BuildingResPopUp>(dlg.mBuildBtn.gameObject);
				Assert.Equal(new[] { "500" }, popup.GetComponentsInChildren<UILabel>().Where(l => l.name == "num").Select(l => l.text));
				// The food comes in while the popup is open: the next second's check takes the shortfall away.
				Hashtable city = new Hashtable { { "city_id", 20001 }, { "uid", 10001 }, { "resources", new Hashtable { { "food", 2000 } } } };
				// The set is built by hand: a user_city row for city 20001 with 2,000 food, more
				// than the 1,000 needed.
				DB.DBManager.inst.ReciveDatas(new Hashtable { { "set", new Hashtable { { "user_city", new ArrayList { city } } } } }, (long)NetServerTime.inst.ServerTimestamp * 1000);
				// 1.5 seconds covers one pass of the popup's once-a-second check.
				PlayerLoop.Run(1.5f);
				Assert.DoesNotContain(popup.GetComponentsInChildren<UILabel>(), l => l.name == "num");
				// With nothing missing, no num label is left and the gold asked falls to 0.
				Assert.Equal("0", popup.needGold.text);
			});
		}
	}
}
