using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;

/// <summary>
/// Signs the player in to Play Games at launch and runs the online room: a quick match with one
/// rival when the Online scene loads, each side's fleet sent once the battle scene loads, then the
/// rival's shots handed to the battle's GameController. Made on first use and kept across scene
/// loads.
/// </summary>
public class MultiplayerManager : MonoBehaviour, RealTimeMultiplayerListener {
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

	void OnLevelWasLoaded (int level) {
		// Scene 2 is Online, scene 4 the battle.
		if (level == 2) {
			PlayGamesPlatform.Instance.RealTime.CreateQuickGame (1, 1, 0, this);
		} else if (level == 4 && PlayerPrefs.GetInt ("Network") == 1) {
			// A rival who left during placement has lost.
			if (Formation.disconnected)
				Battle ().MeWin ();
			else
				SendFleet ();
		}
	}

	/// <summary>
	/// "F", then the map row by row, each cell the ship size or 0, then pivot x, pivot y and rotation
	/// of ships 0..9, one digit each.
	/// </summary>
	private void SendFleet () {
		string mess = "F";
		for (int i=0; i<10; i++)
			for (int j=0; j<10; j++)
				mess += (Formation.map[i,j] > 0) ? Formation.map[i,j] : 0;
		for (int k=0; k<10; k++)
			mess += (int) Formation.pivot[k].x + "" + (int) Formation.pivot[k].y + Formation.rotation[k];
		PlayGamesPlatform.Instance.RealTime.SendMessageToAll (true, System.Text.Encoding.UTF8.GetBytes (mess));
	}

	private GameController Battle () {
		return (GameController) FindObjectOfType (typeof(GameController));
	}

	public void OnRoomConnected (bool success) {
		if (!success) {
			Application.LoadLevel ("StartScene");
			return;
		}
		Participant self = PlayGamesPlatform.Instance.RealTime.GetSelf ();
		foreach (Participant p in PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants ()) {
			if (p.ParticipantId != self.ParticipantId)
				Formation.opponent = p;
		}
		// Both sides compare the same two ids, so exactly one of them plays first.
		Formation.playFirst = string.CompareOrdinal (self.ParticipantId, Formation.opponent.ParticipantId) < 0;
		Formation.opponentLoad = false;
		Formation.disconnected = false;
		Formation.player2turn = false;
		Application.LoadLevel ("Classic");
	}

	public void OnParticipantLeft (Participant participant) {
		Formation.disconnected = true;
		if (Battle () != null)
			Battle ().MeWin ();
	}

	public void OnRealTimeMessageReceived (bool isReliable, string senderId, byte[] data) {
		string message = System.Text.Encoding.UTF8.GetString (data);
		if (message.StartsWith ("F") && message.Length == 131) {
			for (int i=0; i<10; i++)
				for (int j=0; j<10; j++)
					Formation.map2[i,j] = (int) char.GetNumericValue (message[1 + 10*i + j]);
			for (int k=0; k<10; k++) {
				Formation.pivot2[k] = new Vector2 ((float) char.GetNumericValue (message[101 + 3*k]), (float) char.GetNumericValue (message[102 + 3*k]));
				Formation.rotation2[k] = (int) char.GetNumericValue (message[103 + 3*k]);
			}
			Formation.opponentLoad = true;
		} else if (Battle () != null) {
			if (message.StartsWith ("H"))
				Battle ().YouHitMe (message);
			else if (message.StartsWith ("M"))
				Battle ().YouMissMe (message);
			else if (message == "T")
				Battle ().ForceTurn ();
		}
	}
}
