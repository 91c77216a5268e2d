/*
 * Sends a support message with an optional attachment through Extended MAPI, then reports the
 * outcome through the static MessageSent event. SendMessage stores the text and attachment path in
 * fields and runs DoWork on the calling thread. DoWork initializes MAPI, logs on to a session,
 * sends, and always uninitializes MAPI in its finally block. A MAPI failure is logged and shown in
 * an error box over the main form before the event is raised with success false. The
 * BackgroundWorker has DoWork and completion handlers wired to the same DoWork path and event.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Threading;
using Dravelin.Galactica.Client.Gui;
using Dravelin.Galactica.Server.Common.Exceptions;
using Dravelin.Shared.Forms;
using Dravelin.Shared.Utils;
using MAPI33;
using Message=MAPI33.Helpers.Message;

namespace Dravelin.Galactica.Client.Helpers
{
    internal class MapiHelper
    {
        //singleton
        private static MapiHelper mapiHelper;
        internal static event SendCompletedEventHandler MessageSent;

        /// <summary>
        /// Set by SendMessage and read by DoWork, so each send takes the values from the most
        /// recent SendMessage call.
        /// </summary>
        private string messageToSend;
        private string pathToAttachment;
        private BackgroundWorker backgroundWorker;

        internal MapiHelper()
        {
            backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += new DoWorkEventHandler(OnDoWork);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnCompleted);
        }

        internal static MapiHelper Instance()
        {
            if (mapiHelper == null)
            {
                mapiHelper = new MapiHelper();
            }
            return mapiHelper;
        }

        internal void SendMessage(string text, string attachmentPath)
        {
            this.messageToSend = text;
            this.pathToAttachment = attachmentPath;
            DoWork();
        }

        private void OnCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (MessageSent != null)
            {
                string error = e.Error != null ? e.Error.Message : "";
                Log.Info(string.Format("Send complete. Error:{0}. Cancelled:{1}.", error, e.Cancelled.ToString()));
                bool success = e.Error == null && !e.Cancelled;
                MessageSent(this, new SendCompletedEventArgs(success));
            }
        }
        private void OnDoWork(object sender, DoWorkEventArgs e)
        {
            DoWork();
        }
        private void DoWork()
        {
            // Holds a caught MAPI failure so the finally block can report it; it stays null when
            // the send succeeds.
            MapiException exc = null;
            try
            {
                Log.Info("Start message sending...");
                MapiInit();
                IMAPISession session = GetMapiSession();
                // The session is disposed at the end of this block, before the finally block calls
                // MAPI.Uninitialize.
                using (session)
                {
                    SendReply("support@vendor.example", messageToSend, pathToAttachment, "vOptimizer Support", session);
                }
            }
            catch (MapiException mex)
            {
                Log.Error("Mapi error: " + mex.MapiError.ToString());
                InvMessageBox.ShowError(MainForm.Instance(), mex.Message, MainForm.Instance().StandardDialogTitle);
                exc = mex;
            }
            finally
            {
                // Reached on success and on failure alike, so MAPI is uninitialized after every
                // attempt that got this far.
                MAPI.Uninitialize();
                if (MessageSent != null)
                {
                    string error = exc != null ? exc.Message : "";
                    Log.Info(string.Format("Send complete. Error:{0}. ", error));
                    // Success is false only when a MapiException was caught above.
                    bool success = exc == null;
                    MessageSent(this, new SendCompletedEventArgs(success));
                }
            }
        }

        private void MapiInit()
        {
            Error res = MAPI.Initialize(null);
            if (res != Error.SUCCESS)
            {
                Log.Error("Mapi error: "+res.ToString());
                throw new MapiException("Mapi Initialize exception", res);
            }
        }
        private static IMAPISession GetMapiSession()
        {
            IMAPISession sessionObj;
            // The flags let MAPI show its logon UI and use the default profile, and no window
            // handle is passed for that UI.
            Error res = MAPI.LogonEx(IntPtr.Zero, null, null, MAPI.FLAGS.LOGON_UI | MAPI.FLAGS.EXTENDED | MAPI.FLAGS.USE_DEFAULT | MAPI.FLAGS.NO_MAIL, out sessionObj);
            if (res != Error.SUCCESS)
            {
                Log.Error("Mapi error: " + res.ToString());
                throw new MapiException("Mapi LogonEx exception", res);
            }
            return sessionObj;
        }

        private void SendReply(string to, string body, string path, string subj, IMAPISession session)
        {
            string[] paths = new[] { path };
            string[] errors = null;
            try
            {
                // Recipient problems come back in errors instead of as an exception. They are only
                // logged, so the send still counts as a success.
                Message.Send(0, session, new[] { to }, null, null, subj, body, paths, ref errors);
                if (errors != null)
                {
                    StringBuilder errorString = new StringBuilder("Send problems: ");
                    foreach (string s in errors)
                    {
                        errorString.AppendLine(s);
                    }
                    Log.Error(errorString.ToString());
                }
                Thread.Sleep(100);
            }
            catch (MapiException)
            {
                // MAPI failures pass through unchanged so DoWork can show them; any other
                // exception is logged at debug level and rethrown.
                throw;
            }
            catch (Exception e)
            {
                Log.Debug(e.ToString());
                throw;
            }
        }

        internal delegate void SendCompletedEventHandler(object sender, SendCompletedEventArgs args);
    }
}
