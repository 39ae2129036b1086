/*
 * Checks that NameManager.Initialize keeps only newline-separated lines of exactly two
 * comma-separated fields, and that a repeated key keeps its first name.
 */
using Xunit;

namespace Game.Tests
{
	// The HUD shows names through NameManager's key-to-name table.
	public class NameManagerTests
	{
		[Fact]
		public void TableKeepsTwoFieldLinesAndTheFirstOfRepeatedKeys()
		{
			NameManager names = new NameManager();
			names.Initialize("lord_1,Aldric\nbroken line\na,b,c\nlord_1,Other\nlord_2,Bera");
			Assert.Equal("Aldric", names.GetName("lord_1"));
			Assert.Equal("Bera", names.GetName("lord_2"));
			Assert.Null(names.GetName("a"));
			Assert.Null(names.GetName("missing"));
		}
	}
}
