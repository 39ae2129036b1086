/*
 * Exercises the UI manager's stacking of dialogs, popups, blockers and the toast without a server.
 * Every test builds a fresh manager through NewUI, opens views by name, then closes them through a
 * tap, a back button or a SendMessage call to the view's handler. Checks read the manager's dialog
 * and popup stack counts and whether views were destroyed. A destroyed Unity object compares equal
 * to null through Unity's == overload, which is why closed views are tested with == null rather
 * than Assert.Null.
 */
using System.Linq;
using UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The UI framework: dialogs stack under the UI root, popups over them, blockers over all, and
	// the banner toast; views come from 002_DB/data/views.txt.
	[Collection("PlayerLoop")]
	public class UITests
	{
		static UIManager NewUI()
		{
			// The old loop is quit before anything is built, and one Frame runs after
			// instantiation before UIManager.inst is read.
			PlayerLoop.Quit();
			Application.dataPath = Repo.Data("");
			new GameObject("BuilderFactory").AddComponent<BuilderFactory>();
			GameObject ui = (GameObject)Object.Instantiate(Resources.Load("UIManager", typeof(GameObject)));
			ui.name = "UIManager";
			PlayerLoop.Frame();
			return UIManager.inst;
		}

		/// <summary>
		/// Searches inactive children too; First throws when no child of that type has the name.
		/// </summary>
		static T Child<T>(Component root, string name) where T : Component
		{
			return root.GetComponentsInChildren<T>(true).First(c => c.name == name);
		}

		[Fact]
		public void BackButtonReturnsToTheDialogBeneath()
		{
			UIManager ui = NewUI();
			UI.Dialog first = ui.OpenDlg("NoMarketplaceDlg");
			Assert.False(first.uiManagerPanel.BT_Back.gameObject.activeSelf);
			// The second dialog hides the first rather than destroying it, and is parented
			// straight under the UI root.
			UI.Dialog second = ui.OpenDlg("NoMarketplaceDlg", null, true, true, true);
			Assert.False(first.gameObject.activeSelf);
			Assert.Same(ui.uiRoot.transform, second.transform.parent);

			Assert.True(UICamera.Tap(second.uiManagerPanel.BT_Back.gameObject));
			// One frame lets the close finish; afterwards only the first dialog is on the stack
			// and is active again.
			PlayerLoop.Frame();

			Assert.Equal(1, ui.dialogStackCount);
			Assert.True(first.gameObject.activeSelf);
			Assert.True(second == null);
			Assert.True(ui.IsTheCurrentDialog("NoMarketplaceDlg"));
		}

		[Fact]
		public void PopupOverADialogClosesBackToIt()
		{
			UIManager ui = NewUI();
			UI.Dialog dlg = ui.OpenDlg("NoMarketplaceDlg");
			bool yes = false;
			BookmarkDeletePopup.Parameter param = new BookmarkDeletePopup.Parameter();
			// Records whether the popup stack is already empty when onYes runs, so true shows the
			// popup was removed before the callback.
			param.onYes = () => yes = ui.popupStackCount == 0;
			Popup popup = ui.OpenPopup("Bookmark/BookmarkDeletePopup", param);
			Assert.True(ui.IsTopPopup(popup.ID));

			// SendMessage calls the handler directly, without a tap.
			popup.gameObject.SendMessage("OnYesPressed");
			PlayerLoop.Frame();

			Assert.True(yes);
			Assert.True(popup == null);
			Assert.True(dlg.gameObject.activeSelf);
			Assert.Equal(1, ui.dialogStackCount);
		}

		[Fact]
		public void PopupManagerPopupAnswersAndCloses()
		{
			UIManager ui = NewUI();
			// Popups opened through PopupManager are parented under the same UI root as the
			// manager's own views.
			SpeedupConfimPopup popup = PopupManager.Instance.Open<SpeedupConfimPopup>("BuildingInfo/SpeedupConfimPopup");
			Assert.Same(ui.uiRoot.transform, popup.transform.parent);
			bool yes = false;
			popup.InitUI(() => yes = true);

			Assert.True(UICamera.Tap(popup.yesBtn.gameObject));
			PlayerLoop.Frame();

			Assert.True(yes);
			Assert.True(popup == null);
		}

		[Fact]
		public void BlockerTakesTheBackKeyUntilItsButtonHidesIt()
		{
			UIManager ui = NewUI();
			Alert.Show("Lost connection");
			CommonBlocker blocker = ui.uiRoot.GetComponentInChildren<CommonBlocker>();
			Assert.Equal("Lost connection", Child<UILabel>(blocker, "ErrorWarning_Description").text);
			// While the blocker is up the back key is consumed and reports true; after it closes
			// the key is no longer handled.
			Assert.True(ui.OnEscapeHandler());
			Assert.True(Child<UIButton>(blocker, "BT_Close").gameObject.activeInHierarchy);

			// No frame is run, so hiding the blocker must take effect within this call.
			blocker.gameObject.SendMessage("OnCloseClick");

			Assert.False(ui.HasSystemBlocker);
			Assert.False(ui.OnEscapeHandler());
		}

		[Fact]
		public void DoubleButtonPopupTakesTheExitPromptsFlags()
		{
			UIManager ui = NewUI();
			bool left = false;
			// The flags are combined with |, and the labels checked below are the title,
			// description and both button texts.
			Popup popup = ui.OpenPopup(DoubleButtonPopup.PATH, new DoubleButtonPopup.Parameter
			{
				setType = DoubleButtonPopup.SetType.DES | DoubleButtonPopup.SetType.LEFT | DoubleButtonPopup.SetType.RIGHT | DoubleButtonPopup.SetType.TITLE | DoubleButtonPopup.SetType.COLOR,
				title = "Exit",
				description = "Leave the game?",
				leftButtonText = "Stay",
				rightButtonText = "Leave",
				leftButtonClickEvent = () => left = true,
			});
			Assert.Equal("Exit", Child<UILabel>(popup, "LB_title").text);
			Assert.Equal("Leave the game?", Child<UILabel>(popup, "LB_description").text);
			Assert.Equal("Stay", Child<UILabel>(popup, "LB_leftButtonText").text);
			Assert.Equal("Leave", Child<UILabel>(popup, "LB_rightButtonText").text);

			popup.gameObject.SendMessage("OnButtonClick");

			Assert.True(left);
			// The button handler runs the left callback and closes the popup, leaving the popup
			// stack empty.
			Assert.Equal(0, ui.popupStackCount);
		}

		[Fact]
		public void SingleButtonPopupShowsItsTextAndClosesOnItsButton()
		{
			UIManager ui = NewUI();
			// An AudioManager with an AudioSource exists before this popup opens.
			new GameObject("AudioManager").AddComponent<AudioSource>().gameObject.AddComponent<AudioManager>();
			bool pressed = false;
			Popup popup = ui.OpenPopup("SingleButtonPopup", new SingleButtonPopup.Parameter { description = "Done", buttonClickEvent = () => pressed = true });
			Assert.Equal("Done", Child<UILabel>(popup, "LB_description").text);

			popup.gameObject.SendMessage("OnButtonClick");

			Assert.True(pressed);
			Assert.Equal(0, ui.popupStackCount);
		}

		[Fact]
		public void ToastShowsItsTextAndClosesOnItsButton()
		{
			UIManager ui = NewUI();
			// The blank view has the banner's background up; the authored one starts hidden.
			ui.toast.Hide();
			bool pressed = false, closed = false;
			ui.toast.Show("Saved", () => closed = true, "OK", () => pressed = true);
			// Half a second of frames lets the show run its course before the label and background
			// are read.
			PlayerLoop.Run(0.5f);
			Assert.Equal("Saved", ui.toast.label.text);
			Assert.True(ui.toast.background.gameObject.activeInHierarchy);

			ui.toast.gameObject.SendMessage("OnButtonPressed");

			// One button press runs both the button's callback and the close callback, then
			// deactivates the toast.
			Assert.True(pressed && closed);
			Assert.False(ui.toast.gameObject.activeSelf);
		}
	}
}
