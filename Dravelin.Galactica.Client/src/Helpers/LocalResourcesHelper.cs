/*
 * Builds the lists that seed the client's resource browser: logical disks read through
 * DiskCollection, and tree nodes for the desktop, the documents folder, the local computer and,
 * unless limited to the local computer, the network. Captions come from Translator keys. In both
 * node builders the local and network nodes are MainNode objects tagged "Local" and "Network".
 */
using System;
using System.Collections.Generic;
using System.Text;
using Dravelin.Shared.Utils;
using Dravelin.Galactica.Client.Objects.Computer;
using Infragistics.Win.UltraWinTree;
using Dravelin.Galactica.Client.Objects.Net;
using Dravelin.Galactica.Client.Objects;
using Dravelin.Galactica.Client.Gui;
using Dravelin.Galactica.Client.Utils;
using Dravelin.Shared;

namespace Dravelin.Galactica.Client.Helpers
{
    internal class LocalResourcesHelper
    {
        /// <summary>
        /// Returns one LogicalDisk per drive that DiskCollection reports, and passes
        /// skipNetworkDrives straight to Load. A failed load throws a localized InvException
        /// instead of returning a partial or empty list.
        /// </summary>
        public static List<LogicalDisk> GetDisks(bool skipNetworkDrives)
        {
            var disks = new List<LogicalDisk>();
            DiskCollection dc = new DiskCollection();
            if (!dc.Load(skipNetworkDrives))
            {
                throw new InvException(Translator.GetString("LocalResourcesHelper_RetrieveDiskInfoError"));
            }
            foreach (DiskCollection.LogicalDriveInfo ldi in dc)
            {
                LogicalDisk logicalDisk = new LogicalDisk();
                // The drive description becomes the display name, while VolumeName holds the root
                // path, so drive letter C yields "C:\".
                logicalDisk.Name = ldi.Description;
                // A root without a letter ("/") is its own volume name.
                logicalDisk.VolumeName = char.IsLetter(ldi.Name) ? ldi.Name + ":\\" : ldi.Name.ToString();
                disks.Add(logicalDisk);
            }

            return disks;
        }

        /// <summary>
        /// The local computer node is always first, and the network node is appended only when
        /// localComputerOnly is false, so the list has one or two entries.
        /// </summary>
        public static List<MainNode> GetMainNodes(bool localComputerOnly)
        {
            var mainNodes = new List<MainNode>();
            string key = "LocalResourcesHelper_MyComputer";
            MainNode localNode = new MainNode(Translator.GetString(key), "Local");
            mainNodes.Add(localNode);
            if (!localComputerOnly)
            {
                key = "LocalResourcesHelper_Network";
                MainNode networkNode = new MainNode(Translator.GetString(key), "Network");
                mainNodes.Add(networkNode);
            }
            return mainNodes;
        }

        /// <summary>
        /// Builds the same local and network nodes as GetMainNodes, but puts desktop and documents
        /// nodes before them and gives each node a tree icon. The order is fixed: desktop,
        /// documents, local computer, then the network when allowed.
        /// </summary>
        public static List<UltraTreeNode> GetGenerallNodes(bool localComputerOnly)
        {
            List<UltraTreeNode> generalNodes = new List<UltraTreeNode>();

            //desktop
            string desktopDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
            RemoteDirecory desktopDirectory = new RemoteDirecory(desktopDir);
            UltraTreeNode desktopNode = new UltraTreeNode();
            desktopNode.Text = Translator.GetString("LocalResourcesHelper_DesktopNode");
            // The Tag holds a RemoteDirecory built from the resolved folder path, while the node
            // text is only the localized caption.
            desktopNode.Tag = desktopDirectory;
            desktopNode.LeftImages.Add(GuiResources.Tree("desktop"));
            generalNodes.Add(desktopNode);

            //mydocuments

            string myDocumentsDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            RemoteDirecory myDocumentsDirectory = new RemoteDirecory(myDocumentsDir);
            UltraTreeNode myDocumentsNode = new UltraTreeNode();
            myDocumentsNode.Text = Translator.GetString("LocalResourcesHelper_myDocsNode");
            myDocumentsNode.Tag = myDocumentsDirectory;
            myDocumentsNode.LeftImages.Add(GuiResources.Tree("mydocs"));

            generalNodes.Add(myDocumentsNode);

            //mycomputer
            string key = "LocalResourcesHelper_MyComputer";
            MainNode localNode = new MainNode(Translator.GetString(key), "Local");
            localNode.LeftImages.Add(GuiResources.Tree("workstation"));
            generalNodes.Add(localNode);
            if (!localComputerOnly)
            {
                //network
                key = "LocalResourcesHelper_Network";
                MainNode networkNode = new MainNode(Translator.GetString(key), "Network");
                networkNode.LeftImages.Add(GuiResources.Tree("domain"));
                generalNodes.Add(networkNode);
            }
            return generalNodes;
        }
    }
}
