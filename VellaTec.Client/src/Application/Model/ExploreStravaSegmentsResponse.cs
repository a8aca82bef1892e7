/*
 * Explored Strava segments, exposed through IStravaSegmentResponseBase as a Segments list that the
 * constructor creates empty rather than null.
 */
using System.Collections.Generic;

namespace VellaTec.Client.Application.Model
{
    public class ExploreStravaSegmentsResponse : ResponseBase, IStravaSegmentResponseBase
    {
        public ExploreStravaSegmentsResponse()
        {
            Segments = new List<StravaSegment>();
        }

        public List<StravaSegment> Segments { get; set; }
    }
}
