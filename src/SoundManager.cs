/*
 * Adds two audio sources to its persistent object: one for overlapping one-shot effects and a
 * looping one for music. PlayBGM replaces the current track and restarts playback, and each call
 * loads its clip by number from Resources.
 */
using UnityEngine;

/// <summary>
/// 効果音とBGM。Resources/Sound/SE{n}, Sound/BGM{n}を鳴らす。
/// </summary>
public class SoundManager : SMonoBehaviour<SoundManager>
{
	AudioSource se;
	AudioSource bgm;

	void Awake(){
		DontDestroyOnLoad(gameObject);
		se = gameObject.AddComponent<AudioSource>();
		bgm = gameObject.AddComponent<AudioSource>();
		bgm.loop = true;
	}

	public void PlaySE(int num){
		se.PlayOneShot(Resources.Load<AudioClip>("Sound/SE" + num));
	}

	public void PlayBGM(int num){
		bgm.clip = Resources.Load<AudioClip>("Sound/BGM" + num);
		bgm.Play();
	}
}
