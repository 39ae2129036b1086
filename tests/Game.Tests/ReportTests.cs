/*
 * Builds a UI with config data and the UIManager prefab but no server. It wraps a hand-written
 * battle-report mail in a WarMessage and opens the alliance report popup on it. The asserts check
 * that the defender, who is the reader, is laid out as the popup's own side, with the attacker as
 * the other.
 */
using System.Collections;
using System.IO;
using System.Linq;
using Pathfinding.Serialization.JsonFx;
using UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Battle reports: a report mail's body read into typed sides and shown from the reader's side.
	[Collection("PlayerLoop")]
	public class ReportTests
	{
		/// <summary>
		/// Quits any running loop, loads config from the repository's data folder plus unit_stats,
		/// creates a BuilderFactory, instantiates the UIManager prefab, and runs one frame before
		/// UIManager.inst is read.
		/// </summary>
		static UIManager NewUI()
		{
			PlayerLoop.Quit();
			Application.dataPath = Repo.Data("");
			ConfigManager.inst.Init();
			ConfigManager.inst.AddData("unit_stats", JsonReader.Deserialize<Hashtable>(File.ReadAllText(Repo.Data("config/unit_stats.json"))));
			new GameObject("BuilderFactory").AddComponent<BuilderFactory>();
			GameObject ui = (GameObject)Object.Instantiate(Resources.Load("UIManager", typeof(GameObject)));
			ui.name = "UIManager";
			PlayerLoop.Frame();
			return UIManager.inst;
		}

		// A report as the mail list holds it (the list's ApplyData needs the signed-in player).
		class ReportMail : WarMessage
		{
			public ReportMail(Hashtable record)
			{
				// Sets the mail's data directly from the record.
				data = record;
			}
		}

		[Fact]
		public void AllianceReportShowsTheReadersSideFirst()
		{
			UIManager ui = NewUI();
			// The reader defended and won; 3 infantry_t1 (power 2) and 1 infantry_t2 (power 4) dead or wounded.
			Hashtable mail = (Hashtable)Utils.Json2Object("{\"mail_id\":\"9\",\"ctime\":\"1000\",\"title\":{\"key\":\"mail_report\"},\"data\":{"
				+ "\"is_attacker\":false,\"winner_uid\":\"2\","
				+ "\"attacker\":{\"uid\":\"1\",\"name\":\"Ann\",\"k\":\"1\",\"x\":\"5\",\"y\":\"6\"},"
				+ "\"defender\":{\"uid\":\"2\",\"name\":\"Bob\",\"acronym\":\"ABC\",\"k\":\"1\",\"x\":\"7\",\"y\":\"8\"},"
				+ "\"attacker_troop_detail\":[{\"name\":\"Ann\",\"troops\":{\"infantry_t1\":{\"start\":10,\"kill\":1,\"dead\":2,\"wounded\":1,\"survived\":7},"
				+ "\"infantry_t2\":{\"start\":5,\"kill\":2,\"dead\":0,\"wounded\":1,\"survived\":4}}}],"
				+ "\"defender_troop_detail\":[{\"name\":\"Bob\",\"troops\":{\"infantry_t1\":{\"start\":8,\"kill\":3,\"dead\":1,\"wounded\":0,\"survived\":7}}}]}}", true);
			WarMessage report = new ReportMail(mail);

			AllianceMailPopup popup = (AllianceMailPopup)ui.OpenPopup("Report/AllianceMailPopup", new BaseReportPopup.Parameter() { mail = report, hashtable = mail });

			Assert.True(popup.winLbl.gameObject.activeSelf);
			Assert.False(popup.lossLbl.gameObject.activeSelf);
			// The heading shows the defender's, and so the reader's, coordinates; the other side's
			// position below uses a spaced format.
			Assert.Equal("K:1 X:7 Y:8", popup.coordinate.text);
			// The defender's acronym is put in parentheses before the name; the attacker has none,
			// so the name shows alone.
			Assert.Equal("(ABC)Bob", popup.mywaroverview.playername.text);
			// Reader's losses: infantry_t1 has 1 dead and 0 wounded, which gives -1 troop and 1 ×
			// power 2 = -2 power.
			Assert.Equal("-2", popup.mywaroverview.powerlost.text);
			Assert.Equal("-1", popup.mywaroverview.trooplost.text);
			Assert.Equal("Ann", popup.otherwaroverview.playername.text);
			// Attacker's power lost: (2 dead + 1 wounded) infantry_t1 × 2 + (0 + 1) infantry_t2 ×
			// 4 = 6 + 4 = 10.
			Assert.Equal("-10", popup.otherwaroverview.powerlost.text);
			Assert.Equal("K: 1 X: 5 Y: 6", popup.otherwaroverview.position.text);
			// The other side's troop row sums over its types: kill 1+2=3, dead 2+0=2, wounded
			// 1+1=2, survived 7+4=11.
			Assert.Equal(new[] { "3", "2", "2", "11" }, new[] { popup.othertroopoverview.kill, popup.othertroopoverview.dead,
				popup.othertroopoverview.wounded, popup.othertroopoverview.survived }.Select(l => l.text));
			// The reader's kill is the defender's single infantry_t1 entry, kill 3.
			Assert.Equal("3", popup.mytroopoverview.kill.text);
			// No boosts: both boost backgrounds stay hidden; no dragon: its panel hides.
			Assert.False(popup.myboostbg.gameObject.activeSelf);
			Assert.False(popup.mywaroverview.dsc.gameObject.activeSelf);
		}
	}
}
