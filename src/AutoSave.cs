/*
 * Survives scene loads and, once all data has loaded, saves game data and calls Memorizer.Save
 * every 60 seconds of accumulated frame time.
 */
using UnityEngine;



public class AutoSave : MonoBehaviour {

	float timer;

	float saveInterval = 60f;

	void Awake(){
		//１，シーンを跨ぐ設定。
		DontDestroyOnLoad(this.gameObject);
	}
	void Update () {
		if(!SMonoBehaviour<DataManager>.Instance.isLoadedAll) return;
		timer += Time.deltaTime;

		if(timer >= saveInterval){
			Debug.Log ("AutoSave");
			timer = 0;
			
			SMonoBehaviour<DataManager>.Instance.SaveSaveData();
			Memorizer.Save(false);
		}
	}
	
}
