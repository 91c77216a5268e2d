// Stand-in for the Infragistics WinForms controls (a UI library no registry serves), built on plain
// WinForms. This file: Infragistics.Win.UltraWinTabControl - a tab control whose pages are added
// through Controls and whose header strip it paints itself.

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinTabControl
{
    /// <summary>
    /// Keeps the tabs in a list, shows the selected tab's page below a header strip it paints
    /// itself, and switches pages when a header is clicked or SelectedTab is set. AddRange gives
    /// each tab its owner and then calls OnTabsAdded, which picks the first tab when none is
    /// selected without raising either event. Setting SelectedTab to a different tab redoes the
    /// layout, repaints and raises SelectedTabChanged and then ActiveTabChanged. Layout fits the
    /// selected page between the margins below the header and hides every other page and the shared
    /// controls page. Painting and click hit-testing both use tab rectangles sized from each
    /// header's measured text. The Wizard style sets the header height to zero, which removes the
    /// strip.
    /// </summary>
    public enum UltraTabControlStyle { Default = 0, Wizard = 1, VisualStudio2005 = 2, VS2005 = VisualStudio2005 }

    public class SelectedTabChangedEventArgs : EventArgs
    {
        public SelectedTabChangedEventArgs(UltraTab tab) => this.Tab = tab;

        public UltraTab Tab { get; private set; }
    }

    public class ActiveTabChangedEventArgs : EventArgs
    {
        public ActiveTabChangedEventArgs(UltraTab tab) => this.Tab = tab;

        public UltraTab Tab { get; private set; }
    }

    public delegate void SelectedTabChangedEventHandler(object sender, SelectedTabChangedEventArgs e);
    public delegate void ActiveTabChangedEventHandler(object sender, ActiveTabChangedEventArgs e);

    /// <summary>A tab: its header text and the page it shows.</summary>
    public class UltraTab
    {
        private string text = string.Empty;
        private UltraTabPageControl tabPage;

        public UltraTab()
        {
        }

        public UltraTab(bool designerCreated)
        {
        }

        internal UltraTabControl Owner { get; set; }

        public string Text
        {
            get { return this.text; }
            set
            {
                this.text = value ?? string.Empty;
                if (this.Owner != null)
                    this.Owner.Invalidate();
            }
        }

        public UltraTabPageControl TabPage
        {
            get { return this.tabPage; }
            set
            {
                this.tabPage = value;
                if (value != null)
                    value.Tab = this;
            }
        }

        public int Index { get { return this.Owner != null ? this.Owner.Tabs.IndexOf(this) : -1; } }
    }

    /// <summary>The page of one tab; shown only while its tab is selected.</summary>
    public class UltraTabPageControl : Panel
    {
        public UltraTab Tab { get; internal set; }
    }

    /// <summary>Page for controls shared by all tabs; never shown as a tab.</summary>
    public class UltraTabSharedControlsPage : Panel { }

    public class UltraTabsCollection
    {
        private readonly UltraTabControl owner;
        private readonly List<UltraTab> tabs = new List<UltraTab>();

        internal UltraTabsCollection(UltraTabControl owner) => this.owner = owner;

        public int Count { get { return this.tabs.Count; } }
        public UltraTab this[int index] { get { return this.tabs[index]; } }

        public void AddRange(UltraTab[] range)
        {
            foreach (UltraTab tab in range)
            {
                tab.Owner = this.owner;
                this.tabs.Add(tab);
            }
            this.owner.OnTabsAdded();
        }

        internal int IndexOf(UltraTab tab) => this.tabs.IndexOf(tab);
    }

    public class TabPageMargins
    {
        private readonly Control owner;
        private int left;
        private int right;

        internal TabPageMargins(Control owner) => this.owner = owner;

        public int Left { get { return this.left; } set { this.left = value; this.owner.PerformLayout(); } }
        public int Right { get { return this.right; } set { this.right = value; this.owner.PerformLayout(); } }
    }

    /// <summary>
    /// Shows the page of the selected tab below a strip of tab headers (no strip in the Wizard
    /// style). Selecting a tab, by click or by code, raises SelectedTabChanged and
    /// ActiveTabChanged.
    /// </summary>
    public class UltraTabControl : Control, ISupportInitialize
    {
        private Appearance appearance;
        private UltraTab selectedTab;
        private UltraTabControlStyle style;

        public event SelectedTabChangedEventHandler SelectedTabChanged;
        public event ActiveTabChangedEventHandler ActiveTabChanged;

        public UltraTabControl()
        {
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            this.Tabs = new UltraTabsCollection(this);
            this.TabPageMargins = new TabPageMargins(this);
            this.appearance = Appearance.Attach(null, null, this.OnAppearanceChanged);
        }

        public bool SupportThemes { get; set; }
        public bool FlatMode { get; set; }
        public int TabsPerRow { get; set; }

        public Appearance Appearance
        {
            get { return this.appearance; }
            set
            {
                this.appearance = Appearance.Attach(this.appearance, value, this.OnAppearanceChanged);
                this.OnAppearanceChanged(this, EventArgs.Empty);
            }
        }

        public UltraTabSharedControlsPage SharedControlsPage { get; set; }

        public UltraTabControlStyle Style
        {
            get { return this.style; }
            set { this.style = value; this.PerformLayout(); this.Invalidate(); }
        }

        public UltraTabsCollection Tabs { get; }
        public TabPageMargins TabPageMargins { get; }

        public UltraTab SelectedTab
        {
            get { return this.selectedTab; }
            set
            {
                if (value == this.selectedTab)
                    return;
                this.selectedTab = value;
                this.PerformLayout();
                this.Invalidate();
                this.SelectedTabChanged?.Invoke(this, new SelectedTabChangedEventArgs(value));
                this.ActiveTabChanged?.Invoke(this, new ActiveTabChangedEventArgs(value));
            }
        }

        private int HeaderHeight { get { return this.style == UltraTabControlStyle.Wizard ? 0 : this.Font.Height + 10; } }

        public void BeginInit() { }

        public void EndInit() { }

        internal void OnTabsAdded()
        {
            if (this.selectedTab == null && this.Tabs.Count > 0)
                this.selectedTab = this.Tabs[0];
            this.PerformLayout();
            this.Invalidate();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            Rectangle pageRect = Rectangle.FromLTRB(this.TabPageMargins.Left, this.HeaderHeight,
                this.ClientSize.Width - this.TabPageMargins.Right, this.ClientSize.Height);
            foreach (Control control in this.Controls)
            {
                UltraTabPageControl page = control as UltraTabPageControl;
                if (page != null)
                {
                    bool shown = this.selectedTab != null && page.Tab == this.selectedTab;
                    if (shown)
                        page.Bounds = pageRect;
                    page.Visible = shown;
                }
                else if (control is UltraTabSharedControlsPage)
                {
                    control.Visible = false;
                }
            }
            base.OnLayout(levent);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int height = this.HeaderHeight;
            if (height == 0)
                return;
            Color border = this.appearance.BorderColor.IsEmpty ? SystemColors.ControlDark : this.appearance.BorderColor;
            using (Pen pen = new Pen(border))
            {
                e.Graphics.DrawLine(pen, 0, height - 1, this.ClientSize.Width, height - 1);
                for (int i = 0; i < this.Tabs.Count; i++)
                {
                    Rectangle rect = this.GetTabRectangle(i);
                    bool selected = this.Tabs[i] == this.selectedTab;
                    using (Brush brush = new SolidBrush(selected ? this.BackColor : ControlPaint.Dark(this.BackColor, 0.05f)))
                        e.Graphics.FillRectangle(brush, rect);
                    e.Graphics.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height - (selected ? 0 : 1));
                    if (selected)
                    {
                        using (Pen back = new Pen(this.BackColor))
                            e.Graphics.DrawLine(back, rect.X + 1, rect.Bottom, rect.Right - 1, rect.Bottom);
                    }
                    TextRenderer.DrawText(e.Graphics, this.Tabs[i].Text, this.Font, rect, this.ForeColor,
                        TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
                }
            }
        }

        private Rectangle GetTabRectangle(int index)
        {
            int x = 2;
            for (int i = 0; i <= index; i++)
            {
                int width = TextRenderer.MeasureText(this.Tabs[i].Text, this.Font).Width + 16;
                if (i == index)
                    return new Rectangle(x, 2, width, this.HeaderHeight - 3);
                x += width;
            }
            return Rectangle.Empty;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            for (int i = 0; i < this.Tabs.Count && e.Y < this.HeaderHeight; i++)
            {
                if (this.GetTabRectangle(i).Contains(e.Location))
                    this.SelectedTab = this.Tabs[i];
            }
        }

        private void OnAppearanceChanged(object sender, EventArgs e)
        {
            Appearance.ApplyBackColor(this, this.appearance.BackColor);
            Appearance.ApplyForeColor(this, this.appearance.ForeColor);
            this.Invalidate();
        }
    }
}
