/*
 * Keeps server-wide settings as one shared instance, loaded on first use from a binary file in the
 * data folder and written back by Save. DataFolder is resolved once, from the app config or a
 * fallback, and setting it drops the loaded instance so the next Current reads from the new
 * folder. A missing or unreadable file leaves a default instance in place.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Dravelin.Shared;
using Dravelin.Shared.License.Enums;
using Dravelin.Shared.Utils;
using Dravelin.Galactica.Server.Common.Security;

namespace Dravelin.Galactica.Server
{
    /// <summary>
    /// What the server keeps besides its projects and jobs: where the licence service runs, the
    /// mail notices, the service account and the credentials of hosts. Kept in the data folder.
    /// </summary>
    [Serializable]
    internal class ServerSettings
    {
        private static readonly string SettingsFileName = "ServerSettings.dat";
        private static string dataFolder;
        private static ServerSettings current;

        public ActivationServerType ActivationServiceType = ActivationServerType.ThisComputer;
        public string ActivationServiceLocation;
        public string EMailTo = string.Empty;
        public bool FailedNotifications;
        public string FailedSubject = string.Empty;
        public bool SuccessNotifications;
        public string SuccessSubject = string.Empty;
        public string AccountName;
        /// <summary>
        /// Host names and their logins, in the same order.
        /// </summary>
        public List<string> LoginHosts = new List<string>();
        public List<Login> Logins = new List<Login>();

        /// <summary>
        /// The data folder: the DataFolder setting of the server's config, or the application's
        /// data folder.
        /// </summary>
        internal static string DataFolder
        {
            get
            {
                if (dataFolder == null)
                {
                    string configured = ConfigurationManager.AppSettings["DataFolder"];
                    // A relative DataFolder setting is resolved against the process's current
                    // directory.
                    dataFolder = string.IsNullOrEmpty(configured) ? InvApplication.LocalApplicationDataPath : Path.GetFullPath(configured);
                }
                return dataFolder;
            }
            set
            {
                dataFolder = value;
                // Clearing the cached instance makes the next Current load the settings file from
                // the new folder.
                current = null;
            }
        }

        private static string FileName
        {
            get { return Path.Combine(DataFolder, SettingsFileName); }
        }

        internal static ServerSettings Current
        {
            get
            {
                if (current == null)
                {
                    // The defaults are assigned before the load, so a missing file or a failed
                    // deserialization keeps them.
                    current = new ServerSettings();
                    try
                    {
                        if (File.Exists(FileName))
                        {
                            using (FileStream stream = File.OpenRead(FileName))
                                current = (ServerSettings)new BinaryFormatter().Deserialize(stream);
                        }
                    }
                    catch (Exception e)
                    {
                        // The error is only logged, and the server carries on with the defaults; a
                        // later Save overwrites the unreadable file.
                        Log.Error("Failed to load the server settings", e);
                    }
                }
                return current;
            }
        }

        internal void Save()
        {
            // Serializes concurrent Save calls on this instance so two writers don't interleave in
            // the same file.
            lock (this)
            {
                Directory.CreateDirectory(DataFolder);
                // File.Create truncates an existing file, so the whole object graph is rewritten
                // on every save.
                using (FileStream stream = File.Create(FileName))
                    new BinaryFormatter().Serialize(stream, this);
            }
        }
    }
}
