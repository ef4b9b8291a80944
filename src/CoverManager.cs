/*
 * Keeps a single cover sprite alive across scenes, with later copies destroying themselves, sorts
 * it at order 9999, and in each LateUpdate places it at the main camera position plus 0.5 on z.
 */
using UnityEngine;

public class CoverManager : MonoBehaviour {
	public GameObject cam;
	public SpriteRenderer sr;

	public static CoverManager instance = null;

	void Start(){
		if(instance != null){
			Destroy(this.gameObject);
			return;
		}

		instance = this;

		sr = GetComponent<SpriteRenderer>();
		sr.sortingOrder = 9999;
		DontDestroyOnLoad(this.gameObject);
	}
	
	// Update is called once per frame
	void LateUpdate () {
		if(cam == null)
			cam = GameObject.FindGameObjectWithTag("MainCamera");

		if(cam != null){
			transform.position = cam.transform.position + new Vector3(0, 0, 0.5f);
		}
	}
}
