/*
 * A tap, accepted only after DataManager's Inited finishes, opens the shared popup for the
 * producer row named by the parent object, and the popup's buy button sends OnBuy back here. OnBuy
 * shakes the popup when Prod is below the column 3 price; otherwise it passes the price to
 * SetSubProd, adds one to this key's autoprodNum and calls ResetSpeed before closing.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// The "Add" button of one auto-producer row: buys one more producer for tableProd column 3,
/// keyed by its parent object's name, after asking through the popup.
/// </summary>
public class AutoProdAdd : MonoBehaviour
{
	string key;
	DataManager DM;
	bool isUpdate;

	void Start()
	{
		key = transform.parent.gameObject.name;
		DM = SMonoBehaviour<DataManager>.Instance;
		StartCoroutine(Init());
	}

	IEnumerator Init()
	{
		yield return StartCoroutine(DM.Inited());
		isUpdate = true;
	}

	void OnTouch()
	{
		// Undims the button first, even before loading finishes, so a press never leaves it grey.
		OnLongTouchEnd();
		if (!isUpdate)
			return;

		string[] mes = new string[4];
		mes[0] = DM.TableProdAt(key)[1].Split('|')[0];
		mes[1] = string.Format(DM.tableSomething["ItemOpenText"][1], double.Parse(DM.TableProdAt(key)[3]).ToString("N0"), DM.TableProdAt(key)[2]);
		mes[2] = string.Empty;
		mes[3] = "buy";
		SMonoBehaviour<PopupInit>.Instance.OnPopupUpdate(mes, "PurchaseScene/TuneUpItem/TuneUpItem/" + key + ".png", gameObject, 0);
	}

	void OnBuy()
	{
		double cost = double.Parse(DM.TableProdAt(key)[3]);
		if (DM.Prod < cost)
		{
			SMonoBehaviour<PopupInit>.Instance.OnShake();
			return;
		}
		DM.SetSubProd(cost);
		DM.autoprodNum[key]++;
		DM.ResetSpeed();
		SMonoBehaviour<SoundManager>.Instance.PlaySE(1);
		SMonoBehaviour<PopupInit>.Instance.OnClose(true);
		AdManager.ins.ShowAutoProdInter(DM.autoprodNum[key]);
	}

	void OnLongTouch()
	{
		GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
	}

	void OnLongTouchEnd()
	{
		GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	}
}
