// Stand-in for the MiniJSON plug-in (MiniJSON.Json): the work is handed to Newtonsoft.Json,
// and the results take MiniJSON's shapes: Dictionary<string,object>, List<object>, string,
// long (integers) or double, bool, null.
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiniJSON
{
	public static class Json
	{
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings {
			StringEscapeHandling = StringEscapeHandling.EscapeNonAscii,	// MiniJSON は ASCII 外を \uXXXX で書く
		};

		public static string Serialize(object obj)
		{
			return JsonConvert.SerializeObject(obj, settings);
		}

		/// <summary>壊れた JSON は MiniJSON と同じく null。</summary>
		public static object Deserialize(string json)
		{
			if (json == null)
				return null;
			try {
				using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None }) {
					return ToPlain(JToken.ReadFrom(reader));
				}
			} catch (JsonException) {
				return null;
			}
		}

		static object ToPlain(JToken t)
		{
			switch (t.Type) {
			case JTokenType.Object:
				var d = new Dictionary<string, object>();
				foreach (var p in (JObject)t)
					d[p.Key] = ToPlain(p.Value);
				return d;
			case JTokenType.Array:
				var l = new List<object>();
				foreach (var e in (JArray)t)
					l.Add(ToPlain(e));
				return l;
			case JTokenType.Integer:
				var v = ((JValue)t).Value;
				return v is BigInteger ? (object)(double)(BigInteger)v : System.Convert.ToInt64(v);
			case JTokenType.Float:
				return System.Convert.ToDouble(((JValue)t).Value);
			default:
				return ((JValue)t).Value;
			}
		}
	}
}
