/*
 * Walks the Windows network one level at a time. GetDomains, GetComputers and GetSharedFolders
 * each pass the NetResource held by the level above into Enumerate, then keep only entries of one
 * display type. Enumerate copies the container into unmanaged memory and opens a WNet enumeration
 * over it. It reads entries in batches, growing its buffer when a single entry does not fit.
 * Handles and memory are released even when a call fails. Below the share level, GetSharedFiles
 * stops using WNet and reads folders and files straight from the file system by UNC or folder
 * path.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Dravelin.Galactica.Client.Objects.Net;

#endregion

namespace Dravelin.Galactica.Client.Helpers
{
    #region Classes

    /// <summary>
    /// Lists the network for the browser tree: domains, their computers and the computers' disk
    /// shares through WNetWrapper, and the virtual machine files (.vmx, .vmc) and sub-folders of a
    /// share or folder through the file system. Errors are thrown to the caller.
    /// </summary>
    internal static class NetResourcesHelper
    {
        #region Constants

        /// <summary>
        /// ERROR_NO_MORE_ITEMS: the enumeration has returned everything.
        /// </summary>
        private const int NoMoreItems = 259;

        /// <summary>
        /// Buffer for one WNetEnumResource call; a larger one is taken when an entry does not fit.
        /// </summary>
        private const int EnumBufferSize = 16384;

        #endregion Constants

        #region Methods

        /// <summary>
        /// Domains and workgroups of every network provider.
        /// </summary>
        public static List<Domain> GetDomains()
        {
            List<Domain> domains = new List<Domain>();
            // The top level (null container) gives the network providers. A Domain entry there is
            // kept as it is. A Network entry is opened one level further and its Domain entries
            // are kept. Anything deeper is not searched.
            foreach (NetResource provider in Enumerate(null, NetResourceEnums.ResourceType.Any))
            {
                if (provider.DisplayType == NetResourceEnums.ResourceDisplayType.Domain)
                {
                    domains.Add(new Domain { NetResource = provider });
                }
                else if (provider.DisplayType == NetResourceEnums.ResourceDisplayType.Network)
                {
                    foreach (NetResource resource in Enumerate(provider, NetResourceEnums.ResourceType.Any))
                    {
                        if (resource.DisplayType == NetResourceEnums.ResourceDisplayType.Domain)
                        {
                            domains.Add(new Domain { NetResource = resource });
                        }
                    }
                }
            }
            return domains;
        }

        public static List<Computer> GetComputers(Domain domain)
        {
            List<Computer> computers = new List<Computer>();
            // The domain's own NetResource is the container, so only that domain is listed, and
            // only Server entries become computers.
            foreach (NetResource resource in Enumerate(domain.NetResource, NetResourceEnums.ResourceType.Any))
            {
                if (resource.DisplayType == NetResourceEnums.ResourceDisplayType.Server)
                {
                    computers.Add(new Computer { NetResource = resource });
                }
            }
            return computers;
        }

        public static List<SharedFolder> GetSharedFolders(Computer computer)
        {
            List<SharedFolder> folders = new List<SharedFolder>();
            // Asking for Disk resources leaves out printer shares, and the Share filter drops any
            // other kind of entry.
            foreach (NetResource resource in Enumerate(computer.NetResource, NetResourceEnums.ResourceType.Disk))
            {
                if (resource.DisplayType == NetResourceEnums.ResourceDisplayType.Share)
                {
                    folders.Add(new SharedFolder { NetResource = resource });
                }
            }
            return folders;
        }

        /// <summary>
        /// Sub-folders (RemoteDirecory) and virtual machine files (SharedFile) of a share.
        /// </summary>
        public static List<object> GetSharedFiles(SharedFolder folder)
        {
            return GetFolderItems(folder.NetResource.RemoteName);
        }

        /// <summary>
        /// Sub-folders (RemoteDirecory) and virtual machine files (SharedFile) of a folder.
        /// </summary>
        public static List<object> GetSharedFiles(RemoteDirecory directory)
        {
            return GetFolderItems(directory.FullPath);
        }

        /// <summary>
        /// Folders first, then files, each sorted by name.
        /// </summary>
        private static List<object> GetFolderItems(string path)
        {
            List<object> items = new List<object>();

            // Directory.GetDirectories and GetFiles throw for a missing or unreachable path, and
            // nothing here catches that.
            string[] directories = Directory.GetDirectories(path);
            // The entries share one parent, so sorting full paths orders them by name without
            // regard to case.
            Array.Sort(directories, StringComparer.OrdinalIgnoreCase);
            foreach (string directory in directories)
            {
                items.Add(new RemoteDirecory(directory));
            }

            string[] files = Directory.GetFiles(path);
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);
            foreach (string file in files)
            {
                string extension = Path.GetExtension(file);
                // The extension test ignores case, so "VM.VMX" is kept. Every other file is left
                // out, while every sub-folder is listed.
                if (string.Equals(extension, ".vmx", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(extension, ".vmc", StringComparison.OrdinalIgnoreCase))
                {
                    items.Add(new SharedFile(file));
                }
            }

            return items;
        }

        /// <summary>
        /// The resources of the whole network inside a container; null is the network's top.
        /// </summary>
        private static List<NetResource> Enumerate(NetResource? container, NetResourceEnums.ResourceType type)
        {
            List<NetResource> resources = new List<NetResource>();

            IntPtr containerPtr = IntPtr.Zero;
            IntPtr buffer = IntPtr.Zero;
            try
            {
                if (container.HasValue)
                {
                    // WNetOpenEnum takes the container as a pointer, so the struct is marshaled
                    // into a fresh block. Because that block is new, there is no old content to
                    // free, which is why the last argument is false.
                    containerPtr = Marshal.AllocHGlobal(WNetWrapper.NetResourceSize);
                    Marshal.StructureToPtr(container.Value, containerPtr, false);
                }

                IntPtr handle;
                WNetWrapper.CheckResult(WNetWrapper.WNetOpenEnum(NetResourceEnums.ResourceScope.GlobalNet, type, 0, containerPtr, out handle));
                try
                {
                    int bufferSize = EnumBufferSize;
                    buffer = Marshal.AllocHGlobal(bufferSize);
                    while (true)
                    {
                        // A count of -1 asks WNetEnumResource for as many entries as fit. On
                        // return, count holds the number actually written.
                        int count = -1;
                        // The call overwrites size, so it is reset to the real buffer size before
                        // every call.
                        int size = bufferSize;
                        int result = WNetWrapper.WNetEnumResource(handle, ref count, buffer, ref size);
                        if (result == NoMoreItems)
                        {
                            break;
                        }
                        // MoreData with a larger size means the next entry alone needs more room.
                        // For example, a 20000-byte entry grows the 16384-byte buffer to 20000
                        // bytes, and the same call is retried. MoreData without a larger size goes
                        // on to CheckResult.
                        if (result == (int)WNetWrapper.ErrorCode.MoreData && size > bufferSize)
                        {
                            // Not even one entry fitted: size is what it needs.
                            bufferSize = size;
                            buffer = Marshal.ReAllocHGlobal(buffer, (IntPtr)bufferSize);
                            continue;
                        }
                        WNetWrapper.CheckResult(result);

                        for (int i = 0; i < count; i++)
                        {
                            // Entries sit back to back at a stride of NetResourceSize. Each one is
                            // copied into a managed struct before the next call reuses the buffer.
                            IntPtr entry = new IntPtr(buffer.ToInt64() + (long)i * WNetWrapper.NetResourceSize);
                            resources.Add((NetResource)Marshal.PtrToStructure(entry, typeof(NetResource)));
                        }
                    }
                }
                finally
                {
                    // Closes the enumeration handle even when reading or checking a result has
                    // thrown.
                    WNetWrapper.WNetCloseEnum(handle);
                }
            }
            finally
            {
                if (buffer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(buffer);
                }
                if (containerPtr != IntPtr.Zero)
                {
                    // DestroyStructure releases memory that StructureToPtr allocated for the
                    // struct's fields, which FreeHGlobal on the block alone would not release.
                    Marshal.DestroyStructure(containerPtr, typeof(NetResource));
                    Marshal.FreeHGlobal(containerPtr);
                }
            }

            return resources;
        }

        #endregion Methods
    }

    #endregion Classes
}
