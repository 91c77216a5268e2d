/*
 * Starts the client only if this process is the sole holder of a global named mutex and the
 * remoting server reports itself available, then logs startup, applies visual styles and user
 * settings, checks activation and runs the main form. Activation either marks the main form as
 * freeware or reads the license to set its desktop flag, falling back to the activation wizard.
 * Socket and remoting failures are reported as server unavailable, other exceptions by their
 * message, and the mutex is closed in every case.
 */
#region Using Directives

using System;
using System.Threading;
using System.Windows.Forms;

using Dravelin.Shared;
using Dravelin.Galactica.Client.Gui;
using Dravelin.Galactica.Client.Helpers;
using Dravelin.Shared.Forms;

using Dravelin.Shared.Utils;
using Dravelin.Shared.Forms.Wizard;
using Dravelin.Shared.License.Wizard;
using Dravelin.Galactica.Server.Licensing;
using System.Net.Sockets;
using System.Text;

using Dravelin.Galactica.Server.Tools.Protocol;

using Dravelin.Galactica.Client.Properties;

#endregion

namespace Dravelin.Galactica.Client
{
    #region Classes

    internal static class Program
    {
        #region Methods

        [STAThread]
        static void Main()
        {
            // createdNew is false when another process already created the mutex; Main then skips
            // everything, including the server check, and exits.
            Mutex mutex = new Mutex(true, "Global\\Galactica_SingletonClientMutex", out bool createdNew);
            try
            {
                if (createdNew && RemotingHelper.Instance().Server.Available())
                {
                    LogClientStart();

                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);

                    InvApplication.UserSettings = UserSettings.Current;                    

                    // If activation fails or the wizard is cancelled, the main form is not run,
                    // but the finish is still logged.
                    if (CheckActivation())
                    {
                        if (ObbenoProtocol.IsFreeware() != 0)
                        {
                            SplashScreenForm Splash = new SplashScreenForm();
                            Splash.Initialize();
                            Splash.ShowDialog();
                        }

                        Application.Run(MainForm.Instance());
                    }

                    LogClientFinish();
                }
            }
            catch (Exception exc) when (exc is SocketException || exc is System.Runtime.Remoting.RemotingException)
            {
                Log.Error(exc);
                InvMessageBox.ShowError(null, Translator.GetString("Error_ServerUnavailable"), StandardDialogTitle());
            }
            catch (Exception exc)
            {
                Log.Error(exc);
                InvMessageBox.ShowError(null, exc.Message, StandardDialogTitle());
            }
            finally
            {
                mutex.Close();
            }
        }

        private static void LogClientStart()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine("Client application started");
            sb.AppendLine(String.Format("    Product version: {0}", Application.ProductVersion));
            sb.AppendLine(String.Format("    Product language: {0}", Application.CurrentCulture.DisplayName));
            sb.AppendLine(String.Format("    Machine name: {0}", Environment.MachineName));
            sb.AppendLine(String.Format("    OS version: {0}", Environment.OSVersion));

            // Trim drops the final line break so the entry ends with the OS line.
            Log.Info(sb.ToString().Trim());
        }

        private static void LogClientFinish()
        {
            Log.Info("Client application finished");
        }

        private static bool CheckActivation()
        {
            // A nonzero IsFreeware result skips licensing and flags the freeware edition.
            if (ObbenoProtocol.IsFreeware() != 0)
            {
                UpdateMainFormState(null);
                return true;
            }

            GalacticaActivator activator = new GalacticaActivator();

            try
            {
                UpdateMainFormState( activator );

                return true;
            }
            catch (GalacticaActivationException exc)
            {
                // These two codes become an InvException with a localized message, shown by Main's
                // general handler; other activation errors open the wizard with a fresh activator,
                // whose result decides whether startup goes on.
                if (exc.ErrorCode == ActivationErrorCode.LicenseServiceIsNotRunning || exc.ErrorCode == ActivationErrorCode.RemoteConnectionIsNotAccepted)
                    throw new InvException(Translator.GetString("ActivationErrorCode_" + exc.ErrorCode));

                activator = new GalacticaActivator();
                ActivationWizard wnd = new ActivationWizard(activator);
                wnd.FormIcon = MainForm.Instance().Icon;
                if (wnd.Run() == DialogResult.OK)
                {
                    UpdateMainFormState(activator);
                    return true;
                }
                else
                    return false;
            }
            catch (System.Net.Sockets.SocketException exc)
            {
                // Socket failures while reading the license are rethrown as
                // RemotingServerException carrying the server-unavailable text.
                throw new RemotingServerException(Translator.GetString("Error_ServerUnavailable"), exc);
            }
        }

        private static void UpdateMainFormState(GalacticaActivator activator)
        {
            if (activator == null)
            {
                MainForm.Instance().FreewareEdition = true;
            }
            else
            {
                GalacticaLicenseInfo info = activator.GetLicenseInfo() as GalacticaLicenseInfo;

                // DesktopEdition is true only when bit 0x80000 is set in the license's
                // RestrictionMask.
                MainForm.Instance().DesktopEdition = (info.RestrictionMask & 0x80000) == 0x80000;
            }
        }

        public static string StandardDialogTitle()
        {
            // Freeware builds get " FreeWare" appended to the product name.
            if (ObbenoProtocol.IsFreeware() != 0)
                return String.Format("{0} FreeWare", Application.ProductName);

            return Application.ProductName;
        }

        #endregion Methods
    }

    #endregion Classes
}
