// Stand-in for the Google Play Games plugin: the platform the game signs in to and its leaderboard.
// No Google service is reached; what the game asks for is recorded as [games] lines. Members marked
// stand-in only are the host's and the tests' way in.
using System;
using System.Globalization;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.OurUtils;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		static PlayGamesPlatform instance = new PlayGamesPlatform();
		public PlayGamesLocalUser localUser = new PlayGamesLocalUser();
		public RealTimeMultiplayerClient RealTime = new RealTimeMultiplayerClient();
		/// <summary>Stand-in only: the leaderboard store, the local player's score, null while there is none.</summary>
		public long? playerScore = null;

		public static PlayGamesPlatform Instance
		{
			get { return instance; }
		}

		/// <summary>Makes this the platform behind UnityEngine.Social.</summary>
		public static void Activate()
		{
			Social.Active = instance;
		}

		/// <summary>Answers at once from the store; there is one leaderboard. The display text groups
		/// the digits, as the service's does.</summary>
		public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection,
			LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
		{
			LeaderboardScoreData data = new LeaderboardScoreData();
			if (playerScore != null)
				data.PlayerScore = new PlayGamesScore { value = playerScore.Value, formattedValue = playerScore.Value.ToString("N0", CultureInfo.InvariantCulture) };
			callback(data);
		}

		public void ShowLeaderboardUI()
		{
			Logger.d("leaderboard opened");
		}
	}

	public class PlayGamesLocalUser
	{
		public bool authenticated = false;

		/// <summary>The local player always signs in.</summary>
		public void Authenticate(Action<bool> callback)
		{
			authenticated = true;
			Logger.d("signed in");
			callback(true);
		}
	}

	public class PlayGamesScore
	{
		public long value;
		public string formattedValue;
	}
}

namespace GooglePlayGames.BasicApi
{
	public class LeaderboardScoreData
	{
		public PlayGamesScore PlayerScore;
	}

	/// <summary>Named by the vendored IEventsClient; nothing in the game reads a status.</summary>
	public enum ResponseStatus
	{
		Success = 1
	}
}

namespace GooglePlayGames.BasicApi.Events
{
	/// <summary>Named by the vendored IEventsClient; the game has no events.</summary>
	public interface IEvent
	{
	}
}

namespace GooglePlayGames.Native.PInvoke
{
	/// <summary>Named by the vendored IClientImpl; there is no native client here.</summary>
	public class PlatformConfiguration
	{
	}
}

namespace GooglePlayGames.OurUtils
{
	/// <summary>Writes the stand-in's [games] lines.</summary>
	public static class Logger
	{
		public static void d(string msg)
		{
			Engine.Record("[games] " + msg);
		}
	}
}
