/*
 * Sets App.isPostBoost and posts the share text and URL through Intent.OnPostToTwitter, choosing
 * the image by PopupInit.shareType. screenshot uses Img/src.png and server uses title.png.
 * achievement uses PopupInit.path with ".png" turned into "L.png" if Util.GetSprite loads it, else
 * the plain path. Other types post nothing.
 */
using UnityEngine;

namespace SylaRiaFramework
{
	public class LinkTwitterBoost : MonoBehaviour
	{
		void OnTouch()
		{
			App.isPostBoost = true;
			
			string msg = Server.GetBind("share_text", 0).Replace("%prod%",NumberUtility.FormatUnit(SMonoBehaviour<DataManager>.Instance.sumprod,2,false));    //-シェアするテキストメッセージ
			string url = Server.GetBind("share_url", 0);
			
			if(SMonoBehaviour<PopupInit>.Instance.shareType == "screenshot"){
				Intent.OnPostToTwitter(msg,url,Application.persistentDataPath + "/Img/src.png");
			}else if(SMonoBehaviour<PopupInit>.Instance.shareType == "server"){
				Intent.OnPostToTwitter(msg,url,Application.persistentDataPath + "/title.png");
			}else if(SMonoBehaviour<PopupInit>.Instance.shareType == "achievement"){
				string path = SMonoBehaviour<PopupInit>.Instance.path.Replace(".png","L.png");
				Debug.Log(path);
				Sprite sprite = Util.GetSprite(path,Util.center);
				if(sprite != null){
					Intent.OnPostToTwitter(msg,url,Application.persistentDataPath + "/Img/"+path);
				}else{
					Intent.OnPostToTwitter(msg,url,Application.persistentDataPath + "/Img/"+SMonoBehaviour<PopupInit>.Instance.path);
				}
			}
		}
	}
}
