/*
 * Offline activation step in which the user types or browses to a response file. The text box's
 * ValueChanged goes to the base OnChildControlValueChanged handler, and UpdateUI ties the Next
 * button to whether the box has text. Leaving the step passes the path and
 * Wizard.ActivationSettings.SerialNumber to Wizard.Activator.ActivateFromResponseFile.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Dravelin.Shared.Forms;
using Infragistics.Win;
using Dravelin.Shared.Forms.Drawing;
using Dravelin.Shared.Forms.Globalization;
using Dravelin.Shared.Utils;

namespace Dravelin.Shared.License.Wizard.Steps
{
    /// <summary>
    /// Wizard step that activates from an offline response file, using the serial number held in
    /// Wizard.ActivationSettings.
    /// </summary>
    class ActivationResponseControl : ActivationWizardStepControl
    {
        IContainer components;
        InvLabel labelResponseInfo;
        InvLabel labelResponseFile;
        InvButton buttonBrowse;
        /// <summary>
        /// Holds the response file path. Its text alone decides whether Next is enabled, and
        /// NextAction passes it on.
        /// </summary>
        InvTextBox textResponseFile;

        public ActivationResponseControl()
        {
            InitializeComponent();
        }

        protected override void InitChildControls()
        {
            // This clears the designer placeholder so Next starts disabled until a path is given.
            textResponseFile.Text = string.Empty;
        }

        /// <summary>
        /// The text box is routed to the base OnChildControlValueChanged handler, and the browse
        /// button opens the file picker.
        /// </summary>
        protected override void InitEventHandlers()
        {
            textResponseFile.ValueChanged += OnChildControlValueChanged;
            buttonBrowse.Click += OnBrowseClicked;
        }

        public override void ApplyStyle()
        {
            base.ApplyStyle();
            labelResponseInfo.Font = InvFont.Bold;
            labelResponseFile.Font = InvFont.Bold;
        }

        /// <summary>
        /// Also sets the inherited labelTitle. The browse button keeps its literal "..." caption.
        /// </summary>
        public override void Translate()
        {
            labelTitle.Text = Translator.GetString(GetType(), "labelTitle");
            labelResponseInfo.Text = Translator.GetString(GetType(), "labelResponseInfo");
            labelResponseFile.Text = Translator.GetString(GetType(), "labelResponseFile");
            ToolTipManager.SetToolTip(textResponseFile, new InvToolTipInfo(CommonStrings.GetToolTipText(GetType(), "textResponseFile")));
        }

        void OnBrowseClicked(object sender, EventArgs e)
        {
            var dialog = new OpenFileDialog();
            dialog.CheckFileExists = true;
            // Both placeholders take the extension, e.g. "Response files (*.aresp)|*.aresp". The
            // text before the bar is shown to the user, and the part after it is the match
            // pattern.
            dialog.Filter = string.Format("{0} (*.{1})|*.{1}", Translator.GetString(GetType(), "ResponseFiles"), "aresp");
            // Cancelling the picker leaves any earlier path in the box, and a chosen file replaces
            // it.
            if (dialog.ShowDialog() == DialogResult.OK)
                textResponseFile.Text = dialog.FileName;
        }

        public override void UpdateUI()
        {
            // Only emptiness is checked here. A typed path is not checked to exist, because
            // CheckFileExists applies only to files picked in the dialog.
            SetNextButtonEnabled(!string.IsNullOrEmpty(textResponseFile.Text));
        }

        /// <summary>
        /// The serial number must already be in Wizard.ActivationSettings when this step is left,
        /// since it is read here and is not entered on this page.
        /// </summary>
        public override void NextAction()
        {
            // Activation runs at this point, as the step is left, not while a file is being
            // chosen.
            Wizard.Activator.ActivateFromResponseFile(textResponseFile.Text, Wizard.ActivationSettings.SerialNumber);
        }

        /// <summary>
        /// Releases the component container if present, then the base control.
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
            this.labelResponseInfo = new InvLabel();
            this.labelResponseFile = new InvLabel();
            this.buttonBrowse = new InvButton();
            this.textResponseFile = new InvTextBox();
            ((System.ComponentModel.ISupportInitialize)(this.textResponseFile)).BeginInit();
            this.SuspendLayout();
            // 
            // labelResponseInfo
            // 
            this.labelResponseInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelResponseInfo.Location = new System.Drawing.Point(30, 96);
            this.labelResponseInfo.Name = "labelResponseInfo";
            this.labelResponseInfo.Size = new System.Drawing.Size(380, 90);
            this.labelResponseInfo.TabIndex = 0;
            this.labelResponseInfo.Text = "labelRequestInfo";
            // 
            // labelResponseFile
            // 
            this.labelResponseFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelResponseFile.Location = new System.Drawing.Point(30, 199);
            this.labelResponseFile.Name = "labelResponseFile";
            this.labelResponseFile.Size = new System.Drawing.Size(380, 15);
            this.labelResponseFile.TabIndex = 1;
            this.labelResponseFile.Text = "labelResponseFile";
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
            // textResponseFile
            // 
            this.textResponseFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textResponseFile.Location = new System.Drawing.Point(30, 220);
            this.textResponseFile.Name = "textResponseFile";
            this.textResponseFile.Size = new System.Drawing.Size(351, 21);
            this.textResponseFile.TabIndex = 2;
            this.textResponseFile.Text = "textResponseFile";
            // 
            // ActivationResponseControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.labelResponseInfo);
            this.Controls.Add(this.labelResponseFile);
            this.Controls.Add(this.buttonBrowse);
            this.Controls.Add(this.textResponseFile);
            this.Name = "ActivationResponseControl";
            this.Controls.SetChildIndex(this.labelStepsCounter, 0);
            this.Controls.SetChildIndex(this.labelTitle, 0);
            this.Controls.SetChildIndex(this.textResponseFile, 0);
            this.Controls.SetChildIndex(this.buttonBrowse, 0);
            this.Controls.SetChildIndex(this.labelResponseFile, 0);
            this.Controls.SetChildIndex(this.labelResponseInfo, 0);
            ((System.ComponentModel.ISupportInitialize)(this.textResponseFile)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
