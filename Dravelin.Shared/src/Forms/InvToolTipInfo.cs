/*
 * Tooltip info whose shorter constructors each chain to the four-argument one. Missing arguments
 * default to the Info image, a null title and enabled set to true.
 */
using Infragistics.Win.UltraWinToolTip;
using Infragistics.Win;
using Dravelin.Shared.Forms.Helpers;

namespace Dravelin.Shared.Forms {
	public class InvToolTipInfo : UltraToolTipInfo {
		public InvToolTipInfo() {
		}

		public InvToolTipInfo(string toolTipText) : this(toolTipText, ToolTipImage.Info) {
		}

		public InvToolTipInfo(string toolTipText, ToolTipImage toolTipImage) : this(toolTipText, toolTipImage, null) {
		}

		public InvToolTipInfo(string toolTipText, ToolTipImage toolTipImage, string toolTipTitle) : this(toolTipText, toolTipImage, toolTipTitle, true) {
		}

		/// <summary>
		/// GuiTypeConverter turns the bool into the library's DefaultableBoolean before it reaches
		/// the base constructor.
		/// </summary>
		public InvToolTipInfo(string toolTipText, ToolTipImage toolTipImage, string toolTipTitle, bool enabled) : base(toolTipText, toolTipImage, toolTipTitle, GuiTypeConverter.GetDefaultableBoolean(enabled)) {
		}
	}
}
