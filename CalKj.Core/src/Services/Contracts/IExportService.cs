using System.Threading.Tasks;
using CalKj.Core.Models;

namespace CalKj.Core.Services.Contracts
{
    public interface IExportService
    {
        /// <summary>
        /// Exports the entire database as a CSV
        /// </summary>
        /// <returns>A Task of bool to inidcate the success of the export</returns>
        Task<bool> ExportDatabase();
    }
}
