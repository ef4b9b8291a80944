using UnityEngine;
using System;

/// <summary>
/// チュートリアルの説明。isExplainedは説明済みのステップ。
/// </summary>
public class ExplainManager : SMonoBehaviour<ExplainManager>
{
	public bool[] isExplained = new bool[30];

	public void Explain(int num){
		throw new NotImplementedException("ExplainManager.Explain: issue 5");
	}
}
