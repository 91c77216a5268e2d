/*
 * Adds a mail-notification tab to the shared preferences dialog. InitChildControls loads the
 * current user settings into the controls and sets enableMapi from the server's MAPI check and the
 * freeware check. UpdateUI enables fields to match the two notification checkboxes. When the
 * dialog closes with OK, OnClosing validates the fields, saves the settings locally, sends them to
 * the server through RemotingHelper and may then change the service account. Because enableMapi
 * gates OnClosing, InitChildControls must have run before the dialog closes for anything to be
 * saved.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabControl;
using Dravelin.Galactica.Client.Helpers;
using Dravelin.Galactica.Client.Utils;
using Dravelin.Galactica.Server.Tools.Protocol;
using Dravelin.Shared.Forms;
using Dravelin.Shared.Forms.Drawing;
using Dravelin.Shared.Utils;

namespace Dravelin.Galactica.Client.Gui
{
	public partial class PreferencesForm : PreferencesFormBase
	{
	    /// <summary>
	    /// True only when the server reports MAPI as accessible and IsFreeware returns 0. While it
	    /// is false, OnClosing returns before saving or sending anything.
	    /// </summary>
	    private bool enableMapi;
	    /// <summary>
	    /// Kept between OK presses: an OK that the password or account check cancels has already
	    /// saved the new account name, so the next OK must still change the service account.
	    /// </summary>
	    private bool accountChanges;
	    
        public PreferencesForm()
        {
            //
            // The InitializeComponent() call is required for Windows Forms designer support.
            //
            InitializeComponent();
        }

        /// <summary>
        /// Runs base.Translate first so that these strings overwrite whatever the base class set.
        /// Tab index 1 is labelled as the notifications tab here, and OnTabControlActiveTabChanged
        /// uses the same index, so reordering tabs means updating both.
        /// </summary>
        public override void Translate()
        {
            base.Translate();
            //tab mail notifications
            checkBoxSuccesNotification.Text = Translator.GetString(this.GetType(), "SuccessNotifications");
            labelSuccessSubject.Text = Translator.GetString(this.GetType(), "SuccessSubject");
            checkBoxFailedNotification.Text = Translator.GetString(this.GetType(), "FailedNotifications");
            labelFailedSubject.Text = Translator.GetString(this.GetType(), "FailedSubject");
            labelEMailToSend.Text = Translator.GetString(this.GetType(), "EMailToSend");
            labelAccountName.Text = Translator.GetString(this.GetType(), "AccountName");
            labelPassword.Text = Translator.GetString(this.GetType(), "AccountPassword");
            labelConfirmPassword.Text = Translator.GetString(this.GetType(), "ConfirmPassword");
            
            //tab tips
            Text = Translator.GetString(this.GetType(), "Preferences");
            tabControl.Tabs[0].Text = Translator.GetString(this.GetType(), "TipsTab");
            tabControl.Tabs[1].Text = Translator.GetString(this.GetType(), "NotificationsTab");
        }

        /// <summary>
        /// Both checkboxes share one handler, so toggling either one re-runs UpdateUI.
        /// </summary>
        protected override void InitEventHandlers()
        {
            this.checkBoxFailedNotification.CheckedChanged += new EventHandler(this.OnNotificationsCheckedChanged);
            this.checkBoxSuccesNotification.CheckedChanged += new EventHandler(this.OnNotificationsCheckedChanged);
            
            tabControl.ActiveTabChanged += OnTabControlActiveTabChanged;
        }

        protected override void InitChildControls()
        {
            tabControl.Appearance.BorderColor = InvColor.ControlBorder;
            tabControl.Appearance.ForeColor = InvColor.ControlText;
            
            // With no current settings, the controls keep their designer placeholder texts, such
            // as "textBoxEmailToSend".
            if (UserSettings.Current != null)
            {
                UserSettings.Current.Load();
                checkBoxFailedNotification.Checked = UserSettings.Current.FailedNotifications;
                checkBoxSuccesNotification.Checked = UserSettings.Current.SuccessNotifications;
                textBoxEmailToSend.Text = UserSettings.Current.EMailTo;
                textBoxFailedSubject.Text = UserSettings.Current.FailedSubject;
                textBoxSuccessSubject.Text = UserSettings.Current.SuccessSubject;
                // The stored password is never read back. Ten spaces go in so the box looks
                // filled, which also passes CheckFields' non-empty test. Left untouched, this text
                // differs from the empty confirm box, so an account change fails the match check
                // in OnClosing until the user retypes both boxes.
                textBoxPassword.Text = "          ";
                textBoxConfirmPassword.Text = "";
                textBoxAccountName.Text = UserSettings.Current.AccountName;
            }
            //tool tips
            ToolTipManager.SetToolTip(textBoxAccountName, new InvToolTipInfo(Translator.GetString("ToolTip_ServiceAccountName")));
            ToolTipManager.SetToolTip(textBoxPassword, new InvToolTipInfo(Translator.GetString("ToolTip_ServiceAccountPassword")));
            ToolTipManager.SetToolTip(textBoxEmailToSend, new InvToolTipInfo(Translator.GetString("ToolTip_EmailToNotify")));
            ToolTipManager.SetToolTip(textBoxFailedSubject, new InvToolTipInfo(Translator.GetString("ToolTip_FailNotificationSubject")));
            ToolTipManager.SetToolTip(textBoxSuccessSubject, new InvToolTipInfo(Translator.GetString("ToolTip_SuccessNotificationSubject")));
            ToolTipManager.SetToolTip(textBoxConfirmPassword, new InvToolTipInfo(Translator.GetString("ToolTip_ServiceConfirmAccountPassword"))); 
            
            // Applies the enabled states for the checkbox values just loaded.
            UpdateUI();
            
            //mail notifications
            enableMapi = ServerMapiAccessible();
            // Both groups are disabled when the server cannot reach MAPI; the tooltip below
            // explains why on the tab control.
            groupBoxCheckBoxes.Enabled = enableMapi;
            groupBoxMapi.Enabled = enableMapi;
            if (!enableMapi)
            {
                ToolTipManager.SetToolTip(tabControl, new InvToolTipInfo(Translator.GetString("ToolTip_MapiCantBeAccessible")));
            }
            // A nonzero result disables the tips group and the whole mail tab, and clears
            // enableMapi so that OnClosing saves nothing.
            if (ObbenoProtocol.IsFreeware() != 0) 
            {
            	groupTips.Enabled = false;
            	enableMapi = false;
            	groupBoxCheckBoxes.Enabled = false;
				groupBoxMapi.Enabled = false;
            }
        }
        
        /// <summary>
        /// The remoting call is not wrapped here, so any exception it raises reaches
        /// InitChildControls.
        /// </summary>
        private bool ServerMapiAccessible()
        {
            return RemotingHelper.Instance().Server.IsMapiAccessible();
        }

        /// <summary>
        /// Setting e.Cancel keeps the dialog open so the user can correct input. The order matters:
        /// settings are saved and sent to the server before the password checks, so a cancel there
        /// leaves the new settings already stored.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            
            if (!enableMapi)
            {
                return;
            }
            
            if (DialogResult == DialogResult.OK)
            {
                // Fields are validated only when at least one notification is on. With both off,
                // the values are saved as they stand.
                if (checkBoxFailedNotification.Checked || checkBoxSuccesNotification.Checked)
                {
                    if (!CheckFields())
                    {
                        e.Cancel = true;
                        InvMessageBox.ShowError(this, Translator.GetString(this.GetType(), "CheckFields"), MainForm.Instance().StandardDialogTitle);
                        return;
                    }
                }
                
                // CheckChanges compares against the stored AccountName, so it must run before the
                // assignment that overwrites AccountName with the text box value.
                if (UserSettings.Current != null)
                {
                    //check password and account
                    accountChanges = accountChanges || CheckChanges();

                    UserSettings.Current.FailedNotifications = checkBoxFailedNotification.Checked;
                    UserSettings.Current.SuccessNotifications = checkBoxSuccesNotification.Checked;
                    UserSettings.Current.EMailTo = textBoxEmailToSend.Text;
                    UserSettings.Current.FailedSubject = textBoxFailedSubject.Text;
                    UserSettings.Current.SuccessSubject = textBoxSuccessSubject.Text;
                    UserSettings.Current.AccountName = textBoxAccountName.Text;
                    UserSettings.Current.Save();

                    try
                    {
                        // Sends the values just stored in UserSettings, so the server receives
                        // exactly what Save wrote.
                        RemotingHelper.Instance().Server.SetSettings(UserSettings.Current.EMailTo, UserSettings.Current.FailedNotifications, 
                                                                     UserSettings.Current.FailedSubject, UserSettings.Current.SuccessNotifications, 
                                                                     UserSettings.Current.SuccessSubject, UserSettings.Current.AccountName);

                        //change the service account
                        if (textBoxPassword.Enabled && accountChanges)
                        {
                            // Reached only when a notification is checked (which enables the
                            // password box) and the account changed.
                            if (textBoxPassword.Text != textBoxConfirmPassword.Text) 
                            {
                                InvMessageBox.ShowWarning(this, Translator.GetString(this.GetType(), "CheckPassword"), MainForm.Instance().StandardDialogTitle);
                                textBoxConfirmPassword.Focus();
                            	e.Cancel = true;
                            	return;
                            }
                            // The account and password pair is verified before the server is asked
                            // to switch the service account.
                            if (!CredentialsChecker.UserExist(textBoxAccountName.Text, textBoxPassword.Text)) 
                            {
                                InvMessageBox.ShowWarning(this, Translator.GetString("Credentials_ErrorAccount"), MainForm.Instance().StandardDialogTitle);
                                textBoxAccountName.Focus();       
                                e.Cancel = true;
                                return;
                            }
                        } 
                        else if (! textBoxPassword.Enabled && ! accountChanges) 
                        {
                        	// With notifications off and the account unchanged, there is nothing
                        	// more to do. The next line covers the remaining case of enabled
                        	// fields with no change.
                        	return;
                        }
                            
                        if ( ! accountChanges) return;
                        // Example: AccountName "svc" was stored with notifications on, and the
                        // user unchecks both. The account box is disabled, so CheckChanges sees ""
                        // against "svc" and returns true, while the disabled password box skips
                        // the checks above. The server is then called with an empty password.
                        // Whatever the result, the dialog still closes.
                        if (RemotingHelper.Instance().Server.ChangeServiceAccount(textBoxPassword.Enabled ? textBoxPassword.Text : string.Empty))
                        {
                            InvMessageBox.ShowInfo(this, Translator.GetString(this, "SuccessfulChangeAccountMessage"), MainForm.Instance().StandardDialogTitle);
                        }
                        else
                        {
                            InvMessageBox.ShowError(this, Translator.GetString(this, "UnSuccessfulChangeAccountMessage"), MainForm.Instance().StandardDialogTitle);
                        }
                    }
                    catch (Exception ex)
                    {
                        // e.Cancel is not set, so after an exception the dialog still closes.
                        MainForm.Instance().HandleStandardException(ex);
                    }
                }
            }
        }

        private void OnNotificationsCheckedChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }
        
        /// <summary>
        /// Index 1 is the tab that Translate labels as notifications. The freeware case shows a
        /// different tip and passes extra arguments.
        /// </summary>
        private void OnTabControlActiveTabChanged(object sender, ActiveTabChangedEventArgs e)
        {
            if (e.Tab.Index == 1) 
            {
                if (ObbenoProtocol.IsFreeware() != 0) {
                	Dravelin.Shared.Forms.Tips.Tip.Show("MailNotificationFreeware", false, null, false); 
                } else {
                 	Dravelin.Shared.Forms.Tips.Tip.Show("MailNotification");
                }
            } 
        }
        
        /// <summary>
        /// Compares the effective stored account with the effective on-screen account. The stored
        /// name counts only if it is non-empty and a stored notification was on, and the on-screen
        /// name counts only while its box is enabled. Example: "svc" stored with both notifications
        /// off gives ""; checking one notification with "svc" typed gives "svc", so the result is
        /// true. UserSettings.Current must be non-null here.
        /// </summary>
        private bool CheckChanges()
        {
            string accountName = !String.IsNullOrEmpty(UserSettings.Current.AccountName) && (UserSettings.Current.FailedNotifications || UserSettings.Current.SuccessNotifications) 
                    ? UserSettings.Current.AccountName : String.Empty;
            string currentAccountName = textBoxAccountName.Enabled ? textBoxAccountName.Text : String.Empty;
                    
            return (currentAccountName != accountName);
        }
        
        /// <summary>
        /// The e-mail, account and password fields follow either checkbox, and each subject field
        /// follows only its own checkbox. OnClosing and CheckChanges later read these enabled
        /// states.
        /// </summary>
        private void UpdateUI()
        {
            bool notificationsChecked = checkBoxFailedNotification.Checked || checkBoxSuccesNotification.Checked;
            
            labelEMailToSend.Enabled = notificationsChecked;
            textBoxEmailToSend.Enabled = notificationsChecked;
            labelAccountName.Enabled = notificationsChecked;
            textBoxAccountName.Enabled = notificationsChecked;
            labelPassword.Enabled = notificationsChecked;
            textBoxPassword.Enabled = notificationsChecked;
            labelConfirmPassword.Enabled = notificationsChecked;
            textBoxConfirmPassword.Enabled = notificationsChecked;
            
            textBoxFailedSubject.Enabled = checkBoxFailedNotification.Checked;
            labelFailedSubject.Enabled = checkBoxFailedNotification.Checked;
            textBoxSuccessSubject.Enabled = checkBoxSuccesNotification.Checked;
            labelSuccessSubject.Enabled = checkBoxSuccesNotification.Checked;
        }
        
        /// <summary>
        /// This is only a loose check: "a@" passes as an e-mail and "admin" fails. The ten-space
        /// default password counts as non-empty.
        /// </summary>
        private bool CheckFields()
        {
            bool checkEmail = textBoxEmailToSend.Text.Contains("@");
            bool checkAccount = !String.IsNullOrEmpty(textBoxAccountName.Text);
            bool checkPassword = !String.IsNullOrEmpty(textBoxPassword.Text);
            
            return (checkEmail && checkAccount && checkPassword);
        }
	}
}
