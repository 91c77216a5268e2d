/*
 * Lists the optimization history of one virtual machine and opens a detail report for a chosen
 * entry. Load records which machine, project and repository to query. It fetches the history at
 * once if the control is visible, or sets a flag that OnVisibleChanged acts on later. Each history
 * entry becomes a row keyed and valued by its date. Clicking the date area of a row or pressing
 * Enter on it fetches that run's statistics and shows them in a modal report form. An empty
 * history shows one placeholder row that cannot be activated.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Infragistics.Win.UltraWinListView;
using Dravelin.Galactica.Client.Helpers;
using Dravelin.Galactica.Client.Utils;
using Dravelin.Shared.Forms;
using Dravelin.Galactica.Server;
using Dravelin.Galactica.Server.Common;
using Dravelin.Galactica.Client.Objects.Net;
using Dravelin.Galactica.Client.Objects.TaskManagement;
using Dravelin.Shared.Utils;

namespace Dravelin.Galactica.Client.Gui.Components {
public class StatisticsListView : InvListView {
	/// <summary>
	/// Key of the placeholder row added when the history is empty; OnItemActivating blocks
	/// activation by this key.
	/// </summary>
	static readonly String noStatisticsNodeKey = "NoStatistics";
	System.ComponentModel.IContainer components = null;

	VirtualMachineId machine;
	/// <summary>
	/// Set when Load runs while hidden and cleared only by a successful UpdateContent.
	/// </summary>
	bool updateNeeded;

	protected override void Dispose(bool disposing) {
		if (disposing && components != null) {
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	void InitializeComponent() {
		this.components = new System.ComponentModel.Container();
	}

	public StatisticsListView()
		: base() {
		InitializeComponent();
		base.SupportThemes = true;
		base.ShowGroups = false;
	}

	/// <summary>
	/// Leaves one detail column beside the main column and turns off column moving and sorting, so
	/// rows keep the order UpdateContent adds them in.
	/// </summary>
	internal void InitList() {
		this.SubItemColumns.Clear();
		this.SubItemColumns.Add("");
		ViewSettingsDetails.AllowColumnMoving = false;
		ViewSettingsDetails.AllowColumnSorting = false;
		Items.Clear();
	}

	protected override void OnEnter(EventArgs e) {
		base.OnEnter(e);

		if (this.ActiveItem == null && Items.Count > 0) {
			Items[0].Activate();
		}
	}

	protected override void OnMouseDown(MouseEventArgs e) {
		base.OnMouseDown(e);

		if (e.Button == MouseButtons.Left) {
			System.Drawing.Point pnt = e.Location;
			UltraListViewSubItem subItem = SubItemFromPoint(pnt);
			// With the widths set in OnSizeChanged, Width minus the detail column width is about
			// the 150-pixel main column. At 600 pixels wide the detail column is 450, so clicks
			// count left of x = 170. Only rows whose value is a DateTime react, which leaves out
			// the placeholder.
			if (subItem != null && subItem.Column == this.SubItemColumns[0] &&
				subItem.Item.Value is DateTime &&
				pnt.X < Width - subItem.Column.Width + 20)
				ShowStatistic((DateTime)subItem.Item.Value);
		}
	}

	protected override void OnKeyDown(KeyEventArgs eventArgs) {
		base.OnKeyDown(eventArgs);

		if (eventArgs.KeyCode == Keys.Return && this.ActiveItem != null) {
			UltraListViewSubItem subItem = this.ActiveItem.SubItems[0];
			if (subItem != null && subItem.Column == this.SubItemColumns[0] &&
				subItem.Item.Value is DateTime) {
				ShowStatistic((DateTime)subItem.Item.Value);
			}
		}
	}

	protected override void OnMouseMove(MouseEventArgs e) {
		base.OnMouseMove(e);

		System.Drawing.Point pnt = e.Location;
		UltraListViewSubItem subItem = SubItemFromPoint(pnt);
		// Shows a hand cursor over dated rows near the main column, marking where a click opens a
		// report.
		if (subItem != null && subItem.Column == this.SubItemColumns[0] &&
			subItem.Item.Value is DateTime &&
			pnt.X < MainColumn.Width + 20) {
			Cursor = Cursors.Hand;
		} else {
			Cursor = Cursors.Arrow;
		}
	}

	protected override void OnSizeChanged(EventArgs e) {
		base.OnSizeChanged(e);
		if (this.SubItemColumns.Count > 0) {
			// The main column is fixed at 150 pixels and the detail column fills the rest; the
			// count check skips this until InitList has added the column.
			MainColumn.Width = 150;
			this.SubItemColumns[0].Width = DisplayRectangle.Width - MainColumn.Width;
		}
	}

	protected override void OnItemActivating(ItemActivatingEventArgs e) {
		// Keeps the placeholder from becoming the active row, including through OnEnter's
		// activation of the first item.
		if (e.Item.Key == noStatisticsNodeKey) e.Cancel = true;
		base.OnItemActivating(e);
	}

	protected override void OnVisibleChanged(EventArgs e) {
		base.OnVisibleChanged(e);
		if (Visible && updateNeeded) UpdateContent();
	}

	internal bool Load(VirtualMachine machineLoad, Project projectLoad, Repository repositoryLoad) {
		machine.ProjectId = projectLoad.Id;
		machine.MachineId = machineLoad.ID;
		machine.RepositoryId = repositoryLoad != null ? repositoryLoad.Id : -1;

		// When hidden, the assignment sets updateNeeded and evaluates to true, so success is
		// reported without a server call; when visible, UpdateContent's result is returned.
		return Visible ? UpdateContent() : updateNeeded = true;
	}

	void ShowStatistic(DateTime time) {
		RemotingHelper remHelper = RemotingHelper.Instance();
		IOptimizationStatistics stats;
		try {
			stats = remHelper.Server.GetOptimizationStatistics(machine, time);
		} catch (Exception e) {
			MainForm.Instance().HandleStandardException(e);
			return;
		}

		DoneReportForm doneReportForm = new DoneReportForm();
		doneReportForm.Initialize();
		doneReportForm.SetReport(machine, stats);
		// The detail section is shown only when the statistics include at least one virtual disk.
		doneReportForm.ShowDetails(stats.VirtualDiskCount > 0);
		doneReportForm.ShowDialog();
		doneReportForm.Dispose();
	}

	bool UpdateContent() {
		List<OptimizationResult> resultHistory;
		try {
			// On failure the current rows and updateNeeded stay as they were and false is
			// returned.
			resultHistory = RemotingHelper.Instance().Server.GetOptimizationHistory(machine);
		} catch (Exception e) {
			MainForm.Instance().HandleStandardException(e);
			return false;
		}

		Items.Clear();
		foreach (OptimizationResult result in resultHistory) {
			// The key is the date's tick count as text; storing the DateTime as Value is what the
			// click and Enter handlers test for.
			UltraListViewItem item = Items.Add(result.Date.Ticks.ToString(), result.Date);
			item.Value = result.Date;
			if (result.Result) {
				item.Appearance.Image = GuiResources.GetPropertyImage("tick");
			} else {
				item.Appearance.Image = GuiResources.GetPropertyImage("question");
			}
			item.SubItems[0].Appearance.Image = GuiResources.GetPropertyImage("detail");
		}

		if (Items.Count == 0) {
			// Its value is a string, not a DateTime, so clicks and Enter ignore it; the image is
			// made transparent.
			UltraListViewItem noStatisticsNode = Items.Add(noStatisticsNodeKey, Translator.GetString(GetType(), "NoStatistics"));
			noStatisticsNode.Appearance.ImageAlpha = Infragistics.Win.Alpha.Transparent;
		}

		updateNeeded = false;
		return true;
	}
}
}
