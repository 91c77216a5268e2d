/*
 * Paints a highlight over Infragistics standard buttons after the library has drawn them, and
 * leaves all other elements to the base InvDrawFilter. GetPhasesToFilter claims only the
 * after-draw phase of button elements. DrawElement then draws a hover or default-button highlight
 * through InvButtonRenderer when the button is enabled and not pressed.
 */
using Infragistics.Win;
using Infragistics.Win.Misc;
using System.Drawing;

namespace Dravelin.Shared.Forms.Filters {
	/// <summary>
	/// Draw filter for standard buttons
	/// </summary>
	internal class InvButtonDrawFilter: InvDrawFilter {

		#region Override methods

		//------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------
		public override DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams) {
			// Override drawing method for standard button
			if (drawParams.Element is UltraButtonUIElement) {
				// Only the after-draw phase is claimed, so the library's own button painting still
				// runs and the highlight is laid on top of it.
				return DrawPhase.AfterDrawElement;
			}

			return base.GetPhasesToFilter(ref drawParams);
		}

		//------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------
		public override bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams) {
			// Standard button - after element draw phase 
			if (drawParams.Element is UltraButtonUIElement) {
				UltraButtonUIElement element = (UltraButtonUIElement)drawParams.Element;
				// A soft cast: a button hosted by a control other than InvButton gives null, so it
				// can get the hover highlight but never the default one.
				InvButton button = drawParams.Element.Control as InvButton;

				if (element.Enabled && !element.IsMouseDown) {
					// Hover wins over default: an enabled default InvButton under the mouse gets
					// the Hover type.
					if ((button != null && button.IsDefault) || element.IsMouseOver) {
						InvButtonRenderer.DrawHighlight(drawParams.Graphics, drawParams.Element.Rect,
							element.IsMouseOver ? InvButtonHighlightType.Hover : InvButtonHighlightType.Default);
					}
				}
				// True is returned for every button element, even one that got no highlight, so
				// the base filter never handles buttons.
				return true;
			}

			return base.DrawElement(drawPhase, ref drawParams);
		}

		#endregion
	}
}
