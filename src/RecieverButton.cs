/*
 * Starting at the parent, checks each ancestor's components in order and hands the tap to the
 * first that implements IRecieverMessage; logs an error when none does.
 */
using UnityEngine;

/// <summary>
/// タップを親の中で一番近いIRecieverMessageに渡すボタン。
/// </summary>
public class RecieverButton : MonoBehaviour
{
	public string callFuncName = string.Empty;
	public string param = string.Empty;

	void OnTouch(){
		for(Transform t = transform.parent; t != null; t = t.parent){
			foreach(var c in t.GetComponents<MonoBehaviour>()){
				var reciever = c as IRecieverMessage;
				if(reciever != null){
					reciever.OnRecieve(callFuncName, gameObject, param);
					return;
				}
			}
		}
		Debug.LogError("IRecieverMessage not found:" + gameObject.name);
	}
}
