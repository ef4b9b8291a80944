/*
 * Sets the shared Indicator's isUse flag on or off; sender is not consulted, and nothing happens
 * when no Indicator instance exists.
 */
using UnityEngine;

/// <summary>
/// 読み込み中のインジケーター(Indicator)の表示。
/// </summary>
public class IndicatorManager : SMonoBehaviour<IndicatorManager>
{
	public static IndicatorManager instance { get { return Instance; } }

	public void Show(GameObject sender){
		if(Indicator.instance != null) Indicator.instance.isUse = true;
	}

	public void Hide(GameObject sender){
		if(Indicator.instance != null) Indicator.instance.isUse = false;
	}
}
