/*
 * Lets the user enter a new mask or edit one entry of a list of masks supplied by the caller. The
 * constructor stores the list and the index being edited, and OnLoad copies that entry into the
 * text box. OnMaskTextBoxTextChanged keeps OK enabled only for non-empty text without spaces. On
 * OK, a new value closes with OK and the unchanged edited entry closes with Cancel. A copy of any
 * other entry shows an error and leaves the dialog open.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using Dravelin.Shared.Forms;
using Dravelin.Shared.Forms.Globalization;
using Dravelin.Shared.Utils;

namespace Dravelin.Galactica.Client.Gui.Dialogs
{

	
	public class JunkMaskDialog : InvForm
	{
		/// <summary>
		/// -1 means a new mask is being added. Any other value is an index into existingValues
		/// naming the entry under edit.
		/// </summary>
		private int editedIndex = -1;
		private Dravelin.Shared.Forms.InvButton okButton;
		private Dravelin.Shared.Forms.InvButton cancelButton;
		private Dravelin.Shared.Forms.InvTextBox maskTextBox;
		private Dravelin.Shared.Forms.InvLabel maskLabel;
		private ArrayList existingValues;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(JunkMaskDialog));
			this.okButton = new Dravelin.Shared.Forms.InvButton();
			this.cancelButton = new Dravelin.Shared.Forms.InvButton();
			this.maskTextBox = new Dravelin.Shared.Forms.InvTextBox();
			this.maskLabel = new Dravelin.Shared.Forms.InvLabel();
			((System.ComponentModel.ISupportInitialize)(this.maskTextBox)).BeginInit();
			this.SuspendLayout();
			// 
			// okButton
			// 
			this.okButton.Location = new System.Drawing.Point(115, 62);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 4;
			this.okButton.Text = "okButton";
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(196, 62);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 5;
			this.cancelButton.Text = "cancelButton";
			// 
			// maskTextBox
			// 
			this.maskTextBox.Location = new System.Drawing.Point(12, 35);
			this.maskTextBox.Name = "maskTextBox";
			this.maskTextBox.Size = new System.Drawing.Size(259, 21);
			this.maskTextBox.TabIndex = 6;
			// 
			// maskLabel
			// 
			this.maskLabel.Location = new System.Drawing.Point(12, 12);
			this.maskLabel.Name = "maskLabel";
			this.maskLabel.Size = new System.Drawing.Size(100, 17);
			this.maskLabel.TabIndex = 7;
			this.maskLabel.Text = "maskLabel";
			// 
			// JunkMaskDialog
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(283, 93);
			this.Controls.Add(this.maskLabel);
			this.Controls.Add(this.maskTextBox);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "JunkMaskDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Junk File Mask";
			((System.ComponentModel.ISupportInitialize)(this.maskTextBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		private System.ComponentModel.IContainer components;

		
		/// <summary>
		/// Constructor used to call the Add dialog
		/// </summary>
		/// <param name="existingValues">A collection of existing masks</param>
		public JunkMaskDialog(System.Collections.ArrayList existingValues, int editedIndex)
		{
			this.existingValues = existingValues;
			this.editedIndex = editedIndex;
			InitializeComponent();
		}

		protected override void InitChildControls()
		{
			okButton.Click += new EventHandler(OkButtonClicked);
			maskTextBox.TextChanged += new EventHandler(OnMaskTextBoxTextChanged);
		}
		protected override void TuneForm()
		{
			// Checks only that the box is non-empty. The no-space rule is applied by
			// OnMaskTextBoxTextChanged once the text changes.
			okButton.Enabled = maskTextBox.Text.Length > 0;
		}
		public override void Translate()
		{
			okButton.Text = CommonStrings.GetButtonName("OK");
			cancelButton.Text = CommonStrings.GetButtonName("Cancel");
			maskLabel.Text = Translator.GetString(this.GetType(), "JunkMaskLabelText");
			this.Text = Translator.GetString(this.GetType(), "JunkMaskDialogHeader");
		}
		#region Properties

		public string Mask
		{
			get
			{
				return maskTextBox.Text;
			}
		}

		#endregion

		#region Event Handlers
		/// <summary>
		/// This method processes the click event of OK button.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		

		private void OkButtonClicked(object sender, EventArgs e)
		{
			// ArrayList.IndexOf compares with string equality, so the match is exact and
			// case-sensitive: "*.TMP" counts as new when the list holds only "*.tmp".
			int index  = existingValues.IndexOf(maskTextBox.Text);
			if (index == -1) 
			{
				DialogResult = DialogResult.OK;
				Close();
			} 
			else 
			{
				//current mask is the edited one
				if (index == editedIndex) 
				{
					// Example: list {"*.tmp", "*.bak"}, editedIndex 1 and text "*.bak" give index
					// 1, so nothing changed and Cancel tells the caller there is nothing to store.
					DialogResult = DialogResult.Cancel;
					Close();
				}
				else 
				{
					InvMessageBox.ShowError(
						this, Translator.GetString(this.GetType(), "ExistingMaskError"),
						Translator.GetString(this.GetType(), "ExistingMaskErrorHeader"));
				}
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			if (editedIndex > -1)
			{
				maskTextBox.Text = (string)existingValues[editedIndex];
			}
		}
		private void OnMaskTextBoxTextChanged(object sender, EventArgs e)
		{
			string text = maskTextBox.Text;
			bool enabled = text.Length > 0;
			if (enabled)
			{
				// Any space disables OK, e.g. "*.tmp *.bak".
				enabled = text.IndexOf(' ') == -1;
			}
			okButton.Enabled = enabled;
		}
		
		#endregion
		
	}
}
