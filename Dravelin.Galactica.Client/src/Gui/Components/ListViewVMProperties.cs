/*
 * Shows one virtual machine's properties and its disks in a two-column list with an information
 * group and a disk group. InitList must run first, because UpdateContent writes the fixed
 * information rows by index (0 to 5) and treats Groups[1] as the disk group. Load queries the
 * server for the project, the machine and its last optimization statistics, and merges them into
 * the client VirtualMachine. It then refreshes the list at once if the list is visible. Otherwise
 * it sets updateNeeded, and OnVisibleChanged does the refresh when the list is next shown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Dravelin.Galactica.Server;
using Dravelin.Galactica.Client.Helpers;
using Dravelin.Galactica.Client.Objects.TaskManagement;
using Dravelin.Galactica.Client.Utils;
namespace Dravelin.Galactica.Client.Gui.Components
{
	/// <summary>
	/// Property list of a virtual machine and its disks.
	/// </summary>
	/// 
	public class ListViewVMProperties : Dravelin.Shared.Forms.InvListView
	{
		/// <summary>
		/// Order matters: the information rows go only into index 0, and UpdateContent uses
		/// Groups[1] for the disk rows.
		/// </summary>
		private static readonly string[] groupNames = { "InformationGroup", "DiskGroup" };
		/// <summary>
		/// The position of each name is the Items index that UpdateContent fills, so reordering or
		/// inserting here means changing those indices; the length also marks where the disk rows
		/// begin.
		/// </summary>
		private static readonly string[] infoNames = { "Path", "Type", "LastOptimizationDate", "LastOptimizationResult", "TotalDiskSize", "Warnings" };
		private System.ComponentModel.IContainer components = null;

		private VirtualMachine machine = null;
		private Project project = null;

		/// <summary>
		/// Key of the placeholder row shown when the disk group is empty; OnItemActivating refuses
		/// to activate it.
		/// </summary>
		private static readonly string noDisksNodeKey = "NoDisks";

		/// <summary>
		/// Set when Load succeeds while the control is hidden, so the refresh is deferred until it
		/// becomes visible.
		/// </summary>
		private bool updateNeeded = false;
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		public ListViewVMProperties()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			this.SupportThemes = true;
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}

		internal void InitList()
		{
			// One subitem column holds the values, while the main column holds the translated
			// labels.
			SubItemColumns.Clear();
			SubItemColumns.Add("");

			ViewSettingsDetails.AllowColumnMoving = false;
			ViewSettingsDetails.AllowColumnSorting = false;			
			Items.Clear();
			Groups.Clear();

			int grcount = groupNames.Length;
			for( int i = 0; i < grcount; i++ )
			{
				Infragistics.Win.UltraWinListView.UltraListViewGroup grp = Groups.Add( groupNames[i], Dravelin.Shared.Utils.Translator.GetString( GetType(),groupNames[i] ) );
				if( i == 0 )//only add initial Items in Information Group
				{
					foreach( string s in infoNames )
					{
						// The same string serves as the item key and the translation key, e.g.
						// "VmInfoPath".
						string itnm = "VmInfo" + s;
						Infragistics.Win.UltraWinListView.UltraListViewItem it = Items.Add( itnm, Dravelin.Shared.Utils.Translator.GetString( GetType(), itnm ) );
						it.Group = grp;
						it.Appearance.Image = GuiResources.GetPropertyImage( "service" );
					}
				}
			}
		}

		

		protected override void OnEnter( EventArgs e )
		{
			base.OnEnter (e);

			if( Items.Count > 0 )
				Items[0].Activate();
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged (e);

			if( SubItemColumns.Count > 0 )
			{
				// The label column is fixed at 150 and the value column takes the rest, e.g. a
				// 500-wide display gives 350.
				MainColumn.Width = 150;

				SubItemColumns[0].Width = DisplayRectangle.Width - MainColumn.Width;
			}
		}

		protected override void OnItemActivating(Infragistics.Win.UltraWinListView.ItemActivatingEventArgs e)
		{
			if( e.Item.Key == noDisksNodeKey )
				e.Cancel = true;
			
			base.OnItemActivating (e);
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);

			if( Visible && updateNeeded )
				UpdateContent();
		}

		/// <summary>
		/// Returns false, leaving machine and project unchanged, if the project is missing, if the
		/// machine is not found (after an error box), or if any exception occurs (passed to
		/// HandleStandardException). On true, the arguments are stored for display.
		/// </summary>
		internal bool Load( VirtualMachine machineLoad, Project projectLoad, Dravelin.Galactica.Client.Objects.Net.Repository repositoryLoad )
		{
			IVirtualMachine vmServer = null;
			try
			{
				IProject pr = RemotingHelper.Instance().Server.GetProject( projectLoad.Id );
				if( pr == null )
					return false;

				int id = machineLoad.ID;

				// Machines inside a repository are fetched by project and repository id; otherwise
				// the project supplies the machine directly.
				if( repositoryLoad != null )
					vmServer = RemotingHelper.Instance().Server.GetRepositoryMachine( new Dravelin.Galactica.Server.Common.RepositoryId( pr.ID, repositoryLoad.Id ), id ); 
				else
					vmServer = pr.GetMachine( id );
				if( vmServer == null )
				{
					Shared.Forms.InvMessageBox.ShowError( MainForm.Instance(),Shared.Utils.Translator.GetString( GetType(), "MachineNotFound"), MainForm.Instance().StandardDialogTitle );
					return false;
				}
				id = vmServer.ID;

				// Without a repository, -1 is passed as the repository part of the id.
				IOptimizationStatistics stats = RemotingHelper.Instance().Server.GetLastOptimizationStatistics( new Dravelin.Galactica.Server.Common.VirtualMachineId( projectLoad.Id, repositoryLoad != null ? repositoryLoad.Id : -1,machineLoad.ID ) );
				if( stats != null )
				{
					// Statistics are loaded first, then name and path are overwritten from the
					// server machine. Disks are loaded wholesale only when none came from the
					// statistics; otherwise they are synchronized.
					machineLoad.LoadFrom( stats );
					if( vmServer != null )
					{
						machineLoad.Name = vmServer.Name;
						machineLoad.Path = vmServer.ConfigFilePath;
						if( machineLoad.VirtualDisks.Count == 0 )
							machineLoad.LoadFrom( vmServer );
						else
							machineLoad.SyncronizeVirtualDisksWith( vmServer );
					}
				}
				else if( vmServer != null )
					machineLoad.LoadFrom( vmServer );
			}
			catch (Exception e)
			{
				MainForm.Instance().HandleStandardException( e );
				return false;
			}
			this.machine = machineLoad;
			this.project = projectLoad;

			if( Visible )
				UpdateContent();
			else
				updateNeeded = true;
			return true;
		}

		private void UpdateContent()
		{
			if( machine != null )
			{
				Items[0].SubItems[0].Value = machine.Path;
				Items[1].SubItems[0].Value = machine.Type == SystemType.VMWare ? Dravelin.Shared.Utils.Translator.GetString( GetType(),"VMWare" ) : Dravelin.Shared.Utils.Translator.GetString( GetType(),"VirtualPC" );
				Items[2].SubItems[0].Value = machine.LastOptimizationDate;

				// An empty date means the machine has never been optimized, so both the date and
				// the result rows show the NotOptimizedYet text.
				if( machine.LastOptimizationDate.Length > 0 )
					Items[3].SubItems[0].Value = Shared.Utils.Translator.GetString( "VirtualMachineOptimizationResult_" + machine.LastOptimizationResult );
				else
					Items[2].SubItems[0].Value = Items[3].SubItems[0].Value = Dravelin.Shared.Utils.Translator.GetString( GetType(),"NotOptimizedYet");
				Items[5].SubItems[0].Value = Helpers.StatusJoiner.GetStatus( "VmWarnings_", machine.Warnings, 1 );
				
				int infoSz = infoNames.Length;
				// Removes every disk and volume row from a previous load, leaving only the fixed
				// information rows.
				while( Items.Count > infoSz )
				{
					Infragistics.Win.UltraWinListView.UltraListViewItem i = Items[infoSz];
					i.Group = null;
					Items.Remove( i ); 
				}
				double MaxDiskSize = 0;
				// A fixed en-US format makes the "n" size text independent of the user's culture,
				// e.g. "1,024.00".
				System.Globalization.NumberFormatInfo nfi = new System.Globalization.CultureInfo("en-US",false).NumberFormat;
				Infragistics.Win.UltraWinListView.UltraListViewGroup disks = Groups[1];
				foreach( VirtualMachine.Disk dsk in machine.VirtualDisks )
				{
					StringBuilder sb = new StringBuilder();
					Infragistics.Win.UltraWinListView.UltraListViewItem dit;
					try
					{
						// Adding a second item with the same key throws, so a disk path that
						// appears twice is reported and skipped, and its size is not added to the
						// total.
						dit = Items.Add( dsk.Path, System.IO.Path.GetFileName( dsk.Path ) );
					}
					catch( Exception )
					{
						Shared.Forms.InvMessageBox.ShowWarning( MainForm.Instance(), String.Format(Dravelin.Shared.Utils.Translator.GetString( GetType(),"DuplicatedDisk"), dsk.Path ), MainForm.Instance().StandardDialogTitle);
						continue;
					}

					double dblSize = Convert.ToDouble( dsk.Size );
					MaxDiskSize += dblSize;
					
					dit.SubItems[0].Value = FileSizeRepresentation( dblSize, nfi );
					dit.Group = disks;
					dit.Appearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.True;
					dit.Appearance.Image = GuiResources.GetPropertyImage("service");
					dit.SubItems[0].Appearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.False;
					foreach( VirtualMachine.Volume vol in dsk.Volumes )
					{
						sb.Remove(0,sb.Length );
						sb.AppendFormat( "{0}:", vol.Letter );
						// The volume row key is the disk path plus a space and the letter, and its
						// label is the letter with a colon, e.g. "C:".
						Infragistics.Win.UltraWinListView.UltraListViewItem vit = Items.Add( dsk.Path + " " + vol.Letter, sb.ToString() );
						if( vol.Description.Length > 0 )
						{
							sb.Remove(0,sb.Length );
							sb.AppendFormat( Dravelin.Shared.Utils.Translator.GetString( GetType(),"VolumeDescription"), vol.Description);
							vit.SubItems[0].Value = sb.ToString();
						}
						vit.Appearance.Image = GuiResources.GetPropertyImage("service");
						vit.Group = disks;
					} 
				}

				{
					// Covers both no disks and every disk skipped as a duplicate.
					if( disks.Items.Count == 0 )
					{
						Infragistics.Win.UltraWinListView.UltraListViewItem dit;
						dit = Items.Add( noDisksNodeKey, Dravelin.Shared.Utils.Translator.GetString( GetType(),"NoDisks") );
						dit.Appearance.ImageAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
						dit.Group = disks;
					}
					
					// The summed size of all added disks fills the TotalDiskSize row at index 4.
					Items[4].SubItems[0].Value = FileSizeRepresentation( MaxDiskSize, nfi );
				}
			}
			// Cleared even when no machine is loaded, so a pending refresh is not repeated.
			updateNeeded = false;
		}
		
		private string FileSizeRepresentation( double size, System.Globalization.NumberFormatInfo format )
		{
			// Zero or negative sizes give an empty string; otherwise size is divided by 1048576,
			// e.g. 1073741824 becomes 1024, formatted as "1,024.00" inside the VirtualDiskSize
			// template.
			if( size > 0 )
			{
				size /= (1024*1024);
				return String.Format(Dravelin.Shared.Utils.Translator.GetString( GetType(),"VirtualDiskSize"),size.ToString("n",format));
			}
			else 
				return "";
		}
	}
}
