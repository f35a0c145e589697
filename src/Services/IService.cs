using cydarel.Promises;

namespace Crossing.Services
{
    /// <summary>
    /// An online service found under ServiceManager: initializes, logs the player in and holds
    /// the account's names.
    /// </summary>
    public interface IService
    {
        string Username { get; }
        string DisplayName { get; }

        /// <summary>
        /// True once the player is logged in.
        /// </summary>
        bool IsActive();

        Promise Initialize();
        Promise Login();
        Promise ChangeDisplayName(string name);

        /// <summary>
        /// Reloads the account's data from the service.
        /// </summary>
        Promise RefreshService();
    }
}
