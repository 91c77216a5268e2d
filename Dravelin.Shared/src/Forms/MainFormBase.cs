/*
 * The main window remembers its position between runs through InvApplication.UserSettings. OnLoad
 * restores the saved location, size and state. OnClosing writes them back and saves the settings.
 * When no settings object exists, both steps are skipped.
 */
using System;
using System.ComponentModel;

namespace Dravelin.Shared.Forms
{
	/// <summary>
	/// Zero-level dravelin form class.
	/// </summary>
	public class MainFormBase: InvForm
	{
		private System.ComponentModel.IContainer components;

		public MainFormBase()
		{
			InitializeComponent();
		}

		#region Form overrides

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);

			// Restores only when settings exist and the MainWindowPropertiesSaved flag is set, so
			// a first run keeps the designer's placement.
			if (InvApplication.UserSettings != null && InvApplication.UserSettings.MainWindowPropertiesSaved)
			{
				Location = InvApplication.UserSettings.MainWindowLocation;
				Size = InvApplication.UserSettings.MainWindowSize;
				WindowState = InvApplication.UserSettings.MainWindowState;
			}
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing (e);

			if (InvApplication.UserSettings != null)
			{
				// When the window is maximized or minimized, Location and Size describe that
				// state, so RestoreBounds supplies the normal-state bounds instead.
				if (WindowState == System.Windows.Forms.FormWindowState.Normal)
				{
					InvApplication.UserSettings.MainWindowLocation = Location;
					InvApplication.UserSettings.MainWindowSize = Size;
				}
				else
				{
					InvApplication.UserSettings.MainWindowLocation = RestoreBounds.Location;
					InvApplication.UserSettings.MainWindowSize = RestoreBounds.Size;
				}
				// A minimized state is stored as Normal, so the next start does not open
				// minimized; Maximized is kept.
				InvApplication.UserSettings.MainWindowState = WindowState == System.Windows.Forms.FormWindowState.Minimized ? 
					System.Windows.Forms.FormWindowState.Normal: WindowState;
				InvApplication.UserSettings.Save();
			}
		}

		#endregion

		#region Component Designer generated code

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}

		#endregion
		
		#region Disposing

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
		#endregion
	}
}
