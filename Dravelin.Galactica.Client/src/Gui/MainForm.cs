/*
 * A single main window hosts three MainTabPage pages (projects, jobs and schedule), one per tab.
 * It routes menu and toolbar commands either to whichever page is current or to a named page it
 * first switches to with ShowPage. currentPage is the shared state: OnPageSelecting lets it refuse
 * to be left and hides its hint, and ActivatePage replaces it when a tab is selected and once the
 * window is shown. Pages are initialized in OnLoad, each may refuse the window's closing, and all
 * hear OnClosed; errors of server calls become translated message boxes.
 */
#region Using Directives
using System;
using System.ComponentModel;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Windows.Forms;
using Dravelin.Shared;
using Dravelin.Shared.Forms;
using Dravelin.Shared.Utils;
using Dravelin.Galactica.Client.Helpers;
using Dravelin.Galactica.Server;
using Dravelin.Galactica.Server.Common;
using Dravelin.Galactica.Server.Common.Exceptions;
using Dravelin.Galactica.Server.Licensing;
#endregion

namespace Dravelin.Galactica.Client.Gui
{
    /// <summary>
    /// The main window: the projects, jobs and schedule pages, and the commands that open the
    /// product's other windows. Building it asks nothing of the server; the pages load when the
    /// window is shown.
    /// </summary>
    internal sealed class MainForm : MainFormBase
    {
        #region Fields
        /// <summary>
        /// Set by the first Instance call and kept afterwards; the null check has no locking, so
        /// the window is created on whichever thread asks first.
        /// </summary>
        private static MainForm instance;

        private TabControl tabControl;
        private ProjectControl projectControl;
        private JobControl jobControl;
        private ScheduleControl scheduleControl;
        private MenuStrip menuStrip;
        private ToolStrip toolStrip;
        private ToolStripMenuItem menuFile, menuNewProject, menuNewJob, menuSave, menuExit;
        private ToolStripMenuItem menuActions, menuRun, menuBrowse;
        private ToolStripMenuItem menuTools, menuReports, menuPreferences;
        private ToolStripMenuItem menuHelp, menuSupport, menuAbout;
        private ToolStripButton buttonNewProject, buttonNewJob, buttonSave, buttonRun, buttonBrowse;
        /// <summary>
        /// Null until the first ActivatePage; while it is null, OnPageSelecting lets any tab be
        /// selected without asking.
        /// </summary>
        private MainTabPage currentPage;
        private bool freewareEdition;
        private bool desktopEdition;
        #endregion

        #region Construction
        private MainForm()
        {
            Initialize();
        }

        public static MainForm Instance()
        {
            if (instance == null)
                instance = new MainForm();
            return instance;
        }

        /// <summary>
        /// The three pages must be created before the loop, since Pages returns these fields and
        /// would otherwise hand out nulls. Each page is the only control of its own TabPage, so
        /// page.Parent is that TabPage and SelectedTab.Controls[0] is the page; ShowPage,
        /// OnPageSelecting and ActivatePage rely on this, and Translate relies on the tab order
        /// projects, jobs, schedule.
        /// </summary>
        protected override void InitChildControls()
        {
            projectControl = new ProjectControl();
            jobControl = new JobControl();
            scheduleControl = new ScheduleControl();
            tabControl = new TabControl();
            tabControl.Dock = DockStyle.Fill;
            foreach (MainTabPage page in Pages)
            {
                TabPage tabPage = new TabPage();
                page.Dock = DockStyle.Fill;
                tabPage.Controls.Add(page);
                tabControl.TabPages.Add(tabPage);
            }

            // Items are built with no text, which Translate fills in. New Project stays on the
            // current page, while New Job first switches to the jobs page.
            menuNewProject = new ToolStripMenuItem(null, Properties.Resources.AddProfile, delegate { projectControl.NewProject(); });
            menuNewJob = new ToolStripMenuItem(null, Properties.Resources.AddProfile, delegate { ShowPage(jobControl); jobControl.NewJob(); });
            // Save and Run go to whichever page is current, and its OnSave or OnRun decides what
            // happens; the MainTabPage defaults do nothing.
            menuSave = new ToolStripMenuItem(null, null, delegate { currentPage.OnSave(); }, Keys.Control | Keys.S);
            menuExit = new ToolStripMenuItem(null, null, delegate { Close(); });
            menuFile = new ToolStripMenuItem(null, null, menuNewProject, menuNewJob, menuSave, new ToolStripSeparator(), menuExit);
            menuRun = new ToolStripMenuItem(null, Properties.Resources.toolbutton_run, delegate { currentPage.OnRun(); }, Keys.F5);
            menuBrowse = new ToolStripMenuItem(null, Properties.Resources.toolbutton_browse, delegate { ShowPage(projectControl); projectControl.StartVirtualMachineSearch(); });
            menuActions = new ToolStripMenuItem(null, null, menuRun, menuBrowse);
            menuReports = new ToolStripMenuItem(null, null, OnReports);
            menuPreferences = new ToolStripMenuItem(null, null, OnPreferences);
            menuTools = new ToolStripMenuItem(null, null, menuReports, menuPreferences);
            menuSupport = new ToolStripMenuItem(null, null, OnSupport);
            menuAbout = new ToolStripMenuItem(null, null, OnAbout);
            menuHelp = new ToolStripMenuItem(null, null, menuSupport, menuAbout);
            menuStrip = new MenuStrip();
            menuStrip.Items.AddRange(new ToolStripItem[] { menuFile, menuActions, menuTools, menuHelp });

            // Each button clicks its menu item, so a command has one handler and the same effect
            // from either place; the buttons reuse the menu images, and Save has none.
            buttonNewProject = new ToolStripButton(null, menuNewProject.Image, delegate { menuNewProject.PerformClick(); });
            buttonNewJob = new ToolStripButton(null, menuNewJob.Image, delegate { menuNewJob.PerformClick(); });
            buttonSave = new ToolStripButton(null, null, delegate { menuSave.PerformClick(); });
            buttonRun = new ToolStripButton(null, menuRun.Image, delegate { menuRun.PerformClick(); });
            buttonBrowse = new ToolStripButton(null, menuBrowse.Image, delegate { menuBrowse.PerformClick(); });
            toolStrip = new ToolStrip();
            toolStrip.Items.AddRange(new ToolStripItem[] { buttonNewProject, buttonNewJob, buttonSave, new ToolStripSeparator(), buttonRun, buttonBrowse });
            foreach (ToolStripItem button in toolStrip.Items)
                button.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;

            // Docked controls are laid out from the last added back to the first. The menu strip
            // therefore takes the top edge, the tool strip sits below it and the filled tab
            // control gets the rest; another order makes them overlap.
            Controls.Add(tabControl);
            Controls.Add(toolStrip);
            Controls.Add(menuStrip);
            MainMenuStrip = menuStrip;
        }

        protected override void TuneForm()
        {
            ClientSize = new System.Drawing.Size(900, 640);
            StartPosition = FormStartPosition.CenterScreen;
        }

        protected override void InitEventHandlers()
        {
            // Selecting comes before the change and can be cancelled, so the leaving page is asked
            // there; Selected comes after, once the new tab is the selected one.
            tabControl.Selecting += OnPageSelecting;
            tabControl.Selected += delegate { ActivatePage(); };
        }

        public override void Translate()
        {
            Text = StandardDialogTitle;
            tabControl.TabPages[0].Text = Translator.GetString(GetType(), "PageProjects");
            tabControl.TabPages[1].Text = Translator.GetString(GetType(), "PageJobs");
            tabControl.TabPages[2].Text = Translator.GetString(GetType(), "PageSchedule");
            menuFile.Text = Translator.GetString(GetType(), "MenuFile");
            menuNewProject.Text = buttonNewProject.Text = Translator.GetString(GetType(), "MenuNewProject");
            menuNewJob.Text = buttonNewJob.Text = Translator.GetString(GetType(), "MenuNewJob");
            menuSave.Text = buttonSave.Text = Translator.GetString(GetType(), "MenuSave");
            menuExit.Text = Translator.GetString(GetType(), "MenuExit");
            menuActions.Text = Translator.GetString(GetType(), "MenuActions");
            menuRun.Text = buttonRun.Text = Translator.GetString(GetType(), "MenuRun");
            menuBrowse.Text = buttonBrowse.Text = Translator.GetString(GetType(), "MenuBrowse");
            menuTools.Text = Translator.GetString(GetType(), "MenuTools");
            menuReports.Text = Translator.GetString(GetType(), "MenuReports");
            menuPreferences.Text = Translator.GetString(GetType(), "MenuPreferences");
            menuHelp.Text = Translator.GetString(GetType(), "MenuHelp");
            menuSupport.Text = Translator.GetString(GetType(), "MenuSupport");
            menuAbout.Text = Translator.GetString(GetType(), "MenuAbout");
        }

        /// <summary>
        /// Builds a new array on each read, always in the order projects, jobs, schedule. OnLoad,
        /// OnClosing and OnClosed walk the pages in this order.
        /// </summary>
        private MainTabPage[] Pages
        {
            get { return new MainTabPage[] { projectControl, jobControl, scheduleControl }; }
        }
        #endregion

        #region Properties
        public bool FreewareEdition
        {
            get { return freewareEdition; }
            set { freewareEdition = value; }
        }

        /// <summary>
        /// The desktop edition browses this computer only.
        /// </summary>
        public bool DesktopEdition
        {
            get { return desktopEdition; }
            set { desktopEdition = value; }
        }

        public string StandardDialogTitle
        {
            get { return Program.StandardDialogTitle(); }
        }
        #endregion

        #region Pages
        /// <summary>
        /// The base runs first, then each page's Initialize in Pages order, before the window
        /// appears; the first ActivatePage comes later, from OnShown.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            foreach (MainTabPage page in Pages)
                page.Initialize();
        }

        /// <summary>
        /// The first page becomes current once the window is on screen, so that its hint can show.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            ActivatePage();
        }

        private void OnPageSelecting(object sender, TabControlCancelEventArgs e)
        {
            // Reselecting the current page's tab asks nothing. Otherwise a false CanClose cancels
            // the selection: the old tab stays selected and neither OnDeactivating nor the hiding
            // of the hint happens.
            if (currentPage != null && e.TabPage != currentPage.Parent)
            {
                if (!currentPage.CanClose())
                {
                    e.Cancel = true;
                    return;
                }
                currentPage.OnDeactivating();
                // Its hint goes with the page (the tab control does not tell the page's controls that they are hidden).
                if (currentPage.Baloon != null)
                    currentPage.Baloon.Hide();
            }
        }

        /// <summary>
        /// Tells the page now shown that it is current; its hint shows the first time, once the page
        /// is drawn (a tab's page is shown after the tab control tells that it is selected).
        /// </summary>
        private void ActivatePage()
        {
            MainTabPage page = (MainTabPage)tabControl.SelectedTab.Controls[0];
            // Both OnShown and Selected can reach here for the same page, and the early return
            // keeps OnActivated from running twice for it.
            if (page == currentPage)
                return;
            // Tag marks a page that has been current before. It starts unset, so the first
            // activation sees first as true, and every later one finds the stored true.
            bool first = !true.Equals(page.Tag);
            currentPage = page;
            page.Tag = true;
            page.OnActivated();
            // The hint shows only on the first activation, and only when tips are on or there are
            // no user settings to say otherwise.
            if (first && page.Baloon != null && (InvApplication.UserSettings == null || InvApplication.UserSettings.ShowTips))
                BeginInvoke(new MethodInvoker(page.Baloon.Show));
        }

        private void ShowPage(MainTabPage page)
        {
            tabControl.SelectedTab = (TabPage)page.Parent;
        }

        /// <summary>
        /// Pages are asked in order, and the first refusal cancels the close at once; later pages
        /// are not asked and the base handler does not run.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            foreach (MainTabPage page in Pages)
            {
                if (!page.CanClose())
                {
                    e.Cancel = true;
                    return;
                }
            }
            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            // Each page is told after the window has closed, in Pages order, before the base
            // handler runs.
            foreach (MainTabPage page in Pages)
                page.OnClosed();
            base.OnClosed(e);
        }

        /// <summary>
        /// Marks both the job list and the schedule for reloading, whereas UpdateSchedule marks
        /// only the schedule.
        /// </summary>
        public void UpdateJobs()
        {
            jobControl.InvalidateJobs();
            scheduleControl.InvalidateSchedule();
        }

        public void UpdateSchedule()
        {
            scheduleControl.InvalidateSchedule();
        }

        public void UpdateCurrentVmSettings()
        {
            projectControl.UpdateCurrentVmSettings();
        }

        /// <summary>
        /// The project page is shown before it is told which machine to show; the same order holds
        /// in the three methods below.
        /// </summary>
        public void ShowVirtualMachineSettings(VirtualMachineId machine)
        {
            ShowPage(projectControl);
            projectControl.ShowVirtualMachineSettings(machine);
        }

        public void ShowRepositorySettings(RepositoryId repository)
        {
            ShowPage(projectControl);
            projectControl.ShowRepositorySettings(repository);
        }

        public void ShowJobSettings(IJob job)
        {
            ShowPage(jobControl);
            jobControl.ShowJobSettings(job);
        }

        public void AddJob(DateTime startDateTime)
        {
            ShowPage(jobControl);
            jobControl.AddJob(startDateTime);
        }
        #endregion

        #region Commands
        /// <summary>
        /// The dialog is initialized, then shown modally and owned by this window, and the using
        /// block disposes it once it closes; the other commands below follow the same pattern.
        /// </summary>
        private void OnReports(object sender, EventArgs e)
        {
            using (SelectReportForm form = new SelectReportForm())
            {
                form.Initialize();
                form.ShowDialog(this);
            }
        }

        private void OnPreferences(object sender, EventArgs e)
        {
            using (PreferencesForm form = new PreferencesForm())
            {
                form.Initialize();
                form.ShowDialog(this);
            }
        }

        private void OnSupport(object sender, EventArgs e)
        {
            using (SupportForm form = new SupportForm())
            {
                form.Initialize();
                form.ShowDialog(this);
            }
        }

        private void OnAbout(object sender, EventArgs e)
        {
            using (AboutForm form = new AboutForm())
            {
                form.Initialize();
                form.ShowDialog(this);
            }
        }
        #endregion

        #region Errors
        /// <summary>
        /// Logs an error of a server call and tells the user what went wrong.
        /// </summary>
        public void HandleStandardException(Exception exception)
        {
            // The exception is logged before the message box appears, since the box waits for the
            // user.
            Log.Error(exception);
            ShowExceptionNotification(GetErrorText(exception));
        }

        /// <summary>
        /// Shows an error text; callable from any thread.
        /// </summary>
        public void ShowExceptionNotification(string text)
        {
            // From another thread, Invoke runs this method again on the window's thread, and the
            // caller waits until the box is dismissed.
            if (InvokeRequired)
            {
                Invoke(new Action<string>(ShowExceptionNotification), text);
                return;
            }
            InvMessageBox.ShowError(this, text, StandardDialogTitle);
        }

        private static string GetErrorText(Exception exception)
        {
            // The order of tests matters. RemotingServerException derives from InvException, so it
            // must be matched here, where every unreachable-server error shares one text, before
            // the InvException test would show its own message.
            if (exception is SocketException || exception is RemotingException || exception is RemotingServerException)
                return Translator.GetString("Error_ServerUnavailable");
            // The key is the prefix plus the error code's string form, so each code needs its own
            // translated entry.
            if (exception is GalacticaLicenseException)
                return Translator.GetString("LicenseErrorCode_" + ((GalacticaLicenseException)exception).ErrorCode);
            if (exception is GalacticaActivationException)
                return Translator.GetString("ActivationErrorCode_" + ((GalacticaActivationException)exception).ErrorCode);
            if (exception is GalacticaFunctionalException)
                return Translator.GetString("FunctionalErrorCode_" + ((GalacticaFunctionalException)exception).ErrorCode);
            if (exception is GalacticaDesktopEditionException)
                return Translator.GetString("DesktopEditionErrorCode_" + ((GalacticaDesktopEditionException)exception).ErrorCode);
            // Reached only by InvException types not matched above, and their message is shown as
            // it is.
            if (exception is InvException)
                return exception.Message;
            // For any other exception, its message is placed into the Error_Server format text.
            return string.Format(Translator.GetString("Error_Server"), exception.Message);
        }
        #endregion
    }
}
