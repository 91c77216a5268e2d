using System;
using Dravelin.Shared.Utils;

namespace Dravelin.Shared.Forms.Globalization
{
    /// <summary>
    /// Texts shared by all forms: button captions and the tool tips of controls.
    /// </summary>
    public static class CommonStrings
    {
        /// <summary>
        /// Caption of a standard button, from the key Button_&lt;name&gt;.
        /// </summary>
        public static string GetButtonName(string buttonName)
        {
            return Translator.GetString("Button_" + buttonName);
        }

        /// <summary>
        /// Tool tip of a control of the owner type, from the key &lt;owner&gt;_&lt;control&gt;_ToolTip
        /// in the owner's assembly.
        /// </summary>
        public static string GetToolTipText(Type owner, string controlName)
        {
            return Translator.GetString(owner, controlName + "_ToolTip");
        }
    }
}
