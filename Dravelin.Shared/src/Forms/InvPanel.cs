/*
 * Makes a panel that, at run time, turns on double buffering and fills itself with the shared form
 * background color, and can draw a one-pixel border. The constructor runs its steps in order:
 * create the component container, set rendering options, then apply the style. The last two act
 * only when GuiUtility.RuntimeMode is set, so a design-time host sees a plain panel. ShowBorder
 * sets a one-pixel padding that keeps docked children off the line OnPaint draws.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dravelin.Shared.Forms.Drawing;
using Dravelin.Shared.Forms.Helpers;

namespace Dravelin.Shared.Forms
{
    public class InvPanel : Panel, IStyleSupport, IActiveControl
    {
        /// <summary>
        /// Created by InitializeComponent and disposed with the panel; no component is added to it
        /// in this class.
        /// </summary>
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
        private bool showBorder;

        public InvPanel()
        {
            InitializeComponent();            
            SetRenderingOptions();
            CustomInitialization();
        }

        private void SetRenderingOptions()
        {
            if (GuiUtility.RuntimeMode)
            {
                DoubleBuffered = true;
            }
        }

        /// <summary>
        /// Users custom initialization code
        /// </summary>
        private void CustomInitialization()
        {
            if (GuiUtility.RuntimeMode)
            {
                ApplyStyle();
            }
        }

        public virtual void ApplyStyle()
        {
            BackColor = InvColor.FormBackground;
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool Active
        {
            get { return active; }
            // The backing field goes by reference to GuiUtility.SetControlActiveState so that call
            // can update it.
            set { GuiUtility.SetControlActiveState(this, value, ref active); }
        }

        [DefaultValue(false), Category("Appearance")]
        public bool ShowBorder
        {
            get
            {
                return showBorder;
            }
            set
            {
                showBorder = value;
                // In design mode only the flag changes and Padding keeps whatever the designer
                // set.
                if (!DesignMode)
                {
                    this.Padding = showBorder ? new Padding(1,1,1,1) : DefaultPadding;
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Width - 1 and Height - 1 keep the right and bottom edges inside the client area; a
            // 100x50 panel gets a rectangle from (0,0) to (99,49).
            if (showBorder)
            {
                // It won't necessarily draw anything only when the panel has non zero size
                using (Pen pen = new Pen(InvColor.ControlBorder))
                    e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
            }

            // The border is drawn before the base call, so Paint event handlers run afterward and
            // can draw over it.
            base.OnPaint(e);
        }
    }
}
