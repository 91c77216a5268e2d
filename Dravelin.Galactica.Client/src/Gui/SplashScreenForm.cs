/*
 * Shows a borderless, centred splash window that refuses to close until a 13-second one-shot timer
 * fires. TuneForm starts the timer. OnTimer sets canClose and then calls Close on the form's
 * thread. OnClosing cancels every close attempt made before that flag is set.
 */
using System.Windows.Forms;
using Dravelin.Shared.Forms;

namespace Dravelin.Galactica.Client.Gui
{
	public class SplashScreenForm : InvForm
	{
        private delegate void CloseDelegate();
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
        private InvPanel mainPanel;
        private InvPictureBox pictureLogo;
        private InvLabel headerLabel;
        private InvRichTextBox textRichTextBox;
        private System.Timers.Timer timer;
        /// <summary>
        /// Stays false until OnTimer runs, so OnClosing rejects any earlier close request,
        /// including one from the user.
        /// </summary>
        private bool canClose;

		#region Disposing
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing ); 
		}
        #endregion

        #region Constructor
        public SplashScreenForm()
		{

			InitializeComponent();
		}
		#endregion

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SplashScreenForm));
            this.mainPanel = new Dravelin.Shared.Forms.InvPanel();
            this.headerLabel = new Dravelin.Shared.Forms.InvLabel();
            this.pictureLogo = new Dravelin.Shared.Forms.InvPictureBox();
            this.textRichTextBox = new Dravelin.Shared.Forms.InvRichTextBox();
            this.mainPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.mainPanel.Controls.Add(this.textRichTextBox);
            this.mainPanel.Controls.Add(this.headerLabel);
            this.mainPanel.Controls.Add(this.pictureLogo);
            this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainPanel.Location = new System.Drawing.Point(0, 0);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Size = new System.Drawing.Size(669, 316);
            this.mainPanel.TabIndex = 0;
            // 
            // headerLabel
            // 
            this.headerLabel.Location = new System.Drawing.Point(294, 11);
            this.headerLabel.Name = "headerLabel";
            this.headerLabel.Size = new System.Drawing.Size(366, 45);
            this.headerLabel.TabIndex = 4;
            this.headerLabel.Text = "invLabel1";
            // 
            // pictureLogo
            // 
            this.pictureLogo.BackColor = System.Drawing.Color.Transparent;
            this.pictureLogo.BackgroundImage = global::Dravelin.Galactica.Client.Properties.Resources.splash_logo;
            this.pictureLogo.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pictureLogo.InitialImage = null;
            this.pictureLogo.Location = new System.Drawing.Point(0, 0);
            this.pictureLogo.Name = "pictureLogo";
            this.pictureLogo.Size = new System.Drawing.Size(288, 315);
            this.pictureLogo.TabIndex = 2;
            this.pictureLogo.TabStop = false;
            // 
            // textRichTextBox
            // 
            this.textRichTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textRichTextBox.Location = new System.Drawing.Point(294, 62);
            this.textRichTextBox.Name = "textRichTextBox";
            this.textRichTextBox.ReadOnly = true;
            this.textRichTextBox.Size = new System.Drawing.Size(366, 241);
            this.textRichTextBox.TabIndex = 5;
            this.textRichTextBox.TabStop = false;
            // 
            // SplashScreenForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(669, 316);
            this.Controls.Add(this.mainPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "SplashScreenForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SplashScreenForm";
            this.mainPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureLogo)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

        #region Implementation of InvEventForm
        public override void Translate()
        {
            base.Translate();
            textRichTextBox.Text = Shared.Utils.Translator.GetString(GetType(), "Text");
            this.headerLabel.Text = Application.ProductName + " FreeWare";
            this.Text = headerLabel.Text;
        }

        protected override void TuneForm()
        {
            base.TuneForm();
            mainPanel.BackColor = Shared.Forms.Drawing.InvColor.ControlBackground;
            this.headerLabel.Font = Shared.Forms.Drawing.InvFont.BoldBig;
            this.headerLabel.Appearance.BackColor = Shared.Forms.Drawing.InvColor.ControlBackground;
            // A 13000 ms interval with AutoReset false fires exactly once, 13 seconds after
            // TuneForm runs.
            timer = new System.Timers.Timer(13000);
            timer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimer);
            timer.AutoReset = false;
            timer.Start();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // Assigned after base.OnClosing, so this value replaces whatever Cancel the Closing
            // handlers set.
            e.Cancel = !canClose;
        }

        private void OnTimer(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Set before Close so that the OnClosing triggered by this call lets the close
            // through.
            canClose = true;
            // System.Timers.Timer raises Elapsed on a thread-pool thread when no
            // SynchronizingObject is set, so Close is marshalled to the form's thread with Invoke.
            if (InvokeRequired)
            {
                Invoke(new CloseDelegate(Close));
            }
            else
            {
                Close();
            }
        }
        #endregion
	}
}
