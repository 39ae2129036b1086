using System.Collections;
using System.Linq;
using UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The settings: the notification types, each a row switched on or off from the saved setting.
	[Collection("PlayerLoop")]
	public class SettingsTests
	{
		[Fact]
		public void NotificationRowsFollowTheSavedSettingInTheirOrder()
		{
			PlayerLoop.Quit();
			Application.dataPath = Repo.Data("");
			new GameObject("BuilderFactory").AddComponent<BuilderFactory>();
			GameObject ui = (GameObject)Object.Instantiate(Resources.Load("UIManager", typeof(GameObject)));
			ui.name = "UIManager";
			new GameObject("GameEngine").AddComponent<RequestManager>();
			LoaderManager.inst.Init();
			PlayerLoop.Frame();
			// Mail (3) switched off; a type the server does not name counts as on.
			NotificationManager.Instance.SetConfig(new Hashtable { { "1", 1 }, { "3", 0 } });

			NotificationSettingPopup popup = (NotificationSettingPopup)UIManager.inst.OpenPopup("NotificationSettingPopup");
			PlayerLoop.Frame();

			NotificationSettingItem[] rows = popup.grid.GetComponentsInChildren<NotificationSettingItem>(true).Where(r => r != popup.itemPrefab).ToArray();
			Assert.Equal(new[] { 1, 2, 3, 4, 6, 7, 5 }, rows.Select(r => r.type));
			Assert.Equal("Mail", rows[2].title.text);
			Assert.Equal("When monsters attack", rows[5].desc.text);
			Assert.Equal(new[] { true, true, false, true, true, true, true }, rows.Select(r => r.Selected));

			// The player switches mail back on: the setting is saved (and sent; no server answers here).
			Assert.True(UICamera.Tap(rows[2].toggle.gameObject));
			Assert.True(NotificationManager.Instance.IsOpen(3));
			Assert.True(UICamera.Tap(popup.transform.Find("closeBtn").gameObject));
			PlayerLoop.Frame();
			Assert.False(popup.gameObject.activeInHierarchy);
			NotificationManager.Instance.SetConfig(new Hashtable());
			LoaderManager.inst.Dispose();
			PlayerLoop.Quit();
		}
	}
}
