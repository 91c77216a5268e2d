/*
 * Drives the Jobs page, the job progress window and the group report against the test's own
 * server. Controls are reached through private fields, and message boxes are answered through
 * FormsDriver. OnPage opens the main window on the page, refreshes its jobs, runs the test, then
 * closes the window and clears MainForm's static instance. Each test first builds projects,
 * machines and jobs on the server. It then acts through buttons, menus, keys and drops, raising
 * job events on GalacticaServer itself to move the client through a run. Finally it checks what
 * the server stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Dravelin.Shared;
using Dravelin.Shared.Forms;
using Dravelin.Shared.Utils;
using Dravelin.Galactica.Client.Gui;
using Dravelin.Galactica.Client.Gui.Components;
using SystemType = Dravelin.Galactica.Client.Objects.TaskManagement.SystemType;
using Dravelin.Galactica.Server;
using Dravelin.Galactica.Server.Common;
using Dravelin.Galactica.Server.Events;
using Dravelin.Galactica.Server.Projects;
using Dravelin.Galactica.Server.Reports;
using Dravelin.Galactica.Server.Tools;
using Dravelin.Galactica.Server.Jobs;
using Dravelin.Tests.Shared;
using Xunit;

namespace Dravelin.Tests.Client
{
    /// <summary>
    /// The "Forms" collection keeps xunit from running these tests in parallel with the other
    /// client tests. They share the process-wide MainForm instance and the user settings.
    /// </summary>
    [Collection("Forms")]
    public class JobControlTests : ClientFixture
    {
        /// <summary>
        /// A private field of a page or form, as the user reaches it on screen.
        /// </summary>
        internal static T Field<T>(object owner, string name)
        {
            // The field is looked up on the runtime type of owner, with instance and non-public
            // flags only. A private field declared on a base class of that type is therefore not
            // found; GetField then returns null and the call throws.
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>
        /// Runs the test on the main window, on this test's server and showing the page of the
        /// given type; then closes the window (leaving edits unsaved) so that the next test makes
        /// its own on its own server.
        /// </summary>
        internal static void OnPage<T>(Action<MainForm, T> test) where T : MainTabPage
        {
            FormsDriver.Run(() =>
            {
                // MainForm.Instance() hands back whatever window the static instance holds. The
                // reset at the end of the previous OnPage makes sure it is not a closed one.
                MainForm form = MainForm.Instance();
                if (!form.Visible)
                    form.Show();
                // page.Parent is cast to TabPage, so the page must sit directly in a tab of the
                // main TabControl. Selecting that tab puts the page on screen.
                T page = FormsDriver.Find<T>(form);
                FormsDriver.Find<TabControl>(form).SelectedTab = (TabPage)page.Parent;
                // The first DoEvents lets the tab change be handled before UpdateJobs. The second
                // pumps whatever UpdateJobs left queued, so the test starts on a loaded list.
                Application.DoEvents();
                form.UpdateJobs();
                Application.DoEvents();
                try
                {
                    // Run inside try so the window is closed and the instance reset even when an
                    // assertion in the test throws.
                    test(form, page);
                }
                finally
                {
                    // form.Close() can block in the modal loop of a save question. A WinForms
                    // timer started before the close still ticks inside that loop every 50 ms, and
                    // each tick clicks buttonNo on the first visible InvMessageBoxForm it finds.
                    System.Windows.Forms.Timer discard = new System.Windows.Forms.Timer();
                    discard.Interval = 50;
                    discard.Tick += delegate
                    {
                        foreach (Form box in Application.OpenForms)
                        {
                            if (box is InvMessageBoxForm && box.Visible)
                            {
                                ((Button)box.Controls.Find("buttonNo", true)[0]).PerformClick();
                                // Only one box is answered per tick. A further box is met by the
                                // next tick.
                                break;
                            }
                        }
                    };
                    // The timer must run before Close is called, because Close does not return
                    // while the question is open.
                    discard.Start();
                    form.Close();
                    // Disposed once Close has returned, so it cannot tick into the next test.
                    discard.Dispose();
                    // Clearing MainForm's private static instance makes the next
                    // MainForm.Instance() build a new window on the next test's server, not return
                    // this closed one.
                    typeof(MainForm).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
                }
            });
        }

        /// <summary>
        /// Two jobs are added, one by the page's button and one by the menu, and are named Job 1
        /// and Job 2 in order. The second is then renamed, a blank name is refused, and a running
        /// job survives Delete.
        /// </summary>
        [Fact]
        public void AJobIsCreatedRenamedAndRemovedOnTheJobsPage()
        {
            OnPage<JobControl>((form, page) =>
            {
                JobListView list = Field<JobListView>(page, "jobListView");

                // Each of the two clicks creates one job on the server, hence the count of 2
                // below.
                Field<InvButton>(page, "addJobButton").PerformClick();
                Field<ToolStripMenuItem>(form, "menuNewJob").PerformClick();
                Assert.Equal(2, Server.GetJobs().Count);
                Assert.Equal(new[] { "Job 1", "Job 2" }, new[] { list.Items[0].Text, list.Items[1].Text });

                // CurrentItem is the job added last, as the renamed Server.GetJobs()[1] shows. The
                // server sees the new name at once, with no save.
                list.CurrentItem.Value = "Nightly";
                Assert.Equal("Nightly", Server.GetJobs()[1].Name);
                // A name of a single space counts as empty. The refusal box is answered with OK
                // and its text must be the translated EmptyJobName.
                string refusal = FormsDriver.Answer(() => list.CurrentItem.Value = " ", DialogResult.OK);
                Assert.Equal(Translator.GetString(typeof(JobListView), "EmptyJobName"), refusal);
                // After EndEdit(true) the item must still read "Nightly", the last accepted name.
                list.CurrentItem.EndEdit(true);
                Assert.Equal("Nightly", list.CurrentItem.Text);

                // Delete, as the remove button, leaves a running job.
                GalacticaServer.Instance().RaiseJobStarted(Server.GetJobs()[1]);
                // The started event reaches the list asynchronously, so the test pumps until the
                // item shows the job as running.
                FormsDriver.PumpUntil(() => list.CurrentItem.JobRunning);
                // Delete is sent through Control's protected OnKeyDown, as a key press would send
                // it. Answer's null result and the unchanged job count of 2 show that nothing was
                // removed.
                Assert.Null(FormsDriver.Answer(() => typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(list, new object[] { new KeyEventArgs(Keys.Delete) }), DialogResult.Yes, false));
                Assert.Equal(2, Server.GetJobs().Count);
                // Completing the job clears JobRunning, which the remove below needs.
                GalacticaServer.Instance().RaiseJobCompleted(Server.GetJobs()[1], false);
                FormsDriver.PumpUntil(() => !list.CurrentItem.JobRunning);

                // The remove button asks first; Yes removes the current job, Nightly, so only Job
                // 1 is left on the server and in the list.
                FormsDriver.Answer(() => Field<InvButton>(page, "removeJobButton").PerformClick(), DialogResult.Yes);
                Assert.Equal("Job 1", Assert.Single(Server.GetJobs()).Name);
                Assert.Single(list.Items);
            });
        }
            /// <summary>
            /// A job starting on a Monday and ending 60 days later is edited to every second week
            /// on Monday and Wednesday with no end. Its machine first is replaced by second, and
            /// the result is saved.
            /// </summary>
            [Fact]
        public void AJobsWeeklyScheduleAndMachinesAreEditedAndSaved()
        {
            // Two machines in one project. The first is added through the browser's tree and the
            // second by a drop, so both paths are covered.
            IProject project = Server.CreateProject("Lab");
            IVirtualMachine first = Server.CreateMachine(project.ID, "first", MakeVmx("first", 1));
            IVirtualMachine second = Server.CreateMachine(project.ID, "second", MakeVmx("second", 1));
            // DayOfWeek runs from Sunday = 0 to Saturday = 6, so (8 - d) % 7 is the number of days
            // to the next Monday, 0 when today is a Monday. Adding 7 puts the start 7 to 13 days
            // ahead, at 09:30. On a Wednesday (d = 3) that is (8 - 3) % 7 + 7 = 12 days.
            DateTime monday = DateTime.Today.AddDays(7 + (8 - (int)DateTime.Today.DayOfWeek) % 7).AddHours(9.5);
            IJob job = Server.CreateJob("Weekly", monday);
            // The recurrence settings are read into a local, given an end date, and assigned back
            // to the schedule. UpdateJob then stores the job on the server.
            JobRecurrenceSettings ending = job.Schedule.ReccurrenceSettings;
            ending.EndDate = monday.AddDays(60);
            job.Schedule.ReccurrenceSettings = ending;
            Server.UpdateJob(job);
            // Tips are switched off while the page is driven, and the old value is put back in the
            // finally block even if the test fails.
            bool showTips = InvApplication.UserSettings.ShowTips;
            InvApplication.UserSettings.ShowTips = false;
            try
            {
                OnPage<JobControl>((form, page) =>
                {
                    RecurrentSettingsEditor editor = Field<RecurrentSettingsEditor>(page, "jobRecurrenceEditor");
                    JobMachinesView machines = Field<JobMachinesView>(page, "machineListView");

                    // The radio group takes the recurrence type as its int value.
                    Field<InvRadioGroup>(editor, "runRadioGroup").Value = (int)JobRecurrenceType.EveryWeek;
                    Field<InvNumericBox>(editor, "weeklyNumericBox").Value = 2;
                    // With every day cleared, the weekly schedule names no day. Saving must then
                    // be refused with the translated IncorrectSchedule text.
                    foreach (string day in new[] { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" })
                        Field<InvCheckBox>(editor, "weekly" + day + "CheckBox").Checked = false;
                    string refusal = FormsDriver.Answer(() => Field<ToolStripMenuItem>(form, "menuSave").PerformClick(), DialogResult.OK);
                    Assert.Equal(Translator.GetString(typeof(JobControl), "IncorrectSchedule"), refusal);
                    // Monday and Wednesday give the day pattern checked below. Unchecking the end
                    // box drops the 60-day end date set above.
                    Field<InvCheckBox>(editor, "weeklyMondayCheckBox").Checked = true;
                    Field<InvCheckBox>(editor, "weeklyWednesdayCheckBox").Checked = true;
                    Field<InvCheckBox>(editor, "endCheckBox").Checked = false;

                    // The add button opens the page's machine browser, kept in its machineBrowser
                    // field. The first child of the first tree node is the project's machine
                    // first, as the list checked below shows.
                    Field<InvButton>(page, "addMachineButton").PerformClick();
                    VirtualMachineBrowserForm browser = Field<VirtualMachineBrowserForm>(page, "machineBrowser");
                    ProfilesTreeView tree = Field<ProfilesTreeView>(browser, "machineTreeView");
                    tree.ActiveNode = tree.Nodes[0].Nodes[0];
                    Field<InvButton>(browser, "addMachineButton").PerformClick();
                    // The drop carries an AddMachineEventArgs for the second machine and is
                    // delivered through Control's protected OnDragDrop. This adds second after
                    // first.
                    DataObject dragged = new DataObject(new VirtualMachineBrowserForm.AddMachineEventArgs(new VirtualMachineId(project.ID, second.ID), "Lab", "second", SystemType.VMWare));
                    typeof(Control).GetMethod("OnDragDrop", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(machines, new object[] { new DragEventArgs(dragged, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy) });
                    Assert.Equal(new[] { "first", "second" }, new[] { machines.Items[0].SubItems[0].Text, machines.Items[1].SubItems[0].Text });
                    // Selecting the first row and confirming with Yes removes first, leaving
                    // second alone.
                    machines.SelectedItems.Add(machines.Items[0]);
                    FormsDriver.Answer(() => Field<InvButton>(page, "removeMachineButton").PerformClick(), DialogResult.Yes);
                    // The browser is closed before saving so it does not outlive the main window.
                    browser.Close();

                    Field<ToolStripMenuItem>(form, "menuSave").PerformClick();
                    IJob saved = Assert.Single(Server.GetJobs());
                    JobRecurrenceSettings settings = saved.Schedule.ReccurrenceSettings;
                    Assert.Equal(JobRecurrenceType.EveryWeek, settings.RecurrenceType);
                    Assert.Equal(2, settings.WeekNumber);
                    // Zero ticks is the default DateTime, stored when the end box is unchecked.
                    Assert.Equal(0, settings.EndDate.Ticks);
                    // The day pattern is stored as an int of JobWeekDaysPattern flags, here Monday
                    // | Wednesday.
                    Assert.Equal((int)(JobWeekDaysPattern.Monday | JobWeekDaysPattern.Wednesday), settings.WeekDaysPattern);
                    Assert.True(new VirtualMachineId(project.ID, second.ID).EqualTo(Assert.Single(saved.Machines)));
                    // Asked an hour after the first Monday run, the next run is Wednesday of the
                    // same week at 09:30, two days after the start.
                    Assert.Equal(monday.AddDays(2), saved.Schedule.NearestRunDateTime(monday.AddHours(1)));
                });
            }
            finally
            {
                InvApplication.UserSettings.ShowTips = showTips;
            }
        }

        /// <summary>
        /// A job names two repositories that the server does not list and three machines, of which
        /// only the last exists. The page must show just that one.
        /// </summary>
        [Fact]
        public void AJobsMachinesLeaveOutWhatTheServerNoLongerHas()
        {
            IProject project = Server.CreateProject("Lab");
            IVirtualMachine kept = Server.CreateMachine(project.ID, "kept", MakeVmx("kept", 1));
            IJob job = Server.CreateJob("Gone", DateTime.Now.AddDays(1));
            // Repository 7 in the project and any id in project.ID + 1 refer to nothing the server
            // holds.
            job.AddRepository(new RepositoryId(project.ID, 7));
            job.AddRepository(new RepositoryId(project.ID + 1, 7));
            // The first machine id points at a missing project, the second at a missing machine id
            // in the real project, and the third at the kept machine.
            job.AddMachine(new VirtualMachineId(project.ID + 1, kept.ID));
            job.AddMachine(new VirtualMachineId(project.ID, kept.ID + 1));
            job.AddMachine(new VirtualMachineId(project.ID, kept.ID));
            Server.UpdateJob(job);

            OnPage<JobControl>((form, page) =>
            {
                JobMachinesView machines = Field<JobMachinesView>(page, "machineListView");
                Assert.Equal(1, machines.Items.Count);
                Assert.Equal("kept", machines.Items[0].SubItems[0].Text);
            });
        }

            /// <summary>
            /// Running a job at once meets the licence check. The refusal box is answered with OK
            /// and no optimization is recorded for the machine.
            /// </summary>
            [Fact]
        public void RunningAJobNowIsStoppedByTheLicenceRefusal()
        {
            IProject project = Server.CreateProject("Lab");
            VirtualMachineId id = new VirtualMachineId(project.ID, Server.CreateMachine(project.ID, "one", MakeVmx("one", 1)).ID);
            IJob job = Server.CreateJob("Now", DateTime.Now.AddDays(1));
            job.AddMachine(id);
            Server.UpdateJob(job);

            OnPage<JobControl>((form, page) =>
            {

                // menuRun acts on the job selected on the page, the only one here.
                string message = FormsDriver.Answer(() => Field<ToolStripMenuItem>(form, "menuRun").PerformClick(), DialogResult.OK);

                // The message must equal the translated ActivationErrorCode_LicenseIsNotAvailable
                // string from the client assembly.
                Assert.Equal(Translator.GetString(typeof(MainForm).Assembly, "ActivationErrorCode_LicenseIsNotAvailable"), message);
                // An empty history shows the refused run never reached the machine.
                Assert.Empty(Server.GetOptimizationHistory(id));
            });
        }

        /// <summary>
        /// Behind the licence check: the server's events of a run drive the progress window, whose
        /// end opens the job's report; Stop asks and stops the job on the server.
        /// </summary>
        [Fact]
        public void TheProgressOfARunEndsInTheJobsReport()
        {
            // Two machines: done completes during the run, while stopped gets no result, so its
            // report row has no statistics.
            IProject project = Server.CreateProject("Lab");
            VirtualMachineId done = new VirtualMachineId(project.ID, Server.CreateMachine(project.ID, "done", MakeVmx("done", 1)).ID);
            VirtualMachineId stopped = new VirtualMachineId(project.ID, Server.CreateMachine(project.ID, "stopped", MakeVmx("stopped", 1)).ID);
            IJob job = Server.CreateJob("Run", DateTime.Now.AddDays(1));
            job.AddMachine(done);
            job.AddMachine(stopped);
            Server.UpdateJob(job);

            FormsDriver.Run(() =>
            {
                // Initialize must follow the constructor before the window is shown, as for every
                // form in these tests.
                JobProgressForm progress = new JobProgressForm(job);
                progress.Initialize();
                InvListView machines = Field<InvListView>(progress, "machineListView");
                List<string> shown = new List<string>();
                int step = 0;
                // A WinForms timer keeps ticking inside ShowDialog's modal loop. Every 100 ms it
                // raises the next server event, but only once the list shows the effect of the
                // previous one.
                System.Windows.Forms.Timer server = new System.Windows.Forms.Timer();
                server.Interval = 100;
                server.Tick += delegate
                {
                    // The server's events reach the form asynchronously: each next event waits
                    // until the form shows what the last one gave.
                    string text = machines.Items[0].SubItems[0].Text;
                    // Every tick records the first row's text, so each value shown is seen at
                    // least once.
                    shown.Add(text);
                    // The first progress event is raised on the first tick. The row should then
                    // read 50%, which gates the next step.
                    if (step == 0)
                        GalacticaServer.Instance().RaiseProgress(this, new ProgressEventArgs(new OptimizationProgress(3, 0, 0, "Defragmenting"), done));
                    else if (step == 1 && text == "50%")
                    {
                        ((VirtualMachine)((Project)Server.GetProject(done.ProjectId)).GetMachine(done)).LastSessionId = "done--serial";
                        // The machine's session id is set before the result is generated and the
                        // history updated. The completed event that follows can then find the done
                        // machine's statistics.
                        DeploymentManager.GenerateFakeResult(done, "done--serial", (int)CompletedProgressStatus.Success);
                        ((Project)Server.GetProject(done.ProjectId)).UpdateOptimizationStatisticsHistory(done);
                        // Completion of the done machine brings the row to 100%, which lets the
                        // job-completed event go out on a later tick.
                        GalacticaServer.Instance().RaiseCompletedProgress(this, new CompletedProgressEventArgs(CompletedProgressStatus.Success, null, done));
                    }
                    else if (step == 2 && text == "100%")
                        GalacticaServer.Instance().RaiseJobCompleted(job, false);
                    else
                    {
                        // A tick that finds nothing to do only waits. After more than 300 ticks,
                        // about 30 seconds at 100 ms, the window is closed so a stuck test ends;
                        // ShowDialog then returns something other than OK and the assertion fails.
                        if (shown.Count > 300)
                            progress.Close();
                        return;
                    }
                    // step advances only when an event was raised, so each event goes out once.
                    step++;
                };
                // Started before ShowDialog so its ticks run inside the dialog's loop.
                server.Start();
                // The job-completed event ends the dialog with OK.
                Assert.Equal(DialogResult.OK, progress.ShowDialog());
                server.Dispose();
                // The server check ends with the window.
                Assert.False(Field<System.Timers.Timer>(progress, "timer").Enabled);
                // Distinct keeps the order of first appearance, so the row must have gone from 0%
                // to 50% to 100% with nothing else in between.
                Assert.Equal(new[] { "0%", "50%", "100%" }, shown.Distinct());

                // LoadFrom builds the report from the job's machines, giving one row for each of
                // the two.
                GroupOptimizationReportForm report = new GroupOptimizationReportForm();
                report.Initialize();
                Assert.True(report.LoadFrom(job));
                Assert.Equal(2, report.MachineCount);
                // The first row's Tag holds the statistics written for done, with the Success
                // result generated above.
                Assert.Equal(CompletedProgressStatus.Success, ((IOptimizationStatistics)Field<InvListView>(report, "machineListView").Items[0].Tag).OptimizationResult);
                // The stopped machine has no session result, so its row carries no Tag.
                Assert.Null(Field<InvListView>(report, "machineListView").Items[1].Tag);
                report.Dispose();

                // A second window on the same job is stopped by its cancel button. The Shown
                // handler runs once the dialog is on screen, and Answer confirms the question with
                // Yes.
                JobProgressForm stopping = new JobProgressForm(job);
                stopping.Initialize();
                stopping.Shown += delegate
                {
                    FormsDriver.Answer(() => Field<InvButton>(stopping, "cancelButton").PerformClick(), DialogResult.Yes);
                };
                // Confirming the stop ends the dialog with Cancel.
                Assert.Equal(DialogResult.Cancel, stopping.ShowDialog());
            });
        }
    }
}
