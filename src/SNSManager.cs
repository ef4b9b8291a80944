/*
 * LimitCall passes the key and the callback to AdManager and ends at once, so when the callback
 * runs is left to AdManager.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// 回数制限のある機能の呼び出し。制限はAdManager.ConfirmLimitActionが受け持つ。
/// </summary>
public class SNSManager : SMonoBehaviour<SNSManager>
{
	/// <summary>
	/// keyの制限内ならcallback(true)、超えていればcallback(false)。
	/// </summary>
	public IEnumerator LimitCall(string key, Action<bool> callback, bool isDialog){
		AdManager.ins.ConfirmLimitAction(key, callback);
		yield break;
	}
}
