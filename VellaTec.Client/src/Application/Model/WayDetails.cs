/*
 * Full details of a way as a response, including its encoded path, its schedule as a cron
 * expression with a recurrence flag, and the privacy distances.
 */
using System.Collections.Generic;

namespace VellaTec.Client.Application.Model
{
    public class WayDetails : ResponseBase
    {
        public int UserID { get; set; }
        public long TimeStamp { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public WayType Type { get; set; }
        public WayMode Mode { get; set; }
        public WayVisibility Visibility { get; set; }
        public string EncodedPoints { get; set; }
        public string CronExpression { get; set; }
        public bool IsRecurrent { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// In seconds.
        /// </summary>
        public int Duration { get; set; }
        public int DepartureDistancePrivacy { get; set; }
        public int ArrivalDistancePrivacy { get; set; }
        /// <summary>
        /// Relationship ids of the friends the way is shared with, the same kind of ids
        /// ShareWayCommandHandler sends.
        /// </summary>
        public List<int> MemberRelationshipIds { get; set; }
    }
}
