/*
 * Declares a progress-report delegate and an internal token client. The client returns an email
 * and an access token directly, or an email and an ID token through callbacks, and accepts a
 * rationale string.
 */
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using GooglePlayGames.BasicApi.Nearby;
using GooglePlayGames.BasicApi.Events;
using GooglePlayGames.BasicApi.Quests;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;

namespace GooglePlayGames
{
    internal delegate void ReportProgress(string id, double progress, Action<bool> callback);
    internal interface TokenClient
    {
        string GetEmail();
        /// <summary>
        /// Unlike the overload above, this form also passes a status code with the email.
        /// </summary>
        void GetEmail(Action<CommonStatusCodes, string> callback);
        string GetAccessToken();

        void GetIdToken(string serverClientId, Action<string> idTokenCallback);
        void SetRationale(string rationale);
    }

}
