// Host example: plays Unity's part for the scripts. `Host [--servers] [FILE]` reads
// commands, one a line (`#` starts a comment), that build the scene, run frames, deliver taps
// and print what is shown; --servers starts the stand-in servers in this process first.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// Keeps the output writer, the assemblies searched for type names, the quit flag and the
/// failed-command count across every line it executes.
/// </summary>
public class HostExample
{
	/// <summary>
	/// Only fields declared on the type itself, public or not; Set walks BaseType by hand, so
	/// inherited fields are still found on the class that declares them.
	/// </summary>
	const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
	/// <summary>
	/// Invariant culture makes run durations, set values and shown coordinates use '.' as the
	/// decimal mark on every machine.
	/// </summary>
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

	readonly TextWriter output;
	/// <summary>
	/// FindType tries these in insertion order, so a type in an earlier assembly hides a same-named
	/// one later in the list.
	/// </summary>
	readonly List<Assembly> assemblies = new List<Assembly>();

	/// <summary>quit が届いた。</summary>
	public bool HasQuit { get; private set; }
	/// <summary>失敗したコマンドの数。</summary>
	public int Errors { get; private set; }

	public HostExample(TextWriter output)
	{
		this.output = output;
		// 型は Game, Plugins, UnityEngine の順に名前で探す。
		assemblies.Add(typeof(SMonoBehaviour<>).Assembly);
		assemblies.Add(typeof(AD_AdMob).Assembly);
		assemblies.Add(typeof(GameObject).Assembly);
	}

	/// <summary>Host [--servers] [FILE]: FILE か標準入力のコマンドを実行する。--servers は代役のサーバーもこのプロセスで動かす。</summary>
	public static int Main(string[] args)
	{
		string file = null;
		StubServers servers = null;
		// Every argument other than --servers is taken as the command file, so the last one wins.
		foreach (string a in args) {
			if (a != "--servers") {
				file = a;
				continue;
			}
			// Environment variables may set the server prefix and the data root; a missing or
			// empty prefix falls back to the built-in default.
			string prefix = Environment.GetEnvironmentVariable("SYLARIA_SERVER");
			string root = Environment.GetEnvironmentVariable("SYLARIA_DATA_ROOT");
			// Without a root variable, climbs from the executable's directory to the nearest
			// folder holding Game.csproj and uses its data subfolder; if there is none, the
			// relative path data is used.
			for (DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); root == null && d != null; d = d.Parent) {
				if (File.Exists(Path.Combine(d.FullName, "Game.csproj"))) root = Path.Combine(d.FullName, "data");
			}
			servers = StubServers.Start(string.IsNullOrEmpty(prefix) ? "http://127.0.0.1:8765/" : prefix, root ?? "data");
			DateTimeOffset start = DateTimeOffset.Now;
			// The start instant is captured once, so the server clock reads that instant plus the
			// engine's elapsed real time.
			servers.Clock = () => start.AddSeconds(Time.realtimeSinceStartup);	// ゲームと同じフレーム時間
		}
		HostExample host = new HostExample(Console.Out);
		// Commands come from the named file, otherwise from standard input, and every reply goes
		// to standard output.
		using (TextReader input = file != null ? File.OpenText(file) : Console.In) host.ExecuteAll(input);
		if (servers != null) servers.Stop();
		// The exit code is 1 if any command failed and 0 otherwise.
		return host.Errors == 0 ? 0 : 1;
	}

	public void ExecuteAll(TextReader input)
	{
		string line;
		while (!HasQuit && (line = input.ReadLine()) != null) Execute(line);
		// If the input ends without quit, one is issued so that Engine.Quit still runs before
		// returning.
		if (!HasQuit) Execute("quit");
	}

	public void Execute(string line)
	{
		// Blank lines, comment-only lines and any line after quit do nothing and are not counted
		// as errors.
		string rest = StripComment(line).Trim();
		if (rest.Length == 0 || HasQuit) return;
		string cmd = Next(ref rest);
		// A failing command is reported and counted, and the lines after it still run.
		try {
			switch (cmd) {
			case "level": Application.LoadLevel(Next(ref rest)); break;
			case "new": New(Next(ref rest), rest); break;
			case "set": Set(Next(ref rest), Next(ref rest), rest); break;
			// Everything after the method name is one argument, so it may contain spaces; with no
			// remainder the message is sent without an argument.
			case "send": Engine.Send(Find(Next(ref rest)), Next(ref rest), rest.Length == 0 ? null : Arg(rest)); break;
			case "run": Engine.Run(float.Parse(Next(ref rest), Inv)); break;
			case "pause": Engine.Pause(true); break;
			case "resume": Engine.Pause(false); break;
			// Without a path, every root object is printed.
			case "show": Show(rest.Length == 0 ? null : Next(ref rest)); break;
			case "quit": Engine.Quit(); HasQuit = true; break;
			default: throw new ArgumentException("unknown command " + cmd);
			}
		} catch (Exception e) {
			// Exceptions from reflected calls are unwrapped so the message is the game code's own.
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Errors++;
			output.WriteLine("error: " + line.Trim() + ": " + e.Message);
		}
	}

	// 行頭か空白の後の # から行末までを捨てる。
	static string StripComment(string line)
	{
		// Example: 'run 1 # wait' keeps 'run 1 ', while 'a#b' is unchanged because its # follows a
		// non-space.
		for (int i = 0; i < line.Length; i++) {
			if (line[i] == '#' && (i == 0 || char.IsWhiteSpace(line[i - 1]))) return line.Substring(0, i);
		}
		return line;
	}

	/// <summary>
	/// Splits off the first whitespace-delimited word and leaves rest trimmed: 'A OnTouch x' yields
	/// 'A' with rest 'OnTouch x'. An empty rest throws, which is how missing arguments are
	/// reported.
	/// </summary>
	static string Next(ref string rest)
	{
		rest = rest.TrimStart();
		if (rest.Length == 0) throw new ArgumentException("missing argument");
		int i = 0;
		while (i < rest.Length && !char.IsWhiteSpace(rest[i])) i++;
		string word = rest.Substring(0, i);
		rest = rest.Substring(i).TrimStart();
		return word;
	}

	static GameObject Find(string path)
	{
		GameObject go = Engine.Find(path);
		if (go == null) throw new ArgumentException("no object " + path);
		return go;
	}

	Type FindType(string name)
	{
		foreach (Assembly a in assemblies) {
			// A full type name is tried first, then the first type with that simple name, skipping
			// generic type definitions.
			Type t = a.GetType(name) ?? a.GetTypes().FirstOrDefault(x => x.Name == name && !x.IsGenericTypeDefinition);
			if (t != null) return t;
		}
		throw new ArgumentException("no type " + name);
	}

	// new PATH [TYPE…]: 無い親も作る。Resources/ の下はプレハブなので、根を非アクティブにしてレベルを越えて残す。
	void New(string path, string types)
	{
		string[] names = path.Split('/');
		GameObject go = null;
		// Walks each prefix of the path, so 'A/B/C' checks 'A', 'A/B' and 'A/B/C', and creates
		// only the missing objects, each under the one before it.
		for (int i = 0; i < names.Length; i++) {
			string sub = string.Join("/", names, 0, i + 1);
			GameObject found = Engine.Find(sub);
			if (found == null) {
				found = new GameObject(names[i]);
				if (go != null) {
					found.transform.SetParent(go.transform);
				} else if (names[i] == "Resources") {
					found.SetActive(false);
					UnityEngine.Object.DontDestroyOnLoad(found);
				}
			}
			go = found;
		}
		// A null separator splits on any whitespace; with no types, the command only makes sure
		// the path exists.
		foreach (string t in types.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)) {
			Type type = FindType(t);
			if (!typeof(Component).IsAssignableFrom(type)) throw new ArgumentException(t + " is not a component");
			go.AddComponent(type);
		}
	}

	// set PATH TYPE.MEMBER VALUE / set PATH tag T / set PATH active BOOL
	void Set(string path, string member, string value)
	{
		GameObject go = Find(path);
		if (member == "tag") { go.tag = value; return; }
		if (member == "active") { go.SetActive(bool.Parse(value)); return; }
		// Splits at the last dot so a namespaced type keeps its own dots; a missing or leading dot
		// is rejected.
		int dot = member.LastIndexOf('.');
		if (dot <= 0) throw new ArgumentException("expected TYPE.MEMBER: " + member);
		Type type = FindType(member.Substring(0, dot));
		string name = member.Substring(dot + 1);
		Component c = go.GetComponent(type);
		if (c == null) throw new ArgumentException(path + " has no " + type.Name);
		// A private field is set only when it is marked SerializeField.
		for (Type t = type; t != null; t = t.BaseType) {
			FieldInfo f = t.GetField(name, Fields);
			if (f != null && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))) {
				f.SetValue(c, Value(f.FieldType, value));
				return;
			}
		}
		// Properties are tried only after no qualifying field was found on the type or its bases.
		PropertyInfo p = type.GetProperty(name);
		if (p == null || !p.CanWrite) throw new ArgumentException("no field " + member);
		p.SetValue(c, Value(p.PropertyType, value), null);
	}

	/// <summary>
	/// Converts command text to the target type, recursing per element for arrays and
	/// List&lt;T&gt;. Example: int[] with '1, 2,3' gives {1,2,3}; empty text gives an empty
	/// collection; string elements keep their spaces.
	/// </summary>
	static object Value(Type type, string text)
	{
		if (type == typeof(string)) return text;
		bool list = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
		if (type.IsArray || list) {
			Type e = list ? type.GetGenericArguments()[0] : type.GetElementType();
			string[] items = text.Length == 0 ? new string[0] : text.Split(',');
			Array a = Array.CreateInstance(e, items.Length);
			for (int i = 0; i < items.Length; i++) a.SetValue(Value(e, e == typeof(string) ? items[i] : items[i].Trim()), i);
			// A list is filled from the finished array through its collection constructor.
			return list ? Activator.CreateInstance(type, a) : a;
		}
		// @PATH names a scene object: the GameObject itself, its Transform, or its component of
		// the target type.
		if (text.StartsWith("@")) {
			GameObject go = Find(text.Substring(1));
			if (type == typeof(GameObject) || type == typeof(UnityEngine.Object)) return go;
			if (type == typeof(Transform)) return go.transform;
			Component c = go.GetComponent(type);
			if (c == null) throw new ArgumentException(text.Substring(1) + " has no " + type.Name);
			return c;
		}
		// Enums parse by name or number and are case-sensitive; bools parse true or false in any
		// case.
		if (type.IsEnum) return Enum.Parse(type, text);
		if (type == typeof(bool)) return bool.Parse(text);
		// Other types go through Convert.ChangeType with invariant culture, so '0.5' becomes 0.5f
		// for a float field.
		return Convert.ChangeType(text, type, Inv);
	}

	// send の引数: @PATH はその物、ほかは文字のまま（Engine.Send が受け手の引数の型に直す）。
	static object Arg(string text)
	{
		return text.StartsWith("@") ? (object)Find(text.Substring(1)) : text;
	}

	// 一行に一つ、深さで字下げ: 名前、(inactive)、位置、文字、sprite=名前。
	void Show(string path)
	{
		if (path != null) {
			ShowTree(Find(path).transform, 0);
		} else {
			foreach (GameObject root in Engine.Roots) ShowTree(root.transform, 0);
		}
	}

	/// <summary>
	/// Example line at depth 1: '  Score (0.00, 1.50, 0.00) "12"'. Positions are world positions,
	/// TextMesh text wins over UI Text, and newlines print as \n so each object stays on one line.
	/// </summary>
	void ShowTree(Transform t, int depth)
	{
		GameObject go = t.gameObject;
		Vector3 p = t.position;
		StringBuilder sb = new StringBuilder();
		sb.Append(' ', depth * 2).Append(go.name);
		if (!go.activeSelf) sb.Append(" (inactive)");
		sb.AppendFormat(Inv, " ({0:F2}, {1:F2}, {2:F2})", p.x, p.y, p.z);
		TextMesh tm = go.GetComponent<TextMesh>();
		UnityEngine.UI.Text ui = go.GetComponent<UnityEngine.UI.Text>();
		string text = tm != null ? tm.text : ui != null ? ui.text : null;
		if (text != null) sb.Append(" \"").Append(text.Replace("\r", "").Replace("\n", "\\n")).Append('"');
		SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
		if (sr != null && sr.sprite != null) sb.Append(" sprite=").Append(sr.sprite.name);
		output.WriteLine(sb.ToString());
		// Children follow their parent, depth first in sibling order.
		foreach (Transform child in t) ShowTree(child, depth + 1);
	}
}
