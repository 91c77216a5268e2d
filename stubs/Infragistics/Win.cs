// Stand-in for the Infragistics WinForms controls (a UI library no registry serves), built on plain
// WinForms. This file: Infragistics.Win - appearances, value lists, shared enums and the draw-filter
// element types.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Infragistics.Win
{
    public enum DefaultableBoolean { Default, True, False }

    public enum UIElementButtonStyle { Default, FlatBorderless, OfficeXPToolbarButton }

    public enum UIElementBorderStyle { Default, None, InsetSoft }

    public enum DropDownStyle { Default, DropDown }

    public enum HAlign { Default, Center }

    public enum VAlign { Default, Middle }

    public enum Alpha { Default, Opaque, Transparent, UseAlphaLevel }

    public enum GradientStyle { Default, Vertical }

    public enum ImageBackgroundStyle { Default, Centered }

    public enum ButtonDisplayStyle { Default, Always }

    public enum ToolTipDisplayStyle { Default, Standard }

    public enum ToolTipImage { Default, Info }

    [Flags]
    public enum DrawPhase { None = 0, BeforeDrawElement = 1, AfterDrawElement = 2 }

    /// <summary>
    /// Colours, images and font settings of a control part. Owners listen to Changed and apply the
    /// values to the WinForms control that shows them.
    /// </summary>
    public class Appearance
    {
        private Color backColor = Color.Empty;
        private Color backColorDisabled = Color.Empty;
        private Color foreColor = Color.Empty;
        private Color foreColorDisabled = Color.Empty;
        private Color borderColor = Color.Empty;
        private object image;
        private Image imageBackground;
        private VAlign textVAlign;

        internal event EventHandler Changed;

        public Appearance()
        {
            this.FontData = new FontData();
            this.FontData.Changed += delegate { this.OnChanged(); };
        }

        public Color BackColor { get { return this.backColor; } set { this.backColor = value; this.OnChanged(); } }
        public Color BackColor2 { get; set; }

        public Color BackColorDisabled
        {
            get { return this.backColorDisabled; }
            set { this.backColorDisabled = value; this.OnChanged(); }
        }

        public Color ForeColor { get { return this.foreColor; } set { this.foreColor = value; this.OnChanged(); } }

        public Color ForeColorDisabled
        {
            get { return this.foreColorDisabled; }
            set { this.foreColorDisabled = value; this.OnChanged(); }
        }

        public Color BorderColor { get { return this.borderColor; } set { this.borderColor = value; this.OnChanged(); } }
        public Color BorderColor3DBase { get; set; }
        public Alpha BackColorAlpha { get; set; }
        public Alpha BorderAlpha { get; set; }
        public Alpha ImageAlpha { get; set; }
        public GradientStyle BackGradientStyle { get; set; }

        /// <summary>The image shown on the element (an Image or Bitmap).</summary>
        public object Image { get { return this.image; } set { this.image = value; this.OnChanged(); } }
        public Image ImageBackground { get { return this.imageBackground; } set { this.imageBackground = value; this.OnChanged(); } }
        public ImageBackgroundStyle ImageBackgroundStyle { get; set; }
        public HAlign ImageHAlign { get; set; }
        public VAlign ImageVAlign { get; set; }
        public VAlign TextVAlign { get { return this.textVAlign; } set { this.textVAlign = value; this.OnChanged(); } }
        public FontData FontData { get; }

        private void OnChanged() => this.Changed?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Sets a colour on a control when it is given, ignoring colours the control refuses
        /// (for example a transparent back colour on a tree).
        /// </summary>
        internal static void ApplyBackColor(Control control, Color color)
        {
            if (color.IsEmpty)
                return;
            try
            {
                control.BackColor = color;
            }
            catch (ArgumentException)
            {
            }
        }

        internal static void ApplyForeColor(Control control, Color color)
        {
            if (!color.IsEmpty)
                control.ForeColor = color;
        }

        /// <summary>
        /// Gives a new appearance whose changes call the handler, replacing an old one; when an
        /// old one is replaced, the handler is called once the caller has stored the result.
        /// </summary>
        internal static Appearance Attach(Appearance old, Appearance value, EventHandler handler)
        {
            if (old != null)
                old.Changed -= handler;
            if (value == null)
                value = new Appearance();
            value.Changed += handler;
            return value;
        }
    }

    /// <summary>Font settings of an appearance.</summary>
    public class FontData
    {
        private DefaultableBoolean bold;

        internal event EventHandler Changed;

        public DefaultableBoolean Bold
        {
            get { return this.bold; }
            set
            {
                this.bold = value;
                this.Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        public string BoldAsString
        {
            get { return this.bold == DefaultableBoolean.True ? "True" : "False"; }
            set { this.Bold = string.Equals(value, "True", StringComparison.OrdinalIgnoreCase) ? DefaultableBoolean.True : DefaultableBoolean.False; }
        }

        /// <summary>The font to show: bold or regular when set, otherwise the given font unchanged.</summary>
        internal Font Resolve(Font font)
        {
            if (font == null || this.bold == DefaultableBoolean.Default)
                return font;
            FontStyle style = this.bold == DefaultableBoolean.True ? (font.Style | FontStyle.Bold) : (font.Style & ~FontStyle.Bold);
            return style == font.Style ? font : new Font(font, style);
        }
    }

    /// <summary>A list of value items; only its appearance is used.</summary>
    public class ValueList
    {
        public Appearance Appearance { get; } = new Appearance();
    }

    /// <summary>One choice: the value a control reports and the text it shows.</summary>
    public class ValueListItem
    {
        private string displayText;

        internal event EventHandler Changed;

        public ValueListItem()
        {
        }

        public ValueListItem(object dataValue, string displayText)
        {
            this.DataValue = dataValue;
            this.displayText = displayText;
        }

        public object DataValue { get; set; }

        public string DisplayText
        {
            get { return this.displayText ?? (this.DataValue == null ? string.Empty : this.DataValue.ToString()); }
            set
            {
                this.displayText = value;
                this.Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        public object Tag { get; set; }

        public override string ToString() => this.DisplayText;
    }

    /// <summary>
    /// Items of a value list, option set or combo editor. Changed is raised when an item is added
    /// or an item's text changes, so the owner control can show it.
    /// </summary>
    public class ValueListItemsCollection : IEnumerable
    {
        private readonly List<ValueListItem> items = new List<ValueListItem>();

        internal event EventHandler Changed;

        public int Count { get { return this.items.Count; } }
        public ValueListItem this[int index] { get { return this.items[index]; } }

        public ValueListItem Add(ValueListItem item)
        {
            this.items.Add(item);
            item.Changed += this.OnItemChanged;
            this.OnItemChanged(item, EventArgs.Empty);
            return item;
        }

        /// <summary>Index of the first item whose DataValue equals the value, or -1.</summary>
        internal int IndexOfValue(object value)
        {
            for (int i = 0; i < this.items.Count; i++)
            {
                if (object.Equals(this.items[i].DataValue, value))
                    return i;
            }
            return -1;
        }

        public IEnumerator GetEnumerator() => this.items.ToArray().GetEnumerator();

        private void OnItemChanged(object sender, EventArgs e) => this.Changed?.Invoke(sender, e);
    }

    /// <summary>
    /// Lets code take over the drawing of control parts. The stand-in controls keep the filter but
    /// draw with WinForms, so the filter is not called.
    /// </summary>
    public interface IUIElementDrawFilter
    {
        DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams);

        bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams);
    }

    /// <summary>What a draw filter is given: the element and the graphics to draw on.</summary>
    public struct UIElementDrawParams
    {
        private readonly UIElement element;
        private readonly Graphics graphics;

        public UIElementDrawParams(UIElement element, Graphics graphics)
        {
            this.element = element;
            this.graphics = graphics;
        }

        public UIElement Element { get { return this.element; } }
        public Graphics Graphics { get { return this.graphics; } }

        public void DrawImage(Image image, Rectangle rect, bool preserveAspect, ImageAttributes attributes)
        {
            if (image == null || this.graphics == null)
                return;
            if (preserveAspect && image.Width > 0 && image.Height > 0)
            {
                float scale = Math.Min((float)rect.Width / image.Width, (float)rect.Height / image.Height);
                Size size = new Size((int)(image.Width * scale), (int)(image.Height * scale));
                rect = new Rectangle(rect.X + (rect.Width - size.Width) / 2, rect.Y + (rect.Height - size.Height) / 2, size.Width, size.Height);
            }
            this.graphics.DrawImage(image, rect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
        }
    }

    /// <summary>
    /// A drawn part of a control, in a tree of parts (given to draw filters; the stand-in
    /// controls draw with WinForms and build none).
    /// </summary>
    public class UIElement
    {
        private readonly List<UIElement> children = new List<UIElement>();
        private UIElement parent;

        public Rectangle Rect { get; set; }
        public Control Control { get; set; }

        /// <summary>The object the element shows (for example a grid column).</summary>
        public object Context { get; set; }

        public UIElement Parent
        {
            get { return this.parent; }
            set
            {
                if (this.parent != null)
                    this.parent.children.Remove(this);
                this.parent = value;
                if (value != null)
                    value.children.Add(this);
            }
        }

        public UIElement GetAncestor(Type type)
        {
            UIElement e = this.parent;
            while (e != null && !type.IsInstanceOfType(e))
                e = e.parent;
            return e;
        }

        public UIElement GetDescendant(Type type)
        {
            foreach (UIElement child in this.children)
            {
                UIElement found = type.IsInstanceOfType(child) ? child : child.GetDescendant(type);
                if (found != null)
                    return found;
            }
            return null;
        }

        public object GetContext(Type type)
        {
            for (UIElement e = this; e != null; e = e.parent)
            {
                if (type.IsInstanceOfType(e.Context))
                    return e.Context;
            }
            return null;
        }
    }

    public class UltraButtonUIElement : UIElement
    {
        public bool Enabled { get; set; }
        public bool IsMouseDown { get; set; }
        public bool IsMouseOver { get; set; }
    }

    public class ScrollButtonUIElement : UIElement
    {
        public enum ScrollBtnType { Left, Right }

        public ScrollBtnType ScrollButtonType { get; set; }
    }

    public class CheckBoxUIElement : UIElement
    {
        public CheckState CheckState { get; set; }
    }

    public class DropDownButtonUIElement : UIElement { }

    public class CheckIndicatorUIElement : UIElement { }

    public class EditButtonUIElement : UIElement { }
}
