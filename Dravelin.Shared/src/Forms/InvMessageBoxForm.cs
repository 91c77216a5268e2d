/*
 * Builds and shows a modal message box whose buttons follow a MessageBoxButtons value and whose
 * answer is the DialogResult of the button pressed. ShowMessage is the only way in: it constructs
 * the form with the message, title, icon, buttons and sound, calls Initialize and shows it, then
 * disposes it. InitChildControls creates one button per result, TuneForm sizes the box to the
 * measured text, Translate fills the captions and OnShown plays the sound. The order of results
 * sets the button order, the default button and the Escape button.
 */
using System;
using System.Drawing;
using System.Media;
using System.Windows.Forms;
using Dravelin.Shared.Forms.Drawing;
using Dravelin.Shared.Forms.Globalization;

namespace Dravelin.Shared.Forms
{
    /// <summary>
    /// Modal message box in the application style: an icon, the message and a row of buttons.
    /// </summary>
    internal class InvMessageBoxForm : InvForm
    {
        #region Fields

        /// <summary>
        /// Margin in pixels around the icon, the text and the button row.
        /// </summary>
        private const int Spacing = 12;
        /// <summary>
        /// The text wraps at this width and then grows in height instead.
        /// </summary>
        private const int MaxTextWidth = 400;

        private readonly string message;
        private readonly string title;
        private readonly Image icon;
        private readonly SystemSound sound;
        /// <summary>
        /// Answers in button order, left to right; index 0 is the default button.
        /// </summary>
        private readonly DialogResult[] results;

        private System.ComponentModel.IContainer components;

        private InvPanel panelMessage;
        private InvPictureBox pictureIcon;
        private InvLabel labelMessage;
        private InvButton[] buttons;

        #endregion

        #region Constructors

        /// <summary>
        /// InitializeComponent runs here, before the second constructor's body sets the fields.
        /// </summary>
        private InvMessageBoxForm()
        {
            InitializeComponent();
        }

        private InvMessageBoxForm(string message, string title, Image icon, MessageBoxButtons buttons, SystemSound sound) : this()
        {
            this.message = message;
            this.title = title;
            this.icon = icon;
            this.sound = sound;
            this.results = GetResults(buttons);
        }

        #endregion

        #region InvForm overrides

        /// <summary>
        /// Relies on results, so it must not run before the second constructor body has set it.
        /// </summary>
        protected override void InitChildControls()
        {
            buttons = new InvButton[results.Length];
            for (int i = 0; i < results.Length; i++)
            {
                buttons[i] = new InvButton();
                // The name carries the enum name, for example "buttonOK" or "buttonYes".
                buttons[i].Name = "button" + results[i];
                buttons[i].DialogResult = results[i];
                buttons[i].Size = new Size(75, 22);
                buttons[i].TabIndex = i;
                Controls.Add(buttons[i]);
            }

            AcceptButton = buttons[0];
            // Escape answers Cancel where there is such a button, otherwise the last one.
            int cancel = Array.IndexOf(results, DialogResult.Cancel);
            // For YesNoCancel Cancel is at index 2; for YesNo the index is -1, so No, the last
            // button, answers Escape.
            CancelButton = buttons[cancel >= 0 ? cancel : buttons.Length - 1];
        }

        /// <summary>
        /// Sizes the box to the message, up to MaxTextWidth before the text wraps.
        /// </summary>
        protected override void TuneForm()
        {
            // A null message is measured as empty; wrapping at MaxTextWidth means a long text
            // comes back at most 400 wide but taller.
            Size textSize = TextRenderer.MeasureText(message ?? string.Empty, InvFont.Regular,
                new Size(MaxTextWidth, int.MaxValue), TextFormatFlags.WordBreak);
            // Each button is 75 wide with 6 between: three buttons give 3 * 81 - 6 = 237.
            int buttonsWidth = buttons.Length * (75 + 6) - 6;
            int textLeft = Spacing + pictureIcon.Width + Spacing;
            // With a 32-pixel icon the text starts at 56; text 300 wide gives max(56 + 300 + 12,
            // 237 + 24) = 368.
            int width = Math.Max(textLeft + textSize.Width + Spacing, buttonsWidth + 2 * Spacing);
            // Text 45 high gives max(32, 45) + 24 = 69, so a short one-line text still leaves room
            // for the icon.
            int height = Math.Max(pictureIcon.Height, textSize.Height) + 2 * Spacing;

            panelMessage.Bounds = new Rectangle(0, 0, width, height);
            pictureIcon.Location = new Point(Spacing, Spacing);
            labelMessage.Bounds = new Rectangle(textLeft, Spacing, textSize.Width + 4, Math.Max(textSize.Height, pictureIcon.Height));
            for (int i = 0; i < buttons.Length; i++)
            {
                // Right-aligned: with width 368 and three buttons the first starts at 368 - 12 -
                // 237 = 119 and the last ends 12 from the edge.
                buttons[i].Location = new Point(width - Spacing - buttonsWidth + i * (75 + 6), height + 10);
            }
            // The 42 pixels under the panel hold the button row, which starts 10 below it.
            ClientSize = new Size(width, height + 42);
        }

        public override void ApplyStyle()
        {
            base.ApplyStyle();
            panelMessage.BackColor = InvColor.ControlBackground;
            labelMessage.Font = InvFont.Regular;
            // A null icon leaves the picture empty.
            pictureIcon.Image = icon;
        }

        public override void Translate()
        {
            // With no title the caption is the product name.
            Text = title ?? Application.ProductName;
            labelMessage.Text = message;
            for (int i = 0; i < buttons.Length; i++)
            {
                // Captions come from the shared strings by the enum name, such as "Yes" or
                // "Cancel".
                buttons[i].Text = CommonStrings.GetButtonName(results[i].ToString());
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // A null sound leaves the box silent; the sound plays once the form is on screen.
            if (sound != null)
            {
                sound.Play();
            }
        }

        #endregion

        #region Public statics

        /// <summary>
        /// Shows the message and returns the answer: the result of the button pressed.
        /// </summary>
        public static DialogResult ShowMessage(IWin32Window owner, string message, string title, Image icon,
            MessageBoxButtons buttons, SystemSound sound)
        {
            // The using block disposes the form after ShowDialog returns its result.
            using (InvMessageBoxForm form = new InvMessageBoxForm(message, title, icon, buttons, sound))
            {
                form.Initialize();
                // The designer sets CenterParent, which needs an owner; without one the box is
                // centred on the screen.
                if (owner == null)
                {
                    form.StartPosition = FormStartPosition.CenterScreen;
                    return form.ShowDialog();
                }
                return form.ShowDialog(owner);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Any other value, such as RetryCancel or AbortRetryIgnore, falls to the default: a single
        /// OK button.
        /// </summary>
        private static DialogResult[] GetResults(MessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel:
                    return new DialogResult[] { DialogResult.OK, DialogResult.Cancel };
                case MessageBoxButtons.YesNo:
                    return new DialogResult[] { DialogResult.Yes, DialogResult.No };
                case MessageBoxButtons.YesNoCancel:
                    return new DialogResult[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
                default:
                    return new DialogResult[] { DialogResult.OK };
            }
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// These sizes and positions are starting values; TuneForm sets the real ones from the
        /// text.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panelMessage = new InvPanel();
            this.pictureIcon = new InvPictureBox();
            this.labelMessage = new InvLabel();
            ((System.ComponentModel.ISupportInitialize)(this.pictureIcon)).BeginInit();
            this.panelMessage.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureIcon
            // 
            this.pictureIcon.Location = new System.Drawing.Point(12, 12);
            this.pictureIcon.Name = "pictureIcon";
            this.pictureIcon.Size = new System.Drawing.Size(32, 32);
            this.pictureIcon.TabIndex = 0;
            this.pictureIcon.TabStop = false;
            // 
            // labelMessage
            // 
            this.labelMessage.Location = new System.Drawing.Point(56, 12);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new System.Drawing.Size(200, 32);
            this.labelMessage.TabIndex = 1;
            // 
            // panelMessage
            // 
            this.panelMessage.Controls.Add(this.labelMessage);
            this.panelMessage.Controls.Add(this.pictureIcon);
            this.panelMessage.Location = new System.Drawing.Point(0, 0);
            this.panelMessage.Name = "panelMessage";
            this.panelMessage.Size = new System.Drawing.Size(268, 56);
            this.panelMessage.TabIndex = 0;
            // 
            // InvMessageBoxForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(268, 98);
            this.Controls.Add(this.panelMessage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InvMessageBoxForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "InvMessageBoxForm";
            ((System.ComponentModel.ISupportInitialize)(this.pictureIcon)).EndInit();
            this.panelMessage.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #region Disposing

        /// <summary>
        /// Disposes the container only on an explicit Dispose, then the base form and its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
