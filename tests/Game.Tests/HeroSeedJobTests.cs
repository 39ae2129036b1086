using System;
using System.Collections;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The server stand-in with the alliance seed: a research running, a forged piece waiting in the forge.</summary>
	public class HeroAllianceSeedFixture : GameServerFixture
	{
		public HeroAllianceSeedFixture() : base("alliance")
		{
		}
	}

	// The hero area's jobs that need a job running: the running research's speed-up and cancel, the
	// forge's collect.
	[Collection("PlayerLoop")]
	public class HeroSeedJobTests : IClassFixture<HeroAllianceSeedFixture>
	{
		readonly HeroAllianceSeedFixture server;

		public HeroSeedJobTests(HeroAllianceSeedFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void RunningResearchIsSpedUpWithGoldForItsTimeLeftAndCancelledAfterTheQuestion()
		{
			BootTests.InTheCity(server, () =>
			{
				CityJobTests.TapCircle(8, "id_research");
				PlayerLoop.Frame();
				ResearchBaseDlg dlg = UnityEngine.Object.FindObjectOfType<ResearchBaseDlg>();
				Assert.Equal("Construction Speed", dlg.researchingName.text);
				// About 50 minutes left: 50 gold, a gold a started minute.
				Assert.Equal("50", dlg.speedUpPrice.text);
				Hashtable sent = CityJobTests.Sent("City:speedUpByGold", () => Assert.True(UICamera.Tap(dlg.timerHUDUIItem.transform.Find("speedUpBt").gameObject)));
				Assert.Equal(71801, Convert.ToInt64(sent["job_id"]));
				Assert.Equal(50, Convert.ToInt32(sent["gold"]));

				Assert.True(UICamera.Tap(dlg.transform.Find("researchingUI/cancelBtn").gameObject));
				Assert.True(dlg.mCancelBuildPopup.activeSelf);
				Assert.StartsWith("Do you really want to cancel researching Construction Speed Lv.1?", dlg.concelPanelContent.text);
				sent = CityJobTests.Sent("Research:cancelResearch", () => Assert.True(UICamera.Tap(dlg.mCancelBuildPopup.transform.Find("yesBtn").gameObject)));
				Assert.Equal(8101, Convert.ToInt32(sent["research_id"]));
			});
		}

		[Fact]
		public void ForgesCollectPromptCollectsTheForgedPieceAndShowsIt()
		{
			BootTests.InTheCity(server, () =>
			{
				Transform prompt = CitadelSystem.inst.GetForge().transform.Find("CollectionTrainUI(Clone)/button");
				// The seed's answer names the forged piece.
				Hashtable answer = CityJobTests.Sent("Blacksmith:collect", () => Assert.True(UICamera.Tap(prompt.gameObject)));
				Assert.Equal(9003, Convert.ToInt32(answer["equip_id"]));
				BootTests.Until(() => UnityEngine.Object.FindObjectOfType<EquipmentForgeSuccessfullyPopup>() != null);
				EquipmentForgeSuccessfullyPopup popup = UnityEngine.Object.FindObjectOfType<EquipmentForgeSuccessfullyPopup>();
				Assert.Equal("Leather Boots", popup.equipmentName.text);
			});
		}
	}
}
