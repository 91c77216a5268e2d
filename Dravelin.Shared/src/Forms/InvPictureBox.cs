/*
 * Picture box whose only style is a transparent background, so the parent's colour shows around
 * and behind the image. At run time the constructor applies it; the designer keeps the base look.
 */
#region using

using System.ComponentModel;
using Dravelin.Shared.Forms.Helpers;

#endregion

namespace Dravelin.Shared.Forms
{
    /// <summary>
    /// Picture in the application style.
    /// </summary>
    public class InvPictureBox : System.Windows.Forms.PictureBox, IStyleSupport
    {
        #region fields

        private IContainer components;

        #endregion

        #region constructors

        public InvPictureBox()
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
        /// Virtual; an override that calls base keeps the transparent background.
        /// </summary>
        public virtual void ApplyStyle()
        {
            this.BackColor = System.Drawing.Color.Transparent;
        }

        #endregion

        #region overriden methods

        /// <summary>
        /// Disposes the components container only on an explicit Dispose, then the base picture
        /// box.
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
