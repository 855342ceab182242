/*
 * Caches the current player's profile for the UI. Setup hooks AuthenticationHandler's player-info
 * event so that each update refreshes the cache half a second later. UpdateUserInfo fetches from
 * the server and replaces currentUser, GetUserInformation hands out a copy, and LogoutUser signs
 * out and clears the cache.
 */
using System;
using System.Threading.Tasks;
using NormetixServices;
using UnityEngine;

namespace AlraDor.Independent
{
    public static class UserManagement
    {
        /// <summary>
        /// Set true after any completed fetch, even when the server reports no valid user; cleared
        /// on logout.
        /// </summary>
        private static bool hasLoggedInUser = false;

        public static CurrentUser currentUser;

        public static bool HasLoggedInUser => hasLoggedInUser;

        public static void Setup()
        {
            AuthenticationHandler.e_OnPlayerInfoUpdated += AuthenticationHandler_e_OnPlayerInfoUpdated;
        }

        private static async void AuthenticationHandler_e_OnPlayerInfoUpdated()
        {
            // Waits 500 ms, then starts UpdateUserInfo without awaiting it.
            await Task.Delay(500);
            UpdateUserInfo();
        }

        /// <summary>
        /// True means a cache exists, not that its user is valid; callers check data.hasValidUser
        /// for that.
        /// </summary>
        public static bool GetUserInformation(out CurrentUser.CurrentUserData data)
        {
            if(currentUser != null && hasLoggedInUser)
            {
                data = new CurrentUser.CurrentUserData(currentUser);
                return true;
            }

            data = new CurrentUser.CurrentUserData();
            data.hasValidUser = false;
            return false;
        }

        public static async Task LogoutUser()
        {
            await AuthenticationHandler.Instance.SignOut();
            // The cache is cleared only after the sign-out task completes.
            hasLoggedInUser = false;
            currentUser = null;
        }

        internal static async Task UpdateUserInfo()
        {
            var result = AuthenticationHandler.Instance.GetPlayerInfo();
            // The rest of this method runs back on Unity's main thread, where the cache is read.
            await result;

            // A new object replaces the old one, so snapshots taken earlier keep their previous
            // values.
            currentUser = new CurrentUser();
            currentUser.username = result.Result.Username;
            currentUser.id = result.Result.ID;
            currentUser.LastUpdatedPassword = result.Result.LastUpdatedPassword;
            currentUser.CreatedAt = result.Result.CreatedAt;
            currentUser.hasValidUser = result.Result.HasValidUser;
            hasLoggedInUser = true;
        }
    }
}
