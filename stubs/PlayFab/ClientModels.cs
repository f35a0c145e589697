// Stand-in for the PlayFab SDK's client models (PlayFab.ClientModels): the request and result
// objects that PlayFabClientAPI exchanges with the server, limited to the members the game uses.
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    /// <summary>
    /// Unlike the PlayFab SDK's request classes, which derive from PlayFabRequestCommon, the
    /// request classes in this stub, such as this one, derive from no base type.
    /// </summary>
    public class LoginWithPlayFabRequest
    {
        public string Username;
        public string Password;
    }

    /// <summary>
    /// Unlike the PlayFab SDK's result classes, which derive from PlayFabResultCommon, the result
    /// classes in this stub, such as this one, derive from no base type.
    /// </summary>
    public class LoginResult
    {
        public string PlayFabId;
        public string SessionTicket;
    }

    public class RegisterPlayFabUserRequest
    {
        public string Username;
        public string Password;
        public string DisplayName;
    }

    public class RegisterPlayFabUserResult
    {
        public string PlayFabId;
        public string SessionTicket;
        public string Username;
    }

    public class UpdateUserTitleDisplayNameRequest
    {
        public string DisplayName;
    }

    public class UpdateUserTitleDisplayNameResult
    {
    }

    /// <summary>Which parts of the player's data GetPlayerCombinedInfo returns.</summary>
    public class GetPlayerCombinedInfoRequestParams
    {
        public bool GetUserAccountInfo;
        public bool GetUserInventory;
        public bool GetUserVirtualCurrency;
        public bool GetTitleData;
    }

    public class GetPlayerCombinedInfoRequest
    {
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class GetPlayerCombinedInfoResult
    {
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    /// <summary>Each part is null unless it was asked for.</summary>
    public class GetPlayerCombinedInfoResultPayload
    {
        public UserAccountInfo AccountInfo;
        public List<ItemInstance> UserInventory;
        public Dictionary<string, int> UserVirtualCurrency;
        public Dictionary<string, string> TitleData;
    }

    public class UserAccountInfo
    {
        public string Username;
        public UserTitleInfo TitleInfo;
    }

    public class UserTitleInfo
    {
        public string DisplayName;
    }

    public class StatisticUpdate
    {
        public string StatisticName;
        public int Value;
    }

    public class UpdatePlayerStatisticsRequest
    {
        public List<StatisticUpdate> Statistics;
    }

    public class UpdatePlayerStatisticsResult
    {
    }

    public class GetLeaderboardRequest
    {
        public string StatisticName;
        /// <summary>First position (0-based) to return.</summary>
        public int StartPosition;
        /// <summary>Number of entries, 1..100; null means 10.</summary>
        public int? MaxResultsCount;
    }

    public class GetLeaderboardResult
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
    }

    public class GetLeaderboardAroundPlayerRequest
    {
        public string StatisticName;
        /// <summary>Number of entries, 1..100; null means 10.</summary>
        public int? MaxResultsCount;
    }

    public class GetLeaderboardAroundPlayerResult
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
    }

    public class PlayerLeaderboardEntry
    {
        public string PlayFabId;
        public string DisplayName;
        public int StatValue;
        /// <summary>0-based rank on the board.</summary>
        public int Position;
    }

    public class GetCatalogItemsRequest
    {
    }

    public class GetCatalogItemsResult
    {
        public List<CatalogItem> Catalog;
    }

    public class CatalogItem
    {
        public string ItemId;
        public string ItemClass;
        public string DisplayName;
        public string Description;
        public Dictionary<string, uint> VirtualCurrencyPrices;
    }

    public class ItemInstance
    {
        public string ItemId;
    }

    public class PurchaseItemRequest
    {
        public string ItemId;
        public string VirtualCurrency;
        public int Price;
    }

    public class PurchaseItemResult
    {
    }

    public class AddUserVirtualCurrencyRequest
    {
        public string VirtualCurrency;
        public int Amount;
    }

    public class ModifyUserVirtualCurrencyResult
    {
    }
}
