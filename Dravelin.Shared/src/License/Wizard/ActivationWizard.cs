using Dravelin.Shared.Forms.Wizard;
using Dravelin.Shared.License.Wizard.Steps;

namespace Dravelin.Shared.License.Wizard
{
    /// <summary>
    /// Wizard that activates the product with the given activator: online, through a licence
    /// service on another computer, or offline with a request and a response file.
    /// </summary>
    public class ActivationWizard : WizardBase
    {
        private readonly ProductActivator activator;
        private readonly ActivationSettings activationSettings = new ActivationSettings();

        public ActivationWizard(ProductActivator activator)
        {
            this.activator = activator;
        }

        public ProductActivator Activator
        {
            get { return activator; }
        }

        internal ActivationSettings ActivationSettings
        {
            get { return activationSettings; }
        }

        protected override WizardForm CreateForm()
        {
            return new ActivationWizardForm();
        }

        /// <summary>
        /// Welcome, then the licence service's location when the activator allows a remote one,
        /// the activation type for the local service, the serial number, and for an offline
        /// activation the request and the response files.
        /// </summary>
        protected override void CreateSteps()
        {
            StepsManager.AddStep(new ActivationWelcomeControl());
            if (activator.AllowRemoteService)
            {
                StepsManager.AddStep(new LicenseServiceControl());
            }
            StepsManager.AddStep(new ActivationTypeControl(), () => activationSettings.LocalService);
            StepsManager.AddStep(new ActivationInformationControl());
            StepsManager.AddStep(new ActivationRequestControl(), IsOffline);
            StepsManager.AddStep(new ActivationResponseControl(), IsOffline);
        }

        /// <summary>
        /// Remembers the licence service that activated the product; null is this computer.
        /// </summary>
        protected override void OnFinished()
        {
            if (InvApplication.UserSettings != null)
            {
                InvApplication.UserSettings.ActivationServiceLocation = activationSettings.LocalService ? null : activationSettings.ServiceLocation;
                InvApplication.UserSettings.Save();
            }
        }

        private bool IsOffline()
        {
            return activationSettings.LocalService && !activationSettings.OnlineActivation;
        }
    }
}
