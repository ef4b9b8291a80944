/*
 * CheckPoint_Start counts launches in PlayerPrefs and, like CheckPoint_Tap, asks only when the
 * count equals one of the listed bind values. CheckPoint_Share asks directly when enabled. Ask
 * shows the shared OK dialog, using texts from the ReviewPopup row.
 */
using UnityEngine;
using SylaRiaFramework;

/// <summary>
/// レビューのお願いを出すタイミングの管理。バインドが挙げる起動回数(review_start_cnt)、
/// タップ数(review_tap_cnt)に届いたとき、シェア報酬の後(review_share が "1")にダイアログで頼み、
/// OKでストア(review_url)を開く。レビューが止められている(is_review_popup_disp が "0")か、
/// レビュー報酬を受け取った(PlayerPrefs "is_review"、ReviewBoost)後は頼まない。
/// </summary>
public class ReviewManager : SMonoBehaviour<ReviewManager>
{
	public static ReviewManager instance { get { return Instance; } }

	const string KEY_START_CNT = "review_start_cnt";	// 起動回数(PlayerPrefs)

	public void CheckPoint_Start(){
		int cnt = PlayerPrefs.GetInt(KEY_START_CNT) + 1;
		PlayerPrefs.SetInt(KEY_START_CNT, cnt);
		CheckPoint("review_start_cnt", cnt);
	}

	public void CheckPoint_Tap(double touch){
		CheckPoint("review_tap_cnt", touch);
	}

	public void CheckPoint_Share(){
		if(Server.GetBind("review_share") == "1") Ask();
	}

	/// <summary>
	/// ウォール(無料チップ)のボタンを出してよいか。ストアの審査中(is_store_review が "1")は出さない。
	/// </summary>
	public bool VisibleWallButton(){
		return Server.GetBind("is_store_review") != "1";
	}

	// countがkeyのバインド値("a|b|c")のどれかと同じなら頼む。
	void CheckPoint(string key, double count){
		double point;
		// Reads indexed parts until one is empty. Example: with binds '3|10|50', a launch count of
		// 10 asks and 11 doesn't.
		for(int i = 0; Server.GetBind(key, i) != string.Empty; i++){
			if(double.TryParse(Server.GetBind(key, i), out point) && point == count){
				Ask();
				return;
			}
		}
	}

	void Ask(){
		// Any stored is_review key blocks the request, whatever its value.
		if(Server.GetBind("is_review_popup_disp") == "0" || PlayerPrefs.HasKey("is_review")) return;
		string[] mes = SMonoBehaviour<DataManager>.Instance.tableSomething["ReviewPopup"];
		// mes[2] is the title and mes[3] the message; DialogManager only ever reports true.
		DialogManager.instance.ShowSubmitDialog(mes[2], mes[3], delegate(bool ok){
			if(ok) Application.OpenURL(Server.GetBind("review_url"));
		});
	}
}
