/*
 * Checks that Block.LoadDefinitions builds each block from an XML file by its class attribute,
 * stores it in Block.list by id, leaves a null slot and a log line for a class it cannot find, and
 * reads a block's revert target, tags, material, drops and properties; and that BlockTypeTable
 * throws for an entry that cannot be made while an unknown name gives null.
 */
using System;
using System.IO;
using Xunit;

public class BlockDefinitionTests : GameTest
{
	private static string writeDefinitions(string _blocks)
	{
		string path = Path.Combine(Path.GetTempPath(), "blocks-" + Guid.NewGuid().ToString("N") + ".xml");
		// Every file gets the one material m, with mass 7 and liquid set, which the crop's
		// material assertions below depend on.
		File.WriteAllText(path, "<blocks><material id=\"m\" mass=\"7\" liquid=\"true\" />" + _blocks + "</blocks>");
		return path;
	}

	[Fact]
	public void DefinitionsMakeTheirClassesByTypeNameAndStoredKeyAndSkipUnknownOnes()
	{
		string path = BlockDefinitionTests.writeDefinitions(
			"<block id=\"0\" name=\"air\" class=\"PlainBlock\" material=\"m\" />" +
			"<block id=\"1\" name=\"crop\" class=\"CropBlock\" material=\"m\" revert=\"rock\" tags=\"GrowablePlant\"><drop event=\"Harvest\" name=\"corn\" count=\"3\" /><property name=\"BabyPlant\" value=\"seed\" /></block>" +
			"<block id=\"2\" name=\"ghost\" class=\"NoSuchBlock\" material=\"m\" />" +
			"<block id=\"3\" name=\"rock\" class=\"GjQ3OzMaOSo6PTw=\" material=\"m\" />");
		Block.LoadDefinitions(path);
		Assert.IsType<PlainBlock>(Block.list[0]);
		Assert.IsType<CropBlock>(Block.list[1]);
		Assert.Null(Block.list[2]);
		Assert.IsType<cl0015>(Block.list[3]);
		Assert.Contains("Block 'ghost' skipped: unknown class 'NoSuchBlock'", this.Printed);
		Block crop = Block.list[1];
		Assert.Equal(1, crop.blockID);
		// revert names the block rock, which is defined with id 3, so the reference resolves by
		// name to type 3.
		Assert.Equal(3, crop.revertBlock.type);
		Assert.True(crop.HasTag(BlockTags.GrowablePlant));
		Assert.True(crop.blockMaterial.IsLiquid);
		Assert.Equal(7, crop.blockMaterial.mass);
		Assert.Equal(3, crop.itemsToDrop[EnumDropEvent.Harvest][0].count);
		Assert.Equal("seed", crop.properties.Values["BabyPlant"]);
		Assert.True(crop.needsTicks);
	}

	[Fact]
	public void TableEntryThatCannotBeMadeThrowsAndAnUnknownNameGivesNull()
	{
		BlockTypeTable table = new BlockTypeTable();
		Exception ex = Assert.Throws<Exception>(() => table.CreateByName("GjQ3OzMUMSktMTw="));
		Assert.StartsWith("Class 'GjQ3OzMUMSktMTw=' not found! Msg: ", ex.Message);
		Assert.Null(table.CreateByName("gjq3ozmaoso6ptw="));
	}
}
