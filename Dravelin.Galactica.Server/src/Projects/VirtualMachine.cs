using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Dravelin.Shared.Utils;
using Dravelin.Galactica.Server.Common;
using Dravelin.Galactica.Server.Reports;
using Dravelin.Galactica.Server.Tools.Protocol;

namespace Dravelin.Galactica.Server.Projects
{
    /// <summary>
    /// A virtual machine of a project or repository: its config file, the disks and warnings read
    /// from it, and the statistics of its optimizations.
    /// </summary>
    [Serializable]
    internal class VirtualMachine : IVirtualMachine, IServerObj
    {
        #region Data
        private int id;
        private string name;
        private string configFilePath;
        private ArrayList virtualDisks = new ArrayList();
        private int warnings;
        private string lastSessionId;
        private List<OptimizationStatistics> statistics = new List<OptimizationStatistics>();
        #endregion

        #region Constructors
        /// <summary>
        /// A new machine: its disks and warnings are read from the config file.
        /// </summary>
        internal VirtualMachine(int id, string name, string configFilePath)
        {
            this.id = id;
            this.name = name;
            this.configFilePath = configFilePath;
            InvalidateSettings();
        }

        /// <summary>
        /// A machine loaded from the project settings, with the disks and warnings saved there.
        /// </summary>
        internal VirtualMachine(int id, string name, string configFilePath, ArrayList virtualDisks, int warnings)
        {
            this.id = id;
            this.name = name;
            this.configFilePath = configFilePath;
            this.virtualDisks = virtualDisks;
            this.warnings = warnings;
        }
        #endregion

        #region Accessors
        public int ID
        {
            get { return id; }
        }

        public ArrayList VirtualDisks
        {
            get { return virtualDisks; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string ConfigFilePath
        {
            get { return configFilePath; }
            set { configFilePath = value; }
        }

        public bool Available
        {
            get { return File.Exists(configFilePath); }
        }

        public int Warnings
        {
            get { return warnings; }
        }

        internal string LastSessionId
        {
            get { return lastSessionId; }
            set { lastSessionId = value; }
        }
        #endregion

        #region Settings
        /// <summary>
        /// Checks the config file of a machine that is added to a project: its type, disks and id
        /// must be readable.
        /// </summary>
        internal void CheckMachineSettings()
        {
            InvalidateSettings();
        }

        /// <summary>
        /// Reads the disks and the warnings from the config file again.
        /// </summary>
        internal void InvalidateSettings()
        {
            ObbenoProtocol.ConfigFileType fileType = VmConfigFileParser.TypeOf(configFilePath);
            ArrayList disks = new ArrayList();
            string uuid = null;
            VmConfigFileParser.ParseConfigFile(configFilePath, fileType, ref disks, ref uuid);
            virtualDisks = disks;

            VmWarnings vmWarnings = VmWarnings.NoWarnings;
            if (ObbenoProtocol.ContainsSnapshots(configFilePath) != 0)
                vmWarnings |= VmWarnings.ContainsSnapshots;
            if (ObbenoProtocol.ContainsUndoDisks(configFilePath) != 0)
                vmWarnings |= VmWarnings.ContainsUndoDisks;
            if (ObbenoProtocol.IsSuspended(configFilePath, fileType) != 0)
                vmWarnings |= VmWarnings.Suspended;
            warnings = (int)vmWarnings;
        }
        #endregion

        #region Optimization History
        /// <summary>
        /// Loads the statistics of every optimization kept in the reports folder.
        /// </summary>
        internal void InvalidateOptimizationHistory(string reportsPath)
        {
            List<OptimizationStatistics> loaded = new List<OptimizationStatistics>();
            if (Directory.Exists(reportsPath))
            {
                foreach (string file in Directory.GetFiles(reportsPath, "*.xml"))
                {
                    try
                    {
                        OptimizationStatistics item = new OptimizationStatistics();
                        item.LoadFrom(file);
                        loaded.Add(item);
                    }
                    catch (Exception e)
                    {
                        Log.ErrorFormat("Couldn't load optimization statistics {0}. {1}", file, e.Message);
                    }
                }
            }
            loaded.Sort(delegate(OptimizationStatistics a, OptimizationStatistics b)
            {
                return a.OptimizationStartDateTime.CompareTo(b.OptimizationStartDateTime);
            });
            statistics = loaded;
        }

        internal List<OptimizationResult> OptimizationHistory
        {
            get
            {
                List<OptimizationResult> history = new List<OptimizationResult>();
                foreach (OptimizationStatistics item in statistics)
                {
                    history.Add(new OptimizationResult(item.OptimizationStartDateTime,
                        item.OptimizationResult == Events.CompletedProgressStatus.Success));
                }
                return history;
            }
        }

        /// <summary>
        /// The optimization started at the given time; null if there is none.
        /// </summary>
        internal IOptimizationStatistics GetOptimizationStatistics(DateTime dateTime)
        {
            foreach (OptimizationStatistics item in statistics)
            {
                if (item.OptimizationStartDateTime == dateTime)
                    return item;
            }
            return null;
        }

        /// <summary>
        /// The optimizations started within the period, both ends included.
        /// </summary>
        internal List<IOptimizationStatistics> GetOptimizationStatistics(DateTime beginDate, DateTime endDate)
        {
            List<IOptimizationStatistics> result = new List<IOptimizationStatistics>();
            foreach (OptimizationStatistics item in statistics)
            {
                if (item.OptimizationStartDateTime >= beginDate && item.OptimizationStartDateTime <= endDate)
                    result.Add(item);
            }
            return result;
        }

        internal IOptimizationStatistics GetLastOptimizationStatistics()
        {
            return statistics.Count > 0 ? statistics[statistics.Count - 1] : null;
        }

        /// <summary>
        /// The statistics of the last session run on this machine; its file is named after the
        /// session.
        /// </summary>
        internal IOptimizationStatistics GetLastSessionOptimizationStatistics()
        {
            if (string.IsNullOrEmpty(lastSessionId))
                return null;
            string session = lastSessionId;
            int separatorIndex = session.IndexOf("--");
            if (separatorIndex != -1)
                session = session.Substring(0, separatorIndex);
            foreach (OptimizationStatistics item in statistics)
            {
                if (Path.GetFileName(item.FilePath).Contains(session))
                    return item;
            }
            return null;
        }
        #endregion
    }
}
