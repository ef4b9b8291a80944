/*
 * Drives the official site login. It creates a hidden web view whose messages are routed to
 * methods on this object, and it shows or hides the login button according to server binds. On
 * demand it opens the login page, then turns the page's result into a chip grant. A message such
 * as Close_<data> reaches Close with the data as its argument.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MiniJSON;
using System.Text;
using System;

public class LoginController : MonoBehaviour {
	public GameObject Button_Login;
	public Text uiText_Login;
	public WebViewObject webview;

	private static Action<bool> lf;

	string OFFICIAL_SITE_LOGIN_API = SylaRiaFramework.Server.APP_ROOT + "/library/official_site_api/htdocs/login.php";

	// Use this for initialization
	void Start()
	{
		webview = (new GameObject("WebViewObject_Login")).AddComponent<WebViewObject>();
		webview.Init(
			cb: (msg) => {
				// A message is split on '_': "Name" calls Name with no argument, and "Name_arg"
				// calls Name with arg; any text after a second underscore is dropped.
				var parts = msg.Split('_');
				Debug.Log("TEST:" + this.gameObject);
				if(parts.Length < 2){
					this.gameObject.SendMessage(msg);
				}
				else {
					this.gameObject.SendMessage(parts[0], parts[1]);
				}
			},
			ua: "Mozilla/5.0 (iPhone; CPU iPhone OS 7_1_2 like Mac OS X) AppleWebKit/537.51.2 (KHTML, like Gecko) Version/7.0 Mobile/11D257 Safari/9537.53",
			err: null
		);

		webview.SetVisibility(false);
		webview.SetMargins(0, 0, 0, 0);

		StartCoroutine (Init ());
	}

	IEnumerator Init(){
		// Waits frame by frame until the is_login_button bind is non-empty, which is taken to mean
		// the binds have arrived.
		while (SylaRiaFramework.Server.GetBind ("is_login_button") == string.Empty) {
			yield return null;
		}
		if(SylaRiaFramework.Server.GetBind("is_login_button") == "1"){
			Button_Login.SetActive(true);
			uiText_Login.text = SylaRiaFramework.Server.GetBind("login_button_name_" + SylaRiaFramework.User.languageFile);
		}
		else {
			Button_Login.SetActive(false);
			uiText_Login.text = string.Empty;
		}
	}

	public void ActionLogin(){
		// With email login turned on, the form opens instead of the web view.
		if(SylaRiaFramework.Server.GetBind("email_login") == "1"){
			CommonUIDManager.instance.ActionOpenForm(string.Empty);
			return;
		}

		if(IDManager.instance == null || IDManager.instance.trackingID == string.Empty){
			Debug.Log("トラッキングID取得失敗");
		}
	    webview.LoadURL(OFFICIAL_SITE_LOGIN_API + "?uid=" + IDManager.instance.trackingID + "&unit=2");

		webview.SetVisibility(true);
	}

	public void Close(string json){
		webview.SetVisibility(false);
		if(json == string.Empty){
			return;
		}
		
        // The argument is base64 text of UTF-8 JSON that must contain point and result. A result
        // of 0 means failure, and a point value that won't parse becomes 0.
        var dict = MiniJSON.Json.Deserialize(Encoding.UTF8.GetString(Convert.FromBase64String(json))) as Dictionary<string, object>;
        
        if (dict == null)
        {
            Debug.Log("json形式では無い");
            return;
        }

		if(!dict.ContainsKey("point") || !dict.ContainsKey("result")){
			Debug.Log("必要なパラメータがない");
			return;
		}

		if(dict["result"].ToString() == "0"){
			Debug.Log("RESULT:失敗");
			return;
		}

		int point = 0;
		int.TryParse(dict["point"].ToString(), out point);

		ServerManager.instance.ChipAPI("official", point, (res) =>{

		});
	}
}
