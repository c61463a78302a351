/*
 * Defines shared enums for data reads and leaderboard queries, plus the invitation callback shape;
 * the leaderboard enums start at one while DataSource starts at zero.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.OurUtils;

namespace GooglePlayGames.BasicApi {
  public enum DataSource {
    ReadCacheOrNetwork = 0,
    ReadNetworkOnly = 1
  }

  /// <summary>
  /// Receives an incoming invitation with a flag saying whether it should be accepted
  /// automatically.
  /// </summary>
  public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);

  public enum LeaderboardCollection {
    Public = 1,
    Social = 2
  }

  public enum LeaderboardStart {
    TopScores = 1,
    PlayerCentered = 2
  }

  public enum LeaderboardTimeSpan {
    Daily = 1,
    Weekly = 2,
    AllTime = 3
  }
}
