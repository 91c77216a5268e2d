/*
 * Provides a borderless rich text box that takes its font and colors from the shared palette and
 * can show inline bold markup. Border removal and styling happen only when GuiUtility.RuntimeMode
 * is set. Assigning MarkedText stores the raw markup and rebuilds Text from it. Each \b{...} that
 * BoldRegex finds is located in the control, selected, given the bold font and replaced by its
 * inner text, and the text around it stays in the regular font.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Dravelin.Shared.Forms.Drawing;
using Dravelin.Shared.Forms.Helpers;

namespace Dravelin.Shared.Forms
{
    public class InvRichTextBox : RichTextBox, IStyleSupport, IActiveControl
    {
        private IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }

        private bool active = true;
        /// <summary>
        /// Passed by reference with active to GuiUtility.SetControlActiveState; nothing else in
        /// this class reads it.
        /// </summary>
        private bool enabled = true;
        private string markedText = String.Empty;  


        public InvRichTextBox()
        {
            InitializeComponent();
            CustomInitialization();
        }

        /// <summary>
        /// Users custom initialization code
        /// </summary>
        private void CustomInitialization()
        {
            if (GuiUtility.RuntimeMode)
            {
                TuneControl();
                ApplyStyle();
            }
        }

        protected virtual void TuneControl()
        {
            BorderStyle = BorderStyle.None;
        }

        public virtual void ApplyStyle()
        {
            Font = InvFont.Regular;
            BackColor = InvColor.ControlBackground;
            ForeColor = InvColor.ControlText;
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool Active
        {
            get { return active; }
            set { GuiUtility.SetControlActiveState(this, value, ref active, ref enabled); }
        }

        /// <summary>
        /// Overridden only to carry the DefaultValue attribute; get and set go straight to the base
        /// control.
        /// </summary>
        [DefaultValue("")]
        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }

        /// <summary>
        /// Provides access to the text in the textbox that is surrounded any BOLD patterned by curly braces for support of marking Text with formatting.
        /// Example: Your text {this} appears in bold.  So \b{text} shows "text" in BOLD. Currently Bold is the only supported marker 
        /// </summary>
        [DefaultValue(""), Category("Appearance")]
        public string MarkedText
        {
            get { return markedText; }
            set
            {
                markedText = value;
                
                ConvertMarkedTextToText();
            }
        }

        

        private void ConvertMarkedTextToText()
        {
            // The whole content is replaced with the raw markup before it is parsed again.
            Text = markedText;
            // pos is where the next Find starts, so a repeated marker is found after the one
            // already replaced. Example: "Your \b{key} here" finds the tag "\b{key}" at 5, swaps
            // its 7 characters for "key", and sets pos to 8.
            int pos = 0;
            foreach (Match item in BoldRegex.Matches(Text))
            {
                string tag = item.Groups["btag"].Value;
                string text = item.Groups["btext"].Value;

                // Find returns -1 when the tag no longer occurs at or after pos, and that match is
                // skipped.
                int p = Find(tag, pos, RichTextBoxFinds.None);
                if (p != -1)
                {
                    Select(p, tag.Length);
                    SelectionFont = InvFont.Bold;
                    // The inner text replaces the selected tag and takes the bold font just set on
                    // the selection.
                    SelectedText = text;
                    pos = p + text.Length;
                }
            }
        }

        /// <summary>
        /// btag captures the whole marker including the backslash, b and braces, and btext captures
        /// everything up to the first closing brace. Nested braces therefore end a match early, and
        /// an empty \b{} is simply removed.
        /// </summary>
        static readonly Regex BoldRegex = new Regex(@"(?<btag>\\b\{(?<btext>[^}]*)})", RegexOptions.Compiled);
    }
}
