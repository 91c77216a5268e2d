/*
 * Base wizard page that shows a title and a translated step counter, and tells the hosting
 * WizardForm whether its Next button is enabled. The page reaches both its wizard and the Next
 * button only through FindForm, so until the page is placed on a WizardForm those calls do nothing
 * or return null. UpdateContent refreshes the UI and then moves focus into the page. Subclasses
 * override the empty data and action hooks.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using Dravelin.Shared.Forms.Helpers;
using Dravelin.Shared.Forms.Drawing;
using Dravelin.Shared.Utils;

namespace Dravelin.Shared.Forms.Wizard
{
	public class WizardStepControl : InvUserControl
	{
        private WizardBase wizard;
        private System.ComponentModel.IContainer components;
        #region Component Designer generated code

        protected InvLabel labelTitle;
        protected InvLabel labelStepsCounter;
        protected delegate void UpdateDelegate();

		public WizardStepControl()
		{
			InitializeComponent();
		}

		public virtual void InitStepsCounter(int step, int count)
		{
            // Step is zero-based: with step 0 and count 4, {step} becomes 1 and {count} becomes 4
            // in the translated text.
            labelStepsCounter.Text = Translator.GetString(typeof(WizardStepControl), "labelStepsCounter").Replace("{step}", (step + 1).ToString()).Replace("{count}", count.ToString());
		}

        public override void ApplyStyle()
        {
            // The base call sets BackColor first, and the stretched background image is then drawn
            // over it.
            base.ApplyStyle();
            BackgroundImage = ImageLoader.GetWizardBackground("step");
            BackgroundImageLayout = ImageLayout.Stretch;
            labelStepsCounter.Font = InvFont.Bold;
            labelTitle.Font = InvFont.RegularBig;
        }

        protected virtual void OnChildControlValueChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        public virtual void UpdateContent()
        {
            UpdateUI();
            Control ctlToFocus = null;
            // Picks, among direct children with TabStop set, the one with the lowest TabIndex; on
            // a tie the strict comparison keeps whichever comes first in Controls.
            foreach (Control ctl in Controls)
            {
                if (ctl.TabStop)
                {
                    if (ctlToFocus == null)
                    {
                        ctlToFocus = ctl;
                    }
                    else
                    {
                        if (ctl.TabIndex < ctlToFocus.TabIndex)
                        {
                            ctlToFocus = ctl;
                        }
                    }
                }
            }

            if(ctlToFocus != null)
            {
                ctlToFocus.Focus();
            }
        }

        public virtual void UpdateData()
        {
        }

		public virtual void UpdateUI()
		{
            // The default leaves Next enabled; overrides can pass false to disable it.
            SetNextButtonEnabled(true);
        }

        protected void SetNextButtonEnabled(bool enabled)
        {
            WizardForm wizardForm = FindForm() as WizardForm;
            // Outside a WizardForm the call has no effect.
            if (wizardForm != null)
            {
                wizardForm.SetNextButtonEnabled(enabled);
            }
        }

        protected WizardBase Wizard
        {
            get
            {
                // The wizard is cached once found; while it is still null, every get repeats the
                // form lookup.
                if (wizard == null)
                {
                    WizardForm wizardForm = FindForm() as WizardForm;
                    if (wizardForm != null)
                    {
                        wizard = wizardForm.Wizard;
                    }
                }

                return wizard;
            }
        }

        public virtual void BackAction()
        {
        }

        public virtual void NextAction()
        {
        }

        public virtual void CancelAction()
        {
        }
        

        protected override void Dispose( bool disposing )
        {
            if( disposing )
                if (components != null) components.Dispose();
            base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
            this.labelStepsCounter = new InvLabel();
            this.labelTitle = new InvLabel();
            this.SuspendLayout();
            // 
            // labelStepsCounter
            // 
            this.labelStepsCounter.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right)));
            this.labelStepsCounter.Location = new Point(20, 15);
            this.labelStepsCounter.Name = "labelStepsCounter";
            this.labelStepsCounter.Size = new Size(400, 15);
            this.labelStepsCounter.TabIndex = 0;
            this.labelStepsCounter.Text = "labelStepsCounter";
            // 
            // labelTitle
            // 
            this.labelTitle.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right)));
            this.labelTitle.Location = new Point(20, 30);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new Size(400, 60);
            this.labelTitle.TabIndex = 1;
            this.labelTitle.Text = "labelTitle";
            // 
            // WizardStepControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.labelStepsCounter);
            this.Name = "WizardStepControl";
            this.Size = new Size(440, 324);
            this.ResumeLayout(false);

        }
		#endregion
    }
}
