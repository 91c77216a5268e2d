/*
 * Shows a caption bar that always docks to the top of its parent, never sizes itself to its text,
 * and shows a background image chosen by its TitleType. The constructor sets AutoSize and Dock on
 * the base class directly, because the overrides ignore any value assigned later. In runtime mode
 * the constructor tunes the label and applies the style. Outside design mode, each TitleType
 * change reapplies the style, which loads that type's background through ImageLoader.
 */
#region using

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.Misc;
using Dravelin.Shared.Forms.Design;
using Dravelin.Shared.Forms.Drawing;
using Dravelin.Shared.Forms.Helpers;

#endregion

namespace Dravelin.Shared.Forms
{
    [Designer(typeof(InvTitleDesigner))]
    public class InvTitle : UltraLabel, IStyleSupport
    {
        #region fields

        private InvTitleType titleType;
        private IContainer components;

        #endregion

        #region constructors

        public InvTitle()
            : base()
        {
            this.InitializeComponent();

            // These values are necessary to ensure proper rendering at design time 
            // and on runtime
            base.AutoSize = false;
            // Goes through base because the overriding Dock setter ignores every value.
            base.Dock = DockStyle.Top;

            this.CustomInitialization();
        }

        #endregion

        #region private methods

        private void CustomInitialization()
        {
            if (GuiUtility.RuntimeMode)
            {
                this.TuneControl();
                this.ApplyStyle();
            }
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ResumeLayout(false);
        }

        #endregion

        #region protected methods

        protected virtual void TuneControl()
        {
            this.SupportThemes = false;

            this.FlatMode = true;
            this.Appearance.TextVAlign = VAlign.Middle;
            // Pads the caption by a Size of (10, 0), so it sits clear of the left and right ends
            // and stays vertically centered.
            this.Padding = new Size(10, 0);
            this.WrapText = false;
        }

        #endregion

        #region public methods

        public virtual void ApplyStyle()
        {
            this.Font = InvFont.Bold;
            // The text uses the control background color, so it shows up against the title image.
            this.Appearance.ForeColor = InvColor.ControlBackground;
            // Looks up the image by the current titleType, so changing the type is how the
            // background changes.
            this.Appearance.ImageBackground = ImageLoader.GetTitleBackground(this.titleType);
        }

        #endregion

        #region public properties

        [Category("Appearance")]
        [DefaultValue(InvTitleType.Green)]
        public InvTitleType TitleType
        {
            get { return this.titleType; }
            set
            {
                this.titleType = value;
                // At design time the new value is only stored and no image is loaded.
                if (!this.DesignMode)
                {
                    this.ApplyStyle();
                }
            }
        }

        #endregion

        #region overriden properties

        protected override Size DefaultSize
        {
            // A new title starts 100 wide and 22 high; docking to the top then stretches its
            // width.
            get { return new Size(100, 22); }
        }

        public override bool AutoSize
        {
            get { return base.AutoSize; }
            // Assignments are dropped, so AutoSize stays at the false set in the constructor.
            set { /* Do nothing - force value false */ }
        }

        [DefaultValue(DockStyle.Top)]
        public override DockStyle Dock
        {
            get { return base.Dock; }
            // Assignments are dropped, so the title stays docked to the top.
            set { /* Do nothing - force value Top */ }
        }

        #endregion

        #region overriden methods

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
