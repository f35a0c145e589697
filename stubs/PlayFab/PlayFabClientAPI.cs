// Stand-in for the PlayFab SDK's PlayFabClientAPI: the client calls the game makes. Each call is
// answered by PlayFabLocalServer (no network) and, like the real client's HTTP round trip, its
// result or error callback is raised later, on the next EngineLoop.OnFrame, never inside the call.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        /// <summary>Session of the last successful login or registration.</summary>
        private static string sessionTicket;

        private static List<Action> pending = new List<Action>();

        public static void LoginWithPlayFab(LoginWithPlayFabRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() => PlayFabLocalServer.LoginWithPlayFab(request), r => sessionTicket = r.SessionTicket, resultCallback, errorCallback);
        }

        public static void RegisterPlayFabUser(RegisterPlayFabUserRequest request, Action<RegisterPlayFabUserResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() => PlayFabLocalServer.RegisterPlayFabUser(request), r => sessionTicket = r.SessionTicket, resultCallback, errorCallback);
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() => PlayFabLocalServer.UpdateUserTitleDisplayName(sessionTicket, request), null, resultCallback, errorCallback);
        }

        public static void GetPlayerCombinedInfo(GetPlayerCombinedInfoRequest request, Action<GetPlayerCombinedInfoResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() => PlayFabLocalServer.GetPlayerCombinedInfo(sessionTicket, request), null, resultCallback, errorCallback);
        }

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() => PlayFabLocalServer.UpdatePlayerStatistics(sessionTicket, request), null, resultCallback, errorCallback);
        }

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() => PlayFabLocalServer.GetLeaderboard(sessionTicket, request), null, resultCallback, errorCallback);
        }

        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() => PlayFabLocalServer.GetLeaderboardAroundPlayer(sessionTicket, request), null, resultCallback, errorCallback);
        }

        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() => PlayFabLocalServer.GetCatalogItems(sessionTicket, request), null, resultCallback, errorCallback);
        }

        public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() => PlayFabLocalServer.PurchaseItem(sessionTicket, request), null, resultCallback, errorCallback);
        }

        public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(() => PlayFabLocalServer.AddUserVirtualCurrency(sessionTicket, request), null, resultCallback, errorCallback);
        }

        /// <summary>
        /// Has the server answer now and queues the answer for the next frame; the client's own
        /// bookkeeping (<paramref name="onArrival"/>) happens when the answer arrives.
        /// </summary>
        private static void Call<TResult>(Func<TResult> serve, Action<TResult> onArrival, Action<TResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            TResult result = default(TResult);
            PlayFabError error = null;
            try
            {
                result = serve();
            }
            catch (PlayFabLocalServer.RequestFailedException e)
            {
                error = e.Error;
            }

            pending.Add(() =>
            {
                if (error != null)
                {
                    if (errorCallback != null)
                    {
                        errorCallback(error);
                    }
                    else
                    {
                        Debug.LogError(error.GenerateErrorReport());
                    }
                    return;
                }
                if (onArrival != null)
                {
                    onArrival(result);
                }
                if (resultCallback != null)
                {
                    resultCallback(result);
                }
            });
            // Removing first keeps a single subscription, and subscribing again on every call
            // survives a frame loop whose listeners were reset.
            EngineLoop.OnFrame -= Deliver;
            EngineLoop.OnFrame += Deliver;
        }

        /// <summary>Raises the answers queued before this frame; answers queued by them wait a frame.</summary>
        private static void Deliver()
        {
            if (pending.Count == 0)
            {
                EngineLoop.OnFrame -= Deliver;
                return;
            }
            List<Action> batch = pending;
            pending = new List<Action>();
            foreach (Action answer in batch)
            {
                try
                {
                    answer();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
