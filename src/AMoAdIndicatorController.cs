/*
 * Survives scene loads; closing hides the interstitial ad and deactivates this indicator object.
 */
using UnityEngine;


public class AMoAdIndicatorController : MonoBehaviour {

	void Start () {
		DontDestroyOnLoad(this.gameObject);
	}

	public void OnClose(){
		AdManager.ins.HideInterstitial();
		this.gameObject.SetActive(false);
	}

	//オブジェクト破棄されたとき
	void OnDestroy()
	{
	}

}
