/*
 * A tab control that, at runtime, turns off themes, switches to flat mode, and applies the regular
 * font with the form background and control-text colours. The constructor runs
 * InitializeComponent, then CustomInitialization. CustomInitialization calls TuneControl and then
 * ApplyStyle, only when GuiUtility.RuntimeMode is true.
 */
using System.ComponentModel;
using Infragistics.Win.UltraWinTabControl;
using Dravelin.Shared.Forms.Drawing;
using Dravelin.Shared.Forms.Helpers;

namespace Dravelin.Shared.Forms {
	/// <summary>
	/// Class representing tab control in this Dravelin application style
	/// </summary>
	public class InvTabControl : UltraTabControl, IStyleSupport {

		#region Private fields

		/// <summary>
		/// Container for component's components
		/// </summary>
		private IContainer components;

		#endregion

		#region Constructors

		//------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------
		public InvTabControl() {
			InitializeComponent();
			// Styling runs after InitializeComponent, so it overrides any defaults set there.
			CustomInitialization();
		}

		#endregion

		#region Private methods

		//------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------
		private void CustomInitialization() {
			if (GuiUtility.RuntimeMode) {
				TuneControl();
				ApplyStyle();
			}
		}

		#endregion

		#region Protected methods

		//------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------
		protected virtual void TuneControl() {
			// Turning themes off lets the Appearance colours from ApplyStyle take effect.
			this.SupportThemes = false;
			this.FlatMode = true;
		}

		#endregion

		#region Public methods

		//------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------
		public virtual void ApplyStyle() {
			Font = InvFont.Regular;

			// The tab area uses the form background rather than the control background, so it
			// matches the surrounding form.
			this.Appearance.BackColor = InvColor.FormBackground;
			this.Appearance.ForeColor = InvColor.ControlText;
		}

		#endregion

		#region Dispose

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// This container is what Dispose releases.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
