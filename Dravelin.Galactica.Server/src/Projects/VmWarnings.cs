/*
 * Bit-valued warnings; for example, 0x03 means both snapshots and undo disks.
 */
namespace Dravelin.Galactica.Server.Projects
{
	public enum VmWarnings
	{
		NoWarnings = 0x00,
		ContainsSnapshots = 0x01,
		ContainsUndoDisks = 0x02,
		Suspended = 0x04,
	}
}
