using System;
using System.Collections.Generic;
using System.ComponentModel;
using Dravelin.Galactica.Client.Helpers;
using Dravelin.Shared.Forms;
using Dravelin.Shared.Utils;
using System.Windows.Forms;
using Dravelin.Galactica.Server.Common;
using Infragistics.Win.UltraWinListView;
using Dravelin.Galactica.Server;
using System.Text;
using Dravelin.Galactica.Client.Utils;
using Dravelin.Galactica.Client.Objects.TaskManagement;

namespace Dravelin.Galactica.Client.Gui.Components
{
	/// <summary>
	/// Summary description for JobMachinesView.
	/// </summary>
	public class JobMachinesView : InvListView
	{
		/// <summary>
		/// Both lists are owned by the caller and are shared by reference, not copied. UpdateData
		/// rewrites them in place, so the caller sees the edits.
		/// </summary>
		private List<VirtualMachineId> machines = null;
		private List<RepositoryId> repositories = null;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public JobMachinesView()
		{
			InitializeComponent();
			ViewSettingsDetails.AllowColumnMoving = false;
			ViewSettingsDetails.FullRowSelect = true;
		}

		public List<VirtualMachineId> Machines
		{
			get { return machines; }
		}

		public List<RepositoryId> Repositories
		{
			get { return repositories; }
		}

		/// <summary>
		/// Rebuilds the items from the new lists, which costs one server round trip per entry. If
		/// either list is null, that part is skipped, and DataChanged and UpdateData then do
		/// nothing.
		/// </summary>
		public void SetData(List<VirtualMachineId> machineList, List<RepositoryId> repositoryList)
		{
			machines = machineList;
			repositories = repositoryList;
			UpdateList();
		}

		/// <summary>
		/// Returns true when the shown items differ from the lists as a set. The count check comes
		/// first, so a removal is caught even when every remaining item is still found. Item order
		/// does not matter.
		/// </summary>
		public bool DataChanged()
		{
			if( null != machines && null != repositories )
			{
				if( Items.Count != machines.Count + repositories.Count )
					return true;
				foreach( UltraListViewItem i in Items )
				{
					if( i.Tag is VirtualMachineId )
					{
						if( false == machines.Contains( (VirtualMachineId)i.Tag ) ) 
							return true;
					}
					else 
					{
						// Any tag that is not a VirtualMachineId is taken to be a RepositoryId.
						// Adding another kind of tag would make this cast throw.
						if( false == repositories.Contains( (RepositoryId)i.Tag ) )
							return true;
					}
				}
				return false;
			}
			else
				return false;
		}

		/// <summary>
		/// Copies the shown items back into the caller's lists. Both are cleared first, so
		/// afterwards they hold exactly what the control shows, with machines and repositories
		/// split by tag type.
		/// </summary>
		public void UpdateData()
		{
			if( null != machines && null != repositories )
			{
				machines.Clear();
				repositories.Clear();

				foreach( UltraListViewItem i in Items )
				{
					if( i.Tag is VirtualMachineId )
					{
						machines.Add( (VirtualMachineId)i.Tag );
					}
					else 
					{
						repositories.Add( (RepositoryId)i.Tag );
					}
				}
			}
		}

		protected override void OnEnter(EventArgs e)
		{
			base.OnEnter(e);
			// despite the fact that the following pieces of code used to be into the OnSizeChanged event handler,
			// it ended up in the OnEnter event handler because of thread access exception (which used not to happen all the time)

			if (Items.Count > 0)
				Items[0].Activate();
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged (e);
			// this should stretch it but doesn't work that way properly,
			// therefor we must manually set the size in this event handler
			if (SubItemColumns.Count > 0)
				SubItemColumns[0].Width = ClientRectangle.Width - MainColumn.Width - 2; // the -2 should account for the vertical scrollbar
		}

		/// <summary>
		/// Public adds always check for duplicates and show an error instead of adding a second row
		/// for the same machine.
		/// </summary>
		public void AddNode(VirtualMachineId id, string projectName, string machineName, SystemType type)
		{
			AddNode(id, projectName, machineName, type, true/*checkDuplicates*/);
		}

		public void AddNode(RepositoryId id, string projectName, string repositoryName)
		{
			AddNode(id, projectName, repositoryName, true/*checkDuplicates*/);
		}

		/// <summary>
		/// Repositories are added before machines. Duplicate checks are skipped because the lists
		/// are taken as they are. An entry whose project or item is missing on the server is not
		/// shown.
		/// </summary>
		public void UpdateList()
		{
			Items.Clear();

			if( null != repositories )
			{
				foreach (var repositoryId in repositories)
				{
					IProject project = RemotingHelper.Instance().Server.GetProject(repositoryId.ProjectID);
					IRepository repository = project == null ? null : project.GetRepository(repositoryId.RepositoryID);
					if( repository == null )
						continue;

					AddNode(repositoryId, project.Name, repository.FolderPath, false);
				}
			}

			if( null != machines )
			{
				foreach( VirtualMachineId machineId in machines )
				{
					IProject project = RemotingHelper.Instance().Server.GetProject(machineId.ProjectId);
					IVirtualMachine machine = project == null ? null : project.GetMachine(machineId.MachineId);
					if( machine == null )
						continue;
					AddNode(machineId, project.Name, machine.Name, ProfilesTreeManager.GetSystemType(machine.ConfigFilePath), false);
				}
			}
		}

		private void AddNode(VirtualMachineId id, string projectName, string machineName, SystemType type, bool checkDuplicates)
		{
			if( checkDuplicates ) // check if the machine is already there
			{
				foreach( UltraListViewItem i in Items )
				{
					if( i.Tag is VirtualMachineId )
					{
						VirtualMachineId tmp_id = (VirtualMachineId)i.Tag;
						if( tmp_id.Equals( id ) )
						{
							StringBuilder sb = new StringBuilder();
							sb.AppendFormat( Translator.GetString( GetType(), "ExistingMachine" ), machineName, projectName );
							InvMessageBox.ShowError( MainForm.Instance(), sb.ToString(), MainForm.Instance().StandardDialogTitle );
							return;
						}
					}
				}
			}

			// The key ends in "_m" for machines and "_r" for repositories, so a machine and a
			// repository with the same numeric ids get different keys.
			UltraListViewItem mainItem = Items.Add(id.ProjectId.ToString() + "_" + id.MachineId + "_m", projectName);
			mainItem.Appearance.Image = GuiResources.GetPropertyImage( "profile" );
			mainItem.SubItems[0].Value = machineName;
			mainItem.SubItems[0].Appearance.Image = GuiResources.Tree( type == SystemType.VirtualPC ? "virpc" : "vmware" );
			mainItem.Tag = id;
		}

		/// <summary>
		/// Duplicates are found by RepositoryId.Equals on the tags, never by the text shown.
		/// </summary>
		private void AddNode(RepositoryId id, string projectName, string repositoryName, bool checkDuplicates)
		{
			if( checkDuplicates ) // check if the repository is already there
			{
				foreach( UltraListViewItem i in Items )
				{
					if( i.Tag is RepositoryId )
					{
						RepositoryId tmp_id = (RepositoryId)i.Tag;
						if( tmp_id.Equals( id ) )
						{
							StringBuilder sb = new StringBuilder();
							sb.AppendFormat( Translator.GetString( GetType(), "ExistingRepository" ), repositoryName, projectName );
							InvMessageBox.ShowError( MainForm.Instance(), sb.ToString(), MainForm.Instance().StandardDialogTitle );
							return;
						}
					}
				}
			}

			UltraListViewItem mainItem = Items.Add(id.ProjectID.ToString() + "_" + id.RepositoryID + "_r", projectName);
			mainItem.Appearance.Image = GuiResources.GetPropertyImage( "profile" );
			mainItem.SubItems[0].Value = repositoryName;
			mainItem.SubItems[0].Appearance.Image = GuiResources.Tree( "folder");
			mainItem.Tag = id;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// JobMachinesList
			// 
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
