/*
 * Takes over the painting of check boxes, column sort indicators, edit buttons and drop-down
 * buttons in an Infragistics grid, and leaves everything else to InvScrollableControlDrawFilter.
 * All four element types are claimed in the before-draw phase, and DrawElement returns true for
 * each, so the library's default look is replaced. Check boxes are drawn by InvCheckBoxRenderer,
 * with header colours inside a column header and default colours inside a cell. Sort indicators
 * are ImageLoader images centred in the element. Edit and drop-down buttons first repaint the cell
 * background from a tiled image, then draw their button background and glyph through
 * InvButtonRenderer.
 */
using Infragistics.Win;
using System.Drawing;
using System.Drawing.Imaging;
using Infragistics.Win.UltraWinGrid;
using Dravelin.Shared.Forms.Helpers;

namespace Dravelin.Shared.Forms.Filters {
	/// <summary>
	/// Draw filter for table
	/// </summary>
	internal class InvGridDrawFilter: InvScrollableControlDrawFilter {

		#region Static fields

		/// <summary>
		/// Image attributes for tiling
		/// </summary>
		private static readonly ImageAttributes imageAttributes;
		
		#endregion

		#region Static constructor

		//------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------
		static InvGridDrawFilter() {
			// One ImageAttributes object is shared by all instances. It is built once in the
			// static constructor and used only by DrawCellBackground.
			imageAttributes = new ImageAttributes();
			// Tile wrap mode makes GDI+ repeat the image wherever drawing samples beyond its
			// edges, as when the background image is fitted into a button rect.
			imageAttributes.SetWrapMode(System.Drawing.Drawing2D.WrapMode.Tile);
		}

		#endregion

		#region Override methods

		//------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------
		public override DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams) {
			// Override drawing of check boxes, sort indicators and edit buttons
			if (drawParams.Element is CheckBoxUIElement || drawParams.Element is SortIndicatorUIElement ||
					drawParams.Element is EditButtonUIElement || drawParams.Element is DropDownButtonUIElement) {
				// Claiming the before-draw phase lets DrawElement suppress the default painting of
				// these four element types by returning true.
				return DrawPhase.BeforeDrawElement;
			}

			return base.GetPhasesToFilter(ref drawParams);
		}

		//------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------
		public override bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams) {
			// Check box drawing
			if (drawParams.Element is CheckBoxUIElement) {
				CheckBoxUIElement element = (CheckBoxUIElement)drawParams.Element;
				// The box is drawn into the rect of the indicator child rather than the whole
				// check box element.
				CheckIndicatorUIElement indicatorElement = (CheckIndicatorUIElement)element.GetDescendant(typeof(CheckIndicatorUIElement));

				// The ancestor search starts at the parent. A check box inside a column header
				// gets the header border colour and check colour.
				HeaderUIElement headerElement = element.Parent.GetAncestor(typeof(HeaderUIElement)) as HeaderUIElement;
				if (headerElement != null) {
					InvCheckBoxRenderer.DrawCheckBox(drawParams.Graphics, indicatorElement.Rect, element.CheckState,
						InvButtonStateResolver.Resolve(element),
						Drawing.InvExtendedColor.TableHeaderBorder,
						Drawing.InvExtendedColor.TableHeaderCheckBoxCheck);
				} else {
					CellUIElement cellElement = element.Parent.GetAncestor(typeof(CellUIElement)) as CellUIElement;
					if (cellElement != null) {
						// In a cell, the short overload picks colours by state. A check box in
						// neither a header nor a cell is not drawn, yet true is still returned
						// below, so nothing is painted for it.
						InvCheckBoxRenderer.DrawCheckBox(drawParams.Graphics, indicatorElement.Rect, element.CheckState,
							InvButtonStateResolver.Resolve(element));
					}
				}

				return true;
			}
			// Sort indicator drawing
			else if (drawParams.Element is SortIndicatorUIElement) {
				// Get sort indicator for the respective column
				UltraGridColumn column = (UltraGridColumn)drawParams.Element.GetContext(typeof(UltraGridColumn));
				// Any SortIndicator value other than Ascending selects the image for false.
				Image image = ImageLoader.GetTableSortIndicator(column.SortIndicator == SortIndicator.Ascending);

				DrawSortIndicator(image, drawParams);
				return true;
			}
			// Edit button drawing
			else if (drawParams.Element is EditButtonUIElement) {
				// The cell background is repainted first so that the button is drawn over the
				// table background image.
				DrawCellBackground(drawParams);

				InvButtonState state = InvButtonStateResolver.Resolve(drawParams.Element);

				InvButtonRenderer.DrawBackground(drawParams.Graphics, drawParams.Element.Rect, state);
				// Edit buttons get dots, while drop-down buttons below get an arrow over the same
				// kind of background.
				InvButtonRenderer.DrawDots(drawParams.Graphics, drawParams.Element.Rect, state);
				return true;
			}
			// Drop down button drawing
			else if (drawParams.Element is DropDownButtonUIElement) {
				DrawCellBackground(drawParams);

				DropDownButtonUIElement element = (DropDownButtonUIElement)drawParams.Element;
				InvButtonState state = InvButtonStateResolver.Resolve(element);

				InvButtonRenderer.DrawBackground(drawParams.Graphics, element.Rect, state);
				InvButtonRenderer.DrawArrow(drawParams.Graphics, element.Rect, state);
				return true;
			}

			return base.DrawElement(drawPhase, ref drawParams);
		}

		//------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------
		private void DrawSortIndicator(Image image, UIElementDrawParams drawParams) {
			// Center it
			Rectangle r = drawParams.Element.Rect;
			// Centring uses integer division. A 20x16 rect with a 9x5 image puts the image at left
			// + 5, top + 5. An image larger than the rect gets a negative offset and overhangs on
			// both sides.
			Rectangle r2 = new Rectangle(r.Left + (r.Width - image.Width) / 2, r.Top + (r.Height - image.Height) / 2,
				image.Width, image.Height);

			// Do the drawing
			drawParams.DrawImage(image, r2, false, null);
		}

		//------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------
		private void DrawCellBackground(UIElementDrawParams drawParams) {
			// The table background image is drawn over the whole element rect, using the shared
			// tile attributes.
			drawParams.DrawImage(ImageLoader.GetTableBackground(false), drawParams.Element.Rect,
				false, imageAttributes);
		}

		#endregion
	}
}
