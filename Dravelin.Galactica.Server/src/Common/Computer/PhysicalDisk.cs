/*
 * Models a computer's physical disks as a cloneable, serializable list of PhysicalDisk objects.
 * Each disk holds an index and its own list of logical disks. PhysicalDisksList.Clone calls
 * PhysicalDisk.Clone on every entry, and that in turn clones the disk's logical disk list, so a
 * cloned list shares no disk lists with its source. FindLogicalDisk walks the physical disks in
 * list order and leaves the name match to each LogicalDisksList.
 */
using System;

namespace Dravelin.Galactica.Server.Common.Computer
{
    [Serializable]
    class PhysicalDisksList : System.Collections.Generic.List<PhysicalDisk>, System.ICloneable
    {
        /// <summary>
        /// Returns the first match in list order. Physical disks with no logical disk list are
        /// skipped, and null means no disk matched or the list is empty.
        /// </summary>
        public LogicalDisk FindLogicalDisk(string name)
        {
            foreach (PhysicalDisk physicalDisk in this)
            {
                if (physicalDisk.LogicalDisks != null)
                {
                    LogicalDisk logicalDisk = physicalDisk.LogicalDisks.FindLogicalDisk(name);
                    if (logicalDisk != null)
                    {
                        return logicalDisk;
                    }
                }
            }
            return null;
        }

        #region ICloneable Members

        public object Clone()
        {
            PhysicalDisksList clone = new PhysicalDisksList();
            foreach (PhysicalDisk pDisk in this)
            {
                clone.Add((PhysicalDisk)pDisk.Clone());
            }
            return clone;
        }

        #endregion
    }

    [Serializable]
	abstract class ComputerObject
	{
		private string name;

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		protected ComputerObject()
		{
		}
	}

    [Serializable]
    class PhysicalDisk : ComputerObject, IComparable, System.ICloneable
	{
        #region Fields

		private int index;

		private LogicalDisksList logicalDisks;

        #endregion
        #region Properties
		public int Index
		{
			get
			{
				return index;
			}
			set
			{
				index = value;
			}
		}

		public LogicalDisksList LogicalDisks
		{
			get
			{
				return logicalDisks;
			}
			set
			{
				logicalDisks = value;
			}
		}
        #endregion
        #region ICloneable Members

        public object Clone()
        {
            // MemberwiseClone copies Index and Name; only the logical disk list is replaced below,
            // so a null list stays null in the clone.
            PhysicalDisk clone = (PhysicalDisk)this.MemberwiseClone();
            if (logicalDisks != null)
            {
                clone.logicalDisks = (LogicalDisksList)this.logicalDisks.Clone();
            }
            return clone;
        }

        #endregion
        #region IComparable Members

        /// <summary>
        /// Orders disks by Index alone, so two disks with equal indexes compare as 0 whatever their
        /// names. A null or non-PhysicalDisk argument throws ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                throw new ArgumentException(string.Format("Couldn't compare {0} object with null.", GetType()));
            }
            PhysicalDisk anotherPhysicalDisk = obj as PhysicalDisk;
            if (anotherPhysicalDisk != null)
            {
                return this.Index.CompareTo(anotherPhysicalDisk.Index);
            }
            else
            {
                throw new ArgumentException(
                    string.Format("Couldn't compare {0} and {1} objects.",
                    GetType(), obj.GetType()));
            }
        }

        #endregion
    }
}
