using UnityEngine;


public class FPSCounter : MonoBehaviour {
	/*
	 * 現在のフレームレート
	 */
	public  float fps;
	public static float fpsAve = 0;
	public int fpsCnt;
	public float fpsSum;
	public float ave;
	
	// Use this for initialization
	void Start () {
		fps = 0;
		fpsCnt = 0;
		fpsSum = 0;
		ave = 0;
	}
	
	// Update is called once per frame
	void Update () {
		fps = 1f / Time.deltaTime;
		fpsCnt++;
		// Frames 1–60 add to fpsSum. The 61st only divides by 60 and resets, so its own fps is
		// dropped.
		if ( fpsCnt > 60 ) {
			fpsAve = fpsSum / 60;
			fpsCnt = 0;
			fpsSum = 0;
			ave = fpsAve;
		} else {
			fpsSum += fps;
		}
	}
}
