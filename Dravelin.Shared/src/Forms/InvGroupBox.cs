/*
 * Styles a group box only when GuiUtility.RuntimeMode is true, so the designer keeps the base
 * defaults. At runtime it switches off themes, turns on flat mode, then applies the shared font
 * and colours from InvFont and InvColor. The content border colour follows Enabled through
 * UpdateEnabledAppearance.
 */
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using System.ComponentModel;
using Dravelin.Shared.Forms.Helpers;
using Dravelin.Shared.Forms.Drawing;

namespace Dravelin.Shared.Forms {
	public class InvGroupBox : UltraGroupBox, IStyleSupport {
		private IContainer components;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
		}

		public InvGroupBox() {
			InitializeComponent();
			CustomInitialization();
		}

		private void CustomInitialization() {
			// TuneControl runs before ApplyStyle, so the flat, unthemed mode is already in place
			// when the colours are set.
			if (GuiUtility.RuntimeMode) {
				TuneControl();
				ApplyStyle();
			}
		}

		#region IStyleSupport Members
		protected virtual void TuneControl() {
			SupportThemes = false;
			FlatMode = true;
		}

		public virtual void ApplyStyle() {
			this.Font = InvFont.Regular;
			UpdateEnabledAppearance();
			Appearance.BackColor = InvColor.FormBackground;
			HeaderAppearance.ForeColor = InvColor.ControlText;
			HeaderAppearance.ForeColorDisabled = InvColor.ControlTextDisabled;
		}
		#endregion

		/// <summary>
		/// In this class it is called only from ApplyStyle, so the border reflects Enabled as it
		/// was when styling ran.
		/// </summary>
		protected virtual void UpdateEnabledAppearance() {
			ContentAreaAppearance.BorderColor = Enabled ? InvColor.ControlBorder : InvColor.ControlBorderDisabled;
		}
	}
}
