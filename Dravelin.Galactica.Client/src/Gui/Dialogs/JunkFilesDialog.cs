/*
 * Keeps a sorted copy of the junk file masks from the optimization settings and shows them in a
 * two-column list view: the mask and a translated description. The add, edit and remove buttons
 * change this list. UpdateContent then rewrites the view rows in place so that row i shows
 * masks[i], so list and row positions must stay aligned. The Default button swaps the list for the
 * built-in defaults, and its enabled state shows whether the list already holds exactly those
 * defaults. The edited list is read back through Masks, and the settings object is not written
 * here.
 */
using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;

using Infragistics.Win;
using Infragistics.Win.UltraWinListView;
using Infragistics.Shared;

using Dravelin.Galactica.Client.Utils;
using Dravelin.Galactica.Server;
using Dravelin.Galactica.Server.Projects;

using Dravelin.Shared.Forms;
using Dravelin.Shared.Forms.Globalization;
using Dravelin.Shared.Utils;


namespace Dravelin.Galactica.Client.Gui.Dialogs
{
    /// <summary>
    /// Dialog for editing the list of junk file masks.
    /// </summary>
	internal class JunkFilesDialog : InvForm
	{
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Sorted working list of mask strings; after each UpdateContent, row i of junkFileView
		/// shows masks[i].
		/// </summary>
		private ArrayList masks;
		private InvButton cancelButton;
		private InvButton okButton;
		private InvListView junkFileView;
		private InvButton addJunkMaskButton;
		private InvButton defaultButton;
        private InvButton removeJunkMaskButton;
        private InvButton editJunkMaskButton;
        private InvPanel panelProfileButtons;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null) components.Dispose();
			}

			base.Dispose(disposing);
		}


		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(JunkFilesDialog));
            this.cancelButton = new InvButton();
            this.okButton = new InvButton();
            this.defaultButton = new InvButton();
            this.junkFileView = new InvListView();
            this.addJunkMaskButton = new InvButton();
            this.panelProfileButtons = new InvPanel();
            this.removeJunkMaskButton = new InvButton();
            this.editJunkMaskButton = new InvButton();
            ((System.ComponentModel.ISupportInitialize)(this.junkFileView)).BeginInit();
            this.panelProfileButtons.SuspendLayout();
            this.SuspendLayout();
            //
            // cancelButton
            //
            this.cancelButton.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(383, 422);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "cancelButton";
            //
            // okButton
            //
            this.okButton.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(302, 422);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "okButton";
            //
            // defaultButton
            //
            this.defaultButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.defaultButton.Location = new System.Drawing.Point(12, 422);
            this.defaultButton.Name = "defaultButton";
            this.defaultButton.Size = new System.Drawing.Size(75, 23);
            this.defaultButton.TabIndex = 4;
            this.defaultButton.Text = "defaultButton";
            //
            // junkFileView
            //
            this.junkFileView.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.junkFileView.Location = new System.Drawing.Point(12, 48);
            this.junkFileView.Name = "junkFileView";
            this.junkFileView.Size = new System.Drawing.Size(446, 368);
            this.junkFileView.TabIndex = 1;
            this.junkFileView.Text = "invListView1";
            this.junkFileView.View = Infragistics.Win.UltraWinListView.UltraListViewStyle.Details;
            this.junkFileView.ViewSettingsDetails.FullRowSelect = true;
            //
            // addJunkMaskButton
            //
            appearance12.BorderColor = System.Drawing.Color.Transparent;
            appearance12.BorderColor3DBase = System.Drawing.Color.Transparent;
            appearance12.Image = global::Dravelin.Galactica.Client.Properties.Resources.AddProfile;
            appearance12.ImageHAlign = Infragistics.Win.HAlign.Center;
            appearance12.ImageVAlign = Infragistics.Win.VAlign.Middle;
            this.addJunkMaskButton.Appearance = appearance12;
            this.addJunkMaskButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.OfficeXPToolbarButton;
            this.addJunkMaskButton.ImageSize = new System.Drawing.Size(12, 12);
            this.addJunkMaskButton.Location = new System.Drawing.Point(0, 3);
            this.addJunkMaskButton.Margin = new System.Windows.Forms.Padding(0);
            this.addJunkMaskButton.Name = "addJunkMaskButton";
            this.addJunkMaskButton.ShowFocusRect = false;
            this.addJunkMaskButton.ShowOutline = false;
            this.addJunkMaskButton.Size = new System.Drawing.Size(26, 26);
            this.addJunkMaskButton.TabIndex = 0;
            //
            // panelProfileButtons
            //
            this.panelProfileButtons.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.panelProfileButtons.Controls.Add(this.removeJunkMaskButton);
            this.panelProfileButtons.Controls.Add(this.editJunkMaskButton);
            this.panelProfileButtons.Controls.Add(this.addJunkMaskButton);
            this.panelProfileButtons.Location = new System.Drawing.Point(12, 12);
            this.panelProfileButtons.Name = "panelProfileButtons";
            this.panelProfileButtons.Size = new System.Drawing.Size(446, 30);
            this.panelProfileButtons.TabIndex = 0;
            //
            // removeJunkMaskButton
            //
            appearance11.BorderColor = System.Drawing.Color.Transparent;
            appearance11.BorderColor3DBase = System.Drawing.Color.Transparent;
            appearance11.Image = global::Dravelin.Galactica.Client.Properties.Resources.delete_2;
            appearance11.ImageHAlign = Infragistics.Win.HAlign.Center;
            appearance11.ImageVAlign = Infragistics.Win.VAlign.Middle;
            this.removeJunkMaskButton.Appearance = appearance11;
            this.removeJunkMaskButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.OfficeXPToolbarButton;
            this.removeJunkMaskButton.ImageSize = new System.Drawing.Size(12, 12);
            this.removeJunkMaskButton.Location = new System.Drawing.Point(32, 3);
            this.removeJunkMaskButton.Margin = new System.Windows.Forms.Padding(0);
            this.removeJunkMaskButton.Name = "removeJunkMaskButton";
            this.removeJunkMaskButton.ShowFocusRect = false;
            this.removeJunkMaskButton.ShowOutline = false;
            this.removeJunkMaskButton.Size = new System.Drawing.Size(26, 26);
            this.removeJunkMaskButton.TabIndex = 1;
            //
            // editJunkMaskButton
            //
            appearance8.BorderColor = System.Drawing.Color.Transparent;
            appearance8.BorderColor3DBase = System.Drawing.Color.Transparent;
            appearance8.Image = global::Dravelin.Galactica.Client.Properties.Resources.toolbutton_edit_h;
            appearance8.ImageHAlign = Infragistics.Win.HAlign.Center;
            appearance8.ImageVAlign = Infragistics.Win.VAlign.Middle;
            this.editJunkMaskButton.Appearance = appearance8;
            this.editJunkMaskButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.OfficeXPToolbarButton;
            this.editJunkMaskButton.ImageSize = new System.Drawing.Size(28, 28);
            this.editJunkMaskButton.Location = new System.Drawing.Point(64, 3);
            this.editJunkMaskButton.Margin = new System.Windows.Forms.Padding(0);
            this.editJunkMaskButton.Name = "editJunkMaskButton";
            this.editJunkMaskButton.ShowFocusRect = false;
            this.editJunkMaskButton.ShowOutline = false;
            this.editJunkMaskButton.Size = new System.Drawing.Size(26, 26);
            this.editJunkMaskButton.TabIndex = 2;
            //
            // JunkFilesDialog
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(470, 457);
            this.Controls.Add(this.panelProfileButtons);
            this.Controls.Add(this.defaultButton);
            this.Controls.Add(this.junkFileView);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(300, 300);
            this.Name = "JunkFilesDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Junk Files";
            ((System.ComponentModel.ISupportInitialize)(this.junkFileView)).EndInit();
            this.panelProfileButtons.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		internal JunkFilesDialog(IOptimizationSettings settings)
			: base()
		{
			// The masks are copied into a new list, so the edits here change only this list and
			// not the settings' collection. Sorting gives the order the view shows.
			masks = new ArrayList(settings.JunkFileMasks.Count);
			masks.AddRange(settings.JunkFileMasks);
			masks.Sort();

            //
            // Required for Windows Form Designer support
            //
            this.InitializeComponent();
		}

		/// <summary>
		/// Returns the working list itself, not a copy.
		/// </summary>
		public ArrayList Masks
		{
			get
			{
				return masks;
			}
		}

		#region Control initilization

		protected override void InitChildControls()
		{
			junkFileView.SubItemColumns.Add( Translator.GetString(GetType(), "JunkDescriptionHeaderText") );
		}

		protected override void InitEventHandlers()
		{
			defaultButton.Click += new EventHandler(OnDefaultButtonClicked);

			addJunkMaskButton.Click += new EventHandler(OnAddJunkMask);
			removeJunkMaskButton.Click += new EventHandler(OnRemoveJunkMask);
			editJunkMaskButton.Click += new EventHandler(OnEditJunkMask);

			junkFileView.ItemSelectionChanged += new ItemSelectionChangedEventHandler(OnItemSelectionChanged);
			junkFileView.ItemActivated +=  new ItemActivatedEventHandler(OnItemActivated);
			junkFileView.GotFocus += new EventHandler(OnJunkFileViewGotFocus);
		}

		#endregion

		#region Localization

		public override void Translate()
		{
			okButton.Text = CommonStrings.GetButtonName("OK");
			cancelButton.Text = CommonStrings.GetButtonName("Cancel");
			defaultButton.Text = Translator.GetString( GetType(), "DefaultButtonText" );

			junkFileView.MainColumn.Text = Translator.GetString( GetType(), "JunkMaskHeaderText" );
			Text = Translator.GetString( GetType(), "JunkFilesDialogHeader" );

			ToolTipManager.SetToolTip(addJunkMaskButton, new InvToolTipInfo(Translator.GetString( "ToolTip_AddJunkFileMask" )));
			ToolTipManager.SetToolTip(removeJunkMaskButton, new InvToolTipInfo(Translator.GetString( "ToolTip_RemoveJunkFileMask" )));
			ToolTipManager.SetToolTip(editJunkMaskButton, new InvToolTipInfo(Translator.GetString( "ToolTip_EditJunkFileMask" )));
		}

		#endregion

		#region Dialog initialization

		protected override void TuneForm()
		{
			junkFileView.MainColumn.Width = 100;
			// The description column fills the width left beside the mask column; for example, a
			// client width of 440 leaves 340.
			junkFileView.SubItemColumns[0].Width = (junkFileView.ClientSize.Width - junkFileView.MainColumn.Width);

			// Nothing is selected yet, so edit and remove start disabled until
			// OnItemSelectionChanged enables them.
			editJunkMaskButton.Enabled = false;
			removeJunkMaskButton.Enabled = false;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// The rows are first built here; until then the list view has no items.
			UpdateContent();
			UpdateDefaultButtonState();

		}

		#endregion

		#region Handlers

		private void OnItemSelectionChanged(object sender, ItemSelectionChangedEventArgs e)
		{
			removeJunkMaskButton.Enabled = editJunkMaskButton.Enabled = junkFileView.SelectedItems.Count > 0;
		}

		private void OnItemActivated(object sender, ItemActivatedEventArgs e)
		{
			editJunkMaskButton.Enabled = (e.Item != null);
		}

		private void OnAddJunkMask(object sender, EventArgs e)
		{
			// Passes index -1 for a new mask, where the edit path passes the row being edited.
			JunkMaskDialog dialog = new JunkMaskDialog(masks, -1);
			dialog.Initialize();
			if( dialog.ShowDialog() == DialogResult.OK )
			{
				masks.Add(dialog.Mask);
				// Re-sorts after the add so list positions match the view order. SetFocusedMask
				// finds the new mask by value, since its index is only known after sorting.
				masks.Sort();
				UpdateContent();
				UpdateDefaultButtonState();
				SetFocusedMask(dialog.Mask);
			}
		}

		private void OnEditJunkMask(object sender, EventArgs e)
		{
			if( junkFileView.SelectedItems.Count < 1 )
			{
				return;
			}

			UltraListViewItem activeItem = junkFileView.ActiveItem;
			if( activeItem != null )
			{
				// The row index equals the list index because UpdateContent fills rows in the same
				// order as masks.
				JunkMaskDialog dialog = new JunkMaskDialog(masks, activeItem.Index);
				dialog.Initialize();
				if( dialog.ShowDialog() == DialogResult.OK )
				{
					// Replaces the mask in place, then re-sorts, since the edited text may belong
					// at another position.
					masks[activeItem.Index] = dialog.Mask;
					masks.Sort();
					UpdateContent();
					UpdateDefaultButtonState();
					SetFocusedMask(dialog.Mask);
				}
			}
		}

		private void OnRemoveJunkMask(object sender, EventArgs e)
		{
			UltraListViewSelectedItemsCollection selectedItems = junkFileView.SelectedItems;
			int iCount = selectedItems.Count;
			if( iCount > 0 )
			{
				string message = Translator.GetString(GetType(), "RemoveMasks");
				DialogResult result = InvMessageBox.ShowQuestion(this, message, MainForm.Instance().StandardDialogTitle);
				
				if( result == DialogResult.Yes )
				{
					junkFileView.ActiveItem = null;

					// From the last to the first, so a selection that drops removed items still
					// holds the ones not yet removed at the lower positions.
					for( int i = iCount - 1; i >= 0; --i )
					{
						// Takes the row position before removing the row, so the same index drops
						// the matching entry from masks and the two stay aligned.
						int index = junkFileView.Items.IndexOf(selectedItems[i]);
						junkFileView.Items.Remove(selectedItems[i]);
						masks.RemoveAt(index);
					}
					selectedItems.Clear();

					// The rows were removed directly, so no UpdateContent is needed, but the
					// default state may have changed.
					UpdateDefaultButtonState();
				}
			}
		}

		private void OnDefaultButtonClicked(object sender, EventArgs e)
		{
			// Trims the list to the default count by removing repeatedly at index iDefCount; for
			// example, 7 masks and 5 defaults removes the entries at positions 5 and 6. With fewer
			// masks than defaults, iRemoveCount is negative and nothing is removed.
			int iDefCount = OptimizationSettings.DefaultJunkFiles.Length;
			int iCount = masks.Count;
			int iRemoveCount = iCount - iDefCount;
			for( int i = 0; i < iRemoveCount; ++i )
			{
				masks.RemoveAt(iDefCount);
			}

			// Overwrites the existing slots and appends the rest; for example, 3 masks and 5
			// defaults overwrites slots 0 to 2 and adds 3 and 4. User-added masks are discarded.
			for( int i = 0; i < iDefCount; ++i )
			{
				if( i < iCount )
				{
					masks[i] = OptimizationSettings.DefaultJunkFiles[i];
				}
				else
				{
					masks.Add(OptimizationSettings.DefaultJunkFiles[i]);
				}
			}
			masks.Sort();

			UpdateContent();
			// The list now holds exactly the defaults, so the button is disabled directly instead
			// of through UpdateDefaultButtonState.
			defaultButton.Enabled = false;
		}

		private void OnJunkFileViewGotFocus(object sender, EventArgs e)
		{
			// With no selection, selects the active row, or the first row if none is active; an
			// empty list is left as it is.
			if( junkFileView.SelectedItems.Count == 0 )
			{
				if( junkFileView.ActiveItem == null )
				{
					if( junkFileView.Items.Count == 0 )
					{
						return;
					}
					junkFileView.ActiveItem = junkFileView.Items[0];
				}
				junkFileView.SelectedItems.Add(junkFileView.ActiveItem);
			}
		}
		#endregion

		#region Other methods
		/// <summary>
		/// Enables the button unless masks has the same count as the defaults and contains each of
		/// them; order is ignored. An equal-count list holding a duplicate must miss some default,
		/// so it enables the button.
		/// </summary>
		private void UpdateDefaultButtonState()
		{
			if( masks.Count == OptimizationSettings.DefaultJunkFiles.Length )
			{
				int iCount = OptimizationSettings.DefaultJunkFiles.Length;
				for( int i = 0; i < iCount; ++i )
				{
					if( !masks.Contains(OptimizationSettings.DefaultJunkFiles[i]) )
					{
						defaultButton.Enabled = true;
						return;
					}
				}
				defaultButton.Enabled = false;
			}
			else
			{
				defaultButton.Enabled = true;
			}
		}

		/// <summary>
		/// Linear search using exact, case-sensitive string equality; returns the position among
		/// the defaults, or -1.
		/// </summary>
		private int DefaultJunkMaskIndex(string mask)
		{
			int iCount = OptimizationSettings.DefaultJunkFiles.Length;
			for( int i = 0; i < iCount; ++i )
			{
				if( OptimizationSettings.DefaultJunkFiles[i] == mask )
				{
					return i;
				}
			}
			return -1;
		}

		private void UpdateContent()
		{
			StringBuilder builder = new StringBuilder();
			junkFileView.BeginUpdate();
			try
			{
				int iCount = masks.Count;
				// Reuses the existing rows and adds or removes only the difference. Removing at
				// iCount each time drops rows from the tail; for example, 5 rows and 3 masks
				// removes the row at index 3 twice.
				int iDelta = iCount - junkFileView.Items.Count;
				if( iDelta > 0 )
				{
					for( int i = 0; i < iDelta; ++i )
					{
						junkFileView.Items.Add(new UltraListViewItem());
					}
				}
				else if( iDelta < 0 )
				{
					iDelta *= (-1);
					for( int i = 0; i < iDelta; ++i )
					{
						junkFileView.Items.RemoveAt(iCount);
					}
				}

				for( int i = 0; i < iCount; ++i )
				{
					UltraListViewItem item = junkFileView.Items[i];
					string allowed = (string)masks[i];

					item.Value = allowed;

					builder.Remove(0, builder.Length);
					// A default mask gets the key JunkDescription plus its one-based position, so
					// the first default uses JunkDescription1. Any other mask uses
					// JunkDescriptionUser.
					int index = DefaultJunkMaskIndex(allowed);
					if( index != -1 )
					{
						builder.AppendFormat("JunkDescription{0}", index+1);
					}
					else
					{
						builder.Append("JunkDescriptionUser");
					}

					item.SubItems[0].Value = Translator.GetString( GetType(), builder.ToString() );

					item.Appearance.Image = GuiResources.GetPropertyImage("file");
				}
			}
			finally
			{
				junkFileView.EndUpdate();
			}
		}

		private void SetFocusedMask(string mask)
		{
			// Looks the mask up by value after the sort. IndexOf returns the first match, so a
			// duplicated mask focuses its first occurrence.
			junkFileView.SelectedItems.Clear();

			int index = masks.IndexOf(mask);
			junkFileView.Items[index].Activate();
			junkFileView.SelectedItems.Add(junkFileView.ActiveItem);
			
			removeJunkMaskButton.Enabled = true;
		}

		#endregion
	}
}
