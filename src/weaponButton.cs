/*
 * Runs one weapon tile: it shows the owned count and limit, opens a buy popup on touch, and on
 * purchase subtracts the current cost from production and saves the new count to DataManager. The
 * key comes from the parent object's name. Cost grows geometrically with the count owned. The
 * limit comes from DM.weaponLimit, falling back to the weapon table's column 5 while that value is
 * 0.
 */
using UnityEngine;
using System.Collections;

public class WeaponButton : MonoBehaviour {
    private DataManager DM;
    private SoundManager SM;
    private ExplainManager EM;
    private SpriteRenderer  SR;
  /// <summary>
  /// Static, so it is shared by all weapon tiles: until it is set, only WeaponAA responds to touch.
  /// It becomes true once explanation 10 or 11 has run, or after the first WeaponAA purchase.
  /// </summary>
  public static bool isFirstBuy = false;

    public string key;
    public string title;
    public string explain;
	public GameObject weapon;
	public GameObject[] weaponText;
  private string  iconPath;
    public double costInit;
    public double costUP;
    public int weaponStatus;
    public int weaponNum;
    public int weaponLimit;
  private bool isUpdate;
    private double cost;
  private string[] countTexts = new string[2];
  private TextMesh[] TM;
  private GameObject       obj;

    void Start () {
	      key = transform.parent.gameObject.name;
	  DM = SMonoBehaviour<DataManager>.Instance;
	  EM = SMonoBehaviour<ExplainManager>.Instance;
	  SM = SMonoBehaviour<SoundManager>.Instance;
	  SR = GetComponent<SpriteRenderer>();
	  StartCoroutine(Init());
	  TM = new TextMesh[2]{weaponText[0].GetComponent<TextMesh>(), weaponText[1].GetComponent<TextMesh>() };
    }

    void Update(){
	  if(!isUpdate) return;
	  // Count and limit are redrawn every frame from DataManager, so changes made elsewhere, such
	  // as a raised limit, show without a refresh.
	  countTexts[0] = "×" + DM.weaponNum[key].ToString("G") + "\n";
	  countTexts[1] = string.Format( SMonoBehaviour<DataManager>.Instance.tableSomething["WeaponNum"][1]  ,      ((DM.weaponLimit[key] == 0)? int.Parse(DM.TableWeaponAt(key)[5]) : DM.weaponLimit[key]   ).ToString("G")
		);
	  TM[0].text = countTexts[0];
	  TM[1].text = countTexts[1];

    }


    IEnumerator Init () {
	  yield return StartCoroutine( DM.Inited() );
	  iconPath = weapon.GetComponent<SpriteSetting>().path;


	  LoadData();
	  isUpdate = true;

	  if(EM.isExplained[10] || EM.isExplained[11]) isFirstBuy = true;
    }
    private void LoadData () {
	  title       =         DM.TableWeaponAt(key)[1];
	  explain     =         DM.TableWeaponAt(key)[2];
	  costInit    = double.Parse(DM.TableWeaponAt(key)[3]);
	  costUP      = double.Parse(DM.TableWeaponAt(key)[4]);
	  weaponStatus=    DM.weaponStatus[key];
	  weaponNum   =    DM.weaponNum[key];
	  weaponLimit =  ( DM.weaponLimit[key] == 0)? int.Parse(DM.TableWeaponAt(key)[5]) : DM.weaponLimit[key];
	  // Cost is costInit * costUP^owned, for example 100 * 1.15^2 = 132.25; the power is computed
	  // in float precision.
	  cost        = costInit * Mathf.Pow((float)costUP,weaponNum);

    }
    private void SaveData () {
	  DM.weaponStatus[key] = weaponStatus;
	  DM.weaponNum[key]    = weaponNum;
	  // Writing weaponLimit back stores the table default in DataManager when the saved limit was
	  // 0.
	  DM.weaponLimit[key]  = weaponLimit;
    }

    private void OnLongTouch() {
	  SR.color = new Color(0.5f, 0.5f, 0.5f, 1f);
    }
    private void OnLongTouchEnd() {
	  SR.color = new Color32(255, 255, 255, 255);
    }

    private void OnTouch () {
	  OnLongTouchEnd();
	  if(!isUpdate) return;
	  if(  !isFirstBuy && key != "WeaponAA") return;
	  // Touches are blocked after explanation 15 has run and until 17 has run.
	  if(  EM.isExplained[15] && !EM.isExplained[17] )return;
	  LoadData();

	string[] mes = new string[4]{
		title,
		string.Format(SMonoBehaviour<DataManager>.Instance.tableSomething["WeaponPopup"][1], cost.ToString("N0"), weaponNum.ToString("G") , weaponLimit.ToString("G") , explain),
		string.Empty,
		"buy"
	  };
	  SMonoBehaviour<PopupInit>.Instance.OnPopupUpdate(mes, iconPath, this.gameObject,0);
	 
	 if(key == "WeaponAA" && !isFirstBuy) EM.Explain(9);
    }

    private void OnBuy () {

	  if(!isUpdate) return;
	  string refuse = string.Empty;
	  // At the limit the popup only shakes, and nothing is charged.
	  if(weaponNum >= weaponLimit) {
		refuse = SMonoBehaviour<DataManager>.Instance.tableSomething["WeaponPopup"][2];
		  SMonoBehaviour<PopupInit>.Instance.OnShake();
		  return;

	  }

	  // Unlike ItemButton, this affordability check compares exact values without rounding.
	  if(DM.Prod >= cost) {
			DM.SetSubProd(cost,false);
			weaponNum ++;
			SaveData();
	  } else if(DM.Prod < cost ) {
	    SMonoBehaviour<PopupInit>.Instance.OnShake();
		return;

	  }

	LoadData();
	string[] mes = new string[4]{
		title,
		string.Format(SMonoBehaviour<DataManager>.Instance.tableSomething["WeaponPopup"][1], cost.ToString("N0"), weaponNum.ToString("G") , weaponLimit.ToString("G") , explain),
		refuse,
		"buy"
	  };

	  SM.PlaySE(1);
	  SMonoBehaviour<PopupInit>.Instance.OnPopupUpdate(mes, iconPath, this.gameObject,0);

	  // The first WeaponAA purchase closes the popup, starts explanation 10 and unlocks every
	  // other weapon tile.
	  if(key == "WeaponAA" && !isFirstBuy) {
	  SMonoBehaviour<PopupInit>.Instance.OnClose(false);
		EM.Explain(10);
	  isFirstBuy = true;

	  }
    }
  }
