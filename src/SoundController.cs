/*
 * Keeps one persistent music player across scene loads. A later duplicate destroys itself in
 * Awake, and Update pauses the music in scene index 5 and resumes it in any other scene.
 */
using UnityEngine;

public class SoundController : MonoBehaviour {
	private static SoundController instance = null;
	public static SoundController Instance {
		get { return instance; } 
	}
	public AudioSource music;

	void Awake(){
		if (instance!=null && instance != this) {
			Destroy (this.gameObject);
			return;
		} else {
			instance = this;
		}
		DontDestroyOnLoad (this.gameObject);
	}

	void Update () {
		if (Application.loadedLevel == 5) {
			music.Pause ();
		} else if (!music.isPlaying) {
			music.Play ();
		}
	}
}
