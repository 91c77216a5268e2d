/*
 * List view in the shared style. At run time the constructor runs TuneControl and then ApplyStyle,
 * so the border and theme settings are fixed before the font and colours are set; in the designer
 * neither runs.
 */
#region using

using System.ComponentModel;
using Infragistics.Win;
using Infragistics.Win.UltraWinListView;
using Dravelin.Shared.Forms.Drawing;
using Dravelin.Shared.Forms.Helpers;

#endregion

namespace Dravelin.Shared.Forms
{
    /// <summary>
    /// List of items in the application style.
    /// </summary>
    public class InvListView : UltraListView, IStyleSupport
    {
        #region fields

        private IContainer components;

        #endregion

        #region constructors

        public InvListView()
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
                this.TuneControl();
                this.ApplyStyle();
            }
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Virtual and called from the constructor, so a derived override runs before the derived
        /// constructor body.
        /// </summary>
        protected virtual void TuneControl()
        {
            // Themes are switched off and the border is set to a soft inset.
            this.SupportThemes = false;
            this.BorderStyle = UIElementBorderStyle.InsetSoft;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Background and text colours come from the shared palette, the font from InvFont.Regular.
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
