/*
 * Shows a two-pane report of the last optimization run for a group of virtual machines. Each
 * LoadFrom overload gathers machines, either from one repository or from a job's machines and
 * repositories, and sends each through ProcessMachine. ProcessMachine adds a left-list entry
 * tagged with that machine's last statistics (or null), counts statistics found and successes, and
 * collects reports for saving. Activating an entry rebuilds the right-hand details list from its
 * tag. The StatisticsSaver built at load time is shared with OnSave, which disables the save
 * button until SavingCompleted enables it again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

using Dravelin.Shared.Forms;
using Dravelin.Shared.Utils;

using Dravelin.Galactica.Client.Helpers;
using Dravelin.Galactica.Server;
using Dravelin.Galactica.Server.Common;
using Dravelin.Galactica.Server.Events;
using Dravelin.Galactica.Client.Utils;

namespace Dravelin.Galactica.Client.Gui
{
    /// <summary>
    /// Provides functionality for a group optimization quick report window.
    /// </summary>
    public class GroupOptimizationReportForm : InvForm
    {
        /// <summary>
        /// Replaced by every successful LoadFrom call; while it is null, OnSave does nothing.
        /// </summary>
        private StatisticsSaver saver;

        /// <summary>
        /// Determines the first error optimization result value.
        /// </summary>
        private static readonly int ErrorOptimizationResultStartValue = 2;

        #region Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupOptimizationReportForm"/> class.
        /// </summary>
        public GroupOptimizationReportForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Tunes the form.
        /// </summary>
        protected override void TuneForm()
        {
            base.TuneForm();

            // Adds the single status sub-column, which Translate and both width handlers later
            // reach as SubItemColumns[0].
            this.machineReportListView.SubItemColumns.Add("");
            this.machineReportListView.SubItemColumns[0].Width = 150;
            // The main column takes the rest of the width; for example, a client width of 460
            // gives 460 - 150 - 2 = 308.
            this.machineReportListView.MainColumn.Width = machineReportListView.ClientSize.Width - this.machineReportListView.SubItemColumns[0].Width - 2; // -2 to remove horizontal scrollbar

            this.machineReportListView.View = Infragistics.Win.UltraWinListView.UltraListViewStyle.Details;
            this.machineReportListView.ViewSettingsDetails.AllowColumnMoving = false;
            this.machineReportListView.ViewSettingsDetails.AllowColumnSorting = false;

            this.machineListView.View = Infragistics.Win.UltraWinListView.UltraListViewStyle.List;
            this.machineListView.ItemSettings.AllowEdit = Infragistics.Win.DefaultableBoolean.False;
            this.machineListView.ViewSettingsList.CheckBoxStyle = Infragistics.Win.UltraWinListView.CheckBoxStyle.None;
            // Setting the column width to the whole client width makes each machine name take a
            // full row.
            this.machineListView.ViewSettingsList.ColumnWidth = machineListView.ClientSize.Width;

            // Clears any items left from design time so that only loaded machines appear.
            this.machineReportListView.Items.Clear();
            this.machineListView.Items.Clear();
        }

        /// <summary>
        /// Initializes the event handlers.
        /// </summary>
        protected override void InitEventHandlers()
        {
            base.InitEventHandlers();

            this.saveButton.Click += new EventHandler(OnSave);
            this.machineReportListView.SizeChanged += new EventHandler(OnMachineReportListViewSizeChanged);
            // This handler fills machineReportListView from the machine activated in
            // machineListView.
            this.machineListView.ItemActivated += new Infragistics.Win.UltraWinListView.ItemActivatedEventHandler(OnMachineReportListViewItemActivated);
        }

        /// <summary>
        /// Translates the form.
        /// </summary>
        public override void Translate()
        {
            base.Translate();
            this.saveButton.Text = Translator.GetString(this.GetType(), "SaveButton");
            this.closeButton.Text = Translator.GetString(this.GetType(), "CloseButton");

            // Setting SubItemColumns[0] needs TuneForm to have added that column first.
            this.machineReportListView.MainColumn.Text = Translator.GetString(this.GetType(), "ItemColumnHeaderText");
            this.machineReportListView.SubItemColumns[0].Text = Translator.GetString(this.GetType(), "StatusColumnHeaderText");
        }

        #endregion

        /// <summary>
        /// Gets the machine count.
        /// </summary>
        public int MachineCount
        {
            get
            {
                // Counts every listed machine, including those without statistics, as of the last
                // load.
                return machineListView.Items.Count;
            }
        }

        /// <summary>
        /// Called when save button is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnSave(Object sender, EventArgs e)
        {
            // The button stays disabled only when SaveStatistics returns true; OnSavingCompleted
            // enables it again.
            if (saver != null && saver.SaveStatistics())
                saveButton.Enabled = false;
        }

        /// <summary>
        /// Called when statistics were successfully saved.
        /// </summary>
        /// <param name="sender">The sender.</param>
        private void OnSavingCompleted(object sender)
        {
            saveButton.Enabled = true;
        }

        /// <summary>
        /// Called when size of machines listview changes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnMachineReportListViewSizeChanged(object sender, System.EventArgs e)
        {
            // Keeps the status column fixed and gives the main column the remaining display width,
            // without the 2-pixel margin used in TuneForm.
            this.machineReportListView.MainColumn.Width = this.machineReportListView.DisplayRectangle.Width - this.machineReportListView.SubItemColumns[0].Width;
        }

        /// <summary>
        /// Called when item in machine listview is selected.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Infragistics.Win.UltraWinListView.ItemActivatedEventArgs"/> that contains the event data.</param>
        private void OnMachineReportListViewItemActivated(object sender, Infragistics.Win.UltraWinListView.ItemActivatedEventArgs e)
        {
            // Clearing first means a null item, or one without statistics, leaves the details list
            // empty.
            this.machineReportListView.Items.Clear();
            if (e.Item != null)
            {
                // The tag is the statistics object ProcessMachine stored, or null when none could
                // be fetched.
                IOptimizationStatistics statistics = e.Item.Tag as IOptimizationStatistics;
                if (statistics != null)
                {
                    // The resource key ends with the text form of OptimizationResult, so each
                    // result value needs its own translation entry.
                    this.machineReportLabel.Text = Translator.GetString("VirtualMachineOptimizationResult_" + statistics.OptimizationResult.ToString());
                    
                    int optimizationResult;

                    int vDiskCount = statistics.VirtualDiskCount;
                    this.machineReportListView.BeginUpdate();
                    // k is a running item key shared by disk and OS rows so that keys stay unique.
                    // For example, if disk 0 has two OSes, its rows get keys 0, 1 and 2, and disk
                    // 1 then starts at 3.
                    int k = 0;
                    for (int i = 0; i < vDiskCount; ++i)
                    {
                        Infragistics.Win.UltraWinListView.UltraListViewItem vDiskItem = this.machineReportListView.Items.Add(k.ToString(), statistics.VirtualDiskPath(i));
                        vDiskItem.Appearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.True;

                        optimizationResult = statistics.VirtualDiskOptimizationResult(i);

                        // Only a result code of 1 shows a tick; every other code shows a question
                        // mark.
                        vDiskItem.Appearance.Image = (optimizationResult == 1) ? GuiResources.GetPropertyImage("tick") : GuiResources.GetPropertyImage("question"); 
                        vDiskItem.SubItems[0].Value = StatusJoiner.GetStatus("VirtualDiskOptimizationResult_", optimizationResult, ErrorOptimizationResultStartValue);
                        vDiskItem.SubItems[0].Appearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.False;
                        
                        int osCount = statistics.VirtualDiskOsCount(i);
                        for (int j = 0; j < osCount; ++j)
                        {
                            ++k;
                            StringBuilder osText = new StringBuilder();
                            // The translated pattern receives the translated OS type name and the
                            // OS volume letter.
                            osText.AppendFormat(Translator.GetString("ReportForm_OsTextPattern"), Translator.GetString("OsType_" + statistics.OsType(i, j)), statistics.OsVolumeLetter(i, j) );
                            Infragistics.Win.UltraWinListView.UltraListViewItem osItem = this.machineReportListView.Items.Add(k.ToString(), osText.ToString());

                            optimizationResult = statistics.OsOptimizationResult(i, j);
                            osItem.Appearance.Image = (optimizationResult == 1) ? GuiResources.GetPropertyImage("tick") : GuiResources.GetPropertyImage("question"); 
                            osItem.SubItems[0].Value = StatusJoiner.GetStatus("OsOptimizationResult_", optimizationResult, ErrorOptimizationResultStartValue);
                        }

                        // Moves past the last key used, so the next disk row gets a fresh key.
                        ++k;
                    }
                    this.machineReportListView.EndUpdate();
                }
                else
                    this.machineReportLabel.Text = Translator.GetString("VirtualMachineOptimizationResult_CommonNoStatistics");
            }
            else
                this.machineReportLabel.Text = "";
        }

        /// <summary>
        /// Loads optimization quick report from repository.
        /// </summary>
        /// <param name="id">The id.</param>
        public bool LoadFrom(RepositoryId id)
        {
            IProject project;
            IRepository repository;
            List<IVirtualMachine> machines;

            try
            {
                // Every server call sits inside this try. Any exception goes to the main form's
                // handler and returns false before the lists are touched. A missing project or
                // repository also returns false, but without a message.
                project = RemotingHelper.Instance().Server.GetProject(id.ProjectID);
                if (project == null)
                    return false;

                repository = project.GetRepository(id.RepositoryID);
                if (repository == null)
                    return false;

                machines = RemotingHelper.Instance().Server.GetRepositoryMachines(id);
            }
            catch (Exception exc)
            {
                MainForm.Instance().HandleStandardException(exc);
                return false;
            }

            // The old details are cleared because they belong to the previous load.
            this.machineReportListView.Items.Clear();

            List<OptimizationReport> reports = new List<OptimizationReport>();
            this.machineListView.BeginUpdate();
            this.machineListView.Items.Clear();
            int successfulOptimizations = 0;
            int statisticsFound = 0;
            foreach (IVirtualMachine machine in machines)
            {
                // Builds the machine id from the project, the repository and the machine, which is
                // the key ProcessMachine uses for lookups and list entries.
                ProcessMachine(machine, new VirtualMachineId(project.ID, repository.ID, machine.ID), reports, ref successfulOptimizations, ref statisticsFound);
            }
            this.machineListView.EndUpdate();
            
            // Saving is offered only when at least one machine returned statistics.
            this.saveButton.Enabled = (statisticsFound > 0);
            // A new saver replaces the previous one on every load and holds only the reports
            // gathered in this pass.
            this.saver = new StatisticsSaver(reports);
            this.saver.SavingCompleted += new StatisticsSaver.SavingCompletedEventHandler(OnSavingCompleted);

            this.Text = string.Format(Translator.GetString(this.GetType(), "Title"), repository.FolderPath);
            // For example, if 3 of 5 machines succeeded, the label pattern receives 3 and 5.
            this.groupReportLabel.Text = string.Format(Translator.GetString(this.GetType(), "GroupReportLabel"), successfulOptimizations, machines.Count);
            this.machineReportLabel.Text = "";

            return true;
        }

        /// <summary>
        /// Loads optimization quick report from optimization job.
        /// </summary>
        /// <param name="job">The job.</param>
        public bool LoadFrom(IJob job)
        {
            try
            {
                List<OptimizationReport> reports = new List<OptimizationReport>();
                this.machineListView.BeginUpdate();
                this.machineListView.Items.Clear();

                int successfulOptimizations = 0;
                int statisticsFound = 0;

                try
                {
                    // Ids whose project or machine can't be found are skipped without a list
                    // entry.
                    foreach (VirtualMachineId id in job.Machines)
                    {
                        IProject project = RemotingHelper.Instance().Server.GetProject(id.ProjectId);
                        if (project != null)
                        {
                            IVirtualMachine machine = project.GetMachine(id.MachineId);
                            if (machine != null)
                            {
                                ProcessMachine(machine, id, reports, ref successfulOptimizations, ref statisticsFound);
                            }
                        }
                    }

                    // Repository entries add every machine in that repository, and each id is
                    // rebuilt from the repository id.
                    foreach (RepositoryId id in job.Repositories)
                    {
                        List<IVirtualMachine> machines = RemotingHelper.Instance().Server.GetRepositoryMachines(id);
                        // A repository that returns no machine list is skipped.
                        if( machines != null ) 
                        {
                            foreach (IVirtualMachine machine in machines)
                            {
                                ProcessMachine(machine, new VirtualMachineId(id.ProjectID, id.RepositoryID, machine.ID), reports, ref successfulOptimizations, ref statisticsFound);
                            }
                        }
                    }
                }
                finally
                {
                    // EndUpdate runs even when a server call throws; the outer catch then reports
                    // the error and returns false.
                    this.machineListView.EndUpdate();
                }

                this.saveButton.Enabled = (statisticsFound > 0);
                this.saver = new StatisticsSaver(reports);
                this.saver.SavingCompleted += new StatisticsSaver.SavingCompletedEventHandler(OnSavingCompleted);

                this.Text = string.Format(Translator.GetString(this.GetType(), "Title"), job.Name);
                // The total comes from the list count rather than from job.Machines, so skipped
                // ids are not counted.
                this.groupReportLabel.Text = string.Format(Translator.GetString(this.GetType(), "GroupReportLabel"), successfulOptimizations, this.machineListView.Items.Count);
                this.machineReportLabel.Text = "";
                return true;
            }
            catch (Exception exc)
            {
                MainForm.Instance().HandleStandardException(exc);
                return false;
            }
        }

        /// <summary>
        /// Processes the machine.
        /// </summary>
        /// <param name="machine">The machine.</param>
        /// <param name="id">The id.</param>
        /// <param name="reports">The reports.</param>
        /// <param name="successfulOptimizations">The successful optimizations.</param>
        /// <param name="statisticsFound">The number of machines with statistics.</param>
        private void ProcessMachine(IVirtualMachine machine, VirtualMachineId id, List<OptimizationReport> reports, ref int successfulOptimizations, ref int statisticsFound)
        {
            // The item key joins the project, repository and machine ids with underscores, and the
            // text is the file name of the machine's config path.
            Infragistics.Win.UltraWinListView.UltraListViewItem item = this.machineListView.Items.Add(string.Format("{0}_{1}_{2}", id.ProjectId, id.RepositoryId, id.MachineId), System.IO.Path.GetFileName(machine.ConfigFilePath));
            
            IOptimizationStatistics statistics;
            try
            {
                // Any failure here counts as having no statistics, so one bad machine does not
                // stop the rest of the load.
                statistics = RemotingHelper.Instance().Server.GetLastOptimizationStatistics(id);
            }
            catch (Exception)
            {
                statistics = null;
            }

            bool statisticsFoundBool = statistics != null;
            if (statisticsFoundBool) statisticsFound++;

            // A machine counts as successful only when statistics exist and their result equals
            // Success; a missing result shows the question icon.
            bool successful = statisticsFoundBool && (statistics.OptimizationResult == CompletedProgressStatus.Success);
            if (successful)
            {
                item.Appearance.Image = GuiResources.GetPropertyImage("tick");
                successfulOptimizations++;
            }
            else
                item.Appearance.Image = GuiResources.GetPropertyImage("question");

            // The tag is stored even when it is null, and OnMachineReportListViewItemActivated
            // reads it back.
            item.Tag = statistics;

            // Only machines with statistics get a report, so the saver never receives null
            // statistics.
            if (statistics != null)
            {
                OptimizationReport report = new OptimizationReport();
                report.machineId = id;
                report.statistics = statistics;
                reports.Add(report);
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Disposed together with the form in Dispose below.
        /// </summary>
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GroupOptimizationReportForm));
            this.saveButton = new Dravelin.Shared.Forms.InvButton();
            this.closeButton = new Dravelin.Shared.Forms.InvButton();
            this.machineListView = new Dravelin.Shared.Forms.InvListView();
            this.machineReportListView = new Dravelin.Shared.Forms.InvListView();
            this.machineReportLabel = new Dravelin.Shared.Forms.InvLabel();
            this.groupReportLabel = new Dravelin.Shared.Forms.InvLabel();
            ((System.ComponentModel.ISupportInitialize)(this.machineListView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.machineReportListView)).BeginInit();
            this.SuspendLayout();
            // 
            // saveButton
            // 
            this.saveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.saveButton.Location = new System.Drawing.Point(12, 334);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(75, 23);
            this.saveButton.TabIndex = 7;
            this.saveButton.Text = "saveButton";
            // 
            // closeButton
            // 
            this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.closeButton.Location = new System.Drawing.Point(617, 334);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(75, 23);
            this.closeButton.TabIndex = 6;
            this.closeButton.Text = "closeButton";
            // 
            // machineListView
            // 
            this.machineListView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.machineListView.ItemSettings.SelectionType = Infragistics.Win.UltraWinListView.SelectionType.Single;
            this.machineListView.Location = new System.Drawing.Point(12, 40);
            this.machineListView.Name = "machineListView";
            this.machineListView.Size = new System.Drawing.Size(208, 288);
            this.machineListView.TabIndex = 8;
            this.machineListView.Text = "machineListView";
            this.machineListView.View = Infragistics.Win.UltraWinListView.UltraListViewStyle.List;
            // 
            // machineReportListView
            // 
            this.machineReportListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.machineReportListView.ItemSettings.AllowEdit = Infragistics.Win.DefaultableBoolean.False;
            this.machineReportListView.Location = new System.Drawing.Point(226, 84);
            this.machineReportListView.MainColumn.AllowMoving = Infragistics.Win.DefaultableBoolean.False;
            this.machineReportListView.MainColumn.AllowSorting = Infragistics.Win.DefaultableBoolean.False;
            this.machineReportListView.MainColumn.DataType = typeof(string);
            this.machineReportListView.MainColumn.Key = "ItemColumn";
            this.machineReportListView.MainColumn.ShowSortIndicators = Infragistics.Win.DefaultableBoolean.False;
            this.machineReportListView.Name = "machineReportListView";
            this.machineReportListView.Size = new System.Drawing.Size(466, 244);
            this.machineReportListView.TabIndex = 9;
            this.machineReportListView.Text = "machineReportListView";
            this.machineReportListView.View = Infragistics.Win.UltraWinListView.UltraListViewStyle.Details;
            // 
            // machineReportLabel
            // 
            this.machineReportLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.machineReportLabel.Location = new System.Drawing.Point(226, 40);
            this.machineReportLabel.Name = "machineReportLabel";
            this.machineReportLabel.Size = new System.Drawing.Size(466, 38);
            this.machineReportLabel.TabIndex = 10;
            this.machineReportLabel.Text = "machineReportLabel";
            // 
            // groupReportLabel
            // 
            this.groupReportLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupReportLabel.Location = new System.Drawing.Point(12, 12);
            this.groupReportLabel.Name = "groupReportLabel";
            this.groupReportLabel.Size = new System.Drawing.Size(680, 22);
            this.groupReportLabel.TabIndex = 11;
            this.groupReportLabel.Text = "groupReportLabel";
            // 
            // GroupOptimizationReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(704, 369);
            this.Controls.Add(this.groupReportLabel);
            this.Controls.Add(this.machineReportLabel);
            this.Controls.Add(this.machineReportListView);
            this.Controls.Add(this.machineListView);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.closeButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GroupOptimizationReportForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "GroupOptimizationReportForm";
            ((System.ComponentModel.ISupportInitialize)(this.machineListView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.machineReportListView)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// These controls are created and laid out in InitializeComponent, then set up further in
        /// TuneForm and Translate.
        /// </summary>
        private InvButton saveButton;
        private InvButton closeButton;
        private InvListView machineListView;
        private InvListView machineReportListView;
        private InvLabel machineReportLabel;
        private InvLabel groupReportLabel;
    }
}
