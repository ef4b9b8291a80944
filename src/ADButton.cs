/*
 * Dims its sprite while held and, on tap, opens the IABPopup prefab. At Start its label comes from
 * column 1 of the IABPopup table row.
 */
using UnityEngine;

public class ADButton : MonoBehaviour {

	private SoundManager SM;
	public GameObject Text;
	public ADButton() {}

	private bool isUpdate;
	private GameObject obj;

	void Start() {
		Text.GetComponent<TextMesh>().text = SMonoBehaviour<DataManager>.Instance.tableSomething["IABPopup"][1];
	}
	void OnLongTouch()
	{
		GetComponent<SpriteRenderer>().color = new Color(0.5f,0.5f,0.5f,1.0f);
	}
	void OnLongTouchEnd()
	{
		GetComponent<SpriteRenderer>().color = new Color(1.0f,1.0f,1.0f,1.0f);
	}
	void OnTouch()
	{
		OnLongTouchEnd();
		// Until entry 17 of isExplained is set, a tap only restores the sprite colour.
		if(!SMonoBehaviour<ExplainManager>.Instance.isExplained[17])return;

		GameObject obj = Instantiate(Resources.Load("Prefab/Popup/IABPopup")) as GameObject;
		
		obj.name="IABPopup";//-(Clone)という文字を削りたいのでnameに代入している
	}
}
