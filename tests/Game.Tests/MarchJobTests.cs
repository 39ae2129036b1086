using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// On the kingdom map: the bookmark row's go-to button opens the touch circle of its empty tile
	// (the block's terrain ships in data/TextAsset/Kingdom); the circle's encamp button opens the march
	// dialog with the seed city's troops, whose march is sent and answered by the echo.
	[Collection("PlayerLoop")]
	public class MarchJobTests : IClassFixture<GameServerFixture>
	{
		readonly GameServerFixture server;

		public MarchJobTests(GameServerFixture server)
		{
			this.server = server;
		}

		void AtTheBookmarkCircle(Action check)
		{
			BootTests.InTheCity(server, () =>
			{
				PublicHUD hud = UI.UIManager.inst.publicHUD;
				Assert.True(UICamera.Tap(hud.mKingdomBtn));
				BootTests.Until(() => GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode && !UI.UIManager.inst.cloud.gameObject.activeSelf);
				PlayerLoop.Run(0.5f);
				Assert.True(UICamera.Tap(hud.partKingdom.transform.Find("BookmarkBtn").gameObject));
				PlayerLoop.Frame();
				BookmarkPopup popup = UnityEngine.Object.FindObjectOfType<BookmarkPopup>();
				Assert.True(UICamera.Tap(popup.m_Grid.GetComponentInChildren<BookmarkItemRenderer>().transform.Find("gotoBtn").gameObject));
				PlayerLoop.Run(0.5f);
				check();
			});
		}

		[Fact]
		public void BookmarkGotoOpensTheEmptyTilesCircleWithTeleportAndEncamp()
		{
			AtTheBookmarkCircle(() =>
			{
				KingdomTouchCircle circle = KingdomTouchCircle.Instance;
				Assert.True(circle.gameObject.activeInHierarchy);
				Assert.Equal("X:130,Y:250", circle.lblCoord.text);
				Assert.Equal(TileType.Terrain, circle.Para.tData.TileType);
				string[] buttons = circle.GetComponentsInChildren<KingdomTouchCircleBtn>().Select(b => b.name).ToArray();
				Assert.Equal(new[] { "id_teleport", "id_encamp" }, buttons);
			});
		}

		[Fact]
		public void EncampFillsTheMarchWithTheCitysTroopsAndTheEchoClosesTheDialog()
		{
			AtTheBookmarkCircle(() =>
			{
				Assert.True(UICamera.Tap(KingdomTouchCircle.Instance.transform.Find("id_encamp").gameObject));
				PlayerLoop.Frame();
				MarchAllocDlg_Dragon dlg = UnityEngine.Object.FindObjectOfType<MarchAllocDlg_Dragon>();
				// Quick fill takes every troop up to the march capacity.
				Assert.Equal("60/60", dlg.transform.Find("troopsCount").GetComponent<UILabel>().text);
				Assert.False(KingdomTouchCircle.Instance.gameObject.activeInHierarchy);

				Assert.True(UICamera.Tap(dlg.transform.Find("BT_March").gameObject));
				BootTests.Until(() => !dlg || !dlg.gameObject.activeInHierarchy);
				// The echo carries no march: the dialog closes and no march is known.
				Assert.False(dlg && dlg.gameObject.activeInHierarchy);
				Assert.Empty(DB.DBManager.inst.DB_March.marchOwner);
			});
		}
	}
}
