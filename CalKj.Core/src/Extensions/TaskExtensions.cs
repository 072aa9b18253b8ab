/*
 * Lets a caller leave a task unawaited while still logging its exception if it faults.
 */
using System;
using System.Threading.Tasks;

namespace CalKj.Core.Extensions
{
   public static class TaskExtensions
    {
        public static void RunForget(this Task t)
        {
            t.ContinueWith(tResult => { Logging.LogError(tResult.Exception); }, TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
