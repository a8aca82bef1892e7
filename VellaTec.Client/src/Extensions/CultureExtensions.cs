/*
 * Lazily maps day numbers to their first two letters in the culture's DayNames, which start at
 * Sunday; in en-US, day 1 gives "Mo".
 */
using System.Collections.Generic;
using System.Globalization;

namespace VellaTec.Client.Extensions
{
    public static class CultureExtensions
    {
        public static IEnumerable<string> GetDayNames(this CultureInfo cultureInfo, List<int> days)
        {
            foreach (var d in days)
            {
                yield return cultureInfo.DateTimeFormat.DayNames[d].Substring(0, 2);
            }
        }
    }
}
