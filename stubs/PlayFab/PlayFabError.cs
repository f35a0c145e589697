// Stand-in for the PlayFab SDK's PlayFabError and PlayFabErrorCode: the error a client API call
// hands to its error callback (HTTP code, error code and message from the server).
namespace PlayFab
{
    public enum PlayFabErrorCode
    {
        InvalidParams = 1000,
        AccountNotFound = 1001,
        UsernameNotAvailable = 1009,
        InvalidUsernameOrPassword = 1142,
        NameNotAvailable = 1058,
        ItemNotFound = 1047,
        InsufficientFunds = 1059,
        WrongVirtualCurrency = 1062,
        WrongPrice = 1063,
        InvalidVirtualCurrency = 1111,
        NotAuthenticated = 1074
    }

    public class PlayFabError
    {
        public int HttpCode;
        public PlayFabErrorCode Error;
        public string ErrorMessage;

        public PlayFabError(PlayFabErrorCode error, string message)
        {
            Error = error;
            ErrorMessage = message;
            HttpCode = error == PlayFabErrorCode.NotAuthenticated ? 401 : 400;
        }

        /// <summary>A one-line description of the error, as the SDK prints it.</summary>
        public string GenerateErrorReport()
        {
            return "PlayFab error " + HttpCode + " " + Error + ": " + ErrorMessage;
        }

        public override string ToString()
        {
            return GenerateErrorReport();
        }
    }
}
