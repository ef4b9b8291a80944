/*
 * The getter reads only this object's TextMesh; the setter writes it and every child TextMesh,
 * inactive ones included.
 */
using UnityEngine;

/// <summary>
/// 縁取り付きの文字。textは自分と子(縁取り)のTextMeshすべてに入る。
/// </summary>
public class TextOutLine : MonoBehaviour
{
	public string text {
		get { return GetComponent<TextMesh>().text; }
		set {
			foreach(var tm in GetComponentsInChildren<TextMesh>(true)){
				tm.text = value;
			}
		}
	}
}
