/*
 * On Awake, reads which tutorial steps were already seen from Memorizer. Once DataManager is
 * ready, it resumes at the first unseen step unless that step is one the game triggers itself.
 * Explain marks a step as seen before showing it. The Next button then chains forward, passing
 * straight over steps without a text row, until it reaches a triggered step or the end.
 */
using UnityEngine;
using System.Collections;
using SylaRiaFramework;

/// <summary>
/// チュートリアルの説明。isExplainedは説明済みのステップ。
/// ステップnの文はtableSomethingの"Explain"+nの行。読んで閉じると次のステップへ進み、
/// スクリプトが出すステップ(2, 9, 10, 12, 16, 17)の前で止まる。
/// </summary>
public class ExplainManager : SMonoBehaviour<ExplainManager>, IRecieverMessage
{
	public bool[] isExplained = new bool[30];

	static readonly int[] triggered = {2, 9, 10, 12, 16, 17};

	GameObject view;
	TextMesh text;
	int showing = -1;

	void Awake(){
		if(Memorizer.list.Count == 0) Memorizer.Load();	// DataManagerより先に起きた時
		DontDestroyOnLoad(gameObject);	// ストーリーのレベルを越えて保つ。
		// DataManager.SaveSaveDataが書くキー。
		for(int i = 0; i < isExplained.Length; i++){
			isExplained[i] = Memorizer.GetString("Explained" + i) == "true";
		}
	}

	IEnumerator Start(){
		yield return StartCoroutine(SMonoBehaviour<DataManager>.Instance.Inited());
		// 最初のステップ、または途中で終わった続きを出す。
		for(int i = 0; i < isExplained.Length; i++){
			if(!isExplained[i]){
				// Example: with steps 0 and 1 seen, the loop stops at 2, which is triggered, so
				// nothing shows until the game calls Explain(2).
				if((i == 0 || isExplained[i - 1]) && System.Array.IndexOf(triggered, i) < 0) Explain(i);
				break;
			}
		}
	}

	public void Explain(int num){
		// Marking the step first means each step is shown at most once, even if Explain is called
		// again.
		if(num >= isExplained.Length || isExplained[num]) return;
		isExplained[num] = true;
		string[] row;
		if(!SMonoBehaviour<DataManager>.Instance.tableSomething.TryGetValue("Explain" + num, out row)){
			Next(num);	// 文のないステップはすぐ読み終わる。
			return;
		}
		if(view == null){
			view = new GameObject("Explain");
			view.transform.SetParent(transform);
			text = Util.AddText(view.transform, "Text", string.Empty);
			Util.AddButton(view.transform, "Next", "Next");
		}
		text.text = row[1];
		view.SetActive(true);
		showing = num;
	}

	public void OnRecieve(string callFuncName, GameObject sender, string param){
		view.SetActive(false);
		int num = showing;
		showing = -1;
		Next(num);
	}

	void Next(int num){
		// Example: closing step 8 stops the chain, because 9 is triggered.
		if(num + 1 < isExplained.Length && System.Array.IndexOf(triggered, num + 1) < 0) Explain(num + 1);
	}
}
