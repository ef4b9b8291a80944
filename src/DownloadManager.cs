/*
 * Runs two queues on one persistent instance: HTTP requests added by HttpRequest and sprite loads
 * added by GetSprite. A coroutine started in Start drains both on every pass, running requests one
 * after another through HttpPost and CheckTimeOut. It then dispatches each sprite load by
 * DOWNLOAD_TYPE to Resources, a file under persistentDataPath, an AssetBundle or a WWW URL.
 * Results go back through the stored callbacks, and sprite loads are tagged with the ID assigned
 * when they were queued.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System;

using SylaRiaFramework;

public class DownloadManager : MonoBehaviour {

	/// <summary>
	/// These hold the count of AssetBundle downloads in flight and the sum of their progress
	/// values, each from 0 to 1; two downloads at 0.5 and 1.0 give 1.5 and 2. The values are left
	/// unchanged once no downloads remain.
	/// </summary>
	public int totalNumAB;
	public float totalProgressAB;

	public string time = string.Empty;

	//use for AssetBundle
	public class DownloadQueue{
		public uint downloadID;
		public DOWNLOAD_TYPE type;
		public string filePath;
		public string assetBundleName;
		public string assetName;
		public Action<Sprite[],uint> callback;
	}

	/// <summary>
	/// One queued HTTP request: retry counts the attempts made and is reset by HttpPost, and
	/// retryMAX is the number of attempts allowed for the time fetch and for the main request.
	/// </summary>
	public class RequestQueue{
		public uint   requestID;
		public string url;
		public WWWForm form;
		public bool   needServerTime;
		public bool   showErrorDialog;
		public float  timeout;
		public Action<WWW> result;
		public int retryMAX;
		public int retry;
	}

	Queue<DownloadQueue> downloadQueue = new Queue<DownloadQueue>();
	public enum DOWNLOAD_TYPE{
		LOCAL,
		RESOURCE,
		RESOURCE_MULTI,
		ASSETBUNDLE,
		ASSETBUNDLE_MULTI,
		WWW
	}

	Queue<RequestQueue>	requestQueue = new Queue<RequestQueue>();

	public static Vector3 center = new Vector3(0.5f,0.5f);

	public static DownloadManager instance = null;

	public static string rootPath = string.Empty;

	/// <summary>
	/// These static counters are incremented before use, so the first ID is 1; downloadID is passed
	/// to the sprite callback so a caller can tell which load a result belongs to.
	/// </summary>
	public static uint downloadIDSeq = 0;
	public static uint requestIDSeq = 0;


	/// <summary>
	/// Queues a non-AssetBundle load with assetName set to filePath, and rejects AssetBundle types
	/// with a logged error. Nothing loads until the IUpdate loop reaches the entry, and the
	/// callback is not called if the load fails.
	/// </summary>
	public void GetSprite(DOWNLOAD_TYPE type,string filePath,Action<Sprite[],uint> callback){
		if(type == DOWNLOAD_TYPE.ASSETBUNDLE || type == DOWNLOAD_TYPE.ASSETBUNDLE_MULTI){
			Debug.LogError("AssetBundleを使う際は、GetSprite(DOWNLOAD_TYPE,string,string,string,Action<Sprite[],uint>)をご利用ください");
			return;
		}
		downloadIDSeq++;
		DownloadQueue dq = new DownloadQueue();
		dq.downloadID = downloadIDSeq;
		dq.type = type;
		dq.callback = callback;
		dq.filePath = filePath;
		dq.assetName = filePath;
		downloadQueue.Enqueue(dq);

	}

	public void GetSprite(DOWNLOAD_TYPE type,string filePath,string assetBundleName,string assetName,Action<Sprite[],uint> callback){
		downloadIDSeq++;
		DownloadQueue dq = new DownloadQueue();
		dq.downloadID = downloadIDSeq;
		dq.type = type;
		dq.callback = callback;
		dq.filePath = filePath;
		dq.assetName = assetName;
		dq.assetBundleName = assetBundleName;
		downloadQueue.Enqueue(dq);
	}

	/// <summary>
	/// httpへのアクセス
	/// </summary>
	/// <param name="url">リクエストURL</param>
	/// <param name="form">送信時フォーム。指定していなければnull</param>
	/// <param name="result">そのまま受け取る場合渡してください</param>
	/// <param name="needServerTime">サーバ時間が必用か。デフォルトTrue</param>
	/// <param name="showErrorDialog">ネットワークトラブル等のエラー時のダイアログ表示をON</param>
	/// <param name="timeout">タイムアウト秒数</param>
	/// <param name="retry">タイムアウト時のリトライ回数</param>
	public void HttpRequest(string url ,Action<WWW> result ,WWWForm form = null ,bool needServerTime = true ,bool showErrorDialog = true ,float timeout = 5.0f ,int retry = 1)
	{
		// This only queues the request. With the defaults, one attempt is made with a 5 second
		// timeout, because retry is the total number of attempts rather than extra ones.
		requestIDSeq++;

		RequestQueue rq	= new RequestQueue ();
		rq.requestID = requestIDSeq;
		rq.url = url;
		rq.form = form;
		rq.needServerTime = needServerTime;
		rq.showErrorDialog = showErrorDialog;
		rq.timeout = timeout;
		rq.result = result;
		rq.retryMAX = retry;
		rq.retry = 0;
		requestQueue.Enqueue (rq);
	}

	/// <summary>
	/// 通常のHttpのリクエスト写したもの
	/// </summary>
	/// <returns>The post.</returns>
	/// <param name="rq">リクエスト</param>
	public IEnumerator HttpPost( RequestQueue rq )
	{
		// With needServerTime set, it first fetches Server.AMS_TIME and adds the result to the
		// form as the time field when a form is given; a failed time fetch still lets the main
		// request run. Each failed attempt calls result with null, and a success calls it with the
		// WWW and ends the retries.
		rq.retry = 0;

		if( rq.needServerTime ){
			do{
				using(WWW www = new WWW(Server.AMS_TIME)){
					yield return StartCoroutine( CheckTimeOut(www ,rq.timeout) );		//	タイムアウトチェック

					if( www == null || !www.isDone || www.error != null){				//	タイムアウトかエラーが起きた時はcallbackを呼び出して処理を閉じる
						Debug.LogError("HttpPost NG: " + www.error + System.Environment.NewLine + "url:" + rq.url);
						rq.result(null);
					}else if( www.isDone == true )										//	正常にDLが完了したらcallbackを呼び出す
					{
						time = www.text;
						if( rq.form != null ){
							rq.form.AddField("time",time);									//	サーバ時間をくっつける（パラーメタにformを指定した場合）
						}
                        break;
                    }
				}
				// With retryMAX 1, one failed attempt makes retry 1, the loop ends, and the error
				// dialog appears if showErrorDialog is set. After a success, the break leaves
				// retry below retryMAX, so no dialog appears.
				rq.retry++;
			}while(rq.retry < rq.retryMAX);
			// リトライ失敗
			if( rq.retry >= rq.retryMAX && rq.showErrorDialog ){
				Debug.LogError(rq.url);
				ServerManager.instance.ServerErrorDialog();
			}
		}

        rq.retry = 0;
		do
        {
            if (rq.form == null) {
				using(WWW www = new WWW(rq.url)){
					yield return StartCoroutine( CheckTimeOut(www ,rq.timeout) );		//	タイムアウトチェック 
					
					if( www == null || !www.isDone || www.error != null){				//	タイムアウトかエラーが起きた時はcallbackを呼び出して処理を閉じる
						Debug.LogError("HttpPost NG: " + www.error + System.Environment.NewLine + "url:" + rq.url);
						rq.result(null);
					}else if( www.isDone == true )										//	正常にDLが完了したらcallbackを呼び出す　
					{
						// The WWW is disposed when the using block ends, so result must read what
						// it needs before it returns.
						rq.result(www);
                        break;
					}
				}
            }else{
				// With a form, the request is sent as a POST carrying its fields, including time
				// when it was added above.
				using(WWW www = new WWW(rq.url,rq.form)){
					yield return StartCoroutine( CheckTimeOut(www ,rq.timeout) );		//	タイムアウトチェック 

					if( www == null || !www.isDone || www.error != null){				//	タイムアウトかエラーが起きた時はcallbackを呼び出して処理を閉じる
						Debug.LogError("HttpPost NG: " + www.error + System.Environment.NewLine + "url:" + rq.url);
						rq.result(null);
					}else if( www.isDone == true )										//	正常にDLが完了したらcallbackを呼び出す
					{
						rq.result(www);
                        break;
					}
				}
            }
            rq.retry++;
        }while(rq.retry < rq.retryMAX);
        if (rq.retry >= rq.retryMAX && rq.showErrorDialog) {
			Debug.LogError(rq.url);
			ServerManager.instance.ServerErrorDialog();
		}
	}

	/// <summary>
	/// TimeOutを取る
	/// </summary>
	/// <returns>The time out.</returns>
	/// <param name="www">Www.</param>
	/// <param name="timeout">Timeout.</param>
	public IEnumerator CheckTimeOut(WWW www ,float timeout)
	{
		// Polls once per frame until the download finishes or timeout seconds of Time.time have
		// passed, then waits one more frame. It does not abort the download, so callers check
		// isDone to detect a timeout.
		float requestTime = Time.time;
		while(!www.isDone)
		{
			if(Time.time - requestTime < timeout)
				yield return null;
			else
			{
				Debug.Log("TimeOut");
				break;
			}
		}
		yield return null;
	}	

	public  IEnumerator  Init () {
		// Points AssetBundleManager at its development server and the Android source directory,
		// then loads the manifest, waiting for that operation when one is returned.
		AssetBundles.AssetBundleManager.SetDevelopmentAssetBundleServer ()  ;

		AssetBundles.AssetBundleManager.SetSourceAssetBundleDirectory("/Android/");
		AssetBundles.AssetBundleLoadManifestOperation request = AssetBundles.AssetBundleManager.Initialize();
		if (request != null)
			yield return StartCoroutine(request);
	}

	IEnumerator Start () {
		// Only the first instance survives; a duplicate destroys itself before it touches the
		// shared static fields.
		if (instance != null)	//ダミー監視
		{
			Destroy (gameObject);
			yield break;
		}


		instance = this;
		gameObject.name = this.GetType ().ToString();
		DontDestroyOnLoad (transform.root.gameObject);	//ゲーム起動中破棄されないように

		// rootPath is set before IUpdate starts, so LOCAL loads queued earlier still resolve
		// against persistentDataPath.
		rootPath = Application.persistentDataPath + "/";

		StartCoroutine(IUpdate());
	}	

	IEnumerator IUpdate(){
		while (true) {


            if (AssetBundles.AssetBundleManager.m_DownloadingWWWs.Values.Count > 0)
            {
                totalProgressAB = 0.0f;
                foreach (WWW www in AssetBundles.AssetBundleManager.m_DownloadingWWWs.Values)
                {
                    totalProgressAB += www.progress;
                }
                totalNumAB = AssetBundles.AssetBundleManager.m_DownloadingWWWs.Values.Count;
                Debug.Log("Loading AB:" + totalProgressAB+ "/" +totalNumAB);
            }

			int len = 0;

			// Each count is read once per pass, so entries added during a pass wait for the next
			// one. Each request and each async load is awaited before the next starts, so they run
			// one at a time.
			len = requestQueue.Count;
			for (int i = 0; i < len; i++) {
				RequestQueue rq = requestQueue.Dequeue ();
				yield return StartCoroutine( HttpPost( rq ) );

			}

			len = downloadQueue.Count;
			for (int i = 0; i < len; i++) {
				DownloadQueue dq = downloadQueue.Dequeue ();
				switch(dq.type){
				case DOWNLOAD_TYPE.LOCAL:
					InstantiateSpriteLocal(dq);
					break;
				case DOWNLOAD_TYPE.RESOURCE:
					InstantiateSprite(dq);
					break;
				case DOWNLOAD_TYPE.RESOURCE_MULTI:
					InstantiateSpriteMulti(dq);
					break;
				case DOWNLOAD_TYPE.ASSETBUNDLE:
					yield return StartCoroutine (InstantiateSpriteAsync (dq));
					break;
				case DOWNLOAD_TYPE.ASSETBUNDLE_MULTI:
					yield return StartCoroutine (InstantiateSpriteMultiAsync (dq));
					break;
				case DOWNLOAD_TYPE.WWW:
					yield return StartCoroutine (InstantiateSpriteWWWAsync (dq));
					break;
				}
			}
			yield return null;
	

		}
	}

	private void InstantiateSpriteLocal(DownloadQueue dq){
		// LOCAL reads the file at rootPath plus assetName; a missing file is logged and the
		// callback is skipped.
		string fileName = rootPath + dq.assetName; 

		if(!File.Exists(fileName)){
			Debug.LogError("Failed Load "+dq.type+":"+dq.assetBundleName+"/"+dq.assetName);
			return;
		}

		// The 16 by 16 size is only a starting size, as LoadImage resizes the texture to the
		// decoded image. Apply with true frees the CPU-side copy, so scripts can no longer read
		// the pixels.
		Texture2D tex2D = new Texture2D(16, 16, TextureFormat.ATC_RGBA8, false);
		tex2D.LoadImage(System.IO.File.ReadAllBytes(fileName));
		tex2D.filterMode = FilterMode.Trilinear;
		tex2D.Apply(false,true);

		Sprite[] resSprite = new Sprite[1];
		resSprite[0] = Sprite.Create(tex2D,new Rect(0.0f, 0.0f, tex2D.width, tex2D.height), center, 1f, 1, SpriteMeshType.Tight);
		resSprite[0].name = dq.assetName;
		
		dq.callback(resSprite,dq.downloadID);
	}

	private void InstantiateSprite(DownloadQueue dq){
		Sprite[] resSprite = new Sprite[1];
		resSprite[0] = Resources.Load<Sprite>(dq.assetName);

		if(resSprite[0] == null){
			Debug.LogError("Failed Load "+dq.type+":"+dq.assetBundleName+"/"+dq.assetName);
			return;
		}
		
		dq.callback(resSprite,dq.downloadID);
	}

	private void InstantiateSpriteMulti(DownloadQueue dq){
		Sprite[] resSprite = Resources.LoadAll<Sprite>(dq.assetName);
		
		if(resSprite == null){
			Debug.LogError("Failed Load "+dq.type+":"+dq.assetBundleName+"/"+dq.assetName);
			return;
		}
		
		dq.callback(resSprite,dq.downloadID);
	}
	
	private IEnumerator InstantiateSpriteAsync(DownloadQueue dq){

		// The asset is loaded as a Texture2D and wrapped in a new sprite with its pivot at the
		// centre, whereas ASSETBUNDLE_MULTI takes ready-made Sprite objects.
		AssetBundles.AssetBundleLoadAssetOperation request = AssetBundles.AssetBundleManager.LoadAssetAsync(dq.assetBundleName, dq.assetName, typeof(Texture2D));
		if (request == null){
			Debug.LogError("Failed Load "+dq.type+":"+dq.assetBundleName+"/"+dq.assetName);
			yield break;
		}
		yield return StartCoroutine(request);


		Texture2D tex2D = request.GetAsset<Texture2D>();

		Sprite[] resSprite = new Sprite[1];
		if(tex2D == null){
			Debug.LogError("Failed Load "+dq.type+":"+dq.assetBundleName+"/"+dq.assetName);
			yield break;
		}
		resSprite[0] = Sprite.Create(tex2D,new Rect(0.0f, 0.0f, tex2D.width, tex2D.height), center, 1f, 1, SpriteMeshType.Tight);
		resSprite[0].name = dq.assetName;

		dq.callback(resSprite,dq.downloadID);
	}

	private IEnumerator InstantiateSpriteMultiAsync(DownloadQueue dq){
		
		AssetBundles.AssetBundleLoadAssetOperation request = AssetBundles.AssetBundleManager.LoadAssetAllAsync(dq.assetBundleName, dq.assetName, typeof(Sprite));
		if (request == null){
			Debug.LogError("Failed Load "+dq.type+":"+dq.assetBundleName+"/"+dq.assetName);
			yield break;
		}
		yield return StartCoroutine(request);

		
		Debug.Log("DownloadManager GetAssetAll");
		var sprites = request.GetAssetAll<Sprite>();
		Debug.Log("DownloadManager O Length"+ sprites.Length);
		
		Sprite[] resSprite = new Sprite[sprites.Length];
		for(int i = 0;i < sprites.Length;i++){
			resSprite[i] = sprites[i];
			Debug.Log("sprite"+resSprite[i].name);
		}

		dq.callback(resSprite,dq.downloadID);
	}

	private IEnumerator InstantiateSpriteWWWAsync(DownloadQueue dq){

		// filePath is used as the URL here; on an error the callback is not called, and a sprite
		// made here is left unnamed.
		using(WWW www = new WWW(dq.filePath))
		{
			yield return www;
			
			if(www.error != null){
				Debug.LogError("Failed Load "+dq.type+":"+dq.assetBundleName+"/"+dq.assetName);
				yield break;
			}

			Texture2D tex2D = www.texture;
			
			Sprite[] resSprite = new Sprite[1];
			resSprite[0] = Sprite.Create(tex2D,new Rect(0.0f, 0.0f, tex2D.width, tex2D.height), center, 1f, 1, SpriteMeshType.Tight);
			
			dq.callback(resSprite,dq.downloadID);
		}
	}
}
