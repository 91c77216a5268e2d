/*
 * A Windows Forms control for editing a job schedule: a start date and time, an optional end date,
 * and a repeat kind of once, daily, weekly, monthly or yearly. Each repeat kind has its own
 * options page. The item values of the radio groups and combo boxes are cast straight to and from
 * the schedule's enums, so the designer values and the data methods depend on each other. The run
 * radio group's ValueChanged handler chooses the visible page and turns the end controls on or
 * off. Monthly and yearly schedules use a DayNumber of -1 to tell the "The <count> <day>" form
 * apart from a plain day number.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinMaskedEdit;
using Infragistics.Win.UltraWinTabControl;
using Dravelin.Galactica.Server;
using Dravelin.Galactica.Server.Jobs;
using Dravelin.Shared;
using Dravelin.Shared.Forms;
using Dravelin.Shared.Utils;

namespace Dravelin.Galactica.Client.Gui.Components
{
    /// <summary>
    /// Edits one ISchedule. UpdateControlValues copies the schedule into the controls, DataChanged
    /// compares the controls with it, and UpdateData writes them back. When data is null all three
    /// do nothing; UpdateData then returns true.
    /// </summary>
    internal class RecurrentSettingsEditor : InvUserControl
    {
        private IContainer components;
        private InvGroupBox timeSettingsGroupBox;
        /// <summary>
        /// Its Value is unboxed to DateTime in DataChanged and UpdateData, so it must hold a
        /// DateTime whenever those run.
        /// </summary>
        private InvTimeBox startTimeBox;
        /// <summary>
        /// Holds one page per repeat kind, in the order Once, Day, Week, Month, Year. Only code
        /// switches the page, driven by the run radio group.
        /// </summary>
        private InvTabControl timeOptionsTabControl;
        private UltraTabSharedControlsPage ultraTabSharedControlsPage2;
        /// <summary>
        /// The page for a single run has no controls, because a single run needs no more options.
        /// </summary>
        private UltraTabPageControl emptyOptionTab;
        private UltraTabPageControl dayOptionTab;
        /// <summary>
        /// Interval in days, from 1 to 999, written to DayNumber when the "Every" item is chosen.
        /// </summary>
        private InvNumericBox dailyNumericBox;
        private InvLabel dailyLabel;
        /// <summary>
        /// Item 0 is "every N days" and item 1 is "every weekday". UpdateData maps item 1 to
        /// JobDayType.Weekday.
        /// </summary>
        private InvRadioGroup dailyRadioGroup;
        private UltraTabPageControl weekOptionTab;
        private InvCheckBox weeklySaturdayCheckBox;
        private InvCheckBox weeklyFridayCheckBox;
        private InvCheckBox weeklyThursdayCheckBox;
        private InvCheckBox weeklyWednesdayCheckBox;
        private InvCheckBox weeklyTuesdayCheckBox;
        private InvCheckBox weeklyMondayCheckBox;
        private InvCheckBox weeklySundayCheckBox;
        private InvLabel weeklyLabel;
        /// <summary>
        /// Interval in weeks, from 1 to 99, stored in WeekNumber.
        /// </summary>
        private InvNumericBox weeklyNumericBox;
        private InvLabel weeklyStartLabel;
        private UltraTabPageControl monthOptionTab;
        private InvLabel monthlyLabel1;
        /// <summary>
        /// Month interval for the "The &lt;count&gt; &lt;day&gt;" form. monthlyMonthNumericBox
        /// holds the one for the day-of-month form, and both write MonthNumber.
        /// </summary>
        private InvNumericBox monthlyMonthNumericBox1;
        private InvLabel monthlyEveryLabel1;
        /// <summary>
        /// Values 0 to 9 are cast to JobDayType. The yearly day combo uses the same values.
        /// </summary>
        private InvComboBox monthlyDayComboBox;
        /// <summary>
        /// Values 0 to 4 are cast to JobDayOccurence.
        /// </summary>
        private InvComboBox monthlyCountComboBox;
        private InvLabel monthlyLabel;
        private InvNumericBox monthlyMonthNumericBox;
        private InvLabel monthlyEveryLabel;
        /// <summary>
        /// Day of the month, from 1 to 31, stored in DayNumber.
        /// </summary>
        private InvNumericBox monthlyDayNumericBox;
        /// <summary>
        /// Item 0 picks the day-of-month form and item 1 picks the "The &lt;count&gt; &lt;day&gt;"
        /// form.
        /// </summary>
        private InvRadioGroup monthlyRadioGroup;
        private UltraTabPageControl yearOptionTab;
        /// <summary>
        /// Month for the yearly "The &lt;count&gt; &lt;day&gt;" form. yearMonthComboBox holds the
        /// month for the day form, and both store values 0 to 11 as JobMonth.
        /// </summary>
        private InvComboBox yearMonthComboBox1;
        private InvLabel yearOfLabel;
        private InvComboBox yearDayComboBox;
        private InvComboBox yearCountComboBox;
        private InvNumericBox yearDayNumericBox;
        private InvComboBox yearMonthComboBox;
        private InvRadioGroup yearRadioGroup;
        /// <summary>
        /// Values 0 to 4 serve both as JobRecurrenceType and as the index of the page in
        /// timeOptionsTabControl.
        /// </summary>
        private InvRadioGroup runRadioGroup;
        private InvLabel runLabel;
        private InvDateBox endDateBox;
        /// <summary>
        /// When ticked, EndDate takes the date box's value. When unticked, UpdateData stores a
        /// default DateTime, which reads back as "no end".
        /// </summary>
        private InvCheckBox endCheckBox;
        private InvDateBox startDateBox;
        private InvLabel startLabel;

        /// <summary>
        /// The schedule being edited. It is assigned only in the Data setter, and UpdateData
        /// changes it in place.
        /// </summary>
        private ISchedule data;

        /// <summary>
        /// Disposes the components container when there is one, then lets the base class dispose
        /// the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The ValueListItem data values set here are what the rest of the class casts to and from
        /// the schedule's enums. Item order and text do not matter for that, and Translate only
        /// replaces DisplayText.
        /// </summary>
        private void InitializeComponent()
        {
            emptyOptionTab = new UltraTabPageControl();
            dayOptionTab = new UltraTabPageControl();
            dailyNumericBox = new InvNumericBox();
            dailyLabel = new InvLabel();
            dailyRadioGroup = new InvRadioGroup();
            weekOptionTab = new UltraTabPageControl();
            weeklySaturdayCheckBox = new InvCheckBox();
            weeklyFridayCheckBox = new InvCheckBox();
            weeklyThursdayCheckBox = new InvCheckBox();
            weeklyWednesdayCheckBox = new InvCheckBox();
            weeklyTuesdayCheckBox = new InvCheckBox();
            weeklyMondayCheckBox = new InvCheckBox();
            weeklySundayCheckBox = new InvCheckBox();
            weeklyLabel = new InvLabel();
            weeklyNumericBox = new InvNumericBox();
            weeklyStartLabel = new InvLabel();
            monthOptionTab = new UltraTabPageControl();
            monthlyLabel1 = new InvLabel();
            monthlyMonthNumericBox1 = new InvNumericBox();
            monthlyEveryLabel1 = new InvLabel();
            monthlyDayComboBox = new InvComboBox();
            monthlyCountComboBox = new InvComboBox();
            monthlyLabel = new InvLabel();
            monthlyMonthNumericBox = new InvNumericBox();
            monthlyEveryLabel = new InvLabel();
            monthlyDayNumericBox = new InvNumericBox();
            monthlyRadioGroup = new InvRadioGroup();
            yearOptionTab = new UltraTabPageControl();
            yearMonthComboBox1 = new InvComboBox();
            yearOfLabel = new InvLabel();
            yearDayComboBox = new InvComboBox();
            yearCountComboBox = new InvComboBox();
            yearDayNumericBox = new InvNumericBox();
            yearMonthComboBox = new InvComboBox();
            yearRadioGroup = new InvRadioGroup();
            timeSettingsGroupBox = new InvGroupBox();
            startTimeBox = new InvTimeBox();
            timeOptionsTabControl = new InvTabControl();
            ultraTabSharedControlsPage2 = new UltraTabSharedControlsPage();
            runRadioGroup = new InvRadioGroup();
            runLabel = new InvLabel();
            endDateBox = new InvDateBox();
            endCheckBox = new InvCheckBox();
            startDateBox = new InvDateBox();
            startLabel = new InvLabel();

            dayOptionTab.SuspendLayout();
            ((ISupportInitialize)dailyNumericBox).BeginInit();
            ((ISupportInitialize)dailyRadioGroup).BeginInit();
            weekOptionTab.SuspendLayout();
            ((ISupportInitialize)weeklyNumericBox).BeginInit();
            monthOptionTab.SuspendLayout();
            ((ISupportInitialize)monthlyMonthNumericBox1).BeginInit();
            ((ISupportInitialize)monthlyDayComboBox).BeginInit();
            ((ISupportInitialize)monthlyCountComboBox).BeginInit();
            ((ISupportInitialize)monthlyMonthNumericBox).BeginInit();
            ((ISupportInitialize)monthlyDayNumericBox).BeginInit();
            ((ISupportInitialize)monthlyRadioGroup).BeginInit();
            yearOptionTab.SuspendLayout();
            ((ISupportInitialize)yearMonthComboBox1).BeginInit();
            ((ISupportInitialize)yearDayComboBox).BeginInit();
            ((ISupportInitialize)yearCountComboBox).BeginInit();
            ((ISupportInitialize)yearDayNumericBox).BeginInit();
            ((ISupportInitialize)yearMonthComboBox).BeginInit();
            ((ISupportInitialize)yearRadioGroup).BeginInit();
            ((ISupportInitialize)timeSettingsGroupBox).BeginInit();
            timeSettingsGroupBox.SuspendLayout();
            ((ISupportInitialize)timeOptionsTabControl).BeginInit();
            timeOptionsTabControl.SuspendLayout();
            ((ISupportInitialize)runRadioGroup).BeginInit();
            ((ISupportInitialize)endDateBox).BeginInit();
            ((ISupportInitialize)startDateBox).BeginInit();
            SuspendLayout();

            // emptyOptionTab
            emptyOptionTab.Location = new Point(-10000, -10000);
            emptyOptionTab.Name = "emptyOptionTab";
            emptyOptionTab.Size = new Size(313, 156);

            // dayOptionTab
            dayOptionTab.Controls.Add(dailyNumericBox);
            dayOptionTab.Controls.Add(dailyLabel);
            dayOptionTab.Controls.Add(dailyRadioGroup);
            dayOptionTab.Location = new Point(-10000, -10000);
            dayOptionTab.Name = "dayOptionTab";
            dayOptionTab.Size = new Size(313, 156);

            // dailyNumericBox
            dailyNumericBox.Location = new Point(64, 21);
            dailyNumericBox.MaxValue = 999;
            dailyNumericBox.MinValue = 1;
            dailyNumericBox.Name = "dailyNumericBox";
            dailyNumericBox.Size = new Size(57, 21);
            dailyNumericBox.TabIndex = 3;
            dailyNumericBox.Value = 1;

            // dailyLabel
            dailyLabel.Location = new Point(131, 25);
            dailyLabel.Name = "dailyLabel";
            dailyLabel.Size = new Size(100, 23);
            dailyLabel.TabIndex = 2;
            dailyLabel.Text = "day(s)";

            // dailyRadioGroup
            dailyRadioGroup.BorderStyle = UIElementBorderStyle.None;
            dailyRadioGroup.CheckedIndex = 0;
            dailyRadioGroup.ItemAppearance = new Infragistics.Win.Appearance();
            dailyRadioGroup.Items.Add(new ValueListItem(0, "Every"));
            dailyRadioGroup.Items.Add(new ValueListItem(1, "Every weekday"));
            dailyRadioGroup.ItemSpacingVertical = 12;
            dailyRadioGroup.Location = new Point(8, 19);
            dailyRadioGroup.Name = "dailyRadioGroup";
            dailyRadioGroup.Size = new Size(247, 131);
            dailyRadioGroup.TabIndex = 0;
            dailyRadioGroup.Text = "Every";

            // weekOptionTab
            weekOptionTab.Controls.Add(weeklySaturdayCheckBox);
            weekOptionTab.Controls.Add(weeklyFridayCheckBox);
            weekOptionTab.Controls.Add(weeklyThursdayCheckBox);
            weekOptionTab.Controls.Add(weeklyWednesdayCheckBox);
            weekOptionTab.Controls.Add(weeklyTuesdayCheckBox);
            weekOptionTab.Controls.Add(weeklyMondayCheckBox);
            weekOptionTab.Controls.Add(weeklySundayCheckBox);
            weekOptionTab.Controls.Add(weeklyLabel);
            weekOptionTab.Controls.Add(weeklyNumericBox);
            weekOptionTab.Controls.Add(weeklyStartLabel);
            weekOptionTab.Location = new Point(-10000, -10000);
            weekOptionTab.Name = "weekOptionTab";
            weekOptionTab.Size = new Size(313, 156);

            // weeklySaturdayCheckBox
            weeklySaturdayCheckBox.Checked = true;
            weeklySaturdayCheckBox.CheckState = CheckState.Checked;
            weeklySaturdayCheckBox.Location = new Point(8, 100);
            weeklySaturdayCheckBox.Name = "weeklySaturdayCheckBox";
            weeklySaturdayCheckBox.Size = new Size(98, 20);
            weeklySaturdayCheckBox.TabIndex = 12;
            weeklySaturdayCheckBox.Text = "Saturday";

            // weeklyFridayCheckBox
            weeklyFridayCheckBox.Checked = true;
            weeklyFridayCheckBox.CheckState = CheckState.Checked;
            weeklyFridayCheckBox.Location = new Point(191, 74);
            weeklyFridayCheckBox.Name = "weeklyFridayCheckBox";
            weeklyFridayCheckBox.Size = new Size(98, 20);
            weeklyFridayCheckBox.TabIndex = 11;
            weeklyFridayCheckBox.Text = "Friday";

            // weeklyThursdayCheckBox
            weeklyThursdayCheckBox.Checked = true;
            weeklyThursdayCheckBox.CheckState = CheckState.Checked;
            weeklyThursdayCheckBox.Location = new Point(102, 74);
            weeklyThursdayCheckBox.Name = "weeklyThursdayCheckBox";
            weeklyThursdayCheckBox.Size = new Size(98, 20);
            weeklyThursdayCheckBox.TabIndex = 10;
            weeklyThursdayCheckBox.Text = "Thursday";

            // weeklyWednesdayCheckBox
            weeklyWednesdayCheckBox.Checked = true;
            weeklyWednesdayCheckBox.CheckState = CheckState.Checked;
            weeklyWednesdayCheckBox.Location = new Point(8, 74);
            weeklyWednesdayCheckBox.Name = "weeklyWednesdayCheckBox";
            weeklyWednesdayCheckBox.Size = new Size(98, 20);
            weeklyWednesdayCheckBox.TabIndex = 9;
            weeklyWednesdayCheckBox.Text = "Wednesday";

            // weeklyTuesdayCheckBox
            weeklyTuesdayCheckBox.Checked = true;
            weeklyTuesdayCheckBox.CheckState = CheckState.Checked;
            weeklyTuesdayCheckBox.Location = new Point(191, 48);
            weeklyTuesdayCheckBox.Name = "weeklyTuesdayCheckBox";
            weeklyTuesdayCheckBox.Size = new Size(98, 20);
            weeklyTuesdayCheckBox.TabIndex = 8;
            weeklyTuesdayCheckBox.Text = "Tuesday";

            // weeklyMondayCheckBox
            weeklyMondayCheckBox.Checked = true;
            weeklyMondayCheckBox.CheckState = CheckState.Checked;
            weeklyMondayCheckBox.Location = new Point(102, 48);
            weeklyMondayCheckBox.Name = "weeklyMondayCheckBox";
            weeklyMondayCheckBox.Size = new Size(98, 20);
            weeklyMondayCheckBox.TabIndex = 7;
            weeklyMondayCheckBox.Text = "Monday";

            // weeklySundayCheckBox
            weeklySundayCheckBox.Checked = true;
            weeklySundayCheckBox.CheckState = CheckState.Checked;
            weeklySundayCheckBox.Location = new Point(8, 48);
            weeklySundayCheckBox.Name = "weeklySundayCheckBox";
            weeklySundayCheckBox.Size = new Size(98, 20);
            weeklySundayCheckBox.TabIndex = 6;
            weeklySundayCheckBox.Text = "Sunday";

            // weeklyLabel
            weeklyLabel.Location = new Point(137, 25);
            weeklyLabel.Name = "weeklyLabel";
            weeklyLabel.Size = new Size(100, 23);
            weeklyLabel.TabIndex = 5;
            weeklyLabel.Text = "week(s) on:";

            // weeklyNumericBox
            weeklyNumericBox.Location = new Point(74, 21);
            weeklyNumericBox.MaxValue = 99;
            weeklyNumericBox.MinValue = 1;
            weeklyNumericBox.Name = "weeklyNumericBox";
            weeklyNumericBox.Size = new Size(57, 21);
            weeklyNumericBox.TabIndex = 4;
            weeklyNumericBox.Value = 1;

            // weeklyStartLabel
            weeklyStartLabel.Location = new Point(8, 25);
            weeklyStartLabel.Name = "weeklyStartLabel";
            weeklyStartLabel.Size = new Size(71, 23);
            weeklyStartLabel.TabIndex = 0;
            weeklyStartLabel.Text = "Start every";

            // monthOptionTab
            monthOptionTab.Controls.Add(monthlyLabel1);
            monthOptionTab.Controls.Add(monthlyMonthNumericBox1);
            monthOptionTab.Controls.Add(monthlyEveryLabel1);
            monthOptionTab.Controls.Add(monthlyDayComboBox);
            monthOptionTab.Controls.Add(monthlyCountComboBox);
            monthOptionTab.Controls.Add(monthlyLabel);
            monthOptionTab.Controls.Add(monthlyMonthNumericBox);
            monthOptionTab.Controls.Add(monthlyEveryLabel);
            monthOptionTab.Controls.Add(monthlyDayNumericBox);
            monthOptionTab.Controls.Add(monthlyRadioGroup);
            monthOptionTab.Location = new Point(0, 0);
            monthOptionTab.Name = "monthOptionTab";
            monthOptionTab.Size = new Size(313, 156);

            // monthlyLabel1
            monthlyLabel1.Location = new Point(181, 78);
            monthlyLabel1.Name = "monthlyLabel1";
            monthlyLabel1.Size = new Size(59, 23);
            monthlyLabel1.TabIndex = 12;
            monthlyLabel1.Text = "month(s)";

            // monthlyMonthNumericBox1
            monthlyMonthNumericBox1.Location = new Point(118, 75);
            monthlyMonthNumericBox1.MaxValue = 99;
            monthlyMonthNumericBox1.MinValue = 1;
            monthlyMonthNumericBox1.Name = "monthlyMonthNumericBox1";
            monthlyMonthNumericBox1.Size = new Size(57, 21);
            monthlyMonthNumericBox1.TabIndex = 11;
            monthlyMonthNumericBox1.Value = 1;

            // monthlyEveryLabel1
            monthlyEveryLabel1.Location = new Point(64, 78);
            monthlyEveryLabel1.Name = "monthlyEveryLabel1";
            monthlyEveryLabel1.Size = new Size(52, 23);
            monthlyEveryLabel1.TabIndex = 10;
            monthlyEveryLabel1.Text = "of every";

            // monthlyDayComboBox
            monthlyDayComboBox.Items.Add(new ValueListItem(0, "day"));
            monthlyDayComboBox.Items.Add(new ValueListItem(1, "weekday"));
            monthlyDayComboBox.Items.Add(new ValueListItem(2, "weekend day"));
            monthlyDayComboBox.Items.Add(new ValueListItem(3, "Monday"));
            monthlyDayComboBox.Items.Add(new ValueListItem(4, "Tuesday"));
            monthlyDayComboBox.Items.Add(new ValueListItem(5, "Wednesday"));
            monthlyDayComboBox.Items.Add(new ValueListItem(6, "Thursday"));
            monthlyDayComboBox.Items.Add(new ValueListItem(7, "Friday"));
            monthlyDayComboBox.Items.Add(new ValueListItem(8, "Saturday"));
            monthlyDayComboBox.Items.Add(new ValueListItem(9, "Sunday"));
            monthlyDayComboBox.Location = new Point(159, 48);
            monthlyDayComboBox.Name = "monthlyDayComboBox";
            monthlyDayComboBox.Nullable = false;
            monthlyDayComboBox.Size = new Size(144, 21);
            monthlyDayComboBox.TabIndex = 9;
            monthlyDayComboBox.Text = "invComboBox2";

            // monthlyCountComboBox
            monthlyCountComboBox.Items.Add(new ValueListItem(0, "first"));
            monthlyCountComboBox.Items.Add(new ValueListItem(1, "Second"));
            monthlyCountComboBox.Items.Add(new ValueListItem(2, "Third"));
            monthlyCountComboBox.Items.Add(new ValueListItem(3, "Fourth"));
            monthlyCountComboBox.Items.Add(new ValueListItem(4, "Last"));
            monthlyCountComboBox.Location = new Point(64, 48);
            monthlyCountComboBox.Name = "monthlyCountComboBox";
            monthlyCountComboBox.Nullable = false;
            monthlyCountComboBox.Size = new Size(88, 21);
            monthlyCountComboBox.TabIndex = 8;
            monthlyCountComboBox.Text = "invComboBox1";

            // monthlyLabel
            monthlyLabel.Location = new Point(248, 25);
            monthlyLabel.Name = "monthlyLabel";
            monthlyLabel.Size = new Size(59, 23);
            monthlyLabel.TabIndex = 7;
            monthlyLabel.Text = "month(s)";

            // monthlyMonthNumericBox
            monthlyMonthNumericBox.Location = new Point(181, 21);
            monthlyMonthNumericBox.MaxValue = 99;
            monthlyMonthNumericBox.MinValue = 1;
            monthlyMonthNumericBox.Name = "monthlyMonthNumericBox";
            monthlyMonthNumericBox.Size = new Size(57, 21);
            monthlyMonthNumericBox.TabIndex = 6;
            monthlyMonthNumericBox.Value = 1;

            // monthlyEveryLabel
            monthlyEveryLabel.Location = new Point(127, 25);
            monthlyEveryLabel.Name = "monthlyEveryLabel";
            monthlyEveryLabel.Size = new Size(52, 23);
            monthlyEveryLabel.TabIndex = 5;
            monthlyEveryLabel.Text = "of every";

            // monthlyDayNumericBox
            monthlyDayNumericBox.Location = new Point(64, 21);
            monthlyDayNumericBox.MaxValue = 31;
            monthlyDayNumericBox.MinValue = 1;
            monthlyDayNumericBox.Name = "monthlyDayNumericBox";
            monthlyDayNumericBox.Size = new Size(57, 21);
            monthlyDayNumericBox.TabIndex = 4;
            monthlyDayNumericBox.Value = 1;

            // monthlyRadioGroup
            monthlyRadioGroup.BorderStyle = UIElementBorderStyle.None;
            monthlyRadioGroup.CheckedIndex = 0;
            monthlyRadioGroup.ItemAppearance = new Infragistics.Win.Appearance();
            monthlyRadioGroup.Items.Add(new ValueListItem(0, "Day"));
            monthlyRadioGroup.Items.Add(new ValueListItem(1, "The"));
            monthlyRadioGroup.ItemSpacingVertical = 12;
            monthlyRadioGroup.Location = new Point(8, 19);
            monthlyRadioGroup.Name = "monthlyRadioGroup";
            monthlyRadioGroup.Size = new Size(304, 131);
            monthlyRadioGroup.TabIndex = 1;
            monthlyRadioGroup.Text = "Day";

            // yearOptionTab
            yearOptionTab.Controls.Add(yearMonthComboBox1);
            yearOptionTab.Controls.Add(yearOfLabel);
            yearOptionTab.Controls.Add(yearDayComboBox);
            yearOptionTab.Controls.Add(yearCountComboBox);
            yearOptionTab.Controls.Add(yearDayNumericBox);
            yearOptionTab.Controls.Add(yearMonthComboBox);
            yearOptionTab.Controls.Add(yearRadioGroup);
            yearOptionTab.Location = new Point(-10000, -10000);
            yearOptionTab.Name = "yearOptionTab";
            yearOptionTab.Size = new Size(313, 156);

            // yearMonthComboBox1
            yearMonthComboBox1.Items.Add(new ValueListItem(0, "January"));
            yearMonthComboBox1.Items.Add(new ValueListItem(1, "February"));
            yearMonthComboBox1.Items.Add(new ValueListItem(2, "March"));
            yearMonthComboBox1.Items.Add(new ValueListItem(3, "April"));
            yearMonthComboBox1.Items.Add(new ValueListItem(4, "May"));
            yearMonthComboBox1.Items.Add(new ValueListItem(5, "June"));
            yearMonthComboBox1.Items.Add(new ValueListItem(6, "July"));
            yearMonthComboBox1.Items.Add(new ValueListItem(7, "August"));
            yearMonthComboBox1.Items.Add(new ValueListItem(8, "September"));
            yearMonthComboBox1.Items.Add(new ValueListItem(9, "October"));
            yearMonthComboBox1.Items.Add(new ValueListItem(10, "November"));
            yearMonthComboBox1.Items.Add(new ValueListItem(11, "December"));
            yearMonthComboBox1.Location = new Point(89, 75);
            yearMonthComboBox1.Name = "yearMonthComboBox1";
            yearMonthComboBox1.Size = new Size(119, 21);
            yearMonthComboBox1.TabIndex = 15;
            yearMonthComboBox1.Text = "invComboBox2";

            // yearOfLabel
            yearOfLabel.Location = new Point(65, 78);
            yearOfLabel.Name = "yearOfLabel";
            yearOfLabel.Size = new Size(33, 23);
            yearOfLabel.TabIndex = 14;
            yearOfLabel.Text = "of";

            // yearDayComboBox
            yearDayComboBox.Items.Add(new ValueListItem(0, "day"));
            yearDayComboBox.Items.Add(new ValueListItem(1, "weekday"));
            yearDayComboBox.Items.Add(new ValueListItem(2, "weekend day"));
            yearDayComboBox.Items.Add(new ValueListItem(3, "Monday"));
            yearDayComboBox.Items.Add(new ValueListItem(4, "Tuesday"));
            yearDayComboBox.Items.Add(new ValueListItem(5, "Wednesday"));
            yearDayComboBox.Items.Add(new ValueListItem(6, "Thursday"));
            yearDayComboBox.Items.Add(new ValueListItem(7, "Friday"));
            yearDayComboBox.Items.Add(new ValueListItem(8, "Saturday"));
            yearDayComboBox.Items.Add(new ValueListItem(9, "Sunday"));
            yearDayComboBox.Location = new Point(159, 48);
            yearDayComboBox.Name = "yearDayComboBox";
            yearDayComboBox.Size = new Size(144, 21);
            yearDayComboBox.TabIndex = 13;
            yearDayComboBox.Text = "invComboBox2";

            // yearCountComboBox
            yearCountComboBox.Items.Add(new ValueListItem(0, "first"));
            yearCountComboBox.Items.Add(new ValueListItem(1, "Second"));
            yearCountComboBox.Items.Add(new ValueListItem(2, "Third"));
            yearCountComboBox.Items.Add(new ValueListItem(3, "Fourth"));
            yearCountComboBox.Items.Add(new ValueListItem(4, "Last"));
            yearCountComboBox.Location = new Point(64, 48);
            yearCountComboBox.Name = "yearCountComboBox";
            yearCountComboBox.Size = new Size(88, 21);
            yearCountComboBox.TabIndex = 12;
            yearCountComboBox.Text = "invComboBox1";

            // yearDayNumericBox
            yearDayNumericBox.Location = new Point(190, 21);
            yearDayNumericBox.MaxValue = 31;
            yearDayNumericBox.MinValue = 1;
            yearDayNumericBox.Name = "yearDayNumericBox";
            yearDayNumericBox.Size = new Size(57, 21);
            yearDayNumericBox.TabIndex = 11;
            yearDayNumericBox.Value = 1;

            // yearMonthComboBox
            yearMonthComboBox.Items.Add(new ValueListItem(0, "January"));
            yearMonthComboBox.Items.Add(new ValueListItem(1, "February"));
            yearMonthComboBox.Items.Add(new ValueListItem(2, "March"));
            yearMonthComboBox.Items.Add(new ValueListItem(3, "April"));
            yearMonthComboBox.Items.Add(new ValueListItem(4, "May"));
            yearMonthComboBox.Items.Add(new ValueListItem(5, "June"));
            yearMonthComboBox.Items.Add(new ValueListItem(6, "July"));
            yearMonthComboBox.Items.Add(new ValueListItem(7, "August"));
            yearMonthComboBox.Items.Add(new ValueListItem(8, "September"));
            yearMonthComboBox.Items.Add(new ValueListItem(9, "October"));
            yearMonthComboBox.Items.Add(new ValueListItem(10, "November"));
            yearMonthComboBox.Items.Add(new ValueListItem(11, "December"));
            yearMonthComboBox.Location = new Point(64, 21);
            yearMonthComboBox.Name = "yearMonthComboBox";
            yearMonthComboBox.Size = new Size(119, 21);
            yearMonthComboBox.TabIndex = 10;
            yearMonthComboBox.Text = "invComboBox2";

            // yearRadioGroup
            yearRadioGroup.BorderStyle = UIElementBorderStyle.None;
            yearRadioGroup.CheckedIndex = 0;
            yearRadioGroup.ItemAppearance = new Infragistics.Win.Appearance();
            yearRadioGroup.Items.Add(new ValueListItem(0, "Every"));
            yearRadioGroup.Items.Add(new ValueListItem(1, "The"));
            yearRadioGroup.ItemSpacingVertical = 12;
            yearRadioGroup.Location = new Point(8, 19);
            yearRadioGroup.Name = "yearRadioGroup";
            yearRadioGroup.Size = new Size(304, 131);
            yearRadioGroup.TabIndex = 2;
            yearRadioGroup.Text = "Every";

            // timeSettingsGroupBox
            Infragistics.Win.Appearance groupBoxAppearance = new Infragistics.Win.Appearance();
            groupBoxAppearance.BorderAlpha = Alpha.Transparent;
            timeSettingsGroupBox.ContentAreaAppearance = groupBoxAppearance;
            timeSettingsGroupBox.Controls.Add(startTimeBox);
            timeSettingsGroupBox.Controls.Add(timeOptionsTabControl);
            timeSettingsGroupBox.Controls.Add(runRadioGroup);
            timeSettingsGroupBox.Controls.Add(runLabel);
            timeSettingsGroupBox.Controls.Add(endDateBox);
            timeSettingsGroupBox.Controls.Add(endCheckBox);
            timeSettingsGroupBox.Controls.Add(startDateBox);
            timeSettingsGroupBox.Controls.Add(startLabel);
            timeSettingsGroupBox.Location = new Point(8, 8);
            timeSettingsGroupBox.Margin = new Padding(8);
            timeSettingsGroupBox.MinimumSize = new Size(412, 190);
            timeSettingsGroupBox.Name = "timeSettingsGroupBox";
            timeSettingsGroupBox.Size = new Size(421, 195);
            timeSettingsGroupBox.SupportThemes = false;
            timeSettingsGroupBox.TabIndex = 3;

            // startTimeBox
            startTimeBox.Location = new Point(55, 8);
            startTimeBox.Name = "startTimeBox";
            startTimeBox.Size = new Size(74, 20);
            startTimeBox.TabIndex = 0;
            startTimeBox.Text = "invTimeBox1";

            // timeOptionsTabControl
            timeOptionsTabControl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            Infragistics.Win.Appearance tabControlAppearance = new Infragistics.Win.Appearance();
            tabControlAppearance.BorderAlpha = Alpha.Transparent;
            timeOptionsTabControl.Appearance = tabControlAppearance;
            timeOptionsTabControl.Controls.Add(ultraTabSharedControlsPage2);
            timeOptionsTabControl.Controls.Add(emptyOptionTab);
            timeOptionsTabControl.Controls.Add(dayOptionTab);
            timeOptionsTabControl.Controls.Add(weekOptionTab);
            timeOptionsTabControl.Controls.Add(monthOptionTab);
            timeOptionsTabControl.Controls.Add(yearOptionTab);
            timeOptionsTabControl.Location = new Point(109, 39);
            timeOptionsTabControl.Name = "timeOptionsTabControl";
            timeOptionsTabControl.SharedControlsPage = ultraTabSharedControlsPage2;
            timeOptionsTabControl.Size = new Size(313, 156);
            timeOptionsTabControl.Style = UltraTabControlStyle.Wizard;
            timeOptionsTabControl.TabIndex = 6;
            timeOptionsTabControl.Tabs.AddRange(new UltraTab[]
            {
                new UltraTab { TabPage = emptyOptionTab, Text = "Once" },
                new UltraTab { TabPage = dayOptionTab, Text = "Day" },
                new UltraTab { TabPage = weekOptionTab, Text = "Week" },
                new UltraTab { TabPage = monthOptionTab, Text = "Month" },
                new UltraTab { TabPage = yearOptionTab, Text = "Year" }
            });

            // ultraTabSharedControlsPage2
            ultraTabSharedControlsPage2.Location = new Point(-10000, -10000);
            ultraTabSharedControlsPage2.Name = "ultraTabSharedControlsPage2";
            ultraTabSharedControlsPage2.Size = new Size(313, 156);

            // runRadioGroup
            runRadioGroup.BorderStyle = UIElementBorderStyle.None;
            runRadioGroup.CheckedIndex = 0;
            runRadioGroup.ItemAppearance = new Infragistics.Win.Appearance();
            runRadioGroup.Items.Add(new ValueListItem(0, "Once"));
            runRadioGroup.Items.Add(new ValueListItem(1, "Every day"));
            runRadioGroup.Items.Add(new ValueListItem(2, "Every week"));
            runRadioGroup.Items.Add(new ValueListItem(3, "Every month"));
            runRadioGroup.Items.Add(new ValueListItem(4, "Every year"));
            runRadioGroup.ItemSpacingVertical = 12;
            runRadioGroup.Location = new Point(8, 58);
            runRadioGroup.Name = "runRadioGroup";
            runRadioGroup.Size = new Size(96, 137);
            runRadioGroup.TabIndex = 5;
            runRadioGroup.Text = "Once";

            // runLabel
            runLabel.Location = new Point(8, 39);
            runLabel.Name = "runLabel";
            runLabel.Size = new Size(100, 23);
            runLabel.TabIndex = 4;
            runLabel.Text = "Run:";

            // endDateBox
            endDateBox.Location = new Point(304, 8);
            endDateBox.Name = "endDateBox";
            endDateBox.Size = new Size(90, 21);
            endDateBox.TabIndex = 3;

            // endCheckBox
            endCheckBox.Location = new Point(243, 9);
            endCheckBox.Name = "endCheckBox";
            endCheckBox.Size = new Size(67, 20);
            endCheckBox.TabIndex = 2;
            endCheckBox.Text = "End by:";

            // startDateBox
            startDateBox.Location = new Point(138, 8);
            startDateBox.Name = "startDateBox";
            startDateBox.Size = new Size(90, 21);
            startDateBox.TabIndex = 1;

            // startLabel
            startLabel.Location = new Point(8, 12);
            startLabel.Name = "startLabel";
            startLabel.Size = new Size(65, 23);
            startLabel.TabIndex = 0;
            startLabel.Text = "Start at:";

            // RecurrentSettingsEditor
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(timeSettingsGroupBox);
            Name = "RecurrentSettingsEditor";
            Size = new Size(444, 220);

            dayOptionTab.ResumeLayout(false);
            dayOptionTab.PerformLayout();
            ((ISupportInitialize)dailyNumericBox).EndInit();
            ((ISupportInitialize)dailyRadioGroup).EndInit();
            weekOptionTab.ResumeLayout(false);
            weekOptionTab.PerformLayout();
            ((ISupportInitialize)weeklyNumericBox).EndInit();
            monthOptionTab.ResumeLayout(false);
            monthOptionTab.PerformLayout();
            ((ISupportInitialize)monthlyMonthNumericBox1).EndInit();
            ((ISupportInitialize)monthlyDayComboBox).EndInit();
            ((ISupportInitialize)monthlyCountComboBox).EndInit();
            ((ISupportInitialize)monthlyMonthNumericBox).EndInit();
            ((ISupportInitialize)monthlyDayNumericBox).EndInit();
            ((ISupportInitialize)monthlyRadioGroup).EndInit();
            yearOptionTab.ResumeLayout(false);
            yearOptionTab.PerformLayout();
            ((ISupportInitialize)yearMonthComboBox1).EndInit();
            ((ISupportInitialize)yearDayComboBox).EndInit();
            ((ISupportInitialize)yearCountComboBox).EndInit();
            ((ISupportInitialize)yearDayNumericBox).EndInit();
            ((ISupportInitialize)yearMonthComboBox).EndInit();
            ((ISupportInitialize)yearRadioGroup).EndInit();
            ((ISupportInitialize)timeSettingsGroupBox).EndInit();
            timeSettingsGroupBox.ResumeLayout(false);
            timeSettingsGroupBox.PerformLayout();
            ((ISupportInitialize)timeOptionsTabControl).EndInit();
            timeOptionsTabControl.ResumeLayout(false);
            ((ISupportInitialize)runRadioGroup).EndInit();
            ((ISupportInitialize)endDateBox).EndInit();
            ((ISupportInitialize)startDateBox).EndInit();
            ResumeLayout(false);
        }

        /// <summary>
        /// Only builds the control tree. Schedule values arrive later through Data.
        /// </summary>
        public RecurrentSettingsEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Replaces the visible texts with translated strings looked up under this type. Item data
        /// values are left alone, so the casts in the data methods are unaffected.
        /// </summary>
        public override void Translate()
        {
            startLabel.Text = Translator.GetString(GetType(), "StartJob");
            endCheckBox.Text = Translator.GetString(GetType(), "EndJob");
            runLabel.Text = Translator.GetString(GetType(), "RunJob");

            // Run options use the keys RunProperties0 to RunProperties4, matched to items by
            // position.
            var runOptionsCount = runRadioGroup.Items.Count;
            for (int i = 0; i < runOptionsCount; ++i)
				runRadioGroup.Items[i].DisplayText = Translator.GetString(GetType(), "RunProperties" + i);

			// Daily options are matched by position: item 0 is the interval form and item 1 is the
			// weekday form.
			dailyRadioGroup.Items [0].DisplayText = Translator.GetString (GetType (), "Every");
			dailyRadioGroup.Items [1].DisplayText = Translator.GetString (GetType (), "EveryWeekday");
			dailyLabel.Text = Translator.GetString (GetType (), "Days");

			weeklyStartLabel.Text = Translator.GetString (GetType (), "StartEvery");
			weeklyLabel.Text = Translator.GetString (GetType (), "WeeksOn");
			weeklySundayCheckBox.Text = Translator.GetString (GetType (), "Sunday");
			weeklyMondayCheckBox.Text = Translator.GetString (GetType (), "Monday");
			weeklyTuesdayCheckBox.Text = Translator.GetString (GetType (), "Tuesday");
			weeklyWednesdayCheckBox.Text = Translator.GetString (GetType (), "Wednesday");
			weeklyThursdayCheckBox.Text = Translator.GetString (GetType (), "Thursday");
			weeklyFridayCheckBox.Text = Translator.GetString (GetType (), "Friday");
			weeklySaturdayCheckBox.Text = Translator.GetString (GetType (), "Saturday");

			monthlyRadioGroup.Items[0].DisplayText = Translator.GetString(GetType(), "Day");
			monthlyRadioGroup.Items[1].DisplayText = Translator.GetString(GetType(), "The");

			// A chained assignment gives both monthly forms the same label texts.
			monthlyEveryLabel.Text = monthlyEveryLabel1.Text = Translator.GetString(GetType(), "OfEvery");
			monthlyLabel.Text = monthlyLabel1.Text = Translator.GetString(GetType(), "Months");

			// The loop bound comes from the monthly combo but also indexes yearCountComboBox. Both
			// have five items, and the yearly combo must never hold fewer.
			var monthlyCountCount = monthlyCountComboBox.Items.Count;
            for (int i = 0; i < monthlyCountCount; ++i)
                monthlyCountComboBox.Items[i].DisplayText = yearCountComboBox.Items[i].DisplayText = Translator.GetString(GetType(), "CountItem" + i);

            // Both day combos hold ten items, so the DayItem0 to DayItem9 keys cover both.
            var monthlyDayCount = monthlyDayComboBox.Items.Count;
            for (int i = 0; i < monthlyDayCount; ++i)
                monthlyDayComboBox.Items[i].DisplayText = yearDayComboBox.Items[i].DisplayText = Translator.GetString(GetType(), "DayItem" + i);

            // The bound comes from yearMonthComboBox, and yearMonthComboBox1 has the same twelve
            // items.
            var monthlyMonthCount = yearMonthComboBox.Items.Count;
            for (int i = 0; i < monthlyMonthCount; ++i)
                yearMonthComboBox.Items[i].DisplayText = yearMonthComboBox1.Items[i].DisplayText = Translator.GetString(GetType(), "MonthItem" + i);

			// The yearly radio reuses the daily "Every" key and the monthly "The" key.
			yearRadioGroup.Items[0].DisplayText = Translator.GetString(GetType(), "Every");
			yearRadioGroup.Items[1].DisplayText = Translator.GetString(GetType(), "The");
            yearOfLabel.Text = Translator.GetString(GetType(), "Of");
        }

        /// <summary>
        /// Makes the spin buttons of all six numeric boxes visible at all times, then sets starting
        /// values that the data methods rely on.
        /// </summary>
        protected override void InitChildControls()
        {
            dailyNumericBox.SpinButtonDisplayStyle = ButtonDisplayStyle.Always;
            weeklyNumericBox.SpinButtonDisplayStyle = ButtonDisplayStyle.Always;
            monthlyDayNumericBox.SpinButtonDisplayStyle = ButtonDisplayStyle.Always;
            monthlyMonthNumericBox.SpinButtonDisplayStyle = ButtonDisplayStyle.Always;
            monthlyMonthNumericBox1.SpinButtonDisplayStyle = ButtonDisplayStyle.Always;
            yearDayNumericBox.SpinButtonDisplayStyle = ButtonDisplayStyle.Always;

            // "Once" has item value 0. An end date means nothing for a single run, so both end
            // controls are disabled for it.
            endCheckBox.Enabled = endDateBox.Enabled = (int)runRadioGroup.Value != (int)JobRecurrenceType.Once;

            // Start the combos on their first item. DataChanged and UpdateData unbox Value with
            // (int), and that throws if Value is null.
            monthlyCountComboBox.Value = 0;
            monthlyDayComboBox.Value = 0;
            yearCountComboBox.Value = 0;
            yearDayComboBox.Value = 0;
            yearMonthComboBox.Value = 0;
            yearMonthComboBox1.Value = 0;
        }

        /// <summary>
        /// One validation handler serves all six numeric boxes. The run and end handlers keep the
        /// enabled state and the visible page in step.
        /// </summary>
        protected override void InitEventHandlers()
        {
            runRadioGroup.ValueChanged += OnRunRadioGroupValueChanged;
            endCheckBox.CheckStateChanged += OnEndCheckBoxCheckedChanged;

            dailyNumericBox.ValidationError += OnNumericBoxValidationError;
            weeklyNumericBox.ValidationError += OnNumericBoxValidationError;
            monthlyDayNumericBox.ValidationError += OnNumericBoxValidationError;
            monthlyMonthNumericBox.ValidationError += OnNumericBoxValidationError;
            monthlyMonthNumericBox1.ValidationError += OnNumericBoxValidationError;
            yearDayNumericBox.ValidationError += OnNumericBoxValidationError;
        }

        /// <summary>
        /// The setter reloads the controls only when a different schedule object is assigned.
        /// Assigning the same object again does nothing, even if it changed elsewhere;
        /// UpdateControlValues can be called directly for that.
        /// </summary>
        public ISchedule Data
        {
            get { return data; }
            set
            {
                if (data != value)
                {
                    data = value;
                    UpdateControlValues();
                }
            }
        }

        /// <summary>
        /// Returns true as soon as one shown value differs from the schedule. Only the fields for
        /// the stored recurrence type are compared.
        /// </summary>
        public bool DataChanged()
        {
            if (data == null)
                return false;

            // The stored start value is split between two controls: the date comes from the date
            // box, and the hour and minute from the time box.
            var startDate = startDateBox.DateTime;
            var startTime = (DateTime)startTimeBox.Value;

            // Only the date, hour and minute are compared. Seconds are not shown, and UpdateData
            // keeps the stored seconds, so they never count as an edit.
            if (data.StartDateTime.Date.CompareTo(startDate.Date) != 0 || data.StartDateTime.Hour != startTime.Hour || data.StartDateTime.Minute != startTime.Minute)
                return true;

            var recurrenceSettings = data.ReccurrenceSettings;
            // The radio value and the enum are compared as integers, so item values 0 to 4 must
            // equal the JobRecurrenceType values.
            if ((int)runRadioGroup.Value != (int)recurrenceSettings.RecurrenceType)
                return true;

            // A zero-tick EndDate means there is no end date.
            if (endCheckBox.Checked != recurrenceSettings.EndDate.Ticks > 0)
                return true;

            // Only the date part of the end is compared, and only when an end is set.
            if (endCheckBox.Checked && recurrenceSettings.EndDate.Date.CompareTo(endDateBox.DateTime.Date) != 0)
                return true;

            // Switching on the stored type is enough, because a different selected type has
            // already returned true.
            switch (recurrenceSettings.RecurrenceType)
            {
                // In the weekday form the numeric box is ignored. With Weekday stored and radio
                // item 1 chosen, changing the day count from 1 to 5 is not a change. In the
                // interval form, DayNumber 3 against a box showing 4 returns true.
                case JobRecurrenceType.EveryDay:
                    if (recurrenceSettings.DayType == JobDayType.Weekday)
                    {
                        if ((int)dailyRadioGroup.Value == 0)
                            return true;
                    }
                    else if ((int)dailyRadioGroup.Value == 1 || (int)dailyNumericBox.Value != recurrenceSettings.DayNumber)
                        return true;
                    break;

                case JobRecurrenceType.EveryWeek:
                    // Each check box is compared with its own bit of WeekDaysPattern. For example,
                    // if the stored pattern has Monday and Friday set, unticking Friday counts as
                    // a change.
                    if ((int)weeklyNumericBox.Value != recurrenceSettings.WeekNumber ||
                        weeklySundayCheckBox.Checked != ((recurrenceSettings.WeekDaysPattern & (int)JobWeekDaysPattern.Sunday) != 0) ||
                        weeklyMondayCheckBox.Checked != ((recurrenceSettings.WeekDaysPattern & (int)JobWeekDaysPattern.Monday) != 0) ||
                        weeklyTuesdayCheckBox.Checked != ((recurrenceSettings.WeekDaysPattern & (int)JobWeekDaysPattern.Tuesday) != 0) ||
                        weeklyWednesdayCheckBox.Checked != ((recurrenceSettings.WeekDaysPattern & (int)JobWeekDaysPattern.Wednesday) != 0) ||
                        weeklyThursdayCheckBox.Checked != ((recurrenceSettings.WeekDaysPattern & (int)JobWeekDaysPattern.Thursday) != 0) ||
                        weeklyFridayCheckBox.Checked != ((recurrenceSettings.WeekDaysPattern & (int)JobWeekDaysPattern.Friday) != 0) ||
                        weeklySaturdayCheckBox.Checked != ((recurrenceSettings.WeekDaysPattern & (int)JobWeekDaysPattern.Saturday) != 0))
                        return true;
                    break;

                case JobRecurrenceType.EveryMonth:
                    // A DayNumber of -1 marks the "The <count> <day>" form. Any other value is the
                    // day of the month.
                    if (recurrenceSettings.DayNumber == -1)
                    {
                        // Each of the four values is checked only for this stored form. For
                        // example, with DayNumber -1 stored, moving the count combo to a different
                        // item returns true even if nothing else moved.
                        if ((int)monthlyRadioGroup.Value == 0 ||
                            (int)monthlyCountComboBox.Value != (int)recurrenceSettings.DayOccurence ||
                            (int)monthlyDayComboBox.Value != (int)recurrenceSettings.DayType ||
                            (int)monthlyMonthNumericBox1.Value != recurrenceSettings.MonthNumber)
                            return true;
                    }
                    else if ((int)monthlyRadioGroup.Value == 1 || (int)monthlyDayNumericBox.Value != recurrenceSettings.DayNumber || (int)monthlyMonthNumericBox.Value != recurrenceSettings.MonthNumber)
                        return true;
                    break;

                // The same two forms as monthly, except that the month combo is compared with
                // Month instead of MonthNumber.
                case JobRecurrenceType.EveryYear:
                    if (recurrenceSettings.DayNumber == -1)
                    {
                        // The month combo values 0 to 11 are compared directly with the integer
                        // value of JobMonth, so the two must line up.
                        if ((int)yearRadioGroup.Value == 0 ||
                            (int)yearCountComboBox.Value != (int)recurrenceSettings.DayOccurence ||
                            (int)yearDayComboBox.Value != (int)recurrenceSettings.DayType ||
                            (int)yearMonthComboBox1.Value != (int)recurrenceSettings.Month)
                            return true;
                    }
                    else if ((int)yearRadioGroup.Value == 1 || (int)yearDayNumericBox.Value != recurrenceSettings.DayNumber || (int)yearMonthComboBox.Value != (int)recurrenceSettings.Month)
                        return true;
                    break;
            }
            // Reaching this line means every value compared for the stored repeat kind matched.
            return false;
        }

        /// <summary>
        /// Returns false only when the weekly day check fails. Otherwise it writes every shown
        /// value into data and returns true.
        /// </summary>
        public bool UpdateData()
        {
            if (data != null)
            {
                // Refuses to write and leaves data untouched when the settings cannot be saved.
                if (!CurrentSettingsCorrect())
                    return false;

                // For example, a stored time of 10:15:42 with the time box set to 09:30 becomes
                // 09:30:42 on the chosen date.
                var startDay = startDateBox.DateTime;
                var startTime = (DateTime)startTimeBox.Value;
                // Seconds come from the stored value, so the seconds of the schedule survive an
                // edit of date or time.
                data.StartDateTime = new DateTime(startDay.Year, startDay.Month, startDay.Day, startTime.Hour, startTime.Minute, data.StartDateTime.Second);

                var recurrenceSettings = data.ReccurrenceSettings;
                // The end date is written with whatever time part the date box holds. DataChanged
                // compares only the date part, so that time part never counts as a change.
                if (endCheckBox.Checked)
                    recurrenceSettings.EndDate = endDateBox.DateTime;
                else
                    recurrenceSettings.EndDate = new DateTime();

                // The run radio values 0 to 4 are cast straight to JobRecurrenceType. The same
                // values select the tabs Once, Day, Week, Month and Year by index.
                recurrenceSettings.RecurrenceType = (JobRecurrenceType)runRadioGroup.Value;
                // Once has no case here, so only start and end are written. Fields of the other
                // repeat kinds keep their earlier values.
                switch (recurrenceSettings.RecurrenceType)
                {
                    case JobRecurrenceType.EveryDay:
                        if ((int)dailyRadioGroup.Value == 1)
                            recurrenceSettings.DayType = JobDayType.Weekday;
                        else
                        {
                            // Any DayType other than Weekday is read back as the "every N days"
                            // form.
                            recurrenceSettings.DayType = JobDayType.DayOfWeek;
                            // The interval is written only in this branch. The weekday form leaves
                            // the stored DayNumber as it was.
                            recurrenceSettings.DayNumber = (int)dailyNumericBox.Value;
                        }
                        break;

                    case JobRecurrenceType.EveryWeek:
                        // Stored as is from the box, which limits it to 1 to 99.
                        recurrenceSettings.WeekNumber = (int)weeklyNumericBox.Value;
                        // Ticked days are OR-ed into one bitmask. Monday and Friday ticked gives
                        // Monday | Friday, and nothing ticked gives 0.
                        recurrenceSettings.WeekDaysPattern =
                            (weeklySundayCheckBox.Checked ? (int)JobWeekDaysPattern.Sunday : 0) |
                            (weeklyMondayCheckBox.Checked ? (int)JobWeekDaysPattern.Monday : 0) |
                            (weeklyTuesdayCheckBox.Checked ? (int)JobWeekDaysPattern.Tuesday : 0) |
                            (weeklyWednesdayCheckBox.Checked ? (int)JobWeekDaysPattern.Wednesday : 0) |
                            (weeklyThursdayCheckBox.Checked ? (int)JobWeekDaysPattern.Thursday : 0) |
                            (weeklyFridayCheckBox.Checked ? (int)JobWeekDaysPattern.Friday : 0) |
                            (weeklySaturdayCheckBox.Checked ? (int)JobWeekDaysPattern.Saturday : 0);
                        break;

                    case JobRecurrenceType.EveryMonth:
                        // Item 1 is the "The <count> <day>" form. The combo values are cast
                        // straight to the enums.
                        if ((int)monthlyRadioGroup.Value == 1)
                        {
                            // Storing -1 selects this form when the schedule is loaded again.
                            recurrenceSettings.DayNumber = -1;
                            recurrenceSettings.DayOccurence = (JobDayOccurence)monthlyCountComboBox.Value;
                            recurrenceSettings.DayType = (JobDayType)monthlyDayComboBox.Value;
                            recurrenceSettings.MonthNumber = (int)monthlyMonthNumericBox1.Value;
                        }
                        else
                        {
                            // DayNumber other than -1 selects this form. DayOccurence and DayType
                            // keep whatever they held before.
                            recurrenceSettings.DayNumber = (int)monthlyDayNumericBox.Value;
                            recurrenceSettings.MonthNumber = (int)monthlyMonthNumericBox.Value;
                        }
                        break;

                    case JobRecurrenceType.EveryYear:
                        // Yearly writes Month, the JobMonth value from the combo, instead of
                        // MonthNumber.
                        if ((int)yearRadioGroup.Value == 1)
                        {
                            recurrenceSettings.DayNumber = -1;
                            recurrenceSettings.DayOccurence = (JobDayOccurence)yearCountComboBox.Value;
                            recurrenceSettings.DayType = (JobDayType)yearDayComboBox.Value;
                            recurrenceSettings.Month = (JobMonth)yearMonthComboBox1.Value;
                        }
                        else
                        {
                            // The day form writes DayNumber and Month, and leaves DayOccurence and
                            // DayType as they were.
                            recurrenceSettings.DayNumber = (int)yearDayNumericBox.Value;
                            recurrenceSettings.Month = (JobMonth)yearMonthComboBox.Value;
                        }
                        break;
                }
                // The settings are assigned back, so the edits reach data whether or not the
                // getter returns a copy.
                data.ReccurrenceSettings = recurrenceSettings;
            }
            // Reached both when data is null and after a full write.
            return true;
        }

        private void OnRunRadioGroupValueChanged(object sender, EventArgs e)
        {
            // Unboxing throws if the radio group has no value. Every item carries an int, so any
            // selection works.
            int value = (int)runRadioGroup.Value;
            // The tab index comes from the radio value, so tab order must match the run item
            // values 0 to 4.
            timeOptionsTabControl.SelectedTab = timeOptionsTabControl.Tabs[value];
            // The same rule InitChildControls applies at start-up, applied again on every change
            // of repeat kind.
            endCheckBox.Enabled = (int)runRadioGroup.Value != (int)JobRecurrenceType.Once;
            // The date box is usable only when an end applies and is ticked.
            endDateBox.Enabled = endCheckBox.Enabled && endCheckBox.Checked;
        }

        /// <summary>
        /// Does not check the repeat kind. For Once the check box is disabled, so the user cannot
        /// tick it.
        /// </summary>
        private void OnEndCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            endDateBox.Enabled = endCheckBox.Checked;
        }

        /// <summary>
        /// Registered for all six numeric boxes.
        /// </summary>
        private void OnNumericBoxValidationError(object sender, ValidationErrorEventArgs e)
        {
            // Lets focus leave a numeric box that holds an invalid value, instead of holding the
            // user there.
            e.RetainFocus = false;
        }

        /// <summary>
        /// Public, so a caller can refresh the controls from the same schedule after it has changed
        /// elsewhere.
        /// </summary>
        public void UpdateControlValues()
        {
            if (data != null)
            {
                // If a stored value cannot be shown, the error is logged and reported to the user.
                // Controls set before the failure keep their new values.
                try
                {
                    // The box takes the full DateTime, but only the hour and minute are read from
                    // it later.
                    startTimeBox.Value = data.StartDateTime;
                    // The same value goes into the date box, and only its date part is read back.
                    startDateBox.DateTime = data.StartDateTime;

                    var recurrenceSettings = data.ReccurrenceSettings;

                    // Ticks != 0 here and Ticks > 0 in DataChanged agree, because DateTime ticks
                    // are never negative.
                    endCheckBox.Checked = recurrenceSettings.EndDate.Ticks != 0;
                    // With no end date, the date box shows the start date so it starts on a
                    // sensible value when ticked.
                    endDateBox.Value = endCheckBox.Checked ? recurrenceSettings.EndDate : startDateBox.Value;
                    // Once the handlers are wired, a change here raises ValueChanged, which
                    // selects the matching tab and updates the end controls.
                    runRadioGroup.Value = (int)recurrenceSettings.RecurrenceType;

                    // Once has no case, so pages for the other kinds keep whatever values they
                    // showed before.
                    switch (recurrenceSettings.RecurrenceType)
                    {
                        // With Weekday stored, item 1 is chosen and the numeric box keeps its old
                        // value. Otherwise, for example, DayNumber 3 gives item 0 and a box
                        // showing 3.
                        case JobRecurrenceType.EveryDay:
                            if (recurrenceSettings.DayType == JobDayType.Weekday)
                                dailyRadioGroup.Value = 1;
                            else
                            {
                                dailyRadioGroup.Value = 0;
                                dailyNumericBox.Value = recurrenceSettings.DayNumber;
                            }
                            break;

                        // Each check box gets its own bit. A pattern of Monday | Friday ticks
                        // those two and unticks the other five.
                        case JobRecurrenceType.EveryWeek:
                            weeklyNumericBox.Value = recurrenceSettings.WeekNumber;
                            weeklySundayCheckBox.Checked = ((recurrenceSettings.WeekDaysPattern & (int)JobWeekDaysPattern.Sunday) != 0);
                            weeklyMondayCheckBox.Checked = ((recurrenceSettings.WeekDaysPattern & (int)JobWeekDaysPattern.Monday) != 0);
                            weeklyTuesdayCheckBox.Checked = ((recurrenceSettings.WeekDaysPattern & (int)JobWeekDaysPattern.Tuesday) != 0);
                            weeklyWednesdayCheckBox.Checked = ((recurrenceSettings.WeekDaysPattern & (int)JobWeekDaysPattern.Wednesday) != 0);
                            weeklyThursdayCheckBox.Checked = ((recurrenceSettings.WeekDaysPattern & (int)JobWeekDaysPattern.Thursday) != 0);
                            weeklyFridayCheckBox.Checked = ((recurrenceSettings.WeekDaysPattern & (int)JobWeekDaysPattern.Friday) != 0);
                            weeklySaturdayCheckBox.Checked = ((recurrenceSettings.WeekDaysPattern & (int)JobWeekDaysPattern.Saturday) != 0);
                            break;

                        case JobRecurrenceType.EveryMonth:
                            // -1 selects radio item 1 and fills the count, day and month-interval
                            // controls. Any other value fills the day-of-month form.
                            if (recurrenceSettings.DayNumber == -1)
                            {
                                monthlyRadioGroup.Value = 1;

                                monthlyCountComboBox.Value = (int)recurrenceSettings.DayOccurence;
                                monthlyDayComboBox.Value = (int)recurrenceSettings.DayType;
                                monthlyMonthNumericBox1.Value = recurrenceSettings.MonthNumber;
                            }
                            else
                            {
                                monthlyRadioGroup.Value = 0;
                                monthlyDayNumericBox.Value = recurrenceSettings.DayNumber;
                                monthlyMonthNumericBox.Value = recurrenceSettings.MonthNumber;
                            }
                            break;

                        case JobRecurrenceType.EveryYear:
                            // As for monthly, except that Month goes into the month combo matching
                            // the chosen form.
                            if (recurrenceSettings.DayNumber == -1)
                            {
                                yearRadioGroup.Value = 1;

                                yearCountComboBox.Value = (int)recurrenceSettings.DayOccurence;
                                yearDayComboBox.Value = (int)recurrenceSettings.DayType;
                                yearMonthComboBox1.Value = (int)recurrenceSettings.Month;
                            }
                            else
                            {
                                yearRadioGroup.Value = 0;
                                yearDayNumericBox.Value = recurrenceSettings.DayNumber;
                                yearMonthComboBox.Value = (int)recurrenceSettings.Month;
                            }
                            break;
                    }
                }
                catch (Exception exc)
                {
                    // Only the exception message is logged. The user sees a translated notice
                    // instead.
                    Log.ErrorFormat("Incorrect recurrence settings. {0}", exc.Message);
                    MainForm.Instance().ShowExceptionNotification(Translator.GetString(GetType(), "IncorrectSettings"));
                }
            }
        }

        /// <summary>
        /// The only rule checked is that a weekly schedule needs at least one weekday ticked, since
        /// an empty bitmask would never run.
        /// </summary>
        private bool CurrentSettingsCorrect()
        {
            // The same cast UpdateData uses, read from the current selection rather than from
            // data.
            JobRecurrenceType recurrenceType = (JobRecurrenceType)runRadioGroup.Value;
            if (recurrenceType == JobRecurrenceType.EveryWeek &&
                !(weeklySundayCheckBox.Checked ||
                weeklyMondayCheckBox.Checked ||
                weeklyTuesdayCheckBox.Checked ||
                weeklyWednesdayCheckBox.Checked ||
                weeklyThursdayCheckBox.Checked ||
                weeklyFridayCheckBox.Checked ||
                weeklySaturdayCheckBox.Checked))
                return false;

            // Every other repeat kind and option combination is accepted.
            return true;
        }
    }
}
