/*
 * Places one ItemButton prefab per item table entry, skipping "touchProd0", in a grid of four
 * columns with 110-unit cells starting at (30, 535). Init waits for the data manager and then runs
 * PutItemButton, which ItemButton.OnBuy also calls after each purchase. A button is created only
 * on the first pass for its key and kept in obj; later passes only reposition its children.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class TuneUpItem : MonoBehaviour {
    private DataManager DM;
    private ServerManager SM;


    public GameObject ItemButton;
    private Dictionary<string, GameObject> obj;


    void Start () {         DM = SMonoBehaviour<DataManager>.Instance;          SM = SMonoBehaviour<ServerManager>.Instance;          obj = new Dictionary<string, GameObject>();          StartCoroutine( Init() );    }
    IEnumerator Init () {
	  yield return StartCoroutine( DM.Inited() );
	  PutItemButton();


    }
    public void PutItemButton () {
	  float    putLeft = 30;
	  float     putTop = 535;
	  float putHeight = 110;
	  float   putWidth = 110;
	  float   putDepth =-10;
	  int    columnCount =  4;

	  int     putCount =  0;
      foreach (KeyValuePair<string, string[]> pair in DM.tableItem)
      {
		if (pair.Key == "touchProd0") continue;
	    int status = DM.itemStatus[pair.Key];
	    if(! obj.ContainsKey(pair.Key)) {
		  if (status == -1 )
		  status = int.Parse( DM.TableItemAt(pair.Key)[2] );
	      obj[pair.Key] = Instantiate(ItemButton) as GameObject;
	      obj[pair.Key].SetActive(true);
	      obj[pair.Key].transform.parent = transform;
	      // The container is named after the key, and ItemButton reads that name from its parent
	      // to find its table row.
	      obj[pair.Key].name = pair.Key;

	    }

	    // Only children named BG, Icon, Lock and Close are moved. BG sits at depth -10, the Icon
	    // at -11, and Lock and Close at -12; the three overlays sit 45 units into the cell.
	    // Example: putCount 5 gives column 1, row 1, so BG lands at (140, 645).
	    foreach( Transform trans in obj[pair.Key].transform ) {
          GameObject child = trans.gameObject;
		  if(child.name == "BG") {
		child.GetComponent<CommonSetting>().x = putLeft + putWidth * (putCount % columnCount);
		child.GetComponent<CommonSetting>().y = putTop  + putHeight * (putCount / columnCount);
		child.GetComponent<CommonSetting>().z = putDepth;

	      } else if(child.name == "Icon") {
		child.GetComponent<CommonSetting>().x = putLeft + putWidth * (putCount % columnCount) + 45;
		child.GetComponent<CommonSetting>().y = putTop  + putHeight * (putCount / columnCount) + 45;
		child.GetComponent<CommonSetting>().z = putDepth-1;
				string iconPath = "PurchaseScene/TuneUpItem/TuneUpItem/"+pair.Key+".png";
				child.GetComponent<SpriteSetting>().isDynamicSprite = true;
				child.GetComponent<SpriteSetting>().path = iconPath;

	      } else if(child.name == "Lock") {
		child.GetComponent<CommonSetting>().x = putLeft + putWidth * (putCount % columnCount) + 45;
		child.GetComponent<CommonSetting>().y = putTop  + putHeight * (putCount / columnCount) + 45;
		child.GetComponent<CommonSetting>().z = putDepth - 2;
	      }
	      else if(child.name == "Close") {
		child.GetComponent<CommonSetting>().x = putLeft + putWidth * (putCount % columnCount) + 45;
		child.GetComponent<CommonSetting>().y = putTop  + putHeight * (putCount / columnCount) + 45;
		child.GetComponent<CommonSetting>().z = putDepth - 2;
	      }
	    }
		putCount ++;
      }
    }

}
