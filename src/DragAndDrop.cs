/*
 * Lets the player drag a ship onto a 10x10 placement grid, snap it to cells and turn it, keeping
 * the shared occupancy map in Formation in step. A cell holding a positive value is a ship cell
 * and stores that ship's length. A negative value counts how many placed ships have a border box
 * covering the cell. Each ship's tag, parsed as an int, picks its length and its slot in the pivot
 * arrays. A drag lifts the ship off the map with EraseTrace, shows a good or bad cross on each
 * frame while it moves, and on release either writes the new spot with FillMap or puts the old one
 * back. Formation.player2turn chooses map/pivot or map2/pivot2 throughout.
 */
using UnityEngine;

public class DragAndDrop : MonoBehaviour {
	/// <summary>
	/// badV/badH and goodV/goodH are the vertical and horizontal bars of the red and green cross
	/// shown over the pivot cell while dragging. d0 is the prefab copied once per cell for the
	/// border markers.
	/// </summary>
	public GameObject badV, badH, goodV, goodH, d0;
	/// <summary>
	/// Created only on the ship tagged "0", so one object draws the border markers for the whole
	/// board. Indexed [row, column].
	/// </summary>
	GameObject[,] markers;
	bool isDragging = false;
	Vector3 mousePos;
	/// <summary>
	/// The ship's resting spot off the board, restored when a ship that was never placed is dropped
	/// somewhere invalid.
	/// </summary>
	Vector2 posBegin;
	/// <summary>
	/// Eleven grid lines around ten cells. The x of xy[k] bounds columns and the y bounds rows,
	/// with y falling as the row index rises, so cell (row i, column j) spans xy[j].x..xy[j+1].x
	/// and xy[i].y..xy[i+1].y.
	/// </summary>
	public GameObject[] xy = new GameObject[11];

	void Start () {
		// Read before any placement moves the ship, so it holds the position set in the scene.
		posBegin = transform.position;
		if(tag == "0")
		{
			markers = new GameObject[10, 10];
			for(int i = 0; i < 10; i++)
			{
				for(int j = 0; j < 10; j++)
				{
					markers [i, j] = (GameObject)Instantiate (d0);
					// Each marker sits at the centre of its cell: column j is the midpoint of
					// xy[j].x and xy[j+1].x, and row i is the midpoint of the matching y values.
					markers [i, j].transform.position = new Vector3 ((xy[j].transform.position.x+xy[j+1].transform.position.x)/2, (xy[i].transform.position.y+xy[i+1].transform.position.y)/2);
					markers [i, j].SetActive (false);
				}
			}
		}
	}

	void Update () {
		if(Input.GetMouseButtonDown(0) && isDragging == false)
		{
			// A zero direction makes this a point test at the cursor. Every ship runs the same
			// test, and only the one whose tag matches the collider starts a drag.
			RaycastHit2D hit = Physics2D.Raycast (Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
			if (hit.collider != null && hit.collider.tag.Equals (gameObject.tag)) {
				// r is 0 for an unturned (horizontal) ship, within 1 degree of 0 either way, since
				// turning back can leave the angle just under 360; any other angle counts as turned.
				int r=0;
				if (transform.rotation.eulerAngles.z < 1 || transform.rotation.eulerAngles.z > 359)
					r = 0;
				else
					r = 1;
				int type=0;
				// Tags 0-3 are length 1, 4-6 length 2, 7-8 length 3 and 9 length 4, so a tag that
				// is not a number throws here.
				if (int.Parse (tag) < 4)
					type = 1;
				else if (int.Parse (tag) < 7)
					type = 2;
				else if (int.Parse (tag) < 9)
					type = 3;
				else
					type = 4;
				
				int pivotColumn=0, pivotRow=0;
				// Each player has a separate pivot table. Pivot x is the row and y is the column
				// of the pivot cell.
				if (Formation.player2turn == false) {
					pivotRow = (int)Formation.pivot [int.Parse (tag)].x;
					pivotColumn = (int)Formation.pivot [int.Parse (tag)].y;
				} else {
					pivotRow = (int)Formation.pivot2 [int.Parse (tag)].x;
					pivotColumn = (int)Formation.pivot2 [int.Parse (tag)].y;
				}
				// Lift the ship off the map before dragging, so its own cells and border don't
				// make its current or nearby spots read as blocked. Pivot x holds the row FillMap
				// got as i.
				EraseTrace (pivotRow, pivotColumn, r, type);
				// Until the button is released, Drag runs every frame and the ship is off the map.
				isDragging = true;
			}
		}

		if(Input.GetMouseButtonUp(0) && isDragging)
		{
			// The flag is cleared before snapping, so the next press can pick up a ship again.
			isDragging = false;
			setRightPosition ();
			HideGoodBad ();
		}
		if(isDragging)
		{
			Drag ();
		}
		// A rotate request applies only to the ship named in SetFormation.controlling, which
		// FillMap sets to the last ship placed.
		if(SetFormation.isRotating && SetFormation.controlling.ToString() == tag)
		{
			Rotate ();
		}

		// Each frame the tag "0" ship shows a marker on every cell of the active player's map that
		// is negative. Those are the cells inside some ship's border but not part of a ship.
		if (tag == "0") 
		{
			if(Formation.player2turn==false)
				for(int i=0; i<10; i++)
					for (int j = 0; j < 10; j++) 
					{
						if(Formation.map[i,j]<0)
							markers[i, j].SetActive (true);
						else
							markers[i, j].SetActive (false);
					}
			else
				for(int i=0; i<10; i++)
					for (int j = 0; j < 10; j++) 
					{
						if(Formation.map2[i,j]<0)
							markers[i, j].SetActive (true);
						else
							markers[i, j].SetActive (false);
					}
		}
	}

	/// <summary>
	/// min and max clamp the border boxes in FillMap and EraseTrace to rows and columns 0-9, so
	/// boxes that reach past an edge are cut off there.
	/// </summary>
	int min(int a, int b)
	{
		if (a < b)
			return a;
		return b;
	}

	int max(int a, int b)
	{
		if (a > b)
			return a;
		return b;
	}

	/// <summary>
	/// Returns true only when every cell the ship would cover, given its pivot (row i, column j),
	/// turn r and length t, is exactly 0. This means the cell is neither a ship cell nor inside
	/// another ship's border. Callers must first keep all those cells on the board, because no
	/// index is checked here.
	/// </summary>
	bool OkPos(int i, int j, int r, int t)
	{
		//Coi ngôi sao là ô pivot.

		if (Formation.player2turn == false) {
			if (Formation.map [i, j] != 0)
				return false;
			// Horizontal layout, relative to the pivot column: length 2 uses j and j+1, length 3
			// adds j-1, and length 4 adds j+2 as well. The vertical branch uses the same offsets
			// on the row.
			if (r == 0) {
				if (t > 1 && Formation.map [i, j + 1] != 0)
					return false;
				if (t > 2 && Formation.map [i, j - 1] != 0)
					return false;
				if (t == 4 && Formation.map [i, j + 2] != 0)
					return false;
			} else {
				if (t > 1 && Formation.map [i + 1, j] != 0)
					return false;
				if (t > 2 && Formation.map [i - 1, j] != 0)
					return false;
				if (t == 4 && Formation.map [i + 2, j] != 0)
					return false;
			}
		} else {
			if (Formation.map2 [i, j] != 0)
				return false;
			if (r == 0) {
				if (t > 1 && Formation.map2 [i, j + 1] != 0)
					return false;
				if (t > 2 && Formation.map2 [i, j - 1] != 0)
					return false;
				if (t == 4 && Formation.map2 [i, j + 2] != 0)
					return false;
			} else {
				if (t > 1 && Formation.map2 [i + 1, j] != 0)
					return false;
				if (t > 2 && Formation.map2 [i - 1, j] != 0)
					return false;
				if (t == 4 && Formation.map2 [i + 2, j] != 0)
					return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Writes a ship onto the active map at pivot (i, j), records the pivot, and moves and turns
	/// the ship so that it lines up with those cells. The caller must already have checked the
	/// cells with OkPos or be restoring a spot that was valid before. EraseTrace undoes exactly
	/// this box.
	/// </summary>
	void FillMap(int i, int j, int r, int t) //i,j la chieu doc, ngang
	{
		//Mình lấy pivot là ngôi sao.
		SetFormation.inMap [int.Parse (tag)] = true;
		Vector3 pos = new Vector3 ();
		if (Formation.player2turn == false) {
			Formation.pivot[int.Parse(tag)] = new Vector2(i, j);
			if (t == 1) {
				// Every cell of the box around the ship, including the ship cells, is lowered by
				// one. The ship cells are then overwritten with the length. Example: a length-1
				// ship at (0,0) sets (0,0) to 1, and (0,1), (1,0) and (1,1) each drop by 1.
				for (int x = max(0, i - 1); x <= min(9, i + 1); x++)
					for (int y = max(0, j - 1); y <= min(9, j + 1); y++)
						Formation.map [x, y]--;
				Formation.map [i, j] = 1;
				pos.x = 0.5f*(xy [j].transform.position.x + xy [j + 1].transform.position.x);
				pos.y = 0.5f*(xy [i].transform.position.y + xy [i + 1].transform.position.y);
				transform.position = new Vector3 (pos.x, pos.y, transform.position.z);

			} else if (t == 2) {
				if (r == 0) {
					for (int x = max(0, i - 1); x <= min(9, i + 1); x++)
						for (int y = max(0, j - 1); y <= min(9, j + 2); y++)
							Formation.map [x, y]--;
					Formation.map [i, j] = 2;
					Formation.map [i, j + 1] = 2;
					// A length-2 ship centred between its two cells sits on the grid line xy[j+1].
					// The vertical case uses xy[i+1].y for the same reason.
					pos.x = xy [j + 1].transform.position.x;
					pos.y = 0.5f * (xy [i].transform.position.y + xy [i + 1].transform.position.y);
					// Rotating by minus the current angle leaves the ship at exactly 0 degrees.
					// The vertical branches use 90 minus the angle to land on exactly 90.
					transform.Rotate (0, 0, 0 - transform.rotation.eulerAngles.z);
				}
				else {
					for (int x = max(0, i - 1); x <= min(9, i + 2); x++)
						for (int y = max(0, j - 1); y <= min(9, j + 1); y++)
							Formation.map [x, y]--;
					Formation.map [i, j] = 2;
					Formation.map [i + 1, j] = 2;
					pos.x = 0.5f * (xy [j].transform.position.x + xy [j + 1].transform.position.x);
					pos.y = xy [i+1].transform.position.y;
					transform.Rotate(0, 0, 90 - transform.rotation.eulerAngles.z);
				}
				transform.position = new Vector3 (pos.x, pos.y, transform.position.z);

			} else if (t == 3) {
				if (r == 0) {
					// Length 3 is centred on the pivot, so its box runs two cells either side
					// along the ship. Example: pivot (0,1) horizontal covers rows 0-1 and columns
					// 0-3, sets (0,0), (0,1) and (0,2) to 3, and lowers the other five cells to
					// -1.
					for (int x = max (0, i - 1); x <= min (9, i + 1); x++)
						for (int y = max (0, j - 2); y <= min (9, j + 2); y++)
							Formation.map [x, y]--;
					Formation.map [i, j -1] = 3;
					Formation.map [i, j] = 3;
					Formation.map [i, j + 1] = 3;
					pos.x = 0.5f*(xy [j].transform.position.x + xy [j + 1].transform.position.x);
					pos.y = 0.5f * (xy [i].transform.position.y + xy [i + 1].transform.position.y);
					transform.Rotate (0, 0, 0 - transform.rotation.eulerAngles.z);
				} else {
					for (int x = max (0, i - 2); x <= min (9, i + 2); x++)
						for (int y = max (0, j - 1); y <= min (9, j + 1); y++)
							Formation.map [x, y]--;
					Formation.map [i - 1, j] = 3;
					Formation.map [i, j] = 3;
					Formation.map [i + 1, j] = 3;
					pos.x = 0.5f * (xy [j].transform.position.x + xy [j + 1].transform.position.x);
					pos.y = 0.5f*(xy [i].transform.position.y + xy [i + 1].transform.position.y);
					transform.Rotate (0, 0, 90 - transform.rotation.eulerAngles.z);
				}
				transform.position = new Vector3 (pos.x, pos.y, transform.position.z);
			} else if (t == 4) {
				if (r == 0) {
					// The length-4 box runs from j-2 to j+3 because the cells are j-1..j+2, and
					// the ship's centre is the grid line xy[j+1], as in the length-2 case.
					for (int x = max(0, i - 1); x <= min(9, i + 1); x++)
						for (int y = max(0, j - 2); y <= min(9, j + 3); y++)
							Formation.map [x, y]--;
					Formation.map [i, j-1] = 4;
					Formation.map [i, j] = 4;
					Formation.map [i, j + 1] = 4;
					Formation.map [i, j + 2] = 4;
					pos.x = xy [j + 1].transform.position.x;
					pos.y = 0.5f * (xy [i].transform.position.y + xy [i + 1].transform.position.y);
					transform.Rotate (0, 0, 0 - transform.rotation.eulerAngles.z);
				} else {
					for (int x = max(0, i - 2); x <= min(9, i + 3); x++)
						for (int y = max(0, j - 1); y <= min(9, j + 1); y++)
							Formation.map [x, y]--;
					Formation.map [i - 1, j] = 4;
					Formation.map [i, j] = 4;
					Formation.map [i + 1, j] = 4;
					Formation.map [i + 2, j] = 4;
					pos.x = 0.5f * (xy [j].transform.position.x + xy [j + 1].transform.position.x);
					pos.y = xy [i+1].transform.position.y;
					transform.Rotate (0, 0, 90 - transform.rotation.eulerAngles.z);
				}
				transform.position = new Vector3 (pos.x, pos.y, transform.position.z);
			}
		} else {
			// Same layout as above, written to player 2's map and pivot table.
			Formation.pivot2[int.Parse(tag)] = new Vector2(i, j);
			if (t == 1) {
				for (int x = max(0, i - 1); x <= min(9, i + 1); x++)
					for (int y = max(0, j - 1); y <= min(9, j + 1); y++)
						Formation.map2 [x, y]--;
				Formation.map2 [i, j] = 1;
				pos.x = 0.5f*(xy [j].transform.position.x + xy [j + 1].transform.position.x);
				pos.y = 0.5f*(xy [i].transform.position.y + xy [i + 1].transform.position.y);
				transform.position = new Vector3 (pos.x, pos.y, transform.position.z);

			} else if (t == 2) {
				if (r == 0) {
					for (int x = max(0, i - 1); x <= min(9, i + 1); x++)
						for (int y = max(0, j - 1); y <= min(9, j + 2); y++)
							Formation.map2 [x, y]--;
					Formation.map2 [i, j] = 2;
					Formation.map2 [i, j + 1] = 2;
					pos.x = xy [j + 1].transform.position.x;
					pos.y = 0.5f * (xy [i].transform.position.y + xy [i + 1].transform.position.y);
					transform.Rotate (0, 0, 0 - transform.rotation.eulerAngles.z);
				}
				else {
					for (int x = max(0, i - 1); x <= min(9, i + 2); x++)
						for (int y = max(0, j - 1); y <= min(9, j + 1); y++)
							Formation.map2 [x, y]--;
					Formation.map2 [i, j] = 2;
					Formation.map2 [i + 1, j] = 2;
					pos.x = 0.5f * (xy [j].transform.position.x + xy [j + 1].transform.position.x);
					pos.y = xy [i+1].transform.position.y;
					transform.Rotate(0, 0, 90 - transform.rotation.eulerAngles.z);
				}
				transform.position = new Vector3 (pos.x, pos.y, transform.position.z);

			} else if (t == 3) {
				if (r == 0) {
					for (int x = max (0, i - 1); x <= min (9, i + 1); x++)
						for (int y = max (0, j - 2); y <= min (9, j + 2); y++)
							Formation.map2 [x, y]--;
					Formation.map2 [i, j -1] = 3;
					Formation.map2 [i, j] = 3;
					Formation.map2 [i, j + 1] = 3;
					pos.x = 0.5f*(xy [j].transform.position.x + xy [j + 1].transform.position.x);
					pos.y = 0.5f * (xy [i].transform.position.y + xy [i + 1].transform.position.y);
					transform.Rotate (0, 0, 0 - transform.rotation.eulerAngles.z);
				} else {
					for (int x = max (0, i - 2); x <= min (9, i + 2); x++)
						for (int y = max (0, j - 1); y <= min (9, j + 1); y++)
							Formation.map2 [x, y]--;
					Formation.map2 [i - 1, j] = 3;
					Formation.map2 [i, j] = 3;
					Formation.map2 [i + 1, j] = 3;
					pos.x = 0.5f * (xy [j].transform.position.x + xy [j + 1].transform.position.x);
					pos.y = 0.5f*(xy [i].transform.position.y + xy [i + 1].transform.position.y);
					transform.Rotate (0, 0, 90 - transform.rotation.eulerAngles.z);
				}
				transform.position = new Vector3 (pos.x, pos.y, transform.position.z);
			} else if (t == 4) {
				if (r == 0) {
					for (int x = max(0, i - 1); x <= min(9, i + 1); x++)
						for (int y = max(0, j - 2); y <= min(9, j + 3); y++)
							Formation.map2 [x, y]--;
					Formation.map2 [i, j-1] = 4;
					Formation.map2 [i, j] = 4;
					Formation.map2 [i, j + 1] = 4;
					Formation.map2 [i, j + 2] = 4;
					pos.x = xy [j + 1].transform.position.x;
					pos.y = 0.5f * (xy [i].transform.position.y + xy [i + 1].transform.position.y);
					transform.Rotate (0, 0, 0 - transform.rotation.eulerAngles.z);
				} else {
					for (int x = max(0, i - 2); x <= min(9, i + 3); x++)
						for (int y = max(0, j - 1); y <= min(9, j + 1); y++)
							Formation.map2 [x, y]--;
					Formation.map2 [i - 1, j] = 4;
					Formation.map2 [i, j] = 4;
					Formation.map2 [i + 1, j] = 4;
					Formation.map2 [i + 2, j] = 4;
					pos.x = 0.5f * (xy [j].transform.position.x + xy [j + 1].transform.position.x);
					pos.y = xy [i+1].transform.position.y;
					transform.Rotate (0, 0, 90 - transform.rotation.eulerAngles.z);
				}
				transform.position = new Vector3 (pos.x, pos.y, transform.position.z);
			}
		}
		// The ship just placed becomes the target of the next rotate request.
		SetFormation.controlling = int.Parse (tag);
	}

	/// <summary>
	/// Undoes FillMap for the ship at pivot (i, j) with turn r and length t, using the same box.
	/// Its result is correct only if r and t match the values used when the ship was written.
	/// </summary>
	void EraseTrace(int i, int j, int r, int t)
	{
		// A negative pivot row marks a ship that is not on the board, so there is nothing to
		// remove.
		if (i < 0)
			return;

		if (Formation.player2turn == false) {
			if (t == 1) {
				// Positive cells are this ship's own cells, because a ship cell is never inside
				// another ship's border, so they go straight back to 0. Border cells are raised by
				// one. Example: a cell bordering two ships holds -2 and becomes -1, so its marker
				// stays lit.
				for (int x = max(0, i - 1); x <= min(9, i + 1); x++)
					for (int y = max(0, j - 1); y <= min(9, j + 1); y++)
						if (Formation.map [x, y] > 0)
							Formation.map [x, y] = 0;
						else
							Formation.map [x, y]++;
			} else if (t == 2) {
				if (r == 0) {
					for (int x = max(0, i - 1); x <= min(9, i + 1); x++)
						for (int y = max(0, j - 1); y <= min(9, j + 2); y++) {
							if (Formation.map [x, y] > 0)
								Formation.map [x, y] = 0;
							else
								Formation.map [x, y]++;
						}
				}
				else {
					for (int x = max(0, i - 1); x <= min(9, i + 2); x++)
						for (int y = max(0, j - 1); y <= min(9, j + 1); y++) {
							if (Formation.map [x, y] > 0)
								Formation.map [x, y] = 0;
							else
								Formation.map [x, y]++;
						}
				}

			} else if (t == 3) {
				if (r == 0) {
					for (int x = max (0, i - 1); x <= min (9, i + 1); x++)
						for (int y = max (0, j - 2); y <= min (9, j + 2); y++) {
							if (Formation.map [x, y] > 0)
								Formation.map [x, y] = 0;
							else
								Formation.map [x, y]++;
						}
				} else {
					for (int x = max (0, i - 2); x <= min (9, i + 2); x++)
						for (int y = max (0, j - 1); y <= min (9, j + 1); y++) {
							if (Formation.map [x, y] > 0)
								Formation.map [x, y] = 0;
							else
								Formation.map [x, y]++;
						}
				}

			} else if (t == 4) {
				if (r == 0) {
					for (int x = max(0, i - 1); x <= min(9, i + 1); x++)
						for (int y = max(0, j - 2); y <= min(9, j + 3); y++) {
							if (Formation.map [x, y] > 0)
								Formation.map [x, y] = 0;
							else
								Formation.map [x, y]++;
						}
				} else {
					for (int x = max(0, i - 2); x <= min(9, i + 3); x++)
						for (int y = max(0, j - 1); y <= min(9, j + 1); y++) {
							if (Formation.map [x, y] > 0)
								Formation.map [x, y] = 0;
							else
								Formation.map [x, y]++;
						}
				}
			}
		} else {
			if (t == 1) {
				for (int x = max(0, i - 1); x <= min(9, i + 1); x++)
					for (int y = max(0, j - 1); y <= min(9, j + 1); y++)
						if (Formation.map2 [x, y] > 0)
							Formation.map2 [x, y] = 0;
						else
							Formation.map2 [x, y]++;
			} else if (t == 2) {
				if (r == 0) {
					for (int x = max(0, i - 1); x <= min(9, i + 1); x++)
						for (int y = max(0, j - 1); y <= min(9, j + 2); y++) {
							if (Formation.map2 [x, y] > 0)
								Formation.map2 [x, y] = 0;
							else
								Formation.map2 [x, y]++;
						}
				}
				else {
					for (int x = max(0, i - 1); x <= min(9, i + 2); x++)
						for (int y = max(0, j - 1); y <= min(9, j + 1); y++) {
							if (Formation.map2 [x, y] > 0)
								Formation.map2 [x, y] = 0;
							else
								Formation.map2 [x, y]++;
						}
				}

			} else if (t == 3) {
				if (r == 0) {
					for (int x = max (0, i - 1); x <= min (9, i + 1); x++)
						for (int y = max (0, j - 2); y <= min (9, j + 2); y++) {
							if (Formation.map2 [x, y] > 0)
								Formation.map2 [x, y] = 0;
							else
								Formation.map2 [x, y]++;
						}
				} else {
					for (int x = max (0, i - 2); x <= min (9, i + 2); x++)
						for (int y = max (0, j - 1); y <= min (9, j + 1); y++) {
							if (Formation.map2 [x, y] > 0)
								Formation.map2 [x, y] = 0;
							else
								Formation.map2 [x, y]++;
						}
				}

			} else if (t == 4) {
				if (r == 0) {
					for (int x = max(0, i - 1); x <= min(9, i + 1); x++)
						for (int y = max(0, j - 2); y <= min(9, j + 3); y++) {
							if (Formation.map2 [x, y] > 0)
								Formation.map2 [x, y] = 0;
							else
								Formation.map2 [x, y]++;
						}
				} else {
					for (int x = max(0, i - 2); x <= min(9, i + 3); x++)
						for (int y = max(0, j - 1); y <= min(9, j + 1); y++) {
							if (Formation.map2 [x, y] > 0)
								Formation.map2 [x, y] = 0;
							else
								Formation.map2 [x, y]++;
						}
				}
			}
		}
	}

	/// <summary>
	/// Handles one rotate request for this ship. It reads the current turn and pivot, lifts the
	/// ship off the map, and tries the other orientation around the same pivot cell. If the new
	/// orientation does not fit, the old orientation is written back.
	/// </summary>
	void Rotate()
	{
		int r=0;
		if (transform.rotation.eulerAngles.z < 1 || transform.rotation.eulerAngles.z > 359)
			r = 0;
		else
			r = 1;
		int type=0;
		if (int.Parse (tag) < 4)
			type = 1;
		else if (int.Parse (tag) < 7)
			type = 2;
		else if (int.Parse (tag) < 9)
			type = 3;
		else
			type = 4;

		int pivotColumn=0, pivotRow=0;
		if (Formation.player2turn == false) {
			pivotRow = (int)Formation.pivot [int.Parse (tag)].x;
			pivotColumn = (int)Formation.pivot [int.Parse (tag)].y;
		} else {
			pivotRow = (int)Formation.pivot2 [int.Parse (tag)].x;
			pivotColumn = (int)Formation.pivot2 [int.Parse (tag)].y;
		}

		// The request is cleared first, so it is handled once even when nothing changes.
		SetFormation.isRotating = false;
		// A length-1 ship looks the same in both orientations.
		if (type == 1)
			return;
		// The ship must be off the map before OkPos runs, or its own cells and border would block
		// the new orientation.
		EraseTrace (pivotRow, pivotColumn, r, type);
		if (type == 2) {
			if (r == 1) {
				// Going from vertical to horizontal, a length-2 ship needs pivotColumn to be at most
				// 8 so that j+1 stays on the board.
				if (pivotColumn > 8 || pivotRow > 9 || pivotColumn < 0 || pivotRow < 0 || !OkPos(pivotRow, pivotColumn, 1-r, 2))
				{
					// The new orientation does not fit, so the ship is written back at the same
					// pivot in its old orientation.
					FillMap (pivotRow, pivotColumn, r, type);
					return;
				}
				transform.Rotate (0, 0, 90);
			} else {
				// Going from horizontal to vertical needs the row below the pivot, so the pivot
				// row must be at most 8.
				if (pivotColumn > 9 || pivotRow > 8 || pivotColumn < 0 || pivotRow < 0 || !OkPos(pivotRow, pivotColumn, 1-r, 2))
				{
					FillMap (pivotRow, pivotColumn, r, type);
					return;
				}
				transform.Rotate (0, 0, -90);
			}
			FillMap (pivotRow, pivotColumn, 1-r, type);
		} else if (type == 3) {
			if (r == 1) {
				// Length 3 turned horizontal needs the columns on both sides of the pivot, so the
				// column must be in the range 1-8.
				if (pivotColumn > 8 || pivotRow > 9 || pivotColumn < 1 || pivotRow < 0 || !OkPos(pivotRow, pivotColumn, 1-r, 3))
				{
					FillMap (pivotRow, pivotColumn, r, type);
					return;
				}
				transform.Rotate (0, 0, 90);
			} else {
				// Length 3 turned vertical needs the rows above and below the pivot, so the row
				// must be in the range 1-8.
				if (pivotColumn > 9 || pivotRow > 8 || pivotColumn < 0 || pivotRow < 1 || !OkPos(pivotRow, pivotColumn, 1-r, 3))
				{
					FillMap (pivotRow, pivotColumn, r, type);
					return;
				}
				transform.Rotate (0, 0, -90);
			}
			FillMap (pivotRow, pivotColumn, 1-r, type);
		} else if (type == 4) {
			if (r == 1) {
				// Length 4 turned horizontal covers columns j-1..j+2, so the pivot column must be
				// in the range 1-7. The vertical check below limits the row in the same way.
				if (pivotColumn > 7 || pivotRow > 9 || pivotColumn < 1 || pivotRow < 0 || !OkPos(pivotRow, pivotColumn, 1-r, 4))
				{
					FillMap (pivotRow, pivotColumn, r, type);
					return;
				}
				transform.Rotate (0, 0, 90);
			} else {
				if (pivotColumn > 9 || pivotRow > 7 || pivotColumn < 0 || pivotRow < 1 || !OkPos(pivotRow, pivotColumn, 1-r, 4))
				{
					FillMap (pivotRow, pivotColumn, r, type);
					return;
				}
				transform.Rotate (0, 0, -90);
			}
			FillMap (pivotRow, pivotColumn, 1-r, type);
		}
	}

	/// <summary>
	/// Moves the ship with the cursor while keeping its own z. The cross indicator is then
	/// refreshed for the cell under the ship's centre.
	/// </summary>
	void Drag()
	{
		mousePos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
		transform.position = new Vector3 (mousePos.x, mousePos.y, transform.position.z);
		AttemptRightPosition ();
	}

	/// <summary>
	/// On release, finds the cell under the ship's centre and places the ship there if it fits.
	/// Otherwise it returns a ship that was never placed to posBegin, or writes a placed ship back
	/// at its old pivot and orientation.
	/// </summary>
	void setRightPosition()
	{
		int r=0;
		if (transform.rotation.eulerAngles.z < 1 || transform.rotation.eulerAngles.z > 359)
			r = 0;
		else
			r = 1;
		int pivotColumn=0, pivotRow=0;
		if (Formation.player2turn == false) {
			pivotRow = (int)Formation.pivot [int.Parse (tag)].x;
			pivotColumn = (int)Formation.pivot [int.Parse (tag)].y;
		} else {
			pivotRow = (int)Formation.pivot2 [int.Parse (tag)].x;
			pivotColumn = (int)Formation.pivot2 [int.Parse (tag)].y;
		}

		// The cell lookup loops below leave i as the column and j as the row. That is why OkPos
		// and FillMap get (j, i). Example: a centre with xy[3].x <= x < xy[4].x gives column 3.
		if (int.Parse (tag) < 4) {
			int i, j;
			for (i = 0; i < 10; i++)
				if (xy[i].transform.position.x <= transform.position.x && xy[i+1].transform.position.x > transform.position.x)
					break;
			for (j = 0; j < 10; j++)
				if (xy[j].transform.position.y >= transform.position.y && xy[j+1].transform.position.y < transform.position.y)
					break;
			
			// If the point is off the board, neither loop breaks, and the index ends at the loop
			// limit. That value fails the range test.
			if (i > 9 || j > 9 || i < 0 || j < 0 || OkPos(j, i, 0, 1)==false)
			{
				// A negative pivot means the ship was not on the board before this drag.
				if(pivotColumn<0)
					transform.position = posBegin;
				else
					FillMap (pivotRow, pivotColumn, r, 1);
				return;
			}
			FillMap (j, i, r, 1);
		} else if (int.Parse (tag) < 7) {
			int i, j;
			if (r == 0) {
				// A horizontal length-2 ship also uses column i+1, so only columns 0-8 are
				// searched. A centre in column 9 ends the loop at 9 and is rejected.
				for (i = 0; i < 9; i++)
					if (xy[i].transform.position.x <= transform.position.x && xy[i+1].transform.position.x > transform.position.x)
						break;
				for (j = 0; j < 10; j++)
					if (xy[j].transform.position.y >= transform.position.y && xy[j+1].transform.position.y < transform.position.y)
						break;
				if (i > 8 || j > 9 || i < 0 || j < 0 || OkPos(j, i, r, 2)==false)
				{
					if(pivotColumn<0)
						transform.position = posBegin;
					else
						FillMap (pivotRow, pivotColumn, r, 2);
					return;
				}
			}
			else {
				for (i = 0; i < 10; i++)
					if (xy[i].transform.position.x <= transform.position.x && xy[i+1].transform.position.x > transform.position.x)
						break;
				for (j = 0; j < 9; j++)
					if (xy[j].transform.position.y >= transform.position.y && xy[j+1].transform.position.y < transform.position.y)
						break;
				if (i > 9 || j > 8 || i < 0 || j < 0 || OkPos(j, i, r, 2)==false)
				{
					if(pivotColumn<0)
						transform.position = posBegin;
					else
						FillMap (pivotRow, pivotColumn, r, 2);
					return;
				}
			}
			FillMap (j, i, r, 2);
		} else if (int.Parse (tag) < 9) {
			int i, j;
			if (r == 0) {
				// A horizontal length-3 ship needs i-1 and i+1 on the board, so only columns 1-8
				// are searched. A centre in column 0 or 9 leaves i at 9 and is rejected.
				for (i = 1; i < 9; i++)
					if (xy[i].transform.position.x <= transform.position.x && xy[i+1].transform.position.x > transform.position.x)
						break;
				for (j = 0; j < 10; j++)
					if (xy[j].transform.position.y >= transform.position.y && xy[j+1].transform.position.y < transform.position.y)
						break;
				if (i > 8 || j > 9 || i < 1 || j < 0 || OkPos(j, i, r, 3)==false)
				{
					if(pivotColumn<0)
						transform.position = posBegin;
					else
						FillMap (pivotRow, pivotColumn, r, 3);
					return;
				}
			}
			else {
				for (i = 0; i < 10; i++)
					if (xy[i].transform.position.x <= transform.position.x && xy[i+1].transform.position.x > transform.position.x)
						break;
				for (j = 1; j < 9; j++)
					if (xy[j].transform.position.y >= transform.position.y && xy[j+1].transform.position.y < transform.position.y)
						break;
				if (i > 9 || j > 8 || i < 0 || j < 1 || OkPos(j, i, r, 3)==false)
				{
					if(pivotColumn<0)
						transform.position = posBegin;
					else
						FillMap (pivotRow, pivotColumn, r, 3);
					return;
				}
			}
			FillMap (j, i, r, 3);
		} else {
			int i, j;
			if (r == 0) {
				// A horizontal length-4 ship covers i-1..i+2, so only columns 1-7 qualify. A miss
				// leaves i at 8, which fails the test i > 7.
				for (i = 1; i < 8; i++)
					if (xy[i].transform.position.x <= transform.position.x && xy[i+1].transform.position.x > transform.position.x)
						break;
				for (j = 0; j < 10; j++)
					if (xy[j].transform.position.y >= transform.position.y && xy[j+1].transform.position.y < transform.position.y)
						break;
				if (i > 7 || j > 9 || i < 1 || j < 0 || OkPos(j, i, r, 4)==false)
				{
					if(pivotColumn<0)
						transform.position = posBegin;
					else
						FillMap (pivotRow, pivotColumn, r, 4);
					return;
				}
			}
			else {
				for (i = 0; i < 10; i++)
					if (xy[i].transform.position.x <= transform.position.x && xy[i+1].transform.position.x > transform.position.x)
						break;
				// The same limits apply to rows for a vertical length-4 ship, whose cells run from
				// j-1 to j+2.
				for (j = 1; j < 8; j++)
					if (xy[j].transform.position.y >= transform.position.y && xy[j+1].transform.position.y < transform.position.y)
						break;
				if (i > 9 || j > 7 || i < 0 || j < 1 || OkPos(j, i, r, 4)==false)
				{
					if(pivotColumn<0)
						transform.position = posBegin;
					else
						FillMap (pivotRow, pivotColumn, r, 4);
					return;
				}
			}
			FillMap (j, i, r, 4);
		}
	}

	/// <summary>
	/// Hides both crosses. This runs on release and whenever the dragged ship is over no valid
	/// pivot cell.
	/// </summary>
	void HideGoodBad()
	{
		goodH.SetActive (false);
		goodV.SetActive (false);
		badH.SetActive (false);
		badV.SetActive (false);
	}

	void SetBad(int i, int j)
	{
		goodH.SetActive (false);
		goodV.SetActive (false);
		badH.SetActive (true);
		badV.SetActive (true);
		badH.transform.position = new Vector3(xy[5].transform.position.x, (xy[i].transform.position.y+xy[i+1].transform.position.y)/2);
		badV.transform.position = new Vector3((xy[j].transform.position.x+xy[j+1].transform.position.x)/2, xy[5].transform.position.y);
	}

	/// <summary>
	/// Shows the green cross in the same place, for a pivot where the ship fits.
	/// </summary>
	void SetGood(int i, int j)
	{
		goodH.SetActive (true);
		goodV.SetActive (true);
		badH.SetActive (false);
		badV.SetActive (false);
		goodH.transform.position = new Vector3(xy[5].transform.position.x, (xy[i].transform.position.y+xy[i+1].transform.position.y)/2);
		goodV.transform.position = new Vector3((xy[j].transform.position.x+xy[j+1].transform.position.x)/2, xy[5].transform.position.y);
	}

	/// <summary>
	/// Uses the same cell lookup and range limits as setRightPosition, but only updates the
	/// indicator. A cell in range shows red or green depending on OkPos, and a point off the board
	/// hides the cross. The map is not changed.
	/// </summary>
	void AttemptRightPosition()
	{
		int r;
		if (transform.rotation.eulerAngles.z < 1 || transform.rotation.eulerAngles.z > 359)
			r = 0;
		else
			r = 1;
		if (int.Parse (tag) < 4) {
			int i, j;
			for (i = 0; i < 10; i++)
				if (xy[i].transform.position.x <= transform.position.x && xy[i+1].transform.position.x > transform.position.x)
					break;
			for (j = 0; j < 10; j++)
				if (xy[j].transform.position.y >= transform.position.y && xy[j+1].transform.position.y < transform.position.y)
					break;
			if (i > 9 || j > 9 || i < 0 || j < 0)
			{
				HideGoodBad ();
				return;
			}
			// The turn is passed as 0 here because OkPos checks only the pivot cell for length 1.
			if (OkPos(j, i, 0, 1) == false)
				SetBad (j, i);
			else
				SetGood (j, i);
		} else if (int.Parse (tag) < 7) {
			if (r == 0) {
				int i, j;
				for (i = 0; i < 9; i++)
					if (xy[i].transform.position.x <= transform.position.x && xy[i+1].transform.position.x > transform.position.x)
						break;
				for (j = 0; j < 10; j++)
					if (xy[j].transform.position.y >= transform.position.y && xy[j+1].transform.position.y < transform.position.y)
						break;
				if (i > 8 || j > 9 || i < 0 || j < 0)
				{
					HideGoodBad ();
					return;
				}
				if (OkPos(j, i, r, 2) == false)
					SetBad (j, i);
				else
					SetGood (j, i);
			}
			else {
				int i, j;
				for (i = 0; i < 10; i++)
					if (xy[i].transform.position.x <= transform.position.x && xy[i+1].transform.position.x > transform.position.x)
						break;
				for (j = 0; j < 9; j++)
					if (xy[j].transform.position.y >= transform.position.y && xy[j+1].transform.position.y < transform.position.y)
						break;
				if (i > 9 || j > 8 || i < 0 || j < 0)
				{
					HideGoodBad ();
					return;
				}
				if (OkPos(j, i, r, 2) == false)
					SetBad (j, i);
				else
					SetGood (j, i);
			}
		} else if (int.Parse (tag) < 9) {
			if (r == 0) {
				int i, j;
				for (i = 1; i < 9; i++)
					if (xy[i].transform.position.x <= transform.position.x && xy[i+1].transform.position.x > transform.position.x)
						break;
				for (j = 0; j < 10; j++)
					if (xy[j].transform.position.y >= transform.position.y && xy[j+1].transform.position.y < transform.position.y)
						break;
				if (i > 8 || j > 9 || i < 1 || j < 0)
				{
					HideGoodBad ();
					return;
				}
				if (OkPos(j, i, r, 3) == false)
					SetBad (j, i);
				else
					SetGood (j, i);
			}
			else {
				int i, j;
				for (i = 0; i < 10; i++)
					if (xy[i].transform.position.x <= transform.position.x && xy[i+1].transform.position.x > transform.position.x)
						break;
				for (j = 1; j < 9; j++)
					if (xy[j].transform.position.y >= transform.position.y && xy[j+1].transform.position.y < transform.position.y)
						break;
				if (i > 9 || j > 8 || i < 0 || j < 1)
				{
					HideGoodBad ();
					return;
				}
				if (OkPos(j, i, r, 3) == false)
					SetBad (j, i);
				else
					SetGood (j, i);
			}
		} else {
			if (r == 0) {
				int i, j;
				for (i = 1; i < 8; i++)
					if (xy[i].transform.position.x <= transform.position.x && xy[i+1].transform.position.x > transform.position.x)
						break;
				for (j = 0; j < 10; j++)
					if (xy[j].transform.position.y >= transform.position.y && xy[j+1].transform.position.y < transform.position.y)
						break;
				if (i > 7 || j > 9 || i < 1 || j < 0)
				{
					HideGoodBad ();
					return;
				}
				if (OkPos(j, i, r, 4) == false)
					SetBad (j, i);
				else
					SetGood (j, i);
			}
			else {
				int i, j;
				for (i = 0; i < 10; i++)
					if (xy[i].transform.position.x <= transform.position.x && xy[i+1].transform.position.x > transform.position.x)
						break;
				for (j = 1; j < 8; j++)
					if (xy[j].transform.position.y >= transform.position.y && xy[j+1].transform.position.y < transform.position.y)
						break;
				if (i > 9 || j > 7 || i < 0 || j < 1)
				{
					HideGoodBad ();
					return;
				}
				if (OkPos(j, i, r, 4) == false)
					SetBad (j, i);
				else
					SetGood (j, i);
			}
		}
	}
}
