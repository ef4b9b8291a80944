/*
 * Holds fixed server URLs and a static string table keyed by name. That table is read either whole
 * or as one '|'-separated field, with an empty string for anything absent.
 */
using System.Collections.Generic;

namespace SylaRiaFramework
{
	/// <summary>
	/// ゲームサーバーのURLと、サーバーから受け取ったバインド値。
	/// </summary>
	public static class Server
	{
		public const string APP_ROOT = "https://app.example/sylaria";
		public const string AMS_TIME = APP_ROOT + "/api/time.php";	// unix秒
		public const string AMS_TIMEFORMAT = APP_ROOT + "/api/time.php?format=1";	// yyyy/MM/dd HH:mm:ss
		public const string SAVE_DATA_PASS_PATH = "SylaRiaSaveData";	// セーブデータ署名のソルト

		// ServerManagerが起動時にセットする。
		public static Dictionary<string, string> binds = new Dictionary<string, string>();

		/// <summary>
		/// keyのバインド値。なければstring.Empty。
		/// </summary>
		public static string GetBind(string key){
			string value;
			return binds.TryGetValue(key, out value) ? value : string.Empty;
		}

		/// <summary>
		/// keyのバインド値を'|'で区切ったindex番目。なければstring.Empty。
		/// </summary>
		public static string GetBind(string key, int index){
			// "a|b|c" with index 1 gives "b" and with index 3 gives empty; a missing key splits ""
			// into one empty field; a negative index throws.
			string[] values = GetBind(key).Split('|');
			return index < values.Length ? values[index] : string.Empty;
		}
	}
}
