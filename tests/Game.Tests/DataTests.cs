/*
 * Checks the data-table reader against the game's tables and the frame-driven animated float, each
 * test starting from a reset world. One test reads a whole list table field by field, another
 * reads keyed and grouped tables and a missing table, and the last runs the engine loop until the
 * float settles.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The data tables and the animated float.
/// </summary>
public class DataTests
{
	/// <summary>
	/// xUnit builds a new instance for every test, so each test starts from a reset world.
	/// </summary>
	public DataTests()
	{
		Engine.ResetWorld();
	}

	[Fact]
	public void ATableReadsEveryRowWithItsFields()
	{
		List<IAPItemData> items = DataReader.LoadImportData<IAPItemData>("IAPItemData");

		Assert.Equal(4, items.Count);
		Assert.Equal("coins_small", items[0].iapName);
		Assert.Equal(1000, items[0].goldCount);
		Assert.Equal("$0.99", items[0].price);
		Assert.Equal("coins_1", items[0].goldIcon.name);
		Assert.Equal(1, items[3].adsFree);

		MissionData boss = DataReader.LoadImportData<MissionData>("MissionData")[5];
		Assert.Equal(MissionTypeProxy.Boss, boss.missionType);
		Assert.Equal(2000, boss.hardReward);
	}

	[Fact]
	public void KeyedTablesFindTheirRowsAndAMissingTableIsEmpty()
	{
		Dictionary<string, ShopData> shop = DataReader.LoadTable<string, ShopData>("ShopData", "ID");
		Assert.Equal(10, DataReader.GetTableRow(shop, "remove_ads").Price);
		Assert.Null(DataReader.GetTableRow(shop, "no such row"));

		// Rows are grouped under their MapID, so one key can hold several rows.
		Dictionary<string, List<MonsterData>> monsters = DataReader.LoadTableList<string, MonsterData>("MonsterData", "MapID");
		Assert.Single(DataReader.GetTableList(monsters, "Desert"));

		// A table with no data gives an empty collection from both loaders, not null or an
		// exception.
		Assert.Empty(DataReader.LoadImportData<LevelData>("NoSuchTable"));
		Assert.Empty(DataReader.LoadTable<string, ShopData>("NoSuchTable", "ID"));
	}

	[Fact]
	public void AnAnimatedFloatReachesItsTargetThroughTheLoop()
	{
		float shown = 0f;
		// The callback is how the test sees each new value.
		AnimatedFloat alpha = new AnimatedFloat(0f, value => shown = value, 0.5f);

		alpha.Target = 1f;
		Engine.Frame(0.1f);
		Assert.True(alpha.IsAnimating);
		Assert.InRange(shown, 0.001f, 0.999f);

		// These ten frames bring the total to 1.1 s, and the value must then land exactly on the
		// target with the animation stopped.
		for (int i = 0; i < 10; i++)
		{
			Engine.Frame(0.1f);
		}
		Assert.Equal(1f, shown);
		Assert.False(alpha.IsAnimating);
	}
}
