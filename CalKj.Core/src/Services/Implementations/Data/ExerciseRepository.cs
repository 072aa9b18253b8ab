/*
 * Reads exercise rows, either one by name or the list the user may see given the rate-app unlock.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CalKj.Core.Extensions;
using CalKj.Core.Helpers;
using CalKj.Core.Models;
using CalKj.Core.Services.Contracts;
using CalKj.Core.Services.Contracts.Data;
using TinyMessenger;

namespace CalKj.Core.Services.Implementations.Data
{
	public class ExerciseRepository : BaseRepository<ExerciseItem>, IExerciseRepository
	{
		public ExerciseRepository(ISQLite connection, ITinyMessengerHub messengerHub) : base(connection, messengerHub)
		{
		}

		public async Task<ExerciseItem> GetByName(string name, CancellationToken cancellationToken = default)
		{
			{
				var sql = $@"
                SELECT *
                  FROM {nameof(ExerciseItem)}
                 WHERE Name = ?
                ";
				// The name is passed as a query parameter, with null sent as an empty string. The
				// first match or null is returned, and SetItemLocalDates returns early on null.
				var result = (await Database.QueryAsync<ExerciseItem>(sql, name ?? string.Empty)).FirstOrDefault();
				SetItemLocalDates(result);
				return result;
			}
		}

		public async Task<IList<ExerciseItem>> GetEnabledExercises(CancellationToken cancellationToken = default)
		{
			{
				var list = await SelectAllRows(cancellationToken);

				// Filtering happens in memory after every row is loaded. Default rows always show,
				// RateApp rows show only once the bonus is unlocked, and other access types never
				// show.
				var result1 = Settings.RateAppBonusUnlocked
					? list.Where(e => e.Access == AccessType.Default || e.Access == AccessType.RateApp).ToList()
					: list.Where(e => e.Access == AccessType.Default).ToList();

				return result1;
			}
		}
	}
}
