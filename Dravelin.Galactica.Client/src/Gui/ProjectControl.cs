/*
 * Shows a browser tab with a tree of projects on the left. Under each project sit virtual machines
 * and repositories, and the machines of a repository are loaded when it is expanded. Activating a
 * tree node sets currentProject, fills the matching list views and switches the right-hand tab
 * control between an empty page, a project settings page and a machine page. Adding, removing,
 * renaming, refreshing, setting credentials and running optimization all go through the server
 * object from RemotingHelper, and each of these operations ends by updating the tree. Unsaved
 * project settings are offered for saving before another node is activated, except while
 * skipSaving is set during a removal.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Management;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Text;
using System.IO;
using System.Runtime.Remoting;

using Dravelin.Shared.Utils;
using Dravelin.Shared.Forms;
using Dravelin.Shared.Forms.Tips;
using Dravelin.Galactica.Client;
using Dravelin.Galactica.Client.Gui.Dialogs;
using Dravelin.Galactica.Client.Gui.Components;
using Dravelin.Galactica.Server.Common;
using Dravelin.Galactica.Client.Objects.Net;
using Dravelin.Galactica.Client.Helpers;
using Dravelin.Galactica.Client.Objects.TaskManagement;
using Dravelin.Galactica.Server;
using Dravelin.Galactica.Server.Licensing;
using Dravelin.Galactica.Server.Tools.Protocol;
using Dravelin.Galactica.Server.Tools.Commands;
using Infragistics.Win;
using Infragistics.Win.UltraWinTree;
using Infragistics.Win.UltraWinEditors;

namespace Dravelin.Galactica.Client.Gui
{
    /// <summary>
    /// A tab page which shows project and optimization settings.
    /// </summary>
    public class ProjectControl : MainTabPage
    {
        #region Member variables

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Splits the tree column on the left from the information column on the right; TuneControl
        /// adjusts its minimum sizes and splitter distance at run time.
        /// </summary>
        private InvSplitContainer splitContainerMain;
        /// <summary>
        /// Tree whose nodes carry a Project, Repository or VirtualMachine in Tag. Repository nodes
        /// sit under a project, and machine nodes sit under a project or under a repository.
        /// </summary>
        private ProfilesTreeView projectTreeView;
        private InvPanel panelProfileButtons;
        private InvButton buttonAddProject;
        private InvButton buttonBrowseMachine;
        private InvButton buttonRemoveProject;
        private InvTitle titleProjects;
        private InvTitle titleInformation;
        /// <summary>
        /// Context menu attached to the tree; the menu items share their click handlers with the
        /// toolbar buttons, so both paths behave the same.
        /// </summary>
        private ContextMenuStrip projectContextMenu;
        private ToolStripMenuItem projectRunOptimizationMenuItem;
        private ToolStripMenuItem projectChangeCredentialsMenuItem;
        private ToolStripMenuItem projectRemoveMenuItem;
        private ToolStripMenuItem projectRenameMenuItem;
        /// <summary>
        /// Project that owns the node last activated in the tree: the project node itself, or the
        /// parent or grandparent project of a repository or machine node. It is null after the
        /// active node is cleared, and SaveCurrentProjectSettings and UpdateCurrentVmSettings read
        /// it.
        /// </summary>
        private Project currentProject;
        /// <summary>
        /// Hosts the three content pages; OnProjectTreeViewAfterActivate chooses the page, and
        /// OnMainTabControlSelectedTabChanged shows or hides the list views to match.
        /// </summary>
        private InvTabControl mainTabControl;
        private Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage ultraTabSharedControlsPage1;
        /// <summary>
        /// Page selected when no node is active or when a repository node is active.
        /// </summary>
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl emptyTab;
        /// <summary>
        /// Page holding the project optimization settings list and the toggle-all check box.
        /// </summary>
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl projectTab;
        /// <summary>
        /// Page holding the machine properties list above the optimization statistics list.
        /// </summary>
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl vmTab;
        /// <summary>
        /// Checks or unchecks every item in the project settings list at once through
        /// OnToggleAllCheckBoxChecked.
        /// </summary>
        private InvCheckBox toggleAllCheckBox;
        /// <summary>
        /// The single open network browser window, or null when none is open. OnNetBrowserClosed
        /// resets it so that the next StartVirtualMachineSearch builds a new one.
        /// </summary>
        private NetBrowseForm netBrowser;
        private InvPanel invPanel1;
        /// <summary>
        /// Editable project settings. DataChanged on this list decides whether
        /// SaveCurrentProjectSettings has anything to save.
        /// </summary>
        private ListViewProperties listViewProfileSettings;
        private InvSplitContainer invSplitContainer1;
        /// <summary>
        /// Read-only properties of the active machine, loaded together with
        /// optimizationStatisticsListView.
        /// </summary>
        private ListViewVMProperties listViewVMProperties;
        /// <summary>
        /// Statistics of the last optimization of the active machine.
        /// </summary>
        private StatisticsListView optimizationStatisticsListView;
        private InvTitle titleStatistics;
        private InvButton buttonRefresh;
        private ToolStripMenuItem projectRefreshMenuItem;
        private ToolStripMenuItem projectAddMenuItem;
        private ToolStripMenuItem projectBrowseMachineMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripSeparator toolStripSeparator2;
        /// <summary>
        /// True only while RemoveSelectedItems runs, so that activation changes caused by removing
        /// nodes do not trigger the save prompt in OnProjectTreeViewBeforeActivate.
        /// </summary>
        private bool skipSaving;
        #endregion

        #region Construction and finalization

        /// <summary>
        /// Releases the resources used by the ProjectControl.
        /// </summary>
        /// <param name="disposing">Let us know whether the object are disposing or not.</param>
        protected override void Dispose(bool disposing)
        {
            // CLEAN UP code placed by the designer
            if (disposing && (components != null))
            {
                // The container also owns the context menu, because that menu was constructed with
                // this.components, so it is disposed here as well.
                components.Dispose();
            }
            // The base class releases the control itself and its child controls.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initializes the whole form control.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.UltraWinTree.UltraTreeColumnSet ultraTreeColumnSet1 = new Infragistics.Win.UltraWinTree.UltraTreeColumnSet();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Dravelin.Galactica.Client.Gui.ProjectControl));
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab1 = new Infragistics.Win.UltraWinTabControl.UltraTab(true);
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab2 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab3 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            this.emptyTab = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.projectTab = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.invPanel1 = new Dravelin.Shared.Forms.InvPanel();
            this.listViewProfileSettings = new Dravelin.Galactica.Client.Gui.Components.ListViewProperties();
            this.toggleAllCheckBox = new Dravelin.Shared.Forms.InvCheckBox();
            this.vmTab = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.invSplitContainer1 = new Dravelin.Shared.Forms.InvSplitContainer();
            this.listViewVMProperties = new Dravelin.Galactica.Client.Gui.Components.ListViewVMProperties();
            this.optimizationStatisticsListView = new Dravelin.Galactica.Client.Gui.Components.StatisticsListView();
            this.titleStatistics = new Dravelin.Shared.Forms.InvTitle();
            this.splitContainerMain = new Dravelin.Shared.Forms.InvSplitContainer();
            this.projectTreeView = new Dravelin.Galactica.Client.Gui.Components.ProfilesTreeView();
            this.projectContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.projectRunOptimizationMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.projectAddMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.projectRemoveMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.projectBrowseMachineMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.projectChangeCredentialsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.projectRenameMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.projectRefreshMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panelProfileButtons = new Dravelin.Shared.Forms.InvPanel();
            this.buttonRefresh = new Dravelin.Shared.Forms.InvButton();
            this.buttonAddProject = new Dravelin.Shared.Forms.InvButton();
            this.buttonBrowseMachine = new Dravelin.Shared.Forms.InvButton();
            this.buttonRemoveProject = new Dravelin.Shared.Forms.InvButton();
            this.titleProjects = new Dravelin.Shared.Forms.InvTitle();
            this.mainTabControl = new Dravelin.Shared.Forms.InvTabControl();
            this.ultraTabSharedControlsPage1 = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
            this.titleInformation = new Dravelin.Shared.Forms.InvTitle();
            this.projectTab.SuspendLayout();
            this.invPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.listViewProfileSettings)).BeginInit();
            this.vmTab.SuspendLayout();
            this.invSplitContainer1.Panel1.SuspendLayout();
            this.invSplitContainer1.Panel2.SuspendLayout();
            this.invSplitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.listViewVMProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.optimizationStatisticsListView)).BeginInit();
            this.splitContainerMain.Panel1.SuspendLayout();
            this.splitContainerMain.Panel2.SuspendLayout();
            this.splitContainerMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.projectTreeView)).BeginInit();
            this.projectContextMenu.SuspendLayout();
            this.panelProfileButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mainTabControl)).BeginInit();
            this.mainTabControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // emptyTab
            // 
            this.emptyTab.Location = new System.Drawing.Point(0, 0);
            this.emptyTab.Name = "emptyTab";
            this.emptyTab.Size = new System.Drawing.Size(427, 431);
            // 
            // projectTab
            // 
            this.projectTab.Controls.Add(this.invPanel1);
            this.projectTab.Controls.Add(this.toggleAllCheckBox);
            this.projectTab.Location = new System.Drawing.Point(-10000, -10000);
            this.projectTab.Name = "projectTab";
            this.projectTab.Size = new System.Drawing.Size(427, 431);
            // 
            // invPanel1
            // 
            this.invPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.invPanel1.Controls.Add(this.listViewProfileSettings);
            this.invPanel1.Location = new System.Drawing.Point(0, 30);
            this.invPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.invPanel1.Name = "invPanel1";
            this.invPanel1.Size = new System.Drawing.Size(427, 401);
            this.invPanel1.TabIndex = 12;
            // 
            // listViewProfileSettings
            // 
            this.listViewProfileSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewProfileSettings.Location = new System.Drawing.Point(0, 0);
            this.listViewProfileSettings.Name = "listViewProfileSettings";
            this.listViewProfileSettings.Size = new System.Drawing.Size(427, 401);
            this.listViewProfileSettings.TabIndex = 3;
            this.listViewProfileSettings.View = Infragistics.Win.UltraWinListView.UltraListViewStyle.Details;
            this.listViewProfileSettings.ViewSettingsDetails.CheckBoxStyle = Infragistics.Win.UltraWinListView.CheckBoxStyle.CheckBox;
            // 
            // toggleAllCheckBox
            // 
            this.toggleAllCheckBox.Location = new System.Drawing.Point(4, 7);
            this.toggleAllCheckBox.Name = "toggleAllCheckBox";
            this.toggleAllCheckBox.Size = new System.Drawing.Size(204, 20);
            this.toggleAllCheckBox.TabIndex = 2;
            this.toggleAllCheckBox.Text = "invCheckBox1";
            // 
            // vmTab
            // 
            this.vmTab.Controls.Add(this.invSplitContainer1);
            this.vmTab.Location = new System.Drawing.Point(-10000, -10000);
            this.vmTab.Name = "vmTab";
            this.vmTab.Size = new System.Drawing.Size(427, 431);
            // 
            // invSplitContainer1
            // 
            this.invSplitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.invSplitContainer1.Location = new System.Drawing.Point(0, 0);
            this.invSplitContainer1.Name = "invSplitContainer1";
            this.invSplitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // invSplitContainer1.Panel1
            // 
            this.invSplitContainer1.Panel1.Controls.Add(this.listViewVMProperties);
            this.invSplitContainer1.Panel1MinSize = 100;
            // 
            // invSplitContainer1.Panel2
            // 
            this.invSplitContainer1.Panel2.Controls.Add(this.optimizationStatisticsListView);
            this.invSplitContainer1.Panel2.Controls.Add(this.titleStatistics);
            this.invSplitContainer1.Panel2MinSize = 100;
            this.invSplitContainer1.Size = new System.Drawing.Size(427, 431);
            this.invSplitContainer1.SplitterDistance = 247;
            this.invSplitContainer1.TabIndex = 0;
            this.invSplitContainer1.TabStop = false;
            // 
            // listViewVMProperties
            // 
            this.listViewVMProperties.BorderStyle = Infragistics.Win.UIElementBorderStyle.InsetSoft;
            this.listViewVMProperties.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewVMProperties.ItemSettings.AllowEdit = Infragistics.Win.DefaultableBoolean.False;
            this.listViewVMProperties.Location = new System.Drawing.Point(0, 0);
            this.listViewVMProperties.Name = "listViewVMProperties";
            this.listViewVMProperties.Size = new System.Drawing.Size(427, 247);
            this.listViewVMProperties.SupportThemes = false;
            this.listViewVMProperties.TabIndex = 4;
            this.listViewVMProperties.Text = "listViewVMProperties1";
            this.listViewVMProperties.View = Infragistics.Win.UltraWinListView.UltraListViewStyle.Details;
            // 
            // optimizationStatisticsListView
            // 
            this.optimizationStatisticsListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.optimizationStatisticsListView.Location = new System.Drawing.Point(0, 22);
            this.optimizationStatisticsListView.Name = "optimizationStatisticsListView";
            this.optimizationStatisticsListView.ShowGroups = false;
            this.optimizationStatisticsListView.Size = new System.Drawing.Size(427, 158);
            this.optimizationStatisticsListView.TabIndex = 6;
            this.optimizationStatisticsListView.Text = "statisticsListView1";
            this.optimizationStatisticsListView.View = Infragistics.Win.UltraWinListView.UltraListViewStyle.Details;
            // 
            // titleStatistics
            // 
            this.titleStatistics.Location = new System.Drawing.Point(0, 0);
            this.titleStatistics.Name = "titleStatistics";
            this.titleStatistics.Size = new System.Drawing.Size(427, 22);
            this.titleStatistics.TabIndex = 11;
            this.titleStatistics.Text = "titleStatistics";
            // 
            // splitContainerMain
            // 
            this.splitContainerMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerMain.Location = new System.Drawing.Point(0, 0);
            this.splitContainerMain.Name = "splitContainerMain";
            // 
            // splitContainerMain.Panel1
            // 
            this.splitContainerMain.Panel1.Controls.Add(this.projectTreeView);
            this.splitContainerMain.Panel1.Controls.Add(this.panelProfileButtons);
            this.splitContainerMain.Panel1.Controls.Add(this.titleProjects);
            this.splitContainerMain.Panel1MinSize = 170;
            // 
            // splitContainerMain.Panel2
            // 
            this.splitContainerMain.Panel2.Controls.Add(this.mainTabControl);
            this.splitContainerMain.Panel2.Controls.Add(this.titleInformation);
            this.splitContainerMain.Size = new System.Drawing.Size(656, 453);
            this.splitContainerMain.SplitterDistance = 225;
            this.splitContainerMain.TabIndex = 2;
            // 
            // projectTreeView
            // 
            this.projectTreeView.AllowDrop = true;
            this.projectTreeView.ColumnSettings.RootColumnSet = ultraTreeColumnSet1;
            this.projectTreeView.ContextMenuStrip = this.projectContextMenu;
            this.projectTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.projectTreeView.HideSelection = false;
            this.projectTreeView.Location = new System.Drawing.Point(0, 52);
            this.projectTreeView.Name = "projectTreeView";
            this.projectTreeView.Size = new System.Drawing.Size(225, 401);
            this.projectTreeView.TabIndex = 1;
            // 
            // contextMenuStrip1
            // 
            this.projectContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.projectRunOptimizationMenuItem,
            this.toolStripSeparator1,
            this.projectAddMenuItem,
            this.projectRemoveMenuItem,
            this.projectBrowseMachineMenuItem,
            this.toolStripSeparator2,
            this.projectChangeCredentialsMenuItem,
            this.projectRenameMenuItem,
            this.projectRefreshMenuItem});
            this.projectContextMenu.Name = "contextMenuStrip1";
            this.projectContextMenu.Size = new System.Drawing.Size(248, 170);
            // 
            // projectRunOptimizationMenuItem
            // 
            this.projectRunOptimizationMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("projectRunOptimizationMenuItem.Image")));
            this.projectRunOptimizationMenuItem.Name = "projectRunOptimizationMenuItem";
            this.projectRunOptimizationMenuItem.Size = new System.Drawing.Size(247, 22);
            this.projectRunOptimizationMenuItem.Text = "projectRunOptimizationMenuItem";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(244, 6);
            // 
            // projectAddMenuItem
            // 
            this.projectAddMenuItem.Image = global::Dravelin.Galactica.Client.Properties.Resources.AddProfile;
            this.projectAddMenuItem.Name = "projectAddMenuItem";
            this.projectAddMenuItem.Size = new System.Drawing.Size(247, 22);
            this.projectAddMenuItem.Text = "projectAddMenuItem";
            // 
            // projectRemoveMenuItem
            // 
            this.projectRemoveMenuItem.Image = global::Dravelin.Galactica.Client.Properties.Resources.delete_2;
            this.projectRemoveMenuItem.Name = "projectRemoveMenuItem";
            this.projectRemoveMenuItem.Size = new System.Drawing.Size(247, 22);
            this.projectRemoveMenuItem.Text = "projectRemoveMenuItem";
            // 
            // projectBrowseMachineMenuItem
            // 
            this.projectBrowseMachineMenuItem.Image = global::Dravelin.Galactica.Client.Properties.Resources.toolbutton_browse;
            this.projectBrowseMachineMenuItem.Name = "projectBrowseMachineMenuItem";
            this.projectBrowseMachineMenuItem.Size = new System.Drawing.Size(247, 22);
            this.projectBrowseMachineMenuItem.Text = "projectBrowseMachineMenuItem";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(244, 6);
            // 
            // projectChangeCredentialsMenuItem
            // 
            this.projectChangeCredentialsMenuItem.Checked = true;
            this.projectChangeCredentialsMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.projectChangeCredentialsMenuItem.Image = global::Dravelin.Galactica.Client.Properties.Resources.credentials;
            this.projectChangeCredentialsMenuItem.Name = "projectChangeCredentialsMenuItem";
            this.projectChangeCredentialsMenuItem.Size = new System.Drawing.Size(247, 22);
            this.projectChangeCredentialsMenuItem.Text = "projectChangeCredentialsMenuItem";
            // 
            // projectRenameMenuItem
            // 
            this.projectRenameMenuItem.Image = global::Dravelin.Galactica.Client.Properties.Resources.prop_rename;
            this.projectRenameMenuItem.Name = "projectRenameMenuItem";
            this.projectRenameMenuItem.Size = new System.Drawing.Size(247, 22);
            this.projectRenameMenuItem.Text = "projectRenameMenuItem";
            // 
            // projectRefreshMenuItem
            // 
            this.projectRefreshMenuItem.Image = global::Dravelin.Galactica.Client.Properties.Resources.toolbutton_refresh;
            this.projectRefreshMenuItem.Name = "projectRefreshMenuItem";
            this.projectRefreshMenuItem.Size = new System.Drawing.Size(247, 22);
            this.projectRefreshMenuItem.Text = "projectRefreshMenuItem";
            // 
            // panelProfileButtons
            // 
            this.panelProfileButtons.Controls.Add(this.buttonRefresh);
            this.panelProfileButtons.Controls.Add(this.buttonAddProject);
            this.panelProfileButtons.Controls.Add(this.buttonBrowseMachine);
            this.panelProfileButtons.Controls.Add(this.buttonRemoveProject);
            this.panelProfileButtons.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelProfileButtons.Location = new System.Drawing.Point(0, 22);
            this.panelProfileButtons.Name = "panelProfileButtons";
            this.panelProfileButtons.Size = new System.Drawing.Size(225, 30);
            this.panelProfileButtons.TabIndex = 0;
            this.panelProfileButtons.TabStop = true;
            // 
            // buttonRefresh
            // 
            appearance1.BackColor = System.Drawing.Color.Transparent;
            appearance1.BorderColor = System.Drawing.Color.Transparent;
            appearance1.BorderColor3DBase = System.Drawing.Color.White;
            appearance1.Image = global::Dravelin.Galactica.Client.Properties.Resources.toolbutton_refresh;
            appearance1.ImageBackgroundStyle = Infragistics.Win.ImageBackgroundStyle.Centered;
            appearance1.ImageHAlign = Infragistics.Win.HAlign.Center;
            appearance1.ImageVAlign = Infragistics.Win.VAlign.Middle;
            this.buttonRefresh.Appearance = appearance1;
            this.buttonRefresh.BackColor = System.Drawing.Color.Transparent;
            this.buttonRefresh.ButtonStyle = Infragistics.Win.UIElementButtonStyle.FlatBorderless;
            this.buttonRefresh.Enabled = false;
            appearance2.BackColor = System.Drawing.Color.Transparent;
            appearance2.BorderColor = System.Drawing.Color.Transparent;
            appearance2.BorderColor3DBase = System.Drawing.Color.Transparent;
            this.buttonRefresh.HotTrackAppearance = appearance2;
            this.buttonRefresh.Location = new System.Drawing.Point(96, 3);
            this.buttonRefresh.Margin = new System.Windows.Forms.Padding(0);
            this.buttonRefresh.Name = "buttonRefresh";
            appearance3.BorderColor = System.Drawing.Color.Transparent;
            appearance3.BorderColor3DBase = System.Drawing.Color.Transparent;
            appearance3.ImageBackgroundStyle = Infragistics.Win.ImageBackgroundStyle.Centered;
            appearance3.ImageHAlign = Infragistics.Win.HAlign.Center;
            appearance3.ImageVAlign = Infragistics.Win.VAlign.Middle;
            this.buttonRefresh.PressedAppearance = appearance3;
            this.buttonRefresh.ShowFocusRect = false;
            this.buttonRefresh.ShowOutline = false;
            this.buttonRefresh.Size = new System.Drawing.Size(26, 26);
            this.buttonRefresh.TabIndex = 3;
            // 
            // buttonAddProject
            // 
            appearance4.BorderColor = System.Drawing.Color.Transparent;
            appearance4.BorderColor3DBase = System.Drawing.Color.Transparent;
            appearance4.Image = global::Dravelin.Galactica.Client.Properties.Resources.AddProfile;
            appearance4.ImageHAlign = Infragistics.Win.HAlign.Center;
            appearance4.ImageVAlign = Infragistics.Win.VAlign.Middle;
            this.buttonAddProject.Appearance = appearance4;
            this.buttonAddProject.ButtonStyle = Infragistics.Win.UIElementButtonStyle.FlatBorderless;
            this.buttonAddProject.ImageSize = new System.Drawing.Size(12, 12);
            this.buttonAddProject.Location = new System.Drawing.Point(0, 3);
            this.buttonAddProject.Margin = new System.Windows.Forms.Padding(0);
            this.buttonAddProject.Name = "buttonAddProject";
            this.buttonAddProject.ShowFocusRect = false;
            this.buttonAddProject.ShowOutline = false;
            this.buttonAddProject.Size = new System.Drawing.Size(26, 26);
            this.buttonAddProject.TabIndex = 0;
            // 
            // buttonBrowseMachine
            // 
            appearance5.BackColor = System.Drawing.Color.Transparent;
            appearance5.BorderColor = System.Drawing.Color.Transparent;
            appearance5.BorderColor3DBase = System.Drawing.Color.White;
            appearance5.Image = global::Dravelin.Galactica.Client.Properties.Resources.toolbutton_browse;
            appearance5.ImageBackgroundStyle = Infragistics.Win.ImageBackgroundStyle.Centered;
            appearance5.ImageHAlign = Infragistics.Win.HAlign.Center;
            appearance5.ImageVAlign = Infragistics.Win.VAlign.Middle;
            this.buttonBrowseMachine.Appearance = appearance5;
            this.buttonBrowseMachine.BackColor = System.Drawing.Color.Transparent;
            this.buttonBrowseMachine.ButtonStyle = Infragistics.Win.UIElementButtonStyle.FlatBorderless;
            appearance6.BackColor = System.Drawing.Color.Transparent;
            appearance6.BorderColor = System.Drawing.Color.Transparent;
            appearance6.BorderColor3DBase = System.Drawing.Color.Transparent;
            this.buttonBrowseMachine.HotTrackAppearance = appearance6;
            this.buttonBrowseMachine.Location = new System.Drawing.Point(64, 3);
            this.buttonBrowseMachine.Margin = new System.Windows.Forms.Padding(0);
            this.buttonBrowseMachine.Name = "buttonBrowseMachine";
            appearance7.BorderColor = System.Drawing.Color.Transparent;
            appearance7.BorderColor3DBase = System.Drawing.Color.Transparent;
            appearance7.ImageBackgroundStyle = Infragistics.Win.ImageBackgroundStyle.Centered;
            appearance7.ImageHAlign = Infragistics.Win.HAlign.Center;
            appearance7.ImageVAlign = Infragistics.Win.VAlign.Middle;
            this.buttonBrowseMachine.PressedAppearance = appearance7;
            this.buttonBrowseMachine.ShowFocusRect = false;
            this.buttonBrowseMachine.ShowOutline = false;
            this.buttonBrowseMachine.Size = new System.Drawing.Size(26, 26);
            this.buttonBrowseMachine.TabIndex = 2;
            // 
            // buttonRemoveProject
            // 
            appearance8.BorderColor = System.Drawing.Color.Transparent;
            appearance8.BorderColor3DBase = System.Drawing.Color.Transparent;
            appearance8.Image = global::Dravelin.Galactica.Client.Properties.Resources.delete_2;
            appearance8.ImageHAlign = Infragistics.Win.HAlign.Center;
            appearance8.ImageVAlign = Infragistics.Win.VAlign.Middle;
            this.buttonRemoveProject.Appearance = appearance8;
            this.buttonRemoveProject.ButtonStyle = Infragistics.Win.UIElementButtonStyle.FlatBorderless;
            this.buttonRemoveProject.ImageSize = new System.Drawing.Size(12, 12);
            this.buttonRemoveProject.Location = new System.Drawing.Point(32, 3);
            this.buttonRemoveProject.Margin = new System.Windows.Forms.Padding(0);
            this.buttonRemoveProject.Name = "buttonRemoveProject";
            this.buttonRemoveProject.ShowFocusRect = false;
            this.buttonRemoveProject.ShowOutline = false;
            this.buttonRemoveProject.Size = new System.Drawing.Size(26, 26);
            this.buttonRemoveProject.TabIndex = 1;
            // 
            // titleProjects
            // 
            this.titleProjects.Location = new System.Drawing.Point(0, 0);
            this.titleProjects.Name = "titleProjects";
            this.titleProjects.Size = new System.Drawing.Size(225, 22);
            this.titleProjects.TabIndex = 0;
            this.titleProjects.Text = "titleProjects";
            // 
            // mainTabControl
            // 
            this.mainTabControl.Controls.Add(this.ultraTabSharedControlsPage1);
            this.mainTabControl.Controls.Add(this.emptyTab);
            this.mainTabControl.Controls.Add(this.projectTab);
            this.mainTabControl.Controls.Add(this.vmTab);
            this.mainTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainTabControl.Location = new System.Drawing.Point(0, 22);
            this.mainTabControl.Margin = new System.Windows.Forms.Padding(0);
            this.mainTabControl.Name = "mainTabControl";
            this.mainTabControl.SharedControlsPage = this.ultraTabSharedControlsPage1;
            this.mainTabControl.Size = new System.Drawing.Size(427, 431);
            this.mainTabControl.Style = Infragistics.Win.UltraWinTabControl.UltraTabControlStyle.VisualStudio2005;
            this.mainTabControl.TabIndex = 1;
            ultraTab1.TabPage = this.emptyTab;
            ultraTab1.Text = "tab1";
            ultraTab2.TabPage = this.projectTab;
            ultraTab2.Text = "tab2";
            ultraTab3.TabPage = this.vmTab;
            ultraTab3.Text = "tab3";
            this.mainTabControl.Tabs.AddRange(new Infragistics.Win.UltraWinTabControl.UltraTab[] {
            ultraTab1,
            ultraTab2,
            ultraTab3});
            // 
            // ultraTabSharedControlsPage1
            // 
            this.ultraTabSharedControlsPage1.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabSharedControlsPage1.Name = "ultraTabSharedControlsPage1";
            this.ultraTabSharedControlsPage1.Size = new System.Drawing.Size(427, 431);
            // 
            // titleInformation
            // 
            this.titleInformation.Location = new System.Drawing.Point(0, 0);
            this.titleInformation.Name = "titleInformation";
            this.titleInformation.Size = new System.Drawing.Size(427, 22);
            this.titleInformation.TabIndex = 0;
            this.titleInformation.Text = "titleInformation";
            // 
            // ProjectControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainerMain);
            this.Name = "ProjectControl";
            this.Size = new System.Drawing.Size(656, 453);
            this.projectTab.ResumeLayout(false);
            this.invPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.listViewProfileSettings)).EndInit();
            this.vmTab.ResumeLayout(false);
            this.invSplitContainer1.Panel1.ResumeLayout(false);
            this.invSplitContainer1.Panel2.ResumeLayout(false);
            this.invSplitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.listViewVMProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.optimizationStatisticsListView)).EndInit();
            this.splitContainerMain.Panel1.ResumeLayout(false);
            this.splitContainerMain.Panel2.ResumeLayout(false);
            this.splitContainerMain.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.projectTreeView)).EndInit();
            this.projectContextMenu.ResumeLayout(false);
            this.panelProfileButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.mainTabControl)).EndInit();
            this.mainTabControl.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectControl"/> class.
        /// </summary>
        public ProjectControl()
        {
            // Only builds the controls. Loading the tree and wiring the events happen later in the
            // InitChildControls and InitEventHandlers overrides.
            InitializeComponent();
        }

        /// <summary>
        /// Called once just after the control is added to the parent form and its settings have been loaded.
        /// </summary>
        protected override void InitChildControls()
        {
            // All three list views start hidden; OnMainTabControlSelectedTabChanged shows those
            // that belong to the selected page.
            listViewProfileSettings.Hide();
            listViewVMProperties.Hide();
            optimizationStatisticsListView.Hide();
            // Replaces the tree's node collection with the loaded one, so this must run before the
            // loop below that subscribes to the nodes.
            LoadProjectTree();
            // Only the top-level project nodes present at load time are subscribed here; nodes
            // added later through AddNode, AddMachine or AddRepository are not touched by this
            // loop.
            foreach (Infragistics.Win.UltraWinTree.UltraTreeNode node in projectTreeView.Nodes)
            {
                node.SubObjectPropChanged +=
                    new Infragistics.Shared.SubObjectPropChangeEventHandler(projectTreeView.OnNodeChanged);
            }
            // The lists are initialized after the tree is loaded but before any node can be
            // activated, which would call their Load methods.
            listViewProfileSettings.InitList();
            listViewVMProperties.InitList();
            optimizationStatisticsListView.InitList();
            // No node is active yet, so the information area starts on the blank page.
            mainTabControl.SelectedTab = emptyTab.Tab;
            // With no active node, the browse, rename, refresh, run and credentials commands
            // become disabled, and remove depends on the current selection.
            UpdateControls();
        }

        /// <summary>
        /// Translates text for the control. 
        /// </summary>
        public override void Translate()
        {
            // Titles use keys scoped to this type; the tooltips below use global keys without a
            // type.
            titleProjects.Text = Translator.GetString(GetType(), "TitleProjects");
            titleInformation.Text = Translator.GetString(GetType(), "TitleInformation");
            titleStatistics.Text = Translator.GetString(GetType(), "TitleStatistics");

            // Context menu captions replace the designer's placeholder texts, which are just the
            // item names.
            projectRunOptimizationMenuItem.Text = Translator.GetString(GetType(), "ContextRunOptimization");
            projectAddMenuItem.Text = Translator.GetString(GetType(), "ContextAdd");
            projectRemoveMenuItem.Text = Translator.GetString(GetType(), "ContextRemove");
            projectBrowseMachineMenuItem.Text = Translator.GetString(GetType(), "ContextBrowseMachine");
            projectChangeCredentialsMenuItem.Text = Translator.GetString(GetType(), "ContextChangeCredentials");
            projectRenameMenuItem.Text = Translator.GetString(GetType(), "ContextRename");
            projectRefreshMenuItem.Text = Translator.GetString(GetType(), "ContextRefresh");

            toggleAllCheckBox.Text = Translator.GetString(GetType(), "ToggleAll");

            // Each toolbar button gets a tooltip built from a translated string.
            ToolTipManager.SetToolTip(buttonAddProject,
                new InvToolTipInfo(Translator.GetString("ToolTip_AddProject")));
            ToolTipManager.SetToolTip(buttonRemoveProject,
                new InvToolTipInfo(Translator.GetString("ToolTip_RemoveProjectBrowserItem")));
            ToolTipManager.SetToolTip(buttonBrowseMachine,
                new InvToolTipInfo(Translator.GetString("ToolTip_ShowNetworkBrowser")));
            ToolTipManager.SetToolTip(buttonRefresh,
                new InvToolTipInfo(Translator.GetString("ToolTip_RefreshSettings")));
            // The balloon is anchored to the add-project button with an empty title. It is rebuilt
            // on each call to Translate, so its message follows the current language.
            baloon = new BalloonTip(buttonAddProject, "", Translator.GetString(GetType(), "BaloonMessage"));
            // Caps the balloon width at 300 pixels so long translated messages wrap.
            baloon.MaxWidth = 300;
            baloon.Placement = BalloonTip.BalloonPlacement.BottomRight;
        }

        /// <summary>
        /// Initialize the control's event handlers.
        /// </summary>
        protected override void InitEventHandlers()
        {
            // Toolbar buttons and context menu items are wired to the same handlers below, so a
            // change to one handler affects both entry points.
            buttonAddProject.Click += new EventHandler(OnAddProject);
            buttonRemoveProject.Click += new EventHandler(OnItemRemove);
            buttonBrowseMachine.Click += new EventHandler(OnBrowseMachine);
            buttonRefresh.Click += new EventHandler(OnItemRefresh);

            // BeforeActivate may cancel the change of node when the user cancels the save prompt;
            // AfterActivate then loads the newly active node.
            projectTreeView.BeforeActivate += new BeforeNodeChangedEventHandler(OnProjectTreeViewBeforeActivate);
            projectTreeView.AfterActivate += new AfterNodeChangedEventHandler(OnProjectTreeViewAfterActivate);
            // Selection can change without activation changing, for example with multi-selection,
            // so it also refreshes the enabled state of the commands.
            projectTreeView.AfterSelect += new AfterNodeSelectEventHandler(OnProjectTreeViewAfterSelect);
            projectTreeView.DragOver += new DragEventHandler(OnProjectTreeViewDragOver);
            projectTreeView.DragDrop += new DragEventHandler(OnProjectTreeViewDragDrop);
            // Expansion is the point where the machines of a repository are fetched from the
            // server.
            projectTreeView.BeforeExpand += new BeforeNodeChangedEventHandler(OnProjectTreeViewExpandedNode);
            // Lets the Delete key remove the selected nodes just like the remove button.
            projectTreeView.KeyDown += new KeyEventHandler(OnProjectTreeViewKeyDown);

            projectRunOptimizationMenuItem.Click += new EventHandler(OnItemRunOptimization);
            projectAddMenuItem.Click += new EventHandler(OnAddProject);
            projectRemoveMenuItem.Click += new EventHandler(OnItemRemove);
            projectBrowseMachineMenuItem.Click += new EventHandler(OnBrowseMachine);
            projectChangeCredentialsMenuItem.Click += new EventHandler(OnItemChangeCredentials);
            projectRenameMenuItem.Click += new EventHandler(OnItemRename);
            projectRefreshMenuItem.Click += new EventHandler(OnItemRefresh);

            // Switching pages toggles the visibility of the list views and the information title.
            mainTabControl.SelectedTabChanged += new Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventHandler(OnMainTabControlSelectedTabChanged);
            toggleAllCheckBox.CheckedChanged += new EventHandler(OnToggleAllCheckBoxChecked);

            // When a command of the shared optimize command manager completes, OnCommandCompleted
            // clears the wait cursor and the input block.
            GalacticaCache.Current.OptimizeCommandManager.CommandCompleted +=
                new CommandCompletedEventHandler(OnCommandCompleted);
        }

        /// <summary>
        /// Does anything that should be done after the initialization of all child controls.
        /// </summary>
        protected override void TuneControl()
        {
            // Base tuning runs first, so the sizes set below are not overridden by it.
            base.TuneControl();

            splitContainerMain.Panel1MinSize = 170;
            // With the designer width of 656 the first value is 656 - 170 = 486. That is over 200,
            // so the right panel gets a 200 minimum, 656 - 200 = 456, and the splitter is capped
            // at 225.
            int newDistance = splitContainerMain.Width - splitContainerMain.Panel1MinSize;
            // For a narrow control, say 350 wide, 350 - 170 = 180 is not over 200. The right
            // minimum becomes 180 and the splitter sits at 170.
            if (newDistance > 200)
            {
                splitContainerMain.Panel2MinSize = 200;
                newDistance = splitContainerMain.Width - splitContainerMain.Panel2MinSize;
                splitContainerMain.SplitterDistance = newDistance > 225 ? 225 : newDistance;
            }
            else
            {
                // The right panel's minimum shrinks to whatever width is left, so the two minimums
                // still fit the control's width.
                splitContainerMain.Panel2MinSize = newDistance;
                splitContainerMain.SplitterDistance = splitContainerMain.Panel1MinSize;
            }
        }

        /// <summary>
        /// Creates new project node with default name.
        /// </summary>
        public void NewProject()
        {
            // Same action as the add-project button and menu item; the tree itself builds the new
            // node.
            projectTreeView.AddNode();
        }

        /// <summary>
        /// Start search of virtual machines.
        /// </summary>
        public void StartVirtualMachineSearch()
        {
            // A null field means no browser window is open, so a new window is built; otherwise
            // the existing one is just raised.
            if (netBrowser == null)
            {
                // The desktop edition shows a different tip, passing a flag derived from the
                // freeware check; other editions show the plain network browser tip.
                if (MainForm.Instance().DesktopEdition)
                {
                    // Show computer browser tip
                    Tip.Show("NetworkBrowserDesktop", false, null, ObbenoProtocol.IsFreeware() == 0);
                }
                else
                {
                    // Show computer browser tip
                    Tip.Show("NetworkBrowser");
                }

                // Show Network Browser window
                netBrowser = new NetBrowseForm();
                // Closing the window clears netBrowser through OnNetBrowserClosed, and each chosen
                // path arrives in OnMachineAdded.
                netBrowser.Closed += new EventHandler(OnNetBrowserClosed);
                // MachineAdded delivers a file or directory path, which OnMachineAdded adds to the
                // project of the active node.
                netBrowser.MachineAdded += new NetBrowseForm.AddMachineEventHandler(OnMachineAdded);

                // if there's enough room to show it at the left side of the main window
                Point location = MainForm.Instance().Location;
                // Docks the browser to the left of the main window when it fits. For example, a
                // main window at X = 500 and a browser 300 wide give a browser at X = 200 with the
                // main window's Y and height.
                if (location.X > netBrowser.Width)
                {
                    Point point = new Point(location.X - netBrowser.Width, location.Y);
                    netBrowser.StartPosition = FormStartPosition.Manual;
                    netBrowser.Location = point;
                    netBrowser.Height = MainForm.Instance().Height;
                }
                else
                {
                    // When the main window is too close to the left edge, the browser is centered
                    // instead and takes this control's height.
                    netBrowser.StartPosition = FormStartPosition.CenterParent;
                    netBrowser.Height = Height;
                }
                // The browser is initialized before Show so it is ready when it first appears;
                // Show keeps it modeless alongside the main window.
                netBrowser.Initialize();
                netBrowser.Show();
            }
            else
            {
                // Only one browser exists at a time; a repeated request reuses it.
                netBrowser.BringToFront();
            }
        }

        /// <summary>
        /// Saves the states of the project nodes to the configuration file.
        /// </summary>
        public void SaveNodeStates()
        {
            // The manager wraps the live node collection and writes the node states to the
            // configuration.
            ProfilesTreeManager profilesTreeManager = new ProfilesTreeManager(projectTreeView.Nodes);
            profilesTreeManager.SaveNodes();
        }
        /// <summary>
        /// Does cleaning if the control is deactivating.
        /// </summary>
        public override void OnDeactivating()
        {
            // Closing the form raises its Closed event, which sets netBrowser back to null.
            if (netBrowser != null)
            {
                netBrowser.Close();
            }
        }

        /// <summary>
        /// Saved the state of the control if the user use the Save menu item or toolbar button.
        /// </summary>
        public override void OnSave()
        {
            // An explicit save skips the confirmation question but warns when no project is
            // current.
            SaveCurrentProjectSettings(false, true);
        }

        /// <summary>
        /// Starts optimization if the user press the play button on toolbar or select the Optimize menu item.
        /// </summary>
        public override void OnRun()
        {
            // The toolbar run command uses the same path as the context menu item.
            RunOptimization();
        }

        /// <summary>
        /// Check whether the control can be closed or not. If the control is changed
        /// the function ask the user to saved previous changes and returns false if
        /// the user choose the Cancel option.
        /// </summary>
        /// <returns>True if control can be close.</returns>
        public override bool CanClose()
        {
            // Asks to save unsaved settings and returns false only when the user picks Cancel;
            // both Yes and No allow closing.
            return SaveCurrentProjectSettings(true, false);
        }

        /// <summary>
        /// Called after the control was closed.
        /// </summary>
        public override void OnClosed()
        {
            // The expansion and layout state of the tree is persisted once the tab is closed.
            SaveNodeStates();
        }

        /// <summary>
        /// Handles the KeyDown event of the projectTreeView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="KeyEventArgs"/> instance that contains the event data.</param>
        private void OnProjectTreeViewKeyDown(object sender, KeyEventArgs e)
        {
            // KeyData compares the whole key combination, so Delete fires only with no modifier
            // keys held.
            if (e.KeyData == Keys.Delete)
            {
                // try to remove the item
                RemoveSelectedItems();
            }
        }

        /// <summary>
        /// Handles the Expanded event of the projectTreeView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="CancelableNodeEventArgs"/> instance that contains the event data.</param>
        private void OnProjectTreeViewExpandedNode(object sender, CancelableNodeEventArgs e)
        {
            // Only repository nodes load their content lazily; other nodes keep the children they
            // already have.
            if (!(e.TreeNode.Tag is Repository)) return;
            Repository repository = e.TreeNode.Tag as Repository;
            // A repository node always hangs directly under its project node, so the parent's Tag
            // gives the project.
            Project project = e.TreeNode.Parent.Tag as Project;

            // The machine nodes are filled in before the expansion completes, so the user sees the
            // repository's current machine list from the server.
            ProfilesTreeManager.LoadMachinesToRepository(e.TreeNode.Nodes, project.Id, repository.Id);
        }

        /// <summary>
        /// Handles the BeforeActivate event of the projectTreeView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="CancelableNodeEventArgs"/> instance that contains the event data.</param>
        private void OnProjectTreeViewBeforeActivate(object sender, CancelableNodeEventArgs e)
        {
            // During a removal the active node moves as a side effect, and prompting to save there
            // would interrupt the removal loop.
            if (skipSaving == false)
            {
                // The active node here is still the node being left, not the one being activated.
                UltraTreeNode tn = projectTreeView.ActiveNode;
                if (tn != null)
                {
                    // Only leaving a project node can leave unsaved settings behind, since only
                    // the project page is editable.
                    if (tn.Tag is Project)
                    {
                        // Cancel in the save prompt keeps the current node active; Yes saves and
                        // No reloads the settings before moving on.
                        e.Cancel = !CanClose();
                    }
                }
            }
        }

        /// <summary>
        /// Handles the AfterActivate event of the projectTreeView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="NodeEventArgs"/> instance that contains the event data.</param>
        private void OnProjectTreeViewAfterActivate(object sender, NodeEventArgs e)
        {
            // A null node clears the current project and falls back to the blank page.
            if (e.TreeNode != null)
            {

                // For machine and repository nodes the cast yields null, and the branches below
                // reassign currentProject from the parent nodes.
                currentProject = e.TreeNode.Tag as Project;
                // If loading the project settings fails, the handler returns before switching
                // pages and before UpdateControls runs.
                if (currentProject != null)
                {
                    // Project node
                    if (listViewProfileSettings.LoadFrom(currentProject) == false) return;
                    // Comparing first avoids raising SelectedTabChanged when the page is already
                    // shown.
                    if (mainTabControl.SelectedTab != projectTab.Tab)
                        mainTabControl.SelectedTab = projectTab.Tab;
                }
                else
                    if (e.TreeNode.Tag is VirtualMachine)
                    {
                        // Virtual machine node
                        VirtualMachine vm = e.TreeNode.Tag as VirtualMachine;
                        Repository repository = null;
                        if (vm == null) return;
                        // A machine under a repository has its project two levels up; otherwise
                        // its parent is the project and the repository stays null.
                        if (e.TreeNode.Parent.Tag is Repository)
                        {
                            currentProject = e.TreeNode.Parent.Parent.Tag as Project;
                            repository = e.TreeNode.Parent.Tag as Repository;
                        }
                        else
                        {
                            currentProject = e.TreeNode.Parent.Tag as Project;
                        }
                        // The || short-circuits, so the statistics are not loaded when the
                        // properties fail to load. Either failure returns before the page switch
                        // and UpdateControls.
                        if (listViewVMProperties.Load(vm, currentProject, repository) == false ||
                            optimizationStatisticsListView.Load(vm, currentProject, repository) == false) return;

                        // The machine page is selected only after both lists loaded successfully.
                        if (mainTabControl.SelectedTab != vmTab.Tab)
                            mainTabControl.SelectedTab = vmTab.Tab;
                    }
                    else
                        if (e.TreeNode.Tag is Repository)
                        {
                            // Repository node
                            currentProject = e.TreeNode.Parent.Tag as Project;
                            // Go a custom empty tab.
                            if (mainTabControl.SelectedTab != emptyTab.Tab)
                                mainTabControl.SelectedTab = emptyTab.Tab;
                        }
            } else
            {
                // The active node was cleared, so nothing remains to show or save.
                currentProject = null;
                mainTabControl.SelectedTab = emptyTab.Tab;
            }

            // Recomputes the enabled state of the buttons and menu items for the node now active.
            UpdateControls();
        }

        /// <summary>
        /// Handles the AfterSelect event of the projectTreeView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="SelectEventArgs"/> instance that contains the event data.</param>
        private void OnProjectTreeViewAfterSelect(object sender, SelectEventArgs e)
        {
            // Remove depends on the selected nodes, not the active one, so selection changes must
            // refresh it too.
            UpdateControls();
        }

        /// <summary>
        /// Handles the DragOver event of the projectTreeView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="DragEventArgs"/> instance that contains the event data.</param>
        private void OnProjectTreeViewDragOver(object sender, DragEventArgs e)
        {
            // Drag coordinates come in screen space and must be mapped to the tree's client space
            // before hit testing.
            Point point = projectTreeView.PointToClient(new Point(e.X, e.Y));

            Project project;
            UltraTreeNode clickedNode;
            // A drop target counts only when the node under the cursor is itself a project node; a
            // machine or repository node yields a null project.
            ProjectFromPoint(point, out project, out clickedNode);

            // Outside a project node the handler returns without touching Effect.
            if (project == null)
                return;

            // Plain text (a typed path) or a list of dropped files are the only accepted payloads;
            // anything else gets no drop effect.
            bool isDataCorrect = e.Data.GetDataPresent(DataFormats.Text) || e.Data.GetDataPresent(DataFormats.FileDrop);

            if (isDataCorrect == true)
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Handles the DragDrop event of the projectTreeView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="DragEventArgs"/> instance that contains the event data.</param>
        private void OnProjectTreeViewDragDrop(object sender, DragEventArgs e)
        {
            // The cast assumes the payload is a DataObject, which is the case for drags inside
            // Windows Forms and from the shell.
            DataObject dataObject = e.Data as DataObject;
            string path;
            StringCollection data = new StringCollection();
            // A file list takes precedence; text is used only when no file list is present, and
            // then it becomes a single path.
            if (dataObject.ContainsFileDropList())
                data = dataObject.GetFileDropList();
            else {

                // Path is on Text 
                path = dataObject.GetData("Text").ToString();
                if (path == null) return;

                data.Add(path);
            }


            // Each dropped path is handled on its own, so a mix of machine files and folders can
            // be added in one drop.
            for (int i = 0; i < data.Count; i++)
            {
                path = data[i];

                // Accept only virtual machine file; any other path is skipped
                if (!File.Exists(path) && !Directory.Exists(path)) continue;
                // Paths that exist neither as a file nor as a directory were already skipped
                // above.
                string fileExt = Path.GetExtension(path);
                // The extension is compared exactly. For example, a.vmx is treated as a machine
                // file, while a.txt falls through to the directory test and, being a file, is
                // skipped.
                if (fileExt == ".vmc" || fileExt == ".vmx")
                {
                    // A directory whose name ends in one of these extensions is not treated as a
                    // repository; it is skipped.
                    if (File.Exists(path))
                        AddMachineViaDrop(e, path);
                    else
                        continue;
                }
                else
                    if (Directory.Exists(path))
                    {
                        // Any other existing directory is added as a repository of the project
                        // under the drop point.
                        AddRepositoryViaDrop(e, path);
                    }
                    else continue;
            }
        }

        /// <summary>
        /// Handles the Click event of the buttonAddProject control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="EventArgs"/> instance that contains the event data.</param>
        private void OnAddProject(object sender, EventArgs e)
        {
            // Adding a project is left entirely to the tree view's AddNode.
            projectTreeView.AddNode();
        }

        /// <summary>
        /// Handles the Click event of the buttonBrowseMachine control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="EventArgs"/> instance that contains the event data.</param>
        private void OnBrowseMachine(object sender, EventArgs e)
        {
            // Opens the network browser or raises the one already open.
            StartVirtualMachineSearch();
        }

        /// <summary>
        /// Handles the Click event of the projectRunOptimizationMenuItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="EventArgs"/> instance that contains the event data.</param>
        private void OnItemRunOptimization(object sender, EventArgs e)
        {
            // The context menu entry runs the same optimization as the toolbar.
            RunOptimization();
        }

        /// <summary>
        /// Handles the Click event of the projectChangeCredentialsMenuItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="EventArgs"/> instance that contains the event data.</param>
        private void OnItemChangeCredentials(object sender, EventArgs e)
        {
            // Credentials are set per computer, so the node only serves to find the computer name
            // in its UNC path.
            UltraTreeNode activeNode = projectTreeView.ActiveNode;
            if (activeNode != null)
            {
                string computerName;
                if (activeNode.Tag is VirtualMachine)
                {
                    // Set credentials for whole machine could be removed
                    VirtualMachine vm = activeNode.Tag as VirtualMachine;
                    // For a path such as \\host1\vms\a.vmx the search from index 2 finds the
                    // backslash at 7, so Substring(2, 5) yields host1.
                    int index = vm.Path.IndexOf('\\', 2);
                    computerName = vm.Path.Substring(2, index - 2);
                }
                else
                    if (activeNode.Tag is Repository)
                    {
                        // Set credentials for whole machine could be removed
                        Repository rep = activeNode.Tag as Repository;
                        // A repository's full path is parsed the same way as a machine path to get
                        // the host part.
                        int index = rep.FullPath.IndexOf('\\', 2);
                        computerName = rep.FullPath.Substring(2, index - 2);
                    }
                    else return;

                // Project nodes and any other node type return earlier, so the dialog is shown
                // only for machines and repositories.
                CredentialsDialog dialog = new CredentialsDialog();
                dialog.Initialize();
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // The credentials are stored on the server for the whole computer, so they
                        // apply to every machine and repository on that host.
                        RemotingHelper.Instance().Server.SetComputerCredentials(computerName, dialog.UserName, dialog.Password);
                    }
                    catch (GalacticaLicenseException licenseException)
                    {
                        // License errors are shown as a notification whose text is looked up by
                        // the exception's error code.
                        MainForm.Instance().ShowExceptionNotification(
                            Translator.GetString(String.Format("LicenseErrorCode_{0}", licenseException.ErrorCode)));
                    }
                    catch (Exception exc)
                    {
                        // Every other failure goes through the main form's standard exception
                        // handling.
                        MainForm.Instance().HandleStandardException(exc);
                    }
                }
            }

        }

        /// <summary>
        /// Handles the Click event of the projectRemoveMenuItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="EventArgs"/> instance that contains the event data.</param>
        private void OnItemRemove(object sender, EventArgs e)
        {
            // Same removal path as the Delete key and the remove button.
            RemoveSelectedItems();
        }

        /// <summary>
        /// Handles the Click event of the projectRenameMenuItem control. Used for projects.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="EventArgs"/> instance that contains the event data.</param>
        private void OnItemRename(object sender, EventArgs e)
        {
            // UpdateControls enables the rename menu item only for project nodes, but the handler
            // starts editing whatever node is active.
            if (projectTreeView.ActiveNode != null)
            {
                projectTreeView.ActiveNode.BeginEdit();
            }
        }

        /// <summary>
        /// Handles the Click event of the projectRefreshMenuItem control. Used for virtual machine.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="EventArgs"/> instance that contains the event data.</param>
        private void OnItemRefresh(object sender, EventArgs e)
        {
            // Refresh applies only to machine nodes; for other nodes nothing happens.
            UltraTreeNode activeNode = projectTreeView.ActiveNode;
            if (activeNode != null && activeNode.Tag is VirtualMachine)
            {
                VirtualMachine vm = activeNode.Tag as VirtualMachine;
                // A null project here means the machine sits under a repository, so the repository
                // is the parent and the project the grandparent.
                Project project = activeNode.Parent.Tag as Project;
                Repository repository = null;
                if (project == null)
                {
                    repository = activeNode.Parent.Tag as Repository;
                    project = activeNode.Parent.Parent.Tag as Project;
                }

                try
                {
                    // Machines inside a repository are addressed by project, repository and
                    // machine id; machines directly under a project by project and machine id.
                    VirtualMachineId vmId = repository != null
                                                ? new VirtualMachineId(project.Id, repository.Id, vm.ID)
                                                : new VirtualMachineId(project.Id, vm.ID);

                    // On any failure the handler returns before updating the node, so the tree
                    // keeps its old state.
                    RemotingHelper.Instance().Server.InvalidateMachine(vmId);
                }
                catch (GalacticaLicenseException licenseException)
                {
                    MainForm.Instance().ShowExceptionNotification(
                        Translator.GetString(String.Format("LicenseErrorCode_{0}", licenseException.ErrorCode)));
                    return;
                }
                catch (Exception exc)
                {
                    MainForm.Instance().HandleStandardException(exc);
                    return;
                }

                // Redraws the machine node, for example its image, from the machine object.
                ProfilesTreeManager.UpdateNode(activeNode);

                // The properties list is reloaded only when it is showing; otherwise the next
                // activation loads it anyway.
                if (listViewVMProperties.Visible)
                {
                    listViewVMProperties.Load(vm, project, repository);
                }
            }
        }

        /// <summary>
        /// Called when the user add new machine using browser.
        /// </summary>
        private void OnMachineAdded(object sender, string path)
        {
            // Resolves the project from whatever node is active: the project itself, a repository
            // under it, or a machine under either.
            UltraTreeNode project = CurrentProjectNode();
            if (project == null)
            {
                // Without an active node the browser's path has nowhere to go, so the user is told
                // to select a project first.
                InvMessageBox.ShowInfo(this, Translator.GetString(GetType(), "SelectTheProject"), MainForm.Instance().StandardDialogTitle);
                return;
            }
            // Files become machines and directories become repositories; no extension check is
            // made on this path, and a path that is neither is ignored.
            if (File.Exists(path))
                AddMachine(project, path);
            else
                if (Directory.Exists(path))
                    AddRepository(project, path);
        }

        /// <summary>
        /// Called when the user close the browser so we reset current value.
        /// </summary>
        private void OnNetBrowserClosed(object sender, EventArgs e)
        {
            // Clearing the field lets StartVirtualMachineSearch create a fresh browser next time.
            netBrowser = null;
        }

        /// <summary>
        /// Called when current command was completed so we could return normal state.
        /// </summary>
        private void OnCommandCompleted(object sender, CommandCompletedEventArgs e)
        {
            // Undoes the wait cursor and input block that RunOptimization sets.
            this.WaitCursor = false;
            this.BlockInput = false;
        }

        /// <summary>
        /// Called when user has selected another tab. Show/hide child controls depends on current selection.
        /// </summary>
        private void OnMainTabControlSelectedTabChanged(object sender, Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventArgs e)
        {
            // The properties and statistics lists are shown and hidden as a pair, and the
            // information title follows the selected page.
            if (e.Tab == projectTab.Tab)
            {
                // Optimization settings
                if (listViewProfileSettings.Visible == false)
                    listViewProfileSettings.Show();
                // Only the visibility of the machine properties list is tested, since the two
                // machine lists always change together.
                if (listViewVMProperties.Visible)
                {
                    listViewVMProperties.Hide();
                    optimizationStatisticsListView.Hide();
                }
                // The information title names the settings page while it is shown.
                titleInformation.Text = Translator.GetString(GetType(), "TitleOptimizationSettings");
            }
            else if (e.Tab == vmTab.Tab)
            {
                // VM properties
                if (listViewVMProperties.Visible == false)
                {
                    // Shows the machine lists only if they are hidden, so repeated selection does
                    // not repeat the work.
                    listViewVMProperties.Show();
                    optimizationStatisticsListView.Show();
                    // Forces a repaint of the statistics list right after it becomes visible.
                    optimizationStatisticsListView.Invalidate();
                }
                // Hides the project settings so only the machine lists are visible on this page.
                if (listViewProfileSettings.Visible)
                    listViewProfileSettings.Hide();
                titleInformation.Text = Translator.GetString(GetType(), "TitleVmSettings");
            } else
            {
                // The blank page falls back to the general information title.
                titleInformation.Text = Translator.GetString(GetType(), "TitleInformation");
            }
        }

        /// <summary>
        /// On check or uncheck all items in specific list view.
        /// </summary>
        private void OnToggleAllCheckBoxChecked(object sender, EventArgs e)
        {
            // Passes the check box's three-state value on, so an indeterminate state can also be
            // forwarded.
            listViewProfileSettings.ToggleAllItems(toggleAllCheckBox.CheckState);
        }

        /// <summary>
        /// Called from outside to show vm settings in browser.
        /// </summary>
        /// <param name="machine">The machine.</param>
        public void ShowVirtualMachineSettings(VirtualMachineId machine)
        {
            // Only machines placed directly under a project are searched; machines inside
            // repositories are not found here.
            foreach (UltraTreeNode project in projectTreeView.Nodes)
            {
                // project node
                Project pr = project.Tag as Project;
                // Project ids are compared to find the matching top-level node.
                if (pr != null && pr.Id == machine.ProjectId)
                {
                    // we've found the project
                    foreach (UltraTreeNode vmTreeNode in project.Nodes)
                    {
                        VirtualMachine vm = vmTreeNode.Tag as VirtualMachine;
                        // Setting ActiveNode goes through the tree's activation events, which load
                        // the machine page as if the user had clicked the node.
                        if (vm != null && vm.ID == machine.MachineId)
                        {
                            // we've found the machine
                            // deselect all
                            projectTreeView.SelectedNodes.Clear();
                            // expand the project branch
                            project.ExpandAll();
                            // select the virtual node
                            projectTreeView.ActiveNode = vmTreeNode;
                            // Marks the node selected as well as active, so the remove command
                            // sees it.
                            vmTreeNode.Selected = true;
                        }
                    }
                    // Stops at the first project with the matching id, whether or not the machine
                    // was found in it.
                    break;
                }
            }
        }

        /// <summary>
        /// Called from outside to show repository in browser.
        /// </summary>
        /// <param name="repository">The repository.</param>
        public void ShowRepositorySettings(RepositoryId repository)
        {
            // Unlike the machine search, this loop has no break and keeps scanning the remaining
            // projects.
            foreach (UltraTreeNode project in projectTreeView.Nodes)
            {
                // project node
                Project pr = project.Tag as Project;
                if (pr != null && pr.Id == repository.ProjectID)
                {
                    // we've found the project
                    foreach (UltraTreeNode repForTreeNode in project.Nodes)
                    {
                        Repository rep = repForTreeNode.Tag as Repository;
                        // Repositories are compared by id within the matched project.
                        if (rep != null && rep.Id == repository.RepositoryID)
                        {
                            // we've found the repository
                            // deselect all
                            projectTreeView.SelectedNodes.Clear();
                            // select the repository node
                            projectTreeView.ActiveNode = repForTreeNode;
                            // Clearing the selection first leaves the repository as the only
                            // selected node.
                            repForTreeNode.Selected = true;
                            // The machines are loaded explicitly before ExpandAll, so the
                            // repository's children are present when it opens.
                            ProfilesTreeManager.LoadMachinesToRepository(repForTreeNode.Nodes, pr.Id, rep.Id);
                            repForTreeNode.ExpandAll();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// On refresh all vm properties.
        /// </summary>
        public void UpdateCurrentVmSettings()
        {
            // Reloads both machine lists for the active machine node; other node types are
            // ignored.
            UltraTreeNode activeNode = projectTreeView.ActiveNode;
            if (activeNode != null)
            {
                VirtualMachine vm = activeNode.Tag as VirtualMachine;
                if (vm != null)
                {
                    Repository rep = null;
                    // The branch mirrors the tree shape, where a machine under a repository has
                    // the project as grandparent.
                    if (activeNode.Parent.Tag is Repository)
                    {
                        Project project = activeNode.Parent.Parent.Tag as Project;
                        rep = activeNode.Parent.Tag as Repository;
                    }
                    else
                    {
                        Project project = activeNode.Parent.Tag as Project;
                    }
                    // The loads pass currentProject, which the activation handler already set to
                    // the project owning this machine.
                    listViewVMProperties.Load(vm, currentProject, rep);
                    optimizationStatisticsListView.Load(vm, currentProject, rep);
                }
            }
        }


        #endregion

        #region Private methods

        /// <summary>
        /// Recomputes the drop point rather than reusing the drag-over result, since only the drop
        /// position counts.
        /// </summary>
        private void AddMachineViaDrop(DragEventArgs e, string path)
        {
            UltraTreeNode node;
            Project project;
            // where was the drop?
            Point point = projectTreeView.PointToClient(new Point(e.X, e.Y));
            // Adds the machine only when the drop lands on a project node itself; drops on other
            // nodes are ignored.
            ProjectFromPoint(point, out project, out node);
            
            if (project != null && node != null)
            {
                // The node under the drop point becomes the parent of the new machine node.
                AddMachine(node, path);
            }
        }

        /// <summary>
        /// Creates the machine on the server first and adds a tree node only after the server
        /// returned it. Paths starting with two backslashes first need stored or newly entered
        /// credentials for their host.
        /// </summary>
        private void AddMachine(UltraTreeNode activeProjectNode, string path)
        {
            // WS path
            if (path.IndexOf("\\\\") == 0)
            {
                // Get computer name
                if (!CheckCredentialsSuccess(path)) return;
            }

            // The node passed in is expected to be a project node; its Project supplies the id for
            // the server calls.
            Project project = activeProjectNode.Tag as Project;
            // The local object supplies the name and path sent to the server and later receives
            // the server's id.
            VirtualMachine newMachine = new VirtualMachine(path);
            IVirtualMachine newVirtualMachine;
            try
            {
                // Create virtual machine
                newVirtualMachine = RemotingHelper.Instance().Server.CreateMachine(project.Id, newMachine.Name, newMachine.Path);
                // A null result from the server ends the call quietly, without an error message or
                // a node.
                if (newVirtualMachine == null) return;
                // Set ID to the new object
                newMachine.ID = newVirtualMachine.ID;
                // Read last session statistics
                newMachine.LoadFrom(
                    RemotingHelper.Instance().Server.GetLastOptimizationStatistics(
                        new VirtualMachineId(project.Id, newMachine.ID)));
            }
            catch (GalacticaLicenseException licenseException)
            {
                // License errors are shown with their error-code text, and the machine is not
                // added.
                MainForm.Instance().ShowExceptionNotification(
                    Translator.GetString(String.Format("LicenseErrorCode_{0}", licenseException.ErrorCode)));
                return;
            }
            catch (Exception exc)
            {
                // Any other failure is handled by the main form, and the machine is not added.
                MainForm.Instance().HandleStandardException(exc);
                return;
            }

            // Create new tree node for the machine
            UltraTreeNode newTreeNode = ProfilesTreeManager.AddVMNode(newMachine);

            // Add the node to the active project
            activeProjectNode.Nodes.Add(newTreeNode);
        }

        /// <summary>
        /// Same drop-point hit test as for machines, applied to directories.
        /// </summary>
        private void AddRepositoryViaDrop(DragEventArgs e, string path)
        {
            UltraTreeNode node;
            Project project;
            // where was the drop?
            Point point = projectTreeView.PointToClient(new Point(e.X, e.Y));
            // Finds the project node under the drop point; a drop on any other node adds nothing.
            ProjectFromPoint(point, out project, out node);

            if (project != null && node != null)
            {
                AddRepository(node, path);
            }
        }

        /// <summary>
        /// Registers the directory on the server as a repository of the project and adds a node
        /// whose machines load on first expansion.
        /// </summary>
        private void AddRepository(UltraTreeNode activeProjectNode, string path)
        {
            // WS path
            if (path.IndexOf("\\\\") == 0)
            {
                // Get computer name
                if (!CheckCredentialsSuccess(path)) return;
            }

            Project project = activeProjectNode.Tag as Project;
            // The local Repository is built from the path and receives the server id after
            // creation.
            Repository repository = new Repository(path);

            IRepository newRepository;
            RepositoryId newRepositoryId;
            try
            {
                // Create repository
                newRepository = RemotingHelper.Instance().Server.CreateRepository(project.Id, path);
                // A null repository from the server ends the call without adding a node.
                if (newRepository == null) return;

                
                // Repository ids combine the project id with the id the server assigned.
                newRepositoryId = new RepositoryId(project.Id, newRepository.ID);

                // Try to get machines from repository
                if (RemotingHelper.Instance().Server.GetRepositoryMachines(newRepositoryId).Count == 0)
                {
                    // An empty repository is still added; the user only gets a warning.
                    InvMessageBox.ShowWarning(MainForm.Instance(),
                                              Translator.GetString(GetType(), "EmptyRepositoryAdded"),
                                              MainForm.Instance().StandardDialogTitle);
                }
            }
            catch (GalacticaLicenseException licenseException)
            {
                // License errors stop the addition, so no node appears for a repository the server
                // rejected.
                MainForm.Instance().ShowExceptionNotification(
                    Translator.GetString(String.Format("LicenseErrorCode_{0}", licenseException.ErrorCode)));
                return;
            }
            catch (Exception exc)
            {
                // Other failures also stop before the node is built.
                MainForm.Instance().HandleStandardException(exc);
                return;
            }

            // Set Id to the new object
            repository.Id = newRepository.ID;

            // Create new tree node for the repository
            UltraTreeNode newTreeNode = ProfilesTreeManager.AddRepository(repository);
            // CheckOnExpand shows the expansion indicator until the node is expanded, which
            // matches loading its machines in the BeforeExpand handler.
            newTreeNode.Override.ShowExpansionIndicator = ShowExpansionIndicator.CheckOnExpand;
            // Add the node to the active project
            activeProjectNode.Nodes.Add(newTreeNode);
        }

        /// <summary>
        /// Returns true only after the user confirmed and the server removal succeeded. Declining,
        /// a server error, or a node that is none of the three types returns false, and then the
        /// tree node is kept.
        /// </summary>
        private bool RemoveItem(UltraTreeNode item)
        {
            // The Tag type decides which confirmation text and server call apply.
            Project project = item.Tag as Project;

            // Project
            if (project != null)
            {
                StringBuilder messageText = new StringBuilder();
                // The confirmation text is a format string filled with the project name.
                messageText.AppendFormat(Translator.GetString("RemoveProjectConfirmation"), project.Name);
                // Only Yes proceeds; any other answer falls through to the final false.
                if ((InvMessageBox.ShowQuestion(this, messageText.ToString(), MainForm.Instance().StandardDialogTitle) == DialogResult.Yes))
                {
                    try
                    {
                        // remove project from server
                        RemotingHelper.Instance().Server.RemoveProject(project.Id);
                    }
                    catch (Exception exc)
                    {
                        MainForm.Instance().HandleStandardException(exc);

                        // The tree node stays when the server refused, so the tree keeps matching
                        // the server.
                        return false;
                    }
                    // Remove tree node
                    item.Remove();
                    // The main form refreshes its jobs after each removal.
                    MainForm.Instance().UpdateJobs();
                    return true;
                }
            }
            else
                // Virtual machine
                if (item.Tag is VirtualMachine)
                {
                    VirtualMachine vm = item.Tag as VirtualMachine;
                    // RemoveSelectedItems skips machines inside repositories, so a machine
                    // reaching this point sits directly under a project.
                    Project parent = item.Parent.Tag as Project;
                    StringBuilder messageText = new StringBuilder();
                    // The message names both the machine and its project.
                    messageText.AppendFormat(Translator.GetString("RemoveVirtualMachineConfirmation"), vm.Name, parent.Name);
                    if ((InvMessageBox.ShowQuestion(this, messageText.ToString(), MainForm.Instance().StandardDialogTitle) == DialogResult.Yes) &&
                        vm != null)
                    {
                        // project of the vm
                        project = item.Parent.Tag as Project;
                        try
                        {
                            // The server removes the machine by project id and machine id.
                            RemotingHelper.Instance().Server.RemoveMachine(new VirtualMachineId(project.Id, vm.ID));
                        }
                        catch (Exception exc)
                        {
                            MainForm.Instance().HandleStandardException(exc);

                            return false;
                        }
                        // Remove tree node
                        item.Remove();
                        MainForm.Instance().UpdateJobs();
                        return true;
                    }
                }
            else
                // Repository
                if (item.Tag is Repository)
                {
                    Repository rep = item.Tag as Repository;
                    // Repositories always hang directly under a project node.
                    Project parent = item.Parent.Tag as Project;
                    StringBuilder messageText = new StringBuilder();
                    messageText.AppendFormat(
                        Translator.GetString("RemoveRepositoryConfirmation"), rep.FullPath, parent.Name);
                    if ((InvMessageBox.ShowQuestion(this, messageText.ToString(), MainForm.Instance().StandardDialogTitle) == DialogResult.Yes) &&
                        rep != null)
                    {
                        // project of the repository
                        project = item.Parent.Tag as Project;
                        try
                        {
                            // The server removes the repository by project id and repository id.
                            RemotingHelper.Instance().Server.RemoveRepository(new RepositoryId(project.Id, rep.Id));
                        }
                        catch (Exception exc)
                        {
                            // On failure the repository node and its machine nodes are kept.
                            MainForm.Instance().HandleStandardException(exc);

                            return false;
                        }

                        // Remove childrens
                        item.Nodes.Clear(); 
                        // Remove tree node
                        item.Remove();
                        // Job list refresh follows each successful removal, as for projects and
                        // machines.
                        MainForm.Instance().UpdateJobs();
                        return true;
                    }
                }
            // Reached when the user declined or the Tag held none of the three types.
            return false;
        }

     
        /// <summary>
        /// Removes every selected node that is not inside a repository, then picks a node to
        /// activate so that the tree keeps an active node when possible. skipSaving is raised for
        /// the whole run and restored in finally, even when a removal throws.
        /// </summary>
        private void RemoveSelectedItems()
        {
            // try to remove the item
            if (projectTreeView.SelectedNodes.Count > 0)
            {
                try
                {
                    skipSaving = true;
                    bool isActive = false;
                    UltraTreeNode nextNodeToActivate = null;

                    // Each node gets its own confirmation, so the user can keep some nodes of a
                    // multiple selection.
                    foreach (UltraTreeNode item in projectTreeView.SelectedNodes)
                    {
                        // skip child nodes from repository
                        if (item.Parent != null && item.Parent.Tag is Repository)
                            continue;
                        // Is this node active?
                        if (item == projectTreeView.ActiveNode)
                        {
                            // The successor is chosen before the node is removed, while its
                            // siblings and parent can still be reached.
                            isActive = true;
                            // For example, removing an active B from A, B, C with C also selected
                            // skips C and picks A.
                            nextNodeToActivate = NextNodeToActivate(item);
                        }
                        else
                        {
                            isActive = false;
                        }

                        // remove item
                        if (RemoveItem(item))
                        {
                            // Activate required item
                            if (isActive)
                            {
                                // After a successful removal the precomputed successor becomes
                                // active; without one the page is reset to blank.
                                if (nextNodeToActivate != null)
                                {
                                    projectTreeView.ActiveNode = nextNodeToActivate;
                                    nextNodeToActivate = null;
                                }
                                else
                                {
                                    // No node remains to activate, so the current project and the
                                    // page are cleared by hand.
                                    projectTreeView.ActiveNode = null;
                                    currentProject = null;
                                    mainTabControl.SelectedTab = emptyTab.Tab;
                                }
                            }
                        }
                        else
                        {
                            // cancel - kill next item
                            if (isActive) nextNodeToActivate = null;
                        }
                    }
                    // When no successor was used, the node that is active now is selected again
                    // after the selection is cleared.
                    if (nextNodeToActivate == null)
                        nextNodeToActivate = projectTreeView.ActiveNode;
                    projectTreeView.SelectedNodes.Clear();
                    // Leaves exactly one selected node, the active one, so the remove command
                    // reflects it.
                    if (nextNodeToActivate != null) nextNodeToActivate.Selected = true;
                    // Refreshes the enabled state after the tree changed.
                    UpdateControls();
                }
                finally
                {
                    // Runs in finally, so the save prompt in BeforeActivate works again even after
                    // an exception.
                    skipSaving = false;
                }
            }
        }

        private void LoadProjectTree()
        {
            ProfilesTreeManager profilesTreeManager = new ProfilesTreeManager(projectTreeView.Nodes);
            // The tree takes the collection that the manager loaded, replacing its current nodes.
            projectTreeView.Nodes = profilesTreeManager.Load();
        }

       

        /// <summary>
        /// Derives the enabled state of each command from the active node and the current
        /// selection.
        /// </summary>
        private void UpdateControls()
        {
            UltraTreeNode activeNode = projectTreeView.ActiveNode;
            bool anyNodeActive = activeNode != null;
            // The assignment chain sets the button and the matching menu item together.
            buttonBrowseMachine.Enabled = projectBrowseMachineMenuItem.Enabled = anyNodeActive;
            // Only project nodes can be renamed.
            projectRenameMenuItem.Enabled = anyNodeActive && activeNode.Tag is Project;
            // Refresh is offered only for machine nodes, matching OnItemRefresh.
            buttonRefresh.Enabled = projectRefreshMenuItem.Enabled = anyNodeActive && activeNode.Tag is VirtualMachine;
            // Run and credentials are offered for machines and repositories but not for projects,
            // matching the warning in RunOptimization.
            projectRunOptimizationMenuItem.Enabled = projectChangeCredentialsMenuItem.Enabled = anyNodeActive && !(activeNode.Tag is Project);

            // Remove is enabled only if at least one selected node is removable by
            // RemoveSelectedItems.
            bool anyUserNodesInSelection = projectTreeView.SelectedNodes.Count > 0;
            if (anyUserNodesInSelection)
            {
                bool isOk = false;
                // Check if there's at least single node we could remove
                foreach (UltraTreeNode item in projectTreeView.SelectedNodes)
                {
                    // A top-level node, or a node whose parent is not a repository, can be
                    // removed; if only machines inside a repository are selected, remove stays
                    // disabled.
                    if (item.Parent == null || item.Parent.Tag is Repository == false)
                    {
                        // we've found the item to delete
                        isOk = true;
                        // One removable node is enough to enable remove, so the scan stops there.
                        break;
                    }
                }
                // The result enables or disables the remove button and menu item together.
                anyUserNodesInSelection = isOk;
            }

            buttonRemoveProject.Enabled = projectRemoveMenuItem.Enabled = anyUserNodesInSelection;
        }

        /// <summary>
        /// Saves the current project settings.
        /// </summary>
        private bool SaveCurrentProjectSettings(bool withConfirmation, bool withWarnings)
        {
            // Returns false only when the confirmation is answered with Cancel; in every other
            // case it returns true, including when there was nothing to save.
            if (currentProject != null && listViewProfileSettings.DataChanged())
            {
                // The current project is changed
                // The user wants to save changes? 
                bool saveChanges = true;
                if (withConfirmation)
                {
                    string message = String.Format(Translator.GetString(GetType(), "SaveChanges"), currentProject.Name);
                    // Yes saves, No reloads the stored settings to discard the edits, and Cancel
                    // returns false.
                    DialogResult result = InvMessageBox.ShowQuestion(this, message, MainForm.Instance().StandardDialogTitle, true);
                    if (result == DialogResult.Cancel) 
                        return false;
                    else if (result == DialogResult.No) 
                        saveChanges = false;
                }

                if (saveChanges)
                {
                    // Writes the edited settings of the current project.
                    listViewProfileSettings.Save();
                }
                else
                {
                    // Reloading the project into the list throws away the unsaved edits, so
                    // DataChanged is false on the next check.
                    listViewProfileSettings.LoadFrom(currentProject);
                }
            }
            else
            {
                // The no-project warning appears only for an explicit save; the closing path stays
                // silent.
                if (withWarnings && currentProject == null)
                    InvMessageBox.ShowWarning(this, Translator.GetString(GetType(), "NoCurrentProject"), MainForm.Instance().StandardDialogTitle);
            }
            // when we're editing a node, all manipulations with nodes is off, so we have to stop editing first
            if (projectTreeView.ActiveNode != null && projectTreeView.ActiveNode.IsEditing)
                projectTreeView.ActiveNode.EndEdit(false);
            // A pending node label edit is ended without keeping it just above, because tree
            // operations are blocked while a node is being edited.
            return true;
        }


        /// <summary>
        /// Gets the project and clicked node from a point.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <param name="project">The project.</param>
        /// <param name="node">The node.</param>
        private void ProjectFromPoint(Point point, out Project project, out UltraTreeNode node)
        {
            // Hit-tests the tree at a client-space point; a miss gives a null node and a null
            // project.
            node = projectTreeView.GetNodeFromPoint(point);

            if (node != null)
            {
				// The project is set only when the hit node itself is a project node.
				project = node.Tag as Project;               
            }
            else
                project = null;
        }

        /// <summary>
        /// Builds a job for the active machine or repository, starts it on the server behind a
        /// modal progress window, then shows the matching result report. Input is blocked and the
        /// wait cursor shown for the whole run, and the finally block restores both.
        /// </summary>
        private void RunOptimization()
        {
            UltraTreeNode vmNode = projectTreeView.ActiveNode;
            
            if (vmNode != null)
            {
                // A project node cannot be optimized directly; the user must pick a machine or a
                // repository.
                Project activeProject = vmNode.Tag as Project;
                if (activeProject != null)
                {
                    InvMessageBox.ShowWarning(this, Translator.GetString(GetType(), "NoCurrentVirtualMachineOrRepository"), MainForm.Instance().StandardDialogTitle);
                    return;
                }
                // For a machine under a repository this is null and is corrected below; for a
                // repository node it is the owning project.
                activeProject = vmNode.Parent.Tag as Project;
                Repository rep = null;
                VirtualMachine vm = vmNode.Tag as VirtualMachine;
                if (vm != null)
                    // This is vm
                {
                    if (activeProject == null)
                    {
                        // activeProject is repository
                        rep = vmNode.Parent.Tag as Repository;
                        activeProject = vmNode.Parent.Parent.Tag as Project;
                    }
                }
                else
                {
                    // Any node that is neither a project nor a machine is handled as a repository
                    // here.
                    rep = vmNode.Tag as Repository;
                }
                


                // Keeps the user out of the control while the job is built and run;
                // OnCommandCompleted also clears these flags.
                this.BlockInput = true;
                this.WaitCursor = true;
                try
                {
                    // Minus one stands for no repository when a machine sits directly under its
                    // project.
                    int repId = rep != null ? rep.Id : -1;
                    bool isRepository = vm == null;
                    // The count of machines is passed to the progress window: one for a machine,
                    // or the number the server reports for a repository.
                    int vmToProcess = 1;
                    // Create job for selected machine
                    IJob job = RemotingHelper.Instance().Server.CreateJob("Job1", DateTime.Now);
                    // A repository job is given the whole repository; a machine job a single
                    // machine id.
                    if (isRepository)
                    {
                        RepositoryId repositoryId = new RepositoryId(activeProject.Id, repId);
                        job.AddRepository(repositoryId);
                        // Asks the server how many machines the repository holds, so the progress
                        // window knows how many to expect.
                        vmToProcess = RemotingHelper.Instance().Server.GetRepositoryMachines(repositoryId).Count;
                    }
                    else
                        job.AddMachine(new VirtualMachineId(activeProject.Id, repId, vm.ID));
                    // The job contents are sent to the server before the optimization starts.
                    RemotingHelper.Instance().Server.UpdateJob(job);

                    // show the progress window
                    ProgressForm form = new ProgressForm(job, vmToProcess);
                    // The optimization is started after the progress window is initialized and
                    // before the window is shown modally, so the window follows the running job.
                    try
                    {
                        form.Initialize();

                        // run the optimization on the server
                        RemotingHelper.Instance().Server.StartOptimize(job);

                        form.ShowDialog();
                    }
                    finally
                    {
                        // close the form
                        if (form.Visible)
                            form.Close();
                        // The form is disposed, but its ServerAvailable and ResultStatus values
                        // are still read afterwards.
                        form.Dispose();
                    }
                    // A lost server connection ends the run with an error and no report.
                    if (!form.ServerAvailable)
                    {
                        InvMessageBox.ShowError(MainForm.Instance(),
                                                Translator.GetString("Error_ServerUnavailable"),
                                                MainForm.Instance().StandardDialogTitle);
                        return;
                    }

                    // Repository runs show the group report, or a warning when the report holds no
                    // machines.
                    if (isRepository)
                    {
                        GroupOptimizationReportForm groupForm = new GroupOptimizationReportForm();
                        groupForm.Initialize();

                        // A failed load of the group report returns without showing anything.
                        if (!groupForm.LoadFrom(new RepositoryId(activeProject.Id, repId)))
                            return;
                        // A repository without machines gets a warning instead of an empty report.
                        if (groupForm.MachineCount > 0)
                        {
                            groupForm.ShowDialog();
                        }
                        else
                        {
                            InvMessageBox.ShowWarning(this, Translator.GetString(GetType(), "EmptyRepository"),
                                                      MainForm.Instance().StandardDialogTitle);
                        }
                        // The group form is disposed before returning; repository runs skip the
                        // node update below.
                        groupForm.Dispose();
                        return;
                    }
                    else
                    {
                        // The same three-part id used for the job identifies the machine when the
                        // statistics are fetched.
                        VirtualMachineId id = new VirtualMachineId(activeProject.Id, repId, vm.ID);
                        IOptimizationStatistics optimizationStatistics = RemotingHelper.Instance().Server.GetLastSessionOptimizationStatistics(
                            id);
                        // A detailed report appears only when the last session touched at least
                        // one virtual disk; otherwise a result message is shown.
                        if (optimizationStatistics != null && optimizationStatistics.VirtualDiskCount > 0)
                        {
                            // Show report
                            DoneReportForm doneForm = new DoneReportForm();
                            doneForm.Initialize();
                            doneForm.SetReport(id, optimizationStatistics);
                            doneForm.ShowDialog();
                            doneForm.Dispose();
                        }
                        else
                            if (optimizationStatistics != null)
                            {
                                // The message key is built from the result stored in the
                                // statistics.
                                InvMessageBox.ShowInfo(MainForm.Instance(),
                                                       Translator.GetString("VirtualMachineOptimizationResult_" +
                                                                            optimizationStatistics.OptimizationResult),
                                                       MainForm.Instance().StandardDialogTitle);
                            }
                            else
                                InvMessageBox.ShowInfo(MainForm.Instance(),
                                                       Translator.GetString(
                                                           "VirtualMachineOptimizationResult_" + form.ResultStatus),
                                                       MainForm.Instance().StandardDialogTitle);
                    }

                    // Update node image
                    ProfilesTreeManager.UpdateNode(vmNode);

                    // Machine lists are reloaded only if they are visible, so the new statistics
                    // appear immediately.
                    if (listViewVMProperties.Visible)
                    {
                        listViewVMProperties.Load(vm, activeProject, rep);
                        optimizationStatisticsListView.Load(vm, activeProject, rep);
                    }
                }
                catch (GalacticaActivationException activationException)
                {
                    // Activation errors are mapped to their own message prefix; the catch order
                    // puts them before license errors.
                    MainForm.Instance().ShowExceptionNotification(
                        Translator.GetString(String.Format("ActivationErrorCode_{0}", activationException.ErrorCode)));
                    return;
                }
                catch (GalacticaLicenseException licenseException)
                {
                    // License errors end the run with a notification keyed by error code.
                    MainForm.Instance().ShowExceptionNotification(
                        Translator.GetString(String.Format("LicenseErrorCode_{0}", licenseException.ErrorCode)));
                    return;
                }
                catch (Exception exc)
                {
                    // Any other exception, including one during the job setup, goes to the
                    // standard handler.
                    MainForm.Instance().HandleStandardException(exc);
                    return;
                }
                finally
                {
                    // Runs on every exit, including the early returns inside the try.
                    this.BlockInput = false;
                    this.WaitCursor = false;
                }
            
            } else
            {
                // With no active node, the warning tells an empty tree apart from a tree where
                // nothing is active.
                if (projectTreeView.Nodes.Count == 0)
                    InvMessageBox.ShowWarning(this, Translator.GetString(GetType(), "EmptyProjectBrowser"), MainForm.Instance().StandardDialogTitle);
                else
                    InvMessageBox.ShowWarning(this, Translator.GetString(GetType(), "NoCurrentVirtualMachineOrRepository"), MainForm.Instance().StandardDialogTitle);
            }
        }

        /// <summary>
        /// Returns true when the host already has credentials on the server or the user entered new
        /// ones. Declining the dialog or any exception returns false, which stops the caller from
        /// adding the path.
        /// </summary>
        private bool CheckCredentialsSuccess(string path)
        {
            // Callers pass only paths starting with two backslashes; for \\host1\share the host
            // name is host1, as in OnItemChangeCredentials.
            int index = path.IndexOf('\\', 2);
            string computerName = path.Substring(2, index - 2);
            try
            {
                // Check whether the machine has credentials set
                bool hasCredentials = RemotingHelper.Instance().Server.HasComputerCredentials(computerName);
                // The server is asked before the length check; the dialog appears only for a
                // non-empty host name without stored credentials.
                if (computerName.Length > 0 && hasCredentials == false)
                {
                    // Ask the user for credentials to this computer
                    CredentialsDialog dialog = new CredentialsDialog();
                    dialog.Initialize();
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        // New credentials are stored for the whole host before the caller goes on.
                        RemotingHelper.Instance().Server.SetComputerCredentials(computerName, dialog.UserName, dialog.Password);
                    }
                    else 
                        return false;
                }
            }
            catch (GalacticaLicenseException licenseException)
            {
                // License errors stop the caller the same way a declined dialog does.
                MainForm.Instance().ShowExceptionNotification(
                    Translator.GetString(String.Format("LicenseErrorCode_{0}", licenseException.ErrorCode)));
                return false;
            }
            catch (Exception exc)
            {
                // Other failures in the check also make the caller stop.
                MainForm.Instance().HandleStandardException(exc);
                return false;
            }
            // A host that already had credentials passes without a dialog.
            return true;
        }

        /// <summary>
        /// Chooses the node to activate after removing the given one: the nearest unselected
        /// sibling after it, else the nearest before it, else its parent. If the parent is itself
        /// selected, the parent's own successor is used instead.
        /// </summary>
        private UltraTreeNode NextNodeToActivate(UltraTreeNode node)
        {
            if (node != null)
            {
                UltraTreeNode sibling = node;
                do
                {
                    // look for the sibling behind that is not selected
                    sibling = sibling.GetSibling(NodePosition.Next);
                }
                while (sibling != null && sibling.Selected);
                // if there's no sibling in the top level look for alone one below others
                if (sibling == null)
                {
                    sibling = node;
                    do
                    {
                        // With no free sibling after the node, the search runs backwards, so
                        // removing D from A, B, C, D with C selected gives B.
                        sibling = sibling.GetSibling(NodePosition.Previous);
                    }
                    while (sibling != null && sibling.Selected);
                }
                // if there's no sibling in the top level look for alone one under the parent
                if (sibling == null && node.Parent != null)
                {
                    // A selected parent may be removed as well, so the search repeats one level up
                    // instead of returning it.
                    sibling = node.Parent.Selected ? NextNodeToActivate(node.Parent) : node.Parent;
                }
                // May be null when the node has no free sibling and no parent, for example a lone
                // top-level node.
                return sibling;
            }
            // A null node has no successor.
            return null;
        }

        /// <summary>
        /// Maps the active node to its project node: a project returns itself, a repository its
        /// parent, and a machine its parent or grandparent. Null comes back when nothing is active
        /// or the Tag is none of the three types.
        /// </summary>
        private UltraTreeNode CurrentProjectNode()
        {
            UltraTreeNode activeNode = projectTreeView.ActiveNode;
            if (activeNode != null)
            {
                UltraTreeNode project = null;
                if (activeNode.Tag is Project) project = activeNode;
                else
                    if (activeNode.Tag is Repository) project = activeNode.Parent;
                    else
                        if (activeNode.Tag is VirtualMachine)
                        {
                            // A machine's parent is the project unless the machine sits inside a
                            // repository, in which case the grandparent is.
                            project = activeNode.Parent.Tag is Project ? activeNode.Parent : activeNode.Parent.Parent;
                        }
                        else return null;
                return project;
            }
            // No active node means no project to add to, which OnMachineAdded reports to the user.
            return null;
        }

        #endregion
    }
}
