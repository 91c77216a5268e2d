/*
 * Provides the jobs tab: a job list on the left, and on the right a schedule editor and a list of
 * machines and repositories for the active job. Activating a job binds both editors to that job's
 * schedule and collections. Switching jobs, closing the tab, running and explicit saving all pass
 * through SaveCurrentJobSettings, which can prompt and then push the job to the server with
 * UpdateJob. Two shared flags steer this flow: skipSaving silences the save prompt while items are
 * removed or rebuilt, and contentValid marks the list as stale while the tab is hidden.
 * UpdateControls recomputes which actions are enabled after each activation, job start and job
 * completion.
 */
#region Using directives

using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;

using Dravelin.Galactica.Server;
using Dravelin.Galactica.Server.Common;
using Dravelin.Galactica.Server.Common.Exceptions;
using Dravelin.Galactica.Server.Licensing;
using Dravelin.Galactica.Server.Tools.Protocol;
using Dravelin.Galactica.Client.Gui.Components;
using Dravelin.Galactica.Client.Objects.TaskManagement;
using Dravelin.Galactica.Client.Helpers;
using Dravelin.Galactica.Client.Properties;
using Project = Dravelin.Galactica.Client.Objects.TaskManagement.Project;

using Infragistics.Shared;
using Infragistics.Win;
using Infragistics.Win.UltraWinListView;

using Dravelin.Shared.Forms;
using Dravelin.Shared.Utils;
using Dravelin.Shared.Forms.Tips;

#endregion

namespace Dravelin.Galactica.Client.Gui
{
    public class JobControl : MainTabPage
    {
        #region Designer Code

        /// <summary>
        /// Owns the two context menus created with it, so disposing it in Dispose also releases
        /// them.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The left panel holds the job title, buttons and list. The right panel holds the schedule
        /// editor above the machine list.
        /// </summary>
        private InvSplitContainer splitContainerMain;
        private InvPanel panelProfileButtons;
        private InvButton addJobButton;
        private InvButton removeJobButton;
        /// <summary>
        /// Supplies CurrentItem and CurrentJob, which every action here reads to find the job it
        /// works on.
        /// </summary>
        private JobListView jobListView;
        private InvTitle titleJobs;
        private InvPanel upperRightPanel; 
        private RecurrentSettingsEditor jobRecurrenceEditor;
        private InvTitle titleSchedule;
        private InvPanel lowerRightPanel;
        private InvPanel invPanelMachineCommands;
        private InvButton addMachineButton;
        private InvButton removeMachineButton;
        /// <summary>
        /// Items carry a VirtualMachineId or a RepositoryId in their Tag. RunRemovingMachine and
        /// OnViewSettings branch on this.
        /// </summary>
        private JobMachinesView machineListView;
        private InvTitle titleMachines;

        /// <summary>
        /// Both menus are assigned to their lists' ContextMenuStrip in InitializeComponent and
        /// share click handlers with the matching buttons.
        /// </summary>
        private ContextMenuStrip jobContextMenu;
        private ContextMenuStrip machineContextMenu;

        private ToolStripMenuItem jobAddMenuItem;
        private ToolStripMenuItem jobRemoveMenuItem;
        private ToolStripMenuItem machineAddMenuItem;
        private ToolStripMenuItem machineRemoveMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem machineViewSettingsMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem jobRunMenuItem;
        private ToolStripMenuItem jobStopMenuItem;
        private ToolStripMenuItem jobRenameMenuItem;
        private ToolStripSeparator toolStripSeparator3;

        /// <summary>
        /// Sizes the split after layout. The left pane gets at least 170 px. If more than 200 px
        /// remain, the right pane gets at least 200 px and the splitter sits at 225 or less. For a
        /// width of 730, 730-200=530 is above 225, so the splitter goes to 225. For a width of 300,
        /// the remainder is 130, so the right pane's minimum becomes 130 and the splitter sits at
        /// 170.
        /// </summary>
        protected override void TuneControl()
        {
            base.TuneControl();
            
            splitContainerMain.Panel1MinSize = 170;
            int leftPanelDelta = splitContainerMain.Width - splitContainerMain.Panel1MinSize;
            if (leftPanelDelta > 200)
            {
                splitContainerMain.Panel2MinSize = 200;
                leftPanelDelta = splitContainerMain.Width - splitContainerMain.Panel2MinSize;
                splitContainerMain.SplitterDistance = (leftPanelDelta > 225) ? 225 : leftPanelDelta;
            }
            else
            {
                splitContainerMain.Panel2MinSize = leftPanelDelta;
                splitContainerMain.SplitterDistance = splitContainerMain.Panel1MinSize;
            }
        }

        /// <summary>
        /// Disposes the designer container first and then the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Layout and painting are suspended on every container before children are added, and
        /// resumed only at the end. The Text values assigned here for titles, menu items and column
        /// headers are overwritten by Translate.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinListView.UltraListViewSubItemColumn ultraListViewSubItemColumn1 = new Infragistics.Win.UltraWinListView.UltraListViewSubItemColumn("SubItemColumn 0");
            this.splitContainerMain = new Dravelin.Shared.Forms.InvSplitContainer();
            this.panelProfileButtons = new Dravelin.Shared.Forms.InvPanel();
            this.addJobButton = new Dravelin.Shared.Forms.InvButton();
            this.removeJobButton = new Dravelin.Shared.Forms.InvButton();
            this.titleJobs = new Dravelin.Shared.Forms.InvTitle();
            this.jobListView = new Dravelin.Galactica.Client.Gui.Components.JobListView();
            this.jobContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.jobRunMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.jobStopMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.jobAddMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.jobRemoveMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.jobRenameMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lowerRightPanel = new Dravelin.Shared.Forms.InvPanel();
            this.invPanelMachineCommands = new Dravelin.Shared.Forms.InvPanel();
            this.addMachineButton = new Dravelin.Shared.Forms.InvButton();
            this.removeMachineButton = new Dravelin.Shared.Forms.InvButton();
            this.machineListView = new Dravelin.Galactica.Client.Gui.Components.JobMachinesView();
            this.machineContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.machineAddMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.machineRemoveMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.machineViewSettingsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.titleMachines = new Dravelin.Shared.Forms.InvTitle();
            this.upperRightPanel = new Dravelin.Shared.Forms.InvPanel();
            this.jobRecurrenceEditor = new Dravelin.Galactica.Client.Gui.Components.RecurrentSettingsEditor();
            this.titleSchedule = new Dravelin.Shared.Forms.InvTitle();
            this.splitContainerMain.Panel1.SuspendLayout();
            this.splitContainerMain.Panel2.SuspendLayout();
            this.splitContainerMain.SuspendLayout();
            this.panelProfileButtons.SuspendLayout();
            this.jobListView.BeginInit();
            this.jobContextMenu.SuspendLayout();
            this.lowerRightPanel.SuspendLayout();
            this.invPanelMachineCommands.SuspendLayout();
            this.machineListView.BeginInit();
            this.machineContextMenu.SuspendLayout();
            this.upperRightPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainerMain
            // 
            this.splitContainerMain.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom) 
                        | AnchorStyles.Left) 
                        | AnchorStyles.Right;
            this.splitContainerMain.Location = new System.Drawing.Point(0, 0);
            this.splitContainerMain.Name = "splitContainerMain";
            // 
            // splitContainerMain.Panel1
            // 
            this.splitContainerMain.Panel1.Controls.Add(this.panelProfileButtons);
            this.splitContainerMain.Panel1.Controls.Add(this.titleJobs);
            this.splitContainerMain.Panel1.Controls.Add(this.jobListView);
            this.splitContainerMain.Panel1MinSize = 170;
            // 
            // splitContainerMain.Panel2
            // 
            this.splitContainerMain.Panel2.Controls.Add(this.lowerRightPanel);
            this.splitContainerMain.Panel2.Controls.Add(this.upperRightPanel);
            this.splitContainerMain.Size = new System.Drawing.Size(730, 471);
            this.splitContainerMain.SplitterDistance = 250;
            this.splitContainerMain.TabIndex = 3;
            this.splitContainerMain.TabStop = false;
            // 
            // panelProfileButtons
            // 
            this.panelProfileButtons.Controls.Add(this.addJobButton);
            this.panelProfileButtons.Controls.Add(this.removeJobButton);
            this.panelProfileButtons.Dock = DockStyle.Top;
            this.panelProfileButtons.Location = new System.Drawing.Point(0, 22);
            this.panelProfileButtons.Name = "panelProfileButtons";
            this.panelProfileButtons.Size = new System.Drawing.Size(250, 30);
            this.panelProfileButtons.TabIndex = 1;
            this.panelProfileButtons.TabStop = true;
            // 
            // addJobButton
            // 
            appearance1.BorderColor = System.Drawing.Color.Transparent;
            appearance1.BorderColor3DBase = System.Drawing.Color.Transparent;
            appearance1.Image = global::Dravelin.Galactica.Client.Properties.Resources.AddProfile;
            appearance1.ImageHAlign = Infragistics.Win.HAlign.Center;
            appearance1.ImageVAlign = Infragistics.Win.VAlign.Middle;
            this.addJobButton.Appearance = appearance1;
            this.addJobButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.FlatBorderless;
            this.addJobButton.ImageSize = new System.Drawing.Size(12, 12);
            this.addJobButton.Location = new System.Drawing.Point(0, 3);
            this.addJobButton.Margin = new Padding(0);
            this.addJobButton.Name = "addJobButton";
            this.addJobButton.ShowFocusRect = false;
            this.addJobButton.ShowOutline = false;
            this.addJobButton.Size = new System.Drawing.Size(26, 26);
            this.addJobButton.TabIndex = 5;
            // 
            // removeJobButton
            // 
            appearance2.BorderColor = System.Drawing.Color.Transparent;
            appearance2.BorderColor3DBase = System.Drawing.Color.Transparent;
            appearance2.Image = global::Dravelin.Galactica.Client.Properties.Resources.delete_2;
            appearance2.ImageHAlign = Infragistics.Win.HAlign.Center;
            appearance2.ImageVAlign = Infragistics.Win.VAlign.Middle;
            this.removeJobButton.Appearance = appearance2;
            this.removeJobButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.FlatBorderless;
            this.removeJobButton.ImageSize = new System.Drawing.Size(12, 12);
            this.removeJobButton.Location = new System.Drawing.Point(32, 3);
            this.removeJobButton.Margin = new Padding(0);
            this.removeJobButton.Name = "removeJobButton";
            this.removeJobButton.ShowFocusRect = false;
            this.removeJobButton.ShowOutline = false;
            this.removeJobButton.Size = new System.Drawing.Size(26, 26);
            this.removeJobButton.TabIndex = 8;
            // 
            // titleJobs
            // 
            this.titleJobs.Location = new System.Drawing.Point(0, 0);
            this.titleJobs.Name = "titleJobs";
            this.titleJobs.Size = new System.Drawing.Size(250, 22);
            this.titleJobs.TabIndex = 10;
            this.titleJobs.Text = "titleJobs";
            // 
            // jobListView
            // 
            this.jobListView.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom) 
                        | AnchorStyles.Left) 
                        | AnchorStyles.Right;
            this.jobListView.Checkable = false;
            this.jobListView.ContextMenuStrip = this.jobContextMenu;
            this.jobListView.Editable = true;            
            this.jobListView.ItemSettings.AllowEdit = Infragistics.Win.DefaultableBoolean.True;            
            this.jobListView.ItemSettings.HideSelection = false;
            this.jobListView.ItemSettings.SelectionType = Infragistics.Win.UltraWinListView.SelectionType.Single;            
            this.jobListView.Location = new System.Drawing.Point(0, 52);
            this.jobListView.Name = "jobListView";
            this.jobListView.Size = new System.Drawing.Size(251, 419);
            this.jobListView.TabIndex = 2;
            this.jobListView.Text = "jobListView";
            this.jobListView.View = Infragistics.Win.UltraWinListView.UltraListViewStyle.List;
            // 
            // jobContextMenu
            // 
            this.jobContextMenu.Items.AddRange(new ToolStripItem[] {
                    this.jobRunMenuItem,
                    this.jobStopMenuItem,
                    this.toolStripSeparator2,
                    this.jobAddMenuItem,
                    this.jobRemoveMenuItem,
                    this.toolStripSeparator3,
                    this.jobRenameMenuItem});
            this.jobContextMenu.Name = "jobContextMenu";
            this.jobContextMenu.Size = new System.Drawing.Size(179, 126);
            // 
            // jobRunMenuItem
            // 
            this.jobRunMenuItem.Image = global::Dravelin.Galactica.Client.Properties.Resources.toolbutton_run;
            this.jobRunMenuItem.Name = "jobRunMenuItem";
            this.jobRunMenuItem.Size = new System.Drawing.Size(178, 22);
            this.jobRunMenuItem.Text = "jobRunMenuItem";
            // 
            // jobStopMenuItem
            // 
            this.jobStopMenuItem.Image = global::Dravelin.Galactica.Client.Properties.Resources.toolbutton_stop;
            this.jobStopMenuItem.Name = "jobStopMenuItem";
            this.jobStopMenuItem.Size = new System.Drawing.Size(178, 22);
            this.jobStopMenuItem.Text = "jobStopMenuItem";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(175, 6);
            // 
            // jobAddMenuItem
            // 
            this.jobAddMenuItem.Image = global::Dravelin.Galactica.Client.Properties.Resources.AddProfile;
            this.jobAddMenuItem.ImageScaling = ToolStripItemImageScaling.None;
            this.jobAddMenuItem.Name = "jobAddMenuItem";
            this.jobAddMenuItem.Size = new System.Drawing.Size(178, 22);
            this.jobAddMenuItem.Text = "jobAddMenuItem";
            // 
            // jobRemoveMenuItem
            // 
            this.jobRemoveMenuItem.Image = global::Dravelin.Galactica.Client.Properties.Resources.delete_2;
            this.jobRemoveMenuItem.ImageScaling = ToolStripItemImageScaling.None;
            this.jobRemoveMenuItem.Name = "jobRemoveMenuItem";
            this.jobRemoveMenuItem.Size = new System.Drawing.Size(178, 22);
            this.jobRemoveMenuItem.Text = "jobRemoveMenuItem";
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(175, 6);
            // 
            // jobRenameMenuItem
            // 
            this.jobRenameMenuItem.Image = global::Dravelin.Galactica.Client.Properties.Resources.prop_rename;
            this.jobRenameMenuItem.Name = "jobRenameMenuItem";
            this.jobRenameMenuItem.Size = new System.Drawing.Size(178, 22);
            this.jobRenameMenuItem.Text = "jobRenameMenuItem";
            // 
            // lowerRightPanel
            // 
            this.lowerRightPanel.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom) 
                        | AnchorStyles.Left) 
                        | AnchorStyles.Right;
            this.lowerRightPanel.Controls.Add(this.invPanelMachineCommands);
            this.lowerRightPanel.Controls.Add(this.machineListView);
            this.lowerRightPanel.Controls.Add(this.titleMachines);
            this.lowerRightPanel.Location = new System.Drawing.Point(0, 229);
            this.lowerRightPanel.Name = "lowerRightPanel";
            this.lowerRightPanel.Size = new System.Drawing.Size(476, 242);
            this.lowerRightPanel.TabIndex = 1;
            // 
            // invPanelMachineCommands
            // 
            this.invPanelMachineCommands.Controls.Add(this.addMachineButton);
            this.invPanelMachineCommands.Controls.Add(this.removeMachineButton);
            this.invPanelMachineCommands.Dock = DockStyle.Top;
            this.invPanelMachineCommands.Location = new System.Drawing.Point(0, 22);
            this.invPanelMachineCommands.Name = "invPanelMachineCommands";
            this.invPanelMachineCommands.Size = new System.Drawing.Size(476, 30);
            this.invPanelMachineCommands.TabIndex = 5;
            this.invPanelMachineCommands.TabStop = true;
            // 
            // addMachineButton
            // 
            appearance3.BorderColor = System.Drawing.Color.Transparent;
            appearance3.BorderColor3DBase = System.Drawing.Color.Transparent;
            appearance3.Image = global::Dravelin.Galactica.Client.Properties.Resources.AddProfile;
            appearance3.ImageHAlign = Infragistics.Win.HAlign.Center;
            appearance3.ImageVAlign = Infragistics.Win.VAlign.Middle;
            this.addMachineButton.Appearance = appearance3;
            this.addMachineButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.FlatBorderless;
            this.addMachineButton.ImageSize = new System.Drawing.Size(12, 12);
            this.addMachineButton.Location = new System.Drawing.Point(0, 3);
            this.addMachineButton.Margin = new System.Windows.Forms.Padding(0);
            this.addMachineButton.Name = "addMachineButton";
            this.addMachineButton.ShowFocusRect = false;
            this.addMachineButton.ShowOutline = false;
            this.addMachineButton.Size = new System.Drawing.Size(26, 26);
            this.addMachineButton.TabIndex = 5;
            // 
            // removeMachineButton
            // 
            appearance4.BorderColor = System.Drawing.Color.Transparent;
            appearance4.BorderColor3DBase = System.Drawing.Color.Transparent;
            appearance4.Image = global::Dravelin.Galactica.Client.Properties.Resources.delete_2;
            appearance4.ImageHAlign = Infragistics.Win.HAlign.Center;
            appearance4.ImageVAlign = Infragistics.Win.VAlign.Middle;
            this.removeMachineButton.Appearance = appearance4;
            this.removeMachineButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.FlatBorderless;
            this.removeMachineButton.ImageSize = new System.Drawing.Size(12, 12);
            this.removeMachineButton.Location = new System.Drawing.Point(32, 3);
            this.removeMachineButton.Margin = new System.Windows.Forms.Padding(0);
            this.removeMachineButton.Name = "removeMachineButton";
            this.removeMachineButton.ShowFocusRect = false;
            this.removeMachineButton.ShowOutline = false;
            this.removeMachineButton.Size = new System.Drawing.Size(26, 26);
            this.removeMachineButton.TabIndex = 8;
            // 
            // machineListView
            // 
            this.machineListView.AllowDrop = true;
            this.machineListView.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom) 
                        | AnchorStyles.Left) 
                        | AnchorStyles.Right;
            this.machineListView.ContextMenuStrip = this.machineContextMenu;            
            this.machineListView.ItemSettings.HideSelection = false;
            this.machineListView.Location = new System.Drawing.Point(-1, 52);
            this.machineListView.MainColumn.Text = "ProjectColumnHeader";
            this.machineListView.MainColumn.Width = 100;
            this.machineListView.Name = "machineListView";
            this.machineListView.Size = new System.Drawing.Size(475, 190);         
            ultraListViewSubItemColumn1.Key = "SubItemColumn 0";
            ultraListViewSubItemColumn1.Text = "Virtual MachineColumnHeader";
            ultraListViewSubItemColumn1.Width = 200;
            this.machineListView.SubItemColumns.AddRange(new Infragistics.Win.UltraWinListView.UltraListViewSubItemColumn[] {
                    ultraListViewSubItemColumn1});
            this.machineListView.TabIndex = 6;
            this.machineListView.Text = "invListView2";
            this.machineListView.View = Infragistics.Win.UltraWinListView.UltraListViewStyle.Details;
            this.machineListView.ViewSettingsDetails.AllowColumnMoving = false;
            this.machineListView.ViewSettingsDetails.FullRowSelect = true;
            // 
            // machineContextMenu
            // 
            this.machineContextMenu.Items.AddRange(new ToolStripItem[] {
                    this.machineAddMenuItem,
                    this.machineRemoveMenuItem,
                    this.toolStripSeparator1,
                    this.machineViewSettingsMenuItem});
            this.machineContextMenu.Name = "machineContextMenu";
            this.machineContextMenu.Size = new System.Drawing.Size(226, 76);
            // 
            // machineAddMenuItem
            // 
            this.machineAddMenuItem.Image = global::Dravelin.Galactica.Client.Properties.Resources.AddProfile;
            this.machineAddMenuItem.ImageScaling = ToolStripItemImageScaling.None;
            this.machineAddMenuItem.Name = "machineAddMenuItem";
            this.machineAddMenuItem.Size = new System.Drawing.Size(225, 22);
            this.machineAddMenuItem.Text = "machineAddMenuItem";
            // 
            // machineRemoveMenuItem
            // 
            this.machineRemoveMenuItem.Image = global::Dravelin.Galactica.Client.Properties.Resources.delete_2;
            this.machineRemoveMenuItem.ImageScaling = ToolStripItemImageScaling.None;
            this.machineRemoveMenuItem.Name = "machineRemoveMenuItem";
            this.machineRemoveMenuItem.Size = new System.Drawing.Size(225, 22);
            this.machineRemoveMenuItem.Text = "machineRemoveMenuItem";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(222, 6);
            // 
            // machineViewSettingsMenuItem
            // 
            this.machineViewSettingsMenuItem.Image = global::Dravelin.Galactica.Client.Properties.Resources.prop_service;
            this.machineViewSettingsMenuItem.Name = "machineViewSettingsMenuItem";
            this.machineViewSettingsMenuItem.Size = new System.Drawing.Size(225, 22);
            this.machineViewSettingsMenuItem.Text = "machineViewSettingsMenuItem";
            // 
            // titleMachines
            // 
            this.titleMachines.Location = new System.Drawing.Point(0, 0);
            this.titleMachines.Name = "titleMachines";
            this.titleMachines.Size = new System.Drawing.Size(476, 22);
            this.titleMachines.TabIndex = 0;
            this.titleMachines.Text = "invTitle2";
            // 
            // upperRightPanel
            // 
            this.upperRightPanel.Anchor = (AnchorStyles.Top | AnchorStyles.Left) 
                        | AnchorStyles.Right;
            this.upperRightPanel.Controls.Add(this.jobRecurrenceEditor);
            this.upperRightPanel.Controls.Add(this.titleSchedule);
            this.upperRightPanel.Location = new System.Drawing.Point(0, 0);
            this.upperRightPanel.Name = "upperRightPanel";
            this.upperRightPanel.Size = new System.Drawing.Size(476, 229);
            this.upperRightPanel.TabIndex = 0;
            // 
            // jobRecurrenceEditor
            // 
            this.jobRecurrenceEditor.Data = null;
            this.jobRecurrenceEditor.Location = new System.Drawing.Point(0, 22);
            this.jobRecurrenceEditor.Name = "jobRecurrenceEditor";
            this.jobRecurrenceEditor.Size = new System.Drawing.Size(476, 207);
            this.jobRecurrenceEditor.TabIndex = 4;
            // 
            // titleSchedule
            // 
            this.titleSchedule.Location = new System.Drawing.Point(0, 0);
            this.titleSchedule.Name = "titleSchedule";
            this.titleSchedule.Size = new System.Drawing.Size(476, 22);
            this.titleSchedule.TabIndex = 0;
            this.titleSchedule.Text = "invTitle1";
            // 
            // JobControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainerMain);
            this.Name = "JobControl";
            this.Size = new System.Drawing.Size(730, 471);
            this.splitContainerMain.Panel1.ResumeLayout(false);
            this.splitContainerMain.Panel2.ResumeLayout(false);
            this.splitContainerMain.ResumeLayout(false);
            this.panelProfileButtons.ResumeLayout(false);
            this.jobListView.EndInit();
            this.jobContextMenu.ResumeLayout(false);
            this.lowerRightPanel.ResumeLayout(false);
            this.invPanelMachineCommands.ResumeLayout(false);
            this.machineListView.EndInit();
            this.machineContextMenu.ResumeLayout(false);
            this.upperRightPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #endregion

        /// <summary>
        /// False means the job list is out of date. InvalidateJobs and OnJobCompleted clear it
        /// while the tab is hidden, and InvalidateJobsImpl sets it back.
        /// </summary>
        private bool contentValid = true;
        /// <summary>
        /// While true, OnJobListViewItemActivating lets an activation go ahead without asking to
        /// save. Every place that sets it resets it in a finally block.
        /// </summary>
        private bool skipSaving = false;
        /// <summary>
        /// Holds the single open browser window, or null. It is set in OnAddMachine and cleared
        /// only by OnMachineBrowserClosed.
        /// </summary>
        private VirtualMachineBrowserForm machineBrowser = null;

        /// <summary>
        /// Only builds the control tree. Handlers are attached separately in InitEventHandlers, and
        /// the list is filled in InitChildControls.
        /// </summary>
        public JobControl()
        {            
            InitializeComponent();
        }

        /// <summary>
        /// Loads the jobs and hooks the list's own handlers, which OnClosed later detaches. The
        /// schedule editor stays hidden until a job becomes current, and UpdateControls then sets
        /// the action states for whatever job InitList left current.
        /// </summary>
        protected override void InitChildControls()
        {
            jobListView.Editable = true;
            jobListView.InitList();
            jobListView.AttachEventHandlers();

            jobRecurrenceEditor.Initialize();
            jobRecurrenceEditor.Hide();

            // Replaces the designer's main column width of 100.
            machineListView.MainColumn.Width = 120;

            UpdateControls();
        }

        /// <summary>
        /// Each button and its context-menu twin share a handler, so both entry points behave the
        /// same. Only the job Delete key is gated on the remove button being enabled.
        /// </summary>
        protected override void InitEventHandlers()
        {
            jobListView.ItemActivating += OnJobListViewItemActivating;
            jobListView.ItemActivated += OnJobListViewItemActivated;
            jobListView.JobStarted += OnJobStarted;
            jobListView.JobCompleted += OnJobCompleted;
            jobListView.KeyDown += OnJobKeyDown;

            machineListView.DragOver += OnMachineListViewDragOver;
            machineListView.DragDrop += OnMachineListViewDragDrop;
            machineListView.ItemSelectionChanged += OnMachineListViewItemSelectionChanged;
            machineListView.ItemActivated += OnMachineListViewItemActivated;
            machineListView.KeyDown += OnMachineKeyDown;

            addJobButton.Click += OnAddJob;
            removeJobButton.Click += OnRemoveJob;
            addMachineButton.Click += OnAddMachine;
            removeMachineButton.Click += OnRemoveMachine;

            jobAddMenuItem.Click += OnAddJob;
            jobRemoveMenuItem.Click += OnRemoveJob;
            jobRunMenuItem.Click += OnRunJob;
            jobStopMenuItem.Click += OnStopJob;
            jobRenameMenuItem.Click += OnRenameJob;

            machineAddMenuItem.Click += OnAddMachine;
            machineRemoveMenuItem.Click += OnRemoveMachine;
            machineViewSettingsMenuItem.Click += OnViewSettings;
        }

        /// <summary>
        /// Titles, headers and menu texts use keys scoped to this type, while tooltips use shared
        /// keys. Each call replaces baloon with a new BalloonTip anchored to the add-job button.
        /// </summary>
        public override void Translate()
        {
            titleJobs.Text = Translator.GetString(GetType(), "TitleJobs");
            titleSchedule.Text = Translator.GetString(GetType(), "TitleSchedule");
            titleMachines.Text = Translator.GetString(GetType(), "TitleMachines");

            machineListView.MainColumn.Text = Translator.GetString(GetType(), "MachineListViewHeader0");
            machineListView.SubItemColumns[0].Text = Translator.GetString(GetType(), "MachineListViewHeader1");

            jobAddMenuItem.Text = Translator.GetString(GetType(), "ContextAddJob");
            jobRemoveMenuItem.Text = Translator.GetString(GetType(), "ContextRemoveJob");
            jobRunMenuItem.Text = Translator.GetString(GetType(), "ContextRunJob");
            jobStopMenuItem.Text = Translator.GetString(GetType(), "ContextStopJob");
            jobRenameMenuItem.Text = Translator.GetString(GetType(), "ContextRenameJob");

            machineAddMenuItem.Text = Translator.GetString(GetType(), "ContextAddMachine");
            machineRemoveMenuItem.Text = Translator.GetString(GetType(), "ContextRemoveMachine");
            machineViewSettingsMenuItem.Text = Translator.GetString(GetType(), "ContextViewMachineSettings");

            ToolTipManager.SetToolTip(addJobButton, new InvToolTipInfo(Translator.GetString("ToolTip_AddJob")));
            ToolTipManager.SetToolTip(removeJobButton, new InvToolTipInfo(Translator.GetString("ToolTip_RemoveJob")));
            ToolTipManager.SetToolTip(addMachineButton, new InvToolTipInfo(Translator.GetString("ToolTip_AddMachine")));
            ToolTipManager.SetToolTip(removeMachineButton, new InvToolTipInfo(Translator.GetString("ToolTip_RemoveMachine")));

            baloon = new BalloonTip(addJobButton, string.Empty, Translator.GetString(GetType(), "BaloonMessage"));
            baloon.MaxWidth = 300;
            baloon.Placement = BalloonTip.BalloonPlacement.BottomLeft;
        }

        /// <summary>
        /// A stale list, caused by InvalidateJobs or job completion while the tab was hidden, is
        /// rebuilt now. Otherwise only a repaint is needed.
        /// </summary>
        public override void OnActivated()
        {
            if (contentValid)
            {                
                jobListView.Invalidate();
            }
            else
            {
                InvalidateJobsImpl();
            }
        }

        /// <summary>
        /// The browser is closed on leaving the tab so it does not outlive the tab's active job.
        /// </summary>
        public override void OnDeactivating()
        {
            if (machineBrowser != null)
            {
                machineBrowser.Close();
            }
        }

        /// <summary>
        /// Undoes the AttachEventHandlers call made in InitChildControls.
        /// </summary>
        public override void OnClosed()
        {
            jobListView.DetachEventHandlers();
        }

        /// <summary>
        /// The tab may close only if pending edits are saved or discarded, with confirmation and
        /// without warnings.
        /// </summary>
        public override bool CanClose()
        {
            return SaveCurrentJobSettings(true, false);
        }

        /// <summary>
        /// Takes the same path as the run menu item, including the save prompt and its warnings.
        /// </summary>
        public override void OnRun()
        {
            RunCurrentJob();
        }

        /// <summary>
        /// An explicit save skips the confirmation but warns when there is no current job or the
        /// job is running.
        /// </summary>
        public override void OnSave()
        {
            SaveCurrentJobSettings(false, true);
        }

        #region Event handling methods

        /// <summary>
        /// Delete is not gated here. RunRemovingMachine does nothing when the selection is empty,
        /// and otherwise asks for confirmation.
        /// </summary>
        private void OnMachineKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                RunRemovingMachine();
            }
        }        

        private void OnJobKeyDown(object sender, KeyEventArgs e)
        {
            // As the remove button and menu, Delete removes no running job.
            if (e.KeyCode == Keys.Delete && removeJobButton.Enabled)
            {
                RunRemovingJob();
            }
        }

        /// <summary>
        /// AddItem may return null, and then nothing changes. Otherwise the new job is made active
        /// and the main form's schedule is refreshed.
        /// </summary>
        private void OnAddJob(object sender, EventArgs e)
        {
            UltraListViewItem item = jobListView.AddItem();
            if (null != item)
            {
                jobListView.ActiveItem = item;
                MainForm.Instance().UpdateSchedule();
            }
        }        

        private void OnRemoveJob(object sender, EventArgs e)
        {
            RunRemovingJob();
        }

        private void OnRunJob(object sender, EventArgs e)
        {
            RunCurrentJob();
        }

        /// <summary>
        /// A stop request is sent only for a running job. Server errors go to the standard handler.
        /// </summary>
        private void OnStopJob(object sender, EventArgs e)
        {
            // A missing current item or a job that is not running makes this a no-op. Nothing in
            // the UI is changed here.
            JobListViewItem item = jobListView.CurrentItem;
            if (item != null && item.JobRunning)
            {
                try
                {
                    RemotingHelper.Instance().Server.StopOptimize(item.Job);
                }
                catch (Exception ex)
                {
                    MainForm.Instance().HandleStandardException(ex);
                }
            }
        }

        /// <summary>
        /// Starts an in-place rename. The edit is ended later by SaveCurrentJobSettings,
        /// RunCurrentJob or RemoveCurrentJob.
        /// </summary>
        private void OnRenameJob(object sender, EventArgs e)
        {
            if (null != jobListView.ActiveItem)
            {
                jobListView.ActiveItem.BeginEdit();
            }
        }

        /// <summary>
        /// Only one browser window exists at a time. A second request brings it to the front. The
        /// field is cleared in OnMachineBrowserClosed.
        /// </summary>
        private void OnAddMachine(object sender, EventArgs e)
        {
            if (null == machineBrowser)
            {
                // The tip is shown only when a new browser is created, not when an existing one is
                // brought forward.
                Tip.Show("VMBrowser", false, null, ObbenoProtocol.IsFreeware() == 0);
                machineBrowser = new VirtualMachineBrowserForm();
                machineBrowser.Initialize();
                machineBrowser.LoadMachines();

                Point location = MainForm.Instance().Location;
                // The browser is docked to the left of the main window when there is room on
                // screen there. Otherwise it is centered and sized to this control's height.
                if (location.X > machineBrowser.Width)
                {
                    // For example, with the main window at X=500 and a browser 300 px wide, 500 >
                    // 300, so the browser opens at X=200 on the same Y, with the main window's
                    // height.
                    Point point = new Point(location.X - machineBrowser.Width, location.Y);
                    machineBrowser.StartPosition = FormStartPosition.Manual;
                    machineBrowser.Location = point;
                    machineBrowser.Height = MainForm.Instance().Height;
                }
                else
                {
                    machineBrowser.StartPosition = FormStartPosition.CenterParent;
                    machineBrowser.Height = Height;
                }
                // Handlers are attached before Show. The closed handler clears machineBrowser so
                // that a later request creates a fresh window.
                machineBrowser.FormClosed += OnMachineBrowserClosed;
                machineBrowser.MachineAdded += OnMachineBrowserMachineAdded;
                machineBrowser.ProjectAdded += OnMachineBrowserProjectAdded;
                machineBrowser.RepositoryAdded += OnMachineBrowserRepositoryAdded;

                machineBrowser.Show();
            }
            else
            {
                machineBrowser.BringToFront();
            }
        }

        private void OnRemoveMachine(object sender, EventArgs e)
        {
            RunRemovingMachine();
        }

        /// <summary>
        /// This falls back to the first selected item when none is active. Any tag that is not a
        /// VirtualMachineId is treated as a RepositoryId.
        /// </summary>
        private void OnViewSettings(object sender, EventArgs e)
        {
            UltraListViewItem viewedItem = machineListView.ActiveItem;
            if (null == viewedItem)
            {
                if (machineListView.SelectedItems.Count == 0)
                {
                    return;
                }
                else
                {
                    viewedItem = machineListView.SelectedItems[0];
                }
            }

            if (viewedItem.Tag is VirtualMachineId)
            {
                MainForm.Instance().ShowVirtualMachineSettings((VirtualMachineId)viewedItem.Tag);
            }
            else
            {
                MainForm.Instance().ShowRepositorySettings((RepositoryId)viewedItem.Tag);
            }
        }

        /// <summary>
        /// Every change of the active job goes through the save prompt. Cancelling it keeps the old
        /// job active. Removal, invalidation and server-side completion set skipSaving so that no
        /// prompt appears for a job that is going away.
        /// </summary>
        private void OnJobListViewItemActivating(object sender, ItemActivatingEventArgs e)
        {
            if (!skipSaving)
            {
                e.Cancel = !CanClose();
            }            
        }

        /// <summary>
        /// With no current job, both detail panes are unbound. Otherwise they are bound to the
        /// job's schedule and its machine and repository collections.
        /// </summary>
        private void OnJobListViewItemActivated(object sender, ItemActivatedEventArgs e)
        {
            IJob currentJob = jobListView.CurrentJob;

            if (null == currentJob)
            {
                jobRecurrenceEditor.Data = null;
                machineListView.SetData(null, null);                
            }
            else
            {
                jobRecurrenceEditor.Data = currentJob.Schedule;
                machineListView.SetData(currentJob.Machines, currentJob.Repositories);
                // The selection is reset to just the activated item, so the highlight follows the
                // active job.
                jobListView.SelectedItems.Clear();
                jobListView.SelectedItems.Add(e.Item);
            }
            // Shows or hides the editor and enables actions according to the new job's running
            // state.
            UpdateControls();
        }

        private void OnMachineBrowserClosed(object sender, FormClosedEventArgs e)
        {
            // Lets OnAddMachine create a new browser next time, and stops UpdateControls and
            // OnDeactivating from closing a window that is gone.
            machineBrowser = null;
        }

        /// <summary>
        /// Items added from the browser are ignored when no job is active, because the machine list
        /// then has no data bound.
        /// </summary>
        private void OnMachineBrowserMachineAdded(object sender, VirtualMachineBrowserForm.AddMachineEventArgs e)
        {
            if (jobListView.CurrentJob != null)
            {
                // The machine entry carries its project name, machine name and system type, as in
                // AddProject.
                machineListView.AddNode(e.Id, e.ProjectName, e.MachineName, e.Type);
            }
        }

        /// <summary>
        /// Unlike machine and repository additions, a project is added without checking for a
        /// current job.
        /// </summary>
        private void OnMachineBrowserProjectAdded(object sender, Project project)
        {
            AddProject(project);
        }

        private void OnMachineBrowserRepositoryAdded(object sender, VirtualMachineBrowserForm.AddRepositoryEventArgs e)
        {
            if (jobListView.CurrentJob != null)
            {
                machineListView.AddNode(e.Id, e.ProjectName, e.RepositoryName);
            }
        }

        /// <summary>
        /// Projects, single machines and repositories are accepted, and each is copied into the
        /// list. Other data is refused.
        /// </summary>
        private void OnMachineListViewDragOver(object sender, DragEventArgs e)
        {            
            DataObject dataObject = e.Data as DataObject;
            // This instance is created only to obtain the Project type for the format check.
            Project project = new Project();
                        
            if (dataObject.GetDataPresent(project.GetType()))
            {
                // All three accepted kinds give the same Copy effect, and the drop handler decides
                // which one is present.
                e.Effect = DragDropEffects.Copy;
            }
            else if (dataObject.GetDataPresent(typeof(VirtualMachineBrowserForm.AddMachineEventArgs)))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else if (dataObject.GetDataPresent(typeof(VirtualMachineBrowserForm.AddRepositoryEventArgs)))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Drop formats are checked in order: project, machine, repository. The first match is
        /// used.
        /// </summary>
        private void OnMachineListViewDragDrop(object sender, DragEventArgs e)
        {
            DataObject dataObject = e.Data as DataObject;
            Project project = new Project();

            if (dataObject.GetDataPresent(project.GetType()))
            {
                AddProject(dataObject.GetData(project.GetType()) as Project);
                return;
            }

            // This instance is created only for its type and is replaced by the dropped data when
            // that format is present.
            VirtualMachineBrowserForm.AddMachineEventArgs machineArgs = new VirtualMachineBrowserForm.AddMachineEventArgs();
            if (dataObject.GetDataPresent(machineArgs.GetType()))
            {
                machineArgs = (VirtualMachineBrowserForm.AddMachineEventArgs)dataObject.GetData(machineArgs.GetType());                    
                machineListView.AddNode(machineArgs.Id, machineArgs.ProjectName, machineArgs.MachineName, machineArgs.Type);   
                return;
            }

            VirtualMachineBrowserForm.AddRepositoryEventArgs repositoryArgs = new VirtualMachineBrowserForm.AddRepositoryEventArgs();
            if (dataObject.GetDataPresent(repositoryArgs.GetType()))
            {
                repositoryArgs = (VirtualMachineBrowserForm.AddRepositoryEventArgs)dataObject.GetData(repositoryArgs.GetType());
                // The repository entry has no type argument, unlike the machine entry above.
                machineListView.AddNode(repositoryArgs.Id, repositoryArgs.ProjectName, repositoryArgs.RepositoryName);                                
            }
        }

        private void OnMachineListViewItemSelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {            
            // Both remove controls follow whether anything is selected. UpdateControls resets them
            // to disabled on every job change.
            removeMachineButton.Enabled = machineRemoveMenuItem.Enabled = (machineListView.SelectedItems.Count > 0);
        }

        private void OnMachineListViewItemActivated(object sender, ItemActivatedEventArgs e)
        {            
            // Settings can be opened only while an item is active. OnViewSettings itself can also
            // fall back to the selection.
            machineViewSettingsMenuItem.Enabled = (null != machineListView.ActiveItem);
        }

        /// <summary>
        /// This warns when a job starts while its unsaved edits are open, because the run does not
        /// include them. The controls are then disabled.
        /// </summary>
        private void OnJobStarted(object sender, JobListViewItem jobItem)
        {
            // Start events for jobs other than the current one are ignored.
            if (jobListView.CurrentItem == jobItem)
            {                
                if (jobRecurrenceEditor.DataChanged() || machineListView.DataChanged())
                {
                    InvMessageBox.ShowWarning(MainForm.Instance(), Translator.GetString(GetType(), "CurrentJobStarted"), MainForm.Instance().StandardDialogTitle);
                }
                UpdateControls();
            }
        }

        /// <summary>
        /// When remove is true and the tab is hidden, the list is only marked stale. It is then
        /// rebuilt in OnActivated rather than edited while not visible.
        /// </summary>
        private void OnJobCompleted(object sender, JobListViewItem jobItem, bool remove)
        {            
            if (remove)
            {
                if (Visible)
                {
                    // skipSaving suppresses the save prompt, because removing or reactivating
                    // items here triggers item activation for a job the server already discarded.
                    skipSaving = true;
                    try
                    {
                        if (jobListView.CurrentItem == jobItem)
                        {
                            RemoveCurrentJob(true);
                        }
                        else
                        {
                            jobListView.Items.Remove(jobItem);
                        }
                    }
                    finally
                    {
                        skipSaving = false;
                    }
                }
                else
                {
                    contentValid = false;
                }
            }
            else if (jobListView.CurrentItem == jobItem)
            {                
                UpdateControls();
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// While the tab is hidden the rebuild is deferred to OnActivated by clearing contentValid.
        /// </summary>
        public void InvalidateJobs()
        {
            // The same stale-list mechanism as OnJobCompleted, so both paths are rebuilt together
            // in OnActivated.
            if (Visible)
            {
                InvalidateJobsImpl();
            }
            else
            {
                contentValid = false;
            }
        }

        /// <summary>
        /// Behaves the same as the add-job button: a null result from AddItem leaves everything
        /// unchanged.
        /// </summary>
        public void NewJob()
        {
            UltraListViewItem item = jobListView.AddItem();
            if (null != item)
            {
                jobListView.ActiveItem = item;
                MainForm.Instance().UpdateSchedule();
            }
        }

        #endregion

        #region Auxiliary methods

        /// <summary>
        /// The save prompt is suppressed because the next item is activated during removal, and
        /// asking to save a job being deleted would be pointless.
        /// </summary>
        private void RunRemovingJob()
        {
            skipSaving = true;
            try
            {
                RemoveCurrentJob(false);
            }
            finally
            {
                skipSaving = false;
            }
        }

        /// <summary>
        /// One selected item gets a confirmation naming the machine or repository. Several items
        /// get a generic message. Nothing is removed unless the answer is Yes.
        /// </summary>
        private void RunRemovingMachine()
        {
            if (machineListView.SelectedItems.Count > 0)
            {
                StringBuilder builder = new StringBuilder();
                if (machineListView.SelectedItems.Count == 1)
                {
                    UltraListViewItem item = machineListView.SelectedItems[0];
                    if (item.Tag is VirtualMachineId)
                    {
                        // The first sub-item's text is placed into the confirmation message.
                        builder.AppendFormat(Translator.GetString(GetType(), "RemoveMachineConfirmation"), item.SubItems[0].Text);
                    }
                    else
                    {
                        builder.AppendFormat(Translator.GetString(GetType(), "RemoveRepositoryConfirmation"), item.SubItems[0].Text);
                    }                                        
                }
                else
                {
                    builder.Append(Translator.GetString(GetType(), "RemoveSelectedMachinesConfirmation"));
                }
                if (InvMessageBox.ShowQuestion(this, builder.ToString(), MainForm.Instance().StandardDialogTitle) == DialogResult.Yes)
                {
                    // From the last selected item down, as each removal also leaves the selection.
                    for (int i = machineListView.SelectedItems.Count - 1; i >= 0; i--)
                    {
                        machineListView.Items.Remove(machineListView.SelectedItems[i]);
                    }

                    // When the list becomes empty, the remove button is disabled. The selection is
                    // then cleared in every Yes case.
                    if (machineListView.Items.Count == 0)
                    {
                        removeMachineButton.Enabled = false;
                    }                                        
                    machineListView.SelectedItems.Clear();
                }
            }
        }

        /// <summary>
        /// Case by case: no current job shows NoCurrentJob. A running job shows Jobs_ReRunJob. A
        /// job with no machines and no repositories shows Jobs_NoVirtualMachinesAdded. Otherwise
        /// the job is saved or discarded, started with a modal progress form, and followed by a
        /// report.
        /// </summary>
        private void RunCurrentJob()
        {
            JobListViewItem item = jobListView.CurrentItem;
            if (item != null && !item.JobRunning)
            {
                // Pending edits must be saved or discarded first. The job is started with whatever
                // the server has, so unsaved schedule or machine changes would not apply to this
                // run.
                if (!CanClose())
                {
                    return;
                }

                if (item.IsInEditMode)
                {
                    item.EndEdit(true);
                }

                if(item.Job.Machines.Count > 0 || item.Job.Repositories.Count > 0)                    
                {
                    // Input blocking and the wait cursor are undone in the outer finally on every
                    // exit, including the early returns below.
                    BlockInput = true;
                    WaitCursor = true;
                    try
                    {
                        // The progress form is created and initialized before StartOptimize, so
                        // that it already exists when the run is started.
                        JobProgressForm form = new JobProgressForm(item.Job);                            
                        try
                        {
                            form.Initialize();
                            try
                            {
                                RemotingHelper.Instance().Server.StartOptimize(item.Job);
                            }
                            catch (GalacticaLicenseException ex)
                            {
                                // This license code only shows a notification, and the progress
                                // dialog is still shown. Other license errors are rethrown to the
                                // outer catch, which shows their own notification and returns.
                                if (ex.ErrorCode == LicenseErrorCode.RestrictOptimizationsCountInOneRun)
                                {
                                    MainForm.Instance().ShowExceptionNotification(Translator.GetString(string.Format("LicenseErrorCode_{0}", ex.ErrorCode)));
                                }
                                else
                                {
                                    throw;
                                }
                            }
                            catch (GalacticaFunctionalException ex)
                            {
                                // A machine that is already optimized only gives a notification.
                                // Other functional errors are rethrown and reach
                                // HandleStandardException in the outer catch.
                                if (ex.ErrorCode == FunctionalErrorCode.MachineAlreadyOptimized)
                                {
                                    MainForm.Instance().ShowExceptionNotification(Translator.GetString(string.Format("FunctionalErrorCode_{0}", ex.ErrorCode)));
                                }
                                else
                                {
                                    throw;
                                }
                            }
                            // Blocks until the progress form closes. The finally then closes it if
                            // it is still visible and disposes it.
                            form.ShowDialog();
                        }
                        finally
                        {
                            // The progress form may already have closed itself. It is closed here
                            // only if it is still open, including when an exception escapes.
                            if (form.Visible)
                            {
                                form.Close();
                            }
                            form.Dispose();
                        }
                        // When the server became unreachable during the run, no report is loaded
                        // and the VM settings are not refreshed.
                        if (!form.ServerAvailable)
                        {
                            InvMessageBox.ShowError(MainForm.Instance(), Translator.GetString("Error_ServerUnavailable"), MainForm.Instance().StandardDialogTitle);
                            return;
                        }
                        GroupOptimizationReportForm reportForm = new GroupOptimizationReportForm();
                        reportForm.Initialize();
                        // If LoadFrom returns false, the report is skipped silently, but the
                        // current VM settings are still refreshed. A report with zero machines
                        // instead shows a warning and returns before that refresh.
                        if (reportForm.LoadFrom(item.Job))
                        {
                            if (reportForm.MachineCount > 0)
                            {
                                reportForm.ShowDialog();
                                reportForm.Dispose();
                            }
                            else
                            {
                                InvMessageBox.ShowWarning(this, Translator.GetString(GetType(), "NoMachines"), MainForm.Instance().StandardDialogTitle);
                                return;
                            }
                        }
                        // Reached after a report is shown, and also when LoadFrom returns false.
                        MainForm.Instance().UpdateCurrentVmSettings();
                    }
                    catch (GalacticaActivationException ex)
                    {
                        MainForm.Instance().ShowExceptionNotification(Translator.GetString(string.Format("ActivationErrorCode_{0}", ex.ErrorCode)));
                        return;
                    }
                    catch (GalacticaLicenseException ex)
                    {
                        MainForm.Instance().ShowExceptionNotification(Translator.GetString(string.Format("LicenseErrorCode_{0}", ex.ErrorCode)));
                        return;
                    }
                    catch (Exception ex)
                    {
                        MainForm.Instance().HandleStandardException(ex);
                        return;
                    }
                    finally
                    {
                        BlockInput = false;
                        WaitCursor = false;
                    }
                }
                else                    
                {
                    InvMessageBox.ShowWarning(MainForm.Instance(), Translator.GetString("Jobs_NoVirtualMachinesAdded"), MainForm.Instance().StandardDialogTitle);
                    return;
                }                    
            }
            else if (item == null)
            {                
                InvMessageBox.ShowWarning(MainForm.Instance(), Translator.GetString(GetType(), "NoCurrentJob"), MainForm.Instance().StandardDialogTitle);                
            }
            else
            {
                InvMessageBox.ShowWarning(MainForm.Instance(), Translator.GetString("Jobs_ReRunJob"), MainForm.Instance().StandardDialogTitle);
            }
        }

        /// <summary>
        /// The job is matched by ID, not by reference. If no listed job matches, nothing changes.
        /// </summary>
        public void ShowJobSettings(IJob job)
        {
            // Setting ActiveItem goes through the usual activation, so pending edits on the
            // previous job can still be prompted for. The loop stops at the first ID match.
            foreach (JobListViewItem listItem in jobListView.Items)
            {
                if (listItem.Job.ID == job.ID)
                {                    
                    jobListView.SelectedItems.Clear();
                    jobListView.ActiveItem = listItem;
                    jobListView.SelectedItems.Add(listItem);
                    break;
                }
            }
        }

        /// <summary>
        /// Same as NewJob, except the start time is passed on to the list's AddItem.
        /// </summary>
        public void AddJob(DateTime startDateTime)
        {
            UltraListViewItem item = jobListView.AddItem(startDateTime);
            if (null != item)
            {
                jobListView.ActiveItem = item;
                MainForm.Instance().UpdateSchedule();
            }
        }

        /// <summary>
        /// The project's contents are fetched from the server, and every repository and machine in
        /// it is added as its own entry. If the fetch fails, the error is shown and nothing is
        /// added.
        /// </summary>
        private void AddProject(Project project)
        {
            IProject srvProject;
            try
            {
                // Only project.Id is sent to the server. project.Name is reused as the label for
                // every entry added below.
                srvProject = RemotingHelper.Instance().Server.GetProject(project.Id);
            }
            catch (Exception ex)
            {
                MainForm.Instance().HandleStandardException(ex);
                return;
            }
            foreach (IRepository repository in srvProject.Repositories)
            {                
                // Each repository ID pairs the project ID with the repository's own ID, and the
                // entry is labelled with its folder path.
                machineListView.AddNode(new RepositoryId(project.Id, repository.ID), project.Name, repository.FolderPath);
            }
            foreach (IVirtualMachine machine in srvProject.Machines)
            {
                // The system type is derived from the machine's configuration file path.
                machineListView.AddNode(new VirtualMachineId(project.Id, machine.ID), project.Name, machine.Name, ProfilesTreeManager.GetSystemType(machine.ConfigFilePath));
            }
        }

        /// <returns>true, if job setting can be saved; otherwise, false</returns>
        private bool SaveCurrentJobSettings(bool withConfirmation, bool withWarnings)
        {
            // Returns false in only three cases: Cancel in the dialog, an invalid schedule, or a
            // server error on UpdateJob. For example, OnSave on a running job shows
            // SaveRunningJobSettings and still returns true.
            JobListViewItem item = jobListView.CurrentItem;
            if (item != null && !item.JobRunning)
            {
                IJob job = item.Job;
                // Changes are only considered when the editor still holds the current job's own
                // schedule object. If the editor is bound to something else, nothing is saved and
                // the method still returns true.
                if (job.Schedule == jobRecurrenceEditor.Data)
                {
                    bool recurrenceDataChanged = jobRecurrenceEditor.DataChanged();
                    // Both checks run before any prompt, so a single dialog covers schedule and
                    // machine changes together.
                    bool machinesDataChanged = machineListView.DataChanged();
                    if (recurrenceDataChanged || machinesDataChanged)
                    {                        
                        bool save = true;
                        if (withConfirmation)
                        {
                            string message = string.Format(Translator.GetString(GetType(), "SaveChanges"), job.Name);
                            // The trailing true asks for a Yes/No/Cancel dialog. Cancel aborts the
                            // caller's action, No discards the edits, and Yes saves them.
                            DialogResult dialogResult = InvMessageBox.ShowQuestion(this, message, MainForm.Instance().StandardDialogTitle, true);

                            if (dialogResult == DialogResult.Cancel)
                            {
                                return false;
                            }
                            else if (dialogResult == DialogResult.No)
                            {
                                save = false;
                            }
                        }

                        if (save)
                        {
                            // The schedule is validated and copied into the job before the machine
                            // list is written. An invalid schedule therefore aborts before
                            // anything reaches the server.
                            if (recurrenceDataChanged && !jobRecurrenceEditor.UpdateData())
                            {
                                InvMessageBox.ShowWarning(this, Translator.GetString(GetType(), "IncorrectSchedule"), MainForm.Instance().StandardDialogTitle);
                                return false;
                            }
                            if (machinesDataChanged)
                            {
                                // Writes the list's entries back into the job before the whole job
                                // is sent in UpdateJob.
                                machineListView.UpdateData();
                            }
                            try
                            {
                                RemotingHelper.Instance().Server.UpdateJob(job);
                                // The main form's schedule is refreshed only after the server
                                // accepted the update.
                                MainForm.Instance().UpdateSchedule();
                            }
                            catch (Exception ex)
                            {                                
                                MainForm.Instance().HandleStandardException(ex);
                                return false;
                            }
                        }
                        else
                        {                            
                            // The "No" path reloads both editors from the job so that the
                            // discarded edits do not show up as changes again on the next check.
                            jobRecurrenceEditor.UpdateControlValues();
                            machineListView.UpdateList();
                        }
                    }

                    // This ends any in-place rename after the save decision. Passing false keeps
                    // the edited text, while removal and run pass true.
                    if (item.IsInEditMode)
                    {
                        item.EndEdit(false);
                    }
                }
            }
            else if (withWarnings)
            {
                if (item == null)
                {
                    InvMessageBox.ShowWarning(this, Translator.GetString(GetType(), "NoCurrentJob"), MainForm.Instance().StandardDialogTitle);
                }
                else
                {
                    InvMessageBox.ShowWarning(this, Translator.GetString(GetType(), "SaveRunningJobSettings"), MainForm.Instance().StandardDialogTitle);
                }
            }
            return true;
        }

        private void RemoveCurrentJob(bool fromListOnly)
        {
            JobListViewItem item = jobListView.CurrentItem;
            if (item != null)
            {
                if (item.IsInEditMode)
                {
                    // The rename is ended before the job is read for its name and removed.
                    item.EndEdit(true);
                }
                                
                IJob job = item.Job;                
                if (!fromListOnly)
                {                    
                    StringBuilder message = new StringBuilder();
                    message.AppendFormat(Translator.GetString("RemoveJobConfirmation"), job.Name);
                    DialogResult dialogResult = InvMessageBox.ShowQuestion(this, message.ToString(), MainForm.Instance().StandardDialogTitle);

                    // Any answer other than No goes ahead with the removal.
                    if (dialogResult == DialogResult.No)
                    {
                        return;
                    }
                }

                // The next item is activated before the current one is removed, so the detail
                // panes switch to a surviving job while the removed item is still there to compute
                // from. A result of -1 means there is no item to move to, and activation is then
                // cleared.
                int result = jobListView.ActivateNextItem(item);
                jobListView.Items.Remove(item);                
                // When there is no next item but the list still reports an active one,
                // ActivateItem(null) clears it.
                if (result == -1 && jobListView.ActiveItem != null)
                {
                    jobListView.ActivateItem(null);
                }                
                // Only a user-initiated removal deletes the job on the server. fromListOnly is
                // used when the server has already removed it. The confirmation dialog above is
                // skipped in the same case.
                if (!fromListOnly)
                {
                    try
                    {
                        RemotingHelper.Instance().Server.RemoveJob(job);
                    }
                    catch (Exception ex)
                    {                        
                        MainForm.Instance().HandleStandardException(ex);
                        // If server removal fails, the item has already left the list, and the
                        // schedule refresh below is skipped.
                        return;
                    }
                }
                // Reached after a list-only removal, or after the server accepted the deletion.
                MainForm.Instance().UpdateSchedule();
            }
        }

        /// <summary>
        /// The remove, run, rename and add-machine actions require a current job that is not
        /// running, and stop requires a running one. Machine remove and view-settings always start
        /// disabled until a selection or activation enables them.
        /// </summary>
        private void UpdateControls()
        {
            JobListViewItem item = jobListView.CurrentItem;
            
            // For example, if the current job is running, only stop is enabled. The editor stays
            // visible but disabled, and an open browser is closed.
            bool jobNotRunning = (item != null && !item.JobRunning);
            addMachineButton.Enabled = removeJobButton.Enabled = jobRemoveMenuItem.Enabled = jobRunMenuItem.Enabled =
                                       machineAddMenuItem.Enabled = jobRenameMenuItem.Enabled = jobNotRunning;

            jobStopMenuItem.Enabled = item != null && item.JobRunning;

            // These start disabled on every update. OnMachineListViewItemSelectionChanged and
            // OnMachineListViewItemActivated enable them again.
            removeMachineButton.Enabled = machineRemoveMenuItem.Enabled = machineViewSettingsMenuItem.Enabled = false;

            if (item != null)
            {
                if (!jobRecurrenceEditor.Visible)
                {
                    jobRecurrenceEditor.Show();
                }

                // Here item is never null, so this equals jobNotRunning.
                bool editable = (item != null) && !item.JobRunning;

                jobRecurrenceEditor.Enabled = machineListView.Enabled = editable;

                // The browser is closed whenever the current job cannot be edited, or there is no
                // current job, so it cannot add items to a locked or empty list.
                if (machineBrowser != null && !editable)
                {
                    machineBrowser.Close();
                }
            }
            else
            {
                if (jobRecurrenceEditor.Visible)
                {
                    jobRecurrenceEditor.Hide();
                }
                if (machineBrowser != null)
                {
                    machineBrowser.Close();
                }
            }
        }

        /// <summary>
        /// Rebuilds the job list from scratch. skipSaving is raised so that activating the first
        /// item does not run the save-confirmation check against a job that is no longer shown.
        /// contentValid is set back to true even when InitList throws, so a failed rebuild is not
        /// retried on the next activation.
        /// </summary>
        private void InvalidateJobsImpl()
        {
            skipSaving = true;
            try
            {
                // Rebuilds the items. When at least one exists, the first is activated and
                // selected, which binds the detail panes through OnJobListViewItemActivated.
                jobListView.InitList();

                if (jobListView.Items.Count > 0)
                {
                    jobListView.ActiveItem = jobListView.Items[0];
                    jobListView.SelectedItems.Add(jobListView.ActiveItem);
                }
            }
            finally
            {
                skipSaving = false;
                contentValid = true;
            }
        }
        #endregion
    }
}
