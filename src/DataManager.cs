/*
 * Holds the player's progress and the CSV-driven game tables in one singleton that survives scene
 * changes. Awake loads the Memorizer store and reads the scalar save values at once. The Init
 * coroutine then waits for the server manager, downloads seven CSV tables, and merges them with
 * saved per-row values into the status and count dictionaries before setting isLoadedAll. If the
 * last run was flagged as quitting in the background, Init then runs the background catch-up
 * calculation. Until isLoadedAll is set, the properties and Table*At lookups return defaults, null
 * or empty results. After loading, Update turns the per-second speed into gradual production and
 * runs the unlock checks, and SaveSaveData writes the state back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SylaRiaFramework;
using System.Text;

//グローバルなデータを管理するシングルトン。
public class DataManager : SMonoBehaviour<DataManager>
{
	//デフォルトデータ ************************************************************
	
	private const double DEFAULT_PROD			= 0.0f;	// へーまん0
	private const double DEFAULT_SPEED			= 0.0f; // 製造速度
	private const double DEFAULT_BOOST			= 0.0f;	// ブースト時間
	private const double DEFAULT_BOOSTX			= 0.0f;	// ブースト倍率
	private const double DEFAULT_SUMPROD		= 0.0f;	// 累計生産量
	private const double DEFAULT_MAXPROD		= 0.0f;	// 最大ストック数
	/// <summary>
	/// Also the energy cap: SetAddEnergy clamps to it and ReStart refills to it.
	/// </summary>
	private const float  DEFAULT_ENERGY			= 100.0f;	// 体力の初期値
	/// <summary>
	/// Placeholder meaning no first-production time yet. While firstProdTime still equals it, every
	/// SetAddProd call starts a SetFirstProdTime request.
	/// </summary>
	private const string DEFAULT_FIRSTPROD_TIME = "****/**/** **:**:**";	// 初めて生産した時間
	private const double DEFAULT_TOUCH_SUMPROD	= 0.0f; // タップ累計生産量
	private const double DEFAULT_TOUCH			= 0.0f;	// タップ数
	private const double DEFAULT_ENEMYENCOUNT 	= 0.0f;	// エンカウント回数
	private const double DEFAULT_ENEMYBREAK_ON_APP = 0.0f;	// アプリ上で倒した回数
	private const double DEFAULT_ENEMYBREAK_ON_BACK = 0.0f;	// 閉じていた間に倒した回数
	private const float  DEFAULT_ENEMYDAMAGE 	= 0.0f;	// エネミーによる被ダメージ量
	private const double DEFAULT_ENEMYDESTROY 	= 0.0f;	// エネミーによる被破壊量
	/// <summary>
	/// A fresh save starts this counter at 1. ReStart adds one each time.
	/// </summary>
	private const int 	 DEFAULT_TENSEI 		= 1;	// 転生の回数
	private const int 	 DEFAULT_STOCK_BOOST_NUM = 0;	// ブースト保管数
	private const double DEFAULT_ONPAUSETIME	= 0.0f; // Pauseになった時間
	private const double DEFAULT_ONRESUMETIME	= 0.0f; // Resumeになった時間
	/// <summary>
	/// Flags such as isQuitBack and isEndDialog are stored as the strings "true" and "false" and
	/// compared by string equality.
	/// </summary>
	private const string DEFAULT_ISQUITONBACK	= "false";	// 裏で落ちたか？
	private const int 	 DEFAULT_CHARALEVEL 	= 0;	// キャラレベル
	private const int	 DEFAULT_TOUCHLEVEL 	= 0;	// タップレベル
	/// <summary>
	/// Used as a tableItem key by OnTouch, and returned by TouchprodName before loading finishes.
	/// </summary>
	private const string DEFAULT_TOUCHPROD		= "touchProd0";
	private const string DEFAULT_ISENDDIALOG	= "false";

	//************************************************************************************
	
	//セーブデータ用文字列 ******************************************************************

	private const string KEY_PROD				= "prod";	// へーまん
	private const string KEY_SPEED				= "speed";	// 一秒のへーまん生産量
	private const string KEY_BOOST				= "boost";	// ブースト時間
	private const string KEY_BOOSTX				= "boostX";	// ブースト倍率
	private const string KEY_TOUCHPROD			= "touchprodName";	// タップ取得量
	/// <summary>
	/// In old-format saves, the four enemy-log keys get an index 0 to 3 appended. In the newer
	/// format, each holds one list written by NumberUtility.FromValues.
	/// </summary>
	private const string KEY_ENEMYLOG			= "enemylog";	// エネミーログ 名前
	private const string KEY_ENEMYLOGSTATUS		= "enemylogStatus";	// エネミーログ 状態
	private const string KEY_ENEMYLOGDAMAGE		= "enemylogDamage";	// エネミーログ 体力
	private const string KEY_ENEMYLOGDESTROY  	= "enemylogDestroy";	// エネミーログ 破壊
	private const string KEY_ENERGY				= "energy";	// 体力
	private const string KEY_TENSEI				= "tensei";	// 転生の回数
	private const string KEY_ONPAUSETIME		= "onPauseTime";	// Pause時間
	private const string KEY_ONRESUMETIME		= "onResumeTime";	// Resume時間
	private const string KEY_ISQUITBACK			= "isQuitBack";	// 裏で落ちたフラグ
	private const string KEY_CHARALEVEL			= "charaLevel";	// キャラレベル
	private const string KEY_TOUCHLEVEL 		= "touchLevel";	// タップレベル

	/// <summary>
	/// In old-format saves, these three are suffixes appended to each tableProd key. In the newer
	/// format, each holds one bracketed, comma-separated list in table row order.
	/// </summary>
	private const string KEY_AUTOPRODSTATUS		= "AutoProdStatus";	// オート生産の状態
	private const string KEY_AUTOPRODNUM		= "AutoProdNum";	// オート生産の数
	private const string KEY_AUTOPRODSPEED		= "AutoProdSpeed";	// オート生産の速度
	/// <summary>
	/// Same two layouts as the auto-production keys, in tableItem row order. Annotations are saved
	/// as 1 or 0.
	/// </summary>
	private const string KEY_ITEMSTATUS			= "ItemStatus";	// アイテムの状態
	private const string KEY_ITEMNUM			= "ItemNum";	// アイテムの数
	private const string KEY_ITEMANNOTATION		= "ItemAnnotation";	// アイテムのアノテーション
	/// <summary>
	/// Weapon keys are always stored per row, as the weapon key plus this suffix, in both save
	/// formats.
	/// </summary>
	private const string KEY_WEAPONSTATUS		= "WeaponStatus";	// ウェポンの状態
	private const string KEY_WEAPONNUM			= "WeaponNum";	// ウェポンの数
	private const string KEY_WEAPONLIMIT		= "WeaponLimit"; // ウェポンの装備可能枠

	private const string KEY_SUMPROD			= "SUMPROD";	// 累計生産量
	private const string KEY_MAXPROD			= "MAXPROD";	// 最大ストック数
	private const string KEY_FIRSTPROD_TIME		= "FIRSTPROD_TIME";	// 初めて生産した時間
	private const string KEY_TOUCH_SUMPROD		= "TOUCH_SUMPROD"; // タップ累計生産量
	private const string KEY_TOUCH				= "TOUCH";	// タップ数
	private const string KEY_ENEMYENCOUNT 		= "ENEMYENCOUNT";	// エンカウント回数
	private const string KEY_ENEMYBREAK_ON_APP 	= "ENEMYBREAK_ON_APP";	// アプリ上で倒した回数
	private const string KEY_ENEMYBREAK_ON_BACK = "ENEMYBREAK_ON_BACK";	// 閉じていた間に倒した回数
	private const string KEY_ENEMYDAMAGE 		= "ENEMYDAMAGE";	// エネミーによる被ダメージ量
	private const string KEY_ENEMYDESTROY 		= "ENEMYDESTROY";	// エネミーによる被破壊量
	/// <summary>
	/// Old format: a suffix per achievement row. New format: one string of 1/0 digits with no
	/// separators, in table order.
	/// </summary>
	private const string KEY_ACHIEVEMENT 		= "ACHIEVEMENT";	// 実績
	private const string KEY_STOCK_BOOST_NUM	= "STOCK_BOOST_NUM";	// ブースト保管数
	private const string KEY_END_DIALOG         = "END_DIALOG";//終わりのダイアログ

	/// <summary>
	/// Length given to the four enemy-log arrays when LoadSaveData finds them empty.
	/// </summary>
	private const int MAX_ENEMYLOG				= 4;	// エネミーログの数
	private const int targetLoadNum				= 8;

	//member ******************************************************************

	public double boost;			// ブースト時間
	public double boostX;			// ブースト倍率
	public double sumprod;			// 累計生産量
	public double maxprod;			// 最大ストック数
	public float energy;			// 体力
	public string firstProdTime;	// 初めて生産した時間
	public double touchSumProd;		// タップ累計生産量
	public double touch;			// タップ数
	public double enemyEncount;		// エンカウント回数
	public double enemyBreakOnApp;	// アプリ上で倒した回数
	public double enemyBreakOnBack;	// 閉じていた間に倒した回数
	public float enemyDamage;		// エネミーによる被ダメージ量
	public double enemyDestroy;		// エネミーによる被破壊量
	public int stockBoostNum;		// ブースト保管数
	public double onResumeTime;		// Resume時間
	public double onPauseTime;		// Pause時間
	public string isQuitBack;		// 裏で落ちたフラグ
	public int charaLevel;			// キャラレベル
	public int touchLevel;			// タップレベル
	public int tensei;				// 転生の回数
	/// <summary>
	/// Set by ReStart. While true, Update stops production and damage. Nothing in this file clears
	/// it.
	/// </summary>
	public bool isDead;
	/// <summary>
	/// Row count of tableProd. ReStart uses it to size the camera's lower limit.
	/// </summary>
	public int tableProdNum;
	public int tableItemNum;
	public int tableAchivementNum;
	public string isEndDialog;
	/// <summary>
	/// Production level that triggers the end dialog, read from the "story1" item row. It is
	/// double.MaxValue when that row is absent, so the dialog can never fire.
	/// </summary>
	public double endProd;
	public readonly float damage;
	/// <summary>
	/// Whole seconds counted in the Main scene since Init reset it. OnApplicationQuit adds it to
	/// onResumeTime to estimate the quit time.
	/// </summary>
	public double OnAppTime;		// アプリを開いている秒数
	public Dictionary<string, int> autoprodStatus;
	public Dictionary<string, int> autoprodNum;
	public Dictionary<string, double> autoprodSpeed;
	public Dictionary<string, int> weaponStatus;
	public Dictionary<string, int> weaponNum;
	public Dictionary<string, int> itemNum;
	public Dictionary<string, string> itemAnnotation;
	public int nowID;
	public int logID;
	public string[] enemyNameLog;
	public string[] enemyStatusLog;
	public float[] enemyDamageLog;
	public double[] enemyDestroyLog;
	public int enemyType;
	public Dictionary<string, string[]> tableProd;
	public Dictionary<string, int> weaponLimit;
	public Dictionary<string, int> itemStatus;
	public Dictionary<string, string[]> tableEnemy;
	public Dictionary<string, string[]> tableItem;
	public Dictionary<string, string[]> tableWeapon;
	public Dictionary<string, int> achievement;
	public Dictionary<string, string[]> tableAchievement;
	public Dictionary<string, string[]> tableCharaStatus;
	public Dictionary<string, string[]> tableSomething;
	/// <summary>
	/// Gate for the properties, lookups, Update and saving. Init sets it only after all seven
	/// tables parsed.
	/// </summary>
	public bool isLoadedAll;

	private ServerManager SM;
	private double prod;
	private float timer;
	/// <summary>
	/// Production owed but not yet applied. Update adds one second's output each tick and drains a
	/// share of it every frame.
	/// </summary>
	private double stackProd;
	/// <summary>
	/// Damage owed to energy. Update applies all of it in one frame, and only when
	/// Global.isTwoParamater is set.
	/// </summary>
	private float stackDamage;
	private float onAppTimer;
	private double speed;
	private string touchprodName;
	/// <summary>
	/// Base URL for the CSV downloads, built from the server root and the user's language
	/// directory.
	/// </summary>
	private string path;
	private int loadProgress;
	private bool isGetResumeTime;

	//ロードするテーブル
	private string[] tableName = new string[]{
		"/CSVAndroid/tableProd.csv",
		"/CSVAndroid/tableItem.csv",
		"/CSVAndroid/tableWeapon.csv",
		"/CSVAndroid/tableEnemy.csv",
		"/CSVAndroid/tableAchievement.csv",
		"/CSVAndroid/tableCharaStatus.csv",
		"/CSVAndroid/tableSomething.csv"
	};

	//property ******************************************************************
	
	//Prod プロパティ
	public double Prod {
		// Before loading, this logs and returns DEFAULT_PROD. The setter writes unconditionally,
		// so ReStart can zero prod through it at any time.
		get {
			if(isLoadedAll){
				return prod;
			}else{
				Debug.Log("isLoadedAll = false");
				return DEFAULT_PROD;
			}
				
		}
		set { prod = value;}
	}
	//Speed プロパティ
	public double Speed {
		get {
			if(isLoadedAll){
				return speed;
			}else{
				Debug.Log("isLoadedAll = false");
				return DEFAULT_SPEED;
			}

		}
		set { speed = value;}
	}
	//TouchprodName プロパティ
	public string TouchprodName {
		get {
			if(isLoadedAll){
				return touchprodName;
			}else{
				Debug.Log("isLoadedAll = false");
				return DEFAULT_TOUCHPROD;
			}
			
		}
		set { touchprodName = value;}
	}
	//AutoprodStatus プロパティ
	public Dictionary<string, int> AutoprodStatus {
		// Returns null before loading, as ItemStatus and ItemNum do. The other dictionary
		// properties return a new empty dictionary instead, so callers must handle both.
		get {
			if(isLoadedAll){
				return autoprodStatus;
			}else{
				Debug.Log("isLoadedAll = false");
				return null;
			}

		}
	}
	//AutoprodNum プロパティ
	public Dictionary<string, int> AutoprodNum {
		// The fallback is a fresh dictionary on every call, so anything written into it is lost.
		get {
			if(isLoadedAll){
				return autoprodNum;
			}else{
				Debug.Log("isLoadedAll = false");
				return new Dictionary<string, int>();
			}
			
		}
	}
	//AutoprodSpeed プロパティ
	public Dictionary<string, double> AutoprodSpeed {
		get {
			if(isLoadedAll){
				return autoprodSpeed;
			}else{
				Debug.Log("isLoadedAll = false");
				return new Dictionary<string, double>();
			}
			
		}
	}
	//WeaponStatus プロパティ
	public Dictionary<string, int> WeaponStatus {
		get {
			if(isLoadedAll){
				return weaponStatus;
			}else{
				Debug.Log("isLoadedAll = false");
				return new Dictionary<string, int>();
			}
			
		}
	}
	//WeaponNum プロパティ
	public Dictionary<string, int> WeaponNum {
		get {
			if(isLoadedAll){
				return weaponNum;
			}else{
				Debug.Log("isLoadedAll = false");
				return new Dictionary<string, int>();
			}
			
		}
	}
	//WeaponLimit プロパティ
	public Dictionary<string, int> WeaponLimit {
		get {
			if(isLoadedAll){
				return weaponLimit;
			}else{
				Debug.Log("isLoadedAll = false");
				return new Dictionary<string, int>();
			}
			
		}
	}
	//ItemStatus プロパティ
	public Dictionary<string, int> ItemStatus {
		get {
			if(isLoadedAll){
				return itemStatus;
			}else{
				Debug.Log("isLoadedAll = false");
				return null;
			}
			
		}
	}
	//ItemNum プロパティ
	public Dictionary<string, int> ItemNum {
		get {
			if(isLoadedAll){
				return itemNum;
			}else{
				Debug.Log("isLoadedAll = false");
				return null;
			}
			
		}
	}
	
	/// <summary>
	/// Returns the parsed row for a key. For a missing key, or before loading, it returns a
	/// one-element array holding null, so its Length is 1 and any index above 0 throws.
	/// </summary>
	public string[] TableProdAt(string key){
		//AutoProdの情報を返す。

		if(isLoadedAll){
			if(tableProd.ContainsKey(key)){
				return tableProd[key];
			}
			
		}else{
			Debug.Log("isLoadedAll = false");
		}
		return new string[1];
	}
	/// <summary>
	/// Same lookup and fallback as TableProdAt, over the enemy table.
	/// </summary>
	public string[] TableEnemyAt(string key){
		//EnemyAt

		if(isLoadedAll){
			if(tableEnemy.ContainsKey(key)){
				return tableEnemy[key];
			}
			
		}else{
			Debug.Log("isLoadedAll = false");
		}
		return new string[1];
	}
	/// <summary>
	/// Same lookup and fallback as TableProdAt, over the item table.
	/// </summary>
	public string[] TableItemAt(string key){
		//ItemAt

		if(isLoadedAll){
			if(tableItem.ContainsKey(key)){
				return tableItem[key];
			}
			
		}else{
			Debug.Log("isLoadedAll = false");
		}
		return new string[1];
	}
	/// <summary>
	/// Same lookup and fallback as TableProdAt, over the weapon table.
	/// </summary>
	public string[] TableWeaponAt(string key){
		//weaponAt

		if(isLoadedAll){
			if(tableWeapon.ContainsKey(key)){
				return tableWeapon[key];
			}
			
		}else{
			Debug.Log("isLoadedAll = false");
		}
		return new string[1];
	}

	void Awake(){
		//シーンチェンジを超えて保持される。
		DontDestroyOnLoad(this.gameObject);
		
		SM = ServerManager.Instance;

		// Must be built before Init starts, because LoadTable prefixes every table file with it.
		path = Server.APP_ROOT+ "/"+User.languageDir;

		// Must run before LoadSaveData, which reads the scalar keys synchronously from the loaded
		// store.
		Memorizer.Load();

		LoadSaveData();

		// Tables and per-row data arrive later in this coroutine. Until then only the scalar
		// fields hold saved values.
		StartCoroutine(Init());
	}

	IEnumerator Init(){
		//セーブデータをロードしたあと、各テーブルをロードし、終わったらisLoadedAllをtrueにする。
		
		yield return StartCoroutine(SM.Inited());
		// Init reads SM.time, the resume timestamp, below, after this call completes.
		yield return StartCoroutine(SM.GetNowTime());
		
		//時間計測の前にタイトルをロード
		yield return StartCoroutine(LoadTable());
		// LoadTable creates tableSomething empty and fills it only in its final parse step. An
		// empty table therefore means a download failed or the last CSV had no rows, and
		// isLoadedAll stays false.
		if(tableSomething.Count == 0) yield break;
		
		// Set before the background calculation so that the properties it reads return live
		// values.
		isLoadedAll = true;
		
		// Skipped when the server returned no time. In that case onResumeTime keeps its saved
		// value.
		if(SM.time != string.Empty && SM.time != null){
			//アプリ中断時間を取得。へーまんを計算して足し込む。
			
			//resumeの時間を取得
			onResumeTime = double.Parse(SM.time);
			
			// Restarts the session seconds. Example: resume at server time 1000 and quit after 250
			// s of Main scene gives onPauseTime 1250 on the next save.
			OnAppTime = 0;
			isGetResumeTime = true;
			
			// "true" comes from OnApplicationQuit in the previous run, which saved the estimated
			// quit time for the catch-up calculation.
			if(isQuitBack == "true"){
				Debug.Log("アプリが落ちていたので時間差でデータを再現します");
				yield return StartCoroutine(
					BackGroundManager.Instance.OnBackGroundCalc(null, 0.0f, 0.0f, 0.0f, 0.0f, null, false)
					);
			}else{
				Debug.Log("アプリが落ちてはいません。");
			}
			// Cleared so a later save does not trigger catch-up again unless the app is quit
			// again.
			isQuitBack = "false";
		}

		ReviewManager.instance.CheckPoint_Start();
	}

	/// <summary>
	/// The SM.isShowError latch means only the first failure shows the dialog.
	/// </summary>
	void ShowNetworkError() {
		if (SM.isShowError) {
			return;
		}
		
		string title = "接続エラー";
		string mes = string.Empty;
		mes += "このアプリはネットワークに接続する必要があります。\n";
		mes += "今一度ネットワーク環境をお確かめの上、アプリを再起動してください。";
		
		// The callback is empty. The dialog only informs, and the app keeps running without loaded
		// tables.
		DialogManager.instance.ShowSubmitDialog(
			title, mes, delegate(bool b){
			});
		SM.isShowError = true;
	}

	IEnumerator SetFirstProdTime(){
		//初めてへーまんを生産した時の時間をセーブデータにセットする。

		WWW www = new WWW(Server.AMS_TIMEFORMAT);
		yield return www;
		
		// On error firstProdTime keeps the placeholder, so the next SetAddProd call starts another
		// request.
		if (www.error != null) {
			Debug.Log(www.error);
			yield break;
		}//end if
		
		// Stores the response text verbatim as the first-production time.
		firstProdTime = www.text;
	}

	void Update () {

		// Counting, production and unlock checks all run only in the scene named "Main".
		if(Application.loadedLevelName != "Main") return;

		onAppTimer += Time.deltaTime;
		
		// Counts whole seconds. The timer resets to 0 instead of subtracting 1, so the fraction
		// above one second is dropped each time.
		if(onAppTimer > 1.0f){
			OnAppTime += 1;
			onAppTimer = 0;
		}
		// Session seconds still count before loading. Everything below needs the tables.
		if(!isLoadedAll) return;
		// ReStart returns at once unless Global.isTwoParamater is set, so this check runs every
		// frame while energy is 0 or below.
		if(energy <= 0){
			ReStart();
		} 
		if(isDead) return;

		
		//毎秒、へーまん生産量、ブースト時間を調整し、画像アイコン数を調整する。
		timer += Time.deltaTime;
		// Boost time runs down in real seconds and can end slightly below 0.
		if(boost > 0){
			boost -= Time.deltaTime;
		}
		
		
		// Once per second, one second of output is queued. Example: speed 10, boostX 3 and boost
		// above 0 add 30 to stackProd. Without boost the same tick adds 10.
		if(timer > 1.0f){
			//1秒ごとにstackを増やす
			stackProd += speed * (boost>0 ? boostX : 1.0f);
			stackDamage += damage;
			timer = 0;

			//合計生産量に応じてインタースティシャルで広告を出す
			if(AdManager.ins.OnShowTotalProdInter == null) {
				// The handler is assigned once and reused. It shows a red message only when the
				// returned total is below double.MaxValue.
				AdManager.ins.OnShowTotalProdInter = () => {
					var total_prod_inter = AdManager.ins.GetTotalProdAfterShowInter();
					if (total_prod_inter < double.MaxValue) {
						var damageText = Util.CreateGameObject("Lib/EnemyManager/DamageTemplate", "DamageTemplate", transform);
						damageText.SendMessage("Init" , new TextData{
							color = Color.red,
							pos = this.transform.position + new Vector3(0,0,-10),
							mes = string.Format(Server.GetBind("total_prod_interstitial_mes", 0), total_prod_inter.ToString("N0"))
						});
					}
				};
			}
			// Called every tick with the running total. The ad manager decides whether an
			// interstitial is due.
			AdManager.ins.ShowTotalProdInter(this.sumprod);
		}
		
		// Each frame moves stackProd times deltaTime into prod, so the remainder decays smoothly.
		// Example: stackProd 30 at deltaTime 0.016 adds 0.48 and leaves 29.52.
		if(stackProd > 0){
			//stackしてある製造量を生産する。
			//60fpsで1秒間生産するのでdeltaTimeをかける
			//timerの秒に合わせた状態で徐々に増やす。
			double diff = stackProd * Time.deltaTime;
			SetAddProd(diff);
			stackProd -= diff;
		}

		// Unlike production, queued damage is applied in full in one frame.
		if(Global.isTwoParamater && stackDamage > 0){
			//stackしてあるダメージを体力から減らす。
			float diff = stackDamage;
			SetSubEnergy(diff);
			stackDamage -= diff;
		}

		// With the auto_tap flag on, a tap is simulated every tenth frame.
		if(GV.GetBool ("auto_tap") &&  Time.frameCount % 10 == 0) {
			OnTouch();
		}

		// Runs every frame after loading, so unlock transitions appear as soon as their conditions
		// hold.
		CheckAnnotation();
	}

	void OnTouch(){
		//プロダクションモードでのタップ　+1
		double prod = 0.0;

		// Guards against an empty row array before column 4 is read.
		if(TableItemAt(TouchprodName).Length <= 0) return; //リスト内に参照する物がない場合

		// Column 4 of the current touch item's row is the base tap yield. An unparsable cell
		// leaves prod at 0.
		double.TryParse(TableItemAt(TouchprodName)[4],out prod);

		prod *= GV.GetDouble("tap_up");

		// isTouch makes SetAddProd also count the tap and its tap-only total.
		SetAddProd(prod, true);

		// The floating "+N" text appears only while the current scene is ProdScene.
		if(SMonoBehaviour<SceneCreator>.Instance.nowScene.name == "ProdScene") {
			//ダメージテキストの作成。
			GameObject damageText = Util.CreateGameObject
				("Lib/EnemyManager/DamageTemplate","DamageTemplate", transform);
			damageText.SendMessage("Init" , new TextData{
				color = Color.green,
				pos = new Vector3(this.transform.position.x + Random.Range(-0.1f , 0.1f) + 0.5f , this.transform.position.y + 0.5f, this.transform.position.z),
				mes = "+" + prod,
			});
		}

		// Marks the achievement with the same key as the touch item as earned on its first tap, if
		// such an achievement exists.
		if(achievement.ContainsKey(TouchprodName)) {
			if(achievement[TouchprodName] == 0) {
				achievement[TouchprodName] = 1;
			}
		}//end if
	}

	/// <summary>
	/// Runs through every item each frame and moves item status levels step by step. Level changes
	/// are written both to itemStatus and to the local statusLevel, so later checks in the same
	/// pass see the new level.
	/// </summary>
	void CheckAnnotation(){
		//解禁アイテムのチェック・アノテーションのオン

		foreach(var item in tableItem){
			// Column 1 is the item type (1, 2 or 3), and column 2 is the initial level.
			int type = int.Parse(item.Value[1]);
			// A saved status of -1 means unset, so column 2 supplies the level. The dictionary
			// keeps -1 until one of the branches below writes a level.
			int statusLevel = itemStatus[item.Key] == -1 ?
				int.Parse(item.Value[2]) :
					itemStatus[item.Key];
			
			// Raises the global annotation flag if any item is annotated. Nothing here lowers it
			// again.
			if(itemAnnotation[item.Key] == "true") {
				//一つでもアノテーションならオンにする
				Global.isAnnotation = true;
			}

			// Type 1 goes from level 3 to 2 once its prerequisite (column 8) is at level 0. It
			// goes from 2 to 1, with an annotation, once the tap count reaches column 7. Both
			// steps can happen in one pass.
			if(type == 1){
				//種類がタップだったら
				if( statusLevel == 3 && item.Value[8] != string.Empty &&
				   itemStatus[TableItemAt(item.Key)[8]] == 0){
					//前提タップが初めて訪れたら、
					//前提タップが存在して、前提タップの状態がレベル0だったら、
					//状態をレベル2に切り替え。
					statusLevel = 2;
					itemStatus[item.Key] = 2;
				}
				
				// Example: column 7 is 50, the status is 2, and touch reaches 50. The status
				// becomes 1 and the annotation is set.
				if( statusLevel == 2 && touch >= double.Parse(item.Value[7])){
					//表示状態・開放可能状態なレベルで解放条件回数に触れた場合
					//レベル1に切り替え、アノテーション付与。
					statusLevel = 1;
					itemStatus[item.Key] = 1;
					itemAnnotation[item.Key] = "true";
					Global.isAnnotation = true;
				}
			}

			// A type-2 item at level 2 with a prerequisite unlocks when the prerequisite's initial
			// level (column 2) is 0 or its current status is 0. Without a prerequisite it is not
			// changed here.
			if(type == 2 && statusLevel == 2 && item.Value[8] != string.Empty ){
				//タップタイプの場合
				
				if(int.Parse(TableItemAt(item.Value[8])[2])==0 ||
				   itemStatus[item.Value[8]] == 0 ){
					//前提タップ機能の初期状態が0だったら
					//前提タップがレベル０状態だったら

					//状態が開放可能になり、タップ回収が解放されてアノテーション発生
					statusLevel = 1;
					itemStatus[item.Key] = 1;
					itemAnnotation[item.Key] = "true";
					Global.isAnnotation = true;
				}
			}
			
			// For type-3 items, the key without its last three characters names the
			// auto-production entry whose count is checked. For example, an 8-character key looks
			// up the entry named by its first 5 characters.
			if(type == 3){
				//パーツタイプの場合
				//初見の時な限定条件。
				
				if(statusLevel == 2 && autoprodNum[item.Key.Substring(0,item.Key.Length-3)] >= int.Parse(item.Value[7]) ){
					//パッシブパーツの場合　nameからnameLvを取り除いて*Prodでなかったら
					//一度表示し終わり->状態が選択可能になって-個数が数字を超えたら

					if(item.Value[8] != string.Empty){
						//前提があるなら前提のチェック
						if(int.Parse(TableItemAt(item.Value[8])[2])==0 ||
					   		itemStatus[item.Value[8]] == 0 ){
							//前提タップ機能の初期状態が0だったら
							//前提タップがレベル０状態だったら
	
							//状態が開放可能になり、タップ回収が解放されてアノテーション発生
							statusLevel = 1;
							// Unlocks only when the prerequisite's initial level or current status
							// is 0. Otherwise the item stays at level 2 and is checked again next
							// frame.
							itemStatus[item.Key] = 1;
							itemAnnotation[item.Key] = "true";
							
							Global.isAnnotation = true;
						
						}//end if

					}else{
						// With no prerequisite, reaching the count in column 7 is enough to
						// unlock.
						statusLevel = 1;
						itemStatus[item.Key] = 1;
						itemAnnotation[item.Key] = "true";
						Global.isAnnotation = true;
					}
				}
				
				// Level 4 drops to 0 as soon as at least one of the matching auto-production units
				// is owned.
				if(statusLevel == 4 && autoprodNum[item.Key.Substring(0,item.Key.Length-3)] > 0){
					//表示し終わったパーツタイプのもので個数が１以上あったら
					//再度レベルを０にしてあげる。
					statusLevel = 0;
					itemStatus[item.Key] = 0;
				}

				// Checked after the level-4 rule, so an item that moves from 3 to 2 here is tested
				// against the level-2 rule only on the next pass.
				if(statusLevel == 3 && autoprodNum[item.Key.Substring(0,item.Key.Length-3)] > 0){
					//表示し終わったパーツタイプのもので個数が１以上あったら
					//再度表示し終わりにする
					statusLevel = 2 ;
					itemStatus[item.Key] = 2;
				}
			}//end if
		}





	}

	IEnumerator LoadTable(){
		//テーブルをロードする。
		string[] loadtext = new string[tableName.Length];
		int i = 0;
		
		//辞書型をインスタンス化
		autoprodStatus = new Dictionary<string, int>();
		// The dictionaries are recreated before downloading. The LoadTable* methods fill them with
		// Add, which throws on a key that is already present.
		autoprodNum = new Dictionary<string, int>();
		autoprodSpeed = new Dictionary<string, double>();
		itemStatus = new Dictionary<string, int>();
		itemNum = new Dictionary<string, int>();
		itemAnnotation = new Dictionary<string, string>();
		weaponStatus = new Dictionary<string, int>();
		weaponNum = new Dictionary<string, int>();
		weaponLimit = new Dictionary<string, int>();
		achievement = new Dictionary<string, int>();
		tableCharaStatus = new Dictionary<string, string[]>();
		// Left empty until the final parse step. Init reads its count to tell whether loading
		// finished.
		tableSomething = new Dictionary<string, string[]>();
		
		// Files download one after another, and loadtext keeps them in tableName order.
		foreach(var file in tableName){
			// The using block disposes each request after its text is copied.
			using(WWW www = new WWW(path + file)){
				yield return www;
				if (www.error != null) {
					Debug.Log("aaaaaaaa:" + path + file + ":"+ www.error);
					// Stops at the first file that fails. The rest are not loaded, and Init stops
					// before isLoadedAll is set.
					ShowNetworkError();
					// Nothing is parsed once a download fails, so the dictionaries created above
					// stay empty.
					yield break;
				}//end if
				
				loadtext[i] = www.text;
				
				i++;
			}
		}//end foreach
		
		
		// These indexes follow the order of tableName. Reordering either one feeds the wrong CSV
		// to a parser.
		LoadTableProd(loadtext[0]);
		LoadTableItem(loadtext[1]);
		LoadTableWeapon(loadtext[2]);
		LoadTableEnemy(loadtext[3]);
		LoadTableAchievement(loadtext[4]);
		LoadTableCharaStatus(loadtext[5]);
		LoadTableSomething(loadtext[6]);
	}

	/// <summary>
	/// Skips one header line and pads each row to at least 5 cells. Then it fills status, count and
	/// speed per row, with the defaults 3, 0 and 1.0.
	/// </summary>
	void LoadTableProd(string t){
		//生産計画表をロード、各メンバに値をセットする。
		tableProd = GetParseCheckedCSV(t, 1, 5);
		tableProdNum = tableProd.Count;
		
		// Old saves store one key per row, such as the row key plus "AutoProdStatus". A missing
		// key uses the default.
		if(SaveDataCheckManager.oldData){
			print  ("OLD_AUTOPROD =======================================");
			foreach(var item in tableProd){
				string key = item.Key + KEY_AUTOPRODSTATUS;
				if(Memorizer.HasKey(key)){
					autoprodStatus.Add(item.Key, int.Parse(Memorizer.GetString(key)));
				}else{
					autoprodStatus.Add(item.Key, 3);
				}
				
				key = item.Key + KEY_AUTOPRODNUM;
				if(Memorizer.HasKey(key)){
					autoprodNum.Add(item.Key, int.Parse(Memorizer.GetString(key)));
				}else{
					autoprodNum.Add(item.Key, 0);
				}
				
				key = item.Key + KEY_AUTOPRODSPEED;
				if(Memorizer.HasKey(key)){
					autoprodSpeed.Add(item.Key, double.Parse(Memorizer.GetString(key)));
				}else{
					autoprodSpeed.Add(item.Key, 1.0d);
				}
			}
		}else{
			// Newer saves hold three positional lists written by SaveSaveData in tableProd row
			// order.
			if(Memorizer.HasKey(KEY_AUTOPRODSTATUS)){
				print  ("ALREADY_NEW_AUTOPROD =======================================");
				//最新でデータがあった場合
				int[] status;
				NumberUtility.TryValues(Memorizer.GetString(KEY_AUTOPRODSTATUS), out status);
				int[] num;
				NumberUtility.TryValues(Memorizer.GetString(KEY_AUTOPRODNUM), out num);
				double[] speed;
				NumberUtility.TryValues(Memorizer.GetString(KEY_AUTOPRODSPEED), out speed);

				int i = 0;
				foreach(var item in tableProd){
					// Only the speed list's length is checked, and the status and count lists are
					// read with the same index. Once the saved entries run out, the remaining rows
					// get defaults. For example, 5 table rows and 3 saved entries give rows 4 and
					// 5 the defaults.
					if(speed.Length <= i){
						autoprodStatus.Add(item.Key, 3);
						autoprodNum.Add(item.Key, 0);
						autoprodSpeed.Add(item.Key, 1.0f);
					}else{
						// A saved speed of 0 or below becomes 1.0.
						if(speed[i] <= 0) speed[i] = 1.0f;
						autoprodStatus.Add(item.Key, status[i]);
						autoprodNum.Add(item.Key, num[i]);
						autoprodSpeed.Add(item.Key, speed[i]);
						i++;
					}
				}
				
			}else{
				print  ("NEW_AUTOPROD =======================================");
				foreach(var item in tableProd){
					autoprodStatus.Add(item.Key, 3);
					autoprodNum.Add(item.Key, 0);
					autoprodSpeed.Add(item.Key, 1.0f);
				}
			}
		}//end if
		
		
		Debug.Log("Success LoadTableProd!!");
	}

	/// <summary>
	/// Pads item rows to 7 cells. A status of -1 means unset, and CheckAnnotation then uses column
	/// 2 as the level.
	/// </summary>
	void LoadTableItem(string t){
		//アイテムテーブルをロード、各メンバに値をセットする。

		tableItem = GetParseCheckedCSV(t, 1, 7);
		tableItemNum = tableItem.Count;

		if(SaveDataCheckManager.oldData){
			foreach(var item in tableItem){
				string key = item.Key + KEY_ITEMSTATUS;
				if(Memorizer.HasKey(key)){
					itemStatus.Add(item.Key, int.Parse(Memorizer.GetString(key)));
				}else{
					itemStatus.Add(item.Key, -1);
				}
				
				key = item.Key + KEY_ITEMNUM;
				if(Memorizer.HasKey(key)){
					itemNum.Add(item.Key, int.Parse(Memorizer.GetString(key)));
				}else{
					itemNum.Add(item.Key, 0);
				}

				key = item.Key + KEY_ITEMANNOTATION;
				if(Memorizer.HasKey(key)){
					itemAnnotation.Add(item.Key, Memorizer.GetString(key));
				}else{
					itemAnnotation.Add(item.Key, "false");
				}
			}
		}else{
			if(Memorizer.HasKey(KEY_ITEMSTATUS)){
				int[] status;
				NumberUtility.TryValues(Memorizer.GetString(KEY_ITEMSTATUS), out status);
				int[] num;
				NumberUtility.TryValues(Memorizer.GetString(KEY_ITEMNUM), out num);
				bool[] annotations = NumberUtility.ToBools(Memorizer.GetString(KEY_ITEMANNOTATION));

				int i = 0;
				foreach(var item in tableItem){
					//アイテム状態が変更されていなかったら最小レベルで開始する。
					if(status.Length <= i){
						itemStatus.Add(item.Key, -1);
						itemNum.Add(item.Key, 0);
							itemAnnotation.Add(item.Key, "false");
					}else{
						itemStatus.Add(item.Key, status[i]);
						itemNum.Add(item.Key, num[i]);
						itemAnnotation.Add(item.Key, annotations[i] ? "true" : "false");
						i++;
					}
				}

			}else{
				//新規で取った場合
				foreach(var item in tableItem){
					itemStatus.Add(item.Key, -1);
					itemNum.Add(item.Key, 0);
					itemAnnotation.Add(item.Key, "false");
				}
			}
		}
		
		//endProdがあったらセットする
		if(tableItem.ContainsKey("story1") && tableItem["story1"].Length > 3){
			endProd = double.Parse(tableItem["story1"][3]);
		}else{
			endProd = double.MaxValue;
		}
		
		Debug.Log("endProd: "+endProd);

		Debug.Log("Success LoadTableItem!!");
	}

	/// <summary>
	/// Weapons are always read per row, whatever the save format. The defaults are status -1, count
	/// 0 and limit 0.
	/// </summary>
	void LoadTableWeapon(string t){
		//武器テーブルをロード、各メンバに値をセットする。

		tableWeapon = GetParseCheckedCSV(t, 1, 5);

		string key;
		foreach(var weapon in tableWeapon){

			key = weapon.Key + KEY_WEAPONSTATUS;
			if(Memorizer.HasKey(key)){
				weaponStatus.Add(weapon.Key, int.Parse(Memorizer.GetString(key)));
			}else{
				weaponStatus.Add(weapon.Key, -1);
			}

			key = weapon.Key + KEY_WEAPONNUM;
			if(Memorizer.HasKey(key)){
				weaponNum.Add(weapon.Key, int.Parse(Memorizer.GetString(key)));
			}else{
				weaponNum.Add(weapon.Key, 0);
			}

			key = weapon.Key + KEY_WEAPONLIMIT;
			if(Memorizer.HasKey(key)){
				weaponLimit.Add(weapon.Key, int.Parse(Memorizer.GetString(key)));
			}else{
				weaponLimit.Add(weapon.Key, 0);
			}
		}
		
		Debug.Log("Success LoadTableWeapon!!");
	}

	void LoadTableEnemy(string t){
		//enemy.
		tableEnemy = GetParseCheckedCSV(t, 1, 5);
		// Holds the number of enemy rows.
		enemyType = tableEnemy.Count;
	}
	
	/// <summary>
	/// Old format: saved values are read per row, then rows of type 0 (column 3) and "story0" are
	/// forced to 1. New format: saved flags are read by position. Fresh save: type 0 and "story0"
	/// start at 1, all others at 0.
	/// </summary>
	void LoadTableAchievement(string t){
		//achievement.
		tableAchievement = GetParseCheckedCSV(t, 1, 4);
		tableAchivementNum = tableAchievement.Count;
		
		if(SaveDataCheckManager.oldData){
			foreach(var item in tableAchievement){
				if(Memorizer.HasKey(item.Key + KEY_ACHIEVEMENT)){
					achievement.Add(item.Key, int.Parse(Memorizer.GetString(item.Key + KEY_ACHIEVEMENT)));
				}else{
					achievement.Add(item.Key, 0);
				}
				
				// 最初から取得済みだったらフラグを立てる
				int achievementType = 0;
				// An unparsable type leaves 0, so such a row counts as earned from the start.
				int.TryParse(item.Value[3], out achievementType);
				if(achievementType == 0 || item.Key == "story0"){
					achievement[item.Key] = 1;
				}
			}
		}else{
			if(Memorizer.HasKey(KEY_ACHIEVEMENT)){
				bool[] achieved = NumberUtility.ToBools(Memorizer.GetString(KEY_ACHIEVEMENT));

				int i = 0;
				foreach(var item in tableAchievement){
					
					//アイテム状態が変更されていなかったら最小レベルで開始する。
					if(achieved.Length <= i){
						achievement.Add(item.Key, 0);
					}else{
						achievement.Add(item.Key, achieved[i] ? 1 : 0);
						i++;
					}
				}
				
			}else{
				//新規で取った場合
				foreach(var item in tableAchievement){
					int achievementType = 0;
					int.TryParse(item.Value[3], out achievementType);
					if(achievementType == 0 || item.Key == "story0"){
						achievement.Add(item.Key, 1);
					}else{
						achievement.Add(item.Key, 0);
					}
				}
			}
		}
	}
	
	void LoadTableCharaStatus(string t){
		//chara status.
		tableCharaStatus = GetParseCheckedCSV(t, 1, 4);
	}
	
	/// <summary>
	/// SetAddProd reads the end-dialog text from column 1 of this table's "EndDialog" row.
	/// </summary>
	void LoadTableSomething(string t){
		//something.
		tableSomething = GetParseCheckedCSV(t, 1, 3);
	}

	/// <summary>
	/// Returns an empty string when no boost is active. Example: boost 3725.4 gives h=1, m=2, s=5,
	/// and the result is "1:2:5", without zero padding.
	/// </summary>
	public string BoostTimer(){
		//ブーストの残り時間。HH:mm/s表記で返す

		if(boost <= 0) return string.Empty;

		int h = (int)(boost/3600);
		int m = (int)((boost - (h*3600))/60)%60;
		int s= (int)((boost - (h*3600 + m*60))%60);
		return string.Empty + h + ":" + m + ":" + s;
	}

	public void CountEncountEnemy(){
		//エネミーをエンカウントした回数をカウントする。
		enemyEncount += 1;
	}

	public void BreakEnemyOnApp(){
		//エネミーを見つけて撃破した数をカウントする。
		enemyBreakOnApp += 1;
	}

	public void BreakEnemyOnBack(){
		//エネミーを見つけて撃破した数をカウントする。
		enemyBreakOnBack += 1;
	}

	/// <summary>
	/// Adds production. A negative value leaves prod and sumprod unchanged, because each is put
	/// back to its previous value if it fell.
	/// </summary>
	public void SetAddProd(double value, bool isTouch = false){
		//生産する。
		double prevProd = this.prod;
		double prevSumprod = this.sumprod;
		double prevTouch = this.touch;
		double newTouchSumProd = this.touchSumProd;
		
		sumprod += value;
		if(sumprod < prevSumprod) {
			sumprod = prevSumprod;
		}//end if
		
		prod += value;
		if(prod < prevProd) {
			prod = prevProd;
		}//end if



		//終了ダイアログ
		if(prod > endProd && isEndDialog == "false"){
			//終了する。
			DialogManager.instance.ShowSubmitDialog(tableSomething["EndDialog"][1], delegate(bool b){});
			isEndDialog = "true";
			Global.isAnnotation = true;
			itemAnnotation["story1"] = "true";
			SaveSaveData();
		}
		// maxprod keeps the highest prod ever reached.
		if(this.maxprod < this.prod) {
			this.maxprod = this.prod;		
		}//end if
		
		if(firstProdTime == DEFAULT_FIRSTPROD_TIME){
			StartCoroutine(SetFirstProdTime());
		}
		
		// Tap bookkeeping runs only for calls made with isTouch set.
		if(isTouch){
			this.touch += 1;
			if(this.touch < prevTouch) {
				this.touch = prevTouch;
			}//end if
			
			ReviewManager.instance.CheckPoint_Tap(this.touch);
			
			// Shows a tap interstitial every N taps, where N comes from a server bind. For
			// example, with N = 50 it shows at taps 50 and 100. N = 0 or an unparsable value turns
			// it off.
			int tapinter_cnt = 0;
			int.TryParse(SylaRiaFramework.Server.GetBind("tap_interstitial_cnt", 0), out tapinter_cnt);
			if (tapinter_cnt != 0 && this.touch % tapinter_cnt == 0) {
				AdManager.ins.ShowInterstitial("tap_inter", null);
			}
			
			// touchSumProd only grows. It is updated only when the new total is larger.
			newTouchSumProd += value;
			if(this.touchSumProd < newTouchSumProd) {
				this.touchSumProd = newTouchSumProd;
			}//end if
		}
	}

	/// <summary>
	/// Floors prod at 0. enemyDestroy still adds the full value: with prod 30 and value 50, prod
	/// becomes 0 and enemyDestroy grows by 50.
	/// </summary>
	public void SetSubProd(double value, bool isEnemy = false){
		//生産物を減らす。（主に被破壊に使う）
		prod -= value;
		
		if(prod < 0) {
			prod = 0;
		}//end if
		
		if(isEnemy){
			//被倒壊量をセットする。
			enemyDestroy += value;
		}
	}
	
	/// <summary>
	/// Negative values are ignored, and the result is capped at DEFAULT_ENERGY. Example: 95 + 10
	/// gives 100.
	/// </summary>
	public void SetAddEnergy(float value){
		
		float prevEnergy = this.energy;
		this.energy += value;
		
		if(this.energy < prevEnergy) {
			this.energy = prevEnergy;
		}//end if
		
		if(this.energy > DEFAULT_ENERGY) {
			this.energy = DEFAULT_ENERGY;
		}//end if
	}
	
	/// <summary>
	/// Does nothing unless Global.isTwoParamater is set. A negative value cannot raise energy.
	/// </summary>
	public void SetSubEnergy(float value, bool isEnemy = false){
		//体力を減らす。（主に被ダメージに使う）
		if(!Global.isTwoParamater) return;
		
		float prevEnergy = this.energy;
		
		this.energy -= value;
		
		if(this.energy > prevEnergy) {
			this.energy = prevEnergy;
		}//end if
		
		// isDead stops ReStart from running again for the same death.
		if(this.energy <= 0 && !isDead) {
			ReStart();
		}//end if
		
		// Adds the full requested value to enemyDamage, even when energy was already near 0.
		if(isEnemy){
			//被ダメージ量をセットする。
			enemyDamage += value;
		}
	}

	/// <summary>
	/// Rebuilds ProdScene and resets the camera's lower limit to -100 per production row plus 160.
	/// For example, 10 rows give -840. Then it zeroes prod, refills energy, adds one to tensei and
	/// marks the player dead.
	/// </summary>
	void ReStart(){
		if(!Global.isTwoParamater) return;
		
		SMonoBehaviour<SceneCreator>.Instance.CreateDirectories("ProdScene", 1);
		SMonoBehaviour <MainCameraSetting>.Instance.ChangeLimitBottom(
			-100 * tableProdNum + 160f,
			0.0f
		);

		string[] message = new string[]{"残念", "へーまんは死んでしまいました。", string.Empty, "ok"};

		Prod = 0;//へーまんを0に。 
		energy = DEFAULT_ENERGY; // 体力を最大値に
		tensei += 1;//転生の回数を増やす。
		isDead = true;
		
		SMonoBehaviour<FilterManager>.Instance.HideIndicator();

	}//end function

	

	/// <summary>
	/// Records the estimated quit time and sets isQuitBack so the next launch runs catch-up.
	/// Nothing is saved if loading never finished.
	/// </summary>
	void OnApplicationQuit(){
		//裏で落ちたことを検出するために、アプリ終了時間を記録する。
		if(!isLoadedAll) return;
		onPauseTime = onResumeTime + OnAppTime;
		isQuitBack = "true";
		
		SaveSaveData();
		
		// SaveSaveData only fills the in-memory store. This call writes it out.
		Memorizer.Save(false);
		Debug.Log("お疲れ様でした");
	}
	
	/// <summary>
	/// Recomputes speed as the sum, over all entries, of column 6 × saved speed rate × owned count
	/// × debug rate × exp_up (when above 1). Example: 2 × 1.5 × 4 × 1 × 1 = 12.
	/// </summary>
	public void ResetSpeed(){
		//課金ブースト込みのスピードを計算し、speedにセットする。

		double unitProd = 0;
		double speedRate = 0.0f;
		double rate = 1.0f;
		int buy_cnt = 0;

		// Zeroed first, so speed stays 0 when the dictionaries are not loaded yet.
		speed = 0;

		if(autoprodSpeed == null) return;

		foreach(var item in autoprodSpeed){
			unitProd = double.Parse(TableProdAt(item.Key)[6]);
			speedRate = item.Value;
			rate = 1.0f;
			buy_cnt = 0;

			// When a debug count bind parses and the owned count reaches it, a debug rate bind
			// replaces the rate of 1. A count bind of 0 applies to any count.
			if(int.TryParse(Server.GetBind("debug_" + item.Key + "_buy_cnt", 0), out buy_cnt)
				&& autoprodNum[item.Key] >= buy_cnt){
				//買われた個数が制限数より多かったら、debugの時はスピードアップ
				if(!double.TryParse(Server.GetBind("debug_" + item.Key + "_ex_speed_rate", 0), out rate)) rate = 1.0f;

            }
            
			speed += unitProd * speedRate 
				* autoprodNum[item.Key] * rate
				* (GV.GetDouble("exp_up") > 1.0f? GV.GetDouble("exp_up") : 1.0f);
		}	
	}
	
	/// <summary>
	/// Shifts each log down by one, drops the oldest entry and writes the new one at index 0.
	/// Example with length 4: [a,b,c,d] plus e gives [e,a,b,c]. The other three arrays must be at
	/// least as long as enemyNameLog.
	/// </summary>
	public int PushEnemyLog(string name, string status, float damage, double destroy){
		//enemyのログにenemyNameを記録する
		//return 最新を０(最古を３)として、配列番号を返す。
		
		//最古ログから順に１つ上に繰り上げ
		int logCount = enemyNameLog.Length;
		
		if( logCount > 0){
			for(int i = logCount - 1; i>0 ;i--){
				enemyNameLog[i] = enemyNameLog[i-1];
				enemyStatusLog[i] = enemyStatusLog[i-1];
				enemyDamageLog[i] = enemyDamageLog[i-1];
				enemyDestroyLog[i] = enemyDestroyLog[i-1];
			}
		}
		
		//present
		enemyNameLog[0] = name;
		enemyStatusLog[0] = status;
		enemyDamageLog[0] = damage;
		enemyDestroyLog[0] = destroy;
		
		return 0;
	}
	
	/// <summary>
	/// itemNum must already hold a "boost1" entry. Otherwise the lookup throws.
	/// </summary>
	public void RenewStockData(){
		//アイテムに保管数を引き渡し、保管数をゼロ(ブースト)にする。
		itemNum["boost1"] = itemNum["boost1"] + stockBoostNum;
			stockBoostNum = 0;
	}

	/// <summary>
	/// Callers yield on this. It polls every 0.1 s until isLoadedAll is set. When already loaded,
	/// yielding a plain value waits one frame.
	/// </summary>
	public IEnumerator Inited(){
		//ゲームデータが初期化されるまで停止する。
		//メインシーンで使う。

		if(isLoadedAll) {
			yield return false;//return だとエラー出てしまう。
		}else{
			while( !isLoadedAll ){
				yield return new WaitForSeconds(0.1f);
			}
		}
	}



	public void SaveSaveData(){

		// In the old format, the whole store is replaced with an empty one and check_data is set,
		// so the per-row keys are gone before the new layout is written.
		if(SaveDataCheckManager.oldData){
			Memorizer.list = new Dictionary<string, string>();
			Memorizer.SetString("check_data", "1");
		}

        // Needs isExplained to have at least 30 entries.
        for (int i = 0; i < 30; i++)
        {
            Memorizer.SetString("Explained" + i, SMonoBehaviour<ExplainManager>.Instance.isExplained[i] ? "true" : "false");
        }//end for

        //データをセットする。


        Memorizer.SetString(KEY_PROD, string.Empty + prod);
		Memorizer.SetString(KEY_ENERGY, string.Empty + energy);
		Memorizer.SetString(KEY_SPEED, string.Empty + speed);
		Memorizer.SetString(KEY_BOOST, string.Empty + boost);
		Memorizer.SetString(KEY_BOOSTX, string.Empty + boostX);
		Memorizer.SetString(KEY_TOUCHPROD, string.Empty + touchprodName);
		
		Memorizer.SetString(KEY_SUMPROD, string.Empty + sumprod);
		Memorizer.SetString(KEY_MAXPROD, string.Empty + maxprod);
		Memorizer.SetString(KEY_FIRSTPROD_TIME, string.Empty + firstProdTime);
		Memorizer.SetString(KEY_TOUCH_SUMPROD, string.Empty + touchSumProd);
		Memorizer.SetString(KEY_TOUCH, string.Empty + touch);
		Memorizer.SetString(KEY_ENEMYENCOUNT, string.Empty + enemyEncount);
		Memorizer.SetString(KEY_ENEMYBREAK_ON_APP, string.Empty + enemyBreakOnApp);
		Memorizer.SetString(KEY_ENEMYBREAK_ON_BACK, string.Empty + enemyBreakOnBack);
		Memorizer.SetString(KEY_ENEMYDAMAGE, string.Empty + enemyDamage);
		Memorizer.SetString(KEY_ENEMYDESTROY, string.Empty + enemyDestroy);
		Memorizer.SetString(KEY_ONPAUSETIME, string.Empty + onPauseTime);
		Memorizer.SetString(KEY_ONRESUMETIME, string.Empty + onResumeTime);
		Memorizer.SetString(KEY_ISQUITBACK, string.Empty + isQuitBack);
		Memorizer.SetString(KEY_CHARALEVEL, string.Empty + charaLevel);
		Memorizer.SetString(KEY_TOUCHLEVEL, string.Empty + touchLevel);
		Memorizer.SetString(KEY_TENSEI, string.Empty + tensei);

		Memorizer.SetString(KEY_END_DIALOG, string.Empty + isEndDialog);

		Memorizer.SetString(KEY_ENEMYLOG, NumberUtility.FromValues(enemyNameLog));
		Memorizer.SetString(KEY_ENEMYLOGSTATUS, NumberUtility.FromValues(enemyStatusLog));
		Memorizer.SetString(KEY_ENEMYLOGDAMAGE, NumberUtility.FromValues(enemyDamageLog));
		Memorizer.SetString(KEY_ENEMYLOGDESTROY, NumberUtility.FromValues(enemyDestroyLog));
		
		// Builds lists like "[3,1,0,]", with a trailing comma, in tableProd row order.
		// LoadTableProd reads them back by position.
		StringBuilder sbAutoprodStatus = new StringBuilder();
		StringBuilder sbAutoprodNum = new StringBuilder();
		StringBuilder sbAutoprodSpeed = new StringBuilder();

		sbAutoprodStatus.Append("[");
		sbAutoprodNum.Append("[");
		sbAutoprodSpeed.Append("[");

		foreach(var set in tableProd){
			sbAutoprodStatus.Append(autoprodStatus[set.Key]);
			sbAutoprodNum.Append(autoprodNum[set.Key]);
			sbAutoprodSpeed.Append(autoprodSpeed[set.Key]);
			sbAutoprodStatus.Append(",");
			sbAutoprodNum.Append(",");
			sbAutoprodSpeed.Append(",");
		}

		sbAutoprodStatus.Append("]");
		sbAutoprodNum.Append("]");
		sbAutoprodSpeed.Append("]");

		Memorizer.SetString(KEY_AUTOPRODSTATUS, sbAutoprodStatus.ToString());
		Memorizer.SetString(KEY_AUTOPRODNUM, sbAutoprodNum.ToString());
		Memorizer.SetString(KEY_AUTOPRODSPEED, sbAutoprodSpeed.ToString());


		StringBuilder sbItemStatus = new StringBuilder();
		StringBuilder sbItemNum = new StringBuilder();
		StringBuilder sbItemAnnotation = new StringBuilder();

		sbItemStatus.Append("[");
		sbItemNum.Append("[");
		sbItemAnnotation.Append("[");

		foreach(var set in tableItem){
			sbItemStatus.Append(itemStatus[set.Key]);
			sbItemNum.Append(itemNum[set.Key]);
			// Annotations are stored as 1/0 digits and read back with NumberUtility.ToBools.
			sbItemAnnotation.Append(itemAnnotation[set.Key] == "true"? "1" : "0");
			sbItemStatus.Append(",");
			sbItemNum.Append(",");
			sbItemAnnotation.Append(",");
		}
		
		sbItemStatus.Append("]");
		sbItemNum.Append("]");
		sbItemAnnotation.Append("]");

		Memorizer.SetString(KEY_ITEMSTATUS, sbItemStatus.ToString());
		Memorizer.SetString(KEY_ITEMNUM, sbItemNum.ToString());
		Memorizer.SetString(KEY_ITEMANNOTATION, sbItemAnnotation.ToString());


		// Before loading, WeaponStatus returns an empty dictionary, so this block is skipped and
		// the weapon keys keep their last values.
		if(WeaponStatus.Count > 0){
			foreach(var set in tableWeapon){
				Memorizer.SetString(set.Key + KEY_WEAPONSTATUS, string.Empty + WeaponStatus[set.Key]);
				Memorizer.SetString(set.Key + KEY_WEAPONNUM, string.Empty + WeaponNum[set.Key]);
				Memorizer.SetString(set.Key + KEY_WEAPONLIMIT, string.Empty + WeaponLimit[set.Key]);
			}//end foreach
		}

		// Earned flags are concatenated without separators, for example "1010" for four rows.
		StringBuilder sbAchievement = new StringBuilder();
		
		foreach(var set in tableAchievement){
			sbAchievement.Append(achievement[set.Key]);
		}
		Memorizer.SetString(KEY_ACHIEVEMENT, sbAchievement.ToString());
		Memorizer.SetString(KEY_STOCK_BOOST_NUM, string.Empty + stockBoostNum);
	}

	/// <summary>
	/// Reads the scalar fields, using defaults for missing keys. A malformed stored number makes
	/// Parse throw and stops the rest of the load.
	/// </summary>
	public void LoadSaveData(){
		//プレイヤーデータをセーブデータからロードする。

		if(Memorizer.HasKey(KEY_PROD)){
			this.prod = double.Parse(Memorizer.GetString(KEY_PROD));
		}else{
			this.prod = DEFAULT_PROD;
		}
		
		if(Memorizer.HasKey(KEY_ENERGY)){
			this.energy = float.Parse(Memorizer.GetString(KEY_ENERGY));
		}else{
			this.energy = DEFAULT_ENERGY;
		}
		
		if(Memorizer.HasKey(KEY_SPEED)){
			this.speed = double.Parse(Memorizer.GetString(KEY_SPEED));
		}else{
			this.speed = DEFAULT_SPEED;
		}

		if(Memorizer.HasKey(KEY_BOOST)){
			this.boost = double.Parse(Memorizer.GetString(KEY_BOOST));
		}else{
			this.boost = DEFAULT_BOOST;
		}

		if(Memorizer.HasKey(KEY_BOOSTX)){
			this.boostX = double.Parse(Memorizer.GetString(KEY_BOOSTX));
		}else{
			this.boostX = DEFAULT_BOOSTX;
		}


		if(Memorizer.HasKey(KEY_TOUCHPROD)){
			this.touchprodName = Memorizer.GetString(KEY_TOUCHPROD);
		}else{
			this.touchprodName = DEFAULT_TOUCHPROD;
		}
		
		
		if(Memorizer.HasKey(KEY_SUMPROD)){
			this.sumprod = double.Parse(Memorizer.GetString(KEY_SUMPROD));
		}else{
			this.sumprod = DEFAULT_SUMPROD;
		}

		if(Memorizer.HasKey(KEY_MAXPROD)){
			this.maxprod = double.Parse(Memorizer.GetString(KEY_MAXPROD));
		}else{
			this.maxprod = DEFAULT_MAXPROD;
		}

		if(Memorizer.HasKey(KEY_FIRSTPROD_TIME)){
			this.firstProdTime = Memorizer.GetString(KEY_FIRSTPROD_TIME);
		}else{
			this.firstProdTime = DEFAULT_FIRSTPROD_TIME;
		}

		if(Memorizer.HasKey(KEY_TOUCH_SUMPROD)){
			this.touchSumProd = double.Parse(Memorizer.GetString(KEY_TOUCH_SUMPROD));
		}else{
			this.touchSumProd = DEFAULT_TOUCH_SUMPROD;
		}

		if(Memorizer.HasKey(KEY_TOUCH)){
			this.touch = double.Parse(Memorizer.GetString(KEY_TOUCH));
		}else{
			this.touch = DEFAULT_TOUCH;
		}

		if(Memorizer.HasKey(KEY_ENEMYENCOUNT)){
			this.enemyEncount = double.Parse(Memorizer.GetString(KEY_ENEMYENCOUNT));
		}else{
			this.enemyEncount = DEFAULT_ENEMYENCOUNT;
		}
		
		if(Memorizer.HasKey(KEY_ENEMYBREAK_ON_APP)){
			this.enemyBreakOnApp = double.Parse(Memorizer.GetString(KEY_ENEMYBREAK_ON_APP));
		}else{
			this.enemyBreakOnApp = DEFAULT_ENEMYBREAK_ON_APP;
		}
		
		if(Memorizer.HasKey(KEY_ENEMYBREAK_ON_BACK)){
			this.enemyBreakOnBack = double.Parse(Memorizer.GetString(KEY_ENEMYBREAK_ON_BACK));
		}else{
			this.enemyBreakOnBack = DEFAULT_ENEMYBREAK_ON_BACK;
		}

		if(Memorizer.HasKey(KEY_ENEMYDAMAGE)){
			this.enemyDamage = float.Parse(Memorizer.GetString(KEY_ENEMYDAMAGE));
		}else{
			this.enemyDamage = DEFAULT_ENEMYDAMAGE;
		}

		if(Memorizer.HasKey(KEY_ENEMYDESTROY)){
			this.enemyDestroy = double.Parse(Memorizer.GetString(KEY_ENEMYDESTROY));
		}else{
			this.enemyDestroy = DEFAULT_ENEMYDESTROY;
		}
		
		if(Memorizer.HasKey(KEY_ONPAUSETIME)){
			this.onPauseTime = double.Parse(Memorizer.GetString(KEY_ONPAUSETIME));
		}else{
			this.onPauseTime = DEFAULT_ONPAUSETIME;
		}
		
		if(Memorizer.HasKey(KEY_ONRESUMETIME)){
			this.onResumeTime = double.Parse(Memorizer.GetString(KEY_ONRESUMETIME));
		}else{
			this.onResumeTime = DEFAULT_ONRESUMETIME;
		}
		
		if(Memorizer.HasKey(KEY_ISQUITBACK)){
			this.isQuitBack = Memorizer.GetString(KEY_ISQUITBACK);
		}else{
			this.isQuitBack = DEFAULT_ISQUITONBACK;
		}
		
		if(Memorizer.HasKey(KEY_CHARALEVEL)){
			this.charaLevel = int.Parse(Memorizer.GetString(KEY_CHARALEVEL));
		}else{
			this.charaLevel = DEFAULT_CHARALEVEL;
		}
		
		if(Memorizer.HasKey(KEY_TOUCHLEVEL)){
			this.touchLevel = int.Parse(Memorizer.GetString(KEY_TOUCHLEVEL));
		}else{
			this.touchLevel = DEFAULT_TOUCHLEVEL;
		}
		
		if(Memorizer.HasKey(KEY_TENSEI)){
			this.tensei = int.Parse(Memorizer.GetString(KEY_TENSEI));
		}else{
			this.tensei = DEFAULT_TENSEI;
		}
		
		if(Memorizer.HasKey(KEY_END_DIALOG)){
			this.isEndDialog = Memorizer.GetString(KEY_END_DIALOG);
		}else{
			this.isEndDialog = DEFAULT_ISENDDIALOG;
		}

		int i = 0;
		//  新しい処理
		if(enemyNameLog.Length <= 0){
			enemyNameLog = new string[MAX_ENEMYLOG];
			enemyStatusLog = new string[MAX_ENEMYLOG];
			enemyDamageLog = new float[MAX_ENEMYLOG];
			enemyDestroyLog = new double[MAX_ENEMYLOG];
		}
		
		// Old format: one key per log slot and index, with empty strings or 0 when a key is
		// missing.
		if(SaveDataCheckManager.oldData){
			for(i = 0; i < MAX_ENEMYLOG; i++){
			
				string key = KEY_ENEMYLOG + i;
				if(Memorizer.HasKey(key)){
					enemyNameLog[i] = Memorizer.GetString(key);
				}else{
					enemyNameLog[i] = string.Empty;
				}
				
				key = KEY_ENEMYLOGSTATUS + i;
				if(Memorizer.HasKey(key)){
					enemyStatusLog[i] = Memorizer.GetString(key);
				}else{
					enemyStatusLog[i] = string.Empty;
				}
				
				key = KEY_ENEMYLOGDAMAGE + i;
				if(Memorizer.HasKey(key)){
					enemyDamageLog[i] = float.Parse(Memorizer.GetString(key));
				}else{
					enemyDamageLog[i] = 0.0f;
				}
				
				key = KEY_ENEMYLOGDESTROY + i;
				if(Memorizer.HasKey(key)){
					enemyDestroyLog[i] = double.Parse(Memorizer.GetString(key));
				}else{
					enemyDestroyLog[i] = 0.0d;
				}
			}
			
		}else{
			
			// New format: each log array is replaced by the parsed list, so its length follows the
			// saved data.
			if(Memorizer.HasKey(KEY_ENEMYLOG)){
				NumberUtility.TryValues(Memorizer.GetString(KEY_ENEMYLOG),out enemyNameLog);
			}
			
			if(Memorizer.HasKey(KEY_ENEMYLOGSTATUS)){
				NumberUtility.TryValues(Memorizer.GetString(KEY_ENEMYLOGSTATUS),out enemyStatusLog);
			}
			
			if(Memorizer.HasKey(KEY_ENEMYLOGDAMAGE)){
				NumberUtility.TryValues(Memorizer.GetString(KEY_ENEMYLOGDAMAGE),out enemyDamageLog);
			}
			
			if(Memorizer.HasKey(KEY_ENEMYLOGDESTROY)){
				NumberUtility.TryValues(Memorizer.GetString(KEY_ENEMYLOGDESTROY),out enemyDestroyLog);
			}
		}
		
		if(Memorizer.HasKey(KEY_STOCK_BOOST_NUM)){
			this.stockBoostNum = int.Parse(Memorizer.GetString(KEY_STOCK_BOOST_NUM));
		}else{
			this.stockBoostNum = DEFAULT_STOCK_BOOST_NUM;
		}

		Debug.Log("Success LoadSaveData!!");
	
	}

	/// <summary>
	/// Parses CSV text into a dictionary keyed by each row's first cell. The first skipline lines
	/// are skipped, even if blank. Each stored row is padded with commas to at least needCellLength
	/// cells.
	/// </summary>
	public Dictionary<string, string[]> GetParseCheckedCSV(string csvText, int skipline, int needCellLength){

		int skip = 0; //0から開始 スキップ分越えたら停止する。

		string[] lines = csvText.Split("\n"[0]);

		Dictionary<string, string[]> tableData = new Dictionary<string, string[]>();
	
		foreach(string line in lines){
			
			if( skip != skipline ){
				skip++;
				continue;
			}
			
			if( line == string.Empty ){
				continue;
			}
			
			// Tabs count as separators when finding the key and counting cells.
			string[] cells = line.Replace("\t", ",").Split(","[0]);


			// Rows with an empty key are dropped, and for a duplicate key the first row wins.
			if( cells[0] == string.Empty || tableData.ContainsKey(cells[0])){
				continue;
			}else{	
				
				// Backslashes become line breaks, so a cell can carry multi-line text.
				string row = line.Replace('\\',"\n"[0]);
				// Example: needCellLength 5 and the line "a,b,c" give 2 missing cells. The row
				// "a,b,c,," splits into 5 cells.
				int missingCells = needCellLength - cells.Length;
				for(int i = 0 ; i < missingCells ; i ++){
					row += ',';
				}
				tableData.Add(cells[0],row.Split(","[0]));
			}//end if

		}

		return tableData;
	}
	
	
	
	/// <summary>
	/// Replaces each "%prod%" in src with sumprod formatted by NumberUtility.FormatUnit, read
	/// through the singleton Instance.
	/// </summary>
	public string Rep(string src){
		return src.Replace("%prod%" , NumberUtility.FormatUnit(SMonoBehaviour<DataManager>.Instance.sumprod , 2 , false));
	}
}
