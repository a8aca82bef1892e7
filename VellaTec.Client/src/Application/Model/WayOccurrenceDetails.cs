/*
 * One occurrence of a way as a response: its date, units and way summary, with weather over the
 * whole occurrence and at each step.
 */
using System;
using System.Collections.Generic;

namespace VellaTec.Client.Application.Model
{
    public class WayOccurrenceDetails : ResponseBase
    {
        public int OccurrenceID { get; set; }
        public int WayID { get; set; }
        public int PartitionID { get; set; }
        public long TimeStamp { get; set; }
        public string WayName { get; set; }
        public WayMode WayMode { get; set; }
        public bool IsOwner { get; set; }
        public DateTimeOffset OccurrenceDate { get; set; }
        /// <summary>
        /// The units that the weather values are expressed in.
        /// </summary>
        public Units Units { get; set; }
        public WaySummary Way { get; set; }
        public List<WeatherOffset> WeatherCollection { get; set; }
        public List<WayOccurrenceStep> Steps { get; set; }
    }
}
