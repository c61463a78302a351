/*
 * Runs the fleet-placement screen for a 10x10 grid of ten boats; DoRandom gives indices 0-3 size
 * 1, 4-6 size 2, 7-8 size 3 and 9 size 4. Placement goes into static state on Formation: map and
 * pivot while Formation.player2turn is false, map2 and pivot2 while it is true, with inMap marking
 * each placed boat. DoRandom lays out a whole fleet through OkPos and FillMap. DoNext waits until
 * all ten flags are set, stores each boat's orientation, then either starts player 2's placement
 * or fades into the game. Escape handling is gated by escapeGate.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SetFormation : MonoBehaviour {
/// <summary>
/// Index k of a boat is also its slot in inMap and in Formation's pivot and rotation arrays.
/// </summary>
public GameObject[] boat  = new GameObject[10];
/// <summary>
/// Eleven grid lines bound ten cells per axis. Cell n spans xy[n] to xy[n+1], with x read for
/// columns and y for rows, so a cell centre is the midpoint of two neighbouring lines.
/// </summary>
public GameObject[] xy = new GameObject[11]; 
public GameObject instruction;
public GameObject badV;
public GameObject badH;
public GameObject goodV;
public GameObject goodH;
public Image black;
/// <summary>
/// Static, so it persists across scene loads until Start clears it; DoNext refuses to continue
/// while any entry is false.
/// </summary>
public static bool[] inMap = new bool[10];
public static int controlling;
public static bool isRotating; // clicked rotated button
/// <summary>
/// Escape gate: 0 lets Escape go back, a positive value counts down frames during which Escape is
/// ignored, and -1 means the instruction panel is open so Escape closes it.
/// </summary>
private int escapeGate;

void Start () {
	instruction.SetActive(false);
	controlling = 0;
	isRotating = false;
	// inMap is cleared here, but ResetMap leaves it alone, so DoRandom relies on refilling all ten
	// entries.
	for (int k=0; k<10; k++) inMap[k] = false;
	ResetMap();
	// The Instruction key is saved once the panel appears, so the panel is shown only on the first
	// visit.
	if (!PlayerPrefs.HasKey("Instruction")){
		StartCoroutine("ShowInstruction");
	}
	// ShowInstruction later overrides this with -1 once the panel appears after its half-second
	// delay.
	escapeGate = 0;
}

void Update () {
	// The banner is hidden on every frame while this screen is active.
	if (Formation.banner != null) {
		Formation.banner.Hide();
	}
	// Counts the cooldown down by one per frame; the value -1 is left untouched.
	if (escapeGate>0) 
		escapeGate--;
	// GetKey is true on every frame the key is held. After the panel closes, 20 frames must pass
	// before the same press can trigger DoBack.
	if (Input.GetKey(KeyCode.Escape)){
		if (escapeGate==0)
			DoBack();
		if (escapeGate<0)
			DoHideInstruction();
	}
}

IEnumerator ShowInstruction() {
	yield return new WaitForSeconds (0.5f);
	instruction.SetActive(true);
	PlayerPrefs.SetInt("Instruction", 1);
	escapeGate = -1;
}

public void DoHideInstruction (){
	instruction.SetActive (false);
	escapeGate = 20;
}

public void DoBack(){
	// In online mode the real-time room is left before returning to the start scene. In offline
	// mode player2turn is reset, so the next placement is for player 1.
	if (PlayerPrefs.GetInt("Network")==1){
		GooglePlayGames.PlayGamesPlatform.Instance.RealTime.LeaveRoom();
		Application.LoadLevel ("StartScene");
	} else {
		Formation.player2turn = false;
		Application.LoadLevel ("NumberOfPlayers");
	}
}

public void DoNext(){
	// Nothing happens until every boat has been placed.
	for (int k=0; k<10; k++){ 
		if (!inMap[k]) return;
	}
	if (!Formation.player2turn){ 
		// Player 1's orientations go into Formation.rotation. Online, or with one player, the game
		// starts directly. Otherwise player2turn is set and Classic is loaded for player 2.
		for (int k=0; k<10; k++){
			// A z angle within 1 degree of 0 (or 360) is stored as horizontal (0); any other as vertical (1).
			if (boat[k].transform.rotation.eulerAngles.z < 1 || boat[k].transform.rotation.eulerAngles.z > 359) 
				Formation.rotation[k] = 0;
			else
				Formation.rotation[k] = 1;
		}
		if (PlayerPrefs.GetInt("Network")==1 || PlayerPrefs.GetInt("NumberOfPlayers")==1) {
			StartCoroutine("GoToGame");
		} else {
			Formation.player2turn = true;
			Application.LoadLevel ("Classic");
		}
	} else { 
		// Player 2's orientations use the same 1-degree rule and go into rotation2; player2turn is
		// cleared before the game starts.
		for (int k=0; k<10; k++){
			if (boat[k].transform.rotation.eulerAngles.z < 1 || boat[k].transform.rotation.eulerAngles.z > 359) 
				Formation.rotation2[k] = 0;
			else
				Formation.rotation2[k] = 1;
		}
		Formation.player2turn = false;
		StartCoroutine("GoToGame");
	}
}

public void DoRotate(){
	// Only raises the shared static flag; within this class it is cleared only in Start.
	isRotating = true;
}

public void DoRandom(){
	// Clears the current player's map first, so the placement below always starts from an empty
	// grid.
	ResetMap();
	int i, j, r;
	// boat of size 4
	r = Random.Range(0, 2);
	// The size-4 boat goes first on the empty grid, so it needs no OkPos check. Integer
	// Random.Range excludes its upper bound, so j in 1..7 keeps cells j-1..j+2 inside columns
	// 0..9; vertical i in 1..7 does the same for rows.
	if (r == 0) { 
		i = Random.Range(0, 10);
		j = Random.Range(1, 8);
	} else {
		i = Random.Range(1, 8);
		j = Random.Range(0, 10);
	} 
	FillMap(i, j, r, 4, 9);
	// boats of size 3
	for (int k=7; k<9; k++){
		// Each size-3 boat retries random positions until OkPos accepts one; a pivot in 1..8 keeps
		// cells pivot-1..pivot+1 on the grid.
		do {
			r = Random.Range(0, 2);
			if (r == 0) {
				i = Random.Range(0, 10);
				j = Random.Range(1, 9);
			} else {
				i = Random.Range(1, 9);
				j = Random.Range(0, 10);
			}
		} while (!OkPos(i,j,r,3));
		FillMap(i, j, r, 3, k);
	}
	// boats of size 2
	for (int k=4; k<7; k++){
		// Size-2 boats occupy the pivot and pivot+1, so the pivot ranges over 0..8 on the long
		// axis.
		do {
			r = Random.Range(0, 2);
			if (r == 0) {
				i = Random.Range(0, 10);
				j = Random.Range(0, 9);
			} else {
				i = Random.Range(0, 9);
				j = Random.Range(0, 10);
			}
		} while (!OkPos(i,j,r,2));
		FillMap(i, j, r, 2, k);
	}
	// boats of size 1
	for (int k=0; k<4; k++){
		// Rotation has no effect for size 1, because OkPos and FillMap ignore r when t is 1.
		r = 0;
		do {
			i = Random.Range(0, 10);
			j = Random.Range(0, 10);
		} while (!OkPos(i,j,r,1));
		FillMap(i, j, r, 1, k);
	}
}

/// <summary>
/// Pivots of (-1,-1) mark boats as unplaced; the four fit indicators are hidden as well.
/// </summary>
private void ResetMap () {
	if (!Formation.player2turn) { // set player 1 ships
		for (int i=0; i<10; i++){
			for (int j=0; j<10; j++){
				Formation.map[i, j] = 0;
			}
		}
		for (int k=0; k<10; k++) Formation.pivot[k] = new Vector2 (-1, -1);
	} else { // set player 2 ships
		for (int i=0; i<10; i++){
			for (int j=0; j<10; j++){
				Formation.map2[i, j] = 0;
			}
		}
		for (int k=0; k<10; k++) Formation.pivot2[k] = new Vector2 (-1, -1);
	}
	goodH.SetActive(false);
	goodV.SetActive(false);
	badH.SetActive(false);
	badV.SetActive(false);
}

/// <summary>
/// min and max clip the box of marked cells to the grid indices 0..9.
/// </summary>
private int min (int a, int b){
	return (a<b) ? a : b;
}

private int max (int a, int b){
	return (a>b) ? a : b;
}

// t: type of boat
// i, j: pivot position (x=j, y=i)
// r: rotation (0-> horizontal, 1->vertical)
private bool OkPos (int i, int j, int r, int t){
	// Cell values are 0 when free, positive for a boat of that size, and negative next to one or
	// more boats. Any non-zero cell among the boat's cells rejects the position, so boats never
	// touch, even at corners. The caller must keep the checked cells (pivot-1..pivot+2 depending
	// on t) inside 0..9, as DoRandom's ranges do.
	if (!Formation.player2turn) {
		if (Formation.map [i, j] != 0) {
			return false;
		} else {
			if (r == 0)	{
				if (t > 1 && Formation.map [i, j + 1] != 0) return false;
				if (t > 2 && Formation.map [i, j - 1] != 0) return false;
				if (t == 4 && Formation.map [i, j + 2] != 0) return false;
			} else {
				if (t > 1 && Formation.map [i + 1, j] != 0) return false;
				if (t > 2 && Formation.map [i - 1, j] != 0) return false;
				if (t == 4 && Formation.map [i + 2, j] != 0) return false;
			}
		}
	} else {
		if (Formation.map2 [i, j] != 0) {
			return false;
		} else {
			if (r == 0)	{
				if (t > 1 && Formation.map2 [i, j + 1] != 0) return false;
				if (t > 2 && Formation.map2 [i, j - 1] != 0) return false;
				if (t == 4 && Formation.map2 [i, j + 2] != 0) return false;
			} else {
				if (t > 1 && Formation.map2 [i + 1, j] != 0) return false;
				if (t > 2 && Formation.map2 [i - 1, j] != 0) return false;
				if (t == 4 && Formation.map2 [i + 2, j] != 0) return false;
			}
		}
	}
	return true;
}

// t: type of boat
// i, j: pivot position (x=j, y=i)
// r: rotation (0-> horizontal, 1->vertical)
private void FillMap (int i, int j, int r, int t, int k){
	// First subtracts 1 from every cell in the boat's box, widened by one cell per side and
	// clipped to the grid, then overwrites the boat's own cells with t. Example: a size-1 boat at
	// (0,0) turns (0,0), (0,1), (1,0) and (1,1) into -1, then (0,0) into 1; a second neighbouring
	// boat would take (0,1) to -2.
	inMap [k] = true;
	int a, b;
	Vector3 pos = new Vector3();
	if (!Formation.player2turn) {
		Formation.pivot [k] = new Vector2 (i, j);
		if (t == 1) {
			for (a= max(0,i-1); a<= min(9,i+1); a++){	
				for (b= max(0,j-1); b<= min(9,j+1); b++){	
					Formation.map[a, b] -= 1;
				}
			}
			Formation.map [i, j] = 1;
			// A size-1 boat is centred on cell (i,j) and keeps its current rotation.
			pos.x = 0.5f * (xy [j].transform.position.x + xy [j + 1].transform.position.x);
			pos.y = 0.5f * (xy [i].transform.position.y + xy [i + 1].transform.position.y);
			boat [k].transform.position = new Vector3 (pos.x, pos.y, boat [k].transform.position.z);
		} else if (t == 2) {
			if (r == 0) {
				for (a= max(0,i-1); a<= min(9,i+1); a++){	
					for (b= max(0,j-1); b<= min(9,j+2); b++){	
						Formation.map[a, b] -= 1;
					}
				}
				Formation.map [i, j] = 2;
				Formation.map [i, j + 1] = 2;
				// An even-length boat is centred on grid line j+1, which is the middle of both the
				// size-2 span j..j+1 and the size-4 span j-1..j+2.
				pos.x = xy [j + 1].transform.position.x;
				pos.y = 0.5f * (xy [i].transform.position.y + xy [i + 1].transform.position.y);
				// Rotating by minus the current z leaves the boat at z 0 (horizontal); the
				// vertical branches rotate by 90 minus z to reach 90.
				boat [k].transform.Rotate (0, 0, -boat [k].transform.rotation.eulerAngles.z);
			} else {
				for (a= max(0,i-1); a<= min(9,i+2); a++){	
					for (b= max(0,j-1); b<= min(9,j+1); b++){	
						Formation.map[a, b] -= 1;
					}
				}
				Formation.map [i, j] = 2;
				Formation.map [i + 1, j] = 2;
				pos.x = 0.5f * (xy [j].transform.position.x + xy [j + 1].transform.position.x);
				pos.y = xy [i + 1].transform.position.y;
				boat [k].transform.Rotate (0, 0, 90 - boat [k].transform.rotation.eulerAngles.z);
			}
			boat [k].transform.position = new Vector3 (pos.x, pos.y, boat [k].transform.position.z);
		} else if (t == 3) {
			if (r == 0) {
				for (a= max(0,i-1); a<= min(9,i+1); a++){	
					for (b= max(0,j-2); b<= min(9,j+2); b++){	
						Formation.map[a, b] -= 1;
					}
				}
				Formation.map [i, j - 1] = 3;
				Formation.map [i, j] = 3;
				Formation.map [i, j + 1] = 3;
				pos.x = 0.5f * (xy [j].transform.position.x + xy [j + 1].transform.position.x);
				pos.y = 0.5f * (xy [i].transform.position.y + xy [i + 1].transform.position.y);
				boat [k].transform.Rotate (0, 0, -boat [k].transform.rotation.eulerAngles.z);
			} else {
				for (a= max(0,i-2); a<= min(9,i+2); a++){	
					for (b= max(0,j-1); b<= min(9,j+1); b++){	
						Formation.map[a, b] -= 1;
					}
				}
				Formation.map [i - 1, j] = 3;
				Formation.map [i, j] = 3;
				Formation.map [i + 1, j] = 3;
				pos.x = 0.5f * (xy [j].transform.position.x + xy [j + 1].transform.position.x);
				pos.y = 0.5f * (xy [i].transform.position.y + xy [i + 1].transform.position.y);
				boat [k].transform.Rotate (0, 0, 90 - boat [k].transform.rotation.eulerAngles.z);
			}
			boat [k].transform.position = new Vector3 (pos.x, pos.y, boat [k].transform.position.z);
		} else if (t == 4) {
			if (r == 0) {
				for (a= max(0,i-1); a<= min(9,i+1); a++){	
					for (b= max(0,j-2); b<= min(9,j+3); b++){	
						Formation.map[a, b] -= 1;
					}
				}
				Formation.map [i, j - 1] = 4;
				Formation.map [i, j] = 4;
				Formation.map [i, j + 1] = 4;
				Formation.map [i, j + 2] = 4;
				pos.x = xy [j + 1].transform.position.x;
				pos.y = 0.5f * (xy [i].transform.position.y + xy [i + 1].transform.position.y);
				boat [k].transform.Rotate (0, 0, -boat [k].transform.rotation.eulerAngles.z);
			} else {
				for (a= max(0,i-2); a<= min(9,i+3); a++){	
					for (b= max(0,j-1); b<= min(9,j+1); b++){	
						Formation.map[a, b] -= 1;
					}
				}
				Formation.map [i - 1, j] = 4;
				Formation.map [i, j] = 4;
				Formation.map [i + 1, j] = 4;
				Formation.map [i + 2, j] = 4;
				pos.x = 0.5f * (xy [j].transform.position.x + xy [j + 1].transform.position.x);
				pos.y = xy [i + 1].transform.position.y;
				boat [k].transform.Rotate (0, 0, 90 - boat [k].transform.rotation.eulerAngles.z);
			}
			boat [k].transform.position = new Vector3 (pos.x, pos.y, boat [k].transform.position.z);
		}
	} else {
		// Same steps as the player-1 branch, applied to map2 and pivot2.
		Formation.pivot2 [k] = new Vector2 (i, j);
		if (t == 1) {
			for (a= max(0,i-1); a<= min(9,i+1); a++){	
				for (b= max(0,j-1); b<= min(9,j+1); b++){	
					Formation.map2[a, b] -= 1;
				}
			}
			Formation.map2 [i, j] = 1;
			pos.x = 0.5f * (xy [j].transform.position.x + xy [j + 1].transform.position.x);
			pos.y = 0.5f * (xy [i].transform.position.y + xy [i + 1].transform.position.y);
			boat [k].transform.position = new Vector3 (pos.x, pos.y, boat [k].transform.position.z);
		} else if (t == 2) {
			if (r == 0) {
				for (a= max(0,i-1); a<= min(9,i+1); a++){	
					for (b= max(0,j-1); b<= min(9,j+2); b++){	
						Formation.map2[a, b] -= 1;
					}
				}
				Formation.map2 [i, j] = 2;
				Formation.map2 [i, j + 1] = 2;
				pos.x = xy [j + 1].transform.position.x;
				pos.y = 0.5f * (xy [i].transform.position.y + xy [i + 1].transform.position.y);
				boat [k].transform.Rotate (0, 0, -boat [k].transform.rotation.eulerAngles.z);
			} else {
				for (a= max(0,i-1); a<= min(9,i+2); a++){	
					for (b= max(0,j-1); b<= min(9,j+1); b++){	
						Formation.map2[a, b] -= 1;
					}
				}
				Formation.map2 [i, j] = 2;
				Formation.map2 [i + 1, j] = 2;
				pos.x = 0.5f * (xy [j].transform.position.x + xy [j + 1].transform.position.x);
				pos.y = xy [i + 1].transform.position.y;
				boat [k].transform.Rotate (0, 0, 90 - boat [k].transform.rotation.eulerAngles.z);
			}
			boat [k].transform.position = new Vector3 (pos.x, pos.y, boat [k].transform.position.z);
		} else if (t == 3) {
			if (r == 0) {
				for (a= max(0,i-1); a<= min(9,i+1); a++){	
					for (b= max(0,j-2); b<= min(9,j+2); b++){	
						Formation.map2[a, b] -= 1;
					}
				}
				Formation.map2 [i, j - 1] = 3;
				Formation.map2 [i, j] = 3;
				Formation.map2 [i, j + 1] = 3;
				pos.x = 0.5f * (xy [j].transform.position.x + xy [j + 1].transform.position.x);
				pos.y = 0.5f * (xy [i].transform.position.y + xy [i + 1].transform.position.y);
				boat [k].transform.Rotate (0, 0, -boat [k].transform.rotation.eulerAngles.z);
			} else {
				for (a= max(0,i-2); a<= min(9,i+2); a++){	
					for (b= max(0,j-1); b<= min(9,j+1); b++){	
						Formation.map2[a, b] -= 1;
					}
				}
				Formation.map2 [i - 1, j] = 3;
				Formation.map2 [i, j] = 3;
				Formation.map2 [i + 1, j] = 3;
				pos.x = 0.5f * (xy [j].transform.position.x + xy [j + 1].transform.position.x);
				pos.y = 0.5f * (xy [i].transform.position.y + xy [i + 1].transform.position.y);
				boat [k].transform.Rotate (0, 0, 90 - boat [k].transform.rotation.eulerAngles.z);
			}
			boat [k].transform.position = new Vector3 (pos.x, pos.y, boat [k].transform.position.z);
		} else if (t == 4) {
			if (r == 0) {
				for (a= max(0,i-1); a<= min(9,i+1); a++){	
					for (b= max(0,j-2); b<= min(9,j+3); b++){	
						Formation.map2[a, b] -= 1;
					}
				}
				Formation.map2 [i, j - 1] = 4;
				Formation.map2 [i, j] = 4;
				Formation.map2 [i, j + 1] = 4;
				Formation.map2 [i, j + 2] = 4;
				pos.x = xy [j + 1].transform.position.x;
				pos.y = 0.5f * (xy [i].transform.position.y + xy [i + 1].transform.position.y);
				boat [k].transform.Rotate (0, 0, -boat [k].transform.rotation.eulerAngles.z);
			} else {
				for (a= max(0,i-2); a<= min(9,i+3); a++){	
					for (b= max(0,j-1); b<= min(9,j+1); b++){	
						Formation.map2[a, b] -= 1;
					}
				}
				Formation.map2 [i - 1, j] = 4;
				Formation.map2 [i, j] = 4;
				Formation.map2 [i + 1, j] = 4;
				Formation.map2 [i + 2, j] = 4;
				pos.x = 0.5f * (xy [j].transform.position.x + xy [j + 1].transform.position.x);
				pos.y = xy [i + 1].transform.position.y;
				boat [k].transform.Rotate (0, 0, 90 - boat [k].transform.rotation.eulerAngles.z);
			}
			boat [k].transform.position = new Vector3 (pos.x, pos.y, boat [k].transform.position.z);
		}
	}
}

IEnumerator GoToGame() {
	// The black overlay starts fully transparent and gains 0.2 alpha per frame, reaching opaque
	// after five frames; then InGame loads.
	black.gameObject.SetActive (true);
	black.color = Vector4.zero;
	for (int i=1; i<=5; i++) {
		yield return null;
		black.color = new Vector4 (0f,0f,0f,0.2f*i);
	}
	Application.LoadLevel ("InGame");
}

}
