/*
 * Shows the jobs scheduled for one calendar day and lets the user run, stop, inspect or add them.
 * The month view and the day view share calendarInfo, so picking a date fires
 * OnCalendarInfoAfterSelectedDateRangeChange, which calls ReloadJobList: the job list is refilled
 * for that day, the day view is rebuilt from the list items as one-minute appointments, and the
 * context menu states are refreshed. Job list events from JobListView keep the menus and list in
 * step as jobs start and complete. While the page is hidden, a needed reload is only recorded in
 * contentValid and is carried out by OnActivated.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Infragistics.Win;
using Infragistics.Win.UltraWinSchedule;
using Infragistics.Win.UltraWinListView;

using Dravelin.Galactica.Client.Gui;
using Dravelin.Galactica.Client.Gui.Components;
using Dravelin.Galactica.Client.Helpers;
using Dravelin.Galactica.Server;
using Dravelin.Galactica.Server.Licensing;

using Dravelin.Shared.Forms;
using Dravelin.Shared.Forms.Tips;
using Dravelin.Shared.Utils;

namespace Dravelin.Galactica.Client.Gui {
	/// <summary>
	/// Summary description for ScheduleControl.
	/// </summary>
	public class ScheduleControl : MainTabPage {
		private Dravelin.Shared.Forms.InvSplitContainer splitContainerMain;
		private Dravelin.Shared.Forms.InvSplitContainer splitContainerLeft;
		private Dravelin.Galactica.Client.Gui.Components.JobListView currentJobsListView;
		private Dravelin.Shared.Forms.InvDayView scheduleDayView;
		private Dravelin.Shared.Forms.InvTitle titleJobs;
		private Dravelin.Shared.Forms.InvTitle titleCalendar;
		private Dravelin.Shared.Forms.InvTitle titleSchedule;
		private Dravelin.Shared.Forms.InvMonthViewMulti monthView;
		private Dravelin.Shared.Forms.InvCalendarLook calendarLook;
		/// <summary>
		/// Shared by monthView and scheduleDayView, so its selected date ranges decide both the day
		/// CurrentDay returns and the appointments the day view draws.
		/// </summary>
		private Infragistics.Win.UltraWinSchedule.UltraCalendarInfo calendarInfo;
		private System.Windows.Forms.ContextMenuStrip jobContextMenu;
		private System.Windows.Forms.ToolStripMenuItem jobViewSettingsMenuItem;
		private System.Windows.Forms.ContextMenuStrip scheduleContextMenu;
		private System.Windows.Forms.ToolStripMenuItem scheduleAddJobMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem jobRunMenuItem;
		private System.Windows.Forms.ToolStripMenuItem jobStopMenuItem;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// False means the job list is stale. InvalidateSchedule or OnJobCompleted clears it while
		/// the list is hidden, and OnActivated reloads the list and sets it back.
		/// </summary>
		bool contentValid = true;

		public ScheduleControl() {
			InitializeComponent();
		}

		protected override void InitChildControls() {
			ReloadJobList();
			// Pairs with DetachEventHandlers in OnClosed.
			this.currentJobsListView.AttachEventHandlers();
		}

		/// <summary>
		/// Translates the Control.
		/// </summary>
		public override void Translate() {
			// Each string is looked up under this control's type, except for keys passed without a
			// type elsewhere in this class.
			titleCalendar.Text = Translator.GetString(this.GetType(), "TitleCalendar");
			titleJobs.Text = Translator.GetString(this.GetType(), "TitleJobs");
			titleSchedule.Text = Translator.GetString(this.GetType(), "TitleSchedule");
			// initialise context menu
			jobRunMenuItem.Text = Translator.GetString(this.GetType(), "ContextRunJob");
			jobStopMenuItem.Text = Translator.GetString(this.GetType(), "ContextStopJob");
			jobViewSettingsMenuItem.Text = Translator.GetString(this.GetType(), "ContextViewJobSettings");
			scheduleAddJobMenuItem.Text = Translator.GetString(this.GetType(), "ContextAddJob");
			// initialise tip
			this.baloon = new BalloonTip(monthView, "", Translator.GetString(this.GetType(), "BaloonMessage"));
			this.baloon.MaxWidth = 300;
			this.baloon.Placement = BalloonTip.BalloonPlacement.Bottom;
		}
		
    /// <summary>
    /// Inits event handlers.
    /// </summary>
    protected override void InitEventHandlers() {
      // Both this handler and the resize handler cancel the change, so appointments can be neither
      // selected nor resized. They only mark job start times.
      calendarInfo.BeforeSelectedAppointmentsChange += new BeforeSelectedAppointmentsChangeEventHandler(this.OnCalendarInfoBeforeSelectedAppointmentsChange);
      calendarInfo.AfterSelectedDateRangeChange += new System.EventHandler(this.OnCalendarInfoAfterSelectedDateRangeChange);
	    scheduleDayView.BeforeAppointmentResized += new BeforeAppointmentResizedEventHandler(this.OnScheduleDayViewBeforeAppointmentResized);
	    scheduleDayView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnScheduleDayViewMouseDown);
      currentJobsListView.ItemActivated += new ItemActivatedEventHandler(this.OnCurrentJobsListViewItemActivated);
		  currentJobsListView.JobCompleted += new Dravelin.Galactica.Client.Gui.Components.JobListView.JobItemCompletedEventHandler(this.OnJobCompleted);
		  // A started job changes only which run and stop items are enabled, so the menus are
		  // refreshed.
		  currentJobsListView.JobStarted += delegate { UpdateControls(); };
      // context menu
		  jobRunMenuItem.Click += new System.EventHandler(this.OnRunJob);
		  jobStopMenuItem.Click += new System.EventHandler(this.OnStopJob);
		  jobViewSettingsMenuItem.Click += new System.EventHandler(this.OnViewSettings);
		  scheduleAddJobMenuItem.Click += new System.EventHandler(this.OnAddJob);
		}
		
    /// <summary>
    /// Tune's control's look.
    /// </summary>
    protected override void TuneControl() {
      base.TuneControl();
      // max. width of the data panel
      splitContainerMain.Panel1MinSize = 170;
      // Worked example at the designer width of 656: 656 - 170 = 486 is over 200, so Panel2MinSize
      // becomes 200 and 656 - 200 = 456 caps the splitter at 225. At width 400 the cap is 200. At
      // width 350, 180 is not over 200, so Panel2MinSize becomes 180 and the splitter sits at 170.
      int splitterMax = splitContainerMain.Width - splitContainerMain.Panel1MinSize;
      if (splitterMax > 200) {
        splitContainerMain.Panel2MinSize = 200;
        splitterMax = splitContainerMain.Width - splitContainerMain.Panel2MinSize;
        splitContainerMain.SplitterDistance = splitterMax > 225 ? 225 : splitterMax;
      } else {
        splitContainerMain.Panel2MinSize = splitterMax;
        splitContainerMain.SplitterDistance = splitContainerMain.Panel1MinSize;
      }
    }
		
    /// <summary>
    /// Called by parent control when becomes activated.
    /// </summary>
    public override void OnActivated() {
      // A full reload happens only after the list was marked stale while hidden. Otherwise a
      // repaint is enough to show item state that changed meanwhile.
      if (!contentValid) {
        ReloadJobList();
        contentValid = true;
      } else {
        // invalicate current jobs, item might has changed
        currentJobsListView.Invalidate();
      }
    }
		
		/// <summary>
    /// Called by parent control when needs to run current job.
		/// </summary>
		public override void OnRun() {
      RunCurrentJob();
		}
		
    /// <summary>
    /// Called by parent control when the page is closed.
    /// </summary>
    public override void OnClosed() {
      // Stops the list view from reacting to events after the page closes, undoing
      // AttachEventHandlers from InitChildControls.
      currentJobsListView.DetachEventHandlers();
    }

    /// <summary>
    /// Called when user selects different date in the calendar control.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">EventArgs.</param>
    private void OnCalendarInfoAfterSelectedDateRangeChange(object sender, EventArgs e) {
      // Every date change reloads the list, the appointments and the menu states for the newly
      // selected day.
      ReloadJobList();
    }

    /// <summary>
    /// Called befor selected appin tment changes.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">BeforeSelectedAppointmentChangedEventArgs.</param>
    private void OnCalendarInfoBeforeSelectedAppointmentsChange(object sender, BeforeSelectedAppointmentsEventArgs e) {
      // block all automatic selections
      e.Cancel = true;
    }

    /// <summary>
    /// Called bafore appointment is resized, to disable resizing.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">BeforeAppointmentResizedEventArgs.</param>
    private void OnScheduleDayViewBeforeAppointmentResized(object sender, BeforeAppointmentResizedEventArgs e) {
      e.Cancel = true;
    }

    /// <summary>
    /// Called after new job has been choosed in job list.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">ItemActivatedEventArgs.</param>
    private void OnCurrentJobsListViewItemActivated(object sender, ItemActivatedEventArgs e) {
      UpdateControls();
    }
    
    /// <summary>
    /// Runs current job.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">EventArgs.</param>
    private void OnRunJob(object sender, System.EventArgs e) {
		  RunCurrentJob();
		}
		
    /// <summary>
    /// Stops current job execution.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">EventArgs.</param>
    private void OnStopJob(object sender, System.EventArgs e) {
      Dravelin.Galactica.Client.Gui.Components.JobListViewItem item = currentJobsListView.CurrentItem;
      // Only a running job is sent to the server. Any error from the remote call is passed to the
      // main form's standard handler.
      if (item != null && item.JobRunning) {
        try {
          RemotingHelper.Instance().Server.StopOptimize(item.Job);
        } catch (Exception ex) {
          MainForm.Instance().HandleStandardException(ex);
        }
      }
    }
		
    /// <summary>
    /// Shows current job's view settings.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">EventArgs.</param>
    private void OnViewSettings(object sender, System.EventArgs e) {
      // With no current job the menu click does nothing.
      IJob job = currentJobsListView.CurrentJob;
      if (job != null) {
        MainForm.Instance().ShowJobSettings(job);
      }
		}
		
    /// <summary>
    /// Adds new job.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">EventArgs.</param>
    private void OnAddJob(object sender, System.EventArgs e) {
      // A selection start in year 1900 or earlier is ignored, so a default DateTime such as year 1
      // never starts a new job.
      if (scheduleDayView.SelectedTimeSlotRange.StartDateTime.Year > 1900) {
        MainForm.Instance().AddJob(scheduleDayView.SelectedTimeSlotRange.StartDateTime);
      }
    }
    
		/// <summary>
		/// Called when user clicks day view (selects the time slot under a right click).
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">MouseEventArgs.</param>
		private void OnScheduleDayViewMouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
		  if (e.Button == MouseButtons.Right) {
        // Only a right click moves the selection, so the Add Job item in the context menu uses the
        // slot under the pointer. If no slot is there, the previous selection stays.
        TimeSlot slot = scheduleDayView.GetTimeSlotFromPoint(e.Location);
        // This is the calendar's chosen day at midnight, or a default DateTime when nothing is
        // selected or active.
        DateTime date = CurrentDay();
        if (slot != null) {
          // The slot's own date part is not used. Its time of day is combined with the day chosen
          // in the calendar, so the new range always falls on the day being shown; the last slot
          // ends at the next midnight.
          scheduleDayView.SelectedTimeSlotRange.SetRange(
            new DateTime(date.Year, date.Month, date.Day, slot.StartTime.Hour, slot.StartTime.Minute, slot.StartTime.Second),
            date.Date.Add(slot.EndTime - slot.StartTime.Date));
        }
      }
    }
    
    /// <summary>
    /// Called when job has been completed.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="jobItem">Item what job was completed.</param>
    /// <param name="remove">Should the item be removed from host list.</param>
    private void OnJobCompleted(object sender, Dravelin.Galactica.Client.Gui.Components.JobListViewItem jobItem, bool remove) {
      // If remove is false, the job stays in the list and only the menus are refreshed, and only
      // when it is the current item.
      if (remove) {
        if (this.Visible) {
          // select next/prev item if the completed item is activated
          if (currentJobsListView.CurrentItem == jobItem) {
            // The next item is activated while jobItem is still in the list, because
            // ActivateNextItem takes it as the reference point. It is removed just after.
            currentJobsListView.ActivateNextItem(jobItem);
            // we have to update controls
            UpdateControls();
          }
          currentJobsListView.Items.Remove(jobItem);
        } else {
          // page is not visible, we need to reload the list, because of remote client, it means that the
          // job was removed there
          this.contentValid = false;
        }
      } else {
        if (currentJobsListView.CurrentItem == jobItem) {
          UpdateControls();
        }
      }
    }

    /// <summary>
    /// Invalidates the schedule (if is not active it schedules for reload on activate).
    /// </summary>
    public void InvalidateSchedule() {
      // Visibility is taken from the job list view rather than from this page.
      if (currentJobsListView.Visible) {
        ReloadJobList();
      } else {
        // schedule for later reload
        contentValid = false;
      }
    }
    
    /// <summary>
    /// Reloads jobs for current day.
    /// </summary>
    private void ReloadJobList() {
      // time from start of the day
      DateTime start = CurrentDay();
      // time from end of the day
      DateTime end = start.AddDays(1);
      // The window covers one whole day, for example 5 March 00:00 up to 6 March 00:00. InitList
      // must run before UpdateDayView, which builds appointments from the list items.
      currentJobsListView.InitList(start, end);
      UpdateDayView();
      UpdateControls();
    }
    
    /// <summary>
    /// Updates day view (loads appointments).
    /// </summary>
    private void UpdateDayView() {
      // clear calendar schedule
      calendarInfo.Appointments.Clear();
      // Clearing first keeps repeated reloads from stacking duplicate appointments.
      DateTime currentDay = CurrentDay();
      // fill day view with appointments
      foreach (Dravelin.Galactica.Client.Gui.Components.JobListViewItem jobItem in currentJobsListView.Items) {
        IJob job = jobItem.Job;
        // create start datetype based on job time
        DateTime start = new DateTime(currentDay.Year, currentDay.Month, currentDay.Day, 
          job.Schedule.StartDateTime.Hour, job.Schedule.StartDateTime.Minute, 0);
        // Only the hour and minute of the job's schedule are kept, placed on the shown day.
        // Example: a schedule start of 08:45:30 viewed on 5 March gives an appointment from 08:45
        // to 08:46.
        Infragistics.Win.UltraWinSchedule.Appointment appointment = new Appointment(start, start.AddMinutes(1));
        appointment.Subject = job.Name;
        calendarInfo.Appointments.Add(appointment);
      }
    }
    
    /// <summary>
    /// Runs current job.
    /// </summary>
    private void RunCurrentJob() {
      Dravelin.Galactica.Client.Gui.Components.JobListViewItem item = currentJobsListView.CurrentItem;
      // Preconditions: a current job that is not already running, with at least one machine or
      // repository. Every other case ends in a warning instead.
      if (item != null && !item.JobRunning) {
        if (item.Job.Machines.Count > 0 || item.Job.Repositories.Count > 0) {
          // Input is blocked and the wait cursor shown until the outer finally, whatever path the
          // run takes.
          this.BlockInput = true;
          this.WaitCursor = true;
          try {
            try {
              JobProgressForm formProgress = new JobProgressForm(item.Job);
              try {
                // The progress form is initialized before the server call and shown modally
                // afterwards. ShowDialog returns only when that form closes.
                formProgress.Initialize();
                RemotingHelper.Instance().Server.StartOptimize(item.Job);
                formProgress.ShowDialog();
              } finally {
                // close the form if the call above end up by exception and the form is open
                if (formProgress.Visible) {
                  // The form is closed and disposed even when StartOptimize or ShowDialog throws.
                  formProgress.Close();
                }
                formProgress.Dispose();
              }
              // ServerAvailable, read from the progress form, decides between an error message and
              // the group report.
              if (!formProgress.ServerAvailable) {
                InvMessageBox.ShowError(MainForm.Instance(), Translator.GetString("Error_ServerUnavailable"), MainForm.Instance().StandardDialogTitle);
              } else {
                GroupOptimizationReportForm formGroupReport = new GroupOptimizationReportForm();
                formGroupReport.Initialize();
                // The report is shown only if it loads from the job and lists at least one
                // machine. A successful load with zero machines gives a warning, and a failed load
                // shows nothing.
                if (formGroupReport.LoadFrom(item.Job)) {
                  if (formGroupReport.MachineCount > 0) {
                    formGroupReport.ShowDialog();
                  } else {
                    InvMessageBox.ShowWarning(this, Translator.GetString(this.GetType(), "NoMachines"), MainForm.Instance().StandardDialogTitle);
                  }
                }
                formGroupReport.Dispose();
              }
            } catch (GalacticaActivationException ex) {
              // The exception's error code picks the translation key, for example code 3 gives
              // "ActivationErrorCode_3". The license case below works the same way. Both are
              // caught before the general Exception handler.
              MainForm.Instance().ShowExceptionNotification(Translator.GetString(string.Format("ActivationErrorCode_{0}", ex.ErrorCode)));
            } catch (GalacticaLicenseException ex) {
              MainForm.Instance().ShowExceptionNotification(Translator.GetString(string.Format("LicenseErrorCode_{0}", ex.ErrorCode)));
            } catch (Exception ex) {
              MainForm.Instance().HandleStandardException(ex);
            }
          } finally {
            this.BlockInput = false;
            this.WaitCursor = false;
          }
        } else {
          InvMessageBox.ShowWarning(MainForm.Instance(), Translator.GetString("Jobs_NoVirtualMachinesAdded"), MainForm.Instance().StandardDialogTitle);
        }
      } else {
        // no job, something went wrong, update controls
        if (item == null) {
          InvMessageBox.ShowWarning(MainForm.Instance(), Translator.GetString(this.GetType(), "NoCurrentJob"), MainForm.Instance().StandardDialogTitle);
        } else {
          InvMessageBox.ShowWarning(MainForm.Instance(), Translator.GetString("Jobs_ReRunJob"), MainForm.Instance().StandardDialogTitle);
        }
      }
    }

    /// <summary>
    /// Updates controls based on current job state.
    /// </summary>
    private void UpdateControls() {
      Dravelin.Galactica.Client.Gui.Components.JobListViewItem selItem = currentJobsListView.CurrentItem;
      // view settings is disabled if no job is selected
      jobViewSettingsMenuItem.Enabled = selItem != null;
      jobRunMenuItem.Enabled = selItem != null && !selItem.JobRunning;
      jobStopMenuItem.Enabled = selItem != null && selItem.JobRunning;
    }

    /// <summary>
    /// Return's local starttime of the current day.
    /// </summary>
    /// <returns>Current day's start date time.</returns>
    private DateTime CurrentDay() {
      // Precedence: the first selected range's first day, then the active day, then a default
      // DateTime. The time part is always midnight.
      if (calendarInfo.SelectedDateRanges.Count > 0) {
        return calendarInfo.SelectedDateRanges[0].FirstDay.Date;
      } else {
        // add selected
        if (calendarInfo.ActiveDay != null) {
          return calendarInfo.ActiveDay.Date;
        } else {
          return new DateTime();
        }
      }
    }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			// Components are disposed only on an explicit Dispose call, not from a finalizer. The
			// base class is always called.
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
      Infragistics.Win.UltraWinSchedule.DayOfWeekLook dayOfWeekLook1 = new Infragistics.Win.UltraWinSchedule.DayOfWeekLook(System.DayOfWeek.Sunday);
      Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
      Infragistics.Win.UltraWinSchedule.DayOfWeekLook dayOfWeekLook2 = new Infragistics.Win.UltraWinSchedule.DayOfWeekLook(System.DayOfWeek.Saturday);
      Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance14 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance15 = new Infragistics.Win.Appearance();
      this.splitContainerMain = new Dravelin.Shared.Forms.InvSplitContainer();
      this.splitContainerLeft = new Dravelin.Shared.Forms.InvSplitContainer();
      this.monthView = new Dravelin.Shared.Forms.InvMonthViewMulti();
      this.calendarInfo = new Infragistics.Win.UltraWinSchedule.UltraCalendarInfo(this.components);
      this.calendarLook = new Dravelin.Shared.Forms.InvCalendarLook(this.components);
      this.titleCalendar = new Dravelin.Shared.Forms.InvTitle();
      this.titleJobs = new Dravelin.Shared.Forms.InvTitle();
      this.currentJobsListView = new Dravelin.Galactica.Client.Gui.Components.JobListView();
      this.jobContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.jobRunMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.jobViewSettingsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.scheduleDayView = new Dravelin.Shared.Forms.InvDayView();
      this.scheduleContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.scheduleAddJobMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.titleSchedule = new Dravelin.Shared.Forms.InvTitle();
      this.jobStopMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.splitContainerMain.Panel1.SuspendLayout();
      this.splitContainerMain.Panel2.SuspendLayout();
      this.splitContainerMain.SuspendLayout();
      this.splitContainerLeft.Panel1.SuspendLayout();
      this.splitContainerLeft.Panel2.SuspendLayout();
      this.splitContainerLeft.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.monthView)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.currentJobsListView)).BeginInit();
      this.jobContextMenu.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.scheduleDayView)).BeginInit();
      this.scheduleContextMenu.SuspendLayout();
      this.SuspendLayout();
      // 
      // splitContainerMain
      // 
      this.splitContainerMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.splitContainerMain.Location = new System.Drawing.Point(0, 0);
      this.splitContainerMain.Name = "splitContainerMain";
      // 
      // splitContainerMain.Panel1
      // 
      this.splitContainerMain.Panel1.Controls.Add(this.splitContainerLeft);
      this.splitContainerMain.Panel1MinSize = 170;
      // 
      // splitContainerMain.Panel2
      // 
      this.splitContainerMain.Panel2.Controls.Add(this.scheduleDayView);
      this.splitContainerMain.Panel2.Controls.Add(this.titleSchedule);
      this.splitContainerMain.Size = new System.Drawing.Size(656, 453);
      this.splitContainerMain.SplitterDistance = 225;
      this.splitContainerMain.TabIndex = 1;
      // 
      // splitContainerLeft
      // 
      this.splitContainerLeft.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.splitContainerLeft.Location = new System.Drawing.Point(0, 0);
      this.splitContainerLeft.Name = "splitContainerLeft";
      this.splitContainerLeft.Orientation = System.Windows.Forms.Orientation.Horizontal;
      // 
      // splitContainerLeft.Panel1
      // 
      this.splitContainerLeft.Panel1.Controls.Add(this.monthView);
      this.splitContainerLeft.Panel1.Controls.Add(this.titleCalendar);
      this.splitContainerLeft.Panel1MinSize = 160;
      // 
      // splitContainerLeft.Panel2
      // 
      this.splitContainerLeft.Panel2.Controls.Add(this.titleJobs);
      this.splitContainerLeft.Panel2.Controls.Add(this.currentJobsListView);
      this.splitContainerLeft.Size = new System.Drawing.Size(245, 453);
      this.splitContainerLeft.SplitterDistance = 183;
      this.splitContainerLeft.TabIndex = 0;
      // 
      // monthView
      // 
      this.monthView.AllowMonthSelection = false;
      this.monthView.AllowWeekSelection = false;
      this.monthView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.monthView.BackColor = System.Drawing.SystemColors.Window;
      this.monthView.CalendarInfo = this.calendarInfo;
      this.monthView.CalendarLook = this.calendarLook;
      this.monthView.DayOfWeekCaptionStyle = Infragistics.Win.UltraWinSchedule.DayOfWeekCaptionStyle.SingleChar;
      this.monthView.FlatMode = true;
      this.monthView.Location = new System.Drawing.Point(0, 22);
      this.monthView.Name = "monthView";
      this.monthView.ResizeMode = Infragistics.Win.UltraWinSchedule.ResizeMode.OnMove;
      appearance1.BackColorAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
      appearance1.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
      appearance1.ForeColor = System.Drawing.Color.White;
      this.monthView.ScrollButtonAppearance = appearance1;
      this.monthView.Size = new System.Drawing.Size(225, 161);
      this.monthView.TabIndex = 0;
      // 
      // calendarInfo
      // 
      this.calendarInfo.AllowAllDayEvents = false;
      this.calendarInfo.AlternateSelectTypeDay = Infragistics.Win.UltraWinSchedule.SelectType.Single;
      this.calendarInfo.AppointmentActionsEnabled = false;
      this.calendarInfo.DataBindingsForAppointments.BindingContextControl = this;
      this.calendarInfo.DataBindingsForNotes.BindingContextControl = this;
      this.calendarInfo.DataBindingsForOwners.BindingContextControl = this;
      this.calendarInfo.SelectTypeActivity = Infragistics.Win.UltraWinSchedule.SelectType.Single;
      this.calendarInfo.SelectTypeDay = Infragistics.Win.UltraWinSchedule.SelectType.Single;
      // 
      // calendarLook
      // 
      appearance3.BackColor = System.Drawing.Color.White;
      appearance3.BorderAlpha = Infragistics.Win.Alpha.Opaque;
      appearance3.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(158)))), ((int)(((byte)(158)))));
      this.calendarLook.DayAppearance = appearance3;
      appearance4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(122)))), ((int)(((byte)(122)))), ((int)(((byte)(122)))));
      appearance4.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(68)))), ((int)(((byte)(68)))), ((int)(((byte)(68)))));
      appearance4.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
      appearance4.BorderAlpha = Infragistics.Win.Alpha.Opaque;
      appearance4.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(158)))), ((int)(((byte)(158)))));
      appearance4.FontData.BoldAsString = "True";
      appearance4.ForeColor = System.Drawing.Color.White;
      this.calendarLook.DayHeaderAppearance = appearance4;
      appearance5.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(155)))), ((int)(((byte)(185)))), ((int)(((byte)(204)))));
      this.calendarLook.DayOfWeekHeaderAppearance = appearance5;
      appearance6.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(221)))), ((int)(((byte)(225)))));
      dayOfWeekLook1.Appearance = appearance6;
      appearance7.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(221)))), ((int)(((byte)(225)))));
      dayOfWeekLook2.Appearance = appearance7;
      this.calendarLook.DaysOfWeekLook.Add(dayOfWeekLook1);
      this.calendarLook.DaysOfWeekLook.Add(dayOfWeekLook2);
      appearance8.FontData.BoldAsString = "True";
      this.calendarLook.HolidayAppearance = appearance8;
      appearance9.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(52)))), ((int)(((byte)(52)))), ((int)(((byte)(52)))));
      appearance9.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(79)))), ((int)(((byte)(79)))), ((int)(((byte)(79)))));
      appearance9.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
      this.calendarLook.MonthAppearance = appearance9;
      appearance10.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(52)))), ((int)(((byte)(52)))), ((int)(((byte)(52)))));
      appearance10.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
      appearance10.FontData.BoldAsString = "True";
      appearance10.ForeColor = System.Drawing.Color.White;
      this.calendarLook.MonthHeaderAppearance = appearance10;
      appearance11.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(122)))), ((int)(((byte)(152)))), ((int)(((byte)(204)))));
      this.calendarLook.TodayAppearance = appearance11;
      // 
      // titleCalendar
      // 
      this.titleCalendar.Location = new System.Drawing.Point(0, 0);
      this.titleCalendar.Name = "titleCalendar";
      this.titleCalendar.Size = new System.Drawing.Size(245, 22);
      this.titleCalendar.TabIndex = 11;
      this.titleCalendar.Text = "titleCalendar";
      // 
      // titleJobs
      // 
      this.titleJobs.Location = new System.Drawing.Point(0, 0);
      this.titleJobs.Name = "titleJobs";
      this.titleJobs.Size = new System.Drawing.Size(245, 22);
      this.titleJobs.TabIndex = 11;
      this.titleJobs.Text = "titleJobs";
      // 
      // currentJobsListView
      //
      this.currentJobsListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.currentJobsListView.Checkable = false;
      this.currentJobsListView.ContextMenuStrip = this.jobContextMenu;
      this.currentJobsListView.Editable = false;
      this.currentJobsListView.ItemSettings.AllowEdit = Infragistics.Win.DefaultableBoolean.False;
      this.currentJobsListView.Location = new System.Drawing.Point(0, 21);
      this.currentJobsListView.MainColumn.AllowMoving = Infragistics.Win.DefaultableBoolean.False;
      this.currentJobsListView.MainColumn.AllowSorting = Infragistics.Win.DefaultableBoolean.False;
      this.currentJobsListView.Name = "currentJobsListView";
      this.currentJobsListView.Size = new System.Drawing.Size(225, 245);
      this.currentJobsListView.TabIndex = 1;
      this.currentJobsListView.View = Infragistics.Win.UltraWinListView.UltraListViewStyle.List;
      // 
      // jobContextMenu
      // 
      this.jobContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.jobRunMenuItem,
            this.jobStopMenuItem,
            this.toolStripSeparator1,
            this.jobViewSettingsMenuItem});
      this.jobContextMenu.Name = "jobContextMenu";
      this.jobContextMenu.Size = new System.Drawing.Size(199, 98);
      // 
      // jobRunMenuItem
      // 
      this.jobRunMenuItem.Image = global::Dravelin.Galactica.Client.Properties.Resources.toolbutton_run;
      this.jobRunMenuItem.Name = "jobRunMenuItem";
      this.jobRunMenuItem.Size = new System.Drawing.Size(198, 22);
      this.jobRunMenuItem.Text = "jobRunMenuItem";
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      this.toolStripSeparator1.Size = new System.Drawing.Size(195, 6);
      // 
      // jobViewSettingsMenuItem
      // 
      this.jobViewSettingsMenuItem.Image = global::Dravelin.Galactica.Client.Properties.Resources.prop_service;
      this.jobViewSettingsMenuItem.Name = "jobViewSettingsMenuItem";
      this.jobViewSettingsMenuItem.Size = new System.Drawing.Size(198, 22);
      this.jobViewSettingsMenuItem.Text = "jobViewSettingsMenuItem";
      // 
      // scheduleDayView
      // 
      appearance12.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(122)))), ((int)(((byte)(122)))), ((int)(((byte)(122)))));
      appearance12.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(68)))), ((int)(((byte)(68)))), ((int)(((byte)(68)))));
      appearance12.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
      appearance12.BorderAlpha = Infragistics.Win.Alpha.Opaque;
      appearance12.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(158)))), ((int)(((byte)(158)))));
      this.scheduleDayView.AllDayEventAreaAppearance = appearance12;
      this.scheduleDayView.AutoAppointmentDialog = false;
      this.scheduleDayView.CalendarInfo = this.calendarInfo;
      this.scheduleDayView.CalendarLook = this.calendarLook;
      this.scheduleDayView.ContextMenuStrip = this.scheduleContextMenu;
      this.scheduleDayView.Dock = System.Windows.Forms.DockStyle.Fill;
      this.scheduleDayView.Location = new System.Drawing.Point(0, 22);
      this.scheduleDayView.Name = "scheduleDayView";
      appearance13.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(221)))), ((int)(((byte)(255)))));
      appearance13.ForeColor = System.Drawing.Color.Black;
      this.scheduleDayView.NonWorkingHourTimeSlotAppearance = appearance13;
      appearance14.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(121)))), ((int)(((byte)(152)))), ((int)(((byte)(204)))));
      this.scheduleDayView.SelectedTimeSlotAppearance = appearance14;
      this.scheduleDayView.Size = new System.Drawing.Size(427, 431);
      this.scheduleDayView.TabIndex = 2;
      this.scheduleDayView.Text = "scheduleDayView";
      appearance15.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(52)))), ((int)(((byte)(52)))), ((int)(((byte)(52)))));
      appearance15.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(79)))), ((int)(((byte)(79)))), ((int)(((byte)(79)))));
      appearance15.FontData.BoldAsString = "False";
      appearance15.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(155)))), ((int)(((byte)(185)))), ((int)(((byte)(240)))));
      this.scheduleDayView.TimeSlotDescriptorAppearance = appearance15;
      this.scheduleDayView.TimeSlotDescriptorLabelStyle = Infragistics.Win.UltraWinSchedule.TimeSlotDescriptorLabelStyle.Hour24;
      this.scheduleDayView.TimeSlotInterval = Infragistics.Win.UltraWinSchedule.TimeSlotInterval.ThirtyMinutes;
      appearance2.BackColor = System.Drawing.Color.White;
      appearance2.ForeColor = System.Drawing.Color.Black;
      this.scheduleDayView.WorkingHourTimeSlotAppearance = appearance2;
      // 
      // scheduleContextMenu
      // 
      this.scheduleContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.scheduleAddJobMenuItem});
      this.scheduleContextMenu.Name = "contextMenuStrip1";
      this.scheduleContextMenu.Size = new System.Drawing.Size(201, 26);
      // 
      // scheduleAddJobMenuItem
      // 
      this.scheduleAddJobMenuItem.Image = global::Dravelin.Galactica.Client.Properties.Resources.AddProfile;
      this.scheduleAddJobMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      this.scheduleAddJobMenuItem.Name = "scheduleAddJobMenuItem";
      this.scheduleAddJobMenuItem.Size = new System.Drawing.Size(200, 22);
      this.scheduleAddJobMenuItem.Text = "scheduleAddJobMenuItem";
      // 
      // titleSchedule
      // 
      this.titleSchedule.Location = new System.Drawing.Point(0, 0);
      this.titleSchedule.Name = "titleSchedule";
      this.titleSchedule.Size = new System.Drawing.Size(427, 22);
      this.titleSchedule.TabIndex = 12;
      this.titleSchedule.Text = "titleSchedule";
      // 
      // jobStopMenuItem
      // 
      this.jobStopMenuItem.Image = global::Dravelin.Galactica.Client.Properties.Resources.toolbutton_stop;
      this.jobStopMenuItem.Name = "jobStopMenuItem";
      this.jobStopMenuItem.Size = new System.Drawing.Size(198, 22);
      this.jobStopMenuItem.Text = "jobStopMenuItem";
      // 
      // ScheduleControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.splitContainerMain);
      this.Name = "ScheduleControl";
      this.Size = new System.Drawing.Size(656, 453);
      this.splitContainerMain.Panel1.ResumeLayout(false);
      this.splitContainerMain.Panel2.ResumeLayout(false);
      this.splitContainerMain.ResumeLayout(false);
      this.splitContainerLeft.Panel1.ResumeLayout(false);
      this.splitContainerLeft.Panel2.ResumeLayout(false);
      this.splitContainerLeft.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.monthView)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.currentJobsListView)).EndInit();
      this.jobContextMenu.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.scheduleDayView)).EndInit();
      this.scheduleContextMenu.ResumeLayout(false);
      this.ResumeLayout(false);
		}
		#endregion
  }
}
