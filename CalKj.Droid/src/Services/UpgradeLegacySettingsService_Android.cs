/*
 * Marks legacy settings as upgraded without migrating anything: every call sets the flag and
 * returns false.
 */
using CalKj.Core.Helpers;
using CalKj.Core.Models;
using CalKj.Core.Services.Contracts;
using CalKj.Core.Services.Contracts.Data;
using SQLite;
using System;
using System.Threading.Tasks;

namespace CalKj.Droid.Services
{
    public class UpgradeLegacySettingsService_Android : IUpgradeLegacySettingsService
    {
        private readonly IProfileRepository _profileRepo;

        public UpgradeLegacySettingsService_Android(
            IProfileRepository profileRepo)
        {
            _profileRepo = profileRepo;
        }

        public async Task<bool> UpgradeLegacySettingsIfRequired()
        {
            // The flag is set before returning, so later checks treat the upgrade as done.
            Settings.LegacyUserSettingsUpgraded = true;

            return await Task.FromResult(false);
        }
    }
}
