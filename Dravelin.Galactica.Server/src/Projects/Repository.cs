using System;
using System.Collections.Generic;
using System.IO;
using Dravelin.Shared.Utils;
using Dravelin.Galactica.Server.Common.Exceptions;

namespace Dravelin.Galactica.Server.Projects
{
    /// <summary>
    /// A folder of virtual machines; its machines are found by scanning the folder and are kept
    /// in a cache between scans.
    /// </summary>
    [Serializable]
    internal class Repository : IRepository, IServerObj
    {
        private int id;
        private string folderPath;
        private List<IVirtualMachine> cacheMachines = new List<IVirtualMachine>();

        internal Repository(int id, string folderPath)
        {
            this.id = id;
            this.folderPath = folderPath;
        }

        public int ID
        {
            get { return id; }
        }

        public string FolderPath
        {
            get { return folderPath; }
            set { folderPath = value; }
        }

        /// <summary>
        /// The machines found by the last scan.
        /// </summary>
        internal List<IVirtualMachine> CacheMachines
        {
            get { return cacheMachines; }
        }

        /// <summary>
        /// Scans the folder and its subfolders for .vmx and .vmc files. A machine already cached
        /// keeps its id; a config file that can't be read is left out.
        /// </summary>
        internal void ScanMachines()
        {
            if (!Directory.Exists(folderPath))
            {
                Log.ErrorFormat("Repository folder {0} doesn't exist", folderPath);
                throw new GalacticaFunctionalException(FunctionalErrorCode.RepositoryLoadingFailed);
            }
            List<string> configFiles = new List<string>(Directory.GetFiles(folderPath, "*.vmx", SearchOption.AllDirectories));
            configFiles.AddRange(Directory.GetFiles(folderPath, "*.vmc", SearchOption.AllDirectories));
            configFiles.Sort(StringComparer.Ordinal);

            List<IVirtualMachine> machines = new List<IVirtualMachine>();
            foreach (string configFile in configFiles)
            {
                IVirtualMachine machine = cacheMachines.Find(delegate(IVirtualMachine cached) { return cached.ConfigFilePath == configFile; });
                try
                {
                    if (machine == null)
                    {
                        List<IVirtualMachine> known = new List<IVirtualMachine>(cacheMachines);
                        known.AddRange(machines);
                        machine = new VirtualMachine(Utility.GenerateId(known.GetEnumerator()),
                            Path.GetFileNameWithoutExtension(configFile), configFile);
                    }
                    else
                    {
                        ((VirtualMachine)machine).InvalidateSettings();
                    }
                    machines.Add(machine);
                }
                catch (GalacticaFunctionalException e)
                {
                    Log.WarnFormat("Couldn't read the virtual machine {0}: {1}", configFile, e.ErrorCode);
                }
            }
            cacheMachines = machines;
        }
    }
}
