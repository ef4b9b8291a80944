using UnityEngine;
using System;

/// <summary>
/// エネミーの出現と、攻撃の結果のDataManagerへの反映。
/// </summary>
public class EnemyManager : SMonoBehaviour<EnemyManager>
{
	public string key;			// 出現中のエネミー
	public bool isFirstBreak;	// 初めて倒した

	public float OnDamage(string key, int attackCount, float energy){
		throw new NotImplementedException("EnemyManager.OnDamage: issue 6");
	}

	public double OnDestroyed(string key, int attackCount, double prod){
		throw new NotImplementedException("EnemyManager.OnDestroyed: issue 6");
	}

	public void OnDisappear(string status, float damage, double destroy, bool isBreak){
		throw new NotImplementedException("EnemyManager.OnDisappear: issue 6");
	}
}
