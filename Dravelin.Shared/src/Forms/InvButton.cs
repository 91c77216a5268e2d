/*
 * Makes a flat, borderless button whose normal, hover and pressed backgrounds are bitmaps drawn by
 * InvButtonRenderer at the control's current size. At runtime the constructor runs TuneControl,
 * then InitCustomFilters, then ApplyStyle, which renders all three backgrounds. Every size change
 * redraws the three bitmaps, while an Enabled change redraws only the normal one. Each redraw
 * frees the bitmap it replaces, and Dispose frees the bitmaps still held, so each appearance holds
 * at most one bitmap.
 */
#region using

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.Misc;
using Dravelin.Shared.Forms.Drawing;
using Dravelin.Shared.Forms.Filters;
using Dravelin.Shared.Forms.Helpers;

#endregion

namespace Dravelin.Shared.Forms
{
    public class InvButton : UltraButton, IStyleSupport, IActiveControl
    {
        #region fields

        private IContainer components;
        private bool active = true;
        /// <summary>
        /// Written only by GuiUtility.SetControlActiveState through the Active setter.
        /// </summary>
        private bool enabled = true;

        #endregion

        #region constructors

        public InvButton()
            : base()
        {
            // Runs before CustomInitialization so that styling is applied to a control whose
            // layout has already been resumed.
            this.InitializeComponent();

            this.CustomInitialization();
        }

        #endregion

        #region private methods

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ResumeLayout(false);
        }

        private void CustomInitialization()
        {
            // Outside runtime mode no bitmaps are rendered and the draw filter is not set.
            if (GuiUtility.RuntimeMode)
            {
                this.TuneControl();
                this.InitCustomFilters();
                this.ApplyStyle();
            }
        }

        #endregion

        #region protected methods

        protected virtual void TuneControl()
        {
            // Theme support is switched off so the flat style and image backgrounds set here are
            // the ones drawn.
            this.SupportThemes = false;

            this.FlatMode = true;
            this.ButtonStyle = UIElementButtonStyle.FlatBorderless;
            this.ShowFocusRect = false;
            this.ShowOutline = false;
            this.WrapText = false;
            this.HotTracking = true;
        }

        protected virtual void InitCustomFilters()
        {
            // Replaces the control's default drawing with the button's own draw filter.
            this.DrawFilter = new InvButtonDrawFilter();
        }

        #endregion

        #region public methods

        public virtual void ApplyStyle()
        {
            Font = InvFont.Bold;

            BackColor = Color.Transparent;

            this.Appearance.ForeColor = InvExtendedColor.ButtonText;
            this.Appearance.ForeColorDisabled = InvExtendedColor.ButtonTextDisabled;
            this.PressedAppearance.ForeColor = InvExtendedColor.ButtonTextPressed;

            // Must come last: it overwrites the ForeColor set above with the disabled text color
            // when the button is disabled.
            this.UpdateApearances();
        }

        /// <summary>
        /// Renders a bitmap exactly the size of the control, so a button 80 wide and 24 high gets
        /// an 80 by 24 image for the given state.
        /// </summary>
        private Image GetBackground(InvButtonState state, Image previous)
        {
            // The background being replaced is no longer drawn, so its bitmap is freed.
            if (previous != null)
                previous.Dispose();

            // A zero or negative size yields null; the old bitmap is still freed, so the
            // appearance is left with no background.
            if (this.Width <= 0 || this.Height <= 0)
                return null;

            Image background = new Bitmap(this.Width, this.Height);
            using (Graphics gBackground = Graphics.FromImage(background))
            {
                InvButtonRenderer.DrawBackground(gBackground, new Rectangle(0, 0, Width, Height), state);
            }
            return background;
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Picks both the bitmap and the text color from Enabled, so disabling the button switches
        /// both together.
        /// </summary>
        protected virtual void UpdateEnabledAppearance()
        {
            this.Appearance.ImageBackground = this.GetBackground(this.Enabled ? InvButtonState.Enabled : InvButtonState.Disabled, this.Appearance.ImageBackground);
            this.Appearance.ForeColor = this.Enabled ? InvExtendedColor.ButtonText : InvExtendedColor.ButtonTextDisabled;
        }

        protected virtual void UpdateHotTrackAppearance()
        {
            this.HotTrackAppearance.ImageBackground = this.GetBackground(InvButtonState.Hover, this.HotTrackAppearance.ImageBackground);
        }

        protected virtual void UpdatePressedAppearance()
        {
            this.PressedAppearance.ImageBackground = this.GetBackground(InvButtonState.Pressed, this.PressedAppearance.ImageBackground);
        }

        /// <summary>
        /// Renders three bitmaps in one pass; resizing from 80 by 24 to 100 by 24 frees the three
        /// old images and creates three new ones.
        /// </summary>
        protected virtual void UpdateApearances()
        {
            this.UpdateEnabledAppearance();
            this.UpdateHotTrackAppearance();
            this.UpdatePressedAppearance();
        }

        #endregion

        #region public properties

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public virtual bool Active
        {
            get { return this.active; }
            // Both backing fields go by reference, so the helper can update the stored active and
            // enabled flags together.
            set { GuiUtility.SetControlActiveState(this, value, ref this.active, ref this.enabled); }
        }

        #endregion

        #region overriden methods

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                // Frees the background bitmaps the appearances still hold; empty slots, such as
                // after a zero-size render, are skipped.
                foreach (Infragistics.Win.Appearance appearance in new Infragistics.Win.Appearance[] { this.Appearance, this.HotTrackAppearance, this.PressedAppearance })
                    if (appearance.ImageBackground != null)
                        appearance.ImageBackground.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            // Do not re-render button background on every size change at design time
            if (!DesignMode)
                this.UpdateApearances();

            base.OnSizeChanged(e);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            // Do not re-render button background on every change of Enabled flag at design time
            if (!DesignMode)
                this.UpdateEnabledAppearance();

            base.OnEnabledChanged(e);
        }

        #endregion
    }
}
