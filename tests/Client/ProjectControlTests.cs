using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using Dravelin.Shared.Forms;
using Dravelin.Galactica.Client.Gui;
using Dravelin.Galactica.Client.Gui.Components;
using Dravelin.Galactica.Server;
using Dravelin.Galactica.Server.Common;
using Dravelin.Tests.Shared;
using Xunit;

namespace Dravelin.Tests.Client
{
    /// <summary>
    /// The jobs of the projects page, through the page's own buttons, tree and lists.
    /// </summary>
    [Collection("Forms")]
    public class ProjectControlTests : ClientFixture
    {
        private ProjectControl page;
        private ProfilesTreeView tree;

        /// <summary>
        /// The projects page of the main window with the tree loaded from this test's server.
        /// </summary>
        private void ShowPage()
        {
            MainForm form = ShowMainForm();
            FormsDriver.Find<TabControl>(form).SelectedIndex = 0;
            page = FormsDriver.Find<ProjectControl>(form);
            tree = Field<ProfilesTreeView>("projectTreeView");
            tree.ActiveNode = null;
            typeof(ProjectControl).GetMethod("LoadProjectTree", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, null);
        }

        private T Field<T>(string name)
        {
            return (T)typeof(ProjectControl).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(page);
        }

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
            List<string> messages = new List<string>();
            List<Form> answered = new List<Form>();
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                {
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
                FormsDriver.PumpUntil(() => messages.Count == answers.Length);
            }
            finally
            {
                timer.Dispose();
            }
            return messages;
        }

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
            return null;
        }

        [Fact]
        public void TheTreeListsTheProjectsWithTheirMachinesAndRepositories()
        {
            IProject project = Server.CreateProject("Lab");
            string vmx = MakeVmx("alone", 1);
            Server.CreateMachine(project.ID, "alone", vmx);
            string folder = Path.GetDirectoryName(MakeVmx("inrepo", 1));
            Server.CreateRepository(project.ID, folder);

            FormsDriver.Run(() =>
            {
                ShowPage();

                UltraTreeNode lab = (UltraTreeNode)Assert.Single(tree.Nodes);
                Assert.Equal("Lab", lab.Text);
                UltraTreeNode repository = Node(folder);
                Assert.NotNull(Node(vmx));
                Assert.Empty(repository.Nodes);
                lab.Expanded = true;
                repository.Expanded = true;
                Assert.EndsWith("inrepo.vmx", ((UltraTreeNode)Assert.Single(repository.Nodes)).Text);

                page.OnClosed();
                Restart();
                Assert.Equal(2, Server.GetProjects()[0].Machines.Count + Server.GetProjects()[0].Repositories.Count);
            });
        }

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
                UltraTreeNode created = tree.Nodes[1];
                Assert.True(created.IsEditing);
                Assert.Equal(created.Text, Server.GetProjects()[1].Name);

                created.EndEdit(false);
                created.Text = "Renamed";
                Assert.Equal("Renamed", Server.GetProjects()[1].Name);

                tree.ActiveNode = created;
                List<string> messages = Answer(() => Click("buttonRemoveProject"), DialogResult.Yes);
                Assert.Contains("Renamed", messages[0]);
                Assert.Single(Server.GetProjects());
                Assert.Single(tree.Nodes);

                tree.ActiveNode = tree.Nodes[0];
                messages = Answer(() => Click("buttonRemoveProject"), DialogResult.Yes, DialogResult.OK);
                Assert.StartsWith("Machines or repositories of this project are used by jobs.", messages[1]);
                Assert.Single(Server.GetProjects());
                Assert.Single(tree.Nodes);
            });
        }
    }
}
