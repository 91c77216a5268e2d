using System;
using System.ComponentModel;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinEditors;
using Dravelin.Shared.Forms.Drawing;
using Dravelin.Shared.Forms.Filters;
using Dravelin.Shared.Forms.Helpers;

namespace Dravelin.Shared.Forms
{
	/// <summary>
	/// Summary description for InvComboBox.
	/// </summary>
	public class InvComboBox : UltraComboEditor, IStyleSupport, IActiveControl
	{
		#region Fields

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Backing state for Active; both fields are passed by reference so GuiUtility can update
		/// them together.
		/// </summary>
		private bool active = true;

		private bool enabled = true;
		#endregion Fields

		#region Constructors

		/// <summary>
		/// Constructor with calling initialization methods.
		/// </summary>
		public InvComboBox() : base()
		{
			this.InitializeComponent();
			this.CustomInitialization();
		}

		/// <summary>
		/// Overrided to perform declared preferences.
		/// </summary>
		private void CustomInitialization()
		{
			// Tuning, the draw filter and style are applied only at run time, and in that order.
			if (GuiUtility.RuntimeMode)
			{
				// Preferences tuning.
				this.TuneControl();
				// Custom editbox draw and measure filters.
				this.InitCustomFilters();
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
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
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

            // Changing button style to get item list as SAP.
            this.ButtonStyle = (Infragistics.Win.UIElementButtonStyle)9;

            // DropDown lets the user type text as well as pick from the list.
            this.DropDownStyle = Infragistics.Win.DropDownStyle.DropDown;
		}

		/// <summary>
		/// Implamentation method for basic tuning.
		/// </summary>
		protected virtual void InitCustomFilters()
		{
			// Replaces any draw filter set earlier, so a derived class adding its own must
			// override this method.
			this.DrawFilter = new InvEditBoxDrawFilter();
		}
		#endregion Virtual Methods

		#region IStyleSupport

		/// <summary>
		/// Implamentation method for output style applying.
		/// </summary>
		public virtual void ApplyStyle()
		{
			this.Font = InvFont.Regular;

			// The border is the only colour that depends on Enabled; the other colours have
			// separate disabled variants below.
			this.UpdateEnabledAppearance();

			this.Appearance.BackColor = InvColor.ControlBackground;

			this.Appearance.BackColorDisabled = InvColor.ControlBackgroundDisabled;

			this.Appearance.ForeColor = InvColor.ControlText;

			this.Appearance.ForeColorDisabled = InvColor.ControlTextDisabled;

			this.ItemAppearance.BackColor = InvColor.ControlBackground;

			this.ItemAppearance.BorderColor = InvColor.ControlBorder;

			this.ItemAppearance.ForeColor = InvColor.ControlText;
		}
		#endregion IStyleSupport

		#region IActiveControl

		/// <summary>
		/// Determines whether control's active.
		/// </summary>
		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool Active
		{
			set
			{
				// The setter keeps no state of its own; GuiUtility decides how active and enabled
				// change together.
				GuiUtility.SetControlActiveState(this, value, ref active, ref enabled);
			}

			get
			{
				return this.active;
			}
		}
		#endregion IActiveControl

		#region Virtual Methods
		/// <summary>
		/// Implamntation method for applyInfing enable and disable style.
		/// </summary>
		protected virtual void UpdateEnabledAppearance()
		{
			// Called both from ApplyStyle and on every Enabled change, so the border always
			// follows the current state.
			this.Appearance.BorderColor = this.Enabled ? InvColor.ControlBorder : InvColor.ControlBorderDisabled;
		}
		#endregion Virtual Methods

		#region Event Handlers Overriders
		protected override void OnEnabledChanged(EventArgs e)
		{
			// The border is not updated in design mode, so the designer shows the style set in
			// ApplyStyle.
			if (!this.DesignMode)
			{
				this.UpdateEnabledAppearance();
			}

			// The border is updated before the base raises EnabledChanged, so handlers already see
			// the new colour.
			base.OnEnabledChanged (e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			// Invalidate entire control surface to draw mouse closeup on this control area.
			this.Invalidate();

			base.OnMouseMove(e);
		}
		#endregion Event Handlers Overriders
    }
}
