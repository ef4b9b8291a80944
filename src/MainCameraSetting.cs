/*
 * Every LateUpdate, after other scripts have moved the camera that frame, clamps the main camera's
 * height to the range set by ChangeLimitBottom.
 */
using UnityEngine;

/// <summary>
/// メインカメラの縦スクロールの範囲。
/// </summary>
public class MainCameraSetting : SMonoBehaviour<MainCameraSetting>
{
	public float limitBottom;
	public float limitTop;

	public void ChangeLimitBottom(float bottom, float top){
		limitBottom = bottom;
		limitTop = top;
	}

	void LateUpdate(){
		Transform cam = Camera.main.transform;
		Vector3 pos = cam.position;
		pos.y = Mathf.Clamp(pos.y, limitBottom, limitTop);
		cam.position = pos;
	}
}
