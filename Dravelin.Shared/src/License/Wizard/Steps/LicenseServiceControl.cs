/*
 * Lets the wizard pick where the licensing service runs. InitChildControls derives the radio
 * choice and the computer name from InvApplication.UserSettings.ActivationServiceLocation. Both
 * controls report changes through the base OnChildControlValueChanged handler, and UpdateUI
 * enables the name box and Next to match. NextAction writes LocalService and ServiceLocation into
 * Wizard.ActivationSettings, and this step never writes back to UserSettings.
 */
using System.ComponentModel;
using System.Drawing;
using Dravelin.Shared.Forms;
using Dravelin.Shared.Utils;
using Infragistics.Win;
using Infragistics.Win.UltraWinEditors;
using Dravelin.Shared.Forms.Drawing;
using Dravelin.Shared.Forms.Globalization;

namespace Dravelin.Shared.License.Wizard.Steps
{
    /// <summary>
    /// Wizard step that chooses whether the licensing service runs locally or on a named computer.
    /// The choice is copied into Wizard.ActivationSettings only when Next is pressed.
    /// </summary>
    class LicenseServiceControl : ActivationWizardStepControl
    {
        IContainer components;
        /// <summary>
        /// Has two items. Its CheckedIndex is read and written only through LocalService.
        /// </summary>
        InvRadioGroup radioServiceLocation;
        InvLabel labelServiceLocation;
        InvLabel labelComputerName;
        /// <summary>
        /// Used only when the second radio item is selected. Its text is kept while the box is
        /// disabled, but NextAction ignores it then.
        /// </summary>
        InvTextBox textComputerName;

        public LicenseServiceControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A saved location "lic-server" selects item 1 and shows "lic-server" in the box. A null
        /// location selects item 0 and empties the box.
        /// </summary>
        protected override void InitChildControls()
        {
            // A null saved location means local. Any non-null value, even an empty string, selects
            // the named-computer item.
            LocalService = (InvApplication.UserSettings.ActivationServiceLocation == null);
            // When local is selected, this clears the designer placeholder text so the box starts
            // empty.
            textComputerName.Text = (!LocalService ? InvApplication.UserSettings.ActivationServiceLocation : string.Empty);
        }

        /// <summary>
        /// The radio group and the name box share the same base handler.
        /// </summary>
        protected override void InitEventHandlers()
        {
            radioServiceLocation.ValueChanged += OnChildControlValueChanged;
            textComputerName.ValueChanged += OnChildControlValueChanged;
        }

        public override void ApplyStyle()
        {
            base.ApplyStyle();
            labelServiceLocation.Font = InvFont.Bold;
            labelComputerName.Font = InvFont.Bold;
        }

        public override void Translate()
        {
            labelTitle.Text = Translator.GetString(GetType(), "labelTitle");
            labelServiceLocation.Text = Translator.GetString(GetType(), "labelServiceLocation");
            labelComputerName.Text = Translator.GetString(GetType(), "labelComputerName");
            radioServiceLocation.Items[0].DisplayText = Translator.GetString(GetType(), "itemLocalService");
            radioServiceLocation.Items[1].DisplayText = Translator.GetString(GetType(), "itemNotLocalService");
            ToolTipManager.SetToolTip(radioServiceLocation, new InvToolTipInfo(CommonStrings.GetToolTipText(GetType(), "radioServiceLocation")));
            ToolTipManager.SetToolTip(textComputerName, new InvToolTipInfo(CommonStrings.GetToolTipText(GetType(), "textComputerName")));
        }

        /// <summary>
        /// Item 0 is the local service and item 1 is the named computer. Translate and the designer
        /// items rely on this order.
        /// </summary>
        bool LocalService
        {
            // Any index other than 0 counts as not local.
            get { return radioServiceLocation.CheckedIndex == 0; }
            // Writing sets CheckedIndex directly, so InitChildControls selects an item by position
            // and not by the items' data values.
            set { radioServiceLocation.CheckedIndex = value ? 0 : 1; }
        }

        public override void UpdateUI()
        {
            // The name box follows the radio choice. When local is selected it is disabled but
            // keeps whatever was typed.
            textComputerName.Enabled = !LocalService;
            // Next is blocked only when a named computer is chosen and the box is empty. A name
            // made only of spaces still passes.
            SetNextButtonEnabled(LocalService || !string.IsNullOrEmpty(textComputerName.Text));
        }

        /// <summary>
        /// Writes the page state into Wizard.ActivationSettings as two separate fields, a flag and
        /// a name.
        /// </summary>
        public override void NextAction()
        {
            Wizard.ActivationSettings.LocalService = LocalService;
            // When local is selected, an empty string is stored here rather than null.
            Wizard.ActivationSettings.ServiceLocation = (!LocalService ? textComputerName.Text : string.Empty);
        }

        /// <summary>
        /// Disposes the component container when set, then the base control.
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
            Appearance itemAppearance = new Appearance();
            ValueListItem item1 = new ValueListItem();
            ValueListItem item2 = new ValueListItem();
            this.radioServiceLocation = new InvRadioGroup();
            this.labelServiceLocation = new InvLabel();
            this.labelComputerName = new InvLabel();
            this.textComputerName = new InvTextBox();
            ((System.ComponentModel.ISupportInitialize)(this.radioServiceLocation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textComputerName)).BeginInit();
            this.SuspendLayout();
            // 
            // radioServiceLocation
            // 
            this.radioServiceLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.radioServiceLocation.CheckedIndex = 0;
            this.radioServiceLocation.ItemAppearance = itemAppearance;
            item1.DataValue = "Default Item";
            item1.DisplayText = "textLocalService";
            item2.DataValue = "ValueListItem1";
            item2.DisplayText = "textNotLocalService";
            this.radioServiceLocation.Items.Add(item1);
            this.radioServiceLocation.Items.Add(item2);
            this.radioServiceLocation.ItemSpacingVertical = 8;
            this.radioServiceLocation.Location = new System.Drawing.Point(160, 130);
            this.radioServiceLocation.Name = "radioServiceLocation";
            this.radioServiceLocation.Size = new System.Drawing.Size(250, 50);
            this.radioServiceLocation.TabIndex = 1;
            this.radioServiceLocation.Text = "textLocalService";
            this.radioServiceLocation.TextIndentation = 4;
            // 
            // labelServiceLocation
            // 
            this.labelServiceLocation.Location = new System.Drawing.Point(30, 136);
            this.labelServiceLocation.Name = "labelServiceLocation";
            this.labelServiceLocation.Size = new System.Drawing.Size(124, 14);
            this.labelServiceLocation.TabIndex = 0;
            this.labelServiceLocation.Text = "labelServiceLocation";
            // 
            // labelComputerName
            // 
            this.labelComputerName.Location = new System.Drawing.Point(30, 213);
            this.labelComputerName.Name = "labelComputerName";
            this.labelComputerName.Size = new System.Drawing.Size(104, 40);
            this.labelComputerName.TabIndex = 2;
            this.labelComputerName.Text = "labelComputerName";
            // 
            // textComputerName
            // 
            this.textComputerName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textComputerName.Location = new System.Drawing.Point(140, 210);
            this.textComputerName.Name = "textComputerName";
            this.textComputerName.Size = new System.Drawing.Size(200, 21);
            this.textComputerName.TabIndex = 3;
            this.textComputerName.Text = "textComputerName";
            // 
            // LicenseServiceControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.textComputerName);
            this.Controls.Add(this.radioServiceLocation);
            this.Controls.Add(this.labelComputerName);
            this.Controls.Add(this.labelServiceLocation);
            this.Name = "LicenseServiceControl";
            this.Controls.SetChildIndex(this.labelStepsCounter, 0);
            this.Controls.SetChildIndex(this.labelServiceLocation, 0);
            this.Controls.SetChildIndex(this.labelComputerName, 0);
            this.Controls.SetChildIndex(this.radioServiceLocation, 0);
            this.Controls.SetChildIndex(this.textComputerName, 0);
            this.Controls.SetChildIndex(this.labelTitle, 0);
            ((System.ComponentModel.ISupportInitialize)(this.radioServiceLocation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textComputerName)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
