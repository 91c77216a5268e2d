/*
 * An option set with a transparent background and palette text colours, drawn through
 * InvRadioGroupDrawFilter, with an extra Active flag. InitializeComponent always sets the vertical
 * item spacing. TuneControl, InitCustomFilters and ApplyStyle then run in that order, only when
 * GuiUtility.RuntimeMode is true. Active has its own backing field beside a stored enabled value,
 * and the setter passes both by reference to GuiUtility.SetControlActiveState.
 */
using System.ComponentModel;
using Infragistics.Win;
using Infragistics.Win.UltraWinEditors;
using Dravelin.Shared.Forms.Drawing;
using Dravelin.Shared.Forms.Filters;
using Dravelin.Shared.Forms.Helpers;

namespace Dravelin.Shared.Forms {
	/// <summary>
	/// Class representing radio group box control in this Dravelin application style
	/// </summary>
	public class InvRadioGroup : UltraOptionSet, IStyleSupport, IActiveControl {
		#region Private fields

		/// <summary>
		/// Container for components
		/// </summary>
		private IContainer components;

		/// <summary>
		/// Value determining whether the control is active
		/// </summary>
		private bool active = true;

		/// <summary>
		/// Value determining whether the control is enabled
		/// </summary>
		private bool enabled = true;

		#endregion

		#region Dispose

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// This runs unconditionally, so the vertical spacing of 4 also applies when RuntimeMode is
		/// false.
		/// </summary>
		private void InitializeComponent() {
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// InvRadioGroup
			// 
			this.ItemSpacingVertical = 4;
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region Constructors

		//------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------
		public InvRadioGroup() {
			// InitializeComponent must run first, since ApplyStyle and the filter setup expect the
			// control to be initialised.
			InitializeComponent();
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
			this.SupportThemes = false;
			this.FlatMode = true;
			// With no border and a transparent background, the options sit directly on the
			// parent's surface.
			this.BorderStyle = UIElementBorderStyle.None;
		}

		//------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------
		protected virtual void InitCustomFilters() {
			// Each instance gets its own filter object; a subclass override can replace it or skip
			// it.
			this.DrawFilter = new InvRadioGroupDrawFilter();
		}

		#endregion

		#region Public methods

		//------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------
		public virtual void ApplyStyle() {
			Font = InvFont.Regular;

			// The control background, the appearance background and the disabled background are
			// all transparent, so the parent shows through in both enabled and disabled states.
			this.BackColor = System.Drawing.Color.Transparent;
			this.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.Appearance.BackColorDisabled = System.Drawing.Color.Transparent;

			this.Appearance.ForeColor = InvColor.ControlText;
			// Disabled options switch to the palette's disabled text colour.
			this.Appearance.ForeColorDisabled = InvColor.ControlTextDisabled;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets a value whether the control is active
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public virtual bool Active {
			// Only the stored flag is returned. It starts as true.
			get { return active;  }
			// Both fields go by reference, so SetControlActiveState can update the active flag and
			// the remembered enabled value in one call.
			set { GuiUtility.SetControlActiveState(this, value, ref active, ref enabled); }
		}
		#endregion
	}
}
