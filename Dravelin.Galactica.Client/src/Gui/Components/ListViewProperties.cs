/*
 * Shows a project's optimization settings as a checkable list and writes changes back to the
 * server. InitList builds one group per optimization type, with items taken from numbered
 * translation keys, and must run before anything that indexes Groups. LoadFrom then fetches the
 * project's settings and ticks the boxes. From then on, each check change is written into the
 * shared settings object. Two items also open dialogs for the pagefile and junk-file masks. Save
 * copies every checkbox into settings and pushes them to the server, and DataChanged compares them
 * with the server's copy.
 */
using System;
using System.Text;
using System.ComponentModel;

using Dravelin.Shared.Forms;
using Infragistics.Win.UltraWinListView;
using Dravelin.Shared.Utils;
using System.Windows.Forms;
using Dravelin.Galactica.Client.Utils;
using Dravelin.Galactica.Client.Objects.TaskManagement;
using Dravelin.Galactica.Client.Gui.Dialogs;
using Dravelin.Galactica.Client.Helpers;
using Dravelin.Galactica.Server;
using Dravelin.Galactica.Server.Projects;
using Project = Dravelin.Galactica.Client.Objects.TaskManagement.Project;
using System.Drawing;

namespace Dravelin.Galactica.Client.Gui.Components
{
	internal class ListViewProperties : InvListView
	{
		/// <summary>
		/// Designer container. Dispose releases it when present.
		/// </summary>
		private System.ComponentModel.Container components = null;
        /// <summary>
        /// Settings object taken from the server project in LoadFrom. Check changes, Save and both
        /// dialogs edit this object in place, and it stays null until a project loads.
        /// </summary>
        private IOptimizationSettings settings = null;
		/// <summary>
		/// Items that open a configuration dialog, each keyed by its position in the flat Items
		/// collection.
		/// </summary>
		private ExtendedRow[] extendedRows;
		private Project project;

		protected override void Dispose( bool disposing )
		{
			if( disposing && this.components != null )
			{
				this.components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows.Forms designer support code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		public ListViewProperties()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Rebuilds groups and items from scratch. Item text comes from the translator, so the
		/// number of items in a group is whatever run of keys "{section}String1",
		/// "{section}String2", … translates to non-empty text.
		/// </summary>
		internal void InitList()
		{

			System.Text.StringBuilder localizeGroup = new System.Text.StringBuilder();
			System.Text.StringBuilder localizeItem = new System.Text.StringBuilder();

			// A single narrow subitem column holds the detail icon, and clicks on it are what
			// trigger the extended rows.
			this.SubItemColumns.Clear();
			this.SubItemColumns.Add("");
			this.SubItemColumns[0].Width = 20;

			this.ViewSettingsDetails.AllowColumnMoving = false;
			this.ViewSettingsDetails.AllowColumnSizing = false;
			this.ViewSettingsDetails.AllowColumnSorting = false;

			this.Groups.Clear();
			this.Items.Clear();

			UltraListViewGroup locGroup;

			for(int i = 0; i < OptimizationSettings.OptimizationTypeCount; i++)
			{
				// The buffer is reset here on each pass, so the leftover numbered key from the
				// previous group's last lookup does not carry over.
				localizeGroup.Remove(0, localizeGroup.Length);
				localizeGroup.AppendFormat("{0}Group", OptimizationSettings.SettingsGroupSections[i]);
				// localizeItem is empty on entry to each pass, because the inner loop only exits
				// once it is empty.
				localizeItem.AppendFormat("{0}Optimizations", OptimizationSettings.SettingsGroupSections[i]);

				locGroup = this.Groups.Add(localizeGroup.ToString(), Translator.GetString(this.GetType(), localizeItem.ToString()));

				byte j = 1;
				localizeGroup.Remove(0, localizeGroup.Length);
				localizeGroup.AppendFormat("{0}String", OptimizationSettings.SettingsGroupSections[i]);
				// start marks where the item number goes, so each number can be cut off again
				// without rebuilding the prefix.
				int start = localizeGroup.Length;

				do
				{
					// For example, with section "X", the keys tried are "XString1", then
					// "XString2", and so on; j is incremented after being written.
					localizeGroup.Insert(start, j++);
					localizeItem.Remove(0, localizeItem.Length);
                    // A failed lookup is swallowed and leaves localizeItem empty, which ends this
                    // group's item list the same way an empty translation does.
                    try
                    {
                        localizeItem.Append(Translator.GetString(this.GetType(), localizeGroup.ToString()));
                    }
                    catch
                    {}

					if(localizeItem.Length > 0)
					{

						UltraListViewItem li = this.Items.Add(localizeItem.ToString(), localizeItem.ToString());

						li.Group = locGroup;

						li.Appearance.Image = GuiResources.GetPropertyImage("service");
					
						// The number is stripped only on success; on the terminating lookup the
						// key is left as is and gets reset at the next group.
						localizeGroup.Remove(start, localizeGroup.Length - start);
					}
				}
				while(localizeItem.Length > 0);
			}

            // The settings index constants act here as indexes into the flat Items list across all
            // groups. Each constructor puts the detail icon on that item.
            extendedRows = new ExtendedRow[] {
                new ExtendedRow(OptimizationSettings.PagefileSettingsIndex, new ExtendedRowDelegate(this.ConfigurePagefile), this),
                new ExtendedRow(OptimizationSettings.JunkFilesSettingsIndex, new ExtendedRowDelegate(this.ConfigureJunkFiles), this)
            };

            extendedRows[0].TabStop = true;
            extendedRows[1].TabStop = true;
            extendedRows[0].TabIndex = 0;
            extendedRows[1].TabIndex = 1;

			// Refreshes checkboxes if settings were loaded before the list was built; otherwise it
			// does nothing until LoadFrom.
			UpdateContent();
            this.Text = Translator.GetString(this.GetType(), "SettingsManagerHeader");
		}

        /// <summary>
        /// Checkbox states are copied into settings first. The project is then re-read from the
        /// server so that only its Settings are replaced before the update. Returns false if the
        /// project no longer exists or any call throws, in which case the error has been reported
        /// through the main form.
        /// </summary>
        internal bool Save()
        {
            SaveContent();            
            
            try
            {
                IProject project = RemotingHelper.Instance().Server.GetProject(this.project.Id);
                if(project == null) return false;

                project.Settings = settings;

                RemotingHelper.Instance().Server.UpdateProject(project);
            }
            catch(Exception exc)
            {
                MainForm.Instance().HandleStandardException(exc);
                return false;
            }

            return true;
        }

        /// <summary>
        /// With nothing loaded, this reports no change. A server error also yields false after
        /// being reported, so callers treat that case as unchanged.
        /// </summary>
        internal bool DataChanged()
        {
            if(settings == null) return false;

            IProject prj = null;
            try
            {
                prj = RemotingHelper.Instance().Server.GetProject(this.project.Id);            
            }
            catch(Exception exc)
            {
                MainForm.Instance().HandleStandardException(exc);
                return false;
            }

            if(prj == null) return false;
            return !EqualsSetting(prj.Settings, settings);
        }

        /// <summary>
        /// Returns true only if the junk mask count, the pagefile fields, every operation flag
        /// shown in the list and each mask's string form all match.
        /// </summary>
        private bool EqualsSetting(IOptimizationSettings settings1, IOptimizationSettings settings2)
        {
            // The counts are compared first, so indexing both mask lists by settings2's count in
            // the final loop stays in range.
            if(settings1.JunkFileMasks.Count != settings2.JunkFileMasks.Count) return false;
            if(settings1.Pagefile.Enabled != settings2.Pagefile.Enabled) return false;
            if(settings1.Pagefile.MinimumSize != settings2.Pagefile.MinimumSize) return false;
            if(settings1.Pagefile.MaximumSize != settings2.Pagefile.MaximumSize) return false;
                        
            for(int i = 0; i < OptimizationSettings.OptimizationTypeCount; i++)
            {
                UltraListViewItemsSubsetCollection items = this.Groups[i].Items;
                byte count = (byte)items.Count;
                for(byte j = 0; j < count; j++)
                {
                    if(settings1.OperationEnabled(i, j) != settings2.OperationEnabled(i, j))
                        return false;
                }
            }

            for(int i = 0; i < settings2.JunkFileMasks.Count; i++)
            {
                string s1 = settings1.JunkFileMasks[i].ToString();
                string s2 = settings2.JunkFileMasks[i].ToString();

                if(s1 != s2) return false;
            }
            
            return true;
        }

		/// <summary>
		/// The project is stored before the fetch, so the Project property reflects it even when
		/// loading fails and false is returned.
		/// </summary>
		internal bool LoadFrom(Project loadProject)
		{
			this.project = loadProject;

            IProject prj = null;
            try
            {
                prj = RemotingHelper.Instance().Server.GetProject(project.Id);
            }
            catch(Exception exc)
            {
                MainForm.Instance().HandleStandardException(exc);
                return false;
            }

            if(prj == null) return false;
            
            this.settings = prj.Settings;

            UpdateContent();            
			return true;
		}

		/// <summary>
		/// Focusing the list activates its first item, so keyboard use starts with a current item.
		/// </summary>
		protected override void OnEnter(EventArgs e)
		{
			base.OnEnter (e);
			if(this.Items.Count > 0)
				this.Items[0].Activate();
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged (e);
			// The main column fills whatever width the 20-pixel icon column leaves.
			if(this.SubItemColumns.Count > 0)
				this.MainColumn.Width = this.DisplayRectangle.Width - this.SubItemColumns[0].Width;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);
			if(e.Button == MouseButtons.Left)
			{
				Point p = e.Location;
				UltraListViewSubItem si = this.SubItemFromPoint(p);
				if(si != null && si.Column == this.SubItemColumns[0])
				{
					// Only items registered as extended rows react. A click on the icon of any
					// other item does nothing.
					int ind = ExtendedDataIndex(si.Item.Index);
					if(ind != -1)
						this.extendedRows[ind].Action();
						}
			}
		}

		protected override void OnKeyDown(KeyEventArgs eventArgs)
		{
			base.OnKeyDown (eventArgs);
			if(eventArgs.KeyCode == Keys.Return && this.ActiveItem != null)
			{
				// For keyboard use, Enter on the active item's icon cell does the same as clicking
				// it.
				UltraListViewSubItem si = this.ActiveItem.SubItems[0];
				if(si != null && si.Column == this.SubItemColumns[0])
				{
					int index = ExtendedDataIndex(si.Item.Index);
					if(index != -1)
						this.extendedRows[index].Action();
				}
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove (e);

			Point p = e.Location;
			UltraListViewSubItem si = this.SubItemFromPoint(p);
			if(si != null && si.Column == this.SubItemColumns[0])
			{
				int ind = this.ExtendedDataIndex(si.Item.Index);
				if(ind != -1)
				{
					// A hand cursor marks icon cells that open a dialog. Every other position
					// resets the cursor to the arrow.
					this.Cursor = System.Windows.Forms.Cursors.Hand;
					return;
				}
			}
				
			this.Cursor = System.Windows.Forms.Cursors.Arrow;
		}

		protected override void OnItemCheckStateChanged(ItemCheckStateChangedEventArgs e)
		{
			base.OnItemCheckStateChanged (e);
			// Check changes are ignored until all groups exist, so items being added during
			// InitList are not written into settings.
			if(this.Groups.Count == OptimizationSettings.OptimizationTypeCount) 
			{
				if(e.Item.Group != null)
				{
					int groupInd = this.Groups.IndexOf(e.Item.Group);
					// The operation index is the item's position within its group, matching the
					// (group, index) pairs used by UpdateContent and SaveContent.
					byte locInd = (byte)e.Item.Group.Items.IndexOf(e.Item);
					if(this.settings.OperationEnabled(groupInd, locInd) != (e.Item.CheckState == CheckState.Checked))
						this.settings.SetOperationEnabled(groupInd, locInd, e.Item.CheckState == CheckState.Checked);
				}
			}
		}

		/// <summary>
		/// Linear search over the extended rows. It returns the row's position in extendedRows, or
		/// -1 when the item has none.
		/// </summary>
		private int ExtendedDataIndex(int itemIndex)
		{
			int l = this.extendedRows.Length;
			for(int i = 0; i < l; i++)
				if(this.extendedRows[i].Index == itemIndex)
					return i;
			return -1;
		}

        private void UpdateContent()
        {
            if(this.settings == null) return;

            for(int i = 0; i < OptimizationSettings.OptimizationTypeCount; i++)
            {
                UltraListViewItemsSubsetCollection items = this.Groups[i].Items;
                byte count = (byte)items.Count;
                
                for(byte j = 0; j < count; j++)
                {
                    CheckState cs = settings.OperationEnabled(i, j) ? CheckState.Checked : CheckState.Unchecked;
                    // Only items whose state differs are assigned, so boxes already matching
                    // settings are left alone.
                    if(items[j].CheckState != cs)
						items[j].CheckState = cs;
                }                
            }
        }

        /// <summary>
        /// Copies every checkbox into settings. The check-change handler already does this as boxes
        /// change, so this pass repeats it for all items before a save.
        /// </summary>
        private void SaveContent()
        {
            for(int i = 0; i < OptimizationSettings.OptimizationTypeCount; i++)
            {
                UltraListViewItemsSubsetCollection items = this.Groups[i].Items;
                byte count = (byte)items.Count;
                
                for(byte j = 0; j < count; j++)
                {
                    settings.SetOperationEnabled(i, j, items[j].CheckState == CheckState.Checked);                        
                }                
            }
        }

		public void ToggleAllItems(CheckState state)
		{
			// Redrawing is suspended while items change, and the finally block re-enables it even
			// if a check-change handler throws.
			this.BeginUpdate();
			try
			{
				foreach(UltraListViewItem item in this.Items)
					if(item.CheckState != state)
						item.CheckState = state;
			}
			finally
			{
				this.EndUpdate();
			}
		}

        private void ConfigureJunkFiles()
        {
            JunkFilesDialog dialog = new JunkFilesDialog(this.settings);
            dialog.Initialize();
            if(dialog.ShowDialog() == DialogResult.OK)
            {
				int newCount = dialog.Masks.Count;
				int oldCount = this.settings.JunkFileMasks.Count;
				
				// Shrinks the existing list in place. For example, with 5 old masks and 3 new
				// ones, remove is 2 and index 3 is removed twice, leaving 3 entries. If the list
				// grows, remove is negative and nothing is removed.
				int remove = oldCount - newCount;
				for(int i = 0; i < remove; i++)
					this.settings.JunkFileMasks.RemoveAt(newCount);

				// Overwrites the positions both lists share and appends the rest. For example,
				// with 3 old masks and 5 new ones, entries 0–2 are replaced and 3–4 are added.
				for(int i = 0; i < newCount; i++)
				{
					if(i < oldCount)
						this.settings.JunkFileMasks[i] = dialog.Masks[i];
					else
						this.settings.JunkFileMasks.Add(dialog.Masks[i]);
				}
            }
        }

        private void ConfigurePagefile()
        {
            PagefileDialog dialog = new PagefileDialog(this.settings.Pagefile);
            dialog.Initialize();
            if(dialog.ShowDialog() == DialogResult.OK)
            {
                // The whole pagefile settings object is replaced only when the dialog returns OK.
                this.settings.Pagefile = dialog.Settings;
            }
        }

		internal Project Project
		{
			get
			{
				return this.project;
			}
		}

		private delegate void ExtendedRowDelegate();

		/// <summary>
		/// Holds an item index and the action to run for it. Its control state, the tab flags, is
		/// set but the list never places it.
		/// </summary>
		private class ExtendedRow : Control
		{
			public int Index;
			public ExtendedRowDelegate Action;

			internal ExtendedRow(int index, ExtendedRowDelegate action, InvListView owner)
			{
                this.Index = index;
                this.Action = action;
				// Looks up the item by its position in the owner's flat Items collection, so that
				// index must exist when InitList builds the rows.
				owner.Items[index].SubItems[0].Appearance.Image = GuiResources.GetPropertyImage("details_h");
				this.TabStop = true;
				this.TabIndex = 0;
			}
		}
	}
}
