/*
 * Adapts FFImageLoading's IMiniLogger to the app's Logging class; the overload taking an exception
 * logs the message first, then the exception.
 */
using FFImageLoading.Helpers;

namespace CalKj.Core.Helpers
{
    public class FFImageMiniLogger : IMiniLogger
    {
        public void Debug(string message)
        {
            Logging.Log(message, LogLevel.Debug);
        }

        public void Error(string errorMessage)
        {
            Logging.Log(errorMessage, LogLevel.Error);
        }

        public void Error(string errorMessage, System.Exception ex)
        {
            Error(errorMessage);
            Logging.LogError(ex);
        }
    }
}
