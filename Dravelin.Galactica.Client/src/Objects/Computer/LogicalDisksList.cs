/*
 * A serializable list of logical disks. FindLogicalDisk returns the first disk whose Name equals
 * the given one, or null; Clone builds a new list from each disk's own Clone.
 */
using System;
using System.Collections.Generic;

namespace Dravelin.Galactica.Client.Objects.Computer
{
    [Serializable]
    internal class LogicalDisksList : List<LogicalDisk>, ICloneable
    {
        public LogicalDisk FindLogicalDisk(string name)
        {
            foreach (LogicalDisk ld in this)
                if (ld.Name == name)
                    return ld;

            return null;
        }

        public object Clone()
        {
            LogicalDisksList ldList = new LogicalDisksList();

            foreach (LogicalDisk ld in this)
                ldList.Add((LogicalDisk)ld.Clone());

            return ldList;
        }
    }
}
