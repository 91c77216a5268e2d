/*
 * A tool window for browsing network resources in a tree or typing a location, which reports a
 * chosen path to subscribers through MachineAdded. Selecting a node mirrors its path into the text
 * box and, for shared files, remote directories and shared folders, stores it in selectedItem for
 * the add button, Enter key and double-click to forward. A typed location goes through
 * SearchNetworkPath, which disables the text box until the tree raises OpenCompleted. Handlers are
 * wired in InitEventHandlers and initial button states set in TuneForm, both overrides called by
 * the base form.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Dravelin.Shared;
using Dravelin.Shared.Forms;
using Dravelin.Shared.Utils;
using Dravelin.Galactica.Client.Objects;
using Dravelin.Galactica.Server.Common.Exceptions;
using Dravelin.Galactica.Server.Tools.Protocol;

namespace Dravelin.Galactica.Client.Gui
{
    public class NetBrowseForm : Dravelin.Shared.Forms.InvForm
    {
	    #region Designer
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Only the designer container is disposed here; everything else is left to the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose( );
            }

            base.Dispose( disposing );
        }

        /// <summary>
        /// Lays out the text box and two buttons in a panel docked to the top, 31 pixels high, with
        /// the tree starting at y 31 and anchored on all sides so it fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            Infragistics.Win.Appearance appearanceAddMachineButton = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearanceOpenLocationButton = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinTree.UltraTreeColumnSet ultraTreeColumnSet1 = new Infragistics.Win.UltraWinTree.UltraTreeColumnSet();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NetBrowseForm));
            this.textBoxOpen = new Dravelin.Shared.Forms.InvTextBox();
            this.addMachineButton = new Dravelin.Shared.Forms.InvButton();
            this.panelProfileButtons = new Dravelin.Shared.Forms.InvPanel();
            this.openLocationButton = new Dravelin.Shared.Forms.InvButton();
            this.browserTree = new Components.BrowserTree();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxOpen)).BeginInit();
            this.panelProfileButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.browserTree)).BeginInit();
            this.SuspendLayout();
            // 
            // textBoxOpen
            // 
            this.textBoxOpen.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxOpen.AutoSize = false;
            this.textBoxOpen.Location = new System.Drawing.Point(3, 3);
            this.textBoxOpen.MaxLength = 126;
            this.textBoxOpen.Name = "textBoxOpen";
            this.textBoxOpen.Size = new System.Drawing.Size(161, 24);
            this.textBoxOpen.TabIndex = 6;
            // 
            // addMachineButton
            // 
            this.addMachineButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            appearanceAddMachineButton.BorderColor = System.Drawing.Color.Transparent;
            appearanceAddMachineButton.BorderColor3DBase = System.Drawing.Color.Transparent;
            appearanceAddMachineButton.Image = global::Dravelin.Galactica.Client.Properties.Resources.AddProfile;
            appearanceAddMachineButton.ImageHAlign = Infragistics.Win.HAlign.Center;
            appearanceAddMachineButton.ImageVAlign = Infragistics.Win.VAlign.Middle;
            this.addMachineButton.Appearance = appearanceAddMachineButton;
            this.addMachineButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.FlatBorderless;
            this.addMachineButton.ImageSize = new System.Drawing.Size(12, 12);
            this.addMachineButton.Location = new System.Drawing.Point(216, 2);
            this.addMachineButton.Margin = new System.Windows.Forms.Padding(0);
            this.addMachineButton.Name = "addMachineButton";
            this.addMachineButton.ShowFocusRect = false;
            this.addMachineButton.ShowOutline = false;
            this.addMachineButton.Size = new System.Drawing.Size(26, 26);
            this.addMachineButton.TabIndex = 5;
            // 
            // panelProfileButtons
            // 
            this.panelProfileButtons.Controls.Add(this.openLocationButton);
            this.panelProfileButtons.Controls.Add(this.addMachineButton);
            this.panelProfileButtons.Controls.Add(this.textBoxOpen);
            this.panelProfileButtons.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelProfileButtons.Location = new System.Drawing.Point(0, 0);
            this.panelProfileButtons.Name = "panelProfileButtons";
            this.panelProfileButtons.Size = new System.Drawing.Size(244, 31);
            this.panelProfileButtons.TabIndex = 13;
            // 
            // openLocationButton
            // 
            this.openLocationButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            appearanceOpenLocationButton.BorderColor = System.Drawing.Color.Transparent;
            appearanceOpenLocationButton.BorderColor3DBase = System.Drawing.Color.Transparent;
            appearanceOpenLocationButton.Image = global::Dravelin.Galactica.Client.Properties.Resources.toolbutton_browse;
            appearanceOpenLocationButton.ImageHAlign = Infragistics.Win.HAlign.Center;
            appearanceOpenLocationButton.ImageVAlign = Infragistics.Win.VAlign.Middle;
            this.openLocationButton.Appearance = appearanceOpenLocationButton;
            this.openLocationButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.FlatBorderless;
            this.openLocationButton.Enabled = false;
            this.openLocationButton.ImageSize = new System.Drawing.Size(12, 12);
            this.openLocationButton.Location = new System.Drawing.Point(167, 2);
            this.openLocationButton.Margin = new System.Windows.Forms.Padding(0);
            this.openLocationButton.Name = "openLocationButton";
            this.openLocationButton.ShowFocusRect = false;
            this.openLocationButton.ShowOutline = false;
            this.openLocationButton.Size = new System.Drawing.Size(26, 26);
            this.openLocationButton.TabIndex = 7;
            // 
            // browserTree
            // 
            this.browserTree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.browserTree.ColumnSettings.RootColumnSet = ultraTreeColumnSet1;
            this.browserTree.Location = new System.Drawing.Point(0, 31);
            this.browserTree.Name = "browserTree";
            this.browserTree.Size = new System.Drawing.Size(244, 471);
            this.browserTree.TabIndex = 3;
            // 
            // NetBrowseForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(244, 503);
            this.Controls.Add(this.browserTree);
            this.Controls.Add(this.panelProfileButtons);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(150, 250);
            this.Name = "NetBrowseForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "NetBrowseForm";
            ((System.ComponentModel.ISupportInitialize)(this.textBoxOpen)).EndInit();
            this.panelProfileButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.browserTree)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion 

        #region AddMachineEvent
        /// <summary>
        /// Subscribers receive the path string taken from the selected node, not the node itself.
        /// </summary>
        public delegate void AddMachineEventHandler(object sender, string path);
        public event AddMachineEventHandler MachineAdded;
        #endregion

        #region Components
        private Components.BrowserTree browserTree;
        private InvTextBox textBoxOpen;
        private InvButton addMachineButton;
        private InvPanel panelProfileButtons;
        private InvButton openLocationButton;
        #endregion

        #region members
        /// <summary>
        /// Last path taken from a shared file, remote directory or shared folder node; null until
        /// such a node is selected, and left unchanged when a node of another type is selected.
        /// </summary>
        private string selectedItem;
        #endregion

        public NetBrowseForm()
        {
            InitializeComponent();
        }

        protected override void InitEventHandlers()
        {
            browserTree.AfterSelect += new Infragistics.Win.UltraWinTree.AfterNodeSelectEventHandler(OnNodeSeleced);
            browserTree.DoubleClick += new EventHandler(OnTreeDoubleClick);
            openLocationButton.Click += new EventHandler(OnOpenLocation);
            addMachineButton.Click += new EventHandler(OnAddMachine);
            textBoxOpen.TextChanged += new EventHandler(OnTextOpenChanged);
            textBoxOpen.KeyDown += new KeyEventHandler(OnTextOpenKeyDown);
            browserTree.OpenCompleted += new EventHandler(OnOpenCompleted);
            browserTree.KeyDown += new KeyEventHandler(OnTreeKeyDown);
        }

        public override void Translate()
        {
            Text = Translator.GetString(GetType(), "Title");
            ToolTipManager.SetToolTip(openLocationButton, new InvToolTipInfo(Translator.GetString("ToolTip_OpenLocation")));
            ToolTipManager.SetToolTip(addMachineButton, new InvToolTipInfo(Translator.GetString("ToolTip_AddSelectedItemToProject")));
            ToolTipManager.SetToolTip(textBoxOpen, new InvToolTipInfo(Translator.GetString("ToolTip_SpecifyLocation")));
        }

        /// <summary>
        /// The add button starts disabled until an addable node is selected, and UpdateFindButton
        /// syncs the open button with the initially empty text box.
        /// </summary>
        protected override void TuneForm()
        {
            browserTree.InitTree(MainForm.Instance().DesktopEdition);
            addMachineButton.Enabled = false;
            UpdateFindButton();
        }

        /// <summary>
        /// Undoes the text box disabling done in SearchNetworkPath; the open button is only
        /// re-enabled by a later text change through UpdateFindButton.
        /// </summary>
        private void OnOpenCompleted(object sender, EventArgs e)
        {
            textBoxOpen.Enabled = true;
        }

        private void OnTreeKeyDown(object sender, KeyEventArgs e)
        {
            // Enter on a non-file node toggles its expansion; on a shared file node, or with no
            // active node, it forwards selectedItem instead.
            if (e.KeyCode == Keys.Return)
            {
                Infragistics.Win.UltraWinTree.UltraTreeNode activeNode = browserTree.ActiveNode;
                if (activeNode != null && !(activeNode.Tag is Galactica.Client.Objects.Net.SharedFile))
                {
                    activeNode.Expanded = !activeNode.Expanded;
                }
                else if (selectedItem != null)
                {
                    MachineAdded(this, selectedItem);
                }
            }
        }

        private void OnTextOpenKeyDown(object sender, KeyEventArgs e)
        {
            // An empty box is ignored, so Enter never searches for an empty path.
            if (e.KeyCode == Keys.Return && textBoxOpen.Text.Length > 0)
            {
                SearchNetworkPath(textBoxOpen.Text);
            }
        }

        private void OnTreeDoubleClick(object sender, EventArgs e)
        {
            base.OnDoubleClick(e);
            if (browserTree.ActiveNode == null) return;
            // Only shared file nodes are forwarded on double-click; other nodes do nothing here.
            if (browserTree.ActiveNode.Tag is Galactica.Client.Objects.Net.SharedFile)
            {
                Galactica.Client.Objects.Net.SharedFile sf = browserTree.ActiveNode.Tag as Galactica.Client.Objects.Net.SharedFile;
                selectedItem = sf.Path2File;
                if (MachineAdded != null)
                {
                    MachineAdded(this, selectedItem);
                }
            }
        }

        private void OnTextOpenChanged(object sender, System.EventArgs e)
        {
            UpdateFindButton();
        }

        /// <summary>
        /// Update Buttons enabled
        /// </summary>
        private void UpdateFindButton()
        {
            // For example, clearing the box to "" disables the button, and typing one character
            // enables it again.
            openLocationButton.Enabled = !string.IsNullOrEmpty(textBoxOpen.Text);
        }

        private void OnNodeSeleced(object sender, Infragistics.Win.UltraWinTree.SelectEventArgs e)
        {
            // Each addable type supplies its path from a different member: the file path, the
            // directory's full path, or the share's remote name.
            if (browserTree.ActiveNode.Tag is Galactica.Client.Objects.Net.SharedFile)
            {
                Galactica.Client.Objects.Net.SharedFile sf = browserTree.ActiveNode.Tag as Galactica.Client.Objects.Net.SharedFile;
                this.selectedItem = sf.Path2File;
                addMachineButton.Enabled = true;
            }
            else if (browserTree.ActiveNode.Tag is Galactica.Client.Objects.Net.RemoteDirecory)
            {
                Galactica.Client.Objects.Net.RemoteDirecory sf = browserTree.ActiveNode.Tag as Galactica.Client.Objects.Net.RemoteDirecory;
                selectedItem = sf.FullPath;
                addMachineButton.Enabled = true;
            }
            else if (browserTree.ActiveNode.Tag is Galactica.Client.Objects.Net.SharedFolder)
            {
                Galactica.Client.Objects.Net.SharedFolder sf = browserTree.ActiveNode.Tag as Galactica.Client.Objects.Net.SharedFolder;
                this.selectedItem = sf.NetResource.RemoteName;
                addMachineButton.Enabled = true;
            }
            else addMachineButton.Enabled = false;

            // The text box is updated for every node type that has a path, including non-addable
            // domains and computers.
            DisplaySelectedPath(browserTree.ActiveNode.Tag);
        }

        private void DisplaySelectedPath(object tag)
        {
            // The checks run from broadest to narrowest resource; a tag matching none of the five
            // types leaves the text box unchanged.
            Galactica.Client.Objects.Net.Domain domain = tag as Galactica.Client.Objects.Net.Domain;
            if (domain != null)
            {
                textBoxOpen.Text = domain.NetResource.RemoteName;
                return;
            }

            Galactica.Client.Objects.Net.Computer comp = tag as Galactica.Client.Objects.Net.Computer;
            if (comp != null)
            {
                textBoxOpen.Text = comp.NetResource.RemoteName;
                return;
            }

            Galactica.Client.Objects.Net.SharedFolder remFolder = tag as Galactica.Client.Objects.Net.SharedFolder;
            if (remFolder != null)
            {
                textBoxOpen.Text = remFolder.NetResource.RemoteName;
                return;
            }

            Galactica.Client.Objects.Net.SharedFile sf = tag as Galactica.Client.Objects.Net.SharedFile;
            if (sf != null)
            {
                textBoxOpen.Text = sf.Path2File;
                return;
            }

            Galactica.Client.Objects.Net.RemoteDirecory remDir = tag as Galactica.Client.Objects.Net.RemoteDirecory;
            if (remDir != null)
            {
                textBoxOpen.Text = remDir.FullPath;
                return;
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Handles Enter at form level: with the tree focused it forwards selectedItem, with
            // the text box focused and non-empty it starts a search.
            if (e.KeyCode == Keys.Return)
            {
                if (browserTree.Focused && selectedItem != null)
                {
                    MachineAdded(this, selectedItem);
                    return;
                }
                else if (textBoxOpen.Focused && textBoxOpen.Text.Length > 0)
                {
                    SearchNetworkPath(textBoxOpen.Text);
                }
            }
        }

        private void OnAddMachine(object sender, EventArgs e)
        {
           // Raised with whatever selectedItem holds; the button is only enabled after an addable
           // node was selected.
           MachineAdded(this, selectedItem);
        }

        private void OnOpenLocation(object sender, EventArgs e)
        {
            SearchNetworkPath(textBoxOpen.Text);
        }

        private void SearchNetworkPath(string path)
        {
            // When IsFreeware returns nonzero, paths that begin with two backslashes, such as
            // \\server\share, are rejected with a desktop edition error before any lookup.
            if (ObbenoProtocol.IsFreeware() != 0 && path.IndexOf("\\\\") == 0) // base path notation
            {
                MainForm.Instance().HandleStandardException(
                    new GalacticaDesktopEditionException(DesktopEditionErrorCode.NoRemoteOptimization)
                );
                return;
            }

            // Input is locked while the location is resolved so a second search can't start
            // meanwhile.
            textBoxOpen.Enabled = false;
            openLocationButton.Enabled = false;

            // On failure only the text box is re-enabled; the open button stays disabled until the
            // text changes.
            if (!Helpers.DNSHelper.Instance().TryOpen(path))
            {
                textBoxOpen.Enabled = true;
                InvMessageBox.ShowInfo(
                    this,
                    Translator.GetString(this, "PathNotFound"),
                    MainForm.Instance().StandardDialogTitle
                );
                return;
            }

            // Invoke runs OpenNodeViaDNS on the form's UI thread, and the tree's OpenCompleted
            // event later re-enables the text box.
            Invoke(new MethodInvoker(this.browserTree.OpenNodeViaDNS));
        }

        /// <summary>
        /// Exposes the same path MachineAdded sends; null if no addable node has been selected yet.
        /// </summary>
        internal string SelectedItem
        {
            get { return (this.selectedItem); }
        }
    }
}
