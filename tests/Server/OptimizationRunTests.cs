/*
 * Drives optimization runs against a started server and checks what they leave behind. Each run
 * adds a machine to the first project, or to a new one, and starts the optimize tool on its own
 * thread. After the thread is joined, the session's result is recorded and the statistics history
 * is rebuilt, so the server's statistics, history and report queries can be asserted. Other tests
 * cancel a run while it reports progress or before the optimizer starts, round-trip a tool
 * exception through binary serialization, and check that a job start is refused by the licence
 * check. The last two send notices through the MAPI helper. Each test gets the fixture's fresh
 * server and data folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Dravelin.Shared.Utils;
using Dravelin.Galactica.Server;
using Dravelin.Galactica.Server.Common;
using Dravelin.Galactica.Server.Common.Net;
using Dravelin.Galactica.Server.Events;
using Dravelin.Galactica.Server.Helpers;
using Dravelin.Galactica.Server.Jobs;
using Dravelin.Galactica.Server.Licensing;
using Dravelin.Galactica.Server.Projects;
using Dravelin.Galactica.Server.Reports;
using Dravelin.Galactica.Server.Reports.Requests;
using Dravelin.Galactica.Server.Tools;
using Dravelin.Galactica.Server.Tools.Commands;
using Xunit;

namespace Dravelin.Tests.Server
{
    /// <summary>
    /// Runs begin behind the licence check: the tool, the deployment of its result and the
    /// statistics, as VMachineOptimizer drives them once the check-out has passed.
    /// </summary>
    public class OptimizationRunTests : ServerFixture
    {
        /// <summary>
        /// Reuses the server's first project if there is one and creates a "Runs" project only when
        /// there is none. The returned id pairs the project and machine ids, which the other
        /// helpers use to find the machine again.
        /// </summary>
        private VirtualMachineId AddMachine(string name, int disks, int diskSize = 4096)
        {
            IProject project = Server.GetProjects().Count > 0 ? Server.GetProjects()[0] : Server.CreateProject("Runs");
            IVirtualMachine machine = Server.CreateMachine(project.ID, name, MakeVmx(name, disks, diskSize));
            return new VirtualMachineId(project.ID, machine.ID);
        }

        /// <summary>
        /// Builds the tool's command line from the machine's .vmx path and the project's
        /// optimization settings file. It then runs RunOptimizing on a new thread, which writes its
        /// exit code into exitCode[0]. A one-element array is used because a lambda cannot capture
        /// an out or ref parameter. The tool is returned so a caller can poll or break it while the
        /// thread runs.
        /// </summary>
        private OptimizeTool StartTool(VirtualMachineId id, string session, out Thread run, int[] exitCode)
        {
            Project project = (Project)Server.GetProject(id.ProjectId);
            OptimizeParams args = new OptimizeParams();
            CommandLineBuilder builder = new CommandLineBuilder();
            builder.AppendParam("vm", project.GetMachine(id.MachineId).ConfigFilePath);
            builder.AppendParam("opt", project.OptimizationSettingsFilePath);
            args.AddCommandParam(builder.ToString());
            OptimizeToolEnvironment environment = new OptimizeToolEnvironment();
            environment.SourceServer = new Computer(Environment.MachineName);
            OptimizeTool tool = new OptimizeTool(session, environment);
            run = new Thread(() => exitCode[0] = tool.RunOptimizing(args));
            run.Start();
            return tool;
        }

        /// <summary>
        /// Joins the tool's thread before collecting, so the session's statistics and history exist
        /// by the time this returns. The exit code is cast back to the completion status, for
        /// example Success or NoDisks.
        /// </summary>
        private CompletedProgressStatus Run(VirtualMachineId id, string session)
        {
            Thread run;
            int[] exitCode = new int[1];
            StartTool(id, session, out run, exitCode);
            run.Join();
            Collect(id, session, exitCode[0]);
            return (CompletedProgressStatus)exitCode[0];
        }

        /// <summary>
        /// Marks the session as the machine's last one and then looks for the deployed result. If
        /// none is found for the session, it writes a generated result that carries the tool's exit
        /// code. The history update comes last, once a result exists for the session either way.
        /// </summary>
        private void Collect(VirtualMachineId id, string session, int exitCode)
        {
            Project project = (Project)Server.GetProject(id.ProjectId);
            ((VirtualMachine)project.GetMachine(id)).LastSessionId = session;
            if (!DeploymentManager.GetOptimizationResult(null, id, session))
                DeploymentManager.GenerateFakeResult(id, session, exitCode);
            project.UpdateOptimizationStatisticsHistory(id);
        }

        /// <summary>
        /// The fixture makes disk i of size diskSize × (i + 1), so two disks of base 4096 give 4096
        /// and 8192 bytes. That is why the first disk's initial size and the second disk's result
        /// size are checked against those values.
        /// </summary>
        [Fact]
        public void ARunOnTwoDisksGivesItsStatisticsHistoryAndReport()
        {
            VirtualMachineId id = AddMachine("two", 2);

            Assert.Equal(CompletedProgressStatus.Success, Run(id, "run1--serial"));

            IOptimizationStatistics last = Server.GetLastOptimizationStatistics(id);
            Assert.Equal(CompletedProgressStatus.Success, last.OptimizationResult);
            Assert.Equal(2, last.VirtualDiskCount);
            Assert.Equal(4096, last.VirtualDiskInitialSize(0));
            Assert.Equal(8192, last.VirtualDiskResultSize(1));
            // Only the types are compared: the last statistics and the last session's statistics
            // must be of the same class, not necessarily the same object.
            Assert.Same(last.GetType(), Server.GetLastSessionOptimizationStatistics(id).GetType());
            List<OptimizationResult> history = Server.GetOptimizationHistory(id);
            // Exactly one history entry, and its Result flag is true for the successful run.
            Assert.True(Assert.Single(history).Result);
            Assert.Equal(2, Server.GetOptimizationStatistics(id, history[0].Date).VirtualDiskCount);

            // A last-report request with an open time window yields one report, and it belongs to
            // this machine.
            OptimizationReport report = Assert.Single(Server.GetOptimizationReports(new ReportRequestLast(new TimeRequest())));
            Assert.True(report.machineId.EqualTo(id));
            Assert.Equal(2, report.statistics.VirtualDiskCount);
        }

        /// <summary>
        /// Two runs of one machine fall within the past hour, so the all-request returns both and
        /// the last-request returns one. A window starting an hour ahead returns none. Job id 7 is
        /// set only on the second session's statistics, so the by-job request finds that single
        /// run, while the by-machine request finds both.
        /// </summary>
        [Fact]
        public void ReportsTakeTheRunsOfTheirPeriodAndJobs()
        {
            VirtualMachineId id = AddMachine("one", 1);
            Run(id, "first--serial");
            Run(id, "second--serial");
            Project project = (Project)Server.GetProject(id.ProjectId);
            ((OptimizationStatistics)project.GetLastSessionOptimizationStatistics(id)).JobId = 7;

            Assert.Equal(2, Server.GetOptimizationReports(new ReportRequestAll(new TimeRequest(DateTime.Now.AddHours(-1)))).Count);
            Assert.Single(Server.GetOptimizationReports(new ReportRequestLast(new TimeRequest(DateTime.Now.AddHours(-1)))));
            Assert.Empty(Server.GetOptimizationReports(new ReportRequestAll(new TimeRequest(DateTime.Now.AddHours(1)))));
            Assert.Single(Server.GetOptimizationReports(new ReportRequestByJob(new TimeRequest(), new List<int> { 7 })));
            Assert.Equal(2, Server.GetOptimizationReports(new ReportRequestByProjectMachines(new TimeRequest(), new List<VirtualMachineId> { id })).Count);
        }

        /// <summary>
        /// A statistics object created directly, not loaded from the server, keeps a job id given
        /// to it.
        /// </summary>
        [Fact]
        public void AJobIdOnStatisticsNotYetLoadedIsKeptWithoutASave()
        {
            OptimizationStatistics statistics = new OptimizationStatistics();
            statistics.JobId = 7;
            Assert.Equal(7, statistics.JobId);
        }

        /// <summary>
        /// With zero disks the tool ends with NoDisks, the statistics record that status, and the
        /// single history entry has Result false.
        /// </summary>
        [Fact]
        public void AMachineWithoutDisksEndsNoDisks()
        {
            VirtualMachineId id = AddMachine("empty", 0);

            Assert.Equal(CompletedProgressStatus.NoDisks, Run(id, "nodisks--serial"));
            Assert.Equal(CompletedProgressStatus.NoDisks, Server.GetLastOptimizationStatistics(id).OptimizationResult);
            Assert.False(Assert.Single(Server.GetOptimizationHistory(id)).Result);
        }

        [Fact]
        public void AStoppedRunEndsCancelledAfterReportingItsProgress()
        {
            // 4 << 20 is 4,194,304 bytes, so the two disks are 4 MiB and 8 MiB.
            VirtualMachineId id = AddMachine("stopped", 2, 4 << 20);
            Thread run;
            int[] exitCode = new int[1];
            OptimizeTool tool = StartTool(id, "stopped--serial", out run, exitCode);

            ObbenoToolContainers.ResponseToolStatus status = null;
            // Polls every 100 ms, at most 300 times (30 s), until the tool reports a status whose
            // current operation id is at least 1.
            for (int i = 0; i < 300 && (status == null || status.CurrentOperationId < 1); i++)
            {
                Thread.Sleep(100);
                status = tool.GetToolStatus();
            }
            Assert.True(tool.SupportProtocol);
            // The run must be caught at an operation id from 1 to 4 inclusive before it is broken.
            Assert.InRange(status.CurrentOperationId, 1, 4);
            // Breaking makes RunOptimizing return the Cancelled code on its thread; Join waits for
            // that before the code is read.
            tool.BreakExecution();
            run.Join();

            Assert.Equal(CompletedProgressStatus.Cancelled, (CompletedProgressStatus)exitCode[0]);
        }

        /// <summary>
        /// The optimizer gets a machine id of 1 in a freshly created project. Its StartedEvent
        /// stays unset while Start and CancelCommand are called, so the cancel is already pending
        /// when the event is set. Both the completion status and the command status must then read
        /// Cancelled, and CommandCompleted must fire within 10 s.
        /// </summary>
        [Fact]
        public void ARunCancelledBeforeItStartsEndsCancelled()
        {
            Job.JobMachineId removed = new Job.JobMachineId();
            removed.machineId = new VirtualMachineId(Server.CreateProject("Gone").ID, 1);
            VMachineOptimizer optimizer = new VMachineOptimizer(removed);
            optimizer.StartedEvent = new AutoResetEvent(false);
            // Starting from the opposite values means the asserts pass only if the handlers
            // overwrote them.
            CompletedProgressStatus status = CompletedProgressStatus.Success;
            CommandCompletedStatus command = CommandCompletedStatus.Succeeded;
            ManualResetEvent completed = new ManualResetEvent(false);
            optimizer.completedEvent += (sender, e) => status = e.Status;
            optimizer.CommandCompleted += (sender, e) => { command = e.Status; completed.Set(); };

            optimizer.Start();
            optimizer.CancelCommand();
            optimizer.StartedEvent.Set();

            Assert.True(completed.WaitOne(10000));
            Assert.Equal(CompletedProgressStatus.Cancelled, status);
            Assert.Equal(CommandCompletedStatus.Cancelled, command);
        }

        /// <summary>
        /// The exception is serialized with BinaryFormatter and read back from the start of the
        /// stream; the integer code given to the constructor must survive the round trip.
        /// </summary>
        [Fact]
        public void AToolErrorKeepsItsCodeAcrossRemoting()
        {
            BinaryFormatter formatter = new BinaryFormatter();
            MemoryStream stream = new MemoryStream();
            formatter.Serialize(stream, new ObbenoToolException((int)CompletedProgressStatus.RLLogonFailure));
            stream.Position = 0;

            Assert.Equal(101, ((ObbenoToolException)formatter.Deserialize(stream)).Code);
        }

        /// <summary>
        /// A job scheduled a day ahead with one machine is started directly. The licence check
        /// throws LicenseIsNotAvailable, the job-started event never fires, and no history entry is
        /// written.
        /// </summary>
        [Fact]
        public void StartOptimizeIsStoppedByTheLicenceRefusal()
        {
            VirtualMachineId id = AddMachine("licensed", 1);
            IJob job = Server.CreateJob("Job", DateTime.Now.AddDays(1));
            job.AddMachine(id);
            Server.UpdateJob(job);
            bool started = false;
            // The handler is attached to the server singleton, not to the remoting wrapper.
            GalacticaServer.Instance().jobStartedEvent += e => started = true;

            GalacticaActivationException refusal = Assert.Throws<GalacticaActivationException>(() => Server.StartOptimize(job));

            Assert.Equal(ActivationErrorCode.LicenseIsNotAvailable, refusal.ErrorCode);
            Assert.False(started);
            Assert.Empty(Server.GetOptimizationHistory(id));
        }

        /// <summary>
        /// After a run, sends a notice with the machine's last statistics. The subject carries a
        /// new GUID so this message can be told apart from others in the outbox folder under
        /// LocalApplicationData.
        /// </summary>
        [Fact]
        public void ANoticeIsWrittenToTheOutbox()
        {
            VirtualMachineId id = AddMachine("mailed", 1);
            Run(id, "mailed--serial");
            string outbox = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MAPI33"), "Outbox");
            string subject = "Optimization done " + Guid.NewGuid();
            ManualResetEvent sent = new ManualResetEvent(false);
            // Subscribed before sending so the MessageSent event cannot be missed.
            MapiHelper.MessageSent += (sender, args) => sent.Set();

            Assert.True(Server.IsMapiAccessible());
            MapiHelper.Instance().SendMessage(new SendingInfo("mailed: Success", "admin@example.com", subject, Server.GetLastOptimizationStatistics(id)));

            Assert.True(sent.WaitOne(10000));
            // Reads every .txt file in the outbox and keeps the first one containing this subject.
            string message = Array.Find(Array.ConvertAll(Directory.GetFiles(outbox, "*.txt"), File.ReadAllText), text => text.Contains(subject));
            Assert.Contains("To: admin@example.com", message);
            Assert.Contains("mailed: Success", message);
            // The third line of the message, after the "Attachment: " prefix, names the attachment
            // file in the outbox. That file must hold the statistics text with a disk count of 1.
            string attachment = message.Split('\n')[2].Substring("Attachment: ".Length).Trim();
            Assert.Contains("Virtual Disk Count: 1", File.ReadAllText(Path.Combine(outbox, attachment)));
        }

        /// <summary>
        /// With no statistics, sending still raises MessageSent, but with Success set to false.
        /// </summary>
        [Fact]
        public void ANoticeWithoutItsReportIsNotSent()
        {
            bool success = true;
            ManualResetEvent sent = new ManualResetEvent(false);
            MapiHelper.MessageSent += (sender, args) => { success = args.Success; sent.Set(); };

            MapiHelper.Instance().SendMessage(new SendingInfo("no report", "admin@example.com", "No report", null));

            Assert.True(sent.WaitOne(10000));
            Assert.False(success);
        }
    }
}
