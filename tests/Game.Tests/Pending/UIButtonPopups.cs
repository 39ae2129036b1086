// A test for UITests.cs (it uses that class's NewUI and Child helpers), waiting on DoubleButtonPopup
// and SingleButtonPopup, which are not in the build yet (they wait on AudioManager and ConfigManager).
		[Fact]
		public void ButtonPopupsTakeATapAndClose()
		{
			UIManager ui = NewUI();
			new GameObject("AudioManager").AddComponent<AudioSource>().gameObject.AddComponent<AudioManager>();
			bool right = false;
			DoubleButtonPopup.Parameter two = new DoubleButtonPopup.Parameter();
			two.title = "Quit?";
			two.rightButtonClickEvent = () => right = true;
			Popup popup = ui.OpenPopup("DoubleButtonPopup", two);
			Assert.Equal("Quit?", Child<UILabel>(popup, "LB_title").text);
			popup.gameObject.SendMessage("OnRightButtonClick");
			Assert.True(right);
			Assert.Equal(0, ui.popupStackCount);

			SingleButtonPopup.Parameter one = new SingleButtonPopup.Parameter();
			one.description = "Done";
			popup = ui.OpenPopup("SingleButtonPopup", one);
			Assert.Equal("Done", Child<UILabel>(popup, "LB_description").text);
			popup.gameObject.SendMessage("OnButtonClick");
			Assert.Equal(0, ui.popupStackCount);
		}
