// Stand-in for the Infragistics WinForms controls (a UI library no registry serves), built on plain
// WinForms. This file: Infragistics.Win.UltraWinMaskedEdit - the masked editor used as a time box
// and the validation error event.

using System;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinMaskedEdit
{
    public enum EditAsType { Default, Custom }

    public class ValidationErrorEventArgs : EventArgs
    {
        public ValidationErrorEventArgs() => this.RetainFocus = true;

        /// <summary>Whether the editor keeps the focus after the error.</summary>
        public bool RetainFocus { get; set; }
    }

    public delegate void ValidationErrorEventHandler(object sender, ValidationErrorEventArgs e);

    /// <summary>
    /// Time editor: Value is a DateTime whose time of day the user edits. Any DateTime may be
    /// given, also dates the picker itself cannot show.
    /// </summary>
    public class UltraMaskedEdit : DateTimePicker
    {
        private DateTime value = DateTime.Today;
        private bool settingPicker;

        public UltraMaskedEdit()
        {
            this.Format = DateTimePickerFormat.Time;
            this.ShowUpDown = true;
            this.SetPicker();
        }

        public EditAsType EditAs { get; set; }

        public new object Value
        {
            get { return this.value; }
            set
            {
                DateTime newValue = Convert.ToDateTime(value);
                if (newValue == this.value)
                    return;
                this.value = newValue;
                if (!this.SetPicker())
                    this.OnValueChanged(EventArgs.Empty);
            }
        }

        /// <summary>Text that is not a time (such as a mask placeholder) is ignored.</summary>
        public override string Text
        {
            get { return base.Text; }
            set
            {
                DateTime parsed;
                if (DateTime.TryParse(value, out parsed))
                    this.Value = parsed;
            }
        }

        protected override void OnValueChanged(EventArgs eventargs)
        {
            if (!this.settingPicker)
                this.value = this.value.Date + base.Value.TimeOfDay;
            base.OnValueChanged(eventargs);
        }

        /// <summary>
        /// Shows the time of day of the value; true when the picker changed (and so raised
        /// ValueChanged).
        /// </summary>
        private bool SetPicker()
        {
            DateTime shown = DateTime.Today + this.value.TimeOfDay;
            if (base.Value == shown)
                return false;
            this.settingPicker = true;
            try
            {
                base.Value = shown;
            }
            finally
            {
                this.settingPicker = false;
            }
            return true;
        }
    }
}
