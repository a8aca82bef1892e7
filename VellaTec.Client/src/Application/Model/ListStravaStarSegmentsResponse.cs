/*
 * List of starred Strava segments kept as deserialised items and converted on demand to
 * StravaSegment through IStravaSegmentResponseBase.
 */
using System.Collections.Generic;
using System.Linq;

namespace VellaTec.Client.Application.Model
{
    public class ListStravaStarSegmentsResponse : ListResponseBase<ListStravaStarSegmentsResponse.StarSegmentResponse>, IStravaSegmentResponseBase
    {
        /// <summary>
        /// Rebuilt on every read. Items with no Map or with an empty polyline are skipped, and the
        /// rest copy Id, Name, Distance and Polyline into Points. Example: three items, one with a
        /// null Map, give a two-element list.
        /// </summary>
        public List<StravaSegment> Segments => this.Where(item => item.Map != null && !string.IsNullOrEmpty(item.Map.Polyline)).Select(item => new StravaSegment()
        {
            Id = item.Id,
            Name = item.Name,
            Points = item.Map.Polyline,
            Distance = item.Distance
        }).ToList();

        public class StarSegmentResponse
        {
            public long Id { get; set; }
            public string Name { get; set; }
            public double Distance { get; set; }
            public StarSegmentMapResponse Map { get; set; }
        }

        public class StarSegmentMapResponse
        {
            public string Polyline { get; set; }
        }

    }
}
