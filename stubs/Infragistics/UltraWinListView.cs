// Stand-in for the Infragistics WinForms controls (a UI library no registry serves), built on plain
// WinForms. This file: Infragistics.Win.UltraWinListView - the list view, its items, columns and
// groups, on a WinForms ListView.

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Shared;

namespace Infragistics.Win.UltraWinListView
{
    public enum UltraListViewStyle { Details, List, SingleColumn }

    public enum CheckBoxStyle { None, CheckBox }

    public enum SelectionType { Default, Single }

    public class ItemActivatedEventArgs : EventArgs
    {
        public ItemActivatedEventArgs(UltraListViewItem item) => this.Item = item;

        public UltraListViewItem Item { get; private set; }
    }

    public class ItemActivatingEventArgs : CancelEventArgs
    {
        public ItemActivatingEventArgs(UltraListViewItem item) => this.Item = item;

        public UltraListViewItem Item { get; private set; }
    }

    public class ItemSelectionChangedEventArgs : EventArgs { }

    public class ItemCheckStateChangedEventArgs : EventArgs
    {
        public ItemCheckStateChangedEventArgs(UltraListViewItem item) => this.Item = item;

        public UltraListViewItem Item { get; private set; }
    }

    public delegate void ItemActivatedEventHandler(object sender, ItemActivatedEventArgs e);
    public delegate void ItemActivatingEventHandler(object sender, ItemActivatingEventArgs e);
    public delegate void ItemSelectionChangedEventHandler(object sender, ItemSelectionChangedEventArgs e);
    public delegate void ItemCheckStateChangedEventHandler(object sender, ItemCheckStateChangedEventArgs e);

    public class UltraListViewItemSettings
    {
        private readonly UltraListView owner;
        private DefaultableBoolean allowEdit;

        internal UltraListViewItemSettings(UltraListView owner) => this.owner = owner;

        /// <summary>True lets the user rename items in place.</summary>
        public DefaultableBoolean AllowEdit
        {
            get { return this.allowEdit; }
            set { this.allowEdit = value; this.owner.LabelEdit = value == DefaultableBoolean.True; }
        }

        public bool HideSelection { get { return this.owner.HideSelection; } set { this.owner.HideSelection = value; } }

        public SelectionType SelectionType
        {
            get { return this.owner.MultiSelect ? SelectionType.Default : SelectionType.Single; }
            set { this.owner.MultiSelect = value != SelectionType.Single; }
        }
    }

    public class UltraListViewDetailsSettings
    {
        private readonly UltraListView owner;
        private CheckBoxStyle checkBoxStyle;

        internal UltraListViewDetailsSettings(UltraListView owner)
        {
            this.owner = owner;
            this.AllowColumnSizing = true;
        }

        public bool AllowColumnMoving
        {
            get { return this.owner.AllowColumnReorder; }
            set { this.owner.AllowColumnReorder = value; }
        }

        /// <summary>
        /// AllowColumnSizing is only stored in this stub, and the WinForms column headers stay
        /// sizable whatever it holds, unlike Infragistics, where the setting decides whether the
        /// user may resize columns.
        /// </summary>
        public bool AllowColumnSizing { get; set; }
        /// <summary>
        /// AllowColumnSorting is only stored in this stub: clicking a header never sorts, and
        /// ApplyView makes the Details headers non-clickable. In Infragistics, this setting lets
        /// the user sort by clicking a column header.
        /// </summary>
        public bool AllowColumnSorting { get; set; }
        public bool FullRowSelect { get { return this.owner.FullRowSelect; } set { this.owner.FullRowSelect = value; } }

        public CheckBoxStyle CheckBoxStyle
        {
            get { return this.checkBoxStyle; }
            set { this.checkBoxStyle = value; this.owner.ApplyView(); }
        }
    }

    public class UltraListViewListSettings
    {
        private readonly UltraListView owner;
        private CheckBoxStyle checkBoxStyle;

        internal UltraListViewListSettings(UltraListView owner) => this.owner = owner;

        public CheckBoxStyle CheckBoxStyle
        {
            get { return this.checkBoxStyle; }
            set { this.checkBoxStyle = value; this.owner.ApplyView(); }
        }

        /// <summary>
        /// ColumnWidth is stored and never applied in this stub, so List view columns keep the
        /// width WinForms gives them, unlike Infragistics, which sizes List view columns by it.
        /// </summary>
        public int ColumnWidth { get; set; }
    }

    /// <summary>A column, shown by a ColumnHeader. Text defaults to the key.</summary>
    public abstract class UltraListViewColumnBase
    {
        private string key;
        private string text;

        internal UltraListViewColumnBase(string key)
        {
            this.key = key;
            this.Header = new ColumnHeader();
            this.Header.Width = 100;
            this.Header.Text = key;
        }

        internal ColumnHeader Header { get; private set; }
        public string Key { get { return this.key; } set { this.key = value; this.Header.Text = this.Text; } }

        public string Text
        {
            get { return this.text ?? this.key ?? string.Empty; }
            set { this.text = value; this.Header.Text = this.Text; }
        }

        public int Width { get { return this.Header.Width; } set { this.Header.Width = value; } }
        /// <summary>
        /// AllowMoving and AllowSorting are only stored in this stub and change nothing on screen,
        /// unlike Infragistics, where they set per column whether the user may move or sort it.
        /// </summary>
        public DefaultableBoolean AllowMoving { get; set; }
        public DefaultableBoolean AllowSorting { get; set; }
    }

    public class UltraListViewMainColumn : UltraListViewColumnBase
    {
        internal UltraListViewMainColumn()
            : base(null)
        {
        }

        public DefaultableBoolean ShowSortIndicators { get; set; }
        public Type DataType { get; set; }
    }

    public class UltraListViewSubItemColumn : UltraListViewColumnBase
    {
        public UltraListViewSubItemColumn(string key)
            : base(key)
        {
        }
    }

    public class UltraListViewSubItemColumnsCollection
    {
        private readonly UltraListView owner;
        private readonly List<UltraListViewSubItemColumn> columns = new List<UltraListViewSubItemColumn>();

        internal UltraListViewSubItemColumnsCollection(UltraListView owner) => this.owner = owner;

        public int Count { get { return this.columns.Count; } }
        public UltraListViewSubItemColumn this[int index] { get { return this.columns[index]; } }

        public UltraListViewSubItemColumn Add(string key)
        {
            UltraListViewSubItemColumn column = new UltraListViewSubItemColumn(key);
            this.columns.Add(column);
            this.owner.ApplyView();
            return column;
        }

        public void AddRange(UltraListViewSubItemColumn[] range)
        {
            this.columns.AddRange(range);
            this.owner.ApplyView();
        }

        public void Clear()
        {
            this.columns.Clear();
            this.owner.ApplyView();
        }
    }

    public class UltraListViewGroup
    {
        private readonly UltraListView owner;

        internal UltraListViewGroup(UltraListView owner, string key, string text)
        {
            this.owner = owner;
            this.Inner = new ListViewGroup(key, text);
        }

        internal ListViewGroup Inner { get; private set; }

        /// <summary>The list's items that belong to this group, in list order.</summary>
        public UltraListViewItemsSubsetCollection Items
        {
            get
            {
                List<UltraListViewItem> items = new List<UltraListViewItem>();
                foreach (UltraListViewItem item in this.owner.Items)
                {
                    if (item.Group == this)
                        items.Add(item);
                }
                return new UltraListViewItemsSubsetCollection(items);
            }
        }
    }

    public class UltraListViewGroupsCollection
    {
        private readonly UltraListView owner;
        private readonly List<UltraListViewGroup> groups = new List<UltraListViewGroup>();

        internal UltraListViewGroupsCollection(UltraListView owner) => this.owner = owner;

        public int Count { get { return this.groups.Count; } }
        public UltraListViewGroup this[int index] { get { return this.groups[index]; } }

        public UltraListViewGroup Add(string key, string text)
        {
            UltraListViewGroup group = new UltraListViewGroup(this.owner, key, text);
            this.groups.Add(group);
            this.owner.BaseGroups.Add(group.Inner);
            return group;
        }

        public void Clear()
        {
            foreach (UltraListViewItem item in this.owner.Items)
                item.Group = null;
            this.groups.Clear();
            this.owner.BaseGroups.Clear();
        }

        public int IndexOf(UltraListViewGroup group) => this.groups.IndexOf(group);
    }

    /// <summary>
    /// List view with an active item besides the selected ones. Activating an item (by click, by
    /// keyboard, by ActiveItem or Activate) raises ItemActivating, which may cancel and keep the
    /// old item, then ItemActivated. Items carry a unique key, a value, sub-items, a group, a
    /// check state and an image.
    /// </summary>
    public class UltraListView : ListView, ISupportInitialize
    {
        private readonly UltraListViewItemsCollection items;
        private readonly Dictionary<Image, int> imageIndexes = new Dictionary<Image, int>();
        private UltraListViewStyle view = UltraListViewStyle.Details;
        private UIElementBorderStyle borderStyle;
        private UltraListViewItem activeItem;
        private UltraListViewItem editingItem;
        private ListViewItem lastSelected;
        private bool cancelEdit;
        private int quiet;

        public event ItemActivatingEventHandler ItemActivating;
        public event ItemActivatedEventHandler ItemActivated;
        public new event ItemSelectionChangedEventHandler ItemSelectionChanged;
        public event ItemCheckStateChangedEventHandler ItemCheckStateChanged;

        public UltraListView()
        {
            this.ItemSettings = new UltraListViewItemSettings(this);
            this.ViewSettingsDetails = new UltraListViewDetailsSettings(this);
            this.ViewSettingsList = new UltraListViewListSettings(this);
            this.SubItemColumns = new UltraListViewSubItemColumnsCollection(this);
            this.Groups = new UltraListViewGroupsCollection(this);
            this.items = new UltraListViewItemsCollection(this);
            this.SelectedItems = new UltraListViewSelectedItemsCollection(this);
            this.SmallImageList = new ImageList();
            this.SmallImageList.ColorDepth = ColorDepth.Depth32Bit;
            this.SmallImageList.ImageSize = new Size(16, 16);
            this.OwnerDraw = true;
            this.ApplyView();
        }

        /// <summary>
        /// SupportThemes is only stored in this stub and does not change how the list is drawn,
        /// unlike Infragistics, where it turns themed drawing on or off.
        /// </summary>
        public bool SupportThemes { get; set; }
        public new UltraListViewStyle View { get { return this.view; } set { this.view = value; this.ApplyView(); } }

        public new UIElementBorderStyle BorderStyle
        {
            get { return this.borderStyle; }
            set
            {
                this.borderStyle = value;
                base.BorderStyle = value == UIElementBorderStyle.None ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.Fixed3D;
            }
        }

        public UltraListViewItemSettings ItemSettings { get; }
        public UltraListViewDetailsSettings ViewSettingsDetails { get; }
        public UltraListViewListSettings ViewSettingsList { get; }
        public UltraListViewMainColumn MainColumn { get; } = new UltraListViewMainColumn();
        public UltraListViewSubItemColumnsCollection SubItemColumns { get; }
        public new UltraListViewGroupsCollection Groups { get; }
        public new UltraListViewItemsCollection Items { get { return this.items; } }
        public new UltraListViewSelectedItemsCollection SelectedItems { get; }

        /// <summary>
        /// The active item; setting it (also to null) raises ItemActivating and ItemActivated.
        /// </summary>
        public UltraListViewItem ActiveItem
        {
            get { return this.activeItem; }
            set
            {
                if (this.TryActivate(value) && value != null && value.ListView == this)
                {
                    this.quiet++;
                    value.Focused = true;
                    this.quiet--;
                }
            }
        }

        internal ListViewGroupCollection BaseGroups { get { return base.Groups; } }
        internal ListView.ListViewItemCollection BaseItems { get { return base.Items; } }
        internal bool Quiet { get { return this.quiet > 0; } set { this.quiet += value ? 1 : -1; } }

        public void BeginInit() { }

        public void EndInit() { }

        /// <summary>The sub-item under the point, or null over the main column or empty space.</summary>
        public UltraListViewSubItem SubItemFromPoint(Point point)
        {
            if (base.View != System.Windows.Forms.View.Details)
                return null;
            UltraListViewItem item = null;
            foreach (ListViewItem candidate in base.Items)
            {
                Rectangle bounds = candidate.Bounds;
                if (point.Y >= bounds.Top && point.Y < bounds.Bottom)
                {
                    item = candidate as UltraListViewItem;
                    break;
                }
            }
            if (item == null)
                return null;
            int left = item.Bounds.Left;
            for (int i = 0; i < this.Columns.Count; i++)
            {
                int right = left + this.Columns[i].Width;
                if (point.X >= left && point.X < right)
                    return i == 0 ? null : item.SubItems[i - 1];
                left = right;
            }
            return null;
        }

        /// <summary>
        /// Shows the style: Details with the main and sub-item columns, SingleColumn as one
        /// column without a header, or List; check boxes follow the style's settings.
        /// </summary>
        internal void ApplyView()
        {
            if (this.ViewSettingsList == null || this.SubItemColumns == null)
                return;
            this.BeginUpdate();
            base.Columns.Clear();
            base.Columns.Add(this.MainColumn.Header);
            if (this.view == UltraListViewStyle.List)
            {
                base.View = System.Windows.Forms.View.List;
            }
            else
            {
                base.View = System.Windows.Forms.View.Details;
                this.HeaderStyle = this.view == UltraListViewStyle.SingleColumn ? ColumnHeaderStyle.None : ColumnHeaderStyle.Nonclickable;
                if (this.view == UltraListViewStyle.Details)
                {
                    for (int i = 0; i < this.SubItemColumns.Count; i++)
                        base.Columns.Add(this.SubItemColumns[i].Header);
                }
                else
                {
                    this.MainColumn.Width = Math.Max(this.ClientSize.Width - 4, 50);
                }
            }
            CheckBoxStyle checkBoxes = this.view == UltraListViewStyle.Details ? this.ViewSettingsDetails.CheckBoxStyle : this.ViewSettingsList.CheckBoxStyle;
            this.CheckBoxes = checkBoxes == CheckBoxStyle.CheckBox;
            this.EndUpdate();
        }

        protected override void OnClientSizeChanged(EventArgs e)
        {
            base.OnClientSizeChanged(e);
            if (this.view == UltraListViewStyle.SingleColumn)
                this.MainColumn.Width = Math.Max(this.ClientSize.Width - 4, 50);
        }

        internal int GetImageIndex(Image image)
        {
            if (image == null)
                return -1;
            int index;
            if (!this.imageIndexes.TryGetValue(image, out index))
            {
                index = this.SmallImageList.Images.Count;
                this.SmallImageList.Images.Add(image);
                this.imageIndexes[image] = index;
            }
            return index;
        }

        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
            base.OnDrawColumnHeader(e);
        }

        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            e.DrawDefault = base.View != System.Windows.Forms.View.Details;
            base.OnDrawItem(e);
        }

        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            UltraListViewItem item = e.Item as UltraListViewItem;
            UltraListViewSubItem subItem = item != null && e.ColumnIndex > 0 ? item.ExistingSubItem(e.ColumnIndex - 1) : null;
            Image image = subItem != null ? subItem.Appearance.Image as Image : null;
            if (image == null)
            {
                e.DrawDefault = true;
                base.OnDrawSubItem(e);
                return;
            }
            bool selected = e.Item.Selected && this.FullRowSelect && (this.Focused || !this.HideSelection);
            Color back = selected ? SystemColors.Highlight : e.SubItem.BackColor;
            Color fore = selected ? SystemColors.HighlightText : e.SubItem.ForeColor;
            using (Brush brush = new SolidBrush(back))
                e.Graphics.FillRectangle(brush, e.Bounds);
            Rectangle imageRect = new Rectangle(e.Bounds.X + 2, e.Bounds.Y + (e.Bounds.Height - 16) / 2, 16, 16);
            e.Graphics.DrawImage(image, imageRect);
            Rectangle textRect = Rectangle.FromLTRB(imageRect.Right + 3, e.Bounds.Top, e.Bounds.Right, e.Bounds.Bottom);
            TextRenderer.DrawText(e.Graphics, e.SubItem.Text, e.SubItem.Font ?? this.Font, textRect, fore,
                TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
            base.OnDrawSubItem(e);
        }

        private bool TryActivate(UltraListViewItem item)
        {
            if (item == this.activeItem)
                return true;
            ItemActivatingEventArgs args = new ItemActivatingEventArgs(item);
            this.OnItemActivating(args);
            if (args.Cancel)
                return false;
            this.activeItem = item;
            this.OnItemActivated(new ItemActivatedEventArgs(item));
            return true;
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (this.Quiet)
                return;
            this.SelectedItems.SyncFromList();
            this.RaiseSelectionChanged();

            // The item the user has just selected becomes active; unselecting activates nothing.
            UltraListViewItem primary = this.lastSelected != null && this.lastSelected.Selected ? this.lastSelected as UltraListViewItem : null;
            this.lastSelected = null;
            if (primary == null || primary == this.activeItem || this.TryActivate(primary))
                return;

            // Cancelled: the old item stays active and becomes the selection again.
            this.quiet++;
            try
            {
                foreach (ListViewItem selected in base.SelectedItems)
                    selected.Selected = false;
                if (this.activeItem != null && this.activeItem.ListView == this)
                {
                    this.activeItem.Selected = true;
                    this.activeItem.Focused = true;
                }
            }
            finally
            {
                this.quiet--;
            }
            this.SelectedItems.SyncFromList();
            this.RaiseSelectionChanged();
        }

        protected override void OnItemSelectionChanged(ListViewItemSelectionChangedEventArgs e)
        {
            if (e.IsSelected && !this.Quiet)
                this.lastSelected = e.Item;
            base.OnItemSelectionChanged(e);
        }

        internal void RaiseSelectionChanged()
        {
            this.ItemSelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs());
        }

        /// <summary>
        /// Called after items left the list: a removed active item stops being active, and
        /// removed items leave the selection once the current event is over.
        /// </summary>
        internal void OnItemsRemoved()
        {
            if (this.activeItem != null && this.activeItem.ListView != this)
                this.activeItem = null;
            if (this.IsHandleCreated)
                this.BeginInvoke(new MethodInvoker(this.SelectedItems.Purge));
            else
                this.SelectedItems.Purge();
        }

        protected override void OnItemChecked(ItemCheckedEventArgs e)
        {
            base.OnItemChecked(e);
            UltraListViewItem item = e.Item as UltraListViewItem;
            if (this.Quiet || item == null)
                return;
            CheckState state = e.Item.Checked ? CheckState.Checked : CheckState.Unchecked;
            if (item.CheckState != state)
                item.CheckState = state;
        }

        internal void BeginEditItem(UltraListViewItem item)
        {
            if (!this.IsHandleCreated || item.ListView != this)
                return;
            this.LabelEdit = true;
            this.editingItem = item;
            this.cancelEdit = false;
            item.BaseBeginEdit();
        }

        internal void EndEditItem(UltraListViewItem item, bool cancel)
        {
            if (this.editingItem != item)
                return;
            this.cancelEdit = cancel;
            // Taking the focus from the edit box ends the edit.
            this.Focus();
        }

        internal bool IsEditing(UltraListViewItem item) => item != null && this.editingItem == item;

        protected override void OnBeforeLabelEdit(LabelEditEventArgs e)
        {
            base.OnBeforeLabelEdit(e);
            if (!e.CancelEdit && e.Item >= 0 && e.Item < base.Items.Count)
                this.editingItem = base.Items[e.Item] as UltraListViewItem;
        }

        protected override void OnAfterLabelEdit(LabelEditEventArgs e)
        {
            base.OnAfterLabelEdit(e);
            UltraListViewItem item = this.editingItem;
            string label = this.cancelEdit ? null : e.Label;
            this.editingItem = null;
            this.cancelEdit = false;
            this.LabelEdit = this.ItemSettings.AllowEdit == DefaultableBoolean.True;
            // The item's Value setter shows the new text and raises SubObjectPropChanged.
            e.CancelEdit = true;
            if (item == null || label == null)
                return;
            MethodInvoker apply = delegate { item.Value = label; };
            if (this.IsHandleCreated)
                this.BeginInvoke(apply);
            else
                apply();
        }

        protected virtual void OnItemActivating(ItemActivatingEventArgs e) => this.ItemActivating?.Invoke(this, e);

        protected virtual void OnItemActivated(ItemActivatedEventArgs e) => this.ItemActivated?.Invoke(this, e);

        protected virtual void OnItemCheckStateChanged(ItemCheckStateChangedEventArgs e)
        {
            this.ItemCheckStateChanged?.Invoke(this, e);
        }

        internal void RaiseItemCheckStateChanged(UltraListViewItem item)
        {
            this.OnItemCheckStateChanged(new ItemCheckStateChangedEventArgs(item));
        }
    }

    /// <summary>
    /// A list item: Key, Value (shown as its text), sub-items, group, check state and appearance.
    /// </summary>
    public class UltraListViewItem : ListViewItem
    {
        private object value;
        private UltraListViewGroup group;
        private CheckState checkState;
        private readonly Appearance appearance;

        public event SubObjectPropChangeEventHandler SubObjectPropChanged;

        public UltraListViewItem()
            : this(null)
        {
        }

        public UltraListViewItem(string key)
        {
            this.Name = key;
            this.SubItems = new UltraListViewSubItemsCollection(this);
            this.appearance = Appearance.Attach(null, null, delegate { this.ApplyLook(); });
        }

        public string Key { get { return this.Name; } set { this.Name = value; } }

        /// <summary>The item's value; Text is its string. A change raises SubObjectPropChanged.</summary>
        public object Value
        {
            get { return this.value; }
            set
            {
                string text = value == null ? string.Empty : value.ToString();
                bool changed = !object.Equals(this.value, value);
                this.value = value;
                base.Text = text;
                // The list view measures its items again only when an update ends.
                if (changed && this.ListView != null)
                {
                    this.ListView.BeginUpdate();
                    this.ListView.EndUpdate();
                }
                SubObjectPropChangeEventHandler handler = this.SubObjectPropChanged;
                if (changed && handler != null)
                    handler(new PropChangeInfo(this));
            }
        }

        public Appearance Appearance { get { return this.appearance; } }
        public new UltraListViewSubItemsCollection SubItems { get; }

        public new UltraListViewGroup Group
        {
            get { return this.group; }
            set
            {
                this.group = value;
                base.Group = value != null ? value.Inner : null;
            }
        }

        /// <summary>The check state; a change raises the list's ItemCheckStateChanged.</summary>
        public CheckState CheckState
        {
            get { return this.checkState; }
            set
            {
                if (value == this.checkState)
                    return;
                this.checkState = value;
                UltraListView owner = this.Owner;
                if (owner != null)
                    owner.Quiet = true;
                try
                {
                    this.Checked = value == CheckState.Checked;
                }
                finally
                {
                    if (owner != null)
                        owner.Quiet = false;
                }
                if (owner != null)
                    owner.RaiseItemCheckStateChanged(this);
            }
        }

        public bool IsInEditMode { get { return this.Owner != null && this.Owner.IsEditing(this); } }
        internal UltraListView Owner { get { return this.ListView as UltraListView; } }

        public void Activate()
        {
            UltraListView owner = this.Owner;
            if (owner != null)
                owner.ActiveItem = this;
        }

        public new void BeginEdit()
        {
            UltraListView owner = this.Owner;
            if (owner != null)
                owner.BeginEditItem(this);
        }

        internal void BaseBeginEdit() => base.BeginEdit();

        public void EndEdit(bool cancel)
        {
            UltraListView owner = this.Owner;
            if (owner != null)
                owner.EndEditItem(this, cancel);
        }

        internal UltraListViewSubItem ExistingSubItem(int index) => this.SubItems.Existing(index);

        /// <summary>Shows the appearance: image, bold font and the sub-items' fonts and values.</summary>
        internal void ApplyLook()
        {
            UltraListView owner = this.Owner;
            if (owner == null)
                return;
            Image image = this.appearance.Image as Image;
            this.ImageIndex = this.appearance.ImageAlpha == Alpha.Transparent ? -1 : owner.GetImageIndex(image);
            Font font = this.appearance.FontData.Resolve(owner.Font);
            if (font != this.Font)
                this.Font = font;
            this.UseItemStyleForSubItems = false;
            this.SubItems.ApplyLook(font);
        }

        internal void EnsureBaseSubItems(int count)
        {
            while (base.SubItems.Count < count)
                base.SubItems.Add(string.Empty);
        }

        internal ListViewSubItem BaseSubItem(int index) => base.SubItems[index];
    }

    /// <summary>Value shown in one sub-item column of an item.</summary>
    public class UltraListViewSubItem
    {
        private readonly UltraListViewItem item;
        private readonly int index;
        private object value;

        internal UltraListViewSubItem(UltraListViewItem item, int index)
        {
            this.item = item;
            this.index = index;
            this.Appearance = Appearance.Attach(null, null, delegate { this.item.ApplyLook(); });
        }

        public object Value
        {
            get { return this.value; }
            set
            {
                this.value = value;
                this.item.EnsureBaseSubItems(this.index + 2);
                this.item.BaseSubItem(this.index + 1).Text = value == null ? string.Empty : value.ToString();
            }
        }

        public string Text { get { return this.value == null ? string.Empty : this.value.ToString(); } }
        public Appearance Appearance { get; }
        public UltraListViewItem Item { get { return this.item; } }

        public UltraListViewSubItemColumn Column
        {
            get
            {
                UltraListView owner = this.item.Owner;
                return owner != null && this.index < owner.SubItemColumns.Count ? owner.SubItemColumns[this.index] : null;
            }
        }

        internal void ApplyLook(Font itemFont)
        {
            this.item.EnsureBaseSubItems(this.index + 2);
            ListViewItem.ListViewSubItem subItem = this.item.BaseSubItem(this.index + 1);
            Font font = this.Appearance.FontData.Resolve(itemFont);
            if (subItem.Font != font)
                subItem.Font = font;
        }
    }

    public class UltraListViewSubItemsCollection
    {
        private readonly UltraListViewItem item;
        private readonly List<UltraListViewSubItem> subItems = new List<UltraListViewSubItem>();

        internal UltraListViewSubItemsCollection(UltraListViewItem item) => this.item = item;

        /// <summary>The sub-item of a sub-item column; every column's sub-item exists.</summary>
        public UltraListViewSubItem this[int index]
        {
            get
            {
                while (this.subItems.Count <= index)
                    this.subItems.Add(new UltraListViewSubItem(this.item, this.subItems.Count));
                return this.subItems[index];
            }
        }

        internal UltraListViewSubItem Existing(int index) => index < this.subItems.Count ? this.subItems[index] : null;

        internal void ApplyLook(Font itemFont)
        {
            foreach (UltraListViewSubItem subItem in this.subItems)
                subItem.ApplyLook(itemFont);
        }
    }

    /// <summary>The list's items. Keys are unique: adding a second item with a key throws.</summary>
    public class UltraListViewItemsCollection : IEnumerable
    {
        private readonly UltraListView owner;

        internal UltraListViewItemsCollection(UltraListView owner) => this.owner = owner;

        public int Count { get { return this.owner.BaseItems.Count; } }
        public UltraListViewItem this[int index] { get { return (UltraListViewItem)this.owner.BaseItems[index]; } }

        public UltraListViewItem Add(UltraListViewItem item)
        {
            if (!string.IsNullOrEmpty(item.Key) && this.owner.BaseItems.ContainsKey(item.Key))
                throw new ArgumentException("An item with the key '" + item.Key + "' already exists.", "item");
            this.owner.BaseItems.Add(item);
            item.ApplyLook();
            this.owner.Quiet = true;
            item.Checked = item.CheckState == CheckState.Checked;
            this.owner.Quiet = false;
            return item;
        }

        public UltraListViewItem Add(string key, object value)
        {
            UltraListViewItem item = new UltraListViewItem(key);
            item.Value = value;
            return this.Add(item);
        }

        public int IndexOf(UltraListViewItem item) => this.owner.BaseItems.IndexOf(item);

        public void Remove(UltraListViewItem item)
        {
            this.owner.Quiet = true;
            try
            {
                this.owner.BaseItems.Remove(item);
            }
            finally
            {
                this.owner.Quiet = false;
            }
            this.owner.OnItemsRemoved();
        }

        public void RemoveAt(int index) => this.Remove(this[index]);

        public void Clear()
        {
            this.owner.Quiet = true;
            try
            {
                this.owner.BaseItems.Clear();
            }
            finally
            {
                this.owner.Quiet = false;
            }
            this.owner.OnItemsRemoved();
        }

        /// <summary>Enumerates a snapshot, so items may be removed meanwhile.</summary>
        public IEnumerator GetEnumerator()
        {
            UltraListViewItem[] snapshot = new UltraListViewItem[this.Count];
            this.owner.BaseItems.CopyTo(snapshot, 0);
            return snapshot.GetEnumerator();
        }
    }

    /// <summary>
    /// The selected items. Items removed from the list stay here until the current event is
    /// over, so code may remove the selected items one by one while indexing this collection.
    /// </summary>
    public class UltraListViewSelectedItemsCollection : IEnumerable
    {
        private readonly UltraListView owner;
        private readonly List<UltraListViewItem> items = new List<UltraListViewItem>();

        internal UltraListViewSelectedItemsCollection(UltraListView owner) => this.owner = owner;

        public int Count { get { return this.items.Count; } }
        public UltraListViewItem this[int index] { get { return this.items[index]; } }

        public void Add(UltraListViewItem item)
        {
            if (item == null || this.items.Contains(item))
                return;
            this.items.Add(item);
            if (item.ListView == this.owner)
            {
                this.owner.Quiet = true;
                item.Selected = true;
                this.owner.Quiet = false;
            }
            this.owner.RaiseSelectionChanged();
        }

        public void Clear()
        {
            this.items.Clear();
            this.owner.Quiet = true;
            foreach (ListViewItem item in this.owner.BaseItems)
            {
                if (item.Selected)
                    item.Selected = false;
            }
            this.owner.Quiet = false;
            this.owner.RaiseSelectionChanged();
        }

        public IEnumerator GetEnumerator() => this.items.ToArray().GetEnumerator();

        internal void SyncFromList()
        {
            this.items.Clear();
            foreach (ListViewItem item in this.owner.BaseItems)
            {
                if (item.Selected && item is UltraListViewItem)
                    this.items.Add((UltraListViewItem)item);
            }
        }

        internal void Purge()
        {
            this.items.RemoveAll(delegate(UltraListViewItem item) { return item.ListView != this.owner; });
        }
    }

    /// <summary>A read-only list of some of the list's items (a group's items).</summary>
    public class UltraListViewItemsSubsetCollection
    {
        private readonly List<UltraListViewItem> items;

        internal UltraListViewItemsSubsetCollection(List<UltraListViewItem> items) => this.items = items;

        public int Count { get { return this.items.Count; } }
        public UltraListViewItem this[int index] { get { return this.items[index]; } }

        public int IndexOf(UltraListViewItem item) => this.items.IndexOf(item);
    }
}
