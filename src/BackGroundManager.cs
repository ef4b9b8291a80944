/*
 * Credits offline production by passing Speed multiplied by the gap between the pause and resume
 * times to SetAddProd, then runs the callback. A zero or negative gap adds nothing, and the
 * coroutine ends within its first step.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// アプリを閉じていた間(onPauseTimeからonResumeTimeまで)の生産を足し込む。
/// </summary>
public class BackGroundManager : SMonoBehaviour<BackGroundManager>
{
	// 表示用の引数(対象、位置と大きさ、終了時の処理、エネミー表示)。DataManagerからは既定値で呼ばれる。
	public IEnumerator OnBackGroundCalc(GameObject target, float x, float y, float w, float h, Action callback, bool isEnemy){
		DataManager DM = SMonoBehaviour<DataManager>.Instance;
		double seconds = DM.onResumeTime - DM.onPauseTime;
		if(seconds > 0){
			DM.SetAddProd(DM.Speed * seconds);
		}
		if(callback != null) callback();
		yield break;
	}
}
