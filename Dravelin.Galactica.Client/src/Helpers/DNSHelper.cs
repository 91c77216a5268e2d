#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;

#endregion

namespace Dravelin.Galactica.Client.Helpers
{
    #region Classes

    /// <summary>
    /// Splits a typed path into the steps BrowserTree walks one node at a time. A network path
    /// "\\host\share\folder\vm.vmx" gives host, share, folder, vm.vmx; a local path gives its root
    /// ("/" or "C:") and then each folder. GetNextFolderOfPath hands out the steps in order.
    /// </summary>
    internal class DNSHelper
    {
        #region Fields

        private static DNSHelper instance;

        private readonly List<string> steps = new List<string>();
        /// <summary>
        /// Number of steps handed out so far.
        /// </summary>
        private int step;
        private bool localPath;
        /// <summary>
        /// Root of a local path as the system writes it ("/" or "C:\"); null for a network path.
        /// </summary>
        private string root;

        #endregion Fields

        #region Constructor

        private DNSHelper()
        {
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// True when the last path opened is local, false when it is a network path.
        /// </summary>
        public bool LocalPath
        {
            get { return localPath; }
        }

        #endregion Properties

        #region Methods

        public static DNSHelper Instance()
        {
            if (instance == null)
            {
                instance = new DNSHelper();
            }
            return instance;
        }

        /// <summary>
        /// Prepares the steps of a path. A network path needs a host name that resolves; a local
        /// path must name an existing file or folder. False leaves no steps to walk.
        /// </summary>
        public bool TryOpen(string path)
        {
            steps.Clear();
            step = 0;
            root = null;
            localPath = false;

            if (string.IsNullOrEmpty(path) || path.Trim().Length == 0)
            {
                return false;
            }
            path = path.Trim();

            if (path.StartsWith(@"\\"))
            {
                string[] parts = path.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0 || !HostResolves(parts[0]))
                {
                    return false;
                }
                steps.AddRange(parts);
                return true;
            }

            string fullPath;
            try
            {
                fullPath = Path.GetFullPath(path);
            }
            catch (Exception exc) when (exc is ArgumentException || exc is NotSupportedException ||
                                        exc is PathTooLongException || exc is SecurityException)
            {
                return false;
            }

            if (!File.Exists(fullPath) && !Directory.Exists(fullPath))
            {
                return false;
            }

            root = Path.GetPathRoot(fullPath);
            // "C:\" is the node "C:"; "/" stays "/".
            string rootStep = root.TrimEnd('\\');
            steps.Add(rootStep.Length > 0 ? rootStep : root);
            steps.AddRange(fullPath.Substring(root.Length).Split(
                new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar },
                StringSplitOptions.RemoveEmptyEntries));
            localPath = true;
            return true;
        }

        /// <summary>
        /// The next step, or null when every step has been handed out.
        /// </summary>
        public string GetNextFolderOfPath()
        {
            if (step >= steps.Count)
            {
                return null;
            }
            return steps[step++];
        }

        /// <summary>
        /// Gives the last step back, so the next GetNextFolderOfPath returns it again.
        /// </summary>
        public void DecreaseStep()
        {
            if (step > 0)
            {
                step--;
            }
        }

        /// <summary>
        /// The path up to and including the last step handed out: "\\host\share" or "/home/vms".
        /// </summary>
        public string GetFullPath()
        {
            if (step == 0)
            {
                return string.Empty;
            }

            if (!localPath)
            {
                return @"\\" + string.Join(@"\", steps.ToArray(), 0, step);
            }

            return root + string.Join(Path.DirectorySeparatorChar.ToString(), steps.ToArray(), 1, step - 1);
        }

        /// <summary>
        /// True when the last step handed out was the final one.
        /// </summary>
        public bool IsEnd()
        {
            return step >= steps.Count;
        }

        private static bool HostResolves(string host)
        {
            try
            {
                return Dns.GetHostEntry(host).AddressList.Length > 0;
            }
            catch (Exception exc) when (exc is SocketException || exc is ArgumentException)
            {
                return false;
            }
        }

        #endregion Methods
    }

    #endregion Classes
}
