using System.Drawing;

namespace Dravelin.Shared.Forms.Drawing
{
    /// <summary>
    /// Fonts of the application style.
    /// </summary>
    public static class InvFont
    {
        #region Style fonts

        private static readonly Font regular = new Font("Tahoma", 8.25F, FontStyle.Regular);
        private static readonly Font bold = new Font("Tahoma", 8.25F, FontStyle.Bold);
        private static readonly Font regularBig = new Font("Tahoma", 12F, FontStyle.Regular);
        private static readonly Font boldBig = new Font("Tahoma", 12F, FontStyle.Bold);

        #endregion

        #region Public properties

        /// <summary>
        /// Text of controls.
        /// </summary>
        public static Font Regular
        {
            get { return regular; }
        }

        /// <summary>
        /// Captions and buttons.
        /// </summary>
        public static Font Bold
        {
            get { return bold; }
        }

        /// <summary>
        /// Titles of wizard steps.
        /// </summary>
        public static Font RegularBig
        {
            get { return regularBig; }
        }

        /// <summary>
        /// Headings of tips and splash screens.
        /// </summary>
        public static Font BoldBig
        {
            get { return boldBig; }
        }

        #endregion
    }
}
