using System.Threading.Tasks;

namespace CalKj.Core.Services.Contracts
{
    /// <summary>
    /// A service to get some app information
    /// </summary>
    public interface IAppService
    {
        /// <summary>
        /// Gets the app version.
        /// </summary>
        /// <returns>
        /// Just a string 1.2.3 for example
        /// </returns>
        Task<string> GetAppVersion();

        Task<string> GetShortAppVersion();

        /// <summary>
        /// Gets a friendly formatted version string
        /// to display in a user profile, etc
        /// </summary>
        /// <returns></returns>
        Task<string> GetFormattedAppVersion();
    }
}
