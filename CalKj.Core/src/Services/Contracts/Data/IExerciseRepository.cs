/*
 * Exercise data access that adds a list of enabled exercises and a lookup by name to the generic
 * repository operations.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CalKj.Core.Models;

namespace CalKj.Core.Services.Contracts.Data
{
    public interface IExerciseRepository : IBaseRepository<ExerciseItem>
    {
        Task<IList<ExerciseItem>> GetEnabledExercises(CancellationToken cancellationToken = default(CancellationToken));
        Task<ExerciseItem> GetByName(string name, CancellationToken cancellationToken = default(CancellationToken));
    }
}
