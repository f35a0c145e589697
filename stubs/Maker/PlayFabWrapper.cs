// Stand-in for the maker's PlayFabWrapper: wraps each PlayFabClientAPI call the game makes in a
// promise that resolves with the call's result or rejects with its PlayFabError.
using System;
using System.Collections.Generic;
using cydarel.Promises;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace cydarel
{
    public static class PlayFabWrapper
    {
        /// <summary>The reason a wrapped call's promise is rejected with.</summary>
        public class PlayFabRequestException : Exception
        {
            public readonly PlayFabError Error;

            public PlayFabRequestException(PlayFabError error) : base(error.GenerateErrorReport())
            {
                Error = error;
            }
        }

        public static Promise<LoginResult> LoginWithPlayFab(string username, string password)
        {
            Deferred<LoginResult> d = new Deferred<LoginResult>();
            PlayFabClientAPI.LoginWithPlayFab(
                new LoginWithPlayFabRequest { Username = username, Password = password },
                r => d.Resolve(r), e => Reject(d, e, "LoginWithPlayFab"));
            return d.Promise;
        }

        public static Promise<RegisterPlayFabUserResult> RegisterPlayFabUser(string username, string password, string displayName)
        {
            Deferred<RegisterPlayFabUserResult> d = new Deferred<RegisterPlayFabUserResult>();
            PlayFabClientAPI.RegisterPlayFabUser(
                new RegisterPlayFabUserRequest { Username = username, Password = password, DisplayName = displayName },
                r => d.Resolve(r), e => Reject(d, e, "RegisterPlayFabUser"));
            return d.Promise;
        }

        public static Promise<UpdateUserTitleDisplayNameResult> UpdateUserTitleDisplayName(string displayName)
        {
            Deferred<UpdateUserTitleDisplayNameResult> d = new Deferred<UpdateUserTitleDisplayNameResult>();
            PlayFabClientAPI.UpdateUserTitleDisplayName(
                new UpdateUserTitleDisplayNameRequest { DisplayName = displayName },
                r => d.Resolve(r), e => Reject(d, e, "UpdateUserTitleDisplayName"));
            return d.Promise;
        }

        public static Promise<GetPlayerCombinedInfoResult> GetPlayerCombinedInfo(GetPlayerCombinedInfoRequestParams infoRequestParameters)
        {
            Deferred<GetPlayerCombinedInfoResult> d = new Deferred<GetPlayerCombinedInfoResult>();
            PlayFabClientAPI.GetPlayerCombinedInfo(
                new GetPlayerCombinedInfoRequest { InfoRequestParameters = infoRequestParameters },
                r => d.Resolve(r), e => Reject(d, e, "GetPlayerCombinedInfo"));
            return d.Promise;
        }

        public static Promise<UpdatePlayerStatisticsResult> UpdatePlayerStatistics(List<StatisticUpdate> statistics)
        {
            Deferred<UpdatePlayerStatisticsResult> d = new Deferred<UpdatePlayerStatisticsResult>();
            PlayFabClientAPI.UpdatePlayerStatistics(
                new UpdatePlayerStatisticsRequest { Statistics = statistics },
                r => d.Resolve(r), e => Reject(d, e, "UpdatePlayerStatistics"));
            return d.Promise;
        }

        public static Promise<GetLeaderboardResult> GetLeaderboard(string statisticName, int startPosition, int maxResultsCount)
        {
            Deferred<GetLeaderboardResult> d = new Deferred<GetLeaderboardResult>();
            PlayFabClientAPI.GetLeaderboard(
                new GetLeaderboardRequest { StatisticName = statisticName, StartPosition = startPosition, MaxResultsCount = maxResultsCount },
                r => d.Resolve(r), e => Reject(d, e, "GetLeaderboard"));
            return d.Promise;
        }

        public static Promise<GetLeaderboardAroundPlayerResult> GetLeaderboardAroundPlayer(string statisticName, int maxResultsCount)
        {
            Deferred<GetLeaderboardAroundPlayerResult> d = new Deferred<GetLeaderboardAroundPlayerResult>();
            PlayFabClientAPI.GetLeaderboardAroundPlayer(
                new GetLeaderboardAroundPlayerRequest { StatisticName = statisticName, MaxResultsCount = maxResultsCount },
                r => d.Resolve(r), e => Reject(d, e, "GetLeaderboardAroundPlayer"));
            return d.Promise;
        }

        public static Promise<GetCatalogItemsResult> GetCatalogItems()
        {
            Deferred<GetCatalogItemsResult> d = new Deferred<GetCatalogItemsResult>();
            PlayFabClientAPI.GetCatalogItems(
                new GetCatalogItemsRequest(),
                r => d.Resolve(r), e => Reject(d, e, "GetCatalogItems"));
            return d.Promise;
        }

        public static Promise<ModifyUserVirtualCurrencyResult> AddUserVirtualCurrency(string virtualCurrency, int amount)
        {
            Deferred<ModifyUserVirtualCurrencyResult> d = new Deferred<ModifyUserVirtualCurrencyResult>();
            PlayFabClientAPI.AddUserVirtualCurrency(
                new AddUserVirtualCurrencyRequest { VirtualCurrency = virtualCurrency, Amount = amount },
                r => d.Resolve(r), e => Reject(d, e, "AddUserVirtualCurrency"));
            return d.Promise;
        }

        public static Promise<PurchaseItemResult> PurchaseItem(string itemId, string virtualCurrency, int price)
        {
            Deferred<PurchaseItemResult> d = new Deferred<PurchaseItemResult>();
            PlayFabClientAPI.PurchaseItem(
                new PurchaseItemRequest { ItemId = itemId, VirtualCurrency = virtualCurrency, Price = price },
                r => d.Resolve(r), e => Reject(d, e, "PurchaseItem"));
            return d.Promise;
        }

        private static void Reject<T>(Deferred<T> d, PlayFabError error, string call)
        {
            Debug.Log("PlayFab " + call + " failed: " + error.GenerateErrorReport());
            d.Reject(new PlayFabRequestException(error));
        }
    }
}
