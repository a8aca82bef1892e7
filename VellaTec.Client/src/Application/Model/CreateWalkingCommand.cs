/*
 * Walking-way creation request holding a list of points. Its constructor always passes
 * WayVisibility.Private to the base, though the base's public setter still allows changing it
 * later.
 */
using MediatR;
using System;
using System.Collections.Generic;

namespace VellaTec.Client.Application.Model
{
    public class CreateWalkingCommand: CreateWayCommandBase
    {
        public CreateWalkingCommand(string name, string description, bool isRecurrent, List<GeoCoordinate> points, DateTime date, TimeSpan duration, List<int> recurrenceDays, WayMode wayMode) : base(name, description, isRecurrent, date, duration, recurrenceDays, wayMode, WayVisibility.Private)
        {
            Points = points;
        }

        public List<GeoCoordinate> Points { get; }
    }
}
