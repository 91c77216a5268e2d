using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Infragistics.Win.UltraWinTree;
using Dravelin.Galactica.Client.Gui;
using Dravelin.Galactica.Client.Objects.Net;
using Dravelin.Galactica.Client.Objects.TaskManagement;
using Dravelin.Galactica.Client.Utils;
using Dravelin.Galactica.Server;
using Dravelin.Galactica.Server.Common;
using Dravelin.Galactica.Server.Licensing;
using Dravelin.Shared.Utils;

namespace Dravelin.Galactica.Client.Helpers
{
    /// <summary>
    /// Builds the profile tree from the server's projects. Each profile node holds repository and
    /// machine children, and every node's Tag carries the client-side object that the other methods
    /// read back.
    /// </summary>
    internal class ProfilesTreeManager
    {
        private TreeNodesCollection profileNodes;
        private bool allowCheck = false;

        internal ProfilesTreeManager(TreeNodesCollection profileNodes)
        {
            this.profileNodes = profileNodes;
        }

        internal ProfilesTreeManager(TreeNodesCollection profileNodes, bool allowCheck)
        {
            this.profileNodes = profileNodes;
            this.allowCheck = allowCheck;
        }

        internal TreeNodesCollection Load()
        {
            // Cleared first so a reload replaces the old nodes instead of appending to them.
            profileNodes.Clear();
            List<IProject> profilesList;
            try
            {
                profilesList = RemotingHelper.Instance().Server.GetProjects();
            }
            catch (Exception exc)
            {
                MainForm.Instance().HandleStandardException(exc);
                // After a server error the cleared collection is returned, so the tree is left
                // empty.
                return this.profileNodes;
            }
            UltraTreeNode nProject;
            Project project;
            foreach (IProject item in profilesList)
            {
                nProject = new UltraTreeNode();
                project = new Project();
                project.Name = item.Name;
                project.Id = item.ID;

                nProject.Tag = project;
                nProject.Text = project.Name;
                nProject.LeftImages.Add(GuiResources.Tree("profile"));
                if (allowCheck)
                {
                    nProject.Override.NodeStyle = NodeStyle.CheckBox;
                }

                //repositories
                foreach (IRepository rep in item.Repositories)
                {
                    Repository repository = new Repository(rep.FolderPath);
                    repository.Id = rep.ID;
                    UltraTreeNode nRepository = AddRepository(repository);
                    if (allowCheck)
                    {
                        // Set back to Standard so that only profile nodes show a check box.
                        nRepository.Override.NodeStyle = NodeStyle.Standard;
                    }
                    // No machine nodes are added under a repository here. CheckOnExpand keeps the
                    // expansion indicator visible until the node is first expanded.
                    nRepository.Override.ShowExpansionIndicator = ShowExpansionIndicator.CheckOnExpand;
                    nProject.Nodes.Add(nRepository);
                }

                // These machines belong to the profile directly, not to any of its repositories.
                foreach (IVirtualMachine machine in item.Machines)
                {
                    VirtualMachine virtualMachine = new VirtualMachine();
                    virtualMachine.Name = machine.Name;
                    virtualMachine.Path = machine.ConfigFilePath;
                    virtualMachine.ID = machine.ID;
                    virtualMachine.Warnings = machine.Warnings;
                    UltraTreeNode node = AddVMNode(virtualMachine);
                    if (allowCheck)
                    {
                        node.Override.NodeStyle = NodeStyle.Standard;
                    }
                    nProject.Nodes.Add(node);
                }
                profileNodes.Add(nProject);
            }
            return this.profileNodes;
        }

        internal void SaveNodes()
        {
            try
            {
                // Server errors are reported to the user rather than thrown to the caller.
                RemotingHelper.Instance().Server.FlushProjects();
            }
            catch (Exception exc)
            {
                MainForm.Instance().HandleStandardException(exc);
            }
        }

        /// <summary>
        /// Also sets the machine's Type from its path. The node gets no image when the type matches
        /// neither known system.
        /// </summary>
        internal static UltraTreeNode AddVMNode(VirtualMachine virtualMachine)
        {
            UltraTreeNode nMachine = new UltraTreeNode();
            nMachine.Tag = virtualMachine;
            nMachine.Text = virtualMachine.Path;
            virtualMachine.Type = GetSystemType(virtualMachine.Path);
            Image img = GetMachineImage(virtualMachine.Type, virtualMachine.Warnings != 0);
            if (img != null)
            {
                nMachine.LeftImages.Add(img);
            }
            return nMachine;
        }
        
        internal static UltraTreeNode AddRepository(Repository repository)
        {
            UltraTreeNode nRepository = new UltraTreeNode();
            nRepository.Tag = repository;
            nRepository.Text = repository.FullPath;
            nRepository.LeftImages.Add(GuiResources.Tree("folder"));
            return nRepository;
        }

        /// <summary>
        /// Replaces the contents of nodes with the repository's machines. After an exception, nodes
        /// added before it stay in the collection. A license error shows a message whose key is
        /// built from its code, e.g. code 3 looks up "LicenseErrorCode_3".
        /// </summary>
        internal static void LoadMachinesToRepository(TreeNodesCollection nodes, int idProject, int idRepository)
        {
            nodes.Clear();
            try
            {
                List<IVirtualMachine> machineList = RemotingHelper.Instance().Server.GetRepositoryMachines(new RepositoryId(idProject, idRepository));
                foreach (IVirtualMachine machine in machineList)
                {
                    VirtualMachine virtualMachine = new VirtualMachine(machine.Name);
                    virtualMachine.ID = machine.ID;
                    IOptimizationStatistics statistics = RemotingHelper.Instance().Server.GetLastOptimizationStatistics(
                        new VirtualMachineId(idProject, idRepository, machine.ID));
                    // Falls back to the server's machine data when the machine has no optimization
                    // statistics yet.
                    if (statistics == null)
                    {
                        virtualMachine.LoadFrom(machine);
                    }
                    else
                    {
                        virtualMachine.LoadFrom(RemotingHelper.Instance().Server.GetLastOptimizationStatistics(
                        new VirtualMachineId(idProject, idRepository, machine.ID)));
                    }
                    UltraTreeNode nMachine = AddVMNode(virtualMachine);
                    nodes.Add(nMachine);
                }
            }
            catch (GalacticaLicenseException lex)
            {
                MainForm.Instance().ShowExceptionNotification(Translator.GetString(string.Format("LicenseErrorCode_{0}", lex.ErrorCode)));
            }
            catch (Exception exc)
            {
                MainForm.Instance().HandleStandardException(exc);
            }
        }

        /// <summary>
        /// The comparison is case-sensitive, so only ".vmc" maps to VirtualPC. ".VMC", any other
        /// extension, or no extension maps to VMWare.
        /// </summary>
        internal static SystemType GetSystemType(string virtualMachinePath)
        {
            string ext = Path.GetExtension(virtualMachinePath);
            if (ext == ".vmc")
            {
                return SystemType.VirtualPC;
            }
            else
            {
                return SystemType.VMWare;
            }
        }

        /// <summary>
        /// Expects the machine node's parent to be either a Project node or a Repository node under
        /// a Project node. Non-machine nodes and null are ignored.
        /// </summary>
        internal static void UpdateNode(UltraTreeNode node)
        {
            if (node != null && node.Tag is VirtualMachine)
            {
                VirtualMachine virtualMachine = node.Tag as VirtualMachine;

                Repository rep = null;
                Project project = node.Parent.Tag as Project;
                if (project == null)
                {
                    rep = node.Parent.Tag as Repository;
                    project = node.Parent.Parent.Tag as Project;
                }

                IVirtualMachine mac;
                try
                {
                    IProject pro = RemotingHelper.Instance().Server.GetProject(project.Id);
                    // If the project no longer exists on the server, the node is left unchanged.
                    if(pro == null) return;
                    if (rep != null)
                    {
                        mac = RemotingHelper.Instance().Server.GetRepositoryMachine(new RepositoryId(pro.ID, rep.Id), virtualMachine.ID);
                    }
                    else
                    {
                        mac = pro.GetMachine(virtualMachine.ID);
                    }

                }
                catch (GalacticaLicenseException lex)
                {
                    MainForm.Instance().ShowExceptionNotification(Translator.GetString(string.Format("LicenseErrorCode_{0}", lex.ErrorCode)));
                    return;
                }
                catch (Exception exc)
                {
                    MainForm.Instance().HandleStandardException(exc);
                    return;
                }
                if (mac == null)
                {
                    return;
                }
                virtualMachine.LoadFrom(mac);
                // Overwrites the first left image, which AddVMNode added for a known system type.
                node.LeftImages[0] = GetMachineImage(virtualMachine.Type, virtualMachine.Warnings != 0);
            }
        }

        /// <summary>
        /// Returns null for any type other than VMWare or VirtualPC. Any non-zero warning count
        /// selects the warning image.
        /// </summary>
        private static Image GetMachineImage(SystemType type, bool hasWarnings)
        {
            Image img = null;
            switch (type)
            {
                case SystemType.VMWare:
                    img = hasWarnings ? GuiResources.Tree("xvmware") : GuiResources.Tree("vmware");
                    break;
                case SystemType.VirtualPC:
                    img = hasWarnings ? GuiResources.Tree("xvirpc") : GuiResources.Tree("virpc");
                    break;
            }
            return img;
        }
    }
}
