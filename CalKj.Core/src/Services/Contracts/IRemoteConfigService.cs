/*
 * Fetches the app's remote configuration as a RemoteCalKjConfig, asynchronously.
 */
using System.Threading.Tasks;
using CalKj.Core.Dtos;

namespace CalKj.Core.Services.Contracts
{
    public interface IRemoteConfigService
    {
        Task<RemoteCalKjConfig> GetRemoteConfig();
    }
}
