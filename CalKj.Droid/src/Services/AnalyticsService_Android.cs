/*
 * Forwards analytics events and user properties to Firebase Analytics on Android, after the shared
 * base service has handled each event. Event parameters are copied from a string dictionary into
 * an Android Bundle, which is the form the Firebase call takes. Both overrides do their work
 * before returning and hand back an already-completed task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CalKj.Core.Services.Contracts;
using CalKj.Core.Services.Implementations;
using Firebase.Analytics;

namespace CalKj.Droid.Services
{
    public class AnalyticsService_Android : BaseAnalyticsService, IAnalyticsService
    {
        /// <summary>
        /// Every call in this class goes through this Firebase instance, which is supplied by the
        /// caller.
        /// </summary>
        FirebaseAnalytics _firebaseAnalytics;

        public AnalyticsService_Android(FirebaseAnalytics firebaseAnalytics)
        {
            _firebaseAnalytics = firebaseAnalytics;
        }

        public override Task LogEvent(string eventId, IDictionary<string, string> parameters)
        {
            // The base implementation runs first for every event, including events with no
            // parameters.
            base.LogEvent(eventId, parameters);

            // An event with no parameters is still logged, with a null bundle rather than an empty
            // one.
            if (parameters == null)
            {
                _firebaseAnalytics.LogEvent(eventId, null);
                return Task.CompletedTask;
            }

            var bundle = new Android.OS.Bundle();

            // Every value is stored as a string, so a count parameter reaches Firebase as text,
            // for example "count" = "3".
            foreach (var param in parameters)
            {
                bundle.PutString(param.Key, param.Value);
            }

            _firebaseAnalytics.LogEvent(eventId, bundle);

            return Task.CompletedTask;
        }

        public override Task SetUserProperty(string name, string value)
        {
            // Passed straight through, and a completed task is returned because there is nothing
            // to await.
            _firebaseAnalytics.SetUserProperty(name, value);
            return Task.CompletedTask;
        }
    }
}
