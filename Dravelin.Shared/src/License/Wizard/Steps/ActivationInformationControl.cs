/*
 * Provides the wizard step where the user enters a serial number and the product is activated with
 * it. Next is enabled only when the entry, with spaces removed, is 24 characters long. NextAction
 * runs on the wizard's background worker and chooses a path from ActivationSettings. Online
 * activation tries each activator URL in turn, and remote activation calls the configured service
 * location. When no exception escapes, the normalized serial is saved back into the settings.
 */
using System.Windows.Forms;
using Dravelin.Shared.Forms;
using Dravelin.Shared.Forms.Globalization;
using Dravelin.Shared.Utils;
using System.Text.RegularExpressions;
using Dravelin.Shared.Forms.Wizard;
using Dravelin.Shared.Forms.Drawing;

namespace Dravelin.Shared.License.Wizard.Steps
{
    class ActivationInformationControl : ActivationWizardStepControl
    {
        private System.ComponentModel.IContainer components;

        private InvLabel labelSerialNumber;
        private InvTextBox textSerialNumber;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelSerialNumber = new InvLabel();
            this.textSerialNumber = new InvTextBox();

            ((System.ComponentModel.ISupportInitialize)this.textSerialNumber).BeginInit();
            this.SuspendLayout();

            #region labelSerialNumber

            this.labelSerialNumber.Location = new System.Drawing.Point(30, 163);
            this.labelSerialNumber.Name = "labelSerialNumber";
            this.labelSerialNumber.Size = new System.Drawing.Size(104, 16);
            this.labelSerialNumber.TabIndex = 0;
            this.labelSerialNumber.Text = "labelSerialNumber";

            #endregion

            #region textSerialNumber

            this.textSerialNumber.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.textSerialNumber.Location = new System.Drawing.Point(140, 160);
            this.textSerialNumber.MaxLength = 24;
            this.textSerialNumber.Name = "textSerialNumber";
            this.textSerialNumber.Size = new System.Drawing.Size(200, 21);
            this.textSerialNumber.TabIndex = 1;
            this.textSerialNumber.Text = "textSerialNumber";

            #endregion

            #region ActivationInformationControl

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.textSerialNumber);
            this.Controls.Add(this.labelSerialNumber);

            this.Name = "ActivationInformationControl";
            this.Controls.SetChildIndex(this.labelSerialNumber, 0);
            this.Controls.SetChildIndex(this.textSerialNumber, 0);
            this.Controls.SetChildIndex(this.labelStepsCounter, 0);
            this.Controls.SetChildIndex(this.labelTitle, 0);

            ((System.ComponentModel.ISupportInitialize)this.textSerialNumber).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

            #endregion
        }


        public ActivationInformationControl()
        {
            InitializeComponent();
        }

        protected override void InitEventHandlers()
        {
            textSerialNumber.ValueChanged += OnChildControlValueChanged;
        }

        public override void ApplyStyle()
        {
            base.ApplyStyle();
            labelSerialNumber.Font = InvFont.Bold;
        }

        public override void Translate()
        {
            labelTitle.Text = Translator.GetString(GetType(), "labelTitle");
            labelSerialNumber.Text = Translator.GetString(GetType(), "labelSerialNumber");
            ToolTipManager.SetToolTip(textSerialNumber, new InvToolTipInfo(CommonStrings.GetToolTipText(GetType(), "textSerialNumber")));
        }

        public override void UpdateContent()
        {
            // Refilled from the saved settings each time the wizard moves forward onto this step.
            textSerialNumber.Text = Wizard.ActivationSettings.SerialNumber;
            base.UpdateContent();
        }

        
        /// <summary>
        /// Remove spaces and conver to uppercase
        /// </summary>
        private string SolidSerialNumber
        {
            get
            {
                if (!string.IsNullOrEmpty(textSerialNumber.Text))
                {
                    // Only space characters are removed, not tabs or other whitespace; "ab12 cd34"
                    // becomes "AB12CD34". ToUpper uses the current culture.
                    return Regex.Replace(textSerialNumber.Text, @" +", "").ToUpper();
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public override void UpdateUI()
        {
            // Length is checked after stripping, so spaces between groups do not count toward the
            // 24.
            bool enabled = !string.IsNullOrEmpty(textSerialNumber.Text) && SolidSerialNumber.Length == 24;
            SetNextButtonEnabled(enabled);
        }

        public override void NextAction()
        {
            if (Wizard.ActivationSettings.LocalService && Wizard.ActivationSettings.OnlineActivation)
            {
                // counter counts failed URLs. Each failure except the last is logged and the loop
                // moves on, and a failure on the last URL is rethrown to the wizard.
                int counter = 0;
                foreach (string url in Wizard.Activator.Urls)
                {
                    try
                    {
                        Wizard.Activator.ActivateViaInternet(url, SolidSerialNumber, InvApplication.UserSettings.ActivationProxySettings);
                    }
                    catch (ProductActivationException ex)
                    {
                        if (counter < Wizard.Activator.Urls.Length - 1)
                        {
                            switch (ex.licenseErrorCode) // these errors are thrown by the server
                            {
                                // Server error code 10 ends the loop at once and is rethrown even
                                // if more URLs remain.
                                case 10:
                                    throw;

                                default:
                                    Log.Error(ex);
                                    break;
                            }
                        }
                        else
                        {
                            throw;
                        }

                        counter++;
                        continue;
                    }
                    // Reached only after ActivateViaInternet returns without throwing, so the
                    // first URL that works ends the loop.
                    break;
                }
            }
            else if (!Wizard.ActivationSettings.LocalService)
            {
                // With no local service, a single call goes to ServiceLocation and is not retried.
                Wizard.Activator.RemoteActivation(Wizard.ActivationSettings.ServiceLocation, SolidSerialNumber);
            }

            // Runs only if nothing threw above, so a failed activation leaves the stored serial
            // unchanged. With a local service and online activation off, the serial is stored and
            // no activation call is made.
            Wizard.ActivationSettings.SerialNumber = SolidSerialNumber;
        }
    }
}
