using System;
using System.Threading.Tasks;

namespace CalKj.Core.Services.Contracts
{
    /// <summary>Dialog View Service</summary>
    public interface IShareService
    {
        /// <summary>Shares the URI.</summary>
        /// <returns>The URI.</returns>
        /// <param name="uri">URI.</param>
        /// <param name="chooserTitle">Chooser title.</param>
        Task<bool> ShareUrl(Uri uri, string chooserTitle = "");

        /// <summary>Shares to email.</summary>
        /// <returns><c>true</c>, if to email was shared, <c>false</c> otherwise.</returns>
        /// <param name="to">To.</param>
        /// <param name="subject">Subject.</param>
        /// <param name="body">Body.</param>
        /// <param name="title">Title.</param>
        Task<bool> ShareToEmail(string to, string subject, string body, string title = "");
    }
}
