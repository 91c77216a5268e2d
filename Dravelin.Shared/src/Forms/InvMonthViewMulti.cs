using System.Windows.Forms;
using Infragistics.Win.UltraWinSchedule;
using Dravelin.Shared.Forms.Helpers;
using Dravelin.Shared.Forms.Drawing;

namespace Dravelin.Shared.Forms
{
	/// <summary>
	/// Simpe wrapper for UltraMonthViewMulti class
	/// </summary>
	public class InvMonthViewMulti : UltraMonthViewMulti, IStyleSupport
	{
		#region Fields

		/// <summary>
		/// Created in InitializeComponent and disposed only on an explicit Dispose.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		#endregion Fields

		#region Constructors

		/// <summary>
		/// Constructor with calling initialization methods.
		/// </summary>
		public InvMonthViewMulti() : base()
		{
			this.InitializeComponent();
			// Virtual TuneControl and ApplyStyle run from this constructor, so derived overrides
			// execute before the derived constructor body.
			this.CustomInitialization();
		}

		/// <summary>
		/// Overrided to perform declared preferences.
		/// </summary>
		private void CustomInitialization()
		{
			// Tuning and style are applied only at run time; otherwise the control keeps the base
			// defaults.
			if (GuiUtility.RuntimeMode)
			{
				// Preferences tuning.
				this.TuneControl();
				// Apply custom style
				this.ApplyStyle();
			}
		}
		#endregion Constructors

		#region Destructor

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if(this.components != null)
				{
					this.components.Dispose();
				}
			} base.Dispose( disposing );
		}
		#endregion Destructor

		#region Private Methods

		/// <summary>
		/// Component initialization.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion Private Methods

		#region Virtual Methods

		/// <summary>
		/// Implamentation method for basic tuning.
		/// </summary>
		protected virtual void TuneControl()
		{
			this.SupportThemes = false;

			this.FlatMode = true;
		}
		#endregion Virtual Methods

		#region IStyleSupport

		/// <summary>
		/// Implamentation method for output style applying.
		/// </summary>
		public virtual void ApplyStyle()
		{
			this.Font = InvFont.Regular;

			this.Appearance.BackColor= InvColor.ControlBackground;

			this.Appearance.BorderColor = InvColor.ControlBorder;

			this.Appearance.ForeColor = InvColor.ControlText;

			// The month popup takes its font through its appearance FontData rather than a Font
			// property.
			GuiTypeConverter.GetFontData(this.MonthPopupAppearance.FontData, InvFont.Regular);

			this.MonthPopupAppearance.BackColor = InvColor.ControlBackground;

			this.MonthPopupAppearance.BorderColor = InvColor.ControlBorder;

			this.MonthPopupAppearance.ForeColor = InvColor.ControlText;
		}
		#endregion IStyleSupport
	}
}
