// Stand-in for the Infragistics WinForms controls (a UI library no registry serves), built on plain
// WinForms. This file: Infragistics.Win.UltraWinSchedule - calendar data (days, appointments), the
// calendar look, a month view on a MonthCalendar and a day view painted in time slots.

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinSchedule
{
    /// <summary>
    /// Only Sunday and Saturday are defined in this stub, unlike Infragistics, which has a member
    /// for each day of the week.
    /// </summary>
    public enum DayOfWeekEnum { Sunday = 0, Saturday = 6 }

    public enum DayOfWeekCaptionStyle { Default, SingleChar }

    public enum ResizeMode { Default, OnMove }

    public enum SelectType { Default, Single }

    public enum TimeSlotDescriptorLabelStyle { Default, Hour24 }

    /// <summary>Length of a day view time slot; the value is the number of minutes.</summary>
    public enum TimeSlotInterval { ThirtyMinutes = 30 }

    public class BeforeSelectedAppointmentsEventArgs : CancelEventArgs { }

    public class BeforeAppointmentResizedEventArgs : CancelEventArgs { }

    public delegate void BeforeSelectedAppointmentsChangeEventHandler(object sender, BeforeSelectedAppointmentsEventArgs e);
    public delegate void BeforeAppointmentResizedEventHandler(object sender, BeforeAppointmentResizedEventArgs e);

    public class Appointment
    {
        public Appointment(DateTime startDateTime, DateTime endDateTime)
        {
            this.StartDateTime = startDateTime;
            this.EndDateTime = endDateTime;
        }

        public DateTime StartDateTime { get; private set; }
        public DateTime EndDateTime { get; private set; }
        public string Subject { get; set; }
    }

    public class AppointmentsCollection : IEnumerable
    {
        private readonly List<Appointment> appointments = new List<Appointment>();

        internal event EventHandler Changed;

        public void Add(Appointment appointment)
        {
            this.appointments.Add(appointment);
            this.OnChanged();
        }

        public void Clear()
        {
            this.appointments.Clear();
            this.OnChanged();
        }

        public IEnumerator GetEnumerator() => this.appointments.GetEnumerator();

        private void OnChanged() => this.Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>A calendar day.</summary>
    public class CalendarDay
    {
        internal CalendarDay(DateTime date) => this.Date = date.Date;

        public DateTime Date { get; private set; }
    }

    public class DateRange
    {
        internal DateRange(DateTime first) => this.FirstDay = new CalendarDay(first);

        public CalendarDay FirstDay { get; private set; }
    }

    public class SelectedDateRangesCollection
    {
        private readonly List<DateRange> ranges = new List<DateRange>();

        public int Count { get { return this.ranges.Count; } }
        public DateRange this[int index] { get { return this.ranges[index]; } }

        internal void SetSingle(DateTime day)
        {
            this.ranges.Clear();
            this.ranges.Add(new DateRange(day));
        }
    }

    public class DataBindingsSettings
    {
        public Control BindingContextControl { get; set; }
    }

    /// <summary>
    /// Calendar data shared by the month and day views: the selected day and the appointments.
    /// </summary>
    public class UltraCalendarInfo : Component
    {
        public event BeforeSelectedAppointmentsChangeEventHandler BeforeSelectedAppointmentsChange;
        public event EventHandler AfterSelectedDateRangeChange;
        internal event EventHandler Changed;

        public UltraCalendarInfo(IContainer container)
        {
            if (container != null)
                container.Add(this);
            this.ActiveDay = new CalendarDay(DateTime.Today);
            this.Appointments.Changed += delegate { this.OnChanged(); };
        }

        public AppointmentsCollection Appointments { get; } = new AppointmentsCollection();
        public SelectedDateRangesCollection SelectedDateRanges { get; } = new SelectedDateRangesCollection();
        public CalendarDay ActiveDay { get; private set; }
        /// <summary>
        /// AllowAllDayEvents, AppointmentActionsEnabled, the three SelectType settings and the
        /// DataBindings settings below are only stored in this stub. No code here reads them, so
        /// they change neither selection nor data binding.
        /// </summary>
        public bool AllowAllDayEvents { get; set; }
        public bool AppointmentActionsEnabled { get; set; }
        public SelectType AlternateSelectTypeDay { get; set; }
        public SelectType SelectTypeActivity { get; set; }
        public SelectType SelectTypeDay { get; set; }
        public DataBindingsSettings DataBindingsForAppointments { get; } = new DataBindingsSettings();
        public DataBindingsSettings DataBindingsForNotes { get; } = new DataBindingsSettings();
        public DataBindingsSettings DataBindingsForOwners { get; } = new DataBindingsSettings();

        /// <summary>The day the views show: the selected day, else the active day.</summary>
        internal DateTime CurrentDay
        {
            get { return this.SelectedDateRanges.Count > 0 ? this.SelectedDateRanges[0].FirstDay.Date : this.ActiveDay.Date; }
        }

        /// <summary>Selects one day and makes it active, then raises AfterSelectedDateRangeChange.</summary>
        internal void SelectDay(DateTime day)
        {
            if (this.SelectedDateRanges.Count > 0 && this.CurrentDay == day.Date)
                return;
            this.SelectedDateRanges.SetSingle(day);
            this.ActiveDay = new CalendarDay(day);
            this.OnChanged();
            this.AfterSelectedDateRangeChange?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Asks whether an appointment may be selected.</summary>
        internal bool CanSelectAppointments()
        {
            BeforeSelectedAppointmentsEventArgs e = new BeforeSelectedAppointmentsEventArgs();
            this.BeforeSelectedAppointmentsChange?.Invoke(this, e);
            return !e.Cancel;
        }

        private void OnChanged() => this.Changed?.Invoke(this, EventArgs.Empty);
    }

    public class DayOfWeekLook
    {
        private Appearance appearance = new Appearance();

        public DayOfWeekLook(DayOfWeek dayOfWeek) => this.DayOfWeek = dayOfWeek;

        internal DayOfWeek DayOfWeek { get; private set; }
        public Appearance Appearance { get { return this.appearance; } set { this.appearance = value ?? new Appearance(); } }
        public Appearance HeaderAppearance { get; } = new Appearance();
    }

    public class DaysOfWeekLookCollection
    {
        private readonly Dictionary<DayOfWeek, DayOfWeekLook> looks = new Dictionary<DayOfWeek, DayOfWeekLook>();

        public void Add(DayOfWeekLook look) => this.looks[look.DayOfWeek] = look;

        internal DayOfWeekLook Find(DayOfWeek day)
        {
            DayOfWeekLook look;
            return this.looks.TryGetValue(day, out look) ? look : null;
        }

        public DayOfWeekLook this[DayOfWeekEnum day]
        {
            get
            {
                DayOfWeek dayOfWeek = (DayOfWeek)(int)day;
                DayOfWeekLook look;
                if (!this.looks.TryGetValue(dayOfWeek, out look))
                {
                    look = new DayOfWeekLook(dayOfWeek);
                    this.looks[dayOfWeek] = look;
                }
                return look;
            }
        }
    }

    /// <summary>Colours of the calendar parts, shared by the month and day views.</summary>
    public class UltraCalendarLook : Component
    {
        private Appearance monthHeaderAppearance;
        private Appearance dayAppearance;
        private Appearance dayHeaderAppearance;
        private Appearance dayOfWeekHeaderAppearance;

        internal event EventHandler Changed;

        public UltraCalendarLook()
        {
            this.TrailingDayAppearance = Appearance.Attach(null, null, this.OnChanged);
            this.monthHeaderAppearance = Appearance.Attach(null, null, this.OnChanged);
            this.dayAppearance = Appearance.Attach(null, null, this.OnChanged);
            this.dayHeaderAppearance = Appearance.Attach(null, null, this.OnChanged);
            this.dayOfWeekHeaderAppearance = Appearance.Attach(null, null, this.OnChanged);
            this.HolidayAppearance = new Appearance();
            this.MonthAppearance = new Appearance();
            this.TodayAppearance = new Appearance();
        }

        public Appearance MonthHeaderAppearance
        {
            get { return this.monthHeaderAppearance; }
            set
            {
                this.monthHeaderAppearance = Appearance.Attach(this.monthHeaderAppearance, value, this.OnChanged);
                this.OnChanged(this, EventArgs.Empty);
            }
        }

        public Appearance DayAppearance
        {
            get { return this.dayAppearance; }
            set
            {
                this.dayAppearance = Appearance.Attach(this.dayAppearance, value, this.OnChanged);
                this.OnChanged(this, EventArgs.Empty);
            }
        }

        public Appearance DayHeaderAppearance
        {
            get { return this.dayHeaderAppearance; }
            set
            {
                this.dayHeaderAppearance = Appearance.Attach(this.dayHeaderAppearance, value, this.OnChanged);
                this.OnChanged(this, EventArgs.Empty);
            }
        }

        public Appearance DayOfWeekHeaderAppearance
        {
            get { return this.dayOfWeekHeaderAppearance; }
            set
            {
                this.dayOfWeekHeaderAppearance = Appearance.Attach(this.dayOfWeekHeaderAppearance, value, this.OnChanged);
                this.OnChanged(this, EventArgs.Empty);
            }
        }

        public Appearance TrailingDayAppearance { get; }
        /// <summary>
        /// HolidayAppearance and MonthAppearance are never read by either view in this stub. No day
        /// is painted as a holiday.
        /// </summary>
        public Appearance HolidayAppearance { get; set; }
        public Appearance MonthAppearance { get; set; }
        public Appearance TodayAppearance { get; set; }
        public DaysOfWeekLookCollection DaysOfWeekLook { get; } = new DaysOfWeekLookCollection();

        private void OnChanged(object sender, EventArgs e) => this.Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// A painted month calendar tied to a calendar info: clicking a day selects it there (raising
    /// AfterSelectedDateRangeChange); the arrows in the header change the month. Colours come from
    /// the appearance and the calendar look; a day holding appointments is bold.
    /// </summary>
    public class UltraMonthViewMulti : Control, ISupportInitialize
    {
        private UltraCalendarInfo calendarInfo;
        private UltraCalendarLook calendarLook;
        private DateTime month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

        public UltraMonthViewMulti()
        {
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            this.BackColor = SystemColors.Window;
            this.Appearance = Appearance.Attach(null, null, this.OnLookChanged);
        }

        /// <summary>
        /// SupportThemes, FlatMode, AllowMonthSelection and AllowWeekSelection are only stored in
        /// this stub. Painting and clicks here never read them, so a click on the header or a week
        /// row never selects a month or a week.
        /// </summary>
        public bool SupportThemes { get; set; }
        public bool FlatMode { get; set; }
        public bool AllowMonthSelection { get; set; }
        public bool AllowWeekSelection { get; set; }
        public DayOfWeekCaptionStyle DayOfWeekCaptionStyle { get; set; }
        /// <summary>
        /// ResizeMode is stored but never read here.
        /// </summary>
        public ResizeMode ResizeMode { get; set; }
        public Appearance Appearance { get; }
        /// <summary>
        /// MonthPopupAppearance and ScrollButtonAppearance are never read by this stub's painting.
        /// The header arrows always use the month header colours.
        /// </summary>
        public Appearance MonthPopupAppearance { get; } = new Appearance();
        public Appearance ScrollButtonAppearance { get; set; }

        public UltraCalendarInfo CalendarInfo
        {
            get { return this.calendarInfo; }
            set
            {
                if (this.calendarInfo != null)
                    this.calendarInfo.Changed -= this.OnLookChanged;
                this.calendarInfo = value;
                if (value != null)
                {
                    value.Changed += this.OnLookChanged;
                    this.month = new DateTime(value.CurrentDay.Year, value.CurrentDay.Month, 1);
                }
                this.Invalidate();
            }
        }

        public UltraCalendarLook CalendarLook
        {
            get { return this.calendarLook; }
            set
            {
                if (this.calendarLook != null)
                    this.calendarLook.Changed -= this.OnLookChanged;
                this.calendarLook = value;
                if (value != null)
                    value.Changed += this.OnLookChanged;
                this.Invalidate();
            }
        }

        private int HeaderHeight { get { return this.Font.Height + 8; } }
        private int CaptionHeight { get { return this.Font.Height + 4; } }

        /// <summary>The first day shown: the start of the week that holds the first of the month.</summary>
        private DateTime FirstShownDay
        {
            get
            {
                DayOfWeek first = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
                int offset = ((int)this.month.DayOfWeek - (int)first + 7) % 7;
                return this.month.AddDays(-offset);
            }
        }

        public void BeginInit() { }

        public void EndInit() { }

        private Rectangle GetDayRectangle(int index)
        {
            int top = this.HeaderHeight + this.CaptionHeight;
            int width = Math.Max(this.ClientSize.Width / 7, 1);
            int height = Math.Max((this.ClientSize.Height - top) / 6, 1);
            return new Rectangle(index % 7 * width, top + index / 7 * height, width, height);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            UltraCalendarLook look = this.calendarLook ?? (this.calendarLook = new UltraCalendarLook());
            Rectangle header = new Rectangle(0, 0, this.ClientSize.Width, this.HeaderHeight);
            Appearance headerLook = look.MonthHeaderAppearance;
            using (Brush brush = new SolidBrush(headerLook.BackColor.IsEmpty ? SystemColors.ActiveCaption : headerLook.BackColor))
                g.FillRectangle(brush, header);
            Color headerFore = headerLook.ForeColor.IsEmpty ? SystemColors.ActiveCaptionText : headerLook.ForeColor;
            using (Font headerFont = new Font(this.Font, FontStyle.Bold))
            {
                TextRenderer.DrawText(g, this.month.ToString("MMMM yyyy"), headerFont, header, headerFore,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
            }
            TextRenderer.DrawText(g, "\u25C4", this.Font, new Rectangle(0, 0, 20, header.Height), headerFore, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            TextRenderer.DrawText(g, "\u25BA", this.Font, new Rectangle(header.Right - 20, 0, 20, header.Height), headerFore, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);

            DateTime first = this.FirstShownDay;
            Color captionFore = look.DayOfWeekHeaderAppearance.ForeColor.IsEmpty ? SystemColors.GrayText : look.DayOfWeekHeaderAppearance.ForeColor;
            for (int i = 0; i < 7; i++)
            {
                Rectangle cell = this.GetDayRectangle(i);
                Rectangle caption = new Rectangle(cell.X, this.HeaderHeight, cell.Width, this.CaptionHeight);
                string name = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedDayName(first.AddDays(i).DayOfWeek);
                if (this.DayOfWeekCaptionStyle == DayOfWeekCaptionStyle.SingleChar && name.Length > 0)
                    name = name.Substring(0, 1);
                TextRenderer.DrawText(g, name, this.Font, caption, captionFore, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
            int lineY = this.HeaderHeight + this.CaptionHeight - 1;
            g.DrawLine(SystemPens.ControlDark, 2, lineY, this.ClientSize.Width - 3, lineY);

            DateTime selected = this.calendarInfo != null ? this.calendarInfo.CurrentDay : DateTime.MinValue;
            for (int i = 0; i < 42; i++)
            {
                DateTime day = first.AddDays(i);
                Rectangle cell = this.GetDayRectangle(i);
                DayOfWeekLook dayLook = look.DaysOfWeekLook.Find(day.DayOfWeek);
                Color back = Color.Empty;
                Color fore = look.DayAppearance.ForeColor.IsEmpty ? this.ForeColor : look.DayAppearance.ForeColor;
                if (dayLook != null && !dayLook.Appearance.ForeColor.IsEmpty)
                    fore = dayLook.Appearance.ForeColor;
                if (dayLook != null && !dayLook.Appearance.BackColor.IsEmpty)
                    back = dayLook.Appearance.BackColor;
                if (day.Month != this.month.Month)
                    fore = look.TrailingDayAppearance.ForeColor.IsEmpty ? SystemColors.GrayText : look.TrailingDayAppearance.ForeColor;
                if (day == DateTime.Today)
                    back = look.TodayAppearance.BackColor.IsEmpty ? SystemColors.ControlLight : look.TodayAppearance.BackColor;
                if (day == selected)
                {
                    back = SystemColors.Highlight;
                    fore = SystemColors.HighlightText;
                }
                if (!back.IsEmpty)
                {
                    using (Brush brush = new SolidBrush(back))
                        g.FillRectangle(brush, Rectangle.Inflate(cell, -1, -1));
                }
                bool activity = false;
                if (this.calendarInfo != null)
                    foreach (Appointment appointment in this.calendarInfo.Appointments)
                        activity |= appointment.StartDateTime.Date == day;
                using (Font dayFont = new Font(this.Font, activity ? FontStyle.Bold : FontStyle.Regular))
                    TextRenderer.DrawText(g, day.Day.ToString(), dayFont, cell, fore, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
            Color border = this.Appearance.BorderColor.IsEmpty ? SystemColors.ControlDark : this.Appearance.BorderColor;
            using (Pen pen = new Pen(border))
                g.DrawRectangle(pen, 0, 0, this.ClientSize.Width - 1, this.ClientSize.Height - 1);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left)
                return;
            if (e.Y < this.HeaderHeight)
            {
                if (e.X < 20)
                    this.month = this.month.AddMonths(-1);
                else if (e.X >= this.ClientSize.Width - 20)
                    this.month = this.month.AddMonths(1);
                this.Invalidate();
                return;
            }
            for (int i = 0; i < 42; i++)
            {
                if (!this.GetDayRectangle(i).Contains(e.Location))
                    continue;
                DateTime day = this.FirstShownDay.AddDays(i);
                this.month = new DateTime(day.Year, day.Month, 1);
                if (this.calendarInfo != null)
                    this.calendarInfo.SelectDay(day);
                this.Invalidate();
                return;
            }
        }

        private void OnLookChanged(object sender, EventArgs e)
        {
            Appearance.ApplyBackColor(this, this.Appearance.BackColor);
            Appearance.ApplyForeColor(this, this.Appearance.ForeColor);
            this.Invalidate();
        }
    }

    public class TimeSlot
    {
        internal TimeSlot(DateTime startTime, DateTime endTime)
        {
            this.StartTime = startTime;
            this.EndTime = endTime;
        }

        public DateTime StartTime { get; private set; }
        public DateTime EndTime { get; private set; }
    }

    public class TimeSlotRange
    {
        internal event EventHandler Changed;

        public DateTime StartDateTime { get; private set; }
        public DateTime EndDateTime { get; private set; }

        public void SetRange(DateTime start, DateTime end)
        {
            this.StartDateTime = start;
            this.EndDateTime = end;
            this.Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// One day (the calendar info's selected day) in time slots, with its appointments. A click
    /// selects the slot under the pointer.
    /// </summary>
    public class UltraDayView : Control, ISupportInitialize
    {
        private const int DescriptorWidth = 48;
        /// <summary>
        /// The working hours are fixed here at 8 through 17, counted by the hour of each slot's
        /// start. They are not taken from the calendar info.
        /// </summary>
        private const int FirstWorkingHour = 8;
        private const int LastWorkingHour = 17;
        private readonly VScrollBar scrollBar = new VScrollBar();
        private UltraCalendarInfo calendarInfo;
        private TimeSlotInterval timeSlotInterval = TimeSlotInterval.ThirtyMinutes;
        private Appointment selectedAppointment;

        // Appointments here are not resized by the user, so this event is offered but not raised.
#pragma warning disable 67
        public event BeforeAppointmentResizedEventHandler BeforeAppointmentResized;
#pragma warning restore 67

        public UltraDayView()
        {
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.Selectable, true);
            this.BackColor = SystemColors.Window;
            this.scrollBar.Dock = DockStyle.Right;
            this.scrollBar.ValueChanged += delegate { this.Invalidate(); };
            this.Controls.Add(this.scrollBar);
            this.SelectedTimeSlotRange.Changed += delegate { this.Invalidate(); };
            this.AllDayEventAreaAppearance = new Appearance();
            this.NonWorkingHourTimeSlotAppearance = new Appearance();
            this.WorkingHourTimeSlotAppearance = new Appearance();
            this.SelectedTimeSlotAppearance = new Appearance();
            this.TimeSlotDescriptorAppearance = new Appearance();
        }

        public UltraCalendarInfo CalendarInfo
        {
            get { return this.calendarInfo; }
            set
            {
                if (this.calendarInfo != null)
                    this.calendarInfo.Changed -= this.OnCalendarChanged;
                this.calendarInfo = value;
                if (value != null)
                    value.Changed += this.OnCalendarChanged;
                this.Invalidate();
            }
        }

        /// <summary>
        /// CalendarLook is not subscribed to in the day view, unlike the month view. Changing the
        /// look does not repaint this control until something else invalidates it. Only its
        /// DayHeaderAppearance is read.
        /// </summary>
        public UltraCalendarLook CalendarLook { get; set; }
        /// <summary>
        /// AutoAppointmentDialog is only stored in this stub. No appointment dialog is ever opened.
        /// </summary>
        public bool AutoAppointmentDialog { get; set; }
        /// <summary>
        /// AllDayEventAreaAppearance is never read. This stub draws no all-day event area, so
        /// all-day appointments appear only in the slot where they start.
        /// </summary>
        public Appearance AllDayEventAreaAppearance { get; set; }
        public Appearance NonWorkingHourTimeSlotAppearance { get; set; }
        public Appearance WorkingHourTimeSlotAppearance { get; set; }
        public Appearance SelectedTimeSlotAppearance { get; set; }
        public Appearance TimeSlotDescriptorAppearance { get; set; }
        public TimeSlotDescriptorLabelStyle TimeSlotDescriptorLabelStyle { get; set; }

        public TimeSlotInterval TimeSlotInterval
        {
            get { return this.timeSlotInterval; }
            set { this.timeSlotInterval = value; this.UpdateScrollBar(); this.Invalidate(); }
        }

        /// <summary>The selected slots; StartDateTime is DateTime's default until a slot is picked.</summary>
        public TimeSlotRange SelectedTimeSlotRange { get; } = new TimeSlotRange();
        private DateTime Day { get { return this.calendarInfo != null ? this.calendarInfo.CurrentDay : DateTime.Today; } }
        private int SlotMinutes { get { return Math.Max(1, (int)this.timeSlotInterval); } }
        private int SlotCount { get { return 24 * 60 / this.SlotMinutes; } }
        private int SlotHeight { get { return this.Font.Height + 6; } }
        private int HeaderHeight { get { return this.Font.Height + 8; } }

        public void BeginInit() { }

        public void EndInit() { }

        /// <summary>The time slot under the point, or null outside the slot area.</summary>
        public TimeSlot GetTimeSlotFromPoint(Point point)
        {
            if (point.X < DescriptorWidth || point.X >= this.scrollBar.Left || point.Y < this.HeaderHeight)
                return null;
            int index = (point.Y - this.HeaderHeight + this.scrollBar.Value) / this.SlotHeight;
            if (index < 0 || index >= this.SlotCount)
                return null;
            DateTime start = this.Day.AddMinutes(index * this.SlotMinutes);
            return new TimeSlot(start, start.AddMinutes(this.SlotMinutes));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            int width = this.scrollBar.Left;
            int header = this.HeaderHeight;
            int slotHeight = this.SlotHeight;
            DateTime day = this.Day;

            g.SetClip(new Rectangle(0, header, width, this.ClientSize.Height - header));
            for (int i = 0; i < this.SlotCount; i++)
            {
                int y = header + i * slotHeight - this.scrollBar.Value;
                if (y + slotHeight < header || y > this.ClientSize.Height)
                    continue;
                DateTime start = day.AddMinutes(i * this.SlotMinutes);
                bool working = start.Hour >= FirstWorkingHour && start.Hour <= LastWorkingHour;
                bool selected = start >= this.SelectedTimeSlotRange.StartDateTime && start < this.SelectedTimeSlotRange.EndDateTime;
                Appearance slot = selected ? this.SelectedTimeSlotAppearance : (working ? this.WorkingHourTimeSlotAppearance : this.NonWorkingHourTimeSlotAppearance);
                Color back = !slot.BackColor.IsEmpty ? slot.BackColor : (selected ? SystemColors.Highlight : working ? SystemColors.Window : Color.FromArgb(255, 244, 188));
                using (Brush brush = new SolidBrush(back))
                    g.FillRectangle(brush, DescriptorWidth, y, width - DescriptorWidth, slotHeight);
                g.DrawLine(start.Minute == 0 ? Pens.Silver : Pens.Gainsboro, DescriptorWidth, y, width, y);

                this.FillArea(g, this.TimeSlotDescriptorAppearance, new Rectangle(0, y, DescriptorWidth, slotHeight), SystemColors.Control);
                if (start.Minute == 0)
                {
                    Color fore = this.TimeSlotDescriptorAppearance.ForeColor.IsEmpty ? SystemColors.ControlText : this.TimeSlotDescriptorAppearance.ForeColor;
                    string label = this.TimeSlotDescriptorLabelStyle == TimeSlotDescriptorLabelStyle.Hour24 ? start.ToString("HH:mm") : start.ToString("h tt");
                    TextRenderer.DrawText(g, label, this.Font, new Rectangle(0, y, DescriptorWidth - 4, slotHeight), fore,
                        TextFormatFlags.Right | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
                    g.DrawLine(Pens.Gray, 4, y, DescriptorWidth - 4, y);
                }
            }
            foreach (KeyValuePair<Appointment, Rectangle> pair in this.GetAppointmentRectangles())
            {
                Rectangle rect = pair.Value;
                g.FillRectangle(pair.Key == this.selectedAppointment ? Brushes.LightYellow : Brushes.White, rect);
                g.FillRectangle(Brushes.SteelBlue, rect.X, rect.Y, 5, rect.Height);
                g.DrawRectangle(Pens.Black, rect);
                TextRenderer.DrawText(g, pair.Key.Subject, this.Font, Rectangle.FromLTRB(rect.X + 8, rect.Y, rect.Right, rect.Bottom),
                    Color.Black, TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
            }
            g.ResetClip();

            Rectangle headerRect = new Rectangle(0, 0, width, header);
            Appearance dayHeader = this.CalendarLook != null ? this.CalendarLook.DayHeaderAppearance : new Appearance();
            this.FillArea(g, dayHeader, headerRect, SystemColors.Control);
            Color headerFore = dayHeader.ForeColor.IsEmpty ? SystemColors.ControlText : dayHeader.ForeColor;
            Font headerFont = dayHeader.FontData.Resolve(this.Font);
            TextRenderer.DrawText(g, day.ToLongDateString(), headerFont, headerRect, headerFore,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
            if (headerFont != this.Font)
                headerFont.Dispose();
            g.DrawRectangle(Pens.Gray, 0, 0, width - 1, this.ClientSize.Height - 1);
        }

        /// <summary>
        /// Fills an area with the appearance's colour (or vertical gradient), else the default.
        /// </summary>
        private void FillArea(Graphics g, Appearance appearance, Rectangle rect, Color defaultColor)
        {
            Color back = appearance.BackColor.IsEmpty ? defaultColor : appearance.BackColor;
            if (appearance.BackGradientStyle == GradientStyle.Vertical && !appearance.BackColor2.IsEmpty && rect.Height > 0)
            {
                using (Brush brush = new LinearGradientBrush(rect, back, appearance.BackColor2, LinearGradientMode.Vertical))
                    g.FillRectangle(brush, rect);
            }
            else
            {
                using (Brush brush = new SolidBrush(back))
                    g.FillRectangle(brush, rect);
            }
        }

        /// <summary>
        /// Where the shown day's appointments are drawn; appointments starting in the same slot
        /// share its width.
        /// </summary>
        private List<KeyValuePair<Appointment, Rectangle>> GetAppointmentRectangles()
        {
            List<KeyValuePair<Appointment, Rectangle>> result = new List<KeyValuePair<Appointment, Rectangle>>();
            if (this.calendarInfo == null)
                return result;
            DateTime day = this.Day;
            Dictionary<int, List<Appointment>> bySlot = new Dictionary<int, List<Appointment>>();
            foreach (Appointment appointment in this.calendarInfo.Appointments)
            {
                if (appointment.StartDateTime.Date != day)
                    continue;
                int slot = (int)(appointment.StartDateTime - day).TotalMinutes / this.SlotMinutes;
                if (!bySlot.ContainsKey(slot))
                    bySlot[slot] = new List<Appointment>();
                bySlot[slot].Add(appointment);
            }
            int left = DescriptorWidth + 4;
            int areaWidth = this.scrollBar.Left - left - 4;
            foreach (KeyValuePair<int, List<Appointment>> pair in bySlot)
            {
                List<Appointment> appointments = pair.Value;
                int width = Math.Max(areaWidth / appointments.Count, 10);
                for (int i = 0; i < appointments.Count; i++)
                {
                    double minutes = Math.Max((appointments[i].EndDateTime - appointments[i].StartDateTime).TotalMinutes, this.SlotMinutes);
                    int height = (int)Math.Ceiling(minutes / this.SlotMinutes) * this.SlotHeight;
                    int y = this.HeaderHeight + pair.Key * this.SlotHeight - this.scrollBar.Value;
                    result.Add(new KeyValuePair<Appointment, Rectangle>(appointments[i], new Rectangle(left + i * width, y + 1, width - 2, height - 2)));
                }
            }
            return result;
        }

        private void UpdateScrollBar()
        {
            int content = this.SlotCount * this.SlotHeight;
            int visible = Math.Max(this.ClientSize.Height - this.HeaderHeight, 1);
            this.scrollBar.Minimum = 0;
            this.scrollBar.Maximum = Math.Max(content - 1, 0);
            this.scrollBar.LargeChange = visible;
            this.scrollBar.SmallChange = this.SlotHeight;
            this.scrollBar.Enabled = content > visible;
            int max = Math.Max(content - visible, 0);
            if (this.scrollBar.Value > max)
                this.scrollBar.Value = max;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            this.UpdateScrollBar();
            // Start at the first working hour.
            int start = FirstWorkingHour * 60 / this.SlotMinutes * this.SlotHeight;
            this.scrollBar.Value = Math.Min(start, Math.Max(this.scrollBar.Maximum - this.scrollBar.LargeChange + 1, 0));
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            this.UpdateScrollBar();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            int max = Math.Max(this.scrollBar.Maximum - this.scrollBar.LargeChange + 1, 0);
            int value = this.scrollBar.Value - e.Delta / 120 * 3 * this.SlotHeight;
            this.scrollBar.Value = Math.Max(0, Math.Min(max, value));
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            this.Focus();
            if (e.Button == MouseButtons.Left)
            {
                foreach (KeyValuePair<Appointment, Rectangle> pair in this.GetAppointmentRectangles())
                {
                    if (pair.Value.Contains(e.Location))
                    {
                        if (this.calendarInfo.CanSelectAppointments())
                        {
                            this.selectedAppointment = pair.Key;
                            this.Invalidate();
                        }
                        base.OnMouseDown(e);
                        return;
                    }
                }
                TimeSlot slot = this.GetTimeSlotFromPoint(e.Location);
                if (slot != null)
                    this.SelectedTimeSlotRange.SetRange(slot.StartTime, slot.EndTime);
            }
            base.OnMouseDown(e);
        }

        private void OnCalendarChanged(object sender, EventArgs e)
        {
            this.selectedAppointment = null;
            this.Invalidate();
        }
    }
}
