using UnityEngine;

public class AppSoundManager : MonoBehaviour {
	private static AppSoundManager manager;

	public AudioSource music;
	public AudioSource sfx;
	// One clip a type, in the order of Music.Type and Sfx.Type.
	public AudioClip[] musicClips;
	public AudioClip[] sfxClips;

	void Awake () {
		manager = this;
	}

	public static AppSoundManager Get () {
		return manager;
	}

	public void PlayMusic (Music.Type type) {
		music.clip = musicClips[(int)type];
		music.Play();
	}

	public void PlaySfx (Sfx.Type type) {
		sfx.clip = sfxClips[(int)type];
		sfx.Play();
	}
}
