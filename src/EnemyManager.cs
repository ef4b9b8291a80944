/*
 * After DataManager reports everything loaded, Update counts time only while no enemy is present
 * and enemyType is nonzero, and it spawns a random tableEnemy entry once interval seconds pass.
 * The spawned enemy reports hits through OnDamage and OnDestroyed, which pass their shares to
 * DataManager. It leaves through OnDisappear, which logs the encounter and clears the slot so the
 * timer runs again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// エネミーの出現と、攻撃の結果のDataManagerへの反映。
/// 一度に一体、templateを複製してtableEnemyのキーの名前で子に出す。
/// tableEnemyの列7 "a b": 戦い全体で体力のa%、へーまんのb%を攻撃回数で分けて奪う。
/// </summary>
public class EnemyManager : SMonoBehaviour<EnemyManager>
{
	public string key;			// 出現中のエネミー
	public bool isFirstBreak;	// 初めて倒した
	public GameObject template;	// エネミーの雛形(EnemyTemplate, CommonSetting)
	public float interval = 60f;	// いなくなってから次が出るまでの秒数

	DataManager DM;
	GameObject enemy;
	float timer;
	bool isUpdate;

	void Start(){
		DM = SMonoBehaviour<DataManager>.Instance;
		StartCoroutine(Init());
	}

	IEnumerator Init(){
		while(!DM.isLoadedAll)
			yield return new WaitForSeconds(0.1f);
		// 倒したことがあれば、初めての撃退は済んでいる
		isFirstBreak = DM.enemyBreakOnApp > 0;
		isUpdate = true;
	}

	void Update(){
		if(!isUpdate || enemy != null || template == null || DM.enemyType == 0)
			return;
		timer += Time.deltaTime;
		if(timer > interval){
			timer = 0;
			Spawn();
		}
	}

	void Spawn(){
		List<string> keys = new List<string>(DM.tableEnemy.Keys);
		// Every table key has an equal chance.
		key = keys[Random.Range(0, keys.Count)];
		enemy = Instantiate(template) as GameObject;
		enemy.name = key;
		enemy.transform.SetParent(transform);
		enemy.SetActive(true);
	}

	// 列7のn番目の数の割合
	double Rate(string key, int n){
		// Example: a column 7 of '30 10' gives Rate(key, 0) = 0.3 and Rate(key, 1) = 0.1.
		return double.Parse(DM.TableEnemyAt(key)[7].Split(' ')[n]) / 100;
	}

	public float OnDamage(string key, int attackCount, float energy){
		// With energy 100, a rate of 0.3 and 3 attacks, each hit takes 10.
		float damage = (float)(energy * Rate(key, 0) / attackCount);
		DM.SetSubEnergy(damage, true);
		return damage;
	}

	public double OnDestroyed(string key, int attackCount, double prod){
		double destroy = prod * Rate(key, 1) / attackCount;
		DM.SetSubProd(destroy, true);
		return destroy;
	}

	public void OnDisappear(string status, float damage, double destroy, bool isBreak){
		// A second call after the enemy is gone does nothing.
		if(enemy == null)
			return;
		DM.PushEnemyLog(key, status, damage, destroy);
		DM.CountEncountEnemy();
		if(isBreak)
			DM.BreakEnemyOnApp();
		enemy.GetComponent<EnemyTemplate>().isUpdate = false;
		Destroy(enemy);
		enemy = null;
		key = string.Empty;
	}
}
