// Stand-in for the sign-in service client (NormetixServices.AuthenticationHandler): accounts in memory, those
// signed up and those the setting ALRADOR_ACCOUNTS names ("name:password" pairs separated by commas).
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace NormetixServices
{
    public class AuthenticationHandler
    {
        public static AuthenticationHandler Instance { get; } = new AuthenticationHandler();

        public static event Action e_OnPlayerInfoUpdated;
        public static event Action e_OnSignedOut;

        private readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        private Account signedIn;

        public bool RequiresRelogin => signedIn == null;

        public Task<AuthenticationResult> SignUp(string username, string password)
        {
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
                return Fail("Username and password must not be empty.");
            AddConfiguredAccounts();
            if (accounts.ContainsKey(username))
                return Fail("Username already exists.");

            Account account = NewAccount(username, password);
            accounts.Add(username, account);
            return SignInAs(account);
        }

        public Task<AuthenticationResult> SignIn(string username, string password)
        {
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
                return Fail("Username and password must not be empty.");
            AddConfiguredAccounts();
            if (!accounts.TryGetValue(username, out Account account))
                return Fail("Unknown username.");
            if (account.PasswordHash != Hash(password))
                return Fail("Wrong password.");
            return SignInAs(account);
        }

        public Task SignOut()
        {
            signedIn = null;
            e_OnSignedOut?.Invoke();
            return Task.CompletedTask;
        }

        public Task<PlayerInfo> GetPlayerInfo()
        {
            Account a = signedIn;
            var info = a == null
                ? new PlayerInfo()
                : new PlayerInfo { Username = a.Username, ID = a.ID, CreatedAt = a.CreatedAt, LastUpdatedPassword = a.LastUpdatedPassword, HasValidUser = true };
            return Task.FromResult(info);
        }

        // The setting's accounts not yet known, read at each sign-up or sign-in.
        private void AddConfiguredAccounts()
        {
            foreach (string pair in (Environment.GetEnvironmentVariable("ALRADOR_ACCOUNTS") ?? "").Split(','))
            {
                int colon = pair.IndexOf(':');
                string username = colon > 0 ? pair.Substring(0, colon).Trim() : "";
                if (username != "" && !accounts.ContainsKey(username)) accounts.Add(username, NewAccount(username, pair.Substring(colon + 1)));
            }
        }

        private static Account NewAccount(string username, string password)
        {
            DateTime now = DateTime.UtcNow;
            return new Account
            {
                Username = username,
                ID = Guid.NewGuid().ToString("N"),
                PasswordHash = Hash(password),
                CreatedAt = now,
                LastUpdatedPassword = now
            };
        }

        private Task<AuthenticationResult> SignInAs(Account account)
        {
            signedIn = account;
            e_OnPlayerInfoUpdated?.Invoke();
            return Task.FromResult(new AuthenticationResult { Success = true });
        }

        private static Task<AuthenticationResult> Fail(string message) =>
            Task.FromResult(new AuthenticationResult { Success = false, ErrorMessage = message });

        private static string Hash(string password)
        {
            using (var sha = SHA256.Create())
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(password)));
        }

        private class Account
        {
            public string Username;
            public string ID;
            public string PasswordHash;
            public DateTime CreatedAt;
            public DateTime LastUpdatedPassword;
        }
    }

    public class AuthenticationResult
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class PlayerInfo
    {
        public string Username { get; set; }
        public string ID { get; set; }
        public DateTime? CreatedAt { get; set; }
        public DateTime? LastUpdatedPassword { get; set; }
        public bool HasValidUser { get; set; }
    }
}
