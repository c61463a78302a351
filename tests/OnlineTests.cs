/*
 * Drives the online mode against a scripted rival: "rival join", "rival say" and "rival leave"
 * stand for the other player, and "[games] sent" lines show what the game sends. The messages are
 * a fleet starting with F, a hit H with column, row and ship index, a miss M with column and row,
 * and T to hand over the turn. Each test starts from placement with a random fleet and answers
 * with RivalFleet once its own fleet is sent.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class OnlineTests
{
	/// <summary>The rival's fleet: ship 9 on row 0 columns 0-3, 7 and 8 on rows 2 and 4 columns 0-2,
	/// 4, 5, 6 on row 6 columns 0-1, 3-4, 6-7, and 0-3 on row 8 columns 0, 2, 4, 6.</summary>
	const string RivalFleet = "F4444000000" + "0000000000" + "3330000000" + "0000000000" + "3330000000" + "0000000000"
		+ "2202202200" + "0000000000" + "1010101000" + "0000000000" + "800820840860" + "600630660" + "210410010";

	/// <summary>
	/// Joins an online game against the given rival id and places a random fleet, stopping before
	/// Next.
	/// </summary>
	static Game Placing(string rival)
	{
		Game game = Play.Launch();
		game.Go("press PlayOnline", "rival join " + rival, "press Random");
		return game;
	}

	static int Countdown(Game game)
	{
		// Skips the 11 characters of "text time: " to read the seconds left. It throws if the
		// screen has no such line.
		return int.Parse(game.Screen().Find(l => l.StartsWith("text time: ")).Substring(11));
	}

	[Fact]
	public void PlayOnlineWaitsForARivalWhoseJoiningStartsPlacingAndBackLeavesTheRoom()
	{
		Game game = Play.Launch();
		string said = game.Run("press PlayOnline");
		Assert.Contains("[games] quick game requested", said);
		Assert.Contains("scene: Online (2)", said);
		// These are preset to true so the assertions below show that joining clears them.
		Formation.opponentLoad = Formation.disconnected = Formation.player2turn = true;
		Assert.Contains("scene: Classic (3)", game.Run("rival join p_a"));
		Assert.Equal("p_a", Formation.opponent.ParticipantId);
		Assert.False(Formation.playFirst);
		Assert.False(Formation.opponentLoad || Formation.disconnected || Formation.player2turn);
		// Back from placement leaves the room; escape while waiting for a rival cancels the quick
		// game.
		said = game.Run("press Back");
		Assert.Contains("[games] left the room", said);
		Assert.Contains("scene: StartScene (0)", said);
		game.Run("press PlayOnline");
		said = game.Run("key escape");
		Assert.Contains("[games] quick game cancelled", said);
		Assert.Contains("scene: StartScene (0)", said);
	}

	[Fact]
	public void TheBattleSwapsFleetsAndShotsAndTheCountdownPassesTheTurn()
	{
		Game game = Placing("p_z");
		string said = game.Run("press Next");
		// The offset 13 skips "[games] sent ". The 131-character fleet is F, then one digit per
		// cell by rows (the map value, with borders sent as 0), then three characters per ship:
		// pivot row, pivot column and rotation. In RivalFleet, ship 9's "010" means row 0, column
		// 1, rotation 0.
		string fleet = said.Substring(said.IndexOf("[games] sent F") + 13, 131);
		for (int n = 0; n < 100; n++)
			Assert.Equal(Math.Max(0, Formation.map[n / 10, n % 10]), fleet[1 + n] - '0');
		for (int k = 0; k < 10; k++)
			Assert.Equal("" + Formation.pivot[k].x + Formation.pivot[k].y + Formation.rotation[k], fleet.Substring(101 + 3 * k, 3));
		// The turn waits for the rival's fleet.
		Assert.False(game.Shows("text turnText: Your turn"));
		Assert.Contains("text turnText: Your turn", game.Run("rival say " + RivalFleet));
		game.Run("wait 3");
		int left = Countdown(game);
		// Shooting row 0, column 2 hits RivalFleet's ship 9 and sends H209: column 2, row 0, ship
		// 9. The hit keeps the turn and restarts the countdown.
		Assert.Contains("[games] sent H209", game.Shoot(0, 2, 12));
		Assert.True(game.Shows("text turnText: Your turn"));
		Assert.True(Countdown(game) > left);
		// RivalFleet's row 9 is empty, so (9, 9) misses, sends M99 and passes the turn.
		Assert.Contains("[games] sent M99", game.Shoot(9, 9, 12));
		Assert.True(game.Shows("text turnText: Rival's turn"));
		int row = (int)Formation.pivot[9].x, column = (int)Formation.pivot[9].y;
		// The rival's messages use the same order, column before row.
		game.Run("rival say H" + column + row + "9");
		Assert.Equal('X', game.At("own", row, column));
		int water = Enumerable.Range(0, 100).First(n => Formation.map[n / 10, n % 10] < 0);
		game.Run("rival say M" + water % 10 + water / 10);
		Assert.Equal('o', game.At("own", water / 10, water % 10));
		Assert.True(game.Shows("text turnText: Your turn"));
		// After 9 s nothing has been sent; by 10.5 s the turn is handed over with T.
		Assert.DoesNotContain("sent T", game.Run("wait 9"));
		Assert.Contains("[games] sent T", game.Run("wait 1.5"));
		Assert.True(game.Shows("text turnText: Rival's turn"));
		// The rival's T gives the turn back without the game sending a T of its own.
		game.Run("rival say T");
		said = game.Run("wait 1");
		Assert.DoesNotContain("sent T", said);
		Assert.True(game.Shows("text turnText: Your turn"));
		string[] board = game.Rows("own");
		// A letter in place of a digit, a missing digit and an unknown code change neither the
		// board nor the turn.
		game.Go("rival say HA12", "rival say M1x", "rival say M1", "rival say X");
		Assert.Equal(board, game.Rows("own"));
		Assert.True(game.Shows("text turnText: Your turn"));
		said = game.Run("press Home");
		Assert.Contains("[games] left the room", said);
		Assert.Contains("scene: StartScene (0)", said);
	}

	[Fact]
	public void SinkingTheRivalsFleetWinsAndLosingOwnFleetLoses()
	{
		Game game = Placing("p_z");
		game.Go("press Next", "rival say " + RivalFleet);
		game.SinkAll(Formation.map2, 12);
		Assert.Equal(1, PlayerPrefs.GetInt("Result"));
		Assert.Contains("[games] left the room", game.Run("press Home"));
		game.Go("press PlayOnline", "rival join p_a", "press Random", "press Next", "rival say " + RivalFleet);
		Assert.True(game.Shows("text turnText: Rival's turn"));
		string[] own = game.Rows("own");
		// The rival hits every own ship cell, naming the ship by the board's digit.
		for (int r = 0; r < 10; r++)
			for (int c = 0; c < 10; c++)
				if (char.IsDigit(own[r][c]))
					game.Run("rival say H" + c + r + own[r][c]);
		game.Run("wait 1");
		Assert.Equal(2, PlayerPrefs.GetInt("Result"));
		Assert.True(game.Shows("text result: You lose"));
	}

	[Fact]
	public void ARivalWhoLeavesLosesDuringTheBattleOrOnceItLoads()
	{
		Game game = Placing("p_z");
		game.Go("press Next", "rival say " + RivalFleet, "rival leave", "wait 1");
		// A rival leaving mid-battle sets disconnected and counts as a win.
		Assert.True(Formation.disconnected);
		Assert.True(game.Shows("text result: You win"));
		// A rival leaving during placement keeps the placement scene. Next then sends no fleet,
		// and the win shows within a second.
		game.Go("press Home", "press PlayOnline", "rival join p_z", "press Random", "rival leave");
		Assert.True(game.Shows("scene: Classic (3)"));
		Assert.DoesNotContain("sent F", game.Go("press Next", "wait 1"));
		Assert.True(game.Shows("text result: You win"));
	}
}
