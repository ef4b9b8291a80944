/*
 * Gives a uGUI Button three OnClick actions set up in the inspector: sending a message to another
 * object, creating or reusing an object, and switching one object on and another off. Each action
 * sets a shared static tap flag that IsFirstTap reads and clears in one call. OnTapForSendMessage
 * puts the sender's scene path on the first line of the message and param after it. On the
 * receiving side, GetObjPath, GetObjName, GetParentObj and GetID take that message apart. Start
 * only logs when the Button or its persistent listeners are missing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ButtonUtility : MonoBehaviour 
{
	/// <summary>
	/// Button触ったかどうか。今回だけ使うので使ったら常にリセットしておいてほしい。
	/// </summary>
	static bool isFirstTap = false;
	public static bool IsFirstTap() {
		// Read and reset together, so only the first caller after a tap sees true.
		bool tapped = isFirstTap;
		isFirstTap = false;
		return tapped;
	}

	public static string GetObjPath(string message) {
		if ( message == string.Empty ) return string.Empty;
		// '\r' is removed first so CRLF text still splits on '\n'. The first line is the path:
		// "/Canvas/Btn_item_12" followed by a newline and "abc" gives "/Canvas/Btn_item_12".
		string[] parts = message.Replace("\r",string.Empty).Split("\n"[0]);
		return parts[0];
	}
	public static string GetObjName(string message) {
		// Takes the last '/' segment of the path; an empty message yields an empty name.
		string[] parts = GetObjPath(message).Split("/"[0]);
		return parts[parts.Length-1];
	}
	public static GameObject GetObj(string message) {
		// GameObject.Find matches only active objects, and a path starting with '/' is searched
		// from the scene root.
		GameObject targetObj = GameObject.Find(GetObjPath(message));
		if ( targetObj == null ) {
			Debug.LogError("not found object:" + message);
			return null;
		}
		return targetObj;
	}
	public static GameObject GetParentObj(string message) {
		GameObject targetObj = GetObj(message);
		if ( targetObj == null ) return null;
		if ( targetObj.transform.parent == null ) {
			Debug.LogError("not found parent of object:" + message);
			return null;
		}
		return targetObj.transform.parent.gameObject;
	}
	public static int GetID(string message) {
		// Names are read as '_'-separated parts with the number third, so Btn_item_12 gives 12.
		// Fewer parts or a non-number return 0, which means 0 also signals failure.
		string[] parts = GetObjName(message).Split("_"[0]);
		//Singleton_type_idとかをはいけいにする。
		if ( parts.Length < 3 ) {
			Debug.LogError("not found id in object name:" + message);
			return 0;
		}
		int id = 0;
		if ( !int.TryParse(parts[2],out id) ) {
			Debug.LogError("failed tryparse for int:"+message);
			return 0;
		}
		return id;
	}

	void Start() {
		Button btn = GetComponent<Button>();
		if ( btn == null ) {
			Debug.Log("Button Componentがありません:" + gameObject.name);
			return;
		}
		// Only listeners added in the inspector are counted; ones added from code with AddListener
		// are not persistent.
		if ( btn.onClick.GetPersistentEventCount() == 0 ) {
			Debug.Log("Click Handlerが見つかりません:" + gameObject.name);
			return;
		}
		//clickHandler系が必正しく入っていないとログでる
		for ( int i=0;i<btn.onClick.GetPersistentEventCount();i++) {
			if ( btn.onClick.GetPersistentTarget(i) == null ) {
				Debug.LogError("ターゲットがないClick Handlerがあります:" + gameObject.name);
				return;
			}
		}
	}

	public void OnDummy________________() {
	}


	#region 強制Sendメッセージ
	[SerializeField]
	[Header("1:ほかオブジェクトにメッセージを送る")]
	public GameObject findObject = null;
	[SerializeField]
	public string findObjectName = string.Empty;
	[SerializeField]
	public string sendMethod = string.Empty;
	[SerializeField, Multiline(5)]
	public string param = string.Empty;
	
	public void OnTapForSendMessage() {
		isFirstTap = true;
		
		// The looked-up object is stored back in findObject, so later taps skip the search.
		if (findObject == null && findObjectName != string.Empty ) {
			findObject = GameObject.Find(findObjectName);
		}
		if ( findObject == null ) {
			Debug.LogError("メッセージを送る対象が見つかりません:"+findObjectName);
			return;
		}
		// The receiver gets one string: this object's path, a newline, then param, which
		// GetObjPath and the other helpers split again.
		findObject.SendMessage(sendMethod,gameObject.GetPath() + "\n" + param);
	}
	#endregion


	#region 作成
	[SerializeField]
	public bool isOverWrite = false;
	[SerializeField]
	[Header("2:オブジェクトを作成する")]
	public string createObjectName = string.Empty;
	[SerializeField]
	public string resourcePath = string.Empty;
	[SerializeField]
	public Transform parent = null;
	[SerializeField]
	public Vector3 pos = new Vector3(0,0,0);
	[SerializeField]
	public Vector3 size = new Vector3(1,1,1);
	
	public void OnTapForCreateObject() {
		isFirstTap = true;
		GameObject obj = null;
		// With isOverWrite, an existing object of that name is reused instead of creating another.
		if ( isOverWrite) {
			obj = GameObject.Find(createObjectName);
		}
		if ( obj == null ) {
			if ( resourcePath != string.Empty ) {
				// as GameObject yields null when the instantiated asset is not a GameObject, and
				// the check below then returns without doing anything.
				obj = Instantiate(Resources.Load(resourcePath)) as GameObject;
			}
			else {
				obj = new GameObject();
			}
		}
		if ( obj == null ) return;
		obj.name = createObjectName;
		// A null parent places the object at the scene root. Position and scale are local, so they
		// are relative to parent.
		obj.transform.SetParent(parent);
		obj.transform.localPosition = pos;
		obj.transform.localScale = size;
	}
	#endregion


	#region ページング
	[SerializeField]
	[Header("3:ページング処理")]
	public GameObject openPagingObj = null;
	public GameObject closePagingObj = null;
	public void OnTapForPaging() {
		isFirstTap = true;
		if ( openPagingObj != null ) {
			openPagingObj.SetActive(true);
		}
		if ( closePagingObj != null ) {
			closePagingObj.SetActive(false);
		}
		
	}
	#endregion

	public void OnZ__________Dummy() {
	}
}
