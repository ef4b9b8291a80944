/*
 * Exercises the ad manager and its neighbours by building scenes with Run scripts and steering the
 * server through Server.binds: banner rotation by rate, each interstitial trigger, the cooldown
 * and per-type limits, the offer wall and billing popups, the reward page, DownloadManager
 * requests and sprite sources, LimitCall and the review prompts. Inter and TotalProdInter share
 * the close, wait and check steps, and Popup builds the command text for a popup prefab. Dispose
 * fails any test that logged an error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SylaRiaFramework;
using UnityEngine;
using Xunit;

/// <summary>
/// Ads, the offer wall, billing, review prompts and downloads, with the ad SDK stand-ins.
/// </summary>
public class AdTests : GameTest
{
	/// <summary>
	/// A TouchProd at ProdScene/TouchProd wired to a kobito sprite; the tap and review tests send
	/// OnTouch to it.
	/// </summary>
	const string TouchScene = "new Resources/kobito SpriteRenderer\nnew ProdScene/TouchProd TouchProd\nset ProdScene/TouchProd TouchProd.kobito @Resources/kobito\n";
	/// <summary>
	/// A RecieverButton that calls Close; Inter sends OnTouch to it to take the current
	/// interstitial down.
	/// </summary>
	const string CloseInter = "new AdManager/Close RecieverButton\nset AdManager/Close RecieverButton.callFuncName Close\n";
	const string ThreeResumes = "pause\nresume\npause\nresume\npause\nresume";	// pause_interstitial_cnt 3
	const string CAReward = "new CARewardManager CARewardManager\nnew CARewardManager/BackApp\nset CARewardManager CARewardManager.Obj_BackApp @CARewardManager/BackApp\n";

	public override void Dispose()
	{
		// Runs after the base cleanup and passes the captured output as the message, so a failure
		// shows what was logged.
		base.Dispose();
		Assert.True(Host.Errors == 0, Output.ToString());
	}

	/// <summary>
	/// Rates are given in the order of names and all six are needed; fewer throws
	/// IndexOutOfRangeException. BannerRates("0", "1", "0", "0", "0", "0") leaves only amoad with a
	/// weight.
	/// </summary>
	static void BannerRates(params string[] rates)
	{
		string[] names = { "admob", "amoad", "amoad_webview", "noah", "adstir", "adstir_googleadx" };
		for (int i = 0; i < names.Length; i++)
			Server.binds["banner_rate_jp_" + names[i]] = rates[i];
	}

	// Closes the last interstitial, waits out the 5 s cooldown, triggers; type's AdMob ad shows only
	// after delay_inter_time (0.5 s).
	void Inter(string type, Action trigger)
	{
		Run("send AdManager/Close OnTouch\nrun 5");
		// The first assert shows Close took the last interstitial down; the one after trigger
		// shows the new one does not appear at once.
		Assert.False(AD_AdMob.ins.isInterstitialShow);
		trigger();
		Assert.False(AD_AdMob.ins.isInterstitialShow);
		Run("run 0.6");
		Assert.True(AD_AdMob.ins.isInterstitialShow, type);
		Assert.Equal(type, AdManager.ins.interstitial_type);
	}

	void Inter(string type, string commands) { Inter(type, () => Run(commands)); }

	void TotalProdInter(DataManager DM)
	{
		Inter("total_prod_inter", () => {	// MasterTotalProdInter.csv: 10000 first
			DM.SetAddProd(10000);
			// Waits up to 2 seconds for the type to switch; Inter's 0.6 second run then checks
			// that the ad shows.
			Engine.RunUntil(() => AdManager.ins.interstitial_type == "total_prod_inter", 2f);
		});
	}

	// A popup prefab under Resources: controller, Title, Disp, Close, buttons "Wall_3_i" (and more).
	static string Popup(string P, string type, int buttons, string button = "")
	{
		// Creates the controller, Title and Disp text meshes wired to tmTitle and tmDisp, a Close
		// button that calls OnClose, and buttons Wall_3_1 to Wall_3_n under Pattern3 that call
		// Wall; Popup(P, "X", 3) gives Wall_3_1, Wall_3_2 and Wall_3_3.
		string s = "new " + P + " " + type + "\nnew " + P + "/Title TextMesh\nnew " + P + "/Disp TextMesh\n" +
			"set " + P + " " + type + ".tmTitle @" + P + "/Title\nset " + P + " " + type + ".tmDisp @" + P + "/Disp\n" +
			"new " + P + "/Close RecieverButton\nset " + P + "/Close RecieverButton.callFuncName OnClose\n";
		for (int i = 1; i <= buttons; i++) {
			string b = P + "/Pattern3/Wall_3_" + i;
			// Every capital B in the button template becomes the button's path, so the template
			// must hold no other B; "new B/text TextMesh TextOutLine\n" adds a text child to each
			// button.
			s += "new " + b + " RecieverButton\nset " + b + " RecieverButton.callFuncName Wall\n" + button.Replace("B", b);
		}
		return s + "set " + P + " " + type + ".Pattern3 @" + P + "/Pattern3\n";
	}

	[Fact]
	public void BannersRotateByTheirRates()
	{
		StartGame();
		Assert.True(Engine.RunUntil(() => AD_AdMob.ins.isBannerShow, 10f));	// after the start interstitial's cooldown

		BannerRates("0", "1", "0", "0", "0", "0");
		Run("run 31");	// banner_ad_switching_seconds 30
		Assert.False(AD_AdMob.ins.isBannerShow);
		Assert.True(AD_AMoAdManager.ins.isBannerShow);

		BannerRates("0", "0", "0", "0", "0", "0");
		Run(ThreeResumes + "\nrun 6");	// the interstitial takes the banner down for 5 s
		Assert.False(AD_AdMob.ins.isBannerShow || AD_AMoAdManager.ins.isBannerShow || AD_AMoAdManager.ins.isWebviewBannerShow);
	}

	[Fact]
	public void EachTriggerShowsItsInterstitialAfterTheDelay()
	{
		DataManager DM = StartGame();
		SMonoBehaviour<ExplainManager>.Instance.isExplained[16] = true;
		SMonoBehaviour<ExplainManager>.Instance.isExplained[17] = true;
		// A count of 2 matches the two OnTouch sends for tap_inter and a count of 1 the single
		// OnBuy for item_inter.
		Server.binds["tap_interstitial_cnt"] = "2";
		Server.binds["item_interstitial_cnt"] = "1";
		DM.SetAddProd(200);
		const string T = "Resources/Item/ItemButton/";
		Run(CloseInter + TouchScene +
			"new " + T + "BG SpriteRenderer CommonSetting ItemButton\nnew " + T + "Icon SpriteRenderer CommonSetting SpriteSetting\n" +
			"new " + T + "Lock CommonSetting\nnew " + T + "Close CommonSetting\nnew " + T + "Annotation\n" +
			"set " + T + "BG ItemButton.Icon @" + T + "Icon\nset " + T + "BG ItemButton.Lock @" + T + "Lock\n" +
			"set " + T + "BG ItemButton.Close @" + T + "Close\nset " + T + "BG ItemButton.Annotation @" + T + "Annotation\n" +
			"new PurchaseScene/TuneUpItem TuneUpItem\nset PurchaseScene/TuneUpItem TuneUpItem.ItemButton @Resources/Item/ItemButton\n" +
			"new PurchaseScene/AutoProd0/Add AutoProdAdd SpriteRenderer\nrun 0.2");
		// The start interstitial comes first, so every Inter below begins by closing it.
		Assert.True(Engine.RunUntil(() => AD_AdMob.ins.isInterstitialShow, 5f));
		Assert.Equal("start_inter", AdManager.ins.interstitial_type);

		Inter("tap_inter", "send ProdScene/TouchProd OnTouch\nsend ProdScene/TouchProd OnTouch");
		Inter("item_inter", "send PurchaseScene/TuneUpItem/touchProd1/BG OnBuy");
		Inter("pause_inter", ThreeResumes);
		Inter("autoprod_inter", string.Concat(Enumerable.Repeat("send PurchaseScene/AutoProd0/Add OnBuy\n", 5)));	// every 5th for 1-10
		TotalProdInter(DM);
	}

	[Fact]
	public void AdMobInterstitialsStopAtTheLimitOfTheirType()
	{
		DataManager DM = StartGame();
		// With a limit of 1 the first pause interstitial shows and the second round of three
		// resumes below shows nothing, though the type stays pause_inter.
		Server.binds["pause_limit_cnt"] = "1";
		Run(CloseInter);
		Assert.True(Engine.RunUntil(() => AD_AdMob.ins.isInterstitialShow, 5f));	// start

		Inter("pause_inter", ThreeResumes);
		Run("send AdManager/Close OnTouch\nrun 5\n" + ThreeResumes + "\nrun 1");
		Assert.Equal("pause_inter", AdManager.ins.interstitial_type);
		Assert.False(AD_AdMob.ins.isInterstitialShow);

		TotalProdInter(DM);	// another type keeps its own count

		AdManager.ins.baseTime = AdManager.ins.gameTime = 0;	// as before the time server answers
		Run("send AdManager/Close OnTouch\nrun 5");
		AdManager.ins.ShowInterstitial("tap_inter");
		Run("run 0.6");
		Assert.False(AD_AdMob.ins.isInterstitialShow);
		// With zero time the tap interstitial neither shows nor records oldtime_tap in
		// PlayerPrefs.
		Assert.False(PlayerPrefs.HasKey("oldtime_tap"));
	}

	[Fact]
	public void TheFreeButtonOpensTheWallOfTheServersOrder()
	{
		StartGame();
		SMonoBehaviour<ExplainManager>.Instance.isExplained[17] = true;
		const string P = "Resources/Prefab/FreePopup";
		Run(Popup(P, "WallController", 3) + CAReward + "new Ads TapjoyLib\n" +
			"new " + P + "/Pattern1\nnew " + P + "/Pattern2\n" +
			"set " + P + " WallController.Pattern1 @" + P + "/Pattern1\nset " + P + " WallController.Pattern2 @" + P + "/Pattern2\n" +
			"new Free FreeADButton SpriteRenderer\nnew Free/Text TextMesh\nset Free FreeADButton.Text @Free/Text\n" +
			"run 0.1\nsend Free OnTouch\nrun 0.1");

		string shown = Show("FreePopup");
		Assert.Contains("Pattern1 (inactive)", shown);
		Assert.Contains("Pattern2 (inactive)", shown);
		Assert.DoesNotContain("Pattern3 (inactive)", shown);	// wall_order: ca|tapjoy|noah
		// The popup text is entry 2 of the FreePopup table row.
		Assert.Contains("\"" + SMonoBehaviour<DataManager>.Instance.tableSomething["FreePopup"][2] + "\"", shown);

		// The first wall button opens the CA reward page: BackApp turns active and a WebViewObject
		// is created.
		Run("send FreePopup/Pattern3/Wall_3_1 OnTouch\nrun 0.5");
		Assert.True(Engine.Find("CARewardManager/BackApp").activeSelf);
		Assert.NotNull(Engine.Find("WebViewObject"));
		// Log captures the output of the run, so the other two walls and the closing tap points
		// call are checked by their log lines.
		string log = Log(() => Run("send FreePopup/Pattern3/Wall_3_2 OnTouch\nsend FreePopup/Pattern3/Wall_3_3 OnTouch\nsend FreePopup/Close OnTouch\nrun 0.1"));
		Assert.Contains("Tapjoy GetShowOffers", log);
		Assert.Contains("Noah OpenWall", log);
		Assert.Contains("Tapjoy GetTapPoints", log);
		Assert.Null(Engine.Find("FreePopup"));
	}

	[Fact]
	public void TheShopButtonShowsTheBillingLabelsAndPaysNothing()
	{
		StartGame();
		SMonoBehaviour<ExplainManager>.Instance.isExplained[17] = true;
		Run(Popup("Resources/Prefab/Popup/IABPopup", "InAppBillingController", 4, "new B/text TextMesh TextOutLine\n") +
			"new Shop ADButton SpriteRenderer\nnew Shop/Text TextMesh\nset Shop ADButton.Text @Shop/Text\n" +
			"run 0.1\nsend Shop OnTouch\nrun 0.1");

		string shown = Show("IABPopup");
		// Every label in iab_button_name, split on '|', must appear in the popup.
		foreach (string label in Server.GetBind("iab_button_name").Split('|'))
			Assert.Contains("\"" + label + "\"", shown);
		Assert.Contains("Wall_3_4 (inactive)", shown);	// three labels

		int chip = User.chip;
		Run("send IABPopup/Pattern3/Wall_3_1 OnTouch\nrun 1");
		// Tapping the first billing button leaves the chip count unchanged.
		Assert.Equal(chip, User.chip);
		Run("send IABPopup/Close OnTouch\nrun 0.1");
		Assert.Null(Engine.Find("IABPopup"));
	}

	[Fact]
	public void TheRewardPageOpensAndClosesOverTheBanner()
	{
		StartGame();
		Assert.True(Engine.RunUntil(() => AD_AdMob.ins.isBannerShow, 10f));
		Run(CAReward + "run 0.1\nsend CARewardManager OnOpen\nrun 1");
		Assert.False(AD_AdMob.ins.isBannerShow);
		Assert.True(Engine.Find("CARewardManager/BackApp").activeSelf);
		Assert.NotNull(Engine.Find("WebViewObject"));
		// Opening the reward page stores 1 under "car" in PlayerPrefs.
		Assert.Equal(1, PlayerPrefs.GetInt("car"));

		Run("send CARewardManager OnClose\nrun 0.5");
		Assert.False(Engine.Find("CARewardManager/BackApp").activeSelf);
		Assert.Null(Engine.Find("WebViewObject"));
		Assert.True(AD_AdMob.ins.isBannerShow);
		// A pause and resume after closing must not take the banner down again.
		Run("pause\nresume\nrun 1");
		Assert.True(AD_AdMob.ins.isBannerShow);
	}

	DownloadManager StartDownloads()
	{
		StartGame();
		Run("new Download DownloadManager\nrun 0.1");
		return DownloadManager.instance;
	}

	[Fact]
	public void RequestsGoOutInOrderWithTheServerTime()
	{
		DownloadManager dl = StartDownloads();
		List<string> got = new List<string>();
		WWWForm form = new WWWForm();
		form.AddField("a", "1");
		// The first request is a POST with field a=1 and the second a GET; the expected list puts
		// the first request's answer first, so the callbacks must come in call order.
		dl.HttpRequest(Server.APP_ROOT + "/la_JP/CSVAndroid/MasterTotalProdInter.csv", w => got.Add(w.text.Trim()), form);
		dl.HttpRequest(Server.APP_ROOT + "/la_JP/binds.csv", w => got.Add(w.text.Substring(0, 7)), null, false);

		Assert.True(Engine.RunUntil(() => got.Count == 2, 10f));
		Assert.Equal(new[] { "10000,100000,1000000,10000000", "banner_" }, got);
		long t;
		// The server time kept by DownloadManager must parse as a whole number.
		Assert.True(long.TryParse(dl.time, out t));
	}

	[Fact]
	public void SpritesLoadFromTheFileResourcesBundleAndWeb()
	{
		DownloadManager dl = StartDownloads();
		File.WriteAllBytes(Application.persistentDataPath + "/icon.png", Convert.FromBase64String(	// 2x3, as data/Android/icons/icon.png
			"iVBORw0KGgoAAAANSUhEUgAAAAIAAAADCAYAAAC56t6BAAAAEUlEQVR4nGP438DwH4QZMBgAy3kO9dAv3/8AAAAASUVORK5CYII="));
		dl.StartCoroutine(dl.Init());
		Dictionary<uint, Sprite> got = new Dictionary<uint, Sprite>();
		Action<Sprite[], uint> cb = (s, id) => got[id] = s[0];
		dl.GetSprite(DownloadManager.DOWNLOAD_TYPE.LOCAL, "icon.png", cb);
		dl.GetSprite(DownloadManager.DOWNLOAD_TYPE.RESOURCE, "ProdScene/TouchProd/DataFile/kobito0_0", cb);
		dl.GetSprite(DownloadManager.DOWNLOAD_TYPE.ASSETBUNDLE, null, "icons", "icon.png", cb);
		dl.GetSprite(DownloadManager.DOWNLOAD_TYPE.WWW, "https://cdn.example/Android/icons/icon.png", cb);
		uint last = DownloadManager.downloadIDSeq;

		Assert.True(Engine.RunUntil(() => got.Count == 4, 10f));
		// A height of 3 matches the 2x3 image written above, loaded from the file, the bundle and
		// the web.
		Assert.Equal(3f, got[last - 3].rect.height);
		Assert.Equal("ProdScene/TouchProd/DataFile/kobito0_0", got[last - 2].name);
		Assert.Equal(3f, got[last - 1].rect.height);
		Assert.Equal(3f, got[last].rect.height);
	}

	// ---- rules ----

	[Fact]
	public void AZeroRateIsNeverPicked()
	{
		StartGame();
		// amoad has weight 0 while admob and amoad_webview have 1 each.
		BannerRates("1", "0", "1", "0", "0", "0");
		bool zeroShown = false;
		// Twenty draws, with zeroShown kept across all of them, so an amoad banner at any draw
		// fails the test.
		for (int i = 0; i < 20; i++) {
			AdManager.ins.StartCoroutine(AdManager.ins.ShowBanner());
			Run("run 1");
			zeroShown |= AD_AMoAdManager.ins.isBannerShow;
		}
		Assert.False(zeroShown);
		Assert.True(AD_AdMob.ins.isBannerShow || AD_AMoAdManager.ins.isWebviewBannerShow);
	}

	[Fact]
	public void ASecondInterstitialInTheCooldownIsDroppedButCallsBack()
	{
		StartGame();
		Assert.True(Engine.RunUntil(() => AD_AdMob.ins.isInterstitialShow, 5f));
		bool called = false;

		// Asked for during the start interstitial's cooldown, item_inter is dropped but its
		// callback still runs.
		AdManager.ins.ShowInterstitial("item_inter", () => called = true);
		Run("run 1");

		Assert.True(called);
		Assert.Equal("start_inter", AdManager.ins.interstitial_type);
		Assert.False(AD_AdMob.ins.isInterstitialShow);
	}

	[Fact]
	public void TheLimitRefusesUntilTheIntervalPasses()
	{
		StartGame();
		Server.binds["RewardVideo_limit_cnt"] = "2";
		Server.binds["RewardVideo_limit_interval"] = "60";
		List<bool> got = new List<bool>();
		Action call = () => SNSManager.Instance.StartCoroutine(SNSManager.Instance.LimitCall("RewardVideo", got.Add, false));

		// With a limit of 2 the first two calls give true and the third false; 59 seconds later it
		// is still false, and after 61 seconds in all the fifth call gives true.
		call(); call(); call();
		AdManager.ins.gameTime += 59;
		call();
		AdManager.ins.gameTime += 2;
		call();

		Assert.Equal(new[] { true, true, false, false, true }, got);
	}

	[Fact]
	public void MilestonesPassedBeforeTheFirstCheckNeverShow()
	{
		DataManager DM = StartGame();
		DM.SetAddProd(20000);	// the start interstitial's cooldown holds the first check off
		Run("run 7");
		Assert.Equal("start_inter", AdManager.ins.interstitial_type);

		// Passing 100000, the next value in MasterTotalProdInter.csv, does bring the
		// total_prod_inter interstitial.
		DM.SetAddProd(100000);
		Run("run 1.6");
		Assert.Equal("total_prod_inter", AdManager.ins.interstitial_type);
	}

	[Fact]
	public void AFailedRequestCallsBackNullEachTryAndShowsTheErrorAfterTheLast()
	{
		DownloadManager dl = StartDownloads();
		List<bool> errorShownAtCall = new List<bool>();
		bool done = false;
		// Allows 3 tries; each failed try calls back with null, and isShowError is false at every
		// callback.
		dl.HttpRequest(Server.APP_ROOT + "/missing.csv", w => { Assert.Null(w); errorShownAtCall.Add(ServerManager.instance.isShowError); }, null, false, true, 5f, 3);
		// The test waits only on this request, then expects all three callbacks of the first one
		// to be in.
		dl.HttpRequest(Server.APP_ROOT + "/la_JP/binds.csv", w => done = true, null, false);

		Assert.True(Engine.RunUntil(() => done, 10f));
		Assert.Equal(new[] { false, false, false }, errorShownAtCall);
		// A single dialog button shows the error dialog opened exactly once, after the last try.
		Assert.Single(DialogManager.instance.GetComponentsInChildren<RecieverButton>(true));
	}

	// ---- review ----

	[Fact]
	public void ReviewIsAskedAtTheBindsPointsUntilRewarded()
	{
		DataManager DM = StartGame();
		Run(TouchScene + "run 0.2");
		Func<string> submit = () => {
			Assert.NotNull(Engine.Find("DialogManager/Dialog"));
			return Log(() => Run("send DialogManager/Dialog/Submit OnTouch\nrun 0.1"));
		};
		Assert.Null(Engine.Find("DialogManager/Dialog"));	// first start; review_start_cnt 3|10
		ReviewManager.instance.CheckPoint_Start();
		ReviewManager.instance.CheckPoint_Start();
		// The two CheckPoint_Start calls reach the third start, and the dialog shows entry 3 of
		// the ReviewPopup row.
		Assert.Contains("\"" + DM.tableSomething["ReviewPopup"][3] + "\"", Show("DialogManager"));
		// Submitting opens the review URL from the binds.
		Assert.Contains("OpenURL: " + Server.GetBind("review_url"), submit());

		DM.touch = 298;	// review_tap_cnt 300|3000
		Run("send ProdScene/TouchProd OnTouch\nrun 0.1");
		// At 299 taps no dialog opens; the next tap reaches 300 and opens it.
		Assert.Null(Engine.Find("DialogManager/Dialog"));
		Run("send ProdScene/TouchProd OnTouch\nrun 0.1");
		submit();
		ReviewManager.instance.CheckPoint_Share();	// review_share 1
		submit();

		PlayerPrefs.SetInt("is_review", 1);	// ReviewBoost's reward was given
		ReviewManager.instance.CheckPoint_Share();
		Assert.Null(Engine.Find("DialogManager/Dialog"));
	}
}
