/*
 * Runs the story sequence. ChangeStoryScene loads the Story scene and records the story number;
 * Update starts the story once that scene is loaded; StartStory instantiates the background,
 * banner, story image, text, skip button and two filters as children. While the story runs, the
 * text's CommonSetting y falls by 1 per frame until it reaches topY, and OnSlide lets the player
 * move it between topY and bottomY. OnEndStory destroys each instance that StartStory made.
 */
using UnityEngine;

public class StoryManager : SMonoBehaviour<StoryManager> {

	public GameObject story;
	public GameObject Text;
	public GameObject skipButton;
	public GameObject BG;
	public GameObject Banner;
	public GameObject Filter0;
	public GameObject Filter1;

	private TextMesh TM;

	private bool isStart = false;
	private CommonSetting CS;

	private float topY = -600;
	private float bottomY = 1400;

	private bool isTransStory;
	private bool isStop;

	private GameObject st;
	private GameObject t;
	private GameObject bt;
	private GameObject bg;
	private GameObject bn;
	private GameObject filter0;
	private GameObject filter1;

	private int storyNum = 0;
	// Use this for initialization
	void Start () {
		DontDestroyOnLoad(this.gameObject);
	}
	
	// Update is called once per frame
	void Update () {
		// Nothing runs outside the Story scene, including the pending start check.
		if(Application.loadedLevelName != "Story")
			return;
		if(isStart && !isStop){
			// For example, a y starting at 0 reaches -600 after 600 frames and then stops; a y
			// above 1400 is never moved.
			if(CS.y > topY && CS.y <= bottomY){
				CS.y--;
			}
			if(CS.y <= topY){
				isStop = true;
			}
		}

		if (isTransStory) {
			if (Application.loadedLevelName == "Story") {
				isTransStory = false;
				StartStory(storyNum);
			}
		}
	}

	float nextY = 0;

	public void StartStory(int num){
		bg = Instantiate(BG) as GameObject;
		bg.transform.parent = this.transform;
		bg.SetActive(true);

		bn = Instantiate(Banner) as GameObject;
		bn.transform.parent = this.transform;
		bn.SetActive(true);

		st = Instantiate(story) as GameObject; //新しいゲームオブジェクトを生成しています
		st.transform.parent = this.transform;
		st.GetComponent<SpriteSetting> ().SetSprite ("StoryScene/story"+num+".png", true, false);
		st.SetActive(true);

		t = Instantiate(Text) as GameObject;
		t.transform.parent = this.transform;
		t.GetComponent<SpriteSetting> ().SetSprite ("StoryScene/text"+num+".png", true, false);
		t.SetActive(true);
		// Story 1 hides its bt_start child.
		if(num == 1)
		{
			t.transform.FindChild("bt_start").gameObject.SetActive(false);
		}
		CS = t.GetComponent<CommonSetting>();

		bt = Instantiate(skipButton) as GameObject;
		bt.transform.parent = this.transform;
		bt.SetActive(true);

		filter0 = Instantiate(Filter0) as GameObject;
		filter0.transform.parent = this.transform;
		filter0.SetActive(true);

		filter1 = Instantiate(Filter1) as GameObject;
		filter1.transform.parent = this.transform;
		filter1.SetActive(true);

		isStart = true;
		isStop = false;

		SMonoBehaviour<SoundManager>.Instance.PlayBGM(0);
	}

	public void OnEndStory(){
		isTransStory = false;
		Destroy(st);
		Destroy(t);
		Destroy(bt);
		Destroy(bg);
		Destroy(filter0);
		Destroy(filter1);
		Destroy(bn);
	}

	public void ChangeStoryScene(int num){
		Application.LoadLevel("Story");
		isTransStory = true;
		storyNum = num;
	}

	public void OnSlide(float dy){
		// A drag is applied only if the result stays within range; y -590 with dy 20 would give
		// -610, so it is refused.
		nextY = CS.y - dy;
		if(nextY >= topY && nextY <= bottomY)
			CS.y -= dy;
	}
}
