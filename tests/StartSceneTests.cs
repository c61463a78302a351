/*
 * Checks the start scene. Launching signs in to the games service once and shows the ad banner,
 * and the stored best score follows the leaderboard. Its buttons open help and the leaderboard,
 * toggle sound, send the app to the background and start play. The tests read the messages the
 * game prints, PlayerPrefs, AudioListener and the music object kept across scenes.
 */
using System.Linq;
using System.Text.RegularExpressions;
using GooglePlayGames;
using UnityEngine;
using Xunit;

public class StartSceneTests
{
	[Fact]
	public void LaunchSignsInOnceShowsTheBannerAndKeepsTheHigherScore()
	{
		string said;
		// The out argument gets what the launch itself printed.
		Game game = Play.Launch(out said);
		Assert.Contains("[games] signed in", said);
		Assert.Contains("[ads] banner shown", said);
		Assert.Equal(0, PlayerPrefs.GetInt("Score"));
		// Placement hides the banner; StartScene shows it again. The service shows 1500 as "1,500".
		said += game.Go("leaderboard 1500", "press PlayOffline", "press OnePlayer", "press Back", "press Back");
		// A higher leaderboard score replaces the stored one; a lower one, 20, leaves 1500.
		Assert.Equal(1500, PlayerPrefs.GetInt("Score"));
		said += game.Go("leaderboard 20", "press PlayOffline", "press OnePlayer", "press Back", "press Back");
		Assert.Equal(1500, PlayerPrefs.GetInt("Score"));
		// Over two trips to placement and back there is one sign-in, one banner made, two hides
		// and three shows: one at launch and one on each return.
		Assert.Single(Regex.Matches(said, "signed in"));
		Assert.Single(Regex.Matches(said, "banner made"));
		Assert.Equal(2, Regex.Matches(said, "\\[ads\\] banner hidden").Count);
		Assert.Equal(3, Regex.Matches(said, "\\[ads\\] banner shown").Count);
	}

	[Fact]
	public void HelpShowsTheInstructionAndCloseHelpHidesIt()
	{
		Game game = Play.Launch();
		Assert.Contains("panel Instruction", game.Run("press Help"));
		Assert.Contains("gone: panel Instruction", game.Run("press CloseHelp"));
		// The buttons line no longer lists CloseHelp.
		Assert.DoesNotContain("CloseHelp", game.Screen().Find(l => l.StartsWith("buttons:")));
	}

	[Fact]
	public void LeaderboardOpensOnlyWhenSignedIn()
	{
		Game game = Play.Launch();
		// Signed in, the press opens the leaderboard. Once the user is not authenticated, the
		// press prints nothing.
		Assert.Equal("[games] leaderboard opened\n", game.Run("press Leaderboard"));
		PlayGamesPlatform.Instance.localUser.authenticated = false;
		Assert.Equal("", game.Run("press Leaderboard"));
	}

	[Fact]
	public void SoundOffPausesTheListenerStopsVibrationAndSwapsTheButtons()
	{
		Game game = Play.Launch();
		game.Run("press SoundOff");
		Assert.True(AudioListener.pause);
		// Sound off also turns vibration off and swaps the SoundOff button for SoundOn.
		Assert.False(Formation.vibration);
		Assert.True(game.Shows("buttons: PlayOffline PlayOnline Help Leaderboard SoundOn Quit"));
		game.Run("press SoundOn");
		Assert.False(AudioListener.pause);
		Assert.True(Formation.vibration);
		Assert.True(game.Shows("buttons: PlayOffline PlayOnline Help Leaderboard SoundOff Quit"));
	}

	[Fact]
	public void QuitAndEscapeSendTheAppToTheBackground()
	{
		Game game = Play.Launch();
		Assert.StartsWith("[device] app sent to the background", game.Run("press Quit"));
		Assert.StartsWith("[device] app sent to the background", game.Run("key escape"));
		// Neither loads another scene.
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void OneMusicObjectPlaysAcrossSceneLoads()
	{
		Game game = Play.Launch();
		AudioSource music = SoundController.Instance.music;
		game.Go("press PlayOffline", "press Back");
		Assert.True(game.Shows("scene: StartScene (0)"));
		// Back on the start scene there is still one SoundController, with the same music source,
		// still playing.
		Assert.Single(Engine.objects, o => o.GetComponent<SoundController>() != null);
		Assert.Same(music, SoundController.Instance.music);
		Assert.True(music.isPlaying);
	}

	[Fact]
	public void PlayButtonsGrowForAMomentStoreNetworkAndLoadTheirScene()
	{
		Game game = Play.Launch();
		foreach (string[] play in new[] { new[] { "PlayOffline", "scene: NumberOfPlayers (1)", "0" }, new[] { "PlayOnline", "scene: Online (2)", "1" } })
		{
			GameObject button = Engine.objects.Find(o => o.name == play[0]);
			game.Press(play[0]);
			// Pressed, the button grows to 1.05. After 0.1 s its scene is loaded, the scale is
			// back to 1, and Network holds 0 for offline or 1 for online.
			Assert.Equal(1.05f, button.transform.localScale.x, 4);
			Assert.Contains(play[1], game.Run("wait 0.1"));
			Assert.Equal(1f, button.transform.localScale.x, 4);
			Assert.Equal(int.Parse(play[2]), PlayerPrefs.GetInt("Network"));
			game.Run("press Back");
		}
	}
}
