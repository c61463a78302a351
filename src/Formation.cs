/*
 * Static fields shared process-wide, holding two 10-by-10 grids, each with ten pivots and ten
 * rotations, plus turn flags, ad objects, the opponent participant, and connection and vibration
 * settings.
 */
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;
using GoogleMobileAds.Api;

public static class Formation
{
	public static int[,] map = new int[10, 10];
	public static Vector2[] pivot = new Vector2[10];
	public static int[] rotation = new int[10];

	/// <summary>
	/// Second grid set, with the same sizes as the first.
	/// </summary>
	public static int[,] map2 = new int[10, 10];
	public static Vector2[] pivot2 = new Vector2[10];
	public static int[] rotation2 = new int[10];

	public static bool player2turn = false;
	public static bool playFirst = true;

	public static InterstitialAd ads;
	public static bool opponentLoad = false;
	public static bool disconnected = false;

	public static Participant opponent;
	public static bool vibration = true;
	public static BannerView banner = null;
}
