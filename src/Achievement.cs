/*
 * Lays out one icon and one button per achievement whose value in DM.achievement is nonzero, in
 * four columns. A new section starts below the previous one whenever the type column of
 * tableAchievement changes to a new nonzero value. Init waits for all data to load, counts the
 * unlocked entries, sizes folder and calls PutOn once. After that, Update recounts every frame and
 * rebuilds only when the count changes. PutOn also places the login border and button below the
 * grid when the server bind "is_login_button" is "1".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Achievement : MonoBehaviour {
    private DataManager DM;


  private CommonSetting CS;
    private bool isUpdate;
	public GameObject button;
	public GameObject icon;
  /// <summary>
  /// One container per placed achievement, indexed in placement order; sized to every achievement
  /// so all of them fit once unlocked.
  /// </summary>
  private GameObject[] folder;
    public int    achieved;

  private GameObject LoginButton;
  private GameObject LoginBorder;

  /// <summary>
  /// Number of containers PutOn created on its last pass; a slot below this count is destroyed
  /// before it is recreated.
  /// </summary>
  private int oldPutCnt;
  private int oldType;

  void Start () {         DM = SMonoBehaviour<DataManager>.Instance;        CS = GetComponent<CommonSetting>();       StartCoroutine( Init() );   }
    IEnumerator Init () {
      while(!DM.isLoadedAll) yield return new WaitForSeconds(0.1f);
      int cnt = 0;
      foreach(KeyValuePair<string, int> pair in DM.achievement) {
	if( pair.Value == 0 ) continue;
	cnt ++;
      }
      isUpdate = true;
      achieved = cnt;
      folder = new GameObject[DM.achievement.Count];
      PutOn();
    }

    void Update(){
      if(!isUpdate) return;
      int cnt = 0;
      foreach(KeyValuePair<string, int> pair in DM.achievement) {
	if( pair.Value == 0 ) continue;
	cnt ++;
      }
      // Rebuilding only when the count changes keeps PutOn from recreating objects every frame; a
      // change in an entry's value that leaves the count the same does not trigger a rebuild.
      if(achieved != cnt) {
	achieved = cnt;
	PutOn();
      }
    }
    private void PutOn () {
	  float    putLeft = 30;
	  float    statY = CS.y;
	  float putDepth =-10;
	  int    columnCount =  4;
	  float putWidth = 110;
	  float  putHeight = 110;


	  int    putCount =  0;
	  int       cnt    = -1;
	  int    firstPut =  0;
	  int nowType = 0;
	  oldType = 0;
      foreach(KeyValuePair<string, int> pair in DM.achievement) {cnt ++;
	if( pair.Value == 0 ) continue;

	  if(oldPutCnt > putCount) {
	Destroy(folder[putCount]);
	  }
	  folder[putCount] = new GameObject();
	  folder[putCount].transform.parent = this.gameObject.transform;
	  folder[putCount].name = pair.Key;
	  if(!DM.tableAchievement.ContainsKey(pair.Key)) continue;
	  int.TryParse(DM.tableAchievement[pair.Key][3], out nowType);
	  // A nonzero type that differs from the current section opens a new section: statY moves past
	  // the rows of the previous section, plus one row of 110. Example: the previous section ended
	  // at firstPut 6, so (6-1)/4 = 1 and statY grows by 220; for the first section firstPut is 0,
	  // (0-1)/4 truncates to 0, and statY grows by 110.
	  if(nowType != oldType && nowType != 0) {
		 oldType = nowType;
	 statY += (firstPut-1)/columnCount*putHeight + 110;
	 firstPut = 1;
	  } else {
	 firstPut ++;
	  }
	  GameObject statIcon = Instantiate(icon) as GameObject;
	  statIcon.transform.parent = folder[putCount].transform;
	  statIcon.name = pair.Key;
	  // Cell index firstPut-1 maps to column i % 4 and row i / 4. For example, firstPut 6 gives
	  // column 1, row 1, so x = 30 + 110 + 45. The icon sits 45 units into the cell and one depth
	  // step from its button.
	  statIcon.GetComponent<CommonSetting>().x = putLeft + putWidth * ((firstPut-1)%columnCount) + 45;
	  statIcon.GetComponent<CommonSetting>().y = statY + putHeight * ((firstPut-1)/columnCount) + 45;
	  statIcon.GetComponent<CommonSetting>().z = putDepth-1;
	  string iconPath = "PurchaseScene/TuneUpItem/TuneUpItem/"+statIcon.name+".png";
	  // Type 0, which TryParse also yields for unparsable text, takes the icon from the enemy
	  // folder instead of the item folder.
	  if(nowType == 0) iconPath = "ProdScene/EnemyManager/"+statIcon.name+".png";
	  statIcon.GetComponent<SpriteSetting>().isDynamicSprite = true;
	  statIcon.GetComponent<SpriteSetting>().path = iconPath;
	  statIcon.SetActive(true);
	  GameObject statButton = Instantiate(button) as GameObject;
	  statButton.transform.parent = folder[putCount].transform;
	  statButton.name = "AchieveButton";
	  statButton.GetComponent<CommonSetting>().x = putLeft + putWidth * ((firstPut-1)%columnCount);
	  statButton.GetComponent<CommonSetting>().y = statY + putHeight * ((firstPut-1)/columnCount);
	  statButton.GetComponent<CommonSetting>().z = putDepth;
	  statButton.GetComponent<AchievementButton>().Icon = statIcon;
	  statButton.SetActive(true);
	  putCount ++;
      }
	  oldPutCnt = putCount;



  // The border and button are loaded once and reused on every rebuild; only their visibility and
  // position change.
  if(LoginBorder == null) {
	LoginBorder = Instantiate(Resources.Load("WebAPI/LoginBorder")) as GameObject;
	LoginBorder.transform.SetParent(transform);
  }
  if(LoginButton == null) {
    LoginButton = Instantiate(Resources.Load("WebAPI/LoginButton")) as GameObject;
    LoginButton.transform.SetParent(transform);
  }
  if(SylaRiaFramework.Server.GetBind("is_login_button", 0) == "1") {
	LoginBorder.SetActive(true);
	LoginBorder.GetComponent<CommonSetting>().x = 30;
	LoginBorder.GetComponent<CommonSetting>().y = statY + putHeight * ((firstPut-1)/columnCount) + 130;
	LoginBorder.GetComponent<CommonSetting>().z = putDepth;
    LoginButton.FindDeep("LoginButton").transform.localPosition = new Vector3(0, -(statY + putHeight * ((firstPut-5)/columnCount)), putDepth);
  } else {
    LoginBorder.SetActive(false);
  }
    }
}
