/*
 * Each call builds a dialog under this object and stores its callback keyed by that dialog, so
 * several dialogs can be open at once. A Submit tap arrives through OnRecieve, and the dialog is
 * removed from the map and destroyed before the callback runs, so the callback may open another
 * dialog.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SylaRiaFramework;

/// <summary>
/// OKボタンだけのダイアログ。ボタンを押すとcallback(true)を呼んで閉じる。
/// </summary>
public class DialogManager : SMonoBehaviour<DialogManager>, IRecieverMessage
{
	public static DialogManager instance { get { return Instance; } }

	Dictionary<GameObject, Action<bool>> callbacks = new Dictionary<GameObject, Action<bool>>();

	public void ShowSubmitDialog(string message, Action<bool> callback){
		ShowSubmitDialog(string.Empty, message, callback);
	}

	public void ShowSubmitDialog(string title, string message, Action<bool> callback){
		GameObject dialog = new GameObject("Dialog");
		dialog.transform.SetParent(transform);
		Util.AddText(dialog.transform, "Title", title);
		Util.AddText(dialog.transform, "Message", message);
		Util.AddButton(dialog.transform, "Submit", "Submit");
		callbacks[dialog] = callback;
	}

	public void OnRecieve(string callFuncName, GameObject sender, string param){
		// Relies on the button being a direct child of its dialog, as ShowSubmitDialog builds it.
		GameObject dialog = sender.transform.parent.gameObject;
		Action<bool> callback = callbacks[dialog];
		callbacks.Remove(dialog);
		Destroy(dialog);
		callback(true);
	}
}
