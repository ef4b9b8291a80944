// Stand-in for the Unity engine (UnityEngine.dll): the built-in components and assets the scripts
// use. Nothing is drawn or heard; each keeps the state the scripts set so the host can show it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class MeshRenderer : Renderer { }

	public class TextMesh : Component
	{
		public string text { get; set; } = string.Empty;
		public Color color { get; set; } = Color.white;
	}

	/// <summary>
	/// No contacts are ever detected, because colliders here carry no shape and
	/// Rigidbody2D.Simulate ignores them. Unity instead stops bodies on contact and sends the
	/// collision and trigger messages.
	/// </summary>
	public class Collider2D : Behaviour { }

	public class BoxCollider2D : Collider2D { }

	/// <summary>重力で落ちる物体。AddForce は Unity と同じく固定ステップ 0.02 秒の間かかる力。</summary>
	public class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		public float gravityScale { get; set; } = 1f;
		public float mass { get; set; } = 1f;

		public void AddForce(Vector2 force) { velocity += force * (0.02f / mass); }

		internal void Simulate(float dt)
		{
			velocity += new Vector2(0f, -9.81f) * (gravityScale * dt);
			transform.position += (Vector3)(velocity * dt);
		}
	}

	/// <summary>アニメーションコントローラーは無い: パラメータは何も動かさず、状態はいつも 0。</summary>
	public class Animator : Behaviour
	{
		public void SetBool(string name, bool value) { }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }

		/// <summary>Unity と同じく名前の CRC32。</summary>
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name)) {
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			return (int)~crc;
		}
	}

	public struct AnimatorStateInfo
	{
		public int nameHash { get; internal set; }
	}

	public class Camera : Behaviour
	{
		/// <summary>タグ "MainCamera" のアクティブで有効なカメラ。</summary>
		public static Camera main {
			get {
				foreach (GameObject go in Engine.Roots)
					foreach (Camera c in go.GetComponentsInChildren<Camera>())
						if (c.enabled && c.gameObject.tag == "MainCamera")
							return c;
				return null;
			}
		}
	}

	public class AudioClip : Object { }

	/// <summary>音は出ない。鳴らすはずのクリップの名前を出力に書く。</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		/// <summary>
		/// Only stored: Play logs the clip name once, unlike Unity, which repeats a looping clip
		/// until it is stopped.
		/// </summary>
		public bool loop { get; set; }

		public void Play() { PlayOneShot(clip); }
		public void PlayOneShot(AudioClip clip) { if (clip != null) Debug.Log("[Sound] " + clip.name); }
	}

	public enum TextureFormat { RGBA32 = 4, ATC_RGBA8 = 36 }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum SpriteMeshType { FullRect, Tight }

	/// <summary>画素は持たない。LoadImage は PNG の幅と高さを読む。</summary>
	public class Texture2D : Object
	{
		public int width { get; private set; }
		public int height { get; private set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		/// <summary>
		/// format and mipmap are dropped, unlike Unity, which allocates the texture in that format
		/// and builds mipmaps when mipmap is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		public bool LoadImage(byte[] data)
		{
			byte[] png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
			if (data == null || data.Length < 24)
				return false;
			for (int i = 0; i < png.Length; i++)
				if (data[i] != png[i])
					return false;
			width = BigEndian(data, 16);
			height = BigEndian(data, 20);
			return true;
		}

		static int BigEndian(byte[] d, int i) { return d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3]; }

		public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight)
		{
			// pivot is kept as given, relative to the rect, unlike Unity, whose Sprite.pivot
			// reports the point in pixels; extrude and meshType are ignored.
			return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
		}
	}

	/// <summary>プレハブは、ルートのオブジェクト "Resources" の下にあるオブジェクト（非アクティブも含む）。
	/// 絵と音は無いので、Sprite か AudioClip を求められて何も無ければ、パスを名前にした空のものを返す。</summary>
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

		public static Object Load(string path) { return Engine.Find("Resources/" + path); }

		public static T Load<T>(string path) where T : Object
		{
			GameObject go = Engine.Find("Resources/" + path);
			T found = go == null ? null : As<T>(go);
			if (found == null && (typeof(T) == typeof(Sprite) || typeof(T) == typeof(AudioClip))) {
				Object s;
				if (!placeholders.TryGetValue(path, out s)) {
					placeholders[path] = s = (Object)Activator.CreateInstance(typeof(T));
					s.name = path;
				}
				return (T)s;
			}
			return found;
		}

		/// <summary>path のオブジェクトとその子孫の中の T。無ければ空。</summary>
		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> list = new List<T>();
			GameObject go = Engine.Find("Resources/" + path);
			if (go != null)
				foreach (Transform t in go.GetComponentsInChildren<Transform>(true)) {
					T found = As<T>(t.gameObject);
					if (found != null)
						list.Add(found);
				}
			return list.ToArray();
		}

		static T As<T>(GameObject go) where T : Object
		{
			if (go is T)
				return go as T;
			if (typeof(Component).IsAssignableFrom(typeof(T)))
				return go.GetComponent(typeof(T)) as T;
			if (typeof(T) == typeof(Sprite)) {
				SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
				return sr == null ? null : sr.sprite as T;
			}
			return null;
		}
	}
}
