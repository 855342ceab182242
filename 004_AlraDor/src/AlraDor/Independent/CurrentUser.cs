/*
 * Holds the signed-in player's profile as a mutable class, plus a struct snapshot that
 * UserManagement fills and hands to menus.
 */
using System;

namespace AlraDor.Independent
{
    public class CurrentUser
    {
        public bool hasValidUser;
        public DateTime? CreatedAt;
        public DateTime? LastUpdatedPassword;

        public string username;
        public string id;

        public struct CurrentUserData
        {
            public DateTime? CreatedAt;
            public DateTime? LastUpdatedPassword;

            public string username;
            public string id;

            public bool hasValidUser;

            /// <summary>
            /// Copies each field, so later changes to that CurrentUser object do not show up in the
            /// snapshot.
            /// </summary>
            public CurrentUserData(CurrentUser usr)
            {
                CreatedAt = usr.CreatedAt;
                LastUpdatedPassword = usr.LastUpdatedPassword;
                username = usr.username;
                id = usr.id;
                hasValidUser = usr.hasValidUser;
            }
        }
    }
}
