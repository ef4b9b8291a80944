/*
 * Holds all save values in one static dictionary; Load replaces it from the file and Save writes
 * every pair back. Because the file alternates key and value lines, neither may contain a newline,
 * and a final key without a value is dropped on load. Load also creates SaveDataCheckManager's key
 * first.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// セーブデータの保管庫。キーと値を一行ずつ交互に並べ、Base64で署名して保存する。
/// </summary>
public static class Memorizer
{
	public static Dictionary<string, string> list = new Dictionary<string, string>();

	static string FilePath {
		get { return Application.persistentDataPath + "/save.dat"; }
	}

	public static void Load(){
		SaveDataCheckManager.Init();
		list = new Dictionary<string, string>();
		string[] lines = Base64.ReadAllText(FilePath).Split("\n"[0]);
		for(int i = 0; i + 1 < lines.Length; i += 2){
			list[lines[i]] = lines[i + 1];
		}
	}

	// isAsync: Unity版では非同期で書く。ここでは常にその場で書く。
	public static void Save(bool isAsync){
		StringBuilder sb = new StringBuilder();
		foreach(var item in list){
			if(sb.Length > 0) sb.Append("\n");
			sb.Append(item.Key).Append("\n").Append(item.Value);
		}
		Base64.WriteAllText(FilePath, sb.ToString());
	}

	public static bool HasKey(string key){
		return list.ContainsKey(key);
	}

	/// <summary>
	/// A missing key reads as an empty string rather than null.
	/// </summary>
	public static string GetString(string key){
		string value;
		return list.TryGetValue(key, out value) ? value : string.Empty;
	}

	public static void SetString(string key, string value){
		list[key] = value;
	}
}
