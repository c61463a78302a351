using UnityEngine;
using UnityEngine.UI;
using GooglePlayGames;

/// <summary>
/// End of a match. Result 1 and 2 are a win and a loss against the computer or the rival; 3 and 4
/// the winner of a hot-seat match.
/// </summary>
public class ResultController : MonoBehaviour {
	private static string[] results = {"", "You win", "You lose", "Player 1 wins", "Player 2 wins"};
	public Text text;

	void Start () {
		text.text = results [PlayerPrefs.GetInt ("Result")];
		// The interstitial GameController loaded at the battle's start.
		if (Formation.ads.IsLoaded ()) {
			Formation.ads.Show ();
		}
	}

	void Update () {
		if (Input.GetKey (KeyCode.Escape)) {
			DoHome ();
		}
	}

	public void DoHome(){
		// Leaves the realtime room before changing scene, as GameController.DoHome does.
		if (PlayerPrefs.GetInt ("Network") == 1)
			PlayGamesPlatform.Instance.RealTime.LeaveRoom ();
		Application.LoadLevel ("StartScene");
	}
}
