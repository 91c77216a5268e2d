using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Dravelin.Shared.Forms.Wizard
{
    /// <summary>
    /// Logic of a wizard: builds its form and steps and runs it as a modal dialog.
    /// </summary>
    public abstract class WizardBase
    {
        private readonly WizardStepsManager stepsManager = new WizardStepsManager();
        private Icon formIcon;

        public WizardStepsManager StepsManager
        {
            get { return stepsManager; }
        }

        /// <summary>
        /// Icon of the wizard's form; the form keeps its own when null.
        /// </summary>
        public Icon FormIcon
        {
            get { return formIcon; }
            set { formIcon = value; }
        }

        /// <summary>
        /// Shows the wizard and returns OK when it was finished, Cancel when it was cancelled.
        /// </summary>
        public DialogResult Run()
        {
            using (WizardForm form = CreateWizardForm())
            {
                DialogResult result = form.ShowDialog();
                if (result == DialogResult.OK)
                {
                    OnFinished();
                }
                return result;
            }
        }

        /// <summary>
        /// Creates the form and the steps and initializes them, ready to be shown.
        /// </summary>
        internal WizardForm CreateWizardForm()
        {
            WizardForm form = CreateForm();
            form.Wizard = this;

            CreateSteps();
            IList<WizardStepControl> steps = stepsManager.Steps;
            for (int i = 0; i < steps.Count; i++)
            {
                steps[i].Initialize();
                steps[i].InitStepsCounter(i, steps.Count);
            }

            form.Initialize();
            if (formIcon != null)
            {
                form.Icon = formIcon;
            }

            // The first step is put on the form when it loads, so its content is updated once
            // the form is shown.
            form.Shown += delegate { stepsManager.CurrentStep.UpdateContent(); };
            return form;
        }

        /// <summary>
        /// Creates the wizard's form.
        /// </summary>
        protected abstract WizardForm CreateForm();

        /// <summary>
        /// Adds the steps to StepsManager in their order.
        /// </summary>
        protected abstract void CreateSteps();

        /// <summary>
        /// Called when the wizard has been finished.
        /// </summary>
        protected virtual void OnFinished()
        {
        }
    }
}
