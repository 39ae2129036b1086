/*
 * Runs the alliance seed's map jobs through the kingdom view and the watchtower, then checks what
 * each dialog shows and which request it sends. OnTheMap switches from the city to the map and
 * waits for the cloud to clear. CircleAt moves the map to a tile and opens its circle once the
 * block's answer has filled it, and Touch feeds a raw touch through Input. WatchtowerRow opens the
 * city watchtower's list of two incoming marches. Request values are read with Convert.ToInt64, so
 * an int and a long value compare alike. March rows are changed through DB_March directly to watch
 * the time bar follow.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The map's jobs that need marches: the time bar's rows of the player's own marches (return, speed-up),
	// a march's own circle, rallies (a city, a GvE camp's boss), reinforcing an ally, a held tile's details,
	// the watchtower's incoming attack (its details) and reinforcement (sent home).
	[Collection("PlayerLoop")]
	public class MapSeedJobTests : IClassFixture<AllianceSeedFixture>
	{
		/// <summary>
		/// One fixture per class; its seed holds the marches, cities, camp and watchtower rows the
		/// facts use.
		/// </summary>
		readonly AllianceSeedFixture server;

		public MapSeedJobTests(AllianceSeedFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// Rows without a job are left out, so the array holds only rows bound to a march, in the
		/// order GetComponentsInChildren finds them.
		/// </summary>
		static TimerRenderer[] TimerRows()
		{
			return UI.UIManager.inst.timerHUD.GetComponentsInChildren<TimerRenderer>().Where(r => r.Job != null).ToArray();
		}

		/// <summary>
		/// The kingdom button starts the switch. The wait needs both PVP mode and the cloud gone,
		/// then half a second lets the map settle at the city.
		/// </summary>
		void OnTheMap(Action check)
		{
			BootTests.InTheCity(server, () =>
			{
				Assert.True(UICamera.Tap(UI.UIManager.inst.publicHUD.mKingdomBtn));
				BootTests.Until(() => GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode && !UI.UIManager.inst.cloud.gameObject.activeSelf);
				PlayerLoop.Run(0.5f);
				check();
			});
		}

		/// <summary>Opens the circle of that tile, once its block's answer has put what stands on it.</summary>
		static KingdomTouchCircle CircleAt(int x, int y)
		{
			Coordinate tile = new Coordinate(1, x, y);
			PVPSystem.inst.Map.GotoLocation(tile, false);
			// A null reference or a Terrain tile means the block's answer is not in yet, so the
			// wait holds until a reference of another type stands there.
			BootTests.Until(() => PVPMapData.Instance.GetReferenceAt(tile) != null && PVPMapData.Instance.GetReferenceAt(tile).TileType != TileType.Terrain);
			PVPSystem.inst.Map.ShowCircleAt(tile);
			// Half a second lets the circle open before it is returned.
			PlayerLoop.Run(0.5f);
			return KingdomTouchCircle.Instance;
		}

		/// <summary>A finger on the screen for a frame, then lifted, as the player's touch feeds it.</summary>
		static void Touch(Vector2 position)
		{
			Input.Feed(new[] { new UnityEngine.Touch { fingerId = 0, position = position, phase = TouchPhase.Began } }, null);
			PlayerLoop.Frame();
			Input.Feed(new[] { new UnityEngine.Touch { fingerId = 0, position = position, phase = TouchPhase.Ended } }, null);
			PlayerLoop.Frame();
			// Null clears the fed touches, so later frames see no finger.
			Input.Feed(null, null);
		}

		static GameObject WatchtowerRow(int index)
		{
			// The watchtower tap opens the city circle, and its id_watch entry opens the list.
			Assert.True(UICamera.Tap(CitadelSystem.inst.WatchTower.gameObject));
			PlayerLoop.Frame();
			Assert.True(UICamera.Tap(CityTouchCircle.Instance.transform.Find("id_watch").gameObject));
			// The list has to show exactly two rows before an index is read: the attack at 0 and
			// the reinforcement at 1.
			BootTests.Until(() => UnityEngine.Object.FindObjectsOfType<WatchtowerMarchesItemRenderer>().Length == 2);
			return UnityEngine.Object.FindObjectsOfType<WatchtowerMarchesItemRenderer>()[index].gameObject;
		}

		[Fact]
		public void MapAsksForItsBlocksAgainAfterARestart()
		{
			OnTheMap(() =>
			{
				// The restart that the settings' language change asks for; the player then loads the boot scene.
				GameEngine.Instance.MarkRestartGame();
				PlayerLoop.Frame();
				// Quit ends the player loop. LoadBootScene then boots again, and IsReady is waited
				// on before the map is asked for.
				PlayerLoop.Quit();
				UnityPlayer.Program.LoadBootScene();
				BootTests.Until(() => GameEngine.IsReady());
				PlayerLoop.Run(1f);
				// After the restart the kingdom button sends enterKingdomBlock again, and its
				// enter list must not be empty.
				Hashtable asked = CityJobTests.Sent("Map:enterKingdomBlock", () => Assert.True(UICamera.Tap(UI.UIManager.inst.publicHUD.mKingdomBtn)));
				Assert.NotEmpty((ArrayList)asked["enter"]);
				Coordinate fort = new Coordinate(1, 132, 236);
				// 132,236 is a city tile; the wait lasts until the answer has put that city there.
				BootTests.Until(() => PVPMapData.Instance.GetReferenceAt(fort) != null && PVPMapData.Instance.GetReferenceAt(fort).TileType == TileType.City);
				Assert.Equal(TileType.City, PVPMapData.Instance.GetReferenceAt(fort).TileType);
			});
		}

		[Fact]
		public void OwnMarchesRowsReturnTheGatheringOneAndSpeedUpTheMarchingOne()
		{
			OnTheMap(() =>
			{
				TimerRenderer[] rows = TimerRows();
				// The gathering march's row comes first and the marching one second.
				Assert.Equal(new[] { JobEvent.JOB_PVP_GATHERING, JobEvent.JOB_PVP_MARCHING }, rows.Select(r => r.Job.GetJobEvent()).ToArray());
				Assert.Equal("GATHERING", rows[0].transform.Find("m_Description").GetComponent<UILabel>().text);
				Assert.True(UICamera.Tap(rows[1].transform.Find("m_Speedup").gameObject));
				PlayerLoop.Frame();
				MarchSpeedUpPopup popup = UnityEngine.Object.FindObjectOfType<MarchSpeedUpPopup>();
				// The popup keeps the camera on the march, which stands by the city.
				PlayerLoop.Run(2f);
				// The camera stays within a few tiles of the city at 120,240.
				Assert.InRange(PVPSystem.inst.Map.CurrentKXY.X, 118, 124);
				Assert.InRange(PVPSystem.inst.Map.CurrentKXY.Y, 236, 242);
				Hashtable sent = CityJobTests.Sent("Item:buyAndUseConsumableGoods", () => Assert.True(UICamera.Tap(popup.m_Items[0].m_BuyButton.gameObject)));
				// 50005 is the marching march, and 4123 is the shop row of the first speed-up
				// offered.
				Assert.Equal(50005L, Convert.ToInt64(sent["march_id"]));
				Assert.Equal(4123L, Convert.ToInt64(sent["shop_id"]));
				Assert.True(UICamera.Tap(popup.transform.Find("closeBtn").gameObject));
				PlayerLoop.Frame();
				// The popup && check is false whether the popup was destroyed, by Unity's null
				// test, or only hidden.
				Assert.False(popup && popup.gameObject.activeInHierarchy);

				// rows still holds the renderers read earlier; index 0 is the gathering march
				// 50003, whose return button sends the recall.
				sent = CityJobTests.Sent("PVP:recallMarch", () => Assert.True(UICamera.Tap(rows[0].transform.Find("m_Return").gameObject)));
				Assert.Equal(50003L, Convert.ToInt64(sent["march_id"]));
			});
		}

		[Fact]
		public void MarchChangingStateMovesItsRowAndLeavingDropsIt()
		{
			OnTheMap(() =>
			{
				// Marks march 50003 as returning, with its time running from now to 60 seconds
				// later.
				Hashtable row = new Hashtable { { "march_id", 50003 }, { "uid", 10001 }, { "state", "returning" }, { "time_start", NetServerTime.inst.ServerTimestamp }, { "time_end", NetServerTime.inst.ServerTimestamp + 60 } };
				// now is wall-clock time in milliseconds. The removal below uses now + 1 so it is
				// stamped after this update.
				long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
				DB.DBManager.inst.DB_March.UpdateDatas(new ArrayList { row }, now);
				PlayerLoop.Frame();
				// The changed march keeps first place, now as returning.
				Assert.Equal(new[] { JobEvent.JOB_PVP_RETURNING, JobEvent.JOB_PVP_MARCHING }, TimerRows().Select(r => r.Job.GetJobEvent()).ToArray());
				DB.DBManager.inst.DB_March.RemoveDatas(new ArrayList { row }, now + 1);
				PlayerLoop.Frame();
				// After the removal only the marching row is left.
				Assert.Equal(new[] { JobEvent.JOB_PVP_MARCHING }, TimerRows().Select(r => r.Job.GetJobEvent()).ToArray());
			});
		}

		[Fact]
		public void WatchtowerListsTheAttackWhoseDetailsShowItsTroops()
		{
			BootTests.InTheCity(server, () =>
			{
				GameObject attack = WatchtowerRow(0);
				Assert.Equal("Dorian", attack.transform.Find("ownerNameLable").GetComponent<UILabel>().text);
				Assert.Equal("Attack", attack.transform.Find("m_PurposeLabel").GetComponent<UILabel>().text);
				// The target text starts with the kingdom prefix, followed by the target's
				// coordinates.
				Assert.StartsWith("Target K:", attack.transform.Find("m_ToLabel").GetComponent<UILabel>().text);
				Assert.Equal("Arrival time: watchtower level 3", attack.transform.Find("m_LeftTimeLabel").GetComponent<UILabel>().text);
				Assert.True(UICamera.Tap(attack.transform.Find("m_InfoButton").gameObject));
				BootTests.Until(() => UnityEngine.Object.FindObjectOfType<WatchTowerDetailPopup>() != null);
				// The seed answers the details of march 60001 only.
				WatchTowerDetailPopup popup = UnityEngine.Object.FindObjectOfType<WatchTowerDetailPopup>();
				// The troop count is read from the cloned container's troopCount child: 40.
				Assert.Equal("40", popup.contentTable.transform.Find("container(Clone)/troopCount(Clone)/TroopCountLabel").GetComponent<UILabel>().text);
			});
		}

		[Fact]
		public void ReinforcementIsSentHomeAfterTheQuestion()
		{
			BootTests.InTheCity(server, () =>
			{
				GameObject reinforcement = WatchtowerRow(1);
				// Row 1 is the reinforcement, whose repatriate button asks for confirmation first.
				Assert.Equal("Reinforcement", reinforcement.transform.Find("m_PurposeLabel").GetComponent<UILabel>().text);
				Assert.True(UICamera.Tap(reinforcement.transform.Find("repatriateBtn").gameObject));
				PlayerLoop.Frame();
				DoubleButtonPopup popup = UnityEngine.Object.FindObjectOfType<DoubleButtonPopup>();
				Assert.Equal("CONFIRM", popup.transform.Find("LB_rightButtonText").GetComponent<UILabel>().text);
				Hashtable sent = CityJobTests.Sent("PVP:sendIncomingReinforceBack", () => Assert.True(UICamera.Tap(popup.transform.Find("BTN_rightButton").gameObject)));
				// 60002 is the reinforcement march, and 10011 is sent as back_uid.
				Assert.Equal(60002L, Convert.ToInt64(sent["march_id"]));
				Assert.Equal(10011L, Convert.ToInt64(sent["back_uid"]));
			});
		}
			[Fact]
		public void HeldTilesDetailsShowItsGatheringMarch()
		{
			OnTheMap(() =>
			{
				// 128,248 is the tile held by the gathering march; its circle's details entry
				// opens the dialog.
				Assert.True(UICamera.Tap(CircleAt(128, 248).transform.Find("id_view_details").gameObject));
				PlayerLoop.Frame();
				ResourceTileDlg dlg = UnityEngine.Object.FindObjectOfType<ResourceTileDlg>();
				// 58,000 resources stand on the tile, and 20 troops hold it.
				Assert.Equal("58000", dlg.transform.Find("resourceTotlaCount").GetComponent<UILabel>().text);
				Assert.Equal("20", dlg.transform.Find("troopCount").GetComponent<UILabel>().text);
				Assert.Contains("Infantry I", dlg.GetComponentsInChildren<UILabel>().Select(l => l.text));
				// The details are refreshed each second; the one troop class stays one row.
				PlayerLoop.Run(2.5f);
				// One more frame after the run lets the last refresh land before the rows are
				// counted.
				PlayerLoop.Frame();
				Assert.Single(dlg.GetComponentsInChildren<MarchTroopContainer>());
				// The row's icon template stays hidden: one icon, the troop's.
				Assert.Single(dlg.GetComponentInChildren<MarchTroopContainer>().GetComponentsInChildren<Icon>());
			});
		}
			[Fact]
		public void RallyOnTheEnemyCityGoesOutWithTheChosenWaitingTime()
		{
			OnTheMap(() =>
			{
				// The rally entry of the city's circle opens the march dialog.
				Assert.True(UICamera.Tap(CircleAt(132, 236).transform.Find("id_rally").gameObject));
				PlayerLoop.Frame();
				MarchAllocDlg_Dragon dlg = UnityEngine.Object.FindObjectOfType<MarchAllocDlg_Dragon>();
				// The time popup opens with the dialog at 300 s; the second time is 900 s.
				Assert.Equal("15 min", dlg.transform.Find("timePopup/time1").GetComponentInChildren<UILabel>().text);
				// time1 is the second entry: 900 seconds, shown as 15 min and sent as rally_time.
				Assert.True(UICamera.Tap(dlg.transform.Find("timePopup/time1").gameObject));
				Assert.True(UICamera.Tap(dlg.transform.Find("timePopup/BT_set").gameObject));
				// BT_set closes the time popup.
				Assert.False(dlg.transform.Find("timePopup").gameObject.activeSelf);
				// Opened again, the popup checks the chosen time.
				Assert.True(UICamera.Tap(dlg.transform.Find("BT_setTime").gameObject));
				Assert.True(dlg.transform.Find("timePopup/checkers1").gameObject.activeSelf);
				Assert.False(dlg.transform.Find("timePopup/checkers0").gameObject.activeSelf);
				Hashtable sent = CityJobTests.Sent("Rally:startRally", () => Assert.True(UICamera.Tap(dlg.transform.Find("BT_March").gameObject)));
				Assert.Equal(900L, Convert.ToInt64(sent["rally_time"]));
				// x is the target city's 132.
				Assert.Equal(132L, Convert.ToInt64(sent["x"]));
			});
		}

		[Fact]
		public void GvECampsBossIsRalliedWithTheChosenWaitingTime()
		{
			OnTheMap(() =>
			{
				// The camp circle's attack entry opens the boss dialog once its answer is in.
				Assert.True(UICamera.Tap(CircleAt(122, 242).transform.Find("id_attack").gameObject));
				BootTests.Until(() => UnityEngine.Object.FindObjectOfType<GveBossDetailDialog>() != null);
				GveBossDetailDialog boss = UnityEngine.Object.FindObjectOfType<GveBossDetailDialog>();
				Assert.Equal("Orc Chief", boss.bossName.text);
				Assert.True(UICamera.Tap(boss.rallyButton.gameObject));
				PlayerLoop.Frame();
				MarchAllocDlg_Dragon dlg = UnityEngine.Object.FindObjectOfType<MarchAllocDlg_Dragon>();
				// The third time, between the second's 15 and the fourth's 30 minutes.
				Assert.Equal("20 min", dlg.transform.Find("timePopup/time2").GetComponentInChildren<UILabel>().text);
				Assert.True(UICamera.Tap(dlg.transform.Find("timePopup/time2").gameObject));
				Assert.True(UICamera.Tap(dlg.transform.Find("timePopup/BT_set").gameObject));
				Hashtable sent = CityJobTests.Sent("Rally:startGveRally", () => Assert.True(UICamera.Tap(dlg.transform.Find("BT_March").gameObject)));
				// boss_index 0 is the first boss, the one shown.
				Assert.Equal(0L, Convert.ToInt64(sent["boss_index"]));
				// 1200 seconds is the 20 minutes chosen at time2.
				Assert.Equal(1200L, Convert.ToInt64(sent["rally_time"]));
				Assert.Equal(122L, Convert.ToInt64(sent["x"]));
				// troops maps each troop type to a count, and the counts sum to 60.
				Assert.Equal(60L, ((Hashtable)sent["troops"]).Values.Cast<object>().Sum(Convert.ToInt64));
			});
		}

		[Fact]
		public void ReinforcementGoesToTheAllysCity()
		{
			OnTheMap(() =>
			{
				// The reinforce entry on the ally's city at 126,238 asks for its reinforce list,
				// naming the ally as opp_uid.
				Hashtable asked = CityJobTests.Sent("PVP:getReinforceList", () => Assert.True(UICamera.Tap(CircleAt(126, 238).transform.Find("id_reinforce").gameObject)));
				Assert.Equal(10011L, Convert.ToInt64(asked["opp_uid"]));
				MarchAllocDlg_Dragon dlg = UnityEngine.Object.FindObjectOfType<MarchAllocDlg_Dragon>();
				// Brenna's embassy (level 2) holds 2,000; none of it is taken.
				Assert.Equal("0/2,000", dlg.transform.Find("reinforcePopup/reinforceContainer/reinforceCount").GetComponent<UILabel>().text);
				Assert.Equal("CANCEL", dlg.transform.Find("reinforcePopup/BT_cancel/label").GetComponent<UILabel>().text);
				Assert.Equal("REINFORCE", dlg.transform.Find("reinforcePopup/BT_reinforce/label").GetComponent<UILabel>().text);
				Assert.True(UICamera.Tap(dlg.transform.Find("reinforcePopup/BT_reinforce").gameObject));
				// The reinforce button closes the popup, and the march button then sends the
				// reinforcement.
				Assert.False(dlg.transform.Find("reinforcePopup").gameObject.activeSelf);
				Hashtable sent = CityJobTests.Sent("PVP:startReinforce", () => Assert.True(UICamera.Tap(dlg.transform.Find("BT_March").gameObject)));
				Assert.Equal(126L, Convert.ToInt64(sent["x"]));
				Assert.Equal(238L, Convert.ToInt64(sent["y"]));
			});
		}
			[Fact]
		public void MovingMarchsCircleRecallsItWithABoughtRecall()
		{
			OnTheMap(() =>
			{
				// The wait lasts until march 50005 has a troops view to touch.
				BootTests.Until(() => GameEngine.Instance.marchSystem.marches[50005].troopsView != null);
				MarchViewControler view = GameEngine.Instance.marchSystem.marches[50005].troopsView;
				// The march has just left the city in the screen's middle; the map's touch on it opens its circle.
				Vector3 screen = UI.UIManager.inst.tileCamera.GetComponent<Camera>().WorldToScreenPoint(view._clickCollider.transform.position);
				Assert.InRange(screen.x, 500f, 636f);
				Assert.InRange(screen.y, 260f, 380f);
				Touch(screen);
				PlayerLoop.Frame();
				// The circle is parented under the march view's circle parent, which shows the
				// touch opened the march's own circle.
				Assert.Same(view._circleBtnParent, KingdomTouchCircle.Instance.transform.parent);
				Assert.True(UICamera.Tap(KingdomTouchCircle.Instance.transform.Find("id_recall").gameObject));
				PlayerLoop.Frame();
				MarchCallbackDlg dlg = UnityEngine.Object.FindObjectOfType<MarchCallbackDlg>();
				Hashtable sent = CityJobTests.Sent("Item:buyAndUseConsumableGoods", () => Assert.True(UICamera.Tap(dlg.transform.Find("BT_buy").gameObject)));
				Assert.Equal(50005L, Convert.ToInt64(sent["march_id"]));
				// 4121 is the recall's shop row; BT_buy buys it and uses it on march 50005.
				Assert.Equal(4121L, Convert.ToInt64(sent["shop_id"]));
			});
		}
	}
}
