using System;
using SylaRiaFramework;
using UnityEngine;
using Xunit;

/// <summary>
/// The purchase screen as the host builds it: the item grid, weapons, boosts, share and review,
/// all asking through PopupInit, and the tutorial they wait on.
/// </summary>
public class PurchaseTests : GameTest
{
	const string Tile = "Resources/Item/ItemButton/", Weapon = "PurchaseScene/Weapon/WeaponAA/";
	const string Scene =
		"new " + Tile + "BG SpriteRenderer CommonSetting ItemButton\n" +
		"new " + Tile + "Icon SpriteRenderer CommonSetting SpriteSetting\n" +
		"new " + Tile + "Lock CommonSetting\nnew " + Tile + "Close CommonSetting\nnew " + Tile + "Annotation\n" +
		"set " + Tile + "BG ItemButton.Icon @" + Tile + "Icon\n" +
		"set " + Tile + "BG ItemButton.Lock @" + Tile + "Lock\n" +
		"set " + Tile + "BG ItemButton.Close @" + Tile + "Close\n" +
		"set " + Tile + "BG ItemButton.Annotation @" + Tile + "Annotation\n" +
		"new PurchaseScene/TuneUpItem TuneUpItem\n" +
		"set PurchaseScene/TuneUpItem TuneUpItem.ItemButton @Resources/Item/ItemButton\n" +
		"new " + Weapon + "Button SpriteRenderer WeaponButton\n" +
		"new " + Weapon + "Icon SpriteRenderer SpriteSetting\n" +
		"new " + Weapon + "Num TextMesh\nnew " + Weapon + "Limit TextMesh\n" +
		"set " + Weapon + "Button WeaponButton.weapon @" + Weapon + "Icon\n" +
		"set " + Weapon + "Button WeaponButton.weaponText @" + Weapon + "Num,@" + Weapon + "Limit";

	DataManager DM;
	ExplainManager EM;

	DataManager Open(bool tutorialDone = true)
	{
		DM = StartGame();
		WeaponButton.isFirstBuy = false;
		ItemButton.total_cnt = 0;
		Run(Scene);
		EM = SMonoBehaviour<ExplainManager>.Instance;
		for (int i = 0; tutorialDone && i < 18; i++) EM.isExplained[i] = true;
		Engine.Run(0.5f);
		return DM;
	}

	void Tap(string path) { Run("send " + path + " OnTouch"); Engine.Run(0.1f); }

	void Buy(string item) { Tap("PurchaseScene/TuneUpItem/" + item + "/BG"); Tap("PopupInit/Popup/Button"); }

	[Fact]
	public void ExploreGrid()
	{
		Open();
		Console.WriteLine(Show("PurchaseScene"));
		DM.Prod = 100;
		DM.touch = 30;
		Engine.Run(0.2f);
		Tap("PurchaseScene/TuneUpItem/touchProd1/BG");
		Console.WriteLine(Show("PopupInit"));
		Tap("PopupInit/Popup/Button");
		Console.WriteLine(Show("PopupInit"));
		Assert.Equal("touchProd1", DM.TouchprodName);
	}
}
