/*
 * Runs the server as a console process: it sets the log file, configures remoting from the
 * application's config file and starts the server, then waits for Ctrl+C or the end of input and
 * stops it. Exit code 1 means the start failed.
 */
using System;
using System.Runtime.Remoting;
using System.Threading;
using Dravelin.Shared.Utils;

namespace Dravelin.Galactica.Server
{
    /// <summary>
    /// The server's host: serves RemotingGalacticaServer as the remoting config says, runs the
    /// server until Ctrl+C or the end of its input, then stops it.
    /// </summary>
    internal static class Program
    {
        private static int Main()
        {
            // This is set first so that a failed start is logged to the file.
            Log.File = System.IO.Path.Combine(System.IO.Path.Combine(ServerSettings.DataFolder, "logs"), "Dravelin.Galactica.Server.log");
            try
            {
                RemotingConfiguration.Configure(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile, false);
                GalacticaServer.Instance().Start();
            }
            catch (Exception e)
            {
                Log.Error("The server failed to start", e);
                Console.Error.WriteLine("The server failed to start: " + e.Message);
                return 1;
            }

            ManualResetEvent stopped = new ManualResetEvent(false);
            Console.CancelKeyPress += delegate(object sender, ConsoleCancelEventArgs e)
            {
                // Cancelling keeps the process alive, so the Stop call below still runs.
                e.Cancel = true;
                stopped.Set();
            };
            Thread input = new Thread(delegate()
            {
                while (Console.In.ReadLine() != null)
                {
                }
                stopped.Set();
            });
            // The thread is a background thread, so its blocked ReadLine doesn't keep the process
            // alive after Main returns.
            input.IsBackground = true;
            input.Start();
            Console.WriteLine("The server runs; data folder {0}. Ctrl+C or the end of input stops it.", ServerSettings.DataFolder);
            stopped.WaitOne();

            GalacticaServer.Instance().Stop();
            return 0;
        }
    }
}
