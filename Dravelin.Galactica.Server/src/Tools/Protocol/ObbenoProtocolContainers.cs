/*
 * Defines the fixed byte layouts of the ask and response headers for this protocol. With Pack = 1
 * there is no padding, so the sizes computed once below are 6 bytes for the ask header (Int16 plus
 * Int32) and 2 bytes for the response header.
 */
using System;


using System.Net.Sockets;



using System.Runtime.InteropServices;



namespace Dravelin.Galactica.Server.Tools.Protocol

{
    internal static class ObbenoProtocolContainers

    {

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public class ObbenoProtocolAskHeader

        {

            public Int16 TotalLength;

            public Int32 AskCode;

        }



        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public class ObbenoProtocolResponseHeader

        {

            public Int16 TotalLength;

        }



        /// <summary>
        /// Computed once from the marshalled layout; default packing would give 8 instead of 6.
        /// </summary>
        public static readonly Int32 AskHeaderSize = Marshal.SizeOf(typeof(ObbenoProtocolAskHeader));

        public static readonly Int32 ResponseHeaderSize = Marshal.SizeOf(typeof(ObbenoProtocolResponseHeader));

    }

}
