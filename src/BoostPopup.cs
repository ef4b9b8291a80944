/*
 * Runs the boost purchase popup. OnPopupUpdate plays the open animation and sound only on the
 * first call since the last close. It then shows the filter and fills the title, the chip balance
 * and four tier texts from DataManager tables. OnShake plays the cannot-buy feedback, and OnClose
 * hides the filter and destroys the popup. BoostBuy reaches both through SendMessage on the object
 * named "BoostPopup".
 */
using UnityEngine;
using System.Collections;

public class BoostPopup : MonoBehaviour {
	
	/// <summary>
	/// SM holds the ServerManager and Sm the SoundManager; only the case differs.
	/// </summary>
	ServerManager SM;
	SoundManager Sm;
	
	public GameObject Popup;
	Animator animator;
	public bool isAnim;
	public bool isFirstOpen;
	int cantBuyStateHash;
	
	void Start()
	{
		SM = SMonoBehaviour<ServerManager>.Instance;
		Sm = SMonoBehaviour<SoundManager>.Instance;
		animator = GetComponent<Animator>();
		isFirstOpen = false;
		
	}
	public void OnPopupUpdate(GameObject targetBuy) {
		
		if(animator == null)
			animator = GetComponent<Animator>();
		
		if(isFirstOpen == false){
			isAnim = true;
			animator.SetBool("open",true);
			isFirstOpen = true;
			SMonoBehaviour<SoundManager>.Instance.PlaySE(3);
		}
		
		SMonoBehaviour<FilterManager>.Instance.ShowFilter(-79.0f);
		
		// The loop keeps overwriting Popup, so it ends as the last child of this transform.
		foreach(Transform item in transform){Popup = item.gameObject;}
		Popup.SetActive(true);
		GameObject Title = GameObjectExtensions.FindDeep(Popup,"Title");
		if(Title != null){
			Title.GetComponent<TextMesh>().text = SMonoBehaviour<DataManager>.Instance.tableSomething["BoostPopup"][1];
		}
		GameObject Explain = GameObjectExtensions.FindDeep(Popup,"Explain");
		if(Explain != null){
			Explain.GetComponent<TextMesh>().text = string.Format(SMonoBehaviour<DataManager>.Instance.tableSomething["BoostPopup"][2],SylaRiaFramework.User.chip);
		}
		for(int i=0;i<4;i++){
			GameObject Exp = GameObjectExtensions.FindDeep(Popup,"exp"+(i+1));
			if(Exp != null){
				// Tier i+1 reads row "BoostPopup_"+(i+1). Column 1 is the exp format, filled from
				// columns 3 and 4. Column 2 is the text format, filled from column 5.
				Exp.GetComponent<TextMesh>().text = string.Format(SMonoBehaviour<DataManager>.Instance.tableSomething["BoostPopup_"+(i+1)][1],
				                                                  SMonoBehaviour<DataManager>.Instance.tableSomething["BoostPopup_"+(i+1)][3],
				                                                  SMonoBehaviour<DataManager>.Instance.tableSomething["BoostPopup_"+(i+1)][4]);
			}
			GameObject Text = GameObjectExtensions.FindDeep(Popup,"text"+(i+1));
			if(Text != null){
				Text.GetComponent<TextMesh>().text = string.Format(SMonoBehaviour<DataManager>.Instance.tableSomething["BoostPopup_"+(i+1)][2],
				                                                   SMonoBehaviour<DataManager>.Instance.tableSomething["BoostPopup_"+(i+1)][5]);
			}
			
		}
		
		
		
	}
	
	public void OnClose(bool isBuy = false) {
		isFirstOpen = false;
		if(isBuy){
			SMonoBehaviour<FilterManager>.Instance.HideFilter();
			
			Destroy(gameObject);
		}else{
			SMonoBehaviour<FilterManager>.Instance.HideFilter();
			Destroy(gameObject);
		}
	}
	
	public void OnShake() {
		animator.SetBool("shake",true);
		isAnim = true;
		Sm.PlaySE(2);
		cantBuyStateHash = Animator.StringToHash("Base Layer.CantBuy");
		StartCoroutine(CheckState());
	}
	
	public void OnAnimation() {
		animator.SetBool("open",false);
		animator.SetBool("shake",false);
		isAnim = false;
	}
	
	public void OnCameraFollow() {
		// Keeps x and z and moves only y to the main camera's height.
		transform.position = new Vector3(transform.position.x,Camera.main.transform.position.y,transform.position.z);
	}
	IEnumerator CheckState(){
		// Runs while layer 0 is in Base Layer.CantBuy, clearing shake every 0.1 s. It ends on the
		// first check that finds any other state.
		while(animator.GetCurrentAnimatorStateInfo(0).nameHash == cantBuyStateHash)
		{
			animator.SetBool("shake",false);
			isAnim =false;
			yield return new WaitForSeconds(0.1f);
		}
	}
	
}
