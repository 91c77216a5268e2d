// Stand-in for OptimizeTool.exe: the vUtils.dll calls the tool makes (its config reading, its log
// folder and its side of the tool-status protocol), and the status response it answers with.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Dravelin.Galactica.OptimizeTool
{
    /// <summary>
    /// Exports of vUtils.dll used by the tool; mono loads libvUtils.so beside the exe for them.
    /// </summary>
    internal static class NativeMethods
    {
        private const string DllName = "vUtils.dll";

        /// <summary>
        /// ObbenoUtility.OptimizeTool: the server opens its client session with the same target.
        /// </summary>
        public const int ToolTarget = 10;

        [DllImport(DllName, EntryPoint = "GetVirtualDisks", CharSet = CharSet.Unicode)]
        public static extern int GetVirtualDisks(string configFile, ConfigFileType type, out IntPtr diskList, out int diskCount);

        [DllImport(DllName, EntryPoint = "FreeVirtualDisksList")]
        public static extern void FreeVirtualDisksList(ref IntPtr diskList, int diskCount);

        [DllImport(DllName, EntryPoint = "GetLogFolderPath", CharSet = CharSet.Unicode)]
        public static extern void GetLogFolderPath(StringBuilder buffer, int sizebuf);

        /// <summary>
        /// Listens for the server's asks on the channel of (target, sessionId).
        /// </summary>
        [DllImport(DllName, EntryPoint = "InitProtocolServer")]
        public static extern bool InitProtocolServer(int target, string sessionId, out IntPtr sessionHandle);

        /// <summary>
        /// Size of the next ask (copied up to bufferSize), 0 when none came within timeoutMs, -1 on error.
        /// </summary>
        [DllImport(DllName, EntryPoint = "ReadProtocolAsk")]
        public static extern int ReadProtocolAsk(IntPtr sessionHandle, byte[] buffer, int bufferSize, int timeoutMs);

        /// <summary>
        /// Answers the ask read last.
        /// </summary>
        [DllImport(DllName, EntryPoint = "SendProtocolResponse")]
        public static extern bool SendProtocolResponse(IntPtr sessionHandle, byte[] data, int size);

        [DllImport(DllName, EntryPoint = "ReleaseProtocol")]
        public static extern bool ReleaseProtocol(IntPtr sessionHandle);

        public enum ConfigFileType
        {
            Vmx, Vmc
        }

        /// <summary>
        /// ObbenoToolAskCode of the server.
        /// </summary>
        public enum ToolAskCode
        {
            BreakExecution = 1,
            GetStatus
        }
    }

    /// <summary>
    /// Answer to a GetStatus ask. Pack = 1: 2 + 4 + 520 + 16 = 542 bytes. The server reads it with
    /// the same layout (ObbenoToolContainers.ResponseToolStatus).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    internal class ResponseToolStatus
    {
        public const int OperationStringLength = 260;

        public const int OperationCount = 4;

        public short TotalLength;

        /// <summary>
        /// Stage 1..4; 0 before the first stage.
        /// </summary>
        public int CurrentOperationId;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = OperationStringLength)]
        public string CurrentOperationString;

        /// <summary>
        /// Percent done of each stage: finished stages 100, the current one its part, later ones 0.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = OperationCount)]
        public int[] OperationProgress = new int[OperationCount];
    }
}
