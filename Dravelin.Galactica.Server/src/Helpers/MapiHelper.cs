/*
 * Writes an optimization report to a temp text file and mails it through MAPI on a background
 * worker, then tells subscribers whether the send succeeded. SendMessage hands a SendingInfo to
 * the worker. OnDoWork writes the report with MakeAttachment and calls SendMapiMessage, which
 * initializes MAPI, logs on to a session, sends with the file attached and uninitializes.
 * OnCompleted runs when the worker finishes, raises the static MessageSent event and deletes the
 * report file. Instance hands out one shared object, and since that object has a single worker,
 * only one send can be in progress at a time.
 */
using System;
using ComponentModel = System.ComponentModel;
using Security = System.Security.Principal;
using IO = System.IO;
using Thread = System.Threading.Thread;
using Text = System.Text;
using CompilerServices = System.Runtime.CompilerServices;
using Interop = System.Runtime.InteropServices;
using Utils = Dravelin.Shared.Utils;
using MapiException = Dravelin.Galactica.Server.Common.Exceptions.MapiException;

namespace Dravelin.Galactica.Server.Helpers
{
   
	class MapiHelper
	{
		/// <summary>
		/// Single shared instance, created on the first call to Instance.
		/// </summary>
		private static MapiHelper mapiHelper = null;

        private ComponentModel.BackgroundWorker backgroundWorker;


        /// <summary>
        /// Every report is written to and deleted from this one path in the temp folder, so only
        /// one report file exists at a time.
        /// </summary>
        private readonly string pathToAttachment = IO.Path.Combine(IO.Path.GetTempPath(), "VMOptimiserNotificationReport.txt");

        [Interop.DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool LogonUser(
         string lpszUsername,
         string lpszDomain,
         string lpszPassword,
         int dwLogonType,
         int dwLogonProvider,
         ref IntPtr phToken);

		internal MapiHelper()
		{

            backgroundWorker = new ComponentModel.BackgroundWorker();
            backgroundWorker.DoWork += new ComponentModel.DoWorkEventHandler(OnDoWork);
            backgroundWorker.RunWorkerCompleted += new ComponentModel.RunWorkerCompletedEventHandler(OnCompleted);
        }

        internal static MapiHelper Instance()
		{
			if(mapiHelper == null)
			{
				mapiHelper = new MapiHelper();
			}

			return mapiHelper;
		}

        internal void SendMessage(SendingInfo info)
		{
			// A request made while a send is still running is dropped, and no event is raised for
			// it.
			if (!backgroundWorker.IsBusy)
			{
				backgroundWorker.RunWorkerAsync(info);
			}
		}

        /// <summary>
        /// Returns true when the current Windows identity name changes after impersonating the
        /// token. The impersonation stays active on the calling thread after return.
        /// </summary>
        private bool ImpersonateLoggedOnUser(IntPtr logonToken)
        {
            string userName = Security.WindowsIdentity.GetCurrent().Name;
            Security.WindowsIdentity identity = new Security.WindowsIdentity(logonToken);
            identity.Impersonate();
            string result = Security.WindowsIdentity.GetCurrent().Name;
            // If result of impersonation will be different from UserName, then return true
            return userName != result;
        }

        #region Events

        //==================================================================================
        internal delegate void SendCompletedEventHandler(
            object sender,
            SendCompletedEventArgs args);

        /// <summary>
        /// Static, so subscribers receive completions from any instance. The add and remove
        /// accessors are Synchronized, which for static accessors locks on the type.
        /// </summary>
        static SendCompletedEventHandler messageSent;

        //==================================================================================
        internal static event SendCompletedEventHandler MessageSent
        {
            [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                messageSent += value;
            }
            [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                messageSent -= value;
            }
        }

        //==================================================================================
        private void OnCompleted(object sender, ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // With no subscribers nothing is logged or raised, but the report file is still
            // deleted below.
            if (messageSent != null)
            {
                Utils.Log.Info(string.Format("Send complete. Error:{0}. Cancelled:{1}.",
                    e.Error == null ? "none" : e.Error.Message, e.Cancelled.ToString()));

                // A send counts as successful only when no exception reached the worker and it was
                // not cancelled; MAPI errors are logged inside SendMapiMessage and reach here too.
                bool success = (e.Error == null) && (!e.Cancelled);
                messageSent.Invoke(this,
                    new SendCompletedEventArgs(success));
            }

            if (IO.File.Exists(pathToAttachment))
            {
                IO.File.Delete(pathToAttachment);
            }
        }

        //==================================================================================
        private void OnDoWork(object sender, ComponentModel.DoWorkEventArgs e)
		{
            // A missing or wrong-typed argument ends the work with no error, which OnCompleted
            // reports as a success.
            SendingInfo sendingInfo = e.Argument as SendingInfo;

            if(sendingInfo == null)
                return;

            // The mail is sent only if the report file was written, because it goes out as an
            // attachment; otherwise the send fails.
            if (MakeAttachment(sendingInfo.Statistics))
            {
                SendMapiMessage(sendingInfo.Address, sendingInfo.MessageToSend, sendingInfo.Subject);
            }
            else
            {
                throw new IO.IOException("Couldn't write the report " + pathToAttachment);
            }
		}

        //==================================================================================
        private bool MakeAttachment(IOptimizationStatistics statistics)
        {
            // Writes the start and end times and the overall result. Then, for each virtual disk,
            // it writes the path, sizes, result, volumes with their OS types, and OS entries with
            // their results. Any exception is logged and turns into false.
            IO.StreamWriter outputStream = null;
            try
            {
                // A leftover report from an earlier run is removed before the new one is written.
                if (IO.File.Exists(pathToAttachment))
                {
                    IO.File.Delete(pathToAttachment);
                }

                // Closed in the finally below even when a write throws, so later deletes work.
                outputStream = IO.File.CreateText(pathToAttachment);

                string text = "Optimization started at: " + statistics.OptimizationStartDateTime.ToLongDateString() + "; " + statistics.OptimizationStartDateTime.ToLongTimeString();
                outputStream.WriteLine(text);

                text = "Optimization stoped at: " + statistics.OptimizationEndDateTime.ToLongDateString() + "; " + statistics.OptimizationEndDateTime.ToLongTimeString();
                outputStream.WriteLine(text);

                text = "Optimization Result: " + statistics.OptimizationResult;
                outputStream.WriteLine(text);

                long resultSize = 0;

                text = "Virtual Disk Count: " + statistics.VirtualDiskCount;
                outputStream.WriteLine(text);

                for (int v = 0; v < statistics.VirtualDiskCount; v++)
                {
                    outputStream.WriteLine();
                    outputStream.WriteLine(string.Concat("Virtual Disk ", statistics.VirtualDiskPath(v)));

                    // Sizes are divided by 1024 and rounded to one decimal, e.g. 1536 becomes 1.5
                    // and 5120 becomes 5.
                    text = Math.Round(statistics.VirtualDiskInitialSize(v) / 1024.0, 1).ToString();
                    outputStream.WriteLine("Virtual disk initial size: " + text);

                    resultSize = statistics.VirtualDiskResultSize(v);
                    double megaBytes = (resultSize / 1024.0);
                    text = Math.Round(megaBytes, 1).ToString();
                    outputStream.WriteLine("Virtual disk result size: " + text);

                    text = statistics.VirtualDiskOptimizationResult(v).ToString();
                    outputStream.WriteLine("Virtual disk optimization result: " + text);

                    text = statistics.VirtualDiskVolumeCount(v).ToString();
                    outputStream.WriteLine("Virtual disk volume count: " + text);

                    // VirtualDiskVolumeCount and VirtualDiskOsCount are re-read on each loop test,
                    // so the statistics object is queried once per iteration.
                    for (int i = 0; i < statistics.VirtualDiskVolumeCount(v); i++)
                    {
                        outputStream.WriteLine();
                        outputStream.WriteLine(string.Concat("Report for volume ", statistics.VolumeLetter(v, i), ":"));

                        string os = GetOsTypeFromInt(statistics.VolumeOsType(v, i));
                        outputStream.WriteLine("Volume Os type: " + os);
                    }

                    outputStream.WriteLine();
                    text = statistics.VirtualDiskOsCount(v).ToString();
                    outputStream.WriteLine("Virtual disk OS count: " + text);

                    for (int i = 0; i < statistics.VirtualDiskOsCount(v); i++)
                    {
                        outputStream.WriteLine();
                        outputStream.WriteLine(string.Concat("Report for virtual disk OS ", statistics.OsVolumeLetter(v, i), ":"));

                        string os = GetOsTypeFromInt(statistics.OsType(v, i));
                        outputStream.WriteLine("Volume OS Type: " + os);

                        text = statistics.OsOptimizationResult(v, i).ToString();
                        outputStream.WriteLine("OS optimization result: " + text);
                    }
                    outputStream.WriteLine();
                }
            }
            catch (Exception exception)
            {
                Utils.Log.Error(exception);
                return false;
            }
            finally
            {
                if (outputStream != null)
                    outputStream.Close();
            }

            return true;
        }

        //==================================================================================
        private string GetOsTypeFromInt(int arg)
        {
            // Codes 1, 2, 4 and 8 map to OS names. Code 0, code 3 and every other value, including
            // combined codes, give undefined.
            switch (arg)
            {
                case 0:
                    return "undefined";
                case 1:
                    return "Windows 2000";
                case 2:
                    return "Windows XP";
                case 4:
                    return "Windows 2003";
                case 8:
                    return "Windows Vista";
                default:
                    return "undefined";
            }
        }

        #endregion

        //==================================================================================
        private void SendMapiMessage(string adress, string body, string subject)
		{
			// MAPI is uninitialized in the finally even when initialization or logon failed. A
			// MapiException is logged and rethrown, while other exceptions pass through unlogged;
			// in both cases the worker reports failure.
			try
			{
			    Utils.Log.Info("Start message sending...");

			    MapiInit();
			    var mapiSession = GetMapiSession();
			    // The session is disposed when SendReply returns or throws, before Uninitialize
			    // runs in the finally.
			    using (mapiSession)
			    {
			        SendReply(adress, body, subject, mapiSession);
			    }
			}
			catch(MapiException ex)
			{
                Utils.Log.Error("Mapi error, " + ex.Message);
                throw;
			}
			finally 
			{
				MAPI33.MAPI.Uninitialize();
			}
		}

        //==================================================================================
        private void MapiInit()
        {
            // The flags ask for MAPI use from a Windows service with no COM initialization by
            // MAPI. Any non-success code is logged and thrown as MapiException.
            var mapiInit = new MAPI33.MAPIINIT
            {
                Flag = MAPI33.MAPIINIT.FLAGS.NT_SERVICE | MAPI33.MAPIINIT.FLAGS.NO_COINIT,
                Version = MAPI33.MAPIINIT.VERSIONS.USES_CURRENT
            };
            var error = MAPI33.MAPI.Initialize(mapiInit);

            if (error != MAPI33.Error.SUCCESS)
            {
                Utils.Log.Error("Mapi error: " + error.ToString());
                throw new MapiException("Mapi Initialize exception", error);
            }
        }

        //==================================================================================
        private static MAPI33.IMAPISession GetMapiSession()
        {
            MAPI33.IMAPISession session;
            // Logs on with no parent window, null profile name and password, and the
            // default-profile flag. A failure code is logged and thrown as MapiException.
            var error = MAPI33.MAPI.LogonEx(IntPtr.Zero, null, null, MAPI33.MAPI.FLAGS.NT_SERVICE | MAPI33.MAPI.FLAGS.USE_DEFAULT | MAPI33.MAPI.FLAGS.EXTENDED, out session);
            if (error != MAPI33.Error.SUCCESS)
            {
                Utils.Log.Error("Mapi error: " + error.ToString());
                throw new MapiException("Mapi LogonEx exception", error);
            }
            return session;
        }

        //==================================================================================
        private void SendReply(string to, string body, string subj, MAPI33.IMAPISession session)
        {
            string[] sendError = null;
            try
            {
                // Sends to the one address, with the report file as the only attachment.
                MAPI33.Helpers.Message.Send(0, session, new[] {to}, null, null, subj, body, new[] {pathToAttachment},
                    ref sendError);
                // Per-recipient problems in sendError are only logged, not thrown, so the worker
                // still reports success in that case.
                if (sendError.Length > 0)
                {
                    //there are problems with recipients
                    var sb = new Text.StringBuilder("Send problems: ");
                    foreach (var error in sendError)
                    {
                        sb.AppendLine(error);
                    }
                    Utils.Log.Error(sb.ToString());
                }
                Thread.Sleep(100);
            }
            catch (MapiException)
            {
              throw;  
            }
            catch (Exception exc)
            {
                // Non-MAPI exceptions are logged only at debug level before being rethrown.
                Utils.Log.Debug(exc.ToString());
                throw;
            }
        }

        /// <summary>
        /// Probes MAPI by initializing and uninitializing it. A MapiException is logged as a
        /// warning and gives false, while other exceptions propagate.
        /// </summary>
        public bool IsMapiAccessble()
        {
            try
            {
                MapiInit();
                MAPI33.MAPI.Uninitialize();
            }
            catch (MapiException e)
            {
                Utils.Log.Warn(e.Message);
                return false;
            }
            return true;
        }
	}

    //========================================================================================
    class SendCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// The default is replaced by the constructor argument in every instance.
        /// </summary>
        bool success = true;

        internal SendCompletedEventArgs(bool success)
        {
            this.success = success;
        }

        internal bool Success
        {
            get
            {
                return success;
            }
        }
    }

    //========================================================================================
    class SendingInfo
    {
        /// <summary>
        /// Read-only bundle passed as the worker argument; OnDoWork reads it back from
        /// DoWorkEventArgs.Argument.
        /// </summary>
        string messageToSend;

        string address;

        string subject;

        IOptimizationStatistics statistics;

        internal SendingInfo(string messageToSend, string address, string subject, 
            IOptimizationStatistics statistics)
        {
            this.messageToSend = messageToSend;
            this.address = address;
            this.subject = subject;
            this.statistics = statistics;
        }

        internal IOptimizationStatistics Statistics
        {
            get
            {
                return statistics;
            }
        }

        internal string MessageToSend
        {
            get
            {
                return messageToSend;
            }
        }

        internal string Address
        {
            get
            {
                return address;
            }
        }

        internal string Subject
        {
            get
            {
                return subject;
            }
        }
    }
}
