/*
 * Starts the game against the servers. It checks that DataManager fills its tables and fields from
 * them, and that a table which fails to load leaves the game unloaded, shows the server error and
 * logs no exception.
 */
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
		// endProd matches the fourth column of the story1 row in tableItem.
		Assert.Equal(double.Parse(DM.tableItem["story1"][3]), DM.endProd);
		Assert.Equal("touchProd0", DM.TouchprodName);
		Assert.NotEqual(string.Empty, Server.GetBind("banner_ad_switching_seconds"));
	}

	[Fact]
	public void ATableThatFailsToLoadLeavesTheGameUnloaded()
	{
		StartServers();
		Run("level Main\nnew GameManager DataManager AutoSave");
		// The servers must finish starting, within 10 seconds, before time is run forward for the
		// table load.
		Assert.True(Engine.RunUntil(() => ServerManager.instance.isServerInited, 10f));
		string log = null;
		Unreachable(() => log = Log(() => Engine.Run(61f)));	// the tables fail; past AutoSave's minute

		Assert.True(ServerManager.instance.isShowError);
		Assert.False(SMonoBehaviour<DataManager>.Instance.isLoadedAll);
		Assert.DoesNotContain("Exception", log);
	}
}
