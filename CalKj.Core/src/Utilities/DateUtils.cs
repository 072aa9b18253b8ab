using System;

namespace CalKj.Core.Utilities
{
    public static class DateUtils
    {
        /// <summary>
        /// We use DateTime.Now in most places, but this is a spot where we 
        /// can isolate how we do it, and change if ever if we need to
        /// </summary>
        /// <returns>The date time.</returns>
        public static DateTime CurrentDateTime ()
        {
            return DateTime.Now;
        }
    }
}
