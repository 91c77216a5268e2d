/*
 * A modal tip dialog picked by a string key. Its title, message and description come from the
 * entry assembly's resources under "Tip_" + key + "_Title", "_Message" and "_Description". The
 * static ShowTip is the only way in. It checks UserSettings, builds the form, runs Initialize
 * (controls, tuning, style, then Translate) and shows it as a dialog. If the user unchecks the
 * show-again box, OnClosing adds the key to InvisibleTips, and later ShowTip calls for that key
 * return without showing anything.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using Infragistics.Win;
using Dravelin.Shared.Forms;
using Dravelin.Shared.Forms.Helpers;
using Dravelin.Shared.Forms.Drawing;
using Dravelin.Shared.Forms.Globalization;
using Dravelin.Shared.Utils;

namespace Dravelin.Shared.Forms.Tips
{
	internal class TipForm: InvForm
	{
		#region Fields

		/// <summary>
		/// Selects the resource strings and is the value stored in InvisibleTips.
		/// </summary>
		string key;
		/// <summary>
		/// True gives a Yes/No question; false gives an information tip with a single Close button.
		/// </summary>
		bool question;
		/// <summary>
		/// Text inserted into the description through string.Format.
		/// </summary>
		string additionalDescription;

		private System.ComponentModel.IContainer components;

		private InvPictureBox picture;
		private InvRichTextBox richTextDescription;
		private InvCheckBox checkShowAgain;
		private InvButton buttonYes;
		private InvButton buttonNo;
		private InvLabel labelMessage;
		private InvPanel panelMessage;
		private InvPanel panelIndent;
		#endregion

		#region Constructors

		/// <summary>
		/// Private, so instances are created only by ShowTip.
		/// </summary>
		private TipForm()
		{
			// Required for Windows.Forms Class Composition Designer support
			InitializeComponent();
		}

		private TipForm(string key, bool question, string additionalDescription): this()
		{
			this.key = key;
			this.question = question;
			this.additionalDescription = additionalDescription;
		}

		#endregion

		#region InvForm overrides

		/// <summary>
		/// Overrides the designer's OK/Cancel results. In question mode Enter maps to Yes and Esc
		/// to No. In info mode buttonYes is hidden, and buttonNo is both accept and cancel button,
		/// so Enter and Esc both reach it.
		/// </summary>
		protected override void InitChildControls()
		{
			checkShowAgain.Checked = true;
			buttonYes.Visible = question;
			if (question)
			{
				buttonYes.DialogResult = DialogResult.Yes;
				buttonNo.DialogResult = DialogResult.No;
				AcceptButton = buttonYes;
				CancelButton = buttonNo;
			}
			else
			{
				buttonNo.DialogResult = DialogResult.None;
				AcceptButton = buttonNo;
				CancelButton = buttonNo;
			}
		}

		protected override void TuneForm()
		{
			labelMessage.Appearance.TextVAlign = VAlign.Middle;
		}

		public override void ApplyStyle()
		{
			base.ApplyStyle();

			picture.Image = ImageLoader.GetTipImage();
			panelIndent.BackColor = InvColor.ControlBackground;
			labelMessage.Font = InvFont.BoldBig;
			labelMessage.Appearance.BackColor = InvColor.ControlBackground;
		}

		public override void Translate()
		{
			Text = Translator.GetString(Assembly.GetEntryAssembly(), "Tip_" + key + "_Title");
			labelMessage.Text = Translator.GetString(Assembly.GetEntryAssembly(), "Tip_" + key + "_Message");
			richTextDescription.Text = Translator.GetString(Assembly.GetEntryAssembly(), "Tip_" + key + "_Description");
			// The description resource acts as a format string. For example, "File {0} is locked"
			// with "a.txt" gives "File a.txt is locked". With a null or empty value the text stays
			// unformatted.
			if (!string.IsNullOrEmpty(additionalDescription))
			{
				richTextDescription.Text = string.Format(richTextDescription.Text, additionalDescription);
			}
			
			checkShowAgain.Text = Translator.GetString(GetType(), "checkShowAgain");
			buttonYes.Text = CommonStrings.GetButtonName("Yes");
			// The single button of an information tip is labelled "Close".
			buttonNo.Text = CommonStrings.GetButtonName(question ? "No" : "Close");
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// We save it only on the form closing to avoid saving settings after each tip close caused by
			// exception in the second tip.
			if (!checkShowAgain.Checked && InvApplication.UserSettings != null)
			{
				if (InvApplication.UserSettings.InvisibleTips == null)
				{
					InvApplication.UserSettings.InvisibleTips = new ArrayList();
				}

				InvApplication.UserSettings.InvisibleTips.Add(key);
				InvApplication.UserSettings.Save();
			}
		}

		#endregion

		#region Public statics

		/// <summary>
		/// Shows information tip form including info message and OK button.
		/// </summary>
		/// <param name="key">Tip key (or infomessage key).</param>
		/// <returns>Dialog result.</returns>
		public static DialogResult ShowTip(string key, bool question)
		{
			// These overloads pass a null additional description and keep the show-again box
			// enabled.
			return ShowTip(key, question, null, true);
		}

		public static DialogResult ShowTip(string key, bool question, string additionalDescription)
		{
			return ShowTip(key, question, additionalDescription, true);
		}

		/// <summary>
		/// Shows information tip form including info message, checkbox.
		/// </summary>
		/// <param name="key">Tip key (or infomessage key).</param>
		/// <param name="question">If true - cancel button added, and info message is a question.</param>
		/// <param name="canDisable">Disables check box.</param>
		/// <returns>Dialog result.</returns>
		public static DialogResult ShowTip(string key, bool question, string additionalDescription, bool canDisable)
		{
			// The tip is shown when there is no settings object at all, or when tips are enabled
			// and this key is not hidden.
			if (InvApplication.UserSettings == null || (InvApplication.UserSettings.ShowTips && 
				(InvApplication.UserSettings.InvisibleTips == null || 
				!InvApplication.UserSettings.InvisibleTips.Contains(key))))
			{
				using (TipForm tip = new TipForm(key, question, additionalDescription))
				{
					tip.Initialize();
					// Set after Initialize. When canDisable is false the box stays checked but
					// greyed out, so this tip cannot be hidden.
					tip.checkShowAgain.Enabled = canDisable;
					return tip.ShowDialog();
				}
			}
			else
			{
				// A skipped tip acts as if answered: Yes for a question, None for an information
				// tip.
				return question ? DialogResult.Yes : DialogResult.None;
			}
		}
		#endregion

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.picture = new InvPictureBox();
			this.richTextDescription = new InvRichTextBox();
			this.checkShowAgain = new InvCheckBox();
			this.buttonYes = new InvButton();
			this.buttonNo = new InvButton();
			this.labelMessage = new InvLabel();
			this.panelMessage = new InvPanel();
			this.panelIndent = new InvPanel();
			((System.ComponentModel.ISupportInitialize)(this.picture)).BeginInit();
			this.panelMessage.SuspendLayout();
			this.SuspendLayout();
			// 
			// picture
			// 
			this.picture.Dock = System.Windows.Forms.DockStyle.Left;
			this.picture.Location = new System.Drawing.Point(0, 0);
			this.picture.Name = "picture";
			this.picture.Size = new System.Drawing.Size(110, 222);
			this.picture.TabIndex = 0;
			this.picture.TabStop = false;
			// 
			// richTextDescription
			// 
			this.richTextDescription.Dock = System.Windows.Forms.DockStyle.Fill;
			this.richTextDescription.Location = new System.Drawing.Point(130, 50);
			this.richTextDescription.Name = "richTextDescription";
			this.richTextDescription.ReadOnly = true;
			this.richTextDescription.Size = new System.Drawing.Size(344, 172);
			this.richTextDescription.TabIndex = 2;
			this.richTextDescription.TabStop = false;
			// 
			// checkShowAgain
			// 
			this.checkShowAgain.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.checkShowAgain.Location = new System.Drawing.Point(10, 244);
			this.checkShowAgain.Name = "checkShowAgain";
			this.checkShowAgain.Size = new System.Drawing.Size(310, 20);
			this.checkShowAgain.TabIndex = 1;
			this.checkShowAgain.Text = "checkShowAgain";
			// 
			// buttonYes
			// 
			this.buttonYes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonYes.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonYes.Location = new System.Drawing.Point(328, 242);
			this.buttonYes.Name = "buttonYes";
			this.buttonYes.Size = new System.Drawing.Size(75, 22);
			this.buttonYes.TabIndex = 2;
			this.buttonYes.Text = "buttonYes";
			// 
			// buttonNo
			// 
			this.buttonNo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonNo.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonNo.Location = new System.Drawing.Point(409, 242);
			this.buttonNo.Name = "buttonNo";
			this.buttonNo.Size = new System.Drawing.Size(75, 22);
			this.buttonNo.TabIndex = 3;
			this.buttonNo.Text = "buttonNo";
			// 
			// labelMessage
			// 
			this.labelMessage.Dock = System.Windows.Forms.DockStyle.Top;
			this.labelMessage.Location = new System.Drawing.Point(130, 0);
			this.labelMessage.Name = "labelMessage";
			this.labelMessage.Size = new System.Drawing.Size(344, 50);
			this.labelMessage.TabIndex = 1;
			// 
			// panelMessage
			// 
			this.panelMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.panelMessage.Controls.Add(this.richTextDescription);
			this.panelMessage.Controls.Add(this.labelMessage);
			this.panelMessage.Controls.Add(this.panelIndent);
			this.panelMessage.Controls.Add(this.picture);
			this.panelMessage.Location = new System.Drawing.Point(10, 10);
			this.panelMessage.Name = "panelMessage";
			this.panelMessage.ShowBorder = true;
			this.panelMessage.Size = new System.Drawing.Size(474, 222);
			this.panelMessage.TabIndex = 0;
			// 
			// panelIndent
			// 
			this.panelIndent.Dock = System.Windows.Forms.DockStyle.Left;
			this.panelIndent.Location = new System.Drawing.Point(110, 0);
			this.panelIndent.Name = "panelIndent";
			this.panelIndent.Size = new System.Drawing.Size(20, 222);
			this.panelIndent.TabIndex = 0;
			// 
			// TipForm
			// 
			this.AcceptButton = this.buttonYes;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.CancelButton = this.buttonNo;
			this.ClientSize = new System.Drawing.Size(494, 274);
			this.Controls.Add(this.panelMessage);
			this.Controls.Add(this.buttonNo);
			this.Controls.Add(this.buttonYes);
			this.Controls.Add(this.checkShowAgain);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TipForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "TipForm";
			((System.ComponentModel.ISupportInitialize)(this.picture)).EndInit();
			this.panelMessage.ResumeLayout(false);
			this.ResumeLayout(false);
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
