/*
 * RecieverButton calls OnRecieve with its callFuncName, its own GameObject and its param.
 */
using UnityEngine;

/// <summary>
/// RecieverButtonのタップを受け取る。
/// </summary>
public interface IRecieverMessage
{
	void OnRecieve(string callFuncName, GameObject sender, string param);
}
