/*
 * Holds the client's view of one virtual machine: identity, config path, warning count, virtual
 * disks and the outcome of its last optimization. LoadFrom(IVirtualMachine) copies identity from a
 * server machine and rebuilds the disk list from paths that exist locally, while
 * LoadFrom(IOptimizationStatistics) replaces the disks with the sizes and volumes reported by an
 * optimization run. SyncronizeVirtualDisksWith reloads the disks only when the server's path list
 * differs from the local one. Disk and Volume are plain field containers filled by these loaders.
 */
#region Using Directives

using Dravelin.Galactica.Server;
using Dravelin.Galactica.Server.Common;
using Dravelin.Galactica.Server.Events;
using Dravelin.Galactica.Server.Tools.Protocol;
using Dravelin.Shared.Utils;

using System.Collections.Generic;
using System.IO;

using System;
using System.Text;
using Dravelin.Galactica.Client.Helpers;

#endregion Using Directives

using DateTime = System.DateTime;

namespace Dravelin.Galactica.Client.Objects.TaskManagement
{
    #region Classes

    // Client part of virtual machine object
    internal class VirtualMachine
    {
        #region Fields

        private int id;
        private List<Disk> virtualDisks = new List<Disk>();
        private string path;
        private string name;
        private SystemType type;

        private int warnings;

        private String lastOptimizationDate;
        private CompletedProgressStatus lastOptimizationResult;

        #endregion Fields

        #region Methods

        internal VirtualMachine(string path)
        {
            this.path = path;
            // Named after its config file, as the server names a repository's machines.
            this.name = System.IO.Path.GetFileNameWithoutExtension(path);
        }

        internal VirtualMachine()
        {
        }

        public void LoadFrom(IOptimizationStatistics statistics)
        {
            // Disks and date are cleared first, so null statistics leave an empty disk list and
            // empty date while LastOptimizationResult keeps its earlier value. The date is the
            // start time as long date, comma, long time in the current culture.
            virtualDisks.Clear();
            lastOptimizationDate = "";

            if (statistics != null)
            {
                DateTime dateTime = statistics.OptimizationStartDateTime;
                lastOptimizationDate = dateTime.ToLongDateString() + ", " + dateTime.ToLongTimeString();
                lastOptimizationResult = statistics.OptimizationResult;

                int diskCount = statistics.VirtualDiskCount;
                for (int diskIndex = 0; diskIndex < diskCount; diskIndex++)
                {
                    Disk disk = new Disk();
                    disk.Path = statistics.VirtualDiskPath(diskIndex);
                    disk.Size = statistics.VirtualDiskResultSize(diskIndex);

                    int volumeCount = statistics.VirtualDiskVolumeCount(diskIndex);
                    for (int volumeIndex = 0; volumeIndex < volumeCount; volumeIndex++)
                    {
                        Volume volume = new Volume();
                        volume.Letter = statistics.VolumeLetter(diskIndex, volumeIndex);

                        int osType = statistics.VolumeOsType(diskIndex, volumeIndex);
                        // A zero type leaves Description empty; any other value becomes the
                        // localized string keyed OsType_ plus the number.
                        if (osType != 0)
                            volume.Description = Translator.GetString("OsType_" + osType.ToString());

                        disk.Volumes.Add(volume);
                    }

                    virtualDisks.Add(disk);
                }
            }
        }

        public void LoadFrom(IVirtualMachine machine)
        {
            // Null input changes nothing. The date is reset but LastOptimizationResult is left as
            // it was.
            if (machine != null)
            {
                this.id = machine.ID;
                this.name = machine.Name;
                this.path = machine.ConfigFilePath;
                this.lastOptimizationDate = "";

                this.warnings = machine.Warnings;

                LoadVirtualDisksFrom(machine);
            }
        }

        public void SyncronizeVirtualDisksWith(IVirtualMachine machine)
        {
            if (machine != null)
            {
                // An empty server list clears the local disks without a reload.
                if (machine.VirtualDisks.Count == 0)
                {
                    virtualDisks.Clear();
                    return;
                }

                // A refresh is needed if counts differ or a path on one side has no equal on the
                // other; both directions matter when a path repeats, e.g. local [a, a] against
                // server [a, b] passes the first loop, but b is missing locally in the second.
                // After LoadVirtualDisksFrom, a server path with no file on this computer keeps
                // counts unequal, so every call reloads.
                bool needRefresh = !(this.virtualDisks.Count == machine.VirtualDisks.Count);

                if (!needRefresh)
                {
                    for (int i = 0; i < this.virtualDisks.Count; i++)
                    {
                        bool recreateNode = false;
                        foreach (string path in machine.VirtualDisks)
                        {
                            if (this.virtualDisks[i].Path.CompareTo(path) == 0)
                            {
                                recreateNode = true;
                                break;
                            }
                        }
                        if (!recreateNode)
                        {
                            needRefresh = true;
                            break;
                        }
                    }

                    if (!needRefresh)
                    {
                        for (int i = 0; i < machine.VirtualDisks.Count; i++)
                        {
                            bool recreateNode = false;
                            foreach (Disk disk in this.virtualDisks)
                            {
                                if (((string)machine.VirtualDisks[i]).CompareTo(disk.Path) == 0)
                                {
                                    recreateNode = true;
                                    break;
                                }
                            }
                            if (!recreateNode)
                            {
                                needRefresh = true;
                                break;
                            }
                        }
                    }
                }

                if (needRefresh)
                {
                    LoadVirtualDisksFrom(machine);
                }
            }
        }

        private void LoadVirtualDisksFrom(IVirtualMachine machine)
        {
            // Paths whose file does not exist on this computer are skipped, so the list can be
            // shorter than machine.VirtualDisks.
            virtualDisks.Clear();

            Disk newVirtualHardDisk;
            foreach (string path in machine.VirtualDisks)
            {
                if (File.Exists(path))
                {
                    newVirtualHardDisk = new Disk();
                    newVirtualHardDisk.Path = path;

                    // The size is written straight into the Disk's Size field through out.
                    ObbenoProtocol.GetDiskImageSize(newVirtualHardDisk.Path, out newVirtualHardDisk.Size);

                    virtualDisks.Add(newVirtualHardDisk);
                }
            }
        }

        internal int ID { get { return id; } set { id = value; } }
        internal string Name { get { return name; } set { name = value; } }
        internal string Path { get { return path; } set { path = value; } }
        internal SystemType Type { get { return type; } set { type = value; } }
        internal List<Disk> VirtualDisks { get { return virtualDisks; } }
        internal String LastOptimizationDate { get { return lastOptimizationDate; } set { lastOptimizationDate = value; } }
        internal CompletedProgressStatus LastOptimizationResult { get { return lastOptimizationResult; } set { lastOptimizationResult = value; } }
        internal int Warnings { get { return warnings; } set { warnings = value; } }

        #endregion Methods

        #region Classes

        /// <summary>
        /// Public fields with defaults: a new Volume has an empty Description and a new Disk an
        /// empty Volumes list for LoadFrom to fill.
        /// </summary>
        public class Volume
        {
            public char Letter;
            public string Description = "";
        }

        public class Disk
        {
            public string Path;
            public long Size;
            public List<Volume> Volumes = new List<Volume>();
        }

        #endregion Classes
    }

    #endregion Classes
}
