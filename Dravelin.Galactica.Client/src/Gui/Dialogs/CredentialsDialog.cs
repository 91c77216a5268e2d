/*
 * A fixed-size modal form collects a user name and a masked password, and the caller reads
 * UserName and Password once it closes with OK. InitChildControls, TuneForm and Translate override
 * InvForm hooks: OK starts disabled and follows whether the user name box has text, and every
 * visible text comes from translations.
 */
using System;
using System.Windows.Forms;
using Dravelin.Shared.Forms;
using Dravelin.Shared.Forms.Globalization;
using Dravelin.Shared.Utils;

namespace Dravelin.Galactica.Client.Gui.Dialogs
{
	/// <summary>
	/// Asks for the user name and password the server uses to reach a host's files.
	/// </summary>
	public class CredentialsDialog : InvForm
	{
		private Dravelin.Shared.Forms.InvButton okButton;
		private Dravelin.Shared.Forms.InvButton cancelButton;
		private Dravelin.Shared.Forms.InvLabel userNameLabel;
		private Dravelin.Shared.Forms.InvTextBox userNameTextBox;
		private Dravelin.Shared.Forms.InvLabel passwordLabel;
		private Dravelin.Shared.Forms.InvTextBox passwordTextBox;

		public CredentialsDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.okButton = new Dravelin.Shared.Forms.InvButton();
			this.cancelButton = new Dravelin.Shared.Forms.InvButton();
			this.userNameLabel = new Dravelin.Shared.Forms.InvLabel();
			this.userNameTextBox = new Dravelin.Shared.Forms.InvTextBox();
			this.passwordLabel = new Dravelin.Shared.Forms.InvLabel();
			this.passwordTextBox = new Dravelin.Shared.Forms.InvTextBox();
			((System.ComponentModel.ISupportInitialize)(this.userNameTextBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.passwordTextBox)).BeginInit();
			this.SuspendLayout();
			// 
			// userNameLabel
			// 
			this.userNameLabel.Location = new System.Drawing.Point(12, 15);
			this.userNameLabel.Name = "userNameLabel";
			this.userNameLabel.Size = new System.Drawing.Size(90, 17);
			this.userNameLabel.TabIndex = 0;
			// 
			// userNameTextBox
			// 
			this.userNameTextBox.Location = new System.Drawing.Point(108, 12);
			this.userNameTextBox.Name = "userNameTextBox";
			this.userNameTextBox.Size = new System.Drawing.Size(163, 21);
			this.userNameTextBox.TabIndex = 1;
			// 
			// passwordLabel
			// 
			this.passwordLabel.Location = new System.Drawing.Point(12, 45);
			this.passwordLabel.Name = "passwordLabel";
			this.passwordLabel.Size = new System.Drawing.Size(90, 17);
			this.passwordLabel.TabIndex = 2;
			// 
			// passwordTextBox
			// 
			this.passwordTextBox.Location = new System.Drawing.Point(108, 42);
			this.passwordTextBox.Name = "passwordTextBox";
			this.passwordTextBox.PasswordChar = '*';
			this.passwordTextBox.Size = new System.Drawing.Size(163, 21);
			this.passwordTextBox.TabIndex = 3;
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(115, 76);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 4;
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(196, 76);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 5;
			// 
			// CredentialsDialog
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(283, 108);
			this.Controls.Add(this.userNameLabel);
			this.Controls.Add(this.userNameTextBox);
			this.Controls.Add(this.passwordLabel);
			this.Controls.Add(this.passwordTextBox);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CredentialsDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			((System.ComponentModel.ISupportInitialize)(this.userNameTextBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.passwordTextBox)).EndInit();
			this.ResumeLayout(false);
		}

		protected override void InitChildControls()
		{
			// OK turns on at the first character of the user name and off again when the box is
			// emptied; the password may stay empty.
			userNameTextBox.TextChanged += delegate { okButton.Enabled = userNameTextBox.Text.Length > 0; };
		}

		protected override void TuneForm()
		{
			okButton.Enabled = false;
		}

		public override void Translate()
		{
			okButton.Text = CommonStrings.GetButtonName("OK");
			cancelButton.Text = CommonStrings.GetButtonName("Cancel");
			userNameLabel.Text = Translator.GetString(this.GetType(), "UserNameLabel");
			passwordLabel.Text = Translator.GetString(this.GetType(), "PasswordLabel");
			this.Text = Translator.GetString(this.GetType(), "Title");
		}

		public string UserName
		{
			get { return userNameTextBox.Text; }
		}

		/// <summary>
		/// Returned as typed, which may be an empty string.
		/// </summary>
		public string Password
		{
			get { return passwordTextBox.Text; }
		}
	}
}
