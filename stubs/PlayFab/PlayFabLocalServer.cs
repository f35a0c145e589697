// Stand-in for the PlayFab servers behind the client API: an in-process title that keeps
// accounts (username, salted password hash, display name), virtual currency, inventory and
// per-player statistics ranked into leaderboards, persisted as JSON under
// Application.persistentDataPath; its catalog, currency, starting balance, statistics and title
// data come from PlayFab/TitleConfig.json beside the program. No network.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    /// <summary>
    /// The local title server. PlayFabClientAPI calls it; each call either returns a fresh result
    /// object or throws <see cref="RequestFailedException"/> carrying the PlayFabError.
    /// </summary>
    public static class PlayFabLocalServer
    {
        /// <summary>Name of the state file inside Application.persistentDataPath.</summary>
        public const string StateFileName = "PlayFabLocalServer.json";

        /// <summary>Title configuration, relative to AppContext.BaseDirectory.</summary>
        public const string TitleConfigPath = "PlayFab/TitleConfig.json";

        private const int MinUsernameLength = 3;
        private const int MaxUsernameLength = 20;
        private const int MinPasswordLength = 6;
        private const int MaxPasswordLength = 100;
        private const int MinDisplayNameLength = 3;
        private const int MaxDisplayNameLength = 25;
        private const int DefaultResultsCount = 10;
        private const int MaxResultsCount = 100;
        private const int HashIterations = 10000;

        private static TitleConfig config;
        private static ServerState state;
        private static string loadedPath;
        /// <summary>
        /// Tickets live only in this dictionary, so they last until the process ends or State loads
        /// another data folder. They never expire, whereas PlayFab session tickets stop working
        /// after a time limit.
        /// </summary>
        private static readonly Dictionary<string, string> sessions = new Dictionary<string, string>();

        /// <summary>Full path of the state file for the current data folder.</summary>
        public static string StateFilePath
        {
            get { return Path.Combine(Application.persistentDataPath, StateFileName); }
        }

        /// <summary>Thrown by a server call that PlayFab would answer with an error.</summary>
        public class RequestFailedException : Exception
        {
            public readonly PlayFabError Error;

            public RequestFailedException(PlayFabError error) : base(error.GenerateErrorReport())
            {
                Error = error;
            }
        }

        #region Stored data

        private class TitleConfig
        {
            public string Currency;
            public int StartingBalance;
            public Dictionary<string, string> Statistics = new Dictionary<string, string>();
            public List<CatalogItem> Catalog = new List<CatalogItem>();
            public Dictionary<string, string> TitleData = new Dictionary<string, string>();
        }

        private class ServerState
        {
            public long Sequence;
            public List<Account> Accounts = new List<Account>();
        }

        private class Account
        {
            public string PlayFabId;
            public string Username;
            public string PasswordSalt;
            public string PasswordHash;
            public string DisplayName;
            public Dictionary<string, int> VirtualCurrency = new Dictionary<string, int>();
            public List<OwnedItem> Inventory = new List<OwnedItem>();
            public Dictionary<string, Statistic> Statistics = new Dictionary<string, Statistic>();
        }

        private class OwnedItem
        {
            public string ItemId;
        }

        private class Statistic
        {
            public int Value;
            /// <summary>Server-wide order of the last change; earlier wins a tie.</summary>
            public long Sequence;
        }

        #endregion

        #region Calls

        internal static LoginResult LoginWithPlayFab(LoginWithPlayFabRequest request)
        {
            Require(request != null && !string.IsNullOrEmpty(request.Username) && !string.IsNullOrEmpty(request.Password),
                "Username and Password are required");
            Account account = FindByUsername(request.Username);
            if (account == null)
            {
                throw Fail(PlayFabErrorCode.AccountNotFound, "User not found");
            }
            if (HashPassword(request.Password, Convert.FromBase64String(account.PasswordSalt)) != account.PasswordHash)
            {
                throw Fail(PlayFabErrorCode.InvalidUsernameOrPassword, "Invalid username or password");
            }
            // The result carries only the id and the ticket, and the request's
            // InfoRequestParameters are ignored. PlayFab also fills InfoResultPayload from those
            // parameters and reports fields such as NewlyCreated.
            return new LoginResult { PlayFabId = account.PlayFabId, SessionTicket = OpenSession(account) };
        }

        internal static RegisterPlayFabUserResult RegisterPlayFabUser(RegisterPlayFabUserRequest request)
        {
            Require(request != null, "Request is required");
            string username = request.Username ?? string.Empty;
            Require(username.Length >= MinUsernameLength && username.Length <= MaxUsernameLength,
                "Username must be between " + MinUsernameLength + " and " + MaxUsernameLength + " characters");
            string password = request.Password ?? string.Empty;
            Require(password.Length >= MinPasswordLength && password.Length <= MaxPasswordLength,
                "Password must be between " + MinPasswordLength + " and " + MaxPasswordLength + " characters");
            if (request.DisplayName != null)
            {
                ValidateDisplayName(request.DisplayName, null);
            }
            if (FindByUsername(username) != null)
            {
                throw Fail(PlayFabErrorCode.UsernameNotAvailable, "Username not available");
            }

            byte[] salt = RandomNumberGenerator.GetBytes(16);
            Account account = new Account
            {
                PlayFabId = NewId(),
                Username = username,
                PasswordSalt = Convert.ToBase64String(salt),
                PasswordHash = HashPassword(password, salt),
                DisplayName = request.DisplayName
            };
            TitleConfig title = Config;
            if (!string.IsNullOrEmpty(title.Currency))
            {
                account.VirtualCurrency[title.Currency] = title.StartingBalance;
            }
            State.Accounts.Add(account);
            Save();

            return new RegisterPlayFabUserResult
            {
                PlayFabId = account.PlayFabId,
                SessionTicket = OpenSession(account),
                Username = account.Username
            };
        }

        internal static UpdateUserTitleDisplayNameResult UpdateUserTitleDisplayName(string sessionTicket, UpdateUserTitleDisplayNameRequest request)
        {
            Account account = Authenticate(sessionTicket);
            Require(request != null, "Request is required");
            ValidateDisplayName(request.DisplayName, account);
            account.DisplayName = request.DisplayName;
            Save();
            // The result is empty here, whereas PlayFab's result echoes the new DisplayName.
            return new UpdateUserTitleDisplayNameResult();
        }

        internal static GetPlayerCombinedInfoResult GetPlayerCombinedInfo(string sessionTicket, GetPlayerCombinedInfoRequest request)
        {
            Account account = Authenticate(sessionTicket);
            Require(request != null && request.InfoRequestParameters != null, "InfoRequestParameters is required");
            GetPlayerCombinedInfoRequestParams wanted = request.InfoRequestParameters;
            GetPlayerCombinedInfoResultPayload payload = new GetPlayerCombinedInfoResultPayload();

            // Only the account, inventory, currency and title data flags are answered, and
            // AccountInfo holds just Username and display name. PlayFab also answers further
            // flags, such as statistics and user data, which this stub leaves unset.
            if (wanted.GetUserAccountInfo)
            {
                payload.AccountInfo = new UserAccountInfo
                {
                    Username = account.Username,
                    TitleInfo = new UserTitleInfo { DisplayName = account.DisplayName }
                };
            }
            if (wanted.GetUserInventory)
            {
                payload.UserInventory = new List<ItemInstance>();
                foreach (OwnedItem item in account.Inventory)
                {
                    payload.UserInventory.Add(ToInstance(item));
                }
            }
            if (wanted.GetUserVirtualCurrency)
            {
                payload.UserVirtualCurrency = new Dictionary<string, int>(account.VirtualCurrency);
            }
            if (wanted.GetTitleData)
            {
                payload.TitleData = new Dictionary<string, string>(Config.TitleData);
            }
            return new GetPlayerCombinedInfoResult { InfoResultPayload = payload };
        }

        internal static UpdatePlayerStatisticsResult UpdatePlayerStatistics(string sessionTicket, UpdatePlayerStatisticsRequest request)
        {
            Account account = Authenticate(sessionTicket);
            Require(request != null && request.Statistics != null && request.Statistics.Count > 0, "Statistics are required");
            foreach (StatisticUpdate update in request.Statistics)
            {
                Require(update != null && !string.IsNullOrEmpty(update.StatisticName), "StatisticName is required");
            }
            foreach (StatisticUpdate update in request.Statistics)
            {
                Statistic current;
                bool had = account.Statistics.TryGetValue(update.StatisticName, out current);
                int value = update.Value;
                if (had)
                {
                    switch (AggregationOf(update.StatisticName))
                    {
                        case "Max": value = Math.Max(current.Value, update.Value); break;
                        case "Min": value = Math.Min(current.Value, update.Value); break;
                        case "Sum": value = current.Value + update.Value; break;
                    }
                    if (value == current.Value)
                    {
                        // Unchanged values keep their place among equal scores.
                        continue;
                    }
                }
                account.Statistics[update.StatisticName] = new Statistic { Value = value, Sequence = ++State.Sequence };
            }
            Save();
            return new UpdatePlayerStatisticsResult();
        }

        internal static GetLeaderboardResult GetLeaderboard(string sessionTicket, GetLeaderboardRequest request)
        {
            Authenticate(sessionTicket);
            Require(request != null && !string.IsNullOrEmpty(request.StatisticName), "StatisticName is required");
            Require(request.StartPosition >= 0, "StartPosition must not be negative");
            int count = ResultsCount(request.MaxResultsCount);
            List<PlayerLeaderboardEntry> board = Ranking(request.StatisticName, null);
            return new GetLeaderboardResult { Leaderboard = Window(board, request.StartPosition, count) };
        }

        internal static GetLeaderboardAroundPlayerResult GetLeaderboardAroundPlayer(string sessionTicket, GetLeaderboardAroundPlayerRequest request)
        {
            Account account = Authenticate(sessionTicket);
            Require(request != null && !string.IsNullOrEmpty(request.StatisticName), "StatisticName is required");
            int count = ResultsCount(request.MaxResultsCount);
            // A player without a value is ranked last with 0, so the board always holds them.
            List<PlayerLeaderboardEntry> board = Ranking(request.StatisticName, account);
            int index = board.FindIndex(e => e.PlayFabId == account.PlayFabId);
            int start = Math.Max(0, Math.Min(index - count / 2, board.Count - count));
            return new GetLeaderboardAroundPlayerResult { Leaderboard = Window(board, start, count) };
        }

        internal static GetCatalogItemsResult GetCatalogItems(string sessionTicket, GetCatalogItemsRequest request)
        {
            Authenticate(sessionTicket);
            // The request, including any CatalogVersion, is ignored. Every call returns the single
            // catalog from the title configuration, whereas PlayFab reads the named catalog
            // version or the primary one.
            List<CatalogItem> catalog = new List<CatalogItem>();
            foreach (CatalogItem item in Config.Catalog)
            {
                catalog.Add(new CatalogItem
                {
                    ItemId = item.ItemId,
                    ItemClass = item.ItemClass,
                    DisplayName = item.DisplayName,
                    Description = item.Description,
                    VirtualCurrencyPrices = new Dictionary<string, uint>(item.VirtualCurrencyPrices ?? new Dictionary<string, uint>())
                });
            }
            return new GetCatalogItemsResult { Catalog = catalog };
        }

        internal static PurchaseItemResult PurchaseItem(string sessionTicket, PurchaseItemRequest request)
        {
            Account account = Authenticate(sessionTicket);
            Require(request != null && !string.IsNullOrEmpty(request.ItemId) && !string.IsNullOrEmpty(request.VirtualCurrency),
                "ItemId and VirtualCurrency are required");
            CatalogItem item = Config.Catalog.Find(i => i.ItemId == request.ItemId);
            if (item == null)
            {
                throw Fail(PlayFabErrorCode.ItemNotFound, "Item " + request.ItemId + " not found");
            }
            uint price;
            if (request.VirtualCurrency == "RM" || item.VirtualCurrencyPrices == null
                || !item.VirtualCurrencyPrices.TryGetValue(request.VirtualCurrency, out price))
            {
                throw Fail(PlayFabErrorCode.WrongVirtualCurrency, "Item " + request.ItemId + " cannot be bought with " + request.VirtualCurrency);
            }
            if (request.Price != price)
            {
                throw Fail(PlayFabErrorCode.WrongPrice, "Item " + request.ItemId + " costs " + price + " " + request.VirtualCurrency + ", not " + request.Price);
            }
            int balance;
            account.VirtualCurrency.TryGetValue(request.VirtualCurrency, out balance);
            if (balance < price)
            {
                throw Fail(PlayFabErrorCode.InsufficientFunds, "Insufficient funds: " + balance + " " + request.VirtualCurrency + ", price " + price);
            }

            account.VirtualCurrency[request.VirtualCurrency] = balance - (int)price;
            account.Inventory.Add(new OwnedItem { ItemId = item.ItemId });
            Save();
            // The result is empty here, whereas PlayFab lists the granted item instances in Items.
            return new PurchaseItemResult();
        }

        internal static ModifyUserVirtualCurrencyResult AddUserVirtualCurrency(string sessionTicket, AddUserVirtualCurrencyRequest request)
        {
            // A signed-in player may always add currency here, whereas PlayFab refuses client-side
            // currency grants unless the title enables them. The result below is also empty,
            // whereas PlayFab's reports the new Balance and BalanceChange.
            Account account = Authenticate(sessionTicket);
            Require(request != null && request.Amount >= 0, "Amount must not be negative");
            if (request.VirtualCurrency != Config.Currency || string.IsNullOrEmpty(request.VirtualCurrency))
            {
                throw Fail(PlayFabErrorCode.InvalidVirtualCurrency, "Unknown virtual currency " + request.VirtualCurrency);
            }
            int balance;
            account.VirtualCurrency.TryGetValue(request.VirtualCurrency, out balance);
            balance += request.Amount;
            account.VirtualCurrency[request.VirtualCurrency] = balance;
            Save();
            return new ModifyUserVirtualCurrencyResult();
        }

        #endregion

        #region Helpers

        private static TitleConfig Config
        {
            get
            {
                if (config == null)
                {
                    string path = Path.Combine(AppContext.BaseDirectory, TitleConfigPath);
                    config = JsonConvert.DeserializeObject<TitleConfig>(File.ReadAllText(path));
                }
                return config;
            }
        }

        /// <summary>The state of the current data folder, loaded again when the folder changes.</summary>
        private static ServerState State
        {
            get
            {
                string path = StateFilePath;
                if (state == null || path != loadedPath)
                {
                    state = File.Exists(path)
                        ? JsonConvert.DeserializeObject<ServerState>(File.ReadAllText(path))
                        : new ServerState();
                    loadedPath = path;
                    sessions.Clear();
                }
                return state;
            }
        }

        private static void Save()
        {
            string path = StateFilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(State, Formatting.Indented));
        }

        private static RequestFailedException Fail(PlayFabErrorCode code, string message)
        {
            return new RequestFailedException(new PlayFabError(code, message));
        }

        private static void Require(bool condition, string message)
        {
            if (!condition)
            {
                throw Fail(PlayFabErrorCode.InvalidParams, "Invalid input parameters: " + message);
            }
        }

        private static void ValidateDisplayName(string displayName, Account owner)
        {
            string name = displayName ?? string.Empty;
            Require(name.Length >= MinDisplayNameLength && name.Length <= MaxDisplayNameLength,
                "DisplayName must be between " + MinDisplayNameLength + " and " + MaxDisplayNameLength + " characters");
            Account holder = State.Accounts.Find(a => a != owner && string.Equals(a.DisplayName, name, StringComparison.OrdinalIgnoreCase));
            if (holder != null)
            {
                throw Fail(PlayFabErrorCode.NameNotAvailable, "Name not available");
            }
        }

        private static Account FindByUsername(string username)
        {
            return State.Accounts.Find(a => string.Equals(a.Username, username, StringComparison.OrdinalIgnoreCase));
        }

        private static Account Authenticate(string sessionTicket)
        {
            ServerState current = State;
            string playFabId;
            if (sessionTicket == null || !sessions.TryGetValue(sessionTicket, out playFabId))
            {
                throw Fail(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
            }
            return current.Accounts.Find(a => a.PlayFabId == playFabId);
        }

        private static string OpenSession(Account account)
        {
            string ticket = account.PlayFabId + "-" + RandomNumberGenerator.GetHexString(32);
            sessions[ticket] = account.PlayFabId;
            return ticket;
        }

        private static string NewId()
        {
            return RandomNumberGenerator.GetHexString(16);
        }

        private static string HashPassword(string password, byte[] salt)
        {
            byte[] hash = Rfc2898DeriveBytes.Pbkdf2(password, salt, HashIterations, HashAlgorithmName.SHA256, 32);
            return Convert.ToBase64String(hash);
        }

        private static string AggregationOf(string statisticName)
        {
            string method;
            if (Config.Statistics != null && Config.Statistics.TryGetValue(statisticName, out method))
            {
                return method;
            }
            return "Last";
        }

        private static int ResultsCount(int? requested)
        {
            int count = requested ?? DefaultResultsCount;
            Require(count >= 1 && count <= MaxResultsCount, "MaxResultsCount must be between 1 and " + MaxResultsCount);
            return count;
        }

        /// <summary>
        /// Every player with a value for the statistic, highest first (earlier change first on a
        /// tie), with 0-based positions; <paramref name="include"/> is added last with 0 if absent.
        /// </summary>
        private static List<PlayerLeaderboardEntry> Ranking(string statisticName, Account include)
        {
            List<KeyValuePair<Account, Statistic>> ranked = new List<KeyValuePair<Account, Statistic>>();
            foreach (Account account in State.Accounts)
            {
                Statistic statistic;
                if (account.Statistics.TryGetValue(statisticName, out statistic))
                {
                    ranked.Add(new KeyValuePair<Account, Statistic>(account, statistic));
                }
            }
            ranked.Sort((a, b) => a.Value.Value != b.Value.Value
                ? b.Value.Value.CompareTo(a.Value.Value)
                : a.Value.Sequence.CompareTo(b.Value.Sequence));
            if (include != null && !include.Statistics.ContainsKey(statisticName))
            {
                ranked.Add(new KeyValuePair<Account, Statistic>(include, new Statistic()));
            }

            List<PlayerLeaderboardEntry> board = new List<PlayerLeaderboardEntry>();
            for (int i = 0; i < ranked.Count; i++)
            {
                board.Add(new PlayerLeaderboardEntry
                {
                    PlayFabId = ranked[i].Key.PlayFabId,
                    DisplayName = ranked[i].Key.DisplayName,
                    StatValue = ranked[i].Value.Value,
                    Position = i
                });
            }
            return board;
        }

        private static List<PlayerLeaderboardEntry> Window(List<PlayerLeaderboardEntry> board, int start, int count)
        {
            if (start >= board.Count)
            {
                return new List<PlayerLeaderboardEntry>();
            }
            return board.GetRange(start, Math.Min(count, board.Count - start));
        }

        private static ItemInstance ToInstance(OwnedItem item)
        {
            // Only ItemId is set. PlayFab instances also carry ItemInstanceId, a purchase date, a
            // catalog version and other fields, so two copies of the same item can't be told apart
            // here.
            return new ItemInstance { ItemId = item.ItemId };
        }

        #endregion
    }
}
