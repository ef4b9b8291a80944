// Stand-in for the Unity engine (UnityEngine.dll): the player loop. Engine is the frame driver the
// host and the tests call; it does what Unity does for scripts (Awake, OnEnable, Start, Update,
// coroutines, Invoke, LateUpdate, OnDisable, OnDestroy, messages, Instantiate, level loads).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();		// 生きているオブジェクト（作られた順）
		static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
		static readonly List<Object> toDestroy = new List<Object>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly Dictionary<Tuple<Type, string, bool>, MethodInfo> methods = new Dictionary<Tuple<Type, string, bool>, MethodInfo>();
		static bool inFrame;
		static string pendingLevel;
		internal static string levelName = string.Empty;

		// ---- frame driver ----

		/// <summary>1フレーム: 時間を進め、物理、Start、Update、コルーチン、Invoke、LateUpdate、破棄。</summary>
		public static void Step(float dt = 1f / 60f)
		{
			inFrame = true;
			Time.frameCount++;
			// No upper limit is applied, unlike Unity, which caps deltaTime at
			// Time.maximumDeltaTime (a third of a second by default), so a large dt passes through
			// here unchanged.
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.realtimeSinceStartup += dt;

			// Bodies move once per frame by the scaled frame time, and no script ever receives
			// FixedUpdate. Unity instead runs physics and FixedUpdate in fixed steps (0.02 seconds
			// by default), which may happen several times or not at all in one frame.
			foreach (GameObject go in objects.ToArray()) {
				Rigidbody2D rb = go.GetComponent<Rigidbody2D>();
				if (rb != null && go.activeInHierarchy)
					rb.Simulate(Time.deltaTime);
			}

			bool started = true;
			while (started) {
				started = false;
				foreach (MonoBehaviour mb in scripts.ToArray())
					if (!mb.started && mb.awoken && Runs(mb)) {
						mb.started = true;
						started = true;
						IEnumerator routine = Call(mb, "Start") as IEnumerator;
						if (routine != null)
							StartCoroutine(mb, routine);
					}
			}

			foreach (MonoBehaviour mb in scripts.ToArray())
				if (mb.started && Runs(mb))
					Call(mb, "Update");

			foreach (Coroutine c in coroutines.ToArray())
				if (!c.stopped && !c.done && Ready(c))
					Advance(c);

			object result;
			foreach (Invocation inv in invokes.ToArray())
				if (inv.mb.isDestroyed || Time.time >= inv.time) {
					invokes.Remove(inv);
					if (!inv.mb.isDestroyed && !Call(inv.mb, inv.method, false, null, false, out result))
						Debug.LogError("Trying to Invoke method: " + inv.mb.GetType().Name + "." + inv.method + " couldn't be called.");
				}

			foreach (MonoBehaviour mb in scripts.ToArray())
				if (mb.started && Runs(mb))
					Call(mb, "LateUpdate");

			while (toDestroy.Count > 0) {
				Object[] list = toDestroy.ToArray();
				toDestroy.Clear();
				foreach (Object o in list)
					DestroyNow(o);
			}
			inFrame = false;
			if (pendingLevel != null) {
				string level = pendingLevel;
				pendingLevel = null;
				LoadLevel(level);
			}
		}

		/// <summary>1/60 秒のフレームを seconds 秒分（WWW の通信中は実時間も待つ）。</summary>
		public static void Run(float seconds) { RunUntil(() => false, seconds); }

		/// <summary>done() が真になるか maxSeconds 秒分のフレームが済むまで。WWW の通信中は毎フレーム少し実時間を待つ。</summary>
		public static bool RunUntil(Func<bool> done, float maxSeconds)
		{
			int frames = (int)Math.Ceiling(maxSeconds * 60f - 0.001f);
			for (int i = 0; i < frames && !done(); i++) {
				if (WWW.pending > 0)
					Thread.Sleep(10);
				Step();
			}
			return done();
		}

		/// <summary>テスト用: すべてのオブジェクトをすぐに破棄し（OnDestroy あり）、時間とレベル名を戻す。</summary>
		public static void Reset()
		{
			for (int pass = 0; pass < 10 && objects.Count > 0; pass++)	// OnDestroy が作ったものも
				foreach (GameObject go in Roots)
					DestroyNow(go);
			objects.Clear();
			scripts.Clear();
			toDestroy.Clear();
			coroutines.Clear();
			invokes.Clear();
			inFrame = false;
			pendingLevel = null;
			levelName = string.Empty;
			Time.deltaTime = Time.time = Time.realtimeSinceStartup = 0f;
			Time.frameCount = 0;
			Time.timeScale = 1f;
			PlayerPrefs.Unload();
			Resources.placeholders.Clear();
		}

		/// <summary>"A/B/C" をルートからたどる。非アクティブなものも含む。</summary>
		public static GameObject Find(string path)
		{
			string[] parts = path.Trim('/').Split('/');
			foreach (GameObject root in Roots) {
				if (root.name != parts[0])
					continue;
				Transform t = root.transform;
				for (int i = 1; i < parts.Length && t != null; i++)
					t = t.children.Find(c => c.name == parts[i]);
				if (t != null)
					return t.gameObject;
			}
			return null;
		}

		public static GameObject[] Roots {
			get { return objects.FindAll(go => ReferenceEquals(go.transform.parent, null)).ToArray(); }
		}

		/// <summary>入力と同じように message を届ける（SendMessage）。文字の arg は受け手の引数の型に直す。</summary>
		public static void Send(GameObject go, string message, object arg = null)
		{
			SendMessage(go, message, arg, arg != null, true, true);
		}

		public static void Pause(bool paused) { Broadcast("OnApplicationPause", true, paused); }
		public static void Quit() { Broadcast("OnApplicationQuit", false, null); }

		static void Broadcast(string message, bool hasArg, object arg)
		{
			object result;
			foreach (MonoBehaviour mb in scripts.ToArray())
				if (!mb.isDestroyed && mb.gameObject.activeInHierarchy)
					Call(mb, message, hasArg, arg, false, out result);
		}

		// ---- objects ----

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == typeof(Transform))
				throw new ArgumentException("Transform is always there");
			Component c = AddRaw(go, type);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && go.activeInHierarchy)
				Wake(mb);
			return c;
		}

		static Component AddRaw(GameObject go, Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = go;
			go.components.Add(c);
			SetDefaults(c);
			if (c is MonoBehaviour)
				scripts.Add((MonoBehaviour)c);
			return c;
		}

		static void Wake(MonoBehaviour mb)
		{
			if (!mb.awoken) {
				mb.awoken = true;
				Call(mb, "Awake");
			}
			if (mb.enabled && !mb.isDestroyed && mb.gameObject.activeInHierarchy)
				Call(mb, "OnEnable");
		}

		/// <summary>go が有効になった（または無効になる）: 子孫も含めて Awake/OnEnable か OnDisable。</summary>
		internal static void ActivationChanged(GameObject go, bool nowActive)
		{
			foreach (Component c in go.components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (nowActive && !go.activeInHierarchy)
					break;		// Awake が無効にした
				if (mb == null || mb.isDestroyed)
					continue;
				if (nowActive) {
					Wake(mb);
				} else {
					if (mb.awoken && mb.enabled)
						Call(mb, "OnDisable");
					StopCoroutines(mb);
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf)
					ActivationChanged(child.gameObject, nowActive);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb != null && mb.awoken && !mb.isDestroyed && mb.gameObject.activeInHierarchy)
				Call(mb, mb.enabled ? "OnEnable" : "OnDisable");
		}

		static bool Runs(MonoBehaviour mb) { return !mb.isDestroyed && mb.enabled && mb.gameObject.activeInHierarchy; }

		internal static void Destroy(Object obj)
		{
			if (obj == null || obj.destroyPending)
				return;
			obj.destroyPending = true;
			toDestroy.Add(obj);
		}

		static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.isDestroyed)
				return;
			GameObject go = obj as GameObject;
			MonoBehaviour mb = obj as MonoBehaviour;
			if (go != null) {
				if (go.activeInHierarchy)
					ActivationChanged(go, false);
				DestroyTree(go);
				if (go.transform.parent != null)
					go.transform.parent.children.Remove(go.transform);
			} else if (obj is Transform) {
				Debug.LogError("Destroying the transform component is not allowed.");
			} else if (obj is Component) {
				Component c = (Component)obj;
				if (mb != null && mb.awoken && mb.enabled && c.gameObject.activeInHierarchy)
					Call(mb, "OnDisable");
				if (mb != null)
					EndScript(mb);
				c.gameObject.components.Remove(c);
				c.isDestroyed = true;
			} else {
				obj.isDestroyed = true;
			}
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray()) {
				if (c is MonoBehaviour)
					EndScript((MonoBehaviour)c);
				c.isDestroyed = true;
			}
			foreach (Transform child in go.transform.children.ToArray())
				DestroyTree(child.gameObject);
			go.isDestroyed = true;
			objects.Remove(go);
		}

		static void EndScript(MonoBehaviour mb)
		{
			StopCoroutines(mb);
			if (mb.awoken)
				Call(mb, "OnDestroy");
			scripts.Remove(mb);
		}

		internal static void LoadLevel(string name)
		{
			if (inFrame) {
				pendingLevel = name;
				return;
			}
			foreach (GameObject root in Roots)
				if (!root.keepOnLoad)
					DestroyNow(root);
			levelName = name;
		}

		internal static GameObject FindActive(string path)
		{
			bool anchored = path.StartsWith("/");
			string[] parts = path.Trim('/').Split('/');
			foreach (GameObject go in objects) {
				if (!go.activeInHierarchy)
					continue;
				Transform t = go.transform;
				int i = parts.Length - 1;
				for (; i >= 0 && t != null && t.name == parts[i]; i--)
					t = t.parent;
				if (i < 0 && (!anchored || t == null))
					return go;
			}
			return null;
		}

		internal static GameObject FindWithTag(string tag)
		{
			return objects.Find(go => go.activeInHierarchy && go.tag == tag);
		}

		internal static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in objects)
				if (go.activeInHierarchy) {
					Component c = go.GetComponent(type);
					if (c != null)
						return c;
				}
			return null;
		}

		// ---- Instantiate ----

		sealed class SameObject : IEqualityComparer<Object>
		{
			public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(Object o) { return RuntimeHelpers.GetHashCode(o); }
		}

		/// <summary>子とコンポーネントごと複製する。元の木の中を指す参照は複製の木の中を指す。</summary>
		internal static Object Clone(Object original)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original is Component ? ((Component)original).gameObject : original as GameObject;
			if (src == null)
				return original.ShallowCopy();
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(new SameObject());
			GameObject root = CopyTree(src, null, map);
			root.name = src.name + "(Clone)";
			root.transform.localPosition = src.transform.position;
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform)) {
					CopyFields((Component)pair.Key, (Component)pair.Value, map);
					SetDefaults((Component)pair.Value);
				}
			if (root.activeInHierarchy)
				ActivationChanged(root, true);
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject dst = new GameObject(src.name);
			dst.tag = src.tag;
			dst.SetActive(src.activeSelf);
			dst.transform.Attach(parent);
			dst.transform.localPosition = src.transform.localPosition;
			dst.transform.localScale = src.transform.localScale;
			map[src] = dst;
			map[src.transform] = dst.transform;
			foreach (Component c in src.components)
				if (!(c is Transform) && !c.isDestroyed)
					map[c] = AddRaw(dst, c.GetType());
			foreach (Transform child in src.transform.children)
				CopyTree(child.gameObject, dst.transform, map);
			return dst;
		}

		/// <summary>Unity がシリアライズするフィールド（スクリプトは public か [SerializeField]）を写す。</summary>
		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in SerializedFields(src.GetType(), true))
				f.SetValue(dst, CopyValue(f.GetValue(src), map));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			Object o = v as Object;
			if (!ReferenceEquals(o, null)) {
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Array a = v as Array;
			if (a != null) {
				Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
					copy.SetValue(CopyValue(a.GetValue(i), map), i);
				return copy;
			}
			if (v != null && IsList(v.GetType())) {
				IList copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object item in (IList)v)
					copy.Add(CopyValue(item, map));
				return copy;
			}
			// Any other value, such as an instance of a [Serializable] class, is shared by
			// reference between the original and the clone, unlike Unity, which gives the clone
			// its own copy of such nested data.
			return v;
		}

		/// <summary>Unity の既定値: シリアライズされる string は ""、配列と List は空。</summary>
		static void SetDefaults(Component c)
		{
			foreach (FieldInfo f in SerializedFields(c.GetType(), false)) {
				if (f.GetValue(c) != null)
					continue;
				Type t = f.FieldType;
				if (t == typeof(string))
					f.SetValue(c, string.Empty);
				else if (t.IsArray)
					f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
				else if (IsList(t))
					f.SetValue(c, Activator.CreateInstance(t));
			}
		}

		/// <summary>withOwn: このアセンブリ（エンジン側）の型のフィールドは [NonSerialized] 以外すべて。</summary>
		static IEnumerable<FieldInfo> SerializedFields(Type type, bool withOwn)
		{
			Assembly own = typeof(Object).Assembly;
			for (Type t = type; t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsNotSerialized)
						continue;
					if (t.Assembly == own) {
						if (withOwn)
							yield return f;
					} else if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && Serializable(f.FieldType)) {
						yield return f;
					}
				}
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			if (t.IsArray)
				return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (IsList(t))
				return Serializable(t.GetGenericArguments()[0]);
			if (t.IsValueType && t.Assembly == typeof(Object).Assembly)
				return true;
			return t.IsSerializable && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;
		}

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		// ---- messages ----

		/// <summary>型とその基底（MonoBehaviour まで）の、名前 name で引数 0 か 1 個のメソッド。
		/// hasArg なら 1 個のものを、なければ 0 個のものを優先する（Unity は値を渡されても引数なしのメソッドを呼ぶ）。</summary>
		static MethodInfo Method(Type type, string name, bool hasArg)
		{
			Tuple<Type, string, bool> key = Tuple.Create(type, name, hasArg);
			MethodInfo found;
			if (methods.TryGetValue(key, out found))
				return found;
			MethodInfo other = null;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1)
						continue;
					if (m.GetParameters().Length == (hasArg ? 1 : 0)) {
						found = m;
						break;
					}
					if (other == null)
						other = m;
				}
			found = found ?? other;
			methods[key] = found;
			return found;
		}

		static object Call(MonoBehaviour mb, string name)
		{
			object result;
			Call(mb, name, false, null, false, out result);
			return result;
		}

		/// <summary>mb に name があれば呼んで真を返す。例外は Unity のようにログに出して続ける。</summary>
		static bool Call(MonoBehaviour mb, string name, bool hasArg, object arg, bool convert, out object result)
		{
			result = null;
			MethodInfo m = Method(mb.GetType(), name, hasArg);
			if (m == null)
				return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			try {
				if (ps.Length == 1) {
					if (!hasArg) {
						Debug.LogError("Failed to call function " + name + " of class " + mb.GetType().Name + "\nCalling function " + name + " with no parameters but the function requires 1.");
						return true;
					}
					if (convert && arg is string && ps[0].ParameterType != typeof(string))
						arg = Convert.ChangeType(arg, ps[0].ParameterType, CultureInfo.InvariantCulture);
					args = new object[] { arg };
				}
				result = m.Invoke(mb, args);
			} catch (TargetInvocationException e) {
				Debug.LogError(e.InnerException);
			} catch (Exception e) {
				Debug.LogError("Failed to call function " + name + " of class " + mb.GetType().Name + ": " + e.Message);
			}
			return true;
		}

		internal static void SendMessage(GameObject go, string name, object arg, bool hasArg, bool require, bool convert)
		{
			bool received = false;
			if (go.activeInHierarchy)
				foreach (Component c in go.components.ToArray()) {
					MonoBehaviour mb = c as MonoBehaviour;
					object result;
					if (mb != null && !mb.isDestroyed && Call(mb, name, hasArg, arg, convert, out result)) {
						received = true;
						if (result is IEnumerator)
							StartCoroutine(mb, (IEnumerator)result);
					}
				}
			if (!received && require)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		// ---- coroutines and Invoke ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
				return null;
			if (!owner.gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		/// <summary>次の yield まで進める。入れ子の IEnumerator は子のコルーチンにして、その終わりを待つ。</summary>
		static void Advance(Coroutine c)
		{
			if (c.owner.isDestroyed || !c.owner.gameObject.activeInHierarchy) {
				Stop(c);
				return;
			}
			object y;
			try {
				if (!c.routine.MoveNext()) {
					Finish(c);
					return;
				}
				y = c.routine.Current;
			} catch (Exception e) {
				Debug.LogError(e);
				Finish(c);
				return;
			}
			c.wait = y;
			c.waitFrame = Time.frameCount;
			if (y is WaitForSeconds) {
				c.wakeTime = Time.time + ((WaitForSeconds)y).seconds;
			} else if (y is IEnumerator) {
				Coroutine child = new Coroutine { owner = c.owner, routine = (IEnumerator)y, waiter = c };
				c.wait = child;
				coroutines.Add(child);
				Advance(child);
			} else if (y is Coroutine) {
				((Coroutine)y).waiter = c;
			}
		}

		static bool Ready(Coroutine c)
		{
			if (c.wait is WaitForSeconds)
				return Time.time >= c.wakeTime;
			if (c.wait is WWW)
				return ((WWW)c.wait).isDone;
			if (c.wait is Coroutine)
				return ((Coroutine)c.wait).done;
			return Time.frameCount > c.waitFrame;
		}

		/// <summary>終わったコルーチンを待っていた親は、すぐに続きを進める。</summary>
		static void Finish(Coroutine c)
		{
			c.done = true;
			coroutines.Remove(c);
			Coroutine w = c.waiter;
			if (w != null && w.wait == c && !w.done && !w.stopped)
				Advance(w);
		}

		static void Stop(Coroutine c)
		{
			c.stopped = true;
			coroutines.Remove(c);
		}

		static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (ReferenceEquals(c.owner, mb))
					Stop(c);
		}

		sealed class Invocation
		{
			public MonoBehaviour mb;
			public string method;
			public float time;
		}

		internal static void Invoke(MonoBehaviour mb, string methodName, float time)
		{
			invokes.Add(new Invocation { mb = mb, method = methodName, time = Time.time + time });
		}
	}
}
