/*
 * Shows projects as root nodes of a checkable tree whose children are virtual machines and
 * repositories, and keeps check states consistent between parents and children. It also mirrors
 * project creation and renaming on the remoting server. AddNode asks the server to create a
 * project under a unique generated name before adding the node, then subscribes OnNodeChanged so
 * later edits are validated and written back through UpdateProject. GetCheckedMachinesIdsList
 * walks the checked part of the tree to build machine identifiers, expanding each checked
 * repository into its machines by a server call. A static counter, shared by every instance and
 * reset in TuneControl, numbers the generated names.
 */
#region Using Directives

using Infragistics.Shared;
using Infragistics.Win;
using Infragistics.Win.UltraWinTree;

using Dravelin.Shared;
using Dravelin.Shared.Forms;
using Dravelin.Shared.Utils;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Dravelin.Galactica.Client.Helpers;
using Dravelin.Galactica.Client.Utils;

using Dravelin.Galactica.Client.Objects.TaskManagement;
using Dravelin.Galactica.Client.Objects.Net;
using Dravelin.Galactica.Server.Common;
using Dravelin.Galactica.Server;
using Dravelin.Galactica.Server.Licensing;

#endregion Using Directives

namespace Dravelin.Galactica.Client.Gui.Components
{
    #region Classes

    internal class ProfilesTreeView : InvTree
    {
        #region Fields

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Shared by all instances; AddNode only increments it, so numbers of removed nodes are not
        /// reused until TuneControl sets it back to zero.
        /// </summary>
        private static int count;
        /// <summary>
        /// Reentrancy guard for OnAfterCheck: check changes the handler makes on children or the
        /// parent return at once instead of cascading again.
        /// </summary>
        private bool afterChecked;
        private readonly int nameMaxLenght = 128;

        #endregion Fields

        #region Constructor

        public ProfilesTreeView()
        {
            InitializeComponent();
        }

        #endregion Constructor

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        #endregion Component Designer generated code

        #region Methods

        protected override void TuneControl()
        {
            this.SupportThemes = false;
            this.ShowLines = false;
            this.FlatMode = true;
            this.ScrollBounds = ScrollBounds.ScrollToLastItem;

            count = 0;
        }

        protected override void OnAfterCheck(NodeEventArgs e)
        {
            if (afterChecked)
                return;

            afterChecked = true;

            // An indeterminate node goes to the base handler without changing its children or
            // parent, so a mixed state set below is left as it is.
            if (e.TreeNode.CheckedState == CheckState.Indeterminate)
            {
                afterChecked = false;

                base.OnAfterCheck(e);

                return;
            }

            bool check = e.TreeNode.CheckedState == CheckState.Checked;

            // Checking or clearing a project gives all its direct children the same state; the
            // guard stops those nested calls from recounting the parent.
            if (e.TreeNode.Tag is Project)
            {
                foreach (UltraTreeNode node in e.TreeNode.Nodes)
                    node.CheckedState = check ? CheckState.Checked : CheckState.Unchecked;
            }
            else if ( (e.TreeNode.Tag is VirtualMachine) || (e.TreeNode.Tag is Repository) )
            {
                // This local hides the static naming counter and only counts checked siblings: the
                // parent becomes Checked when all are checked, Unchecked when none are, otherwise
                // Indeterminate, e.g. 2 of 3 checked gives Indeterminate.
                int count = 0;
                foreach (UltraTreeNode node in e.TreeNode.Parent.Nodes)
                {
                    if (node.CheckedState == CheckState.Checked)
                        count++;
                }

                if (count == e.TreeNode.Parent.Nodes.Count)
                    e.TreeNode.Parent.CheckedState = CheckState.Checked;
                else if (count == 0)
                    e.TreeNode.Parent.CheckedState = CheckState.Unchecked;
                else
                    e.TreeNode.Parent.CheckedState = CheckState.Indeterminate;
            }

            afterChecked = false;

            base.OnAfterCheck(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // A right click selects and activates the node under the pointer before the base
            // handling runs; on empty space it deselects the first selected node instead.
            if (e.Button == MouseButtons.Right)
            {
                UltraTreeNode node = this.GetNodeFromPoint(e.X, e.Y);

                if (node != null)
                {
                    node.Selected = true;
                    this.ActiveNode = node;
                }
                else
                {
                    if (SelectedNode != null)
                        SelectedNode.Selected = false;
                }
            }

            base.OnMouseDown(e);
        }

        internal void AddNode()
        {
            UltraTreeNode node = new UltraTreeNode();

            bool exist;
            // Tries the title with 1, 2, ... continuing from the static counter until no root node
            // has that text; e.g. with count 0 and names ending 1 and 2 taken, the loop stops at
            // 3. The new node is not in the tree yet, so passing it excludes nothing.
            string title = Translator.GetString(this.GetType(), "NewNode");
            do
            {
                count++;
                exist = isExistNodeName(title + " " + count.ToString(), node);
            }
            while (exist);

            node.Text = title + " " + count.ToString();
            Project newProject = new Project();
            newProject.Name = node.Text;

            // The server project is created first; if the server returns null or throws, no node
            // is added. A license error is shown as the localized text keyed by its error code.
            IProject serverProject;
            try
            {
                serverProject = RemotingHelper.Instance().Server.CreateProject(node.Text);
                if (serverProject == null)
                    return;
            }
            catch (GalacticaLicenseException exc)
            {
                MainForm.Instance().ShowExceptionNotification(Translator.GetString("LicenseErrorCode_" + exc.ErrorCode.ToString()));
                return;
            }
            catch (Exception exc)
            {
                MainForm.Instance().HandleStandardException(exc);
                return;
            }

            // The server id lets OnNodeChanged and GetCheckedMachinesIdsList address the project
            // later. The handler is attached after Text is set, so the generated name is not sent
            // as a rename; BeginEdit then lets the user type a name at once.
            newProject.Id = serverProject.ID;
            this.Nodes.Add(node);
            node.Tag = newProject;
            node.LeftImages.Add(GuiResources.Tree("profile"));
            node.SubObjectPropChanged += new SubObjectPropChangeEventHandler(OnNodeChanged);
            node.BeginEdit();
        }

        internal void OnNodeChanged(PropChangeInfo propChange)
        {
            UltraTreeNode node = propChange.Source as UltraTreeNode;
            Project project = node.Tag as Project;

            try
            {
                // Fetched first so the stored server name can be restored when the edited text is
                // rejected.
                IProject serverProject = RemotingHelper.Instance().Server.GetProject(project.Id);

                // Names longer than nameMaxLenght (128) are refused before trimming; the server
                // name is put back and editing reopens.
                if (node.Text.Length > nameMaxLenght)
                {
                    InvMessageBox.ShowInfo(this, Translator.GetString("NameError_TooLargeNameLength"), MainForm.Instance().StandardDialogTitle);
                    node.Text = serverProject.Name;
                    node.BeginEdit();

                    return;
                }

                // Trimmed text is compared with the other root nodes; empty or duplicate names are
                // reverted the same way, e.g. " Alpha " becomes "Alpha" and is refused if another
                // project already has that name.
                node.Text = node.Text.Trim();

                if (isExistNodeName(node.Text, node) || String.IsNullOrEmpty(node.Text))
                {
                    InvMessageBox.ShowWarning(this, Translator.GetString(this.GetType(), "ProfileAlreadyExist"), MainForm.Instance().StandardDialogTitle);
                    node.Text = serverProject.Name;

                    node.BeginEdit();
                    return;
                }

                // Only a name that passed both checks reaches the local Project and the server;
                // any exception from the fetch or update goes to the standard handler.
                serverProject.Name = node.Text;
                project.Name = node.Text;

                RemotingHelper.Instance().Server.UpdateProject(serverProject);
            }
            catch (Exception ex)
            {
                MainForm.Instance().HandleStandardException(ex);
            }
        }

        internal List<VirtualMachineId> GetCheckedMachinesIdsList()
        {
            List<VirtualMachineId> ids = new List<VirtualMachineId>();

            // Checked or indeterminate projects are scanned, but inside them only fully checked
            // children count: a machine yields one id from project and machine ids, a repository
            // one id per machine the server lists for it.
            foreach (UltraTreeNode mNode in this.Nodes)
            {
                if (mNode.CheckedState != CheckState.Unchecked)
                {
                    Project project = mNode.Tag as Project;

                    foreach (UltraTreeNode mNodeDev in mNode.Nodes)
                    {
                        if (mNodeDev.CheckedState == CheckState.Checked)
                        {
                            VirtualMachine vm = mNodeDev.Tag as VirtualMachine;
                            Repository repository = mNodeDev.Tag as Repository;

                            if (vm != null)
                            {
                                VirtualMachineId id = new VirtualMachineId(project.Id, vm.ID);
                                ids.Add(id);
                            }
                            else if (repository != null)
                            {
                                List<IVirtualMachine> machines;
                                try
                                {
                                    RepositoryId repId = new RepositoryId(project.Id, repository.Id);
                                    machines = RemotingHelper.Instance().Server.GetRepositoryMachines(repId);
                                }
                                catch (GalacticaLicenseException exc)
                                {
                                    MainForm.Instance().ShowExceptionNotification(Translator.GetString("LicenseErrorCode_" + exc.ErrorCode.ToString()));
                                    // On a failed repository query, break leaves the loop over
                                    // this project's children, so its remaining children are
                                    // skipped while later projects are still scanned.
                                    break;
                                }
                                catch (Exception exc)
                                {
                                    MainForm.Instance().HandleStandardException(exc);
                                    break;
                                }

                                foreach (IVirtualMachine machine in machines)
                                {
                                    VirtualMachineId repId = new VirtualMachineId(project.Id, repository.Id, machine.ID);
                                    ids.Add(repId);
                                }
                            }
                        }
                    }
                }
            }

            return ids;
        }

        internal void CheckAllItems(bool check)
        {
            // Each root change runs OnAfterCheck, which carries the state down to that project's
            // children.
            foreach (UltraTreeNode mNode in this.Nodes)
                mNode.CheckedState = (check) ? CheckState.Checked : CheckState.Unchecked;

            // The tree is disabled while everything is checked and enabled again once all are
            // cleared.
            this.Enabled = !check;
        }

        private bool isExistNodeName(string name, UltraTreeNode node)
        {
            // Only root nodes are compared, by exact case-sensitive text, skipping the given node
            // so a node never collides with its own name.
            foreach (UltraTreeNode rootNode in this.Nodes)
            {
                if (rootNode.Text == name && node != rootNode)
                    return true;
            }

            return false;
        }
        
        #endregion Methods

        #region Properties

        private UltraTreeNode SelectedNode
        {
            get
            {
                if (SelectedNodes != null && SelectedNodes.Count > 0)
                    return SelectedNodes[0];

                return null;
            }
        }

        #endregion Properties
    }

    #endregion Classes
}
