using cydarel.Promises;

namespace Crossing.Services
{
    /// <summary>
    /// Title data from the service; every text is empty rather than null when absent.
    /// </summary>
    public interface IDataService
    {
        string MessageOfTheDay { get; }
        string LinkButtonTitle { get; }
        string LinkButtonUrl { get; }
        string CurrentVersion { get; }
        string UpdateUrl { get; }
        string UpdateButtonTitle { get; }

        Promise RefreshData();
    }
}
