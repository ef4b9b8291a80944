/*
 * On Awake, selects ProdScene if no sub-scene is set. CreateDirectories reuses an active object of
 * that name found by GameObject.Find, or else creates an empty one, and makes it nowScene.
 */
using UnityEngine;

/// <summary>
/// メインシーンの中のサブシーン(ProdScene, PurchaseScene, StatusScene)の切り替え。
/// </summary>
public class SceneCreator : SMonoBehaviour<SceneCreator>
{
	public GameObject nowScene;	// 表示中のサブシーン

	void Awake(){
		if(nowScene == null) CreateDirectories("ProdScene", 0);
	}

	/// <summary>
	/// sceneNameのサブシーンを表示中にする。なければ作る。numはサブシーン内の画面番号。
	/// </summary>
	public void CreateDirectories(string sceneName, int num){
		GameObject scene = GameObject.Find(sceneName);
		if(scene == null) scene = new GameObject(sceneName);
		nowScene = scene;
	}
}
