/*
 * Checks jobs on the fixture's server. A daily job's name, machines and next run must survive a
 * restart. Machines and projects in a job must be protected from removal. A job whose start
 * listener throws must not stay started.
 */
using System;
using System.Threading;
using Dravelin.Galactica.Server;
using Dravelin.Galactica.Server.Common;
using Dravelin.Galactica.Server.Common.Exceptions;
using Dravelin.Galactica.Server.Events;
using Dravelin.Galactica.Server.Jobs;
using Xunit;

namespace Dravelin.Tests.Server
{
    public class JobsTests : ServerFixture
    {
        [Fact]
        public void AJobWithADailyRecurrenceIsKeptWithItsMachinesAndNextRun()
        {
            IProject project = Server.CreateProject("Jobs");
            VirtualMachineId first = new VirtualMachineId(project.ID, Server.CreateMachine(project.ID, "a", MakeVmx("a", 1)).ID);
            VirtualMachineId second = new VirtualMachineId(project.ID, Server.CreateMachine(project.ID, "b", MakeVmx("b", 1)).ID);
            int changes = 0;
            // The assertion below expects two notices: CreateJob and UpdateJob are the job changes
            // made before it.
            GalacticaServer.Instance().jobsListChangedEvent += () => changes++;

            // The start is at 22:00 three days ago. With a daily recurrence, the nearest run after
            // today at noon is today at 22:00.
            DateTime start = DateTime.Today.AddDays(-3).AddHours(22);
            IJob job = Server.CreateJob("Nightly", start);
            job.AddMachine(first);
            job.AddMachine(second);
            job.Schedule.ReccurrenceSettings = new JobRecurrenceSettings { RecurrenceType = JobRecurrenceType.EveryDay, DayNumber = 1 };
            Server.UpdateJob(job);
            Restart();

            IJob stored = Server.GetJob(job.ID);
            Assert.Equal("Nightly", stored.Name);
            Assert.Equal(2, stored.Machines.Count);
            Assert.Equal(DateTime.Today.AddHours(22), stored.Schedule.NearestRunDateTime(DateTime.Today.AddHours(12)));
            Assert.Equal(2, changes);

            Assert.Equal(FunctionalErrorCode.VmAddedToJob,
                Assert.Throws<GalacticaFunctionalException>(() => Server.RemoveMachine(first)).ErrorCode);
            Assert.Equal(FunctionalErrorCode.ProjectItemsAddedToJobs,
                Assert.Throws<GalacticaFunctionalException>(() => Server.RemoveProject(project.ID)).ErrorCode);

            // Once the job is removed, the machine it held can be removed.
            Server.RemoveJob(stored);
            Assert.Empty(Server.GetJobs());
            Server.RemoveMachine(first);
        }

        [Fact]
        public void AJobWhoseTimedStartFailsIsNotLeftStarted()
        {
            DateTime soon = DateTime.Now.AddSeconds(5);
            // Seconds are set to 1 and a minute is added. With the time now 10:15:58, soon is
            // 10:16:03 and the start is 10:17:01, at most about 66 seconds away.
            IJob job = Server.CreateJob("Timed", new DateTime(soon.Year, soon.Month, soon.Day, soon.Hour, soon.Minute, 1).AddMinutes(1));
            ManualResetEvent started = new ManualResetEvent(false);
            JobStartedEventHandler failing = e => { started.Set(); throw new InvalidOperationException("listener failed"); };
            GalacticaServer.Instance().jobStartedEvent += failing;

            // The 70-second wait covers that start time.
            Assert.True(started.WaitOne(70000));
            // IsStarted is polled for up to 50 times 100 ms, or five seconds, to clear after the
            // listener throws.
            for (int i = 0; i < 50 && job.IsStarted; i++)
                Thread.Sleep(100);
            // The throwing handler is detached so that it does not reach jobs in other tests.
            GalacticaServer.Instance().jobStartedEvent -= failing;

            Assert.False(job.IsStarted);
        }
    }
}
