/*
 * Dialog that prepares the user's logs through LogsManager.PrepareLogsToSend and then either shows
 * the resulting file path or mails it through MapiHelper. The Archive and Send buttons set toSend
 * and call MakeArchive. MakeArchive disables the buttons and runs the preparation on a lazily
 * built BackgroundWorker. LogsPreparingCompleted then re-enables the UI and shows the path, or
 * starts the mail, whose outcome OnMessageSent reports. When ObbenoProtocol.IsFreeware returns
 * nonzero, the comment box and Send button are hidden and the layout is compacted.
 */
using System;
using System.Windows.Forms;
using Dravelin.Galactica.Client.Helpers;
using Dravelin.Galactica.Client.Utils;
using Dravelin.Galactica.Server.Tools.Protocol;
using Dravelin.Shared;
using Dravelin.Shared.Forms;
using Dravelin.Shared.Forms.Drawing;
using Dravelin.Shared.Forms.Globalization;
using Dravelin.Shared.Utils;
using Infragistics.Win.Misc;

namespace Dravelin.Galactica.Client.Gui
{
	internal class SupportForm : InvForm
	{
        /// <summary>
        /// Shape of the work handed to the worker as its argument; the string it returns is treated
        /// as the prepared file's path.
        /// </summary>
        private delegate string LogsManagementHandler();
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

        private InvLabel labelPromt;
        private InvButton buttonArchive;
        private InvButton buttonClose;
        private InvLabel labelClickToArchive;
        private InvPanel panelInfo;
        private InvButton buttonSend;
        private InvTextBox textBoxMessage;
        private InvLabel labelPath;
        private InvLabel labelComment;
        private InvTextBox textBoxDivider;
        private Infragistics.Win.FormattedLinkLabel.UltraFormattedLinkLabel linkLabelResult;
        private InvGroupBox groupBoxResult;
        /// <summary>
        /// True after Send and false after Archive; LogsPreparingCompleted reads it to choose
        /// between mailing the file and showing its path.
        /// </summary>
        private bool toSend;
        /// <summary>
        /// An underlined copy of the message box font, created in InitChildControls and released in
        /// Dispose.
        /// </summary>
        private System.Drawing.Font hyperFont;
        /// <summary>
        /// Only reach this through the BackgroundWorker property, which creates and wires it on
        /// first use.
        /// </summary>
        private System.ComponentModel.BackgroundWorker backgroundWorker;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
				if( hyperFont != null )
					hyperFont.Dispose();
			}
			base.Dispose( disposing );
		}

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SupportForm));
            this.labelPromt = new Dravelin.Shared.Forms.InvLabel();
            this.buttonArchive = new Dravelin.Shared.Forms.InvButton();
            this.buttonClose = new Dravelin.Shared.Forms.InvButton();
            this.labelClickToArchive = new Dravelin.Shared.Forms.InvLabel();
            this.panelInfo = new Dravelin.Shared.Forms.InvPanel();
            this.groupBoxResult = new Dravelin.Shared.Forms.InvGroupBox();
            this.linkLabelResult = new Infragistics.Win.FormattedLinkLabel.UltraFormattedLinkLabel();
            this.textBoxDivider = new Dravelin.Shared.Forms.InvTextBox();
            this.labelPath = new Dravelin.Shared.Forms.InvLabel();
            this.labelComment = new Dravelin.Shared.Forms.InvLabel();
            this.textBoxMessage = new Dravelin.Shared.Forms.InvTextBox();
            this.buttonSend = new Dravelin.Shared.Forms.InvButton();
            this.panelInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupBoxResult)).BeginInit();
            this.groupBoxResult.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxDivider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxMessage)).BeginInit();
            this.SuspendLayout();
            // 
            // labelPromt
            // 
            this.labelPromt.Location = new System.Drawing.Point(12, 12);
            this.labelPromt.Name = "labelPromt";
            this.labelPromt.Size = new System.Drawing.Size(527, 56);
            this.labelPromt.TabIndex = 0;
            this.labelPromt.Text = "invLabelPromt";
            // 
            // buttonArchive
            // 
            this.buttonArchive.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.buttonArchive.Location = new System.Drawing.Point(391, 300);
            this.buttonArchive.Name = "buttonArchive";
            this.buttonArchive.Size = new System.Drawing.Size(150, 23);
            this.buttonArchive.TabIndex = 1;
            this.buttonArchive.Text = "buttonArchive";
            // 
            // buttonClose
            // 
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonClose.Location = new System.Drawing.Point(461, 271);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 3;
            this.buttonClose.Text = "buttonClose";
            this.buttonClose.Visible = false;
            // 
            // labelClickToArchive
            // 
            this.labelClickToArchive.Location = new System.Drawing.Point(12, 239);
            this.labelClickToArchive.Name = "labelClickToArchive";
            this.labelClickToArchive.Size = new System.Drawing.Size(527, 55);
            this.labelClickToArchive.TabIndex = 4;
            this.labelClickToArchive.Text = "labelClickToArchive";
            // 
            // panelInfo
            // 
            this.panelInfo.Controls.Add(this.groupBoxResult);
            this.panelInfo.Controls.Add(this.textBoxDivider);
            this.panelInfo.Controls.Add(this.labelPath);
            this.panelInfo.Controls.Add(this.labelComment);
            this.panelInfo.Controls.Add(this.textBoxMessage);
            this.panelInfo.Controls.Add(this.buttonSend);
            this.panelInfo.Controls.Add(this.labelPromt);
            this.panelInfo.Controls.Add(this.labelClickToArchive);
            this.panelInfo.Controls.Add(this.buttonArchive);
            this.panelInfo.Controls.Add(this.buttonClose);
            this.panelInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelInfo.Location = new System.Drawing.Point(0, 0);
            this.panelInfo.Name = "panelInfo";
            this.panelInfo.Size = new System.Drawing.Size(555, 409);
            this.panelInfo.TabIndex = 5;
            // 
            // groupBoxResult
            // 
            this.groupBoxResult.Controls.Add(this.linkLabelResult);
            this.groupBoxResult.Location = new System.Drawing.Point(12, 329);
            this.groupBoxResult.Name = "groupBoxResult";
            this.groupBoxResult.Size = new System.Drawing.Size(529, 77);
            this.groupBoxResult.SupportThemes = false;
            this.groupBoxResult.TabIndex = 13;
            // 
            // linkLabelResult
            // 
            this.linkLabelResult.ActiveLinkAppearance = appearance1;
            this.linkLabelResult.HotTrackLinkAppearance = appearance2;
            this.linkLabelResult.LinkAppearance = appearance3;
            this.linkLabelResult.Location = new System.Drawing.Point(6, 15);
            this.linkLabelResult.Name = "linkLabelResult";
            this.linkLabelResult.Padding = new System.Drawing.Size(0, 0);
            this.linkLabelResult.Size = new System.Drawing.Size(517, 55);
            this.linkLabelResult.TabIndex = 12;
            this.linkLabelResult.TabStop = true;
            this.linkLabelResult.TreatValueAs = Infragistics.Win.FormattedLinkLabel.TreatValueAs.FormattedText;
            this.linkLabelResult.Value = "";
            this.linkLabelResult.VisitedLinkAppearance = appearance4;
            // 
            // textBoxDivider
            // 
            this.textBoxDivider.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxDivider.Location = new System.Drawing.Point(12, 229);
            this.textBoxDivider.Multiline = true;
            this.textBoxDivider.Name = "textBoxDivider";
            this.textBoxDivider.ReadOnly = true;
            this.textBoxDivider.Size = new System.Drawing.Size(529, 1);
            this.textBoxDivider.TabIndex = 11;
            // 
            // labelPath
            // 
            this.labelPath.Location = new System.Drawing.Point(12, 375);
            this.labelPath.Name = "labelPath";
            this.labelPath.Size = new System.Drawing.Size(170, 18);
            this.labelPath.TabIndex = 10;
            this.labelPath.Text = "labelPath";
            this.labelPath.Visible = false;
            // 
            // labelComment
            // 
            this.labelComment.Location = new System.Drawing.Point(12, 74);
            this.labelComment.Name = "labelComment";
            this.labelComment.Size = new System.Drawing.Size(116, 21);
            this.labelComment.TabIndex = 9;
            this.labelComment.Text = "labelComment";
            // 
            // textBoxMessage
            // 
            this.textBoxMessage.AcceptsReturn = true;
            this.textBoxMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxMessage.Location = new System.Drawing.Point(12, 101);
            this.textBoxMessage.Multiline = true;
            this.textBoxMessage.Name = "textBoxMessage";
            this.textBoxMessage.Scrollbars = System.Windows.Forms.ScrollBars.Both;
            this.textBoxMessage.Size = new System.Drawing.Size(529, 93);
            this.textBoxMessage.TabIndex = 7;
            // 
            // buttonSend
            // 
            this.buttonSend.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.buttonSend.Location = new System.Drawing.Point(391, 200);
            this.buttonSend.Name = "buttonSend";
            this.buttonSend.Size = new System.Drawing.Size(150, 23);
            this.buttonSend.TabIndex = 6;
            this.buttonSend.Text = "buttonSend";
            // 
            // SupportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(555, 409);
            this.Controls.Add(this.panelInfo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SupportForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Libra Support";
            this.panelInfo.ResumeLayout(false);
            this.panelInfo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupBoxResult)).EndInit();
            this.groupBoxResult.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.textBoxDivider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxMessage)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion
        internal SupportForm()
        {
            InitializeComponent();
        }

        #region /// <summary> Overrided events </summary>
        protected override void InitChildControls()
        {
            hyperFont = new System.Drawing.Font(textBoxMessage.Font.FontFamily, textBoxMessage.Font.Size, System.Drawing.FontStyle.Underline);
            // Hides the comment-and-send section and restacks what remains. For example, the
            // prompt grows from 56 to 66 pixels, so Archive moves to Y = 12 + 66 + 10 = 88 and the
            // result box to 88 + 23 + 10 = 121. The window then shrinks by 200 pixels.
            if ((ObbenoProtocol.IsFreeware() != 0))
            {
                labelComment.Visible = false;
                textBoxMessage.Visible = false;
                buttonSend.Visible = false;
                textBoxDivider.Visible = false;
                labelClickToArchive.Visible = false;
                labelPromt.Height += 10;
                buttonArchive.Location = new System.Drawing.Point(buttonArchive.Location.X, labelPromt.Location.Y + labelPromt.Height + 10);
                groupBoxResult.Location = new System.Drawing.Point(groupBoxResult.Location.X, buttonArchive.Location.Y + buttonArchive.Height + 10);
                Height = Height - 200;
                groupBoxResult.Visible = true;
                linkLabelResult.Visible = true;
            }
        }

        protected override void InitEventHandlers()
        {
            buttonArchive.Click += new System.EventHandler(OnArchiveClicked);
            buttonClose.Click   += new System.EventHandler(OnCloseClicked);
            buttonSend.Click    += new System.EventHandler(OnSendClicked);
            // MessageSent is reached through the type, so this subscription holds a reference to
            // the form until OnClosing removes it.
            MapiHelper.MessageSent += new MapiHelper.SendCompletedEventHandler(OnMessageSent);
        }

        override public void Translate()
        {
            Text = Translator.GetString(GetType(), "Title");
            // Uses the same nonzero test as InitChildControls so that the texts match the layout
            // chosen there.
            if ((ObbenoProtocol.IsFreeware() != 0))
            {
                labelPromt.Text = Translator.GetString(GetType(), "PromtFreeware");
                buttonArchive.Text = Translator.GetString(GetType(), "ArchiveButtonFreeware");
            }
            else
            {
                labelPromt.Text = Translator.GetString(GetType(), "Promt");
                buttonArchive.Text = Translator.GetString(GetType(), "ArchiveButton");
            }
            labelClickToArchive.Text = Translator.GetString(GetType(), "ArchiveLabel");
            labelComment.Text        = Translator.GetString(GetType(), "Comment");
            textBoxMessage.Text      = Translator.GetString(GetType(), "CommentEnterHere");
            buttonSend.Text          = Translator.GetString(GetType(), "ButtonSend");
            groupBoxResult.Text      = Translator.GetString(GetType(), "LabelPath");
            buttonClose.Text         = CommonStrings.GetButtonName("Close");
            // Placeholder shown until a preparation finishes.
            linkLabelResult.Value    = Translator.GetString(GetType(), "NotPrepared");
            linkLabelResult.Appearance.ForeColor = labelComment.Appearance.ForeColor;
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Reading the property here creates a worker if none exists yet. CancelAsync only sets
            // CancellationPending, which DoSupport does not read.
            if(BackgroundWorker.IsBusy)
            {
                BackgroundWorker.CancelAsync();
            }
            // Removal works with a new delegate instance because delegate equality compares target
            // and method.
            MapiHelper.MessageSent -= new MapiHelper.SendCompletedEventHandler(OnMessageSent);
        }
        #endregion

        #region /// <summary>Private properties</summary>
        private System.ComponentModel.BackgroundWorker BackgroundWorker
        {
            get
            {
                if(backgroundWorker == null)
                {
                    backgroundWorker = new System.ComponentModel.BackgroundWorker();
                    backgroundWorker.WorkerSupportsCancellation = true;
                    backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(DoSupport);
                    backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(LogsPreparingCompleted);
                }
                return backgroundWorker;
            }
        }
        #endregion

        #region /// <summary> Private methods </summary>
        private void DoSupport(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Runs on the worker thread. The returned path becomes e.Result, and any exception
            // thrown here reaches LogsPreparingCompleted as e.Error.
            e.Result = ((LogsManagementHandler)e.Argument)();
        }
        
        private void LogsPreparingCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // When the worker was started from a click, RunWorkerCompleted is raised back on the
            // UI thread, so controls can be updated directly.
            WaitCursor = false;
            panelInfo.Active = true;
            if (e.Error == null)
            {
                string filePath = (string)e.Result;
                if (toSend)
                {
                    // In send mode the buttons stay disabled until OnMessageSent re-enables them.
                    MapiHelper.Instance().SendMessage(textBoxMessage.Text, filePath);
                }
                else
                {
                    // The {logszip} placeholder in the translated text is replaced with the
                    // returned file path.
                    linkLabelResult.Value = Translator.GetString(GetType(), "textResult_Success").Replace("{logszip}", filePath);
                    UpdateUI(true);
                }
            }
            else
            {
                UpdateUI(true);
                Exception error = e.Error;
                // Only an InvException produces the failure text, naming the client log file and
                // the tools logs folder. Its inner exception's message is added on a new line when
                // present.
                if (error is InvException)
                {
                    linkLabelResult.Value = Translator.GetString(GetType(), "textResult_Fail").Replace("{clientlog}", Shared.Utils.Log.File).Replace("{toolslogs}", LogsManager.LogsFolderFullPath);
                    InvException hError = (InvException)(error);
                    if (hError.InnerException != null)
                    {
                        linkLabelResult.Value += string.Format("{0}Reason: {1}", System.Environment.NewLine, hError.InnerException.Message);
                    }
                }
                else
                {
                    // Any other error is rethrown from this handler after the buttons have already
                    // been re-enabled.
                    throw error;
                }
            }
        }

        private void OnMessageSent(Object sender, SendCompletedEventArgs args)
        {
            // Re-enables the buttons that stayed disabled since MakeArchive in send mode, whether
            // or not the mail succeeded.
            UpdateUI(true);
            if (args.Success)
            {
                InvMessageBox.ShowInfo(
                    this,
                    Translator.GetString(GetType(), "SuccessfulSend"),
                    MainForm.Instance().StandardDialogTitle);
            }
            else
            {
                InvMessageBox.ShowInfo(
                    this,
                    Translator.GetString(GetType(), "FailedSend"),
                    MainForm.Instance().StandardDialogTitle);
            }
        }

        private void OnCloseClicked(Object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// MakeArchive disables all three buttons together, and the completion paths re-enable
        /// them.
        /// </summary>
        private void UpdateUI(bool isEnabled)
        {
            buttonClose.Enabled = isEnabled;
            buttonArchive.Enabled = isEnabled;
            buttonSend.Enabled = isEnabled;
        }

        private void OnSendClicked(Object sender, EventArgs e)
        {
            toSend = true;
            MakeArchive();
        }

        private void OnArchiveClicked(Object sender, EventArgs e)
        {
            toSend = false;
            MakeArchive();
        }

        private void MakeArchive()
        {
            // Blocking further clicks while the worker is busy prevents a second RunWorkerAsync,
            // which would throw InvalidOperationException.
            UpdateUI(false);
            panelInfo.Active = false;
            WaitCursor = true;
            // The work is passed in as the argument, and DoSupport simply invokes it.
            BackgroundWorker.RunWorkerAsync(new LogsManagementHandler(LogsManager.PrepareLogsToSend));
        }
        #endregion
	}
}
