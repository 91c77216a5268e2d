/*
 * Drives the projects page of the main window against the test's own server. It covers the project
 * tree, the settings and machine lists, the progress and report windows, and the browse window,
 * with a few checks of client objects at the end. ShowPage reloads the tree from what a test put
 * on the server beforehand and stores the page and tree in fields for the helpers. Windows that
 * open modally are handled by Drive, which passes each new one to the next step, and by Answer and
 * Box, which click message-box buttons by name. RunBehindTheCheck records a finished optimization
 * on the server so history and report windows have data without meeting the licence check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win.UltraWinListView;
using Infragistics.Win.UltraWinTree;
using Dravelin.Shared.Forms;
using Dravelin.Galactica.Client.Gui;
using Dravelin.Galactica.Client.Gui.Components;
using Dravelin.Galactica.Client.Gui.Dialogs;
using Dravelin.Galactica.Server;
using Dravelin.Galactica.Server.Common;
using Dravelin.Galactica.Server.Projects;
using Dravelin.Shared.Utils;
using Dravelin.Galactica.Server.Common.Net;
using Dravelin.Galactica.Server.Events;
using Dravelin.Galactica.Server.Helpers;
using Dravelin.Galactica.Server.Reports;
using Dravelin.Galactica.Server.Tools;
using Dravelin.Galactica.Server.Tools.Commands;
using Dravelin.Tests.Shared;
using ServerProject = Dravelin.Galactica.Server.Projects.Project;
using ServerMachine = Dravelin.Galactica.Server.Projects.VirtualMachine;
using NetComputer = Dravelin.Galactica.Client.Objects.Net.Computer;
using Dravelin.Galactica.Client.Objects.Computer;
using Xunit;

namespace Dravelin.Tests.Client
{
    /// <summary>
    /// The jobs of the projects page, through the page's own buttons, tree and lists.
    /// </summary>
    [Collection("Forms")]
    public class ProjectControlTests : ClientFixture
    {
        /// <summary>
        /// Set by ShowPage. Every Field&lt;T&gt;(name) call and the tree helpers need ShowPage to
        /// have run first in the test.
        /// </summary>
        private ProjectControl page;
        /// <summary>
        /// Used by Node and the tests to find and activate projects, machines and repositories.
        /// </summary>
        private ProfilesTreeView tree;

        /// <summary>
        /// The projects page of the main window with the tree loaded from this test's server.
        /// </summary>
        private void ShowPage()
        {
            // ShowPage may follow setup done on the server while the window already showed an
            // older tree, so the tree is always reloaded here.
            MainForm form = ShowMainForm();
            // Index 0 is the Projects tab.
            FormsDriver.Find<TabControl>(form).SelectedIndex = 0;
            page = FormsDriver.Find<ProjectControl>(form);
            tree = Field<ProfilesTreeView>("projectTreeView");
            // The active node is cleared before LoadProjectTree is invoked through reflection, so
            // the reload starts with nothing selected.
            tree.ActiveNode = null;
            typeof(ProjectControl).GetMethod("LoadProjectTree", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, null);
        }

        /// <summary>
        /// Reads a private field declared on ProjectControl itself from the current page.
        /// </summary>
        private T Field<T>(string name)
        {
            return (T)typeof(ProjectControl).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(page);
        }

        /// <summary>
        /// Looks the field up on owner's runtime type, for dialogs and controls other than the
        /// page.
        /// </summary>
        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>
        /// Does the action and hands each window it opens (a dialog or message box, the newest
        /// first), in turn, to the next step; a step may open further windows for the steps after
        /// it.
        /// </summary>
        private static void Drive(Action action, params Action<Form>[] steps)
        {
            // handled lists the windows already given to a step, in order, so step n goes to the
            // nth new modal window.
            List<Form> handled = new List<Form>();
            Exception failure = null;
            // After 20 seconds every modal window found is closed, so a window that never gets its
            // step cannot hang the test.
            DateTime end = DateTime.Now.AddSeconds(20);
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                Form newest = null;
                foreach (Form form in Application.OpenForms)
                {
                    // Application.OpenForms lists forms in opening order, so the last match is the
                    // newest. Once a step has failed or time is up, already handled windows
                    // qualify too, so they get closed as well.
                    if (form.Visible && form.Modal && (!handled.Contains(form) || failure != null || DateTime.Now > end))
                        newest = form;
                }
                // Nothing new is open yet, so the tick waits for the next one.
                if (newest == null)
                    return;
                // A window arriving after the last step has been handed out is closed as well. For
                // example, Drive with one step leaves a second dialog to this branch.
                if (failure != null || DateTime.Now > end || handled.Count == steps.Length)
                {
                    // A window no step expected, or a failed step: closed so that the test ends.
                    newest.Close();
                    return;
                }
                // Recorded before the step runs, so a later tick does not hand the same window to
                // the next step.
                handled.Add(newest);
                Action<Form> step = steps[handled.Count - 1];
                Form window = newest;
                // Run from the window's queue, not in the tick, so that windows the step opens
                // are met by later ticks.
                window.BeginInvoke((MethodInvoker)delegate
                {
                    try
                    {
                        // With the four steps of the junk-mask test, the settings dialog goes to
                        // the first step. Its add and edit buttons each open a mask dialog for the
                        // second and third steps, and its remove button opens the confirmation box
                        // for the fourth.
                        step(window);
                    }
                    catch (Exception e)
                    {
                        // The exception is kept with the window's type name and rethrown once
                        // Drive has stopped pumping, since a throw inside a posted delegate would
                        // not reach the test.
                        failure = new Exception(window.GetType().Name, e);
                    }
                });
            };
            timer.Start();
            try
            {
                // action usually opens a modal window and blocks in its loop until that window
                // closes. The timer's ticks and the posted steps run inside that loop.
                action();
                // Pumping ends once every step has been handed a window or one has failed.
                FormsDriver.PumpUntil(() => handled.Count == steps.Length || failure != null);
            }
            finally
            {
                // Disposed even when the action throws, so no tick of this Drive reaches the next
                // one.
                timer.Dispose();
            }
            if (failure != null)
                throw new Exception("A step failed", failure);
        }

        /// <summary>
        /// A step that answers a message box with the button and keeps its message.
        /// </summary>
        private static Action<Form> Box(DialogResult answer, List<string> messages)
        {
            // The button is found by name: DialogResult.Yes looks for "buttonYes" and
            // DialogResult.Cancel for "buttonCancel".
            return form =>
            {
                // The message is kept before the click closes the box.
                messages.Add(form.Controls.Find("labelMessage", true)[0].Text);
                ((Button)form.Controls.Find("button" + answer, true)[0]).PerformClick();
            };
        }

        /// <summary>
        /// A run of the optimizing tool on the machine behind the licence check, collected as the
        /// server collects it (see OptimizationRunTests).
        /// </summary>
        private void RunBehindTheCheck(VirtualMachineId id, string session)
        {
            // The tool's command line takes the machine's config file as vm and the project's
            // optimization settings file as opt.
            ServerProject project = (ServerProject)Server.GetProject(id.ProjectId);
            OptimizeParams args = new OptimizeParams();
            CommandLineBuilder builder = new CommandLineBuilder();
            builder.AppendParam("vm", project.GetMachine(id).ConfigFilePath);
            builder.AppendParam("opt", project.OptimizationSettingsFilePath);
            args.AddCommandParam(builder.ToString());
            OptimizeToolEnvironment environment = new OptimizeToolEnvironment();
            environment.SourceServer = new Computer(Environment.MachineName);
            // The tool runs under the given session id, and its exit code is kept in case no
            // result can be read back.
            int exitCode = new OptimizeTool(session, environment).RunOptimizing(args);
            ((ServerMachine)project.GetMachine(id)).LastSessionId = session;
            // If GetOptimizationResult returns false for the session, a result is generated from
            // the exit code instead. Either way the machine's history is updated from that
            // session, whose id was set just above.
            if (!DeploymentManager.GetOptimizationResult(null, id, session))
                DeploymentManager.GenerateFakeResult(id, session, exitCode);
            project.UpdateOptimizationStatisticsHistory(id);
        }

        /// <summary>
        /// The named ProjectControl field must hold a Button or a subclass, or the cast throws.
        /// </summary>
        private void Click(string button)
        {
            Field<Button>(button).PerformClick();
        }

        /// <summary>
        /// Does the action and answers each message box it opens, in turn, with the given buttons;
        /// gives back the boxes' messages.
        /// </summary>
        private static List<string> Answer(Action action, params DialogResult[] answers)
        {
            // Unlike Drive, this only handles InvMessageBoxForm boxes and gives them answers in
            // order, and it has no deadline of its own.
            List<string> messages = new List<string>();
            List<Form> answered = new List<Form>();
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    // One box per tick, and only until every answer is used. Any box beyond that
                    // is left open.
                    if (form is InvMessageBoxForm && form.Visible && !answered.Contains(form) && messages.Count < answers.Length)
                    {
                        answered.Add(form);
                        messages.Add(form.Controls.Find("labelMessage", true)[0].Text);
                        ((Button)form.Controls.Find("button" + answers[messages.Count - 1], true)[0]).PerformClick();
                        break;
                    }
                }
            };
            timer.Start();
            try
            {
                action();
                // Returns once as many boxes have been answered as there are answers.
                FormsDriver.PumpUntil(() => messages.Count == answers.Length);
            }
            finally
            {
                timer.Dispose();
            }
            return messages;
        }

        /// <summary>
        /// Searches only projects and their direct children, and returns the first node whose text
        /// matches. A machine inside a repository is a grandchild and is not found, so the tests
        /// reach those through the repository node.
        /// </summary>
        private UltraTreeNode Node(string text)
        {
            foreach (UltraTreeNode project in tree.Nodes)
            {
                if (project.Text == text)
                    return project;
                foreach (UltraTreeNode child in project.Nodes)
                {
                    if (child.Text == text)
                        return child;
                }
            }
            // null when no project or direct child has that text.
            return null;
        }

        /// <summary>
        /// The project gets one loose machine and one repository folder holding another machine.
        /// The tree must show both, and both must remain after the server restarts.
        /// </summary>
        [Fact]
        public void TheTreeListsTheProjectsWithTheirMachinesAndRepositories()
        {
            IProject project = Server.CreateProject("Lab");
            string vmx = MakeVmx("alone", 1);
            Server.CreateMachine(project.ID, "alone", vmx);
            // MakeVmx's folder for inrepo serves as the repository. Its one .vmx file is the child
            // expected once the node is expanded.
            string folder = Path.GetDirectoryName(MakeVmx("inrepo", 1));
            Server.CreateRepository(project.ID, folder);

            FormsDriver.Run(() =>
            {
                ShowPage();

                UltraTreeNode lab = (UltraTreeNode)Assert.Single(tree.Nodes);
                Assert.Equal("Lab", lab.Text);
                UltraTreeNode repository = Node(folder);
                Assert.NotNull(Node(vmx));
                // A repository node has no children until it is expanded.
                Assert.Empty(repository.Nodes);
                lab.Expanded = true;
                repository.Expanded = true;
                Assert.EndsWith("inrepo.vmx", ((UltraTreeNode)Assert.Single(repository.Nodes)).Text);

                // OnClosed runs before Restart so the page lets go before the server reloads.
                page.OnClosed();
                Restart();
                // One machine plus one repository makes 2 after the reload.
                Assert.Equal(2, Server.GetProjects()[0].Machines.Count + Server.GetProjects()[0].Repositories.Count);
            });
        }

        /// <summary>
        /// A project created by the button is renamed and removed. The held project, whose machine
        /// a job uses, is refused removal after confirmation.
        /// </summary>
        [Fact]
        public void AProjectIsCreatedRenamedAndRemovedUnlessAJobHoldsIt()
        {
            IProject held = Server.CreateProject("Held");
            IJob job = Server.CreateJob("Nightly", DateTime.Now.AddDays(1));
            job.AddMachine(new VirtualMachineId(held.ID, Server.CreateMachine(held.ID, "vm", MakeVmx("vm", 1)).ID));
            Server.UpdateJob(job);

            FormsDriver.Run(() =>
            {
                ShowPage();
                Click("buttonAddProject");
                // The new project follows the existing one, so it is node 1 and is already in edit
                // mode. The server already holds it under the node's default text.
                UltraTreeNode created = tree.Nodes[1];
                Assert.True(created.IsEditing);
                Assert.Equal(created.Text, Server.GetProjects()[1].Name);

                // The edit is ended first; setting Text afterwards renames the project on the
                // server.
                created.EndEdit(false);
                created.Text = "Renamed";
                Assert.Equal("Renamed", Server.GetProjects()[1].Name);

                tree.ActiveNode = created;
                // The single question names the project and is answered Yes.
                List<string> messages = Answer(() => Click("buttonRemoveProject"), DialogResult.Yes);
                Assert.Contains("Renamed", messages[0]);
                Assert.Single(Server.GetProjects());
                Assert.Single(tree.Nodes);

                tree.ActiveNode = tree.Nodes[0];
                // For the held project, Yes confirms the question and OK answers the refusal that
                // follows, which is the second message. The project stays.
                messages = Answer(() => Click("buttonRemoveProject"), DialogResult.Yes, DialogResult.OK);
                Assert.StartsWith("Machines or repositories of this project are used by jobs.", messages[1]);
                Assert.Single(Server.GetProjects());
                Assert.Single(tree.Nodes);
            });
        }

        /// <summary>
        /// Settings are changed through the page's list and the pagefile and junk-mask dialogs,
        /// saved by the menu and checked on the server. A later unsaved change is then asked about
        /// when another project is chosen.
        /// </summary>
        [Fact]
        public void OptimizationSettingsAreEditedSavedAndAskedForBeforeLeaving()
        {
            // The mask count of a new project is what the saved list must come back to after one
            // add and one remove.
            int maskCount = Server.CreateProject("Tuned").Settings.JunkFileMasks.Count;
            Server.CreateProject("Other");

            FormsDriver.Run(() =>
            {
                ShowPage();
                tree.ActiveNode = Node("Tuned");
                ListViewProperties list = Field<ListViewProperties>("listViewProfileSettings");
                Assert.True(list.Visible);
                // Toggling the first item, whichever state it had, makes an unsaved change. first
                // records the new state for the check after saving.
                list.Items[0].CheckState = list.Items[0].CheckState == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked;
                bool first = list.Items[0].CheckState == CheckState.Checked;
                MethodInfo keyDown = typeof(ListViewProperties).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic);

                // Return on the active item opens that item's dialog. The indexes come from
                // OptimizationSettings, so they follow any reordering of the list.
                list.ActiveItem = list.Items[OptimizationSettings.PagefileSettingsIndex];
                Drive(() => keyDown.Invoke(list, new object[] { new KeyEventArgs(Keys.Return) }), dialog =>
                {
                    Assert.IsType<PagefileDialog>(dialog);
                    Field<CheckBox>(dialog, "enableCheckBox").Checked = true;
                    // The saved pagefile must be enabled with a minimum of 300.
                    Field<NumericUpDown>(dialog, "minimumUpDown").Value = 300;
                    Field<Button>(dialog, "okButton").PerformClick();
                });

                List<string> messages = new List<string>();
                list.ActiveItem = list.Items[OptimizationSettings.JunkFilesSettingsIndex];
                Drive(() => keyDown.Invoke(list, new object[] { new KeyEventArgs(Keys.Return) }), dialog =>
                {
                    UltraListView masks = Field<UltraListView>(dialog, "junkFileView");
                    // Adding opens the mask dialog of the second step, which answers *.aaa.
                    Field<Button>(dialog, "addJunkMaskButton").PerformClick();
                    // The first item is made active and selected, and DoEvents lets the selection
                    // land before Edit reads it. Editing opens the third step's dialog, answered
                    // with *.bbb.
                    masks.ActiveItem = masks.Items[0];
                    masks.Items[0].Selected = true;
                    Application.DoEvents();
                    Field<Button>(dialog, "editJunkMaskButton").PerformClick();
                    // Only the last item is left selected, so Remove acts on one mask and asks the
                    // fourth step's question.
                    for (int i = 0; i < masks.Items.Count; i++)
                        masks.Items[i].Selected = i == masks.Items.Count - 1;
                    Application.DoEvents();
                    Field<Button>(dialog, "removeJunkMaskButton").PerformClick();
                    Field<Button>(dialog, "okButton").PerformClick();
                }, mask =>
                {
                    Field<TextBox>(mask, "maskTextBox").Text = "*.aaa";
                    Field<Button>(mask, "okButton").PerformClick();
                }, mask =>
                {
                    Field<TextBox>(mask, "maskTextBox").Text = "*.bbb";
                    Field<Button>(mask, "okButton").PerformClick();
                }, Box(DialogResult.Yes, messages));

                // Saving goes through the main window's menu, as the user would.
                Field<ToolStripMenuItem>(MainForm.Instance(), "menuSave").PerformClick();
                IOptimizationSettings saved = Server.GetProjects().Find(p => p.Name == "Tuned").Settings;
                Assert.Equal(first, saved.OperationEnabled(0, 0));
                Assert.True(saved.Pagefile.Enabled);
                Assert.Equal(300, saved.Pagefile.MinimumSize);
                Assert.Contains("*.aaa", saved.JunkFileMasks.ToArray());
                Assert.Contains("*.bbb", saved.JunkFileMasks.ToArray());
                // One mask was added, one edited in place and one removed, so the count is back to
                // what the project started with.
                Assert.Equal(maskCount, saved.JunkFileMasks.Count);

                // The server reads its projects again, so the list no longer shares the stored
                // settings object as it does in this process (a remote client has a copy).
                Restart();
                saved = Server.GetProjects().Find(p => p.Name == "Tuned").Settings;
                Assert.Equal(300, saved.Pagefile.MinimumSize);
                // Toggling the second item makes a change that is not saved before the node
                // changes.
                list.Items[1].CheckState = list.Items[1].CheckState == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked;
                // Cancel on the leave question keeps Tuned active. Its message is the second one
                // kept, after the junk-mask confirmation.
                Drive(() => tree.ActiveNode = Node("Other"), Box(DialogResult.Cancel, messages));
                Assert.Contains("Tuned", messages[1]);
                Assert.Same(Node("Tuned"), tree.ActiveNode);
                // No leaves without saving, so the server still has the second operation's value
                // from before the toggle.
                Drive(() => tree.ActiveNode = Node("Other"), Box(DialogResult.No, messages));
                Assert.Same(Node("Other"), tree.ActiveNode);
                Assert.Equal(saved.OperationEnabled(0, 1), Server.GetProjects().Find(p => p.Name == "Tuned").Settings.OperationEnabled(0, 1));
            });
        }

        /// <summary>
        /// A machine with two disks gets one recorded run. Its properties list the disks and config
        /// file, and Return on the history row opens a report for that run.
        /// </summary>
        [Fact]
        public void AMachineShowsItsPropertiesAndHistoryWhoseRowOpensItsReport()
        {
            IProject project = Server.CreateProject("Runs");
            // MakeVmx with 2 gives the machine two disk files. Their names start with two-0 and
            // two-1, as the checks here and below rely on.
            VirtualMachineId id = new VirtualMachineId(project.ID, Server.CreateMachine(project.ID, "two", MakeVmx("two", 2)).ID);
            RunBehindTheCheck(id, "props--serial");

            FormsDriver.Run(() =>
            {
                ShowPage();
                tree.Nodes[0].Expanded = true;
                tree.ActiveNode = tree.Nodes[0].Nodes[0];
                UltraListView properties = Field<UltraListView>("listViewVMProperties");
                UltraListView history = Field<UltraListView>("optimizationStatisticsListView");
                Assert.True(properties.Visible);
                List<string> texts = new List<string>();
                for (int i = 0; i < properties.Items.Count; i++)
                    texts.Add(properties.Items[i].Text + " " + properties.Items[i].SubItems[0].Value);
                // The joined row texts become the failure message, so a missing disk row shows
                // what the list held.
                Assert.True(texts.Exists(text => text.StartsWith("two-1.vmdk")), string.Join(" | ", texts.ToArray()));
                Assert.Contains(texts, text => text.Contains("two.vmx"));

                // The history row's value is the run's date.
                Assert.IsType<DateTime>(history.Items[0].Value);
                history.ActiveItem = history.Items[0];
                string title = null;
                int disks = 0;
                Drive(() => typeof(StatisticsListView).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(history, new object[] { new KeyEventArgs(Keys.Return) }), report =>
                {
                    title = report.Text;
                    disks = Field<UltraListView>(report, "listViewReport").Items.Count;
                    report.Close();
                });
                // The report's title carries the date of the server's first history entry. It
                // lists one row for each of the two disks.
                Assert.Contains(Server.GetOptimizationHistory(id)[0].Date.ToString(), title);
                Assert.Equal(2, disks);
            });
        }

        /// <summary>
        /// Running one machine from the page's menu meets the licence check. The box's text is kept
        /// and nothing is added to the history.
        /// </summary>
        [Fact]
        public void RunNowIsStoppedByTheLicenceRefusal()
        {
            IProject project = Server.CreateProject("Refused");
            VirtualMachineId id = new VirtualMachineId(project.ID, Server.CreateMachine(project.ID, "one", MakeVmx("one", 1)).ID);

            FormsDriver.Run(() =>
            {
                ShowPage();
                tree.Nodes[0].Expanded = true;
                tree.ActiveNode = tree.Nodes[0].Nodes[0];
                List<string> messages = new List<string>();
                Drive(() => Field<ToolStripMenuItem>("projectRunOptimizationMenuItem").PerformClick(), Box(DialogResult.OK, messages));

                Assert.Equal("No licence is available.", messages[0]);
                Assert.Empty(Server.GetOptimizationHistory(id));
            });
        }

        /// <summary>
        /// A ProgressForm for a job of one machine is driven by server events raised from inside
        /// the dialog. The report of the recorded run is then opened.
        /// </summary>
        [Fact]
        public void TheProgressOfARunDrivesTheProgressWindowAndItsEndOpensTheReport()
        {
            IProject project = Server.CreateProject("Progress");
            VirtualMachineId id = new VirtualMachineId(project.ID, Server.CreateMachine(project.ID, "two", MakeVmx("two", 2)).ID);
            IJob job = Server.CreateJob("Job1", DateTime.Now.AddDays(1));
            job.AddMachine(id);
            Server.UpdateJob(job);

            FormsDriver.Run(() =>
            {
                ShowMainForm();
                ProgressForm progress = new ProgressForm(job, 1);
                progress.Initialize();
                int bar = -1;
                string stage = null;
                // ShowDialog blocks until the job-completed event closes the window. The single
                // step runs inside that dialog.
                Drive(() => progress.ShowDialog(), form =>
                {
                    // Progress for the machine's disk two-0.vmdk. The bar value this yields is
                    // checked as 2 below.
                    GalacticaServer.Instance().RaiseProgress(this, new ProgressEventArgs(new OptimizationProgress(3, 100, 40, "two-0.vmdk"), id));
                    // The server hands its events to the client asynchronously.
                    FormsDriver.PumpUntil(() => Field<ProgressBar>(form, "mainProgressBar").Value > 0);
                    bar = Field<ProgressBar>(form, "mainProgressBar").Value;
                    stage = Field<Label>(form, "auxLabel").Text;
                    // The run is recorded before completion is raised, so the form can read the
                    // session's result.
                    RunBehindTheCheck(id, "progress--serial");
                    GalacticaServer.Instance().RaiseCompletedProgress(this, new CompletedProgressEventArgs(CompletedProgressStatus.Success, null, id));
                    // iteration reaching 1 shows that the machine's completion was handled before
                    // the job is ended.
                    FormsDriver.PumpUntil(() => Field<int>(progress, "iteration") == 1);
                    GalacticaServer.Instance().RaiseJobCompleted(job, false);
                });
                Assert.Equal(2, bar);
                Assert.EndsWith("two-0.vmdk", stage);
                Assert.Equal(CompletedProgressStatus.Success, progress.ResultStatus);
                // The availability ping ends with the window.
                Assert.False(Field<System.Timers.Timer>(progress, "timer").Enabled);

                // As the page goes on after the window: the run's report.
                IOptimizationStatistics statistics = Server.GetLastSessionOptimizationStatistics(id);
                // SetReport gets the machine id and its last session's statistics, as the page
                // passes them once the window ends.
                DoneReportForm report = new DoneReportForm();
                report.Initialize();
                report.SetReport(id, statistics);
                int disks = 0;
                Drive(() => report.ShowDialog(), form =>
                {
                    disks = Field<UltraListView>(form, "listViewReport").Items.Count;
                    form.Close();
                });
                Assert.Equal(2, disks);
            });
        }

        /// <summary>
        /// The job ends before its progress window is shown. Showing it afterwards must ask nothing
        /// and end with OK.
        /// </summary>
        [Fact]
        public void AProgressWindowOfARunThatEndedBeforeItShowedClosesWithoutAsking()
        {
            IJob job = Server.CreateJob("Ended", DateTime.Now.AddDays(1));

            FormsDriver.Run(() =>
            {
                ShowMainForm();
                ProgressForm progress = new ProgressForm(job, 1);
                progress.Initialize();
                GalacticaServer.Instance().RaiseJobCompleted(job, false);
                // operationFinished is set by the completed event, which arrives asynchronously.
                FormsDriver.PumpUntil(() => Field<bool>(progress, "operationFinished"));
                // A null from Answer shows no box appeared for the Yes it was given.
                Assert.Null(FormsDriver.Answer(() => progress.ShowDialog(), DialogResult.Yes, false));
                Assert.Equal(DialogResult.OK, progress.DialogResult);
            });
        }

        /// <summary>
        /// A folder with one machine is added as a repository. An empty folder is added too, but
        /// with a warning.
        /// </summary>
        [Fact]
        public void ARepositoryFolderIsAddedWithItsMachinesAndAnEmptyOneIsWarnedOf()
        {
            Server.CreateProject("Folders");
            string folder = Path.GetDirectoryName(MakeVmx("kept", 1));
            string empty = Path.Combine(Folder, "empty");
            Directory.CreateDirectory(empty);

            FormsDriver.Run(() =>
            {
                ShowPage();
                tree.ActiveNode = tree.Nodes[0];
                // OnMachineAdded is invoked directly with a folder path as its second argument, as
                // the add-machine path calls it.
                MethodInfo added = typeof(ProjectControl).GetMethod("OnMachineAdded", BindingFlags.Instance | BindingFlags.NonPublic);
                added.Invoke(page, new object[] { null, folder });
                UltraTreeNode repository = Node(folder);
                repository.Expanded = true;
                Assert.EndsWith("kept.vmx", ((UltraTreeNode)Assert.Single(repository.Nodes)).Text);

                List<string> messages = new List<string>();
                // The empty folder is still added, which makes two repositories, and its warning
                // is answered with OK.
                Drive(() => added.Invoke(page, new object[] { null, empty }), Box(DialogResult.OK, messages));
                Assert.StartsWith("The repository was added, but it has no", messages[0]);
                Assert.Equal(2, Server.GetProjects()[0].Repositories.Count);
            });
        }

        /// <summary>
        /// Credentials are set for a host reached by a UNC path on this machine. A machine then
        /// gains a disk on file and shows it after Refresh.
        /// </summary>
        [Fact]
        public void AHostsCredentialsAreChangedAndAMachineIsRefreshed()
        {
            IProject project = Server.CreateProject("Hosts");
            // The path names a share on this machine that needs no file behind it, since only its
            // host name matters here.
            string remote = @"\\" + Environment.MachineName + @"\share\remote.vmx";
            Server.CreateMachine(project.ID, "remote", remote);
            string vmx = MakeVmx("grown", 1);
            Server.CreateMachine(project.ID, "grown", vmx);

            FormsDriver.Run(() =>
            {
                ShowPage();
                tree.Nodes[0].Expanded = true;
                tree.ActiveNode = Node(remote);
                Drive(() => Field<ToolStripMenuItem>("projectChangeCredentialsMenuItem").PerformClick(), dialog =>
                {
                    Field<TextBox>(dialog, "userNameTextBox").Text = "admin";
                    Field<TextBox>(dialog, "passwordTextBox").Text = "secret";
                    Field<Button>(dialog, "okButton").PerformClick();
                });
                // The credentials are stored under the host's name.
                Assert.True(Server.HasComputerCredentials(Environment.MachineName));

                tree.ActiveNode = Node(vmx);
                UltraListView properties = Field<UltraListView>("listViewVMProperties");
                int items = properties.Items.Count;
                // The .vmx gets a second SCSI disk entry, and the first disk file is copied under
                // the new name so the disk exists.
                File.AppendAllText(vmx, "scsi0:1.present = \"TRUE\"\nscsi0:1.fileName = \"grown-1.vmdk\"\n");
                File.Copy(Path.Combine(Path.GetDirectoryName(vmx), "grown-0.vmdk"), Path.Combine(Path.GetDirectoryName(vmx), "grown-1.vmdk"));
                Click("buttonRefresh");
                // Refresh adds exactly one property row, for grown-1.vmdk.
                Assert.Equal(items + 1, properties.Items.Count);
            });
        }

        /// <summary>
        /// A .vmx file dropped on the project's node becomes a machine of that project with that
        /// config path.
        /// </summary>
        [Fact]
        public void AMachineIsAddedByDroppingItsConfigOnAProject()
        {
            Server.CreateProject("Dropped");
            string vmx = MakeVmx("dropped", 1);

            FormsDriver.Run(() =>
            {
                ShowPage();
                UltraTreeNode project = tree.Nodes[0];
                // The point lies 4 pixels inside the node's bounds and is turned into screen
                // coordinates, which is what DragEventArgs carries.
                System.Drawing.Point point = tree.PointToScreen(new System.Drawing.Point(project.Bounds.X + 4, project.Bounds.Y + 4));
                DataObject data = new DataObject();
                data.SetFileDropList(new System.Collections.Specialized.StringCollection { vmx });
                typeof(Control).GetMethod("OnDragDrop", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(tree, new object[] { new DragEventArgs(data, 0, point.X, point.Y, DragDropEffects.Copy, DragDropEffects.Copy) });

                // The machine node's text is the full config path.
                Assert.Equal(vmx, ((UltraTreeNode)Assert.Single(project.Nodes)).Text);
                Assert.Equal(vmx, Assert.Single(Server.GetProjects()[0].Machines).ConfigFilePath);
            });
        }

        /// <summary>
        /// Typing a .vmx path and opening it selects the file, and Add creates a machine named
        /// after the file.
        /// </summary>
        [Fact]
        public void AMachineIsAddedByTypingThePathOfItsConfigInTheBrowseWindow()
        {
            string vmx = MakeVmx("typed", 1);
            OnBrowser("Typed", (browser, browse, path) =>
            {
                path.Text = vmx;
                Field<InvButton>(browser, "openLocationButton").PerformClick();
                // The path box is disabled while the path is opened and enabled again when the
                // walk ends.
                FormsDriver.PumpUntil(() => path.Enabled);
                Assert.Equal(vmx, browser.SelectedItem);
                Field<InvButton>(browser, "addMachineButton").PerformClick();

                IVirtualMachine kept = Assert.Single(Server.GetProjects()[0].Machines);
                Assert.Equal(vmx, kept.ConfigFilePath);
                // The name comes from the file name without its extension.
                Assert.Equal("typed", kept.Name);
            });
        }

        /// <summary>
        /// The browse window of the projects page, on a new project, with its root nodes loaded;
        /// closed after the test.
        /// </summary>
        private void OnBrowser(string project, Action<NetBrowseForm, BrowserTree, InvTextBox> test)
        {
            Server.CreateProject(project);
            // Tips stay off while the browse window is used and are restored even if the test
            // fails.
            bool showTips = Dravelin.Shared.InvApplication.UserSettings.ShowTips;
            Dravelin.Shared.InvApplication.UserSettings.ShowTips = false;
            try
            {
                FormsDriver.Run(() =>
                {
                    ShowPage();
                    tree.ActiveNode = tree.Nodes[0];
                    // Starting the search stores the browse window in the page's netBrowser field.
                    page.StartVirtualMachineSearch();
                    NetBrowseForm browser = Field<NetBrowseForm>("netBrowser");
                    BrowserTree browse = Field<BrowserTree>(browser, "browserTree");
                    // More than two root nodes counts as loaded; the tests below use node 1.
                    FormsDriver.PumpUntil(() => browse.Nodes.Count > 2);
                    test(browser, browse, Field<InvTextBox>(browser, "textBoxOpen"));
                    // Closed inside Run, so the window does not outlive the test's forms.
                    browser.Close();
                });
            }
            finally
            {
                Dravelin.Shared.InvApplication.UserSettings.ShowTips = showTips;
            }
        }

        /// <summary>
        /// Double-clicks a node as the mouse would, 4 pixels inside its bounds. EnsureVisible comes
        /// first so those bounds lie in the visible area.
        /// </summary>
        private static void DoubleClick(BrowserTree browse, UltraTreeNode node)
        {
            node.EnsureVisible();
            typeof(Control).GetMethod("OnMouseDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(browse, new object[] { new MouseEventArgs(MouseButtons.Left, 2, node.Bounds.X + 4, node.Bounds.Y + 4, 0) });
        }

        /// <summary>
        /// A folder node is double-clicked, which starts its load, and a path is opened while that
        /// load runs. The path must be opened and the folder must still fill in.
        /// </summary>
        [Fact]
        public void APathOpenedWhileAFolderLoadsIsOpenedOnceThatLoadEnds()
        {
            string vmx = MakeVmx("typed", 1);
            OnBrowser("Browsed", (browser, browse, path) =>
            {
                UltraTreeNode documents = browse.Nodes[1];
                DoubleClick(browse, documents);
                path.Text = vmx;
                Field<InvButton>(browser, "openLocationButton").PerformClick();
                FormsDriver.PumpUntil(() => path.Enabled);

                Assert.Equal(vmx, browser.SelectedItem);
                // The folder node must end with one child for each subfolder of the Personal
                // folder.
                Assert.Equal(Directory.GetDirectories(Environment.GetFolderPath(Environment.SpecialFolder.Personal)).Length, documents.Nodes.Count);
            });
        }

        /// <summary>
        /// A path through a share that the network does not list is still walked to the file. The
        /// box saying the share cannot be read is answered with OK.
        /// </summary>
        [Fact]
        public void ANetworkPathThroughAShareTheNetworkDoesNotListIsWalkedToItsEnd()
        {
            OnBrowser("Browsed", (browser, browse, path) =>
            {
                path.Text = @"\\" + Environment.MachineName + @"\hidden$\vm.vmx";
                // The share's node is added by hand and loaded; here the share cannot be read,
                // which is shown, and the walk goes on to the machine.
                FormsDriver.Answer(() => Field<InvButton>(browser, "openLocationButton").PerformClick(), DialogResult.OK);
                FormsDriver.PumpUntil(() => path.Enabled);

                // The walk ends on the file's node under the share's node.
                Assert.Equal("vm.vmx", browse.ActiveNode.Text);
                Assert.Equal("hidden$", browse.ActiveNode.Parent.Text);
            });
        }

        /// <summary>
        /// A machine is selected by double-click both before and after its folder is reloaded.
        /// </summary>
        [Fact]
        public void DoubleClickingAMachineSelectsItAfterItsFolderIsOpenedOrReloaded()
        {
            string vmx = MakeVmx("clicked", 1);
            OnBrowser("Browsed", (browser, browse, path) =>
            {
                path.Text = Path.GetDirectoryName(vmx);
                Field<InvButton>(browser, "openLocationButton").PerformClick();
                FormsDriver.PumpUntil(() => path.Enabled);
                UltraTreeNode folder = browse.ActiveNode;
                // The folder holds only clicked's .vmx, so it is the first child.
                UltraTreeNode machine = folder.Nodes[0];
                DoubleClick(browse, machine);
                Assert.Equal(vmx, browser.SelectedItem);

                DoubleClick(browse, folder);
                // Double-clicking the folder reloads it. The wait ends when the single child is a
                // new node object, and the old one is no longer used.
                FormsDriver.PumpUntil(() => folder.Nodes.Count == 1 && folder.Nodes[0] != machine);
                DoubleClick(browse, folder.Nodes[0]);
                Assert.Equal(vmx, browser.SelectedItem);
            });
        }

        /// <summary>
        /// Counting the drives by enumeration gives the same number on a second pass and matches
        /// Count.
        /// </summary>
        [Fact]
        public void TheDrivesAreCountedAndListedOnEachPass()
        {
            DiskCollection disks = new DiskCollection();
            // false is passed to Load, which must succeed.
            Assert.True(disks.Load(false));
            int listed = disks.Cast<object>().Count();
            Assert.NotEqual(0, listed);
            Assert.Equal(listed, disks.Cast<object>().Count());
            Assert.Equal(listed, disks.Count);
        }

        /// <summary>
        /// Two NetComputer objects for the same machine name must count as one in a HashSet, so
        /// they are equal and hash alike. A single physical disk with no logical disks yields
        /// nothing to migrate.
        /// </summary>
        [Fact]
        public void EqualComputersHashAlikeAndADiskWithoutLogicalDisksHoldsNoneToMigrate()
        {
            NetComputer computer = new NetComputer(Environment.MachineName);
            Assert.Contains(new NetComputer(Environment.MachineName), new HashSet<NetComputer> { computer });

            // A new PhysicalDisk with no logical disks set is the only disk.
            computer.PhysicalDisks = new PhysicalDisksList { new PhysicalDisk() };
            Assert.Empty(computer.DisksToMigration);
            Assert.Empty(computer.OsVersionsToMigration);
            Assert.Empty(computer.DisksWithOs);
        }
    }
}
