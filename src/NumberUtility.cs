/*
 * FromValues writes a comma after every item inside brackets. The TryValues overloads read that
 * form back through one generic parser, returning false with an empty array when the brackets are
 * wrong or any cell fails to parse. FormatUnit divides by 10000 until the value drops below 10000
 * or the largest unit is reached.
 */
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// セーブデータの配列表記"[a,b,]"と、数値の単位付き表記。
/// </summary>
public static class NumberUtility
{
	static readonly string[] units = new string[]{ string.Empty, "万", "億", "兆", "京" };

	public static string FromValues<T>(T[] values){
		StringBuilder sb = new StringBuilder("[");
		foreach(T v in values){
			sb.Append(v).Append(",");
		}
		return sb.Append("]").ToString();
	}

	public static bool TryValues(string s, out string[] values){
		return TryValues(s, out values, delegate(string v, out string r){ r = v; return true; });
	}
	public static bool TryValues(string s, out int[] values){
		return TryValues(s, out values, int.TryParse);
	}
	public static bool TryValues(string s, out float[] values){
		return TryValues(s, out values, float.TryParse);
	}
	public static bool TryValues(string s, out double[] values){
		return TryValues(s, out values, double.TryParse);
	}

	delegate bool Parser<T>(string s, out T value);

	static bool TryValues<T>(string s, out T[] values, Parser<T> parse){
		values = new T[0];
		// An array written as '[]' does not end with ',]', so reading it returns false.
		if(s == null || !s.StartsWith("[") || !s.EndsWith(",]")) return false;
		// Example: '[1,2,]' drops the leading '[' and the final ',]', leaving '1,2' and the cells
		// '1' and '2'.
		string[] cells = s.Substring(1, s.Length - 3).Split(',');
		T[] result = new T[cells.Length];
		for(int i = 0; i < cells.Length; i++){
			// The numeric overloads use the current culture's TryParse.
			if(!parse(cells[i], out result[i])) return false;
		}
		values = result;
		return true;
	}

	/// <summary>
	/// '1'と'0'の一文字ずつをフラグにする。"1011"も"[1,0,]"も読める。
	/// </summary>
	public static bool[] ToBools(string s){
		List<bool> flags = new List<bool>();
		foreach(char c in s){
			if(c == '1') flags.Add(true);
			if(c == '0') flags.Add(false);
		}
		return flags.ToArray();
	}

	/// <summary>
	/// 1万ごとに単位を付ける。decimalsは小数の桁数、isZeroPaddingがfalseなら末尾の0を省く。
	/// 例: FormatUnit(123456, 2, false) = "12.35万"
	/// </summary>
	public static string FormatUnit(double value, int decimals, bool isZeroPadding){
		int unitIndex = 0;
		// Example: 123456 becomes 12.3456 with unit index 1; values beyond the last unit keep that
		// unit and stay large.
		while(Math.Abs(value) >= 10000 && unitIndex < units.Length - 1){
			value /= 10000;
			unitIndex++;
		}
		// With decimals 2 and no padding the format is '0.##', so 12.0 prints as '12'; with
		// padding it is '0.00', giving '12.00'.
		string format = "0." + new string(isZeroPadding ? '0' : '#', decimals);
		return value.ToString(format) + units[unitIndex];
	}
}
