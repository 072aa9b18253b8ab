/*
 * Generic asynchronous data access for BaseDataObject types, with single rows addressed by a Guid
 * key; the new() constraint lets implementations create T instances, and most calls take an
 * optional cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CalKj.Core.Models;

namespace CalKj.Core.Services.Contracts.Data
{
    public interface IBaseRepository<T> where T : BaseDataObject, new()
    {
        Task InitialiseDatabase();
        Task<int> CountAllRows(CancellationToken cancellationToken = default(CancellationToken));
        Task<int> DeleteAllRows(CancellationToken cancellationToken = default(CancellationToken));
        Task<int> DeleteSingleRow(System.Guid primaryKey, CancellationToken cancellationToken = default(CancellationToken));
        Task<System.Guid> InsertOrUpdate(T item);
        Task<IList<T>> InsertOrUpdate(IList<T> items);
        Task<IList<T>> InsertOrReplace(IList<T> items);
        Task<IList<T>> SelectAllRows(CancellationToken cancellationToken = default(CancellationToken));
        Task<T> SelectFirstRow(CancellationToken cancellationToken = default(CancellationToken));
        Task<T> SelectSingleRow(System.Guid primaryKey, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Query takes raw SQL text, unlike the other methods, so that text must suit the table
        /// behind T.
        /// </summary>
        Task<IList<T>> Query(string sql, CancellationToken cancellationToken = default(CancellationToken));
    }
}
