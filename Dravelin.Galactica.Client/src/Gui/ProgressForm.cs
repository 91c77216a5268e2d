/*
 * Shows the progress of a server-side optimization job that runs a given number of passes, and
 * reports how it ended. Server events arrive through RemotingHelper and are moved to the UI thread
 * with Invoke. They feed the *Impl methods, which update the two bars and labels, count finished
 * passes and finally close the form with OK and a result status. A one-shot timer pings the server
 * about every 3 seconds, and a failed ping closes the form and clears ServerAvailable. Cancelling
 * asks for confirmation and asks the server to stop, and the form stays open until the
 * job-completed event arrives.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Timers;
using System.Text;
using Dravelin.Galactica.Client.Helpers;
using Dravelin.Galactica.Server.Events;
using Dravelin.Galactica.Server;
using Dravelin.Galactica.Server.Projects;
using Dravelin.Shared.Forms;
using Dravelin.Shared.Forms.Globalization;
using Dravelin.Shared.Utils;

namespace Dravelin.Galactica.Client.Gui
{
	internal class ProgressForm : InvForm
	{
		/// <summary>
		/// Number of main stages and the main bar's maximum. Stage IDs 1 to 4 advance it one step
		/// each.
		/// </summary>
		private static int mainStageCount = 4;

		private CompletedProgressStatus resultStatus;
		/// <summary>
		/// Set when the job ends before the form is visible, so that OnShown closes it at once.
		/// </summary>
		private bool operationFinished = false;

		private IJob job;
		/// <summary>
		/// Planned passes and passes finished so far. OnJobCompletedImpl compares them to decide
		/// whether the job ran to the end.
		/// </summary>
		private int iterationCount;
		private int iteration;

		/// <summary>
		/// True while the user must confirm closing. Every path where the form closes itself clears
		/// it first.
		/// </summary>
		private bool closingRequestNeeded = true;
		/// <summary>
		/// Cleared when an availability ping fails. The caller reads it through ServerAvailable,
		/// and OnClosed uses it to skip unsubscribing.
		/// </summary>
		private bool serverAvailable = true;

		private System.Timers.Timer timer;

		public ProgressForm(IJob job, int iterationCount)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.job = job;
			this.iterationCount = iterationCount;
			iteration = 0;
		}

		protected override void InitEventHandlers()
		{
			try
			{
				RemotingHelper.Instance().Server.progressEvent += new ProgressEventHandler(OnOptimizeProgressChanged);
				RemotingHelper.Instance().Server.completedProgressEvent += new CompletedProgressEventHandler(OnOptimizeCompleted);
				RemotingHelper.Instance().Server.jobCompletedEvent += new JobCompletedEventHandler(OnJobCompleted);
			}
			catch(Exception ex)
			{
				// A subscription failure is logged and reported rather than thrown, so the form
				// still opens.
				Log.Error(ex);
				MainForm.Instance().ShowExceptionNotification(String.Format(Translator.GetString("Error_Server"), ex.Message));
			}
	
		}

		public override void Translate()
		{
			this.Text = Translator.GetString(this.GetType(), "Header");
			this.buttonCancel.Text = CommonStrings.GetButtonName("Cancel");
			this.mainLabel.Text = Translator.GetString("StageDescription_1");
			this.auxLabel.Text = "";
		}
		
		protected override void TuneForm()
		{
			this.mainProgressBar.Minimum = 0;
			this.mainProgressBar.Maximum = mainStageCount;
			this.mainProgressBar.Step = 1;
		}

		public CompletedProgressStatus ResultStatus
		{
			get
			{
				return resultStatus;
			}
		}

		public bool ServerAvailable
		{
			get
			{
				return serverAvailable;
			}
		}


		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
			// Unless a code path cleared closingRequestNeeded, the user must answer Yes. Any other
			// answer keeps the form open.
			if (closingRequestNeeded && InvMessageBox.ShowQuestion(
				this, Translator.GetString("CancelOptimizationConfirmation"),
				MainForm.Instance().StandardDialogTitle) != DialogResult.Yes)
			{
				e.Cancel = true;
			}
			else
			{
				if (this.DialogResult == DialogResult.Cancel)
				{
					buttonCancel.Enabled = false;
					try
					{
						// Stopping does not close the form: e.Cancel keeps it open until the
						// job-completed event closes it with OK. iteration is set one short so
						// that a single further pass completion makes it equal iterationCount and
						// keeps the last status. For example, with 3 passes, cancelling during
						// pass 1 sets it to 2.
						iteration = iterationCount - 1;
						RemotingHelper.Instance().Server.StopOptimize(job);
						e.Cancel = true;
					}
					catch(Exception ex)
					{
						MainForm.Instance().HandleStandardException(ex);
					}
				}
			}
		}

		protected override void OnClosed(EventArgs e)
		{
			// The availability ping ends with the form.
			if (timer != null)
			{
				timer.Dispose();
			}
			try
			{
				// Unsubscribing is a remote call, so it is skipped once a ping has failed. A new
				// delegate instance still removes the earlier one, because delegates compare by
				// target and method.
				if (serverAvailable)
				{
					RemotingHelper.Instance().Server.progressEvent -= new ProgressEventHandler(OnOptimizeProgressChanged);
					RemotingHelper.Instance().Server.completedProgressEvent -= new CompletedProgressEventHandler(OnOptimizeCompleted);
					RemotingHelper.Instance().Server.jobCompletedEvent -= new JobCompletedEventHandler(OnJobCompleted);
				}
			}
			catch(Exception ex)
			{
				Log.Error(ex);
				MainForm.Instance().ShowExceptionNotification(String.Format(Translator.GetString("Error_Server"), ex.Message));
			}
			
			base.OnClosed(e);
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown (e);
			// The job ended before the form was shown (see ProcessOptimizationEnd), so it closes
			// without confirmation.
			if (operationFinished)
			{
				closingRequestNeeded = false;
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
			else
			{
				if (timer == null)
				{
					timer = new System.Timers.Timer(3000);
					timer.Elapsed+=new ElapsedEventHandler(OnTimer);
					// One-shot timer that OnTimer restarts only after a ping returns, until OnClosed
					// disposes it. Pings never overlap and run about 3 s apart.
					timer.AutoReset = false;
				}
				timer.Start();
			}
		}

		private delegate void CloseDelegate();

		/// <summary>
		/// Elapsed is raised on a thread-pool thread, so closing must go through Invoke when it is
		/// required.
		/// </summary>
		private void OnTimer(object sender, ElapsedEventArgs e)
		{
			try
			{
				RemotingHelper.Instance().Server.Available();
				timer.Start();
			}
			catch (Exception)
			{
				// A failed ping closes the form with OK and without confirmation. The caller tells
				// this case apart through ServerAvailable.
				closingRequestNeeded = false;
				serverAvailable = false;
				this.DialogResult = DialogResult.OK;
				if (this.InvokeRequired)
				{
					this.Invoke(new CloseDelegate(this.Close));
				}
				else
				{
					this.Close();
				}
			}
		}

		#region Event Handlers
		public void OnOptimizeProgressChanged(object sender, ProgressEventArgs e)
		{
			// Server events may come on a non-UI thread. Invoke runs the handler on the UI thread
			// and waits for it to finish.
			if (this.InvokeRequired)
			{
				this.Invoke(new ProgressEventHandler(OnOptimizeProgressChangedImpl), new object[] { sender, e});
			}
			else
			{
				OnOptimizeProgressChangedImpl(sender, e);
			}
		}

		public void OnOptimizeCompleted(object sender, CompletedProgressEventArgs e)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new CompletedProgressEventHandler(OnOptimizeCompletedImpl), new object[] { sender, e});
			}
			else
			{
				OnOptimizeCompletedImpl(sender, e);
			}
		}

		public void OnJobCompleted(JobCompletedEventArgs e)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new JobCompletedEventHandler(OnJobCompletedImpl), new object[] { e});
			}
			else
			{
				OnJobCompletedImpl(e);
			}	
			
		}

		private void OnButtonCancelClick(object sender, EventArgs e)
		{
			DialogResult dr = InvMessageBox.ShowQuestion(
				this, Translator.GetString("CancelOptimizationConfirmation"), 
				MainForm.Instance().StandardDialogTitle);
			if (dr == DialogResult.Yes)
			{
				// Cleared so that OnClosing skips a second confirmation and goes straight to
				// stopping the job.
				closingRequestNeeded = false;
				this.DialogResult = DialogResult.Cancel;
				Close();
			}
		}
		#endregion

		private void OnOptimizeProgressChangedImpl(object sender, ProgressEventArgs e)
		{
			// Stage IDs start at 1, so the bar shows finished stages: stage 3 sets it to 2 of 4.
			mainProgressBar.Value = e.Progress.OperationID - 1;
			// A negative indication leaves the secondary bar at its last value.
			if (e.Progress.CurrentIndication >= 0) 
			{
				auxProgressBar.Value = e.Progress.CurrentIndication;
			}
			
			StringBuilder localizedStringName = new StringBuilder();
			
			localizedStringName.AppendFormat("StageDescription_{0}", e.Progress.OperationID);
			mainLabel.Text = Translator.GetString(localizedStringName.ToString());
			
			switch(e.Progress.OperationID)
			{
				case 1: 
				{
					// Header1 gets the 1-based pass number, e.g. 2 while the second pass runs.
					this.Text = String.Format(Translator.GetString(this.GetType(), "Header1"), iteration + 1);
					if (e.Progress.OperationDecription.Length > 0) 
					{
						auxLabel.Text = Translator.GetString("Stage1_ProcessingDescription") + ' ' + e.Progress.OperationDecription;
					}
					else 
					{
						auxLabel.Text = Translator.GetString("Stage1_LoadingDriverDescription");
					}
				}
				break;
				
				case 2:
				{
					// The description is expected as "<section> <group>". For example, "1 5"
					// selects SettingsGroupSections[1] and the key suffix String5. Any exception,
					// such as a parse error, falls back to showing the raw text.
					int spacePos = e.Progress.OperationDecription.IndexOf(' ');
					if (spacePos != -1)
					{
						try
						{
							int optGroupSection = Int32.Parse(e.Progress.OperationDecription.Substring(0, spacePos));
							int group = Int32.Parse(e.Progress.OperationDecription.Substring(spacePos+1, e.Progress.OperationDecription.Length - spacePos - 1));
							StringBuilder localizedKey = new StringBuilder();
							localizedKey.AppendFormat("ListViewProperties_{0}String{1}", OptimizationSettings.SettingsGroupSections[optGroupSection], group);
							auxLabel.Text = Translator.GetString(localizedKey.ToString());							
						}
						catch
						{
							auxLabel.Text = e.Progress.OperationDecription;
						}
					}
					else
					{
						auxLabel.Text = e.Progress.OperationDecription;
					}
				}
				break;
				
				case 3:
				{
					if (e.Progress.OperationDecription.Length > 0) 
					{
						auxLabel.Text = Translator.GetString("Stage3_ProcessingDescription") + ' ' + e.Progress.OperationDecription;
					}
					else 
					{
						// An empty description just clears the secondary label.
						auxLabel.Text = e.Progress.OperationDecription;
					}
				}
				break;

				case 4:
				{
					if (e.Progress.OperationDecription.Length > 0) 
					{
						auxLabel.Text = Translator.GetString("Stage4_ProcessingDescription") + ' ' + e.Progress.OperationDecription;
					}
					else 
					{
						auxLabel.Text = e.Progress.OperationDecription;
					}
				}
				break;

				default:
					auxLabel.Text = e.Progress.OperationDecription;
					break;
			}
					
		}

		private void OnOptimizeCompletedImpl(object sender, CompletedProgressEventArgs e)
		{
			// Runs once per finished pass: keeps the latest status and counts the pass.
			resultStatus = e.Status;
			iteration++;
		}

		private void OnJobCompletedImpl(JobCompletedEventArgs e)
		{
			// If fewer passes completed than planned, the job is reported as Incomplete. For
			// example, with iterationCount 3 and two completions the result is Incomplete.
			ProcessOptimizationEnd(
				iteration == iterationCount ? 
				resultStatus : 
				CompletedProgressStatus.Incomplete);
		}

		private void ProcessOptimizationEnd(CompletedProgressStatus status)
		{
			resultStatus = status;
			this.DialogResult = DialogResult.OK;
			// A form that is not yet visible is only flagged through operationFinished, and
			// OnShown closes it. A visible form closes at once without confirmation.
			if (this.Visible)
			{
				closingRequestNeeded = false;
				Close();
			}
			else
			{
				operationFinished = true;
			}
		}


		#region Windows Form Designer generated code
		private System.ComponentModel.IContainer components;
		private Dravelin.Shared.Forms.InvProgressBar mainProgressBar;
		private Dravelin.Shared.Forms.InvButton buttonCancel;
		private Dravelin.Shared.Forms.InvProgressBar auxProgressBar;
		private Dravelin.Shared.Forms.InvLabel mainLabel;
		private Dravelin.Shared.Forms.InvLabel auxLabel;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressForm));
			this.mainProgressBar = new Dravelin.Shared.Forms.InvProgressBar();
			this.buttonCancel = new Dravelin.Shared.Forms.InvButton();
			this.auxProgressBar = new Dravelin.Shared.Forms.InvProgressBar();
			this.mainLabel = new Dravelin.Shared.Forms.InvLabel();
			this.auxLabel = new Dravelin.Shared.Forms.InvLabel();
			this.SuspendLayout();
			// 
			// mainProgressBar
			// 
			this.mainProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.mainProgressBar.Location = new System.Drawing.Point(12, 38);
			this.mainProgressBar.Name = "mainProgressBar";
			this.mainProgressBar.Size = new System.Drawing.Size(470, 23);
			this.mainProgressBar.TabIndex = 0;
			this.mainProgressBar.Text = "[Formatted]";
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.Location = new System.Drawing.Point(407, 155);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 1;
			this.buttonCancel.Text = "buttonCancel";
			this.buttonCancel.Click += new System.EventHandler(this.OnButtonCancelClick);
			// 
			// auxProgressBar
			// 
			this.auxProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.auxProgressBar.Location = new System.Drawing.Point(13, 121);
			this.auxProgressBar.Name = "auxProgressBar";
			this.auxProgressBar.Size = new System.Drawing.Size(470, 23);
			this.auxProgressBar.TabIndex = 2;
			this.auxProgressBar.Text = "[Formatted]";
			// 
			// mainLabel
			// 
			this.mainLabel.Location = new System.Drawing.Point(13, 13);
			this.mainLabel.Name = "mainLabel";
			this.mainLabel.Size = new System.Drawing.Size(469, 19);
			this.mainLabel.TabIndex = 3;
			this.mainLabel.Text = "mainLabel";
			// 
			// auxLabel
			// 
			this.auxLabel.Location = new System.Drawing.Point(13, 80);
			this.auxLabel.Name = "auxLabel";
			this.auxLabel.Size = new System.Drawing.Size(469, 35);
			this.auxLabel.TabIndex = 4;
			this.auxLabel.Text = "auxLabel";
			// 
			// ProgressForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(494, 190);
			this.Controls.Add(this.auxLabel);
			this.Controls.Add(this.mainLabel);
			this.Controls.Add(this.auxProgressBar);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.mainProgressBar);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProgressForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "ProgressForm";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
