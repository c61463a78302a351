using UnityEngine;

/// <summary>
/// Player-count screen. One player plays the computer; two players share the device. Either choice
/// starts with player 1 placing and player 1 shooting first.
/// </summary>
public class NumberOfPlayersController : MonoBehaviour {

	void Update () {
		if (Input.GetKey (KeyCode.Escape)) {
			DoBack ();
		}
	}

	public void DoOnePlayer(){
		StartPlacing (1);
	}

	public void DoTwoPlayers(){
		StartPlacing (2);
	}

	public void DoBack(){
		Application.LoadLevel ("StartScene");
	}

	private void StartPlacing(int players){
		PlayerPrefs.SetInt ("NumberOfPlayers", players);
		Formation.player2turn = false;
		// An online match may have left playFirst false; offline the player shoots first.
		Formation.playFirst = true;
		Application.LoadLevel ("Classic");
	}
}
