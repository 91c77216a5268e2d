/*
 * Maps a virtual machine config file to its ObbenoProtocol type by extension, then extracts the
 * disk paths and uuid it names. ParseConfigFile takes the type from TypeOf and asks ObbenoProtocol
 * for an unmanaged array of disk path strings. It copies each string into managed memory and keeps
 * only paths that exist, either as given or beside the config file, without duplicates. It then
 * frees the array and reads the uuid. Results return through the caller's ref arguments, and
 * protocol failures are logged and raised as GalacticaFunctionalException.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;

using Dravelin.Shared.Utils;
using Dravelin.Galactica.Server.Tools.Protocol;
using Dravelin.Galactica.Server.Common.Exceptions;

namespace Dravelin.Galactica.Server.Projects
{
	/// <summary>
	/// Reads a virtual machine config file through ObbenoProtocol to collect its existing virtual
	/// disk paths and its uuid.
	/// </summary>
	internal static class VmConfigFileParser
	{
        /// <summary>
        /// Both sides are upper-cased, so "Machine.vmx" and "MACHINE.VMX" both give Vmx; any other
        /// extension, or none, is logged and rejected with InvalidVmConfigFileType.
        /// </summary>
        public static ObbenoProtocol.ConfigFileType TypeOf(string configFile)
        {
            // Get config file type
            string sExtension = System.IO.Path.GetExtension(configFile);

            if (sExtension.ToUpper().CompareTo(".VMX") == 0)
            {
                return ObbenoProtocol.ConfigFileType.Vmx;
            }
            else if (sExtension.ToUpper().CompareTo(".VMC") == 0)
            {
                return ObbenoProtocol.ConfigFileType.Vmc;
            }
            else
            {
                Log.ErrorFormat("Couldn't determine virtual machine config file type. Extension - {0}", sExtension.ToUpper());
                throw new GalacticaFunctionalException(FunctionalErrorCode.InvalidVmConfigFileType);
            }
        }

        /// <summary>
        /// When configFile does not exist the method returns at once, leaving diskPaths and uuid
        /// untouched and throwing nothing. Otherwise diskPaths must be non-null because it is
        /// cleared and refilled, and uuid is set only after both protocol calls succeed.
        /// </summary>
        public static void ParseConfigFile(string configFile, ObbenoProtocol.ConfigFileType fileType, ref ArrayList diskPaths, ref string uuid)
        {
            // Check config file
            if (System.IO.File.Exists(configFile))
            {
                // Log
                Log.InfoFormat("Start parsing the virtual machine config file {0}", configFile);

                // Clear disks list
                diskPaths.Clear();

                // Get virtual disks list from a virtual machine config file
                IntPtr disksArray;
                int disksCount;

                // A nonzero return is treated as success; on zero the just-cleared list stays
                // empty and GettingVmDisksFailed is thrown before the uuid is read.
                if (ObbenoProtocol.GetVirtualDisks(configFile, fileType, out disksArray, out disksCount) != 0)
                {
                    unsafe
                    {
                        // The handle is read as an array of disksCount pointers, each to a
                        // zero-terminated string of 16-bit characters.
                        char** vmDisks = (char**)disksArray.ToPointer();

                        string configDirectory = System.IO.Path.GetDirectoryName(configFile);

                        for (int i = 0; i < disksCount; i++)
                        {
                            // 260 is only the starting capacity; longer paths still fit because
                            // StringBuilder grows.
                            StringBuilder sbVmDisk = new StringBuilder(260);

                            // Copy string from unmanaged memory to the managed variable

                            int j = 0; char c;
                            do
                            {
                                // Reads one 16-bit unit at byte offset j*2 and stops at the first
                                // zero, which is not appended; a string that starts with zero
                                // yields an empty path that is skipped below.
                                c = (char)Marshal.ReadInt16((IntPtr)vmDisks[i], j++ * sizeof(char));

                                if (c != 0)
                                {
                                    sbVmDisk.Append(c);
                                }
                            }
                            while (c != 0);

                            // Check virtual disk path length
                            if (sbVmDisk.Length > 0)
                            {
                                // Create full path to the virtual disk
                                string diskPath = sbVmDisk.ToString();

                                bool diskExists = System.IO.File.Exists(diskPath);

                                // Check virtual disk path
                                if (!diskExists)
                                {
                                    Log.WarnFormat("Couldn't locate the virtual disk {0}", diskPath);

                                    // Only the file name is kept and looked for in the config
                                    // file's directory, so D:\old\disk.vmdk with config
                                    // C:\vms\a.vmx becomes C:\vms\disk.vmdk. The warning above is
                                    // logged even when this retry succeeds.
                                    diskPath = System.IO.Path.Combine(configDirectory, System.IO.Path.GetFileName(diskPath));
                                    diskExists = System.IO.File.Exists(diskPath);
                                }

                                if (diskExists)
                                {
                                    // Check whether the virtual disk has been already located
                                    bool newDisk = true;

                                    // Duplicates are found by exact, case-sensitive string
                                    // equality, so paths differing only in letter case are both
                                    // kept.
                                    foreach (string path in diskPaths)
                                    {
                                        if (path.Equals(diskPath))
                                        {
                                            newDisk = false;
                                            break;
                                        }
                                    }

                                    if (newDisk)
                                    {
                                        // Remember a virtual disk path
                                        diskPaths.Add(diskPath);

                                        // Log
                                        Log.InfoFormat("Located the virtual disk {0}", diskPath);
                                    }
                                    else
                                    {
                                        // Log
                                        Log.InfoFormat("The virtual disk {0} has been already located", diskPath);
                                    }
                                }
                                else
                                {
                                    Log.WarnFormat("Couldn't locate the virtual disk {0}", diskPath);
                                }
                            }
                        }

                        // Free an array of virtual disks paths
                        ObbenoProtocol.FreeVirtualDisksList(ref disksArray, disksCount);
                    }
                }
                else
                {
                    Log.ErrorFormat("Couldn't get virtual disks from the virtual machine config file {0}", configFile);
                    throw new GalacticaFunctionalException(FunctionalErrorCode.GettingVmDisksFailed);
                }

                // Get uuid of the virtual machine
                StringBuilder sbVmUuid = new StringBuilder(100);

                // The builder's capacity of 100 is passed as the buffer size the protocol may
                // fill; a nonzero return again means success.
                if (ObbenoProtocol.GetVirtualMachineUuid(configFile, fileType, sbVmUuid, sbVmUuid.Capacity) != 0)
                {
                    uuid = sbVmUuid.ToString();
                }
                else
                {
                    Log.ErrorFormat("Couldn't get virtual machine ID from the virtual machine config file");
                    throw new GalacticaFunctionalException(FunctionalErrorCode.GettingVmIdFailed);
                }

                // Log
                Log.InfoFormat("Finish parsing the virtual machine config file {0}", configFile);
            }
        }
	}
}
