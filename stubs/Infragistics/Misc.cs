// Stand-in for the Infragistics WinForms controls (a UI library no registry serves), built on plain
// WinForms. This file: Infragistics.Win.Misc - button, label and group box.

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PushButtonState = System.Windows.Forms.VisualStyles.PushButtonState;

namespace Infragistics.Win.Misc
{
    /// <summary>
    /// Push button that paints its appearance: the state background image, the appearance image
    /// at ImageSize and the text.
    /// </summary>
    public class UltraButton : Button
    {
        private Appearance appearance;
        private Appearance pressedAppearance;
        private Appearance hotTrackAppearance;
        private Size imageSize = Size.Empty;
        private bool mouseOver;
        private bool mouseDown;

        public UltraButton()
        {
            this.HotTracking = true;
            this.ShowFocusRect = true;
            this.WrapText = true;
            this.appearance = Appearance.Attach(null, null, this.OnAppearanceChanged);
            this.pressedAppearance = Appearance.Attach(null, null, this.OnAppearanceChanged);
            this.hotTrackAppearance = Appearance.Attach(null, null, this.OnAppearanceChanged);
        }

        /// <summary>
        /// Only stored; the painting here ignores it, whereas in Infragistics it decides whether
        /// the control draws with the operating system's theme.
        /// </summary>
        public bool SupportThemes { get; set; }
        public bool FlatMode { get; set; }
        public bool ShowFocusRect { get; set; }
        public bool ShowOutline { get; set; }
        public bool WrapText { get; set; }
        public bool HotTracking { get; set; }
        public UIElementButtonStyle ButtonStyle { get; set; }
        /// <summary>
        /// Only stored; OnPaint never calls it, whereas an Infragistics control hands its UI
        /// elements to a set draw filter, which can draw them itself or change how they are drawn.
        /// </summary>
        public IUIElementDrawFilter DrawFilter { get; set; }

        public Appearance Appearance
        {
            get { return this.appearance; }
            set
            {
                this.appearance = Appearance.Attach(this.appearance, value, this.OnAppearanceChanged);
                this.OnAppearanceChanged(this, EventArgs.Empty);
            }
        }

        public Appearance PressedAppearance
        {
            get { return this.pressedAppearance; }
            set
            {
                this.pressedAppearance = Appearance.Attach(this.pressedAppearance, value, this.OnAppearanceChanged);
                this.OnAppearanceChanged(this, EventArgs.Empty);
            }
        }

        public Appearance HotTrackAppearance
        {
            get { return this.hotTrackAppearance; }
            set
            {
                this.hotTrackAppearance = Appearance.Attach(this.hotTrackAppearance, value, this.OnAppearanceChanged);
                this.OnAppearanceChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>Size the appearance image is drawn at; empty means the image's own size.</summary>
        public Size ImageSize { get { return this.imageSize; } set { this.imageSize = value; this.Invalidate(); } }

        /// <summary>Whether this is the form's default (accept) button.</summary>
        public new bool IsDefault { get { return base.IsDefault; } }

        private void OnAppearanceChanged(object sender, EventArgs e) => this.Invalidate();

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle rect = this.ClientRectangle;
            bool pressed = this.Enabled && this.mouseDown && this.mouseOver;
            bool hot = this.Enabled && this.mouseOver && this.HotTracking;
            Appearance state = pressed ? this.pressedAppearance : (hot ? this.hotTrackAppearance : null);

            Image background = (state != null ? state.ImageBackground : null) ?? this.appearance.ImageBackground;
            if (background != null)
            {
                g.DrawImage(background, rect);
            }
            else if (this.ButtonStyle != UIElementButtonStyle.FlatBorderless)
            {
                ButtonRenderer.DrawButton(g, rect, !this.Enabled ? PushButtonState.Disabled :
                    pressed ? PushButtonState.Pressed : hot ? PushButtonState.Hot :
                    this.IsDefault ? PushButtonState.Default : PushButtonState.Normal);
            }
            else if (hot || pressed)
            {
                ControlPaint.DrawBorder3D(g, rect, pressed ? Border3DStyle.SunkenOuter : Border3DStyle.RaisedInner);
            }

            Rectangle content = Rectangle.Inflate(rect, -3, -3);
            Image image = ((state != null ? state.Image : null) ?? this.appearance.Image) as Image;
            if (image != null)
            {
                Size size = this.imageSize.IsEmpty ? image.Size : this.imageSize;
                int x = string.IsNullOrEmpty(this.Text) ? content.X + (content.Width - size.Width) / 2 : content.X;
                Rectangle imageRect = new Rectangle(x, content.Y + (content.Height - size.Height) / 2, size.Width, size.Height);
                if (this.Enabled)
                    g.DrawImage(image, imageRect);
                else
                    ControlPaint.DrawImageDisabled(g, new Bitmap(image, size), imageRect.X, imageRect.Y, Color.Transparent);
                content = Rectangle.FromLTRB(imageRect.Right + 2, content.Top, content.Right, content.Bottom);
            }

            if (!string.IsNullOrEmpty(this.Text))
            {
                Color color = this.Enabled ? (state != null && !state.ForeColor.IsEmpty ? state.ForeColor : this.appearance.ForeColor) : this.appearance.ForeColorDisabled;
                if (color.IsEmpty)
                    color = this.Enabled ? this.ForeColor : SystemColors.GrayText;
                TextFormatFlags flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter |
                    (this.WrapText ? TextFormatFlags.WordBreak : TextFormatFlags.SingleLine) | TextFormatFlags.EndEllipsis;
                TextRenderer.DrawText(g, this.Text, this.Font, content, color, flags);
            }

            if (this.ShowFocusRect && this.Focused && this.ShowFocusCues)
                ControlPaint.DrawFocusRectangle(g, Rectangle.Inflate(rect, -2, -2));
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            this.mouseOver = true;
            this.Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            this.mouseOver = false;
            this.Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            if (mevent.Button == MouseButtons.Left)
                this.mouseDown = true;
            this.Invalidate();
            base.OnMouseDown(mevent);
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            this.mouseDown = false;
            this.Invalidate();
            base.OnMouseUp(mevent);
        }
    }

    /// <summary>
    /// Label whose appearance gives colours, vertical text alignment and a stretched background
    /// image.
    /// </summary>
    public class UltraLabel : Label
    {
        public UltraLabel()
        {
            this.WrapText = true;
            this.Appearance = Appearance.Attach(null, null, this.OnAppearanceChanged);
        }

        public bool SupportThemes { get; set; }
        public bool FlatMode { get; set; }
        public bool WrapText { get; set; }
        /// <summary>
        /// Read-only here, unlike Infragistics, where designer code assigns an Appearance object to
        /// this property.
        /// </summary>
        public Appearance Appearance { get; }

        /// <summary>
        /// Space between the edges and the text: width on the left and right, height on top and
        /// bottom.
        /// </summary>
        public new Size Padding
        {
            get { return new Size(base.Padding.Left, base.Padding.Top); }
            set { base.Padding = new Padding(value.Width, value.Height, value.Width, value.Height); }
        }

        private void OnAppearanceChanged(object sender, EventArgs e)
        {
            Appearance.ApplyForeColor(this, this.Appearance.ForeColor);
            Appearance.ApplyBackColor(this, this.Appearance.BackColor);
            if (this.Appearance.TextVAlign == VAlign.Middle)
                this.TextAlign = ContentAlignment.MiddleLeft;
            if (this.Appearance.ImageBackground != null || this.BackgroundImage != null)
            {
                this.BackgroundImage = this.Appearance.ImageBackground;
                this.BackgroundImageLayout = ImageLayout.Stretch;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (this.WrapText || this.AutoSize)
            {
                base.OnPaint(e);
                return;
            }
            TextFormatFlags flags = TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis |
                (this.TextAlign == ContentAlignment.MiddleLeft ? TextFormatFlags.VerticalCenter : TextFormatFlags.Top);
            Color color = this.Enabled ? this.ForeColor : (this.Appearance.ForeColorDisabled.IsEmpty ? SystemColors.GrayText : this.Appearance.ForeColorDisabled);
            Rectangle rect = new Rectangle(base.Padding.Left, base.Padding.Top,
                this.ClientSize.Width - base.Padding.Horizontal, this.ClientSize.Height - base.Padding.Vertical);
            TextRenderer.DrawText(e.Graphics, this.Text, this.Font, rect, color, flags);
        }
    }

    /// <summary>Group box with header, content and back colour appearances.</summary>
    public class UltraGroupBox : GroupBox, ISupportInitialize
    {
        private Appearance contentAreaAppearance;

        public UltraGroupBox()
        {
            this.Appearance = Appearance.Attach(null, null, this.OnAppearanceChanged);
            this.HeaderAppearance = Appearance.Attach(null, null, this.OnAppearanceChanged);
            this.contentAreaAppearance = new Appearance();
        }

        public bool SupportThemes { get; set; }
        public bool FlatMode { get; set; }
        public Appearance Appearance { get; }
        public Appearance HeaderAppearance { get; }

        /// <summary>
        /// Look of the area inside the frame; kept for the owner, the frame is drawn by WinForms.
        /// </summary>
        public Appearance ContentAreaAppearance
        {
            get { return this.contentAreaAppearance; }
            set { this.contentAreaAppearance = value ?? new Appearance(); }
        }

        public void BeginInit() { }

        public void EndInit() { }

        private void OnAppearanceChanged(object sender, EventArgs e)
        {
            Appearance.ApplyBackColor(this, this.Appearance.BackColor);
            Appearance.ApplyForeColor(this, this.HeaderAppearance.ForeColor);
        }
    }
}
