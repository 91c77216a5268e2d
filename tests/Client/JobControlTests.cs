using System;
using System.Reflection;
using System.Windows.Forms;
using Dravelin.Shared;
using Dravelin.Shared.Forms;
using Dravelin.Shared.Utils;
using Dravelin.Galactica.Client.Gui;
using Dravelin.Galactica.Client.Gui.Components;
using Dravelin.Galactica.Server;
using Dravelin.Galactica.Server.Common;
using Dravelin.Galactica.Server.Jobs;
using Dravelin.Tests.Shared;
using Xunit;

namespace Dravelin.Tests.Client
{
    [Collection("Forms")]
    public class JobControlTests : ClientFixture
    {
        /// <summary>
        /// A private field of a page or form, as the user reaches it on screen.
        /// </summary>
        internal static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>
        /// The main window on this test's server, showing the page of the given type.
        /// </summary>
        internal T ShowPage<T>(out MainForm form) where T : MainTabPage
        {
            form = ShowMainForm();
            T page = FormsDriver.Find<T>(form);
            FormsDriver.Find<TabControl>(form).SelectedTab = (TabPage)page.Parent;
            Application.DoEvents();
            form.UpdateJobs();
            Application.DoEvents();
            return page;
        }

        [Fact]
        public void AJobIsCreatedRenamedAndRemovedOnTheJobsPage()
        {
            FormsDriver.Run(() =>
            {
                MainForm form;
                JobControl page = ShowPage<JobControl>(out form);
                JobListView list = Field<JobListView>(page, "jobListView");

                Field<InvButton>(page, "addJobButton").PerformClick();
                Field<ToolStripMenuItem>(form, "menuNewJob").PerformClick();
                Assert.Equal(2, Server.GetJobs().Count);
                Assert.Equal(new[] { "Job 1", "Job 2" }, new[] { list.Items[0].Text, list.Items[1].Text });

                list.CurrentItem.Value = "Nightly";
                Assert.Equal("Nightly", Server.GetJobs()[1].Name);
                string refusal = FormsDriver.Answer(() => list.CurrentItem.Value = " ", DialogResult.OK);
                Assert.Equal(Translator.GetString(typeof(JobListView), "EmptyJobName"), refusal);
                list.CurrentItem.EndEdit(true);
                Assert.Equal("Nightly", list.CurrentItem.Text);

                FormsDriver.Answer(() => Field<InvButton>(page, "removeJobButton").PerformClick(), DialogResult.Yes);
                Assert.Equal("Job 1", Assert.Single(Server.GetJobs()).Name);
                Assert.Single(list.Items);
            });
        }
    }
}
