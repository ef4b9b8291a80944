/*
 * Builds the free-offer wall popup. Start fills the texts, reads the pipe-separated wall_order
 * bind and removes noah when that wall cannot open. It then shows Pattern1, 2 or 3 for one, two or
 * three entries, and none for zero or more than three. A Wall button whose name has its 1-based
 * position as the third underscore-separated part opens the provider listed at that position.
 */
using UnityEngine;
using System.Collections.Generic;

public class WallController : MonoBehaviour, IRecieverMessage {

	public TextMesh tmTitle;
	public TextMesh tmDisp;

	public GameObject Pattern1;
	public GameObject Pattern2;
	public GameObject Pattern3;

	private static Dictionary<string, int> li;
	string[] wallOrders;

	public void OnRecieve(string callFuncName, GameObject sender, string param){
		//クローズ
		if (callFuncName == "OnClose"){
			//デバッグフィルタ表示を解除
			SMonoBehaviour<FilterManager>.Instance.HideFilter();

			TapjoyLib.instance.GetTapPoints();

			Destroy(this.gameObject);
		}

		if (callFuncName == "Wall"){
			string[] nameParts = sender.name.Split("_"[0]);
			if(nameParts.Length < 3)
				return;
			int wallNo = 0;
			int.TryParse(nameParts[2], out wallNo);

			// For example, a sender named a_b_2 with orders ca|tapjoy opens the tapjoy entry.
			if(wallOrders.Length < wallNo)
				return;
			switch(wallOrders[wallNo-1]){
			case "ca": //CA
				CARewardManager.instance.OnOpen();
				break;
			case "tapjoy": //TapJoy
				TapjoyLib.instance.GetShowOffers();
				break;
			case "noah": //NOAH
				AD_NoahManager.instance.OpenWall();
				break;
			}
		}
	}

	// Use this for initialization
	void Start () {
		//デバッグフィルタを表示させる
		SMonoBehaviour<FilterManager>.Instance.ShowFilter(-79f);

		tmTitle.text = SMonoBehaviour<DataManager>.Instance.tableSomething["FreePopup"][2];
		tmDisp.text = SMonoBehaviour<DataManager>.Instance.tableSomething["FreePopup"][3];

		string orders = SylaRiaFramework.Server.GetBind("wall_order");

		Pattern1.SetActive(false);
		Pattern2.SetActive(false);
		Pattern3.SetActive(false);

		if(orders == string.Empty)
			return;

		// Removing noah leaves an empty entry that RemoveEmptyEntries then drops, so ca|noah
		// becomes ca| and yields one entry.
		if(!AD_NoahManager.instance.IsOpenWallCheck())
			orders = orders.Replace("noah", string.Empty);

		wallOrders = orders.Split(new string[] {"|"}, System.StringSplitOptions.RemoveEmptyEntries);
		int wallLength = wallOrders.Length;

		if(wallLength == 1)
			Pattern1.SetActive(true);
		else if(wallLength == 2)
			Pattern2.SetActive(true);
		else if(wallLength == 3)
			Pattern3.SetActive(true);
	}
}
