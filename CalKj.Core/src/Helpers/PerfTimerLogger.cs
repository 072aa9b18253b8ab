/*
 * Prints the entries of a static list of name and time pairs to the debug log, followed by the sum
 * of all times in milliseconds, then clears the list. The list is shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;

namespace CalKj.Core.Helpers
{
    public class PerfTimerLogger : IDisposable
    {
        private static List<MutableKeyValuePair<string, long>> _log = new List<MutableKeyValuePair<string, long>>();
        private readonly string _message;
        private readonly Stopwatch _timer;

        public PerfTimerLogger([CallerMemberName] string message = null, [CallerFilePath] string sourceFile = null) { }

        public void Dispose() { }

        public static void PrintResults()
        {
            foreach (var item in _log)
                Logging.Log($"CALL: {item.Key} TIME: {item.Value}", LogLevel.Debug);
            Logging.Log($"---> TOTAL TIME: {_log.Sum(x => x.Value)} ms", LogLevel.Debug);
            // Clearing after printing means each call reports only entries added since the
            // previous call; on an empty list it prints a total of 0.
            _log.Clear();
        }
    }
}
