using System.Drawing;
using Dravelin.Shared.Forms.Drawing;

namespace Dravelin.Shared.Forms.Helpers
{
    /// <summary>
    /// Images of the application style. They are plain placeholders: backgrounds are filled with
    /// one colour of the palette, icons and pictures are blank.
    /// </summary>
    internal static class ImageLoader
    {
        #region Public methods

        public static Image GetMessageBoxIcon(InvMessageBox.InvMessageBoxType type)
        {
            return CreateImage(32, 32, Color.Transparent);
        }

        /// <summary>
        /// Left side of the activation wizard.
        /// </summary>
        public static Image GetActivationWizardImage()
        {
            return CreateImage(170, 370, InvColor.ControlBorder);
        }

        /// <summary>
        /// Background of the wizard's "buttons" panel or of its "step" pages.
        /// </summary>
        public static Image GetWizardBackground(string part)
        {
            return part == "step" ? CreateImage(465, 324, InvColor.ControlBackground) : CreateImage(465, 46, InvColor.FormBackground);
        }

        public static Image GetTipImage()
        {
            return CreateImage(110, 222, Color.Transparent);
        }

        public static Image GetTitleBackground(InvTitleType titleType)
        {
            return CreateImage(100, 22, Color.FromArgb(60, 140, 60));
        }

        public static Image GetSatusBarBackground()
        {
            return CreateImage(100, 22, InvColor.FormBackground);
        }

        public static Image GetTableBackground(bool header)
        {
            return CreateImage(16, 16, header ? InvColor.FormBackground : InvColor.ControlBackground);
        }

        public static Image GetTableSortIndicator(bool ascending)
        {
            return CreateImage(8, 4, Color.Transparent);
        }

        #endregion

        #region Private methods

        private static Image CreateImage(int width, int height, Color color)
        {
            Bitmap image = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(image))
                graphics.Clear(color);
            return image;
        }

        #endregion
    }
}
