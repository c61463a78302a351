/*
 * Drives the offline game through scripted commands (presses, drags, waits, key presses) and
 * checks scenes, board rows, stored preferences and the static state of Formation and
 * GameController. Board rows read as characters: a digit is a ship's index, '-' a border cell, '.'
 * a free cell, 'x' and 'X' hits, 'o' a miss and '~' water shown beside a sunk ship. The helpers
 * give each ship's length, find the running battle and pick a cell that is sure to miss. Each test
 * launches the game and then depends on the order of its commands, since every scene it loads
 * reads and writes the same statics.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class OfflineTests
{
	/// <summary>
	/// Ship k's length: indices 0-3 have one cell, 4-6 two, 7-8 three and 9 four, twenty cells in
	/// all; Size(5) gives 2.
	/// </summary>
	static int Size(int k)
	{
		return k < 4 ? 1 : k < 7 ? 2 : k < 9 ? 3 : 4;
	}

	/// <summary>
	/// Gives the battle's GameController, or null when no active, undestroyed object holds one.
	/// </summary>
	static GameController Battle()
	{
		return (GameController)UnityEngine.Object.FindObjectOfType(typeof(GameController));
	}

	/// <summary>The first water cell of the map, row by row, not yet open.</summary>
	static int[] Water(int[,] map, bool[,] open)
	{
		// A cell with a map value of zero or below is free or border, never a ship cell. This
		// returns null once every such cell is open.
		for (int r = 0; r < 10; r++)
			for (int c = 0; c < 10; c++)
				if (map[r, c] <= 0 && !open[r, c])
					return new[] { r, c };
		return null;
	}

	[Fact]
	public void PlayerCountIsStoredWithPlayerOneFirstAndBackGoesHome()
	{
		Game game = Play.Launch();
		game.Run("press PlayOffline");
		// These are set to the opposite of what two-player mode needs, so the assertions below
		// show that pressing TwoPlayers resets them.
		Formation.playFirst = false;
		Formation.player2turn = true;
		Assert.Contains("scene: Classic (3)", game.Run("press TwoPlayers"));
		Assert.Equal(2, PlayerPrefs.GetInt("NumberOfPlayers"));
		Assert.True(Formation.playFirst);
		Assert.False(Formation.player2turn);
		Assert.Contains("scene: NumberOfPlayers (1)", game.Run("press Back"));
		game.Run("press OnePlayer");
		Assert.Equal(1, PlayerPrefs.GetInt("NumberOfPlayers"));
		game.Run("press Back");
		// Back from placement goes to the player-count scene, and a second Back goes to the start
		// scene.
		Assert.Contains("scene: StartScene (0)", game.Run("press Back"));
		game.Run("press PlayOffline");
		// On the player-count scene, escape goes home just as Back does.
		Assert.Contains("scene: StartScene (0)", game.Run("key escape"));
	}

	[Fact]
	public void InstructionShowsHalfASecondIntoTheFirstVisitAndEscapeLeavesTwentyFramesAfterHidingIt()
	{
		Game game = Play.Launch();
		game.Go("press PlayOffline", "press OnePlayer");
		// The panel is not there right after the press and appears only during the following wait.
		Assert.False(game.Shows("panel Instruction"));
		Assert.Contains("panel Instruction", game.Run("wait 0.1"));
		Assert.Contains("gone: panel Instruction", game.Run("key escape"));
		// This escape comes too soon after the hide and is ignored, so the game stays in
		// placement. The next escape leaves.
		game.Run("key escape");
		Assert.True(game.Shows("scene: Classic (3)"));
		Assert.Contains("scene: NumberOfPlayers (1)", game.Run("key escape"));
		game.Go("press OnePlayer", "wait 1");
		Assert.False(game.Shows("panel Instruction"));
		// The panel stayed hidden on the second visit. Removing the stored Instruction preference
		// makes it show again after half a second.
		PlayerPrefs.stored.Remove("Instruction");
		game.Go("press Back", "press OnePlayer", "wait 0.5");
		Assert.Contains("gone: panel Instruction", game.Run("press HideInstruction"));
	}

	[Fact]
	public void DraggingShowsTheGuidesAndARefusedDropGoesBack()
	{
		Game game = Play.Launch();
		game.Go("press PlayOffline", "press OnePlayer");
		// A drag takes start and end points in world coordinates. Ship 9 dropped with its pivot at
		// row 2, column 4 fills columns 3-6, and the cells around it, such as columns 2-7 of row
		// 1, turn to border.
		Assert.Contains("guides: good at row 2, column 4", game.Run("drag 14 -0.5 4 -2.5"));
		Assert.Equal("..-9999-..", game.Rows("fleet")[2]);
		Assert.Equal("..------..", game.Rows("fleet")[1]);
		// Never placed, onto a blocked cell: back to where it waited.
		Assert.Contains("guides: bad at row 3, column 2", game.Run("drag 12.5 -6.5 2.5 -3.5"));
		Assert.True(game.Shows("waiting ship 0: at (12.5, -6.5)"));
		// Placed, off the board or onto a blocked cell: back to its spot.
		Assert.Contains("no guides", game.Run("drag 5 -2.5 30 30"));
		Assert.Equal("..-9999-..", game.Rows("fleet")[2]);
		// Ship 0 is placed at row 9, column 0 and then dropped on the border cell (3, 3). It stays
		// at (9, 0), and the border mark stays too.
		game.Go("drag 12.5 -6.5 0.5 -9.5", "drag 0.5 -9.5 3.5 -3.5");
		Assert.Equal('0', game.At("fleet", 9, 0));
		Assert.Equal('-', game.At("fleet", 3, 3));
	}

	[Fact]
	public void PlacingKeepsSharedBordersAndTheLengthLimits()
	{
		Game game = Play.Launch();
		// Two one-cell ships at row 2, columns 2 and 4, share the border cell between them. That
		// cell's map value counts both ships, giving -2.
		game.Go("press PlayOffline", "press OnePlayer", "drag 12.5 -6.5 2.5 -2.5", "drag 14.5 -6.5 4.5 -2.5");
		Assert.Equal(-2, Formation.map[2, 3]);
		// Lifting one ship gives back its share of the border only.
		game.Run("drag 4.5 -2.5 8.5 -8.5");
		Assert.Equal(-1, Formation.map[2, 3]);
		Assert.Equal(0, Formation.map[2, 5]);
		// A four-cell ship lying across needs its pivot in column 1..7.
		game.Run("drag 14 -0.5 8.5 -5.5");
		Assert.True(game.Shows("waiting ship 9: at (14, -0.5)"));
		// Example: pivot column 8 would need columns 7-10, off the board, so the ship stays
		// waiting. Pivot column 7 covers columns 6-9.
		game.Run("drag 14 -0.5 7.5 -5.5");
		Assert.Equal(".....-9999", game.Rows("fleet")[5]);
	}

	[Fact]
	public void RotateTurnsTheLastPlacedShipOnlyWhereItFits()
	{
		Game game = Play.Launch();
		// Ship 9 lying flat on row 0 cannot stand upright, because it would need rows -1 to 2.
		// Rotate therefore leaves it flat.
		game.Go("press PlayOffline", "press OnePlayer", "drag 14 -0.5 4 -0.5", "press Rotate");
		Assert.Equal("..-9999-..", game.Rows("fleet")[0]);
		// At row 4, column 4 it turns about its pivot and fills column 4 of rows 3-6.
		game.Go("drag 5 -0.5 4 -4.5", "press Rotate");
		Assert.Equal("9999", string.Concat(game.Rows("fleet").Skip(3).Take(4).Select(row => row[4])));
		// Only the last placed ship turns. Ship 4 at row 8, column 1 takes rows 8-9, and ship 9
		// stays upright.
		game.Go("drag 13 -4.5 1 -8.5", "press Rotate");
		Assert.Equal("44", string.Concat(game.Rows("fleet").Skip(8).Select(row => row[1])));
		Assert.Equal('9', game.At("fleet", 3, 4));
		// Turned back flat, the engine can report an angle a hair under 360: still flat when moved.
		game.Go("drag 4.5 -5 4.5 -5", "press Rotate");
		SetFormation placing = (SetFormation)UnityEngine.Object.FindObjectOfType(typeof(SetFormation));
		placing.boat[9].transform.rotation = new Quaternion { eulerAngles = new Vector3(0, 0, 359.999f) };
		game.Run("drag 5 -5.5 4 -1.5");
		Assert.Equal("..-9999-..", game.Rows("fleet")[1]);
		// No cell of its old upright position is left marked.
		Assert.Equal("..........", game.Rows("fleet")[5]);
	}

	[Fact]
	public void RandomPlacesAllTenWithNoTwoTouchingAndNextWaitsForAllTen()
	{
		Game game = Play.Launch();
		game.Go("press PlayOffline", "press OnePlayer", "drag 14 -0.5 4 -2.5");
		// With only ship 9 placed, Next loads no scene.
		Assert.DoesNotContain("scene:", game.Run("press Next"));
		// Forty random layouts are checked. Each ship k must have Size(k) cells, and every
		// neighbour of a ship cell, diagonals included, must be border or the same ship, so no two
		// ships touch.
		for (int run = 0; run < 40; run++)
		{
			game.Run("press Random");
			string[] rows = game.Rows("fleet");
			for (int k = 0; k < 10; k++)
				Assert.Equal(Size(k), string.Concat(rows).Count(ch => ch == (char)('0' + k)));
			for (int r = 0; r < 10; r++)
				for (int c = 0; c < 10; c++)
					for (int dr = -1; dr <= 1; dr++)
						for (int dc = -1; dc <= 1; dc++)
							if (char.IsDigit(rows[r][c]) && r + dr >= 0 && r + dr < 10 && c + dc >= 0 && c + dc < 10)
								Assert.Contains(rows[r + dr][c + dc], new[] { '-', rows[r][c] });
		}
		// A flat ship whose angle the engine reports a hair under 360 goes to battle flat.
		SetFormation placing = (SetFormation)UnityEngine.Object.FindObjectOfType(typeof(SetFormation));
		// Random is pressed again until ship 9 lies flat, so the forced angle near 360 stands for
		// a flat ship.
		while (placing.boat[9].transform.rotation.eulerAngles.z > 1)
			game.Run("press Random");
		placing.boat[9].transform.rotation = new Quaternion { eulerAngles = new Vector3(0, 0, 359.999f) };
		Assert.Contains("scene: InGame (4)", game.Run("press Next"));
		Assert.Equal(0, Formation.rotation[9]);
	}

	[Fact]
	public void AgainstTheComputerHitsKeepTheTurnMissesPassItAndSinkingTheFleetWins()
	{
		Game game = Play.Launch();
		game.Go("press PlayOffline", "press OnePlayer", "press Random");
		// Stepping three frames after Next catches the fade at 0.6 before the battle scene loads.
		game.Press("Next");
		game.Frames(3);
		Assert.True(game.Shows("fade: 0.6"));
		Assert.Contains("scene: InGame (4)", game.Run("wait 0.1"));
		// The player's own board shows all twenty ship cells; the enemy board shows none.
		Assert.Equal(20, string.Concat(game.Rows("own")).Count(char.IsDigit));
		Assert.Equal(0, string.Concat(game.Rows("enemy")).Count(char.IsDigit));
		// pivot2 holds the rival's pivots as (row, column). A shot at ship 9's pivot hits without
		// sinking it and marks 'x'.
		int[] ship9 = { (int)Formation.pivot2[9].x, (int)Formation.pivot2[9].y };
		game.Shoot(ship9[0], ship9[1], 12);
		Assert.Equal('x', game.At("enemy", ship9[0], ship9[1]));
		int[] ship0 = { (int)Formation.pivot2[0].x, (int)Formation.pivot2[0].y };
		// Ship 0 has one cell, so one shot sinks it and marks 'X', and the cell next to it shows
		// '~'. For a ship on row 0 the check looks at row 1, otherwise at the row above.
		game.Shoot(ship0[0], ship0[1], 12);
		Assert.Equal('X', game.At("enemy", ship0[0], ship0[1]));
		Assert.Equal('~', game.At("enemy", ship0[0] == 0 ? 1 : ship0[0] - 1, ship0[1]));
		Assert.True(game.Shows("text turnText: Your turn"));
		int[] water = Water(Formation.map2, Battle().open2);
		// Hits kept the turn. A miss marks 'o' and passes the turn, and the computer's first shot
		// reaches the own board only within the next 0.6 s.
		game.Shoot(water[0], water[1], 12);
		Assert.Equal('o', game.At("enemy", water[0], water[1]));
		Assert.True(game.Shows("text turnText: Rival's turn"));
		Assert.DoesNotContain(string.Concat(game.Rows("own")), ch => "xXo".Contains(ch));
		game.Run("wait 0.6");
		Assert.Contains(string.Concat(game.Rows("own")), ch => "xXo".Contains(ch));
		while (!game.Shows("text turnText: Your turn"))
			game.Run("wait 1");
		// SinkAll needs the turn back first; Result 1 means the player beat the computer.
		game.SinkAll(Formation.map2, 12);
		Assert.Equal(1, PlayerPrefs.GetInt("Result"));
		Assert.True(game.Shows("text result: You win"));
	}

	[Fact]
	public void TheComputerHuntsAShipItHitAndSinkingTheFleetLoses()
	{
		Game game = Play.Launch();
		game.Go("press PlayOffline", "press OnePlayer", "press Random", "press Next");
		GameController battle = Battle();
		int[] lastHit = null;
		// The player only ever shoots water, so the loop ends only when the computer sinks the
		// whole fleet and the battle scene unloads.
		while (Application.loadedLevel == 4)
		{
			if (game.Shows("text turnText: Your turn"))
			{
				int[] water = Water(Formation.map2, battle.open2);
				game.Shoot(water[0], water[1], 12);
				continue;
			}
			// Comparing the own board's open cells before and after one frame finds the computer's
			// shot.
			bool[,] before = (bool[,])battle.open.Clone();
			game.Frames(1);
			int[][] opened = Enumerable.Range(0, 100).Where(n => battle.open[n / 10, n % 10] && !before[n / 10, n % 10])
				.Select(n => new[] { n / 10, n % 10 }).ToArray();
			// A frame that opens more than one cell is not checked as a single shot.
			if (opened.Length == 0)
				continue;
			// While a hit ship floats, each shot keeps to its row or column, at most three cells off.
			if (lastHit != null && opened.Length == 1)
				Assert.True(opened[0][0] == lastHit[0] && Math.Abs(opened[0][1] - lastHit[1]) <= 3
					|| opened[0][1] == lastHit[1] && Math.Abs(opened[0][0] - lastHit[0]) <= 3);
			// A ship counts as hunted while it has lost some but not all of its lives, for example
			// ship 9 with 2 of its 4 lives left.
			bool hunting = Enumerable.Range(0, 10).Any(k => GameController.lives[k] > 0 && GameController.lives[k] < Size(k));
			// lastHit is cleared once no ship is part hit. Otherwise it moves to the newest single
			// shot that opened a ship cell.
			if (!hunting)
				lastHit = null;
			else if (opened.Length == 1 && Formation.map[opened[0][0], opened[0][1]] > 0)
				lastHit = opened[0];
		}
		game.Run("wait 0.1");
		// Result 2 means the computer won.
		Assert.Equal(2, PlayerPrefs.GetInt("Result"));
		Assert.True(game.Shows("text result: You lose"));
	}

	[Fact]
	public void HotSeatPlayersPlaceInTurnShootAtEachOtherAndPlayerTwoWins()
	{
		Game game = Play.Launch();
		game.Go("press PlayOffline", "press TwoPlayers", "press Random", "press Next");
		// After player one places and presses Next, player two places on an empty board.
		Assert.True(Formation.player2turn);
		Assert.DoesNotContain(string.Concat(game.Rows("fleet")), char.IsDigit);
		game.Go("press Random", "press Next");
		Assert.True(game.Shows("text turnText: Player 1 turn"));
		// In hot seat neither board shows ship digits.
		Assert.DoesNotContain(string.Concat(game.Rows("own").Concat(game.Rows("enemy"))), char.IsDigit);
		int[] hit = { (int)Formation.pivot2[9].x, (int)Formation.pivot2[9].y };
		game.Shoot(hit[0], hit[1], 12);
		Assert.Equal('x', game.At("enemy", hit[0], hit[1]));
		Assert.True(game.Shows("text turnText: Player 1 turn"));
		int[] water = Water(Formation.map2, Battle().open2);
		game.Shoot(water[0], water[1], 12);
		// The hit kept player one's turn, and the miss passed it to player two.
		Assert.True(game.Shows("text turnText: Player 2 turn"));
		// Player two shoots player one's fleet, Formation.map. Result 4 means player two won.
		game.SinkAll(Formation.map, 0);
		Assert.Equal(4, PlayerPrefs.GetInt("Result"));
		Assert.True(game.Shows("text result: Player 2 wins"));
	}

	[Fact]
	public void HotSeatPlayerOneSinkingTheFleetWins()
	{
		Game game = Play.Launch();
		game.Go("press PlayOffline", "press TwoPlayers", "press Random", "press Next", "press Random", "press Next");
		game.SinkAll(Formation.map2, 12);
		// Result 3 means player one won.
		Assert.Equal(3, PlayerPrefs.GetInt("Result"));
		Assert.True(game.Shows("text result: Player 1 wins"));
	}

	[Fact]
	public void HomeLeavesTheBattleAndTheResultShowsTheInterstitialThenEscapeGoesHome()
	{
		Game game = Play.Launch();
		game.Go("press PlayOffline", "press OnePlayer", "press Random", "press Next");
		// Home leaves the battle for the start scene.
		Assert.Contains("scene: StartScene (0)", game.Run("press Home"));
		game.Go("press PlayOffline", "press OnePlayer", "press Random", "press Next");
		// Ending the battle shows an interstitial, hides the banner and pauses the music. Escape
		// brings the banner and the music back.
		Assert.Contains("[ads] interstitial shown", game.SinkAll(Formation.map2, 12));
		Assert.True(game.Shows("status: banner hidden, music paused, sound on"));
		Assert.Contains("status: banner shown, music playing, sound on", game.Run("key escape"));
	}
}
