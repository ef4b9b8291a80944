// Stand-in for the Unity engine (UnityEngine.dll): the object model (Object with Unity's "fake
// null", GameObject, Component, Transform, Behaviour, MonoBehaviour), coroutine handles and the
// attributes the scripts use. The frame loop and the life cycle are in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's object model: a destroyed Object compares equal to null and converts to
	/// false, each GameObject creates its Transform as its first component and registers with
	/// Engine, and Transform keeps the parent and child tree. Activation, enabling, cloning,
	/// destruction, messages, coroutines and Invoke are passed on to Engine.
	/// </summary>
	public class Object
	{
		string objectName = string.Empty;
		internal bool isDestroyed;		// 破棄済み: == null が真になる
		internal bool destroyPending;	// フレームの終わりに破棄される

		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.isDestroyed; }

		public static bool operator ==(Object x, Object y)
		{
			if (!Alive(x) || !Alive(y))
				return !Alive(x) && !Alive(y);
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object o) { return Alive(o); }

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object))
				return false;
			return this == (Object)other;
		}
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		internal Object ShallowCopy() { return (Object)MemberwiseClone(); }

		/// <summary>フレームの終わりに破棄する。null や破棄済みなら何もしない。</summary>
		public static void Destroy(Object obj) { Engine.Destroy(obj); }

		/// <summary>ルートのオブジェクトだけが LoadLevel を越えて残る（Unity と同じ）。</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component)
				go = ((Component)target).gameObject;
			if (go == null)
				return;
			if (go.transform.parent != null) {
				Debug.Log("[Warning] DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			go.keepOnLoad = true;
		}

		public static Object Instantiate(Object original) { return Engine.Clone(original); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original); }

		/// <summary>アクティブなオブジェクトの中で最初に見つかった type のコンポーネント。</summary>
		public static Object FindObjectOfType(Type type) { return Engine.FindObjectOfType(type); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keepOnLoad;
		bool active = true;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			tag = "Untagged";
			transform = new Transform();
			transform.go = this;
			components.Add(transform);
			Engine.Register(this);
		}

		public Transform transform { get; private set; }
		public string tag { get; set; }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (active == value)
				return;
			bool before = activeInHierarchy;
			active = value;
			if (before != activeInHierarchy)
				Engine.ActivationChanged(this, !before);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T)
					return (T)(object)c;
			return default(T);
		}

		public Component GetComponent(Type type) { return components.Find(type.IsInstanceOfType); }

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in components)
				if (c is T)
					list.Add((T)(object)c);
			return list.ToArray();
		}

		/// <summary>自分と子孫の T。includeInactive でなければ非アクティブなものは除く。</summary>
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> list = new List<T>();
			Collect(transform, includeInactive, list);
			return list.ToArray();
		}

		static void Collect<T>(Transform t, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy)
				return;
			foreach (Component c in t.gameObject.components)
				if (c is T)
					list.Add((T)(object)c);
			foreach (Transform child in t.children)
				Collect(child, includeInactive, list);
		}

		public T AddComponent<T>() where T : Component { return (T)Engine.AddComponent(this, typeof(T)); }
		public Component AddComponent(Type type) { return Engine.AddComponent(this, type); }

		public void SendMessage(string methodName) { Engine.SendMessage(this, methodName, null, false, true, false); }
		public void SendMessage(string methodName, object value) { Engine.SendMessage(this, methodName, value, true, true, false); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Engine.SendMessage(this, methodName, value, true, options == SendMessageOptions.RequireReceiver, false);
		}

		/// <summary>アクティブなオブジェクトを名前か "A/B" の形のパスで探す（先頭が "/" ならルートから）。</summary>
		public static GameObject Find(string name) { return Engine.FindActive(name); }
		public static GameObject FindGameObjectWithTag(string tag) { return Engine.FindWithTag(tag); }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
	}

	/// <summary>位置と拡大率と親子関係（回転は使われていない）。</summary>
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] Transform parentT;
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPos;
		Vector3 localScl = new Vector3(1f, 1f, 1f);

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }

		internal Vector3 lossyScale {
			get { return parentT == null ? localScl : Mul(parentT.lossyScale, localScl); }
		}

		/// <summary>
		/// This stub has no rotation, so world position is only the parent's position plus the
		/// local position scaled by the parent's lossy scale; Unity also applies the parents'
		/// rotations.
		/// </summary>
		public Vector3 position {
			get { return parentT == null ? localPos : parentT.position + Mul(parentT.lossyScale, localPos); }
			set { localPos = parentT == null ? value : Div(value - parentT.position, parentT.lossyScale); }
		}

		public Transform parent { get { return parentT; } set { SetParent(value); } }

		public Transform root { get { return parentT == null ? this : parentT.root; } }

		/// <summary>親を変える。ワールドの位置と拡大率はそのまま。</summary>
		public void SetParent(Transform p)
		{
			if (ReferenceEquals(p, null) || p.isDestroyed)
				p = null;
			if (ReferenceEquals(p, parentT))
				return;
			for (Transform t = p; t != null; t = t.parentT)
				if (t == this) {
					Debug.LogError("SetParent: " + name + " would become its own parent");
					return;
				}
			Vector3 wp = position, ws = lossyScale;
			bool before = gameObject.activeInHierarchy;
			Attach(p);
			position = wp;
			localScl = p == null ? ws : Div(ws, p.lossyScale);
			if (before != gameObject.activeInHierarchy)
				Engine.ActivationChanged(gameObject, !before);
		}

		internal void Attach(Transform p)
		{
			if (parentT != null)
				parentT.children.Remove(this);
			parentT = p;
			if (p != null)
				p.children.Add(this);
		}

		/// <summary>名前か "a/b" の形のパスで子を探す（非アクティブも含む）。</summary>
		public Transform FindChild(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/')) {
				t = t.children.Find(c => c.name == part);
				if (t == null)
					return null;
			}
			return t;
		}

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(D(a.x, b.x), D(a.y, b.y), D(a.z, b.z)); }
		static float D(float a, float b) { return b == 0f ? 0f : a / b; }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;

		public bool enabled {
			get { return isEnabled; }
			set {
				if (isEnabled == value)
					return;
				isEnabled = value;
				Engine.EnabledChanged(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken;
		[NonSerialized] internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

		/// <summary>time 秒後（Time.time で）に methodName を呼ぶ。</summary>
		public void Invoke(string methodName, float time) { Engine.Invoke(this, methodName, time); }

		public static void print(object message) { Debug.Log(message); }
	}

	/// <summary>StartCoroutine の返す、実行中のコルーチン。yield return すると終わるまで待つ。</summary>
	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object wait;			// 最後に yield された値
		internal int waitFrame;			// その時のフレーム
		internal float wakeTime;		// WaitForSeconds の終わる時刻
		internal Coroutine waiter;		// これの終わりを待っているコルーチン
		internal bool done, stopped;
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HeaderAttribute : Attribute
	{
		/// <summary>
		/// This stub ignores the header text, whereas Unity keeps it in the attribute's header
		/// field for the Inspector.
		/// </summary>
		public HeaderAttribute(string header) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class MultilineAttribute : Attribute
	{
		public MultilineAttribute(int lines) { }
	}
}
