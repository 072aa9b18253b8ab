/*
 * Forwards app analytics to App Center Analytics. Every LogEvent overload, LogNavigation and
 * LogError builds a string dictionary and funnels into the two-argument LogEvent. That method
 * turns screen views into a named event and passes other events through with their properties. All
 * calls run synchronously and return a completed task; SetUserProperty is left to subclasses.
 */
using CalKj.Core.Services.Contracts;
using CalKj.Core.Helpers;
using Microsoft.AppCenter.Analytics;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CalKj.Core.Services.Implementations
{
    public abstract class BaseAnalyticsService : IAnalyticsService
    {
        public abstract Task SetUserProperty (string name, string value);

        public virtual Task LogEvent (string eventId, IDictionary<string, string> parameters)
        {
            if (eventId == AnalyticsEvents.ScreenView) {
                // Screen views are sent without properties, under the screen name plus " Screen",
                // so LogNavigation("Diary") tracks "Diary Screen"; with no ScreenName entry the
                // default pair's null value gives " Screen".
                Analytics.TrackEvent (parameters.FirstOrDefault (x => x.Key == AnalyticsParameters.ScreenName).Value + " Screen");
            } else {
                Analytics.TrackEvent (eventId, parameters);
            }
            return Task.FromResult (0);
        }

        public virtual Task LogEvent (string eventId)
        {
            // A null dictionary means a non-screen-view event is tracked with no properties.
            LogEvent (eventId, null);
            return Task.FromResult (0);
        }

        public virtual Task LogEvent (string eventId, string paramName, string value)
        {
            LogEvent (eventId, new Dictionary<string, string>() {
                { 
                    paramName,
                    value
                }
            });
            return Task.FromResult (0);
        }

        public virtual Task LogNavigation (string screenName)
        {
            LogEvent (AnalyticsEvents.ScreenView, new Dictionary<string, string>() {
                { 
                    AnalyticsParameters.ScreenName,
                    screenName
                }
            });
            return Task.FromResult (0);
        }

        public Task LogError (string errorDetails)
        {
            LogEvent (AnalyticsEvents.Error, new Dictionary<string, string>(){
                {
                    AnalyticsParameters.ErrorDetails,
                    errorDetails
                }
            });
            return Task.FromResult (0);
        }
    }
}
