#region Using Directives

using System;
using System.Collections.Generic;

#endregion

namespace Dravelin.Galactica.Server.Jobs
{
    /// <summary>
    /// Schedule of a job: a start date and time plus the recurrence settings written by the
    /// client's recurrence editor. Every run is at the time of day of StartDateTime. Stored with
    /// the job by BinaryFormatter, so the field names and types form part of the stored shape.
    /// </summary>
    [Serializable]
    public class Schedule : ISchedule
    {
        #region Data

        /// <summary>
        /// A schedule without an end date is searched this many years ahead before it is taken to
        /// have no run.
        /// </summary>
        private const int SearchYears = 100;

        private DateTime startDateTime = DateTime.Now;

        private JobRecurrenceSettings reccurrenceSettings;

        /// <summary>Days (date part only) on which a run is skipped.</summary>
        private List<DateTime> excludedDays = new List<DateTime>();

        #endregion

        #region properties

        public DateTime StartDateTime
        {
            get { return startDateTime; }
            set { startDateTime = value; }
        }

        public JobRecurrenceSettings ReccurrenceSettings
        {
            get { return reccurrenceSettings; }
            set { reccurrenceSettings = value; }
        }

        #endregion properties

        #region public methods

        /// <summary>
        /// Returns the first run at or after <paramref name="from"/>, and never before
        /// StartDateTime. A run on an excluded day is skipped. For a recurring schedule a run after
        /// the day of EndDate is none (an EndDate of 0 ticks means no end); a one-time schedule
        /// runs only at StartDateTime and has no end date.
        /// </summary>
        /// <exception cref="InvalidOperationException">There is no run at or after from.</exception>
        public DateTime NearestRunDateTime(DateTime from)
        {
            JobRecurrenceSettings settings = reccurrenceSettings;
            if (from < startDateTime)
            {
                from = startDateTime;
            }

            if (settings.RecurrenceType == JobRecurrenceType.Once)
            {
                if (from == startDateTime && !excludedDays.Contains(startDateTime.Date))
                {
                    return startDateTime;
                }
            }
            else
            {
                DateTime lastDay = settings.EndDate.Ticks == 0 ? from.Date.AddYears(SearchYears) : settings.EndDate.Date;
                for (DateTime day = from.Date; day <= lastDay; day = day.AddDays(1))
                {
                    DateTime run = day + startDateTime.TimeOfDay;
                    if (run >= from && !excludedDays.Contains(day) && IsRunDay(day, settings))
                    {
                        return run;
                    }
                }
            }

            throw new InvalidOperationException(string.Format("The schedule has no run at or after {0}", from));
        }

        /// <summary>
        /// Skips the run on the day of <paramref name="excluded"/>; the time of day is ignored, as
        /// a schedule runs at most once a day.
        /// </summary>
        public void ExcludeRunDateTime(DateTime excluded)
        {
            if (!excludedDays.Contains(excluded.Date))
            {
                excludedDays.Add(excluded.Date);
            }
        }

        #endregion public methods

        #region private methods

        /// <summary>
        /// Tells whether the recurrence runs on <paramref name="day"/>, which is not before the
        /// start date. Periods of days, weeks (Sunday to Saturday) and months are counted from
        /// the day, week and month of the start date; a period below 1 counts as 1.
        /// </summary>
        private bool IsRunDay(DateTime day, JobRecurrenceSettings settings)
        {
            DateTime start = startDateTime.Date;
            switch (settings.RecurrenceType)
            {
                case JobRecurrenceType.EveryDay:
                    if (settings.DayType == JobDayType.Weekday)
                    {
                        return IsDayOfType(day, JobDayType.Weekday);
                    }
                    return (day - start).Days % Math.Max(settings.DayNumber, 1) == 0;

                case JobRecurrenceType.EveryWeek:
                    int weeks = (day.AddDays(-(int)day.DayOfWeek) - start.AddDays(-(int)start.DayOfWeek)).Days / 7;
                    return weeks % Math.Max(settings.WeekNumber, 1) == 0 &&
                        (settings.WeekDaysPattern & (1 << (int)day.DayOfWeek)) != 0;

                case JobRecurrenceType.EveryMonth:
                    int months = (day.Year - start.Year) * 12 + day.Month - start.Month;
                    return months % Math.Max(settings.MonthNumber, 1) == 0 && IsMonthRunDay(day, settings);

                case JobRecurrenceType.EveryYear:
                    return day.Month == (int)settings.Month + 1 && IsMonthRunDay(day, settings);
            }
            return false;
        }

        /// <summary>
        /// DayNumber -1 selects the DayOccurence-th day of kind DayType in the month (Last being
        /// the final one); any other DayNumber is that day of the month, clamped to its length.
        /// </summary>
        private static bool IsMonthRunDay(DateTime day, JobRecurrenceSettings settings)
        {
            int daysInMonth = DateTime.DaysInMonth(day.Year, day.Month);
            if (settings.DayNumber != -1)
            {
                return day.Day == Math.Min(Math.Max(settings.DayNumber, 1), daysInMonth);
            }

            int count = 0;
            int lastMatch = 0;
            for (int d = 1; d <= daysInMonth; d++)
            {
                if (IsDayOfType(new DateTime(day.Year, day.Month, d), settings.DayType))
                {
                    count++;
                    lastMatch = d;
                    if (settings.DayOccurence != JobDayOccurence.Last && count == (int)settings.DayOccurence + 1)
                    {
                        return d == day.Day;
                    }
                }
            }
            return settings.DayOccurence == JobDayOccurence.Last && lastMatch == day.Day;
        }

        /// <summary>
        /// JobDayType.DayOfWeek is any day; Monday (3) to Sunday (9) map onto System.DayOfWeek.
        /// </summary>
        private static bool IsDayOfType(DateTime day, JobDayType type)
        {
            bool weekend = day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday;
            switch (type)
            {
                case JobDayType.DayOfWeek:
                    return true;
                case JobDayType.Weekday:
                    return !weekend;
                case JobDayType.WeekendDay:
                    return weekend;
                default:
                    return (int)day.DayOfWeek == ((int)type - 2) % 7;
            }
        }

        #endregion private methods
    }
}
