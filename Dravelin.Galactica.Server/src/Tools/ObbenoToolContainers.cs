using System.Runtime.InteropServices;
using Dravelin.Galactica.Server.Tools.Protocol;

namespace Dravelin.Galactica.Server.Tools
{
	/// <summary>
	/// The containers a tool answers with through the protocol.
	/// </summary>
	internal static class ObbenoToolContainers
	{
		public const int OperationStringLength = 260;
		public const int OperationCount = 4;

		/// <summary>
		/// Answer to GetStatus: the current stage (1..4, 0 before the first), its text and the
		/// percentage of each stage. Pack = 1: 2 + 4 + 520 + 16 = 542 bytes.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = Consts.PackSize, CharSet = CharSet.Unicode)]
		public class ResponseToolStatus : ObbenoProtocolContainers.ObbenoProtocolResponseHeader
		{
			public int CurrentOperationId;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = OperationStringLength)]
			public string CurrentOperationString;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = OperationCount)]
			public int[] OperationProgress;
		}
	}
}
