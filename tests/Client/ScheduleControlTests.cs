/*
 * Drives the client's schedule page through Windows Forms and checks its calendar against jobs
 * created on the server. One helper creates a job and then saves its recurrence settings. Another
 * selects a calendar day by calling the calendar's non-public SelectDay through reflection, then
 * reads the appointments it holds. The single test seeds three jobs and checks the runs on chosen
 * days. It then follows one job through its started and completed events, opens its settings on
 * the job page, and adds a job from a selected time slot.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win.UltraWinSchedule;
using Dravelin.Shared.Forms;
using Dravelin.Galactica.Client.Gui;
using Dravelin.Galactica.Client.Gui.Components;
using Dravelin.Galactica.Server;
using Dravelin.Galactica.Server.Jobs;
using Dravelin.Tests.Shared;
using Xunit;

namespace Dravelin.Tests.Client
{
    [Collection("Forms")]
    public class ScheduleControlTests : ClientFixture
    {
        private IJob CreateJob(string name, DateTime start, JobRecurrenceSettings settings)
        {
            // The server's CreateJob takes only a name and start, so the recurrence settings are
            // set afterwards and sent back through UpdateJob.
            IJob job = Server.CreateJob(name, start);
            job.Schedule.ReccurrenceSettings = settings;
            Server.UpdateJob(job);
            return job;
        }

        /// <summary>
        /// Chooses the day in the calendar and gives back the day view's runs as "HH:mm name".
        /// </summary>
        private static List<string> ChooseDay(ScheduleControl page, DateTime day)
        {
            UltraCalendarInfo calendar = JobControlTests.Field<UltraCalendarInfo>(page, "calendarInfo");
            // GetMethod returns null if no such non-public instance method exists, and Invoke
            // would then throw NullReferenceException.
            calendar.GetType().GetMethod("SelectDay", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(calendar, new object[] { day });
            List<string> runs = new List<string>();
            foreach (Appointment run in calendar.Appointments)
                runs.Add(run.StartDateTime.ToString("HH:mm") + " " + run.Subject);
            return runs;
        }

        [Fact]
        public void TheScheduleShowsTheRunsOfEachDayAndOpensAJob()
        {
            // March 1 of next year keeps every date the test checks later than today.
            DateTime first = new DateTime(DateTime.Today.Year + 1, 3, 1);
            JobRecurrenceSettings everySecondDay = new JobRecurrenceSettings { RecurrenceType = JobRecurrenceType.EveryDay, DayType = JobDayType.DayOfWeek, DayNumber = 2 };
            IJob daily = CreateJob("Daily", first.AddHours(8), everySecondDay);
            JobRecurrenceSettings firstMonday = new JobRecurrenceSettings { RecurrenceType = JobRecurrenceType.EveryMonth, DayNumber = -1, DayOccurence = JobDayOccurence.First, DayType = JobDayType.Monday, MonthNumber = 1 };
            CreateJob("Monthly", first.AddHours(10), firstMonday);
            // Gives the first Monday on or after the first day: if March 1 is a Thursday (4), (8 -
            // 4) % 7 = 4 days later; if it is a Monday, (8 - 1) % 7 = 0.
            DateTime monday = first.AddDays((8 - (int)first.DayOfWeek) % 7);
            Server.CreateJob("Once", first.AddHours(12));

            JobControlTests.OnPage<ScheduleControl>((form, page) =>
            {
                JobListView list = JobControlTests.Field<JobListView>(page, "currentJobsListView");

                // The first day may hold more than one run, so only Contains is checked there,
                // while two days on Daily must be the only run and day three must be empty.
                Assert.Contains("12:00 Once", ChooseDay(page, first));
                Assert.Equal(new[] { "08:00 Daily" }, ChooseDay(page, first.AddDays(2)));
                Assert.Empty(ChooseDay(page, first.AddDays(3)));
                Assert.Contains("10:00 Monthly", ChooseDay(page, monday));
                // The monthly job recurs on the first Monday only, so a week later it must not
                // appear.
                Assert.Empty(ChooseDay(page, monday.AddDays(7)).FindAll(run => run.EndsWith("Monthly")));

                // Reselecting day two fills the job list with its one run, which is made active so
                // the page's menu items act on it.
                ChooseDay(page, first.AddDays(2));
                Assert.Equal(1, list.Items.Count);
                list.ActiveItem = list.Items[0];
                GalacticaServer.Instance().RaiseJobStarted(daily);
                // The stop item is awaited first, so JobRunning is read only after the page has
                // handled the started event.
                FormsDriver.PumpUntil(() => JobControlTests.Field<ToolStripMenuItem>(page, "jobStopMenuItem").Enabled);
                Assert.True(list.CurrentItem.JobRunning);
                GalacticaServer.Instance().RaiseJobCompleted(daily, false);
                FormsDriver.PumpUntil(() => !list.CurrentItem.JobRunning);

                // Viewing settings is expected to switch to the job page with Daily as the current
                // job.
                JobControlTests.Field<ToolStripMenuItem>(page, "jobViewSettingsMenuItem").PerformClick();
                JobControl jobs = FormsDriver.Find<JobControl>(form);
                Assert.True(jobs.Visible);
                Assert.Equal("Daily", JobControlTests.Field<JobListView>(jobs, "jobListView").CurrentJob.Name);

                // page.Parent is the tab page hosting the schedule, so selecting it returns to the
                // schedule before its day view is used.
                FormsDriver.Find<TabControl>(form).SelectedTab = (TabPage)page.Parent;
                InvDayView day = JobControlTests.Field<InvDayView>(page, "scheduleDayView");
                day.SelectedTimeSlotRange.SetRange(first.AddDays(3).AddHours(14), first.AddDays(3).AddHours(14.5));
                JobControlTests.Field<ToolStripMenuItem>(page, "scheduleAddJobMenuItem").PerformClick();
                Assert.True(jobs.Visible);
                // Index 3 is expected to be the new job, created after Daily, Monthly and Once,
                // starting at the selected slot's start.
                Assert.Equal(first.AddDays(3).AddHours(14), Server.GetJobs()[3].Schedule.StartDateTime);
            });
        }
    }
}
