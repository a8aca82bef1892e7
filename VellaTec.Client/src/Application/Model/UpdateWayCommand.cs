/*
 * MediatR request carrying every editable field of a way, answered with UpdateWayResponse, the
 * same response type that ShareWayCommand gets.
 */
using MediatR;
using System;
using System.Collections.Generic;

namespace VellaTec.Client.Application.Model
{
    public class UpdateWayCommand : IRequest<UpdateWayResponse>
    {
        /// <summary>
        /// The arguments map one-to-one, in order, onto the properties. The recurrence-day list is
        /// held by reference, so later changes by the caller show here. Only the two privacy
        /// distances can be changed after construction; the rest are get-only.
        /// </summary>
        public UpdateWayCommand(int wayID, string wayName, string wayDescription, DateTime wayDate, TimeSpan wayDuration, WayVisibility wayVisibility, int departureDistancePrivacy, int arrivalDistancePrivacy, bool isActive, bool isRecurrent, List<int> wayRecurrenceDays)
        {
            WayID = wayID;
            WayName = wayName;
            WayDescription = wayDescription;
            WayDate = wayDate;
            WayDuration = wayDuration;
            WayVisibility = wayVisibility;
            DepartureDistancePrivacy = departureDistancePrivacy;
            ArrivalDistancePrivacy = arrivalDistancePrivacy;
            IsActive = isActive;
            IsRecurrent = isRecurrent;
            WayRecurrenceDays = wayRecurrenceDays;
        }

        public int WayID { get; }
        public string WayName { get; }
        public string WayDescription { get; }
        public DateTime WayDate { get; }
        public TimeSpan WayDuration { get; }
        public WayVisibility WayVisibility { get; }
        public int DepartureDistancePrivacy { get; set; }
        public int ArrivalDistancePrivacy { get; set; }
        public bool IsActive { get; }
        public bool IsRecurrent { get; }
        public List<int> WayRecurrenceDays { get; }
    }
}
