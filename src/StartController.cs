/*
 * Runs the start menu. Awake may sign in, then reads the player's social all-time leaderboard
 * score to raise the locally stored best score. Start creates a bottom banner once and shows it.
 * Buttons switch sound, show help or the leaderboard, and choose offline or online play.
 */
using UnityEngine;
using System.Collections;
using GoogleMobileAds.Api;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Events;

public class StartController : MonoBehaviour {

	public GameObject buttonPlayOnline;
	public GameObject buttonPlayOffline;
	public GameObject buttonSoundOff;
	public GameObject buttonSoundOn;
	public GameObject Instruction;

	void Awake () {
		// Sign-in runs only when this scene wakes within the first second of play, not on later
		// returns to it.
		if (Time.time < 1){
			MultiplayerManager.Instance.SignIn();
		}
		// st starts as "0", so a missing player score parses to 0. The stored Score is replaced
		// only when absent or lower.
		string st = "0";
		GooglePlayGames.PlayGamesPlatform.Instance.LoadScores(
			"YOUR_LEADERBOARD_ID",
			LeaderboardStart.PlayerCentered,
			1, LeaderboardCollection.Social,
			LeaderboardTimeSpan.AllTime, (data) => {
			if (data.PlayerScore != null) {
				st = data.PlayerScore.value.ToString();
			}
			int score = int.Parse(st);
			if (!PlayerPrefs.HasKey("Score") || score > PlayerPrefs.GetInt("Score")) {
				PlayerPrefs.SetInt("Score",score);
			}
		});
	}

	void Start () {
		if (!PlayerPrefs.HasKey("Score")) PlayerPrefs.SetInt("Score",0);
		// The banner lives in static Formation.banner, so it is created and loaded once, then only
		// shown again on later visits.
		if (Formation.banner == null) {
			Formation.banner = new BannerView ("YOUR_AD_UNIT_ID", AdSize.Banner, AdPosition.Bottom);
			AdRequest request = new AdRequest.Builder ().Build ();
			Formation.banner.LoadAd (request);
		}
		Formation.banner.Show();
	}

	void Update () {
		// Held Escape calls DoQuit on every frame.
		if (Input.GetKey (KeyCode.Escape)) {
			DoQuit ();
		}
	}
	
	public void DoPlayOffline(){
		StartCoroutine ("PlayOfflinePressed");
	}
	
	public void DoPlayOnline(){
		StartCoroutine ("PlayOnlinePressed");
	}

	public void DoShowHelp(){
		Instruction.SetActive(true);
	}

	public void DoShowLeaderboard(){
		if (GooglePlayGames.PlayGamesPlatform.Instance.localUser.authenticated) {
			Social.ShowLeaderboardUI();
		}
	}

	public void DoSoundOff(){
		AudioListener.pause = true;
		// Muting also turns off the vibration flag, and unmuting turns it back on.
		Formation.vibration = false;
		buttonSoundOff.SetActive(false);
		buttonSoundOn.SetActive(true);
	}
	
	public void DoSoundOn(){
		AudioListener.pause = false;
		Formation.vibration = true;
		buttonSoundOff.SetActive(true);
		buttonSoundOn.SetActive(false);
	}
	
	public void DoQuit(){
		// Calls moveTaskToBack on the current Android activity, which puts the app in the
		// background.
		using (AndroidJavaClass unityclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			AndroidJavaObject activity = unityclass.GetStatic<AndroidJavaObject>("currentActivity");      
			activity.Call<bool>("moveTaskToBack", true);  
		}
	}

	IEnumerator PlayOfflinePressed(){
		// Pulses the button to 105% for 0.07 s and then stores the offline mode (Network 0) that
		// SetFormation.DoBack checks.
		buttonPlayOffline.transform.localScale *= 1.05f;
		yield return new WaitForSeconds (0.07f);
		buttonPlayOffline.transform.localScale /= 1.05f;
		PlayerPrefs.SetInt ("Network", 0);
		Application.LoadLevel ("NumberOfPlayers");
	}
	
	IEnumerator PlayOnlinePressed(){
		// Same pulse; stores the online mode (Network 1) and then loads the Online scene.
		buttonPlayOnline.transform.localScale *= 1.05f;
		yield return new WaitForSeconds (0.07f);
		buttonPlayOnline.transform.localScale /= 1.05f;
		PlayerPrefs.SetInt ("Network", 1);
		Application.LoadLevel ("Online");
	}
}
