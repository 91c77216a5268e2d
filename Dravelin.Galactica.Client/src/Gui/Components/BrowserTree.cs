/*
 * Shows a lazily loaded tree of local disks, network domains, computers, shares, folders and
 * virtual-machine files. Each node's children are fetched on one BackgroundWorker and added when
 * the load completes. Expanding or double-clicking a node passes its Tag to DoInitilizingTree,
 * which picks a helper by the Tag's type. InitTreeCompleted then hands the result to
 * EndRefreshChildNodes, which clears and refills nodeToRefresh. OpenNodeViaDNS walks a typed path
 * one segment at a time, and each load's completion calls SearchNextNode to find or insert the
 * next child and load it in turn.
 */
#region Using directives

using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Management;

using Infragistics.Win.UltraWinTree;
using Dravelin.Shared.Forms;
using Dravelin.Galactica.Client.Utils;
using Dravelin.Galactica.Client.Objects;
using Dravelin.Galactica.Client.Objects.Net;
using Dravelin.Galactica.Client.Objects.TaskManagement;
using Dravelin.Galactica.Client.Objects.Computer;
using Dravelin.Galactica.Client.Helpers;
using Dravelin.Shared.Utils;


#endregion // Using directives

namespace Dravelin.Galactica.Client.Gui.Components
{
    internal class BrowserTree : InvTree
    {
        /// <summary>
        /// Designer container, disposed together with the control in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region InitializeComponent

        /// <summary>
        /// This method is required for Win Forms designer support.
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        /// <summary>
        /// Signature of SelectNode, used to re-run it on the control's thread through Invoke.
        /// </summary>
        private delegate void SelectNodeHandler(UltraTreeNode node);
        #region Private members

        /// <summary>
        /// Node whose children the running or last load fills; null means the root level. During a
        /// path walk it also marks how far the walk has got, and NextNodeIsExist moves it to the
        /// matching child.
        /// </summary>
        private UltraTreeNode nodeToRefresh = null;
        /// <summary>
        /// Set only while EndRefreshChildNodes expands a node itself, so OnNodeExpanding starts no
        /// second load for that expansion.
        /// </summary>
        private bool expandAfterRefresh = false;
        /// <summary>
        /// True from BeginRefreshChildNodes until EndRefreshChildNodes. While it is set, expanding
        /// and double-clicking start no load, because the single worker cannot run twice at once.
        /// </summary>
        private bool blockInput = false;

        /// <summary>
        /// Created on first use by the BackgroundWorker property.
        /// </summary>
        private BackgroundWorker backgroundWorker = null;
        /// <summary>
        /// True while a typed path is being walked. It keeps nodeToRefresh after a load and makes
        /// each completion call SearchNextNode.
        /// </summary>
        private bool openViaLine = false;
        /// <summary>
        /// Set when a typed path is opened while a load runs; that load's completion then starts
        /// the walk, so its result still goes to its own node.
        /// </summary>
        private bool openPending = false;
        #endregion
        /// <summary>
        /// Raised when a node tagged VirtualMachine is double-clicked with the left button.
        /// </summary>
        internal event EventHandler MachineDoubleClick;
        /// <summary>
        /// Raised when a path walk reaches its end, and also whenever BeginRefreshChildNodes is
        /// asked to load a SharedFile node.
        /// </summary>
        internal event EventHandler OpenCompleted;

        /// <summary>
        /// Passed to the helpers that list the root nodes and disks, and makes OpenNodeViaDNS start
        /// from root index 2.
        /// </summary>
        private bool displayLocalComputerOnly;


        #region Protected members

        public BrowserTree()
        {
            InitializeComponent();
        }

       /// <summary>
        /// Настраиваем элемент
       /// </summary>
        protected override void TuneControl()
        {
            SupportThemes = false;
            ShowLines = false;
            FlatMode = true;
            ScrollBounds = ScrollBounds.ScrollToLastItem;

            Override ov = new Override();
            ov.ShowExpansionIndicator = ShowExpansionIndicator.CheckOnExpand;

            // The same Override is added for three levels, so nodes at levels 0 to 2 show an
            // expansion indicator with CheckOnExpand. AppendNode may set a per-node indicator over
            // this default.
            NodeLevelOverrides.Add(ov);
            NodeLevelOverrides.Add(ov);
            NodeLevelOverrides.Add(ov);

            // Children are loaded lazily; expanding a node triggers a load only through this
            // handler.
            BeforeExpand += OnNodeExpanding;

            MouseDoubleClick += OnMouseDoubleClicked;
            MouseClick += OnMouseClicked;
        }

        protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // A drag starts only while a mouse button is held during the move.
            if (e.Button == MouseButtons.None)
            {
                return;
            }

            UltraTreeNode node = this.GetNodeFromPoint(e.Location);
            if (node != null)
            {
                // Each drag carries a plain path string with Copy effect: the file's path, the
                // share's remote name or the directory's full path.
                if (node.Tag is SharedFile)
                {
                    SharedFile file = node.Tag as SharedFile;
                    this.DoDragDrop(file.Path2File, System.Windows.Forms.DragDropEffects.Copy);
                }
                if (node.Tag is SharedFolder)
                {
                    SharedFolder fld = node.Tag as SharedFolder;
                    this.DoDragDrop(fld.NetResource.RemoteName, System.Windows.Forms.DragDropEffects.Copy);
                }

                if (node.Tag is RemoteDirecory)
                {
                    RemoteDirecory fld = node.Tag as RemoteDirecory;
                    this.DoDragDrop(fld.FullPath, System.Windows.Forms.DragDropEffects.Copy);
                }
            }
        }

        /// <summary>
        /// Создаем дочерние элементы
        /// </summary>
        private void OnNodeExpanding(object sender, CancelableNodeEventArgs e)
        {
            // Loads only for a node that has no children yet, never for the expansion
            // EndRefreshChildNodes does itself, and never while a load runs. A node that already
            // has children just expands.
            if (!expandAfterRefresh && !e.TreeNode.HasNodes && !blockInput)
            {
                BeginRefreshChildNodes(e.TreeNode);
            }
        }	

        #endregion

        #region Private events

        private void OnMouseDoubleClicked(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                UltraTreeNode node = GetNodeFromPoint(e.X, e.Y);
                if (node != null)
                {
                    // MachineDoubleClick is raised before the node is selected and before any
                    // reload starts.
                    if ((node.Tag is VirtualMachine)&& MachineDoubleClick != null)
                        MachineDoubleClick(this, new EventArgs());
                    node.Selected = true;
                    // A double-click reloads the node's children even when it already has them,
                    // unless a load is running. On a SharedFile node this ends in OpenCompleted
                    // instead.
                    if (!blockInput)
                        BeginRefreshChildNodes(node);
                }
            }
		}

        private void OnMouseClicked(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // Right-click selects the node under the pointer; on empty space it clears the
                // current selection.
                UltraTreeNode node = GetNodeFromPoint(e.X, e.Y);
                if (node != null)
                {
                    node.Selected = true;
                }
                else
                    if(SelectedNode!=null)
                        SelectedNode.Selected = false;
            }
        }
#endregion

    /// <summary>
        /// Инициализирует дерево
        /// </summary>
        internal void InitTree(bool localComputerOnly)
        {

            // Stored first, because DoInitilizingTree reads it on the worker thread for the root
            // and disk lists.
            this.displayLocalComputerOnly = localComputerOnly;

            openViaLine = false;
            // Leaves walk mode and loads using the Tag of nodeToRefresh. When no node is pending
            // this is null, which makes the worker return the root nodes; otherwise that node is
            // reloaded.
            this.BackgroundWorker.RunWorkerAsync(nodeToRefresh == null ? null : nodeToRefresh.Tag);
        }

        internal void OpenNodeViaDNS()
        {
            // If a load is already running, it is not restarted; its completion calls this again.
            openPending = this.BackgroundWorker.IsBusy;
            if (openPending)
                return;
            openViaLine = true;
            // The walk starts from root index 2 for a local path or in local-only mode, otherwise
            // from index 3. The root level must already hold that many nodes, or the indexing
            // throws.
            nodeToRefresh = DNSHelper.Instance().LocalPath || displayLocalComputerOnly ? this.Nodes[2] : this.Nodes[3];
            // Loads the start node's children; InitTreeCompleted then calls SearchNextNode for the
            // first segment.
            this.BackgroundWorker.RunWorkerAsync(nodeToRefresh.Tag);

        }
        

        #region Background events

        /// <summary>
        /// Обновление элементов дерева
        /// </summary>
        private void DoInitilizingTree(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Runs on the worker thread and dispatches on the Tag type of the node being loaded; a
            // null argument means the root level. A Tag that matches no case leaves Result null,
            // so that node ends up with no children.
            if (e.Argument == null)
            {
                e.Result = LocalResourcesHelper.GetGenerallNodes(this.displayLocalComputerOnly);
                return;
            }

            if (e.Argument is MainNode)
            {
                MainNode main = e.Argument as MainNode;
                // MainNode.Tag is compared with the literal strings "Local" and "Network"; any
                // other value falls through with no result.
                if (main.Tag == "Local")
                {
                    e.Result = LocalResourcesHelper.GetDisks(this.displayLocalComputerOnly);
                    return;
                }
                if (main.Tag == "Network")
                {
                    e.Result = NetResourcesHelper.GetDomains();
                    return;
                }
            }

            if (e.Argument is Domain)
            {
                e.Result = NetResourcesHelper.GetComputers(e.Argument as Domain);
                return;
            }
            if (e.Argument is Computer)
            {
                e.Result = NetResourcesHelper.GetSharedFolders(e.Argument as Computer);
                return;
            }
            if (e.Argument is SharedFolder)        
            {
                e.Result = NetResourcesHelper.GetSharedFiles(e.Argument as SharedFolder);
                return;
            }

            if (e.Argument is RemoteDirecory)
            {
                e.Result = NetResourcesHelper.GetSharedFiles(e.Argument as RemoteDirecory);
                return;
            }

            if (e.Argument is LogicalDisk)
            {
                LogicalDisk disk = e.Argument as LogicalDisk;
                // A disk is listed as a RemoteDirecory built from its VolumeName, so it goes
                // through the same file listing as directories.
                RemoteDirecory fileDisk = new RemoteDirecory(disk.VolumeName);
                e.Result = NetResourcesHelper.GetSharedFiles(fileDisk);
                return;
            }
        }
        #endregion

        #region Checking if node is exist

        /// <summary>
        /// Завершение выполнения Background
        /// </summary>
        private void InitTreeCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // The tree is refilled first, with null on error or cancel, so the node is cleared and
            // left empty. This also releases blockInput before any message box or next walk step.
            EndRefreshChildNodes(e.Error == null && !e.Cancelled ? e.Result : null);
            if (e.Error != null)
            {
                InvMessageBox.ShowError(this, e.Error.Message, MainForm.Instance().StandardDialogTitle);
            }
            
            // A queued open takes priority over an ongoing walk. When this handler runs the worker
            // is no longer busy, so OpenNodeViaDNS now starts the walk from its root node.
            if (openPending)
            {
                OpenNodeViaDNS();
                return;
            }

            if (openViaLine)
            {
                SearchNextNode();
            }
        }
        /// <summary>
        /// Lazy creation attaches DoWork and RunWorkerCompleted exactly once to the single worker
        /// that every load shares.
        /// </summary>
        private BackgroundWorker BackgroundWorker
        {
            get
            {
                if (backgroundWorker == null)
                {
                    backgroundWorker = new BackgroundWorker();
                    backgroundWorker.DoWork += DoInitilizingTree;
                    backgroundWorker.RunWorkerCompleted += InitTreeCompleted;

                }
                return backgroundWorker;
            }
        }
        private void SearchNextNode()
        {
            // Each call takes the next segment of the path held by DNSHelper; an empty value means
            // the path is used up.
            string value = DNSHelper.Instance().GetNextFolderOfPath();
            
            if (string.IsNullOrEmpty(value))
            {
                // At the end of the path the walk stops, the last reached node is selected and
                // OpenCompleted is raised.
                openViaLine = false;
                SelectNode(nodeToRefresh);
                nodeToRefresh = null;
                if (OpenCompleted != null)
                    OpenCompleted(this, new EventArgs());
                return;
            }

            // On a match NextNodeIsExist has already moved nodeToRefresh to the child. That child
            // is loaded, and its completion comes back here.
            if (NextNodeIsExist(nodeToRefresh, value))
            {
                BeginRefreshChildNodes(nodeToRefresh);
                return;
            }
            //now we didnt find current step
            InsertNodeFromLine(value);

            // An inserted node is loaded like a found one, so the walk goes on under it.
            if (NextNodeIsExist(nodeToRefresh, value))
                    BeginRefreshChildNodes(nodeToRefresh);
        }
		
        #region helpers
        /// <summary>
        /// Adds a node for a segment the loaded children did not contain, choosing its kind by the
        /// Tag of nodeToRefresh.
        /// </summary>
        private void InsertNodeFromLine(string value)
        {
            UltraTreeNode node = null;
            
            // Under a root node a missing segment is not inserted. For a local path the method
            // returns here; for a network path the current domain node is looked up and loaded
            // instead.
            MainNode main = nodeToRefresh.Tag as MainNode;
            if (main != null)
            {
                if (DNSHelper.Instance().LocalPath)
                    return;


                nodeToRefresh = FindCurrentDomainNode(nodeToRefresh);
               
                if (nodeToRefresh == null)
                {
                    InvMessageBox.ShowInfo(this, Dravelin.Shared.Utils.Translator.GetString(this.GetType(), "CanNotFindDomain"), MainForm.Instance().StandardDialogTitle);
                    return;
                }
                // The helper's step is decreased before the domain node loads, and the walk
                // resumes from the domain node when that load completes.
                DNSHelper.Instance().DecreaseStep();
                BeginRefreshChildNodes(nodeToRefresh);

                return;
            }



            // Under a disk a missing segment inserts nothing.
            LogicalDisk disk = nodeToRefresh.Tag as LogicalDisk;
            if (disk != null)
            {
                return;
            }



            // Under a domain the segment becomes a computer node: the Computer gets the helper's
            // full path, while the node shows just the segment.
            Domain domain = nodeToRefresh.Tag as Domain;
            if (domain != null)
            {
                string nodePath = DNSHelper.Instance().GetFullPath();
                Computer computer = new Computer(nodePath);
                Image computerImage = GuiResources.Tree("workstation");
                node = AppendNode(nodeToRefresh, value, computerImage, computer);

            }

            SharedFolder shared = nodeToRefresh.Tag as SharedFolder;
            RemoteDirecory directory = nodeToRefresh.Tag as RemoteDirecory;
            Computer comp = nodeToRefresh.Tag as Computer;
            // Under a share, directory or computer, the segment becomes a virtual machine only if
            // it ends in .vmc or .vmx and is the last segment; otherwise it becomes a
            // RemoteDirecory with the full path. Example: a last segment xp.vmx gives a
            // VirtualMachine with the vmware icon, while xp.vmx in mid-path gives a folder.
            if (shared != null || directory != null||comp!=null)
            {
                string type=GetTypeOfMachine(value);
                if (!string.IsNullOrEmpty(type))
                {
                    string nodePath = DNSHelper.Instance().GetFullPath();
                    VirtualMachine machine = new VirtualMachine(nodePath);
                    Image computerImage = GetImageForMachine(type);
                    node = AppendNode(nodeToRefresh, value, computerImage, machine);   
                }                  
                else
                {
                    string nodePath = DNSHelper.Instance().GetFullPath();
                    RemoteDirecory remoteDirecory = new RemoteDirecory(nodePath);
                    node = AppendNode(nodeToRefresh, value, GuiResources.Tree("folder"), remoteDirecory);
                }

            }
                


            // If the helper reports the path's end, the new node is selected and OpenCompleted is
            // raised at once.
            if (DNSHelper.Instance().IsEnd())
            {
                SelectNode(node);
                if (OpenCompleted != null)
                    OpenCompleted(this, new EventArgs());
                return;
            }


        }

        /// <summary>
        /// Maps .vmc to the virpc icon and .vmx to the vmware icon; any other extension gives null.
        /// </summary>
        private Image GetImageForMachine(string extension)
        {
            Image type = null;
            switch (extension)
            {
                case ".vmc":
                    type = GuiResources.Tree("virpc");
                    break;
                case ".vmx":
                    type = GuiResources.Tree("vmware");
                    break;
            }
            return type;
        }


        private string GetTypeOfMachine(string value)
        {
            // Returns the extension only for .vmc or .vmx on the last segment, and an empty string
            // otherwise. The comparison is case-sensitive, so XP.VMX counts as a folder.
            string type = Path.GetExtension(value);
            if ((type == ".vmc" || type == ".vmx"))
            {
                if (DNSHelper.Instance().IsEnd())
                    return type;
                else
                    return string.Empty;
            }

            return string.Empty;
        }
        private UltraTreeNode FindCurrentDomainNode(UltraTreeNode parentNode)
        {
            // Starts from the user's domain name, which a non-empty WMI workgroup value replaces.
            // If several Win32_ComputerSystem instances come back, the last one's value is kept.
            string domain = Environment.UserDomainName;
           
            SelectQuery query = new SelectQuery("Win32_ComputerSystem");
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
            ManagementObjectCollection instances = searcher.Get();
            string domainWorkgroup = string.Empty;
            foreach (ManagementObject instance in instances)
            {
                domainWorkgroup= instance["workgroup"] as string;
            }
            instances.Dispose();
            searcher.Dispose();
            if (!string.IsNullOrEmpty(domainWorkgroup))
                domain = domainWorkgroup;
            
            
            
            // Only direct children are matched, case-insensitively; the result is null when none
            // matches.
            foreach (UltraTreeNode node in parentNode.Nodes)
            {
                if ((node.Text.ToUpper()) == domain.ToUpper())
                    return node;
            }

            return null;
            
        }
        private bool NextNodeIsExist(UltraTreeNode treeNode, string value)
        {

            // Compares lowercased text, with leading and trailing backslashes trimmed from the
            // node text; a child shown as \\SERVER matches the segment Server. On a match
            // nodeToRefresh moves to that child, a side effect the callers rely on.
            value = value.ToLower();
            if (treeNode == null)
            {
                return false;
            }


            foreach (UltraTreeNode node in treeNode.Nodes)
            {
                string nodeText = node.Text.ToLower();

                
                if (nodeText.Trim('\\') == value)
                {
                    nodeToRefresh = node;
                    return true;
                }
                
            }
                
            
            return false;
        }
        
        private void SelectNode(UltraTreeNode node)
        {
            // When called off the control's thread, the call is re-run on it through Invoke and
            // this call returns.
            if (this.InvokeRequired)
            {
                this.Invoke(new SelectNodeHandler(SelectNode), new object[] { node });
                return;
            }

            node.BeginEdit();
            node.EndEdit(true);
            node.Selected = true;
        }
        private UltraTreeNode AppendNode(UltraTreeNode parentNode, string text, Image image, object tag)
		{
            UltraTreeNode node = new UltraTreeNode();
            node.Text = text;
            node.LeftImages.Add(image);
            // Folder-like tags show an indicator until expansion finds them empty, and virtual
            // machines and files never show one. Other tags keep the level default from
            // TuneControl.
            if (tag is RemoteDirecory || tag is string || tag is LogicalDisk || tag is SharedFolder)
            {
                node.Override.ShowExpansionIndicator = ShowExpansionIndicator.CheckOnExpand;
            }
            else if (tag is VirtualMachine || tag is SharedFile)
            {
                node.Override.ShowExpansionIndicator = ShowExpansionIndicator.Never;
            }
           


            // Double-click also toggles the node's expansion, in addition to the reload
            // OnMouseDoubleClicked starts.
            node.Override.NodeDoubleClickAction = NodeDoubleClickAction.ToggleExpansion;
            node.Tag = tag;


			// A null parent adds the node at the root level.
			if (parentNode != null)
			{
				parentNode.Nodes.Add(node);
			}
			else
			{
				this.Nodes.Add(node);
			}
            return node;
		}
        #endregion

        #region Operations with nodes

        /// <summary>
        /// Runs on the UI thread after each load. The old children, or the whole root level when
        /// nodeToRefresh is null, are removed first, so a reload replaces the children rather than
        /// appending to them.
        /// </summary>
        private void EndRefreshChildNodes(object resources)
        {
            if (nodeToRefresh != null)
            {
                if (nodeToRefresh.Nodes != null)
                    nodeToRefresh.Nodes.Clear();
            }
            else
                this.Nodes.Clear();
           
                
            
            if (resources != null)
            {
                // The expected list type is chosen by the Tag of nodeToRefresh, matching the case
                // DoInitilizingTree took for that same Tag.
                if (nodeToRefresh == null)
                {
                    RefreshGeneral(resources as List<UltraTreeNode>);
                }
                else if (nodeToRefresh.Tag is MainNode)
                {
                    MainNode main = nodeToRefresh.Tag as MainNode;
                    if (main.Tag == "Network")
                    {
                        RefreshDomains(resources as List<Domain>);
                    }
                    else if (main.Tag == "Local")
                    {
                        RefreshSharedFiles(resources as List<LogicalDisk>);
                    }
                }
                else if (nodeToRefresh.Tag is Domain)
                {
                    RefreshComputers(resources as List<Computer>);
                }
                else if (nodeToRefresh.Tag is Computer)
                {
                    RefreshSharedFolders(resources as List<SharedFolder>);
                }
                else if (nodeToRefresh.Tag is SharedFolder|| nodeToRefresh.Tag is RemoteDirecory||nodeToRefresh.Tag is LogicalDisk)
                {
                    RefreshSharedFiles(resources as List<object>);
				}
            }

            if (nodeToRefresh != null)
            {
                // The node is expanded to show its new children. In walk mode nodeToRefresh is
                // kept as the walk's current node; otherwise it is cleared, so a later InitTree
                // targets the root.
                if (!nodeToRefresh.Expanded)
                {
                    expandAfterRefresh = true;
                    nodeToRefresh.Expanded = true;
                    expandAfterRefresh = false;
                }
                if(!openViaLine)
                nodeToRefresh = null;
            }
            // Released only after the children are in place.
            blockInput = false;
        }

        private void BeginRefreshChildNodes(UltraTreeNode parentNode)
        {
            // A file has no children, so no load starts. Instead any walk ends: its current node
            // is selected and OpenCompleted is raised.
            if (parentNode.Tag is SharedFile)
            {
                if (nodeToRefresh != null)
                {
                    SelectNode(nodeToRefresh);
                }
                openViaLine = false;
                nodeToRefresh = null;
                if (OpenCompleted != null)
                    OpenCompleted(this, new EventArgs());
                return;
            }
            // Input is blocked before the worker starts, and EndRefreshChildNodes releases it.
            blockInput = true;
            nodeToRefresh = parentNode;
            this.BackgroundWorker.RunWorkerAsync(nodeToRefresh == null ? null : nodeToRefresh.Tag);
        }

        private void RefreshGeneral(List<UltraTreeNode> nodes)
        {

            foreach (UltraTreeNode node in nodes)
            {
                if (node is MainNode)
                {
                    // The worker returns ready-made nodes, and new ones are built from them using
                    // their first left image. A MainNode becomes the Tag of its copy, which is
                    // what DoInitilizingTree and EndRefreshChildNodes test for, and its
                    // DisplayName becomes the text.
                    Image nodeImage = (Image)node.LeftImages.GetItem(0);
                    MainNode main = (MainNode)node;
                    AppendNode(null, main.DisplayName, nodeImage, node);
                }
                else
                {
                    Image nodeImage = (Image)node.LeftImages.GetItem(0);
                    AppendNode(null, node.Text, nodeImage, node.Tag);
                }
            }
        }
        private void RefreshDomains(List<Domain> domains)
        {
           

            Image domainImage = GuiResources.Tree("domain");
            foreach (Domain domain in domains)
            {
                AppendNode(nodeToRefresh, domain.Name, domainImage, domain);
            }
        }

        private void RefreshComputers(List<Computer> computers)
        {
            Image computerImage;
            foreach (Computer comp in computers)
            {
                computerImage = GuiResources.Tree("workstation");
                AppendNode(nodeToRefresh, comp.Name, computerImage, comp);
            }
        }

        private void RefreshSharedFolders(List<SharedFolder> sharedFolders)
        {
            foreach (SharedFolder folder in sharedFolders)
            {
                Image folderImage = GuiResources.Tree("folder");
                // Only the last path part of the share name is shown, so \\host\share shows as
                // share.
                AppendNode(nodeToRefresh, Path.GetFileName(folder.Name), folderImage, folder);
            }
        }
        private void RefreshSharedFiles(List<object> sharedFiles)
        {
            foreach (object file in sharedFiles)
            {
                RemoteDirecory remDir = file as RemoteDirecory;
                if (remDir != null)
                {   
                    // Each directory is probed on the UI thread. One that holds a .vmc or .vmx
                    // file directly inside it is re-tagged as a Repository with the same path and
                    // gets the repository icon.
                    bool isRepository = CheckForRepository(remDir.FullPath);
                    Image folderImage;
                    if (isRepository)
                    {
                        folderImage = GuiResources.Tree("repository");
                        
                        remDir = new Repository(remDir.FullPath);
                    }
                    else
                    {
                        folderImage = GuiResources.Tree("folder");
                    }
                    AppendNode(
                        nodeToRefresh,
                        Path.GetFileName(remDir.FullPath),
                        folderImage,
                        remDir);
                    
                }
                else
                {
                    // Entries that are not directories are treated as SharedFile and shown by
                    // their file name.
                    SharedFile sharedFile = file as SharedFile;
                    Image image = GetImageOfVM(sharedFile.Path2File);
                    AppendNode(nodeToRefresh, Path.GetFileName(sharedFile.Path2File), image, sharedFile);
                    
                }               
            }
        }

        private bool CheckForRepository(string path)
        {
            try
            {
                // Only files directly inside the directory are checked, and extensions are
                // compared case-sensitively. A directory that cannot be read counts as no
                // repository; other exceptions pass to the caller.
                string[] files = Directory.GetFiles(path);
                foreach (string file in files)
                {
                    string extension = Path.GetExtension(file);
                    if ((extension == ".vmc") || (extension == ".vmx"))
                        return true;
                }
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            
        }
        private void RefreshSharedFiles(List<LogicalDisk> disks)
        {
            foreach (object item in disks)
            {
                // Entries that are not LogicalDisk are skipped; each disk is shown by its
                // VolumeName.
                LogicalDisk disk = item as LogicalDisk;
                if (disk!=null)                
                    AppendNode(nodeToRefresh, disk.VolumeName, GuiResources.Tree("drive"), disk);
                
            }
        }

        private Image GetImageOfVM(string name)
        {
            Image image;
            string extension = Path.GetExtension(name);
           
               

                // Unlike GetImageForMachine, any extension other than .vmc falls back to the
                // vmware icon, so every file gets an image.
                switch (extension)
                {
                    case ".vmc":
                        image = GuiResources.Tree("virpc");
                        break;
                    case ".vmx":
                        image = GuiResources.Tree("vmware");
                        break;

                    default:
                        image = GuiResources.Tree("vmware");
                        break;
                }
          
            return image;

        }
        #endregion
        private UltraTreeNode SelectedNode
        {
            get
            {
                // The first selected node, or null when nothing is selected.
                return SelectedNodes != null && SelectedNodes.Count > 0 ? SelectedNodes[0] : default(UltraTreeNode);
            }
        }
        #endregion
    }
}
