/*
 * A button for the FreePopup prefab. At Start it sets its label from the FreePopup table and it
 * dims while held. On tap it opens FreePopup, but only once entry 17 of isExplained is set.
 */
using UnityEngine;

public class FreeADButton : MonoBehaviour {

	private SoundManager SM;
	public GameObject Text;
	public FreeADButton() {}

	private bool isUpdate;
	private GameObject obj;

	void Start() {
		// Without a Text object or TextMesh, the label is left unchanged.
		if(Text == null)return;
		if(Text.GetComponent<TextMesh>() == null)return;
		
		Text.GetComponent<TextMesh>().text = SMonoBehaviour<DataManager>.Instance.tableSomething["FreePopup"][1];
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
		if(!SMonoBehaviour<ExplainManager>.Instance.isExplained[17])return;

		GameObject obj = Instantiate(Resources.Load("Prefab/FreePopup")) as GameObject;
		
		obj.name="FreePopup";//-(Clone)という文字を削りたいのでnameに代入している
	}
}
