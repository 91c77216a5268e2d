/*
 * A progress bar that, when GuiUtility.RuntimeMode is true, turns off themed drawing, switches to
 * flat mode and applies palette colours. The constructor runs InitializeComponent and then
 * CustomInitialization. CustomInitialization calls TuneControl, InitCustomFilters and ApplyStyle
 * in that order. All three are virtual, so a subclass can change any one step; InitCustomFilters
 * does nothing here.
 */
using Infragistics.Win.UltraWinProgressBar;
using Dravelin.Shared.Forms.Drawing;
using Dravelin.Shared.Forms.Helpers;
using System.ComponentModel;
using System.Windows.Forms;

namespace Dravelin.Shared.Forms {
	/// <summary>
	/// Class representing progress bar control in this Dravelin application style
	/// </summary>
	public class InvProgressBar: UltraProgressBar, IStyleSupport {

		#region Private fields

		/// <summary>
		/// Container for control's components
		/// </summary>
		private IContainer components;

		#endregion

		#region Constructors

		//------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------
		public InvProgressBar() {
			InitializeComponent();
			// CustomInitialization calls virtual methods. A subclass's overrides therefore run
			// before the subclass's own constructor body and cannot rely on fields it sets there.
			CustomInitialization();
		}

		#endregion

		#region Private methods

		//------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------
		private void CustomInitialization() {
			if (GuiUtility.RuntimeMode) {
				TuneControl();
				InitCustomFilters();
				ApplyStyle();
			}
		}

		#endregion

		#region Protected methods

		//------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------
		protected virtual void TuneControl() {
			// With themes off, the Appearance colours set in ApplyStyle are drawn instead of the
			// system theme.
			this.SupportThemes = false;
			this.FlatMode = true;
		}

		//------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------
		protected virtual void InitCustomFilters() {}

		#endregion

		#region Public methods

		//------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------
		public virtual void ApplyStyle() {
			Font = InvFont.Regular;

			this.Appearance.BackColor = InvColor.ControlBackground;
			this.Appearance.BorderColor = InvColor.ControlBorder;

			this.Appearance.ForeColor = InvColor.ControlText;

			// The fill colours are the inverse of the base colours: the filled part uses the text
			// colour as background and the control background as foreground, so text over it
			// contrasts.
			this.FillAppearance.BackColor = InvColor.ControlText;
			this.FillAppearance.ForeColor = InvColor.ControlBackground;
		}

		#endregion

		#region Dispose

		protected override void Dispose(bool disposing) {
			// components is created in InitializeComponent, so it is normally non-null here and
			// its contents are disposed along with the control.
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
