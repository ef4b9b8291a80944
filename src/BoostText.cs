/*
 * At Start clears its own and SubExplain's text, then writes the BoostPopup explanation, formatted
 * with the chip count, into its own TextMesh.
 */
using UnityEngine;
using SylaRiaFramework;

public class BoostText : MonoBehaviour {

	public TextMesh tm;
	public GameObject SubExplain;
	TextMesh subExplainText;

	// Use this for initialization
	void Start () {
		tm = GetComponent<TextMesh>();
		tm.text = "";
		subExplainText = SubExplain.GetComponent<TextMesh>();
		subExplainText.text = "";
		Show();
	}
	void Show () {
		
		
		string explain = string.Format(SMonoBehaviour<DataManager>.Instance.tableSomething["BoostPopup"][2],SylaRiaFramework.User.chip);
		gameObject.GetComponent<TextMesh>().text = explain;
	}
}
