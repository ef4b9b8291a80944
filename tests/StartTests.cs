using SylaRiaFramework;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void TheGameLoadsItsTablesFromTheServer()
	{
		DataManager DM = StartGame();

		Assert.True(DM.tableProd.Count >= 2);
		Assert.Equal(double.Parse(DM.tableItem["story1"][3]), DM.endProd);
		Assert.Equal("touchProd0", DM.TouchprodName);
		Assert.NotEqual(string.Empty, Server.GetBind("banner_ad_switching_seconds"));
	}
}
