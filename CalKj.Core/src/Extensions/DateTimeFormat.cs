/*
 * Each value names a date or date-time layout whose pattern is held in its Format attribute.
 */
using System;
using CalKj.Core.Attributes;

namespace CalKj.Core.Extensions
{
    public enum DateTimeFormat
    {
        [Format("dd/MM/yyyy")] Date,
        [Format("dd/MM/yyyy HH:mm:ss")] DateTime,
        [Format("d/MM/yyyy")] UITestDate,
        [Format("dd MMMM yyyy")] FullMonthDisplay
    }
}
