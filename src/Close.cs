/*
 * On tap hides the filter and closes the linked BoostPopup without a purchase.
 */
using UnityEngine;

public class Close : MonoBehaviour {

	public GameObject Popup;

	void OnTouch () {
		SMonoBehaviour<FilterManager>.Instance.HideFilter();
		Popup.GetComponent<BoostPopup>().OnClose();
	}
}
