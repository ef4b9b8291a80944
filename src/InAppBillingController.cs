/*
 * Sets up the in-app billing popup. Start shows the filter, fills the title and description from
 * the IABPopup table row, and labels the Pattern3 children from the pipe-separated iab_button_name
 * bind, hiding any child beyond the name count. OnRecieve handles button messages, and OnClose
 * removes the filter and destroys the popup.
 */
using UnityEngine;
using MiniJSON;

public class InAppBillingController : MonoBehaviour, IRecieverMessage {
	public TextMesh tmTitle;
	public TextMesh tmDisp;

	public GameObject Pattern3;

	public void OnRecieve(string callFuncName, GameObject sender, string param){
		Debug.Log("callFuncName:"+callFuncName);

		//クローズ
		if (callFuncName == "OnClose"){
			//デバッグフィルタ表示を解除
			SMonoBehaviour<FilterManager>.Instance.HideFilter();
			
			Destroy(this.gameObject);
		}

		if (callFuncName == "Wall"){
			string[] separater = sender.name.Split("_"[0]);
			if(separater.Length < 3)
				return;
			int num = 0;
			int.TryParse(separater[2], out num);
		}
	}
	// Use this for initialization
	void Start () {
		//デバッグフィルタを表示させる
		SMonoBehaviour<FilterManager>.Instance.ShowFilter(-79f);
		
		tmTitle.text = SMonoBehaviour<DataManager>.Instance.tableSomething["IABPopup"][2];
		tmDisp.text = SMonoBehaviour<DataManager>.Instance.tableSomething["IABPopup"][3];

		string[] separater = SylaRiaFramework.Server.GetBind("iab_button_name").Split("|"[0]);
		int counter = 0;

		// For example, two names and three children label the first two children and hide the
		// third.
		foreach(Transform child in Pattern3.transform){
			if(counter >= separater.Length){
				child.gameObject.SetActive(false);
				continue;
			}
			child.FindDeep("text").GetComponent<TextOutLine>().text = separater[counter];
			counter++;
		}
	}
}
