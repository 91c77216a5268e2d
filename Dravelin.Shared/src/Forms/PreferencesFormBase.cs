/*
 * Gives each program a preferences dialog it extends through protected fields: derived forms reach
 * the tab control, the tips check boxes and the buttons. InitializeComponent builds the tab
 * control with a single tips tab plus OK and Cancel, Translate fills every caption, OnLoad copies
 * the two tips flags from InvApplication.UserSettings into the check boxes, and OnClosing copies
 * them back and saves only after OK. With no user settings the boxes keep their defaults and
 * nothing is saved.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabControl;
using Dravelin.Shared.Forms.Globalization;
using Dravelin.Shared.Utils;

namespace Dravelin.Shared.Forms
{
    /// <summary>
    /// Base of a program's preferences dialog: a tab control whose first tab holds the tips
    /// settings, and OK and Cancel. The program adds its own tabs. The tips settings are read when
    /// the form loads and saved when it closes with OK.
    /// </summary>
    public class PreferencesFormBase : InvForm
    {
        #region Components designer vars

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Translate sets Tabs[0] as the tips tab, so tabs added by a derived form must come after
        /// it.
        /// </summary>
        protected InvTabControl tabControl;
        protected UltraTabSharedControlsPage tabSharedControlsPage;
        /// <summary>
        /// Page of the tips tab.
        /// </summary>
        protected UltraTabPageControl tabPageNotifications;
        protected InvGroupBox groupTips;
        protected InvCheckBox checkShowTips;
        protected InvCheckBox checkShowBalloonTips;
        protected InvButton buttonOK;
        protected InvButton buttonCancel;

        #endregion

        #region Form constructor

        public PreferencesFormBase()
        {
            InitializeComponent();
        }

        #endregion

        #region InvForm overrides

        /// <summary>
        /// Captions from the shared strings table (keys PreferencesFormBase_*).
        /// </summary>
        public override void Translate()
        {
            // Each caption is looked up under this type and a key; the buttons use the shared
            // button names.
            Text = Translator.GetString(typeof(PreferencesFormBase), "Title");
            tabControl.Tabs[0].Text = Translator.GetString(typeof(PreferencesFormBase), "TipsTab");
            groupTips.Text = Translator.GetString(typeof(PreferencesFormBase), "groupTips");
            checkShowTips.Text = Translator.GetString(typeof(PreferencesFormBase), "checkShowTips");
            checkShowBalloonTips.Text = Translator.GetString(typeof(PreferencesFormBase), "checkShowBalloonTips");
            buttonOK.Text = CommonStrings.GetButtonName("OK");
            buttonCancel.Text = CommonStrings.GetButtonName("Cancel");
        }

        #endregion

        #region System event handlers

        protected override void OnLoad(EventArgs e)
        {
            // base.OnLoad runs first, so Load handlers see the boxes before the saved values are
            // copied in.
            base.OnLoad(e);
            if (InvApplication.UserSettings != null)
            {
                checkShowTips.Checked = InvApplication.UserSettings.ShowTips;
                checkShowBalloonTips.Checked = InvApplication.UserSettings.ShowBalloonTips;
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // DialogResult is OK only when buttonOK, whose DialogResult is OK, closed the form;
            // Cancel, Escape or the close box skip the save.
            if (DialogResult == DialogResult.OK && InvApplication.UserSettings != null)
            {
                InvApplication.UserSettings.ShowTips = checkShowTips.Checked;
                InvApplication.UserSettings.ShowBalloonTips = checkShowBalloonTips.Checked;
                // Both flags are written before a single Save.
                InvApplication.UserSettings.Save();
            }
        }

        #endregion

        #region Generated code

        private void InitializeComponent()
        {
            UltraTab tabTips = new UltraTab();
            this.components = new System.ComponentModel.Container();
            this.tabControl = new InvTabControl();
            this.tabSharedControlsPage = new UltraTabSharedControlsPage();
            this.tabPageNotifications = new UltraTabPageControl();
            this.groupTips = new InvGroupBox();
            this.checkShowTips = new InvCheckBox();
            this.checkShowBalloonTips = new InvCheckBox();
            this.buttonOK = new InvButton();
            this.buttonCancel = new InvButton();
            ((System.ComponentModel.ISupportInitialize)(this.tabControl)).BeginInit();
            this.tabControl.SuspendLayout();
            this.tabPageNotifications.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupTips)).BeginInit();
            this.groupTips.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabSharedControlsPage);
            this.tabControl.Controls.Add(this.tabPageNotifications);
            this.tabControl.Location = new System.Drawing.Point(0, 0);
            this.tabControl.Name = "tabControl";
            this.tabControl.SharedControlsPage = this.tabSharedControlsPage;
            this.tabControl.Size = new System.Drawing.Size(494, 356);
            this.tabControl.TabIndex = 0;
            tabTips.TabPage = this.tabPageNotifications;
            tabTips.Text = "tabTips";
            this.tabControl.Tabs.AddRange(new UltraTab[] { tabTips });
            // 
            // tabSharedControlsPage
            // 
            this.tabSharedControlsPage.Location = new System.Drawing.Point(-10000, -10000);
            this.tabSharedControlsPage.Name = "tabSharedControlsPage";
            this.tabSharedControlsPage.Size = new System.Drawing.Size(488, 333);
            // 
            // tabPageNotifications
            // 
            this.tabPageNotifications.Controls.Add(this.groupTips);
            this.tabPageNotifications.Location = new System.Drawing.Point(1, 21);
            this.tabPageNotifications.Name = "tabPageNotifications";
            this.tabPageNotifications.Size = new System.Drawing.Size(488, 333);
            // 
            // groupTips
            // 
            this.groupTips.Controls.Add(this.checkShowTips);
            this.groupTips.Controls.Add(this.checkShowBalloonTips);
            this.groupTips.Location = new System.Drawing.Point(10, 10);
            this.groupTips.Name = "groupTips";
            this.groupTips.Size = new System.Drawing.Size(468, 78);
            this.groupTips.TabIndex = 0;
            this.groupTips.Text = "groupTips";
            // 
            // checkShowTips
            // 
            this.checkShowTips.Location = new System.Drawing.Point(12, 22);
            this.checkShowTips.Name = "checkShowTips";
            this.checkShowTips.Size = new System.Drawing.Size(444, 20);
            this.checkShowTips.TabIndex = 0;
            this.checkShowTips.Text = "checkShowTips";
            // 
            // checkShowBalloonTips
            // 
            this.checkShowBalloonTips.Location = new System.Drawing.Point(12, 46);
            this.checkShowBalloonTips.Name = "checkShowBalloonTips";
            this.checkShowBalloonTips.Size = new System.Drawing.Size(444, 20);
            this.checkShowBalloonTips.TabIndex = 1;
            this.checkShowBalloonTips.Text = "checkShowBalloonTips";
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(326, 368);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 22);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "buttonOK";
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(407, 368);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 22);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "buttonCancel";
            // 
            // PreferencesFormBase
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(494, 401);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.tabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PreferencesFormBase";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "PreferencesFormBase";
            ((System.ComponentModel.ISupportInitialize)(this.tabControl)).EndInit();
            this.tabControl.ResumeLayout(false);
            this.tabPageNotifications.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.groupTips)).EndInit();
            this.groupTips.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #region Dispose method

        /// <summary>
        /// Disposes the container only on an explicit Dispose, then the base form and its child
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
