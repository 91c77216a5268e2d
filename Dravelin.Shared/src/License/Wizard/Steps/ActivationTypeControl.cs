/*
 * Wizard step where the user chooses online or offline activation and can open a proxy settings
 * dialog. The designer code builds a label, a two-item radio group and a button. The Initialize
 * hooks then default the choice to online, wire the handlers, apply styling and replace
 * placeholder texts with translated ones. UpdateUI keeps the proxy button in step with the radio
 * choice. NextAction writes the choice into the wizard's ActivationSettings when the user moves
 * on.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Infragistics.Win;
using Dravelin.Shared.Utils;
using Dravelin.Shared.Forms;
using Dravelin.Shared.Forms.Drawing;
using Dravelin.Shared.Forms.Globalization;

namespace Dravelin.Shared.License.Wizard.Steps
{
    internal class ActivationTypeControl : ActivationWizardStepControl
    {
        #region Component Designer generated code

        private System.ComponentModel.IContainer components;

        private InvLabel labelActivationType;
        private InvRadioGroup radioActivationType;
        private InvButton buttonProxy;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null) components.Dispose();
            base.Dispose(disposing);
        }
        #region Component Designer generated code

        /// <summary>
        /// Texts set here are placeholders that Translate overwrites for the label, the button and
        /// both items. The item order set here is what the index checks in OnlineActivation rely
        /// on.
        /// </summary>
        private void InitializeComponent()
        {
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            ValueListItem valueListItem1 = new ValueListItem();
            ValueListItem valueListItem2 = new ValueListItem();
            this.labelActivationType = new InvLabel();
            this.radioActivationType = new InvRadioGroup();
            this.buttonProxy = new InvButton();
            ((System.ComponentModel.ISupportInitialize)(this.radioActivationType)).BeginInit();
            this.SuspendLayout();
            // 
            // labelActivationType
            // 
            this.labelActivationType.Location = new System.Drawing.Point(30, 136);
            this.labelActivationType.Name = "labelActivationType";
            this.labelActivationType.Size = new System.Drawing.Size(124, 16);
            this.labelActivationType.TabIndex = 0;
            this.labelActivationType.Text = "labelActivationType";
            // 
            // radioActivationType
            // 
            this.radioActivationType.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right)));
            this.radioActivationType.ItemAppearance = appearance1;
            valueListItem1.DataValue = "Default Item";
            valueListItem1.DisplayText = "textOnlineActivation";
            valueListItem2.DataValue = "ValueListItem1";
            valueListItem2.DisplayText = "textOfflineActivation";
            this.radioActivationType.Items.Add(valueListItem1);
            this.radioActivationType.Items.Add(valueListItem2);
            this.radioActivationType.ItemSpacingVertical = 8;
            this.radioActivationType.Location = new System.Drawing.Point(160, 130);
            this.radioActivationType.Name = "radioActivationType";
            this.radioActivationType.Size = new System.Drawing.Size(250, 50);
            this.radioActivationType.TabIndex = 1;
            this.radioActivationType.TextIndentation = 4;
            // 
            // buttonProxy
            // 
            this.buttonProxy.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.buttonProxy.Location = new System.Drawing.Point(260, 210);
            this.buttonProxy.Name = "buttonProxy";
            this.buttonProxy.Size = new System.Drawing.Size(150, 23);
            this.buttonProxy.TabIndex = 2;
            this.buttonProxy.Text = "buttonProxy";
            // 
            // ActivationTypeControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.radioActivationType);
            this.Controls.Add(this.labelActivationType);
            this.Controls.Add(this.buttonProxy);
            this.Name = "ActivationTypeControl";
            this.Controls.SetChildIndex(this.buttonProxy, 0);
            this.Controls.SetChildIndex(this.labelActivationType, 0);
            this.Controls.SetChildIndex(this.labelStepsCounter, 0);
            this.Controls.SetChildIndex(this.radioActivationType, 0);
            this.Controls.SetChildIndex(this.labelTitle, 0);
            ((System.ComponentModel.ISupportInitialize)(this.radioActivationType)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #endregion

		public ActivationTypeControl()
		{
			// Builds only the children. Defaults, handlers, style and texts wait for Initialize.
			InitializeComponent();
		}

        protected override void InitChildControls()
        {
            // Called before InitEventHandlers, so this default raises no ValueChanged handler.
            OnlineActivation = true;
        }

        protected override void InitEventHandlers()
        {
            radioActivationType.ValueChanged += OnChildControlValueChanged;
            buttonProxy.Click += OnProxyClicked;
        }

        public override void ApplyStyle()
        {
            base.ApplyStyle();
            labelActivationType.Font = InvFont.Bold;
        }

        public override void Translate()
        {
            this.labelTitle.Text = Translator.GetString(this.GetType(), "labelTitle");
            this.labelActivationType.Text = Translator.GetString(this.GetType(), "labelActivationType");
            this.buttonProxy.Text = Translator.GetString(this.GetType(), "buttonProxy");
            // Items 0 and 1 must stay online and offline, matching the index test in
            // OnlineActivation.
            this.radioActivationType.Items[0].DisplayText = Translator.GetString(this.GetType(), "itemOnlineActivation");
            this.radioActivationType.Items[1].DisplayText = Translator.GetString(this.GetType(), "itemOfflineActivation");
            // The first of these calls creates the tooltip manager, so later Translate calls reuse
            // it and set the tooltips again.
            this.ToolTipManager.SetToolTip(this.radioActivationType, new InvToolTipInfo(CommonStrings.GetToolTipText(this.GetType(), "radioActivationType")));
            this.ToolTipManager.SetToolTip(this.buttonProxy, new InvToolTipInfo(CommonStrings.GetToolTipText(this.GetType(), "buttonProxy")));
        }

        private void OnProxyClicked(object sender, EventArgs e)
        {
            // The using block disposes the dialog once ShowDialog returns, whatever the user
            // chose.
            using (ActivationProxyForm proxyForm = new ActivationProxyForm())
            {
                proxyForm.Initialize();
                //set proper icon for the form
                proxyForm.Icon = this.ParentForm.Icon;
                proxyForm.ShowDialog();
            }
        }

        private bool OnlineActivation
        {
            get
            {
                // Only index 0 reads as online. Any other index, including -1 when nothing is
                // checked, reads as offline.
                return radioActivationType.CheckedIndex == 0;
            }
            set
            {
                // True checks item 0 (online) and false checks item 1 (offline), so this setter
                // never leaves the index at -1.
                radioActivationType.CheckedIndex = value ? 0 : 1;
            }
        }

        public override void UpdateUI()
        {
            // Proxy settings apply only to online activation, so the button follows the radio
            // choice. Base then enables Next.
            buttonProxy.Enabled = OnlineActivation;
            base.UpdateUI();
        } 
        
        public override void NextAction()
        {
            // The choice reaches the wizard's ActivationSettings only here, not on each radio
            // change.
            this.Wizard.ActivationSettings.OnlineActivation = OnlineActivation;
        }
    }
}
