using UnityEngine;

namespace SylaRiaFramework
{
	public class LinkLine : MonoBehaviour
	{
		private SpriteRenderer sr;
		void Start(){
			sr = GetComponent<SpriteRenderer>();
		}
		/// <summary>
		/// This shares through the same generic call as LinkFaceBook, not through a LINE-specific
		/// path.
		/// </summary>
		void OnTouch()
		{
			OnLongTouchEnd();
			

			string msg = Server.GetBind ("share_text", 0).Replace ("%prod%", NumberUtility.FormatUnit(SMonoBehaviour<DataManager>.Instance.sumprod, 2, false));    //-シェアするテキストメッセージ
			string url = Server.GetBind ("share_url", 0);
			
			Intent.Share (msg,url, Application.persistentDataPath + "/title.png", Server.GetBind ("facebook_url", 0),"line://msg/image/" + Application.persistentDataPath +"/title.png");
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
