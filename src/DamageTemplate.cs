/*
 * Init colours and places the text, or destroys the object at once while the current sub-scene is
 * listed in the data's veil scenes. Update then raises it by SPEED units per second until
 * LIFE_TIME passes, so with both at 1 it rises one unit before vanishing.
 */
using System;
using SylaRiaFramework;
using UnityEngine;

/// <summary>
/// 浮かぶ文字（タップの"+N"、攻撃の"-N"、達成の文字）。Init(TextData)で出し、上に浮かんで約1秒で消える。
/// </summary>
public class DamageTemplate : MonoBehaviour
{
	const float LIFE_TIME = 1f;	// 消えるまでの秒数
	const float SPEED = 1f;	// 1秒に浮かぶ高さ
	float time;

	void Init(TextData data){
		// 隠すシーンの表示中は出さない
		if(data.VeilScene != null && Array.IndexOf(data.VeilScene, SMonoBehaviour<SceneCreator>.Instance.nowScene.name) >= 0){
			Destroy(gameObject);
			return;
		}
		TextMesh textMesh = GetComponent<TextMesh>();
		if(textMesh == null) textMesh = gameObject.AddComponent<TextMesh>();
		textMesh.text = data.mes;
		textMesh.color = data.color;
		transform.position = data.pos;
	}

	void Update(){
		transform.position += Vector3.up * SPEED * Time.deltaTime;
		time += Time.deltaTime;
		if(time >= LIFE_TIME) Destroy(gameObject);
	}
}
