/*
 * Numbers operating system versions, each tagged with LatestSp; Win2K3 jumps to 4.
 */
using System.Management;
using Dravelin.Shared.Utils;


namespace Dravelin.Galactica.Client.Objects.Computer
{
	internal enum OsVersion : int
	{
		Unknown,
		[LatestSp(4)] Win2K,
		[LatestSp(2)] WinXP,
		[LatestSp(1)] Win2K3 = 4
	};
}
