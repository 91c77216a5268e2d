/*
 * Wizard page base for license activation: it blanks the step counter and exposes the hosting
 * wizard typed as an ActivationWizard.
 */
using System;
using Dravelin.Shared.Forms.Wizard;

namespace Dravelin.Shared.License.Wizard
{
    internal class ActivationWizardStepControl : WizardStepControl
    {
        private System.ComponentModel.IContainer components;

        public ActivationWizardStepControl()
        {
            InitializeComponent();
        }

        public override void InitStepsCounter(int step, int count)
        {
            labelStepsCounter.Text = String.Empty;
        }
        
        /// <summary>
        /// Hides the base property and casts its result: a null wizard stays null, but a wizard of
        /// any other type makes the cast throw.
        /// </summary>
        protected new ActivationWizard Wizard
        {
            get
            {
                return (ActivationWizard)base.Wizard;
            }
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
                if (components != null) components.Dispose();
            base.Dispose( disposing );
        }
        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
