/*
 * Sells one of four boost tiers for chips. The tier comes from the object's name. On tap, the cost
 * is charged as a reward entry and the popup closes. The server's boost time and multiplier are
 * applied when the charge returns.
 */
using UnityEngine;
using System.Collections;
using SylaRiaFramework;

public class BoostBuy : MonoBehaviour
{

	private SoundManager SM;
	public int id;
	private int[] cost = {20,40,80,160};
	private double[] gain = {1,2,3,4};

	void Start ()
	{
		SM = SMonoBehaviour<SoundManager>.Instance;
		id = 0;
		// "bt_buy3" parses to 3, passes the check and becomes index 2 (cost 80, gain 3). A
		// non-numeric suffix leaves 0, so the button is destroyed.
		int.TryParse (gameObject.name.Replace ("bt_buy", string.Empty), out id);
		if (id == 0 || id > cost.Length) {
			Destroy (gameObject);
			return;
		} else {
			id -= 1;
		}
	}

	void OnTouch ()
	{
		OnLongTouchEnd ();
		StartCoroutine (LateBuy ());
	}

	IEnumerator LateBuy ()
	{
		double boosttime, boostx;
		double.TryParse (Server.GetBind ("boosttime", 0), out boosttime);
		double.TryParse (Server.GetBind ("boostx", 0), out boostx);

		if (User.chip >= cost [id]) {
			CommonUIDManager.instance.AddReward (11, string.Empty, -cost [id],
				delegate (string res) {
					CommonUIDManager.instance.VerifyReward ();
					SM.PlaySE (7);
					SMonoBehaviour<DataManager>.Instance.boost = boosttime;
					// For example, a server boostx of 1.5 with tier index 2 gives a multiplier of
					// 4.5.
					SMonoBehaviour<DataManager>.Instance.boostX = boostx * gain [id];
				});
			// The popup closes at once, before the reward callback has run.
			GameObject.Find ("BoostPopup").SendMessage ("OnClose", true);
		} else {
			GameObject.Find ("BoostPopup").SendMessage ("OnShake");
		}
		yield break;
	}

	void OnLongTouch ()
	{
		GetComponent<SpriteRenderer> ().color = new Color (0.5f, 0.5f, 0.5f, 1.0f);
	}

	void OnLongTouchEnd ()
	{
		GetComponent<SpriteRenderer> ().color = new Color (1.0f, 1.0f, 1.0f, 1.0f);
	}
}
