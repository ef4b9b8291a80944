/*
 * A review button that removes itself when the server bind is_review_popup_disp is "0". A tap
 * opens a PopupInit dialog. OnBuy opens the review URL, closes the dialog and, two seconds later,
 * grants a one-time chip reward.
 */
using UnityEngine;
using SylaRiaFramework;

public class ReviewBoost : MonoBehaviour
{
	DataManager DM;
	SpriteRenderer sr;
	SoundManager SM;
	public GameObject Text;
	GameObject obj;
	private float delayPresentTime = 300f;

	void Start ()
	{
		DM = SMonoBehaviour<DataManager>.Instance;
		SM = SMonoBehaviour<SoundManager>.Instance;
		// The separate ReviewIcon sprite is hidden together with this button.
		sr = GameObject.Find ("ReviewIcon").GetComponent<SpriteRenderer> ();

		Text.GetComponent<TextMesh> ().text = SMonoBehaviour<DataManager>.Instance.tableSomething["ReviewPopup"][1];
		if (Server.GetBind ("is_review_popup_disp", 0) == "0") {
			sr.enabled = false;
			Destroy (gameObject);
		}
	}

	void OnLongTouch ()
	{
		GetComponent<SpriteRenderer> ().color = new Color (0.5f, 0.5f, 0.5f, 1.0f);
	}

	void OnLongTouchEnd ()
	{
		GetComponent<SpriteRenderer> ().color = new Color (1.0f, 1.0f, 1.0f, 1.0f);
	}

	void OnTouch ()
	{
		if (Server.GetBind ("is_review_popup_disp", 0) == "0") {
			return;
		}

		OnLongTouchEnd ();
		if (WeaponButton.isFirstBuy == false)
			return;

		string iconPath = "PurchaseScene/Share/Review/ReviewIcon.png";
		if (DM.boost > 0.0d) {
			// The fourth entry is "false" while a boost runs and "ok" otherwise; this object is
			// passed as the popup's target.
			string[] mes = {SMonoBehaviour<DataManager>.Instance.tableSomething["ReviewPopup"][2],SMonoBehaviour<DataManager>.Instance.tableSomething["ReviewPopup"][3],"","false"};
			SMonoBehaviour<PopupInit>.Instance.OnPopupUpdate (mes, iconPath, gameObject,0);
		} else {
			string[] mes = {SMonoBehaviour<DataManager>.Instance.tableSomething["ReviewPopup"][2],SMonoBehaviour<DataManager>.Instance.tableSomething["ReviewPopup"][3],"","ok"};
			SMonoBehaviour<PopupInit>.Instance.OnPopupUpdate (mes, iconPath, gameObject,0);
		}
	}

	void OnBuy ()
	{
		Application.OpenURL(Server.GetBind("review_url",0));

		Invoke("DelayPresent",2.0f);

		SMonoBehaviour<PopupInit>.Instance.OnClose(false);
	}
	void DelayPresent(){
		// The key is set before the point check, so while it exists no later call rewards again,
		// even if reviewPoint was zero.
		if (!PlayerPrefs.HasKey ("is_review")) {
			PlayerPrefs.SetInt ("is_review", 1);
		} else {
			return;
		}
		int point = 0;
		int.TryParse (Server.GetBind ("reviewPoint", 0), out point);

		if (point <= 0)
			return;
		int res = User.chip;
		// Chips are added to User.chip locally and also recorded through AddReward type 10.
		User.chip += point;
		
		SM.PlaySE (1);
		CommonUIDManager.instance.AddReward (10, string.Empty, point);
	}
}
