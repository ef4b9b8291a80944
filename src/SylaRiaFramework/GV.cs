/*
 * Tuning values held as strings in one static dictionary and read back typed.
 */
using System.Collections.Generic;

namespace SylaRiaFramework
{
	/// <summary>
	/// ゲームの調整値。"no_ad"(広告なし購入済み)は購入されるまでfalse。
	/// </summary>
	public static class GV
	{
		public static Dictionary<string, string> values = new Dictionary<string, string>{
			{"no_ad", "false"},
			{"auto_tap", "false"},
			{"exp_up", "1"},
			{"tap_up", "1"},
		};

		public static bool GetBool(string key){
			string value;
			// Only exact lowercase "true" is true; "True" or a missing key gives false.
			return values.TryGetValue(key, out value) && value == "true";
		}

		public static double GetDouble(string key){
			string value;
			double d = 0;
			// A missing key or unparsable text leaves d at 0.
			if(values.TryGetValue(key, out value)) double.TryParse(value, out d);
			return d;
		}
	}
}
