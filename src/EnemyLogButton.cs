/*
 * Shows one slot of the data manager's enemy log, chosen by num. Each frame it refreshes the
 * slot's icon and a damage text scaled into units, and a tap opens a popup with the enemy's title
 * and explanation. Start assigns the child objects named Icon and LogMes and uses them at once, so
 * both children must exist.
 */
using UnityEngine;

public class EnemyLogButton : MonoBehaviour {
	private DataManager DM;
	private SpriteRenderer sr;
	private SpriteRenderer bgSR;
	private SoundManager SM;

	private TextMesh tm;

	private float damage;
	private string status;
	private string title;
	public string explain;

	public int num;

	string key = string.Empty;
	GameObject obj;

	// Use this for initialization
	void Start () {
		DM = SMonoBehaviour<DataManager>.Instance;
		SM = SMonoBehaviour<SoundManager>.Instance;

		foreach(Transform tra in transform){
			if(tra.gameObject.name == "Icon"){
				sr = tra.GetComponent<SpriteRenderer>();
			}
			if(tra.gameObject.name == "LogMes"){
				tm = tra.GetComponent<TextMesh>();
			}
		}

		sr.sprite = null;
		bgSR = GetComponent<SpriteRenderer>();
		tm.text = string.Empty;
	}
	
	// Update is called once per frame
	void Update () {
		// UpdateLog runs every frame; a false result, meaning an empty slot, only ends Update
		// early.
		if (!UpdateLog())
			return;
	}

	void OnLongTouch(){
		bgSR.color = new Color(0.5f, 0.5f, 0.5f, 1f);
	}

	void OnLongTouchEnd(){
		bgSR.color = new Color(1f, 1f, 1f, 1f);
	}

	/// <summary>
	/// A tap on an empty slot does nothing. Otherwise the popup text uses columns 2 and 3 of the
	/// enemy row, plus the second space-separated token of column 7 parsed as a number.
	/// </summary>
	void OnTouch(){
		OnLongTouchEnd();
		if(key == string.Empty)
			return;
		status = DM.enemyStatusLog[num];
		damage = DM.enemyDamageLog[num];
		Debug.Log(key);
		title = DM.TableEnemyAt(key)[2];
		explain = DM.TableEnemyAt(key)[3];

		string[] mes = { 
			title,
			string.Format(SMonoBehaviour<DataManager>.Instance.tableSomething["EnemyLogExplain"][1], explain, double.Parse(DM.TableEnemyAt(key)[7].Split(" "[0])[1])), 
			string.Empty, 
			"false"
		};

		string iconPath = "ProdScene/EnemyManager/" + key + ".png";

		SMonoBehaviour<PopupInit>.Instance.OnPopupUpdate(mes, iconPath, this.gameObject, 0);
	}

	public bool UpdateLog(){
		// The key is read again on every call, so the slot follows changes to the log.
		key = DM.enemyNameLog[num];

		if(key == string.Empty)
			return false;

		string iconPath = "ProdScene/EnemyManager/" + key + ".png";
		sr.sprite = SylaRiaFramework.Util.GetSprite(iconPath, SylaRiaFramework.Util.center);

		// Zero or negative values show the no-damage text instead of a number.
		if(DM.enemyDestroyLog[num] <= 0){
			tm.text = SMonoBehaviour<DataManager>.Instance.tableSomething["EnemyStatusNoDamage"][1];
		}
		else {
			double destroyed = DM.enemyDestroyLog[num];
			string unit = string.Empty;
			// Each step divides by 10000 and takes the next unit label, up to four steps. For
			// example, 123,456,789 becomes 12345.68 with Unit[1], then 1.23 with Unit[2], which N0
			// shows as 1.
			if(System.Math.Abs(destroyed) >= 10000){
				destroyed = destroyed / 10000;
				unit = SMonoBehaviour<DataManager>.Instance.tableSomething["Unit"][1];
				if(System.Math.Abs(destroyed) >= 10000){
					destroyed = destroyed / 10000;
					unit = SMonoBehaviour<DataManager>.Instance.tableSomething["Unit"][2];
					if(System.Math.Abs(destroyed) >= 10000){
						destroyed = destroyed / 10000;
						unit = SMonoBehaviour<DataManager>.Instance.tableSomething["Unit"][3];
						if(System.Math.Abs(destroyed) >= 10000){
							destroyed = destroyed / 10000;
							unit = SMonoBehaviour<DataManager>.Instance.tableSomething["Unit"][4];
						}
					}
				}
			}
			tm.text = string.Format(SMonoBehaviour<DataManager>.Instance.tableSomething["EnemyStatusDamage"][1], destroyed.ToString("N0"), unit);
		}

		return true;
	}
}
