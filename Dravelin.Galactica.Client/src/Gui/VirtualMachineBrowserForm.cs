/*
 * Lets the user pick projects, virtual machines and repositories from a tree and hand them to
 * whoever listens. Selections leave the form as MachineAdded, ProjectAdded or RepositoryAdded
 * events, fired by the add button or a double-click on a leaf node. They can also be dragged out
 * as a copy operation carrying the same argument structs. LoadMachines must fill the tree first.
 * Machines and repositories are identified by pairing their own id with the id of the Project
 * tagged on their parent node.
 */
using System;
using System.Windows.Forms;
using Dravelin.Galactica.Server;
using Dravelin.Galactica.Server.Common;
using Dravelin.Galactica.Client.Objects.TaskManagement;
using Dravelin.Galactica.Client.Objects.Net;
using Infragistics.Win.UltraWinTree;
using Dravelin.Shared.Forms;
using System.Drawing;
using Dravelin.Galactica.Client.Helpers;
using Dravelin.Shared.Utils;

namespace Dravelin.Galactica.Client.Gui
{
	public class VirtualMachineBrowserForm : InvForm
	{
		/// <summary>
		/// Payload for a machine pick. The id combines project and machine ids, and the system type
		/// is derived from the machine's path.
		/// </summary>
		internal struct AddMachineEventArgs
		{
			public VirtualMachineId Id;

			public string ProjectName;
			public string MachineName;
			
			public SystemType Type;

			public AddMachineEventArgs(VirtualMachineId id, string projectName, string machineName, SystemType type)
			{
				this.Id = id;
                this.ProjectName = projectName;
				this.MachineName = machineName;
				this.Type = type;
			}
		}

		/// <summary>
		/// Payload for a repository pick, naming it by its full path rather than a short name.
		/// </summary>
		internal struct AddRepositoryEventArgs
		{
			public RepositoryId Id;

			public string ProjectName;
			public string RepositoryName;

			public AddRepositoryEventArgs(RepositoryId id, string projectName, string repositoryName)
			{
				this.Id = id;
                this.ProjectName = projectName;
				this.RepositoryName = repositoryName;
			}
		}

		internal delegate void AddMachineEventHandler(object sender, AddMachineEventArgs e);
		internal delegate void AddProjectEventHandler(object sender, Project project);
		internal delegate void AddRepositoryEventHandler(object sender, AddRepositoryEventArgs e);

		internal event AddMachineEventHandler MachineAdded;
		internal event AddProjectEventHandler ProjectAdded;
		internal event AddRepositoryEventHandler RepositoryAdded;

		#region Windows.Forms designer support code

		private System.ComponentModel.IContainer components;
		private Dravelin.Galactica.Client.Gui.Components.ProfilesTreeView machineTreeView;
		private Dravelin.Shared.Forms.InvPanel panelProfileButtons;
		private Dravelin.Shared.Forms.InvButton addMachineButton;

		private void InitializeComponent()
		{
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinTree.UltraTreeColumnSet ultraTreeColumnSet1 = new Infragistics.Win.UltraWinTree.UltraTreeColumnSet();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VirtualMachineBrowserForm));
			this.panelProfileButtons = new Dravelin.Shared.Forms.InvPanel();
			this.addMachineButton = new Dravelin.Shared.Forms.InvButton();
			this.machineTreeView = new Dravelin.Galactica.Client.Gui.Components.ProfilesTreeView();
			this.panelProfileButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.machineTreeView)).BeginInit();
			this.SuspendLayout();
			// 
			// panelProfileButtons
			// 
			this.panelProfileButtons.Controls.Add(this.addMachineButton);
			this.panelProfileButtons.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelProfileButtons.Location = new System.Drawing.Point(0, 0);
			this.panelProfileButtons.Name = "panelProfileButtons";
			this.panelProfileButtons.Size = new System.Drawing.Size(268, 30);
			this.panelProfileButtons.TabIndex = 12;
			// 
			// addMachineButton
			// 
			appearance1.BorderColor = System.Drawing.Color.Transparent;
			appearance1.BorderColor3DBase = System.Drawing.Color.Transparent;
			appearance1.Image = Dravelin.Galactica.Client.Properties.Resources.AddProfile;
			appearance1.ImageHAlign = Infragistics.Win.HAlign.Center;
			appearance1.ImageVAlign = Infragistics.Win.VAlign.Middle;
			this.addMachineButton.Appearance = appearance1;
			this.addMachineButton.ButtonStyle = (Infragistics.Win.UIElementButtonStyle)12;
			this.addMachineButton.ImageSize = new System.Drawing.Size(12, 12);
			this.addMachineButton.Location = new System.Drawing.Point(0, 3);
			this.addMachineButton.Margin = new System.Windows.Forms.Padding(0);
			this.addMachineButton.Name = "addMachineButton";
			this.addMachineButton.ShowFocusRect = false;
			this.addMachineButton.ShowOutline = false;
			this.addMachineButton.Size = new System.Drawing.Size(26, 26);
			this.addMachineButton.TabIndex = 5;
			// 
			// machineTreeView
			// 
			this.machineTreeView.ColumnSettings.RootColumnSet = ultraTreeColumnSet1;
			this.machineTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.machineTreeView.Location = new System.Drawing.Point(0, 30);
			this.machineTreeView.Name = "machineTreeView";
			this.machineTreeView.Size = new System.Drawing.Size(268, 385);
			this.machineTreeView.TabIndex = 0;
			// 
			// VirtualMachineBrowserForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(268, 415);
			this.Controls.Add(this.machineTreeView);
			this.Controls.Add(this.panelProfileButtons);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "VirtualMachineBrowserForm";
			this.Text = "VirtualMachineBrowserForm";
			this.panelProfileButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.machineTreeView)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion
		#region Cunstructor/Destructor

		public VirtualMachineBrowserForm() 
			: base()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion
		#region IContent Membars

		public override void Translate ()
		{
            this.Text = Dravelin.Shared.Utils.Translator.GetString(this.GetType(), "Title");
			ToolTipManager.SetToolTip(this.addMachineButton, new InvToolTipInfo(Dravelin.Shared.Utils.Translator.GetString("ToolTip_AddSelectedItemToJob")));
		}
		#endregion
		/// <summary>
		/// Connects the add button and the tree's mouse handlers. Without these connections, none
		/// of the picking paths fire.
		/// </summary>
		protected override void InitEventHandlers()
		{
			this.addMachineButton.Click += new System.EventHandler(this.OnAddMachine);
			this.machineTreeView.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnMachineTreeViewMouseMove);
			this.machineTreeView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.OnMachineTreeViewMouseDoubleClicked);
		}

		/// <summary>
		/// A tree manager is built over the current nodes, and the collection it loads replaces the
		/// tree's nodes.
		/// </summary>
		public void LoadMachines()
		{
			ProfilesTreeManager manager = new ProfilesTreeManager(machineTreeView.Nodes);
			machineTreeView.Nodes = manager.Load();
		}

		/// <summary>
		/// Checks the node's tag as a machine, then a project, then a repository, and raises only
		/// the first matching event. A null node or any other tag raises nothing.
		/// </summary>
		private void AddDataFrom(UltraTreeNode node)
		{
			if(node != null)
			{
				VirtualMachine vm = node.Tag as VirtualMachine;
				if(vm != null)
				{
					// Machines and repositories take their project from the parent node, which is
					// expected to be tagged with a Project.
					Project project = node.Parent.Tag as Project;
					MachineAdded(this , new AddMachineEventArgs(new VirtualMachineId(project.Id, vm.ID), project.Name, vm.Name, ProfilesTreeManager.GetSystemType(vm.Path) ));
                    return;
				}

				Project p = node.Tag as Project;
				if(p != null)
				{
					ProjectAdded(this, p);
                    return;
				}

                Repository rp = node.Tag as Repository;
                if(rp != null)
                {
                    p = node.Parent.Tag as Project;
                    RepositoryAdded(this, new AddRepositoryEventArgs(new RepositoryId(p.Id, rp.Id), p.Name, rp.FullPath));
                    return;
                }
			}
		}

		private void OnAddMachine(object sender, EventArgs e)
		{
			this.AddDataFrom(this.machineTreeView.ActiveNode);
		}

		private void OnMachineTreeViewMouseMove(object sender, MouseEventArgs e)
		{
			// A drag starts only while a mouse button is held; plain hovering returns at once.
			if(e.Button == MouseButtons.None)
				return;
			UltraTreeNode node = machineTreeView.GetNodeFromPoint(e.Location);
			if(node != null)
			{
				VirtualMachine vm = node.Tag as VirtualMachine;
				if(vm != null)
				{
					Project project = node.Parent.Tag as Project;
					if(project != null)
					{
						// Machines travel as the same struct the MachineAdded event uses, so a
						// drop target receives identical data. If the parent is not a Project, no
						// drag starts.
						this.DoDragDrop(new AddMachineEventArgs(new VirtualMachineId(project.Id, vm.ID), project.Name, vm.Name, ProfilesTreeManager.GetSystemType(vm.Path) ), DragDropEffects.Copy);
						return;
					}
				}
				else 
				{
                    Repository rp = node.Tag as Repository;
                    if(rp != null)
                    {
                        Project project = node.Parent.Tag as Project;
                        if(project != null)
                        {                            
                            this.DoDragDrop(new AddRepositoryEventArgs(new RepositoryId(project.Id, rp.Id), project.Name, rp.FullPath), DragDropEffects.Copy);
                            return;
                        }
                    }
                    else this.DoDragDrop(node.Tag, DragDropEffects.Copy);
				}
			}
		}

		private void OnMachineTreeViewMouseDoubleClicked(object sender, MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left)
			{
				UltraTreeNode node = machineTreeView.GetNodeFromPoint(e.X, e.Y);
				// Only leaf nodes are added on double-click, so a double-click on a node with
				// children adds nothing.
				if(node != null && node.Nodes.Count == 0)
					this.AddDataFrom(node);
			}
		}
	}
}
