/*
 * Dialog that shows the outcome of optimizing one virtual machine. SetReport wraps the server
 * statistics in a StatisticsSaver and passes them to UpdateControls, which sets the header text
 * and title and fills the list. The list gets one bold row per virtual disk followed by one row
 * per operating system on that disk, each with a status icon and text. The details buttons swap
 * places to grow the form to a fixed height or shrink it by the list height. The save button stays
 * disabled while a save started through the saver is running.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinListView;
using Infragistics.Shared;

namespace Dravelin.Galactica.Client.Gui
{
	/// <summary>
	/// Summary description for DoneReportForm.
	/// </summary>
	public partial class DoneReportForm : Shared.Forms.InvForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		private Shared.Forms.InvButton buttonOk;
		private Shared.Forms.InvLabel labelDone;
		private Shared.Forms.InvListView listViewReport;
		private Shared.Forms.InvButton buttonDetails;
		private Shared.Forms.InvButton buttonHideDetails;
		private Shared.Forms.InvButton buttonSaveReport;
		private UltraListViewGroup reportGroup;
		private Galactica.Client.Helpers.StatisticsSaver saver;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(DoneReportForm));
			this.buttonOk = new Shared.Forms.InvButton();
			this.labelDone = new Shared.Forms.InvLabel();
			this.listViewReport = new Shared.Forms.InvListView();
			this.buttonDetails = new Shared.Forms.InvButton();
			this.buttonHideDetails = new Shared.Forms.InvButton();
			this.buttonSaveReport = new Shared.Forms.InvButton();
			((System.ComponentModel.ISupportInitialize)(this.listViewReport)).BeginInit();
			this.SuspendLayout();
			// 
			// buttonOk
			// 
			this.buttonOk.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right));
			this.buttonOk.DialogResult = DialogResult.OK;
			this.buttonOk.Location = new System.Drawing.Point(473, 89);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Size = new System.Drawing.Size(75, 23);
			this.buttonOk.TabIndex = 0;
			this.buttonOk.Text = "invButton1";
			// 
			// labelDone
			// 
			this.labelDone.Location = new System.Drawing.Point(12, 12);
			this.labelDone.Name = "labelDone";
			this.labelDone.Size = new System.Drawing.Size(536, 35);
			this.labelDone.TabIndex = 1;
			this.labelDone.Text = "invLabel1";
			// 
			// listViewReport
			// 
			this.listViewReport.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
						| AnchorStyles.Left)
						| AnchorStyles.Right));
			this.listViewReport.ItemSettings.AllowEdit = DefaultableBoolean.False;
			this.listViewReport.Location = new System.Drawing.Point(12, 82);
			this.listViewReport.MainColumn.AllowMoving = DefaultableBoolean.False;
			this.listViewReport.MainColumn.AllowSorting = DefaultableBoolean.False;
			this.listViewReport.MainColumn.DataType = typeof(string);
			this.listViewReport.MainColumn.Key = "ItemColumn";
			this.listViewReport.MainColumn.ShowSortIndicators = DefaultableBoolean.False;
			this.listViewReport.Name = "listViewReport";
			this.listViewReport.Size = new System.Drawing.Size(536, 1);
			this.listViewReport.TabIndex = 2;
			this.listViewReport.Text = "invListView1";
			this.listViewReport.View = UltraListViewStyle.Details;
			// 
			// buttonDetails
			// 
			this.buttonDetails.Location = new System.Drawing.Point(12, 53);
			this.buttonDetails.Name = "buttonDetails";
			this.buttonDetails.Size = new System.Drawing.Size(75, 23);
			this.buttonDetails.TabIndex = 3;
			this.buttonDetails.Text = "invButton1";
			// 
			// buttonHideDetails
			// 
			this.buttonHideDetails.Location = new System.Drawing.Point(12, 53);
			this.buttonHideDetails.Name = "buttonHideDetails";
			this.buttonHideDetails.Size = new System.Drawing.Size(75, 23);
			this.buttonHideDetails.TabIndex = 4;
			this.buttonHideDetails.Text = "invButton1";
			this.buttonHideDetails.Visible = false;
			// 
			// buttonSaveReport
			// 
			this.buttonSaveReport.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right));
			this.buttonSaveReport.Location = new System.Drawing.Point(12, 89);
			this.buttonSaveReport.Name = "buttonSaveReport";
			this.buttonSaveReport.Size = new System.Drawing.Size(75, 23);
			this.buttonSaveReport.TabIndex = 5;
			this.buttonSaveReport.Text = "buttonSaveReport";
			// 
			// DoneReportForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(560, 122);
			this.Controls.Add(this.buttonSaveReport);
			this.Controls.Add(this.buttonHideDetails);
			this.Controls.Add(this.buttonDetails);
			this.Controls.Add(this.listViewReport);
			this.Controls.Add(this.labelDone);
			this.Controls.Add(this.buttonOk);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DoneReportForm";
			this.StartPosition = FormStartPosition.CenterParent;
			((System.ComponentModel.ISupportInitialize)(this.listViewReport)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		public DoneReportForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Builds the status column, clears any rows, creates the one group that every report row
		/// joins, and starts the form collapsed.
		/// </summary>
		protected override void TuneForm()
		{
			base.TuneForm();
			// Column Initialisation
			listViewReport.MainColumn.AllowMoving = DefaultableBoolean.False;
			listViewReport.MainColumn.AllowSorting = DefaultableBoolean.False;
			listViewReport.SubItemColumns.Add("");
			listViewReport.SubItemColumns[0].AllowMoving = DefaultableBoolean.False;
			listViewReport.SubItemColumns[0].AllowSorting = DefaultableBoolean.False;
			listViewReport.SubItemColumns[0].Width = 150;
			// The main column takes whatever width the status column leaves. For example, a client
			// width of 534 gives 534 - 150 - 2 = 382.
			listViewReport.MainColumn.Width = listViewReport.ClientSize.Width - listViewReport.SubItemColumns[0].Width - 2;
			listViewReport.Groups.Clear();
			listViewReport.Items.Clear();
			reportGroup = listViewReport.Groups.Add("InformationGroup", Shared.Utils.Translator.GetString(GetType(), "ReportGroup"));
			ShowDetails(false);
		}

		protected override void InitEventHandlers()
		{
			base.InitEventHandlers ();
			
			buttonDetails.Click += new EventHandler(OnShowDetails);
			buttonHideDetails.Click += new EventHandler(OnHideDetails);
			buttonSaveReport.Click += new EventHandler(OnSave);
		}

		/// <summary>
		/// SubItemColumns[0] exists only after TuneForm has added it, so this must run after
		/// TuneForm.
		/// </summary>
		public override void Translate()
		{
			Text = Shared.Utils.Translator.GetString(GetType(), "Title");
			labelDone.Text = Shared.Utils.Translator.GetString(GetType(), "LabelReport");
			buttonOk.Text = Shared.Forms.Globalization.CommonStrings.GetButtonName("OK");
			buttonDetails.Text = Shared.Utils.Translator.GetString(GetType(), "ButtonDetailedReportShow");
			buttonHideDetails.Text = Shared.Utils.Translator.GetString(GetType(), "ButtonDetailedReportHide");
			buttonSaveReport.Text = Shared.Utils.Translator.GetString(GetType(), "ButtonSaveReport");
			listViewReport.MainColumn.Text = Shared.Utils.Translator.GetString(GetType(), "ItemColumnHeaderText");
			listViewReport.SubItemColumns[0].Text = Shared.Utils.Translator.GetString(GetType(), "StatusColumnHeaderText");
		}

		private static readonly int ErrorOptimizationResultStartValue = 2;

		private void OnHideDetails(object sender, System.EventArgs e)
		{
			ShowDetails(false);
		}

		private void OnShowDetails(object sender, System.EventArgs e)
		{
			ShowDetails(true);
		}

		private void OnSave(object sender, System.EventArgs e)
		{
			// When IsFreeware returns a nonzero value, a tip is shown and nothing is saved.
			if (Galactica.Server.Tools.Protocol.ObbenoProtocol.IsFreeware() != 0)
			{
				Shared.Forms.Tips.Tip.Show("SaveReportFreeware", false, null, false);
			}
			else
			{
				// saver stays null until SetReport receives non-null statistics. The button is
				// disabled only when SaveStatistics returns true, and OnSavingCompleted enables it
				// again.
				if (saver != null && saver.SaveStatistics())
				{
					buttonSaveReport.Enabled = false;
				}
			}
		}

		private void OnSavingCompleted(object sender)
		{
			buttonSaveReport.Enabled = true;
		}

		internal void ShowDetails(bool show)
		{
			if(show)
			{
				// The list view is anchored on all four sides, so setting the form height also
				// stretches the list.
				Height = 350;
				buttonDetails.Hide();
				buttonHideDetails.Show();
			}
			else
			{
				// Because of that anchoring, subtracting the list's current height leaves only the
				// area above and below the list.
				Height -= listViewReport.Height;
				buttonDetails.Show();
				buttonHideDetails.Hide();
			}
		}

		/// <summary>
		/// The saver expects a list of reports, so the single machine's statistics go into a
		/// one-element list. The label text is looked up by the statistics' OptimizationResult, or
		/// by a fixed no-statistics key when there are none.
		/// </summary>
		internal void SetReport(Galactica.Server.Common.VirtualMachineId machine, Galactica.Server.IOptimizationStatistics statistics)
		{
			if (statistics != null)
			{
				List<Galactica.Server.Common.OptimizationReport> reportList = new List<Galactica.Server.Common.OptimizationReport>();
				Server.Common.OptimizationReport m = new Galactica.Server.Common.OptimizationReport();
				m.machineId = machine;
				m.statistics = statistics;
				reportList.Add(m);
				saver = new Galactica.Client.Helpers.StatisticsSaver(reportList);
				saver.SavingCompleted += OnSavingCompleted;
			}
			UpdateControls(statistics,
			               (statistics != null)
			               	? Shared.Utils.Translator.GetString(
			               	  	"VirtualMachineOptimizationResult_" + statistics.OptimizationResult)
			               	: Shared.Utils.Translator.GetString("VirtualMachineOptimizationResult_CommonNoStatistics"));
		}

		private void UpdateControls(Galactica.Server.IOptimizationStatistics statistics, string description)
		{
			labelDone.Text = description;
			if(statistics != null)
			{
				int tmpCount = statistics.VirtualDiskCount;
				Text = Shared.Utils.Translator.GetString(GetType(), "Title") + " (" + statistics.OptimizationStartDateTime + " - " + statistics.OptimizationEndDateTime + ")";
				buttonDetails.Enabled = true;
				// i is the row key and runs across all rows. Each disk takes one key and its
				// operating systems take the keys after it. For example, a first disk with two
				// systems gets key "0", the systems get "1" and "2", and the next disk gets "3".
				for(int count = 0, i = 0; count < tmpCount; count++)
				{
					UltraListViewItem virtualDisk = listViewReport.Items.Add(i.ToString(), statistics.VirtualDiskPath(count));
					virtualDisk.Group = reportGroup;
					virtualDisk.Appearance.FontData.Bold = DefaultableBoolean.True;
					int virtualDiskOptimizationResult = statistics.VirtualDiskOptimizationResult(count);
					// A result of 1 shows the tick image; any other value shows the question
					// image.
					virtualDisk.Appearance.Image = (virtualDiskOptimizationResult == 1)
															? Utils.GuiResources.GetPropertyImage("tick")
															: Utils.GuiResources.GetPropertyImage("question");
					// The status text comes from StatusJoiner, built from the key prefix, the
					// disk's result code and ErrorOptimizationResultStartValue.
					virtualDisk.SubItems[0].Value =
						Galactica.Client.Helpers.StatusJoiner.GetStatus("VirtualDiskOptimizationResult_", virtualDiskOptimizationResult, ErrorOptimizationResultStartValue);
					virtualDisk.SubItems[0].Appearance.FontData.Bold = DefaultableBoolean.False;
					int tmpCountOs = statistics.VirtualDiskOsCount(count);
					for(int count1 = 0; count1 < tmpCountOs; count1++)
					{
						++i;
						StringBuilder text = new StringBuilder();
						// The translated pattern is filled with the translated OS type name and
						// the volume letter.
						text.AppendFormat(Shared.Utils.Translator.GetString("ReportForm_OsTextPattern"),
						                  Shared.Utils.Translator.GetString("OsType_" + statistics.OsType(count, count1)),
						                  statistics.OsVolumeLetter(count, count1));
						
						UltraListViewItem os = listViewReport.Items.Add(i.ToString(), text.ToString());
						os.Group = reportGroup;
						int osOptimizationResult = statistics.OsOptimizationResult(count, count1);
						os.Appearance.Image = (osOptimizationResult == 1)
						                      	? Utils.GuiResources.GetPropertyImage("tick")
						                      	: Utils.GuiResources.GetPropertyImage("question");
						os.SubItems[0].Value =
							Galactica.Client.Helpers.StatusJoiner.GetStatus("OsOptimizationResult_", osOptimizationResult, ErrorOptimizationResultStartValue);
					}
					// This step moves past the last key used in this disk's block, so the next
					// disk gets a fresh key.
					++i;
				}
				// This overrides the earlier Enabled = true: both details buttons are usable only
				// when there is at least one disk.
				buttonDetails.Enabled = buttonHideDetails.Enabled = (tmpCount > 0);
			}
			else
			{
				// Without statistics the title has no time range and the details cannot be opened.
				Text = Shared.Utils.Translator.GetString(GetType(), "Title");
				buttonDetails.Enabled = false;
			}
		}
	}
}
