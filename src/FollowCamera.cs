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

		Vector3 dummy = transform.position;
		dummy = new Vector3(dummy.x, cam.transform.position.y, dummy.z);
		transform.position = dummy;
	}
	
	// Update is called once per frame
	void Update () {
		if(cam == null)
			cam = GameObject.FindGameObjectWithTag("MainCamera");

		if(cam == null){
			Debug.LogError("not found");
		}

		Vector3 dummy = transform.position;
		dummy = new Vector3(dummy.x, cam.transform.position.y, dummy.z);
		transform.position = dummy;
	}
}
