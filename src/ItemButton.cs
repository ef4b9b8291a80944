/*
 * Drives one tune-up item tile. It reads its row through DM.TableItemAt using the parent
 * container's name, tracks the item's status, and handles touch and purchase. Update moves status
 * forward as unlock conditions are met, writes each change back to DM.itemStatus, and shows the
 * Lock, Close and Annotation overlays to match. OnTouch builds a four-string popup whose last
 * entry selects the popup mode. OnBuy charges the cost, applies the effect by item type and asks
 * the grandparent TuneUpItem to lay out all buttons again. A purchase sets status to 0.
 */
using UnityEngine;
using System.Collections;


public class ItemButton : MonoBehaviour {
  private DataManager DM;



  private SpriteRenderer IconSR;
    private SpriteRenderer  sr;
    private SoundManager SM;
    private string  key;
    public bool   isUpdate;
    public string  title;
    public string  explain;
  public string  iconPath;
    public double costInit;
    public int      type;
    public int    status;
    public int       num;
  public GameObject  Icon;
  public GameObject  Lock;
  public GameObject Close;
  public GameObject Annotation;
  private GameObject       obj;

  /// <summary>
  /// Static, so the interstitial frequency counts purchases across every item tile, not per item.
  /// </summary>
  public static int total_cnt = 0;

    void Start () {
		key = transform.parent.gameObject.name;

	    DM = SMonoBehaviour<DataManager>.Instance;
	    SM = SMonoBehaviour<SoundManager>.Instance;
	    sr = GetComponent<SpriteRenderer>();

		IconSR = Icon.GetComponent<SpriteRenderer>();

		isUpdate = false;
		StartCoroutine( Init() );
    }

    IEnumerator Init () {
	  // LoadData needs the tables, so Init waits for the data manager's own initialization first.
	  yield return StartCoroutine( DM.Inited() );
	  LoadData();
	  isUpdate = true;
    }

    void Update () {
	  if( ! isUpdate ) return;
	  if( type == 1) {
			// Prerequisite rule used below: column 8 names another item. It counts as met when
			// that item's default status (column 2) is 0 or its saved status is 0. A type 1 item
			// moves from 3 to 2 once the prerequisite is met, then from 2 to 1 when DM.touch
			// reaches column 7.
			if ( (status == 3) && (DM.TableItemAt(key)[8] != string.Empty) ) {
				if( int.Parse(DM.TableItemAt(DM.TableItemAt(key)[8])[2]) == 0 || DM.itemStatus[ DM.TableItemAt(key)[8] ] == 0 ) {
					status = 2;
					DM.itemStatus[key] = 2;
					ChangeColor();
				}
			}
			if ( (status == 2) && DM.touch >= double.Parse(DM.TableItemAt(key)[7]) ) {
				status = 1;
				DM.itemStatus[key] = 1;
				ChangeColor();
			}
		}
	  // Types 2 and 6 unlock from 2 to 1 on the prerequisite alone, and they raise both this
	  // item's annotation mark and the global flag.
	  if( type == 2 || type == 6)
      if ( (status == 2) && (DM.TableItemAt(key)[8] != string.Empty) ) {
				if( int.Parse(DM.TableItemAt(DM.TableItemAt(key)[8])[2]) == 0 || DM.itemStatus[ DM.TableItemAt(key)[8] ] == 0 ) {
					status = 1;
					DM.itemStatus[key] = 1;
					ChangeColor();
					DM.itemAnnotation[key] = "true";
					Global.isAnnotation = true;
				}
			}

		if(type == 3) {
			// Type 3 keys carry a three-character suffix after their production key, so
			// "AutoProd0UP1" gives "AutoProd0". The item unlocks from 2 to 1 once that
			// production's count reaches column 7 and the prerequisite, if any, is met.
			if( (status == 2) && (DM.autoprodNum[key.Substring(0, key.Length-3)] >= int.Parse(DM.TableItemAt(key)[7]))  ) {
				if(DM.TableItemAt(key)[8] != string.Empty) {
				if( int.Parse(DM.TableItemAt(DM.TableItemAt(key)[8])[2]) == 0 || DM.itemStatus[ DM.TableItemAt(key)[8] ] == 0 ) {
				status = 1;
				DM.itemStatus[key] = 1;
				ChangeColor();
				}
				} else {
				status = 1;
				DM.itemStatus[key] = 1;
				ChangeColor();
				}
			}

			// Status 4 becomes 0 once the full key has a nonzero count, and 3 becomes 2 once the
			// base production has any count.
			if( (status == 4) && DM.autoprodNum[key] > 0 ) {
				status = 0;
				DM.itemStatus[key] = 0;
				ChangeColor();
			}

			if( (status == 3) && DM.autoprodNum[key.Substring(0, key.Length-3)] > 0 ) {
				status = 2;
				DM.itemStatus[key] = 2;
				ChangeColor();
			}
		}
		// Overlays follow status every frame: 2 shows Lock, 3 and 4 show Close, and 0 and 1 show
		// neither.
		if( status == 2 ) {
			Lock.SetActive(true);
			Close.SetActive(false);

		}
		else if(status == 3 || status == 4 ) {
			Lock.SetActive(false);
			Close.SetActive(true);
		} else {
			Lock.SetActive(false);
			Close.SetActive(false);
		}


		if (DM.itemAnnotation[key] == "true") {
			Annotation.SetActive(true);
		} else {
			Annotation.SetActive(false);
		}



    }

    private void LoadData () {
	  title       =         DM.TableItemAt(key)[5];
	  explain     =         DM.TableItemAt(key)[6];
	  costInit    = double.Parse(DM.TableItemAt(key)[3]);
	  type        =    int.Parse(DM.TableItemAt(key)[1]);
	  // A value of -1 in DM.itemStatus means no saved status, so the table default in column 2 is
	  // used.
	  status      = ( DM.itemStatus[key] == -1 )? int.Parse (DM.TableItemAt(key)[2]): DM.itemStatus[key];
	  iconPath    = Icon.GetComponent<SpriteSetting>().path;
	  ChangeColor();
	  num         =    DM.itemNum[key];

    }
    private void OnTouch () {
	  OnLongTouchEnd();
	  if( ! isUpdate ) return;
	  // Touches are ignored until explanation 15 has run; after that, until 16 has run, only
	  // AutoProd0UP1 responds.
	  if(! SMonoBehaviour<ExplainManager>.Instance.isExplained[15] || ( SMonoBehaviour<ExplainManager>.Instance.isExplained[15]&&!SMonoBehaviour<ExplainManager>.Instance.isExplained[16]&& key != "AutoProd0UP1") ) return;
	  if(status == 3 || status == 4)return;
	  LoadData();
	  string[] mes = new string[4];
	  switch(type) {
	  case 1 ://touchprod
		// Locked items hide the name and use mode "false", so the popup shows unlock conditions
		// instead of a buy prompt.
		if(status == 2) {
		  mes[0] = "?????";
		  mes[1] = string.Format( SMonoBehaviour<DataManager>.Instance.tableSomething["ItemUnlockTapText"][1]  , (costInit.ToString("N0")), DM.TableItemAt(key)[7] );
		  mes[2] = string.Empty;
		  mes[3] = "false";
		} else {
		  mes[0] =         title;
		  mes[1] = string.Format( SMonoBehaviour<DataManager>.Instance.tableSomething["ItemOpenText"][1] , costInit.ToString("N0"), explain );
		  mes[2] = string.Empty;
		  mes[3] = "buy";
		}
	    break;

	  case 2://weapon
		if(status == 2) {
		  mes[0] = "?????";
		  mes[1] = string.Format( SMonoBehaviour<DataManager>.Instance.tableSomething["ItemWeaponText"][1]  , (costInit.ToString("N0")), DM.TableItemAt(DM.TableItemAt(key)[8])[5] );
		  mes[2] = string.Empty;
		  mes[3] = "false";
		} else {
			 mes[0] =         title;
			 mes[1] = string.Format( SMonoBehaviour<DataManager>.Instance.tableSomething["ItemOpenText"][1] , costInit.ToString("N0"), explain );
			 mes[2] = string.Empty;
			 mes[3] = "buy";
		}
	    break;

	  case 3://auto
			if( SMonoBehaviour<ExplainManager>.Instance.isExplained[15] && !SMonoBehaviour<ExplainManager>.Instance.isExplained[16] ) {
				SMonoBehaviour<ExplainManager>.Instance.Explain(16);
			}
			if(status == 2) {
				mes[0] = "?????";
				mes[1] = string.Format( SMonoBehaviour<DataManager>.Instance.tableSomething["ItemUnlockAutoProdText"][1]  , (costInit.ToString("N0")), DM.TableItemAt(key)[9], DM.TableItemAt(key)[7] );
				mes[2] = string.Empty;
				mes[3] = "false";
			} else {
			mes[0] = title;
			mes[1] = string.Format( SMonoBehaviour<DataManager>.Instance.tableSomething["ItemOpenText"][1] , costInit.ToString("N0"), explain );
			mes[2] = string.Empty;
			mes[3] = "buy";
			}
		break;

	  case 4://money
	    break;
	  case 5://energyprod
	    mes[0] =         title;
	    mes[1] = string.Format( SMonoBehaviour<DataManager>.Instance.tableSomething["ItemOpenText"][1] , costInit.ToString("N0"), explain );
	    mes[2] = string.Empty;
	    mes[3] = "buy";
	    break;
	  case 6://stat
	    mes[0] =         title;
	    mes[1] = string.Format( SMonoBehaviour<DataManager>.Instance.tableSomething["ItemOpenText"][1] , costInit.ToString("N0"), explain );
	    mes[2] = string.Empty;
	    mes[3] = "buy";
	    break;
	  }
	  // Bought items replace any message set above with mode "open". A free item whose type is not
	  // 1 or 6 describes the production it grants instead, using the prod table row with the same
	  // key and the first |-separated part of its name; that row's cost replaces costInit for
	  // display.
	  if(status == 0) {
		if(costInit == 0 && type != 1 && type != 6) {
		  mes[0] =        DM.TableProdAt(key)[1].Split("|"[0])[0];
		  costInit =double.Parse(DM.TableProdAt(key)[3]);
		  mes[1] = string.Format( SMonoBehaviour<DataManager>.Instance.tableSomething["ItemPurchased"][2] , costInit.ToString("N0") , DM.TableProdAt(key)[2] );
		} else {
		  mes[0] =        title;
		  mes[1] = string.Format( SMonoBehaviour<DataManager>.Instance.tableSomething["ItemPurchased"][1] , costInit.ToString("N0") );
		}
		mes[2] = string.Empty;
		mes[3] = "open";
	  }

	  SMonoBehaviour<PopupInit>.Instance.OnPopupUpdate( mes, iconPath, gameObject, status );
	  
	  // Viewing the item clears its annotation mark and the global annotation flag.
	  if(DM.itemAnnotation[key] == "true") {
		Annotation.SetActive(false);
		DM.itemAnnotation[key] = "false";
		Global.isAnnotation = false;
	  }


    }

    private void ChangeColor() {
    // Any status other than 0 draws the icon as a black silhouette; 0 restores full color.
    if(status == 1 ||status == 2 ||status == 3 ||status == 4 ) {
      IconSR.color = new Color32(0, 0, 0, 255);
    } else {
      IconSR.color = new Color32(255, 255, 255, 255);
    }
    }

    private void OnLongTouch() {
	  sr.color = new Color(0.5f, 0.5f, 0.5f, 1f);
    }
    private void OnLongTouchEnd() {
	  sr.color = new Color32(255, 255, 255, 255);
    }

    private void OnBuy() {
	  if( ! isUpdate ) return;

	  // When explanation 16 has run but 17 has not, the popup closes and 17 starts; the purchase
	  // still continues below.
	  if ( SMonoBehaviour<ExplainManager>.Instance.isExplained[16] && !SMonoBehaviour<ExplainManager>.Instance.isExplained[17] ) {
		SMonoBehaviour<PopupInit>.Instance.OnClose(false);
		SMonoBehaviour<ExplainManager>.Instance.Explain(17);
	  }



	  if( status == 0 ) {
	    SMonoBehaviour<PopupInit>.Instance.OnClose(false);
		return;
	  }

	  // Affordability rounds production up and cost down. Prod 99.2 against cost 100.7 compares
	  // 100 with 100 and passes, and Floor(cost) = 100 is what gets subtracted.
	  if( System.Math.Ceiling(DM.Prod) < System.Math.Floor(costInit) ) {
		SMonoBehaviour<PopupInit>.Instance.OnShake();
		return;
	  }
	  total_cnt++;
	  int inter_freq = 0;
	  // A server value of 3 shows an ad on the 3rd, 6th and later multiples of purchases; 0 or
	  // unparsable text disables it.
	  int.TryParse(SylaRiaFramework.Server.GetBind("item_interstitial_cnt", 0), out inter_freq);
	  if( inter_freq != 0 && total_cnt % inter_freq == 0 )
		  AdManager.ins.ShowInterstitial("item_inter", null);
	  DM.SetSubProd(System.Math.Floor(costInit), false);
	  // The first purchase marks the achievement with the same key as unlocked, and
	  // Achievement.Update picks this up through its count.
	  if( DM.achievement.ContainsKey(key) ) {
		  if( DM.achievement[key] == 0 ) {
			  DM.achievement[key] = 1;
		  }
	  }else {
		  Debug.Log("このアイテムに対応するAchievementはないよ");
	  }
	  switch(type) {
	  case 1 ://touchprod
		DM.itemStatus[key] = 0;
		DM.itemNum[key] = 1;
		DM.TouchprodName = key;
		DM.touchLevel ++;
	    SMonoBehaviour<PopupInit>.Instance.OnClose(false);
	    break;
	  case 2 ://weapon
		DM.itemStatus[key] = 0;
		DM.itemNum[key] = 1;
		// A weapon item sets the limit of the weapon named by its key minus the last three
		// characters to column 4; WeaponButton reads that limit in place of its table default.
		DM.weaponLimit[key.Substring(0, key.Length-3)] = int.Parse(DM.TableItemAt(key)[4]);
	    SMonoBehaviour<PopupInit>.Instance.OnClose(false);
	    break;

	  case 3 ://auto
	    string prodKey = key.Substring(0, key.Length-3);
		DM.itemStatus[key] = 0;
		DM.itemNum[key] = 1;
		DM.autoprodStatus[prodKey] --;

		double dps = 0;
		double.TryParse(DM.TableItemAt(key)[4], out dps);
		Debug.Log(string.Format("key={0}, tableItem({0})[4]={1}, DPS={2}", key, DM.TableItemAt(key)[4], dps / DM.autoprodSpeed[prodKey]));
		// Multiplying by dps / speed sets the speed to dps: speed 2 and dps 5 give 2 * 2.5 = 5.
		DM.autoprodSpeed[prodKey] *= dps / DM.autoprodSpeed[prodKey];
		DM.ResetSpeed();

	    break;

	  // Type 4 can be bought repeatedly: the count rises and the popup is refreshed in place, and
	  // the close at the end is skipped for this type.
	  case 4:
		DM.itemNum[key] ++;
		LoadData();
		string [] mes = new string[4];
		mes[0] =        title;
		mes[1] = "必要コスト:" + costInit.ToString("N0") + "\n所持数:"+ num.ToString("G") + "\n"+explain;
		mes[2] = string.Empty;
		mes[3] = "buy";


		SMonoBehaviour<PopupInit>.Instance.OnPopupUpdate( mes, iconPath, gameObject, 0 );
	    break;

	  case 5://energy
	    DM.SetAddEnergy( float.Parse(DM.TableItemAt(key)[4]));
	    break;
	  case 6://stat
		DM.itemStatus[key] = 0;
	    SMonoBehaviour<PopupInit>.Instance.OnClose(false);
	    SMonoBehaviour<StoryManager>.Instance.ChangeStoryScene(int.Parse(DM.TableItemAt(key)[9]));

	    break;
	  }
	LoadData();
    SM.PlaySE(1);
	// Asks the TuneUpItem two levels up to run its layout pass again after the purchase.
	transform.parent.transform.parent.GetComponent<TuneUpItem>().PutItemButton();
	if(type != 4) SMonoBehaviour<PopupInit>.Instance.OnClose(false);

    }
  }
