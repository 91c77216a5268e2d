/*
 * Draws a flat check box into a rectangle in layers: a one-pixel border, a diagonal gradient ring
 * on hover, a solid background, then a filled square for the indeterminate state or a six-point
 * check polygon for the checked state. The short overload picks border and mark colours from
 * InvExtendedColor, depending on whether the state is Disabled. It then passes them to the full
 * overload, which other callers use to supply their own colours.
 */
using System;
using System.Windows.Forms;
using Infragistics.Win;
using System.Drawing;
using System.Drawing.Drawing2D;
using Dravelin.Shared.Forms.Drawing;
using System.Drawing.Imaging;

namespace Dravelin.Shared.Forms.Filters {
	/// <summary>
	/// Rendering check box
	/// </summary>
	internal static class InvCheckBoxRenderer {
		#region Constants

		/// <summary>
		/// Width of border
		/// </summary>
		private static readonly int BorderWidth = 1;

		/// <summary>
		/// Width of highlight border
		/// </summary>
		private static readonly int HighlightWidth = 2;

		/// <summary>
		/// Indeterminate offset
		/// </summary>
		private static readonly Size IndeterminateOffset = new Size(4, 4);

		/// <summary>
		/// Check offset
		/// </summary>
		private static readonly Size CheckOffset = new Size(3, 3);

		#endregion

		#region Rendering

		//------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------
		public static void DrawCheckBox(Graphics graphics, Rectangle rect, CheckState checkState,
				InvButtonState state, Color borderColor, Color foreColor) {
			// Border
			using (Pen borderPen = new Pen(borderColor, BorderWidth)) {
				// Width and height are cut by one because DrawRectangle with a one-pixel pen
				// paints one pixel past the right and bottom edges. For a 13x13 rect, the outline
				// then covers pixels 0 to 12.
				graphics.DrawRectangle(borderPen,
					new Rectangle(rect.Left, rect.Top, rect.Width - 1, rect.Height - 1));
			}

			// The inset starts at minus the border width so later fills stay inside the outline,
			// since Rectangle.Inflate shrinks the rect for negative values.
			int offset = -BorderWidth;

			// Highlight
			if (state == InvButtonState.Hover) {
				Rectangle r = Rectangle.Inflate(rect, offset, offset);

				using (Brush brush = new LinearGradientBrush(r,
					InvExtendedColor.CheckBoxHighlightHoverGradientBegin,
					InvExtendedColor.CheckBoxHighlightHoverGradientEnd,
					LinearGradientMode.ForwardDiagonal)) {
					graphics.FillRectangle(brush, r);
				}

				// The hover gradient fills the area inside the border, and the background is then
				// inset two more pixels, leaving a two-pixel gradient ring. For a 13x13 rect the
				// background becomes 13 - 2*3 = 7 pixels square instead of 11.
				offset -= HighlightWidth;
			}

			// Background
			Rectangle r2 = Rectangle.Inflate(rect, offset, offset);
			// Every state except Disabled, Hover included, gets the normal control background.
			using (Brush backgroundBrush = new SolidBrush(state != InvButtonState.Disabled ?
				InvColor.ControlBackground : InvColor.ControlBackgroundDisabled)) {
				graphics.FillRectangle(backgroundBrush, r2);
			}

			// Check/indeterminate
			if (checkState != CheckState.Unchecked) {
				using (Brush checkBrush = new SolidBrush(foreColor)) {
					switch (checkState) {
						case CheckState.Indeterminate:
							Point p = rect.Location + IndeterminateOffset;
							// The indeterminate square is inset four pixels per side from the
							// outer rect, not from the background, so a 13x13 box gives a 5x5
							// square at offset (4,4).
							Size s = rect.Size - (IndeterminateOffset + IndeterminateOffset);
							graphics.FillRectangle(checkBrush, new Rectangle(p, s));
							break;
						case CheckState.Checked:
							#region Draw check

							Point p2 = rect.Location + CheckOffset;
							Size s2 = rect.Size - (CheckOffset + CheckOffset);

							// The stroke thickness is a third of the inner height, rounded up. For
							// a 13x13 box the inner size is 7x7, so the thickness is ceil(7/3) =
							// 3.
							int thickness = (int)Math.Ceiling(s2.Height / 3.0);

							// Traced for a 13x13 rect at (0,0), with p2 = (3,3), s2 = 7x7 and
							// thickness 3: t1 = (10,1), t2 = (10,4), t3 = (5,10), t4 = (3,7), t5 =
							// (3,4), t6 = (5,7). t1 sits two pixels above the inner area, so the
							// tip of the check reaches over it.
							Point t1 = new Point(p2.X + s2.Width, p2.Y - 2);
							Point t2 = new Point(t1.X, t1.Y + thickness);
							Point t3 = new Point(t2.X - (s2.Height - thickness) - 1, p2.Y + s2.Height);
							Point t4 = new Point(p2.X, t3.Y - (t3.X - p2.X) - 1);
							Point t5 = new Point(t4.X, t4.Y - thickness);
							Point t6 = new Point(t3.X, t3.Y - thickness);

							// The polygon runs down the outer edge from the right tip to the
							// bottom vertex, up to the left tip, then back along the inner edge
							// through the corner t6.
							graphics.FillPolygon(checkBrush, new Point[] { t1, t2, t3, t4, t5, t6 });

							#endregion
							break;
					}
				}
			}
		}

		//------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------
		public static void DrawCheckBox(Graphics graphics, Rectangle rect, CheckState checkState,
				InvButtonState state) {
			// Border color and check color
			Color borderColor = state != InvButtonState.Disabled ? InvExtendedColor.CheckBoxBorder :
				InvExtendedColor.CheckBoxBorderDisabled;
			// Only the Disabled state switches the border and the mark to their disabled colours.
			Color foreColor = (state != InvButtonState.Disabled ? InvExtendedColor.CheckBoxCheck :
				InvExtendedColor.CheckBoxCheckDisabled);

			// Delegating keeps the hover ring and background logic the same for both overloads.
			DrawCheckBox(graphics, rect, checkState, state, borderColor, foreColor);
		}
		#endregion
	}
}
