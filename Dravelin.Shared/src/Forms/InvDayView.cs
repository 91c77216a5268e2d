/*
 * Day view of the scheduler that gets the shared font, background and text colour. The constructor
 * applies them only when GuiUtility.RuntimeMode is true, so the designer shows the base look.
 * Unlike the editors it has no Active property.
 */
#region using

using System.ComponentModel;
using Infragistics.Win.UltraWinSchedule;
using Dravelin.Shared.Forms.Drawing;
using Dravelin.Shared.Forms.Helpers;

#endregion

namespace Dravelin.Shared.Forms
{
    /// <summary>
    /// Time slots of a day and their appointments, in the application style.
    /// </summary>
    public class InvDayView : UltraDayView, IStyleSupport
    {
        #region fields

        private IContainer components;

        #endregion

        #region constructors

        public InvDayView()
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

        private void CustomInitialization()
        {
            if (GuiUtility.RuntimeMode)
            {

                this.ApplyStyle();
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Virtual: an override that calls base first keeps these three settings and can add more.
        /// </summary>
        public virtual void ApplyStyle()
        {
            this.Font = InvFont.Regular;
            this.BackColor = InvColor.ControlBackground;
            this.ForeColor = InvColor.ControlText;
        }

        #endregion

        #region overriden methods

        /// <summary>
        /// Disposes the components container only on an explicit Dispose.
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
