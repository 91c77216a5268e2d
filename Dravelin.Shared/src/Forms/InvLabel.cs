/*
 * Styles a label only when GuiUtility.RuntimeMode is true. At runtime it keeps themes on, which
 * the group box turns off, and uses flat mode. It then applies the shared regular font and the
 * enabled and disabled text colours.
 */
using System.Drawing;
using Infragistics.Win;
using Infragistics.Win.Misc;
using System.ComponentModel;
using Dravelin.Shared.Forms.Helpers;
using Dravelin.Shared.Forms.Drawing;

namespace Dravelin.Shared.Forms {
	public class InvLabel : UltraLabel, IStyleSupport {
		private IContainer components;

		public InvLabel() {
			InitializeComponent();
			CustomInitialization();
		}

		private void CustomInitialization() {
			if (GuiUtility.RuntimeMode) {
				TuneControl();
				ApplyStyle();
			}
		}

		#region IStyleSupport Members

		protected virtual void TuneControl() {
			SupportThemes = true;
			FlatMode = true;
		}

		public virtual void ApplyStyle() {
			Font = InvFont.Regular;
			// A transparent back colour lets the parent's background show behind the text.
			BackColor = Color.Transparent;
			Appearance.ForeColor = InvColor.ControlText;
			Appearance.ForeColorDisabled = InvColor.ControlTextDisabled;
		}

		#endregion

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
		}
	}
}
