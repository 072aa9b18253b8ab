/*
 * Profile data access that adds a call fetching the current user's profile.
 */
using System.Threading;
using System.Threading.Tasks;
using CalKj.Core.Models;

namespace CalKj.Core.Services.Contracts.Data
{
    public interface IProfileRepository : IBaseRepository<Profile>
    {
        Task<Profile> GetCurrentUserProfile(CancellationToken cancellationToken = default(CancellationToken));
    }
}
