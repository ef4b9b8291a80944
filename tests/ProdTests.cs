/*
 * Checks the production loop through the game's own scene objects. It covers taps that add the
 * item's yield and throw a walker, producers bought from their rows that raise Speed and the
 * running total, a boost multiplying that growth, the save on quit with time away added on the
 * next start, and the end dialog. TouchScene and ProducerRows are host command strings that build
 * the needed templates, and BuyProducers combines StartGame, the rows and repeated OnBuy sends.
 */
using UnityEngine;
using Xunit;

public class ProdTests : GameTest
{
	/// <summary>
	/// Builds the walker template with a Rigidbody2D and a force of 300, the floating damage text
	/// template, and a TouchProd wired to the walker.
	/// </summary>
	const string TouchScene =
		"new Resources/ProdScene/TouchProd/kobito SpriteRenderer Rigidbody2D Kobito\n" +
		"set Resources/ProdScene/TouchProd/kobito Kobito.force 300\n" +
		"new Resources/Lib/EnemyManager/DamageTemplate TextMesh DamageTemplate\n" +
		"new ProdScene/TouchProd TouchProd SpriteRenderer\n" +
		"set ProdScene/TouchProd TouchProd.kobito @Resources/ProdScene/TouchProd/kobito\n" +
		"run 0.2";

	/// <summary>
	/// Builds one row template with Add, icon, meter and name children. AutoProdManager clones it
	/// for each producer under PurchaseScene.
	/// </summary>
	const string ProducerRows =
		"new Resources/Row CommonSetting\n" +
		"new Resources/Row/Add CommonSetting SpriteRenderer AutoProdAdd\n" +
		"new Resources/Row/AutoProd SpriteRenderer SpriteSetting\n" +
		"new Resources/Row/Meter CommonSetting TextMesh AutoProdMeter\n" +
		"new Resources/Row/Name CommonSetting TextMesh AutoProdName\n" +
		"new PurchaseScene/AutoProdManager AutoProdManager\n" +
		"set PurchaseScene/AutoProdManager AutoProdManager.AutoProd @Resources/Row\n" +
		"run 0.2";

	// Starts with the producer rows and prod to spend, then taps Add count times.
	DataManager BuyProducers(double prod, string key, int count)
	{
		DataManager DM = StartGame();
		Run(ProducerRows);
		DM.Prod = prod;
		for (int i = 0; i < count; i++)
			Run("send PurchaseScene/" + key + "/Add" + key + " OnBuy");
		return DM;
	}

	[Fact]
	public void ATapAddsTheItemsYieldCountsAndThrowsAWalker()
	{
		DataManager DM = StartGame();
		Run(TouchScene + "\nsend ProdScene/TouchProd OnTouch\nrun 0.1");

		// One tap adds column 4 of touchProd0's item row to Prod.
		Assert.Equal(double.Parse(DM.tableItem["touchProd0"][4]), DM.Prod);
		Assert.Equal(1, DM.touch);
		Assert.Contains("kobito0", Show("ProdScene"));
		Assert.Contains("\"+" + DM.tableItem["touchProd0"][4] + "\"", Show("ProdScene/TouchProd"));
		// The floating "+yield" text is gone after one second, and the walker is gone by five
		// seconds in all.
		Engine.Run(1f);
		Assert.DoesNotContain("DamageTemplate", Show("ProdScene/TouchProd"));
		Engine.Run(4f);
		Assert.DoesNotContain("kobito0", Show("ProdScene"));
	}

	[Fact]
	public void BoughtProducersMakeProductionEachSecond()
	{
		DataManager DM = BuyProducers(1000, "AutoProd0", 2);

		double perUnit = double.Parse(DM.tableProd["AutoProd0"][6]);
		double cost = double.Parse(DM.tableProd["AutoProd0"][3]);
		// Both purchases are expected to cost column 3, and Speed becomes column 6 times the
		// count.
		Assert.Equal(1000 - 2 * cost, DM.Prod);
		Assert.Equal(2, DM.autoprodNum["AutoProd0"]);
		Assert.Equal(2 * perUnit, DM.Speed);
		Engine.Run(0.1f);
		string row = Show("PurchaseScene/AutoProd0");
		Assert.Contains("\"" + (2 * perUnit).ToString("N1") + "/秒\"", row);
		Assert.Contains("\"こびと:2\"", row);

		double before = DM.sumprod;
		Engine.Run(10f);
		double grown = DM.sumprod - before;
		// Ten seconds should yield between eight and ten seconds of Speed, which allows for frame
		// timing.
		Assert.InRange(grown, DM.Speed * 8, DM.Speed * 10);

		// With boostX 3, production grows three times as fast, and the boost counter falls by
		// about ten over ten seconds.
		DM.boost = 100;
		DM.boostX = 3;
		before = DM.sumprod;
		Engine.Run(10f);
		Assert.InRange(DM.sumprod - before, DM.Speed * 3 * 8, DM.Speed * 3 * 10 + grown);
		Assert.InRange(DM.boost, 89, 91);
	}

	[Fact]
	public void ProducersCostWhatTheTableSays()
	{
		// 499 is expected to fall just below AutoProd1's price, so nothing is bought and Speed
		// stays 0.
		DataManager DM = BuyProducers(499, "AutoProd1", 1);
		Assert.Equal(0, DM.autoprodNum["AutoProd1"]);
		Assert.Equal(0, DM.Speed);
	}

	[Fact]
	public void AQuitThenARestartRestoresProdAndAddsTheTimeAway()
	{
		DataManager DM = BuyProducers(1000, "AutoProd0", 3);
		double speed = DM.Speed;
		// Quitting writes the save, and prod is read from it before the pause time is shifted.
		Engine.Quit();
		double saved = double.Parse(Memorizer.GetString("prod"));
		// As if the app had stayed closed for 100 seconds.
		Memorizer.SetString("onPauseTime", (double.Parse(Memorizer.GetString("onPauseTime")) - 100).ToString());
		Memorizer.Save(false);

		// Resetting the engine and clearing Memorizer.list makes the next start read the saved
		// file again.
		Engine.Reset();
		Memorizer.list.Clear();
		DM = StartGame();
		Engine.Run(0.1f);

		Assert.Equal(3, DM.autoprodNum["AutoProd0"]);
		Assert.Equal(speed, DM.Speed);
		// The restart should add between 100 and 110 seconds of Speed, the extra covering the
		// startup frames.
		Assert.InRange(DM.Prod, saved + speed * 100, saved + speed * 110);
		Assert.Equal("false", DM.isQuitBack);
	}

	[Fact]
	public void PassingTheEndValueShowsTheEndDialogOnce()
	{
		DataManager DM = StartGame();
		Run(TouchScene);
		// Two taps starting from endProd push Prod past it, yet only one end dialog appears.
		DM.Prod = DM.endProd;
		Run("send ProdScene/TouchProd OnTouch\nsend ProdScene/TouchProd OnTouch\nrun 0.1");

		Assert.Equal("true", DM.isEndDialog);
		Assert.Single(DialogManager.instance.GetComponentsInChildren<RecieverButton>(true));
		Assert.Contains(DM.tableSomething["EndDialog"][1], Show("DialogManager"));
	}
}
