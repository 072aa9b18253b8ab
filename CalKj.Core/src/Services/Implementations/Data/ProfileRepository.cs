/*
 * Supplies the single current user profile and creates a placeholder row on first use.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CalKj.Core.Helpers;
using CalKj.Core.Models;
using CalKj.Core.Services.Contracts;
using CalKj.Core.Services.Contracts.Data;
using TinyMessenger;

namespace CalKj.Core.Services.Implementations.Data
{
    public class ProfileRepository : BaseRepository<Profile>, IProfileRepository
    {
		public ProfileRepository(ISQLite connection, ITinyMessengerHub messengerHub) : base(connection, messengerHub)
		{
		}

		public async Task<Profile> GetCurrentUserProfile(CancellationToken cancellationToken = default)
		{
			{
				try
				{
					// The first row in the table is treated as the current profile.
					var profile = await SelectFirstRow(cancellationToken);
					if (profile == null)
					{
						// Force an initial irrelevant default profile to ensure a row exists
						profile = new Profile()
						{
							FavouriteExerciseName = "walking",
						};
						// InsertOrUpdate sees the empty Id and inserts the profile with a new Guid
						// and timestamps. Reading it again returns the stored row with its dates
						// set to local kind, as other reads do.
						await InsertOrUpdate(profile);
						profile = await SelectFirstRow(cancellationToken);
					}

					return profile;
				}
				catch (Exception e)
				{
					// The error is logged, then rethrown to the caller.
					Logging.LogError(e);
					throw;
				}
			}
		}
	}
}
