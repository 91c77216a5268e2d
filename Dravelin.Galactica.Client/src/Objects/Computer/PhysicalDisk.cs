/*
 * Represents a physical disk as an index plus the list of logical disks on it. Disks sort by Index
 * alone, and Clone copies the logical-disk list so the copy's partitions can be changed
 * separately.
 */
using System;

namespace Dravelin.Galactica.Client.Objects.Computer
{
	[Serializable()]
	internal class PhysicalDisk : ComputerObject, IComparable, ICloneable
	{
		#region Fields

		int				index;
		LogicalDisksList logicalDisks;

		#endregion

		#region Properties

		public int Index
		{
			get { return index; }
			set { index = value; }
		}

		public LogicalDisksList LogicalDisks
		{
			get { return logicalDisks; }
			set { logicalDisks = value; }
		}

		#endregion

		#region IComparable Members

		public int CompareTo(object obj)
		{
			if (obj == null)
			{
				throw new ArgumentException(string.Format("Couldn't compare {0} object with null.", GetType()));
			}

			PhysicalDisk physicalDisk = obj as PhysicalDisk;
			if (physicalDisk != null)
			{
				// Only Index is compared; other state is ignored.
				return Index.CompareTo(physicalDisk.Index);
			}

			throw new ArgumentException(string.Format("Couldn't compare {0} and {1} objects.", GetType(), obj.GetType()));
		}

		#endregion

		#region ICloneable Members

		public object Clone()
		{
			PhysicalDisk objectToClone = (PhysicalDisk)MemberwiseClone();
			if (logicalDisks != null)
			{
				// A null list stays null in the copy; otherwise the copy gets its own list instead
				// of sharing the original.
				objectToClone.logicalDisks = (LogicalDisksList)logicalDisks.Clone();
			}

			return objectToClone;
		}

		#endregion
	}
}
