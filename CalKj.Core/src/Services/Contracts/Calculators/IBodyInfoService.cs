/*
 * Computes a BodyInfo from a user Profile asynchronously; callers may pass a token to cancel.
 */
using System.Threading;
using System.Threading.Tasks;
using CalKj.Core.Models;

namespace CalKj.Core.Services.Contracts.Calculators
{
    public interface IBodyInfoService
    {
        Task<BodyInfo> CalculateBodyInformation(Profile profile, CancellationToken cancellationToken = default(CancellationToken));
    }
}
