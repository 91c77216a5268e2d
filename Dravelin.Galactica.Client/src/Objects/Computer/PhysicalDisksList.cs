/*
 * A serializable list of physical disks that finds a logical disk by name across all of its disks
 * and makes a copy of itself by cloning each disk.
 */
using System;
using System.Collections.Generic;

namespace Dravelin.Galactica.Client.Objects.Computer
{
    [Serializable]
    class PhysicalDisksList : List<PhysicalDisk>, ICloneable
    {
        /// <summary>
        /// Returns the first match in list order and skips disks whose LogicalDisks is null;
        /// returns null when no disk has a match.
        /// </summary>
        public LogicalDisk FindLogicalDisk(String name)
        {
            LogicalDisk logicalDisk;
            foreach (PhysicalDisk physicalDisk in this)
            {
                if (physicalDisk.LogicalDisks != null)
                {
                    logicalDisk = physicalDisk.LogicalDisks.FindLogicalDisk(name);
                    if (logicalDisk != null)
                        return logicalDisk;
                }
            }
            return null;
        }

        public object Clone()
        {
            PhysicalDisksList physicalDisks = new PhysicalDisksList();
            // Each element of the copy is the disk's own Clone result rather than the same
            // reference.
            foreach (PhysicalDisk physicalDisk in this)
                physicalDisks.Add((PhysicalDisk)physicalDisk.Clone());
            return physicalDisks;
        }
    }
}
