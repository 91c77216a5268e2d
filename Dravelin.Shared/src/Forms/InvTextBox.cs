/*
 * A flat Infragistics text editor that, only at runtime, turns off themes, stays in edit mode and
 * applies the shared font and colors, with painted backgrounds on its right-side buttons. Outside
 * design mode, Enabled changes refresh the back, border and text colors. Active works alongside
 * Enabled: clearing it disables the editor and remembers the prior Enabled value, which GuiUtility
 * restores when Active is set again.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using Infragistics.Win;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinMaskedEdit;
using Dravelin.Shared.Forms.Drawing;
using Dravelin.Shared.Forms.Filters;
using Dravelin.Shared.Forms.Helpers;

namespace Dravelin.Shared.Forms
{
    public class InvTextBox : UltraTextEditor, IStyleSupport, IActiveControl
    {
        private System.ComponentModel.IContainer components;
        private bool active = true;
        private bool enabled = true;

        public InvTextBox() : base() 
        {
            InitializeComponent();
            CustomInitialization();
        }

        private void CustomInitialization()
        {
            // Design-time instances keep the base editor's defaults, because tuning and styling
            // run only when LicenseManager reports runtime usage.
            if (GuiUtility.RuntimeMode)
            {
                TuneControl();
                ApplyStyle();
            }
        }

        protected virtual void TuneControl()
        {
            this.SupportThemes = false;
            FlatMode = true;
            AlwaysInEditMode = true;
        }

        public virtual void ApplyStyle()
        {
            this.Font = InvFont.Regular;

            UpdateEnabledAppearance();
            Appearance.BackColorDisabled = InvColor.ControlBackgroundDisabled;
            Appearance.ForeColorDisabled = InvColor.ControlTextDisabled;

            // Each right-side button gets an editor-sized bitmap painted for the Enabled state at
            // this moment; OnEnabledChanged does not repaint buttons, so they change only if
            // ApplyStyle runs again.
            foreach (EditorButtonBase button in this.ButtonsRight)
            {
                button.Appearance.ImageBackground = GetBackground(this.Enabled ? InvButtonState.Normal : InvButtonState.Disabled);
                button.Appearance.ForeColor = this.Enabled ? InvExtendedColor.ButtonText : InvExtendedColor.ButtonTextDisabled;
                button.Appearance.BackColorDisabled = Dravelin.Shared.Forms.Drawing.InvColor.ControlBackgroundDisabled;
                button.Appearance.ForeColorDisabled = Dravelin.Shared.Forms.Drawing.InvColor.ControlTextDisabled;
                button.Appearance.BackColor = InvColor.ControlBackground;
            }
        }

        private Image GetBackground(InvButtonState state)
        {
            // Bitmap construction needs a positive Width and Height; the image is not disposed
            // here and passes to the button appearance.
            Image image = new Bitmap(this.Width, this.Height);

            using (Graphics g = Graphics.FromImage(image))
                InvButtonRenderer.DrawBackground(g, new Rectangle(0, 0, this.Width, this.Height), state);

            return image;
        }

        protected virtual void UpdateEnabledAppearance()
        {
            Appearance.BackColor = Enabled ? InvColor.ControlBackground : InvColor.ControlBackgroundDisabled;
            Appearance.BorderColor = Enabled ? InvColor.ControlBorder : InvColor.ControlBorderDisabled;
            Appearance.ForeColor = Enabled ? InvColor.ControlText : InvColor.ControlTextDisabled;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public virtual bool Active 
        {
            get { return active; }
            set
            {
                GuiUtility.SetControlActiveState(this, value, ref this.active, ref this.enabled);
            }
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            // In design mode the colors are not recomputed, which matches the runtime-only styling
            // done in the constructor.
            if (!DesignMode)
                UpdateEnabledAppearance();
            base.OnEnabledChanged(e);
        }

        protected override void Dispose(bool disposing)
        {
            // The container is disposed only on an explicit Dispose call, not during finalization.
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // InvTextBox
            // 
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
