/*
 * Main first gives the application its user settings, whose constructor reads any saved
 * user.settings. It then calls the shared dialogs in order and ends by running the wizard and
 * writing its DialogResult to the console. RefusingActivator supplies fixed product data and turns
 * each activation route into the same exception.
 */
using System;
using System.Windows.Forms;
using Dravelin.Shared;
using Dravelin.Shared.Forms;
using Dravelin.Shared.Forms.Tips;
using Dravelin.Shared.License;
using Dravelin.Shared.License.Containers;
using Dravelin.Shared.License.Wizard;
using Dravelin.Shared.Utils;

namespace SharedExample
{
    /// <summary>
    /// Opens what a program built on the shared library opens: a tip, the message boxes and the
    /// activation wizard, whose activation service refuses every serial number.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// UserSettingsBase is abstract but declares no abstract members, so an empty subclass is
        /// enough to use its stored properties.
        /// </summary>
        private class Settings : UserSettingsBase
        {
        }

        /// <summary>
        /// Activator whose service refuses every activation, as the licence service does.
        /// </summary>
        private class RefusingActivator : ProductActivator
        {
            protected override short ProductId { get { return 1; } }

            public override string[] Urls { get { return new string[] { "http://activation.example/activate" }; } }

            public override bool AllowRemoteService { get { return true; } }

            public override ILicenseInfo GetLicenseInfo() { return null; }

            protected override LicenseProtocolResponseGetActivation GetActivationRequest()
            {
                // The body is a fixed 20-byte array, the same on every call.
                LicenseProtocolResponseGetActivation request = new LicenseProtocolResponseGetActivation();
                request.RequestBody = new byte[20];
                return request;
            }

            /// <summary>
            /// Each route that could complete an activation throws the same
            /// ProductActivationException, so the wizard meets the same refusal whichever way the
            /// user activates.
            /// </summary>
            protected override void SetActivationResponse(LicenseProtocolAskSetActivation activationResponse) { throw Refused(); }

            public override void ActivateViaInternet(string url, string serialNumber, ProxySettings proxySettings) { throw Refused(); }

            public override void RemoteActivation(string host, string serialNumber) { throw Refused(); }

            private static ProductActivationException Refused()
            {
                return new ProductActivationException("The activation service refused the serial number.");
            }
        }

        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            InvApplication.UserSettings = new Settings();

            Tip.Show("Welcome");
            InvMessageBox.ShowError(null, "The file could not be read.");
            InvMessageBox.ShowWarning(null, "The disk is almost full.");
            InvMessageBox.ShowQuestion(null, "Do you want to activate the product now?");

            DialogResult result = new ActivationWizard(new RefusingActivator()).Run();
            Console.WriteLine("Activation wizard: {0}", result);
        }
    }
}
