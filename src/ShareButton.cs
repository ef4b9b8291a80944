/*
 * Handles a share button. A tap opens a popup filled from the SharePopup table row with share type
 * "server", passing this object to the popup. OnBuy sends the share through Intent.Share with the
 * text, a link, an image path, a second bind link and an image URI. Pressing darkens the sprite
 * and releasing restores it.
 */
using UnityEngine;

public class ShareButton : MonoBehaviour {

	private DataManager DM;
	private SoundManager SM;

	bool isUpdate;
	GameObject obj;
	// Use this for initialization
	void Start () {
		DM = SMonoBehaviour<DataManager>.Instance;
		SM = SMonoBehaviour<SoundManager>.Instance;
	}

	void OnLongTouch(){
		GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
	}

	void OnLongTouchEnd(){
		GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
	}

	void OnTouch(){
		OnLongTouchEnd();

		string[] strings = {
			SMonoBehaviour<DataManager>.Instance.tableSomething["SharePopup"][2],
			SMonoBehaviour<DataManager>.Instance.tableSomething["SharePopup"][3],
			string.Empty,
			"server"
		};

		string path = "PurchaseScene/Share/Share/TwitterIcon.png";

		SMonoBehaviour<PopupInit>.Instance.OnPopupUpdate(strings, path, this.gameObject, 0);
	}

	void OnBuy(){
		SylaRiaFramework.App.isPostBoost = true;
		// %prod% in the share_text bind is replaced by the total production, formatted by
		// NumberUtility.FormatUnit with argument 2.
		string text = SylaRiaFramework.Server.GetBind("share_text", 0).Replace("%prod%", NumberUtility.FormatUnit(SMonoBehaviour<DataManager>.Instance.sumprod, 2, false));
		string url = SylaRiaFramework.Server.GetBind("share_url", 0);

		// The image depends on the popup's shareType: screenshot uses Img/src.png, server uses
		// title.png, and achievement prefers a large variant. Any other type shares nothing but
		// still plays the sound.
		if(SMonoBehaviour<PopupInit>.Instance.shareType == "screenshot"){
			Intent.Share(text, url, Application.persistentDataPath + "/Img/src.png"
				, SylaRiaFramework.Server.GetBind("facebook_url", 0), "line://msg/image/" + Application.persistentDataPath + "/Img/src.png");
		}
		else if(SMonoBehaviour<PopupInit>.Instance.shareType == "server"){
			Intent.Share(text, url, Application.persistentDataPath + "/title.png"
				, SylaRiaFramework.Server.GetBind("facebook_url", 0), "line://msg/image/" + Application.persistentDataPath + "/title.png");
		}
		else if(SMonoBehaviour<PopupInit>.Instance.shareType == "achievement"){

			// The large variant inserts L before .png, so a/b.png becomes a/bL.png; it is used
			// only if a sprite loads from that path.
			string largePath = SMonoBehaviour<PopupInit>.Instance.path.Replace(".png", "L.png");
			Debug.Log(largePath);
			Sprite sprite = SylaRiaFramework.Util.GetSprite(largePath, SylaRiaFramework.Util.center);
			if(sprite != null){
				Intent.Share(text, url, Application.persistentDataPath + "/Img/" + largePath
					, SylaRiaFramework.Server.GetBind("facebook_url", 0), "line://msg/image/" + Application.persistentDataPath + "/Img/" + largePath);
			}
			else {
				Intent.Share(text, url, Application.persistentDataPath + "/Img/" + SMonoBehaviour<PopupInit>.Instance.path
					, SylaRiaFramework.Server.GetBind("facebook_url", 0), "line://msg/image/" + Application.persistentDataPath + "/Img/" + SMonoBehaviour<PopupInit>.Instance.path);
			}
		}

		SM.PlaySE (1);
	}
}
