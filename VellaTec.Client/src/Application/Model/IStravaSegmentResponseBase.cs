/*
 * A response that also carries a list of Strava segments.
 */
using System.Collections.Generic;

namespace VellaTec.Client.Application.Model
{
    public interface IStravaSegmentResponseBase : IResponse
    {
        List<StravaSegment> Segments { get; }
    }
}
