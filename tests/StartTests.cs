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

	[Fact]
	public void ATableThatFailsToLoadLeavesTheGameUnloaded()
	{
		string server = System.Environment.GetEnvironmentVariable("SYLARIA_SERVER");
		StartServers();
		Run("level Main\nnew GameManager DataManager AutoSave");
		Assert.True(Engine.RunUntil(() => ServerManager.instance.isServerInited, 10f));
		System.Environment.SetEnvironmentVariable("SYLARIA_SERVER", "http://127.0.0.1:9");	// the tables fail
		string log;
		try {
			log = Log(() => Engine.Run(61f));	// past AutoSave's minute
		} finally {
			System.Environment.SetEnvironmentVariable("SYLARIA_SERVER", server);
		}

		Assert.True(ServerManager.instance.isShowError);
		Assert.False(SMonoBehaviour<DataManager>.Instance.isLoadedAll);
		Assert.DoesNotContain("Exception", log);
	}
}
