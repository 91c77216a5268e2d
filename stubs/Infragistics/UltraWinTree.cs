// Stand-in for the Infragistics WinForms controls (a UI library no registry serves), built on plain
// WinForms. This file: Infragistics.Win.UltraWinTree - the tree, its nodes and their events, on a
// WinForms TreeView.

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Infragistics.Shared;

namespace Infragistics.Win.UltraWinTree
{
    /// <summary>
    /// Imitates the Infragistics tree on a WinForms TreeView: UltraTree subclasses TreeView,
    /// UltraTreeNode subclasses TreeNode, and wrapper collections list only UltraTreeNodes. Setting
    /// ActiveNode or Selected, or clicking a node, goes through Activate or the TreeView select
    /// overrides, which raise BeforeActivate, AfterActivate and AfterSelect; the
    /// selectingInternally flag keeps selection changes made by the stub itself from being reported
    /// a second time. A node's look (image, check box and lazy expansion indicator) is recomputed
    /// by UpdateLook from the node's own Override, then the per-level override, and written into
    /// the TreeView's image and state indexes.
    /// </summary>
    public enum ShowExpansionIndicator { Default, CheckOnExpand, Never }

    public enum NodeDoubleClickAction { Default, ToggleExpansion }

    public enum NodeStyle { Default, CheckBox, Standard }

    public enum ScrollBounds { Default, ScrollToLastItem }

    public enum NodePosition { Next, Previous }

    public class NodeEventArgs : EventArgs
    {
        public NodeEventArgs(UltraTreeNode node) => this.TreeNode = node;

        public UltraTreeNode TreeNode { get; private set; }
    }

    public class CancelableNodeEventArgs : CancelEventArgs
    {
        public CancelableNodeEventArgs(UltraTreeNode node) => this.TreeNode = node;

        public UltraTreeNode TreeNode { get; private set; }
    }

    /// <summary>
    /// Carries no data in this stub, unlike Infragistics, whose SelectEventArgs lists the newly
    /// selected nodes in NewSelections.
    /// </summary>
    public class SelectEventArgs : EventArgs { }

    public delegate void BeforeNodeChangedEventHandler(object sender, CancelableNodeEventArgs e);
    public delegate void AfterNodeChangedEventHandler(object sender, NodeEventArgs e);
    public delegate void AfterNodeSelectEventHandler(object sender, SelectEventArgs e);

    /// <summary>
    /// Node settings for one node or one level; unset values fall back to the level, then the
    /// tree.
    /// </summary>
    public class Override
    {
        private ShowExpansionIndicator showExpansionIndicator;
        private NodeStyle nodeStyle;

        internal event EventHandler Changed;

        public ShowExpansionIndicator ShowExpansionIndicator
        {
            get { return this.showExpansionIndicator; }
            set { this.showExpansionIndicator = value; this.OnChanged(); }
        }

        /// <summary>
        /// Stored but never read, and setting it raises no Changed, in this stub; in Infragistics
        /// it decides what a double click on a node does.
        /// </summary>
        public NodeDoubleClickAction NodeDoubleClickAction { get; set; }
        public NodeStyle NodeStyle { get { return this.nodeStyle; } set { this.nodeStyle = value; this.OnChanged(); } }

        private void OnChanged() => this.Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Empty in this stub; in Infragistics a column set holds the columns of a tree shown with
    /// columns.
    /// </summary>
    public class UltraTreeColumnSet { }

    public class UltraTreeColumnSettings
    {
        public UltraTreeColumnSet RootColumnSet { get; set; }
    }

    public class OverridesCollection
    {
        private readonly List<Override> overrides = new List<Override>();

        public void Add(Override value) => this.overrides.Add(value);

        internal Override ForLevel(int level) => level < this.overrides.Count ? this.overrides[level] : null;
    }

    /// <summary>
    /// Tree view with an active node. Activating a node (by click, by Selected or by ActiveNode)
    /// raises BeforeActivate, which may cancel and keep the old node, then AfterActivate and
    /// AfterSelect. Node images, per-node check boxes and lazy expansion indicators are shown
    /// through the TreeView's image lists and a hidden placeholder child.
    /// </summary>
    public class UltraTree : TreeView, ISupportInitialize
    {
        private readonly TreeNodesCollection nodes;
        private readonly Dictionary<Image, int> imageIndexes = new Dictionary<Image, int>();
        private UltraTreeNode activeNode;
        private bool selectingInternally;

        public new event BeforeNodeChangedEventHandler BeforeExpand;
        public event BeforeNodeChangedEventHandler BeforeActivate;
        public event AfterNodeChangedEventHandler AfterActivate;
        public new event AfterNodeChangedEventHandler AfterCheck;
        public new event AfterNodeSelectEventHandler AfterSelect;

        public UltraTree()
        {
            this.nodes = new TreeNodesCollection(this, null, base.Nodes);
            this.SelectedNodes = new SelectedNodesCollection(this);
            this.Appearance = Appearance.Attach(null, null, this.OnAppearanceChanged);

            this.ImageList = new ImageList();
            this.ImageList.ColorDepth = ColorDepth.Depth32Bit;
            this.ImageList.ImageSize = new Size(16, 16);
            // Index 0 is blank, for nodes without an image.
            this.ImageList.Images.Add(new Bitmap(16, 16));
            this.StateImageList = CreateCheckImages();
        }

        /// <summary>
        /// SupportThemes, FlatMode, ScrollBounds and ExpansionIndicatorColor are only stored and
        /// have no effect in this stub, whereas in Infragistics they change how the tree draws and
        /// scrolls.
        /// </summary>
        public bool SupportThemes { get; set; }
        public bool FlatMode { get; set; }
        /// <summary>
        /// Stored but never called while this stub paints, since drawing is left to the WinForms
        /// TreeView; Infragistics passes the tree's elements to the draw filter as it draws them.
        /// </summary>
        public IUIElementDrawFilter DrawFilter { get; set; }
        public ScrollBounds ScrollBounds { get; set; }
        public Color ExpansionIndicatorColor { get; set; }
        public Color NodeConnectorColor { get { return this.LineColor; } set { this.LineColor = value; } }
        public Appearance Appearance { get; }
        public OverridesCollection NodeLevelOverrides { get; } = new OverridesCollection();
        public UltraTreeColumnSettings ColumnSettings { get; } = new UltraTreeColumnSettings();

        /// <summary>
        /// Root nodes. Assigning another collection replaces the roots with its nodes; assigning
        /// this tree's own collection changes nothing.
        /// </summary>
        public new TreeNodesCollection Nodes
        {
            get { return this.nodes; }
            set
            {
                if (value == null || value == this.nodes)
                    return;
                List<UltraTreeNode> newNodes = new List<UltraTreeNode>();
                foreach (UltraTreeNode node in value)
                    newNodes.Add(node);
                this.nodes.Clear();
                foreach (UltraTreeNode node in newNodes)
                {
                    node.Remove();
                    this.nodes.Add(node);
                }
            }
        }

        public SelectedNodesCollection SelectedNodes { get; }
        public UltraTreeNode ActiveNode { get { return this.activeNode; } set { this.Activate(value); } }

        public UltraTreeNode GetNodeFromPoint(Point point) => this.GetNodeAt(point) as UltraTreeNode;

        public UltraTreeNode GetNodeFromPoint(int x, int y) => this.GetNodeAt(x, y) as UltraTreeNode;

        public void BeginInit() { }

        public void EndInit() { }

        /// <summary>Makes the node active and selected, unless BeforeActivate cancels.</summary>
        internal void Activate(UltraTreeNode node)
        {
            if (node == this.activeNode)
            {
                if (node != null && this.SelectedNode != node)
                    this.SelectInternally(node, true);
                return;
            }
            CancelableNodeEventArgs args = new CancelableNodeEventArgs(node);
            this.OnBeforeActivate(args);
            if (args.Cancel)
                return;
            this.activeNode = node;
            this.SelectInternally(node, false);
            this.OnAfterActivate(new NodeEventArgs(node));
            this.OnAfterSelect(new SelectEventArgs());
        }

        /// <summary>Clears the selection (the highlighted node); the active node stays.</summary>
        internal void ClearSelection()
        {
            if (this.SelectedNode == null)
                return;
            this.SelectInternally(null, false);
            this.OnAfterSelect(new SelectEventArgs());
        }

        private void SelectInternally(TreeNode node, bool raiseSelect)
        {
            this.selectingInternally = true;
            try
            {
                this.SelectedNode = node;
            }
            finally
            {
                this.selectingInternally = false;
            }
            if (raiseSelect)
                this.OnAfterSelect(new SelectEventArgs());
        }

        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            UltraTreeNode node = e.Node as UltraTreeNode;
            if (!this.selectingInternally)
            {
                if (node == null)
                {
                    e.Cancel = true;
                }
                else if (node != this.activeNode)
                {
                    CancelableNodeEventArgs args = new CancelableNodeEventArgs(node);
                    this.OnBeforeActivate(args);
                    e.Cancel = args.Cancel;
                }
            }
            base.OnBeforeSelect(e);
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            if (this.selectingInternally)
                return;
            UltraTreeNode node = e.Node as UltraTreeNode;
            if (node != this.activeNode)
            {
                this.activeNode = node;
                this.OnAfterActivate(new NodeEventArgs(node));
            }
            this.OnAfterSelect(new SelectEventArgs());
        }

        /// <summary>
        /// Called before a node leaves the tree: a selected node in the branch is unselected
        /// quietly and an active one stops being active.
        /// </summary>
        internal void OnNodeRemoving(TreeNode node)
        {
            if (IsInBranch(this.SelectedNode, node))
                this.SelectInternally(null, false);
            if (IsInBranch(this.activeNode, node))
                this.activeNode = null;
        }

        private static bool IsInBranch(TreeNode node, TreeNode branch)
        {
            for (TreeNode n = node; n != null; n = n.Parent)
            {
                if (n == branch)
                    return true;
            }
            return false;
        }

        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            UltraTreeNode node = e.Node as UltraTreeNode;
            if (node != null)
            {
                node.ExpandedOnce = true;
                CancelableNodeEventArgs args = new CancelableNodeEventArgs(node);
                this.BeforeExpand?.Invoke(this, args);
                node.UpdatePlaceholder();
                // A node whose children are still loading (or that has none) stays collapsed.
                e.Cancel = args.Cancel || node.Nodes.Count == 0;
            }
            base.OnBeforeExpand(e);
        }

        /// <summary>Raises AfterCheck; called when a node's CheckedState changes.</summary>
        protected virtual void OnAfterCheck(NodeEventArgs e) => this.AfterCheck?.Invoke(this, e);

        internal void RaiseAfterCheck(UltraTreeNode node) => this.OnAfterCheck(new NodeEventArgs(node));

        protected override void OnMouseDown(MouseEventArgs e)
        {
            UltraTreeNode node = this.GetNodeFromPoint(e.Location);
            if (e.Button == MouseButtons.Left && node != null && node.ShowsCheckBox)
            {
                TreeViewHitTestLocations location = this.HitTest(e.Location).Location;
                // Some TreeView versions report the state image as part of the image.
                if (location == TreeViewHitTestLocations.StateImage ||
                    (location == TreeViewHitTestLocations.Image && e.X < node.Bounds.Left - this.ImageList.ImageSize.Width - 2))
                {
                    node.CheckedState = node.CheckedState == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked;
                }
            }
            base.OnMouseDown(e);
        }

        internal void BeginEditNode(UltraTreeNode node)
        {
            if (node.TreeView != this)
                return;
            this.LabelEdit = true;
            node.BaseBeginEdit();
        }

        protected override void OnAfterLabelEdit(NodeLabelEditEventArgs e)
        {
            base.OnAfterLabelEdit(e);
            this.LabelEdit = false;
            UltraTreeNode node = e.Node as UltraTreeNode;
            string label = e.Label;
            // The node's Text setter shows the new text and raises SubObjectPropChanged.
            e.CancelEdit = true;
            if (node == null || label == null)
                return;
            // The new text is set once the edit has fully ended, so handlers may edit again.
            MethodInvoker apply = delegate { node.Text = label; };
            if (this.IsHandleCreated)
                this.BeginInvoke(apply);
            else
                apply();
        }

        internal int GetImageIndex(Image image)
        {
            if (image == null)
                return 0;
            int index;
            if (!this.imageIndexes.TryGetValue(image, out index))
            {
                index = this.ImageList.Images.Count;
                this.ImageList.Images.Add(image);
                this.imageIndexes[image] = index;
            }
            return index;
        }

        private static ImageList CreateCheckImages()
        {
            ImageList list = new ImageList();
            list.ColorDepth = ColorDepth.Depth32Bit;
            list.ImageSize = new Size(16, 16);
            CheckBoxState[] states = { CheckBoxState.UncheckedNormal, CheckBoxState.CheckedNormal, CheckBoxState.MixedNormal };
            foreach (CheckBoxState state in states)
            {
                Bitmap bitmap = new Bitmap(16, 16);
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    Rectangle box = new Rectangle(1, 2, 13, 13);
                    g.FillRectangle(Brushes.White, box);
                    g.DrawRectangle(Pens.DimGray, box.X, box.Y, box.Width - 1, box.Height - 1);
                    if (state == CheckBoxState.CheckedNormal)
                    {
                        using (Pen pen = new Pen(Color.Black, 2))
                            g.DrawLines(pen, new Point[] { new Point(4, 8), new Point(6, 11), new Point(11, 5) });
                    }
                    else if (state == CheckBoxState.MixedNormal)
                    {
                        g.FillRectangle(Brushes.DimGray, 5, 6, 5, 5);
                    }
                }
                list.Images.Add(bitmap);
            }
            return list;
        }

        private void OnAppearanceChanged(object sender, EventArgs e)
        {
            Appearance.ApplyBackColor(this, this.Appearance.BackColor);
            Appearance.ApplyForeColor(this, this.Appearance.ForeColor);
        }

        protected virtual void OnBeforeActivate(CancelableNodeEventArgs e) => this.BeforeActivate?.Invoke(this, e);

        protected virtual void OnAfterActivate(NodeEventArgs e) => this.AfterActivate?.Invoke(this, e);

        protected virtual void OnAfterSelect(SelectEventArgs e) => this.AfterSelect?.Invoke(this, e);
    }

    /// <summary>
    /// A tree node with left images, a stored check state, its own settings and a change event
    /// raised when its text changes.
    /// </summary>
    public class UltraTreeNode : TreeNode
    {
        private TreeNodesCollection nodes;
        private Override nodeOverride;
        private NodeImagesCollection leftImages;
        private CheckState checkedState;
        private TreeNode placeholder;

        public event SubObjectPropChangeEventHandler SubObjectPropChanged;

        public UltraTreeNode()
        {
        }

        public new string Text
        {
            get { return base.Text; }
            set
            {
                if (base.Text == value)
                    return;
                base.Text = value;
                this.SubObjectPropChanged?.Invoke(new PropChangeInfo(this));
            }
        }

        public new TreeNodesCollection Nodes
        {
            get
            {
                if (this.nodes == null)
                    this.nodes = new TreeNodesCollection(null, this, base.Nodes);
                return this.nodes;
            }
        }

        public new UltraTreeNode Parent { get { return base.Parent as UltraTreeNode; } }
        public bool HasNodes { get { return this.Nodes.Count > 0; } }

        public bool Selected
        {
            get { return this.TreeView != null && this.TreeView.SelectedNode == this; }
            set
            {
                UltraTree tree = this.Tree;
                if (tree == null)
                    return;
                if (value)
                    tree.Activate(this);
                else if (this.Selected)
                    tree.ClearSelection();
            }
        }

        public bool Expanded
        {
            get { return this.IsExpanded; }
            set
            {
                if (value)
                    this.Expand();
                else
                    this.Collapse();
            }
        }

        /// <summary>
        /// The check state; changing it raises the tree's AfterCheck. A check box is shown when
        /// the node's style is CheckBox.
        /// </summary>
        public CheckState CheckedState
        {
            get { return this.checkedState; }
            set
            {
                if (value == this.checkedState)
                    return;
                this.checkedState = value;
                this.UpdateLook();
                UltraTree tree = this.Tree;
                if (tree != null)
                    tree.RaiseAfterCheck(this);
            }
        }

        public NodeImagesCollection LeftImages
        {
            get
            {
                if (this.leftImages == null)
                    this.leftImages = new NodeImagesCollection(this);
                return this.leftImages;
            }
        }

        public Override Override
        {
            get
            {
                if (this.nodeOverride == null)
                {
                    this.nodeOverride = new Override();
                    this.nodeOverride.Changed += delegate { this.UpdateLook(); };
                }
                return this.nodeOverride;
            }
        }

        internal UltraTree Tree { get { return this.TreeView as UltraTree; } }
        internal bool ExpandedOnce { get; set; }

        internal bool ShowsCheckBox
        {
            get
            {
                NodeStyle style = this.nodeOverride != null ? this.nodeOverride.NodeStyle : NodeStyle.Default;
                Override level = this.LevelOverride;
                if (style == NodeStyle.Default && level != null)
                    style = level.NodeStyle;
                return style == NodeStyle.CheckBox;
            }
        }

        private Override LevelOverride
        {
            get
            {
                UltraTree tree = this.Tree;
                if (tree == null)
                    return null;
                int level = 0;
                for (UltraTreeNode parent = this.Parent; parent != null; parent = parent.Parent)
                    level++;
                return tree.NodeLevelOverrides.ForLevel(level);
            }
        }

        public new void BeginEdit()
        {
            UltraTree tree = this.Tree;
            if (tree != null)
                tree.BeginEditNode(this);
        }

        internal void BaseBeginEdit() => base.BeginEdit();

        /// <summary>Ends the edit; the tree edits a label again only when asked (BeginEdit).</summary>
        public new void EndEdit(bool cancel)
        {
            base.EndEdit(cancel);
            if (this.Tree != null)
                this.Tree.LabelEdit = false;
        }

        public new void Remove()
        {
            UltraTree tree = this.Tree;
            UltraTreeNode parent = this.Parent;
            if (tree != null)
                tree.OnNodeRemoving(this);
            base.Remove();
            if (parent != null)
                parent.UpdatePlaceholder();
        }

        public UltraTreeNode GetSibling(NodePosition position)
        {
            return (position == NodePosition.Next ? this.NextNode : this.PrevNode) as UltraTreeNode;
        }

        /// <summary>Applies image, check box and expansion indicator to this node and its children.</summary>
        internal void UpdateLook()
        {
            UltraTree tree = this.Tree;
            if (tree != null)
            {
                Image image = this.leftImages != null ? this.leftImages.First : null;
                this.ImageIndex = this.SelectedImageIndex = tree.GetImageIndex(image);
                this.StateImageIndex = !this.ShowsCheckBox ? -1 :
                    this.checkedState == CheckState.Checked ? 1 : this.checkedState == CheckState.Indeterminate ? 2 : 0;
            }
            this.UpdatePlaceholder();
            foreach (UltraTreeNode child in this.Nodes)
                child.UpdateLook();
        }

        /// <summary>
        /// A node set to CheckOnExpand shows an expansion indicator before it has children, by
        /// holding a hidden placeholder child until it is first expanded.
        /// </summary>
        internal void UpdatePlaceholder()
        {
            ShowExpansionIndicator indicator = this.nodeOverride != null ? this.nodeOverride.ShowExpansionIndicator : ShowExpansionIndicator.Default;
            Override level = this.LevelOverride;
            if (indicator == ShowExpansionIndicator.Default && level != null)
                indicator = level.ShowExpansionIndicator;
            bool needed = indicator == ShowExpansionIndicator.CheckOnExpand && !this.ExpandedOnce && this.Nodes.Count == 0;
            if (needed && this.placeholder == null)
            {
                this.placeholder = new TreeNode();
                base.Nodes.Add(this.placeholder);
            }
            else if (!needed && this.placeholder != null)
            {
                base.Nodes.Remove(this.placeholder);
                this.placeholder = null;
            }
        }
    }

    /// <summary>
    /// Child nodes of a node or the tree's root nodes. Only UltraTreeNodes are listed; the
    /// placeholder that shows an expansion indicator is not.
    /// </summary>
    public class TreeNodesCollection : IEnumerable
    {
        private readonly UltraTree tree;
        private readonly UltraTreeNode owner;
        private readonly TreeNodeCollection inner;

        internal TreeNodesCollection(UltraTree tree, UltraTreeNode owner, TreeNodeCollection inner)
        {
            this.tree = tree;
            this.owner = owner;
            this.inner = inner;
        }

        public int Count { get { return this.List().Count; } }
        public UltraTreeNode this[int index] { get { return this.List()[index]; } }

        public UltraTreeNode Add(UltraTreeNode node)
        {
            this.inner.Add(node);
            if (this.owner != null)
                this.owner.UpdatePlaceholder();
            node.UpdateLook();
            return node;
        }

        public void Clear()
        {
            UltraTree currentTree = this.tree ?? (this.owner != null ? this.owner.Tree : null);
            foreach (UltraTreeNode node in this.List())
            {
                if (currentTree != null)
                    currentTree.OnNodeRemoving(node);
                this.inner.Remove(node);
            }
            if (this.owner != null)
                this.owner.UpdatePlaceholder();
        }

        /// <summary>Enumerates a snapshot, so nodes may be added or removed meanwhile.</summary>
        public IEnumerator GetEnumerator() => this.List().GetEnumerator();

        private List<UltraTreeNode> List()
        {
            List<UltraTreeNode> list = new List<UltraTreeNode>(this.inner.Count);
            foreach (TreeNode node in this.inner)
            {
                UltraTreeNode ultraNode = node as UltraTreeNode;
                if (ultraNode != null)
                    list.Add(ultraNode);
            }
            return list;
        }
    }

    /// <summary>The selected nodes (at most one here: the highlighted node).</summary>
    public class SelectedNodesCollection : IEnumerable
    {
        private readonly UltraTree tree;

        internal SelectedNodesCollection(UltraTree tree) => this.tree = tree;

        public int Count { get { return this.tree.SelectedNode is UltraTreeNode ? 1 : 0; } }

        public UltraTreeNode this[int index]
        {
            get
            {
                if (index != 0 || this.Count == 0)
                    throw new ArgumentOutOfRangeException("index");
                return (UltraTreeNode)this.tree.SelectedNode;
            }
        }

        public void Clear() => this.tree.ClearSelection();

        /// <summary>Enumerates a snapshot, so the selected nodes may be removed meanwhile.</summary>
        public IEnumerator GetEnumerator()
        {
            UltraTreeNode[] snapshot = new UltraTreeNode[this.Count];
            if (snapshot.Length > 0)
                snapshot[0] = this[0];
            return snapshot.GetEnumerator();
        }
    }

    /// <summary>Images shown left of a node's text; the first one is the node's image.</summary>
    public class NodeImagesCollection
    {
        private readonly UltraTreeNode node;
        private readonly List<object> images = new List<object>();

        internal NodeImagesCollection(UltraTreeNode node) => this.node = node;

        public object this[int index]
        {
            get { return this.images[index]; }
            set { this.images[index] = value; this.node.UpdateLook(); }
        }

        public int Add(object image)
        {
            this.images.Add(image);
            this.node.UpdateLook();
            return this.images.Count - 1;
        }

        public object GetItem(int index) => this.images[index];

        internal Image First { get { return this.images.Count > 0 ? this.images[0] as Image : null; } }
    }
}
