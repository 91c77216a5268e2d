/*
 * A calendar look component that, at runtime, sets its appearance colours from the shared palette.
 * Month and day headers use the border colour with control-text foreground, trailing days use the
 * disabled text colour, and Saturday and Sunday use the extended holiday colour. Both constructors
 * run InitializeComponent and then CustomInitialization, which skips styling when
 * GuiUtility.RuntimeMode is false. ApplyStyle is public and virtual, so it can be re-run or
 * extended.
 */
using System.Windows.Forms;
using Infragistics.Win.UltraWinSchedule;
using Dravelin.Shared.Forms.Helpers;
using Dravelin.Shared.Forms.Drawing;
using System.ComponentModel;

namespace Dravelin.Shared.Forms {
	/// <summary>
	/// Class representing calendar look component in this Dravelin application style
	/// </summary>
	public class InvCalendarLook : UltraCalendarLook, IStyleSupport {
		#region Private fields

		/// <summary>
		/// Container for component's components
		/// </summary>
		private IContainer components;

		#endregion

		#region Dipose

		/// <summary>
		/// InitializeComponent here is empty and never assigns components, so the null check is
		/// what lets Dispose run through to the base.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent() {
		}
		#endregion

		#region Constructors
		//------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------
		public InvCalendarLook() {
			InitializeComponent();
			CustomInitialization();
		}

		/// <summary>
		/// The container constructor adds this component to the container first, so the container
		/// disposes it; a null container throws at that call.
		/// </summary>
		public InvCalendarLook(IContainer container) {
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			container.Add(this);

			InitializeComponent();
			CustomInitialization();
		}

		#endregion

		#region Private methods

		//------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------
		private void CustomInitialization() {
			if (GuiUtility.RuntimeMode) {
				ApplyStyle();
			}
		}

		#endregion

		#region Public methods

		//------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------
		public virtual void ApplyStyle() {
			// Month header
			MonthHeaderAppearance.BackColor = InvColor.ControlBorder;
			// The month header's background and border share one colour, so the border does not
			// stand out from the header.
			MonthHeaderAppearance.BorderColor = InvColor.ControlBorder;
			MonthHeaderAppearance.ForeColor = InvColor.ControlText;

			// Day
			DayAppearance.ForeColor = InvColor.ControlText;

			// Day header
			DayHeaderAppearance.BackColor = InvColor.ControlBorder;
			// Day headers get the same border-colour background as the month header.
			DayHeaderAppearance.ForeColor = InvColor.ControlText;

			// Day of week header
			DayOfWeekHeaderAppearance.BorderColor = InvColor.ControlBorder;

			// Trailing day
			TrailingDayAppearance.ForeColor = InvColor.ControlTextDisabled;

			// Saturday
			DaysOfWeekLook[DayOfWeekEnum.Saturday].Appearance.ForeColor = InvExtendedColor.CalendarTextHoliday;
			// The per-weekday look overrides the general DayAppearance and
			// DayOfWeekHeaderAppearance colours for Saturday, both for the days and for their
			// header.
			DaysOfWeekLook[DayOfWeekEnum.Saturday].HeaderAppearance.ForeColor = InvExtendedColor.CalendarTextHoliday;

			// Sunday
			DaysOfWeekLook[DayOfWeekEnum.Sunday].Appearance.ForeColor = InvExtendedColor.CalendarTextHoliday;
			// Sunday gets the same holiday colour; the other weekdays keep the general day
			// colours.
			DaysOfWeekLook[DayOfWeekEnum.Sunday].HeaderAppearance.ForeColor = InvExtendedColor.CalendarTextHoliday;
		}

		#endregion
	}
}
