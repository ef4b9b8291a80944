/*
 * Keeps this object's y equal to the main camera's y, leaving x and z untouched, both at start and
 * on every frame. The camera is found by tag and looked up again whenever the reference is null.
 */
using UnityEngine;

public class FollowCamera : MonoBehaviour {

	GameObject cam;
	// Use this for initialization
	void Start () {
		if(cam == null)
			cam = GameObject.FindGameObjectWithTag("MainCamera");

		if(cam == null){
			Debug.LogError("not found");
		}

		Vector3 pos = transform.position;
		pos = new Vector3(pos.x, cam.transform.position.y, pos.z);
		transform.position = pos;
	}
	
	// Update is called once per frame
	void Update () {
		if(cam == null)
			cam = GameObject.FindGameObjectWithTag("MainCamera");

		if(cam == null){
			Debug.LogError("not found");
		}

		Vector3 pos = transform.position;
		pos = new Vector3(pos.x, cam.transform.position.y, pos.z);
		transform.position = pos;
	}
}
