// Stand-in for the ad and analytics SDK wrappers (AdMob, AMoAd, Noah, Chartboost, IGAWorks,
// Adstir, Tapjoy, App Analytics): each is a MonoBehaviour singleton set in Awake. No ad is real
// and nothing is paid: the calls are logged and the shown/hidden state is kept.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AD_AdMob : MonoBehaviour
{
	public static AD_AdMob ins;
	public bool isBannerShow;
	public bool isInterstitialShow;
	public bool isBannerADXShow;
	public bool isInterstitialADXShow;
	/// <summary>interstitial 種別 → 広告ユニット ID（"a/b"）。</summary>
	public Dictionary<string, string> interstitialID = new Dictionary<string, string>();

	void Awake() { ins = this; }

	public IEnumerator ShowBanner() { Debug.Log("AdMob ShowBanner"); isBannerShow = true; yield break; }
	public void HideBanner() { Debug.Log("AdMob HideBanner"); isBannerShow = false; }
	public IEnumerator ShowInterstitial() { Debug.Log("AdMob ShowInterstitial"); isInterstitialShow = true; yield break; }
	public void HideInterstitial() { isInterstitialShow = false; }
	public void ShowBannerADX(string id) { Debug.Log("AdMob ShowBannerADX " + id); isBannerADXShow = true; }
	public void HideBannerADX() { isBannerADXShow = false; }
	public void ShowInterstitialADX(string id) { Debug.Log("AdMob ShowInterstitialADX " + id); isInterstitialADXShow = true; }
	public void HideInterstitialADX() { isInterstitialADXShow = false; }
}

public class AD_AMoAdManager : MonoBehaviour
{
	public static AD_AMoAdManager ins;
	/// <summary>読み込み中の interstitial の SID。実際の広告は無いので空のまま。</summary>
	public string targetSID = string.Empty;
	public bool isBannerShow;
	public bool isWebviewBannerShow;
	public bool isInterstitialShow;
	public bool isWebviewInterstitialShow;

	void Awake() { ins = this; }

	public IEnumerator ShowBanner() { Debug.Log("AMoAd ShowBanner"); isBannerShow = true; yield break; }
	public void HideBanner() { isBannerShow = false; }
	public IEnumerator ShowWebviewBanner() { Debug.Log("AMoAd ShowWebviewBanner"); isWebviewBannerShow = true; yield break; }
	public void HideWebviewBanner() { isWebviewBannerShow = false; }
	public IEnumerator ShowInterstitial() { Debug.Log("AMoAd ShowInterstitial"); isInterstitialShow = true; yield break; }
	public void HideInterstitial() { isInterstitialShow = false; }
	public IEnumerator ShowWebviewInterstitial() { Debug.Log("AMoAd ShowWebviewInterstitial"); isWebviewInterstitialShow = true; yield break; }
	public void HideWebviewInterstitial() { isWebviewInterstitialShow = false; }
}

public class AD_NoahManager : MonoBehaviour
{
	public static AD_NoahManager instance;
	/// <summary>SDK が起動したら true（Awake）。</summary>
	public static bool isConnected;
	public bool isShowingBanner;
	/// <summary>ユーザーがバナーを閉じたら true。この代役では閉じる操作が無い。</summary>
	public bool isHideForClose;

	void Awake() { instance = this; isConnected = true; }

	public void ShowBanner() { Debug.Log("Noah ShowBanner"); isShowingBanner = true; }
	public void HideBanner() { isShowingBanner = false; }
	public void OpenWall() { Debug.Log("Noah OpenWall"); }
	public bool IsOpenWallCheck() { return isConnected; }
}

public class AD_Chartboost : MonoBehaviour
{
	public static AD_Chartboost instance;

	void Awake() { instance = this; }

	public IEnumerator ShowInterstitial() { Debug.Log("Chartboost ShowInterstitial"); yield break; }
	/// <summary>動画は無いので報酬も無い。</summary>
	public IEnumerator ShowRewardVideo() { Debug.Log("Chartboost ShowRewardVideo"); yield break; }
}

public class AD_IGAWorks : MonoBehaviour
{
	public static AD_IGAWorks instance;

	void Awake() { instance = this; }

	public void FirstTimeExperience(string name) { Debug.Log("IGAWorks FirstTimeExperience " + name); }
}

public class AdstirPlugin : MonoBehaviour
{
	public static AdstirPlugin instance;
	public bool isShow;

	void Awake() { instance = this; }

	public void Show(string spot) { Debug.Log("Adstir Show " + spot); isShow = true; }
	public void HideAd() { isShow = false; }
}

public class AdstirInterstitialPlugin : MonoBehaviour
{
	public static AdstirInterstitialPlugin instance;

	void Awake() { instance = this; }

	public void Show(string spot) { Debug.Log("Adstir Interstitial Show " + spot); }
}

public class AdstirVideoReward : MonoBehaviour
{
	public static AdstirVideoReward instance;

	void Awake() { instance = this; }

	public void Init(string spotIdsKey) { Debug.Log("Adstir VideoReward Init " + spotIdsKey); }
	/// <summary>動画は無いので報酬も無い。</summary>
	public void Load(int spot) { Debug.Log("Adstir VideoReward Load " + spot); }
}

public class TapjoyLib : MonoBehaviour
{
	public static TapjoyLib instance;

	void Awake() { instance = this; }

	public void NotifyPid(string pid) { Debug.Log("Tapjoy NotifyPid " + pid); }
	/// <summary>オファーは無いのでポイントは 0。</summary>
	public void GetTapPoints() { Debug.Log("Tapjoy GetTapPoints: 0"); }
	public void GetShowOffers() { Debug.Log("Tapjoy GetShowOffers"); }
}

public class AppAnalyticsManager : MonoBehaviour
{
	public static AppAnalyticsManager instance;

	void Awake() { instance = this; }

	public void Count(string name, string category) { Debug.Log("AppAnalytics Count " + category + "/" + name); }
}
