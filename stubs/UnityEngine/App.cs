// Stand-in for the Unity engine (UnityEngine.dll): Application, Screen, PlayerPrefs (a file under
// persistentDataPath), SystemInfo and NetworkReachability.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		/// <summary>環境変数 SYLARIA_DATA、無ければ ~/.sylaria。無ければ作る。</summary>
		public static string persistentDataPath {
			get {
				string path = Environment.GetEnvironmentVariable("SYLARIA_DATA");
				if (string.IsNullOrEmpty(path)) {
					string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
					path = Path.Combine(string.IsNullOrEmpty(home) ? Path.GetTempPath() : home, ".sylaria");
				}
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string loadedLevelName { get { return Engine.levelName; } }

		/// <summary>DontDestroyOnLoad でないオブジェクトを破棄してレベル名を変える（フレームの中ならフレームの終わりに）。
		/// レベルの中身はホストが作る。</summary>
		public static void LoadLevel(string name) { Engine.LoadLevel(name); }

		/// <summary>
		/// Only logs; Unity opens the URL in the system browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

		/// <summary>
		/// Always reports a local network, unlike Unity, which reflects the device's current
		/// connection.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
	}

	public static class Screen
	{
		/// <summary>
		/// Only a stored flag here; in Unity setting it switches the window between fullscreen and
		/// windowed.
		/// </summary>
		public static bool fullScreen { get; set; }
	}

	/// <summary>persistentDataPath/PlayerPrefs.txt に一行ずつ「型 キー 値」（キーと値は URL エスケープ）で保存する。</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs;
		static string file;

		static Dictionary<string, object> Prefs {
			get {
				string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
				if (prefs != null && path == file)
					return prefs;
				file = path;
				prefs = new Dictionary<string, object>();
				if (File.Exists(path))
					foreach (string line in File.ReadAllLines(path)) {
						string[] f = line.Split('\t');
						if (f.Length != 3)
							continue;
						string value = Uri.UnescapeDataString(f[2]);
						prefs[Uri.UnescapeDataString(f[1])] = f[0] == "i" ? (object)int.Parse(value) : value;
					}
				return prefs;
			}
		}

		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }

		public static string GetString(string key, string defaultValue = "")
		{
			object v;
			return Prefs.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			object v;
			return Prefs.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		/// <summary>
		/// Each Set rewrites the whole file at once, while Unity keeps changes in memory until Save
		/// or application quit.
		/// </summary>
		public static void SetString(string key, string value) { Prefs[key] = value ?? string.Empty; Save(); }
		public static void SetInt(string key, int value) { Prefs[key] = value; Save(); }

		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> p in Prefs)
				sb.Append(p.Value is int ? "i" : "s").Append('\t').Append(Uri.EscapeDataString(p.Key))
					.Append('\t').Append(Uri.EscapeDataString(p.Value.ToString())).Append('\n');
			File.WriteAllText(file, sb.ToString());
		}

		internal static void Unload() { prefs = null; }
	}

	public static class SystemInfo
	{
		static string id;

		/// <summary>この機械の /etc/machine-id（無ければ機械名）の SHA-1。</summary>
		public static string deviceUniqueIdentifier {
			get {
				if (id == null) {
					string seed = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
					StringBuilder sb = new StringBuilder();
					using (SHA1 sha = SHA1.Create())
						foreach (byte b in sha.ComputeHash(Encoding.UTF8.GetBytes(seed)))
							sb.Append(b.ToString("x2"));
					id = sb.ToString();
				}
				return id;
			}
		}
	}
}
