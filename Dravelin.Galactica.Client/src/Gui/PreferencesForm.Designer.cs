namespace Dravelin.Galactica.Client.Gui
{
    partial class PreferencesForm : Dravelin.Shared.Forms.PreferencesFormBase
    {
        /// <summary>
        /// Designer variable used to keep track of non-visual components.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl2;
        private Dravelin.Shared.Forms.InvLabel labelPassword;
        private Dravelin.Shared.Forms.InvTextBox textBoxPassword;
        private Dravelin.Shared.Forms.InvLabel labelAccountName;
        private Dravelin.Shared.Forms.InvTextBox textBoxAccountName;
        private Dravelin.Shared.Forms.InvLabel labelEMailToSend;
        private Dravelin.Shared.Forms.InvTextBox textBoxEmailToSend;
        private Dravelin.Shared.Forms.InvLabel labelFailedSubject;
        private Dravelin.Shared.Forms.InvTextBox textBoxFailedSubject;
        private Dravelin.Shared.Forms.InvLabel labelSuccessSubject;
        private Dravelin.Shared.Forms.InvTextBox textBoxSuccessSubject;
        private Dravelin.Shared.Forms.InvCheckBox checkBoxFailedNotification;
        private Dravelin.Shared.Forms.InvCheckBox checkBoxSuccesNotification;
        private Dravelin.Shared.Forms.InvGroupBox groupBoxCheckBoxes;
        private Dravelin.Shared.Forms.InvGroupBox groupBoxMapi;
        private Dravelin.Shared.Forms.InvLabel labelConfirmPassword;
        private Dravelin.Shared.Forms.InvTextBox textBoxConfirmPassword;
        
        /// <summary>
        /// Disposes resources used by the form.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab2 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreferencesForm));
            this.ultraTabPageControl2 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.groupBoxMapi = new Dravelin.Shared.Forms.InvGroupBox();
            this.labelConfirmPassword = new Dravelin.Shared.Forms.InvLabel();
            this.textBoxConfirmPassword = new Dravelin.Shared.Forms.InvTextBox();
            this.labelEMailToSend = new Dravelin.Shared.Forms.InvLabel();
            this.textBoxEmailToSend = new Dravelin.Shared.Forms.InvTextBox();
            this.labelPassword = new Dravelin.Shared.Forms.InvLabel();
            this.textBoxAccountName = new Dravelin.Shared.Forms.InvTextBox();
            this.textBoxPassword = new Dravelin.Shared.Forms.InvTextBox();
            this.labelAccountName = new Dravelin.Shared.Forms.InvLabel();
            this.groupBoxCheckBoxes = new Dravelin.Shared.Forms.InvGroupBox();
            this.checkBoxSuccesNotification = new Dravelin.Shared.Forms.InvCheckBox();
            this.labelFailedSubject = new Dravelin.Shared.Forms.InvLabel();
            this.textBoxFailedSubject = new Dravelin.Shared.Forms.InvTextBox();
            this.labelSuccessSubject = new Dravelin.Shared.Forms.InvLabel();
            this.textBoxSuccessSubject = new Dravelin.Shared.Forms.InvTextBox();
            this.checkBoxFailedNotification = new Dravelin.Shared.Forms.InvCheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.tabControl)).BeginInit();
            this.tabControl.SuspendLayout();
            this.tabPageNotifications.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupTips)).BeginInit();
            this.groupTips.SuspendLayout();
            this.ultraTabPageControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupBoxMapi)).BeginInit();
            this.groupBoxMapi.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxConfirmPassword)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxEmailToSend)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxAccountName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxPassword)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupBoxCheckBoxes)).BeginInit();
            this.groupBoxCheckBoxes.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxFailedSubject)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxSuccessSubject)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            appearance1.BorderColor = System.Drawing.SystemColors.ControlDarkDark;
            this.tabControl.Appearance = appearance1;
            this.tabControl.Controls.Add(this.ultraTabPageControl2);
            this.tabControl.FlatMode = true;
            this.tabControl.Size = new System.Drawing.Size(494, 356);
            this.tabControl.Style = (Infragistics.Win.UltraWinTabControl.UltraTabControlStyle)4;
            this.tabControl.TabPageMargins.Left = 1;
            this.tabControl.TabPageMargins.Right = 1;
            ultraTab2.TabPage = this.ultraTabPageControl2;
            ultraTab2.Text = "tabMailNotifications";
            this.tabControl.Tabs.AddRange(new Infragistics.Win.UltraWinTabControl.UltraTab[] {
									ultraTab2});
            this.tabControl.TabsPerRow = 1;
            this.tabControl.Controls.SetChildIndex(this.ultraTabPageControl2, 0);
            this.tabControl.Controls.SetChildIndex(this.tabPageNotifications, 0);
            this.tabControl.Controls.SetChildIndex(this.tabSharedControlsPage, 0);
            // 
            // tabSharedControlsPage
            // 
            this.tabSharedControlsPage.Size = new System.Drawing.Size(488, 333);
            // 
            // tabPageNotifications
            // 
            this.tabPageNotifications.Location = new System.Drawing.Point(-10000, -10000);
            this.tabPageNotifications.Size = new System.Drawing.Size(488, 333);
            // 
            // groupTips
            // 
            this.groupTips.Size = new System.Drawing.Size(468, 78);
            // 
            // checkShowTips
            // 
            this.checkShowTips.Size = new System.Drawing.Size(444, 20);
            // 
            // checkShowBalloonTips
            // 
            this.checkShowBalloonTips.Size = new System.Drawing.Size(444, 20);
            // 
            // ultraTabPageControl2
            // 
            this.ultraTabPageControl2.Controls.Add(this.groupBoxMapi);
            this.ultraTabPageControl2.Controls.Add(this.groupBoxCheckBoxes);
            this.ultraTabPageControl2.Location = new System.Drawing.Point(3, 21);
            this.ultraTabPageControl2.Name = "ultraTabPageControl2";
            this.ultraTabPageControl2.Size = new System.Drawing.Size(488, 333);
            // 
            // groupBoxMapi
            // 
            this.groupBoxMapi.Controls.Add(this.textBoxConfirmPassword);
            this.groupBoxMapi.Controls.Add(this.textBoxPassword);
            this.groupBoxMapi.Controls.Add(this.labelConfirmPassword);
            this.groupBoxMapi.Controls.Add(this.labelEMailToSend);
            this.groupBoxMapi.Controls.Add(this.textBoxEmailToSend);
            this.groupBoxMapi.Controls.Add(this.labelPassword);
            this.groupBoxMapi.Controls.Add(this.textBoxAccountName);
            this.groupBoxMapi.Controls.Add(this.labelAccountName);
            this.groupBoxMapi.Location = new System.Drawing.Point(3, 176);
            this.groupBoxMapi.Name = "groupBoxMapi";
            this.groupBoxMapi.Size = new System.Drawing.Size(480, 151);
            this.groupBoxMapi.SupportThemes = false;
            this.groupBoxMapi.TabIndex = 11;
            // 
            // labelConfirmPassword
            // 
            this.labelConfirmPassword.Location = new System.Drawing.Point(253, 101);
            this.labelConfirmPassword.Name = "labelConfirmPassword";
            this.labelConfirmPassword.Size = new System.Drawing.Size(212, 13);
            this.labelConfirmPassword.TabIndex = 11;
            this.labelConfirmPassword.Text = "labelConfirmPassword";
            // 
            // textBoxConfirmPassword
            // 
            this.textBoxConfirmPassword.Location = new System.Drawing.Point(253, 120);
            this.textBoxConfirmPassword.Name = "textBoxConfirmPassword";
            this.textBoxConfirmPassword.PasswordChar = '*';
            this.textBoxConfirmPassword.Size = new System.Drawing.Size(212, 21);
            this.textBoxConfirmPassword.TabIndex = 10;
            this.textBoxConfirmPassword.Text = "textBoxConfirmPassword";
            
            // 
            // labelEMailToSend
            // 
            this.labelEMailToSend.Location = new System.Drawing.Point(13, 11);
            this.labelEMailToSend.Name = "labelEMailToSend";
            this.labelEMailToSend.Size = new System.Drawing.Size(235, 17);
            this.labelEMailToSend.TabIndex = 7;
            this.labelEMailToSend.Text = "labelEMailToSend";
            // 
            // textBoxEmailToSend
            // 
            this.textBoxEmailToSend.Location = new System.Drawing.Point(13, 29);
            this.textBoxEmailToSend.Name = "textBoxEmailToSend";
            this.textBoxEmailToSend.Size = new System.Drawing.Size(452, 21);
            this.textBoxEmailToSend.TabIndex = 4;
            this.textBoxEmailToSend.Text = "textBoxEmailToSend";
            // 
            // labelPassword
            // 
            this.labelPassword.Location = new System.Drawing.Point(254, 57);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.Size = new System.Drawing.Size(212, 16);
            this.labelPassword.TabIndex = 9;
            this.labelPassword.Text = "labelPassword";
            // 
            // textBoxAccountName
            // 
            this.textBoxAccountName.Location = new System.Drawing.Point(13, 75);
            this.textBoxAccountName.Name = "textBoxAccountName";
            this.textBoxAccountName.Size = new System.Drawing.Size(212, 21);
            this.textBoxAccountName.TabIndex = 5;
            this.textBoxAccountName.Text = "textBoxAccountName";
            // 
            // textBoxPassword
            // 
            this.textBoxPassword.Location = new System.Drawing.Point(253, 75);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.PasswordChar = '*';
            this.textBoxPassword.Size = new System.Drawing.Size(212, 21);
            this.textBoxPassword.TabIndex = 6;
            this.textBoxPassword.Text = "textBoxPassword";
            // 
            // labelAccountName
            // 
            this.labelAccountName.Location = new System.Drawing.Point(13, 57);
            this.labelAccountName.Name = "labelAccountName";
            this.labelAccountName.Size = new System.Drawing.Size(235, 17);
            this.labelAccountName.TabIndex = 9;
            this.labelAccountName.Text = "labelAccountName";
            // 
            // groupBoxCheckBoxes
            // 
            this.groupBoxCheckBoxes.Controls.Add(this.checkBoxSuccesNotification);
            this.groupBoxCheckBoxes.Controls.Add(this.labelFailedSubject);
            this.groupBoxCheckBoxes.Controls.Add(this.textBoxFailedSubject);
            this.groupBoxCheckBoxes.Controls.Add(this.labelSuccessSubject);
            this.groupBoxCheckBoxes.Controls.Add(this.textBoxSuccessSubject);
            this.groupBoxCheckBoxes.Controls.Add(this.checkBoxFailedNotification);
            this.groupBoxCheckBoxes.Location = new System.Drawing.Point(3, 6);
            this.groupBoxCheckBoxes.Name = "groupBoxCheckBoxes";
            this.groupBoxCheckBoxes.Size = new System.Drawing.Size(480, 164);
            this.groupBoxCheckBoxes.SupportThemes = false;
            this.groupBoxCheckBoxes.TabIndex = 10;
            // 
            // checkBoxSuccesNotification
            // 
            this.checkBoxSuccesNotification.Location = new System.Drawing.Point(13, 15);
            this.checkBoxSuccesNotification.Name = "checkBoxSuccesNotification";
            this.checkBoxSuccesNotification.Size = new System.Drawing.Size(326, 13);
            this.checkBoxSuccesNotification.TabIndex = 0;
            this.checkBoxSuccesNotification.Text = "checkBoxSuccesNotification";
            // 
            // labelFailedSubject
            // 
            this.labelFailedSubject.Location = new System.Drawing.Point(29, 112);
            this.labelFailedSubject.Name = "labelFailedSubject";
            this.labelFailedSubject.Size = new System.Drawing.Size(310, 17);
            this.labelFailedSubject.TabIndex = 5;
            this.labelFailedSubject.Text = "labelFailedSubject";
            // 
            // textBoxFailedSubject
            // 
            this.textBoxFailedSubject.Location = new System.Drawing.Point(29, 130);
            this.textBoxFailedSubject.Name = "textBoxFailedSubject";
            this.textBoxFailedSubject.Size = new System.Drawing.Size(436, 21);
            this.textBoxFailedSubject.TabIndex = 3;
            this.textBoxFailedSubject.Text = "textBoxFailedSubject";
            // 
            // labelSuccessSubject
            // 
            this.labelSuccessSubject.Location = new System.Drawing.Point(29, 36);
            this.labelSuccessSubject.Name = "labelSuccessSubject";
            this.labelSuccessSubject.Size = new System.Drawing.Size(310, 17);
            this.labelSuccessSubject.TabIndex = 3;
            this.labelSuccessSubject.Text = "labelSuccessSubject";
            // 
            // textBoxSuccessSubject
            // 
            this.textBoxSuccessSubject.Location = new System.Drawing.Point(29, 54);
            this.textBoxSuccessSubject.Name = "textBoxSuccessSubject";
            this.textBoxSuccessSubject.Size = new System.Drawing.Size(436, 21);
            this.textBoxSuccessSubject.TabIndex = 1;
            // 
            // checkBoxFailedNotification
            // 
            this.checkBoxFailedNotification.Location = new System.Drawing.Point(13, 89);
            this.checkBoxFailedNotification.Name = "checkBoxFailedNotification";
            this.checkBoxFailedNotification.Size = new System.Drawing.Size(326, 15);
            this.checkBoxFailedNotification.TabIndex = 2;
            this.checkBoxFailedNotification.Text = "checkBoxFailedNotification";
            // 
            // PreferencesForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(494, 401);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "PreferencesForm";
            this.Text = "PreferencesForm";
            ((System.ComponentModel.ISupportInitialize)(this.tabControl)).EndInit();
            this.tabControl.ResumeLayout(false);
            this.tabPageNotifications.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.groupTips)).EndInit();
            this.groupTips.ResumeLayout(false);
            this.ultraTabPageControl2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.groupBoxMapi)).EndInit();
            this.groupBoxMapi.ResumeLayout(false);
            this.groupBoxMapi.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxConfirmPassword)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxEmailToSend)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxAccountName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxPassword)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupBoxCheckBoxes)).EndInit();
            this.groupBoxCheckBoxes.ResumeLayout(false);
            this.groupBoxCheckBoxes.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxFailedSubject)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxSuccessSubject)).EndInit();
            this.ResumeLayout(false);

        }
	}
}
