using System;
using System.ComponentModel;
using System.Windows.Forms;
using Dravelin.Shared.Forms;
using Dravelin.Shared.Forms.Drawing;
using Dravelin.Shared.Forms.Globalization;
using Dravelin.Shared.Utils;

namespace Dravelin.Shared.License.Wizard.Steps
{
    /// <summary>
    /// Wizard step of the offline activation that writes the request file for the serial number
    /// held in Wizard.ActivationSettings; the file is taken to the activation service by the user.
    /// </summary>
    class ActivationRequestControl : ActivationWizardStepControl
    {
        const string RequestFileExtension = "areq";

        IContainer components;
        InvLabel labelRequestInfo;
        InvLabel labelRequestFile;
        InvButton buttonBrowse;
        InvTextBox textRequestFile;

        public ActivationRequestControl()
        {
            InitializeComponent();
        }

        protected override void InitChildControls()
        {
            // This clears the designer placeholder so Next starts disabled until a path is given.
            textRequestFile.Text = string.Empty;
        }

        protected override void InitEventHandlers()
        {
            textRequestFile.ValueChanged += OnChildControlValueChanged;
            buttonBrowse.Click += OnBrowseClicked;
        }

        public override void ApplyStyle()
        {
            base.ApplyStyle();
            labelRequestInfo.Font = InvFont.Bold;
            labelRequestFile.Font = InvFont.Bold;
        }

        public override void Translate()
        {
            labelTitle.Text = Translator.GetString(GetType(), "labelTitle");
            labelRequestInfo.Text = Translator.GetString(GetType(), "labelRequestInfo");
            labelRequestFile.Text = Translator.GetString(GetType(), "labelRequestFile");
            ToolTipManager.SetToolTip(textRequestFile, new InvToolTipInfo(CommonStrings.GetToolTipText(GetType(), "textRequestFile")));
        }

        void OnBrowseClicked(object sender, EventArgs e)
        {
            var dialog = new SaveFileDialog();
            dialog.OverwritePrompt = true;
            dialog.DefaultExt = RequestFileExtension;
            dialog.FileName = "activation." + RequestFileExtension;
            dialog.Filter = string.Format("{0} (*.{1})|*.{1}", Translator.GetString(GetType(), "RequestFiles"), RequestFileExtension);
            if (dialog.ShowDialog() == DialogResult.OK)
                textRequestFile.Text = dialog.FileName;
        }

        public override void UpdateUI()
        {
            SetNextButtonEnabled(!string.IsNullOrEmpty(textRequestFile.Text));
        }

        /// <summary>
        /// Writes the request file as the step is left; a refusal keeps the wizard on this step.
        /// </summary>
        public override void NextAction()
        {
            Wizard.Activator.CreateRequestFile(textRequestFile.Text, Wizard.ActivationSettings.SerialNumber);
        }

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
            this.labelRequestInfo = new InvLabel();
            this.labelRequestFile = new InvLabel();
            this.buttonBrowse = new InvButton();
            this.textRequestFile = new InvTextBox();
            ((System.ComponentModel.ISupportInitialize)(this.textRequestFile)).BeginInit();
            this.SuspendLayout();
            // 
            // labelRequestInfo
            // 
            this.labelRequestInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelRequestInfo.Location = new System.Drawing.Point(30, 96);
            this.labelRequestInfo.Name = "labelRequestInfo";
            this.labelRequestInfo.Size = new System.Drawing.Size(380, 90);
            this.labelRequestInfo.TabIndex = 0;
            this.labelRequestInfo.Text = "labelRequestInfo";
            // 
            // labelRequestFile
            // 
            this.labelRequestFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelRequestFile.Location = new System.Drawing.Point(30, 199);
            this.labelRequestFile.Name = "labelRequestFile";
            this.labelRequestFile.Size = new System.Drawing.Size(380, 15);
            this.labelRequestFile.TabIndex = 1;
            this.labelRequestFile.Text = "labelRequestFile";
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonBrowse.Location = new System.Drawing.Point(387, 219);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new System.Drawing.Size(23, 23);
            this.buttonBrowse.TabIndex = 3;
            this.buttonBrowse.Text = "...";
            // 
            // textRequestFile
            // 
            this.textRequestFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textRequestFile.Location = new System.Drawing.Point(30, 220);
            this.textRequestFile.Name = "textRequestFile";
            this.textRequestFile.Size = new System.Drawing.Size(351, 21);
            this.textRequestFile.TabIndex = 2;
            this.textRequestFile.Text = "textRequestFile";
            // 
            // ActivationRequestControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.labelRequestInfo);
            this.Controls.Add(this.labelRequestFile);
            this.Controls.Add(this.buttonBrowse);
            this.Controls.Add(this.textRequestFile);
            this.Name = "ActivationRequestControl";
            this.Controls.SetChildIndex(this.labelStepsCounter, 0);
            this.Controls.SetChildIndex(this.labelTitle, 0);
            this.Controls.SetChildIndex(this.textRequestFile, 0);
            this.Controls.SetChildIndex(this.buttonBrowse, 0);
            this.Controls.SetChildIndex(this.labelRequestFile, 0);
            this.Controls.SetChildIndex(this.labelRequestInfo, 0);
            ((System.ComponentModel.ISupportInitialize)(this.textRequestFile)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
