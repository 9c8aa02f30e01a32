/*
 * Holds one calendar day's date, notes and display flags as an object that views can bind to.
 * Every property setter stores the new value and then raises PropertyChanged with that property's
 * name, even when the value is unchanged, so listeners re-read it after each assignment. No
 * property depends on another, and callers may set them in any order.
 */
namespace Fresco.Calendar
{
    using System;
    using System.ComponentModel;

    public class Day : INotifyPropertyChanged
    {
        private System.DateTime date;
        /// <summary>
        /// Starts as null rather than empty, so readers of Notes must handle null until a value is
        /// assigned.
        /// </summary>
        private string notes = null;
        private bool enabled;
        private bool isTargetMonth;
        private bool isToday = false;
        /// <summary>
        /// Starts at 0, and the setter accepts any int with no range check.
        /// </summary>
        private int scheduleTypeConvert = 0;

        public event PropertyChangedEventHandler PropertyChanged;

        public int ScheduleTypeConvert
        {
            get { return this.scheduleTypeConvert; }
            set
            {
                this.scheduleTypeConvert = value;
                // The null check skips raising the event when no handler is subscribed, because
                // invoking a null delegate would throw.
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("ScheduleTypeConvert"));
                }
            }
        }

        public bool IsToday
        { 
            get { return this.isToday; } 
            set 
            {
                this.isToday = value; 
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("IsToday"));
                }
            } 
        }

        public bool IsTargetMonth
        { 
            get { return this.isTargetMonth; } 
            set 
            {
                this.isTargetMonth = value; 
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("IsTargetMonth"));
                }
            } 
        }

        public bool Enabled
        { 
            get { return this.enabled; } 
            set 
            {
                this.enabled = value; 
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("Enabled"));
                }
            }
        }

        public string Notes
        {
            get { return this.notes; }
            set
            {
                this.notes = value; 
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("Notes"));
                }
            }
        }

        public DateTime Date
        {
            get { return this.date; }
            set 
            {
                // The value is stored as given, including its time of day, and nothing here
                // truncates it to midnight.
                this.date = value; 
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("Date"));
                }
            }
        }
    }
}
