/*
 * A skip button that survives scene loads. A tap plays a sound, loads the Main scene and sets a
 * flag. The first Update that sees Main loaded then restarts the BGM, calls CreateDirectories for
 * ProdScene and ends the story.
 */
using UnityEngine;

public class SkipButton : MonoBehaviour {
	SpriteRenderer SR;
	SoundManager SM;
	private bool isTransMain;

	// Use this for initialization
	void Start () {
		SR = GetComponent<SpriteRenderer>();
		SM = SMonoBehaviour<SoundManager>.Instance;

		DontDestroyOnLoad(this.gameObject);
	}

	void Update () {
		if (isTransMain) {
			if (Application.loadedLevelName == "Main")
			{
				isTransMain = false;
				SMonoBehaviour<SoundManager>.Instance.PlayBGM(0);
				SMonoBehaviour<SceneCreator>.Instance.CreateDirectories("ProdScene", 0);
				SMonoBehaviour<StoryManager>.Instance.OnEndStory();
			}
		}
	}

	void OnTouch(){
		Debug.Log ("SkipButtonタッチしました");
		SMonoBehaviour<SoundManager>.Instance.PlaySE(0);
		Application.LoadLevel("Main");
		isTransMain = true;
	}

	void OnLongTouch(){
		SR.color = new Color(0.5f, 0.5f, 0.5f, 1f);
	}

	void OnLongTouchEnd(){
		SR.color = new Color(1f, 1f, 1f, 1f);
	}
}
