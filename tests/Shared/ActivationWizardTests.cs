/*
 * Clicks through the activation wizard on a shown form via FormsDriver. A stub activator records
 * each activation call and throws the same ProductActivationException for every one. Each route
 * (online, offline request and response, remote service) must end with a message box showing that
 * refusal, and the recorded calls show which activation method the route reached. A separate
 * two-step wizard checks that a failing validation shows its warning and leaves the step usable.
 * User settings are replaced by an empty set for each wizard run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Dravelin.Shared;
using Dravelin.Shared.Forms;
using Dravelin.Shared.Forms.Wizard;
using Dravelin.Shared.License;
using Dravelin.Shared.License.Containers;
using Dravelin.Shared.License.Wizard;
using Dravelin.Shared.License.Wizard.Steps;
using Dravelin.Shared.Utils;
using Xunit;

namespace Dravelin.Tests.Shared
{
    /// <summary>
    /// The activation wizard's paths, clicked through on its form; the activator refuses every
    /// activation, as the licence service does.
    /// </summary>
    [Collection("Forms")]
    public class ActivationWizardTests
    {
        /// <summary>
        /// The stub never checks the serial. Every refusal carries this text, so message boxes are
        /// compared against it.
        /// </summary>
        private const string MadeUpSerial = "ABCDE-FGHIJ-KLMNO-PQRSTU";
        private const string Refusal = "The activation service refused the serial number.";

        /// <summary>
        /// An empty settings class, so the wizard runs against fresh user settings.
        /// </summary>
        private class Settings : UserSettingsBase
        {
        }

        /// <summary>
        /// Refuses every activation route. Each override logs a label for its call in Calls and
        /// throws the same exception, so a test can assert both the message shown and the route
        /// taken.
        /// </summary>
        private class RefusingActivator : ProductActivator
        {
            public readonly List<string> Calls = new List<string>();

            protected override short ProductId { get { return 1; } }

            public override string[] Urls { get { return new string[] { "http://activation.example/activate" }; } }

            public override bool AllowRemoteService { get { return true; } }

            public override ILicenseInfo GetLicenseInfo() { return null; }

            protected override LicenseProtocolResponseGetActivation GetActivationRequest()
            {
                LicenseProtocolResponseGetActivation request = new LicenseProtocolResponseGetActivation();
                request.RequestBody = new byte[20];
                return request;
            }

            protected override void SetActivationResponse(LicenseProtocolAskSetActivation activationResponse) { throw Refuse("SetActivationResponse"); }

            public override void ActivateViaInternet(string url, string serialNumber, ProxySettings proxySettings) { throw Refuse("ActivateViaInternet " + serialNumber); }

            public override void RemoteActivation(string host, string serialNumber) { throw Refuse("RemoteActivation " + host); }

            /// <summary>
            /// Returns the exception instead of throwing it, so each override can write throw
            /// Refuse(...); the call is logged first.
            /// </summary>
            private ProductActivationException Refuse(string call)
            {
                Calls.Add(call);
                return new ProductActivationException(Refusal);
            }
        }

        /// <summary>
        /// A two-step wizard whose first step always fails validation.
        /// </summary>
        private class CheckingWizard : WizardBase
        {
            protected override WizardForm CreateForm() { return new WizardForm(); }

            protected override void CreateSteps()
            {
                StepsManager.AddStep(new CheckingStep());
                StepsManager.AddStep(new WizardStepControl());
            }
        }

        private class CheckingStep : WizardStepControl
        {
            public override void UpdateData() { throw new InvValidationException("The name is missing."); }
        }

        /// <summary>
        /// Shows the wizard's form, clicks Next from the welcome step and runs the test on it.
        /// </summary>
        private static void RunWizard(RefusingActivator activator, Action<ActivationWizard, WizardForm> test)
        {
            // Saves the current settings and puts them back after the wizard run.
            UserSettingsBase previous = InvApplication.UserSettings;
            InvApplication.UserSettings = new Settings();
            FormsDriver.Run(delegate
            {
                ActivationWizard wizard = new ActivationWizard(activator);
                using (WizardForm form = wizard.CreateWizardForm())
                {
                    form.Show();
                    // Waits until the first step is placed on the form before clicking.
                    FormsDriver.PumpUntil(() => wizard.StepsManager.CurrentStep.Parent != null);
                    Next(wizard, form);
                    test(wizard, form);
                    form.DialogResult = DialogResult.OK;
                }
            });
            InvApplication.UserSettings = previous;
        }

        /// <summary>
        /// Clicks Next and waits for the following step.
        /// </summary>
        private static void Next(ActivationWizard wizard, WizardForm form)
        {
            // The step is remembered before the click, so the wait ends once the manager reports a
            // different step. A click that doesn't advance fails the wait after 10 s.
            WizardStepControl step = wizard.StepsManager.CurrentStep;
            FormsDriver.Find<Button>(form, "buttonNext").PerformClick();
            FormsDriver.PumpUntil(() => wizard.StepsManager.CurrentStep != step);
        }

        /// <summary>
        /// Clicks Next on the last step, which triggers the activation, answers the resulting
        /// message box with OK and returns its text.
        /// </summary>
        private static string Finish(WizardForm form)
        {
            return FormsDriver.Answer(FormsDriver.Find<Button>(form, "buttonNext").PerformClick, DialogResult.OK);
        }

        /// <summary>
        /// Two more clicks of Next reach the information step, where Next stays disabled until a
        /// serial is typed. Finishing calls ActivateViaInternet once with that serial, shows the
        /// refusal, and leaves the wizard on the same step with Back enabled.
        /// </summary>
        [Fact]
        public void OnlineActivationNeedsASerialAndShowsTheRefusal()
        {
            RefusingActivator activator = new RefusingActivator();
            RunWizard(activator, delegate (ActivationWizard wizard, WizardForm form)
            {
                Next(wizard, form);
                Next(wizard, form);
                Assert.IsType<ActivationInformationControl>(wizard.StepsManager.CurrentStep);
                Assert.False(FormsDriver.Find<Button>(form, "buttonNext").Enabled);

                FormsDriver.Find<InvTextBox>(form, "textSerialNumber").Text = MadeUpSerial;
                Assert.Equal(Refusal, Finish(form));
                Assert.Equal(new[] { "ActivateViaInternet " + MadeUpSerial }, activator.Calls);
                Assert.IsType<ActivationInformationControl>(wizard.StepsManager.CurrentStep);
                Assert.True(FormsDriver.Find<Button>(form, "buttonBack").Enabled);
            });
        }

        /// <summary>
        /// The second activation type leads to request-file and response-file steps. The request
        /// file is written to a fresh temp folder and must reach the asserted length. The same file
        /// is then given as the response, which SetActivationResponse refuses, so the wizard stays
        /// on the response step.
        /// </summary>
        [Fact]
        public void OfflineActivationWritesTheRequestAndShowsTheRefusalOfTheResponse()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            RefusingActivator activator = new RefusingActivator();
            RunWizard(activator, delegate (ActivationWizard wizard, WizardForm form)
            {
                Next(wizard, form);
                FormsDriver.Find<InvRadioGroup>(form, "radioActivationType").CheckedIndex = 1;
                Next(wizard, form);
                FormsDriver.Find<InvTextBox>(form, "textSerialNumber").Text = MadeUpSerial;
                Next(wizard, form);

                string request = Path.Combine(folder, "activation.areq");
                FormsDriver.Find<InvTextBox>(form, "textRequestFile").Text = request;
                Next(wizard, form);
                Assert.Equal(49, new FileInfo(request).Length);

                // The request file itself is fed back as the response; only the refusal is
                // checked.
                FormsDriver.Find<InvTextBox>(form, "textResponseFile").Text = request;
                Assert.Equal(Refusal, Finish(form));
                Assert.Equal(new[] { "SetActivationResponse" }, activator.Calls);
                Assert.IsType<ActivationResponseControl>(wizard.StepsManager.CurrentStep);
            });
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// The first step's UpdateData throws a validation exception, so clicking Next must show
        /// its message. The step must stay current and active, with no wait cursor, and Next, Back
        /// and Cancel must all remain enabled.
        /// </summary>
        [Fact]
        public void NextWithInvalidDataShowsTheWarningAndKeepsTheStepUsable()
        {
            FormsDriver.Run(delegate
            {
                CheckingWizard wizard = new CheckingWizard();
                using (WizardForm form = wizard.CreateWizardForm())
                {
                    form.Show();
                    FormsDriver.PumpUntil(() => wizard.StepsManager.CurrentStep.Parent != null);
                    Assert.Equal("The name is missing.", FormsDriver.Answer(FormsDriver.Find<Button>(form, "buttonNext").PerformClick, DialogResult.OK));

                    Assert.IsType<CheckingStep>(wizard.StepsManager.CurrentStep);
                    Assert.True(wizard.StepsManager.CurrentStep.Active);
                    Assert.False(wizard.StepsManager.CurrentStep.UseWaitCursor);
                    foreach (string button in new[] { "buttonNext", "buttonBack", "buttonCancel" })
                        Assert.True(FormsDriver.Find<Button>(form, button).Enabled, button);
                    form.DialogResult = DialogResult.OK;
                }
            });
        }

        /// <summary>
        /// The second service location with a computer name sends the activation to that host. One
        /// Next reaches the information step, and finishing calls RemoteActivation with the host
        /// name.
        /// </summary>
        [Fact]
        public void RemoteServiceActivationShowsTheRefusal()
        {
            RefusingActivator activator = new RefusingActivator();
            RunWizard(activator, delegate (ActivationWizard wizard, WizardForm form)
            {
                FormsDriver.Find<InvRadioGroup>(form, "radioServiceLocation").CheckedIndex = 1;
                FormsDriver.Find<InvTextBox>(form, "textComputerName").Text = "licsrv";
                Next(wizard, form);
                Assert.IsType<ActivationInformationControl>(wizard.StepsManager.CurrentStep);

                FormsDriver.Find<InvTextBox>(form, "textSerialNumber").Text = MadeUpSerial;
                Assert.Equal(Refusal, Finish(form));
                Assert.Equal(new[] { "RemoteActivation licsrv" }, activator.Calls);
            });
        }
    }
}
