/*
 * Exposes the engine's device identifier as the tracking ID, which ServerManager sends with chip
 * requests.
 */
using UnityEngine;

/// <summary>
/// この端末のプレイヤーを表すトラッキングID。
/// </summary>
public class IDManager : SMonoBehaviour<IDManager>
{
	public static IDManager instance { get { return Instance; } }

	public string trackingID {
		get { return SystemInfo.deviceUniqueIdentifier; }
	}
}
