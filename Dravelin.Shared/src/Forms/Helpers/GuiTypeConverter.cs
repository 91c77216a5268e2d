using System.Drawing;
using Infragistics.Win;

namespace Dravelin.Shared.Forms.Helpers
{
    /// <summary>
    /// Converts WinForms values to the values of the Infragistics controls.
    /// </summary>
    internal static class GuiTypeConverter
    {
        public static DefaultableBoolean GetDefaultableBoolean(bool value)
        {
            return value ? DefaultableBoolean.True : DefaultableBoolean.False;
        }

        /// <summary>
        /// Copies the font's settings that FontData holds.
        /// </summary>
        public static void GetFontData(FontData fontData, Font font)
        {
            fontData.Bold = GetDefaultableBoolean(font.Bold);
        }
    }
}
