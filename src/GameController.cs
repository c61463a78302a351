/*
 * Runs one sea-battle match on two 10x10 grids: the local fleet on xy/boat/open/lives and the
 * opposing fleet on xy2/boat2/open2/lives2, with cell contents read from the shared Formation.map
 * and Formation.map2 arrays. Start places both fleets with FillMap/FillMap2: the rival fleet comes
 * from the formation data for local two-player games, from Random2 against the computer, or from
 * the Init coroutine once a networked opponent's layout has arrived. Update turns clicks into
 * shots, AutoPlay fires the computer's shots, and YouHitMe, YouMissMe and ForceTurn apply shots
 * and timeouts reported by the network peer. Every shot marks a cell in open or open2, a sunk ship
 * reveals its one-cell margin through Exterminate or Exterminate2, and Turn hands play over. When
 * a fleet reaches zero ships, a "Result" code is stored in PlayerPrefs and LoadResult fades to the
 * result scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using GooglePlayGames;
using GoogleMobileAds.Api;
using System.Collections.Generic;
using System;

public class GameController: MonoBehaviour{
	/// <summary>
	/// dieCross marks a hit, miss marks a miss, hittrue marks margin cells revealed around a sunk
	/// ship, and turnSign is turned 180 degrees on every change of turn.
	/// </summary>
	public GameObject dieCross, miss, hittrue, turnSign;
	/// <summary>
	/// Ship objects indexed by ship number k; the index fixes the size everywhere in this class:
	/// 0-3 are size 1, 4-6 size 2, 7-8 size 3, and 9 size 4.
	/// </summary>
	public GameObject[] boat = new GameObject[10];
	public GameObject[] boat2 = new GameObject[10];
	/// <summary>
	/// Eleven grid-line markers per board: marker n is the left edge of column n and the top edge
	/// of row n, so a cell centre is the midpoint of markers n and n+1 on each axis.
	/// </summary>
	public GameObject[] xy = new GameObject[11];
	public GameObject[] xy2 = new GameObject[11];
	public Text time, turnText;
	public Image black;

	/// <summary>
	/// Cells already shot, indexed [row, column]; a cell marked here can no longer be chosen by a
	/// click or by AutoPlay.
	/// </summary>
	public bool[,] open = new bool[10,10];
	public bool[,] open2 = new bool[10,10];
	/// <summary>
	/// Remaining unhit cells per ship, starting at the ship's size; when one reaches zero the ship
	/// is sunk.
	/// </summary>
	public static int[] lives = new int[10];
	public static int[] lives2 = new int[10];
	/// <summary>
	/// alive and alive2 count unsunk ships per fleet; lastHit_i/lastHit_j, totalHit and lyingHit
	/// hold AutoPlay's memory of the ship it is currently chasing.
	/// </summary>
	private int alive, alive2, lastHit_i, lastHit_j, totalHit, lyingHit;
	/// <summary>
	/// In local two-player games this tells which player is shooting: 1 fires at map 2, and 2 fires
	/// at map 1.
	/// </summary>
	private int playerId;
	private bool playerTurn, autoWaiting, initDone;
	/// <summary>
	/// Seconds left in a networked turn; -1 means no countdown is running.
	/// </summary>
	private float timeCount;
	
	/// <summary>
	/// Sets the shared counters and turn label, builds both fleets, then clears the shot grids and
	/// sets up the first turn.
	/// </summary>
	void Start() {
		StartCoroutine("StartGame");

		Formation.ads = CreateAndLoadInterstitial();
		alive = 10;
		alive2 = 10;
		totalHit = 0;
		lyingHit = 0;
		playerId = 1;
		timeCount = -1;
		time.text = string.Empty;
		if (PlayerPrefs.GetInt("Network") == 1) {
			turnText.text = string.Empty;
		}
		else {
			if (PlayerPrefs.GetInt("NumberOfPlayers") == 1) {
				turnText.text = "Your turn";
			}
			else {
				turnText.text = "Player 1 turn";
			}
		}
		
		// Init map 1
		for (int k = 0; k<10; k++) {
			// The if-chain maps ship index to size, e.g. k=5 gives t=2 and k=8 gives t=3, matching
			// the index ranges of the boat arrays.
			int r, t, i, j;
			r = Formation.rotation[k];
			if (k<4)
				t = 1;
			else {
				if (k<7)
					t = 2;
				else {
					if (k<9)
						t = 3;
					else
						t = 4;
				}
			}
			i = (int) Formation.pivot[k].x;
			j = (int) Formation.pivot[k].y;
			FillMap(i,j,r,t,k);
			lives[k] = t;
			lives2[k] = t;
		}

		// A networked rival's layout may not have arrived yet, so map 2 is filled later by Init;
		// against the computer Random2 generates it.
		if (PlayerPrefs.GetInt("Network") == 1) {
			StartCoroutine("Init");
		}
		else if (PlayerPrefs.GetInt("NumberOfPlayers") == 2) {
			for (int k = 0; k<10; k++) {
				int r, t, i, j;
				r = Formation.rotation2[k];
				if (k<4)
					t = 1;
				else {
					if (k<7)
						t = 2;
					else {
						if (k<9)
							t = 3;
						else
							t = 4;
					}
				}
				i = (int) Formation.pivot2[k].x;
				j = (int) Formation.pivot2[k].y;
				FillMap2(i,j,r,t,k);
			}
		}
		else {
			Random2();
		}
		
		for (int i = 0; i<10; i++) {
			for (int j = 0; j<10; j++) {
				open[i,j] = false;
				open2[i,j] = false;
			}	
		}
		// turnSign starts pointing at the local player; rotating it here makes it point at the
		// rival when the rival moves first.
		playerTurn = Formation.playFirst;
		if (playerTurn == false) {
			turnSign.transform.Rotate(0,0,180);
		}
		autoWaiting = false;
	}

	/// <summary>
	/// Waits frame by frame until Formation.opponentLoad is set, then places the rival fleet and
	/// starts the first countdown; Update ignores input until initDone is true.
	/// </summary>
	IEnumerator Init() {
		initDone = false;
		while (Formation.opponentLoad == false) {
			yield return null;
		}	
		// Init map 2
		for (int k = 0; k<10; k++) {
			int r, t, i,j;
			r = Formation.rotation2[k];
			if (k<4)
				t = 1;
			else {
				if (k<7)
					t = 2;
				else {
					if (k<9)
						t = 3;
					else
						t = 4;
				}
			}	
			i = (int) Formation.pivot2[k].x;
			j = (int) Formation.pivot2[k].y;
			FillMap2(i,j,r,t,k);
		}

		// 10.5 seconds lets the display, which truncates to an int, begin at "10" instead of
		// dropping to "9" straight away.
		timeCount = 10.5f;
		if (playerTurn) {
			turnText.text = "Your turn";
		}
		else {
			turnText.text = "Rival's turn";
		}
		initDone = true;
	}

	/// <summary>
	/// Each frame this hides the banner, runs the network turn timer, handles a click by the side
	/// whose turn it is, and starts a computer turn when one is due.
	/// </summary>
	void Update() {
		if (Formation.banner != null) {
			Formation.banner.Hide();
		}
		if (PlayerPrefs.GetInt("Network") == 1 && initDone == false)
			return;

		if (PlayerPrefs.GetInt("Network") == 1 && playerTurn) {
			// When the countdown drops below zero, the turn is given up and a "T" message is sent
			// to the peer. Turn clears playerTurn, so this branch runs only once; the window above
			// -0.5 keeps the -1 idle value from triggering it.
			if (timeCount >= 0) {
				timeCount -= Time.deltaTime;
				time.text = ((int)timeCount).ToString();
			}
			else if (timeCount > -0.5){
				Turn();
				byte[] mess = System.Text.Encoding.UTF8.GetBytes("T");
				bool reliable = true;	
				PlayGamesPlatform.Instance.RealTime.SendMessageToAll (reliable,mess);
			}
		}
		if (Input.GetMouseButtonDown(0) && playerTurn) {
			Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			// A zero-length ray cast at the click point only finds the collider lying under the
			// cursor, which is the clicked ship, if any.
			RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
			if (playerId == 1) {	// player play throuth enemy's map
				int i,j;
				float x, y;
				// Finds the column whose left marker is at or left of the click and whose right
				// marker is past it; i ends at 10 when the click is outside the grid. Rows work
				// the same way with y falling downward.
				for (i = 0; i<10; i++) {
					if (xy2[i].transform.position.x <= mousePos.x && xy2[i+1].transform.position.x > mousePos.x)
						break;
				}
				for (j = 0; j<10; j++) {
					if (xy2[j].transform.position.y >= mousePos.y && xy2[j+1].transform.position.y < mousePos.y)
						break;
				}
				// The grids are indexed [row, column], so column i and row j are read as [j, i].
				if ( i < 10 && j <10 && open2[j,i] == false) {
					x = 0.5f*xy2[i].transform.position.x + 0.5f*xy2[i+1].transform.position.x;
					y = 0.5f*xy2[j].transform.position.y + 0.5f*xy2[j+1].transform.position.y;
					// A hit needs both a collider under the cursor and a ship value in map2; when
					// there is a ship value but no collider, neither branch runs and the click
					// does nothing.
					if (hit.collider != null && Formation.map2[j,i] > 0) {
						Instantiate(dieCross, new Vector3(x,y,0), Quaternion.identity);
						open2[j,i] = true;

						// The ship index is read from the collider's tag, so each ship collider's
						// tag must be its index as a number.
						int k = int.Parse(hit.collider.tag);
						lives2[k]--;
						if (lives2[k] == 0) {
							Exterminate2(k);
						}

						if (PlayerPrefs.GetInt("Network") == 1) {
							// Column, row and ship index are each single digits, so the message is
							// always four characters, e.g. column 3, row 7, ship 5 gives "H375",
							// which YouHitMe reads back by character position.
							string mess = "H" + i + j + k;
							byte[] replyToSend = System.Text.Encoding.UTF8.GetBytes(mess);
							bool reliable = true;	
							PlayGamesPlatform.Instance.RealTime.SendMessageToAll (reliable,replyToSend);
						}
						// A hit keeps the turn and restarts the shooter's 10.5-second countdown.
						timeCount = 10.5f;
					}
					else if (Formation.map2[j,i] <= 0){
						Instantiate(miss, new Vector3(x,y,0), Quaternion.identity);
						open2[j,i] = true;

						if (PlayerPrefs.GetInt("Network") == 1) {
							string mess = "M" + i + j;
							byte[] replyToSend = System.Text.Encoding.UTF8.GetBytes(mess);
							bool reliable = true;	
							PlayGamesPlatform.Instance.RealTime.SendMessageToAll (reliable,replyToSend);
						}
						Turn();
						// The shooter's countdown stops; the peer starts its own countdown when it
						// receives the "M" message.
						timeCount = -1;
					}
				}
			}
			else {	// player 2 play through player 1's map
				// Player 2 in a local game fires at player 1's board; this branch sends no network
				// messages.
				int i,j;
				float x, y;
				for (i = 0; i<10; i++) {
					if (xy[i].transform.position.x <= mousePos.x && xy[i+1].transform.position.x > mousePos.x)
						break;
				}
				for (j = 0; j<10; j++) {
					if (xy[j].transform.position.y >= mousePos.y && xy[j+1].transform.position.y < mousePos.y)
						break;
				}
				if ( i < 10 && j <10 && open[j,i] == false) {
					x = 0.5f*xy[i].transform.position.x + 0.5f*xy[i+1].transform.position.x;
					y = 0.5f*xy[j].transform.position.y + 0.5f*xy[j+1].transform.position.y;
					if (hit.collider != null && Formation.map[j,i] > 0) {
						Instantiate(dieCross, new Vector3(x,y,0), Quaternion.identity);
						open[j,i] = true;
						int k = int.Parse(hit.collider.tag);
						lives[k]--;
						if (lives[k] == 0) {
							Exterminate(k);
						}
					}
					// After a hit the cell holds a ship value, so this check only runs its body on
					// water; a hit therefore keeps the turn.
					if (Formation.map[j,i] <= 0){
						Instantiate(miss, new Vector3(x,y,0), Quaternion.identity);
						open[j,i] = true;

						Turn();
					}
				}
			}
		}
		// autoWaiting stops a second AutoPlay from starting while one is still waiting or
		// shooting.
		if (PlayerPrefs.GetInt("Network") == 0 && playerTurn == false && autoWaiting == false) {
			StartCoroutine("AutoPlay");
		}
	}

	/// <summary>
	/// Applies a peer's hit on the local board from a message shaped like "H375": column, row, then
	/// ship index. The turn stays with the rival because a hit lets the shooter keep firing.
	/// </summary>
	public void YouHitMe(string message) {
		if (message == null || message.Length < 4)
			return;
		// GetNumericValue returns -1 for a non-digit, which OnBoard or the k range check then
		// rejects, so bad messages are dropped before any array access.
		int x = (int) char.GetNumericValue(message[1]);
		int y = (int) char.GetNumericValue(message[2]);
		int k = (int) char.GetNumericValue(message[3]);
		if (!OnBoard(x) || !OnBoard(y) || k < 0 || k >= lives.Length)
			return;

		float position_x = 0.5f*xy[x].transform.position.x + 0.5f*xy[x+1].transform.position.x;
		float position_y = 0.5f*xy[y].transform.position.y + 0.5f*xy[y+1].transform.position.y;
		Instantiate(dieCross, new Vector3(position_x,position_y,0), Quaternion.identity);
		open[y,x] = true;
		lives[k]--;
		if (lives[k] == 0) {
			Exterminate(k);
		}
	}

	/// <summary>
	/// Applies a peer's miss from a message shaped like "M37" (column 3, row 7), then passes the
	/// turn here with a fresh countdown.
	/// </summary>
	public void YouMissMe(string message) {
		if (message == null || message.Length < 3)
			return;
		int x = (int) char.GetNumericValue(message[1]);
		int y = (int) char.GetNumericValue(message[2]);
		if (!OnBoard(x) || !OnBoard(y))
			return;
		float position_x = 0.5f*xy[x].transform.position.x + 0.5f*xy[x+1].transform.position.x;
		float position_y = 0.5f*xy[y].transform.position.y + 0.5f*xy[y+1].transform.position.y;
		Instantiate(miss, new Vector3(position_x,position_y,0), Quaternion.identity);
		open[y,x] = true;
		Turn();
		timeCount = 10.5f;
	}

	/// <summary>
	/// The rival's time ran out, so the turn passes here with a fresh countdown.
	/// </summary>
	public void ForceTurn() {
		// Turn flips playerTurn back to the local side; the countdown in Update then runs from
		// 10.5.
		Turn();
		timeCount = 10.5f;
	}

	/// <summary>
	/// Valid grid indices are 0 to 9.
	/// </summary>
	private bool OnBoard(int v) {
		return v >= 0 && v < 10;
	}

	/// <summary>
	/// Stores the same result code (1) that Exterminate2 stores when the rival fleet is sunk in a
	/// networked or single-player game.
	/// </summary>
	public void MeWin() {
		PlayerPrefs.SetInt("Result", 1);
		StartCoroutine("LoadResult");
	}

	/// <summary>
	/// Reveals local ship k after it sinks, marks its whole bounding box plus a one-cell margin as
	/// shot, and ends the match when no local ships remain.
	/// </summary>
	void Exterminate(int k) {
		int i, j, r;
		// An angle under 1 degree counts as horizontal (r=0); any other angle, 90 as set by
		// FillMap, counts as vertical.
		if (boat[k].transform.rotation.eulerAngles.z < 1)
			r = 0;
		else
			r = 1;
		int t;
		if (k<4)
			t = 1;
		else {
			if (k<7)
				t = 2;
			else {
				if (k<9)
					t = 3;
				else
					t = 4;
			}
		}
		// The pivot holds row i and column j, as stored by FillMap.
		i = (int) Formation.pivot[k].x;
		j = (int) Formation.pivot[k].y;
		boat[k].renderer.enabled = true;

		if (Formation.vibration) {
			Handheld.Vibrate();
		}
		
		alive--;
		// Box bounds follow each ship's cells around the pivot: size 2 covers j..j+1, size 3
		// covers j-1..j+1, and size 4 covers j-1..j+2 (or the same offsets on rows when vertical),
		// each widened by one and clamped to 0-9. For example, a horizontal size-4 ship with pivot
		// (0,8) marks rows 0-1 and columns 6-9.
		if (t == 1) {
			for (int a = Math.Max(0,i-1); a<= Math.Min(9,i+1); a++) {
				for (int b = Math.Max(0,j-1); b<= Math.Min(9,j+1); b++) {
					float position_y, position_x;
					position_x = 0.5f*xy[b].transform.position.x + 0.5f*xy[b+1].transform.position.x;
					position_y = 0.5f*xy[a].transform.position.y + 0.5f*xy[a+1].transform.position.y;
					// Cells already shot keep their existing marker; only new ones get a hittrue
					// marker.
					if (!open[a,b])
						Instantiate(hittrue, new Vector3(position_x,position_y,0), Quaternion.identity);
					open[a,b] = true;
				}
			}
		}
		else if (t==2) {
			if (r == 0) {
				for (int a = Math.Max(0,i-1); a<= Math.Min(9,i+1); a++) {
					for (int b = Math.Max(0,j-1); b<= Math.Min(9,j+2); b++) {
						float position_y, position_x;
						position_x = 0.5f*xy[b].transform.position.x + 0.5f*xy[b+1].transform.position.x;
						position_y = 0.5f*xy[a].transform.position.y + 0.5f*xy[a+1].transform.position.y;
						if (!open[a,b])
							Instantiate(hittrue, new Vector3(position_x,position_y,0), Quaternion.identity);
						open[a,b] = true;
					}
				}
			}
			else {
				for (int a = Math.Max(0,i-1); a<= Math.Min(9,i+2); a++) {
					for (int b = Math.Max(0,j-1); b<= Math.Min(9,j+1); b++) {
						float position_y, position_x;
						position_x = 0.5f*xy[b].transform.position.x + 0.5f*xy[b+1].transform.position.x;
						position_y = 0.5f*xy[a].transform.position.y + 0.5f*xy[a+1].transform.position.y;
						if (!open[a,b])
							Instantiate(hittrue, new Vector3(position_x,position_y,0), Quaternion.identity);
						open[a,b] = true;
					}
				}
			}
		}
		else if (t==3) {
			if (r == 0) {
				for (int a = Math.Max(0,i-1); a<= Math.Min(9,i+1); a++) {
					for (int b = Math.Max(0,j-2); b<= Math.Min(9,j+2); b++) {
						float position_y, position_x;
						position_x = 0.5f*xy[b].transform.position.x + 0.5f*xy[b+1].transform.position.x;
						position_y = 0.5f*xy[a].transform.position.y + 0.5f*xy[a+1].transform.position.y;
						if (!open[a,b])
							Instantiate(hittrue, new Vector3(position_x,position_y,0), Quaternion.identity);
						open[a,b] = true;
					}
				}
			}
			else {
				for (int a = Math.Max(0,i-2); a<= Math.Min(9,i+2); a++) {
					for (int b = Math.Max(0,j-1); b<= Math.Min(9,j+1); b++) {
						float position_y, position_x;
						position_x = 0.5f*xy[b].transform.position.x + 0.5f*xy[b+1].transform.position.x;
						position_y = 0.5f*xy[a].transform.position.y + 0.5f*xy[a+1].transform.position.y;
						if (!open[a,b])
							Instantiate(hittrue, new Vector3(position_x,position_y,0), Quaternion.identity);
						open[a,b] = true;
					}
				}
			}
		}
		else if (t==4) {
			if (r == 0) {
				for (int a = Math.Max(0,i-1); a<= Math.Min(9,i+1); a++) {
					for (int b = Math.Max(0,j-2); b<= Math.Min(9,j+3); b++) {
						float position_y, position_x;
						position_x = 0.5f*xy[b].transform.position.x + 0.5f*xy[b+1].transform.position.x;
						position_y = 0.5f*xy[a].transform.position.y + 0.5f*xy[a+1].transform.position.y;
						if (!open[a,b])
							Instantiate(hittrue, new Vector3(position_x,position_y,0), Quaternion.identity);
						open[a,b] = true;
					}
				}
			}
			else {
				for (int a = Math.Max(0,i-2); a<= Math.Min(9,i+3); a++) {
					for (int b = Math.Max(0,j-1); b<= Math.Min(9,j+1); b++) {
						float position_y, position_x;
						position_x = 0.5f*xy[b].transform.position.x + 0.5f*xy[b+1].transform.position.x;
						position_y = 0.5f*xy[a].transform.position.y + 0.5f*xy[a+1].transform.position.y;
						if (!open[a,b])
							Instantiate(hittrue, new Vector3(position_x,position_y,0), Quaternion.identity);
						open[a,b] = true;
					}
				}
			}
		}
		// Losing all local ships stores 2 in networked or single-player games, and 4 in local
		// two-player games, where player 2 has sunk player 1's fleet.
		if (alive == 0) {
			if (PlayerPrefs.GetInt("Network") == 1 || PlayerPrefs.GetInt("NumberOfPlayers") == 1)
				PlayerPrefs.SetInt("Result", 2);
			else
				PlayerPrefs.SetInt("Result", 4);
			StartCoroutine("LoadResult");
		}
	}

	/// <summary>
	/// Mirror of Exterminate for the rival fleet on map 2, using boat2, pivot2, xy2 and open2.
	/// </summary>
	void Exterminate2(int k) {
		int i, j, r;
		if (boat2[k].transform.rotation.eulerAngles.z < 1)
			r = 0;
		else
			r = 1;
		int t;
		if (k<4)
			t = 1;
		else {
			if (k<7)
				t = 2;
			else {
				if (k<9)
					t = 3;
				else
					t = 4;
			}
		}
		i = (int) Formation.pivot2[k].x;
		j = (int) Formation.pivot2[k].y;
		boat2[k].renderer.enabled = true;

		if (Formation.vibration) {
			Handheld.Vibrate();
		}
		
		alive2--;
		if (t == 1) {
			for (int a = Math.Max(0,i-1); a<= Math.Min(9,i+1); a++) {
				for (int b = Math.Max(0,j-1); b<= Math.Min(9,j+1); b++) {
					float position_y, position_x;
					position_x = 0.5f*xy2[b].transform.position.x + 0.5f*xy2[b+1].transform.position.x;
					position_y = 0.5f*xy2[a].transform.position.y + 0.5f*xy2[a+1].transform.position.y;
					if (!open2[a,b])
						Instantiate(hittrue, new Vector3(position_x,position_y,0), Quaternion.identity);
					open2[a,b] = true;
				}
			}
		}
		else if (t==2) {
			if (r == 0) {
				for (int a = Math.Max(0,i-1); a<= Math.Min(9,i+1); a++) {
					for (int b = Math.Max(0,j-1); b<= Math.Min(9,j+2); b++) {
						float position_y, position_x;
						position_x = 0.5f*xy2[b].transform.position.x + 0.5f*xy2[b+1].transform.position.x;
						position_y = 0.5f*xy2[a].transform.position.y + 0.5f*xy2[a+1].transform.position.y;
						if (!open2[a,b])
							Instantiate(hittrue, new Vector3(position_x,position_y,0), Quaternion.identity);
						open2[a,b] = true;
					}
				}
			}
			else {
				for (int a = Math.Max(0,i-1); a<= Math.Min(9,i+2); a++) {
					for (int b = Math.Max(0,j-1); b<= Math.Min(9,j+1); b++) {
						float position_y, position_x;
						position_x = 0.5f*xy2[b].transform.position.x + 0.5f*xy2[b+1].transform.position.x;
						position_y = 0.5f*xy2[a].transform.position.y + 0.5f*xy2[a+1].transform.position.y;
						if (!open2[a,b])
							Instantiate(hittrue, new Vector3(position_x,position_y,0), Quaternion.identity);
						open2[a,b] = true;
					}
				}
			}
		}
		else if (t==3) {
			if (r == 0) {
				for (int a = Math.Max(0,i-1); a<= Math.Min(9,i+1); a++) {
					for (int b = Math.Max(0,j-2); b<= Math.Min(9,j+2); b++) {
						float position_y, position_x;
						position_x = 0.5f*xy2[b].transform.position.x + 0.5f*xy2[b+1].transform.position.x;
						position_y = 0.5f*xy2[a].transform.position.y + 0.5f*xy2[a+1].transform.position.y;
						if (!open2[a,b])
							Instantiate(hittrue, new Vector3(position_x,position_y,0), Quaternion.identity);
						open2[a,b] = true;
					}
				}
			}
			else {
				for (int a = Math.Max(0,i-2); a<= Math.Min(9,i+2); a++) {
					for (int b = Math.Max(0,j-1); b<= Math.Min(9,j+1); b++) {
						float position_y, position_x;
						position_x = 0.5f*xy2[b].transform.position.x + 0.5f*xy2[b+1].transform.position.x;
						position_y = 0.5f*xy2[a].transform.position.y + 0.5f*xy2[a+1].transform.position.y;
						if (!open2[a,b])
							Instantiate(hittrue, new Vector3(position_x,position_y,0), Quaternion.identity);
						open2[a,b] = true;
					}
				}
			}
		}
		else if (t==4) {
			if (r == 0) {
				for (int a = Math.Max(0,i-1); a<= Math.Min(9,i+1); a++) {
					for (int b = Math.Max(0,j-2); b<= Math.Min(9,j+3); b++) {
						float position_y, position_x;
						position_x = 0.5f*xy2[b].transform.position.x + 0.5f*xy2[b+1].transform.position.x;
						position_y = 0.5f*xy2[a].transform.position.y + 0.5f*xy2[a+1].transform.position.y;
						if (!open2[a,b])
							Instantiate(hittrue, new Vector3(position_x,position_y,0), Quaternion.identity);
						open2[a,b] = true;
					}
				}
			}
			else {
				for (int a = Math.Max(0,i-2); a<= Math.Min(9,i+3); a++) {
					for (int b = Math.Max(0,j-1); b<= Math.Min(9,j+1); b++) {
						float position_y, position_x;
						position_x = 0.5f*xy2[b].transform.position.x + 0.5f*xy2[b+1].transform.position.x;
						position_y = 0.5f*xy2[a].transform.position.y + 0.5f*xy2[a+1].transform.position.y;
						if (!open2[a,b])
							Instantiate(hittrue, new Vector3(position_x,position_y,0), Quaternion.identity);
						open2[a,b] = true;
					}
				}
			}
		}
		// Sinking the whole rival fleet stores 1 in networked or single-player games, and 3 in
		// local two-player games, where player 1 did the sinking.
		if (alive2 == 0) {
			if (PlayerPrefs.GetInt("Network") == 1 || PlayerPrefs.GetInt("NumberOfPlayers") == 1)
				PlayerPrefs.SetInt("Result", 1);
			else
				PlayerPrefs.SetInt("Result", 3);
			StartCoroutine("LoadResult");
		}
	}

	/// <summary>
	/// Networked and single-player games flip playerTurn and the label; local two-player games
	/// leave playerTurn alone and swap playerId. In all modes the turn sign is turned 180 degrees.
	/// </summary>
	void Turn() {
		if (PlayerPrefs.GetInt("Network") == 1 || PlayerPrefs.GetInt("NumberOfPlayers") == 1) {
			playerTurn = !playerTurn;
			if (playerTurn) {
				turnText.text = "Your turn";
			}
			else {
				turnText.text = "Rival's turn";
			}
		}
		else {
			if (playerId == 1) {
				playerId = 2;
				turnText.text = "Player 2 turn";
			}
			else {
				playerId = 1;
				turnText.text = "Player 1 turn";
			}
		}
		turnSign.transform.Rotate(0,0,180);
	}

	/// <summary>
	/// Computer shot on map 1 after a one-second pause. It picks a random unshot cell when no ship
	/// is being chased, a neighbour of the single hit after one hit, or a cell further along the
	/// ship's axis after two or more hits.
	/// </summary>
	IEnumerator AutoPlay() {
		autoWaiting = true;
		yield return new WaitForSeconds(1f);

		int i=0, j=0;
		// The do-while repeats until it draws a cell not yet in open.
		if (totalHit == 0) {		
			do {
				i = UnityEngine.Random.Range(0,10);
				j = UnityEngine.Random.Range(0,10);
			} while (open[i,j] == true);
		}
		else if (totalHit == 1) {
			// A coin flip decides whether the rows above and below or the columns left and right
			// are tried first; lyingHit records the axis of the chosen neighbour, 1 for vertical
			// and 0 for horizontal.
			if (UnityEngine.Random.Range(0,2) == 0) {
				if (lastHit_i-1 >= 0 && open[lastHit_i - 1, lastHit_j] == false) {
					i = lastHit_i - 1;
					j = lastHit_j;
					lyingHit = 1;
				}
				else if (lastHit_i+1 <= 9 && open[lastHit_i + 1, lastHit_j] == false) {
					i = lastHit_i + 1;
					j = lastHit_j;
					lyingHit = 1;
				}
				else if (lastHit_j-1 >= 0 && open[lastHit_i, lastHit_j - 1] == false) {
					i = lastHit_i;
					j = lastHit_j - 1;
					lyingHit = 0;
				}
				else if (lastHit_j+1 <= 9 && open[lastHit_i, lastHit_j + 1] == false) {
					i = lastHit_i;
					j = lastHit_j + 1;
					lyingHit = 0;
				}
			}
			else {
				if (lastHit_j-1 >= 0 && open[lastHit_i, lastHit_j - 1] == false) {
					i = lastHit_i;
					j = lastHit_j - 1;
					lyingHit = 0;
				}
				else if (lastHit_j+1 <= 9 && open[lastHit_i, lastHit_j + 1] == false) {
					i = lastHit_i;
					j = lastHit_j + 1;
					lyingHit = 0;
				}
				else if (lastHit_i-1 >= 0 && open[lastHit_i - 1, lastHit_j] == false) {
					i = lastHit_i - 1;
					j = lastHit_j;
					lyingHit = 1;
				}
				else if (lastHit_i+1 <= 9 && open[lastHit_i + 1, lastHit_j] == false) {
					i = lastHit_i + 1;
					j = lastHit_j;
					lyingHit = 1;
				}
			}
		}
		else {
			// Steps outward from the last hit by d = 1..3 on both sides, but only while the cell
			// just inside (the one at d-1) holds a ship. For example, a last hit at (4,5) with d=1
			// tries (4,4) and then (4,6).
			if (lyingHit == 0) {
				int d = 1;
				while (d<=3) {
					if (lastHit_j-d >=0 && lastHit_j-d <= 9 && Formation.map[lastHit_i,lastHit_j-d+1] > 0 && open[lastHit_i, lastHit_j - d] == false) {
						i = lastHit_i;
						j = lastHit_j - d;
						break;
					}
					if (lastHit_j+d >=0 && lastHit_j+d <= 9 && Formation.map[lastHit_i,lastHit_j+d-1] > 0 && open[lastHit_i, lastHit_j + d] == false) {
						i = lastHit_i;
						j = lastHit_j + d;
						break;
					}
					d++;
				}
			}
			else {
				int d = 1;
				while (d<=3) {
					if (lastHit_i-d >=0 && lastHit_i-d <= 9 && Formation.map[lastHit_i - d + 1,lastHit_j] > 0 && open[lastHit_i - d, lastHit_j] == false) {
						i = lastHit_i - d;
						j = lastHit_j;
						break;
					}
					if (lastHit_i+d >=0 && lastHit_i+d <= 9 && Formation.map[lastHit_i + d - 1,lastHit_j] > 0 && open[lastHit_i + d, lastHit_j] == false) {
						i = lastHit_i + d;
						j = lastHit_j;
						break;
					}
					d++;
				}
			}
		}

		// Row i selects y and column j selects x, matching the [row, column] layout of open and
		// Formation.map.
		open[i,j] = true;
		float position_x = 0.5f*xy[j].transform.position.x + 0.5f*xy[j+1].transform.position.x;
		float position_y = 0.5f*xy[i].transform.position.y + 0.5f*xy[i+1].transform.position.y;
		if (Formation.map[i,j] > 0) {
			Instantiate(dieCross, new Vector3(position_x,position_y,0), Quaternion.identity);
			// A zero-length ray cast at the cell centre finds the ship collider there, whose tag
			// gives the ship index.
			RaycastHit2D hit = Physics2D.Raycast(new Vector2(position_x, position_y), Vector2.zero);
			int k = int.Parse(hit.collider.tag);
			lives[k]--;
			if (lives[k] == 0) {
				// Sinking a ship clears the chase, so the next shot goes back to random search.
				totalHit = 0;
				Exterminate(k);
			}
			else {
				// A hit without a sink keeps the turn, and this cell becomes the anchor for the
				// next search; autoWaiting is cleared below, so the next Update starts another
				// shot.
				totalHit++;
				lastHit_i = i;
				lastHit_j = j;
			}
		}
		else {
			Instantiate(miss, new Vector3(position_x,position_y,0), Quaternion.identity);
			Turn();
		}
		autoWaiting = false;
	}

	/// <summary>
	/// Stores the pivot of local ship k, shows it when the other side cannot see this screen, and
	/// positions and rotates its object; Formation.map is not written here.
	/// </summary>
	private void FillMap(int i,int j,int r,int t,int k) {
		Formation.pivot[k] = new Vector2(i,j);
		if (PlayerPrefs.GetInt("Network") == 1 || PlayerPrefs.GetInt("NumberOfPlayers") == 1)
			boat[k].renderer.enabled = true;
		Vector3 position = new Vector3();
		// Size 1 and 3 ships are centred on the pivot cell. Size 2 and 4 ships are centred on the
		// grid line after the pivot (xy[j+1] or xy[i+1]), since their cells run j..j+1 and
		// j-1..j+2.
		if (t==1) {
			position.x = 0.5f*(xy[j].transform.position.x + xy[j+1].transform.position.x);
			position.y = 0.5f*(xy[i].transform.position.y + xy[i+1].transform.position.y);
			boat[k].transform.position = new Vector3(position.x, position.y, boat[k].transform.position.z);
		}
		else if (t==2) {
			if (r==0) {
				position.x = xy[j+1].transform.position.x;
				position.y = 0.5f*(xy[i].transform.position.y + xy[i+1].transform.position.y);
				// Rotating by minus the current angle leaves z at 0, and rotating by 90 minus it
				// leaves z at 90, whatever the object started at.
				boat[k].transform.Rotate(0,0,-boat[k].transform.rotation.eulerAngles.z);
			}
			else {
				position.x = 0.5f*(xy[j].transform.position.x + xy[j+1].transform.position.x);
				position.y = xy[i+1].transform.position.y;
				boat[k].transform.Rotate(0,0,90-boat[k].transform.rotation.eulerAngles.z);
			}
			boat[k].transform.position = new Vector3(position.x, position.y, boat[k].transform.position.z);
		}
		else if (t==3) {
			if (r==0) {
				position.x = 0.5f*(xy[j].transform.position.x + xy[j+1].transform.position.x);
				position.y = 0.5f*(xy[i].transform.position.y + xy[i+1].transform.position.y);
				boat[k].transform.Rotate(0,0,-boat[k].transform.rotation.eulerAngles.z);
			}
			else {
				position.x = 0.5f*(xy[j].transform.position.x + xy[j+1].transform.position.x);
				position.y = 0.5f*(xy[i].transform.position.y + xy[i+1].transform.position.y);
				boat[k].transform.Rotate(0,0,90-boat[k].transform.rotation.eulerAngles.z);
			}
			boat[k].transform.position = new Vector3(position.x, position.y, boat[k].transform.position.z);
		}
		else if (t==4) {
			if (r==0) {
				position.x = xy[j+1].transform.position.x;
				position.y = 0.5f*(xy[i].transform.position.y + xy[i+1].transform.position.y);
				boat[k].transform.Rotate(0,0,-boat[k].transform.rotation.eulerAngles.z);
			}
			else {
				position.x = 0.5f*(xy[j].transform.position.x + xy[j+1].transform.position.x);
				position.y = xy[i+1].transform.position.y;
				boat[k].transform.Rotate(0,0,90-boat[k].transform.rotation.eulerAngles.z);
			}
			boat[k].transform.position = new Vector3(position.x, position.y, boat[k].transform.position.z);
		}
	}

	private int min(int a, int b) {
		if (a<b)
			return a;
		return b;
	}
	
	private int max(int a, int b) {
		if (a>b)
			return a;
		return b;
	}

	/// <summary>
	/// Stores pivot2 for ship k and positions boat2[k]. Against the computer it also writes map2:
	/// every cell in the ship's box plus its margin is decreased by one, then the ship's own cells
	/// are set to the ship size, so water next to ships goes negative and untouched water stays 0.
	/// </summary>
	private void FillMap2(int i, int j, int r, int t, int k) {
		Formation.pivot2[k] = new Vector2(i,j);
		Vector3 position = new Vector3();
		if (t==1) {
			if (PlayerPrefs.GetInt("NumberOfPlayers") == 1) {
				for (int a=Math.Max(0,i-1); a<=Math.Min(9,i+1); a++) {
					for (int b=Math.Max(0,j-1); b<=Math.Min(9,j+1); b++) {
						Formation.map2[a,b]--;
					}
				}
				Formation.map2[i,j] = 1;
			}
			position.x = 0.5f*(xy2[j].transform.position.x + xy2[j+1].transform.position.x);
			position.y = 0.5f*(xy2[i].transform.position.y + xy2[i+1].transform.position.y);
			boat2[k].transform.position = new Vector3(position.x, position.y, 0);
		}
		else if (t==2) {
			if (r==0) {
				if (PlayerPrefs.GetInt("NumberOfPlayers") == 1) {
					for (int a=Math.Max(0,i-1); a<=Math.Min(9,i+1); a++) {
						for (int b=Math.Max(0,j-1); b<=Math.Min(9,j+2); b++) {
							Formation.map2[a,b]--;
						}
					}
					Formation.map2[i,j] = 2;
					Formation.map2[i,j+1] = 2;
				}
				position.x = xy2[j+1].transform.position.x;
				position.y = 0.5f*(xy2[i].transform.position.y + xy2[i+1].transform.position.y);
				// Rotate is relative here, so the final angle is 0 or 90 only if boat2 objects
				// start unrotated.
				boat2[k].transform.Rotate(0,0,0);
			}
			else {
				if (PlayerPrefs.GetInt("NumberOfPlayers") == 1) {
					for (int a=Math.Max(0,i-1); a<=Math.Min(9,i+2); a++) {
						for (int b=Math.Max(0,j-1); b<=Math.Min(9,j+1); b++) {
							Formation.map2[a,b]--;
						}
					}
					Formation.map2[i,j] = 2;
					Formation.map2[i+1,j] = 2;
				}
				position.x = 0.5f*(xy2[j].transform.position.x + xy2[j+1].transform.position.x);
				position.y = xy2[i+1].transform.position.y;
				boat2[k].transform.Rotate(0,0,90);
			}
			boat2[k].transform.position = new Vector3(position.x, position.y, boat2[k].transform.position.z);
		}
		else if (t==3) {
			if (r==0) {
				if (PlayerPrefs.GetInt("NumberOfPlayers") == 1) {
					for (int a=Math.Max(0,i-1); a<=Math.Min(9,i+1); a++) {
						for (int b=Math.Max(0,j-2); b<=Math.Min(9,j+2); b++) {
							Formation.map2[a,b]--;
						}
					}
					Formation.map2[i,j-1] = 3;
					Formation.map2[i,j] = 3;
					Formation.map2[i,j+1] = 3;
				}
				position.x = 0.5f*(xy2[j].transform.position.x + xy2[j+1].transform.position.x);
				position.y = 0.5f*(xy2[i].transform.position.y + xy2[i+1].transform.position.y);
				boat2[k].transform.Rotate(0,0,0);
			}
			else {
				if (PlayerPrefs.GetInt("NumberOfPlayers") == 1) {
					for (int a=Math.Max(0,i-2); a<=Math.Min(9,i+2); a++) {
						for (int b=Math.Max(0,j-1); b<=Math.Min(9,j+1); b++) {
							Formation.map2[a,b]--;
						}
					}
					// Writing i-1 and i+1 needs a pivot row from 1 to 8, which the ranges chosen
					// in Random2 provide.
					Formation.map2[i-1,j] = 3;
					Formation.map2[i,j] = 3;
					Formation.map2[i+1,j] = 3;
				}
				position.x = 0.5f*(xy2[j].transform.position.x + xy2[j+1].transform.position.x);
				position.y = 0.5f*(xy2[i].transform.position.y + xy2[i+1].transform.position.y);
				boat2[k].transform.Rotate(0,0,90);
			}
			boat2[k].transform.position = new Vector3(position.x, position.y, boat2[k].transform.position.z);
		}
		else if (t==4) {
			if (r==0) {
				if (PlayerPrefs.GetInt("NumberOfPlayers") == 1) {
					for (int a=Math.Max(0,i-1); a<=Math.Min(9,i+1); a++) {
						for (int b=Math.Max(0,j-2); b<=Math.Min(9,j+3); b++) {
							Formation.map2[a,b]--;
						}
					}
					Formation.map2[i,j-1] = 4;
					Formation.map2[i,j] = 4;
					Formation.map2[i,j+1] = 4;
					Formation.map2[i,j+2] = 4;
				}
				position.x = xy2[j+1].transform.position.x;
				position.y = 0.5f*(xy2[i].transform.position.y + xy2[i+1].transform.position.y);
				boat2[k].transform.Rotate(0,0,0);
			}
			else {
				if (PlayerPrefs.GetInt("NumberOfPlayers") == 1) {
					for (int a=Math.Max(0,i-2); a<=Math.Min(9,i+3); a++) {
						for (int b=Math.Max(0,j-1); b<=Math.Min(9,j+1); b++) {
							Formation.map2[a,b]--;
						}
					}
					Formation.map2[i-1,j] = 4;
					Formation.map2[i,j] = 4;
					Formation.map2[i+1,j] = 4;
					Formation.map2[i+2,j] = 4;
				}
				position.x = 0.5f*(xy2[j].transform.position.x + xy2[j+1].transform.position.x);
				position.y = xy2[i+1].transform.position.y;
				boat2[k].transform.Rotate(0,0,90);
			}
			boat2[k].transform.position = new Vector3(position.x, position.y, boat2[k].transform.position.z);
		}
	}

	/// <summary>
	/// Accepts a placement only when every cell the ship would occupy is still 0, i.e. neither a
	/// ship nor next to one; it checks the same cell offsets that FillMap2 writes. Callers must
	/// pick ranges that keep those offsets on the board.
	/// </summary>
	private bool OkPos2(int i,int j,int r, int t) {
		if (Formation.map2[i,j] != 0)
			return false;
		if (r==0) {
			if (t>1 && Formation.map2[i,j+1] != 0)
				return false;
			if (t>2 && Formation.map2[i,j-1] != 0)
				return false;
			if (t==4 && Formation.map2[i,j+2] != 0)
				return false;
		}
		else {
			if (t>1 && Formation.map2[i+1,j] != 0)
				return false;
			if (t>2 && Formation.map2[i-1,j] != 0)
				return false;
			if (t==4 && Formation.map2[i+2,j] != 0)
				return false;
		}
		return true;
	}

	/// <summary>
	/// Builds the computer's fleet on a cleared map2, largest ship first, so the size-4 ship can be
	/// placed on the empty board without a check.
	/// </summary>
	public void Random2() {
		for (int i= 0; i<10; i++) {
			for (int j = 0; j<10; j++)
				Formation.map2[i,j] = 0;
		}
		// Random.Range with ints excludes the upper bound, so Range(1,8) yields 1-7. That keeps a
		// size-4 ship's cells, pivot-1 through pivot+2, inside 0-9.
		int dumpI, dumpJ, dumpR;
		dumpR = UnityEngine.Random.Range(0,2);
		if (dumpR == 0) {
			dumpI = UnityEngine.Random.Range(0,10);
			dumpJ = UnityEngine.Random.Range(1,8);
		}
		else {
			dumpI = UnityEngine.Random.Range(1,8);
			dumpJ = UnityEngine.Random.Range(0,10);
		}
		FillMap2(dumpI,dumpJ,dumpR,4,9);

		for (int i=7; i<9; i++) {
			// Draws random placements until OkPos2 accepts one; the loop has no retry limit.
			do {
				dumpR = UnityEngine.Random.Range(0,2);
				if (dumpR == 0) {
					dumpI = UnityEngine.Random.Range(0,10);
					dumpJ = UnityEngine.Random.Range(1,9);
				}
				else {
					dumpI = UnityEngine.Random.Range(1,9);
					dumpJ = UnityEngine.Random.Range(0,10);
				}
			} while (!OkPos2(dumpI,dumpJ,dumpR,3));
			FillMap2(dumpI,dumpJ,dumpR,3,i);
		}

		for (int i=4; i<7; i++) {
			do {
				dumpR = UnityEngine.Random.Range(0,2);
				if (dumpR == 0) {
					dumpI = UnityEngine.Random.Range(0,10);
					dumpJ = UnityEngine.Random.Range(0,9);
				}
				else {
					dumpI = UnityEngine.Random.Range(0,9);
					dumpJ = UnityEngine.Random.Range(0,10);
				}
			} while (!OkPos2(dumpI,dumpJ,dumpR,2));
			FillMap2(dumpI,dumpJ,dumpR,2,i);
		}

		// Size-1 ships use r=0, since rotation does not matter for one cell.
		for (int i=0; i<4; i++) {
			do {
				dumpI = UnityEngine.Random.Range(0,10);
				dumpJ = UnityEngine.Random.Range(0,10);
			} 
			while (!OkPos2(dumpI,dumpJ,0,1));
			FillMap2(dumpI,dumpJ,0,1,i);
		}
	}

	/// <summary>
	/// Waits half a second, then raises the black overlay's alpha by 0.2 per frame until it is
	/// opaque, then loads the Result scene.
	/// </summary>
	IEnumerator LoadResult() {
		yield return new WaitForSeconds(0.5f);

		black.gameObject.SetActive(true);
		black.color = Vector4.zero;
		for (int i = 1; i<=5; i++) {
			yield return null;
			black.color = new Vector4(0,0,0,0.2f*i);
		}
		Application.LoadLevel("Result");
	}
	
	/// <summary>
	/// In a networked game this leaves the real-time room before returning to the start scene.
	/// </summary>
	public void DoHome() {
		if (PlayerPrefs.GetInt("Network") == 1)
			PlayGamesPlatform.Instance.RealTime.LeaveRoom();
		Application.LoadLevel("StartScene");
	}

	/// <summary>
	/// Creates an interstitial ad, attaches the handlers below, and starts loading it; Start stores
	/// the result in Formation.ads.
	/// </summary>
	public InterstitialAd CreateAndLoadInterstitial() {
		InterstitialAd ins = new InterstitialAd("ca-app-pub-0000000000000000/0000000000");
		ins.AdLoaded += HandleInterstitialLoaded;
		ins.AdOpened += HandleInterstitialOpened;
		ins.AdClosing += HandleInterstitialClosing;
		ins.AdClosed += HandleInterstitialClosed;
		ins.AdLeftApplication += HandleInterstitialLeftApplication;
		ins.LoadAd(new AdRequest.Builder().Build());
		return ins;
	}

	void HandleInterstitialLoaded(object sender, EventArgs args) {}
	void HandleInterstitialOpened(object sender, EventArgs args) {}
	void HandleInterstitialClosing(object sender, EventArgs args) {}
	void HandleInterstitialClosed(object sender, EventArgs args) {}
	void HandleInterstitialLeftApplication(object sender, EventArgs args) {}

	/// <summary>
	/// Fades in by lowering the overlay alpha from 1 to 0 over six frames.
	/// </summary>
	IEnumerator StartGame() {
		black.gameObject.SetActive(true);
		for (int i = 5; i>=0; i--) {
			black.color = new Vector4(0f,0f,0f,0.2f*i);
			yield return null;
		}
		// The overlay is turned off afterwards, so it stays hidden until LoadResult turns it on
		// again.
		black.gameObject.SetActive(false);
	}
}
