/*
 * Shows a job's per-machine progress in a dialog and closes it when the server reports that the
 * job has ended. The overridden InitChildControls fills one list row per machine, taken from the
 * job's machine ids and from its repositories. InitEventHandlers subscribes to three server
 * events, and each event handler moves its work onto the UI thread to update the row whose Tag
 * matches. A one-shot timer polls the server while the dialog is open and closes it if the server
 * cannot be reached. A DialogResult of OK marks a normal end, so OnClosing asks for confirmation,
 * and may stop the job, only for other results.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Timers;
using System.Windows.Forms;
using Dravelin.Galactica.Client.Helpers;
using Dravelin.Galactica.Client.Utils;
using Dravelin.Shared.Forms;
using Dravelin.Galactica.Server.Common;
using Dravelin.Galactica.Server.Events;
using Dravelin.Shared.Utils;
using Translator = Dravelin.Shared.Utils.Translator;
using CommonStrings = Dravelin.Shared.Forms.Globalization.CommonStrings;
using Infragistics.Win.UltraWinListView;

namespace Dravelin.Galactica.Client.Gui
{
    public class JobProgressForm : InvForm
    {
        /// <summary>
        /// Divisor for the progress percentage: each reported OperationID is treated as one of this
        /// many stages.
        /// </summary>
        private static Int32 mainStageCount = 4;
        /// <summary>
        /// Lets the timer callback run Close on the UI thread through Invoke.
        /// </summary>
        private delegate void CloseDelegate();
        private IContainer components;
        private InvListView machineListView;
        private InvButton cancelButton;
        private Server.IJob job;
        private Int32 processedMachineCount;
        /// <summary>
        /// Set when the job completes before the form is visible; OnShown then closes the form at
        /// once.
        /// </summary>
        private Boolean operationFinished;
        private System.Timers.Timer timer;
        /// <summary>
        /// Starts true and becomes false only when a timer check of the server throws; OnClosed
        /// then skips detaching from the server's events.
        /// </summary>
        private Boolean serverAvailable = true;
        
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            Infragistics.Win.UltraWinListView.UltraListViewSubItemColumn ultraListViewSubItemColumn1 = new Infragistics.Win.UltraWinListView.UltraListViewSubItemColumn("SubItemColumn 0");
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(JobProgressForm));
            this.machineListView = new Dravelin.Shared.Forms.InvListView();
            this.cancelButton = new Dravelin.Shared.Forms.InvButton();
            ((System.ComponentModel.ISupportInitialize)(this.machineListView)).BeginInit();
            this.SuspendLayout();
            // 
            // machineListView
            // 
            this.machineListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.machineListView.Location = new System.Drawing.Point(4, 4);
            this.machineListView.MainColumn.Text = "Virtual Machine ";
            this.machineListView.MainColumn.Width = 200;
            this.machineListView.Name = "machineListView";
            this.machineListView.Size = new System.Drawing.Size(525, 213);
            ultraListViewSubItemColumn1.Key = "SubItemColumn 0";
            ultraListViewSubItemColumn1.Text = "Progress";
            ultraListViewSubItemColumn1.Width = 100;
            this.machineListView.SubItemColumns.AddRange(new Infragistics.Win.UltraWinListView.UltraListViewSubItemColumn[] {
            ultraListViewSubItemColumn1});
            this.machineListView.TabIndex = 0;
            this.machineListView.Text = "invListView1";
            this.machineListView.View = Infragistics.Win.UltraWinListView.UltraListViewStyle.Details;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.Location = new System.Drawing.Point(454, 221);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "cancelButton";
            // 
            // JobProgressForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(534, 248);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.machineListView);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(300, 200);
            this.Name = "JobProgressForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "JobProgressForm";
            ((System.ComponentModel.ISupportInitialize)(this.machineListView)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Inicjalizuje obiekt klasy JobProgressForm
        /// </summary>
        public JobProgressForm(Server.IJob job)
        {
            // Required to support the Windows Forms Designer
            InitializeComponent();

            // The job supplies the machine and repository lists, the name shown in the title, and
            // the argument to StopOptimize.
            this.job = job;
        }

        protected override void InitChildControls()
        {
            // Replaces the designer's rows and columns with a single untitled progress column,
            // whose header text Translate sets later.
            machineListView.Items.Clear();
            machineListView.SubItemColumns.Clear();

            machineListView.SubItemColumns.Add("");
            machineListView.SubItemColumns[0].Width = 70;

            // The main column takes the rest of the width; for example, a client width of 521
            // gives 521 - 70 - 2 = 449.
            machineListView.MainColumn.Width = machineListView.ClientSize.Width - machineListView.SubItemColumns[0].Width - 2;

            // With moving, sizing and sorting turned off, the column widths stay under the control
            // of this form.
            machineListView.ViewSettingsDetails.AllowColumnMoving = false;
            machineListView.ViewSettingsDetails.AllowColumnSizing = false;
            machineListView.ViewSettingsDetails.AllowColumnSorting = false;

            Server.IProject project;
            Server.IVirtualMachine vm;
            List<Server.IVirtualMachine> vms;

            try
            {
                // Each machine listed in the job is looked up through its project, and a missing
                // project or machine is skipped silently.
                foreach (VirtualMachineId machineId in job.Machines)
                {
                    project = RemotingHelper.Instance().Server.GetProject(machineId.ProjectId);
                    if (project != null)
                    {
                        vm = project.GetMachine(machineId.MachineId);
                        if (vm != null)
                            AddMachineItem(vm, machineId);
                    }
                }

                foreach (RepositoryId repositoryId in job.Repositories)
                {
                    // Every machine returned for a repository gets an id built from the
                    // repository's project and repository ids plus the machine's own ID.
                    vms = RemotingHelper.Instance().Server.GetRepositoryMachines(repositoryId);
                    if (vms != null)
                    {
                        foreach (Server.IVirtualMachine machine in vms)
                        {
                            AddMachineItem(machine, new VirtualMachineId(repositoryId.ProjectID, repositoryId.RepositoryID, machine.ID));
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // An exception stops the filling, so rows already added stay and the remaining
                // ones are never added.
                MainForm.Instance().HandleStandardException(exc);
            }
        }

        protected override void InitEventHandlers()
        {
            try
            {
                // These three events drive the row updates and the final close; OnClosed detaches
                // the same handlers.
                RemotingHelper.Instance().Server.progressEvent += new ProgressEventHandler(OnOptimizeProgressChanged);
                RemotingHelper.Instance().Server.completedProgressEvent += new CompletedProgressEventHandler(OnOptimizeCompleted);
                RemotingHelper.Instance().Server.jobCompletedEvent += new JobCompletedEventHandler(OnJobCompleted);
            }
            catch (Exception exc)
            {
                MainForm.Instance().HandleStandardException(exc);
            }

            // The Cancel button sets DialogResult.Cancel, which OnClosing treats as a request to
            // stop the job on the server.
            cancelButton.Click += new EventHandler(OnButtonCancelClick);
        }

        /// <summary>
        /// Tlumaczenie formatek
        /// </summary>
        public override void Translate()
        {
            // The header resource is a format string that receives the job name.
            Text = String.Format(Translator.GetString(GetType(), "Header"), job.Name);

            cancelButton.Text = CommonStrings.GetButtonName("Cancel");
            machineListView.MainColumn.Text = Translator.GetString(GetType(), "MachineListViewHeader0");
            machineListView.SubItemColumns[0].Text = Translator.GetString(GetType(), "MachineListViewHeader1");
        }

        /// <summary>
        /// Pobiera informacje czy serwer jest osiagalny
        /// </summary>
        public Boolean ServerAvailable
        {
            get
            {
                return this.serverAvailable;
            }
        }

        /// <summary>
        /// Each of the three public handlers runs its Impl method on the UI thread, through a
        /// synchronous Invoke when it is called from another thread, because the Impl methods
        /// change list items.
        /// </summary>
        public void OnOptimizeProgressChanged(Object sender, ProgressEventArgs e)
        {
            if (this.InvokeRequired)
            {
                ProgressEventHandler d = new ProgressEventHandler(OnOptimizeProgressChangedImpl);
                this.Invoke(d, new object[] { sender, e });
                return;
            }
            OnOptimizeProgressChangedImpl(sender, e);
        }

        public void OnOptimizeCompleted(Object sender, CompletedProgressEventArgs e)
        {
            if (this.InvokeRequired)
            {
                CompletedProgressEventHandler d = new CompletedProgressEventHandler(OnOptimizeCompletedImpl);
                this.Invoke(d, new object[] { sender, e });
                return;
            }
            OnOptimizeCompletedImpl(sender, e);
        }

        public void OnJobCompleted(JobCompletedEventArgs e)
        {
            if (this.InvokeRequired)
            {
                JobCompletedEventHandler d = new JobCompletedEventHandler(OnJobCompletedImpl);
                this.Invoke(d, new object[] { e });
                return;
            }
            OnJobCompletedImpl(e);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // OK marks a normal end (the job completed or the server was lost), so only other
            // results ask for confirmation.
            if (DialogResult != DialogResult.OK)
            {
                if (InvMessageBox.ShowQuestion(this, Translator.GetString("CancelOptimizationConfirmation"), MainForm.Instance().StandardDialogTitle) != DialogResult.Yes)
                {
                    // Any answer other than Yes keeps the dialog open and leaves the job running.
                    e.Cancel = true;
                    return;
                }
                else
                { 
                    // Only the Cancel result asks the server to stop the job, and the button is
                    // disabled first so it cannot be clicked again while the dialog closes.
                    if (DialogResult == DialogResult.Cancel)
                    {
                        this.cancelButton.Enabled = false;
                        
                        try
                        {
                            RemotingHelper.Instance().Server.StopOptimize(job);
                        }
                        catch (Exception exc)
                        {
                            MainForm.Instance().HandleStandardException(exc);
                        }
                    }
                }
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // The server check ends with the dialog.
            if (timer != null)
            {
                timer.Dispose();
            }
            try
            {
                // When the timer has found the server unreachable, detaching is skipped, since it
                // would call that same server.
                if (serverAvailable)
                {
                    RemotingHelper.Instance().Server.progressEvent -= new ProgressEventHandler(OnOptimizeProgressChanged);
                    RemotingHelper.Instance().Server.completedProgressEvent -= new CompletedProgressEventHandler(OnOptimizeCompleted);
                    RemotingHelper.Instance().Server.jobCompletedEvent -= new JobCompletedEventHandler(OnJobCompleted);
                }
            }
            catch (Exception exc)
            {
                // Failures here are logged and shown as a notification instead of going through
                // HandleStandardException.
                Log.Error(exc);
                MainForm.Instance().ShowExceptionNotification(String.Format(Translator.GetString("Error_Server"), exc.Message));
            }

            base.OnClosed(e);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // If the job finished before the form was shown, the form closes with OK right away
            // and no server checks start.
            if (operationFinished)
            {
                DialogResult = DialogResult.OK;
                Close();
                return;
            }   

            // The timer is created once, so showing the form again reuses the same instance.
            if (timer == null)
            {
                // Server check every 3 seconds until OnClosed disposes it; AutoReset is off and the
                // tick restarts it only after a successful call, so checks never overlap.
                timer = new System.Timers.Timer(3000);
                timer.Elapsed += new ElapsedEventHandler(OnTimer);
                timer.AutoReset = false;
            }
            timer.Start();
        }

        private void OnTimer(Object sender, ElapsedEventArgs e)
        {
            try
            {
                // Available() serves as a ping: only a thrown exception counts, and success rearms
                // the one-shot timer.
                RemotingHelper.Instance().Server.Available();
                timer.Start();
            }
            catch (Exception)
            {
                // On failure the result is set to OK so OnClosing closes without asking, and Close
                // is marshalled to the UI thread because Elapsed can run on a pool thread.
                serverAvailable = false;
                DialogResult = DialogResult.OK;

                if (this.InvokeRequired)
                    this.Invoke(new CloseDelegate(Close));
                else
                    Close();
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // The null and count checks cover calls made before the list or its column exists;
            // this width uses DisplayRectangle with no 2-pixel margin, unlike InitChildControls.
            if (machineListView != null && machineListView.SubItemColumns.Count > 0)
            {
                machineListView.MainColumn.Width = machineListView.DisplayRectangle.Width - machineListView.SubItemColumns[0].Width;
            }
        }

        private void OnButtonCancelClick(Object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void OnOptimizeProgressChangedImpl(Object sender, ProgressEventArgs e)
        {
            Int32 progress;
            foreach (UltraListViewItem item in machineListView.Items)
            {
                // Rows are matched by the VirtualMachineId stored in Tag, and events for machines
                // that have no row are ignored.
                if (e.MachineId.EqualTo((VirtualMachineId)item.Tag))
                {
                    // For example, OperationID 3 gives (3 - 1) * 100 / 4 = 50; integer division
                    // makes OperationID 1 show 0.
                    progress = ((e.Progress.OperationID - 1) * 100 / mainStageCount);
                    item.SubItems[0].Value = String.Format(Translator.GetString(GetType(), "Progress"), progress);
                    item.Appearance.Image = GuiResources.GetPropertyImage("running");
                    break;
                }
            }
        }

        private void OnOptimizeCompletedImpl(Object sender, CompletedProgressEventArgs e)
        {
            foreach (UltraListViewItem item in machineListView.Items)
            {
                if (e.MachineId.EqualTo((VirtualMachineId)item.Tag))
                {
                    // A completed machine is shown at 100 with the succeeded image, whatever its
                    // last stage was.
                    item.SubItems[0].Value = String.Format(Translator.GetString(GetType(), "Progress"), 100);
                    item.Appearance.Image = GuiResources.GetPropertyImage("succeeded");
                    processedMachineCount++;
                    break;
                }
            }
        }

        private void OnJobCompletedImpl(JobCompletedEventArgs e)
        {
            // The dialog ends here regardless of how many rows reached 100.
            ProcessOptimizationEnd();
        }

        #region Utils

        private void AddMachineItem(Server.IVirtualMachine machine, Dravelin.Galactica.Server.Common.VirtualMachineId id)
        {
            UltraListViewItemsCollection items = machineListView.Items;

            // The row key joins the three id parts with spaces, and the row text shows the
            // machine's config file path.
            UltraListViewItem item = items.Add(id.ProjectId + " " + id.RepositoryId + " " + id.MachineId, machine.ConfigFilePath);
            item.Appearance.Image = GuiResources.GetPropertyImage("paused");
            // The progress and completion handlers compare events against this Tag.
            item.Tag = id;

            item.SubItems[0].Value = String.Format(Translator.GetString(GetType(), "Progress"), 0);
        }

        private void ProcessOptimizationEnd()
        {
            // OK lets OnClosing close the form without asking for confirmation.
            DialogResult = DialogResult.OK;

            if (Visible == true)
            {
                Close();
            }
            else
            {
                // A hidden form is not closed yet; OnShown reads this flag and closes it once it
                // appears.
                operationFinished = true;
            }
        }

        #endregion
    }
}
