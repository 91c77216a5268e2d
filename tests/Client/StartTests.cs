/*
 * Drives the client's startup paths by reflection, calling Program's non-public Main and
 * CheckActivation on the forms thread that FormsDriver.Run provides. The first test points the
 * RemotingHelper singleton's private server proxy at a loopback port where nothing listens. Main
 * then meets an unreachable server, and the message box it shows is captured. The second test
 * answers the licence question with Yes, and a timer cancels the activation wizard once it becomes
 * visible.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Windows.Forms;
using Dravelin.Galactica.Client;
using Dravelin.Galactica.Client.Helpers;
using Dravelin.Galactica.Server.Remoting;
using Dravelin.Shared.License.Wizard;
using Dravelin.Shared.Utils;
using Dravelin.Tests.Shared;
using Xunit;

namespace Dravelin.Tests.Client
{
    /// <summary>
    /// The client's start as Program runs it: the server check and the licence check.
    /// </summary>
    [Collection("Forms")]
    public class StartTests : ClientFixture
    {
        /// <summary>
        /// The private field holds the proxy that the helper hands out, so a test can swap it and
        /// then put the fixture's proxy back.
        /// </summary>
        private static readonly FieldInfo ServerField = typeof(RemotingHelper).GetField("galacticaServer", BindingFlags.Instance | BindingFlags.NonPublic);

        [Fact]
        public void AStoppedServerGivesTheServerUnavailableMessage()
        {
            // Binding to port 0 lets the system pick a free port. Stopping the listener at once
            // leaves that port with nothing accepting connections, so the remoting call fails.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // Registering a second channel with the same name throws, so a client TCP channel is
            // added only when none named tcp exists yet.
            if (ChannelServices.GetChannel("tcp") == null)
                ChannelServices.RegisterChannel(new TcpClientChannel(), false);
            RemotingHelper helper = RemotingHelper.Instance();
            // GetObject only builds a proxy and connects to nothing, so this line succeeds; the
            // failure comes when Main first calls the server.
            ServerField.SetValue(helper, Activator.GetObject(typeof(RemotingGalacticaServer), "tcp://127.0.0.1:" + port + "/GalacticaServer.rem"));
            try
            {
                MethodInfo main = typeof(Program).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
                string message = null;
                // message receives the text of the box that Main raises, which Answer closes with
                // OK.
                FormsDriver.Run(() => message = FormsDriver.Answer(() => main.Invoke(null, null), DialogResult.OK));

                Assert.Equal(Translator.GetString(typeof(Program).Assembly, "Error_ServerUnavailable"), message);
            }
            finally
            {
                // The fixture's server is restored even when the assertion fails, so later tests
                // in the Forms collection reach a live server.
                ServerField.SetValue(helper, Server);
            }
        }

        [Fact]
        public void TheRefusedLicenceOpensTheActivationWizardAndItsCancelEndsTheStart()
        {
            MethodInfo checkActivation = typeof(Program).GetMethod("CheckActivation", BindingFlags.Static | BindingFlags.NonPublic);
            Form wizard = null;
            object started = null;
            FormsDriver.Run(delegate
            {
                // A forms timer ticks on this thread, so it keeps firing inside the modal loops
                // that CheckActivation opens.
                Timer timer = new Timer();
                timer.Interval = 50;
                timer.Tick += delegate
                {
                    foreach (Form form in Application.OpenForms)
                    {
                        if (form is ActivationWizardForm && form.Visible)
                        {
                            wizard = form;
                            timer.Stop();
                            // The timer is stopped before the click, so the same wizard is never
                            // handled twice.
                            FormsDriver.Find<Button>(form, "buttonCancel").PerformClick();
                            break;
                        }
                    }
                };
                timer.Start();
                FormsDriver.Answer(() => started = checkActivation.Invoke(null, null), DialogResult.Yes);
                timer.Dispose();
            });

            Assert.NotNull(wizard);
            // started holds CheckActivation's boxed result, so this checks for the bool false and
            // not merely for a non-null value.
            Assert.Equal(false, started);
        }
    }
}
