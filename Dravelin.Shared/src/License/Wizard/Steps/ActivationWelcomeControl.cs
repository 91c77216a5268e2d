/*
 * Welcome page of the activation wizard: a description label placed under the inherited title,
 * with both texts filled from translated strings.
 */
using System.Text;
using System.Windows.Forms;
using Dravelin.Shared.Utils;
using Dravelin.Shared.Forms;

namespace Dravelin.Shared.License.Wizard.Steps
{
    internal class ActivationWelcomeControl : ActivationWizardStepControl
    {
        #region Component Designer generated code

        private System.ComponentModel.IContainer components;

        InvLabel labelDescription;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null) components.Dispose();
            base.Dispose(disposing);
        }
        #region Component Designer generated code

        /// <summary>
        /// Each later SetChildIndex call moves its label to index 0, so Controls ends with the
        /// description first, then the title, then the step counter.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelDescription = new InvLabel();
            this.SuspendLayout();
            // 
            // labelDescription
            // 
            this.labelDescription.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right)));
            this.labelDescription.Location = new System.Drawing.Point(30, 100);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(380, 30);
            this.labelDescription.TabIndex = 0;
            this.labelDescription.Text = "labelDescription";
            // 
            // ActivationWelcomeControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.labelDescription);
            this.Name = "ActivationWelcomeControl";
            this.Controls.SetChildIndex(this.labelStepsCounter, 0);
            this.Controls.SetChildIndex(this.labelTitle, 0);
            this.Controls.SetChildIndex(this.labelDescription, 0);
            this.ResumeLayout(false);


        }

        public ActivationWelcomeControl()
        {
            InitializeComponent();
        }
        #endregion
        #endregion

        public override void Translate()
        {
            // Keys are looked up under the runtime type, so a subclass reads its own strings
            // rather than this class's.
            labelTitle.Text = Translator.GetString(this.GetType(), "labelTitle");
            labelDescription.Text = Translator.GetString(this.GetType(), "labelDescription");
        }
    }
}
