/*
 * Date editor that takes the shared regular font and the control text colour for its drop-down
 * calendar. At run time the constructor calls ApplyStyle, and the Active property forwards the new
 * value to GuiUtility.SetControlActiveState along with two private flags.
 */
#region using

using System.ComponentModel;
using Infragistics.Win.UltraWinEditors;
using Dravelin.Shared.Forms.Drawing;
using Dravelin.Shared.Forms.Helpers;

#endregion

namespace Dravelin.Shared.Forms
{
    /// <summary>
    /// Date box in the application style.
    /// </summary>
    public class InvDateBox : UltraDateTimeEditor, IStyleSupport, IActiveControl
    {
        #region fields

        private IContainer components;
        /// <summary>
        /// Both start true and are passed by reference to SetControlActiveState, which may change
        /// them.
        /// </summary>
        private bool active = true;
        private bool enabled = true;

        #endregion

        #region constructors

        public InvDateBox()
            : base()
        {
            this.InitializeComponent();

            this.CustomInitialization();
        }

        #endregion

        #region private methods

        private void InitializeComponent()
        {
            this.components = new Container();
        }

        /// <summary>
        /// There is no tuning step here, only the style.
        /// </summary>
        private void CustomInitialization()
        {
            if (GuiUtility.RuntimeMode)
            {

                this.ApplyStyle();
            }
        }

        #endregion

        #region public methods

        public virtual void ApplyStyle()
        {
            this.Font = InvFont.Regular;
            // Only the calendar's text colour is set; the editor keeps the base back and fore
            // colours.
            this.CalendarForeColor = InvColor.ControlText;
        }

        #endregion

        #region public properties

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public virtual bool Active
        {
            get { return this.active; }
            set { GuiUtility.SetControlActiveState(this, value, ref this.active, ref this.enabled); }
        }

        #endregion

        #region overriden methods

        /// <summary>
        /// components is disposed only when disposing is true.
        /// </summary>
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
