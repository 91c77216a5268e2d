using System.ComponentModel;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using Infragistics.Win;
using Dravelin.Shared.Forms.Drawing;
using Dravelin.Shared.Forms.Helpers;
using Dravelin.Shared.Forms.Filters;
using Dravelin.Shared.Forms.Design;

namespace Dravelin.Shared.Forms
{
	/// <summary>
	/// Summary description for InvTree.
	/// </summary>
	[Designer(typeof(InvTreeDesigner))]
	public class InvTree : UltraTree, IStyleSupport 
	{
		#region Fields

		private System.ComponentModel.IContainer components = null;
		#endregion Fields

		#region Constructors

		/// <summary>
		/// Constructor with calling initialization methods.
		/// </summary>
		public InvTree() : base()
		{
			// Components must exist before CustomInitialization runs.
			this.InitializeComponent();
			this.CustomInitialization();
		}

		/// <summary>
		/// Overrided to perform declared preferences.
		/// </summary>
		private void CustomInitialization()
		{
			// Order is tuning, then the draw filter, then style; all three run only at run time,
			// and derived overrides run before the derived constructor body.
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
			} 
			// The base is always disposed, whether or not disposing is true.
			base.Dispose( disposing );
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

		/// <summary>
		/// Implamentation method for basic tuning.
		/// </summary>
		protected virtual void InitCustomFilters()
		{
			// Replaces any draw filter set earlier, so a derived class adding its own must
			// override this method.
			this.DrawFilter = new InvTreeDrawFilter();
		}
		#endregion Virtual Methods

		#region IStyleSupport

		/// <summary>
		/// Implamentation method for output style applying.
		/// </summary>
		public virtual void ApplyStyle()
		{
			this.Font = InvFont.Regular;

			this.Appearance.BackColor = InvColor.ControlBackground;

			this.Appearance.BorderColor = InvColor.ControlBorder;

			this.Appearance.ForeColor = InvColor.ControlText;

			this.NodeConnectorColor = InvColor.ControlBorder;

			this.ExpansionIndicatorColor = InvColor.ControlText;
		}
		#endregion IStyleSupport

		#region Event Handlers Overriders
		/// <summary>
		/// Every mouse move repaints the whole surface, not just the area under the cursor.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			// Invalidate entire control surface to draw expansion and selection on this control area.
			this.Invalidate();

			base.OnMouseMove(e);
		}

        /// <summary>
        /// Delta is scaled by the system wheel setting; with 3 lines per notch, one notch of 120
        /// becomes 360.
        /// </summary>
        protected override void OnMouseWheel(System.Windows.Forms.MouseEventArgs e)
        {
            // Overrided to aplly scroll wheel optimal scrolling step
            base.OnMouseWheel(new MouseEventArgs(e.Button, e.Clicks, e.X, e.Y, SystemInformation.MouseWheelScrollLines * e.Delta));
        }
        #endregion Event Handlers Overriders
	}
}
