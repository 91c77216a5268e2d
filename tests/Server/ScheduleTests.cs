/*
 * Checks how Schedule.NearestRunDateTime finds the first run at or after a given moment for each
 * recurrence kind. The kinds covered are: once, every n days or weekdays, every n weeks on chosen
 * days, monthly by day number or by the nth day of a kind, and yearly. End dates, excluded runs
 * and TimeRequest bounds are checked too. When no run is left, the method throws
 * InvalidOperationException. Times are parsed in one fixed format with the invariant culture, so
 * results don't depend on the machine's locale.
 */
using System;
using System.Globalization;
using Dravelin.Galactica.Server.Jobs;
using Dravelin.Galactica.Server.Reports.Requests;
using Xunit;

namespace Dravelin.Tests.Server
{
    public class ScheduleTests
    {
        /// <summary>
        /// Accepts exactly "yyyy-MM-dd HH:mm"; any other shape throws FormatException.
        /// </summary>
        private static DateTime D(string text)
        {
            return DateTime.ParseExact(text, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Builds a schedule from its start and recurrence settings; each test then asks it for the
        /// nearest run.
        /// </summary>
        private static Schedule Make(string start, JobRecurrenceSettings settings)
        {
            Schedule schedule = new Schedule();
            schedule.StartDateTime = D(start);
            schedule.ReccurrenceSettings = settings;
            return schedule;
        }

        /// <summary>
        /// A once schedule returns its start for any moment up to and including it; one minute
        /// later no run is left and the call throws.
        /// </summary>
        [Fact]
        public void OnceRunsOnlyAtItsStart()
        {
            Schedule schedule = Make("2024-03-05 10:00", new JobRecurrenceSettings { RecurrenceType = JobRecurrenceType.Once });

            Assert.Equal(D("2024-03-05 10:00"), schedule.NearestRunDateTime(D("2024-03-01 00:00")));
            Assert.Equal(D("2024-03-05 10:00"), schedule.NearestRunDateTime(D("2024-03-05 10:00")));
            Assert.Throws<InvalidOperationException>(() => schedule.NearestRunDateTime(D("2024-03-05 10:01")));
        }

        /// <summary>
        /// Every 3 days from the 1st at 09:30 gives runs on the 1st, 4th, 7th and so on. From the
        /// 2nd, the next run is the 4th. At 09:30 on the 4th, that run itself counts. One minute
        /// later, the next run is the 7th.
        /// </summary>
        [Theory]
        [InlineData("2024-01-02 08:00", "2024-01-04 09:30")]
        [InlineData("2024-01-04 09:30", "2024-01-04 09:30")]
        [InlineData("2024-01-04 09:31", "2024-01-07 09:30")]
        public void EveryNDaysCountsFromTheStartDay(string from, string expected)
        {
            Schedule schedule = Make("2024-01-01 09:30", new JobRecurrenceSettings
            {
                RecurrenceType = JobRecurrenceType.EveryDay, DayType = JobDayType.DayOfWeek, DayNumber = 3
            });

            Assert.Equal(D(expected), schedule.NearestRunDateTime(D(from)));
        }

        /// <summary>
        /// The start falls on Friday the 5th. A minute after its run, Saturday and Sunday are
        /// skipped, so the next run is Monday the 8th at 09:00.
        /// </summary>
        [Fact]
        public void EveryWeekdaySkipsTheWeekend()
        {
            Schedule schedule = Make("2024-01-05 09:00", new JobRecurrenceSettings
            {
                RecurrenceType = JobRecurrenceType.EveryDay, DayType = JobDayType.Weekday
            });

            Assert.Equal(D("2024-01-08 09:00"), schedule.NearestRunDateTime(D("2024-01-05 09:01")));
        }

        /// <summary>
        /// Every second week on Monday and Thursday, counted from the start's week. In the start
        /// week only Thursday the 4th remains, the next week is skipped, and the week after gives
        /// Monday the 15th and Thursday the 18th. So a moment before the start yields the 4th, the
        /// 5th yields the 15th, and the 16th yields the 18th.
        /// </summary>
        [Theory]
        [InlineData("2023-12-01 00:00", "2024-01-04 09:00")]
        [InlineData("2024-01-05 00:00", "2024-01-15 09:00")]
        [InlineData("2024-01-16 00:00", "2024-01-18 09:00")]
        public void EveryNWeeksRunsOnTheChosenDaysOfEveryNthWeek(string from, string expected)
        {
            // Starts on Wednesday 3 January 2024: the Monday of that week is before the start.
            Schedule schedule = Make("2024-01-03 09:00", new JobRecurrenceSettings
            {
                RecurrenceType = JobRecurrenceType.EveryWeek, WeekNumber = 2,
                WeekDaysPattern = (int)(JobWeekDaysPattern.Monday | JobWeekDaysPattern.Thursday)
            });

            Assert.Equal(D(expected), schedule.NearestRunDateTime(D(from)));
        }

        /// <summary>
        /// Day 31 is clamped to the month's length, so a monthly run from April 1st lands on April
        /// 30th. Every 2 months from a January start with day 15: from the 16th, January's run has
        /// passed and February is skipped, so the next run is March 15th.
        /// </summary>
        [Theory]
        [InlineData(1, 31, "2024-04-01 00:00", "2024-04-30 09:00")]
        [InlineData(2, 15, "2024-01-16 00:00", "2024-03-15 09:00")]
        public void MonthlyByDayNumberRunsEveryNthMonthClampedToItsLength(int monthNumber, int dayNumber, string from, string expected)
        {
            Schedule schedule = Make("2024-01-10 09:00", new JobRecurrenceSettings
            {
                RecurrenceType = JobRecurrenceType.EveryMonth, MonthNumber = monthNumber, DayNumber = dayNumber
            });

            Assert.Equal(D(expected), schedule.NearestRunDateTime(D(from)));
        }

        /// <summary>
        /// From the 1st of a 29-day February that starts on a Thursday: the second Tuesday is the
        /// 13th, the last Friday is the 23rd, the first weekend day is Saturday the 3rd, and the
        /// last weekday is Thursday the 29th. The Fourth occurrence of DayOfWeek gives the 4th.
        /// </summary>
        [Theory]
        [InlineData(JobDayOccurence.Second, JobDayType.Tuesday, "2024-02-13 09:00")]
        [InlineData(JobDayOccurence.Last, JobDayType.Friday, "2024-02-23 09:00")]
        [InlineData(JobDayOccurence.Fourth, JobDayType.DayOfWeek, "2024-02-04 09:00")]
        [InlineData(JobDayOccurence.First, JobDayType.WeekendDay, "2024-02-03 09:00")]
        [InlineData(JobDayOccurence.Last, JobDayType.Weekday, "2024-02-29 09:00")]
        public void MonthlyByNthDayPicksThatOccurrenceOfTheKind(JobDayOccurence occurence, JobDayType dayType, string expected)
        {
            Schedule schedule = Make("2024-01-01 09:00", new JobRecurrenceSettings
            {
                RecurrenceType = JobRecurrenceType.EveryMonth, MonthNumber = 1, DayNumber = -1,
                DayOccurence = occurence, DayType = dayType
            });

            Assert.Equal(D(expected), schedule.NearestRunDateTime(D("2024-02-01 00:00")));
        }

        /// <summary>
        /// Asked from June, this year's chosen month has already passed, so both runs land next
        /// year. Day 29 of a 28-day February is clamped to the 28th, and the last Monday of May is
        /// the 26th.
        /// </summary>
        [Theory]
        [InlineData(29, JobDayOccurence.First, JobDayType.DayOfWeek, JobMonth.February, "2025-02-28 09:00")]
        [InlineData(-1, JobDayOccurence.Last, JobDayType.Monday, JobMonth.May, "2025-05-26 09:00")]
        public void YearlyRunsInTheChosenMonth(int dayNumber, JobDayOccurence occurence, JobDayType dayType, JobMonth month, string expected)
        {
            Schedule schedule = Make("2024-01-01 09:00", new JobRecurrenceSettings
            {
                RecurrenceType = JobRecurrenceType.EveryYear, DayNumber = dayNumber,
                DayOccurence = occurence, DayType = dayType, Month = month
            });

            Assert.Equal(D(expected), schedule.NearestRunDateTime(D("2024-06-01 00:00")));
        }

        /// <summary>
        /// The end date's own day still counts: its 09:00 run is returned, and one minute after it
        /// no run is left, so the call throws.
        /// </summary>
        [Fact]
        public void EndDateEndsTheRunsAfterItsDay()
        {
            Schedule schedule = Make("2024-01-01 09:00", new JobRecurrenceSettings
            {
                RecurrenceType = JobRecurrenceType.EveryDay, DayNumber = 1, EndDate = D("2024-01-10 00:00")
            });

            Assert.Equal(D("2024-01-10 09:00"), schedule.NearestRunDateTime(D("2024-01-10 08:00")));
            Assert.Throws<InvalidOperationException>(() => schedule.NearestRunDateTime(D("2024-01-10 09:01")));
        }

        /// <summary>
        /// Excluding the next daily run makes the search step over it to the following day.
        /// </summary>
        [Fact]
        public void ExcludedRunIsSkipped()
        {
            Schedule schedule = Make("2024-01-01 09:00", new JobRecurrenceSettings
            {
                RecurrenceType = JobRecurrenceType.EveryDay, DayNumber = 1
            });

            schedule.ExcludeRunDateTime(D("2024-01-02 09:00"));

            Assert.Equal(D("2024-01-03 09:00"), schedule.NearestRunDateTime(D("2024-01-01 09:01")));
        }

        /// <summary>
        /// Both bounds are inclusive. A request with only a start has no upper limit, and one with
        /// no arguments accepts even DateTime.MinValue.
        /// </summary>
        [Fact]
        public void TimeRequestIncludesBothEndsAndLeavesMissingEndsOpen()
        {
            TimeRequest period = new TimeRequest(D("2024-01-01 00:00"), D("2024-01-31 23:59"));

            Assert.True(period.Contains(D("2024-01-01 00:00")));
            Assert.True(period.Contains(D("2024-01-31 23:59")));
            Assert.False(period.Contains(D("2024-02-01 00:00")));
            Assert.True(new TimeRequest(D("2024-01-01 00:00")).Contains(DateTime.MaxValue));
            Assert.True(new TimeRequest().Contains(DateTime.MinValue));
        }
    }
}
