using System.Collections;
using Xunit;

namespace Game.Tests
{
	// Items: how an item is used, by its type.
	[Collection("PlayerLoop")]
	public class ItemTests
	{
		[Fact]
		public void UseFollowsTheItemsTypeAndItsUsableFlag()
		{
			ConfigManager.inst.Init();
			Hashtable table = new Hashtable();
			table["headers"] = new ArrayList { "id", "type", "usable" };
			table["1"] = new ArrayList { "food", "food", 1 };
			table["2"] = new ArrayList { "vip", "vip", 1 };
			table["3"] = new ArrayList { "teleport", "randomteleport", 1 };
			table["4"] = new ArrayList { "rename", "player_rename", 1 };
			table["5"] = new ArrayList { "shield", "peaceshield", 1 };
			table["6"] = new ArrayList { "speedup", "speedup", 1 };
			table["7"] = new ArrayList { "locked_food", "food", 0 };
			ConfigManager.inst.AddData(ConfigConst.str_config_file_Item, table);

			Assert.Equal(ItemBaseUse.UseType.BatchUse, ItemBaseUse.Check(1));
			Assert.Equal(ItemBaseUse.UseType.DirectlyUse, ItemBaseUse.Check(2));
			Assert.Equal(ItemBaseUse.UseType.Custom, ItemBaseUse.Check(3));
			Assert.Equal(ItemBaseUse.UseType.NotUse, ItemBaseUse.Check(6));
			// An item that is not usable is never used, whatever its type.
			Assert.Equal(ItemBaseUse.UseType.NotUse, ItemBaseUse.Check(7));

			// Each custom type gets its own handler; the others the base one.
			Assert.IsType<RandomTeleportUse>(ItemBaseUse.Create(3));
			Assert.IsType<PlayerRenameUse>(ItemBaseUse.Create(4));
			Assert.IsType<CityBuffUse>(ItemBaseUse.Create(5));
			Assert.IsType<ItemBaseUse>(ItemBaseUse.Create(1));
		}
	}
}
