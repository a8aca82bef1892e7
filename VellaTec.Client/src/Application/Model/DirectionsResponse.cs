/*
 * Directions result holding a list of DirectionDetails and a DistanceUnit; the constructor creates
 * the list empty, so it starts non-null.
 */
using System.Collections.Generic;

namespace VellaTec.Client.Application.Model
{
    public class DirectionsResponse : ResponseBase
    {
        public DirectionsResponse()
        {
            Directions = new List<DirectionDetails>();
        }

        public List<DirectionDetails> Directions { get; set; }
        public DistanceUnit DistanceUnit { get; set; }
    }
}
