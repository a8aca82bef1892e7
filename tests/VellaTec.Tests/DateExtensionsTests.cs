/*
 * Round-trips dates through the cron helpers: `ToCronExpression` writes a local time, optionally
 * with week days, and `CronExpressionToDays` and `CronExpressionToDate` read them back. The last
 * test moves the process into another time zone to show that the days written shift with the UTC
 * time.
 */
using System;
using System.Collections.Generic;
using VellaTec.Client.Extensions;
using Xunit;

namespace VellaTec.Tests
{
    public class DateExtensionsTests
    {
        [Fact]
        public void OneOffCronExpressionReadsBackTheSameLocalTime()
        {
            // June 15 of the current year at 14:05, local time; a fixed date that needs no
            // recurrence.
            var date = new DateTime(DateTime.Now.Year, 6, 15, 14, 5, 0, DateTimeKind.Local);

            var cron = date.ToCronExpression();

            // A one-off expression ends in a wildcard day field, so no week days are read back
            // from it.
            Assert.EndsWith(" *", cron);
            Assert.Empty(cron.CronExpressionToDays());
            Assert.Equal(date, cron.CronExpressionToDate(false));
        }

        [Fact]
        public void RecurrentCronExpressionKeepsDaysAndTime()
        {
            // Today at 12:30. Reading a recurrent expression back gives a date on today at the
            // stored time, so the two are equal.
            var date = DateTime.Today.AddHours(12).AddMinutes(30);

            var cron = date.ToCronExpression(true, new List<int> { 1, 3, 5 });

            Assert.Equal(new List<int> { 1, 3, 5 }, cron.CronExpressionToDays());
            Assert.Equal(date, cron.CronExpressionToDate(true));
        }

        [Fact]
        public void RecurrentDaysMoveWithTheTimeAcrossMidnightInUtc()
        {
            var zone = Environment.GetEnvironmentVariable("TZ");
            // `TimeZoneInfo.Local` is cached, so the cache is cleared right after `TZ` changes and
            // again after it is restored. Without that, the old zone would still be used and later
            // tests would see Tokyo time.
            Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
            TimeZoneInfo.ClearCachedData();
            try
            {
                // 7:00 in Tokyo is 22:00 UTC the day before: Monday and Wednesday are Sunday and Tuesday in UTC.
                var cron = DateTime.Today.AddHours(7).ToCronExpression(true, new List<int> { 1, 3 });

                Assert.Equal("0 22 * * 0,2", cron);
                // Reading back shifts the UTC days forward again, giving Monday and Wednesday.
                Assert.Equal(new List<int> { 1, 3 }, cron.CronExpressionToDays());
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }
    }
}
