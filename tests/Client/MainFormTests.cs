/*
 * Opens the main window on a server holding one project and checks its three tabs, the project
 * tree, the menu, and that the Projects page's hint appears.
 */
using System.Linq;
using System.Windows.Forms;
using Dravelin.Galactica.Client;
using Dravelin.Galactica.Client.Gui;
using Dravelin.Tests.Shared;
using Xunit;

namespace Dravelin.Tests.Client
{
    [Collection("Forms")]
    public class MainFormTests : ClientFixture
    {
        [Fact]
        public void TheMainWindowOpensWithItsPagesOnTheServersProjects()
        {
            Server.CreateProject("Shown");
            // Tips are switched on so the hint balloon checked at the end can show.
            UserSettings.Current.ShowTips = true;

            FormsDriver.Run(() =>
            {
                MainForm form = ShowMainForm();
                TabControl pages = FormsDriver.Find<TabControl>(form);

                // The tab texts are compared in order: Projects, Jobs, Schedule.
                Assert.Equal(new[] { "Projects", "Jobs", "Schedule" }, new[] { pages.TabPages[0].Text, pages.TabPages[1].Text, pages.TabPages[2].Text });
                Assert.IsType<ProjectControl>(pages.TabPages[0].Controls[0]);
                Assert.Equal("Shown", FormsDriver.Find<Dravelin.Galactica.Client.Gui.Components.ProfilesTreeView>(form).Nodes[0].Text);
                // The main menu strip must hold exactly four top-level items.
                Assert.Equal(4, FormsDriver.Find<MenuStrip>(form).Items.Count);

                // The Projects page's hint shows once the window is on screen.
                FormsDriver.PumpUntil(() => Application.OpenForms.Cast<Form>().Any(open => open.Visible && open.GetType().Name == "BalloonForm"));
            });
        }
    }
}
