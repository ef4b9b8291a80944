/*
 * Builds the popup once, on first use, and reuses it afterwards: three text lines, an icon, an
 * action button and a close button, each button reporting back through OnRecieve. Each
 * OnPopupUpdate overwrites the texts, the icon, the button label and the target, then shows the
 * popup with the filter behind it. The action button forwards OnBuy to the stored target by
 * SendMessage. Closing hides both the popup and the filter, and OnShake moves the popup only while
 * it is showing.
 */
using UnityEngine;
using System.Collections;
using SylaRiaFramework;

/// <summary>
/// 購入・シェア・実績などの共通ポップアップ。
/// ボタンはmes[3]の種類で、"false"のときは出さない。押すとtargetにOnBuyを送る。
/// </summary>
public class PopupInit : SMonoBehaviour<PopupInit>, IRecieverMessage
{
	public string shareType;	// mes[3]のボタンの種類
	public string path;			// アイコンのパス

	GameObject target;
	GameObject popup;
	TextMesh[] texts;
	SpriteRenderer icon;
	GameObject button;

	/// <summary>
	/// mes must hold at least four entries: the three texts and the button label.
	/// </summary>
	public void OnPopupUpdate(string[] mes, string iconPath, GameObject target = null, int status = 0){
		this.target = target;
		shareType = mes[3];
		path = iconPath;
		if(popup == null){
			popup = new GameObject("Popup");
			popup.transform.SetParent(transform);
			texts = new TextMesh[]{
				Util.AddText(popup.transform, "Title", string.Empty),
				Util.AddText(popup.transform, "Text", string.Empty),
				Util.AddText(popup.transform, "Note", string.Empty)
			};
			GameObject iconObj = new GameObject("Icon");
			iconObj.transform.SetParent(popup.transform);
			icon = iconObj.AddComponent<SpriteRenderer>();
			button = Util.AddButton(popup.transform, "Button", "OnBuy");
			button.AddComponent<TextMesh>();
			Util.AddButton(popup.transform, "Close", "OnClose");
		}
		for(int i = 0; i < 3; i++) texts[i].text = mes[i];
		icon.sprite = Util.GetSprite(iconPath, Util.center);
		button.GetComponent<TextMesh>().text = mes[3];
		button.SetActive(mes[3] != "false");
		popup.transform.localPosition = new Vector3(0f, 0f, -80f);
		popup.SetActive(true);
		SMonoBehaviour<FilterManager>.Instance.ShowFilter(-79f);
	}

	public void OnRecieve(string callFuncName, GameObject sender, string param){
		// With no target, the action button does nothing.
		if(callFuncName == "OnBuy" && target != null){
			target.SendMessage("OnBuy");
		}else if(callFuncName == "OnClose"){
			OnClose(false);
		}
	}

	public void OnClose(bool isBuy){
		if(popup != null) popup.SetActive(false);
		SMonoBehaviour<FilterManager>.Instance.HideFilter();
	}

	/// <summary>
	/// 買えないときに横に揺らす。
	/// </summary>
	public void OnShake(){
		SMonoBehaviour<SoundManager>.Instance.PlaySE(2);
		if(popup != null && popup.activeSelf) StartCoroutine(Shake());
	}

	IEnumerator Shake(){
		// Six frames that alternate x between +0.1 and -0.1, then a return to centre.
		for(int i = 0; i < 6; i++){
			popup.transform.localPosition = new Vector3(i % 2 == 0 ? 0.1f : -0.1f, 0f, -80f);
			yield return null;
		}
		popup.transform.localPosition = new Vector3(0f, 0f, -80f);
	}
}
