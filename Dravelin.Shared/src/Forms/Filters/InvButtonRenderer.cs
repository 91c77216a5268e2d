using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Dravelin.Shared.Forms.Drawing;

namespace Dravelin.Shared.Forms.Filters
{
    /// <summary>
    /// Draws the parts of styled buttons: the background of a state, the highlight frame, the dots
    /// of an edit button and arrows.
    /// </summary>
    internal static class InvButtonRenderer
    {
        #region Rendering

        /// <summary>
        /// Vertical gradient of the state inside a one pixel border.
        /// </summary>
        public static void DrawBackground(Graphics graphics, Rectangle rect, InvButtonState state)
        {
            // Nothing to draw, and a zero-width gradient rectangle makes LinearGradientBrush
            // throw.
            if (rect.Width <= 0 || rect.Height <= 0)
                return;

            Color top, bottom, border;
            switch (state)
            {
                case InvButtonState.Hover:
                    top = Color.FromArgb(255, 244, 219);
                    bottom = Color.FromArgb(255, 214, 140);
                    border = Color.FromArgb(240, 170, 60);
                    break;
                case InvButtonState.Pressed:
                    top = Color.FromArgb(40, 110, 180);
                    bottom = InvColor.ControlText;
                    border = InvColor.ControlText;
                    break;
                case InvButtonState.Disabled:
                    top = InvColor.ControlBackgroundDisabled;
                    bottom = InvColor.ControlBackgroundDisabled;
                    border = InvColor.ControlBorderDisabled;
                    break;
                default:
                    top = InvColor.ControlBackground;
                    bottom = Color.FromArgb(214, 228, 250);
                    border = InvColor.ControlBorder;
                    break;
            }

            // The brush rectangle is one pixel taller than the fill, so the bottom row does not
            // wrap back to the top colour as the GDI+ gradient tiles.
            using (Brush brush = new LinearGradientBrush(new Rectangle(rect.X, rect.Y, rect.Width, rect.Height + 1), top, bottom, LinearGradientMode.Vertical))
                graphics.FillRectangle(brush, rect);
            // Width and height less one, because DrawRectangle with a one pixel pen covers width +
            // 1 pixels; this keeps the border inside rect.
            using (Pen pen = new Pen(border))
                graphics.DrawRectangle(pen, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
        }

        /// <summary>
        /// Two pixel frame inside the border: blue on the default button, orange under the mouse.
        /// </summary>
        public static void DrawHighlight(Graphics graphics, Rectangle rect, InvButtonHighlightType highlightType)
        {
            Color color = highlightType == InvButtonHighlightType.Hover ? Color.FromArgb(248, 179, 48) : InvColor.ControlBorder;
            // Inset by 2 on each side, so a 75 by 22 button gets a 71 by 18 path that stays inside
            // the one pixel border.
            using (Pen pen = new Pen(color, 2))
                graphics.DrawRectangle(pen, rect.X + 2, rect.Y + 2, rect.Width - 4, rect.Height - 4);
        }

        /// <summary>
        /// Three dots in the middle, as on a browse button.
        /// </summary>
        public static void DrawDots(Graphics graphics, Rectangle rect, InvButtonState state)
        {
            using (Brush brush = new SolidBrush(GetForeColor(state)))
            {
                int y = rect.Y + rect.Height / 2;
                // Dots start at x, x + 3 and x + 6 and are 2 wide, so they span from centre - 4 to
                // centre + 4.
                int x = rect.X + rect.Width / 2 - 4;
                for (int i = 0; i < 3; i++)
                    graphics.FillRectangle(brush, x + i * 3, y, 2, 2);
            }
        }

        /// <summary>
        /// Arrow pointing down, as on a drop down button.
        /// </summary>
        public static void DrawArrow(Graphics graphics, Rectangle rect, InvButtonState state)
        {
            DrawArrow(graphics, rect, state, InvButtonArrowOrientation.Down, false);
        }

        /// <summary>
        /// Filled triangle in the middle of the rectangle; a small one is half the size.
        /// </summary>
        public static void DrawArrow(Graphics graphics, Rectangle rect, InvButtonState state,
            InvButtonArrowOrientation orientation, bool small)
        {
            // Never below 2, so tiny rectangles still show a triangle. For 16 by 16 the size is 5,
            // or 4 when small.
            int size = Math.Max(2, Math.Min(rect.Width, rect.Height) / (small ? 4 : 3));
            Point c = new Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
            Point[] points;
            switch (orientation)
            {
                case InvButtonArrowOrientation.Left:
                    // Horizontal arrows are size wide and 2 * size tall, and vertical ones the
                    // other way round. Halving is integer, so size 5 spans -2 to +2.
                    points = new Point[] { new Point(c.X - size / 2, c.Y), new Point(c.X + size / 2, c.Y - size), new Point(c.X + size / 2, c.Y + size) };
                    break;
                case InvButtonArrowOrientation.Right:
                    points = new Point[] { new Point(c.X + size / 2, c.Y), new Point(c.X - size / 2, c.Y - size), new Point(c.X - size / 2, c.Y + size) };
                    break;
                case InvButtonArrowOrientation.Up:
                    points = new Point[] { new Point(c.X, c.Y - size / 2), new Point(c.X - size, c.Y + size / 2), new Point(c.X + size, c.Y + size / 2) };
                    break;
                // Down and any other orientation.
                default:
                    points = new Point[] { new Point(c.X, c.Y + size / 2), new Point(c.X - size, c.Y - size / 2), new Point(c.X + size, c.Y - size / 2) };
                    break;
            }

            using (Brush brush = new SolidBrush(GetForeColor(state)))
                graphics.FillPolygon(brush, points);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Hover falls through to the normal text colour; only Pressed and Disabled differ.
        /// </summary>
        private static Color GetForeColor(InvButtonState state)
        {
            switch (state)
            {
                case InvButtonState.Disabled:
                    return InvExtendedColor.ButtonTextDisabled;
                case InvButtonState.Pressed:
                    return InvExtendedColor.ButtonTextPressed;
                default:
                    return InvExtendedColor.ButtonText;
            }
        }

        #endregion
    }
}
