/*
 * Declares an achievement-progress callback shape and two internal interfaces. One yields the
 * player's email and tokens, some keyed by a server client id. The other creates such a token
 * client and a platform configuration.
 */
using UnityEngine;
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.OurUtils;
using GooglePlayGames.Native.PInvoke;

namespace GooglePlayGames {
  internal delegate void ReportProgress(string id, double progress,
      Action<bool> callback);

  internal interface TokenClient {

    string GetEmail();

    string GetAccessToken();

    string GetAuthorizationCode(string serverClientId);

    string GetIdToken(string serverClientId);
  }

  internal interface IClientImpl {

    TokenClient CreateTokenClient();

    PlatformConfiguration CreatePlatformConfiguration();
  }
}
