/*
 * Split container whose outer control and both panels use the form background colour. At run time
 * the constructor calls ApplyStyle once; the designer keeps the base look.
 */
#region using

using System.ComponentModel;
using Dravelin.Shared.Forms.Drawing;
using Dravelin.Shared.Forms.Helpers;

#endregion

namespace Dravelin.Shared.Forms
{
    /// <summary>
    /// Two resizable panels in the application style.
    /// </summary>
    public class InvSplitContainer : System.Windows.Forms.SplitContainer, IStyleSupport
    {
        #region fields

        private IContainer components;

        #endregion

        #region constructors

        public InvSplitContainer()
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
        /// Each panel has a BackColor of its own, so all three are set, not just the container's.
        /// </summary>
        public virtual void ApplyStyle()
        {
            this.BackColor = InvColor.FormBackground;
            // The same colour on the splitter area and both panels keeps the split from showing as
            // a band of another colour.
            this.Panel1.BackColor = InvColor.FormBackground;
            this.Panel2.BackColor = InvColor.FormBackground;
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
