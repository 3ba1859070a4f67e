/*
 * Describes a scheduled event with a name, description, time of day, date, recurrence flag and day
 * selection, plus the device actions it runs. Each stored property's setter saves the value and
 * then calls RaisePropertyChanged with its own name. DeviceActions is excluded from the SQLite
 * mapping, so the actions are not saved in this row; each EventAction carries an EventId field of
 * its own.
 */
using Torbelix.Automation.Pcl.Common.Models;
using System;
using System.Collections.Generic;

namespace SyveNo.ClientApp.Models
{
    public class EventModel :ModelBase
    {
        public string UniqueId { get; set; }
        private string _name;
        public string Name 
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }
        private string _description;
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
                RaisePropertyChanged(nameof(Description));
            }
        }
        private bool _isRecurring;
        public bool IsRecurring
        {
            get
            {
                return _isRecurring;
            }
            set
            {
                _isRecurring = value;
                RaisePropertyChanged(nameof(IsRecurring));
            }
        }
        /// <summary>
        /// Time and Date are kept as separate values. Nothing here combines them or checks that
        /// IsRecurring agrees with DaySelection.
        /// </summary>
        private TimeSpan _time;
        public TimeSpan Time
        {
            get
            {
                return _time;
            }
            set
            {
                _time = value;
                RaisePropertyChanged(nameof(Time));
            }
        }
        private DateTime _date;
        public DateTime Date
        {
            get
            {
                return _date;
            }
            set
            {
                _date = value;
                RaisePropertyChanged(nameof(Date));
            }
        }
        private DaySelection _daySelection;
        public DaySelection DaySelection
        {
            get
            {
                return _daySelection;
            }
            set
            {
                _daySelection = value;
                RaisePropertyChanged(nameof(DaySelection));
            }
        }
        /// <summary>
        /// A plain auto-property with no change notification; it stays null until a caller assigns
        /// it.
        /// </summary>
        [SQLite.Ignore]
        public IEnumerable<EventAction> DeviceActions { get; set; }
    }
}
