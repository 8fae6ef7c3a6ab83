/*
 * Declares an internal interface that creates a token client for a player, fetches player stats
 * through a native client pointer and callback, and builds a platform configuration.
 */
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.Native.PInvoke;
using UnityEngine;

namespace GooglePlayGames
{
    internal interface IClientImpl
    {
        TokenClient CreateTokenClient(string playerId, bool reset);
        void GetPlayerStats(IntPtr apiClientPtr, Action<CommonStatusCodes, PlayerStats> callback);
        PlatformConfiguration CreatePlatformConfiguration();
    }

}
