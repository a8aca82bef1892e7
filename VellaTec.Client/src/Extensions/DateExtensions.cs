/*
 * Converts way schedules between local DateTime values and five-field UTC cron strings, and
 * formats dates for display. ToCronExpression writes the string, and CronExpressionToDays and
 * CronExpressionToDate read it back. Each of these shifts day-of-week numbers by how far the UTC
 * date differs from the local one. The display helpers first convert DateTimeOffset values to
 * local time and share ToMonthExpression for the culture's day and month order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace VellaTec.Client.Extensions
{
    public static class DateExtensions
    {
        /// <summary>
        /// Builds a five-field cron string in UTC, "minute hour day month dayOfWeek". For example,
        /// 14:05 UTC on 3 March gives "5 14 3 3 *", and recurrent days 1,3 give "5 14 * * 1,3".
        /// When isRecurrent is true, recurrenceDays must not be null; they are local days, moved
        /// to the UTC day when the time crosses midnight in UTC.
        /// </summary>
        public static string ToCronExpression(this DateTime date, bool isRecurrent = false, IEnumerable<int> recurrenceDays = null)
        {
            // Taken before date is overwritten, this is the UTC calendar day minus the local one.
            // A Monday at 23:30 local time at UTC-2 is Tuesday 01:30 UTC, so dayShift is 1 and day
            // 1 becomes (1+1+7)%7 = 2. The added 7 keeps day 0 with a shift of -1 at 6 rather than
            // -1.
            var dayShift = (date.ToUniversalTime().Date - date.Date).Days;

            date = date.ToUniversalTime();
            var minute = date.Minute.ToString();
            var hour = date.Hour.ToString();
            var day = isRecurrent ? "*" : date.Day.ToString();
            var month = isRecurrent ? "*" : date.Month.ToString();
            var dayOfweek = isRecurrent ?
                                string.Join(",", recurrenceDays.Select(d => (d + dayShift + 7) % 7)) :
                                "*";
            
            return $"{minute} {hour} {day} {month} {dayOfweek}";
        }

        /// <summary>
        /// Reads the UTC days of the last field back as local days; "*" gives an empty list,
        /// meaning the expression is not recurrent.
        /// </summary>
        public static List<int> CronExpressionToDays(this string cronExpression)
        {
            var items = cronExpression.Trim().Split(' ');
            var days = items.Last();
            if (days == "*")
                return new List<int>();
            // Places the cron time on today's UTC date so the reverse shift uses today's offset.
            // At UTC-2, "30 1 * * 2" is 23:30 local time the day before, so dayShift is -1 and day
            // 2 becomes 1.
            var time = new DateTimeOffset(DateTime.UtcNow.Date.AddHours(int.Parse(items[1])).AddMinutes(int.Parse(items[0])), TimeSpan.Zero);
            var dayShift = (time.ToLocalTime().Date - time.Date).Days;
            return days.Split(',').Select(d => (int.Parse(d.Trim()) + dayShift + 7) % 7).ToList();
        }

        public static DateTime CronExpressionToDate(this string cronExpression, bool isRecurrent)
        {
            var items = cronExpression.Trim().Split(' ');

            if (isRecurrent)
            {
                // A recurrent expression stores no date, so the UTC hour and minute are put on
                // today's date and converted to local time. At UTC+2, "0 22 * * 1" gives 00:00 on
                // the following day.
                var dateTimeOffset = new DateTimeOffset(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, int.Parse(items[1]), int.Parse(items[0]), 0, TimeSpan.Zero);
                return dateTimeOffset.ToLocalTime().DateTime;
            }

            // A one-off expression takes its day and month from fields 2 and 3 and the year from
            // the current local date, since the cron string stores no year.
            var date = new DateTimeOffset(DateTime.Now.Year, int.Parse(items[3]),
                                                    int.Parse(items[2]), int.Parse(items[1]),
                                                    int.Parse(items[0]), 0, TimeSpan.Zero);

            return date.ToLocalTime().DateTime;
        }


        public static string ToDateTimeStringLocal(this DateTimeOffset date, CultureInfo culture)
        {
            date = date.ToLocalTime();
            // In en-US this gives, for example, "Tue, Mar 3, 2:05 PM"; other cultures put the day
            // before the month.
            return $"{date.ToString("ddd", culture)}, {date.ToMonthExpression(culture)}, {date.ToString("t", culture)}";
        }

        /// <summary>
        /// Formats the value as given; unlike the DateTimeOffset overload, it does no local
        /// conversion.
        /// </summary>
        public static string ToDateStringLocal(this DateTime date, CultureInfo culture)
        {
            return $"{date.ToString("ddd", culture)}, {date.ToMonthExpression(culture)}";
        }

        public static string ToDateStringLocal(this DateTimeOffset date, CultureInfo culture)
        {
            date = date.ToLocalTime();
            return $"{date.ToString("ddd", culture)}, {date.ToMonthExpression(culture)}";
        }

        public static string ToTimeStringLocal(this DateTimeOffset date, CultureInfo culture)
        {
            date = date.ToLocalTime();
            return $"{date.ToString("t", culture)}";
        }

        private static string ToMonthExpression(this DateTime date, CultureInfo culture)
        {
            // Only the exact name en-US gets month-first order ("Mar 3"); every other culture gets
            // "3 Mar".
            if (culture.Name == "en-US")
                return $"{date.ToString("MMM", culture)} {date.Day}";
            return $"{date.Day} {date.ToString("MMM", culture)}";
        }

        private static string ToMonthExpression(this DateTimeOffset date, CultureInfo culture)
        {
            if (culture.Name == "en-US")
                return $"{date.ToString("MMM", culture)} {date.Day}";
            return $"{date.Day} {date.ToString("MMM", culture)}";
        }

        public static DateTimeOffset ToHourlyDate(this DateTimeOffset date)
        {
            // Drops minutes, seconds and fractions but keeps the offset: 14:37:12+02:00 becomes
            // 14:00:00+02:00.
            return new DateTimeOffset(date.Year, date.Month, date.Day, date.Hour, 0, 0, date.Offset);
        }
    }
}
