using Infragistics.Win;

namespace Dravelin.Shared.Forms.Filters
{
    /// <summary>
    /// Finds the state to draw a button part in from its element and its control.
    /// </summary>
    internal static class InvButtonStateResolver
    {
        /// <summary>
        /// Disabled when the control is disabled, else Pressed while the mouse is down on it,
        /// else Hover while the mouse is over it, else Normal.
        /// </summary>
        public static InvButtonState Resolve(UIElement element)
        {
            UltraButtonUIElement button = element as UltraButtonUIElement;
            if (button != null && !button.Enabled)
                return InvButtonState.Disabled;
            if (element.Control != null && !element.Control.Enabled)
                return InvButtonState.Disabled;
            if (button != null && button.IsMouseDown)
                return InvButtonState.Pressed;

            if (element.Control != null && element.Control.IsHandleCreated)
            {
                System.Drawing.Point mouse = element.Control.PointToClient(System.Windows.Forms.Control.MousePosition);
                if (element.Rect.Contains(mouse))
                {
                    return System.Windows.Forms.Control.MouseButtons == System.Windows.Forms.MouseButtons.Left ?
                        InvButtonState.Pressed : InvButtonState.Hover;
                }
            }

            return InvButtonState.Normal;
        }
    }
}
