using System.Windows.Forms;

namespace Dravelin.Shared.Forms.Tips
{
    /// <summary>
    /// Shows the tips of the running program: texts Tip_&lt;key&gt;_Title, _Message and _Description
    /// of its strings table, with a check box to stop showing the tip.
    /// </summary>
    public static class Tip
    {
        /// <summary>
        /// Shows an information tip the user may turn off.
        /// </summary>
        public static DialogResult Show(string key)
        {
            return TipForm.ShowTip(key, false);
        }

        /// <summary>
        /// Shows a tip; a question gets Yes and No. The additional description fills {0} of the
        /// tip's description. A tip already turned off is not shown, and a question is then
        /// answered Yes.
        /// </summary>
        public static DialogResult Show(string key, bool question, string additionalDescription, bool canDisable)
        {
            return TipForm.ShowTip(key, question, additionalDescription, canDisable);
        }
    }
}
