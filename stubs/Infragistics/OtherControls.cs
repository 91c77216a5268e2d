// Stand-in for the Infragistics WinForms controls (a UI library no registry serves), built on plain
// WinForms. This file: progress bar, status bar, tool tips, formatted link label and the grid types
// named by the grid draw filter.

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinProgressBar
{
    /// <summary>Progress bar; the fill appearance's back colour colours the bar.</summary>
    public class UltraProgressBar : ProgressBar
    {
        public UltraProgressBar()
        {
            this.Appearance = Appearance.Attach(null, null, this.OnAppearanceChanged);
            this.FillAppearance = Appearance.Attach(null, null, this.OnAppearanceChanged);
        }

        public bool SupportThemes { get; set; }
        public bool FlatMode { get; set; }
        public Appearance Appearance { get; }
        public Appearance FillAppearance { get; }

        private void OnAppearanceChanged(object sender, EventArgs e)
        {
            Appearance.ApplyBackColor(this, this.Appearance.BackColor);
            Appearance.ApplyForeColor(this, this.FillAppearance.BackColor);
        }
    }
}

namespace Infragistics.Win.UltraWinStatusBar
{
    /// <summary>Status strip with the appearance's text colour and background image.</summary>
    public class UltraStatusBar : StatusStrip
    {
        public UltraStatusBar() => this.Appearance = Appearance.Attach(null, null, this.OnAppearanceChanged);

        public bool SupportThemes { get; set; }
        public bool FlatMode { get; set; }
        public Appearance Appearance { get; }

        private void OnAppearanceChanged(object sender, EventArgs e)
        {
            Appearance.ApplyForeColor(this, this.Appearance.ForeColor);
            if (this.Appearance.ImageBackground != null)
            {
                this.BackgroundImage = this.Appearance.ImageBackground;
                this.BackgroundImageLayout = ImageLayout.Stretch;
            }
        }
    }
}

namespace Infragistics.Win.UltraWinToolTip
{
    /// <summary>Text and title of a control's tool tip.</summary>
    public class UltraToolTipInfo
    {
        public UltraToolTipInfo()
        {
            this.ToolTipText = string.Empty;
            this.Enabled = DefaultableBoolean.Default;
        }

        public UltraToolTipInfo(string toolTipText, ToolTipImage toolTipImage, string toolTipTitle, DefaultableBoolean enabled)
        {
            this.ToolTipText = toolTipText;
            this.ToolTipImage = toolTipImage;
            this.ToolTipTitle = toolTipTitle;
            this.Enabled = enabled;
        }

        public string ToolTipText { get; set; }
        public ToolTipImage ToolTipImage { get; set; }
        public string ToolTipTitle { get; set; }
        public DefaultableBoolean Enabled { get; set; }
    }

    /// <summary>Shows tool tips for controls through a WinForms ToolTip.</summary>
    public class UltraToolTipManager : Component
    {
        private readonly ToolTip toolTip = new ToolTip();

        public ToolTipDisplayStyle DisplayStyle { get; set; }

        public void SetToolTip(Control control, UltraToolTipInfo info)
        {
            bool shown = info != null && info.Enabled != DefaultableBoolean.False;
            // Only the text is used; ToolTipTitle, ToolTipImage and DisplayStyle are ignored,
            // whereas Infragistics shows the title and image in the tip.
            this.toolTip.SetToolTip(control, shown ? info.ToolTipText : null);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                this.toolTip.Dispose();
            base.Dispose(disposing);
        }
    }
}

namespace Infragistics.Win.FormattedLinkLabel
{
    public enum TreatValueAs { Default, FormattedText }

    /// <summary>Label showing its Value as text.</summary>
    public class UltraFormattedLinkLabel : Label
    {
        private object value;

        public UltraFormattedLinkLabel() => this.Appearance = Appearance.Attach(null, null, this.OnAppearanceChanged);

        public Appearance Appearance { get; }
        public Appearance ActiveLinkAppearance { get; set; }
        public Appearance HotTrackLinkAppearance { get; set; }
        public Appearance LinkAppearance { get; set; }
        public Appearance VisitedLinkAppearance { get; set; }
        /// <summary>
        /// Only stored; Value is always shown as plain text, markup included, whereas Infragistics
        /// renders formatted markup when this is FormattedText.
        /// </summary>
        public TreatValueAs TreatValueAs { get; set; }

        public new Size Padding
        {
            get { return new Size(base.Padding.Left, base.Padding.Top); }
            set { base.Padding = new Padding(value.Width, value.Height, value.Width, value.Height); }
        }

        public object Value
        {
            get { return this.value; }
            set
            {
                this.value = value;
                this.Text = value == null ? string.Empty : value.ToString();
            }
        }

        private void OnAppearanceChanged(object sender, EventArgs e)
        {
            Appearance.ApplyForeColor(this, this.Appearance.ForeColor);
        }
    }
}

namespace Infragistics.Win.UltraWinGrid
{
    public enum SortIndicator { None, Ascending }

    public class UltraGridColumn
    {
        public SortIndicator SortIndicator { get; set; }
    }

    public class HeaderUIElement : UIElement { }

    public class CellUIElement : UIElement { }

    public class SortIndicatorUIElement : UIElement { }
}
