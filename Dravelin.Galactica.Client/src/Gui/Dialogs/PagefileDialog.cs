/*
 * Shows a dialog for editing a PagefileSettings object: an enable flag plus minimum and maximum
 * sizes in Mb. TuneForm loads the controls from the settings through UpdateControls. Each change
 * handler writes its control's value into the settings and recomputes which buttons are usable.
 * The Default button resets the settings and then reloads the controls from them. OK and Cancel
 * close the dialog through the DialogResult set on each button.
 */
using System;
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;
using Dravelin.Shared.Forms;
using Dravelin.Shared.Forms.Globalization;
using Dravelin.Shared.Utils;
using Dravelin.Galactica.Server.Projects;
using System.Text;



namespace Dravelin.Galactica.Client.Gui.Dialogs
{
	public class PagefileDialog : InvForm
	{
		private System.ComponentModel.IContainer components;

		private InvCheckBox enableCheckBox;
		private InvLabel minimumLabel;
		private InvLabel maximumLabel;
		private InvNumericBox minimumUpDown;
		private InvNumericBox maximumUpDown;
		private InvButton okButton;
		private InvButton cancelButton;
		private InvButton defaultButton;

		/// <summary>
		/// Must not be null, since UpdateControls and every change handler dereference it.
		/// </summary>
		private PagefileSettings pagefileSettings;

		protected override void Dispose(bool disposing) 
		{
			if (disposing)
			{
				if ( components != null )
					components.Dispose();
			}

			// The base form is disposed whether or not managed components were released.
			base.Dispose( disposing );
		}

		#region WindowsFormsDesigner

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PagefileDialog));

			this.enableCheckBox = new InvCheckBox();
			this.minimumLabel = new InvLabel();
			this.maximumLabel = new InvLabel();
			this.minimumUpDown = new InvNumericBox();
			this.maximumUpDown = new InvNumericBox();
			this.okButton = new InvButton();
			this.cancelButton = new InvButton();
			this.defaultButton = new InvButton();
			((System.ComponentModel.ISupportInitialize)(this.minimumUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.maximumUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// enableCheckBox
			// 
			this.enableCheckBox.Location = new System.Drawing.Point(12, 12);
			this.enableCheckBox.Name = "enableCheckBox";
			this.enableCheckBox.Size = new System.Drawing.Size(99, 17);
			this.enableCheckBox.TabIndex = 0;
			this.enableCheckBox.Text = "Enable pagefile";
			this.enableCheckBox.CheckedChanged += new System.EventHandler(this.EnableCheckBoxCheckedChanged);
			// 
			// minimumLabel
			// 
			this.minimumLabel.Location = new System.Drawing.Point(9, 42);
			this.minimumLabel.Name = "minimumLabel";
			this.minimumLabel.Size = new System.Drawing.Size(100, 14);
			this.minimumLabel.TabIndex = 1;
			this.minimumLabel.Text = "Minimum size (Mb)";
			// 
			// maximumLabel
			// 
			this.maximumLabel.Location = new System.Drawing.Point(9, 73);
			this.maximumLabel.Name = "maximumLabel";
			this.maximumLabel.Size = new System.Drawing.Size(103, 14);
			this.maximumLabel.TabIndex = 2;
			this.maximumLabel.Text = "Maximum size (Mb)";
			// 
			// minimumUpDown
			// 
			this.minimumUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.minimumUpDown.Location = new System.Drawing.Point(110, 40);
			this.minimumUpDown.MaxValue = 10000;
			this.minimumUpDown.MinValue = 0;
			this.minimumUpDown.Name = "minimumUpDown";
			this.minimumUpDown.Size = new System.Drawing.Size(170, 21);
			this.minimumUpDown.TabIndex = 3;
			this.minimumUpDown.ValueChanged += new System.EventHandler(this.MinimumUpDownValueChanged);
			// 
			// maximumUpDown
			// 
			this.maximumUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.maximumUpDown.Location = new System.Drawing.Point(110, 71);
			this.maximumUpDown.MaxValue = 10000;
			this.maximumUpDown.MinValue = 0;
			this.maximumUpDown.Name = "maximumUpDown";
			this.maximumUpDown.Size = new System.Drawing.Size(170, 21);
			this.maximumUpDown.TabIndex = 4;
			this.maximumUpDown.ValueChanged += new System.EventHandler(this.MaximumUpDownValueChanged);
			// 
			// okButton
			// 
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(124, 106);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 5;
			this.okButton.Text = "okButton";
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(205, 106);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 6;
			this.cancelButton.Text = "cancelButton";
			// 
			// defaultButton
			// 
			this.defaultButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.defaultButton.Location = new System.Drawing.Point(12, 106);
			this.defaultButton.Name = "defaultButton";
			this.defaultButton.Size = new System.Drawing.Size(75, 23);
			this.defaultButton.TabIndex = 7;
			this.defaultButton.Text = "defaultButton";
			this.defaultButton.Click += new System.EventHandler(this.DefaultButtonClick);
			// 
			// PagefileDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(292, 141);
			this.Controls.Add(this.defaultButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.maximumUpDown);
			this.Controls.Add(this.minimumUpDown);
			this.Controls.Add(this.maximumLabel);
			this.Controls.Add(this.minimumLabel);
			this.Controls.Add(this.enableCheckBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PagefileDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Pagefile Settings";
			((System.ComponentModel.ISupportInitialize)(this.minimumUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.maximumUpDown)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion WindowsFormsDesigner

		/// <summary>
		/// The dialog edits the passed object in place: every change is written into it as the user
		/// makes it, so the caller sees the edits whether OK or Cancel closes the dialog.
		/// </summary>
		public PagefileDialog(PagefileSettings settings)
		{
			this.pagefileSettings = settings;
			// This only builds the controls; they receive their values later, in TuneForm.
			this.InitializeComponent();
		}

		public override void Translate()
		{
			base.Translate();

			this.okButton.Text = CommonStrings.GetButtonName("OK");
			this.cancelButton.Text = CommonStrings.GetButtonName("Cancel");

			// The Default button text and the caption are looked up by this dialog's type.
			this.defaultButton.Text = Translator.GetString(this.GetType(), "DefaultButtonText");
			this.Text = Translator.GetString(this.GetType(), "Header");
		}

		protected override void TuneForm()
		{
			base.TuneForm();

			// The controls are loaded from the settings here, after the base form setup.
			this.UpdateControls();
		}

		public PagefileSettings Settings
		{
			get
			{
				return this.pagefileSettings;
			}
		}

		private void EnableCheckBoxCheckedChanged(object sender, System.EventArgs e)
		{
			this.pagefileSettings.Enabled = this.enableCheckBox.Checked;

			// The size labels and boxes follow the checkbox, so sizes cannot be edited while the
			// pagefile is disabled.
			this.minimumLabel.Enabled = this.maximumLabel.Enabled = this.minimumUpDown.Enabled = this.maximumUpDown.Enabled =
				this.enableCheckBox.Checked;

			this.UpdateButtons();
		}

		private void MinimumUpDownValueChanged(object sender, System.EventArgs e)
		{
			// The designer limits both boxes to 0–10000, so the cast to int cannot overflow.
			this.pagefileSettings.MinimumSize = (int)this.minimumUpDown.Value;

			this.UpdateButtons();
		}

		private void MaximumUpDownValueChanged(object sender, System.EventArgs e)
		{
			// Same 0–10000 range as the minimum box.
			this.pagefileSettings.MaximumSize = (int)this.maximumUpDown.Value;

			this.UpdateButtons();
		}

		private void DefaultButtonClick(object sender, System.EventArgs e)
		{
			// SetDefault changes only the settings; UpdateControls then pushes them into the
			// controls, whose handlers write them back.
			this.pagefileSettings.SetDefault();

			this.UpdateControls();
		}

		private void UpdateButtons()
		{
			// OK is blocked only when the pagefile is enabled and minimum exceeds maximum, e.g.
			// 512 over 256. Equal sizes are allowed, and sizes are ignored while the pagefile is
			// disabled.
			this.okButton.Enabled = !(this.enableCheckBox.Checked &&
				(int)this.minimumUpDown.Value > (int)this.maximumUpDown.Value);

			// Default is greyed out while the settings already equal their defaults.
			this.defaultButton.Enabled = !this.pagefileSettings.Default;
		}

		private void UpdateControls()
		{
			// Setting Checked and Value below fires the change handlers, which write the same
			// values back into the settings and refresh the buttons.
			this.enableCheckBox.Checked = this.pagefileSettings.Enabled;

			this.minimumLabel.Enabled = this.maximumLabel.Enabled = this.minimumUpDown.Enabled = this.maximumUpDown.Enabled = 
				this.enableCheckBox.Checked;

			this.minimumUpDown.Value = this.pagefileSettings.MinimumSize;
			this.maximumUpDown.Value = this.pagefileSettings.MaximumSize;

			// A final refresh once all three controls hold the settings' values.
			this.UpdateButtons();
		}
	}

}
