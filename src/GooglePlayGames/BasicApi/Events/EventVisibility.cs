/*
 * Enumerates whether an event is hidden or revealed; the values start at one, not zero.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi.Events
{
#pragma warning disable 1591

    public enum EventVisibility
    {
        Hidden = 1,
        Revealed = 2
    }
#pragma warning restore 1591
}
