/*
 * DateTime extensions for fixed day.month.year text, the current culture's month name, and
 * removing the time of day.
 */
using System;

namespace MelviZo.Infrastructure.Common.Extensions
{
    public static class DateExtensions
    {
        public static string ToRusDate(this DateTime date)
        {
            return date.ToString("dd.MM.yyyy");
        }

        public static string ToMonthName(this DateTime date)
        {
            return date.ToString("MMMM");
        }

        public static DateTime DropTime(this DateTime date)
        {
            // Rebuilds the value from year, month and day, so the time becomes midnight and Kind
            // becomes Unspecified.
            return new DateTime(date.Year, date.Month, date.Day);
        }
    }
}
