/*
 * Rejects every canvas raycast, so touches pass through to objects behind.
 */
using UnityEngine;
using UnityEngine.UI;


public class IgnoreTouch : MonoBehaviour, ICanvasRaycastFilter {
	public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) {
		return false;
	}
}
