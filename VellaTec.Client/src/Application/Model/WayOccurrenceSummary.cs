/*
 * One entry of the occurrence list: which way and occurrence, when, who shared it, and a weather
 * summary.
 */
using System;

namespace VellaTec.Client.Application.Model
{
    public class WayOccurrenceSummary
    {
        public int OccurrenceID { get; set; }
        public int WayID { get; set; }
        /// <summary>
        /// Together with OccurrenceID, LogoutCommandHandler builds partitioned cache keys from it.
        /// </summary>
        public int PartitionID { get; set; }
        public string WayName { get; set; }
        public WayMode WayMode { get; set; }
        public DateTimeOffset OccurrenceDate { get; set; }
        public bool IsOwner { get; set; }
        public string SharedBy { get; set; }
        public Weather Weather { get; set; }
        public Units Units { get; set; }
        /// <summary>
        /// Set on the client only.
        /// </summary>
        public bool IsHidden { get; set; }
    }
}
