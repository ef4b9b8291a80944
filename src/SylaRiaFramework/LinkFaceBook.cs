using UnityEngine;

namespace SylaRiaFramework
{
	public class LinkFaceBook : MonoBehaviour
	{
		private SpriteRenderer sr;
		void Start(){
			sr = GetComponent<SpriteRenderer>();
		}
		void OnTouch()
		{
			OnLongTouchEnd();
			
			// The %prod% token is replaced with the total production, formatted with 2 as the
			// precision argument.
			string msg = Server.GetBind("share_text",0).Replace("%prod%",NumberUtility.FormatUnit(SMonoBehaviour<DataManager>.Instance.sumprod,2,false));
			string url = Server.GetBind("share_url",0);
			
			// A single share call carries both the Facebook URL and a LINE image URI for the same
			// title.png.
			Intent.Share(msg,url,Application.persistentDataPath + "/title.png",Server.GetBind("facebook_url",0),"line://msg/image/" + Application.persistentDataPath +"/title.png");
			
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
