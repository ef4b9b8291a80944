/*
 * A boost button that stays inactive until DataManager reports everything loaded, and is darkened
 * while a boost runs. On tap, it opens the BoostPopup prefab only if no boost is active and
 * WeaponButton.isFirstBuy is set.
 */
using UnityEngine;
using System.Collections;
using SylaRiaFramework;

public class BoostStart : MonoBehaviour {

	SpriteRenderer SR;
	DebugButton DB;
	bool isUpdate;
	DataManager DM;

	void Start () {
		DM = SMonoBehaviour<DataManager>.Instance;
		SR = GetComponent<SpriteRenderer>();
		DB = SMonoBehaviour<DebugButton>.Instance;
		isUpdate = false;
		StartCoroutine(Init());
	}
	IEnumerator Init(){
		while(DM.isLoadedAll == false)yield return new WaitForSeconds(0.1f);
		isUpdate = true;
	}
	void Update () {
		if(!isUpdate)return;
		if(SMonoBehaviour<DataManager>.Instance.boost > 0.0d){
			SR.color = new Color(0.1f,0.1f,0.1f,0.5f);

		}else{
			// Update rewrites the colour every frame, so the white from OnLongTouchEnd is replaced
			// by the dark tint while a boost runs.
			SR.color = new Color(1.0f,1.0f,1.0f,1.0f);
		}
	}
	void OnTouch () {
		OnLongTouchEnd();
		if(isUpdate==false)return;
		
		if(SMonoBehaviour<DataManager>.Instance.boost>0.0d)return;
		if(WeaponButton.isFirstBuy==false)return;

		GameObject obj = Instantiate(Resources.Load("PurchaseScene/BoostStart/BoostPopup")) as GameObject;

		// BoostBuy finds the popup by exactly this name.
		obj.name="BoostPopup";//-(Clone)という文字を削りたいのでnameに代入している
		obj.SetActive(true);
		obj.SendMessage("OnPopupUpdate",gameObject);
	}
	void OnBuy () {
		Debug.Log (User.chip);
		if(User.chip<20)return;
		
		
		
	}
	void OnLongTouch()
	{
		GetComponent<SpriteRenderer>().color = new Color(0.5f,0.5f,0.5f,1.0f);
	}
	void OnLongTouchEnd()
	{
		GetComponent<SpriteRenderer>().color = new Color(1.0f,1.0f,1.0f,1.0f);
	}
}
