/*
 * Food data access that adds a lookup for the food item matching a given calorie count.
 */
using System.Threading;
using System.Threading.Tasks;
using CalKj.Core.Models;

namespace CalKj.Core.Services.Contracts.Data
{
    public interface IFoodRepository : IBaseRepository<FoodItem>
    {
        Task<FoodItem> GetMatchingFood(int calories, CancellationToken cancellationToken = default(CancellationToken));
    }
}
