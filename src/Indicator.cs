/*
 * Keeps one persistent instance that shows a looping loading animation over a background while
 * isUse is true and hides both otherwise, enabling the background's 2D collider only while it
 * shows.
 */
using UnityEngine;
using System.Collections.Generic;

public class Indicator : MonoBehaviour {

	Dictionary<string,GameObject>   obj;			//	ObjList

	//	１フレームあたり１表示(２重生成しない)
	public static Indicator instance;
    Sprite[] sprites;
    SpriteRenderer sr;
    int loopCnt = 8;
    float timer = 0f;
    int animeCnt = 0;
    public bool isUse;
    
	void Awake()
	{
		if(instance != null)
		{
			Destroy(gameObject);
            return;	
		}

		instance = this;	
		DontDestroyOnLoad(gameObject);	//ゲーム起動中破棄されないように
		isUse = false;
    }

	/// <summary>
	/// Maps child objects by name, so children named Indicator and IndicatorBG must exist. Eight
	/// frames are loaded; the extra slot in sprites stays null and is never shown, because animeCnt
	/// wraps at loopCnt.
	/// </summary>
	void Init()
	{
		obj = new Dictionary<string,GameObject>();
		foreach(Transform child in transform){
			obj.Add(child.gameObject.name,child.gameObject);
		}
        sr = obj["Indicator"].GetComponent<SpriteRenderer>();
        sprites = new Sprite[loopCnt+1];
        for(int i = 0;i < loopCnt;i++){
            sprites[i] = Resources.Load<Sprite>("Image/Indicator/img" + (i + 1));
        }
        animeCnt = 0;
		isUse = false;
	}

    void Update()
    {
		if(isUse == false){
			if(obj == null){
				Init();
			}
			obj["Indicator"].GetComponent<Renderer>().enabled = false;
			obj["IndicatorBG"].GetComponent<Renderer>().enabled = false;
			obj["IndicatorBG"].GetComponent<Collider2D>().enabled = false;
			return;
		}
		if(obj == null){
			Init();
		}
		obj["Indicator"].GetComponent<Renderer>().enabled = true;
		obj["IndicatorBG"].GetComponent<Renderer>().enabled = true;
		obj["IndicatorBG"].GetComponent<Collider2D>().enabled = true;
        timer += Time.deltaTime;
        // Frames advance every 0.1 seconds, so one cycle of eight frames takes about 0.8 seconds;
        // resetting timer to zero drops any leftover time.
        if(timer < 0.1f){return;}
        sr.sprite = sprites[animeCnt];
        animeCnt++;
        if(animeCnt >= loopCnt){animeCnt = 0;}
        timer = 0f;
    }
}
