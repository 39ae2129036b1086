using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The outside libraries' replacements, through the game's own code: the boot's language setup
	// reads the shipped language table through JsonFx and sets I2's language.
	[Collection("PlayerLoop")]
	public class LibrariesTests
	{
		const string LanguagePref = "I2 Language";

		[Fact]
		public void BootSetsTheLanguageFromTheShippedTableWhenNoneIsSaved()
		{
			Application.dataPath = Repo.Data("");
			PlayerPrefs.DeleteKey(LanguagePref);

			Language.Instance.Initialize();

			Assert.Equal("en", I2.Loc.LocalizationManager.CurrentLanguageCode);
			Assert.Equal("en", PlayerPrefs.GetString(LanguagePref));
			Assert.Equal("English", Language.Instance.GetLanguageName("en"));
			Assert.Equal(string.Empty, Language.Instance.GetLanguageName("xx"));
		}

		[Fact]
		public void BootKeepsALanguageThePlayerChose()
		{
			Application.dataPath = Repo.Data("");
			PlayerPrefs.SetString(LanguagePref, "fr");

			Language.Instance.Initialize();

			Assert.Equal("fr", PlayerPrefs.GetString(LanguagePref));
			PlayerPrefs.DeleteKey(LanguagePref);
		}
	}
}
