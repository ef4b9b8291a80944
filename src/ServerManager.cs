/*
 * Survives level loads. On Awake it downloads the bind table and then makes an init chip call for
 * zero chips, and isServerInited becomes true only when both succeed. Inited polls that flag every
 * tenth of a second. Failures show the connection error dialog at most once per session, guarded
 * by isShowError.
 */
using UnityEngine;
using System;
using System.Collections;
using SylaRiaFramework;

/// <summary>
/// ゲームサーバーとのやりとり。起動時にバインド値とチップ数を受け取る。
/// </summary>
public class ServerManager : SMonoBehaviour<ServerManager>
{
	public static ServerManager instance { get { return Instance; } }

	public bool isServerInited;	// バインド値とチップ数を受け取った
	public bool isShowError;	// 接続エラーを表示した
	public string time;			// サーバー時間(unix秒)

	void Awake(){
		DontDestroyOnLoad(gameObject);
		StartCoroutine(Init());
	}

	IEnumerator Init(){
		WWW www = new WWW(Server.APP_ROOT + "/" + User.languageDir + "/binds.csv");
		yield return www;
		if(www.error != null){
			Debug.Log(www.error);
			ServerErrorDialog();
			yield break;
		}
		Server.binds = CSVUtility.ParseKVS(www.text);

		bool isChip = false;
		yield return StartCoroutine(Chip("init", 0, delegate(bool res){ isChip = res; }));
		// A failed chip call leaves isServerInited false, so Inited keeps waiting.
		if(!isChip) yield break;
		isServerInited = true;
	}

	public IEnumerator Inited(){
		while(!isServerInited){
			yield return new WaitForSeconds(0.1f);
		}
	}

	public IEnumerator GetNowTime(){
		WWW www = new WWW(Server.AMS_TIME);
		yield return www;
		// On error, time becomes empty instead of keeping an old value.
		time = www.error == null ? www.text.Trim() : string.Empty;
	}

	/// <summary>
	/// サーバーのチップをchip枚増やす(マイナスなら減らす)。User.chipを更新して結果を返す。
	/// </summary>
	public void ChipAPI(string type, int chip, Action<bool> callback){
		StartCoroutine(Chip(type, chip, callback));
	}

	IEnumerator Chip(string type, int chip, Action<bool> callback){
		WWW www = new WWW(string.Format("{0}/api/chip.php?uid={1}&type={2}&chip={3}",
			Server.APP_ROOT, WWW.EscapeURL(IDManager.instance.trackingID), type, chip));
		yield return www;
		int total = 0;
		// Success needs no transport error and a body that is an integer after trimming; for
		// example, the body '42\n' gives a total of 42.
		bool res = www.error == null && int.TryParse(www.text.Trim(), out total);
		if(res){
			User.chip = total;
		}else{
			ServerErrorDialog();
		}
		// The callback runs for both success and failure.
		callback(res);
	}

	public void ServerErrorDialog(){
		if(isShowError) return;
		isShowError = true;
		DialogManager.instance.ShowSubmitDialog("接続エラー", "サーバーに接続できませんでした。", delegate(bool b){});
	}
}
