/*
 * Init creates the key only once, as a random 32-hex-digit GUID string, and saves PlayerPrefs
 * immediately; an existing value is never replaced.
 */
using System;
using UnityEngine;

/// <summary>
/// セーブデータの改ざんチェックの状態。
/// KEYはこのインストール固有の秘密を持つPlayerPrefsのキーで、初回起動時に作る。
/// </summary>
public static class SaveDataCheckManager
{
	public const string KEY = "gp";
	public static bool oldData = false;	// 署名のない古い形式のセーブデータ
	public static bool error = false;	// 署名が合わないセーブデータ

	public static void Init(){
		if(!PlayerPrefs.HasKey(KEY)){
			PlayerPrefs.SetString(KEY, Guid.NewGuid().ToString("N"));
			PlayerPrefs.Save();
		}
	}
}
