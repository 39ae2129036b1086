/*
 * Tests the leaderboard views without a game server. NewUI tears down the running loop and builds
 * a fresh UIManager from resources. One test then opens the list of boards, and the other fills
 * one detail row from JSON entries through RankData.Parse. The class is in the "PlayerLoop"
 * collection, so it never runs alongside the server-driven tests.
 */
using System.Collections;
using System.Linq;
using UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The leaderboards: the list of boards, and a board's rows from the server's entries.
	[Collection("PlayerLoop")]
	public class LeaderBoardTests
	{
		/// <summary>
		/// Quits the player loop first so the previous test's scene is gone. It also points
		/// Application.dataPath at the repository's data. The BuilderFactory object exists before
		/// the UIManager prefab is instantiated and its first frame runs, and UIManager.inst is
		/// read only after that frame.
		/// </summary>
		static UIManager NewUI()
		{
			PlayerLoop.Quit();
			Application.dataPath = Repo.Data("");
			new GameObject("BuilderFactory").AddComponent<BuilderFactory>();
			GameObject ui = (GameObject)Object.Instantiate(Resources.Load("UIManager", typeof(GameObject)));
			ui.name = "UIManager";
			PlayerLoop.Frame();
			return UIManager.inst;
		}

		[Fact]
		public void TheSixBoardsAreListedOnceEachTimeTheDialogShows()
		{
			UIManager ui = NewUI();
			// OpenDlg is given the dialog's resource path, and its result is cast to
			// LeaderBoardDlg.
			LeaderBoardDlg dlg = (LeaderBoardDlg)ui.OpenDlg("LeaderBoard/LeaderBoardDlg");

			OptionItem[] items = dlg.grid.GetComponentsInChildren<OptionItem>();
			// Ids 3 and 4 are the dragon and the individual kills boards.
			Assert.Equal(new[] { "ALLIANCE POWER", "ALLIANCE KILLS", "INDIVIDUAL POWER", "DRAGON LEVEL", "INDIVIDUAL KILLS", "STRONGHOLD" },
				items.Select(i => i.optText.text));
			// Showing again reuses the rows.
			dlg.OnShow(null);
			Assert.Equal(6, dlg.grid.GetComponentsInChildren<OptionItem>().Length);
		}

		/// <summary>
		/// Parses one JSON object into a Hashtable. The cast throws if the text is not an object.
		/// </summary>
		static Hashtable Entry(string json)
		{
			return (Hashtable)Utils.Json2Object(json, true);
		}

		[Fact]
		public void TopThreeRowsShowACrownAndTheOthersTheirNumberOnAlternateStripes()
		{
			NewUI();
			GameObject view = (GameObject)Object.Instantiate(Resources.Load("Prefab/UI/Dialogs/LeaderBoard/LeaderBoardDetailDlg", typeof(GameObject)));
			LeaderDetailItem row = view.GetComponent<LeaderBoardDetailDlg>().itemTemplate.GetComponent<LeaderDetailItem>();

			// Rank 2 is in the top three: the crown texture shows, the rank number hides and
			// stripe index 1 is active. The tag is put before the name in parentheses, the score
			// gets thousands separators, and with no dragon_level the Level label is empty.
			row.SetData(RankData.Parse(Entry("{\"uid\":\"7\",\"name\":\"Bob\",\"tag\":\"ABC\",\"symbol_code\":0,\"portrait\":2,\"score\":12345,\"rank\":2}")));
			Assert.True(row.texture.gameObject.activeSelf);
			Assert.False(row.rank.gameObject.activeSelf);
			Assert.Equal(1, System.Array.FindIndex(row.bgs, b => b.gameObject.activeSelf));
			Assert.Equal("(ABC)Bob", row.Name.text);
			Assert.Equal("12,345", row.Fighting.text);
			Assert.Equal("", row.Level.text);

			// A dragon row shows the dragon's level; rank 5 is odd, on the fourth stripe.
			row.SetData(RankData.Parse(Entry("{\"uid\":\"8\",\"name\":\"Cy\",\"portrait\":1,\"dragon_level\":7,\"score\":300,\"rank\":5}")));
			Assert.False(row.texture.gameObject.activeSelf);
			Assert.Equal("5", row.rank.text);
			Assert.Equal("7", row.Level.text);
			Assert.Equal(3, System.Array.FindIndex(row.bgs, b => b.gameObject.activeSelf));
			// With no tag in the entry, the name stands alone.
			Assert.Equal("Cy", row.Name.text);
		}
	}
}
