/*
 * Makes the same Intent.Share call as LinkLine and LinkFaceBook: title.png as the image, and
 * %prod% in share_text replaced by the formatted production total. Afterwards it plays sound 1,
 * and its sprite dims while held.
 */
using UnityEngine;

namespace SylaRiaFramework
{
	public class LinkTwitter : MonoBehaviour
	{
		private SpriteRenderer sr;
		void Start(){
			sr = GetComponent<SpriteRenderer>();
		}
		void OnTouch()
		{
			OnLongTouchEnd();
			
			string msg = Server.GetBind ("share_text", 0).Replace("%prod%",NumberUtility.FormatUnit(SMonoBehaviour<DataManager>.Instance.sumprod,2,false));    //-シェアするテキストメッセージ
			string url = Server.GetBind ("share_url", 0);
			
			Intent.Share(msg,url, Application.persistentDataPath + "/title.png", Server.GetBind ("facebook_url", 0),"line://msg/image/" + Application.persistentDataPath +"/title.png");
			SMonoBehaviour<SoundManager>.Instance.PlaySE(1);
		}
		
		void OnLongTouch()
		{
			sr.color = new Color(0.5f,0.5f,0.5f,1.0f);
		}
		
		void OnLongTouchEnd()
		{
			sr.color = new Color(1.0f,1.0f,1.0f,1.0f);
		}
		
	}
}
