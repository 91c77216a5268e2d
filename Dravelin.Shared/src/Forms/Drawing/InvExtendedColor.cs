using System.Drawing;

namespace Dravelin.Shared.Forms.Drawing
{
    /// <summary>
    /// Colours of buttons, check boxes, calendars and tables, beside the basic palette of InvColor.
    /// </summary>
    public static class InvExtendedColor
    {
        #region Buttons

        public static Color ButtonText
        {
            // Same value as TableHeaderCheckBoxCheck; the two stay alike only if both are changed
            // together.
            get { return Color.FromArgb(0, 81, 150); }
        }

        public static Color ButtonTextDisabled
        {
            get { return Color.FromArgb(128, 128, 128); }
        }

        public static Color ButtonTextPressed
        {
            // White, because InvButtonRenderer draws the pressed state as a dark blue gradient and
            // uses this colour for its dots and arrows.
            get { return Color.FromArgb(255, 255, 255); }
        }

        #endregion

        #region Calendar

        /// <summary>
        /// Saturdays and Sundays.
        /// </summary>
        public static Color CalendarTextHoliday
        {
            get { return Color.FromArgb(200, 30, 30); }
        }

        #endregion

        #region Check boxes

        public static Color CheckBoxBorder
        {
            get { return Color.FromArgb(28, 81, 128); }
        }

        public static Color CheckBoxBorderDisabled
        {
            get { return Color.FromArgb(197, 197, 197); }
        }

        public static Color CheckBoxCheck
        {
            get { return Color.FromArgb(33, 161, 33); }
        }

        public static Color CheckBoxCheckDisabled
        {
            get { return Color.FromArgb(175, 175, 175); }
        }

        public static Color CheckBoxHighlightHoverGradientBegin
        {
            get { return Color.FromArgb(255, 240, 207); }
        }

        public static Color CheckBoxHighlightHoverGradientEnd
        {
            // The same orange is written out literally in InvButtonRenderer.DrawHighlight for the
            // hover frame.
            get { return Color.FromArgb(248, 179, 48); }
        }

        #endregion

        #region Tables

        public static Color TableHeaderBorder
        {
            get { return Color.FromArgb(155, 185, 240); }
        }

        public static Color TableHeaderCheckBoxCheck
        {
            get { return Color.FromArgb(0, 81, 150); }
        }

        #endregion
    }
}
