// Stand-in for the Infragistics WinForms controls (a UI library no registry serves), built on plain
// WinForms. This file: Infragistics.Win.UltraWinEditors - text, combo, option set, check, numeric
// and date editors.

using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinMaskedEdit;

namespace Infragistics.Win.UltraWinEditors
{
    /// <summary>Text box; ValueChanged is raised with TextChanged, on every keystroke.</summary>
    public class UltraTextEditor : TextBox, ISupportInitialize
    {
        public event EventHandler ValueChanged;

        public UltraTextEditor() => this.Appearance = Appearance.Attach(null, null, this.OnAppearanceChanged);

        public bool SupportThemes { get; set; }
        public bool FlatMode { get; set; }
        public bool AlwaysInEditMode { get; set; }
        public Appearance Appearance { get; }

        /// <summary>Buttons shown at the right edge; none are added by this stand-in's users.</summary>
        public EditorButtonsCollection ButtonsRight { get; } = new EditorButtonsCollection();
        public ScrollBars Scrollbars { get { return this.ScrollBars; } set { this.ScrollBars = value; } }

        /// <summary>
        /// A multi-line editor keeps the height it was given before it was shown, however low (mono's
        /// text box grows to a line's height when its window is made).
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            int height = this.Height;
            base.OnHandleCreated(e);
            if (this.Multiline && this.Height != height)
                this.Height = height;
        }

        public void BeginInit() { }

        public void EndInit() { }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            this.ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnAppearanceChanged(object sender, EventArgs e)
        {
            Appearance.ApplyBackColor(this, this.Appearance.BackColor);
            Appearance.ApplyForeColor(this, this.Appearance.ForeColor);
        }
    }

    /// <summary>A button inside an editor.</summary>
    public class EditorButtonBase
    {
        public Appearance Appearance { get; } = new Appearance();
    }

    public class EditorButtonsCollection : IEnumerable
    {
        private readonly ArrayList buttons = new ArrayList();

        public IEnumerator GetEnumerator() => this.buttons.GetEnumerator();
    }

    /// <summary>Combo box of value list items; Value is the DataValue of the chosen item.</summary>
    public class UltraComboEditor : ComboBox, ISupportInitialize
    {
        private DropDownStyle dropDownStyle;

        public UltraComboEditor()
        {
            this.Appearance = Appearance.Attach(null, null, this.OnAppearanceChanged);
            this.Items.Changed += this.OnItemsChanged;
        }

        public bool SupportThemes { get; set; }
        public bool FlatMode { get; set; }
        public bool Nullable { get; set; }
        public UIElementButtonStyle ButtonStyle { get; set; }
        public IUIElementDrawFilter DrawFilter { get; set; }
        public Appearance Appearance { get; }
        public Appearance ItemAppearance { get; } = new Appearance();
        public new ValueListItemsCollection Items { get; } = new ValueListItemsCollection();

        public new DropDownStyle DropDownStyle
        {
            get { return this.dropDownStyle; }
            set
            {
                this.dropDownStyle = value;
                base.DropDownStyle = ComboBoxStyle.DropDown;
            }
        }

        /// <summary>
        /// DataValue of the selected item (or of the item whose text was typed); setting it selects
        /// the item with that DataValue.
        /// </summary>
        public object Value
        {
            get
            {
                int index = this.SelectedIndex;
                if (index < 0)
                {
                    foreach (ValueListItem item in this.Items)
                    {
                        if (item.DisplayText == this.Text)
                            return item.DataValue;
                    }
                    return string.IsNullOrEmpty(this.Text) ? null : this.Text;
                }
                return this.Items[index].DataValue;
            }
            set
            {
                int index = this.Items.IndexOfValue(value);
                this.SelectedIndex = index;
                if (index < 0)
                    this.Text = value == null ? string.Empty : value.ToString();
            }
        }

        public void BeginInit() { }

        public void EndInit() { }

        private void OnItemsChanged(object sender, EventArgs e)
        {
            int selected = this.SelectedIndex;
            this.BeginUpdate();
            base.Items.Clear();
            foreach (ValueListItem item in this.Items)
                base.Items.Add(item);
            this.EndUpdate();
            if (selected >= 0 && selected < base.Items.Count)
                this.SelectedIndex = selected;
        }

        private void OnAppearanceChanged(object sender, EventArgs e)
        {
            Appearance.ApplyBackColor(this, this.Appearance.BackColor);
            Appearance.ApplyForeColor(this, this.Appearance.ForeColor);
        }
    }

    /// <summary>
    /// Group of radio buttons, one per value list item. CheckedIndex may be set before the items
    /// are added; it is applied once they exist. ValueChanged follows every change of the checked
    /// item, by the user or by code.
    /// </summary>
    public class UltraOptionSet : Control, ISupportInitialize
    {
        private Appearance itemAppearance = new Appearance();
        private int checkedIndex = -1;
        private int itemSpacingVertical;
        private bool updating;

        public event EventHandler ValueChanged;

        public UltraOptionSet()
        {
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.Appearance = Appearance.Attach(null, null, this.OnAppearanceChanged);
            this.Items.Changed += this.OnItemsChanged;
        }

        public bool SupportThemes { get; set; }
        public bool FlatMode { get; set; }
        public UIElementBorderStyle BorderStyle { get; set; }
        public IUIElementDrawFilter DrawFilter { get; set; }
        public int TextIndentation { get; set; }

        public int ItemSpacingVertical
        {
            get { return this.itemSpacingVertical; }
            set { this.itemSpacingVertical = value; this.PerformLayout(); }
        }

        public Appearance Appearance { get; }

        public Appearance ItemAppearance
        {
            get { return this.itemAppearance; }
            set { this.itemAppearance = value ?? new Appearance(); }
        }

        public ValueListItemsCollection Items { get; } = new ValueListItemsCollection();

        public int CheckedIndex
        {
            get { return this.checkedIndex < this.Items.Count ? this.checkedIndex : -1; }
            set
            {
                if (value == this.checkedIndex)
                    return;
                this.checkedIndex = value;
                this.UpdateRadios();
                this.OnValueChanged(EventArgs.Empty);
            }
        }

        public ValueListItem CheckedItem
        {
            get
            {
                int index = this.CheckedIndex;
                return index >= 0 ? this.Items[index] : null;
            }
        }

        /// <summary>DataValue of the checked item; setting it checks the item with that DataValue.</summary>
        public object Value
        {
            get
            {
                ValueListItem item = this.CheckedItem;
                return item != null ? item.DataValue : null;
            }
            set { this.CheckedIndex = this.Items.IndexOfValue(value); }
        }

        public void BeginInit() { }

        public void EndInit() { }

        protected virtual void OnValueChanged(EventArgs e) => this.ValueChanged?.Invoke(this, e);

        private void OnItemsChanged(object sender, EventArgs e)
        {
            this.SuspendLayout();
            while (this.Controls.Count < this.Items.Count)
            {
                RadioButton radio = new RadioButton();
                radio.BackColor = Color.Transparent;
                radio.ForeColor = this.ForeColor;
                radio.TabStop = this.Controls.Count == 0;
                radio.CheckedChanged += this.OnRadioCheckedChanged;
                this.Controls.Add(radio);
            }
            for (int i = 0; i < this.Items.Count; i++)
                this.Controls[i].Text = this.Items[i].DisplayText;
            this.ResumeLayout(true);
            this.UpdateRadios();
        }

        private void UpdateRadios()
        {
            this.updating = true;
            try
            {
                for (int i = 0; i < this.Controls.Count; i++)
                {
                    ((RadioButton)this.Controls[i]).Checked = i == this.checkedIndex;
                }
            }
            finally
            {
                this.updating = false;
            }
        }

        private void OnRadioCheckedChanged(object sender, EventArgs e)
        {
            RadioButton radio = (RadioButton)sender;
            if (this.updating || !radio.Checked)
                return;
            this.CheckedIndex = this.Controls.IndexOf(radio);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            int y = 0;
            int height = Math.Max(this.Font.Height + 4, 17);
            foreach (Control radio in this.Controls)
            {
                radio.SetBounds(0, y, this.ClientSize.Width, height);
                y += height + this.itemSpacingVertical;
            }
            base.OnLayout(levent);
        }

        private void OnAppearanceChanged(object sender, EventArgs e)
        {
            Appearance.ApplyBackColor(this, this.Appearance.BackColor);
            Appearance.ApplyForeColor(this, this.Appearance.ForeColor);
            foreach (Control radio in this.Controls)
                radio.ForeColor = this.ForeColor;
        }
    }

    /// <summary>
    /// Check box; Checked, CheckState and both change events come from the WinForms check box and
    /// are raised for changes made by code as well.
    /// </summary>
    public class UltraCheckEditor : CheckBox { }

    /// <summary>Numeric up-down whose Value is a boxed Int32.</summary>
    public class UltraNumericEditor : NumericUpDown
    {
        public event ValidationErrorEventHandler ValidationError;

        public ButtonDisplayStyle SpinButtonDisplayStyle { get; set; }
        public object MinValue { get { return (int)this.Minimum; } set { this.Minimum = Convert.ToDecimal(value); } }
        public object MaxValue { get { return (int)this.Maximum; } set { this.Maximum = Convert.ToDecimal(value); } }

        public new object Value
        {
            get { return (int)base.Value; }
            set { base.Value = Math.Max(this.Minimum, Math.Min(this.Maximum, Convert.ToDecimal(value))); }
        }

        /// <summary>
        /// Text that is not a number in range raises ValidationError before the box puts back a
        /// valid value.
        /// </summary>
        protected override void ValidateEditText()
        {
            decimal typed;
            bool valid = decimal.TryParse(this.Text, out typed) && typed >= this.Minimum && typed <= this.Maximum;
            ValidationErrorEventHandler handler = this.ValidationError;
            if (!valid && handler != null)
            {
                ValidationErrorEventArgs e = new ValidationErrorEventArgs();
                handler(this, e);
                if (e.RetainFocus && this.CanFocus)
                    this.BeginInvoke(new MethodInvoker(delegate { this.Focus(); }));
            }
            base.ValidateEditText();
        }
    }

    /// <summary>Date picker (short date); Value is the picked DateTime.</summary>
    public class UltraDateTimeEditor : DateTimePicker, ISupportInitialize
    {
        public UltraDateTimeEditor() => this.Format = DateTimePickerFormat.Short;

        public DateTime DateTime { get { return base.Value; } set { base.Value = this.Clamp(value); } }
        public new object Value { get { return base.Value; } set { base.Value = this.Clamp(Convert.ToDateTime(value)); } }

        public void BeginInit() { }

        public void EndInit() { }

        private DateTime Clamp(DateTime value)
        {
            return value < this.MinDate ? this.MinDate : (value > this.MaxDate ? this.MaxDate : value);
        }
    }
}
