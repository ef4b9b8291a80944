/*
 * Caches one instance per T, searching the scene on first use and again after the cached object is
 * destroyed, since Unity compares destroyed objects equal to null.
 */
using UnityEngine;

/// <summary>
/// シーンに一つだけ存在するコンポーネントの基底クラス。
/// シーンにTがなければ、Tの名前のGameObjectを作ってTを付ける。
/// </summary>
public class SMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	static T instance;

	public static T Instance {
		get {
			if(instance == null){
				instance = (T)FindObjectOfType(typeof(T));
				if(instance == null){
					instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
			}
			return instance;
		}
	}
}
