/*
 * Creates one half-transparent black sprite with a 2D collider on first use and reuses it
 * afterwards. ShowFilter moves it to the given depth and shows it, and HideFilter only deactivates
 * it.
 */
using UnityEngine;

/// <summary>
/// ポップアップの後ろを暗くしてタッチを止めるフィルタ。
/// </summary>
public class FilterManager : SMonoBehaviour<FilterManager>
{
	GameObject filter;

	public void ShowFilter(float z){
		if(filter == null){
			filter = new GameObject("Filter");
			filter.transform.SetParent(transform);
			filter.AddComponent<SpriteRenderer>().color = new Color(0f, 0f, 0f, 0.5f);
			filter.AddComponent<BoxCollider2D>();
		}
		filter.transform.position = new Vector3(0f, 0f, z);
		filter.SetActive(true);
	}

	public void HideFilter(){
		if(filter != null) filter.SetActive(false);
	}

	public void HideIndicator(){
		IndicatorManager.instance.Hide(gameObject);
	}
}
