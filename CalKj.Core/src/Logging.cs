/*
 * Routes error logging to the analytics service resolved from FreshIOC, as extension methods on
 * strings and exceptions. The exception overloads turn the exception into its ToString text and
 * pass it to the string LogError. The string LogError prefixes the file name, line and member name
 * that the compiler fills in through the caller-info attributes.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using CalKj.Core.Services.Contracts;
using FreshMvvm;

namespace CalKj.Core
{
    public static class Logging
    {
        public static void Log(this string message, LogLevel level = LogLevel.Debug)
        {
        }

        public static void Log(this Exception ex, LogLevel level = LogLevel.Debug, bool suppressUiAlert = false)
        {
            LogError(ex, suppressUiAlert: suppressUiAlert);
        }

        public static void LogError(this Exception ex, [CallerMemberName] string memberName = null, [CallerFilePath] string fileName = null, [CallerLineNumber] int sourceLine = 0, bool suppressUiAlert = false) => LogError(ex.ToString(), memberName, fileName, sourceLine, false);

        public static void LogError(string error, [CallerMemberName] string memberName = null, [CallerFilePath] string fileName = null, [CallerLineNumber] int sourceLine = 0, bool suppressUiAlert = false)
        {
            try
            {
                Log(error, LogLevel.Error);

                // Log the error in our external service
                var logReference = error;
                // Splitting on both slash kinds keeps only the last path segment. For example, a
                // fileName of C:\src\App.xaml.cs with sourceLine 42 and member OnStart gives
                // App.xaml.cs:42:OnStart: followed by the error text.
                if (fileName != null)
                {
                    logReference = $"{fileName.Split(new[] { "/", "\\" }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault()}:{sourceLine}:{memberName}:{error}";
                }

                // The surrounding catch swallows any failure here, so an error while logging never
                // reaches the caller.
                FreshIOC.Container.Resolve<IAnalyticsService>().LogError(logReference);
            }
            catch (Exception)
            {
            }
        }
    }
}
