/*
 * Handles one achievement tile. Its key is the parent container's name, which Achievement sets to
 * the achievement key. Once data is loaded it reads title, explanation and type from
 * tableAchievement, and it opens a popup on touch. OnBuy either switches to a story scene for type
 * 4 entries or shares a message and image, with the image chosen by the popup's shareType.
 */
using UnityEngine;
using System.Collections;

public class AchievementButton : MonoBehaviour {
    private DataManager DM;
	private SoundManager SM;

    private string key;
    private string title;
    private string explain;
    public GameObject Icon;
  private string  iconPath;
    private bool isUpdate;
	private int type;
  private GameObject       obj;
    void Start () {
		SM = SMonoBehaviour<SoundManager>.Instance;
      key = transform.parent.gameObject.name;
	  DM = SMonoBehaviour<DataManager>.Instance;
	  // Achievement assigns Icon before activating this button, so the path is already set when
	  // Start reads it.
	  iconPath = Icon.GetComponent<SpriteSetting>().path;
	  StartCoroutine(Init());
    }
    IEnumerator Init () {
      while(!DM.isLoadedAll) yield return new WaitForSeconds(0.1f);
      title = DM.tableAchievement[key][1];
      explain = DM.tableAchievement[key][2];
	// int.Parse throws on a non-numeric type cell, which ends the coroutine before isUpdate is
	// set; touches are then ignored.
	type = int.Parse(DM.tableAchievement[key][3]);
      isUpdate = true;
    }

    private void OnLongTouch() {
      GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
    }
    private void OnLongTouchEnd() {
      GetComponent<SpriteRenderer>().color = new Color32(255, 255, 255, 255);
    }

    private void OnTouch () {
	  OnLongTouchEnd();
	  if(!isUpdate) return;
	  // Keys containing "story" get an "ok" popup instead of the "achievement" one; both show the
	  // same title and text.
	  if(!key.Contains("story")) {
	    string[] mes = new string[4]{string.Empty + title, string.Empty + explain, string.Empty, "achievement"};
	    SMonoBehaviour<PopupInit>.Instance.OnPopupUpdate(mes, iconPath, this.gameObject,0);
	  } else {
	    string[] mes = new string[4]{string.Empty + title, string.Empty + explain, string.Empty, "ok"};
	    SMonoBehaviour<PopupInit>.Instance.OnPopupUpdate(mes, iconPath, this.gameObject,0);
	  }
    }

    private void OnBuy () {
		//sns共有処理
		if(type == 4) {
			// Column 4 of the achievement row holds the story scene number; the popup closes
			// before the sound plays.
			SMonoBehaviour<StoryManager>.Instance.ChangeStoryScene(int.Parse(DM.tableAchievement[key][4]));
			SMonoBehaviour<PopupInit>.Instance.OnClose(false);
		  SM.PlaySE(1);	
		} else {
			SylaRiaFramework.App.isPostBoost = true;


			// The %prod% placeholder in the server's share text is replaced by DataManager's
			// sumprod, formatted by NumberUtility.FormatUnit.
			string text = SylaRiaFramework.Server.GetBind("share_text", 0).Replace("%prod%", NumberUtility.FormatUnit(SMonoBehaviour<DataManager>.Instance.sumprod, 2, false));
			string url = SylaRiaFramework.Server.GetBind("share_url", 0);
			if(SMonoBehaviour<PopupInit>.Instance.shareType == "screenshot")
				Intent.Share(text, url, Application.persistentDataPath + "/Img/src.png", SylaRiaFramework.Server.GetBind("facebook_url", 0) , "line://msg/image/" + Application.persistentDataPath + "/Img/src.png");
			else if(SMonoBehaviour<PopupInit>.Instance.shareType == "server")
				Intent.Share(text, url, Application.persistentDataPath + "/title.png", SylaRiaFramework.Server.GetBind("facebook_url", 0), "line://msg/image/" + Application.persistentDataPath + "/title.png");
			else if(SMonoBehaviour<PopupInit>.Instance.shareType == "achievement") {
				// For achievement shares a large variant is tried first ("X.png" becomes
				// "XL.png"); if no sprite loads from that path, the plain path is shared instead.
				string filePath = SMonoBehaviour<PopupInit>.Instance.path.Replace(".png", "L.png");
				Debug.Log(filePath);
				Sprite spr = SylaRiaFramework.Util.GetSprite(filePath, SylaRiaFramework.Util.center);
				if(spr != null)
					Intent.Share(text, url, Application.persistentDataPath + "/Img/" + filePath, SylaRiaFramework.Server.GetBind("facebook_url", 0) , "line://msg/image/" + Application.persistentDataPath + "/Img/" + filePath);
				else
					Intent.Share(text, url, Application.persistentDataPath + "/Img/" + SMonoBehaviour<PopupInit>.Instance.path, SylaRiaFramework.Server.GetBind("facebook_url", 0) , "line://msg/image/" + Application.persistentDataPath + "/Img/" + SMonoBehaviour<PopupInit>.Instance.path);
			}
		  SM.PlaySE(1);
		}
    }
    }
