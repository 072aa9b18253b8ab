/*
 * Upgrades legacy settings when required, reporting the outcome as a bool.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace CalKj.Core.Services.Contracts
{
    public interface IUpgradeLegacySettingsService
    {
        Task<bool> UpgradeLegacySettingsIfRequired();
    }
}
