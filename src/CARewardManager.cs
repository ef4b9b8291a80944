/*
 * Keeps one persistent instance that opens and closes a web view showing a reward page. OnOpen
 * hides the ad banner, shows Obj_BackApp and loads a URL signed with a hash of the device ID and a
 * server-supplied key. OnClose, or the app going to the background, reports to the server through
 * ServerManager.ChipAPI, hides Obj_BackApp and destroys the view.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// シッピングAPI参照用マネージャー
/// </summary>
public class CARewardManager : MonoBehaviour {

	private WebViewObject	webView;
	public 	GameObject		Obj_BackApp;

	private string 		objectName = "CARewardManager";
	public static CARewardManager instance = null;
	/// <summary>
	/// A second copy destroys itself so only the first instance handles calls; Obj_BackApp stays
	/// hidden until a page is opened.
	/// </summary>
	void Start() {
		// ゲーム起動中異常に生成された場合はシーンから破棄
		if(instance != null)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;

		// ゲーム起動中破棄されないように
		DontDestroyOnLoad(gameObject);

		gameObject.name = objectName;
		Obj_BackApp.SetActive(false);
	}

	/// <summary>
	/// シッピング画面開く
	/// </summary>
	public void OnOpen(){
		PlayerPrefs.SetInt ("car", 1);
		// After Destroy, Unity's overloaded == makes webView compare as null, so a new page can open
		// once the old one is gone.
		if (webView != null){return;}
		if (AdManager.ins != null){
			AdManager.ins.PauseShowingBanner();	//広告消す
		}
		string	http			= "http://";
		string	url				= "car.mobadme.jp";
		string	path			= "/spg/spnew/";
		string	mediaid			= SylaRiaFramework.Server.GetBind("careward_mediaid", 0);//メディアID;
		string	mediaid2		= "YOUR_MEDIA_ID";
		string	api_key			= SylaRiaFramework.Server.GetBind("careward_api_key", 0);//API Key;
		string	deviceKey		= SystemInfo.deviceUniqueIdentifier;

		// SHA1 crypt (u_id+secure_key)
		SHA1CryptoServiceProvider		cs		= new SHA1CryptoServiceProvider();
		UTF8Encoding	encoding	= new UTF8Encoding();
		byte[]	src					= encoding.GetBytes( deviceKey+api_key );
		byte[]	hashbytes			= cs.ComputeHash( src );
		StringBuilder sb			= new StringBuilder();
		for( int cnt = 0; cnt < hashbytes.Length; ++cnt ){
			sb.Append(string.Format("{0,0:x2}", hashbytes[cnt]));
		}
		string	crypt			= sb.ToString();
		Obj_BackApp.SetActive(true);

		webView = new GameObject("WebViewObject").AddComponent<WebViewObject>();
		GameObject.DontDestroyOnLoad(webView);
		webView.Init(delegate(string msg) {
			return;
		},false,"Mozilla/5.0 (iPhone; CPU iPhone OS 7_1_2 like Mac OS X) AppleWebKit/537.51.2 (KHTML, like Gecko) Version/7.0 Mobile/11D257 Safari/9537.53");
		webView.SetVisibility(true);
		// Leaves a strip 80 units tall at the top uncovered by the page.
		webView.SetMargins(0,80,0,0);
		webView.LoadURL(http + url + path + mediaid2 + "/" + mediaid + "/index.php?user_id=" + deviceKey + "&crypt=" + crypt,"ca"); //デバイスuuid　key v
	}
	/// <summary>
	/// シッピング画面閉じる
	/// </summary>
	public void OnClose(){
		ServerManager.instance.ChipAPI ("car" ,0 ,delegate(bool res) {return;});
		Obj_BackApp.SetActive(false);
		if (webView != null) {
			Destroy(webView.gameObject);
		}
		if (AdManager.ins != null){
			AdManager.ins.ResumeShowingBanner();	//広告再表示
		}
	}

	/// <summary>
	/// Going to the background reports and destroys an open page the same way as OnClose; on resume
	/// only the banner comes back, so the page is not reopened.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus)
	{		
		if (pauseStatus == true){
			Obj_BackApp.SetActive(false);
			if (webView != null) {
				ServerManager.instance.ChipAPI ("car" ,0 ,delegate(bool res) {return;});
				Destroy(webView.gameObject);
			}
		}else{
			if (AdManager.ins != null){
				AdManager.ins.ResumeShowingBanner();	//広告再表示
			}
		}
	}
}
