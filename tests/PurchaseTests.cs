/*
 * Runs the purchase screen as built by host commands: the item grid, weapon button, boosts, share
 * buttons, review and attraction row, together with the tutorial steps that react to them. Open
 * starts the game, resets static counters, builds Scene and marks the tutorial done unless asked
 * not to. Tap sends OnTouch and runs a tenth of a second, and Buy taps a tile then confirms in
 * PopupInit's popup. Chip tests first set the user's chips through ServerManager.ChipAPI and wait
 * for the reply.
 */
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
	/// <summary>
	/// Paths of the item tile template and of the weapon row that Scene builds.
	/// </summary>
	const string Tile = "Resources/Item/ItemButton/", Weapon = "PurchaseScene/Weapon/WeaponAA/";
	/// <summary>
	/// Builds the tile template, with background, icon, lock, close and annotation wired into
	/// ItemButton, and the TuneUpItem grid that clones it. It also builds a weapon button whose
	/// weaponText takes the count and limit texts as a comma-separated list.
	/// </summary>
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

	/// <summary>
	/// Set by Open, so each test reads them only after Open.
	/// </summary>
	DataManager DM;
	ExplainManager EM;

	void Open(bool tutorialDone = true)
	{
		DM = StartGame();
		// These statics belong to the types rather than to a scene, so they are reset here before
		// the scene is built.
		WeaponButton.isFirstBuy = false;
		ItemButton.total_cnt = 0;
		Run(Scene);
		EM = SMonoBehaviour<ExplainManager>.Instance;
		// When tutorialDone is false the loop ends at once and the tutorial starts from step 0.
		for (int i = 0; tutorialDone && i < 18; i++) EM.isExplained[i] = true;
		Engine.Run(0.5f);
	}

	void Tap(string path) { Run("send " + path + " OnTouch"); Engine.Run(0.1f); }

	/// <summary>
	/// Taps the item's tile to open its popup, then confirms with the popup button.
	/// </summary>
	void Buy(string item) { Tap("PurchaseScene/TuneUpItem/" + item + "/BG"); Tap("PopupInit/Popup/Button"); }

	ItemButton Item(string key) { return Engine.Find("PurchaseScene/TuneUpItem/" + key + "/BG").GetComponent<ItemButton>(); }

	bool PopupOpen() { return Engine.Find("PopupInit/Popup").activeSelf; }

	[Fact]
	public void TheTutorialStepsFollowOneAnotherUntilAScriptTriggersTheNext()
	{
		Open(false);
		// Newlines are escaped before comparing, since Show prints texts with \n.
		Assert.Contains(DM.tableSomething["Explain0"][1].Replace("\n", "\\n"), Show("ExplainManager"));
		// Two Next taps finish steps 0 and 1. Step 2 waits and the panel becomes inactive.
		Tap("ExplainManager/Explain/Next");
		Tap("ExplainManager/Explain/Next");
		Assert.True(EM.isExplained[1]);
		Assert.False(EM.isExplained[2]);	// the 15th tap shows it
		Assert.Contains("Explain (inactive)", Show("ExplainManager"));

		// Starting at step 12, three Next taps reach step 15, and a fourth does not open 16 by
		// itself.
		EM.Explain(12);	// the first enemy beaten
		for (int i = 0; i < 3; i++) Tap("ExplainManager/Explain/Next");
		Assert.True(EM.isExplained[15]);
		Tap("ExplainManager/Explain/Next");
		Assert.False(EM.isExplained[16]);

		// With Prod 300 and ten producers, tapping AutoProd0UP1 opens step 16. Confirming buys it,
		// shows step 17 and raises the producer speed to 2.
		DM.Prod = 300;
		DM.autoprodNum["AutoProd0"] = 10;
		Engine.Run(0.2f);
		Tap("PurchaseScene/TuneUpItem/AutoProd0UP1/BG");
		Assert.True(EM.isExplained[16]);
		Tap("PopupInit/Popup/Button");
		Assert.Contains(DM.tableSomething["Explain17"][1].Replace("\n", "\\n"), Show("ExplainManager"));
		Assert.Equal(2, DM.autoprodSpeed["AutoProd0"]);

		Engine.Quit();
		// On the next start the saved progress keeps step 17 done and step 9 not, and step 0 is
		// not shown again.
		Engine.Reset();	// the next start, with ExplainManager awake before GameManager
		Memorizer.list.Clear();
		Run("new ExplainManager ExplainManager");
		DM = StartGame();
		Engine.Run(0.5f);
		EM = SMonoBehaviour<ExplainManager>.Instance;
		Assert.True(EM.isExplained[17]);
		Assert.False(EM.isExplained[9]);
		Assert.DoesNotContain(DM.tableSomething["Explain0"][1].Replace("\n", "\\n"), Show("ExplainManager"));
	}

	[Fact]
	public void TheGridPutsATilePerItemFourToARow()
	{
		Open();
		// Tiles sit 1.10 apart on both axes, starting at x -2.90 and y 0.33. AutoProd0UP2 is the
		// fifth tile and opens the second row.
		Assert.Contains("BG (-2.90, 0.33, -10.00)", Show("PurchaseScene/TuneUpItem/touchProd1"));	// touchProd0 takes no slot
		Assert.Contains("BG (-1.80, 0.33, -10.00)", Show("PurchaseScene/TuneUpItem/touchProd2"));
		Assert.Contains("BG (-2.90, -0.77, -10.00)", Show("PurchaseScene/TuneUpItem/AutoProd0UP2"));
		Assert.Null(Engine.Find("PurchaseScene/TuneUpItem/touchProd0"));
	}

	[Fact]
	public void AnItemUnlocksByTapsByItsPrerequisiteAndByProducers()
	{
		Open();
		// Status 2 means shown but locked, 3 means its prerequisite is unbought, and 1 means
		// buyable, which touchProd1 reaches at 30 taps.
		Assert.Equal(2, Item("touchProd1").status);	// touchProd0 is bought
		Assert.Equal(3, Item("touchProd2").status);	// touchProd1 is not
		DM.touch = 29;
		Engine.Run(0.1f);
		Assert.Equal(2, Item("touchProd1").status);
		DM.touch = 30;
		Engine.Run(0.1f);
		Assert.Equal(1, Item("touchProd1").status);

		Assert.Equal(2, Item("WeaponAAUP1").status);
		DM.Prod = 50;
		// Buying touchProd1 unlocks WeaponAAUP1, with its annotation flag set, and moves
		// touchProd2 from 3 to 2.
		Buy("touchProd1");
		Engine.Run(0.1f);
		Assert.Equal(1, Item("WeaponAAUP1").status);
		Assert.Equal("true", DM.itemAnnotation["WeaponAAUP1"]);
		Assert.Equal(2, Item("touchProd2").status);

		DM.autoprodNum["AutoProd0"] = 1;
		Engine.Run(0.1f);
		Assert.Equal(2, Item("AutoProd0UP1").status);
		// AutoProd0UP1 needs ten producers; one only shows it.
		DM.autoprodNum["AutoProd0"] = 10;
		Engine.Run(0.1f);
		Assert.Equal(1, Item("AutoProd0UP1").status);

		DM.itemStatus["AutoProd0UP2"] = 4;	// shown and closed: opens again while producers are owned
		Engine.Run(0.1f);
		Assert.Equal(0, DM.itemStatus["AutoProd0UP2"]);
	}

	[Fact]
	public void EachKindOfItemDoesItsPurchase()
	{
		Open();
		DM.Prod = 10000000;
		DM.touch = 300;
		DM.autoprodNum["AutoProd0"] = 10;
		DM.energy = 10;
		Engine.Run(0.2f);
		Buy("touchProd1");
		Assert.Equal("touchProd1", DM.TouchprodName);
		Engine.Run(0.1f);
		Buy("WeaponAAUP1");
		Assert.Equal(10, DM.weaponLimit["WeaponAA"]);
		Buy("AutoProd0UP1");
		Assert.Equal(2, DM.autoprodSpeed["AutoProd0"]);
		// Ten producers at speed 2 each give 20.
		Assert.Equal(20, DM.Speed);
		Buy("boost1");
		Assert.Equal(1, DM.itemNum["boost1"]);
		Buy("energy1");
		Assert.Equal(60f, DM.energy);
		// The five purchases cost 50, 500, 300, 1000 and 200 in the order bought.
		Assert.Equal(10000000 - 50 - 500 - 300 - 1000 - 200, DM.Prod);
		Assert.False(PopupOpen());

		Buy("touchProd2");
		Engine.Run(0.1f);
		// Buying a story item loads the Story level.
		Buy("story1");
		Assert.Equal("Story", Application.loadedLevelName);
	}

	[Fact]
	public void AnItemIsNotBoughtWhenProdIsShort()
	{
		Open();
		DM.touch = 30;
		// 48 is short of touchProd1's 50. The popup and filter stay up until Close hides both.
		DM.Prod = 48;
		Engine.Run(0.2f);
		Buy("touchProd1");
		Assert.Equal("touchProd0", DM.TouchprodName);
		Assert.Equal(48, DM.Prod);
		Assert.True(PopupOpen());
		Assert.True(Engine.Find("FilterManager/Filter").activeSelf);
		Tap("PopupInit/Popup/Close");
		Assert.False(PopupOpen());
		Assert.False(Engine.Find("FilterManager/Filter").activeSelf);
	}

	[Fact]
	public void AWeaponCostsMoreForEachOwnedAndStopsAtItsLimit()
	{
		Open();
		// 99 is short of the first weapon's 100. The popup stays open, so later taps confirm
		// again.
		DM.Prod = 99;
		Tap(Weapon + "Button");
		Tap("PopupInit/Popup/Button");
		Assert.Equal(0, DM.weaponNum["WeaponAA"]);
		DM.Prod = 1000;
		// Prices grow by half each time: 100, 150, 225. The fourth tap would cost 337.5, within
		// the remaining 525, but the limit of 3 stops it.
		for (int i = 0; i < 4; i++) Tap("PopupInit/Popup/Button");
		Assert.Equal(3, DM.weaponNum["WeaponAA"]);
		Assert.Equal(1000 - 100 - 150 - 225, DM.Prod);
		Assert.Contains("×3", Show(Weapon + "Num"));
		Assert.True(PopupOpen());
	}

	const string Boost = "Resources/PurchaseScene/BoostStart/BoostPopup";
	/// <summary>
	/// Account objects the chip and share requests go through.
	/// </summary>
	const string Accounts = "new CommonUIDManager CommonUIDManager\nnew CommonUIDManager/CommonUID_CANVAS\nnew CommonUIDManager/Form_VLG/Verify_LE/Text Text\n";

	void AddChips(int chips)
	{
		bool done = false;
		// Waits up to ten seconds for the ChipAPI callback to report success.
		ServerManager.instance.ChipAPI("test", chips, delegate(bool res) { done = res; });
		Assert.True(Engine.RunUntil(() => done, 10f));
	}

	[Fact]
	public void ABoostIsPaidInChipsAndRefusedWithTooFew()
	{
		Open();
		// Adds the difference so the balance becomes exactly 30.
		AddChips(30 - User.chip);
		Run(Accounts +
			"new " + Boost + " BoostPopup Animator\n" +
			"new " + Boost + "/Popup/Title TextMesh\nnew " + Boost + "/Popup/Explain TextMesh\n" +
			"new " + Boost + "/Popup/bt_buy1 SpriteRenderer BoostBuy\nnew " + Boost + "/Popup/bt_buy2 SpriteRenderer BoostBuy\n" +
			"new " + Boost + "/Popup/Close Close\nset " + Boost + "/Popup/Close Close.Popup @" + Boost + "\n" +
			"new PurchaseScene/BoostStart SpriteRenderer BoostStart\n" +
			"new PurchaseScene/BoostText TextMesh BoostText\nnew PurchaseScene/BoostText/Sub TextMesh\n" +
			"set PurchaseScene/BoostText BoostText.SubExplain @PurchaseScene/BoostText/Sub");
		Engine.Run(0.5f);
		Assert.Contains("\"所持チップ:30枚\"", Show("PurchaseScene/BoostText"));

		Tap("PurchaseScene/BoostStart");
		Assert.Contains("\"所持チップ:30枚\"", Show("BoostPopup/Popup/Explain"));
		Tap("BoostPopup/Popup/bt_buy2");	// 40 chips
		Assert.Equal(0, DM.boost);
		Tap("BoostPopup/Popup/Close");
		Assert.Null(Engine.Find("BoostPopup"));

		Tap("PurchaseScene/BoostStart");
		Tap("BoostPopup/Popup/bt_buy1");	// 20 chips
		// The 20-chip boost leaves 10 chips, sets boostX to 2 and closes the popup.
		Assert.True(Engine.RunUntil(() => DM.boost > 0, 10f));
		Assert.Equal(10, User.chip);
		Assert.Equal(2, DM.boostX);
		Assert.Null(Engine.Find("BoostPopup"));
	}

	[Fact]
	public void TheShareButtonsShareTheProductionThroughTheShareSheet()
	{
		Open();
		const string S = "PurchaseScene/Share/";
		Run(Accounts + "new " + S + "ShareButton SpriteRenderer ShareButton\n" +
			"new " + S + "ShareBoost SpriteRenderer ShareBoost\nnew " + S + "ShareBoost/Text TextMesh\n" +
			"set " + S + "ShareBoost ShareBoost.Text @" + S + "ShareBoost/Text\n" +
			"new " + S + "Twitter SpriteRenderer LinkTwitter\nnew " + S + "Facebook SpriteRenderer LinkFaceBook\n" +
			"new " + S + "Line SpriteRenderer LinkLine\nnew " + S + "TwitterBoost LinkTwitterBoost\nnew " + S + "FacebookBoost LinkFaceBookBoost\n" +
			"new StatusScene/Achievement/Enemy0/Button SpriteRenderer AchievementButton\nnew StatusScene/Achievement/Enemy0/Icon SpriteSetting\n" +
			"set StatusScene/Achievement/Enemy0/Button AchievementButton.Icon @StatusScene/Achievement/Enemy0/Icon");
		DM.sumprod = 123456;
		Engine.Run(0.5f);
		// sumprod 123456 appears in the shared text as 12.35万.
		string text = "へーまんを12.35万作りました！";
		int chips = User.chip;
		// Each entry names the button to tap, and "OK" means the popup must also be confirmed.
		// Every path should hand the same text to the share sheet.
		foreach (string taps in new[] { "ShareButton OK", "ShareBoost OK", "Twitter", "Facebook", "Line", "TwitterBoost", "FacebookBoost", "Achievement OK" }) {
			Intent.lastText = null;
			string[] t = taps.Split(' ');
			Tap(t[0] == "Achievement" ? "StatusScene/Achievement/Enemy0/Button" : S + t[0]);
			if (t.Length > 1) Tap("PopupInit/Popup/Button");
			Assert.Equal(text, Intent.lastText);
		}
		Assert.Equal("achievement", SMonoBehaviour<PopupInit>.Instance.shareType);
		// The share reward, set by the shareChip bind, arrives within six seconds and is credited
		// only once.
		Engine.Run(6f);
		Assert.Equal(chips + int.Parse(Server.GetBind("shareChip", 0)), User.chip);
		Tap(S + "ShareBoost");
		Tap("PopupInit/Popup/Button");
		Engine.Run(6f);
		Assert.Equal(chips + int.Parse(Server.GetBind("shareChip", 0)), User.chip);	// 一度だけ
	}

	[Fact]
	public void TheReviewOpensTheStoreAndGivesItsChipsOnce()
	{
		Open();
		Run(Accounts + "new ReviewIcon SpriteRenderer\nnew PurchaseScene/Review SpriteRenderer ReviewBoost\nnew PurchaseScene/Review/Text TextMesh\n" +
			"set PurchaseScene/Review ReviewBoost.Text @PurchaseScene/Review/Text");
		Engine.Run(0.5f);
		int chips = User.chip;
		// Console output is captured to see the store URL the review opens.
		var log = new System.IO.StringWriter();
		var console = Console.Out;
		Console.SetOut(log);
		try {
			for (int i = 0; i < 2; i++) {
				Tap("PurchaseScene/Review");
				Tap("PopupInit/Popup/Button");
				Assert.False(PopupOpen());
				Engine.Run(3f);
				// Both rounds leave the balance at 20 above the start, so the second review adds
				// nothing.
				Assert.Equal(chips + 20, User.chip);
			}
		} finally {
			Console.SetOut(console);
		}
		Assert.Contains("OpenURL: https://store.example/sylaria", log.ToString());
	}

	[Fact]
	public void TheAttractionButtonsStandInARowOfThoseTheBindsAllow()
	{
		Open();
		const string A = "PurchaseScene/Attraction/";
		Run("new " + A + "IAB\nnew " + A + "Wall\nnew " + A + "Review\nnew " + A + "Share\nnew PurchaseScene/Attraction AttractionController\n" +
			"set PurchaseScene/Attraction AttractionController.OBJ_IAB @" + A + "IAB\n" +
			"set PurchaseScene/Attraction AttractionController.OBJ_Wall @" + A + "Wall\n" +
			"set PurchaseScene/Attraction AttractionController.OBJ_Review @" + A + "Review\n" +
			"set PurchaseScene/Attraction AttractionController.OBJ_Share @" + A + "Share");
		Engine.Run(0.1f);
		// With four buttons the row spans -1.80 to 1.80 in steps of 1.20. When the review button
		// is hidden, the remaining three centre on 0 as -1.20, 0.00 and 1.20.
		Assert.Contains("Share (1.80,", Show(A + "Share"));
		Assert.Contains("IAB (-1.80,", Show(A + "IAB"));
		Server.binds["is_review_popup_disp"] = "0";
		Engine.Run(0.1f);
		Assert.Contains("Review (inactive)", Show(A + "Review"));
		Assert.Contains("Share (1.20,", Show(A + "Share"));
		Assert.Contains("Wall (0.00,", Show(A + "Wall"));
	}
}
