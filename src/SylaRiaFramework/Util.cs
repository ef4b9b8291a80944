/*
 * Static helpers that build scene objects under a given parent: Resources prefab instances or
 * empty objects, text meshes and tappable buttons. A sprite loader reads images stored under
 * persistentDataPath/Img. Each creator names the new object and parents it before returning it.
 */
using System.IO;
using UnityEngine;

namespace SylaRiaFramework
{
	public static class Util
	{
		public static readonly Vector2 center = new Vector2(0.5f, 0.5f);

		/// <summary>
		/// Resourcesのプレハブを作る。プレハブがなければ空のオブジェクトを作る。
		/// </summary>
		public static GameObject CreateGameObject(string resourcePath, string name, Transform parent){
			Object prefab = Resources.Load(resourcePath);
			GameObject obj = prefab != null ? (GameObject)Object.Instantiate(prefab) : new GameObject();
			obj.name = name;
			// SetParent keeps the world position, so the resulting local position depends on the
			// parent's transform.
			obj.transform.SetParent(parent);
			return obj;
		}

		/// <summary>
		/// ダウンロード済みの画像(persistentDataPath/Img/path)のスプライト。なければnull。
		/// </summary>
		public static Sprite GetSprite(string path, Vector2 pivot){
			string file = Application.persistentDataPath + "/Img/" + path;
			if(!File.Exists(file)) return null;
			// LoadImage replaces the 2x2 size with the image's own, so a 64x32 PNG gives a 64x32
			// sprite.
			Texture2D tex = new Texture2D(2, 2);
			tex.LoadImage(File.ReadAllBytes(file));
			return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), pivot);
		}
	
		/// <summary>
		/// 文字を表示する子オブジェクトを作る。
		/// </summary>
		public static TextMesh AddText(Transform parent, string name, string text){
			TextMesh tm = new GameObject(name).AddComponent<TextMesh>();
			tm.transform.SetParent(parent);
			tm.text = text;
			return tm;
		}

		/// <summary>
		/// タップをcallFuncNameで親のIRecieverMessageに渡すボタンを作る。
		/// </summary>
		public static GameObject AddButton(Transform parent, string name, string callFuncName){
			GameObject button = new GameObject(name);
			button.transform.SetParent(parent);
			button.AddComponent<BoxCollider2D>();
			button.AddComponent<RecieverButton>().callFuncName = callFuncName;
			return button;
		}
	}
}
