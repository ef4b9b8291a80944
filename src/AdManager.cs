/*
 * Picks and shows banner and interstitial ads from several ad networks, using weights and switches
 * read from server binds. Init waits for the server and the network singletons, parses the config,
 * then loops in IUpdate to re-pick a banner on a timer. Interstitial triggers (taps, resumes,
 * production counts, production totals) all funnel into ShowInterstitial, which draws a network
 * and arms delayInter; Update counts that down and calls ShowInterByType. A queue of WWW requests,
 * drained in order by Update, loads the server time and the total-production table. gameTime
 * follows that server time between fetches.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Kept as a single instance across scenes: Start destroys any later copy.
/// </summary>
public class AdManager : MonoBehaviour, IRecieverMessage {
	public static AdManager ins = null;
	public static AdManager instance{ get{ return ins; } }
	/// <summary>
	/// Holds the trigger name of the last drawn interstitial, such as "start_inter"; the network
	/// methods strip "_inter" from it to build their keys.
	/// </summary>
	[System.NonSerialized]
	public string interstitial_type = "start_inter";
	/// <summary>
	/// Set only by the callback of the first "start_inter" request in Init.
	/// </summary>
	public bool isInited;
	public bool ableShowNoahBanner = true;
	public Action OnShowTotalProdInter;
	/// <summary>
	/// Server time in seconds as returned by the time request; 0 until a response parses.
	/// </summary>
	public long baseTime;
	/// <summary>
	/// baseTime advanced in whole seconds by SyncTimer.
	/// </summary>
	public long gameTime;
	/// <summary>
	/// Value of Time.realtimeSinceStartup at which gameTime was last synced.
	/// </summary>
	public float deviceTime;
	/// <summary>
	/// Flattened [low, high] pairs, one pair per '|' entry of the range bind; autoProdCnt and
	/// autoProdCntMAX are indexed by pair.
	/// </summary>
	private int[] 	autoProdRange;
	private int[] 	autoProdCntMAX;
	private int[] 	autoProdCnt;
	private int 					pauseCnt;
	private bool 					isShowBanner = true;
	private int 					bannerAdSwitchingSeconds;
	private bool 					isBannerChangeTransaction;
	private int 					oldShowBannerID = -1;
	private int 					nowShowBannerID = -1;
	/// <summary>
	/// One pending callback slot: a non-null callback to ShowInterstitial replaces an earlier one,
	/// and a null one leaves it in place.
	/// </summary>
	private Action 					delayCallback;
	/// <summary>
	/// While above zero, interstitials are refused and banners stay paused; Update counts it down
	/// and resumes banners at zero.
	/// </summary>
	private float 					interDeactiveTimer;
	/// <summary>
	/// Handled head first by ProcessRequest, one entry per frame at most.
	/// </summary>
	private List<RequestData> 		requestQueue = new List<RequestData>();
	private bool 					initedTotalProdInter;
	private double 					totalProdOld;
	/// <summary>
	/// Production thresholds from the CSV; stays null until that response arrives.
	/// </summary>
	private double[] 				totalProdTarget;
	/// <summary>
	/// Index of the next threshold to cross; totalProdMax is how many thresholds parsed.
	/// </summary>
	private int 					totalProdLv;
	private int 					totalProdMax;
	/// <summary>
	/// Shows a pause interstitial every pauseCntMAX resumes; Init overwrites this default with the
	/// parsed bind.
	/// </summary>
	private int 					pauseCntMAX = 1;
	private int 					tapCnt;
	/// <summary>
	/// Default tap count, kept if the bind does not parse as an int.
	/// </summary>
	private int tap_interstitial_cnt = 50;
	private string careward_key = string.Empty;
	private string tapjoy_stage_cpe = string.Empty;
	private int 					selectAdInter;
	private string					selectAdInterType = string.Empty;
	/// <summary>
	/// Seconds left before the drawn interstitial is shown; Update acts when it reaches zero.
	/// </summary>
	private float 					delayInter;
	/// <summary>
	/// Pairs a pending request with its completion handler and the params that handler and the log
	/// read back.
	/// </summary>
	public struct RequestData {
		public WWW www;
		public Action<string, Dictionary<string, string>> action;
		public Dictionary<string, string> param;
	}
	/// <summary>
	/// Filled as language file, then network name; INTER_RATE_KEY adds the trigger name without
	/// "_inter" between them.
	/// </summary>
	readonly string BANNER_RATE_KEY = "banner_rate_{0}_{1}";
	readonly string INTER_RATE_KEY = "inter_rate_{0}_{1}_{2}";
	readonly string BANNER_AD_SWITCHING_SECONDS_KEY = "banner_ad_switching_seconds";
	readonly string AI_RANGE_KEY = "autoprod_interstitial_range";
	readonly string AI_CNT_KEY = "autoprod_interstitial_cnt";
	readonly string PAUSE_CNT_KEY = "pause_interstitial_cnt";
	readonly string URL_TIME = "https://time.example/library/login_api/time.php";
	/// <summary>
	/// The index in this array is the banner type used by ShowBannerByType and HideBanner; index 3
	/// is the one ableShowNoahBanner can exclude.
	/// </summary>
	readonly string[] bannerTypeNames = new string[]{"admob", "amoad", "amoad_webview", "noah", "adstir", "adstir_googleadx"};
	/// <summary>
	/// The index in this array is the type handled by ShowInterByType.
	/// </summary>
	readonly string[] interTypeNames = new string[]{"admob", "amoad", "amoad_webview", "chartboost", "chartboost_video", "adstir", "adstir_video", "adstir_googleadx"};
	readonly string PATH_MASTER_TOTAL_PROD_INTER = "{0}/{1}/{2}/MasterTotalProdInter.csv";
	/// <summary>
	/// Nine hours past the Unix epoch, so times formatted from it read nine hours ahead of UTC.
	/// </summary>
	readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 9, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// A "Close" message runs HideInterstitial, which also fires any pending interstitial callback.
	/// </summary>
	public void OnRecieve(string callFuncName, GameObject sender, string param){
		if(callFuncName == "Close"){
			HideInterstitial();
		}
	}

	/// <summary>
	/// Pauses banners now; Update resumes them once the timer runs out.
	/// </summary>
	public void DeactiveInterstitial(float interDeactiveTime=1f){
		PauseShowingBanner();
		interDeactiveTimer = interDeactiveTime;
	}
	public void DelayInterCallback(){
		if(delayCallback!=null){
			delayCallback();
			delayCallback = null;
		}
	}
	public void PauseShowingBanner(){
		isShowBanner = false;
		StartCoroutine(HideBanner());
	}
	public void ResumeShowingBanner(){
		isShowBanner = true;
		StartCoroutine(ShowBanner());
	}
	/// <summary>
	/// Draws one banner network by weight and swaps to it; the flag isBannerChangeTransaction makes
	/// an overlapping call return early, and it is cleared on every exit after being set.
	/// </summary>
	public IEnumerator ShowBanner(){
		if(SylaRiaFramework.GV.GetBool("no_ad")){
			PauseShowingBanner();
			yield break;
		}

		if (!isShowBanner)
			yield break;

		if(isBannerChangeTransaction)
			yield break;
		isBannerChangeTransaction = true;

		ableShowNoahBanner = true;
		// When AD_NoahManager.instance is null the Noah banner stays allowed.
		if(AD_NoahManager.instance!=null){
			if(!AD_NoahManager.isConnected || AD_NoahManager.instance.isHideForClose){
				ableShowNoahBanner = false;
			}
		}
			
		float[] rates = new float[bannerTypeNames.Length];
		float totalRate = 0f;
		for(int i=0; i<rates.Length; i++){
			// A skipped entry keeps rate 0 and is skipped again in the pick loop, so both loops
			// agree.
			if(i==3 && !ableShowNoahBanner) continue;
			float.TryParse(SylaRiaFramework.Server.GetBind(string.Format(BANNER_RATE_KEY, SylaRiaFramework.User.languageFile, bannerTypeNames[i])), out rates[i]);
			totalRate += rates[i];
		}
		// Weighted draw: with rates {2, 0, 1}, totalRate is 3, and a draw of 2.5 falls past [0, 2)
		// and the empty [2, 2) into [2, 3), so index 2 is chosen.
		float rnd = UnityEngine.Random.Range(0f, totalRate);
		// All rates zero or unparsed gives totalRate 0, so no banner is picked.
		if(rnd<=0){
			isBannerChangeTransaction = false;
			yield break;
		}

		float minRange = 0f;
		float maxRange = 0f;
		for(int i=0; i<rates.Length; i++){
			if(i==3 && !ableShowNoahBanner) continue;
			maxRange += rates[i];
			if(minRange <= rnd && rnd < maxRange){
				nowShowBannerID = i;
				// Re-picking the banner already shown leaves it up without hiding it.
				if(nowShowBannerID != oldShowBannerID){
					// HideBanner resets oldShowBannerID to -1, so the new ID is stored only after
					// it finishes.
					yield return StartCoroutine(HideBanner());
					oldShowBannerID = nowShowBannerID;
					yield return StartCoroutine(ShowBannerByType(i));
				}
				break;
			}
			minRange += rates[i];
		}
		isBannerChangeTransaction = false;
	}
	IEnumerator ShowBannerByType(int type){
		switch(type){
		case 0:
			yield return StartCoroutine(AD_AdMob.ins.ShowBanner());
			break;
		case 1:
			yield return StartCoroutine(AD_AMoAdManager.ins.ShowBanner());
			break;
		case 2:
			yield return StartCoroutine(AD_AMoAdManager.ins.ShowWebviewBanner());
			break;
		case 3:
			AD_NoahManager.instance.ShowBanner();
			break;
		case 4:
			AdstirPlugin.instance.Show("adstir_banner");
			break;
		case 5:
			AD_AdMob.ins.ShowBannerADX(SylaRiaFramework.Server.GetBind("adstir_banner_googleadx"));
			break;
		}
	}
	/// <summary>
	/// Stores the callback first so every early exit that calls DelayInterCallback or
	/// HideInterstitial can fire it.
	/// </summary>
	public void ShowInterstitial(string interstitialType, Action callback=null) {
		if (callback != null)
			delayCallback = callback;

		if(SylaRiaFramework.GV.GetBool("no_ad")){
			// Blocks interstitials and keeps banners paused for 9999 seconds.
			DeactiveInterstitial(9999f);
			DelayInterCallback();
			return;
		}

		if (interDeactiveTimer > 0)
		{
			HideInterstitial();
			return;
		}
		
		if(SylaRiaFramework.Server.GetBind("admode_inter")!="1"){
			DelayInterCallback();
			return;
		}

		if(SylaRiaFramework.Server.GetBind("is_start_interstitial")=="0" && interstitialType=="start_inter"){
			DelayInterCallback();
			return;
		}

		// Returns while an AMoAd target is set without firing the callback, which stays pending.
		if(AD_AMoAdManager.ins.targetSID!=string.Empty)return;

		interstitial_type = interstitialType;
		// For example "start_inter" becomes "start", giving keys like
		// inter_rate_{lang}_start_admob.
		string sType = interstitial_type.Replace("_inter", string.Empty);
		float[] rates = new float[interTypeNames.Length];
		float totalRate = 0f;
		for(int i=0; i<rates.Length; i++){
			float.TryParse(SylaRiaFramework.Server.GetBind(string.Format(INTER_RATE_KEY, SylaRiaFramework.User.languageFile, sType, interTypeNames[i])), out rates[i]);
			totalRate += rates[i];
		}
		float rnd = UnityEngine.Random.Range(0f, totalRate);
		if(rnd<=0){
			DelayInterCallback();
			return;
		}

		// Set before the pick, so the next 5 seconds refuse further interstitials and hide banners
		// even if the draw matches no range.
		DeactiveInterstitial(5f);

		float minRange = 0f;
		float maxRange = 0f;
		for(int i=0; i<rates.Length; i++){
			maxRange += rates[i];
			if(minRange <= rnd && rnd < maxRange){
				selectAdInter = i;
				selectAdInterType = sType;
				float.TryParse(SylaRiaFramework.Server.GetBind("delay_inter_time"), out delayInter);
				// The show waits at least 0.1 seconds so Update handles it on a later frame.
				if(delayInter<=0)delayInter = 0.1f;
				// Update hides this indicator when the delayed show fires.
				IndicatorManager.instance.Show(this.gameObject);
				break;
			}
			minRange += rates[i];
		}
	}
	public void ShowRewardVideo() {
		Debug.Log("chartboost reward video");
		StartCoroutine(AD_Chartboost.instance.ShowRewardVideo());
	}
	/// <summary>
	/// Hides whichever banner type oldShowBannerID records, waiting on the providers that expose a
	/// showing flag, then pauses half a second before clearing the ID.
	/// </summary>
	public IEnumerator HideBanner(){
		if(oldShowBannerID == -1)
			yield break;
			
		if(oldShowBannerID == 0){
			if(AD_AdMob.ins != null) {
				AD_AdMob.ins.HideBanner();
				while(AD_AdMob.ins.isBannerShow)yield return null;
			}
		} else if(oldShowBannerID == 1){
			if(AD_AMoAdManager.ins != null) {
				AD_AMoAdManager.ins.HideBanner();
			}
		} else if(oldShowBannerID == 2){
			if(AD_AMoAdManager.ins != null) {
				AD_AMoAdManager.ins.HideWebviewBanner();
			}
		} else if(oldShowBannerID == 3){
			if(AD_NoahManager.instance != null) {
				AD_NoahManager.instance.HideBanner();
				while (AD_NoahManager.instance.isShowingBanner) yield return null;
			}
		} else if(oldShowBannerID == 4){
			if(AdstirPlugin.instance != null) {
				AdstirPlugin.instance.HideAd();
			}
		} else if(oldShowBannerID == 5){
			AD_AdMob.ins.HideBannerADX();
		}
		yield return new WaitForSeconds(0.5f);
		oldShowBannerID = -1;
	}

	/// <summary>
	/// Fires the pending callback first, then asks every network to hide, whichever one was
	/// showing.
	/// </summary>
	public void HideInterstitial() {
		DelayInterCallback();
		if(AD_AdMob.ins!=null){
			AD_AdMob.ins.HideInterstitial();
		}
		if(AD_AdMob.ins!=null) {
			AD_AdMob.ins.HideInterstitialADX();
		}
		if(AD_AMoAdManager.ins!=null) {
			AD_AMoAdManager.ins.HideWebviewInterstitial();
		}
		if(AD_AMoAdManager.ins!=null) {
			AD_AMoAdManager.ins.HideInterstitial();
		}
		if(AdstirPlugin.instance!=null) {
			AdstirPlugin.instance.HideAd();
		}
	}
	
	/// <summary>
	/// Counts n against the first inclusive range holding it; with range "1-10|11-20" and counts
	/// "3|5", a third call with n = 5 resets that counter and shows "autoprod_inter".
	/// </summary>
	public void ShowAutoProdInter(int n) {
		for(int i=0; i<autoProdCnt.Length; i++){
			if(autoProdRange[i*2]<=n && n<=autoProdRange[i*2+1]){
				autoProdCnt[i]++;

				if(autoProdCnt[i] >= autoProdCntMAX[i]){
					autoProdCnt[i]=0;
					ShowInterstitial("autoprod_inter");
				}
				break;
			}
		}
	}
	/// <summary>
	/// The first call that passes the checks starts the CSV load with x; until it answers,
	/// totalProdTarget is null and calls return.
	/// </summary>
	public void ShowTotalProdInter(double x) {
		if(interDeactiveTimer>0 || SylaRiaFramework.Server.GetBind("admode_inter")!="1")
			return;
		if(!initedTotalProdInter){
			initedTotalProdInter = true;
			_InitTotalProdInter(x);
		}
		if(totalProdTarget == null)
			return;
		// Advances at most one level per call; if x jumps past several thresholds, later calls
		// step through the rest.
		if(totalProdLv < totalProdMax && x >= totalProdTarget[totalProdLv]){
			totalProdOld = totalProdTarget[totalProdLv];
			totalProdLv++;
			ShowInterstitial("total_prod_inter", OnShowTotalProdInter);
		}
	}
	/// <summary>
	/// Returns the last crossed threshold, rounded down; 0 before any crossing.
	/// </summary>
	public double GetTotalProdAfterShowInter(){
		return Math.Floor(totalProdOld);
	}
	
	/// <summary>
	/// Shows "tap_inter" on every tap_interstitial_cnt-th tap, 50 unless the server sets it.
	/// </summary>
	public void ShowInterTap() {
		tapCnt++;
		Debug.Log("TAP:" + tapCnt + ">=" + tap_interstitial_cnt);
		if (tapCnt >= tap_interstitial_cnt)
		{
			tapCnt = 0;
			ShowInterstitial("tap_inter");
		}
	}

	/// <summary>
	/// Compares key with the keys Init loaded; before that both are empty strings.
	/// </summary>
	public void CheckCampaignPoint(string key)
	{
		if (SylaRiaFramework.Server.GetBind("is_careward_cpa")=="1")
		{
			Debug.Log("CAR:" + careward_key + "=" + key);
			if (careward_key == key)
			{
				AD_IGAWorks.instance.FirstTimeExperience("NotifyPid");
			}
		}

		if (SylaRiaFramework.Server.GetBind("is_tapjoy_cpe")=="1")
		{
			Debug.Log("TAPJOY:" + tapjoy_stage_cpe + "=" + key);
			if (tapjoy_stage_cpe == key)
			{
				TapjoyLib.instance.NotifyPid(SylaRiaFramework.Server.GetBind("tapjoy_stage_cpe_id"));
			}
		}
	}
	
	/// <summary>
	/// アイテム使用制限を超えたかの確認を行い、完了時にコールバックを返却します。
	/// </summary>
	/// <param name="actionKey">使用する機能を判別するためのキー（KeyとKeyに伴った変数がサーバーに入っている必要アリ）</param>
	/// <param name="callback">成否判定を行った際のコールバック処理（trueは制限未到達/falseは制限に到達）</param>
	public void ConfirmLimitAction (string actionKey, Action<bool> callback)	{
		Debug.LogError("actionKey:"+actionKey);
		// 機能を呼び出した数
		int calledCount = 0;

		// 呼ばれた回数をチェック
		string key = "callcnt_"+actionKey;
		if (PlayerPrefs.HasKey(key)) {
			calledCount = PlayerPrefs.GetInt(key);
		}
		// 次回利用可能時間のチェック
		long nextAccessTime = 0;
		key = "oldtime_"+actionKey;
		if (PlayerPrefs.HasKey(key)){
			// The "oldtime_" entry stores the next time the action is allowed again, in seconds.
			long.TryParse(PlayerPrefs.GetString(key), out nextAccessTime);
		}

		// サーバーから返却された回数制限の取得
		int limitCount = 0;
		// A missing or unparsed limit leaves 0, so the callback always gets false.
		int.TryParse(SylaRiaFramework.Server.GetBind(actionKey+"_limit_cnt"), out limitCount);

		long nowTime = 0;
		long nextTime = 0;
		// 数値化（yyyyMMddHHmmss）
		long.TryParse(UNIX_EPOCH.AddSeconds(gameTime).ToString("yyyyMMddHHmmss"), out nowTime);
		// Formatted yyyyMMddHHmmss numbers sort in the same order as the times, so a plain >=
		// compares them.
		long.TryParse(UNIX_EPOCH.AddSeconds(nextAccessTime).ToString("yyyyMMddHHmmss"), out nextTime);

		// Both values are yyyyMMddHHmmss numbers taken from the epoch plus seconds. baseTime is 0
		// until the time server answers, and nothing is checked or stored before that.
		if(baseTime == 0 || nowTime == 0 || nextTime == 0) {
			Debug.LogError("データの取得に失敗");
			// The callback is not called on this path.
			return;
		}

		StringBuilder sb = new StringBuilder();
		sb.AppendLine("now  :" + gameTime						);
		sb.AppendLine("next :" + nextAccessTime					);
		sb.AppendLine("count:" + calledCount					);
		sb.AppendLine("limit:" + limitCount						);
		Debug.Log(sb.ToString());

		// 余裕で過ぎている場合はカウントリセットしておく
		if(nowTime >= nextTime) {
			calledCount = 0;
		}

		if (calledCount < limitCount) {
			long interval = 0;
			calledCount ++;
			// The callback runs before the new time is stored, so it sees the old PlayerPrefs
			// values.
			callback(true);
			long.TryParse(SylaRiaFramework.Server.GetBind(actionKey+"_limit_interval"), out interval);
			key = "oldtime_"+actionKey;
			// Saves gameTime + interval as a string, since PlayerPrefs has no long setter.
			PlayerPrefs.SetString(key, ""+(gameTime+interval));
		} else {
			callback(false);
		}

		PlayerPrefs.SetInt("callcnt_"+actionKey, calledCount);
	}

	void Start () {
		// A later copy destroys itself, so only the first AdManager stays.
		if(ins != null){Destroy (this.gameObject);return;}
		ins = this;
		DontDestroyOnLoad (this.gameObject);
		this.gameObject.name = "AdManager";
		Screen.fullScreen = false;
		StartCoroutine(Init());
	}

	/// <summary>
	/// Waits for the server and the banner switching bind, parses config, waits for the network
	/// singletons, fires the start interstitial, queues the time request, then runs IUpdate
	/// forever.
	/// </summary>
	IEnumerator Init () {
		while(!ServerManager.instance.isServerInited){
			yield return null;
		}
		while(SylaRiaFramework.Server.GetBind(BANNER_AD_SWITCHING_SECONDS_KEY) == string.Empty){
			yield return null;
		}
		int.TryParse(SylaRiaFramework.Server.GetBind(BANNER_AD_SWITCHING_SECONDS_KEY), out bannerAdSwitchingSeconds);
		// int.TryParse writes 0 on failure, so a missing bind turns pauseCntMAX to 0 and every
		// resume counts.
		int.TryParse(SylaRiaFramework.Server.GetBind(PAUSE_CNT_KEY), out pauseCntMAX);
		float.TryParse(SylaRiaFramework.Server.GetBind("delay_inter_time"), out delayInter);

		string[] parse;
		// Splitting an empty bind yields one empty entry, giving arrays of length 1 whose slots
		// stay 0.
		parse = SylaRiaFramework.Server.GetBind(AI_RANGE_KEY).Split("|"[0]);
		if(parse.Length >= 1){
			autoProdRange = new int[parse.Length*2];
			for(int i=0; i<parse.Length; i++){
				if(parse[i] == string.Empty) continue;
				string[] bounds = parse[i].Split("-"[0]);
				autoProdRange[i*2] = int.Parse(bounds[0]);
				autoProdRange[i*2+1] = int.Parse(bounds[1]);
			}
		}
		parse = SylaRiaFramework.Server.GetBind(AI_CNT_KEY).Split("|"[0]);
		if(parse.Length >= 1){
			autoProdCnt = new int[parse.Length];
			autoProdCntMAX = new int[parse.Length];
			for(int i=0; i<parse.Length; i++){
				if(parse[i] == string.Empty) continue;
				autoProdCntMAX[i] = int.Parse(parse[i]);
			}
		}

		while(AD_AdMob.ins==null){
			yield return null;
		}
		while(AD_AMoAdManager.ins==null){
			yield return null;
		}
		while(AD_NoahManager.instance==null){
			yield return null;
		}
		AdstirVideoReward.instance.Init("inter_spot_ids");
		// isInited becomes true only when this interstitial's callback fires through one of the
		// paths that run it.
		ins.ShowInterstitial("start_inter", ()=>{isInited = true;});
		int tapInterCnt;
		if(int.TryParse(SylaRiaFramework.Server.GetBind("tap_interstitial_cnt"), out tapInterCnt)) tap_interstitial_cnt = tapInterCnt;
		careward_key = SylaRiaFramework.Server.GetBind("careward_key");
		tapjoy_stage_cpe = SylaRiaFramework.Server.GetBind("tapjoy_stage_cpe");

		RequestData reqdata = new RequestData();
		reqdata.www = new WWW(URL_TIME);
		// Resets gameTime to the fetched server time and restarts the device clock reference used
		// by SyncTimer.
		reqdata.action = delegate(string text, Dictionary<string, string> param) {
			long.TryParse(text, out baseTime);
			gameTime = baseTime;
			deviceTime = Time.realtimeSinceStartup;
		};
		requestQueue.Add(reqdata);

		yield return StartCoroutine(IUpdate());
	}

	
	/// <summary>
	/// Each cycle waits one second, runs ShowBanner to the end, then waits
	/// bannerAdSwitchingSeconds, read once from Init.
	/// </summary>
	IEnumerator IUpdate () {
		WaitForSeconds waitForOneSec = new WaitForSeconds(1f);
		WaitForSeconds waitForBannerAdSwitchingSec = new WaitForSeconds(bannerAdSwitchingSeconds);		
		while(true){
			yield return waitForOneSec;
			yield return StartCoroutine(ShowBanner());
			yield return waitForBannerAdSwitchingSec;
		}
	}

	void Update(){
		if(!ServerManager.instance.isServerInited)return;
		// While offline, this returns before the timers, so interDeactiveTimer and delayInter stay
		// frozen.
		if(Application.internetReachability == NetworkReachability.NotReachable){
			ServerManager.instance.ServerErrorDialog();
			return;
		}
		SyncTimer();
		ProcessRequest();

		if(interDeactiveTimer > 0){
			interDeactiveTimer -= Time.deltaTime;
			if(interDeactiveTimer <= 0){
				ResumeShowingBanner();
			}
		}

		if(delayInter > 0){
			delayInter -= Time.deltaTime;
			if(delayInter <= 0){
				// Runs the network drawn by ShowInterstitial with the trigger name stored with it.
				ShowInterByType(selectAdInter, selectAdInterType);
				IndicatorManager.instance.Hide(this.gameObject);
			}
		}
	}

	/// <summary>
	/// Handles only the head request, so completion handlers run in queue order even if later
	/// downloads end first.
	/// </summary>
	void ProcessRequest(){
		if(requestQueue.Count==0)
			return;
			
		RequestData req = requestQueue[0];
		// A failed request is logged and dropped; its handler is not called.
		if(req.www.error != null){
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("url:" + req.www.url);
			sb.AppendLine("param:");
			if(req.param!=null){
				foreach (KeyValuePair<string, string> p in req.param) {
					sb.AppendLine(p.Key + " = " + p.Value);
				}
			}
			sb.AppendLine("err:" + req.www.error);
			Debug.LogError(sb.ToString());

			req.www.Dispose();
			requestQueue.RemoveAt(0);
		} else if(req.www.isDone) {
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("url:" + req.www.url);
			sb.AppendLine("param:");
			if(req.param!=null){
				foreach (KeyValuePair<string, string> p in req.param) {
					sb.AppendLine(p.Key + " = " + p.Value);
				}
			}
			sb.AppendLine("result:" + req.www.text);
			Debug.Log(sb.ToString());
			
			if(req.action!=null){
				req.action(req.www.text, req.param);
			}
			req.www.Dispose();
			requestQueue.RemoveAt(0);
		}
	}

	void SyncTimer () {
		if(Time.realtimeSinceStartup - deviceTime >= 1f){
			// Only whole seconds are added, and deviceTime moves by the same, so the fraction is
			// kept for the next step. For example, 1.7s advances gameTime by 1 and leaves 0.7s.
			long elapsed = (long)(UnityEngine.Time.realtimeSinceStartup - deviceTime);
			gameTime += elapsed;
			deviceTime += elapsed;
		}
	}
	
	/// <summary>
	/// Both pausing and resuming queue a fresh server time fetch; only resumes count toward the
	/// pause interstitial.
	/// </summary>
	void OnApplicationPause(bool pauseStatus) {
		if(!ServerManager.instance.isServerInited)return;
		{
			RequestData reqdata = new RequestData();
			reqdata.www = new WWW(URL_TIME);
			reqdata.action = delegate(string text, Dictionary<string, string> param) {
				long.TryParse(text, out baseTime);
				gameTime = baseTime;
				deviceTime = Time.realtimeSinceStartup;
			};
			requestQueue.Add(reqdata);
		}
		
		if(pauseStatus == false){
			pauseCnt++;
			if(pauseCnt >= pauseCntMAX){
				pauseCnt=0;
				ShowInterstitial("pause_inter");
			}
		}
	}

	/// <summary>
	/// On false from ConfirmLimitAction, uses a fallback network only if one of the two switches is
	/// "1"; otherwise nothing is shown.
	/// </summary>
	void ShowInterAdMob(bool withinLimit){
		if(!withinLimit){
			Debug.Log("Limited Show Admob");
			if(SylaRiaFramework.Server.GetBind("urgent_switch_admob_to_adstir_video")=="1"){
				Debug.Log("Switch To Adstir Video");
				ShowInterAdStirVideo();
			} else if (SylaRiaFramework.Server.GetBind("urgent_switch_admob_to_adstir_inter")=="1"){
				Debug.Log("Switch To Adstir Inter");
				ShowInterAdStir();				
			}
		} else {
			StartCoroutine(AD_AdMob.ins.ShowInterstitial());
			if(AppAnalyticsManager.instance!=null){
				if(AD_AdMob.ins.interstitialID.ContainsKey(interstitial_type)){
					// The analytics label is the part before the first '/', or the part after it
					// when the ID starts with '/'.
					string[] arr = AD_AdMob.ins.interstitialID[interstitial_type].Split('/');
					string type = string.Empty;
					if(arr[0] != string.Empty){
						type = arr[0];
					} else {
						type = arr[1];
					}
					AppAnalyticsManager.instance.Count("admob_inter_" + type, "ad");				
				}
			}
		}
	}
	void ShowInterAMoAd(){
		StartCoroutine(AD_AMoAdManager.ins.ShowInterstitial());
		if(AppAnalyticsManager.instance!=null){
			AppAnalyticsManager.instance.Count("amoad_inter", "ad");
		}
	}
	void ShowInterAMoAdWebView(){
		StartCoroutine(AD_AMoAdManager.ins.ShowWebviewInterstitial());
		if(AppAnalyticsManager.instance!=null){
			AppAnalyticsManager.instance.Count("admoad_webview", "ad");
		}
	}
	void ShowInterChartboost(){
		StartCoroutine(AD_Chartboost.instance.ShowInterstitial());
		if(AppAnalyticsManager.instance!=null){
			AppAnalyticsManager.instance.Count("chartboost_inter", "ad");
		}
	}
	void ShowInterChartboostVideo(){
		StartCoroutine(AD_Chartboost.instance.ShowRewardVideo());
		if(AppAnalyticsManager.instance!=null){
			AppAnalyticsManager.instance.Count("chartboost_video", "ad");
		}
	}
	void ShowInterAdStir(){
		string sType = interstitial_type.Replace("_inter", string.Empty);
		// The spot name embeds the trigger, for example "adstir_tap_interstitial".
		AdstirInterstitialPlugin.instance.Show("adstir_"+sType+"_interstitial");
		if(AppAnalyticsManager.instance!=null){
			AppAnalyticsManager.instance.Count("adstir_inter", "ad");
		}
	}
	void ShowInterAdStirADX(){
		AD_AdMob.ins.ShowInterstitialADX(SylaRiaFramework.Server.GetBind("adstir_inter_googleadx"));
		if(AppAnalyticsManager.instance!=null){
			AppAnalyticsManager.instance.Count("adstir_googleadx", "ad");
		}
	}
	void ShowInterAdStirVideo(){
		// The video loads only if LimitCall reports true; a missing spot ID bind leaves 0.
		StartCoroutine(SNSManager.Instance.LimitCall("RewardVideo", delegate(bool res) {
			if(res){
				int spotId = 0;
				string sType = interstitial_type.Replace("_inter", string.Empty);
				int.TryParse(SylaRiaFramework.Server.GetBind("adstir_"+sType+"_reward_video"), out spotId);
				AdstirVideoReward.instance.Load(spotId);
				if(AppAnalyticsManager.instance!=null){
					AppAnalyticsManager.instance.Count("adstir_video", "ad");
				}
			}
		}, false));
	}
	/// <summary>
	/// Only the first network goes through ConfirmLimitAction, keyed by the trigger name, e.g.
	/// "start_limit_cnt".
	/// </summary>
	void ShowInterByType(int type, string inter_type){
		switch(type){
		case 0:
			ConfirmLimitAction(inter_type, ShowInterAdMob);
			break;
		case 1:
			ShowInterAMoAd();
			break;
		case 2:
			ShowInterAMoAdWebView();
			break;
		case 3:
			ShowInterChartboost();
			break;
		case 4:
			ShowInterChartboostVideo();
			break;
		case 5:
			ShowInterAdStir();
			break;
		case 6:
			ShowInterAdStirVideo();
			break;
		case 7:
			ShowInterAdStirADX();
			break;
		}
	}
	void _InitTotalProdInter(double x){
		// The language directory and the "CSVAndroid" folder pick which CSV is fetched.
		string url = string.Format(PATH_MASTER_TOTAL_PROD_INTER, SylaRiaFramework.Server.APP_ROOT, SylaRiaFramework.User.languageDir, "CSVAndroid");
		Dictionary<string, string> param = new Dictionary<string, string>();
		// x travels in the request params so the handler can read the value the load started with.
		param.Add("x", ""+x);
		
		RequestData reqdata = new RequestData();
		reqdata.www = new WWW(url);
		reqdata.action = delegate(string text, Dictionary<string, string> p) {
			// Unparsed entries don't advance count, so "100,500,abc,1000" with x = 600 gives
			// targets [100, 500, 1000], totalProdMax 3 and totalProdLv 2.
			string[] parse = text.Split(',');
			totalProdTarget = new double[parse.Length];
			int count = 0;
			double thisX = 0;
			double.TryParse(p["x"], out thisX);
			for(int i=0; i<parse.Length; i++){
				if(!double.TryParse(parse[i], out totalProdTarget[count]))continue;
				if(thisX >= totalProdTarget[count])totalProdLv = count+1;
				count++;
			}
			totalProdMax = count;
		};
		reqdata.param = param;
		requestQueue.Add(reqdata);
	}
}
