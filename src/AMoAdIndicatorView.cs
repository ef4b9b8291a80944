/*
 * Clicking or tapping this object's collider hides the interstitial ad.
 */
using UnityEngine;

public class AMoAdIndicatorView : MonoBehaviour {

	void OnMouseDown(){
		AdManager.ins.HideInterstitial();
	}
	
}
