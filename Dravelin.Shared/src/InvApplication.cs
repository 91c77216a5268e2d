using System;
using System.IO;
using System.Reflection;
using Dravelin.Shared.Utils;

namespace Dravelin.Shared
{
    /// <summary>
    /// Application-wide context: the running program's folders and its user settings.
    /// </summary>
    public static class InvApplication
    {
        /// <summary>
        /// The settings of the running program; null until the program sets them.
        /// </summary>
        public static UserSettingsBase UserSettings { get; set; }

        /// <summary>
        /// The root namespace of an assembly of this product, which is its name; resources are
        /// embedded under it.
        /// </summary>
        public static string GetDefaultNamespace(Assembly assembly)
        {
            return assembly.GetName().Name;
        }

        private static Assembly EntryAssembly
        {
            get { return Assembly.GetEntryAssembly() ?? typeof(InvApplication).Assembly; }
        }

        /// <summary>
        /// Folder of the running program.
        /// </summary>
        public static string ExecutableDirectory
        {
            get { return Path.GetDirectoryName(EntryAssembly.Location); }
        }

        /// <summary>
        /// Per-user data folder of the running program (logs, settings).
        /// </summary>
        public static string LocalApplicationDataPath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    GetDefaultNamespace(EntryAssembly));
            }
        }
    }
}
