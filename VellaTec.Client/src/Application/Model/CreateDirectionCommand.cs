/*
 * Request to create a direction-based way. It carries the shared way fields through
 * CreateWayCommandBase plus a start location, the route steps, the encoded points, a total
 * distance and two privacy distances. Because it derives from that base, it is answered with
 * CreateWayResponse and checked by CreateDirectionCommandValidator. Every property it adds has a
 * public setter.
 */
using System;
using System.Collections.Generic;

namespace VellaTec.Client.Application.Model
{
    public class CreateDirectionCommand : CreateWayCommandBase
    {
        /// <summary>
        /// The shared fields go to the base unchanged, including the caller's visibility; walking
        /// commands force Private instead. The steps, encoded points and total distance are stored
        /// as given and are never recomputed from one another.
        /// </summary>
        public CreateDirectionCommand(string name,
                                      string description,
                                      bool isRecurrent,
                                      GeoCoordinate startLocation,
                                      List<DirectionStep> steps,
                                      string encodedPoints,
                                      double totalDistance,
                                      DateTime date,
                                      TimeSpan duration,
                                      List<int> recurrenceDays,
                                      WayMode wayMode,
                                      WayVisibility wayVisibility,
                                      int departureDistancePrivacy,
                                      int arrivalDistancePrivacy): base(name, description, isRecurrent, date, duration, recurrenceDays, wayMode, wayVisibility)
        {
            StartLocation = startLocation;
            Steps = steps;
            EncodedPoints = encodedPoints;
            DepartureDistancePrivacy = departureDistancePrivacy;
            ArrivalDistancePrivacy = arrivalDistancePrivacy;
            TotalDistance = totalDistance;
        }

        public GeoCoordinate StartLocation { get; set; }
        public List<DirectionStep> Steps { get; set; }
        public string EncodedPoints { get; set; }
        public int DepartureDistancePrivacy { get; set; }
        public int ArrivalDistancePrivacy { get; set; }
        public double TotalDistance { get; set; }
    }
}
