// Stand-in for Unity's AssetBundleManager sample (namespace AssetBundles): there are no built
// bundles; a bundle is a folder on the server and an asset is an image file in it, fetched with
// UnityEngine.WWW from <server>/<directory>/<bundle name>/<asset name>.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AssetBundles
{
	public static class AssetBundleManager
	{
		/// <summary>ダウンロード中の WWW（キーは URL）。終わると外れる。</summary>
		public static Dictionary<string, WWW> m_DownloadingWWWs = new Dictionary<string, WWW>();

		static string serverURL = string.Empty;
		static string baseURL = string.Empty;

		public static void SetDevelopmentAssetBundleServer()
		{
			serverURL = Environment.GetEnvironmentVariable("SYLARIA_SERVER");
			if (string.IsNullOrEmpty(serverURL))
				serverURL = "http://127.0.0.1:8765";
			serverURL = serverURL.TrimEnd('/');
			baseURL = serverURL + "/";
		}

		public static void SetSourceAssetBundleDirectory(string relativePath)
		{
			baseURL = serverURL + "/" + relativePath.Trim('/') + "/";
		}

		/// <summary>マニフェストは無いので、すぐ終わる操作を返す。</summary>
		public static AssetBundleLoadManifestOperation Initialize()
		{
			return new AssetBundleLoadManifestOperation();
		}

		public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
		{
			string url = baseURL + assetBundleName + "/" + assetName;
			WWW www = new WWW(url);
			// Keys are full URLs here, while Unity's AssetBundleManager sample keys this table by
			// bundle name.
			m_DownloadingWWWs[url] = www;
			return new AssetBundleLoadAssetOperation(url, www, assetName);
		}

		/// <summary>画像一枚がその asset の全部。</summary>
		public static AssetBundleLoadAssetOperation LoadAssetAllAsync(string assetBundleName, string assetName, Type type)
		{
			return LoadAssetAsync(assetBundleName, assetName, type);
		}
	}

	/// <summary>コルーチンで yield できる読み込み操作。終わるまで毎フレーム待つ。</summary>
	public abstract class AssetBundleLoadOperation : IEnumerator
	{
		public object Current { get { return null; } }
		public bool MoveNext() { return !IsDone(); }
		public void Reset() { }
		public abstract bool IsDone();
	}

	public class AssetBundleLoadManifestOperation : AssetBundleLoadOperation
	{
		public override bool IsDone() { return true; }
	}

	public class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
	{
		string url;
		string assetName;
		WWW www;
		Texture2D texture;

		public AssetBundleLoadAssetOperation(string url, WWW www, string assetName)
		{
			this.url = url;
			this.www = www;
			this.assetName = assetName;
		}

		public override bool IsDone()
		{
			if (www == null)
				return true;
			if (!www.isDone)
				return false;
			if (www.error != null) {
				Debug.LogError("AssetBundle " + url + ": " + www.error);
			} else {
				texture = www.texture;
				texture.name = assetName;
			}
			AssetBundleManager.m_DownloadingWWWs.Remove(url);
			www.Dispose();
			www = null;
			return true;
		}

		/// <summary>Texture2D か、画像全体の Sprite。読めなかったら null。</summary>
		public T GetAsset<T>() where T : UnityEngine.Object
		{
			if (texture == null)
				return null;
			if (typeof(T) == typeof(Sprite)) {
				// Every Sprite spans the whole texture with a centre pivot, unlike a real bundle,
				// which returns the sprite as imported with its own rect and pivot.
				Sprite s = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
				s.name = assetName;
				return s as T;
			}
			return texture as T;
		}

		public T[] GetAssetAll<T>() where T : UnityEngine.Object
		{
			T a = GetAsset<T>();
			return a == null ? new T[0] : new T[] { a };
		}
	}
}
