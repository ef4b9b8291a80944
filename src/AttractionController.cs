/*
 * Each frame builds the list of attraction buttons that the server binds turn on, with Share
 * always included, and lays them out in a row centred on x = 0 with 1.2 units between them. The
 * layout is redone only when the button count changes or a listed button is inactive. Share is
 * added first, so it always takes the rightmost slot.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttractionController : MonoBehaviour {

	public GameObject OBJ_IAB;
	public GameObject OBJ_Wall;
	public GameObject OBJ_Review;
	public GameObject OBJ_Share;

	int oldCount;

	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {
		List<GameObject> useObjList = new List<GameObject>();

		//Share
		useObjList.Add(OBJ_Share);

		//Review
		if(SylaRiaFramework.Server.GetBind("is_review_popup_disp") == "1"){
			useObjList.Add(OBJ_Review);
		}

		//Wall
		if(SylaRiaFramework.Server.GetBind("admode_wall") == "1" && ReviewManager.instance.VisibleWallButton()){
			useObjList.Add(OBJ_Wall);
		}

		//IAB
		if(SylaRiaFramework.Server.GetBind("admode_iab") == "1"){
			useObjList.Add(OBJ_IAB);
		}

		if(oldCount == useObjList.Count && useObjList.TrueForAll(obj => obj.activeSelf))
			return;
		oldCount = useObjList.Count;

		OBJ_IAB.SetActive(false);
		OBJ_Wall.SetActive(false);
		OBJ_Review.SetActive(false);
		OBJ_Share.SetActive(false);
		// With three buttons addPos starts at 0.6 * 2 = 1.2, placing them at 1.2, 0 and -1.2; a
		// single button sits at 0.
		float addPos = 0.6f * (useObjList.Count - 1);
		foreach(GameObject obj in useObjList){
			obj.SetActive(true);
			obj.transform.position = new Vector3(addPos, obj.transform.position.y, obj.transform.position.z);
			addPos -= 1.2f;
		}
	}
}
