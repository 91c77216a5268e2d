using Infragistics.Win;

namespace Dravelin.Shared.Forms.Filters
{
    /// <summary>
    /// Draw filter of controls with scroll bars: draws the scroll buttons as styled buttons.
    /// </summary>
    internal class InvScrollableControlDrawFilter : InvDrawFilter
    {
        public override DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams)
        {
            // Only scroll buttons are taken over, before the element draws; every other element
            // goes through the base filter.
            if (drawParams.Element is ScrollButtonUIElement)
                return DrawPhase.BeforeDrawElement;

            return base.GetPhasesToFilter(ref drawParams);
        }

        public override bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams)
        {
            ScrollButtonUIElement element = drawParams.Element as ScrollButtonUIElement;
            if (element != null)
            {
                InvButtonState state = InvButtonStateResolver.Resolve(element);
                InvButtonRenderer.DrawBackground(drawParams.Graphics, element.Rect, state);
                // Any button type other than Left gets a right arrow.
                InvButtonRenderer.DrawArrow(drawParams.Graphics, element.Rect, state,
                    element.ScrollButtonType == ScrollButtonUIElement.ScrollBtnType.Left ? InvButtonArrowOrientation.Left : InvButtonArrowOrientation.Right,
                    true);
                // True tells the Infragistics draw filter the element is drawn, so the default
                // scroll button painting is skipped.
                return true;
            }

            return base.DrawElement(drawPhase, ref drawParams);
        }
    }
}
