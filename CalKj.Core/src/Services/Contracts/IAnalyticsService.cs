using System.Collections.Generic;
using System.Threading.Tasks;

namespace CalKj.Core.Services.Contracts
{
    /// <summary>
    /// The Analytics Service contract used in all projects
    /// </summary>
    public interface IAnalyticsService
    {
        /// <summary>
        /// Logs a screen navigation to a reporting server
        /// </summary>
        /// <param name="screenName">The name of the screen</param>
        Task LogNavigation(string screenName);

        /// <summary>
        /// Log an event to the reporting server
        /// </summary>
        /// <param name="eventId">The event id</param>
        Task LogEvent(string eventId);

        /// <summary>
        /// Log an event to the reporting server
        /// </summary>
        /// <param name="eventId">The event id</param>
        /// <param name="paramName">The parameter name</param>
        /// <param name="value">The param value</param>
        Task LogEvent(string eventId, string paramName, string value);

        /// <summary>
        /// Log an event to the reporting server
        /// </summary>
        /// <param name="eventId">The event id</param>
        /// <param name="parameters">A <see cref="IDictionary{T,T}"/>collection of kvp</param>
        Task LogEvent(string eventId, IDictionary<string, string> parameters);

        /// <summary>
        /// Log an error to the reporting server
        /// </summary>
        /// <param name="errorDetails">The error details</param>
        Task LogError(string errorDetails);

        /// <summary>
        /// Sets a user property
        /// </summary>
        Task SetUserProperty(string propertyName, string value);
    }
}
