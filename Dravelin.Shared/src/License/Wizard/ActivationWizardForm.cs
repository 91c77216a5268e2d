/*
 * Sets up the activation wizard's window. It keeps the shared wizard layout and behavior and adds
 * an activation side image and a caption of the product name plus a translated "Title" string.
 */
using System.Windows.Forms;
using Dravelin.Shared.Forms.Wizard;
using Dravelin.Shared.Forms.Helpers;
using Dravelin.Shared.Forms;
using Dravelin.Shared.Utils;

namespace Dravelin.Shared.License.Wizard
{
    internal class ActivationWizardForm : WizardForm
    {
        private System.ComponentModel.IContainer components;

        public ActivationWizardForm()
        {
            InitializeComponent();
        }

        public override void ApplyStyle()
        {
            // Base styling runs first; the image is then stretched over the 170-pixel-wide left
            // panel.
            base.ApplyStyle();

            // Common stuff for all activation wizard forms
            panelLeft.BackgroundImage = ImageLoader.GetActivationWizardImage();
            panelLeft.BackgroundImageLayout = ImageLayout.Stretch;
        }

        public override void Translate()
        {
            base.Translate();
            // For example, product "App" with the title "Activation" gives "App - Activation".
            Text = string.Format("{0} - {1}", Application.ProductName, Translator.GetString(GetType(), "Title"));
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
