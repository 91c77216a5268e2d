/*
 * Lets the user choose which runs to report on (checked jobs, checked project machines, or every
 * machine), an optional start and end time, and an output format, then drives report generation in
 * stages. Generate builds a time-filtered request and hands it to the shared ReportsHelper. Its
 * RequestCompleted event then calls back into the form. A completion for any task other than
 * SavingToFile asks for a save path and stores the result as XML. A SavingToFile completion
 * converts that XML to the chosen format and may open it. Check and radio handlers keep the
 * Generate button in step with what is checked.
 */
using System;
using System.Xml;
using System.Text;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;

using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinTree;
using Infragistics.Win.UltraWinListView;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinEditors;

using Dravelin.Shared.Forms;
using Dravelin.Shared.Forms.Globalization;
using Dravelin.Shared.Utils;

using Dravelin.Galactica.Client.Helpers;
using Dravelin.Galactica.Client.Gui.Components;
using Dravelin.Galactica.Client.Objects.Net;
using Dravelin.Galactica.Client.Objects.TaskManagement;

using Dravelin.Galactica.Server.Common;
using Dravelin.Galactica.Server.Reports;
using Dravelin.Galactica.Server.Reports.Requests;

namespace Dravelin.Galactica.Client.Gui
{
	/// <summary>
	/// Keeps the time range and both report paths in fields, because the save and convert steps run
	/// in later RequestCompleted callbacks rather than in the click handler.
	/// </summary>
	public class SelectReportForm : InvForm
	{
		#region private fields
		/// <summary>
		/// Used as the lower bound only while the start box is checked; otherwise MakeRequest
		/// ignores it.
		/// </summary>
		private DateTime dateTimeFrom = DateTime.MinValue;
		private DateTime dateTimeTo = DateTime.Now;
		private List<VirtualMachineId> machineIds;
		/// <summary>
		/// Path of the intermediate XML file; it is empty until the first save.
		/// </summary>
		private string fileStatistics;
		private string fileStatisticsOpen;// save path extension *.*
		#endregion private fields

		#region constructors

		public SelectReportForm()
		{
			InitializeComponent();
		}

		#endregion

		#region override method

		protected override void InitChildControls()
		{
			// The tree is built with machines left unloaded under repositories; OnExpandedNode
			// fills them in on demand.
			this.profilesTreeView.Nodes =
				new ProfilesTreeManager(profilesTreeView.Nodes, true).Load();

			jobListView.InitList();

			// Only the time of day is read back, by CheckDateTimeSelected; the date comes from
			// dateBoxStart.
			timeBoxStart.Value = DateTime.MinValue.ToLocalTime();
			dateBoxEnd.Value = DateTime.Now;
			timeBoxEnd.Value = DateTime.Now.ToLocalTime();
			fileStatistics = string.Empty;
			// Tab 1 is the projects tree, matching runRadioGroup's designer default CheckedIndex
			// of 1.
			this.tabControlReports.SelectedTab = this.tabControlReports.Tabs[1];

			// Sets the initial Generate state, which is disabled until a machine is checked in the
			// default mode.
			UpdateGenerateButton();
		}

		protected override void InitEventHandlers()
		{
			this.buttonGenerate.Click += new EventHandler(OnGenerateClicked);

			this.runRadioGroup.ValueChanged += new EventHandler(OnRunRadioGroupValueChanged);
			this.timeBoxEnd.ValueChanged += new EventHandler(OnTimeSelectChanged);
			this.timeBoxStart.ValueChanged += new EventHandler(OnTimeSelectChanged);
			this.dateBoxStart.ValueChanged += new EventHandler(OnTimeSelectChanged);
			this.dateBoxEnd.ValueChanged += new EventHandler(OnTimeSelectChanged);
			this.checkBoxEnd.CheckedChanged += new EventHandler(OnCheckedEndChanged);
			this.checkBoxStart.CheckedChanged += new EventHandler(OnCheckedStartChanged);

			this.profilesTreeView.BeforeExpand += new BeforeNodeChangedEventHandler(OnExpandedNode);

			// ReportsHelper is a shared instance that outlives this form, so OnClosed must remove
			// this handler. Otherwise a closed form would stay referenced and keep reacting to
			// completions.
			ReportsHelper.Instance().RequestCompleted += new ReportCompletedEventHandler(OnRequestCompleted);

			this.jobListView.ItemCheckStateChanged += new ItemCheckStateChangedEventHandler(OnItemCheckStateChanged);
			this.profilesTreeView.AfterCheck += new AfterNodeChangedEventHandler(OnAfterCheck);
		}

		public override void Translate()
		{
			foreach (Infragistics.Win.ValueListItem item in this.runRadioGroup.Items)
			{
				// Each radio item's Tag (ByJobs, ByProjectsMachines, All) doubles as its
				// translation key.
				item.DisplayText = Translator.GetString(this.GetType(), item.Tag.ToString());
			}

			this.groupBoxFilterBy.Text = Translator.GetString(this.GetType(), "SelectBy");
			this.groupBoxTimeFiltering.Text = Translator.GetString(this.GetType(), "TimeFiltering");
			this.groupBoxView.Text = Translator.GetString(this.GetType(), "SelectProjects");
			this.checkBoxEnd.Text = Translator.GetString(this.GetType(), "CheckEndTime");
			this.checkBoxStart.Text = Translator.GetString(this.GetType(), "CheckStartTime");
			this.checkBoxShowAfterGenerating.Text = Translator.GetString(this.GetType(), "CheckShowStatistics");
			this.buttonSaveTo.Text = Translator.GetString(this.GetType(), "ButtonSaveAs");
			this.buttonGenerate.Text = Translator.GetString(this.GetType(), "ButtonGenerate");
			this.buttonClose.Text = CommonStrings.GetButtonName("Close");
			this.Text = Translator.GetString(this.GetType(), "Title");

			this.groupBoxTypeOfReportFile.Text = Translator.GetString(this.GetType(), "TypeOfReportsFile");
			foreach (Infragistics.Win.ValueListItem title in this.radioGroupTypeOfReportFile.Items)
			{
				title.DisplayText = Translator.GetString(this.GetType(), title.Tag.ToString());
			}
		}
		#endregion override method

		protected override void OnClosed(EventArgs e)
		{
			ReportsHelper.Instance().RequestCompleted -= OnRequestCompleted;
			this.jobListView.ItemCheckStateChanged -= OnItemCheckStateChanged;
			this.profilesTreeView.AfterCheck -= OnAfterCheck;

			base.OnClosed(e);
		}

		#region event handler

		#region open node n tree

		private void OnExpandedNode(object sender, CancelableNodeEventArgs e)
		{
			// Only repository nodes get lazy children. A repository's parent node carries the
			// Project whose id LoadMachinesToRepository needs.
			if (!(e.TreeNode.Tag is Repository))
			{
				return;
			}

			Repository rep = e.TreeNode.Tag as Repository;
			Project proj = e.TreeNode.Parent.Tag as Project;
			ProfilesTreeManager.LoadMachinesToRepository(e.TreeNode.Nodes, proj.Id, rep.Id);
		}

		#endregion

		#region work with request

		private ReportRequestBase MakeRequest()
		{
			ReportRequestBase res = null;

			// Refreshes dateTimeFrom and dateTimeTo from the boxes before building the range.
			CheckDateTimeSelected();
			TimeRequest time;
			// Start only gives an open-ended range. When End is checked and Start is not, the
			// range has no lower bound, whatever start the user entered before unchecking.
			if (checkBoxStart.Checked && !checkBoxEnd.Checked)
				time = new TimeRequest(dateTimeFrom);
			else if (checkBoxEnd.Checked)
				time = new TimeRequest(checkBoxStart.Checked ? dateTimeFrom : DateTime.MinValue, dateTimeTo);
			else
				time = new TimeRequest();

			// runRadioGroup.Value is the checked item's DataValue (0, 1 or 2, set in
			// InitializeComponent), cast directly to TypeOfReport.
			TypeOfReport TR = (TypeOfReport)runRadioGroup.Value;
		    switch (TR)
			{
				case TypeOfReport.ByJobs:
					res = new ReportRequestByJob(time, this.jobListView.GetCheckedJobsIds());
					break;

				case TypeOfReport.ByProfilesMachines:
				// All shares the machines request. It covers everything because choosing All
				// checked every tree item in OnRunRadioGroupValueChanged.
				case TypeOfReport.All:
					res = new ReportRequestByProjectMachines(time, this.profilesTreeView.GetCheckedMachinesIdsList());
					break;
			}

			// Stays null if the radio value matched no case.
			return res;
		}

		private void OnRequestCompleted(object sender, ReportCompletedEventArgs e)
		{
			if (e.Error != null)
			{
				// The failed request or save is shown to the user; there is nothing further to do.
				MainForm.Instance().HandleStandardException(e.Error);
				return;
			}

			// Any completion other than a file save is taken as a finished report, so the user is
			// asked where to store it.
			if (e.Task != TypeOfReportWorking.SavingToFile)
			{
				SaveFile();
				return;
			}

			// The .xml file has already been saved, so now we will convert .xml to 
			// the selected type.
			ReportsHelper.Instance().ConvertTo(fileStatisticsOpen, this.radioGroupTypeOfReportFile.CheckedItem.Tag);

			if (checkBoxShowAfterGenerating.Checked)
			{
				// The file opens in this machine's viewer for its type; a missing viewer is logged.
				try
				{
					// Quoting the path keeps a path containing spaces as a single argument to
					// xdg-open.
					System.Diagnostics.Process.Start("xdg-open", "\"" + fileStatisticsOpen + "\"");
				}
				catch (Win32Exception exception)
				{
					Log.Error(exception);
				}
			}
		}
		#endregion

		#region otherMethods

		private void OnRunRadioGroupValueChanged(object sender, EventArgs e)
		{
			TypeOfReport TR = (TypeOfReport)runRadioGroup.Value;
			switch (TR)
			{
				case TypeOfReport.ByJobs:
					this.tabControlReports.SelectedTab = this.tabControlReports.Tabs[0];
					this.groupBoxView.Text = Translator.GetString(this.GetType(), "SelectJobs");
					break;

				case TypeOfReport.ByProfilesMachines:
					// Switching to this mode clears every check, so Generate is disabled until the
					// user picks a machine.
					this.profilesTreeView.CheckAllItems(false);
					this.groupBoxView.Text = Translator.GetString(this.GetType(), "SelectProjects");
					this.tabControlReports.SelectedTab = this.tabControlReports.Tabs[1];
					break;

				case TypeOfReport.All:
					this.profilesTreeView.CheckAllItems(true);
					this.groupBoxView.Text = Translator.GetString(this.GetType(), "ViewTitleAllMode");
					this.tabControlReports.SelectedTab = this.tabControlReports.Tabs[1];
					break;
			}
			// Runs after the tree checks change, because the enabled state depends on both the
			// mode and the current checks.
			UpdateGenerateButton();
		}

		private void OnCheckedStartChanged(object sender, EventArgs e)
		{
			// This only toggles the editors. Their values are read later by CheckDateTimeSelected,
			// and MakeRequest decides whether the bound is used.
			timeBoxStart.Enabled = checkBoxStart.Checked;
			dateBoxStart.Enabled = checkBoxStart.Checked;
		}

		private void OnCheckedEndChanged(object sender, EventArgs e)
		{
			timeBoxEnd.Enabled = checkBoxEnd.Checked;
			dateBoxEnd.Enabled = checkBoxEnd.Checked;
		}

		private void OnTimeSelectChanged(object sender, EventArgs e)
		{
			CheckDateTimeSelected();
		}

		/// <summary>
		/// Joins the date box's day with the time box's clock time, at whole-second precision. For
		/// example, 2007-05-17 with 14:30:05 gives 2007-05-17 14:30:05. An unchecked side keeps its
		/// previous value.
		/// </summary>
		private void CheckDateTimeSelected()
		{
			if (checkBoxStart.Checked)
			{
				DateTime dtb = dateBoxStart.DateTime.Date;
				DateTime tb = (DateTime)timeBoxStart.Value;
				this.dateTimeFrom = new DateTime(dtb.Year, dtb.Month, dtb.Day,
					tb.Hour, tb.Minute, tb.Second);
			}
			if (checkBoxEnd.Checked)
			{
				DateTime dte = this.dateBoxEnd.DateTime.Date;
				DateTime te = (DateTime)this.timeBoxEnd.Value;
				this.dateTimeTo = new DateTime(dte.Year, dte.Month, dte.Day,
					te.Hour, te.Minute, te.Second);
			}
		}

		/// <summary>
		/// The result does not come back here; it arrives later through OnRequestCompleted.
		/// </summary>
		private void OnGenerateClicked(object sender, EventArgs e)
		{
			ReportRequestBase request = MakeRequest();
			ReportsHelper.Instance().Requesting(request);
		}

		private void SaveFile()
		{
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.AddExtension = true;
			string extension = ".xml";
			// Index 0 is XML, 1 is HTML and 2 is TXT, following the order of the items in
			// InitializeComponent. Any other index falls back to .xml.
			switch (radioGroupTypeOfReportFile.CheckedIndex)
			{
				case 1:
					extension = ".html";
					break;
				case 2:
					extension = ".txt";
					break;
				case 0:
					break;
				default:
					break;
			}
			dialog.DefaultExt = extension;
			dialog.Title = Translator.GetString(this.GetType(), "TitleSaveFileTo");
			dialog.Filter = GetFilter();
			dialog.RestoreDirectory = true;
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				fileStatisticsOpen = dialog.FileName;
				// For a non-XML target, the XML sits beside it under the full name plus .xml:
				// report.html gives report.html.xml. For XML, report.xml maps to the same
				// report.xml path.
				if (extension != ".xml")
				{
					fileStatistics = System.IO.Path.Combine(
						System.IO.Path.GetDirectoryName(fileStatisticsOpen),
						System.IO.Path.GetFileName(fileStatisticsOpen) + ".xml");
				}
				else
				{
					fileStatistics = System.IO.Path.Combine(
						System.IO.Path.GetDirectoryName(fileStatisticsOpen),
						System.IO.Path.GetFileNameWithoutExtension(fileStatisticsOpen) + ".xml");
				}

				// A false result means nothing was saved. The user gets the EmptyReport warning,
				// and no conversion is started from here.
				if (!ReportsHelper.Instance().SaveResult(fileStatistics))
				{
					InvMessageBox.ShowWarning(this,
						Translator.GetString(this.GetType(), "EmptyReport"), MainForm.Instance().StandardDialogTitle);
				}
			}
			// Runs whether or not the user confirmed, so the dialog is released on both paths.
			dialog.Dispose();
		}

		private void OnAfterCheck(object sender, NodeEventArgs e)
		{
			UpdateGenerateButton();
		}

		private void OnItemCheckStateChanged(object sender, ItemCheckStateChangedEventArgs e)
		{
			UpdateGenerateButton();
		}

		private void UpdateGenerateButton()
		{
			// Indices follow the radio items: 0 is jobs, 1 is project machines, and 2 is All,
			// which is always allowed.
			switch (this.runRadioGroup.CheckedIndex)
			{
				case 0:
					int jobIdsCount = this.jobListView.GetCheckedJobsIds().Count;
					this.buttonGenerate.Enabled = jobIdsCount > 0;
					break;

				case 1:
					// This is the only place machineIds is assigned; it caches the latest checked
					// list.
					machineIds = this.profilesTreeView.GetCheckedMachinesIdsList();
					int machineIdsCount = machineIds.Count;
					this.buttonGenerate.Enabled = machineIdsCount > 0;
					break;

				case 2:
					this.buttonGenerate.Enabled = true;
					break;
			}
		}

		/// <summary>
		/// Builds the dialog filter from the format Tag. For example, Html gives the key HtmlFiles
		/// and a pattern such as "HTML files (*.html)|*.html".
		/// </summary>
		private string GetFilter()
		{
			string extension = this.radioGroupTypeOfReportFile.CheckedItem.Tag.ToString();
			return string.Format("{0} (*.{1})|*.{1}",
				Translator.GetString(this.GetType(), extension + "Files"),
				extension.ToLower());
		}
		#endregion otherMethods

		#endregion event handler



		#region Windows Form Designer generated code
		/// <summary>
		/// Disposes the designer container only on an explicit dispose, not during finalization.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private System.ComponentModel.IContainer components;
		private InvRadioGroup runRadioGroup;
		private InvTabControl tabControlReports;
		private UltraTabSharedControlsPage tabSharedControlsPage1;
		private InvButton buttonSaveTo;
		private InvButton buttonClose;
		private InvCheckBox checkBoxShowAfterGenerating;
		private InvTimeBox timeBoxStart;
		private InvDateBox dateBoxEnd;
		private InvCheckBox checkBoxEnd;
		private InvDateBox dateBoxStart;
		private InvTimeBox timeBoxEnd;
		private UltraTabPageControl ultraTabPageControl3;
		private ProfilesTreeView profilesTreeView;
		private UltraTabPageControl ultraTabPageControl4;
		private InvCheckBox checkBoxStart;
		private JobListView jobListView;
		private InvButton buttonGenerate;
		private InvGroupBox groupBoxFilterBy;
		private InvGroupBox groupBoxTimeFiltering;
		private InvGroupBox groupBoxView;
		private InvGroupBox groupBoxTypeOfReportFile;
		private InvRadioGroup radioGroupTypeOfReportFile;

		/// <summary>
		/// Sets the DataValues and Tags that the cast in MakeRequest, GetFilter and SaveFile read.
		/// The time and date editors start disabled to match their unchecked boxes.
		/// </summary>
		private void InitializeComponent()
		{
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinTree.UltraTreeColumnSet ultraTreeColumnSet1 = new Infragistics.Win.UltraWinTree.UltraTreeColumnSet();
			Infragistics.Win.ValueListItem valueListItem1 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.ValueListItem valueListItem2 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.ValueListItem valueListItem3 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.UltraWinTabControl.UltraTab ultraTab1 = new Infragistics.Win.UltraWinTabControl.UltraTab();
			Infragistics.Win.UltraWinTabControl.UltraTab ultraTab2 = new Infragistics.Win.UltraWinTabControl.UltraTab();
			Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
			Infragistics.Win.ValueListItem valueListItem4 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.ValueListItem valueListItem5 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.ValueListItem valueListItem6 = new Infragistics.Win.ValueListItem();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectReportForm));
			this.ultraTabPageControl3 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			this.jobListView = new Dravelin.Galactica.Client.Gui.Components.JobListView();
			this.ultraTabPageControl4 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			this.profilesTreeView = new Dravelin.Galactica.Client.Gui.Components.ProfilesTreeView();
			this.timeBoxEnd = new Dravelin.Shared.Forms.InvTimeBox();
			this.timeBoxStart = new Dravelin.Shared.Forms.InvTimeBox();
			this.dateBoxEnd = new Dravelin.Shared.Forms.InvDateBox();
			this.checkBoxEnd = new Dravelin.Shared.Forms.InvCheckBox();
			this.dateBoxStart = new Dravelin.Shared.Forms.InvDateBox();
			this.runRadioGroup = new Dravelin.Shared.Forms.InvRadioGroup();
			this.tabControlReports = new Dravelin.Shared.Forms.InvTabControl();
			this.tabSharedControlsPage1 = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
			this.buttonSaveTo = new Dravelin.Shared.Forms.InvButton();
			this.buttonClose = new Dravelin.Shared.Forms.InvButton();
			this.checkBoxShowAfterGenerating = new Dravelin.Shared.Forms.InvCheckBox();
			this.checkBoxStart = new Dravelin.Shared.Forms.InvCheckBox();
			this.buttonGenerate = new Dravelin.Shared.Forms.InvButton();
			this.groupBoxFilterBy = new Dravelin.Shared.Forms.InvGroupBox();
			this.groupBoxTimeFiltering = new Dravelin.Shared.Forms.InvGroupBox();
			this.groupBoxView = new Dravelin.Shared.Forms.InvGroupBox();
			this.groupBoxTypeOfReportFile = new Dravelin.Shared.Forms.InvGroupBox();
			this.radioGroupTypeOfReportFile = new Dravelin.Shared.Forms.InvRadioGroup();
			this.ultraTabPageControl3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.jobListView)).BeginInit();
			this.ultraTabPageControl4.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.profilesTreeView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dateBoxEnd)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dateBoxStart)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.runRadioGroup)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tabControlReports)).BeginInit();
			this.tabControlReports.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.groupBoxFilterBy)).BeginInit();
			this.groupBoxFilterBy.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.groupBoxTimeFiltering)).BeginInit();
			this.groupBoxTimeFiltering.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.groupBoxView)).BeginInit();
			this.groupBoxView.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.groupBoxTypeOfReportFile)).BeginInit();
			this.groupBoxTypeOfReportFile.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.radioGroupTypeOfReportFile)).BeginInit();
			this.SuspendLayout();
			// 
			// ultraTabPageControl3
			// 
			this.ultraTabPageControl3.Controls.Add(this.jobListView);
			this.ultraTabPageControl3.Location = new System.Drawing.Point(0, 0);
			this.ultraTabPageControl3.Name = "ultraTabPageControl3";
			this.ultraTabPageControl3.Size = new System.Drawing.Size(335, 397);
			// 
			// jobListView
			// 
			this.jobListView.Checkable = true;
			this.jobListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.jobListView.Editable = false;
			this.jobListView.ItemSettings.AllowEdit = Infragistics.Win.DefaultableBoolean.False;
			this.jobListView.Location = new System.Drawing.Point(0, 0);
			this.jobListView.Name = "jobListView";
			this.jobListView.Size = new System.Drawing.Size(335, 397);
			this.jobListView.TabIndex = 1;
			this.jobListView.Text = "jobListView";
			this.jobListView.View = Infragistics.Win.UltraWinListView.UltraListViewStyle.SingleColumn;
			this.jobListView.ViewSettingsList.CheckBoxStyle = Infragistics.Win.UltraWinListView.CheckBoxStyle.CheckBox;
			// 
			// ultraTabPageControl4
			// 
			this.ultraTabPageControl4.Controls.Add(this.profilesTreeView);
			this.ultraTabPageControl4.Location = new System.Drawing.Point(-10000, -10000);
			this.ultraTabPageControl4.Name = "ultraTabPageControl4";
			this.ultraTabPageControl4.Size = new System.Drawing.Size(335, 397);
			// 
			// profilesTreeView
			// 
			this.profilesTreeView.ColumnSettings.RootColumnSet = ultraTreeColumnSet1;
			this.profilesTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.profilesTreeView.Location = new System.Drawing.Point(0, 0);
			this.profilesTreeView.Name = "profilesTreeView";
			this.profilesTreeView.Size = new System.Drawing.Size(335, 397);
			this.profilesTreeView.TabIndex = 1;
			// 
			// timeBoxEnd
			// 
			this.timeBoxEnd.EditAs = Infragistics.Win.UltraWinMaskedEdit.EditAsType.Custom;
			this.timeBoxEnd.Enabled = false;
			this.timeBoxEnd.Location = new System.Drawing.Point(40, 96);
			this.timeBoxEnd.Name = "timeBoxEnd";
			this.timeBoxEnd.Size = new System.Drawing.Size(74, 20);
			this.timeBoxEnd.TabIndex = 5;
			this.timeBoxEnd.Text = ":";
			// 
			// timeBoxStart
			// 
			this.timeBoxStart.EditAs = Infragistics.Win.UltraWinMaskedEdit.EditAsType.Custom;
			this.timeBoxStart.Enabled = false;
			this.timeBoxStart.Location = new System.Drawing.Point(40, 43);
			this.timeBoxStart.Name = "timeBoxStart";
			this.timeBoxStart.Size = new System.Drawing.Size(74, 20);
			this.timeBoxStart.TabIndex = 2;
			this.timeBoxStart.Text = ":";
			// 
			// dateBoxEnd
			// 
			this.dateBoxEnd.DateTime = new System.DateTime(2007, 5, 17, 0, 0, 0, 0);
			this.dateBoxEnd.Enabled = false;
			this.dateBoxEnd.Location = new System.Drawing.Point(120, 95);
			this.dateBoxEnd.MinDate = new System.DateTime(2007, 1, 1, 0, 0, 0, 0);
			this.dateBoxEnd.Name = "dateBoxEnd";
			this.dateBoxEnd.Size = new System.Drawing.Size(90, 21);
			this.dateBoxEnd.TabIndex = 6;
			this.dateBoxEnd.Value = new System.DateTime(2007, 5, 17, 0, 0, 0, 0);
			// 
			// checkBoxEnd
			// 
			this.checkBoxEnd.Location = new System.Drawing.Point(16, 74);
			this.checkBoxEnd.Name = "checkBoxEnd";
			this.checkBoxEnd.Size = new System.Drawing.Size(194, 20);
			this.checkBoxEnd.TabIndex = 4;
			this.checkBoxEnd.Text = "End by:";
			// 
			// dateBoxStart
			// 
			this.dateBoxStart.DateTime = new System.DateTime(2007, 1, 1, 0, 0, 0, 0);
			this.dateBoxStart.Enabled = false;
			this.dateBoxStart.Location = new System.Drawing.Point(120, 43);
			this.dateBoxStart.MinDate = new System.DateTime(2007, 1, 1, 0, 0, 0, 0);
			this.dateBoxStart.Name = "dateBoxStart";
			this.dateBoxStart.Size = new System.Drawing.Size(90, 21);
			this.dateBoxStart.TabIndex = 3;
			this.dateBoxStart.Value = new System.DateTime(2007, 1, 1, 0, 0, 0, 0);
			// 
			// runRadioGroup
			// 
			this.runRadioGroup.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
			this.runRadioGroup.CheckedIndex = 1;
			this.runRadioGroup.ItemAppearance = appearance1;
			valueListItem1.DataValue = 0;
			valueListItem1.DisplayText = "by Jobs";
			valueListItem1.Tag = "ByJobs";
			valueListItem2.DataValue = 1;
			valueListItem2.DisplayText = "by Projects/Machines";
			valueListItem2.Tag = "ByProjectsMachines";
			valueListItem3.DataValue = 2;
			valueListItem3.DisplayText = "All";
			valueListItem3.Tag = "All";
			this.runRadioGroup.Items.Add(valueListItem1);
			this.runRadioGroup.Items.Add(valueListItem2);
			this.runRadioGroup.Items.Add(valueListItem3);
			this.runRadioGroup.ItemSpacingVertical = 8;
			this.runRadioGroup.Location = new System.Drawing.Point(16, 17);
			this.runRadioGroup.Name = "runRadioGroup";
			this.runRadioGroup.Size = new System.Drawing.Size(198, 68);
			this.runRadioGroup.TabIndex = 0;
			this.runRadioGroup.Text = "by Projects/Machines";
			// 
			// tabControlReports
			// 
			this.tabControlReports.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right));
			this.tabControlReports.Controls.Add(this.tabSharedControlsPage1);
			this.tabControlReports.Controls.Add(this.ultraTabPageControl3);
			this.tabControlReports.Controls.Add(this.ultraTabPageControl4);
			this.tabControlReports.Location = new System.Drawing.Point(6, 19);
			this.tabControlReports.Name = "tabControlReports";
			this.tabControlReports.SharedControlsPage = this.tabSharedControlsPage1;
			this.tabControlReports.Size = new System.Drawing.Size(335, 397);
			this.tabControlReports.Style = Infragistics.Win.UltraWinTabControl.UltraTabControlStyle.VS2005;
			this.tabControlReports.TabIndex = 8;
			ultraTab1.TabPage = this.ultraTabPageControl3;
			ultraTab1.Text = "tabJobs";
			ultraTab2.TabPage = this.ultraTabPageControl4;
			ultraTab2.Text = "tabProjects";
			this.tabControlReports.Tabs.AddRange(new Infragistics.Win.UltraWinTabControl.UltraTab[] {
            ultraTab1,
            ultraTab2});
			// 
			// tabSharedControlsPage1
			// 
			this.tabSharedControlsPage1.Location = new System.Drawing.Point(-10000, -10000);
			this.tabSharedControlsPage1.Name = "tabSharedControlsPage1";
			this.tabSharedControlsPage1.Size = new System.Drawing.Size(335, 397);
			// 
			// buttonSaveTo
			// 
			this.buttonSaveTo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonSaveTo.Enabled = false;
			this.buttonSaveTo.Location = new System.Drawing.Point(302, 257);
			this.buttonSaveTo.Name = "buttonSaveTo";
			this.buttonSaveTo.Size = new System.Drawing.Size(75, 23);
			this.buttonSaveTo.TabIndex = 9;
			this.buttonSaveTo.Text = "buttonSaveTo";
			// 
			// buttonClose
			// 
			this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonClose.Location = new System.Drawing.Point(135, 30);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(75, 23);
			this.buttonClose.TabIndex = 10;
			this.buttonClose.Text = "buttonClose";
			this.buttonClose.Visible = false;
			// 
			// checkBoxShowAfterGenerating
			// 
			this.checkBoxShowAfterGenerating.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.checkBoxShowAfterGenerating.Location = new System.Drawing.Point(28, 404);
			this.checkBoxShowAfterGenerating.Name = "checkBoxShowAfterGenerating";
			this.checkBoxShowAfterGenerating.Size = new System.Drawing.Size(208, 18);
			this.checkBoxShowAfterGenerating.TabIndex = 9;
			this.checkBoxShowAfterGenerating.Text = "checkBoxOpen";
			// 
			// checkBoxStart
			// 
			this.checkBoxStart.Location = new System.Drawing.Point(16, 19);
			this.checkBoxStart.Name = "checkBoxStart";
			this.checkBoxStart.Size = new System.Drawing.Size(194, 20);
			this.checkBoxStart.TabIndex = 1;
			this.checkBoxStart.Text = "check start";
			// 
			// buttonGenerate
			// 
			this.buttonGenerate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonGenerate.Location = new System.Drawing.Point(12, 375);
			this.buttonGenerate.Name = "buttonGenerate";
			this.buttonGenerate.Size = new System.Drawing.Size(224, 23);
			this.buttonGenerate.TabIndex = 10;
			this.buttonGenerate.Text = "buttonGenerate";
			// 
			// groupBoxFilterBy
			// 
			this.groupBoxFilterBy.Controls.Add(this.runRadioGroup);
			this.groupBoxFilterBy.Location = new System.Drawing.Point(12, 6);
			this.groupBoxFilterBy.Name = "groupBoxFilterBy";
			this.groupBoxFilterBy.Size = new System.Drawing.Size(224, 91);
			this.groupBoxFilterBy.SupportThemes = false;
			this.groupBoxFilterBy.TabIndex = 16;
			this.groupBoxFilterBy.Text = "FilterBy";
			// 
			// groupBoxTimeFiltering
			// 
			this.groupBoxTimeFiltering.Controls.Add(this.checkBoxStart);
			this.groupBoxTimeFiltering.Controls.Add(this.timeBoxStart);
			this.groupBoxTimeFiltering.Controls.Add(this.checkBoxEnd);
			this.groupBoxTimeFiltering.Controls.Add(this.dateBoxEnd);
			this.groupBoxTimeFiltering.Controls.Add(this.timeBoxEnd);
			this.groupBoxTimeFiltering.Controls.Add(this.dateBoxStart);
			this.groupBoxTimeFiltering.Location = new System.Drawing.Point(12, 101);
			this.groupBoxTimeFiltering.Name = "groupBoxTimeFiltering";
			this.groupBoxTimeFiltering.Size = new System.Drawing.Size(224, 127);
			this.groupBoxTimeFiltering.SupportThemes = false;
			this.groupBoxTimeFiltering.TabIndex = 17;
			this.groupBoxTimeFiltering.Text = "timeFiltering";
			// 
			// groupBoxView
			// 
			this.groupBoxView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxView.Controls.Add(this.tabControlReports);
			this.groupBoxView.Location = new System.Drawing.Point(242, 6);
			this.groupBoxView.Name = "groupBoxView";
			this.groupBoxView.Size = new System.Drawing.Size(347, 422);
			this.groupBoxView.SupportThemes = false;
			this.groupBoxView.TabIndex = 8;
			this.groupBoxView.Text = "groupBoxView";
			// 
			// groupBoxTypeOfReportFile
			// 
			this.groupBoxTypeOfReportFile.Controls.Add(this.radioGroupTypeOfReportFile);
			this.groupBoxTypeOfReportFile.Controls.Add(this.buttonClose);
			this.groupBoxTypeOfReportFile.Location = new System.Drawing.Point(12, 234);
			this.groupBoxTypeOfReportFile.Name = "groupBoxTypeOfReportFile";
			this.groupBoxTypeOfReportFile.Size = new System.Drawing.Size(224, 88);
			this.groupBoxTypeOfReportFile.SupportThemes = false;
			this.groupBoxTypeOfReportFile.TabIndex = 19;
			this.groupBoxTypeOfReportFile.Text = "TypeOfReportFile";
			// 
			// radioGroupTypeOfReportFile
			// 
			this.radioGroupTypeOfReportFile.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
			this.radioGroupTypeOfReportFile.CheckedIndex = 0;
			this.radioGroupTypeOfReportFile.ItemAppearance = appearance3;
			valueListItem4.DataValue = 0;
			valueListItem4.DisplayText = "XML ";
			valueListItem4.Tag = "Xml";
			valueListItem5.DataValue = 1;
			valueListItem5.DisplayText = "HTML";
			valueListItem5.Tag = "Html";
			valueListItem6.DataValue = 2;
			valueListItem6.DisplayText = "TXT";
			valueListItem6.Tag = "Txt";
			this.radioGroupTypeOfReportFile.Items.Add(valueListItem4);
			this.radioGroupTypeOfReportFile.Items.Add(valueListItem5);
			this.radioGroupTypeOfReportFile.Items.Add(valueListItem6);
			this.radioGroupTypeOfReportFile.ItemSpacingVertical = 8;
			this.radioGroupTypeOfReportFile.Location = new System.Drawing.Point(16, 19);
			this.radioGroupTypeOfReportFile.Name = "radioGroupTypeOfReportFile";
			this.radioGroupTypeOfReportFile.Size = new System.Drawing.Size(198, 65);
			this.radioGroupTypeOfReportFile.TabIndex = 7;
			this.radioGroupTypeOfReportFile.Text = "XML ";
			// 
			// SelectReportForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(601, 447);
			this.Controls.Add(this.groupBoxTypeOfReportFile);
			this.Controls.Add(this.groupBoxView);
			this.Controls.Add(this.groupBoxTimeFiltering);
			this.Controls.Add(this.checkBoxShowAfterGenerating);
			this.Controls.Add(this.groupBoxFilterBy);
			this.Controls.Add(this.buttonGenerate);
			this.Controls.Add(this.buttonSaveTo);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(609, 474);
			this.Name = "SelectReportForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ultraTabPageControl3.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.jobListView)).EndInit();
			this.ultraTabPageControl4.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.profilesTreeView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dateBoxEnd)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dateBoxStart)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.runRadioGroup)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tabControlReports)).EndInit();
			this.tabControlReports.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.groupBoxFilterBy)).EndInit();
			this.groupBoxFilterBy.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.groupBoxTimeFiltering)).EndInit();
			this.groupBoxTimeFiltering.ResumeLayout(false);
			this.groupBoxTimeFiltering.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.groupBoxView)).EndInit();
			this.groupBoxView.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.groupBoxTypeOfReportFile)).EndInit();
			this.groupBoxTypeOfReportFile.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.radioGroupTypeOfReportFile)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
