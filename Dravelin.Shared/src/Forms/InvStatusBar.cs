/*
 * A status bar built on UltraStatusBar that styles itself when it is created. The constructor runs
 * the designer setup and then CustomInitialization, which tunes the control and then applies the
 * shared font, text colour and background image.
 */
using Infragistics.Win.UltraWinStatusBar;
using Dravelin.Shared.Forms;
using Dravelin.Shared.Forms.Helpers;
using Dravelin.Shared.Forms.Drawing;

namespace Dravelin.Shared.Forms
{
	public class InvStatusBar: UltraStatusBar, IStyleSupport
	{
		private System.ComponentModel.IContainer components;

		#region Constructors

		public InvStatusBar()
		{
			// Required for Windows.Forms Class Composition Designer support
			InitializeComponent();

			CustomInitialization();
		}

		private void CustomInitialization()
		{
			// Both steps are skipped when GuiUtility.RuntimeMode is false, so the control then
			// keeps its UltraStatusBar defaults.
			if (GuiUtility.RuntimeMode)
			{
				TuneControl();
				ApplyStyle();
			}
		}

		#endregion

		#region Tunings

		/// <summary>
		/// Virtual, so a subclass can change this; the constructor calls it before ApplyStyle.
		/// </summary>
		protected virtual void TuneControl()
		{
			SupportThemes = false;
			FlatMode = true;
		}

		#endregion

		#region IStyleSupport members

		public virtual void ApplyStyle()
		{
			Font = InvFont.Regular;
			Appearance.ForeColor = InvColor.ControlText;
			Appearance.ImageBackground = ImageLoader.GetSatusBarBackground();
		}

		#endregion

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.ResumeLayout(false);
		}

		#endregion

		#region Disposing

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion
	}
}
