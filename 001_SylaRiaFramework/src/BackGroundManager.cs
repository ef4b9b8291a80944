using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// アプリを閉じていた間(onPauseTimeからonResumeTimeまで)の生産を足し込む。
/// </summary>
public class BackGroundManager : SMonoBehaviour<BackGroundManager>
{
	public IEnumerator OnBackGroundCalc(GameObject target, float a, float b, float c, float d, Action callback, bool isEnemy){
		throw new NotImplementedException("BackGroundManager.OnBackGroundCalc: issue 4");
	}
}
