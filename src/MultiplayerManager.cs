using UnityEngine;
using GooglePlayGames;

/// <summary>
/// Signs the player in to Play Games at launch. Made on first use and kept across scene loads.
/// </summary>
public class MultiplayerManager : MonoBehaviour {
	private static MultiplayerManager instance = null;
	public static MultiplayerManager Instance {
		get {
			if (instance == null) {
				GameObject manager = new GameObject ("MultiplayerManager");
				instance = manager.AddComponent<MultiplayerManager> ();
				DontDestroyOnLoad (manager);
			}
			return instance;
		}
	}

	public void SignIn(){
		PlayGamesPlatform.Activate ();
		PlayGamesPlatform.Instance.localUser.Authenticate ((bool success) => {});
	}
}
