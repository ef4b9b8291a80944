/*
 * A share button that opens a PopupInit dialog. From OnBuy it shares text with the production
 * total, a URL and an image chosen by PopupInit.shareType. It then rewards chips once, after
 * delayPresentTime of 6 seconds, guarded by a marker file named by the server bind is_share_file.
 */
using UnityEngine;
using System.IO;
using SylaRiaFramework;

public class ShareBoost : MonoBehaviour
{
	DataManager DM;
	SpriteRenderer sr;
	SoundManager SM;
	public GameObject Text;
	GameObject obj;
	private float delayPresentTime = 6f;

	void Start ()
	{
		DM = SMonoBehaviour<DataManager>.Instance;
		SM = SMonoBehaviour<SoundManager>.Instance;
		sr = GetComponent<SpriteRenderer> ();

		Text.GetComponent<TextMesh> ().text = SMonoBehaviour<DataManager>.Instance.tableSomething["SharePopup"][1];
	}

	void OnLongTouch ()
	{
		sr.color = new Color (0.5f, 0.5f, 0.5f, 1.0f);
	}

	void OnLongTouchEnd ()
	{
		sr.color = new Color (1.0f, 1.0f, 1.0f, 1.0f);
	}

	void OnTouch ()
	{
		OnLongTouchEnd ();
		if (WeaponButton.isFirstBuy == false)
			return;
	

		string iconPath = "PurchaseScene/Share/Share/TwitterIcon.png";
		if (DM.boost > 0.0d) {
			// The fourth entry is "false" while a boost is active and "server" otherwise.
			string[] mes = {SMonoBehaviour<DataManager>.Instance.tableSomething["SharePopup"][2],SMonoBehaviour<DataManager>.Instance.tableSomething["SharePopup"][3],"","false"};
			SMonoBehaviour<PopupInit>.Instance.OnPopupUpdate (mes, iconPath, gameObject,0);
		} else {
			string[] mes = {SMonoBehaviour<DataManager>.Instance.tableSomething["SharePopup"][2],SMonoBehaviour<DataManager>.Instance.tableSomething["SharePopup"][3],"","server"};
			SMonoBehaviour<PopupInit>.Instance.OnPopupUpdate (mes, iconPath, gameObject,0);
		}
	}

	void OnBuy ()
	{
		App.isPostBoost = true;

		// Every %prod% in the server's share_text becomes sumprod formatted by
		// NumberUtility.FormatUnit.
		string msg = Server.GetBind("share_text", 0).Replace("%prod%",NumberUtility.FormatUnit(SMonoBehaviour<DataManager>.Instance.sumprod,2,false));
		;   //-シェアするテキストメッセージ
		string url = Server.GetBind("share_url", 0);

		// screenshot shares Img/src.png, server shares title.png, and achievement shares an image
		// under Img. Any other type shares nothing but still plays the sound and schedules the
		// reward.
		if(SMonoBehaviour<PopupInit>.Instance.shareType == "screenshot"){
			Intent.Share(msg,url,Application.persistentDataPath + "/Img/src.png",Server.GetBind("facebook_url",0),"line://msg/image/" + Application.persistentDataPath +"/Img/src.png");
		}else if(SMonoBehaviour<PopupInit>.Instance.shareType == "server"){
			Intent.Share(msg,url,Application.persistentDataPath + "/title.png",Server.GetBind("facebook_url",0),"line://msg/image/" + Application.persistentDataPath +"/title.png");
		}else if(SMonoBehaviour<PopupInit>.Instance.shareType == "achievement"){
			// An icon path "a.png" becomes "aL.png"; Replace changes every ".png" occurrence. If
			// Util.GetSprite cannot load that path, the original path is shared instead.
			string path = SMonoBehaviour<PopupInit>.Instance.path.Replace(".png","L.png");
			Debug.Log(path);
			Sprite sprite = Util.GetSprite(path,Util.center);
			if(sprite != null){
				Intent.Share(msg,url,Application.persistentDataPath + "/Img/"+path,Server.GetBind("facebook_url",0),"line://msg/image/" + Application.persistentDataPath +"/Img/"+path);
			}else{
				Intent.Share(msg,url,Application.persistentDataPath + "/Img/"+SMonoBehaviour<PopupInit>.Instance.path,Server.GetBind("facebook_url",0),"line://msg/image/" + Application.persistentDataPath +"/Img/"+SMonoBehaviour<PopupInit>.Instance.path);
			}
		}
		SM.PlaySE(1);
		Invoke("DelayPresent", delayPresentTime);
	}
	void DelayPresent(){
		// The marker is written before the reward. Later calls return with no sound or reward, and
		// a zero or unparsable shareChip still uses up the first share.
		if (!File.Exists(Application.persistentDataPath + "/" + Server.GetBind ("is_share_file", 0))) {
			File.WriteAllText(Application.persistentDataPath + "/" + Server.GetBind ("is_share_file", 0),"1");
		} else {
			return;
		}

		int point = 0;
		int.TryParse (Server.GetBind ("shareChip", 0), out point);

		if (point > 0) {
			CommonUIDManager.instance.AddReward (3, string.Empty, point, delegate(string res){
				ReviewManager.instance.CheckPoint_Share();
			});
		}

		SM.PlaySE(1);
	}
}
