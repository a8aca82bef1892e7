/*
 * Base for the way-creation commands. It holds the name, description, schedule, duration, mode and
 * visibility, so every subclass is answered with CreateWayResponse. CreateWayCommandValidatorBase
 * validates these shared fields. WayDate and WayVisibility are the only properties that can change
 * after construction.
 */
using MediatR;
using System;
using System.Collections.Generic;

namespace VellaTec.Client.Application.Model
{
    public abstract class CreateWayCommandBase : IRequest<CreateWayResponse>
    {
        public CreateWayCommandBase(string name, string description, bool isRecurrent, DateTime date, TimeSpan duration, List<int> recurrenceDays, WayMode wayMode, WayVisibility wayVisibility)
        {
            WayName = name;
            WayDescription = description;
            IsRecurrent = isRecurrent;
            WayDate = date;
            WayDuration = duration;
            WayRecurrenceDays = recurrenceDays;
            WayMode = wayMode;
            WayVisibility = wayVisibility;
        }
        public string WayName { get; }
        public string WayDescription { get; }
        public bool IsRecurrent { get; }
        public DateTime WayDate { get; set; }
        public TimeSpan WayDuration { get; }
        public List<int> WayRecurrenceDays { get; }
        public WayMode WayMode { get; }
        public WayVisibility WayVisibility { get; set; }
    }
}
