/*
 * Attaching this keeps its game object alive across scene loads.
 */
using UnityEngine;

public class DontDestroyOnLoadObject : MonoBehaviour {
	void Awake()
	{
		//１，シーンを跨ぐ設定。
		DontDestroyOnLoad(this.gameObject);
	}

}
