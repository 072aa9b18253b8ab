/*
 * Finds a food item whose calorie range contains a given calorie count.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CalKj.Core.Helpers;
using CalKj.Core.Models;
using CalKj.Core.Services.Contracts;
using CalKj.Core.Services.Contracts.Data;
using TinyMessenger;

namespace CalKj.Core.Services.Implementations.Data
{
	public class FoodRepository : BaseRepository<FoodItem>, IFoodRepository
	{
		public FoodRepository(ISQLite connection, ITinyMessengerHub messengerHub) : base(connection, messengerHub)
		{
		}

		public async Task<FoodItem> GetMatchingFood(int calories, CancellationToken cancellationToken = default)
		{
			{
				try
				{
					// Both bounds are inclusive, so 250 matches a row with 200 to 300 and also one
					// with 250 to 250. The int is written straight into the SQL text. When rows
					// overlap the first one returned wins, and no match gives null.
					var sql = $@"
                SELECT *
                  FROM {nameof(FoodItem)}
                 WHERE {nameof(FoodItem.MinCalories)} <= {calories}
                   AND {nameof(FoodItem.MaxCalories)} >= {calories}
                ";

					var result = (await Database.QueryAsync<FoodItem>(sql)).FirstOrDefault();
					SetItemLocalDates(result);
					return result;
				}
				catch (System.Exception e)
				{
					// Errors are logged and rethrown so the caller still sees them.
					Logging.LogError(e);
					throw;
				}
			}
		}
	}
}
