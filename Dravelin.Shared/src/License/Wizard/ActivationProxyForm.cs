/*
 * Edits the activation proxy kept in InvApplication.UserSettings through a modal dialog.
 * InitChildControls loads the saved ActivationProxySettings into the text boxes, decrypting the
 * password, and UpdateUI enables or disables the fields to follow the check box. When the dialog
 * closes with OK, OnClosing parses the address with ProxyRegex, encrypts the password, writes the
 * settings and saves them. If the box is unchecked, it sets the settings to null and saves
 * instead. A malformed address cancels the close and saves nothing.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using Dravelin.Shared.Forms;
using Dravelin.Shared.Forms.Globalization;
using Dravelin.Shared.Utils;
using Infragistics.Win;
using Infragistics.Win.UltraWinEditors;
using Dravelin.Shared;
using Dravelin.Shared.Forms.Drawing;
using Dravelin.Shared.License.Wizard;

namespace Dravelin.Shared.License.Wizard
{
    /// <summary>
    /// Dialog that edits the activation proxy in the user settings. Settings are written only when
    /// it closes with OK.
    /// </summary>
    class ActivationProxyForm : InvForm
    {
        IContainer components;

        /// <summary>
        /// Each of these controls is created in InitializeComponent. The three text boxes are read
        /// back in OnClosing, and the labels and boxes are toggled together by UpdateUI.
        /// </summary>
        InvTextBox textProxyAddress;
        InvTextBox textUsername;
        InvTextBox textPassword;
        InvButton buttonOk;
        InvButton buttonCancel;
        InvLabel labelProxy;
        InvLabel labelUsername;
        InvLabel labelPassword;
        /// <summary>
        /// OnClosing reads only this checked state to choose its branch. Checked means parse and
        /// save the fields, and unchecked means set the stored settings to null.
        /// </summary>
        InvCheckBox checkUseProxy;

        /// <summary>
        /// The host group is greedy, so the last colon splits off the port. "proxy.local:8080"
        /// gives host "proxy.local" and port 8080, and "[::1]:3128" gives host "[::1]" and port
        /// 3128. The port must be digits only.
        /// </summary>
        static readonly Regex ProxyRegex = new Regex("^(?<host>.+):(?<port>\\d+)$", RegexOptions.Compiled);

        /// <summary>
        /// InitializeComponent builds the controls with placeholder texts such as
        /// "textProxyAddress", which InitChildControls and Translate overwrite.
        /// </summary>
        public ActivationProxyForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Copies the saved proxy into the controls. With saved Host "proxy.local", Port 8080 and
        /// an encrypted password, the address box shows "proxy.local:8080" and the password box
        /// shows the decrypted text.
        /// </summary>
        protected override void InitChildControls()
        {
            // A non-null settings object is the only "proxy on" flag. Null means no proxy.
            bool useProxy = (InvApplication.UserSettings.ActivationProxySettings != null);
            if (useProxy)
            {
                string proxyHost = InvApplication.UserSettings.ActivationProxySettings.Host;
                int port = InvApplication.UserSettings.ActivationProxySettings.Port;
                // This rebuilds "host:port" so the same text parses back through ProxyRegex on OK.
                textProxyAddress.Text = string.Format("{0}:{1}", proxyHost, port);
                textUsername.Text = InvApplication.UserSettings.ActivationProxySettings.Username;
                string encryptedPassword = InvApplication.UserSettings.ActivationProxySettings.Password;
                // The stored password is encrypted. An empty stored value means no password and
                // skips decryption.
                textPassword.Text = (!string.IsNullOrEmpty(encryptedPassword) ? PasswordCryptographer.DecryptPassword(encryptedPassword) : string.Empty);
            }
            else
            {
                textProxyAddress.Text = string.Empty;
                textUsername.Text = string.Empty;
                textPassword.Text = string.Empty;
            }
            checkUseProxy.Checked = useProxy;
            // This sets field enablement for the loaded state directly, without relying on
            // CheckedChanged.
            UpdateUI();
        }

        /// <summary>
        /// Only the check box is wired. Typing in the text boxes changes nothing until OnClosing
        /// reads them.
        /// </summary>
        protected override void InitEventHandlers()
        {
            checkUseProxy.CheckedChanged += OnUseProxyCheckedChanged;
        }

        /// <summary>
        /// The base style is applied first, then the three field captions are made bold, so the
        /// later assignment wins.
        /// </summary>
        public override void ApplyStyle()
        {
            base.ApplyStyle();
            labelProxy.Font = InvFont.Bold;
            labelUsername.Font = InvFont.Bold;
            labelPassword.Font = InvFont.Bold;
        }

        /// <summary>
        /// Form-specific strings are looked up by this type and a key, while the button captions
        /// come from the shared CommonStrings names.
        /// </summary>
        public override void Translate()
        {
            Text = Translator.GetString(GetType(), "Title");
            checkUseProxy.Text = Translator.GetString(GetType(), "checkUseProxy");
            labelProxy.Text = Translator.GetString(GetType(), "labelProxy");
            labelUsername.Text = Translator.GetString(GetType(), "labelUsername");
            labelPassword.Text = Translator.GetString(GetType(), "labelPassword");
            buttonOk.Text = CommonStrings.GetButtonName("OK");
            buttonCancel.Text = CommonStrings.GetButtonName("Cancel");
            ToolTipManager.SetToolTip(textProxyAddress, new InvToolTipInfo(CommonStrings.GetToolTipText(GetType(), "textProxyAddress")));
            ToolTipManager.SetToolTip(textUsername, new InvToolTipInfo(CommonStrings.GetToolTipText(GetType(), "textUsername")));
            ToolTipManager.SetToolTip(textPassword, new InvToolTipInfo(CommonStrings.GetToolTipText(GetType(), "textPassword")));
        }

        void OnUseProxyCheckedChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// The OK button carries DialogResult OK and is also the AcceptButton, so clicking it or
        /// pressing Enter reaches the save logic below.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // The base handler runs before validation, so it sees the close before e.Cancel may be
            // set below.
            base.OnClosing(e);
            // Cancel, Escape or the close box leave the saved settings untouched.
            if (DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                if (checkUseProxy.Checked)
                {
                    // The match covers the whole text, so "proxy.local" with no port,
                    // "proxy.local:" and "proxy.local:80a" all fail and take the warning branch.
                    Match match = ProxyRegex.Match(textProxyAddress.Text);
                    if (match.Success)
                    {
                        // The stored object is reused when there is one.
                        if (InvApplication.UserSettings.ActivationProxySettings == null)
                            InvApplication.UserSettings.ActivationProxySettings = new ProxySettings();
                        InvApplication.UserSettings.ActivationProxySettings.Host = match.Groups["host"].Value;
                        // The port group holds digits only, so int.Parse receives text such as
                        // "3128".
                        InvApplication.UserSettings.ActivationProxySettings.Port = int.Parse(match.Groups["port"].Value);
                        // The username is stored as typed, including an empty string.
                        InvApplication.UserSettings.ActivationProxySettings.Username = textUsername.Text;
                        // An empty password is stored as empty, not encrypted, which matches the
                        // check in InitChildControls.
                        InvApplication.UserSettings.ActivationProxySettings.Password = (!string.IsNullOrEmpty(textPassword.Text) ? PasswordCryptographer.EncryptPassword(textPassword.Text) : string.Empty);
                        // Saves all four values at once, after every field has been assigned.
                        InvApplication.UserSettings.Save();
                    }
                    else
                    {
                        // The message key is passed without a type, unlike the form-specific
                        // strings in Translate.
                        InvMessageBox.ShowWarning(this, Translator.GetString("MW_InvalidProxy"));
                        // Cancelling the close keeps the dialog open for correction, and nothing
                        // is saved.
                        e.Cancel = true;
                    }
                }
                else
                {
                    // Unchecking discards host, username and password entirely.
                    InvApplication.UserSettings.ActivationProxySettings = null;
                    // Saves the cleared setting, so InitChildControls next shows the box unchecked
                    // and the fields empty.
                    InvApplication.UserSettings.Save();
                }
            }
        }

        /// <summary>
        /// When the proxy is off, fields are disabled but not cleared. The typed values are dropped
        /// only if OK is pressed with the box unchecked.
        /// </summary>
        void UpdateUI()
        {
            // Labels and inputs share one flag, so each caption greys out together with its box.
            bool useProxy = checkUseProxy.Checked;
            labelProxy.Enabled = useProxy;
            labelUsername.Enabled = useProxy;
            labelPassword.Enabled = useProxy;
            textProxyAddress.Enabled = useProxy;
            textUsername.Enabled = useProxy;
            textPassword.Enabled = useProxy;
        }

        /// <summary>
        /// Disposes the designer component container when one exists, then defers to the base
        /// Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.textProxyAddress = new InvTextBox();
            this.textUsername = new InvTextBox();
            this.textPassword = new InvTextBox();
            this.buttonOk = new InvButton();
            this.buttonCancel = new InvButton();
            this.labelProxy = new InvLabel();
            this.labelUsername = new InvLabel();
            this.labelPassword = new InvLabel();
            this.checkUseProxy = new InvCheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.textProxyAddress)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textUsername)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textPassword)).BeginInit();
            this.SuspendLayout();
            // 
            // textProxyAddress
            // 
            this.textProxyAddress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textProxyAddress.Location = new System.Drawing.Point(12, 59);
            this.textProxyAddress.Name = "textProxyAddress";
            this.textProxyAddress.Size = new System.Drawing.Size(308, 21);
            this.textProxyAddress.TabIndex = 2;
            this.textProxyAddress.Text = "textProxyAddress";
            // 
            // textUsername
            // 
            this.textUsername.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textUsername.Location = new System.Drawing.Point(12, 107);
            this.textUsername.Name = "textUsername";
            this.textUsername.Size = new System.Drawing.Size(308, 21);
            this.textUsername.TabIndex = 4;
            this.textUsername.Text = "textUsername";
            // 
            // textPassword
            // 
            this.textPassword.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textPassword.Location = new System.Drawing.Point(12, 155);
            this.textPassword.Name = "textPassword";
            this.textPassword.PasswordChar = '*';
            this.textPassword.Size = new System.Drawing.Size(308, 21);
            this.textPassword.TabIndex = 6;
            this.textPassword.Text = "textPassword";
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(164, 188);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 22);
            this.buttonOk.TabIndex = 7;
            this.buttonOk.Text = "buttonOk";
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(245, 188);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 22);
            this.buttonCancel.TabIndex = 8;
            this.buttonCancel.Text = "buttonCancel";
            // 
            // labelProxy
            // 
            this.labelProxy.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelProxy.Location = new System.Drawing.Point(12, 38);
            this.labelProxy.Name = "labelProxy";
            this.labelProxy.Size = new System.Drawing.Size(308, 15);
            this.labelProxy.TabIndex = 1;
            this.labelProxy.Text = "labelProxy";
            // 
            // labelUsername
            // 
            this.labelUsername.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelUsername.Location = new System.Drawing.Point(12, 86);
            this.labelUsername.Name = "labelUsername";
            this.labelUsername.Size = new System.Drawing.Size(308, 15);
            this.labelUsername.TabIndex = 3;
            this.labelUsername.Text = "labelUsername";
            // 
            // labelPassword
            // 
            this.labelPassword.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelPassword.Location = new System.Drawing.Point(12, 134);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.Size = new System.Drawing.Size(308, 15);
            this.labelPassword.TabIndex = 5;
            this.labelPassword.Text = "labelPassword";
            // 
            // checkUseProxy
            // 
            this.checkUseProxy.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.checkUseProxy.Location = new System.Drawing.Point(12, 12);
            this.checkUseProxy.Name = "checkUseProxy";
            this.checkUseProxy.Size = new System.Drawing.Size(308, 20);
            this.checkUseProxy.TabIndex = 0;
            this.checkUseProxy.Text = "checkUseProxy";
            // 
            // ActivationProxyForm
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(332, 222);
            this.Controls.Add(this.checkUseProxy);
            this.Controls.Add(this.labelPassword);
            this.Controls.Add(this.labelUsername);
            this.Controls.Add(this.labelProxy);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.textPassword);
            this.Controls.Add(this.textUsername);
            this.Controls.Add(this.textProxyAddress);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ActivationProxyForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "ActivationProxyForm";
            ((System.ComponentModel.ISupportInitialize)(this.textProxyAddress)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textUsername)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textPassword)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
