/*
 * A plain holder with no behaviour: color starts transparent black, pos zero, strings and the
 * array null.
 */
using UnityEngine;

namespace SylaRiaFramework
{
	/// <summary>
	/// DamageTemplateに渡す浮かぶ文字の情報。
	/// </summary>
	public class TextData
	{
		public Color color;
		public Vector3 pos;
		public string mes;
		public string[] VeilScene;	// このシーンでは隠す
	}
}
