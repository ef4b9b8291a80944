using UnityEngine;
using System;

/// <summary>
/// 購入・シェア・実績などの共通ポップアップ。
/// </summary>
public class PopupInit : SMonoBehaviour<PopupInit>
{
	public string shareType;	// mes[3]のボタンの種類
	public string path;			// アイコンのパス

	public void OnPopupUpdate(string[] mes, string iconPath, GameObject target = null, int status = 0){
		throw new NotImplementedException("PopupInit.OnPopupUpdate: issue 5");
	}

	public void OnClose(bool isBuy){
		throw new NotImplementedException("PopupInit.OnClose: issue 5");
	}

	public void OnShake(){
		throw new NotImplementedException("PopupInit.OnShake: issue 5");
	}
}
