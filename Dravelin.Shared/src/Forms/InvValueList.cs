/*
 * A value list whose Appearance gets the regular font and the palette's control background, border
 * and text colours at runtime. There is no InitializeComponent. The constructor goes straight to
 * CustomInitialization, which calls ApplyStyle only when GuiUtility.RuntimeMode is true.
 */
using Infragistics.Win;
using Dravelin.Shared.Forms.Helpers;
using Dravelin.Shared.Forms.Drawing;

namespace Dravelin.Shared.Forms {
	/// <summary>
	/// Class representing value list component in this Dravelin application style
	/// </summary>
	public class InvValueList : ValueList, IStyleSupport {

		#region Constructors

		//------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------
		public InvValueList() {
			// Styling is the only construction step.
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
			// Fonty
			GuiTypeConverter.GetFontData(Appearance.FontData, InvFont.Regular);

			// Pozadi, barvy a rohy
			Appearance.BackColor = InvColor.ControlBackground;
			// Appearance stores FontData rather than a Font, so the font is copied in earlier
			// through GuiTypeConverter.GetFontData. Colours, by contrast, are assigned directly.
			Appearance.BorderColor = InvColor.ControlBorder;

			// Barva textu
			Appearance.ForeColor = InvColor.ControlText;
		}

		#endregion
	}
}
