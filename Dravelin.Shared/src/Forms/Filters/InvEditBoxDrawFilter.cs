/*
 * Replaces the library's painting of drop-down buttons and scroll buttons in the edit box with the
 * application's own button rendering. All other elements are left to
 * InvScrollableControlDrawFilter. Each handled element is resolved to an InvButtonState, and
 * InvButtonRenderer then draws its background and an arrow.
 */
using Infragistics.Win;
using System.Drawing;

namespace Dravelin.Shared.Forms.Filters {
	/// <summary>
	/// Draw filter for control InvEditBox
	/// </summary>
	class InvEditBoxDrawFilter: InvScrollableControlDrawFilter {

		#region Override methods

		//------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------
		public override DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams) {
			// Override drawing of drop down button and scroll buttons
			if (drawParams.Element is DropDownButtonUIElement || drawParams.Element is ScrollButtonUIElement) {
				// These elements are claimed in the before-draw phase. Returning true from
				// DrawElement then draws them in place of the library's painting rather than over
				// it.
				return DrawPhase.BeforeDrawElement;
			}

			return base.GetPhasesToFilter(ref drawParams);
		}

		//------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------
		public override bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams) {
			// Drop down button drawing
			if (drawParams.Element is DropDownButtonUIElement) {
				DropDownButtonUIElement element = (DropDownButtonUIElement)drawParams.Element;
				// The resolved state drives both the background and the arrow, so the two always
				// match.
				InvButtonState state = InvButtonStateResolver.Resolve(element);

				InvButtonRenderer.DrawBackground(drawParams.Graphics, element.Rect, state);
				InvButtonRenderer.DrawArrow(drawParams.Graphics, element.Rect, state);
				return true;
			}
			// Scroll button drawing
			else if (drawParams.Element is ScrollButtonUIElement) {
				ScrollButtonUIElement element = (ScrollButtonUIElement)drawParams.Element;
				InvButtonState state = InvButtonStateResolver.Resolve(element);

				InvButtonRenderer.DrawBackground(drawParams.Graphics, element.Rect, state);
				// Only the Left scroll button type gets a left arrow; every other type is drawn
				// with a right arrow.
				InvButtonRenderer.DrawArrow(drawParams.Graphics, element.Rect, state,
					(element.ScrollButtonType == ScrollButtonUIElement.ScrollBtnType.Left ?
					InvButtonArrowOrientation.Left : InvButtonArrowOrientation.Right),
					true);
				return true;
			}

			// Elements not matched here fall through to the scrollable-control base filter.
			return base.DrawElement(drawPhase, ref drawParams);
		}

		#endregion
	}
}
