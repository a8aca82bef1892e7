// Replaces the backend's cron scheduler for the client's "min hour day month dow" expressions (UTC)
namespace VellaTecApi.Services
{
    public class Cron
    {
        private readonly int[][] fields;

        private Cron(int[][] fields)
        {
            this.fields = fields;
        }

        // A field is "*" (null here), a number, a range a-b or a comma list of those.
        public static Cron Parse(string expression)
        {
            var items = expression?.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            int[] min = { 0, 0, 1, 1, 0 }, max = { 59, 23, 31, 12, 6 };
            if (items == null || items.Length != 5)
                return null;
            var fields = new int[5][];
            for (int i = 0; i < 5; i++)
            {
                if (items[i] == "*")
                    continue;
                var values = new List<int>();
                foreach (var part in items[i].Split(','))
                {
                    var bounds = part.Split('-');
                    if (!int.TryParse(bounds[0], out int from) || !int.TryParse(bounds[^1], out int to) || bounds.Length > 2 || from < min[i] || to > max[i] || from > to)
                        return null;
                    for (int v = from; v <= to; v++)
                        values.Add(v);
                }
                fields[i] = values.ToArray();
            }
            // Without a minute and an hour there is no time of day to schedule.
            return fields[0] == null || fields[1] == null ? null : new Cron(fields);
        }

        // Recurrent exactly when the day of week is set, as DateExtensions.CronExpressionToDays reads it.
        public bool IsRecurrent => fields[4] != null;

        public bool Matches(DateTime utc)
        {
            return Has(0, utc.Minute) && Has(1, utc.Hour) && Has(2, utc.Day) && Has(3, utc.Month) && Has(4, (int)utc.DayOfWeek) && utc.Second == 0;
        }

        private bool Has(int field, int value) => fields[field] == null || fields[field].Contains(value);

        /// <summary>
        /// Start times whose end (start + duration) is after now: a one-off gives its date in the
        /// year nearest to now (the expression has no year), a recurrent one the coming 7 days.
        /// </summary>
        public IEnumerable<DateTime> Occurrences(DateTime nowUtc, int durationSeconds)
        {
            var result = new List<DateTime>();
            if (!IsRecurrent && fields[2] != null && fields[3] != null)
            {
                var dates = new List<DateTime>();
                for (int year = nowUtc.Year - 1; year <= nowUtc.Year + 1; year++)
                    foreach (var month in fields[3])
                        foreach (var day in fields[2].Where(d => d <= DateTime.DaysInMonth(year, month)))
                            dates.AddRange(Times(new DateTime(year, month, day, 0, 0, 0, DateTimeKind.Utc)));
                // Each day/month pair keeps the year nearest to now.
                result.AddRange(dates.GroupBy(d => (d.Month, d.Day, d.Hour, d.Minute)).Select(g => g.OrderBy(d => Math.Abs((d - nowUtc).Ticks)).First()));
            }
            else
            {
                for (int i = -1; i < 7; i++)
                    result.AddRange(Times(nowUtc.Date.AddDays(i)).Where(d => Matches(d) && d < nowUtc.AddDays(7)));
            }
            return result.Where(d => d.AddSeconds(durationSeconds) > nowUtc).OrderBy(d => d);
        }

        private IEnumerable<DateTime> Times(DateTime day)
        {
            return fields[1].SelectMany(h => fields[0].Select(m => day.AddHours(h).AddMinutes(m)));
        }
    }
}
