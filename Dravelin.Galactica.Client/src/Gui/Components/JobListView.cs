/*
 * Shows the server's jobs as JobListViewItem rows, either every job or only those whose nearest
 * scheduled run falls in a date range. In-place renames are checked for length, blankness and
 * duplicates, then sent to the server with UpdateJob. New jobs are created on the server under a
 * generated unique name and opened for editing. After AttachEventHandlers, the server's job
 * started and completed events are moved onto the UI thread, update the matching row's running
 * icon and are raised again as JobStarted and JobCompleted. Server calls go through
 * RemotingHelper, and their exceptions are passed to MainForm's standard handler instead of being
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Infragistics.Shared;
using Infragistics.Win.UltraWinListView;

using Dravelin.Shared.Forms;
using Dravelin.Shared.Utils;

using Dravelin.Galactica.Client.Helpers;
using Dravelin.Galactica.Client.Utils;
using Dravelin.Galactica.Server;
using Dravelin.Galactica.Server.Events;
using Dravelin.Galactica.Server.Licensing;

namespace Dravelin.Galactica.Client.Gui.Components
{
	/// <summary>
	/// Summary description for JobListView.
	/// </summary>
	internal class JobListView : InvListView
	{
		public delegate void JobItemStartedEventHandler(object sender, JobListViewItem jobItem);
		/// <summary>
		/// remove carries the server event's IsJobRemoved flag; the list never drops the item
		/// itself.
		/// </summary>
		public delegate void JobItemCompletedEventHandler(object sender, JobListViewItem jobItem, bool remove);

		public event JobItemStartedEventHandler JobStarted;
		public event JobItemCompletedEventHandler JobCompleted;

		/// <summary>
		/// Longer names are rejected in OnItemChanged and the old name is restored.
		/// </summary>
		private readonly int nameMaxLenght = 128;

		/// <summary>
		/// Counter behind generated names; it persists across AddItem calls, so numbering
		/// continues, and it wraps from uint.MaxValue back to 1.
		/// </summary>
		private uint newJobNumber = 0;
		private bool checkable = false;

		/// <summary> 
        /// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
	
		/// <summary>
		/// Starts in details view with editing and checkboxes off.
		/// </summary>
		public JobListView()
		{
			InitializeComponent();

			View = UltraListViewStyle.Details;			

			Editable = false;
			Checkable = false;
		}

		/// <summary>
		/// Clearing the selection and active item along with the items leaves no reference to a
		/// removed row. EndUpdate sits in finally so redrawing resumes even when GetJobs throws.
		/// </summary>
		public void InitList()
		{
			BeginUpdate();
			
			try
			{
				Items.Clear();
				SelectedItems.Clear();
				ActiveItem = null;
				
				List<IJob> serverJobs = RemotingHelper.Instance().Server.GetJobs();
				foreach (IJob job in serverJobs)
				{
					// Configure each item
					AddItem( job );
				}				
			}
			catch (Exception e)
			{
				MainForm.Instance().HandleStandardException(e);
			}
			finally
			{
				EndUpdate();
			}
		}

		/// <summary>
		/// A job is listed when its nearest run from 'from' lies within [from, to], both ends
		/// inclusive; e.g. with a day's range, a run at 14:00 that day is listed, while a next run
		/// on the following day is skipped.
		/// </summary>
		public void InitList( DateTime from, DateTime to )
		{
			BeginUpdate();
			
			try
			{
				Items.Clear();
				SelectedItems.Clear();
				ActiveItem = null;
				
				List<IJob> serverJobs = RemotingHelper.Instance().Server.GetJobs();
				DateTime nrdt;
				foreach( IJob job in serverJobs )
				{
					// A schedule with no run at or after 'from' (a past single run, an ended one) has
					// none on the day.
					try
					{
						nrdt = job.Schedule.NearestRunDateTime( from );
					}
					catch( InvalidOperationException )
					{
						continue;
					}
					if( nrdt >= from && nrdt <= to )
					{
						// Configure each item
						AddItem( job );
					}
				}				
			}
			catch (Exception e)
			{
				MainForm.Instance().HandleStandardException(e);
			}
			finally
			{
				EndUpdate();
			}
		}

		/// <summary>
		/// DetachEventHandlers removes these by building new delegates for the same methods, which
		/// compare equal to the ones added here.
		/// </summary>
		public void AttachEventHandlers()
		{
			try
			{
				RemotingHelper.Instance().Server.jobStartedEvent += new JobStartedEventHandler( OnJobStarted );
				RemotingHelper.Instance().Server.jobCompletedEvent += new JobCompletedEventHandler( OnJobCompleted );
			}
			catch( Exception e )
			{
				MainForm.Instance().HandleStandardException(e);
			}
		}

		public void DetachEventHandlers()
		{
			try
			{
				RemotingHelper.Instance().Server.jobStartedEvent -= new JobStartedEventHandler( OnJobStarted );
				RemotingHelper.Instance().Server.jobCompletedEvent -= new JobCompletedEventHandler( OnJobCompleted );
			}
			catch( Exception e )
			{
				MainForm.Instance().HandleStandardException(e);
			}
		}

		/// <summary>
		/// The getter reports false for Default as well as False.
		/// </summary>
		public bool Editable 
		{
			get { return ItemSettings.AllowEdit == Infragistics.Win.DefaultableBoolean.True; }
			set 
			{
				ItemSettings.AllowEdit = value ? Infragistics.Win.DefaultableBoolean.True : Infragistics.Win.DefaultableBoolean.False;
			}
		}

		/// <summary>
		/// Checkboxes must be on for GetCheckedJobsIds to find anything checked.
		/// </summary>
		public bool Checkable
		{
			get { return checkable; }
			set 
			{
				checkable = value;
				ViewSettingsList.CheckBoxStyle = checkable ? CheckBoxStyle.CheckBox : CheckBoxStyle.None;
			}
		}

		public IJob CurrentJob
		{
			get
			{
				JobListViewItem currentJobItem = CurrentItem;
				if( null == currentJobItem )
					return null;
				return currentJobItem.Job;
			}
		}

		/// <summary>
		/// The active item wins over the selection; a row that is not a JobListViewItem yields
		/// null.
		/// </summary>
		public JobListViewItem CurrentItem
		{
			get 
			{
				if( ActiveItem != null )
					return ActiveItem as JobListViewItem;
				if( SelectedItems.Count > 0 )
					return SelectedItems[0] as JobListViewItem;
				return null;
			}
		}

		/// <summary>
		/// Only acts while Editable. The length check does not stop the later checks, so an
		/// overlong name that also matches another row shows two messages. The duplicate check uses
		/// the untrimmed text, and that untrimmed text is what gets saved.
		/// </summary>
		private void OnItemChanged( PropChangeInfo propChange )
		{
			if( Editable )
			{
				JobListViewItem jobItem = propChange.Source as JobListViewItem;
				IJob job = jobItem.Job;
				bool nameOk = true;
			
				if( jobItem.Text.Length > nameMaxLenght )
				{
					InvMessageBox.ShowInfo( this, Translator.GetString( "NameError_TooLargeNameLength" ), MainForm.Instance().StandardDialogTitle );
					nameOk = false;
				}			

				string newName = jobItem.Text.Trim();
				if( string.IsNullOrEmpty( newName ) )
				{
					InvMessageBox.ShowWarning( this, Translator.GetString( GetType(), "EmptyJobName" ), MainForm.Instance().StandardDialogTitle );
					nameOk = false;
				}
				else if( ItemTextExists( jobItem.Text, jobItem ) )
				{
					InvMessageBox.ShowWarning( this, Translator.GetString( GetType(), "ExistingJobName" ), MainForm.Instance().StandardDialogTitle );
					nameOk = false;
				}

				if( !nameOk )
				{
					// Restoring the job's name and reopening the editor keeps the user editing
					// until the name is valid.
					jobItem.Value = job.Name;
					jobItem.BeginEdit();
				}
				else if( job.Name != jobItem.Text )
				{
					// The job object is renamed before the server call. If UpdateJob fails, the
					// old name is put back on the job and the item.
					string oldName = job.Name;
					job.Name = jobItem.Text;
					try
					{
						RemotingHelper.Instance().Server.UpdateJob( job );
					}
					catch( Exception e ) 
					{
						job.Name = oldName;
						jobItem.Value = oldName;
						MainForm.Instance().HandleStandardException(e);
					}
				}
			}
		}

		/// <summary>
		/// Server events can arrive off the UI thread; Invoke blocks until the handler has run on
		/// the control's thread.
		/// </summary>
		public void OnJobStarted( JobStartedEventArgs e )
		{
			// SYNCH
			if( InvokeRequired )
			{
				JobStartedEventHandler mi = new JobStartedEventHandler( OnJobStartedImpl );
				Invoke( mi, new object[] { e } );
			}
			else
				OnJobStartedImpl( e );
		}

		public void OnJobCompleted( JobCompletedEventArgs e )
		{
			// SYNCH
			if( InvokeRequired )
			{
				JobCompletedEventHandler mi = new JobCompletedEventHandler( OnJobCompletedImpl );
				Invoke( mi, new object[] { e } );
			}
			else
				OnJobCompletedImpl( e );
		}

		/// <summary>
		/// Gives the list an active item on focus when none is set.
		/// </summary>
		protected override void OnEnter(EventArgs e)
		{
			base.OnEnter(e);
			// despite the fact that the following pieces of code used to be into the OnSizeChanged event handler,
			// it ended up in the OnEnter event handler because of thread access exception (which used not to happen all the time)

			if (null == ActiveItem && Items.Count > 0)
				Items[0].Activate();
		}

		/// <summary>
		/// Matches by job ID and stops at the first hit; an unknown ID changes nothing.
		/// </summary>
		private void OnJobStartedImpl( JobStartedEventArgs e )
		{
			foreach( JobListViewItem item in Items )
				if( item.Job.ID == e.Job.ID )
				{
					item.JobRunning = true;
					JobStarted( this, item );
					break;
				}
		}

		private void OnJobCompletedImpl( JobCompletedEventArgs e )
		{
			foreach( JobListViewItem item in Items )
				if( item.Job.ID == e.Job.ID )
				{
					item.JobRunning = false;
					JobCompleted( this, item, e.IsJobRemoved );
					break;
				}
		}

		/// <summary>
		/// New jobs default to starting one hour from now.
		/// </summary>
		internal UltraListViewItem AddItem()
		{
			return AddItem( DateTime.Now.AddHours( 1 ) );
		}

		/// <summary>
		/// Advances the counter until "prefix N" matches no row; e.g. counter 2 with "prefix 3"
		/// taken tries 3, then uses 4. Returns null when creation fails, including license errors,
		/// which show a message keyed by the error code.
		/// </summary>
		internal UltraListViewItem AddItem( DateTime startDateTime )
		{
			string name = Translator.GetString( GetType(), "NewItemNamePrefix" );

			// make sure its unique
			do
			{
				if( uint.MaxValue == newJobNumber )
					newJobNumber = 1;
				else
					newJobNumber++;
			} while( ItemTextExists( name + " " + newJobNumber.ToString(), null ) );

			IJob job;
			try 
			{
				job = RemotingHelper.Instance().Server.CreateJob( name + " " + newJobNumber.ToString(), startDateTime );
			}
			catch( GalacticaLicenseException lex )
			{
				MainForm.Instance().ShowExceptionNotification(Translator.GetString(string.Format("LicenseErrorCode_{0}", lex.ErrorCode)));
				return null;
			}
			catch( Exception ex )
			{
				MainForm.Instance().HandleStandardException(ex);
				return null;
			}

			UltraListViewItem newItem = AddItem( job );

			// The new row opens in edit mode so the user can rename it at once.
			newItem.BeginEdit();

			return newItem;
		}

		/// <summary>
		/// IDs come in list order; the result is empty when nothing is checked.
		/// </summary>
		internal List<int> GetCheckedJobsIds()
		{
			List<int> jobIds = new List<int>();
			foreach( JobListViewItem item in Items )
				if( item.CheckState == CheckState.Checked )
				{
					IJob job = item.Job;
					jobIds.Add( job.ID );
				}
			return jobIds;
		}

		private UltraListViewItem AddItem( IJob job )
		{
			JobListViewItem item = new JobListViewItem(job);
			item.Appearance.Image = GuiResources.GetPropertyImage( "job" );
			Items.Add( item );
			// This subscription is what routes in-place edits to OnItemChanged.
			item.SubObjectPropChanged += new SubObjectPropChangeEventHandler( OnItemChanged );
			return item;
		}

		/// <summary>
		/// Exact, case-sensitive comparison that skips the given item; passing null checks every
		/// row.
		/// </summary>
		private bool ItemTextExists( string text, UltraListViewItem item )
		{
			foreach( UltraListViewItem tmp_item in Items )
				if( tmp_item != item )
					if( text == tmp_item.Text )
						return true;
			return false;
		}

		/// <summary>
		/// Leaves at most the given item selected; null clears both the selection and the active
		/// item.
		/// </summary>
		internal void ActivateItem( UltraListViewItem item )
		{
			SelectedItems.Clear();
			ActiveItem = item;
			if( item != null )
				SelectedItems.Add( item );
		}

		/// <summary>
		/// Picks the next row, or the previous one when 'from' is last, or -1 when it is the only
		/// row; e.g. with 3 rows, index 2 gives 1 and index 0 gives 1.
		/// </summary>
		internal int ActivateNextItem( UltraListViewItem from )
		{
			int itemIndex = from.Index;
			if( itemIndex < Items.Count - 1 )
				++itemIndex;
			else if( itemIndex > 0 )
				--itemIndex;
			else
				itemIndex = -1;
			ActivateItem( itemIndex != -1 ? Items[itemIndex] : null );
			return itemIndex;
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
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// JobList
			// 
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

	}

	
	internal class JobListViewItem : UltraListViewItem
	{
		private IJob job;
		private bool jobRunning;

		/// <summary>
		/// The key is the job ID as text, the shown value is the name, and the running flag starts
		/// from IsStarted.
		/// </summary>
		public JobListViewItem( IJob job ) : base( job.ID.ToString() )
		{
			this.job = job;
			Value = job.Name;
			jobRunning = job.IsStarted;
			UpdateIcon();
		}

		/// <summary>
		/// Assigning a different job refreshes the key and name but not the running flag or icon.
		/// </summary>
		public IJob Job
		{
			get { return job; }
			set 
			{ 
				if( job != value )
				{
					job = value;
					Key = job.ID.ToString();
					Value = job.Name;
				}
			}
		}

		/// <summary>
		/// The icon is redrawn only when the flag actually changes.
		/// </summary>
		public bool JobRunning
		{
			get { return jobRunning; }
			set
			{
				if( jobRunning != value )
				{
					jobRunning = value;
					UpdateIcon();
				}
			}
		}

		private void UpdateIcon()
		{
			// The run button image while running, otherwise the plain job image.
			Appearance.Image = jobRunning ? GuiResources.GetToolButton( "run" ) : GuiResources.GetPropertyImage( "job" );
		}
	}
}
